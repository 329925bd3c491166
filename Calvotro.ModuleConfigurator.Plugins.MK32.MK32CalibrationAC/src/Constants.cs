/*
 * Holds two fixed Russian prompt texts for the calibration page.
 */
namespace Calvotro.ModuleConfigurator.Plugins.MK32.MK32CalibrationAC;

public static class Constants
{
    public const string ConnectToModule = "Установите связь с модулем.";
    public const string LockAlarm = "Заблокируйте сигнализацию.";
}
