/*
 * Describes a fixed-length array cell in a byte buffer, with Count elements of the base type
 * stored back to back. The base DataType holds the BaseType and gives the size of one element.
 * This class multiplies that size by Count and replaces the per-value conversions. FetchValue and
 * CommitValue move ushort[], byte[] or code-page-1251 strings between the buffer and objects, and
 * ConvertToString renders arrays as space-separated hex. TryParse and Parse read byte hex text and
 * plain strings back. Float and the other numeric base types are skipped or rejected with an
 * exception, depending on the method.
 */
using System;
using System.Text;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProviderDataTypes.DataTypes
{
    public class ArrayDataType : DataType
    {
        /// <summary>
        /// Only FetchValue takes this lock; the other members run without it.
        /// </summary>
        private readonly object locker = new object();

        /// <summary>
        /// Count is the number of elements, not bytes; CellTypeName is left null by this
        /// constructor.
        /// </summary>
        public ArrayDataType(EBaseType baseType, ushort usCount)
            : base(baseType)
        {
            Count = usCount;
        }

        /// <summary>
        /// The base constructor keeps strCellTypeName only when it is non-empty; otherwise
        /// CellTypeName stays null.
        /// </summary>
        public ArrayDataType(EBaseType baseType, ushort count, string strCellTypeName)
            : base(baseType, strCellTypeName)
        {
            Count = count;
        }

        public ushort Count { get; }

        public override uint GetByteLength()
        {
            // Total size is the per-element size times Count. For example, a Ushort array with
            // Count 10 takes 2 * 10 = 20 bytes, and a Char array with Count 32 takes 32 bytes.
            return base.GetByteLength() * Count;
        }

        /// <summary>
        ///     Возвращает стандартное значение ячейки заданного типа.
        /// </summary>
        public override object DefaultValue(int length, int nStartIndex)
        {
            // Values are decoded from a freshly allocated, zero-filled buffer of length bytes, so
            // the result is an all-zero array or an empty string. nStartIndex plus the array's
            // byte size must fit within length, or the copy throws.
            var arTemp = new byte[length];
            object oValue = null;
            switch (BaseType)
            {
                case EBaseType.Float:
                    break;
                case EBaseType.Ushort:
                    var arUInt16 = new ushort[Count];
                    // Buffer.BlockCopy counts in bytes, so Count elements need Count *
                    // sizeof(ushort) bytes.
                    Buffer.BlockCopy(arTemp, nStartIndex, arUInt16, 0, Count * sizeof(ushort));
                    oValue = arUInt16;
                    break;
                case EBaseType.Byte:
                    var arByte = new byte[Count];
                    Array.ConstrainedCopy(arTemp, nStartIndex, arByte, 0, Count);
                    oValue = arByte;
                    break;
                case EBaseType.Char:
                    var nStrLength = 0;
                    while ((nStrLength) < Count)
                    {
                        if (arTemp[nStartIndex + nStrLength++] == 0)
                            break;
                    }
                    // With the zero-filled buffer and Count of at least 1, the first byte read is
                    // zero. The loop stops with nStrLength at 1, and this step brings it to 0 so
                    // the terminator is not part of the string.
                    nStrLength--;
                    oValue = Encoding.GetEncoding(1251).GetString(arTemp, nStartIndex, nStrLength);
                    break;
                case EBaseType.Ulong:
                case EBaseType.Long:
                case EBaseType.Short:
                case EBaseType.Byte64:
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return oValue;
        }

        /// <summary>
        ///     Возвращает значение ячейки, расположенной по заданному индексу.
        /// </summary>
        public override object FetchValue(byte[] arData, int nStartIndex)
        {
            lock (locker)
            {
                object oValue = null;
                switch (BaseType)
                {
                    case EBaseType.Float:
                        break;
                    case EBaseType.Ushort:
                        var arUInt16 = new ushort[Count];
                        // Elements are copied in the machine's byte order. For Count 3 at
                        // nStartIndex 4, buffer bytes 4 through 9 become three ushort values.
                        Buffer.BlockCopy(arData, nStartIndex, arUInt16, 0, Count * sizeof(ushort));
                        oValue = arUInt16;
                        break;
                    case EBaseType.Byte:
                        var arByte = new byte[Count];
                        // Array.ConstrainedCopy either copies all Count bytes or throws, so a
                        // too-short arData gives an exception and never a partially filled array.
                        Array.ConstrainedCopy(arData, nStartIndex, arByte, 0, Count);
                        oValue = arByte;
                        break;
                    case EBaseType.Char:
                        // The string ends at the first zero byte, at Count characters or at the end
                        // of arData, whichever comes first.
                        var nLength = 0;
                        while (nLength < Count && nStartIndex + nLength < arData.Length)
                        {
                            if (arData[nStartIndex + nLength] == 0)
                                break;
                            nLength++;
                        }
                        // Code page 1251 is single-byte, so nLength bytes give nLength characters.
                        // For example, bytes 41 42 00 with Count 8 stop at index 2 and give a
                        // two-character string.
                        oValue = Encoding.GetEncoding(1251).GetString(arData, nStartIndex, nLength);
                        break;
                    case EBaseType.Ulong:
                    case EBaseType.Long:
                    case EBaseType.Short:
                    case EBaseType.Byte64:
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                return oValue;
            }
        }

        /// <summary>
        ///     Записывает новое значения в ячейку, расположенную по заданному индексу.
        /// </summary>
        public override void CommitValue(object oValue, byte[] arData, int nDestinationIndex)
        {
            //если значение не задано - игнорируем
            if (oValue == null) return;

            switch (BaseType)
            {
                case EBaseType.Float:
                    break;
                case EBaseType.Ushort:
                    // The boxed value must be exactly a ushort[]. The number of bytes copied comes
                    // from Count, not from the array's own length.
                    var arUInt16 = oValue as ushort[];
                    if (arUInt16 != null)
                        Buffer.BlockCopy(arUInt16, 0, arData, nDestinationIndex, Count * sizeof(ushort));
                    else
                        throw new ArgumentException();
                    break;
                case EBaseType.Byte:
                    // A shorter array, which TryParse accepts, writes its own bytes only.
                    var ar = oValue as byte[];
                    if (ar != null)
                        Array.ConstrainedCopy(ar, 0, arData, nDestinationIndex, Math.Min(ar.Length, Count));
                    else
                        throw new ArgumentException();
                    break;
                case EBaseType.Char:
                    var str = oValue as string;
                    if (str != null)
                    {
                        // The appended zero marks the end of the string for FetchValue when it
                        // fits, and 1251 gives one byte per character. With Count 8, "ABC" becomes
                        // 4 bytes and only those 4 are written, leaving the rest of the cell as it
                        // was. A string of 8 or more characters is cut at Count bytes and gets no
                        // terminator, which FetchValue handles because it stops at Count.
                        var strNew = str + '\0';
                        Array.ConstrainedCopy(Encoding.GetEncoding(1251).GetBytes(strNew), 0, arData, nDestinationIndex,
                            Math.Min(strNew.Length, Count));
                    }
                    else
                        throw new ArgumentException();
                    break;
                // These base types are ignored here: nothing is written and nothing is thrown.
                case EBaseType.Ulong:
                case EBaseType.Long:
                case EBaseType.Short:
                case EBaseType.Byte64:
                default:
                    break;
            }
        }

        /// <summary>
        ///     Переводит значение ячейки в строку с учетом единиц.
        /// </summary>
        /// <param name="oValue">Значение для конвертации.</param>
        /// <param name="formatMeasure">Формат вывода.</param>
        /// <returns>Возвращает строковое представление значения.</returns>
        public override string ConvertToString(object oValue, IFormatMeasure formatMeasure)
        {
            //если значения нет - ничего не возвращаем
            if (oValue == null) return null;

            string strValue = null;
            switch (BaseType)
            {
                case EBaseType.Float:
                    throw new ArgumentException();
                case EBaseType.Ushort:
                    var uis = oValue as ushort[];
                    if (uis != null)
                    {
                        // Each element becomes four hex digits and a space, so the capacity of 5
                        // characters per element fits exactly. For example, {0x1A, 0x2B} gives
                        // "001A 002B ".
                        var sb = new StringBuilder(uis.Length * 5);
                        foreach (var ui in uis)
                            sb.AppendFormat("{0:X4} ", ui);
                        strValue = sb.ToString();
                    }
                    else
                        throw new ArgumentException();
                    break;
                case EBaseType.Byte:
                    var arBytes = oValue as byte[];
                    if (arBytes != null)
                    {
                        // Each byte takes two hex digits and a space; {10, 255} gives "0A FF ",
                        // trailing space included.
                        var sb = new StringBuilder(arBytes.Length * 3);
                        foreach (var ui in arBytes)
                            sb.AppendFormat("{0:X2} ", ui);
                        strValue = sb.ToString();
                    }
                    else
                        throw new ArgumentException();
                    break;
                case EBaseType.Char:
                    // A string value passes through unchanged.
                    strValue = oValue.ToString();
                    break;
                case EBaseType.Ulong:
                case EBaseType.Long:
                case EBaseType.Short:
                case EBaseType.Byte64:
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return strValue;
        }

        /// <summary>
        ///     Переводит строку в значение согласно типу.
        /// </summary>
        /// <param name="strValue">Строка для перевода.</param>
        /// <param name="formatMeasure">Формат перевода.</param>
        /// <param name="oValue">Возвращаемое значение.</param>
        /// <returns>Возвращает признак успешности преобразования, при положительном результате в oValue возвращает значение.</returns>
        public override bool TryParse(string strValue, IFormatMeasure formatMeasure, out object oValue)
        {
            oValue = null;
            //если значения нет - ничего не возвращаем
            if (strValue == null) return false;

            var resultParse = false;
            switch (BaseType)
            {
                // Float and Ushort text is not parsed: the result is false and oValue stays null.
                case EBaseType.Float:
                    break;
                case EBaseType.Ushort:
                    break;
                case EBaseType.Byte:
                    if (string.IsNullOrEmpty(strValue))
                        return false;
                    // Tokens are split on single spaces. A token that is not a hex byte, or the
                    // empty one between double spaces, makes the result false.
                    var bytesStrValues = strValue.Trim(' ').Split(' ');
                    var bytes = new byte[bytesStrValues.Length];
                    for (var i = 0; i < bytes.Length; i++)
                        if (!byte.TryParse(bytesStrValues[i], System.Globalization.NumberStyles.HexNumber, null, out bytes[i]))
                            return false;

                    // Example: "0A FF" with Count 4 gives {10, 255} and true. Five tokens with
                    // Count 4 give false, yet oValue still holds all five bytes.
                    resultParse = bytes.Length <= Count;

                    oValue = bytes;
                    break;
                case EBaseType.Char:
                    // Text longer than Count returns false, but oValue still carries its first
                    // Count characters.
                    resultParse = strValue.Length <= Count;
                    oValue = strValue.Substring(0, Math.Min(strValue.Length, Count));
                    break;
                case EBaseType.Ulong:
                case EBaseType.Long:
                case EBaseType.Short:
                case EBaseType.Byte64:
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return resultParse;
        }

        /// <summary>
        ///     Переводит строку в значение согласно типу.
        /// </summary>
        /// <param name="strValue">Строка для перевода.</param>
        /// <param name="formatMeasure">Формат перевода.</param>
        /// <returns>Возвращает значение в случае успешного парсинга, в случае ошибки возвращает по умолчанию.</returns>
        public override object Parse(string strValue, IFormatMeasure formatMeasure)
        {
            object oValue = null;
            //если значения нет - ничего не возвращаем
            if (strValue == null) return null;

            switch (BaseType)
            {
                // Float and Ushort text yields null.
                case EBaseType.Float:
                    break;
                case EBaseType.Ushort:
                    break;
                case EBaseType.Byte:
                    // Trimmed as in TryParse, so the trailing space of ConvertToString's output
                    // yields no empty token.
                    var bytesStrValues = strValue.Trim(' ').Split(' ');
                    var bytes = new byte[bytesStrValues.Length];
                    // Only the first Count tokens are parsed. With Count 2, "01 02 03" yields {1,
                    // 2, 0}, a three-element array whose last entry stays zero. An invalid token
                    // makes byte.Parse throw FormatException, which is not caught here.
                    var count = bytes.Length <= Count ? bytes.Length : Count;
                    for (var i = 0; i < count; i++)
                        bytes[i] = byte.Parse(bytesStrValues[i], System.Globalization.NumberStyles.HexNumber);
                    oValue = bytes;
                    break;
                case EBaseType.Char:
                    // Longer text is cut to Count characters with no error, unlike TryParse, which
                    // reports false.
                    oValue = strValue.Substring(0, Math.Min(strValue.Length, Count));
                    break;
                case EBaseType.Ulong:
                case EBaseType.Long:
                case EBaseType.Short:
                case EBaseType.Byte64:
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return oValue;
        }

        public override object Clone()
        {
            // The copy repeats BaseType, Count and CellTypeName and gets its own new lock object.
            return new ArrayDataType(BaseType, Count, CellTypeName);
        }
    }
}
