/*
 * Groups EnumDataType fields under names so that one register value of a single base type can be
 * read or written field by field. A field whose base type differs from the union's is dropped
 * without error by both Add and the indexer, so every stored field works on the same boxed type.
 * ExtractField and IntroduceField find the field by name and pass the whole value to its
 * ExtractValue or IntroduceValue. Version filtering, version comparison and cloning are passed to
 * each field in turn.
 */
namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProviderDataTypes.DataTypes
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;

	using Calvotro.ModuleConfigurator.Interfaces.Configurations;

	public class UnionDataType : DataType, IDictionary<string, EnumDataType>
	{
		/// <summary>
		/// Maps each field name to its field type; Add and the indexer setter keep out any field
		/// whose base type differs from the union's.
		/// </summary>
		private readonly Dictionary<string, EnumDataType> baseFields;

		public UnionDataType(EBaseType eBaseType)
			: this(eBaseType, "UnionCell")
		{
		}

		public UnionDataType(EBaseType eBaseType, string strCellTypeName)
			: base(eBaseType, strCellTypeName)
		{
			this.baseFields = new Dictionary<string, EnumDataType>();
		}

		public IEnumerator<KeyValuePair<string, EnumDataType>> GetEnumerator()
		{
			return this.baseFields.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		public void Add(string key, EnumDataType value)
		{
			// A mismatched base type is ignored without error, while a duplicate key still makes
			// Dictionary.Add throw.
			if (value.BaseType != this.BaseType)
			{
				return;
			}

			this.baseFields.Add(key, value);
		}

		public bool ContainsKey(string key)
		{
			return this.baseFields.ContainsKey(key);
		}

		public ICollection<string> Keys => this.baseFields.Keys;

		public bool Remove(string key)
		{
			return this.baseFields.Remove(key);
		}

		public bool TryGetValue(string key, out EnumDataType value)
		{
			return this.baseFields.TryGetValue(key, out value);
		}

		public ICollection<EnumDataType> Values => this.baseFields.Values;

		public EnumDataType this[string key]
		{
			get => this.baseFields[key];

			set
			{
				// Unlike Add, setting an existing key replaces its field.
				if (value.BaseType != this.BaseType)
				{
					return;
				}

				this.baseFields[key] = value;
			}
		}

		void ICollection<KeyValuePair<string, EnumDataType>>.Add(KeyValuePair<string, EnumDataType> item)
		{
			// Goes through Add so the base-type check applies here too.
			this.Add(item.Key, item.Value);
		}

		void ICollection<KeyValuePair<string, EnumDataType>>.Clear()
		{
			this.baseFields.Clear();
		}

		bool ICollection<KeyValuePair<string, EnumDataType>>.Contains(KeyValuePair<string, EnumDataType> item)
		{
			return ((ICollection<KeyValuePair<string, EnumDataType>>)this.baseFields).Contains(item);
		}

		void ICollection<KeyValuePair<string, EnumDataType>>.CopyTo(KeyValuePair<string, EnumDataType>[] array, int arrayIndex)
		{
			((ICollection<KeyValuePair<string, EnumDataType>>)this.baseFields).CopyTo(array, arrayIndex);
		}

		int ICollection<KeyValuePair<string, EnumDataType>>.Count => this.baseFields.Count;

		bool ICollection<KeyValuePair<string, EnumDataType>>.IsReadOnly => false;

		bool ICollection<KeyValuePair<string, EnumDataType>>.Remove(KeyValuePair<string, EnumDataType> item)
		{
			return ((ICollection<KeyValuePair<string, EnumDataType>>)this.baseFields).Remove(item);
		}

		public override void FilterByVersion(IVersion version)
		{
			foreach (var baseField in this.baseFields)
			{
				baseField.Value.FilterByVersion(version);
			}
		}

		public override bool IsEqualByVersion(IVersion version1, IVersion version2)
		{
			// A union with no fields counts as equal for any two versions.
			return this.baseFields.All(baseField => baseField.Value.IsEqualByVersion(version1, version2));
		}

		public override object Clone()
		{
			var clone = new UnionDataType(this.BaseType, this.CellTypeName);
			foreach (var baseField in this.baseFields)
			{
				// Each field is cloned, so filtering the clone leaves this union's fields as they
				// are.
				clone.Add(baseField.Key, (EnumDataType)baseField.Value.Clone());
			}

			return clone;
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			foreach (var baseField in this.baseFields)
			{
				// Each pair is appended in KeyValuePair's "[key, value]" form with no separator.
				builder.Append(baseField);
			}

			return $"CellType: {base.ToString()}, {builder}";
		}

		public object ExtractField(string fieldName, object value)
		{
			object oValue = null;
			if (this.TryGetValue(fieldName, out var dataType))
			{
				// An unknown field name gives null, as does a value that ExtractValue rejects.
				oValue = dataType.ExtractValue(value);
			}

			return oValue;
		}

		public object IntroduceField(string fieldName, object value, object prevValue)
		{
			object oValue = null;
			if (this.TryGetValue(fieldName, out var dataType))
			{
				oValue = dataType.IntroduceValue(value, prevValue);
			}

			return oValue;
		}
	}
}
