/*
 * Contract for a connection that reads and writes IRegister blocks. Read and Write block the
 * caller, while BeginRead and BeginWrite take a priority and return a CommunicatorRequestCallback
 * for tracking progress. Each asynchronous call also accepts an optional delegate that takes that
 * callback. Connection changes, state messages, errors and each raw exchange are published through
 * four events. Because the interface is IDisposable, an instance should be disposed when the
 * connection is no longer needed.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Communicators
{
    using System;
    using System.Collections.Generic;

    using Calvotro.ModuleConfigurator.Interfaces.Configurations;
    
    public interface ICommunicator : IDisposable
    {
        /// <summary>
        /// Gets the name of communicator.
        /// </summary>
        string Name { get; }

        bool IsConnected { get; }

        string StateMessage { get; }

        void BeginConnect(Action connectionFinishedCallback);

        void Disconnect();

        CommunicatorRequestCallback BeginRead(IEnumerable<IRegister> registers, ECommunicatorRequestPriority priority, Action<CommunicatorRequestCallback> readCallbackAction = null);

        CommunicatorRequestCallback BeginWrite(IEnumerable<IRegister> registers, ECommunicatorRequestPriority priority, bool isCommand = false, Action<CommunicatorRequestCallback> writeStateChanged = null);

        void Read(IEnumerable<IRegister> registers);
        
        void Write(IEnumerable<IRegister> registers, bool isCommand = false);

        /// <summary>
        /// IsConnected property changed.
        /// </summary>
        event EventHandler<CommunicatorConnectionChangedEventArgs> ConnectionChanged;

        event EventHandler<CommunicatorStateChangedEventArgs> StateMessageChanged;

        event EventHandler<CommunicatorErrorEventArgs> ErrorEvent;

        event EventHandler<CommunicationStateEventArgs> CommunicationStateEvent;
    }
}
