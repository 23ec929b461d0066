/*
 * Defines the exception raised for table definition errors, the SlpDbField column descriptor that
 * SlpDbTable keeps one of per field id, and three comparers that order DataRow objects by one
 * field of an SlpDbTable. Each comparer picks a text, date or integer comparison from the field's
 * dbType and reads values through the table's typed getters.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Windows.Forms;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using System.Collections.Generic;

namespace Teltavik.Slp.ScaleDb
{
	#region SlpDbException

	/// <summary>
	/// Raised by SlpDbTable.AddField when a text or long binary field is declared without a length.
	/// </summary>
	public class SlpDbException : Exception
	{
		public SlpDbException(string sMsg)
			: base(sMsg)
		{
		}
	}

	#endregion

	#region SlpDbField

	/// <summary>
	/// Column descriptor: the field id is its slot in SlpDbTable.m_aFields, and m_nColumnIdx is its
	/// position in a DataTable. The index starts at -1, which SlpDbTable's getters and setters
	/// treat as not found, so it must be set before any value can be read or written.
	/// </summary>
	[Serializable]
	public class SlpDbField
	{
		public SlpDbField(string sName, dbType nType, int nFieldId, int nSize)
		{
			m_sName = sName;
			m_nFieldId = nFieldId;
			m_nType = nType;
			m_nSize = nSize;
		}

		/// <summary>
		/// Returns an SQL column type for the field. For decimals, bIsIz takes precedence over
		/// bIsJet. Text carries the stored size, e.g. size 20 gives TEXT(20) with Jet or
		/// NVARCHAR(20) otherwise. dbNone and any unlisted type give an empty string.
		/// </summary>
		public string GetSqlDataType(bool bIsJet, bool bIsIz)
		{
			switch (m_nType)
			{
				case dbType.dbByte:
					return "TINYINT";

				case dbType.dbShortInt:
					return "SMALLINT";

				case dbType.dbInteger:
					return "INTEGER";

				case dbType.dbDate:
					return "DATETIME";

				case dbType.dbDecimal:
					if (bIsIz)
						return ("DECIMAL(20,10)");
					else if (bIsJet)
						return "MONEY";
					else
						return "DECIMAL";

				case dbType.dbText:
					if (bIsJet)
					{
						return string.Format("TEXT({0})", m_nSize);
					}
					else
					{
						return string.Format("NVARCHAR({0})", m_nSize);
					}

				case dbType.dbLongBinary:
					if (bIsJet)
						return "TEXT";
					else
					{
						// A size of exactly 4000 still yields NVARCHAR(4000); only larger sizes
						// switch to NTEXT.
						if (m_nSize > 4000)
						{
							return "NTEXT";
						}
						else
						{
							return string.Format("NVARCHAR({0})", m_nSize);
						}
					}


				case dbType.dbBinImage: 
					if (bIsJet)
						return "OleObject";
					else
						return "IMAGE";
			}
			return "";
		}

		
		public string m_sName;
		public int m_nFieldId;
		public dbType m_nType = dbType.dbNone;
		public int m_nSize;
		public int m_nColumnIdx = -1;
	}

	#endregion

	#region DbRowComparer Classes

	/// <summary>
	/// Orders rows by field id 0 of m_DbTable. Text uses String.CompareTo, which compares character
	/// by character under the current culture, so "10" sorts before "9". Dates compare
	/// chronologically. Every other type goes through GetLongValue, where nulls and unreadable
	/// values count as 0. Both arguments must be DataRow objects or the casts throw.
	/// </summary>
	public class DbRowComparer : System.Collections.IComparer
	{
		public SlpDbTable m_DbTable;

		public DbRowComparer(SlpDbTable dbTable)
		{
			m_DbTable = dbTable;
		}

		public int Compare(Object x, Object y)
		{
			if (m_DbTable.GetField(0).m_nType == dbType.dbText)
			{
				string sKeyStart = m_DbTable.GetStringValue((DataRow)x, 0);
				string sKeyEnd = m_DbTable.GetStringValue((DataRow)y, 0);

				return sKeyStart.CompareTo(sKeyEnd);
			}
			else if (m_DbTable.GetField(0).m_nType == dbType.dbDate)
			{
				DateTime dtStart = m_DbTable.GetDateValue((DataRow)x, 0);
				DateTime dtEnd = m_DbTable.GetDateValue((DataRow)y, 0);

				return dtStart.CompareTo(dtEnd);
			}
			else
			{
				long nLongStart = m_DbTable.GetLongValue((DataRow)x, 0);
				long nLongEnd = m_DbTable.GetLongValue((DataRow)y, 0);

				// The explicit branches return only -1, 0 or 1.
				if (nLongStart < nLongEnd)
					return -1;
				else if (nLongStart > nLongEnd)
					return 1;
				else
					return (0);
			}

		}
	}

	/// <summary>
	/// Same ordering as DbRowComparer, but on field id 1.
	/// </summary>
	public class DbRowComparer2 : System.Collections.IComparer
	{
		public SlpDbTable m_DbTable;

		public DbRowComparer2(SlpDbTable dbTable)
		{
			m_DbTable = dbTable;
		}

		public int Compare(Object x, Object y)
		{
			if (m_DbTable.GetField(1).m_nType == dbType.dbText)
			{
				string sKeyStart = m_DbTable.GetStringValue((DataRow)x, 1);
				string sKeyEnd = m_DbTable.GetStringValue((DataRow)y, 1);

				return sKeyStart.CompareTo(sKeyEnd);
			}
			else if (m_DbTable.GetField(1).m_nType == dbType.dbDate)
			{
				DateTime dtStart = m_DbTable.GetDateValue((DataRow)x, 1);
				DateTime dtEnd = m_DbTable.GetDateValue((DataRow)y, 1);

				return dtStart.CompareTo(dtEnd);
			}
			else
			{
				long nLongStart = m_DbTable.GetLongValue((DataRow)x, 1);
				long nLongEnd = m_DbTable.GetLongValue((DataRow)y, 1);

				if (nLongStart < nLongEnd)
					return -1;
				else if (nLongStart > nLongEnd)
					return 1;
				else
					return (0);
			}

		}
	}

	/// <summary>
	/// Same ordering on the field id held in m_nCol; an id with no field makes GetField return
	/// null, and the type test then throws.
	/// </summary>
	public class DbRowComparerFreeCol : System.Collections.IComparer
	{
		public SlpDbTable m_DbTable;
		public int m_nCol;
		public DbRowComparerFreeCol(SlpDbTable dbTable, int nCol)
		{
			m_DbTable = dbTable;
			m_nCol = nCol;
		}

		public int Compare(Object x, Object y)
		{
			if (m_DbTable.GetField(m_nCol).m_nType == dbType.dbText)
			{
				string sKeyStart = m_DbTable.GetStringValue((DataRow)x, m_nCol);
				string sKeyEnd = m_DbTable.GetStringValue((DataRow)y, m_nCol);

				return sKeyStart.CompareTo(sKeyEnd);
			}
			else if (m_DbTable.GetField(m_nCol).m_nType == dbType.dbDate)
			{
				DateTime dtStart = m_DbTable.GetDateValue((DataRow)x, m_nCol);
				DateTime dtEnd = m_DbTable.GetDateValue((DataRow)y, m_nCol);

				return dtStart.CompareTo(dtEnd);
			}
			else
			{
				long nLongStart = m_DbTable.GetLongValue((DataRow)x, m_nCol);
				long nLongEnd = m_DbTable.GetLongValue((DataRow)y, m_nCol);

				if (nLongStart < nLongEnd)
					return -1;
				else if (nLongStart > nLongEnd)
					return 1;
				else
					return (0);
			}

		}
	}
	#endregion
}
