/*
 * Reads rows from any IEnumerable of objects, treating each element as a row and its public
 * properties as columns found by reflection. The constructor fetches the first element ahead of
 * time, which fixes the row type and sets HasRows; Read then returns that fetched element and
 * moves one step further. Columns are not listed up front: a caller must first pass a name to
 * GetOrdinal, which maps it to a single property, a property path split on '.', or the element
 * itself, and caches the ordinal it assigns. GetValue and GetFieldType accept only ordinals handed
 * out that way. Properties that carry a TypeConverterAttribute come back wrapped, so IConvertible
 * conversions go through that converter.
 */
using System;
using System.Collections;
using GrapeCity.BI.Data.DataProviders;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Reflection;
using GrapeCity.BI.Data.DataProviders.ObjectDataSource;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
	/// <summary>
	/// Every typed getter, such as GetInt32 or GetString, throws NotSupportedException, so
	/// consumers must read through GetValue and convert the result themselves.
	/// </summary>
	internal sealed class ObjectDataReader : DbDataReader
    {
        /// <summary>
        /// A null source throws. An empty sequence, or a null enumerator, leaves itemType null and
        /// HasRows false, so GetName returns empty, GetOrdinal returns -1 and GetValue throws.
        /// </summary>
        public ObjectDataReader(IEnumerable source)
        {
            if ((source == null))
            {
                throw new ArgumentNullException(ResourceLookup.LookupString(22011));
            }

            this.enumerator = source.GetEnumerator();
            if ((this.enumerator == null))
            {
                this.isAtEnd = true;
                return;
            }

            // Moving here makes the first element visible before any Read, and Read depends on
            // Current already holding the next row.
            this.isAtEnd = !this.enumerator.MoveNext();
            if ((!this.isAtEnd))
            {
                // Only the first element's runtime type is used; later ordinal and converter
                // lookups reflect over this type rather than over each row's own type.
                this.itemType = this.enumerator.Current.GetType();
                this.hasRows = true;
            }
        }

        public override bool NextResult()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Works one element ahead: it copies the fetched Current into current and then moves on,
        /// so isAtEnd turns true while the last row is still being returned. With two elements, the
        /// constructor's MoveNext is true; Read 1 takes item 1 and MoveNext is true; Read 2 takes
        /// item 2, MoveNext is false and isAtEnd is set; Read 3 returns false.
        /// </summary>
        public override bool Read()
        {
            if (this.isAtEnd)
            {
                return false;
            }

            this.current = this.enumerator.Current;
            this.isAtEnd = !this.enumerator.MoveNext();
            return true;
        }

        public override int Depth
        {
            get { return this.depth; }
        }

        public override bool IsClosed
        {
            get { return this.isClosed; }
        }

        public override int RecordsAffected
        {
            get { return this.recordsAffected; }
        }

        public override string GetDataTypeName(int ordinal)
        {
            throw new NotSupportedException();
        }

        public override IEnumerator GetEnumerator()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns object when there are no rows, or for -2, the ordinal GetOrdinal gives
        /// unreadable properties. Otherwise it returns the declared type of the property, or of the
        /// last property in a path, or the row type when the whole element is mapped.
        /// </summary>
        public override Type GetFieldType(int ordinal)
        {
            if ((this.itemType == null))
            {
                return typeof(object);
            }

            if ((ordinal == -2))
            {
                return typeof(object);
            }

            OrdinalMapEntry entry;
            // Only ordinals produced by GetOrdinal are in the map, so any other value throws,
            // including 0, because numbering starts at 1.
            if (!this.ordinalMap.TryGetValue(ordinal, out entry))
            {
                throw new ArgumentOutOfRangeException(ResourceLookup.LookupString(21939), ResourceLookup.LookupString(21921) + ordinal + ResourceLookup.LookupString(21851));
            }

            if ((entry.MapKind == OrdinalMapKind.PropertyOnly))
            {
                return entry.Property.PropertyType;
            }

            if ((entry.MapKind == OrdinalMapKind.NestedProperty))
            {
                return entry.Properties[entry.Properties.Length - 1].PropertyType;
            }

            return this.itemType;
        }

        /// <summary>
        /// Returns the name exactly as it was passed to GetOrdinal, so the ordinal must come from
        /// there; when there are no rows, every ordinal yields an empty string.
        /// </summary>
        public override string GetName(int ordinal)
        {
            if ((this.itemType == null))
            {
                return string.Empty;
            }

            OrdinalMapEntry entry;
            if (!this.ordinalMap.TryGetValue(ordinal, out entry))
            {
                throw new ArgumentOutOfRangeException(ResourceLookup.LookupString(21849), ResourceLookup.LookupString(21830) + ordinal + ResourceLookup.LookupString(21880));
            }

            return entry.Name;
        }

        public override int GetValues(object[] values)
        {
            throw new NotSupportedException();
        }

        public override bool IsDBNull(int ordinal)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Resolves names lazily and caches them with the default case-sensitive comparer. A
        /// repeated name returns its first ordinal without reflecting again: the first
        /// GetOrdinal("Price") gives 1, then "Qty" gives 2, and "Price" again gives 1.
        /// </summary>
        public override int GetOrdinal(string name)
        {
            if ((this.itemType == null))
            {
                return -1;
            }

            if ((name == null))
            {
                throw new ArgumentNullException(ResourceLookup.LookupString(21866));
            }

            int ordinal;
            if (this.ordinalsByName.TryGetValue(name, out ordinal))
            {
                return ordinal;
            }

            var newOrdinal = this.MapOrdinal(name);
            // Results of -2 are cached as well. When MapOrdinal throws, nothing is stored, so the
            // same name is resolved again on the next call.
            this.ordinalsByName[name] = newOrdinal;
            return newOrdinal;
        }

        public override bool GetBoolean(int ordinal)
        {
            throw new NotSupportedException();
        }

        public override byte GetByte(int ordinal)
        {
            throw new NotSupportedException();
        }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            throw new NotSupportedException();
        }

        public override char GetChar(int ordinal)
        {
            throw new NotSupportedException();
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            throw new NotSupportedException();
        }

        public override Guid GetGuid(int ordinal)
        {
            throw new NotSupportedException();
        }

        public override short GetInt16(int ordinal)
        {
            throw new NotSupportedException();
        }

        public override int GetInt32(int ordinal)
        {
            throw new NotSupportedException();
        }

        public override long GetInt64(int ordinal)
        {
            throw new NotSupportedException();
        }

        public override DataTable GetSchemaTable()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds the map entry for one name and stores it under the next ordinal. It returns -2
        /// without storing anything when any property on the way has no getter. Unknown names throw
        /// InvalidFieldNameException, and indexed properties throw NotSupportedException.
        /// </summary>
        private int MapOrdinal(string name)
        {
            OrdinalMapEntry entry;
            // When IndexOf finds no occurrence of the looked-up string, the name is a single
            // segment. It matches either the row type's short Name, selecting the whole element,
            // or a public instance or static property of that name.
            if ((name.IndexOf(ResourceLookup.LookupString(21790)) == -1))
            {
                // This check comes before the property lookup, so a property whose name equals the
                // row type's short name is hidden by the whole-element mapping.
                if ((this.itemType.Name == name))
                {
                    entry = new OrdinalMapEntry(OrdinalMapKind.BaseObjectOnly, null, null, name);
                }
                else
                {
                    var property = this.itemType.GetProperty(name,
                        BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);

                    if ((property == null))
                    {
                        throw new InvalidFieldNameException(ResourceLookup.LookupString(21788) + name + ResourceLookup.LookupString(21764));
                    }

                    if (!property.CanRead)
                    {
                        return -2;
                    }

                    if ((property.GetIndexParameters().Length != 0))
                    {
                        throw new NotSupportedException(ResourceLookup.LookupString(21788) + name + ResourceLookup.LookupString(21793));
                    }

                    entry = new OrdinalMapEntry(OrdinalMapKind.PropertyOnly, property, null, name);
                }
            }
            else
            {
                // A path such as Order.Customer.Name becomes three segments. Each segment is
                // resolved on the declared PropertyType of the one before, starting from the row
                // type, so properties that exist only on runtime subtypes are not found.
                var parts = name.Split(new[] { '.' });

                var properties = new PropertyInfo[parts.Length];
                var index = 0;
                var currentType = this.itemType;
                for (; (index < parts.Length); index++)
                {
                    var part = parts[index];
                    var property = currentType.GetProperty(part,
                        BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
                    if ((property == null))
                    {
                        throw new InvalidFieldNameException(ResourceLookup.LookupString(21788) + name + ResourceLookup.LookupString(21764));
                    }

                    if (!property.CanRead)
                    {
                        return -2;
                    }

                    if ((property.GetIndexParameters().Length != 0))
                    {
                        throw new NotSupportedException(ResourceLookup.LookupString(21788) + name + ResourceLookup.LookupString(21793));
                    }

                    properties.SetValue(property, index);
                    currentType = property.PropertyType;
                }

                entry = new OrdinalMapEntry(OrdinalMapKind.NestedProperty, null, properties, name);
            }

            // Keys are Count + 1, so ordinals start at 1 and go up by one for each new name: an
            // empty map gets key 1, and the method returns the new Count, 1. Entries are never
            // removed, so Count + 1 is always a free key.
            this.ordinalMap[this.ordinalMap.Count + 1] = entry;

            return this.ordinalMap.Count;
        }

        /// <summary>
        /// Reports 0 because a column exists only after it is requested by name; callers cannot
        /// find properties by walking ordinals.
        /// </summary>
        public override int FieldCount
        {
            get { return 0; }
        }

        public override object this[int ordinal]
        {
            get { throw new NotSupportedException(); }
        }

        public override object this[string name]
        {
            get { throw new NotSupportedException(); }
        }

        public override bool HasRows
        {
            get { return this.hasRows; }
        }

        /// <summary>
        /// Checks state and ordinal in the same order as GetValue and returns null for -2. Every
        /// mapped ordinal ends in InvalidFieldNameException, so no nested reader is ever returned.
        /// </summary>
        protected override DbDataReader GetDbDataReader(int ordinal)
        {
            if ((this.itemType == null))
            {
                throw new InvalidOperationException(ResourceLookup.LookupString(21549));
            }

            if (this.current == null)
            {
                throw new InvalidOperationException(ResourceLookup.LookupString(23501));
            }

            if ((ordinal == -2))
            {
                return null;
            }

            OrdinalMapEntry entry;
            if (!this.ordinalMap.TryGetValue(ordinal, out entry))
            {
                throw new ArgumentOutOfRangeException(ResourceLookup.LookupString(23439), ResourceLookup.LookupString(23476));
            }

            throw new InvalidFieldNameException(ResourceLookup.LookupString(23464));
        }

        public override DateTime GetDateTime(int ordinal)
        {
            throw new NotSupportedException();
        }

        public override string GetString(int ordinal)
        {
            throw new NotSupportedException();
        }

        public override decimal GetDecimal(int ordinal)
        {
            throw new NotSupportedException();
        }

        public override double GetDouble(int ordinal)
        {
            throw new NotSupportedException();
        }

        public override float GetFloat(int ordinal)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Needs a row type and a Read that has filled current; before the first Read, current is
        /// null and this throws. A single property returns the getter's raw result unless a
        /// converter applies, the element mapping returns the row itself, and paths go through
        /// GetNestedValue.
        /// </summary>
        public override object GetValue(int ordinal)
        {
            if ((this.itemType == null))
            {
                throw new InvalidOperationException(ResourceLookup.LookupString(23350));
            }

            if ((this.current == null))
            {
                throw new InvalidOperationException(ResourceLookup.LookupString(23254));
            }

            if ((ordinal == -2))
            {
                return null;
            }

            OrdinalMapEntry entry;
            if (!this.ordinalMap.TryGetValue(ordinal, out entry))
            {
                throw new ArgumentOutOfRangeException(ResourceLookup.LookupString(23184),
                    ResourceLookup.LookupString(23197) + ordinal + ResourceLookup.LookupString(23223));
            }

            if ((entry.MapKind == OrdinalMapKind.PropertyOnly))
            {
                // HasTypeConverter must run first, because it fills the converters cache that
                // CreateConvertibleValue indexes directly.
                if (!this.HasTypeConverter(entry.Property))
                {
                    return entry.Property.GetValue(this.current, null);
                }

                return this.CreateConvertibleValue(entry, this.current);
            }

            if ((entry.MapKind == OrdinalMapKind.BaseObjectOnly))
            {
                return this.current;
            }

            return ObjectDataReader.GetNestedValue(this.current, entry.Properties);
        }

        private object CreateConvertibleValue(OrdinalMapEntry entry, object item)
        {
            return new ConvertibleValue(entry.Property, entry.Property.GetValue(item, null), this.converters[entry.Property]);
        }

        /// <summary>
        /// Caches one answer per PropertyInfo, null included, so the attribute and descriptor
        /// lookups happen once per property. Only a property with a TypeConverterAttribute,
        /// declared or inherited, gets a converter.
        /// </summary>
        private bool HasTypeConverter(PropertyInfo property)
        {
            TypeConverter converter;
            if (!this.converters.TryGetValue(property, out converter))
            {
                var attributes = property.GetCustomAttributes(typeof(TypeConverterAttribute), true);
                if ((attributes != null) && (attributes.Length == 0))
                {
                    converter = null;
                }
                else
                {
                    // Takes the Converter of the same-named TypeDescriptor property on the row
                    // type instead of building one from the attribute; if no descriptor has that
                    // name, converter stays null and the property is read as plain.
                    var descriptor = TypeDescriptor.GetProperties(this.itemType).Find(property.Name, false);
                    if ((descriptor != null))
                    {
                        converter = descriptor.Converter;
                    }
                }

                this.converters[property] = converter;
            }

            return converter != null;
        }

        /// <summary>
        /// Applies the getters in path order and returns null as soon as an intermediate value is
        /// null. So A.B.C on a row whose A is null yields null instead of throwing.
        /// </summary>
        private static object GetNestedValue(object item, PropertyInfo[] properties)
        {
            var index = 0;
            var value = item;
            for (; (index < properties.Length); index++)
            {
                if ((value == null))
                {
                    return null;
                }

                value = properties[index].GetValue(value, null);
            }

            return value;
        }

        public override void Close()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// When disposing, drops the references to the enumerator, the current row and all three
        /// caches.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ordinalsByName = null;
                this.ordinalMap = null;
                this.enumerator = null;
                this.current = null;
                this.converters = null;
            }
        }

        /// <summary>
        /// Wraps a property value with its TypeConverter. Each IConvertible call uses the converter
        /// when it can produce the target type, and the standard Convert routine on the raw value
        /// otherwise.
        /// </summary>
        private sealed class ConvertibleValue : IConvertible
        {
            public ConvertibleValue(PropertyInfo property, object value, TypeConverter converter)
            {
                this.property = property;
                this.value = value;
                this.converter = converter;
            }

            /// <summary>
            /// Returns false without converting when CanConvertTo rejects the target type. A
            /// CultureInfo provider is passed on to ConvertTo, while any other provider, or none,
            /// uses the overload without a culture. Exceptions from ConvertTo are not caught, so a
            /// failing conversion reaches the caller instead of falling back.
            /// </summary>
            private bool TryConvert<T0>(out T0 result, IFormatProvider provider)
            {
                result = default(T0);
                if (this.converter.CanConvertTo(typeof(T0)))
                {
                    var culture = provider as System.Globalization.CultureInfo;
                    if ((culture == null))
                    {
                        result = (T0)this.converter.ConvertTo(this.value, typeof(T0));
                    }
                    else
                    {
                        result = (T0)this.converter.ConvertTo(null, culture, this.value, typeof(T0));
                    }
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Reports the type code of the property's declared type rather than of any converted
            /// result.
            /// </summary>
            TypeCode IConvertible.GetTypeCode()
            {
                return Type.GetTypeCode(this.property.PropertyType);
            }

            /// <summary>
            /// The bool, char, numeric and DateTime members follow this shape: the converter first,
            /// then Convert on the raw value with the same provider.
            /// </summary>
            bool IConvertible.ToBoolean(IFormatProvider provider)
            {
                var result = default(bool);
                if (!(this.TryConvert(out result, provider)))
                {
                    return Convert.ToBoolean(this.value, provider);
                }

                return result;
            }

            char IConvertible.ToChar(IFormatProvider provider)
            {
                var result = default(char);
                if (!(this.TryConvert(out result, provider)))
                {
                    return Convert.ToChar(this.value, provider);
                }

                return result;
            }

            [CLSCompliant(false)]
            sbyte IConvertible.ToSByte(IFormatProvider provider)
            {
                var result = default(sbyte);
                if (!(this.TryConvert(out result, provider)))
                {
                    return Convert.ToSByte(this.value, provider);
                }

                return result;
            }

            byte IConvertible.ToByte(IFormatProvider provider)
            {
                var result = default(byte);
                if (!(this.TryConvert(out result, provider)))
                {
                    return Convert.ToByte(this.value, provider);
                }

                return result;
            }

            short IConvertible.ToInt16(IFormatProvider provider)
            {
                var result = default(short);
                if (!(this.TryConvert(out result, provider)))
                {
                    return Convert.ToInt16(this.value, provider);
                }

                return result;
            }

            [CLSCompliant(false)]
            ushort IConvertible.ToUInt16(IFormatProvider provider)
            {
                var result = default(ushort);
                if (!(this.TryConvert(out result, provider)))
                {
                    return Convert.ToUInt16(this.value, provider);
                }

                return result;
            }

            int IConvertible.ToInt32(IFormatProvider provider)
            {
                var result = default(int);
                if (!(this.TryConvert(out result, provider)))
                {
                    return Convert.ToInt32(this.value, provider);
                }

                return result;
            }

            [CLSCompliant(false)]
            uint IConvertible.ToUInt32(IFormatProvider provider)
            {
                var result = default(uint);
                if (!(this.TryConvert(out result, provider)))
                {
                    return Convert.ToUInt32(this.value, provider);
                }

                return result;
            }

            long IConvertible.ToInt64(IFormatProvider provider)
            {
                var result = default(long);
                if (!(this.TryConvert(out result, provider)))
                {
                    return Convert.ToInt64(this.value, provider);
                }

                return result;
            }

            [CLSCompliant(false)]
            ulong IConvertible.ToUInt64(IFormatProvider provider)
            {
                var result = default(ulong);
                if (!(this.TryConvert(out result, provider)))
                {
                    return Convert.ToUInt64(this.value, provider);
                }

                return result;
            }

            float IConvertible.ToSingle(IFormatProvider provider)
            {
                var result = default(float);
                if (!(this.TryConvert(out result, provider)))
                {
                    return Convert.ToSingle(this.value, provider);
                }

                return result;
            }

            double IConvertible.ToDouble(IFormatProvider provider)
            {
                var result = default(double);
                if (!(this.TryConvert(out result, provider)))
                {
                    return Convert.ToDouble(this.value, provider);
                }

                return result;
            }

            decimal IConvertible.ToDecimal(IFormatProvider provider)
            {
                var result = default(decimal);
                if (!(this.TryConvert(out result, provider)))
                {
                    return Convert.ToDecimal(this.value, provider);
                }

                return result;
            }

            DateTime IConvertible.ToDateTime(IFormatProvider provider)
            {
                var result = default(DateTime);
                if (!(this.TryConvert(out result, provider)))
                {
                    return Convert.ToDateTime(this.value, provider);
                }

                return result;
            }

            /// <summary>
            /// Uses ConvertToString instead of TryConvert, passes the culture only when the
            /// provider is a CultureInfo, and otherwise falls back to Convert.ToString on the raw
            /// value.
            /// </summary>
            string IConvertible.ToString(IFormatProvider provider)
            {
                if (this.converter.CanConvertTo(typeof(string)))
                {
                    var culture = provider as System.Globalization.CultureInfo;
                    if ((culture != null))
                    {
                        return this.converter.ConvertToString(((ITypeDescriptorContext)(null)),
                            culture, this.value);
                    }
                    else
                    {
                        return this.converter.ConvertToString(this.value);
                    }
                }

                return Convert.ToString(this.value, provider);
            }

            object IConvertible.ToType(Type conversionType, IFormatProvider provider)
            {
                var result = default(Type);
                if (!(this.TryConvert(out result, provider)))
                {
                    return Convert.ChangeType(this.value, conversionType, provider);
                }

                return result;
            }

            /// <summary>
            /// Convert.ToString with one argument passes a null provider, so this goes through
            /// IConvertible.ToString and the converter's overload without a culture.
            /// </summary>
            public override string ToString()
            {
                return Convert.ToString(this);
            }

            private readonly PropertyInfo property;

            private readonly object value;

            private readonly TypeConverter converter;
        }

        /// <summary>
        /// Null exactly when the source produced no first element, and used by the public members
        /// as the no-rows check.
        /// </summary>
        private readonly Type itemType;

        /// <summary>
        /// Never assigned, so Depth always reports 0; likewise isClosed stays false and
        /// recordsAffected stays 0.
        /// </summary>
        private readonly int depth;

        private readonly bool isClosed;

        private readonly int recordsAffected;

        private readonly bool hasRows;

        private IEnumerator enumerator;

        /// <summary>
        /// True once MoveNext reports no further element; the last row may still be in current.
        /// </summary>
        private bool isAtEnd;

        /// <summary>
        /// Filled by HasTypeConverter; a null value means the property was checked and has no
        /// converter.
        /// </summary>
        private Dictionary<PropertyInfo, TypeConverter> converters = new Dictionary<PropertyInfo, TypeConverter>();

        /// <summary>
        /// Ordinal to mapping, keyed from 1 in the order names were first requested.
        /// </summary>
        private IDictionary<int, OrdinalMapEntry> ordinalMap = new Dictionary<int, OrdinalMapEntry>();

        /// <summary>
        /// Name to ordinal, including -2 for names whose path reaches a property without a getter.
        /// </summary>
        private IDictionary<string, int> ordinalsByName = new Dictionary<string, int>();

        /// <summary>
        /// Row most recently returned by Read; null before the first Read.
        /// </summary>
        private object current;
    }
}
