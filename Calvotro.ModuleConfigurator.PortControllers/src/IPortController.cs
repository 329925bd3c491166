/*
 * Transport contract: open or reopen a link, check it, exchange one request for its reply bytes,
 * and close it.
 */
using System;

namespace Calvotro.ModuleConfigurator.PortControllers
{
	public interface IPortController : IDisposable
	{
		int RequestTimeOut { get; set; }
		bool IsConnected { get; }
		void InitOrReconnect();
		byte[] ExecuteCommand(PortControllerRequestBase requestCommand);
		void Close();
	}
}
