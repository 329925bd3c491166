/*
 * Forwards each ICommunicatorDataProvider call to a single SerialPortController, the hardware
 * counterpart of MC01FakeDataProvider. The controller is created for COM1, and PortName reads and
 * writes the controller's own port name.
 */
using Calvotro.ModuleConfigurator.Communicators.CommunicatorBase;
using Calvotro.ModuleConfigurator.PortControllers;

namespace Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator
{
    public class SerialPortDataProvider : ICommunicatorDataProvider
    {
        private readonly SerialPortController serialPortController;

        public SerialPortDataProvider()
        {
            this.serialPortController = new SerialPortController("COM1", 19200, 800, 800);
        }

        public string Name
        {
            get { return "SerialPortDataProvider"; }
        }

        public string PortName
        {
            get { return this.serialPortController.PortName; }
            set { this.serialPortController.PortName = value; }
        }

        public void InitOrReconnect()
        {
            this.serialPortController.InitOrReconnect();
        }

        public bool IsConnected
        {
            get { return this.serialPortController.IsConnected; }
        }

        public byte[] ExecuteCommand(ICommunicatorRequest requestCommand)
        {
            // Only MC01Request is accepted; any other ICommunicatorRequest throws
            // InvalidCastException.
            return this.serialPortController.ExecuteCommand((MC01Request)requestCommand);
        }

        public void Close()
        {
            serialPortController.Close();
        }

        public void Dispose()
        {
            serialPortController.Dispose();
        }

        /// <summary>
        /// Writes the controller's RequestTimeOut directly; 0 is used when no argument is given.
        /// </summary>
        public void SetRequestTimeOut(int requestTimeOut = 0)
        {
            this.serialPortController.RequestTimeOut = requestTimeOut;
        }
    }
}
