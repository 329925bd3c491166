/*
 * Base types reported by IDataType.BaseType. They are stored as a byte, and each member's value is
 * fixed explicitly.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Configurations
{
    public enum EBaseType : byte
    {
        Float = 0,
        Ulong = 1,
        Long = 2,
        Ushort = 3,
        Short = 4,
        Byte = 5,
        Char = 6,
        Byte64 = 7,
        None = 8,
        CustomStruct = 9
    }
}
