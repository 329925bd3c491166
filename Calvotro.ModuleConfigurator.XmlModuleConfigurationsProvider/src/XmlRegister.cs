/*
 * Models a block of module memory at an address and size, filled from incoming data blocks that
 * may overlap it only in part. Bytes collect in a private staging buffer. Only a final copy
 * publishes them to Content and raises ContentChanged, so listeners never see a half-filled
 * register.
 */
using System;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider
{
    public class XmlRegister : IRegister
    {
        private readonly byte[] tempContent;

        public XmlRegister(int address, int size, ERegisterAccessMode accessMode)
        {
            Address = address;
            Size = size;
            Content = new byte[Size];
            tempContent = new byte[Size];
            AccessMode = accessMode;
        }

        public int Address { get; set; }
        public int Size { get; set; }
        public byte[] Content { get; }
        public ERegisterAccessMode AccessMode { get; set; }
        public event Action<IRegister> ContentChanged;

        public void CopyToContent(int sourceAddress, byte[] sourceData, bool isFinalCopy)
        {
            // Null, empty or fully out-of-range blocks are ignored, and then nothing is published
            // even when isFinalCopy is set. Staged bytes that a block does not cover keep their
            // earlier values.
            if (sourceData == null || sourceData.Length == 0 ||
                sourceAddress + sourceData.Length < Address || sourceAddress >= Address + Size)
            {
                return;
            }

            int destinationOffsetInContent = 0;
            int sourceOffsetInData = 0;
            int bytesCountForCopy = 0;

            if (Address < sourceAddress)
            {
                destinationOffsetInContent = sourceAddress - Address;
            }
            else if (Address > sourceAddress)
            {
                sourceOffsetInData = Address - sourceAddress;
            }

            // Examples with Address 10 and Size 4: a 4-byte block at 8 puts its bytes 2–3 into
            // slots 0–1. A 4-byte block at 12 puts its bytes 0–1 into slots 2–3. A 10-byte block
            // at 8 fills all 4 slots from its offset 2.
            if (Address <= sourceAddress && sourceAddress + sourceData.Length <= Address + Size)
            {
                bytesCountForCopy = sourceData.Length;
            }
            else if (Address >= sourceAddress)
            {
                if (sourceAddress + sourceData.Length <= Address  + Size)
                {
                    bytesCountForCopy = sourceAddress + sourceData.Length - Address;
                }
                else if (sourceAddress + sourceData.Length > Address + Size)
                {
                    bytesCountForCopy = Size;
                }
            } 
            else if (Address <= sourceAddress && sourceAddress + sourceData.Length > Address + Size)
            {
                bytesCountForCopy = (Address + Size) - sourceAddress;
            }

            Array.Copy(sourceData, sourceOffsetInData, tempContent, destinationOffsetInContent,
                bytesCountForCopy);

            if (!isFinalCopy)
            {
                return;
            }

            // Publishes the whole staging buffer, not just this block's bytes, before notifying
            // listeners.
            Array.Copy(tempContent, Content, tempContent.Length);
            OnContentChanged();
        }

        private void OnContentChanged()
        {
            ContentChanged?.Invoke(this);
        }
    }
}
