/*
 * Runs request and reply exchanges over a TCP socket under the same contract as the serial
 * controller. InitOrReconnect disposes any earlier socket and connects a new one on a background
 * thread, waiting up to 4 s. ExecuteCommand then sends the request and receives into a buffer
 * sized for a success reply, shrinking it when the request reports an error.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NLog;

namespace Calvotro.ModuleConfigurator.PortControllers
{
	public class TcpPortController : IPortController
	{
		private readonly int? portReadTimeOut;
		private readonly int portWriteTimeOut;
		private bool isDisposed;
		private readonly Logger logger = LogManager.GetCurrentClassLogger();
		private Socket socket;

		public TcpPortController(string ipAddress, int ipPort, int portWriteTimeOut, int? portReadTimeOut = null)
		{
            isDisposed = false;
			IpAddress = ipAddress;
			IpPort = ipPort;
			this.portReadTimeOut = portReadTimeOut;
			this.portWriteTimeOut = portWriteTimeOut;
		}

		public string IpAddress { get; set; }
		public int IpPort { get; set; }
		public int RequestTimeOut { get; set; }

		public bool IsConnected
		{
			get
			{
				if (socket == null) return false;
				var result = false;
				try
				{
					result = socket.Connected;
				}
				catch (Exception ex)
				{
					logger.Error(ex);
				}

				return result;
			}
		}

		public void InitOrReconnect()
		{
			CloseSocket();
			// Parsing runs outside the try block, so an invalid address string throws to the
			// caller.
			var ipPoint = new IPEndPoint(IPAddress.Parse(IpAddress), IpPort);
			socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
			{SendTimeout = portWriteTimeOut};
			// Without a read timeout the socket keeps its default of 0, so Receive can block
			// indefinitely.
			if (portReadTimeOut != null) socket.ReceiveTimeout = portReadTimeOut.Value;

			try
			{
				// Connection errors are swallowed, so a failed or slow connect shows only as
				// IsConnected staying false.
				var workThread = new Thread(() =>
				{
					try
					{
						socket.Connect(ipPoint);
					}
					catch
					{
						// ignored
					}
				})
				{IsBackground = true};
				workThread.Start();
				if (!workThread.Join(4000))
				{
					try
					{
						workThread.Abort();
					}
					catch
					{
						// ignored
					}
				}
			}
			catch (Exception ex)
			{
				logger.Error(ex);
			}
		}

		public byte[] ExecuteCommand(PortControllerRequestBase requestCommand)
		{
			byte[] responseBytes = null;
			// Returns null when not connected, and also when Send fails, which disposes the
			// socket.
			if (IsConnected)
			{
				if (RequestTimeOut > 0)
				{
					Thread.Sleep(RequestTimeOut);
					logger.Trace($"request timeout {RequestTimeOut} ms.");
				}

				var requestBytes = requestCommand.Data;
				responseBytes = new byte[requestCommand.SuccessResponseSize];

				logger.Trace("Request: " + BitConverter.ToString(requestBytes));
				logger.Trace($"Expected: {requestCommand.SuccessResponseSize} bytes");

				try
				{
					var sentBytes = socket.Send(requestBytes);
					logger.Trace($"Sent {sentBytes} bytes");
				}
				catch
				{
					CloseSocket();
					return null;
				}

				Thread.Sleep(20);

				try
				{
					int rec;
					var received = 0;
					do
					{
						logger.Trace($"Available bytes is socket: {socket.Available}");
						// Each Receive appends after the bytes already received, up to the buffer's
						// end.
						rec = socket.Receive(responseBytes, received, responseBytes.Length - received, SocketFlags.None);
						received += rec;
						logger.Trace($"Received {rec} bytes");
						logger.Trace("Response: " + BitConverter.ToString(responseBytes));
						// The reply is complete once the buffer is full.
						if (!(received < responseBytes.Length))
						{
							logger.Trace("Message accepted in full");
							break;
						}

						// A short reply that is not an error is read on; the loop ends when the peer
						// closes and Receive returns zero, or when an error reply is complete.
						if (requestCommand.IsResponseError(responseBytes) == false) continue;
						// Example: the success size is 10 and the error size is 4. If the first
						// Receive brings 4 bytes that IsResponseError flags, the buffer becomes
						// those 4 bytes, and the loop condition 4 < 4 ends the loop.
						var failedResponse = new byte[requestCommand.ErrorResponseSize];
						Array.Copy(responseBytes, failedResponse, failedResponse.Length);
						responseBytes = failedResponse;
						logger.Trace("Failed response: " + BitConverter.ToString(failedResponse));
					} while (rec > 0 && received < responseBytes.Length);
				}
				catch (Exception ex)
				{
					// A receive timeout or socket error lands here, and the buffer read so far is
					// returned with its unread tail zero.
					logger.Error(ex);
				}
			}

			return responseBytes;
		}

		public void Close()
		{
			CloseSocket();
		}

		public void Dispose()
		{
			logger.Trace("Disposing 'TcpPortController' .....");

			// The trace line is written before the guard, so repeated calls still log it.
			if (isDisposed) return;

			try
			{
				CloseSocket();
			}
			catch (Exception ex)
			{
				logger.Error(ex);
			}
			finally
			{
				isDisposed = true;
				GC.SuppressFinalize(this);
				logger.Trace("'TcpPortController' is disposed.");
			}
		}

		private void CloseSocket()
		{
			logger.Trace("Closing socket .....");
			if (socket != null)
			{
				try
				{
					// Shutdown and Close run only for a connected socket, but Dispose runs in
					// every case. The field is not cleared, so IsConnected afterwards reads the
					// disposed socket.
					if (IsConnected)
					{
						socket.Shutdown(SocketShutdown.Both);
						logger.Trace("Socket is shutdown.");
						socket.Close();
						logger.Trace("Socket is closed.");
					}
				}
				catch (Exception ex)
				{
					logger.Error(ex);
				}

				try
				{
					logger.Trace("Socket disposing ....");
					socket.Dispose();
					logger.Trace("Socket is disposed.");
				}
				catch (Exception ex)
				{
					logger.Error(ex);
				}
			}
		}
	}
}
