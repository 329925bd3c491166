/*
 * Holds one process-wide protection flag in a static property.
 */
namespace Calvotro.ModuleConfigurator.Interfaces
{
    public class ProgramAccessLevel
    {
        public static bool IsProtected { get; set; }
    }
}
