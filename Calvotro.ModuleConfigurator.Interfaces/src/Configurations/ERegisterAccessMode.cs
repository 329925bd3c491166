/*
 * Access allowed on an IRegister, stored as a byte.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Configurations
{
    public enum ERegisterAccessMode : byte
    {
        ReadWrite,
        ReadOnly,
        WriteOnly,
        None
    }
}
