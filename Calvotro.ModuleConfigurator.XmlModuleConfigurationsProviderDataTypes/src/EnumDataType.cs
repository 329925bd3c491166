/*
 * Describes an enumerated register value of byte, ushort or uint width, optionally narrowed to a
 * bit field given by BitOffset and BitLength, and converts it between raw bytes, boxed numbers and
 * display strings. FetchValue and CommitValue read and write the value in a byte buffer.
 * ExtractValue and IntroduceValue apply the same masking to a whole value that is already boxed.
 * ConvertToString, TryParse and Parse map numbers to item names through Items, which is the full
 * item list until FilterByVersion narrows it to one firmware version. EnumItem pairs each raw
 * value with its text and a firmware availability check.
 */
namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProviderDataTypes.DataTypes
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Calvotro.ModuleConfigurator.ConfigurationFirmwareVersionsComparer;
	using Calvotro.ModuleConfigurator.Interfaces;
	using Calvotro.ModuleConfigurator.Interfaces.Configurations;

	public class EnumDataType : DataType
	{
		/// <summary>
		/// Every item as loaded, whatever the firmware version; FilterByVersion reads this list but
		/// never changes it, and Clone copies it.
		/// </summary>
		private readonly List<EnumItem> baseItems;
		/// <summary>
		/// Null until FilterByVersion runs; once set, Items returns it instead of baseItems, even
		/// when it is empty.
		/// </summary>
		private List<EnumItem> filteredItems;

		public EnumDataType(EBaseType baseType)
			: base(baseType, "EnumCell")
		{
			// With either bit property null, Mask is 0 and every read, write, extract and
			// introduce works on the whole value rather than on a bit field.
			this.BitOffset = null;
			this.BitLength = null;

			this.baseItems = new List<EnumItem>();
		}

		public EnumDataType(EBaseType baseType, string strCellTypeName)
			: base(baseType, strCellTypeName)
		{
			this.BitOffset = null;
			this.BitLength = null;

			this.baseItems = new List<EnumItem>();
		}

		/// <summary>
		/// ConvertToString, TryParse and Parse look up only the items of the last filtered version,
		/// or all items if no filtering has happened.
		/// </summary>
		public List<EnumItem> Items => this.filteredItems ?? this.baseItems;

		public string Description { get; set; }

		public int? BitOffset { get; set; }

		public int? BitLength { get; set; }

		private int Mask
		{
			get
			{
				if (this.BitLength.HasValue && this.BitOffset.HasValue)
				{
					// Builds BitLength ones and moves them up by BitOffset, e.g. BitLength 3 and
					// BitOffset 2 give ((1 << 3) - 1) << 2 = 7 << 2 = 28, binary 11100. A zero
					// result selects the whole-value paths in the other methods.
					return ((1 << this.BitLength.Value) - 1) << this.BitOffset.Value;
				}

				return 0;
			}
		}

		public override void FilterByVersion(IVersion version)
		{
			// A new list is built on each call, so a second call for another version starts again
			// from all items instead of narrowing the previous result.
			this.filteredItems = new List<EnumItem>();

			foreach (EnumItem baseItem in this.baseItems.Where(baseItem => baseItem.FirmWareAvailabilityChecker.Check(version.Version)))
			{
				this.filteredItems.Add(baseItem);
			}
		}

		public override bool IsEqualByVersion(IVersion version1, IVersion version2)
		{
			// Only the counts of visible items are compared, so two versions that see different
			// items in equal numbers count as equal.
			int countFilteredItemsV1 = this.baseItems.Count(x => x.FirmWareAvailabilityChecker.Check(version1.Version));
			int countFilteredItemsV2 =  this.baseItems.Count(x => x.FirmWareAvailabilityChecker.Check(version2.Version));

			return countFilteredItemsV1 == countFilteredItemsV2;
		}

		public override object DefaultValue(int length, int nStartIndex)
		{
			// The buffer is newly allocated and all zero, so the value read below is zero of the
			// base type, masked or not; nStartIndex plus the width of the base type must still fit
			// within length for BitConverter.
			byte[] arData = new byte[length];
			object oValue = null;
			switch (this.BaseType)
			{
				case EBaseType.None:
					throw new ArgumentException();
				case EBaseType.Ulong:
					int nMask = this.Mask;

					uint uintValue = BitConverter.ToUInt32(arData, nStartIndex);
					if (nMask != 0 && this.BitOffset.HasValue)
					{
						oValue = (uint)((uintValue & nMask) >> this.BitOffset.Value);
					}
					else
					{
						oValue = uintValue;
					}
					break;
				case EBaseType.Ushort:
					nMask = this.Mask;

					ushort ushortValue = BitConverter.ToUInt16(arData, nStartIndex);
					if (nMask != 0 && this.BitOffset.HasValue)
					{
						oValue = (ushort)((ushortValue & nMask) >> this.BitOffset.Value);
					}
					else
					{
						oValue = ushortValue;
					}
					break;
				case EBaseType.Byte:
					nMask = this.Mask;

					byte byteValue = arData[nStartIndex];
					if (nMask != 0 && this.BitOffset.HasValue)
					{
						oValue = (byte)((byteValue & nMask) >> this.BitOffset.Value);
					}
					else
					{
						oValue = byteValue;
					}
					break;
				case EBaseType.CustomStruct:
					throw new ArgumentException();
				default:
					throw new ArgumentException();
			}

			return oValue;
		}

		public override object FetchValue(byte[] arData, int nStartIndex)
		{
			object oValue = null;
			switch (this.BaseType)
			{
				case EBaseType.None:
					throw new ArgumentException();
				case EBaseType.Ulong:
					int nMask = this.Mask;

					// BitConverter reads the four bytes in the machine's byte order.
					uint uintValue = BitConverter.ToUInt32(arData, nStartIndex);
					if (nMask != 0 && this.BitOffset.HasValue)
					{
						// Keeps the field bits and shifts them down, e.g. Mask 28 and BitOffset 2
						// on a read value of 54 (binary 110110) give 54 & 28 = 20, then 20 >> 2 =
						// 5.
						oValue = (uint)((uintValue & nMask) >> this.BitOffset.Value);
					}
					else
					{
						oValue = uintValue;
					}

					break;
				case EBaseType.Ushort:
					nMask = this.Mask;

					ushort ushortValue = BitConverter.ToUInt16(arData, nStartIndex);
					if (nMask != 0 && this.BitOffset.HasValue)
					{
						oValue = (ushort)((ushortValue & nMask) >> this.BitOffset.Value);
					}
					else
					{
						oValue = ushortValue;
					}

					break;
				case EBaseType.Byte:
					nMask = this.Mask;

					byte byteValue = arData[nStartIndex];
					if (nMask != 0 && this.BitOffset.HasValue)
					{
						oValue = (byte)((byteValue & nMask) >> this.BitOffset.Value);
					}
					else
					{
						oValue = byteValue;
					}

					break;
				case EBaseType.CustomStruct:
					throw new ArgumentException();
				default:
					throw new ArgumentException();
			}

			return oValue;
		}

		public override void CommitValue(object oValue, byte[] arData, int nDestinationIndex)
		{
			// A null value leaves the buffer unchanged.
			if (oValue == null)
			{
				return;
			}

			switch (this.BaseType)
			{
				case EBaseType.None:
					throw new ArgumentException();
				case EBaseType.Ulong:
				{
					// The boxed type must match the base type exactly, so a boxed int passed for a
					// Ulong cell throws ArgumentException.
					if (oValue is uint uintValue)
					{
						int nMask = this.Mask;
						if (nMask != 0)
						{
							uint uintDestValue = BitConverter.ToUInt32(arData, nDestinationIndex);
							// Read-modify-write: only the field's bits are cleared in the bytes
							// already in the buffer, so the other bits of the same register keep
							// their values.
							uintDestValue = uintDestValue & ~((uint)nMask);
							if (this.BitLength != null && this.BitOffset != null)
							{
								// The value is cut to BitLength bits before shifting so it cannot
								// spill into the other bits, e.g. a stored 255 with Mask 28,
								// BitLength 3, BitOffset 2 and value 5 gives 255 & ~28 = 227, then
								// (5 & 7) << 2 = 20, then 227 | 20 = 247; a value of 9 would be
								// cut to 1.
								uintDestValue |= (uint)((uintValue & ((1 << this.BitLength.Value) - 1)) << this.BitOffset.Value);
							}

							// Writes back all four bytes in the same machine byte order used when
							// they were read.
							Array.ConstrainedCopy(BitConverter.GetBytes(uintDestValue), 0, arData, nDestinationIndex, 4);
						}
						else
						{
							Array.ConstrainedCopy(BitConverter.GetBytes(uintValue), 0, arData, nDestinationIndex, 4);
						}
					}
					else
					{
						throw new ArgumentException();
					}
				}

				break;
				case EBaseType.Ushort:
				{
					if (oValue is ushort ushortValue)
					{
						int nMask = this.Mask;
						if (nMask != 0)
						{
							ushort ushortDestValue = BitConverter.ToUInt16(arData, nDestinationIndex);
							ushortDestValue = (ushort)(ushortDestValue & ~((ushort)nMask));
							if (this.BitLength != null && this.BitOffset != null)
							{
								ushortDestValue |= (ushort)((ushortValue & ((1 << this.BitLength.Value) - 1)) << this.BitOffset.Value);
							}

							Array.ConstrainedCopy(BitConverter.GetBytes(ushortDestValue), 0, arData, nDestinationIndex, 2);
						}
						else
						{
							Array.ConstrainedCopy(BitConverter.GetBytes(ushortValue), 0, arData, nDestinationIndex, 2);
						}
					}
					else
					{
						throw new ArgumentException();
					}
				}

				break;
				case EBaseType.Byte:
				{
					if (oValue is byte byteValue)
					{
						int nMask = this.Mask;
						if (nMask != 0)
						{
							byte byteDestValue = arData[nDestinationIndex];
							byteDestValue = (byte)(byteDestValue & ~((byte)nMask));
							if (this.BitLength != null && this.BitOffset != null)
							{
								byteDestValue |= (byte)((byteValue & ((1 << this.BitLength.Value) - 1)) << this.BitOffset.Value);
							}

							arData[nDestinationIndex] = byteDestValue;
						}
						else
						{
							arData[nDestinationIndex] = byteValue;
						}
					}
					else
					{
						throw new ArgumentException();
					}
				}

				break;
				case EBaseType.CustomStruct:
					throw new ArgumentException();
				default:
					throw new ArgumentException();
			}
		}

		public override string ConvertToString(object oValue, IFormatMeasure formatMeasure)
		{
			if (oValue == null)
			{
				return null;
			}

			// For None and CustomStruct uValue stays 0, so the lookup below searches for an item
			// whose value is 0.
			uint uValue = 0;

			switch (this.BaseType)
			{
				case EBaseType.None:
					break;
				case EBaseType.Ulong:
					// Convert accepts any numeric type whose value fits, not only the exact boxed
					// type that CommitValue demands.
					uValue = Convert.ToUInt32(oValue);
					break;
				case EBaseType.Ushort:
					uValue = Convert.ToUInt16(oValue);
					break;
				case EBaseType.Byte:
					uValue = Convert.ToByte(oValue);
					break;
				case EBaseType.CustomStruct:
					break;
			}

			// If several items share this raw value, the first one in the list wins.
			EnumItem item = this.Items.Find(x => x.ValueInRegister == uValue);
			// A value with no item is shown as its decimal number, e.g. 7 becomes "7".
			string strValue = item == null ? uValue.ToString() : item.StringValue;

			return strValue;
		}

		public override bool TryParse(string strValue, IFormatMeasure formatMeasure, out object oValue)
		{
			oValue = null;

			if (string.IsNullOrEmpty(strValue))
			{
				return false;
			}

			uint uValue;
			// Names are matched first, exactly and case-sensitively, and only then is the text
			// read as a decimal number, so an item named "3" with value 5 makes "3" parse as 5.
			EnumItem item = this.Items.Find(x => x.StringValue == strValue);
			bool bTryParse = item != null;
			if (!bTryParse)
			{
				// A number is accepted even when no item has that value; if parsing fails, uValue
				// is 0 and the result is false.
				bTryParse = uint.TryParse(strValue, out uValue);
			}
			else
			{
				uValue = item.ValueInRegister;
			}

			switch (this.BaseType)
			{
				case EBaseType.None:
					break;
				case EBaseType.Ulong:
					oValue = uValue;
					break;
				case EBaseType.Ushort:
					// A number wider than the register fails, e.g. 300 for a single byte.
					bTryParse &= uValue <= ushort.MaxValue;
					oValue = (ushort)uValue;
					break;
				case EBaseType.Byte:
					bTryParse &= uValue <= byte.MaxValue;
					oValue = (byte)uValue;
					break;
				case EBaseType.CustomStruct:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			return bTryParse;
		}

		public override object Parse(string strValue, IFormatMeasure formatMeasure)
		{
			object oValue = null;
			if (string.IsNullOrEmpty(strValue))
			{
				return null;
			}

			EnumItem item = this.Items.Find(x => x.StringValue == strValue);
			// An unknown name that is not a decimal number makes uint.Parse throw instead of
			// returning null.
			uint uValue = item?.ValueInRegister ?? uint.Parse(strValue);
			switch (this.BaseType)
			{
				case EBaseType.None:
					break;
				case EBaseType.Ulong:
					oValue = uValue;
					break;
				case EBaseType.Ushort:
					// No range check is made before these casts, unlike in TryParse.
					oValue = (ushort)uValue;
					break;
				case EBaseType.Byte:
					oValue = (byte)uValue;
					break;
				case EBaseType.CustomStruct:
					break;
			}

			return oValue;
		}

		public object ExtractValue(object value)
		{
			object oValue = null;
			// Works on a whole register value that is already boxed, not on bytes; a null value,
			// or one whose runtime type differs from the one GetBaseType returns, gives null.
			if (value != null && this.GetBaseType() == value.GetType())
			{
				int nMask = this.Mask;
				// Without a bit field the value is returned as it is.
				if (nMask == 0)
				{
					oValue = value;
				}
				else
				{
					switch (this.BaseType)
					{
						case EBaseType.None:
							throw new ArgumentException();
						case EBaseType.Ulong:
						{
							uint uintValue = (uint)value;
							// Mask is nonzero only when BitOffset is set, so this check always
							// passes here.
							if (this.BitOffset.HasValue)
							{
								oValue = (uint)((uintValue & nMask) >> this.BitOffset.Value);
							}
						}

						break;
						case EBaseType.Ushort:
						{
							ushort ushortValue = (ushort)value;
							if (this.BitOffset.HasValue)
							{
								oValue = (ushort)((ushortValue & nMask) >> this.BitOffset.Value);
							}
						}

						break;
						case EBaseType.Byte:
						{
							byte byteValue = (byte)value;
							if (this.BitOffset.HasValue)
							{
								oValue = (byte)((byteValue & nMask) >> this.BitOffset.Value);
							}
						}

						break;
						case EBaseType.CustomStruct:
							throw new ArgumentException();
						default:
							throw new ArgumentException();
					}
				}
			}

			return oValue;
		}

		public object IntroduceValue(object oValue, object oPrevValue)
		{
			object oDest = null;
			// Merges a field value into a whole register value and returns the result without
			// touching any buffer; a null or wrongly typed field value gives null.
			if (oValue == null || this.GetBaseType() != oValue.GetType())
			{
				return null;
			}

			int nMask = this.Mask;
			if (nMask == 0)
			{
				oDest = oValue;
			}
			else
			{
				// With no previous value the other bits start at zero, e.g. value 5 with BitLength
				// 3 and BitOffset 2 gives 20.
				if (oPrevValue == null)
				{
					switch (this.BaseType)
					{
						case EBaseType.None:
							throw new ArgumentException();
						case EBaseType.Ulong:
						{
							uint uintValue = (uint)oValue;
							uint destValue = 0;
							if (this.BitLength != null && this.BitOffset != null)
							{
								destValue |= (uint)((uintValue & ((1 << this.BitLength.Value) - 1)) << this.BitOffset.Value);
							}

							oDest = destValue;

							break;
						}

						case EBaseType.Ushort:
						{
							ushort ushortValue = (ushort)oValue;
							ushort ushortDestValue = 0;
							if (this.BitLength != null && this.BitOffset != null)
							{
								ushortDestValue |= (ushort)((ushortValue & ((1 << this.BitLength.Value) - 1)) << this.BitOffset.Value);
							}

							oDest = ushortDestValue;

							break;
						}

						case EBaseType.Byte:
						{
							byte byteValue = (byte)oValue;
							byte byteDestValue = 0;
							if (this.BitLength != null && this.BitOffset != null)
							{
								byteDestValue |= (byte)((byteValue & ((1 << this.BitLength.Value) - 1)) << this.BitOffset.Value);
							}

							oDest = byteDestValue;

							break;
						}

						case EBaseType.CustomStruct:
							throw new ArgumentException();
						default:
							throw new ArgumentException();
					}
				}
				else if (this.GetBaseType() == oPrevValue.GetType())
				{
					switch (this.BaseType)
					{
						case EBaseType.None:
							throw new ArgumentException();
						case EBaseType.Ulong:
						{
							uint uintValue = (uint)oValue;
							uint uintPrevValue = (uint)oPrevValue;
							// Clears only the field's bits in the previous whole value, as
							// CommitValue does in the buffer, and the new bits are cut to
							// BitLength before shifting.
							uintPrevValue = uintPrevValue & ~((uint)nMask);
							if (this.BitLength != null && this.BitOffset != null)
							{
								uintPrevValue |= (uint)((uintValue & ((1 << this.BitLength.Value) - 1)) << this.BitOffset.Value);
							}

							oDest = uintPrevValue;

							break;
						}

						case EBaseType.Ushort:
						{
							ushort ushortValue = (ushort)oValue;
							ushort ushortPrevValue = (ushort)oPrevValue;
							ushortPrevValue = (ushort)(ushortPrevValue & ~((ushort)nMask));
							if (this.BitLength != null && this.BitOffset != null)
							{
								ushortPrevValue |= (ushort)((ushortValue & ((1 << this.BitLength.Value) - 1)) << this.BitOffset.Value);
							}

							oDest = ushortPrevValue;

							break;
						}

						case EBaseType.Byte:
						{
							byte byteValue = (byte)oValue;
							byte byteDestValue = (byte)oPrevValue;
							byteDestValue = (byte)(byteDestValue & ~((byte)nMask));
							if (this.BitLength != null && this.BitOffset != null)
							{
								byteDestValue |= (byte)((byteValue & ((1 << this.BitLength.Value) - 1)) << this.BitOffset.Value);
							}

							oDest = byteDestValue;

							break;
						}

						case EBaseType.CustomStruct:
							throw new ArgumentException();
						default:
							throw new ArgumentException();
					}
				}
				else
				{
					// A previous value whose type differs from the base type throws rather than
					// being ignored.
					throw new ArgumentException();
				}
			}

			return oDest;
		}

		/// <summary>
		/// Adds to Items, which is baseItems before any FilterByVersion call and the filtered list
		/// afterwards, where the next FilterByVersion call drops it.
		/// </summary>
		public void Add(uint value, string p, string firmWareVisibility)
		{
			this.Items.Add(new EnumItem(value, p, firmWareVisibility));
		}

		/// <summary>
		/// The clone holds all items of this type, so narrowing it by version leaves this one as it
		/// is.
		/// </summary>
		public override object Clone()
		{
			var clone = new EnumDataType(this.BaseType, this.CellTypeName)
			{
				BitOffset = this.BitOffset,
				BitLength = this.BitLength,
				Description = this.Description
			};
			// Copies item references into the clone's own list; the filtered list is not carried
			// over.
			clone.baseItems.AddRange(this.baseItems);
			return clone;
		}

		public override string ToString()
		{
			return $"BitOffset: {this.BitOffset}, BitLength: {this.BitLength}, {base.ToString()}";
		}
	}

	/// <summary>
	/// Maps one raw register value to its display text, with a checker built from the firmware
	/// visibility text that FilterByVersion and IsEqualByVersion query for each version.
	/// </summary>
	public class EnumItem
	{
		public EnumItem(uint valueInRegister, string stringValue, string firmWareVisibility)
		{
			this.ValueInRegister = valueInRegister;
			this.StringValue = stringValue;
			this.FirmWareAvailabilityChecker = new AvailabilityChecker(firmWareVisibility);
		}

		public uint ValueInRegister { get; }

		public string StringValue { get; }

		public IAvailabilityChecker FirmWareAvailabilityChecker { get; }
	}
}
