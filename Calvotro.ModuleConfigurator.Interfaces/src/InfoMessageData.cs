/*
 * Holds one message to show, its type and how long to show it; the constructor turns a delay
 * category into milliseconds once.
 */
namespace Calvotro.ModuleConfigurator.Interfaces
{
    public class InfoMessageData
    {
        public InfoMessageData(string message, EInfoMessageType messageType = EInfoMessageType.Error, EDelayType delayType = EDelayType.Short)
        {
            this.Message = message;
            this.MessageType = messageType;
            // Short and any unlisted enum value both give 3000 ms, Medium gives 5000 and Long
            // gives 7000.
            switch (delayType)
            {
                case EDelayType.Short:
                    this.DelayTimeMs = 3000;
                    break;
                case EDelayType.Medium:
                    this.DelayTimeMs = 5000;
                    break;
                case EDelayType.Long:
                    this.DelayTimeMs = 7000;
                    break;
                default:
                    this.DelayTimeMs = 3000;
                    break;
            }
        }

        public string Message { get; }

        public ushort DelayTimeMs { get; }

        public EInfoMessageType MessageType { get; }
    }
}
