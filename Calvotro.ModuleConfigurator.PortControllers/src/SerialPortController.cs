/*
 * Drives a serial port for request and reply exchanges, and lists the machine's COM ports.
 * InitOrReconnect must run first: it closes any earlier port, builds a new one and opens it on a
 * background thread with retries. ExecuteCommand then clears stale input, writes the request and
 * reads until the success length, shrinking the reply when the request reports an error. The
 * static GetFilteredComPort refreshes the shared FilteredComPort list from WMI and the registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using NLog;
using Calvotro.ModuleConfigurator.CommonLibrary;
using System.IO.Ports;

namespace Calvotro.ModuleConfigurator.PortControllers
{
	public class SerialPortController : IPortController
	{
		private readonly int? portReadTimeOut;
		private readonly int portWriteTimeOut;
		private SerialPort comPort;

		private bool isDisposed = false;
		private readonly Logger log = LogManager.GetCurrentClassLogger();

		public SerialPortController(string portName, int portSpeed, int portWriteTimeOut, int? portReadTimeOut = null)
		{
			PortName = portName;
			PortSpeed = portSpeed;
			this.portReadTimeOut = portReadTimeOut;
			this.portWriteTimeOut = portWriteTimeOut;
		}

		public string PortName { get; set; }

		public int PortSpeed { get; set; }

		public int RequestTimeOut { get; set; }

		public bool IsConnected
		{
			get
			{
				if (comPort == null) return false;
				var result = false;
				try
				{
					result = comPort.IsOpen;
				}
				catch (Exception ex)
				{
					log.Error(ex);
				}

				return result;
			}
		}

		public void InitOrReconnect()
		{
			CloseComPort();
			// Any earlier port is closed first. Without an explicit read timeout it is 1 +
			// ceil(80000 / PortSpeed) ms: 9600 baud gives ceil(8.33) = 9, so 10 ms, and 115200
			// baud gives 2 ms.
			comPort = new SerialPort
			{
				WriteTimeout = portWriteTimeOut,
				PortName = PortName,
				BaudRate = PortSpeed,
				WriteBufferSize = 4096,
				Parity = Parity.None,
				StopBits = StopBits.Two,
				ReadTimeout = portReadTimeOut ?? (1 + (int) Math.Ceiling(10.0000 * 1000 * 8 / PortSpeed))
			};

			try
			{
				// Open is attempted up to ten times. Only UnauthorizedAccessException is retried,
				// after a 2 s pause, and any other exception stops at once. Failures are only
				// logged, so callers must check IsConnected afterwards.
				var workThread = new Thread(() =>
				{
					var count = 0;
					while (count < 10)
					{
						try
						{
							comPort.Open();
							log.Debug($"Serial port {PortName} opened successfully.");
							break;
						}
						catch (UnauthorizedAccessException ex)
						{
							log.Error($"Unauthorized Access Exception: {ex.Message}. Retry {count + 1}/10...");
							if (count == 9)
							{
								log.Error("Max retries reached.  Failed to open port.");
								break;
							}

							Thread.Sleep(2000);
						}
						catch (ArgumentOutOfRangeException ex)
						{
							log.Error("Argument Out of Range Exception: " + ex.Message);
							break;
						}
						catch (ArgumentException ex)
						{
							log.Error("Argument Exception: " + ex.Message);
							break;
						}
						catch (System.IO.IOException ex)
						{
							log.Error("IO Exception: " + ex.Message);
							break;
						}
						catch (InvalidOperationException ex)
						{
							log.Error("Invalid Operation Exception: " + ex.Message);
							break;
						}
						catch (Exception ex)
						{
							log.Error("General Exception: " + ex.Message);
							break;
						}

						count++;
					}
				})
				{IsBackground = true};

				workThread.Start();

				// The caller blocks for at most 40 s, which covers the nine 2 s pauses between
				// attempts.
				if (!workThread.Join(40000))
				{
					try
					{
						workThread.Abort();
					}
					catch (Exception exception)
					{
						log.Error(exception);
					}
				}
			}
			catch (Exception ex)
			{
				log.Error(ex);
			}
		}

		public byte[] ExecuteCommand(PortControllerRequestBase requestCommand)
		{
			// Returns null when the port is not open. Leftover input is drained so it cannot be
			// taken as part of this reply.
			if (!IsConnected) return null;
			if (comPort.BytesToRead > 0) comPort.ReadExisting();

			// RequestTimeOut acts as a pause before each request, not as a read limit.
			if (RequestTimeOut > 0) Thread.Sleep(RequestTimeOut);

			// Write the message to the port.

			var requestBytes = requestCommand.Data;
			var responseBytes = new byte[requestCommand.SuccessResponseSize];
			try
			{
				comPort.Write(requestBytes, 0, requestBytes.Length);
			}
			catch
			{
				// A failed write drops the port, so IsConnected stays false until InitOrReconnect
				// runs again.
				CloseComPort();
				return null;
			}

			log.Debug("Запрос: " + BitConverter.ToString(requestBytes));

			var readBytesCount = 0;
			try
			{
				while (true)
				{
					// With nothing buffered, one byte is requested, so Read blocks for up to
					// ReadTimeout. A TimeoutException then ends the loop, and the partly filled
					// buffer is returned with its tail still zero.
					var bytesToRead = comPort.BytesToRead > 0 ? comPort.BytesToRead : 1;
					log.Debug("Кол-во байт к прочтению: " + bytesToRead);
					// Only the bytes still missing are read; those beyond the expected length are
					// discarded rather than overflowing the buffer, which ends the loop.
					if (bytesToRead + readBytesCount > responseBytes.Length)
					{
						bytesToRead = Math.Max(0, responseBytes.Length - readBytesCount);
						if (bytesToRead > 0) comPort.Read(responseBytes, readBytesCount, bytesToRead);
						comPort.ReadExisting();
					}
					else
					{
						comPort.Read(responseBytes, readBytesCount, bytesToRead);
					}

					readBytesCount += bytesToRead;
					log.Debug("Байт прочитано: " + readBytesCount);
					log.Debug("Ответ: " + BitConverter.ToString(responseBytes));
					if (!(readBytesCount < responseBytes.Length))
					{
						log.Debug("Ожидаемое количество байт принято");
						break;
					}

					// While the reply is short of the success length, the request may recognise it
					// as an error reply. The buffer is then cut to ErrorResponseSize. For example,
					// with 8 cut to 5 and 5 bytes already read, the next pass reads nothing more
					// and the loop ends.
					if (requestCommand.IsResponseError(responseBytes) == false) continue;
					var failRespBytes = new byte[requestCommand.ErrorResponseSize];
					Array.Copy(responseBytes, failRespBytes, failRespBytes.Length);
					responseBytes = failRespBytes;
					var failRespStr = new StringBuilder();
					foreach (var b in responseBytes) failRespStr.Append(" " + b);
					log.Debug("Error response: " + failRespStr);
				}
			}
			catch (TimeoutException ex)
			{
				log.Debug(ex);
			}
			catch (Exception ex)
			{
				log.Error(ex);
			}

			return responseBytes;
		}

		public void Close()
		{
			CloseComPort();
		}

		public void Dispose()
		{
			if (isDisposed) return;

			try
			{
				CloseComPort();
			}
			catch (Exception ex)
			{
				log.Error(ex);
			}
			finally
			{
				isDisposed = true;
				GC.SuppressFinalize(this);
			}
		}

		private void CloseComPort()
		{
			// Buffers are discarded and the port closed only when it is open. The field is cleared
			// in either case, unless a step throws, in which case it keeps the old port.
			if (comPort == null) return;
			try
			{
				if (comPort.IsOpen)
				{
					comPort.DiscardInBuffer();
					comPort.DiscardOutBuffer();
					comPort.Close();
				}

				comPort = null;
			}
			catch (Exception ex)
			{
				log.Error(ex);
			}
		}

		/// <summary>
		/// Shared by all instances and replaced as a whole by GetFilteredComPort; it stays empty
		/// until that method runs.
		/// </summary>
		public static List<ComPortInfo> FilteredComPort = new List<ComPortInfo>();

		public static void GetFilteredComPort()
		{
			var ports = new List<ComPortInfo>();
			using (var searcher = new ManagementClass("Win32_PnPEntity"))
			{
				foreach (var o in searcher.GetInstances())
				{
					var mng = (ManagementObject) o;
					var classGuid = mng.GetPropertyValue("ClassGuid");
					// Only devices whose ClassGuid equals the given setup class GUID are kept.
					if (classGuid == null || classGuid.ToString().ToUpper() != "{4D36E978-E325-11CE-BFC1-08002BE10318}")
						continue;
					var name = mng.GetPropertyValue("Caption").ToString();
					var pnpDeviceId = mng.GetPropertyValue("PnpDeviceID").ToString();
					var paramsKeyPath =
						@"HKEY_LOCAL_MACHINE\System\CurrentControlSet\Enum\" + pnpDeviceId + @"\Device Parameters";
					// The COM name comes from the device's registry parameters; it is empty when
					// the value or the key is missing.
					var portName = Convert.ToString(Registry.GetValue(paramsKeyPath, "PortName", string.Empty));
					// Only the caption text before " (COM" is kept as the description. A caption
					// that starts with it stays whole, because the index must be above zero.
					var numIndex = name.IndexOf(" (COM", StringComparison.Ordinal);
					if (numIndex > 0)
						name = name.Substring(0, numIndex);
					// Entries whose registry name contains "lpt" in any letter case are skipped;
					// an empty name is still added.
					if (!portName.ToLowerInvariant().Contains("lpt"))
						ports.Add(new ComPortInfo(portName, name));
				}
			}

			// Ordered through OrderByNatural on the Name property.
			FilteredComPort = ports.OrderByNatural("Name").ToList();
		}
	}
}
