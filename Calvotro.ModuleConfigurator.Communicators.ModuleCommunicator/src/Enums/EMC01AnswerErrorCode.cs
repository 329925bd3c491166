namespace Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator.Enums
{
    /// <summary>
    /// Status byte in adapter answers; on error it follows the request code with its top bit set.
    /// </summary>
    internal enum EMC01AnswerErrorCode : byte
    {
        /// <summary>
        /// Корректно выполнено.
        /// </summary>
        Ok = 0x01,
        /// <summary>
        /// Ошибка Crc в пакете, пакет игнорируется.
        /// </summary>
        Crc = 0x02,
        /// <summary>
        /// Неверный код команды.
        /// </summary>
        CommandCode = 0x03,
        /// <summary>
        /// Неверная длина.
        /// </summary>
        Length = 0x04,
        /// <summary>
        /// Неверный параметр.
        /// </summary>
        CommandArgument = 0x05,
        /// <summary>
        /// Команда не выполнена.
        /// </summary>
        CommandNotCarryOut = 0x06,
        /// <summary>
        /// Неизвестный режим.
        /// </summary>
        UnknownMode = 0x07,
        /// <summary>
        /// Отсутствует подтверждение на модуле.
        /// </summary>
        NoModuleAcknowledge = 0x08,
    }
}
