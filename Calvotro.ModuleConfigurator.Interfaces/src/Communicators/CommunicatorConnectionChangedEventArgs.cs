/*
 * Event data for ICommunicator.ConnectionChanged. It reports the new IsConnected value as a
 * read-only flag set at construction.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Communicators
{
    using System;

    public class CommunicatorConnectionChangedEventArgs : EventArgs
    {
        public CommunicatorConnectionChangedEventArgs(bool isConnected)
        {
            this.IsConnected = isConnected;
        }

        public bool IsConnected
        {
            get;
        }
    }
}
