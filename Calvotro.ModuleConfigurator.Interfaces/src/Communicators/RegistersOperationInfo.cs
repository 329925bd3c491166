/*
 * Result for one finished block of registers within a request: which registers it covered, whether
 * it succeeded, and a message. CommunicatorRequestCallback collects these in
 * FinishedRegistersInfos.
 */
using System.Collections.Generic;

using Calvotro.ModuleConfigurator.Interfaces.Configurations;

namespace Calvotro.ModuleConfigurator.Interfaces.Communicators
{
    public class RegistersOperationInfo
    {
        public IEnumerable<IRegister> Registers
        {
            get;
            set;
        }

        public bool IsSuccess
        {
            get;
            set;
        }

        public string Message
        {
            get;
            set;
        }
    }
}
