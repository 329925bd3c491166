/*
 * Packs register descriptions into address windows of at most splitNumber bytes. SplitRegisters
 * cuts each register larger than the window into consecutive window-sized pieces, packs the
 * remaining registers in address order into shared windows, and then folds any window lying wholly
 * inside another window into it. Each RegistersGroup keeps the RegisterInfo objects it covers. Its
 * Content property builds the window's bytes on demand by copying each register's bytes, clipped
 * to the window, and leaves uncovered bytes zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calvotro.ModuleConfigurator.Splitter
{
    public static class RegistersSplitter
    {
        /// <summary>
        /// When fillWithZeros is true, registers may share a window even with unused bytes between
        /// them, and those bytes read back as zero. When it is false, a register joins a window
        /// only if it starts no later than the previous register ends.
        /// </summary>
        public static List<RegistersGroup> SplitRegisters(List<RegisterInfo> registerInfos, int splitNumber, bool fillWithZeros = true)
        {
            var result = new List<RegistersGroup>();

            // разделяем всё, что > splitNumber на составляющие по splitNumber
            var elementsToSplit = registerInfos.FindAll(x => x.Size > splitNumber);
            foreach (var elementToSplit in elementsToSplit)
            {
                // For example, Size 10 with splitNumber 4 gives two full pieces of 4 and a
                // remainder of 2. That makes three parts, at Address, Address+4 and Address+8.
                int splitQuantity = elementToSplit.Size / splitNumber;
                int splitFractionalPart = elementToSplit.Size % splitNumber;
                int amountSplitParts = splitQuantity;
                if (splitFractionalPart > 0)
                {
                    amountSplitParts++;
                }

                int address = elementToSplit.Address;
                for (int i = 0; i < splitQuantity; i++)
                {
                    var group = new RegistersGroup(address, splitNumber);
                    // Each piece stores the whole register with its original address, size and
                    // content, not a slice. Content later uses that original address to clip out
                    // only the bytes of this piece's window.
                    group.RegisterInfos.Add(new RegisterInfo(elementToSplit.Address, elementToSplit.Size, amountSplitParts, elementToSplit.Content));

                    result.Add(group);

                    address += splitNumber;
                }

                if (splitFractionalPart > 0)
                {
                    var group = new RegistersGroup(address, splitFractionalPart);
                    group.RegisterInfos.Add(new RegisterInfo(elementToSplit.Address, elementToSplit.Size, amountSplitParts, elementToSplit.Content));

                    result.Add(group);
                }
            }

            // разделяем всё, что <= splitNumber
            var elementsToGroup = registerInfos.FindAll(x => x.Size <= splitNumber);
            // Packing compares each register only with the start of the current window, so the
            // registers must be in address order or a later window could start below an earlier
            // one.
            elementsToGroup.Sort((x1, x2) => x1.Address.CompareTo(x2.Address));
            if (elementsToGroup.Count > 0)
            {
                // The window opens sized to the first register but still empty. The loop below
                // adds that first register too, because its end always fits within Address +
                // splitNumber.
                var group = new RegistersGroup(elementsToGroup[0].Address, elementsToGroup[0].Size);
                result.Add(group);

                if (fillWithZeros)
                {
                    foreach (var registerInfo in elementsToGroup)
                    {
                        // For example, with splitNumber 8 and a window at 0, a register at 5 of
                        // size 2 fits because it ends at 7. One at 6 of size 4 ends at 10, so it
                        // starts a new window at 6.
                        if (registerInfo.Address + registerInfo.Size <= group.Address + splitNumber)
                        {
                            group.RegisterInfos.Add(registerInfo);
                            // The size is recomputed from the furthest register end, so a shorter
                            // register added later never shrinks the window.
                            group.Size = group.RegisterInfos.Max(x => x.Address + x.Size) - group.Address;
                        }
                        else
                        {
                            group = new RegistersGroup(registerInfo.Address, registerInfo.Size);
                            group.RegisterInfos.Add(registerInfo);
                            result.Add(group);
                        }
                    }
                }
                else
                {
                    var previousRegisterInfo = elementsToGroup[0];
                    foreach (var registerInfo in elementsToGroup)
                    {
                        // The second test rejects any register that starts after the previous
                        // register's end. For example, after a register at 0 of size 2, a register
                        // at 3 opens a new window, while one at 2 can join.
                        if (registerInfo.Address + registerInfo.Size <= group.Address + splitNumber && !(previousRegisterInfo.Address + previousRegisterInfo.Size < registerInfo.Address))
                        {
                            group.RegisterInfos.Add(registerInfo);
                            group.Size = group.RegisterInfos.Max(x => x.Address + x.Size) - group.Address;
                        }
                        else
                        {
                            group = new RegistersGroup(registerInfo.Address, registerInfo.Size);
                            group.RegisterInfos.Add(registerInfo);
                            result.Add(group);
                        }

                        previousRegisterInfo = registerInfo;
                    }
                }
            }

            // Split pieces and packed windows can overlap. Windows fully contained in another are
            // merged so each address range appears once.
            return CombineRegistersGroupsWithTheSameAddress(result);
        }

        /// <summary>
        /// For each byte address covered by any register, ORs together the bytes of every register
        /// covering that address and writes the result back into all of them. The Content arrays
        /// are changed in place, so overlapping registers end up holding identical bytes there.
        /// </summary>
        private static void JoinSameBytes(List<RegisterInfo> registerInfos)
        {
            foreach (var registerInfo in registerInfos)
            {
                int minAddress = registerInfo.Address;
                int maxAddress = registerInfo.Address + registerInfo.Content.Length - 1;
                for (int address = minAddress, i = 0; address <= maxAddress; address++, i++)
                {
                    byte currentByte = registerInfo.Content[i];

                    var foundRegisterInfos = registerInfos.FindAll(x => x.Address <= address && address < x.Address + x.Content.Length);
                    foundRegisterInfos.ForEach(x => currentByte |= x.Content[address - x.Address]);
                    foundRegisterInfos.ForEach(x => x.Content[address - x.Address] = currentByte);
                }
            }
        }

        private static List<RegistersGroup> CombineRegistersGroupsWithTheSameAddress(List<RegistersGroup> registersGroups)
        {
            var result = new List<RegistersGroup>();
            result.AddRange(registersGroups);

            for (int i = 0; i < result.Count; i++)
            {
                var curGroup = result[i];
                var minFrontCurGroup = curGroup.Address;
                var maxFrontCurGroup = curGroup.Address + curGroup.Size;

                // Finds another window whose range fully contains the current one. If several
                // match, the first in list order receives the registers. Two windows with
                // identical ranges merge into whichever is checked second.
                var foundBiggerGroup = result.FindAll(x => x != curGroup && x.Address <= minFrontCurGroup && !(maxFrontCurGroup > x.Address + x.Size));
                if (foundBiggerGroup.Count > 0)
                {
                    foundBiggerGroup[0].RegisterInfos.AddRange(curGroup.RegisterInfos);
                    result.Remove(curGroup);
                    // Removing shifts the following windows down by one, so the index is stepped
                    // back to avoid skipping one.
                    i--;
                }
            }

            return result;
        }
    }

    public class RegistersGroup
    {
        public RegistersGroup(int address, int size)
        {
            Address = address;
            Size = size;

            RegisterInfos = new List<RegisterInfo>();
        }

        public int Address { get; }
        public int Size { get; internal set; }
        /// <summary>
        /// Rebuilt on every read into a new zero-filled array of Size bytes. Where registers
        /// overlap, bytes from registers later in RegisterInfos overwrite earlier ones.
        /// </summary>
        public byte[] Content
        {
            get
            {
                var result = new byte[Size];
                foreach (RegisterInfo registerInfo in RegisterInfos)
                {
                    CopyToContent(registerInfo.Address, registerInfo.Content, result);
                }

                return result;
            }
        }
        public List<RegisterInfo> RegisterInfos { get; }

        private void CopyToContent(int sourceAddress, byte[] sourceData, byte[] destData)
        {
            // Sources that are empty, or that lie entirely outside the window, contribute nothing.
            if (sourceData == null
                || sourceData.Length == 0
                || sourceAddress + sourceData.Length < Address
                || Address + Size <= sourceAddress)
            {
                return;
            }

            int destStartIndex = 0;
            int sourceStartIndex = 0;
            int length = 0;
            if (Address < sourceAddress)
            {
                destStartIndex = sourceAddress - Address;
            }
            else if (Address > sourceAddress)
            {
                sourceStartIndex = Address - sourceAddress;
            }

            // The four branches cover a source inside the window, a source overlapping the
            // window's start, a source covering the whole window, and a source overlapping its
            // end. For example, a window at 8 of size 2 and a source at 0 of length 10 take the
            // second branch: length = 0 + 10 - 8 = 2, so source bytes 8 and 9 land at window bytes
            // 0 and 1.
            if (Address <= sourceAddress && sourceAddress + sourceData.Length <= Address + Size)
            {
                length = sourceData.Length;
            }
            else if (Address >= sourceAddress && sourceAddress + sourceData.Length <= Address + Size)
            {
                length = sourceAddress + sourceData.Length - Address;
            }
            else if (Address >= sourceAddress && sourceAddress + sourceData.Length > Address + Size)
            {
                length = Size;
            }
            else if (Address <= sourceAddress && sourceAddress + sourceData.Length > Address + Size)
            {
                length = Address + Size - sourceAddress;
            }

            Array.Copy(sourceData, sourceStartIndex, destData, destStartIndex, length);
        }
    }

    /// <summary>
    /// Size is stored separately from Content and need not match its length. Copying into a window
    /// uses Content's length, while grouping uses Size.
    /// </summary>
    public class RegisterInfo
    {
        public RegisterInfo(int address, int size, int amountSplitParts, byte[] content)
        {
            Address = address;
            Size = size;
            AmountSplitParts = amountSplitParts;
            Content = content;
        }

        public RegisterInfo(int address, int size, byte[] content) : this(address, size, 1, content)
        {

        }

        /// <summary>
        /// Creates a register with an empty content array. Such a register still takes space in a
        /// window, but Content leaves its bytes zero.
        /// </summary>
        public RegisterInfo(int address, int size, int amountSplitParts) : this(address, size, amountSplitParts, new byte[0])
        {
            
        }

        public byte[] Content { get; }
        public int Address { get; }
        public int Size { get; }
        public int AmountSplitParts { get; }
    }
}
