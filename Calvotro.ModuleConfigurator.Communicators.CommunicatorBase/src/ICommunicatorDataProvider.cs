/*
 * Contract for a transport that opens or reopens a named port, sends a request's bytes and returns
 * the reply bytes.
 */
namespace Calvotro.ModuleConfigurator.Communicators.CommunicatorBase
{
    using System;

    public interface ICommunicatorDataProvider : IDisposable
    {
        string Name { get; }

        string PortName { get; set; }

        bool IsConnected { get; }

        void InitOrReconnect();

        byte[] ExecuteCommand(ICommunicatorRequest requestCommand);

        void Close();
    }
}
