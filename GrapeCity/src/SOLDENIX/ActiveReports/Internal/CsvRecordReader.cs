/*
 * Wraps a CsvDataReader so a CsvDataSource can be read through IDataReader and by chart code that
 * asks for member names. Construction reads the source's connection string and resource locator
 * once. After that, names, ordinals, field types and values are forwarded to the wrapped reader,
 * and Read and NextResult both move it forward one row. IsClosed is answered by the source rather
 * than by the wrapped reader, so the two can disagree. Close and Dispose both release the wrapped
 * reader.
 */
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Data;
using GrapeCity.BI.Data.DataProviders.Csv;
using System;
using System.Data;
using System.IO;

namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// Typed getters throw NotSupportedException, so callers read values through GetValue or
    /// GetValues.
    /// </summary>
    internal class CsvRecordReader : IDataReader, IChartMemberNameProvider
    {
        /// <summary>
        /// Created in the constructor and owned by this instance; Close and Dispose release it.
        /// </summary>
        private readonly CsvDataReader _reader;
        private readonly CsvDataSource _source;
        /// <summary>
        /// Kept only so FieldCount can tell whether data comes through the locator rather than the
        /// local file system.
        /// </summary>
        private readonly Func<string, Stream> _getStream;

        /// <summary>
        /// A null source throws here, unlike the command and connection, which check for it.
        /// </summary>
        internal CsvRecordReader(CsvDataSource source)
        {
            _source = source;
            _getStream = source.ResourceLocator;
            // The connection string is read once here, so later changes to the source's connection
            // string do not reach this reader.
            _reader = new CsvDataReader(source.ConnectionString, source.ResourceLocator);
        }

        /// <summary>
        /// The path as the wrapped reader reports it; FieldCount tests it first as an absolute URI,
        /// then as a local file.
        /// </summary>
        internal string FilePath
        {
            get { return _reader.FilePath; }
        }

        public int FindIndexColumn(string column)
        {
            return _reader.FindIndexColumn(column);
        }

        #region IDataReader Members

        public void Dispose()
        {
            _reader.Dispose();
        }

        public string GetName(int i)
        {
            return _reader.GetName(i);
        }

        public string GetDataTypeName(int i)
        {
            // Uses Type.ToString, which gives the full type name, for example System.String.
            return GetFieldType(i).ToString();
        }

        public Type GetFieldType(int i)
        {
            return _reader.GetFieldType(i);
        }

        public object GetValue(int i)
        {
            return _reader.GetValue(i);
        }

        public int GetValues(object[] values)
        {
            return _reader.GetValues(values);
        }

        public int GetOrdinal(string name)
        {
            // The string indexer also goes through this method, so an unknown name behaves there
            // as it does in the wrapped reader's GetOrdinal.
            return _reader.GetOrdinal(name);
        }

        public bool GetBoolean(int i)
        {
            throw new NotSupportedException();
        }

        public byte GetByte(int i)
        {
            throw new NotSupportedException();
        }

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            throw new NotSupportedException();
        }

        public char GetChar(int i)
        {
            throw new NotSupportedException();
        }

        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            throw new NotSupportedException();
        }

        public Guid GetGuid(int i)
        {
            throw new NotSupportedException();
        }

        public short GetInt16(int i)
        {
            throw new NotSupportedException();
        }

        public int GetInt32(int i)
        {
            throw new NotSupportedException();
        }

        public long GetInt64(int i)
        {
            throw new NotSupportedException();
        }

        public float GetFloat(int i)
        {
            throw new NotSupportedException();
        }

        public double GetDouble(int i)
        {
            throw new NotSupportedException();
        }

        public string GetString(int i)
        {
            throw new NotSupportedException();
        }

        public decimal GetDecimal(int i)
        {
            throw new NotSupportedException();
        }

        public DateTime GetDateTime(int i)
        {
            throw new NotSupportedException();
        }

        public IDataReader GetData(int i)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// IsDBNull throws as well, so null checks have to be made on the results of GetValue.
        /// </summary>
        public bool IsDBNull(int i)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// With a stream locator present the count always comes from the reader; otherwise a
        /// missing local file gives 0 columns.
        /// </summary>
        public int FieldCount
        {
            get

            {
                FileInfo fileInfo;
                // An absolute URI path with a locator set returns the wrapped reader's count here,
                // without building a FileInfo.
                if (Uri.TryCreate(FilePath, UriKind.Absolute, out Uri url) && this._getStream != null)
                {
                    return _reader.FieldCount;
                }
                // Reached for paths that are not absolute URIs, or for any path when there is no
                // locator; FileInfo throws on a null or empty path.
                fileInfo = new FileInfo(FilePath);
                if (this._getStream != null || fileInfo.Exists)
                {
                    return _reader.FieldCount;
                }
                // For example, with no locator and a path to a file that does not exist,
                // FieldCount is 0 and the wrapped reader is not asked.
                return 0;
            }
        }

        #endregion

        #region IDataRecord Members

        object IDataRecord.this[int i]
        {
            get { return GetValue(i); }
        }

        public object this[string name]
        {
            // The name is looked up on every access, so reading many rows by name repeats the
            // lookup for each value.
            get { return GetValue(GetOrdinal(name)); }
        }

        #endregion

        #region IDataReader Members

        /// <summary>
        /// Closing disposes the underlying reader, so this instance cannot be read again.
        /// </summary>
        public void Close()
        {
            Dispose();
        }

        public DataTable GetSchemaTable()
        {
            // No schema table is offered; callers find columns through FieldCount, GetName and
            // GetFieldType.
            return null;
        }

        public bool NextResult()
        {
            // Moves forward a row instead of switching result sets, so calling it between Reads
            // skips a record.
            return Read();
        }

        public bool Read()
        {
            // Each call moves the wrapped reader forward one row; this class keeps no cursor of
            // its own.
            return _reader.Read();
        }

        public int Depth
        {
            get { return 0; }
        }

        /// <summary>
        /// Closed reflects the source's EOF, not whether Close was called.
        /// </summary>
        public bool IsClosed
        {
            get { return _source.EOF; }
        }

        public int RecordsAffected
        {
            // Zero, because reading changes nothing.
            get { return 0; }
        }

        #endregion

        /// <summary>
        /// Charts get the same names as GetName, looked up by the original column index.
        /// </summary>
        string IChartMemberNameProvider.GetName(int originalColumnIndex) => GetName(originalColumnIndex);
    }
}
