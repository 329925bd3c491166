/*
 * Describes a single-value cell of a byte buffer by its EBaseType and an optional CellTypeName.
 * The base type fixes the cell's size, CLR type, type code and minimum value. FetchValue and
 * CommitValue decode and encode the cell at a given index with BitConverter, or with code page
 * 1251 for Char. ConvertToString, TryParse and Parse translate between values and text. When an
 * IFormatMeasure is given, they pass the number through its ScaleValue, or through its
 * IsAdmissible and UnScaleValue checks. Most members are virtual, so ArrayDataType replaces sizing
 * and conversion while keeping BaseType and CellTypeName.
 */
using System;
using System.Linq;
using System.Text;
using NLog;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProviderDataTypes.DataTypes
{
    public class DataType : IDataType, ICloneable
    {
		/// <summary>
		/// This NLog logger is used only by the catch blocks of TryParse and Parse, to record the
		/// exception they swallow.
		/// </summary>
		private readonly Logger logger = LogManager.GetCurrentClassLogger();

        public DataType(EBaseType baseType)
        {
            // CellTypeName stays null when this constructor is used alone.
            BaseType = baseType;
        }

        public DataType(EBaseType baseType, string strCellTypeName) : this(baseType)
        {
            // A null or empty strCellTypeName leaves CellTypeName null rather than empty.
            if (!string.IsNullOrEmpty(strCellTypeName))
                CellTypeName = strCellTypeName;
        }

        /// <summary>
        /// In the base type this does nothing for any version.
        /// </summary>
        public virtual void FilterByVersion(IVersion version)
        {
        }

        public EBaseType BaseType { get; }

        public string CellTypeName { get; }

        /// <summary>
        ///     Возвращает размер данных в вибраторе.
        /// </summary>
        public virtual uint GetByteLength()
        {
            // Ulong and Long are 32-bit here (uint and int, as GetBaseType shows), so they take 4
            // bytes, like Float.
            uint byteLength = 0;
            switch (BaseType)
            {
                case EBaseType.Float:
                case EBaseType.Ulong:
                case EBaseType.Long:
                    byteLength = 4;
                    break;
                case EBaseType.Ushort:
                case EBaseType.Short:
                    byteLength = 2;
                    break;
                case EBaseType.Byte:
                case EBaseType.Char:
                // A HexUInt8 cell is one byte, as FetchValue and CommitValue read and write it.
                case EBaseType.Byte64:
                    byteLength = 1;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return byteLength;
        }

        public TypeCode GetBaseTypeCode()
        {
            // Char and Byte64 report Byte because each is stored as one byte. An unknown value
            // gives TypeCode.Empty instead of throwing.
            switch (BaseType)
            {
                case EBaseType.Float:
                    return TypeCode.Single;
                case EBaseType.Ulong:
                    return TypeCode.UInt32;
                case EBaseType.Long:
                    return TypeCode.Int32;
                case EBaseType.Ushort:
                    return TypeCode.UInt16;
                case EBaseType.Short:
                    return TypeCode.Int16;
                case EBaseType.Byte:
                    return TypeCode.Byte;
                case EBaseType.Char:
                    return TypeCode.Byte;
                case EBaseType.Byte64:
                    return TypeCode.Byte;
                default:
                    return TypeCode.Empty;
            }
        }

        public Type GetBaseType()
        {
            // The types match the boxed types that FetchValue produces, except for Char:
            // FetchValue returns a char, while this reports byte. An unknown value gives null.
            switch (BaseType)
            {
                case EBaseType.Float:
                    return typeof(float);
                case EBaseType.Ulong:
                    return typeof(uint);
                case EBaseType.Long:
                    return typeof(int);
                case EBaseType.Ushort:
                    return typeof(ushort);
                case EBaseType.Short:
                    return typeof(short);
                case EBaseType.Byte:
                    return typeof(byte);
                case EBaseType.Char:
                    return typeof(byte);
                case EBaseType.Byte64:
                    return typeof(byte);
                default:
                    return null;
            }
        }

        public object GetMinValue()
        {
            // Each minimum is boxed as the same CLR type that GetBaseType reports; -32768 equals
            // short.MinValue. An unknown value gives null.
            switch (BaseType)
            {
                case EBaseType.Float:
                    return float.MinValue;
                case EBaseType.Ulong:
                    return (uint) 0;
                case EBaseType.Long:
                    return int.MinValue;
                case EBaseType.Ushort:
                    return (ushort) 0;
                case EBaseType.Short:
                    return (short) -32768;
                case EBaseType.Byte:
                    return (byte) 0;
                case EBaseType.Char:
                    return (byte) 0;
                case EBaseType.Byte64:
                    return (byte) 0;
                default:
                    return null;
            }
        }

        /// <summary>
        ///     Возвращает дефолтное значение ячейки.
        /// </summary>
        public virtual object DefaultValue(int length, int startIndex)
        {
            // Values are decoded from a fresh zero-filled buffer of length bytes, so numbers come
            // out as zero of the matching type. startIndex plus GetByteLength must be within
            // length, or BitConverter throws. Unlike FetchValue, an unknown base type matches no
            // case and yields null instead of an exception.
            var byteData = new byte[length];
            object value = null;
            switch (BaseType)
            {
                case EBaseType.Float:
                    value = BitConverter.ToSingle(byteData, startIndex);
                    break;
                case EBaseType.Ulong:
                    value = BitConverter.ToUInt32(byteData, startIndex);
                    break;
                case EBaseType.Long:
                    value = BitConverter.ToInt32(byteData, startIndex);
                    break;
                case EBaseType.Ushort:
                    value = BitConverter.ToUInt16(byteData, startIndex);
                    break;
                case EBaseType.Short:
                    value = BitConverter.ToInt16(byteData, startIndex);
                    break;
                case EBaseType.Byte:
                    value = byteData[startIndex];
                    break;
                case EBaseType.Char:
                    // Char decodes the single zero byte through code page 1251 and returns the
                    // first char.
                    value = Encoding.GetEncoding(1251).GetChars(byteData, startIndex, 1)[0];
                    break;
                case EBaseType.Byte64:
                    value = byteData[startIndex];
                    break;
            }
            return value;
        }

        /// <summary>
        ///     Возвращает значение ячейки, расположенной по заданному индексу.
        /// </summary>
        public virtual object FetchValue(byte[] data, int startIndex)
        {
            // Multi-byte values are read in the machine's byte order, as BitConverter does. For
            // example, Ushort bytes 34 12 at startIndex give 0x1234 on a little-endian machine.
            object value = null;
            switch (BaseType)
            {
                case EBaseType.Float:
                    value = BitConverter.ToSingle(data, startIndex);
                    break;
                case EBaseType.Ulong:
                    value = BitConverter.ToUInt32(data, startIndex);
                    break;
                case EBaseType.Long:
                    value = BitConverter.ToInt32(data, startIndex);
                    break;
                case EBaseType.Ushort:
                    value = BitConverter.ToUInt16(data, startIndex);
                    break;
                case EBaseType.Short:
                    value = BitConverter.ToInt16(data, startIndex);
                    break;
                case EBaseType.Byte:
                    value = data[startIndex];
                    break;
                case EBaseType.Char:
                    // Exactly one byte is decoded, which gives one char because 1251 is a
                    // single-byte code page.
                    value = Encoding.GetEncoding(1251).GetChars(data, startIndex, 1)[0];
                    break;
                case EBaseType.Byte64:
                    value = data[startIndex];
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return value;
        }

        /// <summary>
        ///     Записывает новое значения в ячейку, расположенную по заданному индексу.
        /// </summary>
        public virtual void CommitValue(object value, byte[] data, int destinationIndex)
        {
            //если значение не задано - игнорируем
            if (value == null || data == null)
                return;

            // Each case writes only when the boxed value has exactly the expected type. A boxed
            // int given to a Ushort cell, for example, leaves data unchanged and raises no error.
            // The number of bytes written matches GetByteLength.
            switch (BaseType)
            {
                case EBaseType.Float:
                    float floatValue;
                    if (value is float)
                    {
                        floatValue = (float) value;
                        // BitConverter.GetBytes gives exactly 4 bytes for a float. ConstrainedCopy
                        // throws, without a partial write, if fewer than 4 bytes remain from
                        // destinationIndex.
                        Array.ConstrainedCopy(BitConverter.GetBytes(floatValue), 0, data, destinationIndex, 4);
                    }
                    break;
                case EBaseType.Ulong:
                    uint uint32Value;
                    if (value is uint)
                    {
                        uint32Value = (uint) value;
                        Array.ConstrainedCopy(BitConverter.GetBytes(uint32Value), 0, data, destinationIndex, 4);
                    }
                    break;
                case EBaseType.Long:
                    int int32Value;
                    if (value is int)
                    {
                        int32Value = (int) value;
                        Array.ConstrainedCopy(BitConverter.GetBytes(int32Value), 0, data, destinationIndex, 4);
                    }
                    break;
                case EBaseType.Ushort:
                    ushort uint16Value;
                    if (value is ushort)
                    {
                        uint16Value = (ushort) value;
                        Array.ConstrainedCopy(BitConverter.GetBytes(uint16Value), 0, data, destinationIndex, 2);
                    }
                    break;
                case EBaseType.Short:
                    short int16Value;
                    if (value is short)
                    {
                        int16Value = (short) value;
                        Array.ConstrainedCopy(BitConverter.GetBytes(int16Value), 0, data, destinationIndex, 2);
                    }
                    break;
                case EBaseType.Byte:
                    byte uint8Value;
                    if (value is byte)
                    {
                        uint8Value = (byte) value;
                        data[destinationIndex] = uint8Value;
                    }
                    break;
                case EBaseType.Char:
                    char charValue;
                    if (value is char)
                    {
                        charValue = (char) value;
                        // The char is encoded through code page 1251 into a one-byte array, and
                        // that byte is written.
                        Array.ConstrainedCopy(Encoding.GetEncoding(1251).GetBytes(new[] {charValue}, 0, 1), 0,
                            data, destinationIndex, 1);
                    }
                    break;
                case EBaseType.Byte64:
                    byte hexUint8Value;
                    if (value is byte)
                    {
                        hexUint8Value = (byte) value;
                        data[destinationIndex] = hexUint8Value;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        ///     Переводит значение ячейки в строку с учетом единиц.
        /// </summary>
        /// <param name="value">Значение для конвертации.</param>
        /// <param name="format">Формат вывода.</param>
        /// <returns>Возвращает строковое представление значения.</returns>
        public virtual string ConvertToString(object value, IFormatMeasure format)
        {
            //если значения нет - ничего не возвращаем
            if (value == null) return null;

            //если формат не задан, возвращаем как есть
            if (format == null)
                return value.ToString();

            // The stored number is widened to double so the format can scale and print it.
            double convertedValue = 0;
            switch (BaseType)
            {
                case EBaseType.Float:
                    // Float goes through its text form, with any comma turned into a dot, and is
                    // read back in the invariant culture. A comma-decimal current culture
                    // therefore still gives the same number.
                    convertedValue = Convert.ToSingle(value.ToString().Replace(',', '.'),
                        System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case EBaseType.Ulong:
                    convertedValue = Convert.ToUInt32(value);
                    break;
                case EBaseType.Long:
                    convertedValue = Convert.ToInt32(value);
                    break;
                case EBaseType.Ushort:
                    convertedValue = Convert.ToUInt16(value);
                    break;
                case EBaseType.Short:
                    convertedValue = Convert.ToInt16(value);
                    break;
                case EBaseType.Byte:
                    convertedValue = Convert.ToByte(value);
                    break;
                case EBaseType.Char:
                    break;
                case EBaseType.Byte64:
                    convertedValue = Convert.ToByte(value);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // Scaling comes before formatting: ScaleValue converts the stored number, and
            // GetStringValue renders the scaled result.
            return format.GetStringValue(format.ScaleValue(convertedValue));
        }

        /// <summary>
        ///     Переводит строку в значение согласно типу.
        /// </summary>
        /// <param name="stringValue">Строка для перевода.</param>
        /// <param name="format">Формат перевода.</param>
        /// <param name="value">Возвращаемое значение.</param>
        /// <returns>Возвращает признак успешности преобразования, при положительном результате в oValue возвращает значение.</returns>
        public virtual bool TryParse(string stringValue, IFormatMeasure format, out object value)
        {
            // value is reset first, so the null-input return leaves it null.
            value = null;
            //если значения нет - ничего не возвращаем
            if (stringValue == null) return false;

            var resultParse = false;
            //если формат не задан, возвращаем как есть
            try
            {
                if (format == null)
                {
                    // Without a format, each type uses its own TryParse in the current culture;
                    // only Float replaces commas and uses the invariant culture. On failure, value
                    // still holds the type's default, such as a boxed 0, while the result is
                    // false. An unknown base type matches no case, and the result stays false.
                    switch (BaseType)
                    {
                        case EBaseType.Float:
                            float floatValue;
                            resultParse = float.TryParse(stringValue.Replace(',', '.'),
                                System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture,
                                out floatValue);
                            value = floatValue;
                            break;
                        case EBaseType.Ulong:
                            uint uint32Value;
                            resultParse = uint.TryParse(stringValue, out uint32Value);
                            value = uint32Value;
                            break;
                        case EBaseType.Long:
                            int int32Value;
                            resultParse = int.TryParse(stringValue, out int32Value);
                            value = int32Value;
                            break;
                        case EBaseType.Ushort:
                            ushort uint16Value;
                            resultParse = ushort.TryParse(stringValue, out uint16Value);
                            value = uint16Value;
                            break;
                        case EBaseType.Short:
                            short int16Value;
                            resultParse = short.TryParse(stringValue, out int16Value);
                            value = int16Value;
                            break;
                        case EBaseType.Byte:
                            byte uint8Value;
                            resultParse = byte.TryParse(stringValue, out uint8Value);
                            value = uint8Value;
                            break;
                        case EBaseType.Char:
                            char charValue;
                            resultParse = char.TryParse(stringValue, out charValue);
                            value = charValue;
                            break;
                        case EBaseType.Byte64:
                            byte hexUint8Value;
                            resultParse = byte.TryParse(stringValue, out hexUint8Value);
                            value = hexUint8Value;
                            break;
                    }
                }
                else
                {
                    double convertedValue;
                    // With a format, the text is always read as a double in the invariant culture,
                    // accepting a comma or a dot as the decimal mark.
                    resultParse = double.TryParse(stringValue.Replace(',', '.'),
                        System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture,
                        out convertedValue);
                    if (resultParse)
                    {
                        // Admissibility is checked on the number as entered, before UnScaleValue.
                        // When it fails, value is still converted and set, but the result is
                        // false.
                        resultParse = format.IsAdmissible(convertedValue) == EValueAdmission.Normal;
                        convertedValue = format.UnScaleValue(convertedValue);
                        // Convert rounds to the nearest integer, with ties to even, so 2.5 becomes
                        // 2 for Ushort. It throws OverflowException when the number is out of
                        // range, for example 70000 for Ushort, and the catch turns that into
                        // false.
                        switch (BaseType)
                        {
                            case EBaseType.Float:
                                value = Convert.ToSingle(convertedValue);
                                break;
                            case EBaseType.Ulong:
                                value = Convert.ToUInt32(convertedValue);
                                break;
                            case EBaseType.Long:
                                value = Convert.ToInt32(convertedValue);
                                break;
                            case EBaseType.Ushort:
                                value = Convert.ToUInt16(convertedValue);
                                break;
                            case EBaseType.Short:
                                value = Convert.ToInt16(convertedValue);
                                break;
                            case EBaseType.Byte:
                                value = Convert.ToByte(convertedValue);
                                break;
                            case EBaseType.Char:
                                // Char has no numeric form, so any format makes the parse fail
                                // through the catch below.
                                throw new InvalidCastException();
                            case EBaseType.Byte64:
                                value = Convert.ToByte(convertedValue);
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
				// Every exception is logged and reported as false instead of being passed on to
				// the caller.
				this.logger.Error(ex);
                resultParse = false;
            }

            return resultParse;
        }

        /// <summary>
        ///     Переводит строку в значение согласно типу.
        /// </summary>
        /// <param name="strValue">Строка для перевода.</param>
        /// <param name="formatMeasure">Формат перевода.</param>
        /// <returns>Возвращает значение, в случае ошибки возвращает по умолчанию.</returns>
        public virtual object Parse(string strValue, IFormatMeasure formatMeasure)
        {
            //если значения нет - ничего не возвращаем
            if (strValue == null) return null;

            object oValue = null;
            //если формат не задан, возвращаем как есть
            try
            {
                // Unlike TryParse, this path uses the plain Parse methods in the current culture,
                // with no comma replacement. Whether "1,5" parses for Float therefore depends on
                // the culture.
                if (formatMeasure == null)
                {
                    switch (BaseType)
                    {
                        case EBaseType.Float:
                            oValue = float.Parse(strValue);
                            break;
                        case EBaseType.Ulong:
                            oValue = uint.Parse(strValue);
                            break;
                        case EBaseType.Long:
                            oValue = int.Parse(strValue);
                            break;
                        case EBaseType.Ushort:
                            oValue = ushort.Parse(strValue);
                            break;
                        case EBaseType.Short:
                            oValue = short.Parse(strValue);
                            break;
                        case EBaseType.Byte:
                            oValue = byte.Parse(strValue);
                            break;
                        case EBaseType.Char:
                            oValue = char.Parse(strValue);
                            break;
                        case EBaseType.Byte64:
                            oValue = byte.Parse(strValue);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                else
                {
                    // double.Parse also uses the current culture here, and failures throw into the
                    // catch below.
                    var convertedValue = double.Parse(strValue);
                    // A value outside the admissible range is not unscaled or converted, so oValue
                    // stays null.
                    if (formatMeasure.IsAdmissible(convertedValue) == EValueAdmission.Normal)
                    {
                        convertedValue = formatMeasure.UnScaleValue(convertedValue);
                        switch (BaseType)
                        {
                            case EBaseType.Float:
                                oValue = Convert.ToSingle(convertedValue);
                                break;
                            case EBaseType.Ulong:
                                oValue = Convert.ToUInt32(convertedValue);
                                break;
                            case EBaseType.Long:
                                oValue = Convert.ToInt32(convertedValue);
                                break;
                            case EBaseType.Ushort:
                                oValue = Convert.ToUInt16(convertedValue);
                                break;
                            case EBaseType.Short:
                                oValue = Convert.ToInt16(convertedValue);
                                break;
                            case EBaseType.Byte:
                                oValue = Convert.ToByte(convertedValue);
                                break;
                            case EBaseType.Char:
                                throw new InvalidCastException();
                            case EBaseType.Byte64:
                                oValue = Convert.ToByte(convertedValue);
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
				// Parse and conversion failures are logged and turned into null, so a failure and
				// an inadmissible value both give null.
				this.logger.Error(ex);
                return null;
            }
            return oValue;
        }

        /// <summary>
        /// Derived types override this, so a clone keeps their items, fields or Count.
        /// </summary>
        public virtual object Clone()
        {
            // CellTypeName passes through the constructor's empty check again, so a null name
            // stays null.
            return new DataType(BaseType, CellTypeName);
        }

        public virtual bool IsEqualByVersion(IVersion version1, IVersion version2)
        {
            // The base type treats any two versions as equal.
            return true;
        }

        public bool IsEqualsValues(object value1, object value2)
        {
            var arr1 = value1 as Array;
            var arr2 = value2 as Array;

            // When either side is not an array, object.Equals compares the boxed values, which
            // also requires the same type: (ushort)1 and (int)1 are unequal.
            if (arr1 == null || arr2 == null)
                return Equals(value1, value2);

            if (arr1.Length != arr2.Length)
                return false;
            // Arrays are equal when their lengths match and each pair of elements at the same
            // index is Equal. For example, ushort[] {1, 2} and {1, 3} differ at index 1.
            if (Enumerable.Cast<object>(arr1).Where((t, i) => !arr1.GetValue(i).Equals(arr2.GetValue(i))).Any())
                return false;

            return true;
        }

        public override string ToString()
        {
            // GetByteLength is virtual, so an ArrayDataType of Byte with Count 16 reports "Size:
            // 16".
            return string.Format("Size: {0}, BaseType: {1}, CellType: {2}", GetByteLength(), BaseType, CellTypeName);
        }
    }
}
