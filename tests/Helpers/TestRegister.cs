using System;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;

namespace Calvotro.ModuleConfigurator.Tests.Helpers
{
    public class TestRegister : IRegister
    {
        public TestRegister(int address, params byte[] content)
        {
            Address = address;
            Content = content;
        }

        public int Address { get; }

        public int Size => Content.Length;

        public byte[] Content { get; }

        public ERegisterAccessMode AccessMode => ERegisterAccessMode.ReadWrite;

        public event Action<IRegister> ContentChanged;

        public void CopyToContent(int sourceAddress, byte[] sourceData, bool isFinalCopy)
        {
            for (var i = 0; i < sourceData.Length; i++)
            {
                var index = sourceAddress + i - Address;
                if (index >= 0 && index < Size)
                    Content[index] = sourceData[i];
            }

            if (isFinalCopy)
                ContentChanged?.Invoke(this);
        }
    }
}
