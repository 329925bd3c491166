/*
 * Describes one packet of a queued task: the request to send, the completion trackers of the
 * registers the packet advances, and the packet's start address, which is used when read replies
 * are copied into registers.
 */
namespace Calvotro.ModuleConfigurator.Communicators.CommunicatorBase
{
    using Interfaces.Configurations;
    using System.Collections.Generic;

    public class CommunicatorQueueTaskOperationData
    {
        public CommunicatorQueueTaskOperationData(ICommunicatorRequest request, IEnumerable<RegisterCompletedActionsInfo> registers, int dataAddress)
        {
            RegisterCompletedActionsInfos = registers;
            Request = request;
            DataAddress = dataAddress;
        }

        public int DataAddress { get; }

        public ICommunicatorRequest Request { get; }

        public IEnumerable<RegisterCompletedActionsInfo> RegisterCompletedActionsInfos { get; }
    }
}
