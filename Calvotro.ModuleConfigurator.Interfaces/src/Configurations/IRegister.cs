/*
 * Addressed byte buffer with a size and an access mode. CopyToContent takes source data with its
 * address, and ContentChanged passes the register whose content changed.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Configurations
{
    using System;

    public interface IRegister
    {
        int Address { get; }

        int Size { get; }

        byte[] Content { get; }

        ERegisterAccessMode AccessMode { get; }

        void CopyToContent(int sourceAddress, byte[] sourceData, bool isFinalCopy);

        event Action<IRegister> ContentChanged;
    }
}
