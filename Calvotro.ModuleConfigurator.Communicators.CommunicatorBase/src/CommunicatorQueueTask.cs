using Calvotro.ModuleConfigurator.Interfaces.Communicators;

namespace Calvotro.ModuleConfigurator.Communicators.CommunicatorBase
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Queued unit: the packets of one read or write call plus the callback that reports its state.
    /// </summary>
    public class CommunicatorQueueTask : IComparable<CommunicatorQueueTask>
    {
        public CommunicatorQueueTask(IEnumerable<CommunicatorQueueTaskOperationData> packets,
            CommunicatorRequestCallback callback, ECommunicatorRequestPriority priority)
        {
            Operations = packets;
            StateInfo = callback;
            Priority = priority;
        }

        /// <summary>
        ///     Приоритет задачи
        /// </summary>
        public ECommunicatorRequestPriority Priority { get; }

        /// <summary>
        ///     Гетерогенный список пакетов для записи или чтения
        /// </summary>
        public IEnumerable<CommunicatorQueueTaskOperationData> Operations { get; }

        /// <summary>
        ///     Информация для пакетов, для того, чтобы пометить ошибку или совершение, или отмену при чтении или записи
        /// </summary>
        public CommunicatorRequestCallback StateInfo { get; }

        /// <summary>
        ///     Сравнивает объект типа CommunicatorQueueTask по приоритету задачи
        /// </summary>
        /// <param name="other">объект сраванения</param>
        public int CompareTo(CommunicatorQueueTask other)
        {
            // Ordering by Priority enum value; which end is served first depends on
            // SyncPriorityQueue. A null other throws.
            return Priority.CompareTo(other.Priority);
        }
    }
}
