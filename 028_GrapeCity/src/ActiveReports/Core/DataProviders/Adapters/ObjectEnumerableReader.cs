namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Data.Common;
    using System.Diagnostics;
    using System.Globalization;
    using System.Reflection;
    using GrapeCity.BI.Data.DataProviders.ObjectDataSource;

    /// <summary>
    /// A .Net IDataReader interface to an object that exposes an
    /// IEnumerable interface. This differs from the .Net Framework DataTableReader
    /// in that properties can be mapped as well
    /// as the object itself.
    /// </summary>
    internal sealed class ObjectEnumerableReader : DbDataReader
    {
        /// <summary>
        /// Ordinal returned by GetOrdinal for a property that exists but cannot be read; GetValue
        /// returns null and GetFieldType returns object for it, while GetName throws because it is
        /// never stored in the map.
        /// </summary>
        private const int IgnoredField = -2;

        /// <summary>
        /// Kept one element ahead of the row being read: after construction it already points at
        /// the first item, so Read copies Current before advancing.
        /// </summary>
        private IEnumerator _enumerator;
        /// <summary>
        /// True when the enumerator has nothing left to hand to Read; set up front so an empty
        /// source never yields a row.
        /// </summary>
        private bool _isEmpty;
        private object _enumeratorCurrent;
        /// <summary>
        /// Taken from the runtime type of the first element, so every field lookup resolves against
        /// that type; later elements of a different type must still expose the same properties.
        /// </summary>
        private readonly Type _baseType;
        /// <summary>
        /// Set once in the constructor; true when the source has at least one element.
        /// </summary>
        private readonly bool _hasRows;
        /// <summary>
        /// Keys start at 1 and grow by one per new field name; no key is ever removed.
        /// </summary>
        private Dictionary<int, OrdinalMap> _ordinalMapLookup = new Dictionary<int, OrdinalMap>();
        /// <summary>
        /// Caches the ordinal per field name so reflection runs once for each distinct name,
        /// including the ignored ordinal.
        /// </summary>
        private Dictionary<string, int> _fieldNameLookup = new Dictionary<string, int>();
        /// <summary>
        /// Holds null for properties already checked and found without a converter, so the
        /// attribute lookup is not repeated.
        /// </summary>
        private Dictionary<PropertyInfo, TypeConverter> _propertyConverters = new Dictionary<PropertyInfo, TypeConverter>();

        /// <summary>
        /// Constructs an IDataReader for a given IEnumerable object.
        /// </summary>
        /// <param name="sourceObject">The object to expose</param>
        public ObjectEnumerableReader(IEnumerable sourceObject)
        {
            if (sourceObject == null)
                throw new ArgumentNullException("sourceObject");

            // MoveNext is called here, not in Read, so the element type is known before the first
            // field lookup.
            _enumerator = sourceObject.GetEnumerator();
            if (_enumerator == null)
            {
                _isEmpty = true;
                Trace.TraceInformation("Unable to get an enumerator for the object.");
            }
            else
            {
                // Element type stays null for an empty source; the field methods then return
                // defaults or throw instead of resolving names.
                _isEmpty = !_enumerator.MoveNext();
                _hasRows = !_isEmpty;
                if (!_isEmpty)
                    _baseType = _enumerator.Current.GetType();
            }
        }

        /// <summary>
        /// This method is not supported.
        /// </summary>
        /// <returns></returns>
        public override bool NextResult()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Advances the Enumerator on the IEnumerable
        /// </summary>
        /// <returns>false iff there are no more rows in the Enumerator.</returns>
        public override bool Read()
        {
            if (_isEmpty == true)
                return false;
            // Copy before MoveNext, because Current belongs to the next element once the
            // enumerator advances.
            _enumeratorCurrent = _enumerator.Current;
            _isEmpty = !(_enumerator.MoveNext());

            return true;
        }

        /// <summary>
        /// Always returns 0.
        /// </summary>
        public override int Depth
        {
            get { return 0; }
        }

        /// <summary>
        /// Always returns false.
        /// </summary>
        public override bool IsClosed
        {
            get { return false; }
        }

        /// <summary>
        /// This method is not supported.
        /// </summary>
        public override int RecordsAffected
        {
            get { return 0; }
        }

        /// <summary>
        /// When overridden in a derived class, gets the name of the source data type.
        /// </summary>
        /// <returns>
        /// The name of the back-end data type.
        /// </returns>
        /// <param name="ordinal">The zero-based column to get the source data type name for. </param>
        public override string GetDataTypeName(int ordinal)
        {
            // Returns the full name of the resolved type, for example System.Int32 for an int
            // property.
            return GetFieldType(ordinal)?.FullName;
        }

        /// <summary>
        /// This method is not supported.
        /// </summary>
        /// <returns></returns>
        public override System.Collections.IEnumerator GetEnumerator()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns the <see cref="T:System.Type"/> that is the data type of the object.
        /// </summary>
        /// <returns>
        /// The <see cref="T:System.Type"/> that is the data type of the object.
        /// </returns>
        /// <param name="fieldIndex">The index of the field to find.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">Thrown when the passed in fieldIndex is invalid.</exception>
        public override Type GetFieldType(int fieldIndex)
        {
            // Empty source: no type to resolve against, so every field reports object.
            if (_baseType == null)
            {
                Trace.TraceInformation("The object for this reader is empty");
                return typeof(object);
            }

            if (fieldIndex == IgnoredField)
            {
                Trace.TraceWarning("Attempting to use a non readable field");
                return typeof(object);
            }

            OrdinalMap ordinalMap;
            if (_ordinalMapLookup.TryGetValue(fieldIndex, out ordinalMap) == false)
                throw new ArgumentOutOfRangeException("fieldIndex", "Invalid field index '" + fieldIndex + "'");

            if (ordinalMap.MapKind == OrdinalMapKind.PropertyOnly)
                return ordinalMap.Property.PropertyType;

            // A nested path reports the type of its last segment; for Order.Customer.Name that is
            // the type of Name.
            if (ordinalMap.MapKind == OrdinalMapKind.NestedProperty)
                return ordinalMap.ChildProperties[ordinalMap.ChildProperties.Length - 1].PropertyType;

            // BaseObjectOnly maps return the element's own type.
            return _baseType;
        }

        /// <summary>
        /// Gets the name for the field to find.
        /// </summary>
        /// <param name="fieldIndex">The index of the field to find.</param>
        /// <returns>
        ///   The name of the field or the empty string (""), if there is no value to return. 
        /// </returns>
        /// <exception cref="System.ArgumentOutOfRangeException">Thrown when the passed in fieldIndex is invalid.</exception>
        public override string GetName(int fieldIndex)
        {
            // Empty source: names resolve to the empty string rather than throwing.
            if (_baseType == null)
            {
                Trace.TraceInformation("The object for this reader is empty");
                return String.Empty;
            }
            OrdinalMap ordinalMap;
            if (_ordinalMapLookup.TryGetValue(fieldIndex, out ordinalMap) == false)
                throw new ArgumentOutOfRangeException("fieldIndex", "Invalid field index '" + fieldIndex + "'");

            return ordinalMap.FullFieldName;
        }

        /// <summary>
        /// This method is not supported.
        /// </summary>
        public override int GetValues(object[] values)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This method is not supported.
        /// </summary>
        public override bool IsDBNull(int ordinal)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Return the index of the named field.
        /// </summary>
        /// <param name="fieldName">The name of the field to find.</param>
        /// <returns>The index of the named field.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when the passed in fieldName is null.</exception>
        /// <exception cref="GrapeCity.BI.Data.DataProviders.InvalidFieldNameException">Thrown when the field passed in is not a valid field.</exception>
        public override int GetOrdinal(string fieldName)
        {
            // Empty source: -1 marks every name as unresolved without reading any element.
            if (_baseType == null)
            {
                Trace.TraceInformation("The object for this reader is empty");
                return -1;
            }

            if (fieldName == null)
                throw new ArgumentNullException("fieldName");

            // Look up the dictionary via the hashcode
            int ordinal;
            // Hit returns the same ordinal as before, so a repeated name never creates a second
            // map entry.
            if (_fieldNameLookup.TryGetValue(fieldName, out ordinal))
                return ordinal;

            // It wasn't found so lets create a new OrdinalMap
            ordinal = CreateNewOrdinalMatch(fieldName);
            // The ignored ordinal is cached too, so the readability warning is traced only once
            // per name.
            _fieldNameLookup[fieldName] = ordinal;
            return ordinal;
        }

        /// <summary>
        /// Gets the value of the specified column as a Boolean.
        /// </summary>
        /// <returns>
        /// The value of the column.
        /// </returns>
        /// <param name="ordinal">The column to be retrieved. </param>
        public override bool GetBoolean(int ordinal)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the 8-bit unsigned integer value of the specified column.
        /// </summary>
        /// <returns>
        /// The 8-bit unsigned integer value of the specified column.
        /// </returns>
        /// <param name="ordinal">The zero-based column ordinal. </param>
        public override byte GetByte(int ordinal)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reads a stream of bytes from the specified column, starting at location indicated by dataIndex, into the buffer, starting at the location indicated by bufferIndex.
        /// </summary>
        /// <returns>
        /// The actual number of bytes read.
        /// </returns>
        /// <param name="ordinal">The zero-based column ordinal. </param><param name="dataOffset">The index within the row from which to begin the read operation. </param><param name="buffer">The buffer into which to copy the data. </param><param name="bufferOffset">The index with the buffer to which the data will be copied. </param><param name="length">The maximum number of characters to read. </param>
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the character value of the specified column.
        /// </summary>
        /// <returns>
        /// The character value of the specified column.
        /// </returns>
        /// <param name="ordinal">The zero-based column ordinal. </param>
        public override char GetChar(int ordinal)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reads a stream of characters from the specified column, starting at location indicated by dataIndex, into the buffer, starting at the location indicated by bufferIndex.
        /// </summary>
        /// <returns>
        /// The actual number of characters read.
        /// </returns>
        /// <param name="ordinal">The zero-based column ordinal. </param><param name="dataOffset">The index within the row from which to begin the read operation. </param><param name="buffer">The buffer into which to copy the data. </param><param name="bufferOffset">The index with the buffer to which the data will be copied. </param><param name="length">The maximum number of characters to read. </param>
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the guid value of the specified field.
        /// </summary>
        /// <returns>
        /// The guid value of the specified field.
        /// </returns>
        /// <param name="ordinal">The zero-based column ordinal. </param>
        public override Guid GetGuid(int ordinal)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the 16-bit signed integer value of the specified column.
        /// </summary>
        /// <returns>
        /// The 16-bit signed integer value of the specified column.
        /// </returns>
        /// <param name="ordinal">The zero-based column ordinal. </param>
        public override short GetInt16(int ordinal)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the 32-bit signed integer value of the specified column.
        /// </summary>
        /// <returns>
        /// The 32-bit signed integer value of the specified column.
        /// </returns>
        /// <param name="ordinal">The zero-based column ordinal.</param>
        public override int GetInt32(int ordinal)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the 64-bit signed integer value of the specified column.
        /// </summary>
        /// <returns>
        /// The 64-bit signed integer value of the specified column.
        /// </returns>
        /// <param name="ordinal">The zero-based column ordinal.</param>
        public override long GetInt64(int ordinal)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This method is not supported.
        /// </summary>
        /// <returns></returns>
        public override DataTable GetSchemaTable()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Creates a new where there wasn't a named field index in the cache so that it can be quickly retrieved next time.
        /// </summary>
        /// <param name="path">The dot seperated path of the sub property.</param>
        /// <returns>The index of the new OrdinalMap that was created.</returns>
        private int CreateNewOrdinalMatch(string path)
        {
            OrdinalMap currentMap;
            // A name without a dot is either the element type's simple name or a direct property.
            if (path.IndexOf(".") == -1)
            {
                // Try to find the partial properties first.
                if (_baseType.Name == path)
                {
                    // A field named exactly like the element type maps to the whole element; this
                    // check runs before the property lookup, so it takes precedence over a
                    // property of the same name.
                    currentMap = new OrdinalMap(OrdinalMapKind.BaseObjectOnly, null, null, path);
                }
                else
                {
                    // Assume that it's a property
                    PropertyInfo property = _baseType.GetProperty(path, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
                    // Static public properties also match, because the binding flags include
                    // Static.
                    if (property == null)
                        throw new GrapeCity.BI.Data.DataProviders.InvalidFieldNameException("Field '" + path + "' does not exist in object");

                    // Unreadable properties are skipped with a warning instead of failing the
                    // whole report.
                    if (property.CanRead == false)
                    {
                        Trace.TraceWarning("The field '" + path + "' is not readable. This field will be ignored.");
                        return IgnoredField;
                    }
                    // Indexers cannot be read without arguments, so they are rejected here rather
                    // than failing later in GetValue.
                    if (property.GetIndexParameters().Length != 0)
                        throw new NotSupportedException("Field '" + path + "' maps to a property with parameters. Only properties with no parameters are supported.");

                    currentMap = new OrdinalMap(OrdinalMapKind.PropertyOnly, property, null, path);
                }
            }
            else
            {
                // Each segment is looked up on the declared type of the segment before it; for
                // A.B.C, B is resolved on A's property type, not on the runtime value.
                string[] names = path.Split('.');

                // Assume at least 1 nested sub object
                var properties = new PropertyInfo[names.Length];

                // Find the sub properties
                int index = 0;
                Type propertyOrSubType = _baseType; // Initial type for this is the base type for the enumerator
                foreach (string name in names)
                {
                    PropertyInfo property = propertyOrSubType.GetProperty(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);

                    if (property == null)
                        throw new GrapeCity.BI.Data.DataProviders.InvalidFieldNameException("Field '" + path + "' does not exist in object");

                    // One unreadable segment anywhere in the path makes the whole path ignored.
                    if (property.CanRead == false)
                    {
                        Trace.TraceWarning("The field '" + path + "' is not readable. This field will be ignored.");
                        return IgnoredField;
                    }
                    if (property.GetIndexParameters().Length != 0)
                        throw new NotSupportedException("Field '" + path + "' maps to a property with parameters. Only properties with no parameters are supported.");

                    properties.SetValue(property, index);
                    propertyOrSubType = property.PropertyType;
                    index++;
                }

                // The sub type is now an object that can be used for the base type since it will equal the last sub property type
                currentMap = new OrdinalMap(OrdinalMapKind.NestedProperty, null, properties, path);
            }

            // The new key is Count + 1, so ordinals run 1, 2, 3 in creation order; the first field
            // gets 1, not 0.
            _ordinalMapLookup[(_ordinalMapLookup.Count + 1)] = currentMap;
            return _ordinalMapLookup.Count;
        }

        /// <summary>
        /// Gets the number of columns in the current row.
        /// </summary>
        /// <returns>
        /// The number of columns in the current row.
        /// </returns>
        public override int FieldCount
        {
            // Always 0, because columns are only created as names are looked up through
            // GetOrdinal.
            get { return 0; }
        }

        /// <summary>
        /// Gets the Object at the specified ordinal position.
        /// </summary>
        /// <returns>
        /// The object at the specified ordinal position.
        /// </returns>
        /// <param name="ordinal">The index of the field to find.</param>
        public override object this[int ordinal]
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Gets the Object with the specified name.
        /// </summary>
        /// <returns>
        /// The object with the specified name.
        /// </returns>
        /// <param name="name">The name of the field to find.</param>
        public override object this[string name]
        {
            get { throw new NotImplementedException(); }
        }


        public override bool HasRows
        {
            get { return _hasRows; }
        }

        /// <summary>
        /// An override that is used for DataSets.
        /// </summary>
        /// <param name="fieldIndex">The field to find</param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">Thrown when there are no records or Read() was not called.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">Thrown when the passed in fieldIndex is invalid.</exception>
        protected override DbDataReader GetDbDataReader(int fieldIndex)
        {
            // Same precondition order as GetValue: records must exist and Read must have run.
            if (_baseType == null)
                throw new InvalidOperationException("There are no records available.");

            if (_enumeratorCurrent == null)
                throw new InvalidOperationException("GetData failed. Be sure to call Read() before calling GetData");

            // After the checks, a valid ordinal always ends in the exception below; only the
            // ignored ordinal returns null.
            if (fieldIndex == IgnoredField)
                return null;

            OrdinalMap ordinalMap;
            if (_ordinalMapLookup.TryGetValue(fieldIndex, out ordinalMap) == false)
                throw new ArgumentOutOfRangeException("fieldIndex", "Invalid field index");

            // The fact that we are here just means that the input object is an IEnumerable and it is a child
            // of an IEnumerable. The only thing right now that we support is a sub object that is the enumerable in the same manner
            // as a dataset table. We do not yet support having the base object be the enumerate and a property/subproperties
            // be the enumerable children.
            throw new GrapeCity.BI.Data.DataProviders.InvalidFieldNameException("IEnumerable child property was found in object. Child Datasets only work with direct IEnumerable children");
        }


        /// <summary>
        /// Gets the DateTime value of the specified column.
        /// </summary>
        /// <returns>
        /// The DateTime value of the specified column.
        /// </returns>
        /// <param name="ordinal">The zero-based column ordinal. </param>
        public override DateTime GetDateTime(int ordinal)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the string value of the specified column.
        /// </summary>
        /// <returns>
        /// The string value of the specified column.
        /// </returns>
        /// <param name="ordinal">The zero-based column ordinal. </param>
        public override string GetString(int ordinal)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the decimal value of the specified column.
        /// </summary>
        /// <returns>
        /// The decimal value of the specified column.
        /// </returns>
        /// <param name="ordinal">The zero-based column ordinal. </param>
        public override decimal GetDecimal(int ordinal)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the double-precision value of the specified column.
        /// </summary>
        /// <returns>
        /// The double-precision value of the specified column.
        /// </returns>
        /// <param name="ordinal">The zero-based column ordinal. </param>
        public override double GetDouble(int ordinal)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the single-precision value of the specified column.
        /// </summary>
        /// <returns>
        /// The single-precision value of the specified column.
        /// </returns>
        /// <param name="ordinal">The zero-based column ordinal. </param>
        public override float GetFloat(int ordinal)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns the correct value given the field index, whether that index
        /// maps to a base or sub object.
        /// </summary>
        /// <param name="fieldIndex">The index of the field.</param>
        /// <returns>The value.</returns>
        /// <exception cref="System.InvalidOperationException">Thrown when there are no records or Read() was not called.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">Thrown when the passed in fieldIndex is invalid.</exception>
        public override object GetValue(int fieldIndex)
        {
            if (_baseType == null)
                throw new InvalidOperationException("There are no records available.");

            // Null also when Read returned the element itself as null, so a null item in the
            // source is reported as if Read had not been called.
            if (_enumeratorCurrent == null)
                throw new InvalidOperationException("GetData failed. Be sure to call Read() before calling GetData");

            if (fieldIndex == IgnoredField)
                return null;

            OrdinalMap ordinalMap;
            if (_ordinalMapLookup.TryGetValue(fieldIndex, out ordinalMap) == false)
                throw new ArgumentOutOfRangeException("fieldIndex", "Invalid field index '" + fieldIndex + "'");

            if (ordinalMap.MapKind == OrdinalMapKind.PropertyOnly)
            {
                // check whether a TypeConverter is set on the declaring type and whether IConvertible should be implemented
                if (IsConverterSet(ordinalMap.Property))
                {
                    return new ConvertiblePropertyValue(
                        ordinalMap.Property,
                        ordinalMap.Property.GetValue(_enumeratorCurrent, null),
                        _propertyConverters[ordinalMap.Property]);
                }

                return ordinalMap.Property.GetValue(_enumeratorCurrent, null);
            }
            // The ordinal for the element's type name returns the element itself.
            if (ordinalMap.MapKind == OrdinalMapKind.BaseObjectOnly)
                return _enumeratorCurrent;

            // Any remaining map is a nested path; a null anywhere along it yields null rather than
            // an exception.
            return GetSubPropertyValue(_enumeratorCurrent, ordinalMap.ChildProperties);
        }

        /// <summary>
        /// Check whether a converter is used for this property and cache the converter (if any)
        /// </summary>
        /// <param name="property">The property to check</param>
        /// <returns>True if a TypeConverter is set, false otherwise </returns>
        private bool IsConverterSet(PropertyInfo property)
        {
            if (!_propertyConverters.TryGetValue(property, out TypeConverter converter))
            {
                // Inherited attributes count too; properties without the attribute skip the
                // TypeDescriptor lookup and are cached as converter-free.
                object[] converterAttributes = property.GetCustomAttributes(typeof(TypeConverterAttribute), true);
                // got no attributes
                if (converterAttributes != null && converterAttributes.Length == 0)
                {
                    converter = null;
                }
                else
                {
                    // The descriptor is looked up by name on the element type, so the converter
                    // comes from the component model rather than straight from the attribute.
                    PropertyDescriptor descriptor = TypeDescriptor.GetProperties(_baseType).Find(property.Name, false);
                    converter = descriptor?.Converter;
                }

                _propertyConverters[property] = converter;
            }

            return converter != null;

        }

        /// <summary>
        /// Returns the sub property value.
        /// </summary>
        /// <param name="root">The root object to work off of.</param>
        /// <param name="propertyPath">The full path to find the data object.</param>
        /// <returns>The sub push of the object.</returns>
        private static object GetSubPropertyValue(object root, PropertyInfo[] propertyPath)
        {
            int count = 0;
            object currentData = root;
            // Find the sub properties
            while (count < propertyPath.Length)
            {
                // Stops at the first null link; for A.B.C with a null B the result is null, and C
                // is never read.
                if (currentData == null)
                    return null;
                currentData = propertyPath[count].GetValue(currentData, null);
                count++;
            }
            return currentData;
        }

        /// <summary>
        /// When overridden in a derived class, closes the <see cref="T:System.Data.Common.DbDataReader"/> object.
        /// </summary>
        public override void Close()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Data.Common.DbDataReader"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dropping the dictionaries makes any further call after Dispose throw a
                // NullReferenceException.
                _fieldNameLookup = null;
                _ordinalMapLookup = null;
                _enumerator = null;
                _enumeratorCurrent = null;
                _propertyConverters = null;
            }
        }

        /// <summary>
        /// helper class to allow conversion from object property values into every type, if a TypeConverter is set on the 
        /// property (see https://msdn.microsoft.com/en-us/library/ayybcxe5(v=vs.110).aspx)
        /// </summary>
        private sealed class ConvertiblePropertyValue : IConvertible
        {
            private readonly PropertyInfo _propertyInfo;
            private readonly object _value;
            private readonly TypeConverter _converter;

            public ConvertiblePropertyValue(PropertyInfo propertyInfo, object value, TypeConverter converter)
            {
                _propertyInfo = propertyInfo;
                _value = value;
                _converter = converter;
            }

            /// <summary>
            /// Returns false without converting when the converter cannot produce T, so each caller
            /// falls back to Convert on the raw value.
            /// </summary>
            private bool TryToConvert<T>(out T caster, IFormatProvider provider)
            {
                caster = default(T);

                // if the converter is able to convert into T, do it and return true
                if (_converter.CanConvertTo(typeof(T)))
                {
                    // The converter receives the culture only when the provider is a CultureInfo;
                    // any other provider is dropped and the converter's default culture applies.
                    if (provider is CultureInfo info)
                        caster = (T) _converter.ConvertTo(null, info, _value, typeof(T));
                    else
                        caster = (T) _converter.ConvertTo(_value, typeof(T));

                    return true;
                }
                return false;
            }

            TypeCode IConvertible.GetTypeCode()
            {
                // Reports the type code of the declared property type, not of any converted
                // result.
                return Type.GetTypeCode(_propertyInfo.PropertyType);
            }

            bool IConvertible.ToBoolean(IFormatProvider provider)
            {
                if (TryToConvert(out bool caster, provider))
                    return caster;

                return Convert.ToBoolean(_value, provider);
            }

            char IConvertible.ToChar(IFormatProvider provider)
            {
                if (TryToConvert(out char caster, provider))
                    return caster;

                return Convert.ToChar(_value, provider);
            }

            sbyte IConvertible.ToSByte(IFormatProvider provider)
            {
                if (TryToConvert(out sbyte caster, provider))
                    return caster;

                return Convert.ToSByte(_value, provider);
            }

            byte IConvertible.ToByte(IFormatProvider provider)
            {
                if (TryToConvert(out byte caster, provider))
                    return caster;

                return Convert.ToByte(_value, provider);
            }

            short IConvertible.ToInt16(IFormatProvider provider)
            {
                if (TryToConvert(out short caster, provider))
                    return caster;

                return Convert.ToInt16(_value, provider);
            }

            ushort IConvertible.ToUInt16(IFormatProvider provider)
            {
                if (TryToConvert(out ushort caster, provider))
                    return caster;

                return Convert.ToUInt16(_value, provider);
            }

            int IConvertible.ToInt32(IFormatProvider provider)
            {
                if (TryToConvert(out int caster, provider))
                    return caster;

                return Convert.ToInt32(_value, provider);
            }

            uint IConvertible.ToUInt32(IFormatProvider provider)
            {
                if (TryToConvert(out uint caster, provider))
                    return caster;

                return Convert.ToUInt32(_value, provider);
            }

            long IConvertible.ToInt64(IFormatProvider provider)
            {
                if (TryToConvert(out long caster, provider))
                    return caster;

                return Convert.ToInt64(_value, provider);
            }

            ulong IConvertible.ToUInt64(IFormatProvider provider)
            {
                if (TryToConvert(out ulong caster, provider))
                    return caster;

                return Convert.ToUInt64(_value, provider);
            }

            float IConvertible.ToSingle(IFormatProvider provider)
            {
                if (TryToConvert(out float caster, provider))
                    return caster;

                return Convert.ToSingle(_value, provider);
            }

            double IConvertible.ToDouble(IFormatProvider provider)
            {
                if (TryToConvert(out double caster, provider))
                    return caster;

                return Convert.ToDouble(_value, provider);
            }

            decimal IConvertible.ToDecimal(IFormatProvider provider)
            {
                if (TryToConvert(out decimal caster, provider))
                    return caster;

                return Convert.ToDecimal(_value, provider);
            }

            DateTime IConvertible.ToDateTime(IFormatProvider provider)
            {
                if (TryToConvert(out DateTime caster, provider))
                    return caster;

                return Convert.ToDateTime(_value, provider);
            }

            string IConvertible.ToString(IFormatProvider provider)
            {
                // Strings go through ConvertToString so the converter controls the text; without a
                // string conversion the raw value is formatted by Convert.
                if (_converter.CanConvertTo(typeof(string)))
                {
                    if (provider is CultureInfo info)
                        return _converter.ConvertToString(null, info, _value);
                    else
                        return _converter.ConvertToString(_value);
                }

                return Convert.ToString(_value, provider);
            }

            object IConvertible.ToType(Type conversionType, IFormatProvider provider)
            {
                // The check is against Type itself, not conversionType, so the converter is used
                // only when it can produce a Type object.
                if (TryToConvert(out Type caster, provider))
                    return caster;

                return Convert.ChangeType(_value, conversionType, provider);
            }

            public override string ToString()
            {
                // Calls back into the IConvertible ToString with the current culture, so plain
                // ToString uses the converter too.
                return Convert.ToString(this);
            }
        }
    }
}
