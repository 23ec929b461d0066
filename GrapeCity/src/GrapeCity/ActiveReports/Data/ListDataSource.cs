/*
 * Exposes an in-memory list of objects as a forward-only IDataReader for reports. The constructor
 * reads the public properties of the first item once, and their names become the columns and
 * ordinals for every row. A dictionary caches each type's properties so reflection runs once per
 * type. Read moves a cursor through the list, and GetValue or the dotted-path GetValue read
 * properties of the item under the cursor by reflection, returning null instead of throwing when
 * there is no current item, the item has another type, or a getter fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace GrapeCity.ActiveReports.Data
{
    /// <summary>
    /// Represents a class the contains a list of strong typed objects, which could be used as a report data source. 
    /// </summary>
    public class ListDataSource : IListDataSource, IDataReader
    {
        /// <summary>
        /// Cleared by Dispose, after which EOF reports true and reads return null or false.
        /// </summary>
        private IList listSource;
        /// <summary>
        /// Cursor into listSource; it starts at -1 so that the first Read's increment lands on item
        /// 0.
        /// </summary>
        private int index;
        private bool isSchemaTablePopulated = false;
        private bool isDisposed = false;
        /// <summary>
        /// Runtime type of the first item. GetValue returns null for any current item whose exact
        /// type differs, subclasses included.
        /// </summary>
        private Type type = null;
        private DataTable schemaTable = new DataTable(); 
        /// <summary>
        /// Per-type cache of GetProperties results, shared by PopulateSchemaTable, GetValue and
        /// GetTargetObject.
        /// </summary>
        private readonly IDictionary<Type, PropertyInfo[]> _properties = new Dictionary<Type, PropertyInfo[]>(); 
        /// <summary>
        /// Column names in the GetProperties order of the first item; the position in this list is
        /// the ordinal that GetValue(int) and GetValues use.
        /// </summary>
        private IList<string> _propNames = new List<string>();

        /// <summary> 
        /// Initializes a new instance of the ListDataSource class. 
        /// </summary> 
        public ListDataSource(IList list)
        {
            listSource = list;
            index = -1;
            // Columns are fixed here from the list as it is at construction. Read still uses the
            // live Count, so items added later are visited but never add columns.
            PopulateSchemaTable();
        }

        /// <summary>
        /// Returns the dataSource as IList.
        /// </summary>
        public IList List
        {
            get
            {
                return listSource;
            }
        }

        /// <summary>
        /// Return this instance
        /// </summary>
        public IDataReader DataReader
        {
            get { return this; }
        }

        /// <summary>
        /// Gets a value indicating whether the List is End of File. 
        /// </summary>
        private bool EOF
        {    
            get
            {
                // Count is read live on every check, so the end moves if the list grows or shrinks
                // while reading.
                if (listSource == null)
                {
                    return true; 
                }
                
                if (index >= listSource.Count)
                {
                    return true;
                }
                
                return false;
            }
        }

        /// <summary>
        /// Builds one schema row per public property of the first item, e.g. items with properties
        /// Id and Name give rows "Id" and "Name" and a FieldCount of 2. A null or empty list is
        /// still marked populated, leaving a table with no columns and a FieldCount of 0.
        /// </summary>
        private void PopulateSchemaTable()
        {
            if (listSource == null)
            {
                isSchemaTablePopulated = true;
                return;
            }

            if (listSource.Count < 1)
            {
                isSchemaTablePopulated = true;
                return;
            }

            // Keeps the column from being added twice if this method runs again.
            if (schemaTable.Columns.IndexOf("ColumnName") == -1)
            {
                schemaTable.Columns.Add("ColumnName", Type.GetType("System.String"));
            }
      
            // Only the first item is inspected, so properties found only on later items of other
            // types get no column.
            var obj = listSource[0];
            type = obj.GetType();

            if (!_properties.TryGetValue(type, out var PropertyInfoArray))
            {
                PropertyInfoArray = type.GetProperties();
                _properties[type] = PropertyInfoArray;
            }

            for (int i = 0, len = PropertyInfoArray.Length; i < len; i++)
            {
                var pi = PropertyInfoArray[i];

                if (pi != null)
                {
                    DataRow schemaRow = schemaTable.NewRow();
                    schemaRow["ColumnName"] = pi.Name;
                    schemaTable.Rows.Add(schemaRow);
                    _propNames.Add(pi.Name);
                }
            }

            isSchemaTablePopulated = true;
        }

        /// <summary>
        /// Disposes the object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The isDisposed flag turns repeated calls into no-ops. The list itself is disposed when
        /// it implements IDisposable, so the reader takes ownership of such a list.
        /// </summary>
        protected virtual void Dispose(bool bdisposing)
        {
            if (!isDisposed)
            {
                if (bdisposing)
                {
                    if (listSource != null)
                    {
                        if (listSource is IDisposable d)
                        {
                            d.Dispose();
                        }
                        listSource = null;
                    }
                    schemaTable.Dispose();
                }
                isDisposed = true;
            }
        }

        public int RecordsAffected
        {
            get
            {
                return -1;
            }
        }

        /// <summary>
        /// Mirrors EOF, so a reader moved past the last item, or one with no list, counts as
        /// closed.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                return EOF;
            }
        }

        public bool NextResult()
        {
            if (listSource != null)
            {
                if (index < listSource.Count)
                {
                    index++;
                    return true;
                }
            }

            return false;
        }

        public void Close()
        {
        }

        /// <summary>
        /// Advances first, then tests. For a two-item list, Read returns true at index 0 and at
        /// index 1, then false at index 2, and every later call stays past the end.
        /// </summary>
        public bool Read()
        {
            index++;
            if (EOF)
            {
                return false;
            }
            
            return true;
        }

        public int Depth
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns null once the reader is at EOF, which includes a null or empty list; otherwise
        /// it returns the table built in the constructor.
        /// </summary>
        public DataTable GetSchemaTable()
        {
            if (IsClosed)
            {
                return null;
            }

            if (isSchemaTablePopulated)
            {
                return schemaTable;
            }

            PopulateSchemaTable();
            return schemaTable;
        }

        public int GetInt32(int i)
        {
            return 0;
        }

        public object this[string name]
        {
            get
            {
                return null;
            }
        }

        object IDataRecord.this[int i]
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Maps ordinal i to a property name through _propNames, then scans the item's properties
        /// for that name and invokes its getter; i must be below FieldCount. It returns null at
        /// EOF, for a null item, for an item of another type, or when the getter throws. An indexer
        /// property yields the item itself.
        /// </summary>
        public object GetValue(int i)
        {
            if (EOF)
            {
                return null;
            }

            var obj = listSource[index];
            if (obj == null)
            {
                return null;
            }

            if (type != obj.GetType())
            {
                return null;
            }

            var columnName = _propNames[i];

            if (!_properties.TryGetValue(type, out var PropertyInfoArray))
            {
                PropertyInfoArray = type.GetProperties();
                _properties[type] = PropertyInfoArray;
            }

            for (int j = 0, len = PropertyInfoArray.Length; j < len; j++)
            {
                var pi = PropertyInfoArray[j];

                if (pi == null)
                {
                    return null;
                }

                try
                {
                    if (columnName != null && pi.Name == columnName)
                    {
                        return pi.GetValue(obj, null);
                    }
                }
                catch(TargetParameterCountException)
                {
                    // If propery is indexer then PropertyInfo.GetValue will throw it.
                    return obj;
                }
                catch (System.Exception)
                {
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Resolves a dotted property path against the current item, e.g. "Address.City" reads
        /// Address from the item, then City from that result. It returns null when any step finds
        /// no property, gets a null value or hits a failing getter.
        /// </summary>
        public object GetValue(string fieldName, int ordinal)
        {
            string[] fieldNames = null;

            // Only the text before the first comma is used, e.g. "Customer.Name,Format" becomes
            // the path Customer, then Name.
            var indexOf = fieldName.IndexOf(",");
            if (indexOf == -1)
            {
                fieldNames = fieldName.Split('.');
            }
            else
            {
                fieldName = fieldName.Substring(0, indexOf);
                fieldNames = fieldName.Split('.');
            }

            var index = 0;
            object target = null;

            // Each step starts from the previous result; a null result ends the walk, since a null
            // target would restart the next step from the current list item.
            while (index < fieldNames.Length && (index == 0 || target != null))
            {
                target = GetTargetObject(target, fieldNames[index]);

                ++index;

                if (target != null && index == fieldNames.Length)
                {
                    return target;
                }
            }

            // Reached only when a step found nothing, so this retries the last name against
            // the current item.
            var splitString = fieldNames[fieldNames.Length - 1];

            if (splitString == null)
            {
                return null;
            }

            if (target == null)
            {
                return null;
            }

            return GetTargetObject(null, splitString);
        }

        /// <summary>
        /// Reads the property named splitString, matched by exact, case-sensitive name, from
        /// target, or from the current list item when target is null. It returns null at EOF, when
        /// no property matches, for an indexer, or when the getter throws.
        /// </summary>
        public object GetTargetObject(object target, string splitString)
        {
            if (EOF)
            {
                return null;
            }

            object obj = null; 

            if (target == null)
            {
                obj = listSource[index];
            }
            else
            {
                obj = target;
            }

            var type = obj.GetType();

            if (!_properties.TryGetValue(type, out var PropertyInfoArray))
            {
                PropertyInfoArray = type.GetProperties();
                _properties[type] = PropertyInfoArray;
            }

            for (int i = 0, len = PropertyInfoArray.Length; i < len; i++)
            {
                var pi = PropertyInfoArray[i];

                if (pi == null)
                {
                    return null;
                }

                try
                {
                    if (pi.Name == splitString)
                    {
                        return pi.GetValue(obj, null);
                    }
                }
                catch (TargetParameterCountException)
                {
                    // If propery is indexer then PropertyInfo.GetValue will throw it.
                    return null;
                }
                catch (System.Exception)
                {
                    return null;
                }
            }

            return null;
        }

        public bool IsDBNull(int i)
        {
            return false;
        }

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            return 0;
        }

        public byte GetByte(int i)
        {
            return 0;
        }

        public Type GetFieldType(int i)
        {
            return null;
        }

        public decimal GetDecimal(int i)
        {
            return 0;
        }

        /// <summary>
        /// Fills slots by ordinal up to FieldCount and leaves any later slots untouched. The value
        /// returned is the array length, not the number of slots filled.
        /// </summary>
        public int GetValues(object[] values)
        {
            if (values == null)
            {
                return 0;
            }
            for (int i = 0; i < values.Length; i++)
            {
                if (i >= _propNames.Count)
                {
                    break;
                }
                values[i] = this.GetValue(i);
            }
            return values.Length;
        }

        public string GetName(int i)
        {
            return null;
        }

        /// <summary>
        /// Number of columns taken from the first item; 0 for a null or empty list.
        /// </summary>
        public int FieldCount
        {
            get
            {
                return _propNames.Count;
            }
        }

        public long GetInt64(int i)
        {
            return 0;
        }

        public double GetDouble(int i)
        {
            return 0;
        }

        public bool GetBoolean(int i)
        {
            return false;
        }

        public Guid GetGuid(int i)
        {
            return default;
        }

        public DateTime GetDateTime(int i)
        {
            return default(DateTime);
        }

        public int GetOrdinal(string name)
        {
            return 0;
        }

        public string GetDataTypeName(int i)
        {
            return null;
        }

        public float GetFloat(int i)
        {
            return 0;
        }

        public IDataReader GetData(int i)
        {
            return null;
        }

        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            return 0;
        }

        public string GetString(int i)
        {
            return null;
        }

        public char GetChar(int i)
        {
            return '\0';
        }

        public short GetInt16(int i)
        {
            return 0;
        }
    }
}
