/*
 * Describes a command sent to a module: its display flags, the register it targets and the value
 * it carries. CommitCodeToRegister turns Code into that register's bytes through the data type.
 */
using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider
{
    public class XmlModuleCommand : IModuleCommand
    {
        public string Name { get; set; }
        public string Tag { get; set; }
        public string ImageName { get; set; }
        public bool NeedAlarmLock { get; set; }
        public bool IsVisible { get; set; }
        public int ResetInterval { get; set; }
        public IRegister Register { get; set; }
        public object Code { get; set; }
        public IDataType DataType { get; set; }
        public IAvailabilityChecker FirmWareAvailabilityChecker { get; set; }
        public string TagsPath { get; set; }
        public bool IsPrivateVisibleOnly { get; set; }
        public bool IsRequiresConfirmation { get; set; }
        public bool Notify { get; set; }

        /// <summary>
        /// Writes from offset 0 of the register's content. DataType and Register must both be set,
        /// or this throws a NullReferenceException.
        /// </summary>
        internal void CommitCodeToRegister()
        {
            DataType.CommitValue(Code, Register.Content, 0);
        }
    }
}
