namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    #region Namespace

    using System;
    using System.Data;
    using System.Data.SqlClient;

    using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;

    #endregion

    /// <summary>
    /// The DataReader that decodes SQL Server geography and geometry values.
    /// </summary>
    internal sealed class SpatialDataReader : IDataReader
    {
        #region Fields

        /// <summary>
        /// Every member not listed below passes straight through to this reader, so only the type
        /// name, field type and value of spatial columns differ from the wrapped reader.
        /// </summary>
        private readonly IDataReader _sqlDataReader;

        /// <summary>
        /// The marker types are never instantiated.
        /// </summary>
        private class SpatialTypeBase { }

        private class GeometryMarker : SpatialTypeBase { }

        private class GeographyMarker : SpatialTypeBase { }

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Creates a wrapper for the specified SqlDataReader.
        /// </summary>
        /// <param name="sqlDataReader">The SqlDataReader to wrap.</param>
        /// <exception cref="ArgumentNullException">The SqlDataReader parameter is null.</exception>
        public SpatialDataReader(IDataReader sqlDataReader)
        {
            if (sqlDataReader == null) 
                throw new ArgumentNullException("sqlDataReader");
            _sqlDataReader = sqlDataReader;
        }

        #endregion

        #region IDataReader Members

        /// <inheritdoc />
        public void Close()
        {
            _sqlDataReader.Close();
        }

        /// <inheritdoc />
        public int Depth
        {
            get { return _sqlDataReader.Depth; }
        }

        /// <inheritdoc />
        public DataTable GetSchemaTable()
        {
            return _sqlDataReader.GetSchemaTable();
        }

        /// <inheritdoc />
        public bool IsClosed
        {
            get { return _sqlDataReader.IsClosed; }
        }

        /// <inheritdoc />
        public bool NextResult()
        {
            return _sqlDataReader.NextResult();
        }

        /// <inheritdoc />
        public int RecordsAffected
        {
            get { return _sqlDataReader.RecordsAffected; }
        }

        #endregion IDataReader Members

        #region IDataRecord Members

        /// <inheritdoc />
        public bool GetBoolean(int i)
        {
            return _sqlDataReader.GetBoolean(i);
        }

        /// <inheritdoc />
        public byte GetByte(int i)
        {
            return _sqlDataReader.GetByte(i);
        }

        /// <inheritdoc />
        public long GetBytes(int i, long fieldOffset, byte[] buffer,
            int bufferoffset, int length)
        {
            return _sqlDataReader.GetBytes(i, fieldOffset, buffer,
                bufferoffset, length);
        }

        /// <inheritdoc />
        public char GetChar(int i)
        {
            return _sqlDataReader.GetChar(i);
        }

        /// <inheritdoc />
        public long GetChars(int i, long fieldoffset, Char[] buffer,
            int bufferoffset, int length)
        {
            return _sqlDataReader.GetChars(i, fieldoffset, buffer,
                bufferoffset, length);
        }

        IDataReader IDataRecord.GetData(int i)
        {
            return _sqlDataReader.GetData(i);
        }

        /// <!--
        /// If the field type is GeoShape, its fully qualified name is returned instead of the name reported by the server.
        /// -->
        public string GetDataTypeName(int i)
        {
            // GetFieldType returns GeoShape for spatial columns, so they report its full name.
            Type dataType = GetFieldType(i);
            if (dataType == typeof(GeoShape))
            {
                return dataType.FullName;
            }
            return _sqlDataReader.GetDataTypeName(i);
        }

        /// <inheritdoc />
        public DateTime GetDateTime(int i)
        {
            return _sqlDataReader.GetDateTime(i);
        }

        /// <inheritdoc />
        public decimal GetDecimal(int i)
        {
            return _sqlDataReader.GetDecimal(i);
        }

        /// <inheritdoc />
        public double GetDouble(int i)
        {
            return _sqlDataReader.GetDouble(i);
        }

        /// <inheritdoc />
        public float GetFloat(int i)
        {
            return _sqlDataReader.GetFloat(i);
        }

        /// <inheritdoc />
        public Guid GetGuid(int i)
        {
            return _sqlDataReader.GetGuid(i);
        }

        /// <inheritdoc />
        public Int16 GetInt16(int i)
        {
            return _sqlDataReader.GetInt16(i);
        }

        /// <inheritdoc />
        public int GetInt32(int i)
        {
            return _sqlDataReader.GetInt32(i);
        }

        /// <inheritdoc />
        public Int64 GetInt64(int i)
        {
            return _sqlDataReader.GetInt64(i);
        }

        /// <inheritdoc />
        public string GetString(int i)
        {
            return _sqlDataReader.GetString(i);
        }

        /// <inheritdoc />
        public int GetValues(object[] values)
        {
            int count = _sqlDataReader.GetValues(values);
            for (int i = 0; i < count; i++)
                values[i] = GetValue(i);
            return count;
        }

        /// <inheritdoc />
        public bool IsDBNull(int i)
        {
            return _sqlDataReader.IsDBNull(i);
        }

        /// <inheritdoc />
        public object this[string name]
        {
            get { return GetValue(_sqlDataReader.GetOrdinal(name)); }
        }

        /// <inheritdoc />
        public object this[int i]
        {
            get { return GetValue(i); }
        }

        #endregion IDataRecord Members

        #region IDataReader Members

        /// <inheritdoc />
        public bool Read()
        {
            return _sqlDataReader.Read();
        }

        #endregion

        #region IDisposable Members

        /// <inheritdoc />
        public void Dispose()
        {
            _sqlDataReader.Dispose();
        }

        #endregion IDisposable Members

        #region IDataRecord Members

        /// <inheritdoc />
        public int FieldCount
        {
            get { return _sqlDataReader.FieldCount; }
        }

        /// <!-- Returns GeoShape for SQL Server geometry and geography columns. -->
        public Type GetFieldType(int i)
        {
            // The server type name is matched as a substring, so any name containing
            // "sys.geometry" or "sys.geography" is treated as spatial.
            var name = _sqlDataReader.GetDataTypeName(i);
            // Geometry is tested before geography; the two names do not contain each other, so the
            // order does not change the result.
            if (name.Contains("sys.geometry")) return typeof(GeoShape);
            if (name.Contains("sys.geography")) return typeof(GeoShape);
            return _sqlDataReader.GetFieldType(i);
        }

        /// <inheritdoc />
        public string GetName(int i)
        {
            return _sqlDataReader.GetName(i);
        }

        /// <inheritdoc />
        public int GetOrdinal(string name)
        {
            return _sqlDataReader.GetOrdinal(name);
        }

        /// <!-- Decodes geometry and geography values read from SQL Server. -->
        public object GetValue(int i)
        {
            // The wrapped reader's type name is queried on every call, so each GetValue
            // on a spatial column pays that lookup again.
            var name = _sqlDataReader.GetDataTypeName(i);
            bool isGeometry = name.Contains("sys.geometry");
            bool isGeography = name.Contains("sys.geography");

            if (isGeometry || isGeography)
            {
                // Spatial decoding needs GetSqlBytes, which exists only on SqlDataReader; any
                // other wrapped reader falls through and returns its own raw value.
                SqlDataReader reader = _sqlDataReader as SqlDataReader;
                if (reader != null && !reader.IsDBNull(i))
                {
                    try
                    {
                        // The whole stored value is handed to the decoder, which chooses its
                        // geometry or geography handling from the type name found above.
                        return WkbDecoder2.Decode(isGeometry ? WkbDecoder2.SpatialDataType.Geometry : WkbDecoder2.SpatialDataType.Geography,
                            reader.GetSqlBytes(i).Buffer);
                    }
                    catch (WkbDecoder2.WkbFormatException)
                    {
                        // the spatial value could not be decoded
                        return null;
                    }
                }
            }

            // Reached for non-spatial columns and for spatial columns when the wrapped reader is
            // not a SqlDataReader.
            return _sqlDataReader.GetValue(i);
        }

        #endregion IDataRecord Members
    }
}
