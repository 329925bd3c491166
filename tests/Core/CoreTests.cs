/*
 * Tests core pieces that need no device: the register splitter, the firmware availability rules,
 * and the priority queue of communicator tasks. The splitter groups registers into blocks no
 * longer than a given size. By default it fills gaps between registers; with false it does not.
 * The queue test builds tasks that carry no operations, so only priority and arrival order decide
 * the result.
 */
using System.Collections.Generic;
using System.Linq;
using Calvotro.ModuleConfigurator.Communicators.CommunicatorBase;
using Calvotro.ModuleConfigurator.ConfigurationFirmwareVersionsComparer;
using Calvotro.ModuleConfigurator.Interfaces.Communicators;
using Calvotro.ModuleConfigurator.Splitter;
using Xunit;

namespace Calvotro.ModuleConfigurator.Tests.Core
{
    public class CoreTests
    {
        [Fact]
        public void SplitterMergesNeighboursAndSplitsLongRegisters()
        {
            var registers = new List<RegisterInfo>
            {
                new RegisterInfo(10, 2, new byte[] { 1, 2 }),
                new RegisterInfo(12, 2, new byte[] { 3, 4 }),
                new RegisterInfo(20, 2, new byte[] { 5, 6 }),
                new RegisterInfo(100, 10, Enumerable.Range(0, 10).Select(i => (byte)i).ToArray())
            };

            // Size 4 without gap filling. 10 and 12 touch and merge into one group of 4. 20 stays
            // alone with 2, since 14 to 19 are not filled. 100 to 109 split into 100, 104 and 108.
            var groups = RegistersSplitter.SplitRegisters(registers, 4, false).OrderBy(g => g.Address).ToList();

            Assert.Equal(new[] { 10, 20, 100, 104, 108 }, groups.Select(g => g.Address));
            Assert.Equal(new[] { 4, 2, 4, 4, 2 }, groups.Select(g => g.Size));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, groups[0].Content);
            // groups[3] starts at 104, the fifth byte of the register at 100, whose content is 0
            // to 9.
            Assert.Equal(new byte[] { 4, 5, 6, 7 }, groups[3].Content);
            // The tail part of the long register reports into how many parts it was cut.
            Assert.Equal(3, groups[4].RegisterInfos.Single().AmountSplitParts);
        }

        [Fact]
        public void SplitterFillsGapsWhenAsked()
        {
            var registers = new List<RegisterInfo>
            {
                new RegisterInfo(10, 2, new byte[] { 1, 2 }),
                new RegisterInfo(14, 1, new byte[] { 9 })
            };

            // With default gap filling, 10 and 11, zeros for 12 and 13, then 14 give one group of
            // 5, within the limit of 8.
            var group = RegistersSplitter.SplitRegisters(registers, 8).Single();

            Assert.Equal(new byte[] { 1, 2, 0, 0, 9 }, group.Content);
        }

        /// <summary>
        /// Conditions separated by ';' must all hold. gte and lte include the bound, gt and lt
        /// exclude it, and an empty rule set allows any version.
        /// </summary>
        [Theory]
        [InlineData("gte1.2;lt3", 2.0, true)]
        [InlineData("gte1.2;lt3", 1.1, false)]
        [InlineData("gte1.2;lt3", 3.0, false)]
        [InlineData("gt1.5;lte1.7", 1.7, true)]
        [InlineData("", 0.5, true)]
        public void AvailabilityRules(string rules, double version, bool expected)
        {
            Assert.Equal(expected, new AvailabilityChecker(rules).Check(version));
        }

        [Fact]
        public void QueueServesHighestPriorityFirstAndEqualOnesInArrivalOrder()
        {
            var queue = new SyncPriorityQueue<CommunicatorQueueTask>();
            var low = Task(ECommunicatorRequestPriority.Low);
            var normal1 = Task(ECommunicatorRequestPriority.Normal);
            var high = Task(ECommunicatorRequestPriority.High);
            var normal2 = Task(ECommunicatorRequestPriority.Normal);
            foreach (var task in new[] { low, normal1, high, normal2 })
            {
                queue.Enqueue(task);
            }

            Assert.Same(high, queue.Dequeue());
            Assert.Same(normal1, queue.Dequeue());
            Assert.Same(normal2, queue.Dequeue());
            Assert.Same(low, queue.Dequeue());
            // An empty queue gives null rather than throwing.
            Assert.Null(queue.Dequeue());
        }

        private static CommunicatorQueueTask Task(ECommunicatorRequestPriority priority)
        {
            // Empty operation data and a read callback: only the priority differs between tasks.
            return new CommunicatorQueueTask(new CommunicatorQueueTaskOperationData[0], new CommunicatorRequestCallback(ECommunicatorRequestType.OnRead), priority);
        }
    }
}
