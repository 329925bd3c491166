namespace Calvotro.ModuleConfigurator.Interfaces.Configurations
{
    public interface IModuleCommand
    {
        string Name { get; }

        string Tag { get; }

        string ImageName { get; }

        bool NeedAlarmLock { get; }

        bool IsVisible { get; }

        /// <summary>
        /// Interval after which the command is reset; the unit is not defined here.
        /// </summary>
        int ResetInterval { get; }

        IRegister Register { get; }

        object Code { get; set; }

        IDataType DataType { get; }

        IAvailabilityChecker FirmWareAvailabilityChecker { get; }

        /// <summary>
        /// Gets путь в дереве тэгов
        /// </summary>
        string TagsPath { get; }

        /// <summary>
        /// Gets a value indicating whether команда доступна только в private режиме
        /// </summary>
        bool IsPrivateVisibleOnly { get; }

        /// <summary>
        /// Gets a value indicating whether команда требует подтверждения
        /// </summary>
        bool IsRequiresConfirmation { get; }

        /// <summary>
        /// Gets a value indicating whether отправлять аларм при выполнении команды
        /// </summary>
        bool Notify { get; }
    }
}
