/*
 * Reads an XMLDataSource as a forward-only IDataReader. The constructor walks every node in the
 * source's node list and collects column names as slash-joined element paths, with attributes
 * marked by "@", before the source initializes its values. Read advances the source with MoveNext
 * on every call except the first, and each column value is fetched from the source's current
 * record by its path name. Typed getters convert those values through ParseValue, and chart code
 * receives column names with an "xpath:" prefix.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Xml;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Data;

namespace GrapeCity.ActiveReports.Internal
{
    internal class XmlDataReader : IDataReader, IChartMemberNameProvider
    {
        private readonly XMLDataSource _source;
        private readonly IList<string> _columns;
        /// <summary>
        /// Stays false until the first Read, so that call reads the source's current record instead
        /// of skipping it; Close resets it.
        /// </summary>
        private bool _wasReaded;
        private const string DataTypeAttribute = "DataType";

        private const string XPathPrefix = "xpath:";

        public XmlDataReader(XMLDataSource source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            _source = source;
            _columns = new List<string>();
            // The columns are the union over all nodes, so a child element that appears in only
            // one record still gets a column.
            foreach (XmlNode node in _source.NodeList)
            {
                ParseXml(node, string.Empty);
            }

            _source.InitializeValues();
        }

        internal IList<string> Columns
        {
            get { return _columns; }
        }

        internal XMLDataSource Source
        {
            get { return _source; }
        }

        /// <summary>
        /// Clears the first-read flag and resets the source, so the next Read does not call
        /// MoveNext before returning.
        /// </summary>
        public void Close()
        {
            _wasReaded = false;
            _source.Reset();
        }

        /// <summary>
        /// Builds one column per parsed path, typed from the value in the current record, and adds
        /// one empty row per node in the node list; the rows carry no values.
        /// </summary>
        public DataTable GetSchemaTable()
        {
            var table = new DataTable();
            foreach (var column in _columns)
            {
                var dataColumn = new DataColumn(column);
                dataColumn.DataType = GetColumnType(column);
                table.Columns.Add(dataColumn);
            }
            for (var i = 0; i < _source.NodeList.Count; i++)
            {
                table.Rows.Add(new object[] { });
            }
            return table;
        }

        /// <summary>
        /// Advances exactly like Read, because the reader has no separate result sets.
        /// </summary>
        public bool NextResult()
        {
            return (this as IDataReader).Read();
        }

        /// <summary>
        /// The first call only checks EOF, and each later call moves first. The reader returns
        /// false once the source reports EOF.
        /// </summary>
        public bool Read()
        {
            if (_wasReaded)
            {
                _source.MoveNext();
            }
            _wasReaded = true;

            return !_source.EOF;
        }

        public int Depth
        {
            get { return 0; }
        }

        public bool IsClosed
        {
            get { return _source.EOF; }
        }

        public int RecordsAffected
        {
            get { return 0; }
        }

        public void Dispose()
        {
            Close();
        }

        public string GetName(int i)
        {
            return _columns[i];
        }

        public string GetDataTypeName(int i)
        {
            return GetFieldType(i).ToString();
        }

        public Type GetFieldType(int i)
        {
            return GetColumnType(_columns[i]);
        }

        public object GetValue(int i)
        {
            return GetColumnValue(_columns[i]);
        }

        /// <summary>
        /// Copies at most FieldCount values and returns how many it copied, e.g. a 5-slot array
        /// over 3 columns gets 3 values and returns 3.
        /// </summary>
        public int GetValues(object[] values)
        {
            if (values == null)
            {
                return 0;
            }
            for (int i = 0; i < values.Length; i++)
            {
                if (i >= _columns.Count)
                {
                    break;
                }
                values[i] = GetValue(i);
            }
            return Math.Min(values.Length, _columns.Count);
        }

        /// <summary>
        /// Exact, case-sensitive match on the full path; -1 when the name is not a column.
        /// </summary>
        public int GetOrdinal(string name)
        {
            return _columns.IndexOf(name);
        }

        public bool GetBoolean(int i)
        {
            return GetColumnValue<bool>(i);
        }

        public byte GetByte(int i)
        {
            return GetColumnValue<byte>(i);
        }

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            throw new NotSupportedException();
        }

        public char GetChar(int i)
        {
            return GetColumnValue<char>(i);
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
            return GetColumnValue<Int16>(i);
        }

        public int GetInt32(int i)
        {
            return GetColumnValue<Int32>(i);
        }

        public long GetInt64(int i)
        {
            return GetColumnValue<Int64>(i);
        }

        public float GetFloat(int i)
        {
            return GetColumnValue<float>(i);
        }

        public double GetDouble(int i)
        {
            return GetColumnValue<double>(i);
        }

        public string GetString(int i)
        {
            var value = GetColumnValue(_columns[i]);
            if (value == null)
            {
                return null;
            }
            return value.ToString();
        }

        public decimal GetDecimal(int i)
        {
            return GetColumnValue<decimal>(i);
        }

        public DateTime GetDateTime(int i)
        {
            return GetColumnValue<DateTime>(i);
        }

        public IDataReader GetData(int i)
        {
            throw new NotSupportedException();
        }

        public bool IsDBNull(int i)
        {
            return false;
        }

        public int FieldCount
        {
            get { return _columns.Count; }
        }

        #region IDataRecord Members

        public object this[int i]
        {
            get { return GetValue(i); }
        }

        public object this[string name]
        {
            get { return this[GetOrdinal(name)]; }
        }

        #endregion

        /// <summary>
        /// The type comes from the value in the current record, not from a declared schema, and a
        /// null value reports string, so the reported type can change between records.
        /// </summary>
        internal Type GetColumnType(string columnName)
        {
            var value = _source.Field(columnName, false);
            if (value == null)
            {
                return typeof(string);
            }
            return value.GetType();
        }

        /// <summary>
        /// The value is converted through ParseValue, which throws InvalidCastException when it
        /// cannot be parsed as T.
        /// </summary>
        internal T GetColumnValue<T>(int i) where T : struct
        {
            return ParseValue<T>(GetColumnValue(_columns[i]));
        }

        internal object GetColumnValue(string name)
        {
            return _source.Field(name, false);
        }

        internal void ParseXml(XmlNode node, string nodeName)
        {
            if (node == null)
            {
                return;
            }
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode == null)
                {
                    continue;
                }
                // Text children produce no column of their own.
                if (string.IsNullOrEmpty(childNode.LocalName) || childNode.LocalName == "#text")
                {
                    continue;
                }
                var name = childNode.Name;
                if (!string.IsNullOrEmpty(nodeName))
                {
                    name = nodeName + "/" + name;
                }
                if (!_columns.Contains(name))
                {
                    _columns.Add(name);
                }
                ParseXml(childNode, name);
            }
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    // The DataType attribute is left out of the columns.
                    if (attribute == null || attribute.LocalName == DataTypeAttribute)
                        continue;
                    string sectionName = nodeName;
                    if (!string.IsNullOrEmpty(sectionName))
                        sectionName += "/";
                    var name = sectionName + "@" + attribute.Name;
                    if (!_columns.Contains(name))
                    {
                        _columns.Add(name);
                    }
                }
            }
        }

        /// <summary>
        /// A value that is already a T is returned as is. Anything else is turned into a string and
        /// passed to T's static TryParse(string, out T) through reflection, e.g. "42" becomes 42
        /// for int. A null value, a failed parse, or a T without such a method throws
        /// InvalidCastException.
        /// </summary>
        internal static T ParseValue<T>(object value) where T : struct
        {
            if (value is T)
            {
                return (T)value;
            }
            var parameters = new object[] { value == null ? null : value.ToString(), default(T) };
            var method = typeof(T).GetMethod("TryParse", new[] { typeof(string), typeof(T).MakeByRefType() });
            if (method != null && (bool)method.Invoke(null, parameters))
            {
                return (T)parameters[1];
            }
            throw new InvalidCastException();
        }

        /// <summary>
        /// Only the chart-facing name carries the prefix; the public GetName returns the bare path.
        /// </summary>
        string IChartMemberNameProvider.GetName(int originalColumnIndex) => XPathPrefix + GetName(originalColumnIndex);
    }
}
