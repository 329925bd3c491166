/*
 * Holds two user-facing message strings for the calibration form.
 */
namespace Calvotro.ModuleConfigurator.Plugins.MK32.MK32CalibrationDC
{
    public static class Constants
    {
        public const string ConnectToModule = "Установите связь с модулем.";
        public const string LockAlarm = "Заблокируйте сигнализацию.";
    }
}
