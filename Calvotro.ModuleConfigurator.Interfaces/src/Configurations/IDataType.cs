/*
 * Contract for a value type that converts between raw bytes and .NET objects, and between objects
 * and display strings using an IFormatMeasure. FetchValue reads from a byte array at a start
 * index, and CommitValue writes into one at a destination index. TryParse reports failure through
 * its return value, whereas Parse returns the value directly. The type is ICloneable and can be
 * filtered by firmware version.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Configurations
{
    using System;

    public interface IDataType : ICloneable
    {
        EBaseType BaseType { get; }

        string CellTypeName { get; }

        void FilterByVersion(IVersion version);

        bool IsEqualByVersion(IVersion version1, IVersion version2);

        uint GetByteLength();

        TypeCode GetBaseTypeCode();

        Type GetBaseType();

        object GetMinValue();

        object DefaultValue(int length, int startIndex);

        object FetchValue(byte[] data, int startIndex);

        void CommitValue(object value, byte[] data, int destinationIndex);

        string ConvertToString(object oValue, IFormatMeasure formatMeasure);

        bool TryParse(string strValue, IFormatMeasure formatMeasure, out object value);

        object Parse(string strValue, IFormatMeasure formatMeasure);

        bool IsEqualsValues(object value1, object value2);
    }
}
