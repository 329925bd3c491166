/*
 * Event data for ICommunicator.StateMessageChanged, carrying the new state message as a read-only
 * string.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Communicators
{
    using System;

    public class CommunicatorStateChangedEventArgs : EventArgs
    {
        public CommunicatorStateChangedEventArgs(string stateMessage)
        {
            this.StateMessage = stateMessage;
        }

        public string StateMessage
        {
            get;
        }
    }
}
