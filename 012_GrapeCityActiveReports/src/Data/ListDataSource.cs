using System;
using System.Data;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;
using Object = System.Object;

namespace GrapeCity.ActiveReports.Data
{
	/// <summary>
	/// Create IDataReader from arrays (or any IListSource)
	/// </summary>
	public class ListDataSource : IListDataSource, IDataReader
	{
		/// <summary>
		/// Holds a single object type: the schema and the property names come from the first
		/// element's runtime type only.
		/// </summary>
		IList listSource;
		int index;
		bool isSchemaTablePopulated = false, isDisposed = false;
		DataTable schemaTable = new DataTable();
		Type type = null;
		readonly IDictionary<Type, PropertyInfo[]> _properties = new Dictionary<Type, PropertyInfo[]>();
		IList<String> _propNames = new List<String>();

		/// <summary>
		/// Initializes a new instance of the ListDataSource class.
		/// </summary>
		/// <param name="list"> List data source. </param>
		public ListDataSource( IList list )
		{
			listSource = list;
			index = -1;
			PopulateSchemaTable();
		}

		/// <summary>
		/// List data source. Readonly.
		/// </summary>
		public IList List
		{
			get { return listSource; }
		}

		/// <summary>
		/// Self reference.
		/// </summary>
		public IDataReader DataReader
		{
			get { return this; }
		}

		// Returns true if the current index is at the end of data
		private bool EOF
		{

			get
			{
				if ( listSource == null )
					return true;
				if ( index >= listSource.Count )
					return true;
				return false;
			}
		}


		private void PopulateSchemaTable()
		{

			// A null or empty list yields an empty schema and zero fields.
			if ( listSource == null )
			{
				isSchemaTablePopulated = true;
				return;
			}

			if ( listSource.Count < 1 )
			{
				isSchemaTablePopulated = true;
				return;
			}

			// Add a column for the field name to the table.
			if ( schemaTable.Columns.IndexOf( "ColumnName" ) == -1 )
			{
				schemaTable.Columns.Add( "ColumnName", Type.GetType( "System.String" ) );
			}

			object data = listSource[0];
			type = data.GetType();
			PropertyInfo[] infos;
			if ( !_properties.TryGetValue( type, out infos ) )
			{
				infos = type.GetProperties();
				_properties[type] = infos;
			}
			for ( int i = 0, j = infos.Length ; i < j ; i++ )
			{
				var info = infos[i];
				if ( info != null )
				{
					DataRow row = schemaTable.NewRow();
					row["ColumnName"] = info.Name;
					schemaTable.Rows.Add( row );
					// Ordinals used by GetValue(int) are positions in this list, in the order
					// GetProperties returns them.
					_propNames.Add( info.Name );
				}
			}

			isSchemaTablePopulated = true;
		}

		#region IDataReader Members

		/// <summary> 
		/// Releases the resources used by this instance.
		/// </summary> 
		public void Dispose()
		{
			// Disposing also disposes the list itself when it is IDisposable, so the reader owns
			// its source.
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		/// <summary> 
		/// Overload Dispose method to perform cleanup in addition to what is done 
		/// in the base class. 
		/// </summary> 
		protected virtual void Dispose( bool bdisposing )
		{
			if ( !isDisposed )
			{
				if ( bdisposing )
				{
					// Place code perform tasks specific to this class here  
					if ( listSource != null )
					{
						IDisposable disposableListSource = listSource as IDisposable;
						if ( disposableListSource != null )
						{
							disposableListSource.Dispose();
						}
						listSource = null;
					}
					schemaTable.Dispose();
				}
			}
			isDisposed = true;
		}

		/// <summary>
		/// This method always returns -1.
		/// </summary>
		public int RecordsAffected
		{
			get { return -1; }
		}

		/// <summary>
		/// Returns true when the index is at the end of the source.
		/// </summary>
		public bool IsClosed
		{
			// Closed means past the last row, not disposed. Before the first Read the index is -1,
			// so the reader reports open.
			get { return EOF; }
		}


		/// <summary>
		/// Get next result set.
		/// </summary>
		/// <returns></returns>
		public bool NextResult()
		{
			if ( listSource != null )
			{
				// Moves the row index, not to another result set, and can step one past the end.
				if ( index < listSource.Count )
				{
					index++;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Not implemented.
		/// </summary>
		public void Close()
		{
		}

		/// <summary>
		/// Advances the data list index.
		/// </summary>
		/// <returns></returns>
		public bool Read()
		{
			// Returns false once the index passes the last element; a null list is always at the
			// end.
			index++;
			return !EOF;
		}

		/// <summary>
		/// Always returns 0. This class doesn't support nested tables.
		/// </summary>
		public int Depth
		{
			get { return 0; }
		}

		/// <summary>
		/// Returns field info.
		/// </summary>
		public DataTable GetSchemaTable()
		{
			// Returns null once the reader has passed the last row.
			if ( this.IsClosed )
				return null;
			if ( isSchemaTablePopulated )
				return schemaTable;
			else
			{
				PopulateSchemaTable();
				return schemaTable;
			}
		}

		/// <summary>
		/// This method doesn't get the object specified by the index. 
		/// Always returns 0.
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		public int GetInt32( int i )
		{
			return 0;
		}


		/// <summary>
		/// Does nothing.
		/// </summary>
		public object this[String name]
		{
			get { return null; }
		}

		/// <summary>
		/// Does nothing.
		/// </summary>
		object IDataRecord.this[int i]
		{
			get { return null; }
		}

		/// <summary>
		/// Returns the property value with number i.
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		public Object GetValue( int i )
		{
			if ( EOF )
				return null;
			Object obj = listSource[index];
			if ( obj == null )
				return null;
			// Rows whose runtime type differs from the first element's, including subclasses,
			// yield null for every column.
			if ( type != obj.GetType() )
				return null;
			// An ordinal outside 0..FieldCount-1 throws ArgumentOutOfRangeException from the list.
			string propName = _propNames[i];
			PropertyInfo[] infos;
			if ( !_properties.TryGetValue( type, out infos ) )
			{
				infos = type.GetProperties();
				_properties[type] = infos;
			}
			for ( int j = 0, k = infos.Length ; j < k ; j++ )
			{
				var info = infos[j];
				if ( info == null )
					return null;
				try
				{
					if ( propName != null && info.Name == propName )
						return info.GetValue( obj, null );
				}
				catch ( TargetParameterCountException )
				{
					// An indexed property, which needs arguments, yields the row object itself
					// instead of a value.
					return obj;
				}
				catch ( Exception )
				{
					return null;
				}
			}
			return null;
		}

		/// <summary>
		/// Resolves a dotted property path such as "Customer.Address.City" against the current row.
		/// Anything from the first comma onward is ignored.
		/// </summary>
		public Object GetValue( String fieldName, int ordinal )
		{
			string[] arry = null;
			int ind = fieldName.IndexOf( "," );
			if ( ind == -1 )
			{
				arry = fieldName.Split( '.' );
			}
			else
			{
				fieldName = fieldName.Substring( 0, ind );
				arry = fieldName.Split( '.' );
			}

			int i = 0;
			object target = null;
			while ( i < arry.Length )
			{
				target = this.GetTargetObject( target, arry[i] );
				i++;

				if ( target == null )
					return null;

				if ( target != null )
				{
					// Returns as soon as the final path segment gives a non-null value. A null
					// part-way yields null.
					if ( i == arry.Length )
					{
						return target;
					}
				}
			}
			string lastString = arry[arry.Length - 1];
			if ( lastString == null )
			{
				return null;
			}
			if ( target != null )
			{
				// Reached only when the last segment resolves to null after a non-null earlier
				// segment; the last segment is then looked up on the row itself.
				return this.GetTargetObject( null, lastString );
			}
			else
			{
				return null;
			}
		}

		public Object GetTargetObject( object target, string splitString )
		{
			if ( EOF )
				return null;
			object tempobj;
			if ( target == null )
			{
				tempobj = listSource[index];
			}
			else
			{
				tempobj = target;
			}
			Type temptype = tempobj.GetType();
			PropertyInfo[] infos;
			if ( !_properties.TryGetValue( temptype, out infos ) )
			{
				infos = temptype.GetProperties();
				_properties[temptype] = infos;
			}
			for ( int j = 0, k = infos.Length ; j < k ; j++ )
			{
				var info = infos[j];
				if ( info == null )
					return null;
				try
				{
					if ( info.Name == splitString )
						return info.GetValue( tempobj, null );
				}
				catch ( TargetParameterCountException )
				{
					return null;
				}
				catch ( Exception )
				{
					return null;
				}
			}
			return null;
		}

		/// <summary>
		/// Always returns false.
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		public bool IsDBNull( int i )
		{
			return false;
		}

		/// <summary>
		/// Always returns 0.
		/// </summary>
		/// <returns></returns>
		public long GetBytes( int i, long fieldOffset, byte[] buffer, int bufferoffset, int length )
		{
			return 0L;
		}

		/// <summary>
		/// Always returns 0.
		/// </summary>
		public byte GetByte( int i )
		{
			return 0;
		}


		/// <summary>
		/// Always returns null.
		/// </summary>
		public Type GetFieldType( int i )
		{
			return null;
		}


		/// <summary>
		/// Always returns 0.
		/// </summary>
		public decimal GetDecimal( int i )
		{
			return decimal.Zero;
		}


		/// <summary>
		/// Returns 0 if the specified parameter is null otherwise returns
		/// the number of slots filled.
		/// </summary>
		public int GetValues( object[] values )
		{
			if ( values == null )
				return 0;
			for ( int i = 0 ; i < values.Length ; i++ )
			{
				// Fills at most as many slots as there are fields and reports that count.
				if ( i >= FieldCount )
					break;
				values[i] = GetValue( i );
			}
			return Math.Min( values.Length, FieldCount );
		}

		/// <summary>
		/// Always returns null.
		/// </summary>
		public string GetName( int i )
		{
			return null;
		}

		/// <summary>
		/// Field count
		/// </summary>
		public int FieldCount
		{
			get { return _propNames.Count; }
		}

		/// <summary>
		/// Always returns 0.
		/// </summary>
		public long GetInt64( int i )
		{
			return 0L;
		}

		/// <summary>
		/// Always returns 0.
		/// </summary>
		public double GetDouble( int i )
		{
			return 0.0;
		}

		/// <summary>
		/// Always returns false.
		/// </summary>
		public bool GetBoolean( int i )
		{
			return false;
		}

		/// <summary>
		/// Always returns Guid.Empty.
		/// </summary>
		public Guid GetGuid( int i )
		{
			return Guid.Empty;
		}

		/// <summary>
		/// Always returns DateTime.MinValue.
		/// </summary>
		public DateTime GetDateTime( int i )
		{
			return DateTime.MinValue;
		}

		/// <summary>
		/// Always returns 0.
		/// </summary>
		public int GetOrdinal( string name )
		{
			return 0;
		}


		/// <summary>
		/// Always returns null.
		/// </summary>
		public string GetDataTypeName( int i )
		{
			return null;
		}


		/// <summary>
		/// Always returns 0.
		/// </summary>
		public float GetFloat( int i )
		{
			return 0f;
		}


		/// <summary>
		/// Always returns null.
		/// </summary>
		public IDataReader GetData( int i )
		{
			return null;
		}


		/// <summary>
		/// Always returns 0.
		/// </summary>
		public long GetChars( int i, long fieldoffset, char[] buffer, int bufferoffset, int length )
		{
			return 0L;
		}

		/// <summary>
		/// Always returns null.
		/// </summary>
		public string GetString( int i )
		{
			return null;
		}

		/// <summary>
		/// Always returns '\0'.
		/// </summary>
		public char GetChar( int i )
		{
			return '\0';
		}

		/// <summary>
		/// Always returns 0.
		/// </summary>
		public short GetInt16( int i )
		{
			return 0;
		}
		#endregion
	}

}
