/*
 * Event data for ICommunicator.ErrorEvent, holding one error message that stays fixed after
 * construction.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Communicators
{
    using System;

    public class CommunicatorErrorEventArgs : EventArgs
    {
        public CommunicatorErrorEventArgs(string errorMessage)
        {
            this.ErrorMessage = errorMessage;
        }

        public string ErrorMessage
        {
            get;
        }
    }
}
