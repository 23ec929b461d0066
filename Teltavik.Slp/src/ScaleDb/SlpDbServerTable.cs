/*
 * Serves one table held in the shared DataSet of an SlpDb. It finds rows, merges pending batch
 * rows over master rows for reads, and applies adds, updates and deletes that arrive either as
 * DataTables or as the field-id/value arrays of the web service methods. Write paths typically
 * change the in-memory rows while holding a lock on m_slpDb, cascade deletes into the tables in
 * m_aChildTables and note deletions in the batch when one is given. They then persist either
 * through UpdateChanges (adapter or hand-built Jet SQL) or through direct DELETE statements on the
 * Jet and SQL connections. When the license flag and setting allow it, changes to the PLUS table
 * are collected as ESL records and exported once at the end of each call. GetDataTable loads the
 * table on demand, and InitDbFields must have run before the record getters, which read columns
 * through each field's cached m_nColumnIdx.
 */
using System.Collections; 
using System;
using System.Data;
using System.Data.SqlClient; 
using System.Data.OleDb; 
using System.Data.Common;
using Teltavik.Slp; 
using Teltavik.Slp.Setup;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using Teltavik.Slp.Utils;
using System.Text;
using System.Runtime.Remoting;
using EslSendData = Teltavik.Slp.Utils.SlpPricerESL.EslSendData;

namespace Teltavik.Slp.ScaleDb
{
	/// <summary>
	/// One instance per table. The public fields are set by the constructors and by the owner,
	/// while the Jet SQL caches further down are filled lazily by UpdateChangesMany.
	/// </summary>
	public class SlpDbServerTable
	{
		public string m_sName;				// table name
		public string m_sIndexName;			// index field name
		/// <summary>
		/// Key columns that follow m_sIndexName. Their order defines the composite key order used
		/// by FindRows, GetCreateCmd, NumIndexes and the custom delete parameter filter.
		/// </summary>
		public string[] m_sAdditionalIndexNames; // additional field names for example auxilliary table
		/// <summary>
		/// Read through IsChildTable. Child tables skip batch deletion bookkeeping in
		/// ProcessRecordUpdates and the batch master lookups in the Put methods.
		/// </summary>
		public bool m_bIsChildTable;
		/// <summary>
		/// When true, GetDataTable fills the table into the shared DataSet on first access instead
		/// of expecting it to be loaded already.
		/// </summary>
		public bool m_bIsLoadOnDemand;
		/// <summary>
		/// UpdateChanges calls its Update. The custom SQL path casts it to OleDbDataAdapter, so it
		/// has to be one whenever m_custJetCB is set.
		/// </summary>
		public DbDataAdapter m_da;			// data adapter object for client side table
		/// <summary>
		/// A non-null value marks the Jet store. It sends wide tables to UpdateChangesMany and
		/// supplies the parameter templates for the custom update and delete commands.
		/// </summary>
		public OleDbCommandBuilder m_custJetCB;
		public SqlCommandBuilder m_custSqlCB;
        public System.Collections.ArrayList m_aChildTables = new ArrayList();	// collection of derived child tables
        /// <summary>
        /// GetChildRows passes this value to the batch as a table id when it looks for the parent
        /// row.
        /// </summary>
        public int m_ParentTableId = -1;	// if child table, points to parent
        /// <summary>
        /// Filled by UpdateChangesMany on first use with ' name = ' fragments (the first without a
        /// leading comma) for the non-key fields in the first 127 slots, paired index for index
        /// with m_aFields1.
        /// </summary>
        public System.Collections.ArrayList m_aFieldNames1;
        public System.Collections.ArrayList m_aFields1;
        /// <summary>
        /// Same pairing for the non-key fields from slot 127 onward, used by the second UPDATE
        /// statement for each modified row.
        /// </summary>
        public System.Collections.ArrayList m_aFieldNames2;
        public System.Collections.ArrayList m_aFields2;
        /// <summary>
        /// These are starting texts only. UpdateChangesMany replaces them with strings built from
        /// the real table and key field. The where clause ends open so that the record number and
        /// ') )' can be appended, e.g. ' WHERE ( (Plu_No = ' + 42 + ') )'.
        /// </summary>
        public string m_sWhereClause = " WHERE ( (Plu_No = ";
        public string m_sInsertCmd = "INSERT PLUS (%s) VALUES(%s)";
        public string m_sDeleteCmd = "DELETE FROM PLUS WHERE Plu_No=";
		/// <summary>
		/// Holds field metadata and the table hooks (defaults, logging, OnModifyRow, OnDeleteRow)
		/// that the server side drives during every change.
		/// </summary>
		public SlpDbTable m_clientTable;
		/// <summary>
		/// Owning database. Its DataSet holds the rows, its connections carry the SQL, and it is
		/// the lock object for the write methods.
		/// </summary>
		public SlpDb m_slpDb;

		/// <summary>
		/// Exact, case-sensitive names that IsIz treats as Iz tables when GetCreateCmd chooses
		/// column SQL types.
		/// </summary>
		private string[] aIzTableList  = {
			"IzItem",
			"IzBlend",
			"IzBlendData",
			"IzManufacturer",
			"IzFreeMsg1",
			"IzFreeMsg2",
			"IzFreeMsg3",
			"IzFreeMsg4",
			"IzFreeMsg5",
			"IzTare",
			"IzOperator",
			"IzInstruction",
			"IzInstructionData",
			"IzInstructionTranData",
			"IzTransactionData"
		};
		/// <summary>
		/// Stores the table name, key column and owners. m_da and the command builders stay null
		/// until assigned, and the table has no additional key columns.
		/// </summary>
		public SlpDbServerTable(SlpDbTable dbTable, string sName, string sIndexName, int nVersion, SlpDb theDb) {
			m_sName = sName;
			m_sIndexName = sIndexName;
			m_clientTable = dbTable;
			m_slpDb = theDb;
		}
		/// <summary>
		/// Same as above, but with additional key columns, which make the key composite for the
		/// range, create, lookup and delete logic.
		/// </summary>
		public SlpDbServerTable(SlpDbTable dbTable, string sName, string sIndexName, string[] sAdditionalIndexNames, int nVersion, SlpDb theDb) {
			m_sName = sName;
			m_sIndexName = sIndexName;
			m_sAdditionalIndexNames = sAdditionalIndexNames;
			m_clientTable = dbTable;
			m_slpDb = theDb;
		}
		public bool IsChildTable {
			get { return m_bIsChildTable; }
		}
		#region member functions to create db table
		/// <summary>
		/// Caches each field's column ordinal in m_nColumnIdx so that the getters can read
		/// row[field.m_nColumnIdx] without name lookups. A field whose name has no column gets -1.
		/// Null slots in m_aFields are skipped. Returns false only when the table could not be
		/// loaded.
		/// </summary>
		public bool InitDbFields()
		{
			DataTable dataTable = GetDataTable();
			if (dataTable == null)
				return false;

			foreach (SlpDbField field in m_clientTable.m_aFields)
			{
				if (field == null)
					continue;
				field.m_nColumnIdx = dataTable.Columns.IndexOf(field.m_sName);
			}
			return true;
		}
		
		/// <summary>
		/// Case-sensitive exact match against aIzTableList; null returns false. The result only
		/// picks SQL types in GetCreateCmd.
		/// </summary>
		private bool IsIz(string sTableName)
		{
			if (sTableName == null)
				return false;

			foreach (string tableName in aIzTableList)
			{
				if (tableName.Equals(sTableName))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Builds a CREATE TABLE statement from the non-null fields, bracketing each column name
		/// and asking the field for its Jet or non-Jet type. For a table Tare with fields Id and
		/// Name keyed on Id it yields 'CREATE TABLE Tare ([Id] &lt;type&gt;, [Name] &lt;type&gt;,
		/// CONSTRAINT SlpKeyTare PRIMARY KEY (Id));'.
		/// </summary>
		public string GetCreateCmd(bool bIsJet)
		{
            bool bFirstFlg = true;
			string sCmd = "CREATE TABLE " + m_sName;
			sCmd += " (";
			bool isIz = IsIz(m_sName);
			foreach (SlpDbField field in m_clientTable.m_aFields)
			{
				if (field != null)
				{
					if (!bFirstFlg)
					{
						sCmd += ", ";
					}
					bFirstFlg = false;
					sCmd += "[" + field.m_sName + "]";
					sCmd += " ";
					sCmd += field.GetSqlDataType(bIsJet, isIz);
				}
			}
			// The constraint name is SlpKey plus the table name. Key columns follow unbracketed,
			// m_sIndexName first and then the additional names in order, which becomes the primary
			// key column order.
			sCmd += string.Format(", CONSTRAINT SlpKey{0} PRIMARY KEY (", m_sName);
			sCmd += m_sIndexName;
			if (m_sAdditionalIndexNames != null)
			{
				foreach (string sIndexName in m_sAdditionalIndexNames)
				{
					sCmd = sCmd + ", " + sIndexName;
				}
			}
			sCmd += "));";
			return sCmd;
		}
		#endregion
		
		#region member functions to host data

		/// <summary>
		/// Copies src into dest by column position, not by name, so both rows must share column
		/// order. Each value is converted to the destination column's type. Types outside the
		/// listed ones, such as Boolean, are not copied at all. Returns false after logging if a
		/// conversion throws.
		/// </summary>
		public static bool CopyRowData(System.Data.DataRow dest, System.Data.DataRow src)
        {
            bool bStatus = true;
            try
            {
                for (int i = 0; i < dest.Table.Columns.Count; i++)
                {
                    // DBNull in src leaves the destination value as it was, so a null never
                    // overwrites data. On a fresh NewRow this means the column default stays in
                    // place.
                    if (src[i] is System.DBNull)
                        continue;
                    if (dest.Table.Columns[i].DataType == typeof(System.Byte))
                    {
                        dest[i] = Convert.ToByte(src[i]);
                    }
                    else if (dest.Table.Columns[i].DataType == typeof(System.Int16))
                    {
                        dest[i] = Convert.ToInt16(src[i]);
                    }
                    else if (dest.Table.Columns[i].DataType == typeof(System.Int32))
                    {
                        dest[i] = Convert.ToInt32(src[i]);
                    }
                    else if (dest.Table.Columns[i].DataType == typeof(System.Int64))
                    {
                        dest[i] = Convert.ToInt64(src[i]);
                    }
                    else if (dest.Table.Columns[i].DataType == typeof(System.Decimal))
                    {
                        dest[i] = Convert.ToDecimal(src[i]);
                    }
                    else if (dest.Table.Columns[i].DataType == typeof(System.DateTime))
                    {
                        dest[i] = Convert.ToDateTime(src[i]);
                    }
                    else if (dest.Table.Columns[i].DataType == typeof(System.String))
                    {
                        if (Convert.ToString(src[i]).Length == 0)
                            dest[i] = "";
                        else
                            dest[i] = Convert.ToString(src[i]);
                    }
                    else if (dest.Table.Columns[i].DataType == typeof(System.Byte[]))
                    {
                        // A new buffer is allocated so that dest and src never share a byte array;
                        // e.g. a 16-byte source yields a separate 16-byte copy.
                        int nBytes = ((Byte[])src[i]).GetLength(0);
                        dest[i] = (new Byte[nBytes]);
                        Array.Copy((Byte[])src[i], (Byte[])dest[i], nBytes);
                    }
                }
            }
            catch (Exception e)
            {
                // Reached on the first failing column. Columns before it are already written to
                // dest and later ones are left untouched, so dest can be partly updated when false
                // is returned.
                SlpApp.theApp.m_EventLog.LogException(e);
                bStatus = false;
            }
            return bStatus;
        }

        /// <summary>
        /// Return index value from PLU field order.
        /// </summary>
        /// <param name="dest">PLU row data</param>
        /// <param name="src">Plu_No field value of RecNo field of each table</param>
        /// <param name="nDestIdx">PLU field order</param>
        /// <returns></returns>
        public int GetCopyRowDataIdx(System.Data.DataRow dest, System.Data.DataRow src, int nDestIdx)
        {
            int nIndex;
            // The exact destination name is tried in the source first. Only when that fails does
            // the code try the older source name listed for a few renamed columns; e.g. a
            // destination PopMsg falls back to a source column named Message1.
            nIndex = src.Table.Columns.IndexOf(dest.Table.Columns[nDestIdx].ColumnName);

            if (nIndex >= 0)
            {
                return nIndex;
            }
            // nothing found: some fields were renamed, so look them up by their old names
            else if (dest.Table.Columns[nDestIdx].ColumnName == "DescText")
                nIndex = src.Table.Columns.IndexOf("Desc");

            else if (dest.Table.Columns[nDestIdx].ColumnName == "NutritionFlag")
                nIndex = src.Table.Columns.IndexOf("Nutrition");

            else if (dest.Table.Columns[nDestIdx].ColumnName == "TaiwanKgPrint")
                nIndex = src.Table.Columns.IndexOf("KgPrint");

            else if (dest.Table.Columns[nDestIdx].ColumnName == "DeptCode")
                nIndex = src.Table.Columns.IndexOf("Dept");

            else if (dest.Table.Columns[nDestIdx].ColumnName == "GroupCode")
                nIndex = src.Table.Columns.IndexOf("Group");

            else if (dest.Table.Columns[nDestIdx].ColumnName == "ExMessage1")
                nIndex = src.Table.Columns.IndexOf("Message7");

            else if (dest.Table.Columns[nDestIdx].ColumnName == "PopMsg")
                nIndex = src.Table.Columns.IndexOf("Message1");

            else if (dest.Table.Columns[nDestIdx].ColumnName == "SecondPrice")
                nIndex = src.Table.Columns.IndexOf("OldPrice");

            // Stays -1 when neither the current nor an older name exists, or when the column has
            // no listed older name. CopyRowDataByName then resets the destination column.
            return nIndex;
        }

        /// <summary>
        /// Copy PLU data by column name. Not order.
        /// </summary>
        /// <param name="dest">PLU row data</param>
        /// <param name="src">Plu_No field value of RecNo field of each table</param>
        /// <returns>Result flag</returns>
        public virtual bool CopyRowDataByName(System.Data.DataRow dest, System.Data.DataRow src)
        {
            // Walks the destination columns and pulls each value from the source by name through
            // GetCopyRowDataIdx, so the two rows may have different layouts. A per-column try
            // resets just that column on failure. The outer catch only fires for errors outside
            // that try. The method is virtual, so a derived table can replace the mapping.
            bool bStatus = true;
            try
            {
                // Loop columns of destination table (Plu_No)
                for (int nDestIdx = 0; nDestIdx < dest.Table.Columns.Count; nDestIdx++)
                {
                    // Get index number of source table fields from PLU table fields
                    var nIndex = this.GetCopyRowDataIdx(dest, src, nDestIdx);
                    if (nIndex >= 0)    // When exist column on a PLU row.
                    {
                        try
                        {
                            // if field value is NULL, escape
                            if (src[nIndex] is System.DBNull)
                                continue;


                            // Update PLU record field value
                            if (dest.Table.Columns[nDestIdx].DataType == typeof(System.Byte)) 
                            {
                                dest[nDestIdx] = Convert.ToByte(src[nIndex]);
                            }
                            else if (dest.Table.Columns[nDestIdx].DataType == typeof(System.Int16))
                            {
                                dest[nDestIdx] = Convert.ToInt16(src[nIndex]);
                            }
                            else if (dest.Table.Columns[nDestIdx].DataType == typeof(System.Int32))
                            {
                                dest[nDestIdx] = Convert.ToInt32(src[nIndex]);
                            }
                            else if (dest.Table.Columns[nDestIdx].DataType == typeof(System.Int64))
                            {
                                dest[nDestIdx] = Convert.ToInt64(src[nIndex]);
                            }
                            else if (dest.Table.Columns[nDestIdx].DataType == typeof(System.Decimal))
                            {
                                dest[nDestIdx] = Convert.ToDecimal(src[nIndex]);
                            }
                            else if (dest.Table.Columns[nDestIdx].DataType == typeof(System.DateTime))
                            {
                                dest[nDestIdx] = Convert.ToDateTime(src[nIndex]);
                            }
                            else if (dest.Table.Columns[nDestIdx].DataType == typeof(System.String))
                            {
                                // Binary source text is decoded with the encoding chosen for the
                                // configured country version instead of being stored as bytes.
                                if (src[nIndex] is Byte[])
                                {
                                    Encoding encPlu = Teltavik.Slp.Utils.SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                                    byte[] bytesValue = (byte[])src[nIndex];
                                    // A first byte of 0x1b sends the whole array through
                                    // SlpConvert.ReadIdEnqDescription, starting at offset 0, and
                                    // its decoded description becomes the value.
                                    if (bytesValue.Length > 0 && bytesValue[0] == 0x1b)
                                    {
                                        int nOffset = 0;
                                        SlpConvert.ReadIdEnqDescription(encPlu, bytesValue, ref nOffset, bytesValue.Length, out string desc);
                                        dest[nDestIdx] = (string)desc;
                                    }
                                    else if (bytesValue.Length > 0 && bytesValue[0] == 0)
                                    {
                                        // A first byte of zero yields an empty string without
                                        // decoding. An empty array falls to the decode branch
                                        // below and also gives an empty string.
                                        dest[nDestIdx] = "";
                                    }
                                    else
                                    {
                                        // All bytes are decoded, so any padding bytes in the array
                                        // become characters in the resulting string.
                                        string descName = new string(encPlu.GetChars(bytesValue));
                                        dest[nDestIdx] = (string)descName;
                                    }
                                }
                                else
                                {
                                    string stringValue = Convert.ToString(src[nIndex]);
                                    // Both an empty string and the two-character value of a space
                                    // followed by a NUL are stored as empty text.
                                    if (stringValue.Length == 0 || stringValue == " \0")
                                        dest[nDestIdx] = "";
                                    else
                                        dest[nDestIdx] = stringValue;
                                }
                            }
                            else if (dest.Table.Columns[nDestIdx].DataType == typeof(System.Byte[]))
                            {
                                int nBytes = ((Byte[])src[nIndex]).GetLength(0);
                                dest[nDestIdx] = (new Byte[nBytes]);
                                Array.Copy((Byte[])src[nIndex], (Byte[])dest[nDestIdx], nBytes);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Logs the error and resets only this column: strings become null,
                            // byte arrays get their first byte zeroed, and all other types are set
                            // to 0. The loop then moves on to the next column.
                            SlpApp.theApp.m_EventLog.LogException(ex);
                            // Error column processing 
                            if (dest.Table.Columns[nDestIdx].DataType == typeof(System.String))
                            {
                                dest[nDestIdx] = null;
                            }
                            else if (dest.Table.Columns[nDestIdx].DataType == typeof(System.Byte[]))
                            {
                                ((Byte[])dest[nDestIdx])[0] = 0;
                            }
                            else
                            {
                                dest[nDestIdx] = 0;
                            }
                        }
                    }
                    else
                    {
                        // zero initialize when column not found
                        if (dest.Table.Columns[nDestIdx].DataType == typeof(System.Byte))
                        {
                            dest[nDestIdx] = 0;
                        }
                        else if (dest.Table.Columns[nDestIdx].DataType == typeof(System.Int16))
                        {
                            dest[nDestIdx] = 0;
                        }
                        else if (dest.Table.Columns[nDestIdx].DataType == typeof(System.Int32))
                        {
                            dest[nDestIdx] = 0;
                        }
                        else if (dest.Table.Columns[nDestIdx].DataType == typeof(System.Int64))
                        {
                            dest[nDestIdx] = 0;
                        }
                        else if (dest.Table.Columns[nDestIdx].DataType == typeof(System.Decimal))
                        {
                            dest[nDestIdx] = 0;
                        }
                        else if (dest.Table.Columns[nDestIdx].DataType == typeof(System.String))
                        {
                            // DateTime columns have no branch in this chain, so a missing source
                            // column leaves them with whatever the destination row held.
                            dest[nDestIdx] = null;
                        }
                        else if (dest.Table.Columns[nDestIdx].DataType == typeof(System.Byte[]))
                        {
                            ((Byte[])dest[nDestIdx])[0] = 0;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only reached when something outside the per-column handler throws. The loop
                // stops there and false is returned.
                SlpApp.theApp.m_EventLog.LogException(e);
                bStatus = false;
            }
            return bStatus;
        }

		/// <summary>
		/// Builds a Select filter over three numeric columns joined with 'and', e.g. '&lt;index&gt;
		/// = 5 and &lt;sec&gt; = 2 and &lt;third&gt; = 1', and returns the first match or null.
		/// Values are written unquoted, so all three columns must be numeric.
		/// </summary>
		public DataRow FindRow(DataTable dataTable, long nRecNo, string sSecIndexName, long nSecRecNo, string sThirdRecName, long nThirdRecNo)
		{
			string sSelect = m_sIndexName + " = " + nRecNo.ToString() + " and " + sSecIndexName + " = " + nSecRecNo.ToString() + " and " + sThirdRecName + " = " + nThirdRecNo.ToString();
			DataRow[] rows = dataTable.Select(sSelect);
			if (rows.GetLength(0) > 0)
				return rows[0];
			else
				return null;
		}
		
		/// <summary>
		/// Single numeric key lookup that returns the first matching row or null. When several rows
		/// share the key, as in child tables, only the first is returned.
		/// </summary>
		public DataRow FindRow(DataTable dataTable, long nRecNo)
		{
			string sSelect = m_sIndexName;
			sSelect += " = ";
			sSelect += nRecNo.ToString();
			DataRow[] rows = dataTable.Select(sSelect);
			if (rows.GetLength(0) > 0)
				return rows[0];
			else
				return null;
		}

        /// <summary>
        /// Compares the key column's ToString form with sKeyValue using ordinal string equality.
        /// This works for text keys and for numeric keys passed as text, e.g. "12" matches an
        /// integer 12. No filter expression is built, so quotes in the key need no escaping.
        /// </summary>
        public DataRow FindRow(DataTable dataTable, string sKeyValue)
        {
            var row = dataTable.AsEnumerable().Where(x => x[this.m_sIndexName].ToString() == sKeyValue);
            if (row != null && row.Count() > 0)
                return row.ToList()[0];
            else
                return null;

        }

		/// <summary>
		/// Composite-key lookup through the field-id FindRows overload; returns the first match or
		/// null.
		/// </summary>
		public DataRow FindRow(DataTable dataTable, System.Collections.ArrayList aKeyFieldIds, System.Collections.ArrayList aKeyValues)
		{
			DataRow[] rows = FindRows(dataTable, aKeyFieldIds, aKeyValues);
			if (rows != null && rows.Length > 0)
				return rows[0];
			else
				return null;
		}
		
		/// <summary>
		/// Matches the primary key and sSecIndexName exactly, both as unquoted numbers; returns the
		/// first match or null.
		/// </summary>
		public DataRow FindRow(DataTable dataTable, long nRecNo, string sSecIndexName, long nSecRecNo)
		{
			string sSelect = m_sIndexName;
			sSelect += " = ";
			sSelect += nRecNo.ToString();
			sSelect += " and ";
			sSelect += sSecIndexName;
			sSelect += " = ";
			sSelect += nSecRecNo.ToString();
			DataRow[] rows = dataTable.Select(sSelect);
			if (rows.GetLength(0) > 0)
				return rows[0];
			else
				return null;
		}

		/// <summary>
		/// Returns all rows whose primary key equals nRecNo. Child tables use it, since many child
		/// rows share the parent's number.
		/// </summary>
		public DataRow[] FindRows(DataTable dataTable, long nRecNo)
		{
			string sSelect = m_sIndexName;
			sSelect += " = ";
			sSelect += nRecNo.ToString();
			return dataTable.Select(sSelect);
		}

        /// <summary>
        /// Same filter as the overload above, with the result ordered by the given column names
        /// joined by commas, e.g. ["A", "B"] becomes the sort "A,B". A null or empty list leaves
        /// the order to Select.
        /// </summary>
        public DataRow[] FindRows(DataTable dataTable, long nRecNo, List<string> aSortKeyList)
        {
            string sSelect = m_sIndexName;
            sSelect += " = ";
            sSelect += nRecNo.ToString();
            string sSort = "";
            if (aSortKeyList != null && aSortKeyList.Count >= 1)
            {
                sSort = String.Join(",", aSortKeyList.ToArray());
            }
            return dataTable.Select(sSelect, sSort);
        }

        /// <summary>
        /// Text-form match like the single-row string overload, but returns every match. Returns
        /// null instead of an empty array when nothing matches.
        /// </summary>
        public DataRow[] FindRows(DataTable dataTable, string sKeyValue)
        {
            var row = dataTable.AsEnumerable().Where(x => x[this.m_sIndexName].ToString() == sKeyValue);
            if (row != null && row.Count() > 0)
                return row.ToArray();
            else
                return null;

        }

        /// <summary>
        /// Builds an AND filter from parallel lists. aKeyFieldIds indexes m_clientTable.m_aFields,
        /// and aKeyValues holds the value at the same position. Text and long-binary fields are
        /// quoted and others are written raw, so ids [0, 4] with values [12, "AB"] give
        /// '&lt;field0&gt; = 12 AND &lt;field4&gt; = 'AB''. Empty lists give an empty filter.
        /// </summary>
        public DataRow[] FindRows(DataTable dataTable, System.Collections.ArrayList aKeyFieldIds, System.Collections.ArrayList aKeyValues)
		{
			string sSelect = string.Empty;
			SlpDbField field = null;
			for (int nIdx = 0; nIdx < aKeyFieldIds.Count; nIdx ++)
			{
				field = (SlpDbField) m_clientTable.m_aFields[(int)aKeyFieldIds[nIdx]];
				if (nIdx > 0)
					sSelect += " AND ";
				if (field.m_nType == dbType.dbText || field.m_nType == dbType.dbLongBinary)
					sSelect += string.Format("{0} = '{1}'", field.m_sName, aKeyValues[nIdx]);
				else
					sSelect += string.Format("{0} = {1}", field.m_sName, aKeyValues[nIdx]);
			}
			return dataTable.Select(sSelect);
		}
		
		/// <summary>
		/// Inclusive numeric range on the primary key. For MinceTraceabilityData both bounds are
		/// written as quoted literals instead of bare numbers.
		/// </summary>
		public DataRow[] FindRows(DataTable dataTable, long nStartRecNo, long nEndRecNo)
		{
			string sSelect = m_sIndexName;
			sSelect += " >= ";
            if (m_clientTable.m_nTableIdx == (int)SlpDataTableId.MinceTraceabilityData)
            {
				sSelect += "'" + nStartRecNo.ToString() + "'";
            } else
            {
				sSelect += nStartRecNo.ToString();
            }
			sSelect += " AND ";
			sSelect += m_sIndexName;
			sSelect += " <= ";
			if (m_clientTable.m_nTableIdx == (int)SlpDataTableId.MinceTraceabilityData)
			{
				sSelect += "'" + nEndRecNo.ToString() + "'";
            } else
            {
				sSelect += nEndRecNo.ToString();
            }
			return dataTable.Select(sSelect);
		}
		
		/// <summary>
		/// Inclusive range on the text form of the key using String.CompareTo, which is
		/// culture-sensitive; results are ordered by the key value. Returns null rather than an
		/// empty array when nothing is in range.
		/// </summary>
		public DataRow[] FindRows(DataTable dataTable, string sStartCode, string sEndCode)
		{
			var rows = dataTable.AsEnumerable()
					.Where(x => x[this.m_sIndexName].ToString().CompareTo(sStartCode) >= 0 && x[this.m_sIndexName].ToString().CompareTo(sEndCode) <= 0)
					.OrderBy(x => x[this.m_sIndexName]);
			if (rows != null && rows.Count() > 0)
				return rows.ToArray();
			else
				return null;
		}

		/// <summary>
		/// Builds 'key = a or key = b or ' from the list and trims the trailing connector before
		/// selecting; e.g. [3, 7] gives 'key = 3 or key = 7 ' with a harmless trailing space.
		/// </summary>
		public DataRow[] FindRows(DataTable dataTable, System.Collections.ArrayList aRowNos)
		{
			string sSelect = "";
			for (int i = 0; i < aRowNos.Count; i++)
			{
				sSelect += m_sIndexName;
				sSelect += " = ";
				sSelect += aRowNos[i].ToString();
				sSelect += " or ";
			}
			if (aRowNos.Count > 0)			// remove hanging "OR"
				sSelect = sSelect.Remove(sSelect.Length - 4, 3);
			return dataTable.Select(sSelect);
		}
		
		/// <summary>
		/// Exact match on a composite key given by position. keyValues[0] belongs to m_sIndexName
		/// and keyValues[i] to m_sAdditionalIndexNames[i-1], so there must not be more values than
		/// key columns. Text and long-binary keys are quoted. Rows come back sorted by the same key
		/// columns, and an empty array returns null.
		/// </summary>
		public DataRow[] FindRows(DataTable dataTable, object[] keyValues)
		{
			if (keyValues.Length < 1)
				return null;
			
			string sSelect = "";
			string sSortCode = "";
			SlpDbField field = null;
			for (int i = 0; i < keyValues.Length; i++)
			{
				if (i == 0) {
					field = (SlpDbField)m_clientTable.GetField(m_sIndexName);
					sSelect += m_sIndexName;
					sSortCode += m_sIndexName;
				} else {
					field =(SlpDbField) m_clientTable.GetField(m_sAdditionalIndexNames[i-1]);
					sSelect += " AND ";
					sSelect += m_sAdditionalIndexNames[i-1];
					sSortCode = sSortCode + ", " + m_sAdditionalIndexNames[i-1];
				}
				sSelect += " = ";
				if (field.m_nType == dbType.dbText || field.m_nType == dbType.dbLongBinary)
					sSelect = sSelect + "'" + keyValues[i].ToString() + "'";
				else
					sSelect += keyValues[i].ToString();
			}
			return dataTable.Select(sSelect, sSortCode);
		}

        /// <summary>
        /// Inclusive range over the composite key. Every key column is checked against its own
        /// start and end value in IsTargetRow, deleted rows are skipped, and the result is ordered
        /// by the key columns in declaration order. Start and end arrays are matched to key columns
        /// by position.
        /// </summary>
        public DataRow[] FindRows(DataTable dataTable, object[] nStartKeys, object[] nEndKeys)
        {
			List<SlpDbField> keyDbFieldList = new List<SlpDbField>();
			keyDbFieldList.Add(m_clientTable.GetField(m_sIndexName));
			if (m_sAdditionalIndexNames != null)
            {
				for (int i = 0; i < m_sAdditionalIndexNames.Length; i++)
				{
					keyDbFieldList.Add(m_clientTable.GetField(m_sAdditionalIndexNames[i]));
				}
			}
			var rows = dataTable.AsEnumerable().Where(x =>
				x.RowState != DataRowState.Deleted &&
				IsTargetRow(x, nStartKeys, nEndKeys, keyDbFieldList));
			// LINQ needs a separate OrderBy/ThenBy chain for each key count. With five or more
			// additional keys, only the first five take part in the ordering.
			if (m_sAdditionalIndexNames == null || m_sAdditionalIndexNames.Length == 0)
            {
				rows = rows.OrderBy(x => x[this.m_sIndexName]);
			} else if (m_sAdditionalIndexNames.Length == 1)
            {
				rows = rows.OrderBy(x => x[this.m_sIndexName]).ThenBy(x => x[this.m_sAdditionalIndexNames[0]]);
			}
			else if (m_sAdditionalIndexNames.Length == 2)
			{
				rows = rows.OrderBy(x => x[this.m_sIndexName])
					.ThenBy(x => x[this.m_sAdditionalIndexNames[0]])
					.ThenBy(x => x[this.m_sAdditionalIndexNames[1]]);
			}
			else if (m_sAdditionalIndexNames.Length == 3)
			{
				rows = rows.OrderBy(x => x[this.m_sIndexName])
					.ThenBy(x => x[this.m_sAdditionalIndexNames[0]])
					.ThenBy(x => x[this.m_sAdditionalIndexNames[1]])
					.ThenBy(x => x[this.m_sAdditionalIndexNames[2]]);
			}
			else if (m_sAdditionalIndexNames.Length == 4)
			{
				rows = rows.OrderBy(x => x[this.m_sIndexName])
					.ThenBy(x => x[this.m_sAdditionalIndexNames[0]])
					.ThenBy(x => x[this.m_sAdditionalIndexNames[1]])
					.ThenBy(x => x[this.m_sAdditionalIndexNames[2]])
					.ThenBy(x => x[this.m_sAdditionalIndexNames[3]]);
			}
			else if (m_sAdditionalIndexNames.Length >= 5)
			{
				rows = rows.OrderBy(x => x[this.m_sIndexName])
					.ThenBy(x => x[this.m_sAdditionalIndexNames[0]])
					.ThenBy(x => x[this.m_sAdditionalIndexNames[1]])
					.ThenBy(x => x[this.m_sAdditionalIndexNames[2]])
					.ThenBy(x => x[this.m_sAdditionalIndexNames[3]])
					.ThenBy(x => x[this.m_sAdditionalIndexNames[4]]);
			}
			return rows.ToArray();
		}

		/// <summary>
		/// Tests each key column independently rather than as one combined key, so the range is a
		/// box. With start (10, 2) and end (20, 5), a row (15, 1) is rejected because its second
		/// key 1 is below 2, even though 15 lies inside 10..20. DBNull row values count as "",
		/// DateTime.MinValue or 0 depending on the field type.
		/// </summary>
		private bool IsTargetRow(DataRow row, object[] startValues, object[] endValues, List<SlpDbField> keyDbFieldList)
        {
			int compareResult = 0;
			List<object> rowValueList = new List<object>();
			rowValueList.Add(row[this.m_sIndexName]);
			if (this.m_sAdditionalIndexNames != null)
            {
				for (int i = 0; i < this.m_sAdditionalIndexNames.Length; i++)
                {
					rowValueList.Add(row[this.m_sAdditionalIndexNames[i]]);
				}
			}
			// Only as many key columns as startValues holds are checked, so a shorter start array
			// leaves the trailing key columns unbounded from below.
			for (int i = 0; i < startValues.Length; i++)
            {
				string str = "";
				DateTime keyDate = DateTime.MinValue;
				long n = 0;
				if (keyDbFieldList[i].m_nType == dbType.dbText || keyDbFieldList[i].m_nType == dbType.dbLongBinary)
                {
					if (rowValueList[i] != System.DBNull.Value)
						str = rowValueList[i].ToString();
					compareResult = str.CompareTo(startValues[i].ToString());
				} else if (keyDbFieldList[i].m_nType == dbType.dbDate)
                {
					if (rowValueList[i] != System.DBNull.Value)
						keyDate = Convert.ToDateTime(rowValueList[i]);
					compareResult = keyDate.CompareTo(Convert.ToDateTime(startValues[i]));
				}
                else {
					if (rowValueList[i] != System.DBNull.Value)
						n = Convert.ToInt64(rowValueList[i]);
					compareResult = n.CompareTo(Convert.ToInt64(startValues[i]));
				}
				if (compareResult < 0)
					return false;
			}
			// Same comparison against the upper bounds; any key above its end value rejects the
			// row.
			for (int i = 0; i < endValues.Length; i++)
			{
				string str = "";
				DateTime keyDate = DateTime.MinValue;
				long n = 0;
				if (keyDbFieldList[i].m_nType == dbType.dbText || keyDbFieldList[i].m_nType == dbType.dbLongBinary)
				{
					if (rowValueList[i] != System.DBNull.Value)
						str = rowValueList[i].ToString();
					compareResult = str.CompareTo(endValues[i].ToString());
				}
				else if (keyDbFieldList[i].m_nType == dbType.dbDate)
				{
					if (rowValueList[i] != System.DBNull.Value)
						keyDate = Convert.ToDateTime(rowValueList[i]);
					compareResult = keyDate.CompareTo(Convert.ToDateTime(endValues[i]));
				}
				else
				{
					if (rowValueList[i] != System.DBNull.Value)
						n = Convert.ToInt64(rowValueList[i]);
					compareResult = n.CompareTo(Convert.ToInt64(endValues[i]));
				}
				if (compareResult > 0)
					return false;
			}
			return true;
		}


        /// <summary>
        /// Collects the column 0 values of rows whose text form equals any condition value,
        /// checking the conditions in order, so a value listed twice is collected twice.
        /// DeleteSTran feeds the result to FindRows(DataTable, ArrayList).
        /// </summary>
        public System.Collections.ArrayList FindRowNos(System.Data.DataTable dataTable, System.Collections.ArrayList _aDeleteCondition)
		{
			System.Collections.ArrayList aRowNos = new System.Collections.ArrayList();

			for (int i = 0; i < _aDeleteCondition.Count; i++)
			{
				foreach (DataRow row in dataTable.Rows)
				{
					if (row[0].ToString() == _aDeleteCondition[i].ToString())
					{
						aRowNos.Add(row[0]);
					}
				}
			}
			return aRowNos;
		}

		/// <summary>
		/// Sorts the inclusive numeric range ascending and returns its first row, i.e. the lowest
		/// key at or above nStartRecNo. Returns null when the range is empty.
		/// </summary>
		public DataRow FindNextRow(DataTable dataTable, long nStartRecNo, long nEndRecNo)
		{
			string sSelect = m_sIndexName;
			sSelect += " >= ";
			sSelect += nStartRecNo.ToString();
			sSelect += " AND ";
			sSelect += m_sIndexName;
			sSelect += " <= ";
			sSelect += nEndRecNo.ToString();
			string sSorting = m_sIndexName + " ASC";
			DataRow[] rows = dataTable.Select(sSelect, sSorting);

			if (rows.Length != 0)
				return rows[0];
			else
				return null;
		}
		
		/// <summary>
		/// Text-key version: the lowest key in the inclusive string range by the key's natural
		/// ordering, or null.
		/// </summary>
		public DataRow FindNextRow(DataTable dataTable, string sStartCode, string sEndCode)
		{
            var rows = dataTable.AsEnumerable()
                    .Where(x => x[this.m_sIndexName].ToString().CompareTo(sStartCode) >= 0 && x[this.m_sIndexName].ToString().CompareTo(sEndCode) <= 0)
                    .OrderBy(x => x[this.m_sIndexName]);
            if (rows != null && rows.Count() > 0)
                return rows.ToList()[0];
            else
                return null;
        }

		/// <summary>
		/// Finds the lowest KeyId in the range for one keyboard, further restricted to KeyLocation
		/// when nLocNo is positive, and returns that row. On a hit, nStartRecNo is overwritten with
		/// column 1 of the row converted to Int32, so the caller can continue from there. On a miss
		/// it is unchanged.
		/// </summary>
		public DataRow FindNextRowForNet4Preset(DataTable dataTable, long nBoardNo, int nLocNo, ref long nStartRecNo, long nEndRecNo)
		{
			string sSorting = "KeyId ASC";
			string sSelect = "KeyboardNo = " + nBoardNo.ToString() + " and KeyId>=" + 
					nStartRecNo.ToString() + " and KeyId <= " + nEndRecNo.ToString();
			if (nLocNo > 0) 
				sSelect+= " and KeyLocation = " + nLocNo.ToString() ;
			
			DataRow[] rows = dataTable.Select(sSelect, sSorting);

			if (rows.Length != 0)
			{	nStartRecNo = Convert.ToInt32(rows[0][1]);
				return rows[0];
			}
			else
				return null;
		}
		#endregion
		#region member functions to update db table
		/// <summary>
		/// Saves this table only; child tables are not written by this overload.
		/// </summary>
		public SlpErrCode UpdateChanges(string sScaleID = "", int nMsgNo = 0)
		{
			return UpdateChanges(false, sScaleID, nMsgNo);
		}

		/// <summary>
		/// Returns false for table ids 501 to 504 and 518 to 534, and true for all others.
		/// UpdateChanges uses it to keep those tables on the adapter path even when they have more
		/// than 127 fields.
		/// </summary>
		private bool IsNot128Field(int nTableId)
        {
            if ((501 <= nTableId && nTableId <= 504) ||
				(518 <= nTableId && nTableId <= 534))
            {
                return false;
            }

			return true;
        }

		/// <summary>
		/// Writes the pending changes of this table to the store under the database lock, and with
		/// bUpdateChildren those of each child table too. Jet tables wider than 127 fields, other
		/// than the excluded ids, go to UpdateChangesMany. The rest use the data adapter,
		/// optionally with custom update and delete SQL from the client table. Errors are logged
		/// and returned as DbUpdateError, and the connection is closed in every case.
		/// </summary>
		public SlpErrCode UpdateChanges(bool bUpdateChildren, string sScaleID="",int nMsgNo = 0)
		{
			SlpErrCode status = SlpErrCode.OK;	
			if (m_custJetCB != null && m_clientTable.FieldCnt > 127 && IsNot128Field(m_clientTable.m_nTableIdx))
			{
				return UpdateChangesMany(bUpdateChildren, sScaleID, nMsgNo);
			}
			// Message number 49 turns on numbered progress markers in the event log, tagged with
			// the scale id. Other numbers log nothing extra.
			if (nMsgNo == 49)
			{
				SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sScaleID + "  [Message]= 7-8.");
			}
				// Locking m_slpDb serializes this with the Put and Delete methods, which already
				// hold the same lock when they call here. C# locks are reentrant, so that nested
				// acquisition on the same thread does not block.
				lock(m_slpDb) {                //lock db
				try
				{
					// The database is flagged for compaction before any write is attempted, so the
					// flag is set even when the update then fails.
					SlpApp.theApp.theSetup.m_dbSettings.SetNeedsCompact(m_slpDb.m_dbDef, true);
					m_slpDb.OpenConnection();
					if (nMsgNo == 49)
					{
						SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sScaleID + "  [Message]= 7-9.");
					}
                    // An empty string means no custom SQL, and the adapter keeps its
                    // builder-generated commands. The custom delete SQL is only consulted when
                    // custom update SQL exists.
                    string sCustomUpdateCmd = m_clientTable.GetCustomUpdateSql();
                    if (sCustomUpdateCmd != "")
                    {
                        if (m_custJetCB != null)
                        {
                            // make a copy of the update command modified to use custom sql
                            OleDbCommand custJetUpdateCmd = new OleDbCommand();
                            custJetUpdateCmd.Connection = m_slpDb.m_connJet;
                            // copy command parameters
                            foreach (OleDbParameter p in m_custJetCB.GetUpdateCommand().Parameters)
                            {
                                OleDbParameter param = new OleDbParameter(p.ParameterName, p.OleDbType, p.Size, p.Direction,
                                    true /* nullable */, p.Precision, p.Scale, p.SourceColumn, p.SourceVersion, p.Value);
                                custJetUpdateCmd.Parameters.Add(param);
                                if (custJetUpdateCmd.Parameters.Count >= m_clientTable.FieldCnt + NumIndexes)
                                    break;
                            }
                            // set sql command text
                            custJetUpdateCmd.CommandText = sCustomUpdateCmd;
                            SlpApp.theApp.m_EventLog.LogDebug(GetType().Name, custJetUpdateCmd.CommandText);
                            ((OleDbDataAdapter)m_da).UpdateCommand = custJetUpdateCmd;
                            if (nMsgNo == 49)
                            {
                                SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sScaleID + "  [Message]= 7-10.");
                            }
                        }

                        // custom delete sql
                        sCustomUpdateCmd = m_clientTable.GetCustomDeleteSql();
                        if (sCustomUpdateCmd != "")
                        {
                            if (m_custJetCB != null)
                            {
                                OleDbCommand custJetDelCmd = new OleDbCommand();
                                custJetDelCmd.Connection = m_slpDb.m_connJet;
                                // count parameters in use so that count is not more than just
                                // enough to support the count of columns in the index
                                foreach (OleDbParameter p in m_custJetCB.GetDeleteCommand().Parameters)
                                {
                                    // parameters are required to be in key order
                                    if (custJetDelCmd.Parameters.Count == 0 ||
                                        this.m_sAdditionalIndexNames[custJetDelCmd.Parameters.Count - 1] == p.SourceColumn)
                                    {
                                        // Delete parameters are kept only in key order: the first
                                        // one unconditionally, then each one whose SourceColumn
                                        // equals the next additional key name, stopping at
                                        // NumIndexes. With one additional key A, the first
                                        // parameter and then the first one sourced from A are
                                        // kept.
                                        OleDbParameter param = new OleDbParameter(p.ParameterName, p.OleDbType, p.Size, p.Direction,
                                            true /* nullable */, p.Precision, p.Scale, p.SourceColumn, p.SourceVersion, p.Value);
                                        custJetDelCmd.Parameters.Add(param);
                                        if (custJetDelCmd.Parameters.Count >= NumIndexes)
                                            break;
                                    }
                                }
                                custJetDelCmd.CommandText = sCustomUpdateCmd;
                                SlpApp.theApp.m_EventLog.LogDebug(GetType().Name, custJetDelCmd.CommandText);
                                ((OleDbDataAdapter)m_da).DeleteCommand = custJetDelCmd;
                            }
                            if (nMsgNo == 49)
                            {
                                SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sScaleID + "  [Message]= 7-11.");
                            }
                        }
                    }
                    if (nMsgNo == 49)
                    {
                        SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sScaleID + "  [Message]= 7-12.");
                    }

                    // Writes the inserted, modified and deleted rows of this table in the shared
                    // DataSet through the adapter's commands, including any custom ones just
                    // assigned.
                    m_da.Update(m_slpDb.m_dataSet, m_sName);
					if (nMsgNo == 49)
					{
						SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sScaleID + "  [Message]= 7-13.");
					}
                    // Children are written after the parent with their own adapters. Their rows
                    // were changed in memory by DeleteChildRows or by the zone and price master
                    // handling.
                    if (bUpdateChildren == true)
					{
						foreach (SlpDbServerTable child in m_aChildTables)
						{
							child.m_da.Update(m_slpDb.m_dataSet, child.m_sName);
						}
					}
				}
				catch (Exception e)
				{
                    SlpApp.theApp.m_EventLog.LogException(e);
					status = SlpErrCode.DbUpdateError;
				}
				finally
				{
					// Runs on success and on failure, so the connection opened above is always
					// released.
					m_slpDb.CloseConnection();
					if (nMsgNo == 49)
					{
						SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sScaleID + "  [Message]= 7-14.");
					}
				}
			}
			if (nMsgNo == 49)
			{
				SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sScaleID + "  [Message]= 7-15.");
			}
			return (status);
		}
        
        /// <summary>
        /// Writes the changes of a wide Jet table with hand-built SQL instead of the adapter: one
        /// INSERT per added row, two UPDATE statements per modified row and one DELETE per deleted
        /// row, all keyed on the record number. Statement texts are built once and cached in the
        /// m_sInsertCmd, m_sDeleteCmd, m_sWhereClause and field-list fields. On error the failing
        /// SQL is logged and DbUpdateError is returned.
        /// </summary>
        public SlpErrCode UpdateChangesMany(bool bUpdateChildren, string sScaleID = "", int nMsgNo = 0)
        {
            SlpErrCode status = SlpErrCode.OK;
            int n;
            string sCmd = "";
            if (nMsgNo == 49)
            {
                SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sScaleID + "  [Message]= 7-1.");
            }
            lock (m_slpDb)
            {                //lock db
                try
                {
                    // The caches are built only on the first call, keyed on m_aFieldNames1 being
                    // null, so later changes to m_clientTable.m_aFields are not picked up.
                    if (m_aFieldNames1 == null)
                    {
                        m_aFieldNames1 = new System.Collections.ArrayList();
                        m_aFields1 = new System.Collections.ArrayList();
                        m_aFieldNames2 = new System.Collections.ArrayList();
                        m_aFields2 = new System.Collections.ArrayList();
                        SlpDbField field;
                        field = (SlpDbField)m_clientTable.m_aFields[0];
                        // The delete prefix keys on slot 0 of m_aFields, and the record number is
                        // appended per row, e.g. 'DELETE FROM <table> WHERE <field0>=' + 42.
                        m_sDeleteCmd = string.Format("DELETE FROM {0} WHERE {1}=", m_clientTable.m_sName, field.m_sName);
                        // The INSERT column list names every non-null field in slot order. Values
                        // are appended per row in the same order.
                        m_sInsertCmd = string.Format("INSERT INTO {0} (", m_clientTable.m_sName);
                        for (n = 0; n < m_clientTable.m_aFields.Count; ++n)
                        {
                            field = (SlpDbField)m_clientTable.m_aFields[n];
                            if (field != null)
                            {
                                if (n == 0)
                                {
                                    m_sInsertCmd += field.m_sName;
                                }
                                else
                                {
                                    m_sInsertCmd = m_sInsertCmd + "," + field.m_sName;
                                }
                            }
                        }
                        m_sInsertCmd += ") VALUES(";
                        n = 0;
                        // Slots 0 to 126 go to the first SET list and the rest to the second. With
                        // 200 slots, the first UPDATE covers the non-key fields among slots 0–126
                        // and the second covers slots 127–199. The field with id 0 is the key: it
                        // is left out of both lists and names the WHERE column instead.
                        while (n < m_clientTable.m_aFields.Count && n < 127)
                        {
                            field = (SlpDbField)m_clientTable.m_aFields[n];
                            if (field != null && field.m_nFieldId != 0)
                            {
                                // The first entry has no leading comma, so concatenating the
                                // fragments yields valid 'a = 1, b = 2' SET text.
                                if (m_aFieldNames1.Count == 0)
                                {
                                    m_aFieldNames1.Add(string.Format(" {0} = ", field.m_sName));
                                    m_aFields1.Add(field);
                                }
                                else
                                {
                                    m_aFieldNames1.Add(string.Format(", {0} = ", field.m_sName));
                                    m_aFields1.Add(field);
                                }
                            }
                            if (field != null && field.m_nFieldId == 0)
                            {
                                m_sWhereClause = string.Format(" WHERE ( ({0} = ", field.m_sName);
                            }
                            n++;
                        }
                        while (n < m_clientTable.m_aFields.Count)
                        {
                            field = (SlpDbField)m_clientTable.m_aFields[n];
                            if (field != null && field.m_nFieldId != 0)
                            {
                                if (m_aFieldNames2.Count == 0)
                                {
                                    m_aFieldNames2.Add(string.Format(" {0} = ", field.m_sName));
                                    m_aFields2.Add(field);
                                }
                                else
                                {
                                    m_aFieldNames2.Add(string.Format(", {0} = ", field.m_sName));
                                    m_aFields2.Add(field);
                                }
                            }
                            n++;
                        }
                    }
                    // Changes are read from the live table only after the caches exist. The
                    // connection opened next is closed in the finally block.
                    DataTable table = GetDataTable();
                    if (nMsgNo == 49)
                    {
                        SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sScaleID + "  [Message]= 7-2.");
                    }
                    m_slpDb.OpenConnection();
                    if (nMsgNo == 49)
                    {
                        SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sScaleID + "  [Message]= 7-3.");
                    }
                    // GetChanges returns a separate copy holding only the rows in the requested
                    // state, or null when there are none. AcceptChanges, RejectChanges and Delete
                    // on these rows therefore do not touch the source table.
                    DataTable updates = table.GetChanges(DataRowState.Added);
                    if (updates != null)
                    {
                        foreach (DataRow row in updates.Rows)
                        {
                            if (m_clientTable.m_sName == "Plus")
                            {
                                SlpApp.theApp.m_EventLog.LogDebug(this.GetType().Name, string.Format("Save PLU to MDB. [RowState] = {0}. (PLU No. = {1})", row.RowState, m_clientTable.GetRecordNo(row)));
                            }

                            // Each row starts from the cached 'INSERT INTO table (cols) VALUES('
                            // prefix, and the closing parenthesis is added after the last value.
                            sCmd = m_sInsertCmd;
                            for (n = 0; n < m_clientTable.m_aFields.Count; ++n)
                            {
                                SlpDbField field = (SlpDbField)m_clientTable.m_aFields[n];
                                if (field != null)
                                {
                                    if (n != 0)
                                    {
                                        sCmd += ",";
                                    }
                                    // Text, binary and date values are quoted with embedded single
                                    // quotes doubled, e.g. it's becomes 'it''s'. Numeric values
                                    // are inserted exactly as GetStringValue returns them.
                                    if (field.m_nType == dbType.dbText || field.m_nType == dbType.dbLongBinary || field.m_nType == dbType.dbDate)
                                    {
                                        string sVal = m_clientTable.GetStringValue(row, field.m_nFieldId);
                                        sVal = sVal.Replace("\'", "\'\'");
                                        sCmd = sCmd + "\'" + sVal + "\'";
                                    }
                                    else
                                    {
                                        sCmd += m_clientTable.GetStringValue(row, field.m_nFieldId);
                                    }
                                }
                            }
                            sCmd += ")";
                            OleDbCommand cmd = new OleDbCommand(sCmd, m_slpDb.m_connJet);
                            SlpApp.theApp.m_EventLog.LogDebug(this.GetType().Name, string.Format("Insert SQL = {0}", cmd.CommandText));
                            int nRecordsAffected = cmd.ExecuteNonQuery();
                            SlpApp.theApp.m_EventLog.LogDebug(this.GetType().Name, string.Format(" -- {0} rows added.", nRecordsAffected));
                            row.AcceptChanges();
                            if (m_clientTable.m_sName == "Plus")
                            {
                                SlpApp.theApp.m_EventLog.LogDebug(this.GetType().Name, string.Format("PLU has been added to MDB. [RowState] = {0}. (PLU No. = {1})", row.RowState, m_clientTable.GetRecordNo(row)));
                            }
                        }
                        if (nMsgNo == 49)
                        {
                            SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sScaleID + "  [Message]= 7-4.");
                        }
                    }
                    updates = table.GetChanges(DataRowState.Modified);
                    if (updates != null)
                    {
                        foreach (DataRow row in updates.Rows)
                        {
                            // Each modified row gets two UPDATE statements with the same WHERE
                            // clause: the first for m_aFields1, the second for m_aFields2. No
                            // single statement carries every column.
                            sCmd = string.Format("UPDATE {0} SET ", m_clientTable.m_sName);
                            for (n = 0; n < m_aFields1.Count; ++n)
                            {
                                SlpDbField field = (SlpDbField)m_aFields1[n];
                                if (field.m_nType == dbType.dbText || field.m_nType == dbType.dbLongBinary || field.m_nType == dbType.dbDate)
                                {
                                    string sVal = m_clientTable.GetStringValue(row, field.m_nFieldId);
                                    sVal = sVal.Replace("\'", "\'\'");
                                    sCmd = sCmd + (string)m_aFieldNames1[n] + "\'" + sVal + "\'";
                                }
                                else
                                {
                                    sCmd = sCmd + (string)m_aFieldNames1[n] + m_clientTable.GetStringValue(row, field.m_nFieldId);
                                }
                            }
                            // Closes the cached ' WHERE ( (key = ' with the record number, e.g. '
                            // WHERE ( (Plu_No = 42) )'.
                            sCmd += string.Format(" {0}{1}) )", m_sWhereClause, m_clientTable.GetRecordNo(row));
                            OleDbCommand cmd = new OleDbCommand(sCmd, m_slpDb.m_connJet);
                            SlpApp.theApp.m_EventLog.LogDebug(this.GetType().Name, string.Format("1st Update SQL = {0}", cmd.CommandText));
                            int nRecordsAffected = cmd.ExecuteNonQuery();
                            SlpApp.theApp.m_EventLog.LogDebug(this.GetType().Name, string.Format(" -- {0} rows updated.", nRecordsAffected));
                            sCmd = string.Format("UPDATE {0} SET ", m_clientTable.m_sName);
                            for (n = 0; n < m_aFields2.Count; ++n)
                            {
                                SlpDbField field = (SlpDbField)m_aFields2[n];
                                if (field.m_nType == dbType.dbText || field.m_nType == dbType.dbLongBinary || field.m_nType == dbType.dbDate)
                                {
                                    string sVal = m_clientTable.GetStringValue(row, field.m_nFieldId);
                                    // A null value from GetStringValue is not escaped and
                                    // concatenates as nothing, so it is written as the empty
                                    // literal ''.
                                    if (sVal != null)
                                        sVal = sVal.Replace("\'", "\'\'");
                                    sCmd = sCmd + (string)m_aFieldNames2[n] + "\'" + sVal + "\'";
                                }
                                else
                                {
                                    sCmd = sCmd + (string)m_aFieldNames2[n] + m_clientTable.GetStringValue(row, field.m_nFieldId);
                                }
                            }
                            sCmd += string.Format(" {0}{1}) )", m_sWhereClause, m_clientTable.GetRecordNo(row));
                            cmd = new OleDbCommand(sCmd, m_slpDb.m_connJet);
                            SlpApp.theApp.m_EventLog.LogDebug(this.GetType().Name, string.Format("2nd Update SQL = {0}", cmd.CommandText));
                            nRecordsAffected = cmd.ExecuteNonQuery();
                            SlpApp.theApp.m_EventLog.LogDebug(this.GetType().Name, string.Format(" -- {0} rows updated.", nRecordsAffected));
                            row.AcceptChanges();
                            if (m_clientTable.m_sName == "Plus")
                            {
                                SlpApp.theApp.m_EventLog.LogDebug(this.GetType().Name, string.Format("PLU has been updated to MDB. [RowState] = {0}. (PLU No. = {1})", row.RowState, m_clientTable.GetRecordNo(row)));
                            }
                        }
                        if (nMsgNo == 49)
                        {
                            SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sScaleID + "  [Message]= 7-5.");
                        }
                    }
                    updates = table.GetChanges(DataRowState.Deleted);
                    if (updates != null)
                    {
                        foreach (DataRow row in updates.Rows)
                        {
                            // A deleted row's values cannot be read, so the copy is restored first
                            // to get its record number and is marked deleted again after the
                            // statement runs.
                            row.RejectChanges();
                            long recordNo = m_clientTable.GetRecordNo(row);
                            sCmd = m_sDeleteCmd + m_clientTable.GetRecordNo(row).ToString();
                            OleDbCommand cmd = new OleDbCommand(sCmd, m_slpDb.m_connJet);
                            SlpApp.theApp.m_EventLog.LogDebug(this.GetType().Name, string.Format("Delete SQL = {0}", cmd.CommandText));
                            int nRecordsAffected = cmd.ExecuteNonQuery();
                            SlpApp.theApp.m_EventLog.LogDebug(this.GetType().Name, string.Format(" -- {0} rows deleted.", nRecordsAffected));
                            if (m_clientTable.m_sName == "Plus")
                            {
                                SlpApp.theApp.m_EventLog.LogDebug(this.GetType().Name, string.Format("PLU has been deleted from MDB. [RowState] = {0}. (PLU No. = {1})", row.RowState, recordNo));
                            }
                            row.Delete();
                        }
                        if (nMsgNo == 49)
                        {
                            SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sScaleID + "  [Message]= 7-6.");
                        }
                    }
                    // Set only after the SQL succeeded here, whereas the adapter path in
                    // UpdateChanges sets it before writing.
                    SlpApp.theApp.theSetup.m_dbSettings.SetNeedsCompact(m_slpDb.m_dbDef, true);
                    // Commits every change in the live table and removes its deleted rows. This is
                    // what marks the source rows as saved, since the per-row calls above worked on
                    // copies.
                    table.AcceptChanges();
                    // Child tables are still written through their own adapters, not through
                    // hand-built SQL.
                    if (bUpdateChildren == true)
                    {
                        foreach (SlpDbServerTable child in m_aChildTables)
                        {
                            child.m_da.Update(m_slpDb.m_dataSet, child.m_sName);
                        }
                    }
                }
                catch (Exception e)
                {
                    SlpApp.theApp.m_EventLog.LogException(e);
                    // sCmd holds the statement that was being built or run, which identifies the
                    // failing row in the log.
                    SlpApp.theApp.m_EventLog.LogMessage("SQL = " + sCmd);
                    status = SlpErrCode.DbUpdateError;
                }
                finally
                {
                    m_slpDb.CloseConnection();
                }
            }

            if (nMsgNo == 49)
            {
                SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sScaleID + "  [Message]= 7-7.");
            }

            return (status);
        }
        #endregion

		#region get table and record functions

		/// <summary>
		/// With no batch, returns a copy of the master table. With a batch, it starts from a copy
		/// of the batch's table so batch versions win, appends master rows whose key is not there
		/// yet, drops keys the batch marks as deleted, and accepts all changes so every row reads
		/// as Unchanged. The copy keeps the primary key, which Rows.Contains relies on.
		/// </summary>
		public SlpErrCode Get(SlpBatch batch, out DataTable newDataTable)
		{
			newDataTable = null;
			try
			{
				if (batch == null)
				{
					newDataTable = GetDataTable().Copy();
				}
				else
				{
					int nTableId = this.m_clientTable.m_nTableIdx;
					// copy batch - to include modified or added rows
					newDataTable = batch.GetBatchDataTable(nTableId).Copy();
					
					// append all rows from master which are not already in batch
					foreach (DataRow masterRow in this.GetDataTable().Rows)
					{
						// GetKeyValues must return the values in the copy's primary key column
						// order for Contains to find the batch row.
						if (!newDataTable.Rows.Contains(m_clientTable.GetKeyValues(masterRow)))
						{
							newDataTable.ImportRow(masterRow);
						}
					}
					
					// remove batch deletions
					batch.RemoveDeletions(nTableId, ref newDataTable);
					newDataTable.AcceptChanges(); // ensure all row states are unchanged 
				}
			}
			catch (Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				return SlpErrCode.InternalSoftError;
			}
			return SlpErrCode.OK;
		}

		/// <summary>
		/// Same merge as above, limited to an inclusive numeric key range. The result starts as an
		/// empty clone of the master schema, so rows are imported, not shared.
		/// </summary>
		public SlpErrCode Get(long nStartRecNo, long nEndRecNo, SlpBatch batch, out DataTable newDataTable)
		{
			newDataTable = null;
			try
			{
				DataTable masterDataTable = this.GetDataTable();
				// start with an empty DataTable of the same structure as master
				newDataTable = masterDataTable.Clone();
				if (batch == null)
				{
					foreach (DataRow masterRow in FindRows(masterDataTable, 
						nStartRecNo, nEndRecNo))
					{
						newDataTable.ImportRow(masterRow);
					}
				}
				else
				{
					int nTableId = this.m_clientTable.m_nTableIdx;
					// find rows in batch
					DataTable batchDataTable = batch.GetBatchDataTable(nTableId);
					foreach (DataRow batchRow in FindRows(batchDataTable, 
						nStartRecNo, nEndRecNo))
					{
						newDataTable.ImportRow(batchRow);
					}
					// then append all rows from master which are not already in batch
					foreach (DataRow masterRow in FindRows(masterDataTable, 
						nStartRecNo, nEndRecNo))
					{
						if (!newDataTable.Rows.Contains(m_clientTable.GetKeyValues(masterRow)))
						{
							newDataTable.ImportRow(masterRow);
						}
					}
					
					// Batch deletions are removed last, so a master row the batch deleted
					// disappears even though it was appended above.
					batch.RemoveDeletions(nTableId, ref newDataTable);
					newDataTable.AcceptChanges(); // ensure all row states are unchanged 
				}
			}
			catch (Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				return SlpErrCode.InternalSoftError;
			}
			return SlpErrCode.OK;
		}
		
		/// <summary>
		/// Text-key range version of the merge above, using the culture-sensitive string range
		/// lookup.
		/// </summary>
		public SlpErrCode Get(string sStartCode, string sEndCode, SlpBatch batch, out DataTable newDataTable)
		{
			newDataTable = null;
			try
			{
				DataTable masterDataTable = this.GetDataTable();
				// start with an empty DataTable of the same structure as master
				newDataTable = masterDataTable.Clone();
				if (batch == null)
				{
					foreach (DataRow masterRow in FindRows(masterDataTable, 
						sStartCode, sEndCode))
					{
						newDataTable.ImportRow(masterRow);
					}
				}
				else
				{
					int nTableId = this.m_clientTable.m_nTableIdx;
					// find rows in batch
					DataTable batchDataTable = batch.GetBatchDataTable(nTableId);
					foreach (DataRow batchRow in FindRows(batchDataTable, 
						sStartCode, sEndCode))
					{
						newDataTable.ImportRow(batchRow);
					}
					// then append all rows from master which are not already in batch
					foreach (DataRow masterRow in FindRows(masterDataTable, 
						sStartCode, sEndCode))
					{
						if (!newDataTable.Rows.Contains(m_clientTable.GetKeyValues(
							masterRow)))
						{
							newDataTable.ImportRow(masterRow);
						}
					}
					
					batch.RemoveDeletions(nTableId, ref newDataTable);
					newDataTable.AcceptChanges(); // ensure all row states are unchanged 
				}
			}
			catch (Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				return SlpErrCode.InternalSoftError;
			}
			return SlpErrCode.OK;
		}

		/// <summary>
		/// newDataTable is output parameter.
		/// </summary>
		/// <param name="aStartKeyValues"></param>
		/// <param name="aEndKeyValues"></param>
		/// <param name="batch"></param>
		/// <param name="newDataTable">new DataTable.</param>
		/// <returns></returns>
		public SlpErrCode Get(ArrayList aStartKeyValues, ArrayList aEndKeyValues,
									SlpBatch batch, out DataTable newDataTable)
		{
			// Composite-key range version of the merge, using the array FindRows overload, so each
			// key column is bounded independently as in IsTargetRow.
			newDataTable = null;
			try
			{
				DataTable masterDataTable = this.GetDataTable();
                // start with an empty DataTable of the same structure as master
                newDataTable = masterDataTable.Clone();
				if (batch == null)
				{
					foreach (DataRow masterRow in FindRows(masterDataTable, 
						aStartKeyValues.ToArray(), aEndKeyValues.ToArray()))
					{
						newDataTable.ImportRow(masterRow);
					}
				}
				else
				{
					int nTableId = this.m_clientTable.m_nTableIdx;
					// find rows in batch
					DataTable batchDataTable = batch.GetBatchDataTable(nTableId);
					foreach (DataRow batchRow in FindRows(batchDataTable, 
						aStartKeyValues.ToArray(), aEndKeyValues.ToArray()))
					{
						newDataTable.ImportRow(batchRow);
					}
					// then append all rows from master which are not already in batch
					DataRow[] aMasterRows = FindRows(masterDataTable, 
						aStartKeyValues.ToArray(), aEndKeyValues.ToArray());
					// The key buffer is sized to the full key and reused for every master row. Its
					// order, main key first and then the additional keys, must match the table's
					// primary key order for Rows.Contains.
					object[] keys = new object[1];
					if (this.m_sAdditionalIndexNames != null)
					{
						keys = new object[m_sAdditionalIndexNames.Length + 1];
					}
					foreach (DataRow masterRow in aMasterRows)
					{
						keys[0] = masterRow[this.m_sIndexName];
						if (this.m_sAdditionalIndexNames != null)
						{
							for (int i = 0; i < m_sAdditionalIndexNames.Length; i++)
							{
								keys[i + 1] = masterRow[m_sAdditionalIndexNames[i]];
							}
						}
						if (!newDataTable.Rows.Contains(keys))
						{
							newDataTable.ImportRow(masterRow);
						}
					}
					batch.RemoveDeletions(nTableId, ref newDataTable);
					newDataTable.AcceptChanges(); // ensure all row states are unchanged 
				}
			}
			catch (Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				return SlpErrCode.InternalSoftError;
			}
			return SlpErrCode.OK;
		}


		/// <summary>
		/// Returns the child rows of nRecNo. When the batch holds the parent row, looked up in the
		/// batch table whose id is m_ParentTableId, the child rows come from the batch alone, even
		/// if there are none there. Otherwise they come from master. The two sources are never
		/// merged.
		/// </summary>
		public SlpErrCode GetChildRows(long nRecNo, SlpBatch batch, out DataTable newDataTable)
		{
			newDataTable = null;
			try
			{
				DataTable masterDataTable = this.GetDataTable();
				// start with an empty DataTable of the same structure as master
				newDataTable = masterDataTable.Clone();
				// This method is applicable to child tables only.
				// First check if the parent row exists in the batch;
				// otherwise the child rows are taken from the master.
                DataRow[] rows = null;
				if (batch != null) {
                    // first check for parent row
                    DataTable batchParentDataTable = batch.GetBatchDataTable(m_ParentTableId);
					// Rows.Contains(nRecNo) needs a single-column primary key on the batch parent
					// table.
					if (batchParentDataTable != null && batchParentDataTable.Rows.Contains(nRecNo))
					{
						// get child rows from batch
						int nTableId = this.m_clientTable.m_nTableIdx;
						DataTable batchDataTable = batch.GetBatchDataTable(nTableId);
						rows = FindRows(batchDataTable, nRecNo);
					}
                }
				if (rows == null)
				{
					rows = FindRows(masterDataTable, nRecNo);
				}
				foreach (DataRow currRow in rows)
				{
					newDataTable.ImportRow(currRow);
				}
			}
			catch (Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				return SlpErrCode.InternalSoftError;
			}
			return SlpErrCode.OK;
		}


		/// <summary>
		/// Applies a DataTable of client edits to master according to each row's state. Added or
		/// Modified rows update the matching master row with CopyRowData or create a new one;
		/// Deleted rows delete the master row and cascade to the child tables. After the loop, the
		/// table is saved through UpdateChanges, the batch deletion table is saved if it changed,
		/// and the collected ESL records are exported once.
		/// </summary>
		public SlpErrCode Put(string sUserName, SlpBatch batch, DataTable updates)
		{
			EslSendData tmpEslSendData = null;
			List<EslSendData> tmpEslSendDataList = new List<EslSendData>();


            SlpErrCode status = SlpErrCode.OK;
			// only executed on master tables
			DataTable masterDataTable;
			bool bIsMasterTableModified = false;
			bool bIsBatchMode = (batch != null);
			// Set through ref by AddDeletion and RemoveDeletion when the batch deletion table
			// actually changed.
			bool bIsBatchTableDeletionModified = false;
            // Raised by DeleteChildRows. It decides whether the final UpdateChanges also writes
            // the child tables.
            bool bNeedsUpdate = false;
			try
			{
                masterDataTable = GetDataTable();
				// The lock is held for the whole loop and the save, so another locked writer
				// cannot interleave with half-applied updates.
				lock (m_slpDb) {
					DataTable batchMasterTable = null;
					// In batch mode, the batch's master copy of this table supplies the baseline
					// row for detail logging of additions.
					if (batch != null) {
						SlpDbServerTable batchMasterServerTable = batch.m_MasterDb.GetServerTable(m_sName);
						if (batchMasterServerTable != null)
							batchMasterTable = batchMasterServerTable.GetDataTable();
					}
				
					// loop process updates
					foreach (DataRow update in updates.Rows)
					{
						tmpEslSendData = null;
						// The key field's type picks the branch: dbText keys are handled as
						// strings, and every other type as a number.
						SlpDbField indexField = m_clientTable.GetField(this.m_sIndexName);
						if (indexField.m_nType == dbType.dbText)
						{
							// A deleted row only exposes its Original version, so that version
							// supplies the key; other states read the default version.
							string sKeyValue = update[this.m_sIndexName,
								update.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Default].ToString();
							
							if (update.RowState == DataRowState.Modified || update.RowState == DataRowState.Added)
							{
								DataRow masterRow = this.FindRow(masterDataTable, sKeyValue);
								// OnModifyRow hears about the edit before the master row changes;
								// masterRow is null for an addition.
								m_clientTable.OnModifyRow(sUserName, bIsBatchMode, sKeyValue, update, masterRow);
                                if (masterRow != null)
								{
                                    if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogSummary)
                                    {
										this.m_clientTable.LogUpdate(SlpApp.theApp.m_EventLog, sUserName, sKeyValue);
                                    }
                                    if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogDetails)
                                    {
										this.m_clientTable.LogDetails(SlpApp.theApp.m_EventLog, masterRow, update);
                                    }

                                    CopyRowData(masterRow, update);
								}
								else if (sKeyValue.Length <= indexField.m_nSize)
								{
                                    if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogSummary)
                                    {
										this.m_clientTable.LogAddition(SlpApp.theApp.m_EventLog, sUserName, sKeyValue);
                                    }
                                    if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogDetails)
                                    {
                                        // For detail logging of an addition, the old values come
                                        // from the batch master row when one exists, and otherwise
                                        // from a fresh row filled with table defaults.
                                        DataRow masterTmpRow = null;
                                        if (!this.IsChildTable && batch != null)
                                        {
                                            masterTmpRow = batchMasterTable.Rows.Find(sKeyValue);
                                        }
                                        if (masterTmpRow == null)
                                        {
                                            masterTmpRow = masterDataTable.NewRow();
    										this.m_clientTable.SetDefaults(masterTmpRow, sKeyValue);
                                        }
										this.m_clientTable.LogDetails(SlpApp.theApp.m_EventLog, masterTmpRow, update);
                                    }

									// Reached only when the key fits the key field's size; e.g.
									// with m_nSize 10, an 11-character key adds no row, yet the
									// table still counts as modified below.
									masterRow = masterDataTable.NewRow();
									CopyRowData(masterRow, update);
									masterDataTable.Rows.Add(masterRow);
								}
								if (batch != null)
								{
									// detect entry must be deleted from batch deletions
									// even if row is not new on master
									batch.RemoveDeletion(m_clientTable.m_nTableIdx, sKeyValue, ref bIsBatchTableDeletionModified);
								}
								bIsMasterTableModified = true;
							}
							else if (update.RowState == DataRowState.Deleted)
							{
								// defence against update not being rejected
								update.RejectChanges();
                                // After RejectChanges, the client's row is no longer marked
                                // deleted and its values can be read for the hooks and logs.
                                m_clientTable.OnDeleteRow(sUserName, bIsBatchMode, sKeyValue);
                                if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogSummary)
                                {
									m_clientTable.LogDeletion(SlpApp.theApp.m_EventLog, sUserName, sKeyValue);
                                }

								DataRow masterRow = FindRow(masterDataTable, sKeyValue);
								if (masterRow != null) {
									masterRow.Delete();
									bIsMasterTableModified = true;

                                    // Child rows with the same key are marked deleted and
                                    // bNeedsUpdate is raised, which makes the later UpdateChanges
                                    // write the children too.
                                    foreach (SlpDbServerTable childTable in m_aChildTables)
									{
                                        childTable.DeleteChildRows(sKeyValue, ref bNeedsUpdate);
                                    }
								}
								// The deletion is recorded in the batch even when master had no
								// such row, so later merges hide the key.
								if (batch != null)
								{
									batch.AddDeletion(m_clientTable.m_nTableIdx,
										sKeyValue, ref bIsBatchTableDeletionModified);
								}
							}
						} else
						{
							tmpEslSendData = null;
							// numeric
							if (update.RowState == DataRowState.Modified || update.RowState == DataRowState.Added)
							{
								// ここで対象テーブルがPLUの場合は、ESL送信データを作成する
								long nRecNo = System.Convert.ToInt64(update[this.m_sIndexName]);
								DataRow masterRow = this.FindRow(masterDataTable, nRecNo);
                                // ESL records are built only for the PLUS table, and only when
                                // both the ESL license flag and the ESL connection setting are on.
                                if (SlpApp.theApp.m_bConnectToEslLicense && SlpUtils.GetSetting(SlpSettingId.EnableToConnectToThePricerEsl))
                                {
	                                if (this.m_sName.ToUpper() == "PLUS")
                                    {
										tmpEslSendData = new EslSendData();
										if (update.RowState == DataRowState.Added)
                                        {
											tmpEslSendData.OpType = Setup.DataOpType.Add;

										} else
                                        {
											tmpEslSendData.OpType = Setup.DataOpType.Update;
									    }

										tmpEslSendData.PluNo = (int)nRecNo;
										// Values are read by column position from the client row,
										// so the PLUS layout must keep those positions. The casts
										// need the exact boxed types (byte, Int32); otherwise they
										// throw into the outer handler and the call returns
										// DbUpdateError.
										tmpEslSendData.PosCode = update[92].ToString(); // PosCode
										tmpEslSendData.SaleMode = (byte)update[2];          // Sale Mode
										tmpEslSendData.FixPrice = (Int32)update[63];	// WeighingSellingPrice
										tmpEslSendData.UnitPrice = (Int32)update[62];		// CountingSellingPrice
										tmpEslSendData.Description = update[94].ToString(); // Description
										tmpEslSendData.EslDispPattern = (Int32)update[177]; // EslDispPattern
									}
                                }

								m_clientTable.OnModifyRow(sUserName, bIsBatchMode, nRecNo, update, masterRow);
								if (masterRow != null)
								{
                                    if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogSummary)
                                    {
										this.m_clientTable.LogUpdate(SlpApp.theApp.m_EventLog, sUserName,
											nRecNo.ToString());
                                    }
                                    if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogDetails)
                                    {
										this.m_clientTable.LogDetails(SlpApp.theApp.m_EventLog, masterRow, update);
                                    }

                                    CopyRowData(masterRow, update);
								}
								else if (m_clientTable.IsValidRecNo(nRecNo))
								{
                                    if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogSummary)
                                    {
										this.m_clientTable.LogAddition(SlpApp.theApp.m_EventLog, sUserName,
											nRecNo.ToString());
                                    }
                                    if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogDetails)
                                    {
                                        DataRow masterTmpRow = null;
                                        if (!this.IsChildTable && batch != null)
                                        {
                                            masterTmpRow = batchMasterTable.Rows.Find(nRecNo);
                                        }
                                        if (masterTmpRow == null)
                                        {
                                            masterTmpRow = masterDataTable.NewRow();
    										this.m_clientTable.SetDefaults(masterTmpRow, nRecNo);
                                        }
										this.m_clientTable.LogDetails(SlpApp.theApp.m_EventLog, masterTmpRow, update);
                                    }
									// New numeric rows are only added when IsValidRecNo accepts
									// the number. Otherwise no row is added, although the batch
									// deletion is still removed and the table still counts as
									// modified.
									masterRow = masterDataTable.NewRow();
									CopyRowData(masterRow, update);
									masterDataTable.Rows.Add(masterRow);
								}
								if (batch != null)
								{
									// detect entry must be deleted from batch deletions
									// even if row is not new on master
									batch.RemoveDeletion(m_clientTable.m_nTableIdx, (int)nRecNo, ref bIsBatchTableDeletionModified);
								}
								bIsMasterTableModified = true;
							}
							else if (update.RowState == DataRowState.Deleted)
							{
                                // defence against update not being rejected
                                update.RejectChanges();
								// ここで対象テーブルがPLUの場合は、ESL送信データを作成する
								long nRecNo = System.Convert.ToInt64(update[this.m_sIndexName]);
                                // A deletion record carries only the PLU number and the code read
                                // from column 92 of the restored row.
                                if (SlpApp.theApp.m_bConnectToEslLicense && SlpUtils.GetSetting(SlpSettingId.EnableToConnectToThePricerEsl))
                                {
                                    if (this.m_sName.ToUpper() == "PLUS")
                                    {
										tmpEslSendData = new EslSendData();
										tmpEslSendData.OpType = DataOpType.Delete;
										tmpEslSendData.PluNo = (int)nRecNo;
										tmpEslSendData.PosCode = update[92].ToString(); // PosCode

                                    }
                                }

								m_clientTable.OnDeleteRow(sUserName, bIsBatchMode, nRecNo);
                                if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogSummary)
                                {
									m_clientTable.LogDeletion(SlpApp.theApp.m_EventLog, sUserName,
										nRecNo.ToString());
                                }

                                DataRow masterRow = FindRow(masterDataTable, nRecNo);
                                if (masterRow != null)
								{
									masterRow.Delete();
									bIsMasterTableModified = true;
									
									// applies deletions to child tables
									foreach (object child in m_aChildTables)
									{
										((SlpDbServerTable)child).DeleteChildRows(nRecNo, ref bNeedsUpdate);
									}
								}
								if (batch != null)
								{
									batch.AddDeletion(m_clientTable.m_nTableIdx,
										(int)nRecNo, ref bIsBatchTableDeletionModified);
								}
							}

							// ESL送信データがあれば、ESL送信リストに登録する
							if (tmpEslSendData != null)
                            {
								tmpEslSendDataList.Add(tmpEslSendData);
                            }

						}
					}
				
					// OnModifyEnd runs once per call, after every row has been applied and before
					// saving.
					if (bIsMasterTableModified)
					{
						m_clientTable.OnModifyEnd(sUserName);
						// bNeedsUpdate is only raised by child deletions, so a call with only
						// additions or updates saves this table alone.
						UpdateChanges(bNeedsUpdate); // update all tables if any table deleted an external row
						
						if (batch != null)
							batch.m_bIsModified = true;
					}
					// When batch deletions changed, server table 0 of the batch database is saved
					// separately from the master.
					if (bIsBatchTableDeletionModified)
					{
						batch.m_BatchDb.GetServerTable(0).UpdateChanges();
						batch.m_bIsModified = true;
					}

					// ESL送信データを送信する
					if (tmpEslSendDataList.Count > 0)
                    {
						// The exporter is built for this database's definition id, and all
						// collected ESL records go out in a single call.
						SlpPricerESL sendEslObj = new SlpPricerESL(this.m_slpDb.m_dbDef.m_nId);
						sendEslObj.ExportFile(tmpEslSendDataList);
					}

				}
														
			}
			catch(Exception e) {
				SlpApp.theApp.m_EventLog.LogException(e);
				status = SlpErrCode.DbUpdateError;
			}
			return status;
		}

		/// <summary>
		/// Numeric-key Put for tables keyed on three columns, where the second and third key values
		/// come from the caller rather than from the rows. Each added or modified row is matched on
		/// its index value plus the fixed sSecIndexName = nSecRecNo and sThirdRecName =
		/// nThirdRecNo. Logging, batch and ESL steps follow the first Put.
		/// </summary>
		public SlpErrCode Put(string sUserName, SlpBatch batch, DataTable updates,
			string sSecIndexName, long nSecRecNo, string sThirdRecName, long nThirdRecNo)
		{
            EslSendData tmpEslSendData = null;
            List<EslSendData> tmpEslSendDataList = new List<EslSendData>();


            SlpErrCode status = SlpErrCode.OK;
			// only executed on master tables
			DataTable masterDataTable;
			bool bIsMasterTableModified = false;
			bool bIsBatchMode = (batch != null);
			bool bIsBatchTableDeletionModified = false;
            bool bNeedsUpdate = false;
			try
			{
				masterDataTable = GetDataTable();
				lock (m_slpDb) {
					DataTable batchMasterTable = null;
					if (batch != null) {
						SlpDbServerTable batchMasterServerTable = batch.m_MasterDb.GetServerTable(m_sName);
						if (batchMasterServerTable != null)
							batchMasterTable = batchMasterServerTable.GetDataTable();
					}
					// loop process updates
					foreach (DataRow update in updates.Rows)
					{
						tmpEslSendData = null;

						if (update.RowState == DataRowState.Modified || update.RowState == DataRowState.Added)
						{
							long nRecNo = System.Convert.ToInt64(update[this.m_sIndexName]);
							DataRow masterRow = this.FindRow(masterDataTable, nRecNo, sSecIndexName, nSecRecNo, sThirdRecName, nThirdRecNo);

                            if (SlpApp.theApp.m_bConnectToEslLicense && SlpUtils.GetSetting(SlpSettingId.EnableToConnectToThePricerEsl))
                            {
                                if (this.m_sName.ToUpper() == "PLUS")
                                {
                                    tmpEslSendData = new EslSendData();
                                    if (update.RowState == DataRowState.Added)
                                    {
                                        tmpEslSendData.OpType = Setup.DataOpType.Add;

                                    }
                                    else
                                    {
                                        tmpEslSendData.OpType = Setup.DataOpType.Update;
                                    }

                                    tmpEslSendData.PluNo = (int)nRecNo;
                                    tmpEslSendData.PosCode = update[92].ToString(); // PosCode
                                    tmpEslSendData.SaleMode = (byte)update[2];          // Sale Mode
                                    tmpEslSendData.FixPrice = (Int32)update[63];    // WeighingSellingPrice
                                    tmpEslSendData.UnitPrice = (Int32)update[62];       // CountingSellingPrice
                                    tmpEslSendData.Description = update[94].ToString(); // Description
                                    tmpEslSendData.EslDispPattern = (Int32)update[177]; // EslDispPattern
                                }
                            }




                            m_clientTable.OnModifyRow(sUserName, bIsBatchMode, nRecNo, update, masterRow);
							if (masterRow != null)
							{
								if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogSummary)
								{
									this.m_clientTable.LogUpdate(SlpApp.theApp.m_EventLog, sUserName,
                                        nRecNo.ToString());
                                }
                                if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogDetails)
								{
									this.m_clientTable.LogDetails(SlpApp.theApp.m_EventLog, masterRow, update);
								}

								CopyRowData(masterRow, update);
							}
							else if (m_clientTable.IsValidRecNo(nRecNo))
							{
								if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogSummary)
								{
									this.m_clientTable.LogAddition(SlpApp.theApp.m_EventLog, sUserName,
										nRecNo.ToString());
                                }
                                if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogDetails)
                                {
                                    DataRow masterTmpRow = null;
                                    if (!this.IsChildTable && batch != null)
                                    {
                                        masterTmpRow = batchMasterTable.Rows.Find(nRecNo);
                                    }
                                    if (masterTmpRow == null)
                                    {
                                        masterTmpRow = masterDataTable.NewRow();
    									this.m_clientTable.SetDefaults(masterTmpRow, nRecNo);
                                    }
									this.m_clientTable.LogDetails(SlpApp.theApp.m_EventLog, masterTmpRow, update);
								}

								masterRow = masterDataTable.NewRow();
								CopyRowData(masterRow, update);
								masterDataTable.Rows.Add(masterRow);
							}
							if (batch != null)
							{
								// detect entry must be deleted from batch deletions
								// even if row is not new on master
								batch.RemoveDeletion(m_clientTable.m_nTableIdx,
									(int)nRecNo, ref bIsBatchTableDeletionModified);
							}
							bIsMasterTableModified = true;
						}
						else if (update.RowState == DataRowState.Deleted)
						{
							// defence against update not being rejected
							update.RejectChanges();
							long nRecNo = System.Convert.ToInt64(update[this.m_sIndexName]);
                            if (SlpApp.theApp.m_bConnectToEslLicense && SlpUtils.GetSetting(SlpSettingId.EnableToConnectToThePricerEsl))
                            {
                                if (this.m_sName.ToUpper() == "PLUS")
                                {
                                    tmpEslSendData = new EslSendData();
                                    tmpEslSendData.OpType = DataOpType.Delete;
                                    tmpEslSendData.PluNo = (int)nRecNo;
                                    tmpEslSendData.PosCode = update[92].ToString(); // PosCode

                                }
                            }

                            m_clientTable.OnDeleteRow(sUserName, bIsBatchMode, nRecNo);
                            if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogSummary)
                            {
								m_clientTable.LogDeletion(SlpApp.theApp.m_EventLog, sUserName,
									nRecNo.ToString());
                            }

                            DataRow masterRow = FindRow(masterDataTable, nRecNo);
							if (masterRow != null) {
								masterRow.Delete();
								bIsMasterTableModified = true;
								
								// applies deletions to child tables
								foreach (object child in m_aChildTables)
								{
									((SlpDbServerTable)child).DeleteChildRows(nRecNo, ref bNeedsUpdate);
								}
							}
							if (batch != null)
							{
								batch.AddDeletion(m_clientTable.m_nTableIdx, (int)nRecNo, ref bIsBatchTableDeletionModified);
							}
						}
                        // ESL送信データがあれば、ESL送信リストに登録する
                        if (tmpEslSendData != null)
                        {
                            tmpEslSendDataList.Add(tmpEslSendData);
                        }

                    }
					
					if (bIsMasterTableModified)
					{
						m_clientTable.OnModifyEnd(sUserName);
						UpdateChanges(bNeedsUpdate); // update all tables if any table deleted an external row
						
						if (batch != null)
							batch.m_bIsModified = true;
					}
					if (bIsBatchTableDeletionModified)
					{
						batch.m_BatchDb.GetServerTable(0).UpdateChanges();
						batch.m_bIsModified = true;
					}
					// ESL送信データを送信する
					if (tmpEslSendDataList.Count > 0)
                    {
                        SlpPricerESL sendEslObj = new SlpPricerESL(this.m_slpDb.m_dbDef.m_nId);
                        sendEslObj.ExportFile(tmpEslSendDataList);
                    }

                }
			}
			catch(Exception e) {
				SlpApp.theApp.m_EventLog.LogException(e);
				status = SlpErrCode.DbUpdateError;
			}
			return status;
		}
		
		/// <summary>
		/// Put for composite keys given by field id. The key is the index field alone, or, when
		/// bIsMultiKey is true and additional keys exist, the index field followed by each
		/// additional key field. Master rows are located with the field-id FindRow, and the key
		/// lists are passed whole to the client table's hooks and log calls.
		/// </summary>
		public SlpErrCode Put(string sUserName, SlpBatch batch, DataTable updates, bool bIsMultiKey)
		{
            EslSendData tmpEslSendData = null;
            List<EslSendData> tmpEslSendDataList = new List<EslSendData>();


            SlpErrCode status = SlpErrCode.OK;
			// only executed on master tables
			DataTable masterDataTable;
			bool bIsMasterTableModified = false;
			bool bIsBatchMode = (batch != null);
			bool bIsBatchTableDeletionModified = false;
            bool bNeedsUpdate = false;
			try
			{
				masterDataTable = GetDataTable();
				lock (m_slpDb) {
					DataTable batchMasterTable = null;
					if (batch != null) {
						SlpDbServerTable batchMasterServerTable = batch.m_MasterDb.GetServerTable(m_sName);
						if (batchMasterServerTable != null)
							batchMasterTable = batchMasterServerTable.GetDataTable();
					}
					// Scratch lists reused for every row; they are cleared at the top of each
					// iteration before being refilled.
					System.Collections.ArrayList keyValues = new System.Collections.ArrayList();
					System.Collections.ArrayList keyFieldIds = new System.Collections.ArrayList();
					SlpDbField field = null;
					// loop process updates
					foreach (DataRow update in updates.Rows)
					{
						tmpEslSendData = null;

						// Deleted rows are read through their Original version, since the default
						// version of a deleted row cannot be accessed.
						DataRowVersion keyVersion = update.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Default;
						keyValues.Clear();
						keyFieldIds.Clear();
						field = m_clientTable.GetField(this.m_sIndexName);
						keyFieldIds.Add(field.m_nFieldId);
						// update[field.m_nFieldId] reads by field id used as a column position, so
						// field ids must equal column ordinals in the update table.
						keyValues.Add(update[field.m_nFieldId, keyVersion]);
						if (bIsMultiKey && this.m_sAdditionalIndexNames != null)
						{
							foreach (string sIndexName in this.m_sAdditionalIndexNames)
							{
								field = m_clientTable.GetField(sIndexName);
								keyFieldIds.Add(field.m_nFieldId);
								keyValues.Add(update[field.m_nFieldId, keyVersion]);
							}
						}
						
						if (update.RowState == DataRowState.Modified || update.RowState == DataRowState.Added)
						{
							DataRow masterRow = this.FindRow(masterDataTable, keyFieldIds, keyValues);

                            if (SlpApp.theApp.m_bConnectToEslLicense && SlpUtils.GetSetting(SlpSettingId.EnableToConnectToThePricerEsl))
                            {
                                if (this.m_sName.ToUpper() == "PLUS")
                                {
                                    tmpEslSendData = new EslSendData();
                                    if (update.RowState == DataRowState.Added)
                                    {
                                        tmpEslSendData.OpType = Setup.DataOpType.Add;

                                    }
                                    else
                                    {
                                        tmpEslSendData.OpType = Setup.DataOpType.Update;
                                    }

                                    // The (int) unboxing needs the first key to be stored as Int32
                                    // in the list; a long or a string would throw.
                                    tmpEslSendData.PluNo = (int)keyValues[0];
                                    tmpEslSendData.PosCode = update[92].ToString(); // PosCode
                                    tmpEslSendData.SaleMode = (byte)update[2];          // Sale Mode
                                    tmpEslSendData.FixPrice = (Int32)update[63];    // WeighingSellingPrice
                                    tmpEslSendData.UnitPrice = (Int32)update[62];       // CountingSellingPrice
                                    tmpEslSendData.Description = update[94].ToString(); // Description
                                    tmpEslSendData.EslDispPattern = (Int32)update[177]; // EslDispPattern
                                }
                            }


                            m_clientTable.OnModifyRow(sUserName, bIsBatchMode, keyValues, update, masterRow);
							if (masterRow != null)
							{
								if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogSummary)
								{
									this.m_clientTable.LogUpdate(SlpApp.theApp.m_EventLog, sUserName, keyValues);
								}
								if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogDetails)
								{
									this.m_clientTable.LogDetails(SlpApp.theApp.m_EventLog, masterRow, update);
								}

								CopyRowData(masterRow, update);
							}
							else if (m_clientTable.GetField(this.m_sIndexName).m_nType == dbType.dbText || m_clientTable.IsValidRecNo((int)keyValues[0]))
							{
								if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogSummary)
								{
									this.m_clientTable.LogAddition(SlpApp.theApp.m_EventLog, sUserName, keyValues);
								}
								if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogDetails)
                                {
                                    DataRow masterTmpRow = null;
                                    if (!this.IsChildTable && batch != null)
                                    {
                                        masterTmpRow = batchMasterTable.Rows.Find(keyValues[0]);
                                    }
                                    if (masterTmpRow == null)
                                    {
                                        masterTmpRow = masterDataTable.NewRow();
    									this.m_clientTable.SetDefaults(masterTmpRow, keyValues[0]);
    									// After the defaults, every key field is written into the
    									// baseline row, so the detail log compares against a row
    									// carrying the full composite key.
    									for (int i = 0; i < keyFieldIds.Count; i++)
    									{
                                            this.m_clientTable.SetValue(masterTmpRow, (int) keyFieldIds[i], keyValues[i]);
    									}
                                    }
									this.m_clientTable.LogDetails(SlpApp.theApp.m_EventLog, masterTmpRow, update);
                                }
	
								// Reached when the key is text or when the numeric first key
								// passes IsValidRecNo; other keys add nothing here.
								DataRow newMasterRow = masterDataTable.NewRow();
								CopyRowData(newMasterRow, update);
								masterDataTable.Rows.Add(newMasterRow);                               
							}
                            if (batch != null)
							{
                                // Batch deletions are tracked by the first key value only: as text
                                // for text keys and as Int32 otherwise.
                                if (this.m_clientTable.GetField((int)keyFieldIds[0]).m_nType == dbType.dbText)
                                {
									// detect entry must be deleted from batch deletions
									// even if row is not new on master
									batch.RemoveDeletion(m_clientTable.m_nTableIdx, keyValues[0].ToString(), ref bIsBatchTableDeletionModified);
								}
								else {
									// detect entry must be deleted from batch deletions
									// even if row is not new on master
									batch.RemoveDeletion(m_clientTable.m_nTableIdx, 
										(int)keyValues[0], ref bIsBatchTableDeletionModified);
								}
                            }
							bIsMasterTableModified = true;
						}
						else if (update.RowState == DataRowState.Deleted)
						{
                            // defence against update not being rejected
                            update.RejectChanges();
                            if (SlpApp.theApp.m_bConnectToEslLicense && SlpUtils.GetSetting(SlpSettingId.EnableToConnectToThePricerEsl))
                            {
                                if (this.m_sName.ToUpper() == "PLUS")
                                {
                                    tmpEslSendData = new EslSendData();
                                    tmpEslSendData.OpType = DataOpType.Delete;
                                    tmpEslSendData.PluNo = (int)keyValues[0];
                                    tmpEslSendData.PosCode = update[92].ToString(); // PosCode

                                }
                            }

                            m_clientTable.OnDeleteRow(sUserName, bIsBatchMode, keyValues);
                            if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogSummary)
                            {
								m_clientTable.LogDeletion(SlpApp.theApp.m_EventLog, sUserName, keyValues);
                            }

                            DataRow masterRow = FindRow(masterDataTable, keyFieldIds, keyValues);
							if (masterRow != null) {
								masterRow.Delete();
								bIsMasterTableModified = true;
								
								// applies deletions to child tables
								foreach (object child in m_aChildTables)
								{
									((SlpDbServerTable)child).DeleteChildRows(keyFieldIds, keyValues, ref bNeedsUpdate);
								}
							}
							if (batch != null)
							{
                                // As with additions, only the first key value goes into the batch
                                // deletion table.
                                if (this.m_clientTable.GetField((int)keyFieldIds[0]).m_nType == dbType.dbText) {
									batch.AddDeletion(m_clientTable.m_nTableIdx, keyValues[0].ToString(), ref bIsBatchTableDeletionModified);
								}
								else {
									batch.AddDeletion(m_clientTable.m_nTableIdx, (int)keyValues[0], ref bIsBatchTableDeletionModified);
								}
							}
						}
                        // ESL送信データがあれば、ESL送信リストに登録する
                        if (tmpEslSendData != null)
                        {
                            tmpEslSendDataList.Add(tmpEslSendData);
                        }

                    }
					
					if (bIsMasterTableModified)
					{
						m_clientTable.OnModifyEnd(sUserName);
						UpdateChanges(bNeedsUpdate); // update all tables if any table deleted an external row
						
						if (batch != null)
							batch.m_bIsModified = true;
					}
					if (bIsBatchTableDeletionModified)
					{
						batch.m_BatchDb.GetServerTable(0).UpdateChanges();
						batch.m_bIsModified = true;
					}
					// ESL送信データを送信する
					if (tmpEslSendDataList.Count > 0)
                    {
                        SlpPricerESL sendEslObj = new SlpPricerESL(this.m_slpDb.m_dbDef.m_nId);
                        sendEslObj.ExportFile(tmpEslSendDataList);
                    }

                }
			}
			catch(Exception e) {
				SlpApp.theApp.m_EventLog.LogException(e);
				status = SlpErrCode.DbUpdateError;
			}
			return status;
		}

		/// <summary>
		/// Replaces every master child row of nRecNo with the supplied rows. All existing rows with
		/// that key are marked deleted first, then each Added, Modified or Unchanged update row
		/// carrying the same key is copied in as a new row. Rows in Deleted state are ignored, so a
		/// row is removed simply by leaving it out. No batch deletions are recorded.
		/// </summary>
		public SlpErrCode PutChildRows(string sUserName, SlpBatch batch, long nRecNo, DataTable updates)
		{
			SlpErrCode status = SlpErrCode.OK;
			// only executed on master tables
			DataTable masterDataTable;
			bool bIsMasterTableModified = false;

			try {
				masterDataTable = GetDataTable();
				
				// The summary log entry is written once for the parent number, before any row is
				// touched.
				if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogSummary)
                {
					this.m_clientTable.LogUpdate(SlpApp.theApp.m_EventLog, sUserName, nRecNo.ToString());
                }

                lock (m_slpDb)
				{
					// first remove all existing child rows
					foreach (DataRow childRow in FindRows(masterDataTable, nRecNo))
					{
						childRow.Delete();
						bIsMasterTableModified = true;
					}
				
					// loop process updates
					foreach (DataRow update in updates.Rows)
					{
						// Unchanged rows are included because the whole set is re-added after the
						// delete above.
						if (update.RowState == DataRowState.Modified ||
							update.RowState == DataRowState.Added ||
							update.RowState == DataRowState.Unchanged)
						{
							// needs to be same record
							if (Convert.ToInt64(update[this.m_sIndexName]) == nRecNo)
							{
								m_clientTable.OnModifyRow(sUserName, batch != null, nRecNo, update, (DataRow) null);

								DataRow masterRow;
								masterRow = masterDataTable.NewRow();
								CopyRowData(masterRow, update);
								masterDataTable.Rows.Add(masterRow);
							}
							// Set for every row in these states, including rows skipped because
							// their key differs, so UpdateChanges runs whenever such rows exist.
							bIsMasterTableModified = true;
						}
					}
					if (bIsMasterTableModified) {
						m_clientTable.OnModifyEnd(sUserName);
						// Saves this table only; the parent and its other children are not written
						// here.
						UpdateChanges();
						
						if (batch != null)
							batch.m_bIsModified = true;
					}
				}
			}
			catch(Exception e) {
                SlpApp.theApp.m_EventLog.LogException(e);
                status = SlpErrCode.DbUpdateError;
			}
			
			return status;
		}
				
		/// <summary>
		/// Put for tables keyed on the index plus one numeric secondary column read from each row.
		/// Added or modified rows are matched on both values and then copied or created as in the
		/// first Put. Rows in Deleted state are not handled by this overload, so bNeedsUpdate stays
		/// false and only this table is saved.
		/// </summary>
		public SlpErrCode Put(string sUserName, SlpBatch batch, DataTable updates, string sSecIndexName)
		{
            EslSendData tmpEslSendData = null;
            List<EslSendData> tmpEslSendDataList = new List<EslSendData>();


            SlpErrCode status = SlpErrCode.OK;
			// only executed on master tables
			DataTable masterDataTable;
			bool bIsMasterTableModified = false;
			bool bIsBatchMode = (batch != null);
			bool bIsBatchTableDeletionModified = false;
            bool bNeedsUpdate = false;
			try
			{
                masterDataTable = GetDataTable();
				lock (m_slpDb) {
					DataTable batchMasterTable = null;
					if (batch != null) {
						SlpDbServerTable batchMasterServerTable = batch.m_MasterDb.GetServerTable(m_sName);
						if (batchMasterServerTable != null)
							batchMasterTable = batchMasterServerTable.GetDataTable();
					}
					// loop process updates
                    foreach (DataRow update in updates.Rows)
                    {
                        tmpEslSendData = null;

                        if (update.RowState == DataRowState.Modified || update.RowState == DataRowState.Added)
						{
							long nRecNo = System.Convert.ToInt64(update[this.m_sIndexName]);
							long nSecRec = System.Convert.ToInt64(update[sSecIndexName]);
							DataRow masterRow = this.FindRow(masterDataTable, nRecNo, sSecIndexName, nSecRec);

                            if (SlpApp.theApp.m_bConnectToEslLicense && SlpUtils.GetSetting(SlpSettingId.EnableToConnectToThePricerEsl))
                            {
                                if (this.m_sName.ToUpper() == "PLUS")
                                {
                                    tmpEslSendData = new EslSendData();
                                    if (update.RowState == DataRowState.Added)
                                    {
                                        tmpEslSendData.OpType = Setup.DataOpType.Add;

                                    }
                                    else
                                    {
                                        tmpEslSendData.OpType = Setup.DataOpType.Update;
                                    }

                                    tmpEslSendData.PluNo = (int)nRecNo;
                                    tmpEslSendData.PosCode = update[92].ToString(); // PosCode
                                    tmpEslSendData.SaleMode = (byte)update[2];          // Sale Mode
                                    tmpEslSendData.FixPrice = (Int32)update[63];    // WeighingSellingPrice
                                    tmpEslSendData.UnitPrice = (Int32)update[62];       // CountingSellingPrice
                                    tmpEslSendData.Description = update[94].ToString(); // Description
                                    tmpEslSendData.EslDispPattern = (Int32)update[177]; // EslDispPattern
                                }
                            }


                            m_clientTable.OnModifyRow(sUserName, bIsBatchMode, nRecNo, update, masterRow);
							if (masterRow != null)
							{
                                if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogSummary)
                                {
									this.m_clientTable.LogUpdate(SlpApp.theApp.m_EventLog, sUserName, nRecNo.ToString());
                                }
                                if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogDetails)
                                {
									this.m_clientTable.LogDetails(SlpApp.theApp.m_EventLog, masterRow, update);
								}

								CopyRowData(masterRow, update);
							}
							else if (m_clientTable.IsValidRecNo(nRecNo))
							{
                                if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogSummary)
                                {
									this.m_clientTable.LogAddition(SlpApp.theApp.m_EventLog, sUserName, nRecNo.ToString());
                                }
                                if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogDetails)
                                {
                                    DataRow masterTmpRow = null;
                                    if (!this.IsChildTable && batch != null)
                                    {
                                        masterTmpRow = batchMasterTable.Rows.Find(nRecNo);
                                    }
                                    if (masterTmpRow == null)
                                    {
                                        masterTmpRow = masterDataTable.NewRow();
    									this.m_clientTable.SetDefaults(masterTmpRow, nRecNo);
                                    }
									this.m_clientTable.LogDetails(SlpApp.theApp.m_EventLog, masterTmpRow, update);
                                }

                                masterRow = masterDataTable.NewRow();
								CopyRowData(masterRow, update);
								masterDataTable.Rows.Add(masterRow);
							}
							if (batch != null)
							{
								// detect entry must be deleted from batch deletions
								// even if row is not new on master
								batch.RemoveDeletion(m_clientTable.m_nTableIdx,	(int)nRecNo, ref bIsBatchTableDeletionModified);
							}
							bIsMasterTableModified = true;
						}
                        // ESL送信データがあれば、ESL送信リストに登録する
                        if (tmpEslSendData != null)
                        {
                            tmpEslSendDataList.Add(tmpEslSendData);
                        }

                    }
					
					if (bIsMasterTableModified)
                    {
                        m_clientTable.OnModifyEnd(sUserName);
                        UpdateChanges(bNeedsUpdate); // update all tables if any table deleted an external row
						
						if (batch != null)
							batch.m_bIsModified = true;
					}
					if (bIsBatchTableDeletionModified)
					{
						batch.m_BatchDb.GetServerTable(0).UpdateChanges();
						batch.m_bIsModified = true;
					}
                    // ESL送信データを送信する
                    if (tmpEslSendDataList.Count > 0)
                    {
                        SlpPricerESL sendEslObj = new SlpPricerESL(this.m_slpDb.m_dbDef.m_nId);
                        sendEslObj.ExportFile(tmpEslSendDataList);
                    }

                }
			}
			catch(Exception e) {
				SlpApp.theApp.m_EventLog.LogException(e);
				status = SlpErrCode.DbUpdateError;
			}
			return status;
		}

		/// <summary>
		/// Deletes every row of the table and of each child table. Rows are first marked deleted in
		/// memory, running OnDeleteRow and cascading child deletes per row. 'Delete From'
		/// statements then clear the table and its children on whichever of the Jet and SQL
		/// connections exist, and the whole DataSet accepts its changes. With a batch, numeric keys
		/// are recorded as batch deletions afterwards, and the summary log gets the lowest and
		/// highest key.
		/// </summary>
		public SlpErrCode DeleteAll(string sUserName, SlpBatch batch)
		{
            EslSendData tmpEslSendData = null;
            List<EslSendData> tmpEslSendDataList = new List<EslSendData>();


            SlpErrCode status = SlpErrCode.OK;
			bool bIsBatchMode = (batch != null);
			bool bIsStringKey = false;
			String sKeyVal = string.Empty;
            List<String> aKeyValues = new List<String>();
            bool bNeedsUpdate = false;

            try {
				DataTable masterDataTable = GetDataTable();
				if (masterDataTable.Rows.Count > 0)
				{
					lock(m_slpDb) {
						foreach (DataRow row in masterDataTable.Rows)
						{
							// Keys are collected as text for the batch and log steps, which run
							// after the lock is released.
							aKeyValues.Add(row[this.m_sIndexName].ToString());

							tmpEslSendData = null;
							// The key column's runtime type picks the branch. String keys get no
							// ESL records and are never added as batch deletions.
							if (masterDataTable.Columns[this.m_sIndexName].DataType == typeof(System.String))
							{
								bIsStringKey = true;
								sKeyVal = row[this.m_sIndexName].ToString();
								m_clientTable.OnDeleteRow(sUserName, bIsBatchMode, sKeyVal);
								
								row.Delete();
								foreach (Object child in m_aChildTables)
								{
									((SlpDbServerTable)child).DeleteChildRows(sKeyVal, ref bNeedsUpdate);
								}

							}
							else
							{
                                long nRecNo = System.Convert.ToInt64(row[this.m_sIndexName]);

                                if (SlpApp.theApp.m_bConnectToEslLicense && SlpUtils.GetSetting(SlpSettingId.EnableToConnectToThePricerEsl))
                                {
                                    if (this.m_sName.ToUpper() == "PLUS")
                                    {
                                        tmpEslSendData = new EslSendData();
                                        tmpEslSendData.OpType = DataOpType.Delete;
                                        tmpEslSendData.PluNo = (int)nRecNo;
                                        tmpEslSendData.PosCode = row[92].ToString(); // PosCode

                                        tmpEslSendDataList.Add(tmpEslSendData);
                                    }
                                }

                                m_clientTable.OnDeleteRow(sUserName, bIsBatchMode, nRecNo);
								
								row.Delete();
								// applies deletions to child tables
								foreach (Object child in m_aChildTables)
								{
									((SlpDbServerTable)child).DeleteChildRows((int)nRecNo, ref bNeedsUpdate);
								}
							}
						}
						
						m_clientTable.OnModifyEnd(sUserName);
						
						string sCmd = string.Format("Delete From {0}", m_sName);
						// Each connection is opened and closed here directly, not through the
						// OpenConnection and CloseConnection calls that UpdateChanges uses.
						if (m_slpDb.m_connJet != null)
						{
							m_slpDb.m_connJet.Open();
							OleDbCommand cmdJet = new OleDbCommand(sCmd, m_slpDb.m_connJet);
							cmdJet.ExecuteNonQuery();
							foreach (SlpDbServerTable childTable in m_aChildTables)
							{
								sCmd = string.Format("Delete From {0}", childTable.m_sName);
								cmdJet = new OleDbCommand(sCmd, m_slpDb.m_connJet);
								cmdJet.ExecuteNonQuery();
							}
							m_slpDb.m_connJet.Close();
						}
						if (m_slpDb.m_connSql != null)
						{
							m_slpDb.m_connSql.Open();
							SqlCommand cmdSql = new SqlCommand(sCmd, m_slpDb.m_connSql);
							cmdSql.ExecuteNonQuery();
							foreach (SlpDbServerTable childTable in m_aChildTables)
							{
								sCmd = string.Format("Delete From {0}", childTable.m_sName);
								cmdSql = new SqlCommand(sCmd, m_slpDb.m_connSql);
								cmdSql.ExecuteNonQuery();
							}
							m_slpDb.m_connSql.Close();
						}
						SlpApp.theApp.theSetup.m_dbSettings.SetNeedsCompact(m_slpDb.m_dbDef, true);
						// DataSet.AcceptChanges commits pending changes in every table of the
						// DataSet. This removes the rows just marked deleted here and in the child
						// tables without passing them through an adapter, and it also commits any
						// pending edits in unrelated tables.
						m_slpDb.m_dataSet.AcceptChanges();
						
						if (batch != null)
							batch.m_bIsModified = true;

                        // ESL送信データを送信する
                        if (tmpEslSendDataList.Count > 0)
                        {
                            SlpPricerESL sendEslObj = new SlpPricerESL(this.m_slpDb.m_dbDef.m_nId);
                            sendEslObj.ExportFile(tmpEslSendDataList);
                        }

                    }
                }
                // Sorted as strings, so the first and last entries used for the summary log are
                // the lowest and highest in text order.
                aKeyValues.Sort();
				if (bIsBatchMode == true)
				{
					if (!bIsStringKey)
					{
						bool bIsBatchTableDeletionModified = false;
						if (batch.GetDeletionsDataTable() != null)
						{
							foreach (string sKey in aKeyValues)
							{
								batch.AddDeletion(m_clientTable.m_nTableIdx,
									Convert.ToInt32(sKey), ref bIsBatchTableDeletionModified);
							}
							if (bIsBatchTableDeletionModified)
							{
								batch.m_BatchDb.GetServerTable(0).
									UpdateChanges();
								batch.m_bIsModified = true;
							}
						}
					}
				}
				
				if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogSummary)
				{
					if (aKeyValues.Count > 0)
						m_clientTable.LogDeletion(SlpApp.theApp.m_EventLog, sUserName,
							aKeyValues[0], aKeyValues[aKeyValues.Count - 1]);
				}
			}
			catch(Exception e) {
				SlpApp.theApp.m_EventLog.LogException(e);
				status = SlpErrCode.DbUpdateError;
			}
			return status;
		}
		#endregion
		#region delete a range of records
		/// <summary>
		/// Deletes master rows whose key lies in nStartRecNo..nEndRecNo, cascading to the child
		/// tables in memory, then removes the same range from this table and its children with
		/// DELETE statements on each open connection. With a batch, a deletion is recorded for
		/// every number in the range; e.g. 100 to 105 records six entries whether or not rows exist
		/// for all of them.
		/// </summary>
		public SlpErrCode Delete(string sUserName, SlpBatch batch, long nStartRecNo, long nEndRecNo)
		{
            EslSendData tmpEslSendData = null;
            List<EslSendData> tmpEslSendDataList = new List<EslSendData>();


            SlpErrCode status = SlpErrCode.OK;
			bool bIsBatchMode = (batch != null);
			bool bIsBatchTableDeletionModified = false;
            bool bNeedsUpdate = false;

            try {
				DataTable masterDataTable = GetDataTable();
				// An empty range skips the in-memory and SQL deletes entirely, but the batch and
				// log steps below still run.
				DataRow[] rows = FindRows(masterDataTable, nStartRecNo, nEndRecNo);
				
				if (rows.Length != 0)
				{
					lock(m_slpDb) {
						foreach (DataRow row in rows)
						{
							tmpEslSendData = null;
							long nRecNo = System.Convert.ToInt64(row[this.m_sIndexName]);
                            if (SlpApp.theApp.m_bConnectToEslLicense && SlpUtils.GetSetting(SlpSettingId.EnableToConnectToThePricerEsl))
                            {
                                if (this.m_sName.ToUpper() == "PLUS")
                                {
                                    tmpEslSendData = new EslSendData();
                                    tmpEslSendData.OpType = DataOpType.Delete;
                                    tmpEslSendData.PluNo = (int)nRecNo;
                                    tmpEslSendData.PosCode = row[92].ToString(); // PosCode

                                    tmpEslSendDataList.Add(tmpEslSendData);
                                }
                            }


                            if (m_sName.ToUpper() == "PLUS")
                            {
                                SlpApp.theApp.m_EventLog.LogDebug(this.GetType().Name, string.Format("Delete PLU from DB. [RowState] = {0}. (PLU No. = {1})", row.RowState, nRecNo));
                            }
                            m_clientTable.OnDeleteRow(sUserName, bIsBatchMode, nRecNo);

							row.Delete();

                            if (m_sName.ToUpper() == "PLUS")
                            {
                                SlpApp.theApp.m_EventLog.LogDebug(this.GetType().Name, string.Format("PLU was deleted. (PLU No. = {0})", nRecNo));
                            }
                            // applies deletions to child tables
                            foreach (Object child in m_aChildTables)
							{
								((SlpDbServerTable)child).DeleteChildRows((int)nRecNo, ref bNeedsUpdate);
							}
						}
						m_clientTable.OnModifyEnd(sUserName);
						
						string sCmd = null;
						// MinceTraceabilityData gets quoted bounds, matching the quoting FindRows
						// uses for that table.
						if (m_sName == "MinceTraceabilityData") {
							sCmd = "Delete From " + m_sName +
							" Where " + m_sIndexName + ">=" + "\'" + nStartRecNo.ToString() + "\'" +
							" And " + m_sIndexName + "<=" + "\'" + nEndRecNo.ToString() + "\'";
						} else {
							sCmd = "Delete From " + m_sName +
								" Where " + m_sIndexName + ">=" + nStartRecNo.ToString() +
								" And " + m_sIndexName + "<=" + nEndRecNo.ToString();
						}

						if (m_slpDb.m_connJet != null)
						{
							m_slpDb.m_connJet.Open();
							OleDbCommand cmdJet = new OleDbCommand(sCmd, m_slpDb.m_connJet);
							cmdJet.ExecuteNonQuery();
							foreach (SlpDbServerTable childTable in m_aChildTables)
							{
								sCmd = "Delete From " + childTable.m_sName +
									" Where " + childTable.m_sIndexName + ">=" + nStartRecNo.ToString() +
									" And " + m_sIndexName + "<=" + nEndRecNo.ToString();
								cmdJet = new OleDbCommand(sCmd, m_slpDb.m_connJet);
								cmdJet.ExecuteNonQuery();
							}
							m_slpDb.m_connJet.Close();
						}

						if (m_slpDb.m_connSql != null)
						{
							m_slpDb.m_connSql.Open();
							SqlCommand cmdSql = new SqlCommand(sCmd, m_slpDb.m_connSql);
							cmdSql.ExecuteNonQuery();
							foreach (SlpDbServerTable childTable in m_aChildTables)
							{
								sCmd = "Delete From " + childTable.m_sName +
									" Where " + childTable.m_sIndexName + ">=" + nStartRecNo.ToString() +
									" And " + m_sIndexName + "<=" + nEndRecNo.ToString();
								cmdSql = new SqlCommand(sCmd, m_slpDb.m_connSql);
								cmdSql.ExecuteNonQuery();
							}
							m_slpDb.m_connSql.Close();
						}
						SlpApp.theApp.theSetup.m_dbSettings.SetNeedsCompact(m_slpDb.m_dbDef, true);
						m_slpDb.m_dataSet.AcceptChanges();
						
						if (batch != null)
							batch.m_bIsModified = true;

                        // ESL送信データを送信する
                        if (tmpEslSendDataList.Count > 0)
                        {
                            SlpPricerESL sendEslObj = new SlpPricerESL(this.m_slpDb.m_dbDef.m_nId);
                            sendEslObj.ExportFile(tmpEslSendDataList);
                        }

                    }
				}
				if (bIsBatchMode == true)
				{
					if (!bIsBatchTableDeletionModified)
					{
						if (batch.GetDeletionsDataTable() != null)
						{
							// The loop covers every number in the range, so a wide range writes
							// one batch entry per number.
							for (long nRecNo = nStartRecNo; nRecNo <= nEndRecNo; nRecNo ++)
							{
								batch.AddDeletion(m_clientTable.m_nTableIdx,
									(int)nRecNo, ref bIsBatchTableDeletionModified);
							}
							if (bIsBatchTableDeletionModified)
							{
								batch.m_BatchDb.GetServerTable(0).
									UpdateChanges();
								batch.m_bIsModified = true;
							}
						}
					}
				}
				
				if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogSummary)
				{
					m_clientTable.LogDeletion(SlpApp.theApp.m_EventLog, sUserName, nStartRecNo.ToString(), nEndRecNo.ToString());
				}
			}
			catch(Exception e) {
				SlpApp.theApp.m_EventLog.LogException(e);
				status = SlpErrCode.DbUpdateError;
			}
			return status;
		}

		/// <summary>
		/// Deletes one master row found by nStartRecNo and sSelName = nSelRecNo, then issues a
		/// DELETE for the range nStartRecNo..nEndRecNo restricted to sSelName = nSelRecNo on each
		/// open connection. Child tables are not touched. The batch gets a deletion for every
		/// number in the range, and when the row is not found only the batch and log steps run.
		/// </summary>
		public SlpErrCode Delete(string sUserName, SlpBatch batch, long nStartRecNo, long nEndRecNo, long nSelRecNo, string sSelName)
		{
            EslSendData tmpEslSendData = null;
            List<EslSendData> tmpEslSendDataList = new List<EslSendData>();


            SlpErrCode status = SlpErrCode.OK;
			bool bIsBatchMode = (batch != null);
			bool bIsBatchTableDeletionModified = false;

            try {
				DataTable masterDataTable = GetDataTable();
				DataRow row = FindRow(masterDataTable, nStartRecNo, sSelName, nSelRecNo);
				if (row != null)
				{
					lock(m_slpDb) {
						long nRecNo = System.Convert.ToInt64(row[this.m_sIndexName]);

                        if (SlpApp.theApp.m_bConnectToEslLicense && SlpUtils.GetSetting(SlpSettingId.EnableToConnectToThePricerEsl))
                        {
                            if (this.m_sName.ToUpper() == "PLUS")
                            {
                                tmpEslSendData = new EslSendData();
                                tmpEslSendData.OpType = DataOpType.Delete;
                                tmpEslSendData.PluNo = (int)nRecNo;
                                tmpEslSendData.PosCode = row[92].ToString(); // PosCode

                                tmpEslSendDataList.Add(tmpEslSendData);
                            }
                        }


                        m_clientTable.OnDeleteRow(sUserName, bIsBatchMode, nRecNo);

						row.Delete();
					}
					m_clientTable.OnModifyEnd(sUserName);
					
					
					string sCmd = "Delete From " + m_sName +
						" Where " + m_sIndexName + ">=" + nStartRecNo.ToString() +
						" And " + m_sIndexName + "<=" + nEndRecNo.ToString() +
						" And " + sSelName + "=" + nSelRecNo.ToString();
					
						if (m_slpDb.m_connJet != null)
						{
							m_slpDb.m_connJet.Open();
							OleDbCommand cmdJet = new OleDbCommand(sCmd, m_slpDb.m_connJet);
							cmdJet.ExecuteNonQuery();
							m_slpDb.m_connJet.Close();
						}
						
						if (m_slpDb.m_connSql != null)
						{
							m_slpDb.m_connSql.Open();
							SqlCommand cmdSql = new SqlCommand(sCmd, m_slpDb.m_connSql);
							cmdSql.ExecuteNonQuery();
							m_slpDb.m_connSql.Close();
						}
					SlpApp.theApp.theSetup.m_dbSettings.SetNeedsCompact(m_slpDb.m_dbDef, true);
					m_slpDb.m_dataSet.AcceptChanges();
					
					if (batch != null)
						batch.m_bIsModified = true;

                    // ESL送信データを送信する
                    if (tmpEslSendDataList.Count > 0)
                    {
                        SlpPricerESL sendEslObj = new SlpPricerESL(this.m_slpDb.m_dbDef.m_nId);
                        sendEslObj.ExportFile(tmpEslSendDataList);
                    }

                }
				if (bIsBatchMode == true)
				{
					if (!bIsBatchTableDeletionModified)
					{
						if (batch.GetDeletionsDataTable() != null)
						{
							for (long nRecNo = nStartRecNo; nRecNo <= nEndRecNo; nRecNo ++)
							{
								batch.AddDeletion(m_clientTable.m_nTableIdx,
									(int)nRecNo, ref bIsBatchTableDeletionModified);
							}
							if (bIsBatchTableDeletionModified)
							{
								batch.m_BatchDb.GetServerTable(0).
									UpdateChanges();
								batch.m_bIsModified = true;
							}
						}
					}
				}
				
				if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogSummary)
				{
					m_clientTable.LogDeletion(SlpApp.theApp.m_EventLog, sUserName, nStartRecNo.ToString(), nEndRecNo.ToString());
				}
			}
			catch(Exception e) {
				SlpApp.theApp.m_EventLog.LogException(e);
				status = SlpErrCode.DbUpdateError;
			}
			return status;
		}
		#endregion
		
		#region delete a single record
		/// <summary>
		/// Deletes the single row matching all three numeric keys, in memory and with one DELETE
		/// statement per open connection. The batch records a deletion for nRecNo alone.
		/// </summary>
		public SlpErrCode Delete(string sUserName, SlpBatch batch,
			long nRecNo, string sSecName, long nSecValue,
			string sThirdName, long nThirdValue)
		{
            EslSendData tmpEslSendData = null;
            List<EslSendData> tmpEslSendDataList = new List<EslSendData>();


            SlpErrCode status = SlpErrCode.OK;
			bool bIsBatchMode = (batch != null);

            try {
				DataTable masterDataTable = GetDataTable();
				
				DataRow row = FindRow(masterDataTable, nRecNo, sSecName, nSecValue, sThirdName, nThirdValue);
				if (row != null)
				{
					lock(m_slpDb) {

						if (SlpApp.theApp.m_bConnectToEslLicense && SlpUtils.GetSetting(SlpSettingId.EnableToConnectToThePricerEsl))
						{
							if (this.m_sName.ToUpper() == "PLUS")
							{
								tmpEslSendData = new EslSendData();
								tmpEslSendData.OpType = DataOpType.Delete;
								tmpEslSendData.PluNo = (int)nRecNo;
								tmpEslSendData.PosCode = row[92].ToString(); // PosCode

								tmpEslSendDataList.Add(tmpEslSendData);
							}
						}


						row.Delete();
					}

					m_clientTable.OnModifyEnd(sUserName);
					// The statement repeats the three equality conditions used to find the row, so
					// the store and memory lose the same record.
					string sCmd = "Delete From " + m_sName +
						" Where " + m_sIndexName + " = " + nRecNo.ToString() +
						" And " + sSecName + " = " + nSecValue.ToString() +
						" And " + sThirdName + "=" + nThirdValue.ToString();
						if (m_slpDb.m_connJet != null)
						{
							m_slpDb.m_connJet.Open();
							OleDbCommand cmdJet = new OleDbCommand(sCmd, m_slpDb.m_connJet);
							cmdJet.ExecuteNonQuery();
							m_slpDb.m_connJet.Close();
						}
						
						if (m_slpDb.m_connSql != null)
						{
							m_slpDb.m_connSql.Open();
							SqlCommand cmdSql = new SqlCommand(sCmd, m_slpDb.m_connSql);
							cmdSql.ExecuteNonQuery();
							m_slpDb.m_connSql.Close();
						}
					SlpApp.theApp.theSetup.m_dbSettings.SetNeedsCompact(m_slpDb.m_dbDef, true);
					m_slpDb.m_dataSet.AcceptChanges();
					
					if (batch != null)
						batch.m_bIsModified = true;

                    // ESL送信データを送信する
                    if (tmpEslSendDataList.Count > 0)
                    {
                        SlpPricerESL sendEslObj = new SlpPricerESL(this.m_slpDb.m_dbDef.m_nId);
                        sendEslObj.ExportFile(tmpEslSendDataList);
                    }

                }
				if (bIsBatchMode == true)
				{
					bool bIsBatchTableDeletionModified = false;
					if (batch.GetDeletionsDataTable() != null)
					{
						batch.AddDeletion(m_clientTable.m_nTableIdx, (int)nRecNo, ref bIsBatchTableDeletionModified);
						if (bIsBatchTableDeletionModified) {
							batch.m_BatchDb.GetServerTable(0).UpdateChanges();
							batch.m_bIsModified = true;
						}
					}
				}
				
				if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogSummary)
				{
					m_clientTable.LogDeletion(SlpApp.theApp.m_EventLog, sUserName, nRecNo.ToString(), nRecNo.ToString());
				}
			}
			catch(Exception e) {
				SlpApp.theApp.m_EventLog.LogException(e);
				status = SlpErrCode.DbUpdateError;
			}
			return status;
		}
		#endregion

		#region delete rows in transaction data 
		/// <summary>
		/// Deletes rows whose column 0 matches any value in _aDeleteCondition. Matches are found
		/// with FindRowNos and fetched by key. Each row is then deleted in memory and by a
		/// 'TransactionNo = n' DELETE on each open connection, with the DataSet accepted after each
		/// row. No batch deletions are recorded.
		/// </summary>
		public SlpErrCode DeleteSTran(string sUserName, SlpBatch batch, ArrayList _aDeleteCondition)
		{
            SlpErrCode status = SlpErrCode.OK;
			bool bIsBatchMode = (batch != null);

			try {
				DataTable masterDataTable = GetDataTable();

				ArrayList aRowNos = FindRowNos(masterDataTable, _aDeleteCondition);
				DataRow[] rows = FindRows(masterDataTable, aRowNos);

				if (rows.Length != 0)
				{
					foreach (DataRow row in rows)
					{
						long nRecNo;
						lock(m_slpDb) {
							nRecNo = System.Convert.ToInt64(row[this.m_sIndexName]);
							m_clientTable.OnDeleteRow(sUserName, bIsBatchMode, nRecNo);
							row.Delete();
						}
						// OnModifyEnd, the SQL delete and DataSet.AcceptChanges run once per
						// deleted row rather than once per call.
						m_clientTable.OnModifyEnd(sUserName);
						
						string sCmd = "Delete From " + m_sName + " Where " + " TransactionNo = " + nRecNo.ToString();
							if (m_slpDb.m_connJet != null)
							{
								m_slpDb.m_connJet.Open();
								OleDbCommand cmdJet = new OleDbCommand(sCmd, m_slpDb.m_connJet);
								cmdJet.ExecuteNonQuery();
								m_slpDb.m_connJet.Close();
							}
							
							if (m_slpDb.m_connSql != null)
							{
								m_slpDb.m_connSql.Open();
								SqlCommand cmdSql = new SqlCommand(sCmd, m_slpDb.m_connSql);
								cmdSql.ExecuteNonQuery();
								m_slpDb.m_connSql.Close();
							}
						SlpApp.theApp.theSetup.m_dbSettings.SetNeedsCompact(m_slpDb.m_dbDef, true);
						m_slpDb.m_dataSet.AcceptChanges();
					}
				}
			}
			catch(Exception e) {
				SlpApp.theApp.m_EventLog.LogException(e);
				status = SlpErrCode.DbUpdateError;
			}
			return status;
		}
		#endregion
		#region delete a single string keyed record
		/// <summary>
		/// Deletes the first row whose key text equals sKeyValue and cascades to the child tables
		/// in memory and in the store. Each child is cleared where its own index column equals the
		/// same key.
		/// </summary>
		public SlpErrCode Delete(string sUserName, SlpBatch batch, string sKeyValue)
		{
            SlpErrCode status = SlpErrCode.OK;
			bool bIsBatchMode = (batch != null);
			bool bNeedsUpdate = false;
			try {
				var row = GetDataTable().AsEnumerable().Where(x => x[this.m_sIndexName].ToString() == sKeyValue);
				if (row != null && row.Count() > 0)
				{
					lock(m_slpDb) {
						DataRow dataRow = row.ToList()[0];

						m_clientTable.OnDeleteRow(sUserName, bIsBatchMode, sKeyValue);
						
						dataRow.Delete();
						foreach (object child in m_aChildTables)
						{
							((SlpDbServerTable)child).DeleteChildRows(sKeyValue, ref bNeedsUpdate);
						}

						m_clientTable.OnModifyEnd(sUserName);
						string sFormat = "Delete From {0} Where {1} = '{2}'";
						// Single quotes are doubled for the SQL literal, e.g. A'B becomes 'A''B'.
						// The in-memory lookup above needs no escaping.
						string sSqlKeyValue = sKeyValue.Replace("'", "''");
						string sCmd = string.Format(sFormat, m_sName, m_sIndexName, sSqlKeyValue);
						if (m_slpDb.m_connJet != null)
						{
							m_slpDb.m_connJet.Open();
							OleDbCommand cmdJet = new OleDbCommand(sCmd, m_slpDb.m_connJet);
							cmdJet.ExecuteNonQuery();
							foreach (SlpDbServerTable childTable in m_aChildTables)
							{
								sCmd = string.Format(sFormat, childTable.m_sName, childTable.m_sIndexName, sSqlKeyValue);
								cmdJet = new OleDbCommand(sCmd, m_slpDb.m_connJet);
								cmdJet.ExecuteNonQuery();
							}
							m_slpDb.m_connJet.Close();
						}
						
						if (m_slpDb.m_connSql != null)
						{
							m_slpDb.m_connSql.Open();
							SqlCommand cmdSql = new SqlCommand(sCmd, m_slpDb.m_connSql);
							cmdSql.ExecuteNonQuery();
							foreach (SlpDbServerTable childTable in m_aChildTables)
							{
								sCmd = string.Format(sFormat, childTable.m_sName, childTable.m_sIndexName, sSqlKeyValue);
								cmdSql = new SqlCommand(sCmd, m_slpDb.m_connSql);
								cmdSql.ExecuteNonQuery();
							}
							m_slpDb.m_connSql.Close();
						}
						SlpApp.theApp.theSetup.m_dbSettings.SetNeedsCompact(m_slpDb.m_dbDef, true);
						m_slpDb.m_dataSet.AcceptChanges();
						
						if (batch != null)
							batch.m_bIsModified = true;
					}

                }
				// The text key is recorded as a batch deletion even when no master row matched.
				if (bIsBatchMode == true)
				{
					bool bIsBatchTableDeletionModified = false;
					if (batch.GetDeletionsDataTable() != null)
					{
						batch.AddDeletion(m_clientTable.m_nTableIdx, sKeyValue, ref bIsBatchTableDeletionModified);
						if (bIsBatchTableDeletionModified)
						{
							batch.m_BatchDb.GetServerTable(0).UpdateChanges();
							batch.m_bIsModified = true;
						}
					}
				}
				
				if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogSummary)
				{
					m_clientTable.LogDeletion(SlpApp.theApp.m_EventLog, sUserName,
						sKeyValue);
				}
			}
			catch(Exception e) {
				SlpApp.theApp.m_EventLog.LogException(e);
				status = SlpErrCode.DbUpdateError;
			}
			return status;
		}
		#endregion

		#region delete a multiple keyed record
		/// <summary>
		/// Deletes the row matching all key fields in aKeyFieldIds/aKeyValues. It cascades to the
		/// children in memory and with DELETE statements that use the same key conditions for the
		/// parent and every child.
		/// </summary>
		public SlpErrCode Delete(string sUserName, SlpBatch batch,
			ArrayList aKeyFieldIds, ArrayList aKeyValues)
		{
            SlpErrCode status = SlpErrCode.OK;
			bool bIsBatchMode = (batch != null);
            bool bNeedsUpdate = false;

            try {
				DataTable dataTable = GetDataTable();
				DataRow row = FindRow(dataTable, aKeyFieldIds, aKeyValues);
				
				if (row != null)
				{
					lock(m_slpDb) {
						m_clientTable.OnDeleteRow(sUserName, bIsBatchMode, aKeyFieldIds, aKeyValues);
						row.Delete();
						// applies deletions to child tables
						foreach (Object child in m_aChildTables)
						{
							((SlpDbServerTable)child).DeleteChildRows(aKeyFieldIds, aKeyValues, ref bNeedsUpdate);
						}
						m_clientTable.OnModifyEnd(sUserName);
						
						// sFormat keeps '{0}' for the table name and appends the already-filled
						// key conditions, so one template serves the parent and each child, e.g.
						// 'Delete From {0} Where <f0> = 12 and <f1> = 'AB''.
						string sFormat = "Delete From {0} Where ";
	                    SlpDbField field = null;
						for (int i = 0; i < aKeyFieldIds.Count; i++)
						{
							field = (SlpDbField) m_clientTable.m_aFields[(int)aKeyFieldIds[i]];
	                        if (i > 0)
	                        {
	                            sFormat += " and ";
	                        }
	                        if (field.m_nType == dbType.dbText || field.m_nType == dbType.dbLongBinary)
	                        {
	                            sFormat += string.Format("{0} = '{1}'", field.m_sName, Convert.ToString(aKeyValues[i]).Replace("'", "''"));
	                        } else
	                        {
	                            sFormat += string.Format("{0} = {1}", field.m_sName, aKeyValues[i]);
	                        }
	                    }
						string sCmd = string.Format(sFormat, m_sName);
						if (m_slpDb.m_connJet != null)
						{
							m_slpDb.m_connJet.Open();
							OleDbCommand cmdJet = new OleDbCommand(sCmd, m_slpDb.m_connJet);
							cmdJet.ExecuteNonQuery();
							foreach (SlpDbServerTable childTable in m_aChildTables)
							{
								sCmd = string.Format(sFormat, childTable.m_sName);
								cmdJet = new OleDbCommand(sCmd, m_slpDb.m_connJet);
								cmdJet.ExecuteNonQuery();
							}
							m_slpDb.m_connJet.Close();
						}
						
						if (m_slpDb.m_connSql != null)
						{
							m_slpDb.m_connSql.Open();
							SqlCommand cmdSql = new SqlCommand(sCmd, m_slpDb.m_connSql);
							cmdSql.ExecuteNonQuery();
							foreach (SlpDbServerTable childTable in m_aChildTables)
							{
								sCmd = string.Format(sFormat, childTable.m_sName);
								cmdSql = new SqlCommand(sCmd, m_slpDb.m_connSql);
								cmdSql.ExecuteNonQuery();
							}
							m_slpDb.m_connSql.Close();
						}
						SlpApp.theApp.theSetup.m_dbSettings.SetNeedsCompact(m_slpDb.m_dbDef, true);
						m_slpDb.m_dataSet.AcceptChanges();
						
						if (batch != null)
							batch.m_bIsModified = true;
					}
				}
				if (bIsBatchMode == true)
				{
					bool bIsBatchTableDeletionModified = false;
					if (batch.GetDeletionsDataTable() != null)
					{
						// Only the first key value goes into the batch, as text.
						batch.AddDeletion(m_clientTable.m_nTableIdx, aKeyValues[0].ToString(), ref bIsBatchTableDeletionModified);
						if (bIsBatchTableDeletionModified)
						{
							batch.m_BatchDb.GetServerTable(0).UpdateChanges();
							batch.m_bIsModified = true;
						}
					}
				}
				
				if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogSummary)
				{
					m_clientTable.LogDeletion(SlpApp.theApp.m_EventLog, sUserName,
						aKeyValues[0].ToString());
				}
			}
			catch(Exception e) {
				SlpApp.theApp.m_EventLog.LogException(e);
				status = SlpErrCode.DbUpdateError;
			}
			return status;
		}
		#endregion
		
		/// <summary>
		/// Dispatches on the runtime type: strings use the quoted filter, and everything else is
		/// converted to Int64 and uses the numeric range lookup.
		/// </summary>
		public SlpErrCode DeleteChildRows(object oKeyValue, ref bool bNeedsUpdate)
		{
			if (oKeyValue.GetType() == typeof(System.String)) {
				return DeleteChildRows(oKeyValue.ToString(), ref bNeedsUpdate);
			}
			return DeleteChildRows(Convert.ToInt64(oKeyValue), ref bNeedsUpdate);
		}
		#region delete child records
		/// <summary>
		/// Marks every row of this child table whose index column equals sKeyValue as deleted and
		/// raises bNeedsUpdate. Nothing is written to the store here; the caller's UpdateChanges
		/// does that.
		/// </summary>
		public SlpErrCode DeleteChildRows(string sKeyValue, ref bool bNeedsUpdate)
		{
            SlpErrCode status = SlpErrCode.OK;

			try {
				DataTable dataTable = GetDataTable();
				// The key is placed inside single quotes in a Select expression, so the column is
				// compared against a string literal.
				DataRow[] rows = dataTable.Select(
					$"{m_sIndexName}='{sKeyValue}'");
				if (rows.Length != 0)
				{
					foreach (DataRow childRow in rows)
					{
						childRow.Delete();
						bNeedsUpdate = true;						
					}
				}
			}
			catch(Exception e) {
				SlpApp.theApp.m_EventLog.LogException(e);
				status = SlpErrCode.DbUpdateError;
			}
			return status;
		}
		
		/// <summary>
		/// Remove rows of child table which has this keyValue.
		/// </summary>
		/// <param name="aKeyFieldIds"></param>
		/// <param name="aKeyValues"></param>
		/// <param name="bNeedsUpdate"></param>
		/// <returns></returns>
		public SlpErrCode DeleteChildRows(ArrayList aKeyFieldIds, ArrayList aKeyValues,
			ref bool bNeedsUpdate)
		{
            // Applies the caller's field ids to this table's own field list, so the ids must name
            // the same key columns in parent and child.
            SlpErrCode status = SlpErrCode.OK;

			try {
				DataTable dataTable = GetDataTable();
				DataRow[] rows = FindRows(dataTable, aKeyFieldIds, aKeyValues);
				if (rows.Length != 0)
				{
					foreach (DataRow childRow in rows)
					{
						childRow.Delete();
						bNeedsUpdate = true;
					}
				}
			}
			catch(Exception e) {
				SlpApp.theApp.m_EventLog.LogException(e);
				status = SlpErrCode.DbUpdateError;
			}
			return status;
		}
		
		public SlpErrCode DeleteChildRows(long nRecNo, ref bool bNeedsUpdate)
		{
            SlpErrCode status = SlpErrCode.OK;

			try {
				DataTable dataTable = GetDataTable();
				// A single-key match done as a range with equal bounds, so the quoting rule
				// FindRows has for MinceTraceabilityData applies here too.
				DataRow[] rows = FindRows(dataTable, nRecNo, nRecNo);
				if (rows.Length != 0)
				{
					foreach (DataRow childRow in rows)
					{
						childRow.Delete();
						bNeedsUpdate = true;
					}
				}
			}
			catch(Exception e) {
				SlpApp.theApp.m_EventLog.LogException(e);
				status = SlpErrCode.DbUpdateError;
			}
			return status;
		}
		
		/// <summary>
		/// Marks the rows matching any DataTable.Select expression as deleted; the caller must save
		/// them afterwards.
		/// </summary>
		public SlpErrCode DeleteSelectedRows(string sSelect, ref bool bNeedsUpdate)
		{
            SlpErrCode status = SlpErrCode.OK;

			try {
				DataTable dataTable = GetDataTable();
				DataRow[] rows = dataTable.Select(sSelect);
				if (rows.Length != 0)
				{
					foreach (DataRow childRow in rows)
					{
						childRow.Delete();
						bNeedsUpdate = true;
					}
				}
			}
			catch(Exception e) {
				SlpApp.theApp.m_EventLog.LogException(e);
				status = SlpErrCode.DbUpdateError;
			}
			return status;
		}
		#endregion
		
		#region purge batch database
		/// <summary>
		/// Marks every row deleted and saves this table through UpdateChanges; child tables are not
		/// written.
		/// </summary>
		public SlpErrCode Purge()
		{
            SlpErrCode status = SlpErrCode.OK;
			try {
				foreach(DataRow row in GetDataTable().Rows)
				{
					row.Delete();
				}
				UpdateChanges();
			}
			catch(Exception e) {
				SlpApp.theApp.m_EventLog.LogException(e);
				status = SlpErrCode.DbUpdateError;
			}
			return status;
		}
		#endregion

		#region GetAllRecords - group of functions to retrieve multiple arrays as variants

		/// <summary>
		/// Returns the table, or the batch-merged view from Get, as a list of rows, each row a list
		/// of values for the requested fields in request order. A null aRecordFieldIds selects
		/// every field, and ids outside 0..field count-1 are dropped silently. Deleted rows are
		/// skipped. Values are read through m_nColumnIdx, so InitDbFields must have run.
		/// </summary>
		public SlpErrCode GetAllRecords(SlpUser user, SlpBatch batch, ArrayList aRecordFieldIds, out ArrayList aRecords)
		{
            SlpErrCode status = SlpErrCode.OK;
			ArrayList aRecordFields;
			aRecords = null;
            int nCashier = 0;

			try {
				aRecords = new System.Collections.ArrayList();
				DataTable dataTable;
				if (aRecordFieldIds == null)
				{
					aRecordFields = m_clientTable.m_aFields;
				} else {
					// populate the fields collection
					aRecordFields = new System.Collections.ArrayList();
					// aRecordFieldIds must hold boxed Int32 values; the foreach cast throws
					// otherwise.
					foreach(int nFieldId in aRecordFieldIds) {
						if (0 <= nFieldId && nFieldId < m_clientTable.m_aFields.Count) {
							aRecordFields.Add(m_clientTable.m_aFields[nFieldId]);
						}
					}
				}
				if (batch == null)
				{
					dataTable = GetDataTable();
				}
				else
				{
					status = Get(batch, out dataTable);
					if (status != SlpErrCode.OK)
						return status;
				}
				// loop rows
				foreach(DataRow row in dataTable.Rows) {
					if (row.RowState != DataRowState.Deleted) {
						ArrayList aRowData = new System.Collections.ArrayList();
						foreach(SlpDbField field in aRecordFields) {
							if (field != null) {
								// PLUの場合は、許可されていないPLUはレスポンスに含めない
								if (m_clientTable.m_nTableIdx == 1)
								{
									// For table index 1, the row's numeric value of field 71 and
									// its record number decide, through the user's profile,
									// whether values are returned. The check gives the same answer
									// for every field of a row, so a row comes back whole or not
									// at all.
									nCashier = m_clientTable.GetNumericValue(row, 71);
								}
								if (m_clientTable.m_nTableIdx != 1 ||
									user.IsPermittedByProfile(m_clientTable.GetRecordNo(row),nCashier))
								{
									aRowData.Add(row[field.m_nColumnIdx]);
								}
							}
						}
						// Rows with no collected values, because every slot was null or the
						// profile check failed, are left out.
						if (aRowData.Count > 0)
							aRecords.Add(aRowData);
					}
				}
			}
			catch(Exception e) {
				SlpApp.theApp.m_EventLog.LogException(e);
				status = SlpErrCode.InternalSoftError;
			}
			return status;
		}

		/// <summary>
		/// Like GetAllRecords, but keeps only rows whose key, read as Int32, is not negative. When
		/// a first additional key name exists and is not empty, it also requires that column's date
		/// to lie between sStartDate and sEndDate, inclusive. The dates are parsed with
		/// DateTime.Parse, so their format follows the current culture.
		/// </summary>
		public SlpErrCode GetSelProdRecords(SlpUser user, SlpBatch batch, ArrayList aRecordFieldIds, string sStartDate, string sEndDate, out ArrayList aRecords)
		{
			SlpErrCode status = SlpErrCode.OK;
			ArrayList aRecordFields;
			aRecords = null;
			int nCashier = 0;

			try
			{
				aRecords = new System.Collections.ArrayList();
				DataTable dataTable;
				if (aRecordFieldIds == null)
				{
					aRecordFields = m_clientTable.m_aFields;
				}
				else
				{
					// populate the fields collection
					aRecordFields = new System.Collections.ArrayList();
					foreach (int nFieldId in aRecordFieldIds)
					{
						if (0 <= nFieldId && nFieldId < m_clientTable.m_aFields.Count)
						{
							aRecordFields.Add(m_clientTable.m_aFields[nFieldId]);
						}
					}
				}
				if (batch == null)
				{
					dataTable = GetDataTable();
				}
				else
				{
					status = Get(batch, out dataTable);
					if (status != SlpErrCode.OK)
						return status;
				}

				string sSelect = m_sIndexName;
				sSelect += " >= 0";
				if (m_sAdditionalIndexNames != null && m_sAdditionalIndexNames[0] != "")
				{
					sSelect += " AND ";
					sSelect += m_sAdditionalIndexNames[0];
					sSelect += " >= " + "#"+sStartDate + "#";
					sSelect +=" AND ";
					sSelect += m_sAdditionalIndexNames[0];
					sSelect += " <= ";
					sSelect +=  "#" + sEndDate + "#";
				}

				var rows = (System.Collections.Generic.IEnumerable<System.Data.DataRow>)null;
				if (m_sAdditionalIndexNames != null && m_sAdditionalIndexNames[0] != "")
				{
					// DateTime.Parse runs for each row. An unparsable date throws and the call
					// returns InternalSoftError.
					rows = dataTable.AsEnumerable().Where(x => Convert.ToInt32(x[this.m_sIndexName]) >= 0 &&
					x.RowState != DataRowState.Deleted &&
					Convert.ToDateTime(x[this.m_sAdditionalIndexNames[0]]) >= DateTime.Parse(sStartDate) &&
					Convert.ToDateTime(x[this.m_sAdditionalIndexNames[0]]) <= DateTime.Parse(sEndDate));
				}
				else
                {
					rows = dataTable.AsEnumerable().Where(x => Convert.ToInt32(x[this.m_sIndexName]) >= 0 &&
					x.RowState != DataRowState.Deleted);
                }

				foreach (DataRow row in rows) {
					ArrayList aRowData = new System.Collections.ArrayList();

					foreach (SlpDbField field in aRecordFields) {

						if (field != null) {
							// PLUの場合は、許可されていないPLUはレスポンスに含めない
							if (m_clientTable.m_nTableIdx == 1)
							{
								nCashier = m_clientTable.GetNumericValue(row, 71);
							}
							if (m_clientTable.m_nTableIdx != 1 ||
								user.IsPermittedByProfile(m_clientTable.GetRecordNo(row), nCashier))
							{
								aRowData.Add(row[field.m_nColumnIdx]);
							}
						}
					}
					if (aRowData.Count > 0)
						aRecords.Add(aRowData);
				}
			}
			catch (Exception e) {
				SlpApp.theApp.m_EventLog.LogException(e);
				status = SlpErrCode.InternalSoftError;
			}
			return status;
		}

		/// <summary>
		/// Selects rows whose key lies between sStartDate and sEndDate, written as quoted literals
		/// in a Select filter, so a text key compares as text and the dates must share its stored
		/// format. No profile check is done, and the condition and the total row count are logged.
		/// </summary>
		public SlpErrCode GetSelIzProdRecords(SlpUser user, SlpBatch batch, ArrayList aRecordFieldIds, string sStartDate, string sEndDate, out ArrayList aRecords)
		{
			SlpErrCode status = SlpErrCode.OK;
			ArrayList aRecordFields;
			aRecords = null;

			try
			{
				aRecords = new System.Collections.ArrayList();
				if (aRecordFieldIds == null)
				{
					aRecordFields = m_clientTable.m_aFields;
				}
				else
				{
					// populate the fields collection
					aRecordFields = new System.Collections.ArrayList();
					foreach (int nFieldId in aRecordFieldIds)
					{
						if (0 <= nFieldId && nFieldId < m_clientTable.m_aFields.Count)
						{
							aRecordFields.Add(m_clientTable.m_aFields[nFieldId]);
						}
					}
				}
				DataTable dataTable;
				if (batch == null)
				{
					dataTable = GetDataTable();
				}
				else
				{
					status = Get(batch, out dataTable);
					if (status != SlpErrCode.OK)
						return status;
				}
				SlpApp.theApp.m_EventLog.LogMessage("StartDate = " + sStartDate);
				SlpApp.theApp.m_EventLog.LogMessage("EndDate = " + sEndDate);
				string sSelect = "";
				sSelect += m_sIndexName;
				sSelect += " >= " + "\'" + sStartDate + "\'";
				sSelect += " AND ";
				sSelect += m_sIndexName;
				sSelect += " <= ";
				sSelect += "\'" + sEndDate + "\'";
				SlpApp.theApp.m_EventLog.LogMessage("[Select ProdData] Record count = " + dataTable.Rows.Count.ToString());
				SlpApp.theApp.m_EventLog.LogMessage("[Select ProdData] Condition = " + sSelect);
				foreach (DataRow row in dataTable.Select(sSelect))
				{
					if (row.RowState != DataRowState.Deleted)
					{
						ArrayList aRowData = new System.Collections.ArrayList();
						foreach (SlpDbField field in aRecordFields)
						{
							if (field != null)
							{
								aRowData.Add(row[field.m_nColumnIdx]);
							}
						}
						if (aRowData.Count > 0)
							aRecords.Add(aRowData);
					}
				}
			}
			catch (Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				status = SlpErrCode.InternalSoftError;
			}
			return status;
		}
		/// <summary>
		/// Get the contents of the table for each item while setting a search range.
		/// </summary>
		/// <param name="user"></param>
		/// <param name="batch"></param>
		/// <param name="aRecordFieldIds"></param>
		/// <param name="sStartDate"></param>
		/// <param name="sEndDate"></param>
		/// <param name="aRecords"></param>
		/// <returns></returns>
		public SlpErrCode GetSelRecords(SlpUser user, SlpBatch batch, ArrayList aRecordFieldIds, string sStartDate, string sEndDate, out ArrayList aRecords)
		{
			// Filters with a DataTable.Select expression: key >= 0 and, when additional key names
			// exist and the first is not empty, the first additional column >= sStartDate and the
			// second <= sEndDate. The PLU profile check from GetAllRecords applies.
			SlpErrCode status = SlpErrCode.OK;
			ArrayList aRecordFields;
			aRecords = null;
            int nCashier = 0;

			try {
				aRecords = new System.Collections.ArrayList();
				if (aRecordFieldIds == null)
				{
					aRecordFields = m_clientTable.m_aFields;
				} else {
					// populate the fields collection
					aRecordFields = new System.Collections.ArrayList();
					foreach(int nFieldId in aRecordFieldIds) {
						if (0 <= nFieldId && nFieldId < m_clientTable.m_aFields.Count) {
							aRecordFields.Add(m_clientTable.m_aFields[nFieldId]);
						}
					}
				}
				DataTable dataTable;
				if (batch == null)
				{
					dataTable = GetDataTable();
				}
				else
				{
					status = Get(batch, out dataTable);
					if (status != SlpErrCode.OK)
						return status;
				}
				
				String sSelect = m_sIndexName;
				sSelect += " >= 0";

                if (m_sAdditionalIndexNames != null && m_sAdditionalIndexNames[0] != "")
				{
					sSelect += " AND ";
					sSelect += m_sAdditionalIndexNames[0];
					// #...# is the DataTable expression syntax for date literals, so the date
					// strings must be in a form that syntax accepts.
					sSelect += " >= " + "#" + sStartDate + "#";
					sSelect += " AND ";
					sSelect += m_sAdditionalIndexNames[1];
					sSelect += " <= ";
					sSelect += "#" + sEndDate + "#";
				}

				foreach(DataRow row in dataTable.Select(sSelect)) {
					if (row.RowState != DataRowState.Deleted) {
						ArrayList aRowData = new System.Collections.ArrayList();
						foreach(SlpDbField field in aRecordFields) {
							if (field != null) {
								// PLUの場合は、許可されていないPLUはレスポンスに含めない
								if (m_clientTable.m_nTableIdx == 1)
								{
									nCashier = m_clientTable.GetNumericValue(row, 71);
								}
								if (m_clientTable.m_nTableIdx != 1 ||
									user.IsPermittedByProfile(m_clientTable.GetRecordNo(row),nCashier))
								{
									aRowData.Add(row[field.m_nColumnIdx]);
								}
							}
						}
						if (aRowData.Count > 0)
							aRecords.Add(aRowData);
					}
				}
			}
			catch(Exception e) {
				SlpApp.theApp.m_EventLog.LogException(e);
				status = SlpErrCode.InternalSoftError;
			}
			return status;
		}

		/// <summary>
		/// Returns rows whose key is not negative. When at least two additional key names exist and
		/// the second is not empty, their date column must also lie between the parsed start and
		/// end dates. The date column is EndDT, or ProdcDate when Settings76 is on. Rows are not
		/// profile-checked, and the condition text and the match and total counts are logged.
		/// </summary>
		public SlpErrCode GetSelSTranRecords(SlpUser user, SlpBatch batch, ArrayList aRecordFieldIds, string sStartDate, string sEndDate, out ArrayList aRecords)
		{
			SlpErrCode status = SlpErrCode.OK;
			string sDateDbFieldName = "EndDT";
			if (SlpUtils.GetSetting(SlpSettingId.Settings76))
			{
				sDateDbFieldName = "ProdcDate";
			}

			ArrayList aRecordFields;
			aRecords = null;

			try {
				aRecords = new System.Collections.ArrayList();
				if (aRecordFieldIds == null)
				{
					aRecordFields = m_clientTable.m_aFields;
				} else {
					// populate the fields collection
					aRecordFields = new System.Collections.ArrayList();
					foreach(int nFieldId in aRecordFieldIds) {
						if (0 <= nFieldId && nFieldId < m_clientTable.m_aFields.Count) {
							aRecordFields.Add(m_clientTable.m_aFields[nFieldId]);
						}
					}
				}
				DataTable dataTable;
				if (batch == null)
				{
					dataTable = GetDataTable();
				}
				else
				{
					status = Get(batch, out dataTable);
					if (status != SlpErrCode.OK)
						return status;
				}
				if (SlpUtils.GetSetting(SlpSettingId.Settings76))
				{
					SlpApp.theApp.m_EventLog.LogMessage("StartDate(Production Date) = " + sStartDate);
					SlpApp.theApp.m_EventLog.LogMessage("EndDate(Production Date) = " + sEndDate);
				}
				else
				{
					SlpApp.theApp.m_EventLog.LogMessage("StartDate = " + sStartDate);
					SlpApp.theApp.m_EventLog.LogMessage("EndDate = " + sEndDate);
				}

				string sSelect = m_sIndexName;
				sSelect += " >= 0";
				if (m_sAdditionalIndexNames != null && m_sAdditionalIndexNames[0] != "")
				{
					sSelect += " AND ";
					sSelect += sDateDbFieldName;
					sSelect += " >= " + "#" + sStartDate + "#";
					sSelect += " AND ";
					sSelect += sDateDbFieldName;
					sSelect += " <= ";
					sSelect += "#" + sEndDate + "#";
				}

				var rows = (System.Collections.Generic.IEnumerable<System.Data.DataRow>)null;
				if (m_sAdditionalIndexNames != null && m_sAdditionalIndexNames.Length > 1 && m_sAdditionalIndexNames[1] != "")
				{
					rows = dataTable.AsEnumerable().Where(x => Convert.ToInt32(x[this.m_sIndexName]) >= 0 &&
					x.RowState != DataRowState.Deleted &&
					Convert.ToDateTime(x[sDateDbFieldName]) >= DateTime.Parse(sStartDate) &&
					Convert.ToDateTime(x[sDateDbFieldName]) <= DateTime.Parse(sEndDate));
				}
				else
				{
					rows = dataTable.AsEnumerable().Where(x => Convert.ToInt32(x[this.m_sIndexName]) >= 0 &&
					x.RowState != DataRowState.Deleted);
				}

				foreach (DataRow row in rows) {
					ArrayList aRowData = new System.Collections.ArrayList();
					
					foreach (SlpDbField field in aRecordFields) {
						if (field != null) {
							aRowData.Add(row[field.m_nColumnIdx]);
						}
					}
					if (aRowData.Count > 0)
						aRecords.Add(aRowData);
				}

				SlpApp.theApp.m_EventLog.LogMessage("[Select SalesTransactionData] Condition = " + sSelect);
				SlpApp.theApp.m_EventLog.LogMessage("[Select SalesTransactionData] Get Record count / Total count = " + aRecords.Count.ToString() + " / " + dataTable.Rows.Count.ToString());
			}
			catch(Exception e) {
				SlpApp.theApp.m_EventLog.LogException(e);
				status = SlpErrCode.InternalSoftError;
			}
			return status;
		}
		#endregion
		
		#region UpdateModArray - group of functions maintains mod/del arrays for web services
		/// <summary>
		/// Routes a key of unknown type: strings go to the text overload, and anything else is
		/// converted to long, so the numeric lists only ever hold Int64 values.
		/// </summary>
		public static void UpdateModArray(ref System.Collections.ArrayList aModifiedRecords,
				ref System.Collections.ArrayList aDeletedRecords, object oKeyValue, Setup.DataOpType nOp)
		{
			if (oKeyValue.GetType() == typeof(System.String)) {
				UpdateModArray(ref aModifiedRecords, ref aDeletedRecords, oKeyValue.ToString(), nOp);
			} else {
				UpdateModArray(ref aModifiedRecords, ref aDeletedRecords, System.Convert.ToInt64(oKeyValue), nOp);
			}
		}
		
		/// <summary>
		/// Keeps each key in at most one of the two lists, under its latest operation. Every
		/// earlier entry for the key is removed from both lists; it is then added to the deleted
		/// list for Delete or to the modified list for any other operation. E.g. key 5 modified and
		/// then deleted ends up in the deleted list only.
		/// </summary>
		public static void UpdateModArray(ref System.Collections.ArrayList aModifiedRecords,
				ref System.Collections.ArrayList aDeletedRecords, string sKeyValue, Setup.DataOpType nOp)
		{
			// Decrementing nIdx after RemoveAt re-checks the element that slid into the removed
			// slot.
			for (int nIdx = 0; nIdx < aModifiedRecords.Count; nIdx ++)
			{
				if (aModifiedRecords[nIdx].ToString() == sKeyValue)
				{
					aModifiedRecords.RemoveAt(nIdx);
					nIdx --;
				}
			}
			for (int nIdx = 0; nIdx < aDeletedRecords.Count; nIdx ++)
			{
				if (aDeletedRecords[nIdx].ToString() == sKeyValue)
				{
					aDeletedRecords.RemoveAt(nIdx);
					nIdx --;
				}
			}
			if (nOp == Setup.DataOpType.Delete) {
				aDeletedRecords.Add(sKeyValue);
			} else {
				aModifiedRecords.Add(sKeyValue);
			}
		}
		
		/// <summary>
		/// Same rule for numeric keys. Entries are unboxed as long, so the lists must hold Int64
		/// values, which the object overload guarantees.
		/// </summary>
		public static void UpdateModArray(ref System.Collections.ArrayList aModifiedRecords,
				ref System.Collections.ArrayList aDeletedRecords, long nRecNo, Setup.DataOpType nOp)
		{
			for (int nIdx = 0; nIdx < aModifiedRecords.Count; nIdx ++)
			{
				if ((long)aModifiedRecords[nIdx] == nRecNo)
				{
					aModifiedRecords.RemoveAt(nIdx);
					nIdx --;
				}
			}
			for (int nIdx = 0; nIdx < aDeletedRecords.Count; nIdx ++)
			{
				if ((long)aDeletedRecords[nIdx] == nRecNo)
				{
					aDeletedRecords.RemoveAt(nIdx);
					nIdx --;
				}
			}
			if (nOp == Setup.DataOpType.Delete) {
				aDeletedRecords.Add(nRecNo);
			} else {
				aModifiedRecords.Add(nRecNo);
			}
		}
		
		/// <summary>
		/// Composite-key version. Entries are lists compared element by element on their text form
		/// over the stored entry's length, so [12, 2] matches a key of 12 and 2. A copy of aRecNo
		/// is stored, since callers reuse that list for the next row.
		/// </summary>
		public static void UpdateModArray(ref System.Collections.ArrayList aModifiedRecords, ref
			System.Collections.ArrayList aDeletedRecords, System.Collections.ArrayList aRecNo, Setup.DataOpType nOp)
		{
			for (int nIdx = 0; nIdx < aModifiedRecords.Count; nIdx ++)
			{
				ArrayList aRecords = (ArrayList)aModifiedRecords[nIdx];
				bool bFound = true;
				for (int nIdx2 = 0; nIdx2 < aRecords.Count; nIdx2 ++)
				{
					if (aRecords[nIdx2].ToString() != aRecNo[nIdx2].ToString())
					{
						bFound = false;
						break;
					}
				}
				if (bFound)
				{
					aModifiedRecords.RemoveAt(nIdx);
					nIdx --;
				}
			}
			for (int nIdx = 0; nIdx < aDeletedRecords.Count; nIdx ++)
			{
				ArrayList aRecords = (ArrayList)aDeletedRecords[nIdx];
				bool bFound = true;
				for (int nIdx2 = 0; nIdx2 < aRecords.Count; nIdx2 ++)
				{
					if (aRecords[nIdx2].ToString() != aRecNo[nIdx2].ToString())
					{
						bFound = false;
						break;
					}
				}
				if (bFound)
				{
					aDeletedRecords.RemoveAt(nIdx);
					nIdx --;
				}
			}
			if (nOp == Setup.DataOpType.Delete) {
				aDeletedRecords.Add(new ArrayList(aRecNo));
			} else {
				ArrayList aNewRecNo = new ArrayList();
				aNewRecNo = (ArrayList)aRecNo.Clone();
				aModifiedRecords.Add(aNewRecNo);
			}
		}
		#endregion
		
		#region UpdateModPriceMasterArray - maintains mod/del arrays for web services
		/// <summary>
		/// Same rule keyed on the text 'recNo,priceMaster', e.g. record 1200 with price master 2
		/// gives '1200,2'. The list counts become the caller's modified and deleted totals.
		/// </summary>
		public static void UpdateModPriceMasterArray(List<string> sModifiedPriceMasterList,
				List<string> sDeletedPriceMasterList, long nRecNo, int nPriceMasterIdx, Setup.DataOpType nOp)
		{
			string sValue = string.Format("{0},{1}", nRecNo.ToString(), nPriceMasterIdx.ToString());
			for (int nIdx = 0; nIdx < sModifiedPriceMasterList.Count; nIdx ++)
			{
				if (sModifiedPriceMasterList[nIdx] == sValue)
				{
					sModifiedPriceMasterList.RemoveAt(nIdx);
					nIdx --;
				}
			}
			for (int nIdx = 0; nIdx < sDeletedPriceMasterList.Count; nIdx ++)
			{
				if (sDeletedPriceMasterList[nIdx] == sValue)
				{
					sDeletedPriceMasterList.RemoveAt(nIdx);
					nIdx --;
				}
			}
			if (nOp == Setup.DataOpType.Delete) {
				sDeletedPriceMasterList.Add(sValue);
			} else {
				sModifiedPriceMasterList.Add(sValue);
			}
		}
		#endregion
		
		#region ProcessRecordUpdates - group of functions updates database with web service arrays
		/// <summary>
		/// Number of key columns: 1 plus the additional key names, e.g. 3 with two additional keys.
		/// </summary>
		private int NumIndexes
		{
			get { return m_sAdditionalIndexNames == null ? 1 : m_sAdditionalIndexNames.Length + 1; }
		}
		
		/// <summary>
		/// Maps key columns to positions in aRecordFieldIds: first the position of field id 0,
		/// then, in aRecordFieldIds order, each position whose field name is an additional key.
		/// With ids [3, 0, 7], where field 7 is an additional key, it returns [1, 2]. The ids must
		/// index m_clientTable.m_aFields.
		/// </summary>
		private ArrayList GetRecNoIndexes(ArrayList aRecordFieldIds)
		{
			// find main index
			ArrayList aRet = new ArrayList();
			for (int nIdx = 0; nIdx < aRecordFieldIds.Count; nIdx ++)
			{
				if ((int)aRecordFieldIds[nIdx] == 0) {
					aRet.Add(nIdx);
					break;
				}
			}
			
			if (m_sAdditionalIndexNames == null)
				return aRet;

			// find additional indexes
			for (int nIdx = 0; nIdx < aRecordFieldIds.Count; nIdx ++)
			{
				SlpDbField field = (SlpDbField) m_clientTable.m_aFields[(int)aRecordFieldIds[nIdx]];
				foreach(string sIndexName in m_sAdditionalIndexNames) {
					if (field.m_sName == sIndexName) {
						aRet.Add(nIdx);
						break;
					}
				}
			}
			return aRet;
		}

		/// <summary>
		/// A row is unusable when it is null, shorter than a key position, or null at any key
		/// position. Callers skip such rows.
		/// </summary>
		private bool IsNullRow(ArrayList aRowData, ArrayList aRecNoIdx)
		{
			foreach (int nIdx in aRecNoIdx)
			{
				if (aRowData == null || nIdx >= aRowData.Count || aRowData[nIdx] == null)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Update a data row. aRecords[i] is a row of data. Every row will be set to aModifiedRecords or aDeletedRecords.
		/// </summary>
		/// <param name="sUserName">User name for logging.</param>
		/// <param name="batch"></param>
		/// <param name="aRecordFieldIds">Table recordId. Plu_No (0) is top fixed.</param>
		/// <param name="aRecords">Plu_No data list</param>
		/// <param name="aOps">A command(Add, Update, Delete) to execute aRecords</param>
		/// <param name="aModifiedRecords">Modified RecordId(Plu_No) result. OUT parameter.</param>
		/// <param name="aDeletedRecords">Deleted RecordId(Plu_No) result. OUT parameter.</param>
		/// <returns></returns>
		public SlpErrCode ProcessRecordUpdates(string sUserName, SlpBatch batch,
												ArrayList aRecordFieldIds, ArrayList aRecords, ArrayList aOps,
												out ArrayList aModifiedRecords, out ArrayList aDeletedRecords)
		{

            // Records are processed in order. Each record's key values are picked out by position,
            // the existing master row is looked up, and the operation from aOps is applied,
            // defaulting to Update. Exceptions inside the per-record block are rethrown, so the
            // first failing record ends the call with DbUpdateError before UpdateChanges is
            // reached.
            EslSendData tmpEslSendData = null;
            List<EslSendData> tmpEslSendDataList = new List<EslSendData>();


            DataRow row;
            // all guaranteed not null
            DataTable masterDataTable = GetDataTable();
			DataTable batchMasterTable = null;
			int nIdx;
			int nFieldIdx;
			SlpErrCode status = SlpErrCode.OK;
			DataOpType nOp;
			bool bRowModified;
			bool bKeyCannotSet;
			bool bModified = false;
			bool bIsBatchTableDeletionModified = false;
            bool bNeedsUpdate = false;
            bool bIsImportLogged = false;

			aModifiedRecords = new ArrayList();
			aDeletedRecords = new ArrayList();
			ArrayList aRowData = new ArrayList();

            // Returns NoRecordNumber when no key position is found, before anything is locked or
            // changed.
            ArrayList aRecordIndexes = GetRecNoIndexes(aRecordFieldIds);
			if (aRecordIndexes.Count < 1)
				return SlpErrCode.NoRecordNumber;
			foreach(int nRecordIndex in aRecordIndexes) {
				if (nRecordIndex == -1)
					return SlpErrCode.NoRecordNumber;
			}
			// In batch mode only single-column keys are accepted. With more key positions the call
			// returns OpNotOkInBatchMode before anything changes.
			if (batch != null) {
				if (aRecordIndexes.Count > 1)
					return SlpErrCode.OpNotOkInBatchMode;
			}
			
			try
			{
				lock(m_slpDb) {
					if (batch != null) {
						SlpDbServerTable batchMasterServerTable = batch.m_MasterDb.GetServerTable(m_sName);
						if (batchMasterServerTable != null)
							batchMasterTable = batchMasterServerTable.GetDataTable();
					}

					// nIdx counts every record, including skipped ones, so aOps stays aligned with
					// aRecords.
					nIdx = -1;
					foreach(ArrayList aRow in aRecords)
					{
						nIdx ++;

                        tmpEslSendData = null;

						if (IsNullRow(aRow, aRecordIndexes))
							continue;

                        if (aOps != null && nIdx < aOps.Count)
							nOp = (DataOpType) aOps[nIdx];
						else
							nOp = DataOpType.Update;

						// update aRowData
						aRowData.Clear();
						// aRowData is reused for each record and holds the key values in
						// key-position order.
						foreach(int nFieldId in aRecordIndexes) {
							aRowData.Add(aRow[nFieldId]);
						}
						
						// sRecNo is the comma-joined key, e.g. '12,2', used in logs and error
						// messages.
						string sRecNo = string.Empty;
						for (int i = 0; i < aRowData.Count; i++) { 
							if (i > 0)
								sRecNo += ",";
							sRecNo += aRowData[i].ToString();
						}
						SlpApp.theApp.m_EventLog.LogDebug(this.GetType().Name, string.Format("KeyData = {0} / aRowData count = {1}", sRecNo, aRow.Count));

						// The debug line lists every incoming value, showing null as null, and
						// drops the trailing comma.
						string sDebugMsg = string.Empty;
						for (int i = 0; i < aRow.Count; i++)
						{
							if (aRow[i] != null)
							{
								sDebugMsg += string.Format(" {0},", aRow[i]);

							}
							else
                            {
								sDebugMsg += " null,";
							}
						}
						if (sDebugMsg.Length > 0)
						{
							sDebugMsg = sDebugMsg.Substring(0, sDebugMsg.Length - 1);
						}
						SlpApp.theApp.m_EventLog.LogDebug(this.GetType().Name, string.Format("KeyData = {0} / aRowData = {1}", sRecNo, sDebugMsg));


						// Get target row
                        if (this.IsChildTable && m_clientTable.m_nTableIdx != 507
                            && m_clientTable.m_nTableIdx < 501
                            && m_clientTable.m_nTableIdx > 504)
                            row = null;
                        else
                        {
							// Passing the key as both start and end turns the range lookup into an
							// exact match on every key column.
							DataRow[] rows = FindRows(masterDataTable, aRowData.ToArray(), aRowData.ToArray());
							if (rows.Length != 0) {
								row = rows[0];
							} else {
								row = null;
							}
							// UpdateOnlyExisting never creates rows. A missing row is logged and
							// the record is skipped, with no effect on the result lists.
							if (nOp == DataOpType.UpdateOnlyExisting && row == null)
							{
								string sError = string.Format("Because target data to update did not exist, I was not able to update it. ([Operation]={0}, [TableName]={1} [Key]={2})", SlpUtils.GetDataOpTypeName(nOp), m_sName, sRecNo);
								SlpApp.theApp.m_EventLog.LogMessage(sError);
								continue;
							}
						}

						try
						{
							switch (nOp)
							{
								// A delete on a missing row still records a batch deletion and a
								// result list entry, so the key is reported as deleted.
								case DataOpType.Delete:								
									if (row != null)
									{
										// ここで対象テーブルがPLUの場合は、ESL送信データを作成する
										if (SlpApp.theApp.m_bConnectToEslLicense && SlpUtils.GetSetting(SlpSettingId.EnableToConnectToThePricerEsl))
										{
                                            if (this.m_sName.ToUpper() == "PLUS")
                                            {
												tmpEslSendData = new EslSendData();
												tmpEslSendData.OpType = DataOpType.Delete;
												tmpEslSendData.PluNo = (int)aRowData[0];
												tmpEslSendData.PosCode = row[92].ToString(); // PosCode
                                            }
                                        }

										m_clientTable.OnDeleteRow(sUserName, batch != null, aRowData);
										row.Delete();
										// applies deletions to child tables
										foreach (Object child in m_aChildTables)
										{
											((SlpDbServerTable)child).DeleteChildRows(aRecordIndexes, aRowData, ref bNeedsUpdate);
										}
										bModified = true;
										m_clientTable.LogDeletion(SlpApp.theApp.m_EventLog, sUserName, aRowData);
									}
									else
                                    {
										// ここで対象テーブルがPLUの場合は、ESL送信データを作成する
										if (SlpApp.theApp.m_bConnectToEslLicense && SlpUtils.GetSetting(SlpSettingId.EnableToConnectToThePricerEsl)
											&& this.m_sName.ToUpper() == "PLUS"
											&& aRecordFieldIds.Contains(0) && aRecordFieldIds.Contains(92))
                                        {
											// Without a master row, the ESL deletion can only be
											// built when the incoming record carries both field 0
											// and field 92.
											tmpEslSendData = new EslSendData();
											tmpEslSendData.OpType = DataOpType.Delete;
											tmpEslSendData.PluNo = (int)aRow[aRecordFieldIds.IndexOf(0)];
										    if (aRecordFieldIds.Contains(92))
                                            {
                                                tmpEslSendData.PosCode = aRow[aRecordFieldIds.IndexOf(92)].ToString();
											} else
                                            {
												tmpEslSendData = null;
                                            }
										}
									}

									// Child tables never record batch deletions. The first key
									// value is stored as text for a text key field and as Int32
									// otherwise.
									if (!this.IsChildTable && batch != null)
									{
                                        if (this.m_clientTable.GetField((int)aRecordIndexes[0]).m_nType == dbType.dbText)
                                        {
											batch.AddDeletion(m_clientTable.m_nTableIdx, aRowData[0].ToString(), ref bIsBatchTableDeletionModified);
                                        }
                                        else
                                        {
											batch.AddDeletion(m_clientTable.m_nTableIdx, (int)aRowData[0], ref bIsBatchTableDeletionModified);
										}
									}
									
									// A single key goes through the typed UpdateModArray, and a
									// numeric one must pass IsValidRecNo first; composite keys are
									// stored as lists.
									if (aRowData.Count == 1) {
										if (aRowData[0].GetType() == typeof(System.String) ||
											m_clientTable.IsValidRecNo(System.Convert.ToInt64(aRowData[0]))) {
											UpdateModArray(ref aModifiedRecords, ref aDeletedRecords, aRowData[0], nOp);
										}
									} else {
										UpdateModArray(ref aModifiedRecords, ref aDeletedRecords, aRowData, nOp);
									}
									break;
								case DataOpType.Add:
								case DataOpType.Update:
								case DataOpType.UpdateOnlyExisting:
									// When there is more than one record and the client table asks
									// for a single log line, one 'Imported N records' message is
									// written per call; otherwise each record is logged by key.
									if (aRecords.Count > 1 && m_clientTable.LogRecUpdOnceOnly())
									{
                                        if (!bIsImportLogged)
                                        {
											string msg = string.Format("Imported  {0} records from {1}", aRecords.Count, m_sName);
											SlpApp.theApp.m_EventLog.LogMessage(msg);
											bIsImportLogged = true;
										}
									} else
                                    {
										string msg = "Imported  " + m_sName + " " + sRecNo;
										SlpApp.theApp.m_EventLog.LogMessage(msg);
									}

									// A missing row is built in memory but only added to the table
									// further down, after all field values have been applied.
									if (row == null)
									{
										row = masterDataTable.NewRow();

                                        // In batch mode, a new row starts from the batch master's
                                        // version of the record when one exists, so fields left
                                        // out of the record keep their master values.
                                        if (!this.IsChildTable && batch != null)
                                        {
                                            // copy existing values to master
                                            DataRow masterTmpRow = batchMasterTable.Rows.Find(aRowData[0]);
                                            if (masterTmpRow != null)
                                            {
                                                this.m_clientTable.CopyRowValues(row, masterTmpRow);
                                            }
                                            else
                                            {
                                                this.m_clientTable.SetDefaults(row, Convert.ToInt64(aRowData[0]));
                                                SlpApp.theApp.m_EventLog.LogDebug(this.GetType().Name, "Change the DateTime.MinValue value to DBNull.");
                                                // DateTime.MinValue defaults are replaced with
                                                // DBNull, so the stored row has an empty date
                                                // instead of that value.
                                                for (int i = 0; i < row.ItemArray.Length; i++)
                                                {
                                                    if (row[i] is DateTime && Convert.ToDateTime(row[i]) == DateTime.MinValue)
                                                    {
                                                        SlpApp.theApp.m_EventLog.LogDebug(this.GetType().Name, $"Changed row index = {i}");
                                                        row[i] = DBNull.Value;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            this.m_clientTable.SetDefaults(row, aRowData[0]);
                                            SlpApp.theApp.m_EventLog.LogDebug(this.GetType().Name, "Change the DateTime.MinValue value to DBNull.");
                                            for (int i = 0; i < row.ItemArray.Length; i++)
                                            {
                                                if (row[i] is DateTime && Convert.ToDateTime(row[i]) == DateTime.MinValue)
                                                {
                                                    SlpApp.theApp.m_EventLog.LogDebug(this.GetType().Name, $"Changed row index = {i}");
                                                    row[i] = DBNull.Value;
                                                }
                                            }
                                            // Additional key values are set explicitly after the
                                            // defaults; the main key is handed to SetDefaults.
                                            for (int i = 1; i < aRecordIndexes.Count; i++)
                                            {
                                                this.m_clientTable.SetValue(row, (int)aRecordIndexes[i], aRowData[i]);
                                            }
                                        }
                                        // Passed to UpdateAndLogValue: true for a row just
                                        // created, false for an existing one.
                                        bKeyCannotSet = true;
									}
									else
                                    {
                                        // Add on an existing row resets it to defaults and deletes
                                        // its child rows, so the record is replaced rather than
                                        // merged.
                                        if (nOp == DataOpType.Add)
                                        {
                                            this.m_clientTable.SetDefaults(row, aRowData[0]);
                                            SlpApp.theApp.m_EventLog.LogDebug(this.GetType().Name, "Change the DateTime.MinValue value to DBNull.");
                                            for (int i = 0; i < row.ItemArray.Length; i++)
                                            {
                                                if (row[i] is DateTime && Convert.ToDateTime(row[i]) == DateTime.MinValue)
                                                {
                                                    SlpApp.theApp.m_EventLog.LogDebug(this.GetType().Name, $"Changed row index = {i}");
                                                    row[i] = DBNull.Value;
                                                }
                                            }
                                            for (int i = 1; i < aRecordIndexes.Count; i++)
                                            {
                                                this.m_clientTable.SetValue(row, (int)aRecordIndexes[i], aRowData[i]);
                                            }
                                            bKeyCannotSet = false;
                                            foreach (Object child in m_aChildTables)
                                            {
                                                ((SlpDbServerTable)child).DeleteChildRows(aRecordIndexes, aRowData, ref bNeedsUpdate);
                                            }
                                        } else
                                        {
                                            bKeyCannotSet = false;
										}
									}


                                    // PLUの場合はESL送信データとして保存
                                    if (SlpApp.theApp.m_bConnectToEslLicense && SlpUtils.GetSetting(SlpSettingId.EnableToConnectToThePricerEsl))
                                    {
                                        if (this.m_sName.ToUpper() == "PLUS")
                                        {
                                            // An ESL record is built only when the incoming fields
                                            // include at least one of the listed columns. Each
                                            // value prefers the incoming one and falls back to the
                                            // row, which still holds its values from before this
                                            // update.
                                            if (aRecordFieldIds.Contains(92) || aRecordFieldIds.Contains(2)
                                             || aRecordFieldIds.Contains(63) || aRecordFieldIds.Contains(62)
                                             || aRecordFieldIds.Contains(94) || aRecordFieldIds.Contains(177)){
												tmpEslSendData = new EslSendData();
												tmpEslSendData.OpType = nOp;
												tmpEslSendData.PluNo = (int)aRowData[0];
												if (aRecordFieldIds.Contains(92))
                                                {
													tmpEslSendData.PosCode = aRow[aRecordFieldIds.IndexOf(92)].ToString();
                                                } else
                                                {
													tmpEslSendData.PosCode = row[92].ToString(); // PosCode

												}
												if (aRecordFieldIds.Contains(2))
                                                {
													// SaleMode is parsed from its text form, so any
													// boxed numeric type is accepted; the price fields
													// use a direct Int32 unbox.
													tmpEslSendData.SaleMode = byte.Parse(aRow[aRecordFieldIds.IndexOf(2)].ToString());
												} else
                                                {
													tmpEslSendData.SaleMode = (byte)row[2];          // Sale Mode
												}
												if (aRecordFieldIds.Contains(63))
                                                {
													tmpEslSendData.FixPrice = (Int32)aRow[aRecordFieldIds.IndexOf(63)];
												} else
                                                {
													tmpEslSendData.FixPrice = (Int32)row[63];    // WeighingSellingPrice
												}
												if (aRecordFieldIds.Contains(62))
                                                {
													tmpEslSendData.UnitPrice = (Int32)aRow[aRecordFieldIds.IndexOf(62)];
												} else
                                                {
													tmpEslSendData.UnitPrice = (Int32)row[62];       // CountingSellingPrice
												}
												if (aRecordFieldIds.Contains(94))
                                                {
													tmpEslSendData.Description = aRow[aRecordFieldIds.IndexOf(94)].ToString();
												} else
                                                {
													tmpEslSendData.Description = row[94].ToString(); // Description
												}
												if (aRecordFieldIds.Contains(177))
                                                {
													tmpEslSendData.EslDispPattern = (Int32)aRow[aRecordFieldIds.IndexOf(177)]; // EslDispPattern
												}
                                                else
                                                {
													tmpEslSendData.EslDispPattern = (Int32)row[177]; // EslDispPattern
												}
											}
                                        }
                                    }




									// bRowModified is reset for each record and set by
									// UpdateAndLogValue when a value changes. The return value
									// marks the table as modified.
									bRowModified = false;
									for (nFieldIdx = 0; nFieldIdx < aRow.Count && nFieldIdx < aRecordFieldIds.Count; nFieldIdx ++)
									{
										if (this.m_clientTable.UpdateAndLogValue(SlpApp.theApp.m_EventLog, sUserName, 
												(int)aRecordFieldIds[nFieldIdx], row, aRow[nFieldIdx], bKeyCannotSet, ref bRowModified))
											bModified = true;
									}
									// Add always counts as a change, so the record reaches the
									// result list and OnModifyRow even when every value matched.
									if (nOp == DataOpType.Add) {
										bRowModified = true;
									}
									// add to master
									if (bKeyCannotSet) {
										// A new row joins the table only for child tables, text
										// keys, or numbers accepted by IsValidRecNo; otherwise the
										// built row is discarded.
										if (IsChildTable || aRowData[0].GetType() == typeof(System.String) ||
											m_clientTable.IsValidRecNo(System.Convert.ToInt64(aRowData[0]))) {
											masterDataTable.Rows.Add(row);
										}
									}

									// if in batch mode that means that any previous record deletion has
									// to be reversed
									if (!this.IsChildTable && batch != null)
									{
                                        // Any earlier batch deletion of this key is removed, since
                                        // the record exists again.
                                        if (this.m_clientTable.GetField((int)aRecordIndexes[0]).m_nType == dbType.dbText) {
											batch.RemoveDeletion(m_clientTable.m_nTableIdx, aRowData[0].ToString(), ref bIsBatchTableDeletionModified);
										}
										else {
											batch.RemoveDeletion(m_clientTable.m_nTableIdx, (int)aRowData[0], ref bIsBatchTableDeletionModified);
										}
									}

									if (bRowModified) {
										if (aRowData.Count == 1) {
											if (aRowData[0].GetType() == typeof(System.String) ||
												m_clientTable.IsValidRecNo(System.Convert.ToInt64(aRowData[0]))) {
												UpdateModArray(ref aModifiedRecords, ref aDeletedRecords, aRowData[0], nOp);
											}
										} else {
											UpdateModArray(ref aModifiedRecords, ref aDeletedRecords, aRowData, nOp);
										}
										// OnModifyRow receives the updated row and a null master
										// row.
										m_clientTable.OnModifyRow(sUserName, batch != null, aRowData, row, (System.Data.DataRow)null);
									}
									break;
								default:
									break;
							}

							// ESL送信データがあれば、ESL送信リストに登録する
							if (tmpEslSendData != null)
                            {
								tmpEslSendDataList.Add(tmpEslSendData);
                            }


						}
						catch (Exception ex) {
							string errMsg = $"Error updating database. ([Table name]={m_sName}, [Key]={sRecNo}, [Exception Message]={ex.Message})";
							// The exception goes on to the outer handler, which logs it and
							// returns DbUpdateError; records applied before it stay changed in
							// memory.
							throw;
						}
					}
					if (bModified) {
						m_clientTable.OnModifyEnd(sUserName);
						// status holds the save result, and the batch save below replaces it when
						// that save runs.
						status = UpdateChanges(bNeedsUpdate); // update all tables if any table deleted an external row
						if (batch != null)
							batch.m_bIsModified = true;
					}
					if (bIsBatchTableDeletionModified)
					{
						status = batch.m_BatchDb.GetServerTable(0).UpdateChanges();
						batch.m_bIsModified = true;
					}

	                // ESL送信データを送信する
	                if (tmpEslSendDataList.Count > 0)
	                {
	                    SlpPricerESL sendEslObj = new SlpPricerESL(this.m_slpDb.m_dbDef.m_nId);
	                    sendEslObj.ExportFile(tmpEslSendDataList);
	                }
				}

            }
			catch (Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				status = SlpErrCode.DbUpdateError;
			}
			return status;
		}
		
		/// <summary>
		/// Adds every usable record as a new master row without looking for existing ones. The
		/// first three key values seed SetDefaults as two strings and an Int32, so at least three
		/// key positions are required and the third must be a boxed Int32. Each record is reported
		/// as Add, and the table is saved once if anything changed.
		/// </summary>
		public SlpErrCode ProcessRecordAddsIzProd(string sUserName,
												ArrayList aRecordFieldIds, ArrayList aRecords, ArrayList aOps,
												out ArrayList aModifiedRecords, out ArrayList aDeletedRecords)
		{
			// all guaranteed not null
			DataTable masterDataTable = GetDataTable();
			int nIdx;
			SlpErrCode status = SlpErrCode.OK;
			bool bModified = false;
			ArrayList aRowData = new ArrayList();	// scratch pad
			
			aModifiedRecords = new ArrayList();
			aDeletedRecords = new ArrayList();

			ArrayList aRecordIndexes = GetRecNoIndexes(aRecordFieldIds);
			if (aRecordIndexes.Count < 1)
				return SlpErrCode.NoRecordNumber;
			foreach(int nRecordIndex in aRecordIndexes) {
				if (nRecordIndex == -1)
					return SlpErrCode.NoRecordNumber;
			}
			
			try
			{
				lock(m_slpDb) {
					foreach(ArrayList aRow in aRecords)
					{
						if (IsNullRow(aRow, aRecordIndexes))
							continue;

						// update aRowData
						aRowData.Clear();
						foreach(int nFieldId in aRecordIndexes) {
							aRowData.Add(aRow[nFieldId]);
						}
						
						string sRecNo = "";
						for (nIdx=0;nIdx < aRowData.Count;nIdx++) { 
							sRecNo += aRowData[nIdx].ToString() + ",";
						}
						// Drops the comma added after the last key value, e.g. 'A,B,3,' becomes
						// 'A,B,3'.
						string msg = "Imported  " + m_sName + " " + sRecNo.Substring(0,sRecNo.Length-1);
						SlpApp.theApp.m_EventLog.LogMessage(msg);

						DataRow row = masterDataTable.NewRow();
						m_clientTable.SetDefaults(row, aRowData[0].ToString(), 
							aRowData[1].ToString(), (int)aRowData[2]);					
						bool bRowModified = false;

						for (nIdx = 0; nIdx < aRow.Count &&
								 nIdx < aRecordFieldIds.Count; nIdx ++)
						{
							if (m_clientTable.UpdateAndLogValue(SlpApp.theApp.m_EventLog, sUserName, 
									(int)aRecordFieldIds[nIdx],
									row, aRow[nIdx], true, ref bRowModified)) {
								bModified = true;
							}
						}
						// Adding a row whose key already exists in the table throws a constraint
						// error, which the outer handler reports as DbUpdateError.
						masterDataTable.Rows.Add(row);
						UpdateModArray(ref aModifiedRecords, ref aDeletedRecords, aRowData, DataOpType.Add);

						m_clientTable.OnModifyRow(sUserName, false, aRowData, row, (System.Data.DataRow)null);
					}
					if (bModified) {
						m_clientTable.OnModifyEnd(sUserName);
						status = UpdateChanges();
					}
				}
			}
			catch (Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				status = SlpErrCode.DbUpdateError;
			}
			return status;
		}
		
		// must handle array containing each price zone
		// also the Plu_No field is always expected, because this is a design-time table
		// it is known this field will always be one of the first fields in the array
		public SlpErrCode ProcessZoneRecordUpdates(string sUserName, SlpBatch batch,
			ArrayList aRecordFieldIds, ArrayList aRecords, ArrayList aPriceZones, ArrayList aPriceZoneFlags, ArrayList aOps,
			out ArrayList aModifiedRecords, out ArrayList aDeletedRecords)
		{
            // Applies PLU records per price zone. Each record names a zone, or a zone group that
            // the settings expand into several zone ids. For each zone, the PLU row is created or
            // updated, and the matching zone rows in the first child table are fetched with
            // GetZoneRows and written back with AddZoneRows. Per-record errors are logged and the
            // loop continues; at the end the tables are saved and the ESL records exported.
            EslSendData tmpEslSendData = null;
            List<EslSendData> tmpEslSendDataList = new List<EslSendData>();


            DataRow row;
            // all guaranteed not null
            DataTable masterDataTable = GetDataTable();
			DataTable batchMasterTable = null;

			// The first child table is used as the zone table. Calling GetDataTable here makes
			// sure its rows are loaded before zone rows are read.
			SlpDbServerTable pluZoneServerTable = (SlpDbServerTable) m_aChildTables[0];
			pluZoneServerTable.GetDataTable();

			int nRecNoIndex, nIdx;
			int nRecNoFieldIdx = -1;
			long nRecNo;
			ArrayList aRow, aZoneRows;
			PriceZoneFlag nPriceZoneFlag;
			ArrayList aPriceGroupRows = new ArrayList();
			DataOpType nOp;
			bool bKeyCannotSet;
			bool bModified;
			bool bIsMasterTableModified = false;
			bool bIsZoneTableModified = false;
			bool bIsBatchTableDeletionModified = false;
            bool bNeedsUpdate = false;
            SlpErrCode status = SlpErrCode.OK;
			aModifiedRecords = new ArrayList();
			aDeletedRecords = new ArrayList();

            // find main index
			for (nIdx = 0; nIdx < aRecordFieldIds.Count; nIdx ++)
			{
				// There is no break, so if field id 0 appears twice, the last position is used.
				if ((int)aRecordFieldIds[nIdx] == 0) {
					nRecNoFieldIdx = nIdx;
				} 
			}
			if (nRecNoFieldIdx == -1)
				return SlpErrCode.NoRecordNumber;
			try
			{
				lock(m_slpDb) {
					if (batch != null) {
						SlpDbServerTable batchMasterServerTable = batch.m_MasterDb.GetServerTable(m_sName);
						if (batchMasterServerTable != null)
							batchMasterTable = batchMasterServerTable.GetDataTable();
					}

					for (nRecNoIndex = 0; nRecNoIndex < aRecords.Count; nRecNoIndex ++)
					{
                        // ESLに送信するデータを初期化
                        tmpEslSendData = null;

                        if (aOps != null && nRecNoIndex < aOps.Count)
							nOp = (DataOpType) aOps[nRecNoIndex];
						else
							nOp = DataOpType.Update;
						
						// update arrays
						aRow = (ArrayList) aRecords[nRecNoIndex];
						// Missing flags default to a single price zone.
						if (aPriceZoneFlags != null && nRecNoIndex < aPriceZoneFlags.Count)
							nPriceZoneFlag = (PriceZoneFlag) aPriceZoneFlags[nRecNoIndex];
						else
							nPriceZoneFlag = PriceZoneFlag.PriceZone;
						// A group flag replaces the zone list with the zone ids configured for
						// that group. Otherwise the list holds one zone, or 0 when aPriceZones is
						// too short.
						if (nPriceZoneFlag == PriceZoneFlag.PriceZoneGroup) {
							aPriceGroupRows = SlpApp.theApp.theSetup.m_GeneralSettings.GetZoneIDListByGroup((int)aPriceZones[nRecNoIndex]);
						} else {
							aPriceGroupRows.Clear();
							if (nRecNoIndex < aPriceZones.Count)
								aPriceGroupRows.Add((int)aPriceZones[nRecNoIndex]);
							else
								aPriceGroupRows.Add(0);
						}
						if (aRow != null && nRecNoFieldIdx < aRow.Count && aRow[nRecNoFieldIdx] != null) {
							// The key must be a boxed Int32. Records with a null or missing key
							// are skipped without notice.
							nRecNo = (int)aRow[nRecNoFieldIdx];
							row = FindRow(masterDataTable, nRecNo);

							// Numbers rejected by IsValidRecNo are skipped entirely, with nothing
							// logged or reported.
							if (m_clientTable.IsValidRecNo(nRecNo))
							{
								if (nOp == DataOpType.UpdateOnlyExisting && row == null)
								{
									string sError = string.Format("Because target data to update did not exist, I was not able to update it. ([Operation]={0}, [TableName]={1} [Plu_No]={2})", SlpUtils.GetDataOpTypeName(nOp), m_sName, nRecNo.ToString());
									SlpApp.theApp.m_EventLog.LogMessage(sError);
									continue;
								}

								try
								{
									switch (nOp)
									{
										case DataOpType.Delete:								
											if (row != null)
											{
                                                // ここで対象テーブルがPLUの場合は、ESL送信データを作成する
                                                if (SlpApp.theApp.m_bConnectToEslLicense && SlpUtils.GetSetting(SlpSettingId.EnableToConnectToThePricerEsl)
													&& this.m_sName.ToUpper() == "PLUS")
                                                {
                                                    tmpEslSendData = new EslSendData();
                                                    tmpEslSendData.OpType = DataOpType.Delete;
                                                    tmpEslSendData.PluNo = (int)nRecNo;
                                                    tmpEslSendData.PosCode = row[92].ToString(); // PosCode
                                                }

                                                m_clientTable.OnDeleteRow(sUserName, batch != null, nRecNo);
												row.Delete();
												// applies deletions to child tables
												foreach (Object child in m_aChildTables)
												{
													((SlpDbServerTable)child).DeleteChildRows(nRecNo, ref bNeedsUpdate);
												}
												bIsMasterTableModified = true;
												m_clientTable.LogDeletion(SlpApp.theApp.m_EventLog, sUserName, nRecNo.ToString());
											}

											// A batch deletion and a result list entry are
											// recorded even when no master row existed.
											if (!this.IsChildTable && batch != null)
											{
												batch.AddDeletion(m_clientTable.m_nTableIdx, (int)nRecNo, ref bIsBatchTableDeletionModified);
											}
											if (m_clientTable.IsValidRecNo(nRecNo))
											{
												UpdateModArray(ref aModifiedRecords, ref aDeletedRecords, nRecNo, nOp);
											}
											break;
										case DataOpType.Add:
										case DataOpType.Update:
										case DataOpType.UpdateOnlyExisting:
											// Each zone in the list goes through the same update,
											// so a group applies the record once per zone.
											foreach (int nPriceGroup in aPriceGroupRows) {
												// Only the first zone of a new PLU creates the row;
												// later zones find it non-null and take the branches
												// below.
												if (row == null) {
                                                    // create new plu
                                                    row = masterDataTable.NewRow();
                                                    if (!this.IsChildTable && batch != null)
                                                    {
														// copy existing values to master
														DataRow masterTmpRow = batchMasterTable.Rows.Find(nRecNo);
                                                        if (masterTmpRow != null)
                                                        {
                                                            this.m_clientTable.CopyRowValues(row, masterTmpRow);
                                                        }
                                                        else
                                                        {
                                                            this.m_clientTable.SetDefaults(row, nRecNo);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        this.m_clientTable.SetDefaults(row, nRecNo);
                                                    }
													masterDataTable.Rows.Add(row);
													bKeyCannotSet = true;
													aZoneRows = new ArrayList();
												}
												else if (nOp == DataOpType.Add) {
													// if old zonemask data is sent, previous erroneous
													// values may be present - this ensures consistency
													m_clientTable.SetDefaults(row, nRecNo);
													bKeyCannotSet = false;

                                                    // Add on an existing PLU drops all its zone and
                                                    // other child rows after the reset, and starts an
                                                    // empty zone row list.
                                                    foreach (Object child in m_aChildTables)
                                                    {
                                                        ((SlpDbServerTable)child).DeleteChildRows(nRecNo, ref bNeedsUpdate);
                                                    }
													aZoneRows = new ArrayList();
                                                }
												else {
													// Update keeps the PLU and fetches the existing zone
													// rows for this zone so they can be changed in
													// place.
													bKeyCannotSet = false;
													aZoneRows = ((SlpApp.PluTable)m_clientTable).GetZoneRows(nPriceGroup, pluZoneServerTable, nRecNo);
													// With zone groups enabled, a plain zone-0 update
													// clears every child row first, and that deletion
													// alone counts as a master modification.
													if (SlpUtils.GetSetting(SlpSettingId.EnablePriceZoneGroup) && nPriceZoneFlag == PriceZoneFlag.PriceZone && nPriceGroup == 0)
                                                    {
														foreach (Object child in m_aChildTables)
														{
															((SlpDbServerTable)child).DeleteChildRows(nRecNo, ref bNeedsUpdate);
															bIsMasterTableModified = bIsMasterTableModified || bNeedsUpdate;
														}
													}
                                                }

                                                // PLUの場合はESL送信データとして保存
                                                if (SlpApp.theApp.m_bConnectToEslLicense && SlpUtils.GetSetting(SlpSettingId.EnableToConnectToThePricerEsl)
													&& this.m_sName.ToUpper() == "PLUS" 
													&& nPriceZoneFlag != PriceZoneFlag.PriceZoneGroup && nPriceGroup == 0)
                                                {
                                                    // ESL records are built only for plain zone-0
                                                    // updates that carry at least one listed field;
                                                    // missing values fall back to the PLU row.
                                                    if (aRecordFieldIds.Contains(92) || aRecordFieldIds.Contains(2)
                                                     || aRecordFieldIds.Contains(63) || aRecordFieldIds.Contains(62)
                                                     || aRecordFieldIds.Contains(94) || aRecordFieldIds.Contains(177))
                                                    {
                                                        tmpEslSendData = new EslSendData();
                                                        tmpEslSendData.OpType = nOp;
                                                        tmpEslSendData.PluNo = (int)nRecNo;
														if (aRecordFieldIds.Contains(92))
														{
															tmpEslSendData.PosCode = aRow[aRecordFieldIds.IndexOf(92)].ToString();
														}
                                                        else
                                                        {
															tmpEslSendData.PosCode = row[92].ToString(); // PosCode
														}
                                                        if (aRecordFieldIds.Contains(2))
                                                        {
														    // Convert.ToByte accepts any boxed numeric type,
														    // unlike the direct casts used for the other fields.
														    tmpEslSendData.SaleMode = Convert.ToByte(aRow[aRecordFieldIds.IndexOf(2)]);
                                                        } else
                                                        {
														    tmpEslSendData.SaleMode = (byte)row[2];          // Sale Mode
                                                        }
                                                        if (aRecordFieldIds.Contains(63))
                                                        {
														    tmpEslSendData.FixPrice = (Int32)aRow[aRecordFieldIds.IndexOf(63)];
                                                        } else
                                                        {
														    tmpEslSendData.FixPrice = (Int32)row[63];    // WeighingSellingPrice
                                                        }
                                                        if (aRecordFieldIds.Contains(62))
                                                        {
														    tmpEslSendData.UnitPrice = (Int32)aRow[aRecordFieldIds.IndexOf(62)];
                                                        } else
                                                        {
														    tmpEslSendData.UnitPrice = (Int32)row[62];       // CountingSellingPrice
                                                        }
                                                        if (aRecordFieldIds.Contains(94))
                                                        {
														    tmpEslSendData.Description = aRow[aRecordFieldIds.IndexOf(94)].ToString();
                                                        } else
                                                        {
														    tmpEslSendData.Description = row[94].ToString(); // Description
                                                        }
                                                        if (aRecordFieldIds.Contains(177))
                                                        {
														    tmpEslSendData.EslDispPattern = (Int32)aRow[aRecordFieldIds.IndexOf(177)]; // EslDispPattern
                                                        } else
                                                        {
														    tmpEslSendData.EslDispPattern = (Int32)row[177]; // EslDispPattern
                                                        }

                                                    }
                                                }

                                                bModified = false;
												for (nIdx = 0; nIdx < aRow.Count &&
														 nIdx < aRecordFieldIds.Count; nIdx ++)
												{
													// The zone-aware overload receives aZoneRows and the
													// current zone id along with the PLU row.
													if (m_clientTable.UpdateAndLogValue(SlpApp.theApp.m_EventLog, sUserName, 
														(int)aRecordFieldIds[nIdx],
														row, ref aZoneRows, nPriceGroup, aRow[nIdx], bKeyCannotSet, ref bModified)) {
														bIsMasterTableModified = true;
													}
												}
												if (nOp == DataOpType.Add) {
													bModified = true;
												}
												// add to master
												if (!this.IsChildTable && batch != null)
												{
													batch.RemoveDeletion(m_clientTable.m_nTableIdx, (int)nRecNo, ref bIsBatchTableDeletionModified);
												}
												
												// Changed records are reported, and their zone rows
												// are written back through AddZoneRows, which can
												// set bIsZoneTableModified.
												if (bModified) {
													UpdateModArray(ref aModifiedRecords, ref aDeletedRecords, nRecNo, nOp);
													
													((SlpApp.PluTable)m_clientTable).AddZoneRows(
														nPriceGroup, pluZoneServerTable, nRecNo, aZoneRows,
														ref bIsZoneTableModified);
													m_clientTable.OnModifyRow(sUserName, batch != null, nRecNo, row, (System.Data.DataRow)null);
												}
											}
                                            break;
									}
                                    // ESL送信データがあれば、ESL送信リストに登録する
                                    if (tmpEslSendData != null)
                                    {
										tmpEslSendDataList.Add(tmpEslSendData);
									}
								}
								catch (Exception e) {
									// Errors are logged per record and the loop continues, unlike
									// ProcessRecordUpdates, which stops at the first error.
									string errMsg = $"Error updating database. ([Table name]={m_sName}, [Plu_No]={nRecNo.ToString()}, [Exception Message]={e.Message})";
									SlpApp.theApp.m_EventLog.LogError(errMsg);
								}
							}
						}
					}
					if (bIsMasterTableModified) {
						m_clientTable.OnModifyEnd(sUserName);
						// When the master is saved, a changed zone table forces the child tables
						// to be saved with it.
						if (bIsZoneTableModified)
							bNeedsUpdate = true;
						status = UpdateChanges(bNeedsUpdate); // update all tables if any table deleted an external row
						if (batch != null)
							batch.m_bIsModified = true;
					}
					if (bIsBatchTableDeletionModified)
					{
						status = batch.m_BatchDb.GetServerTable(0).UpdateChanges();
						batch.m_bIsModified = true;
					}

	                // ESL送信データを送信する
	                if (tmpEslSendDataList.Count > 0)
	                {
	                    SlpPricerESL sendEslObj = new SlpPricerESL(this.m_slpDb.m_dbDef.m_nId);
	                    sendEslObj.ExportFile(tmpEslSendDataList);
	                }
				}

            }
			catch (Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				status = SlpErrCode.DbUpdateError;
			}
			return status;
		}
		
		/// <summary>
		/// Applies PLU records either to the PLU table or to one of four price master child tables,
		/// chosen per record by aPriceMasters. Price master changes never create PLUs: an update
		/// for a missing PLU is logged and skipped. The result lists report PLU numbers, while
		/// nModifiedRecCount and nDeletedRecCount come from the 'recNo,priceMaster' lists and are
		/// set even when the call fails.
		/// </summary>
		public SlpErrCode ProcessPriceMasterRecordUpdates(string sUserName, SlpBatch batch,
					ArrayList aRecordFieldIds, ArrayList aRecords, ArrayList aPriceMasters, ArrayList aOps,
					out ArrayList aModifiedRecords, out ArrayList aDeletedRecords, out int nModifiedRecCount, out int nDeletedRecCount)
		{
            EslSendData tmpEslSendData = null;
            List<EslSendData> tmpEslSendDataList = new List<EslSendData>();


            DataRow row;
			DataRow priceMasterRow = null;
			// all guaranteed not null
			DataTable masterDataTable = GetDataTable();
			DataTable batchMasterTable = null;

			List<SlpDbServerTable> PriceMasterServerTables = new List<SlpDbServerTable>();
			List<DataTable> PriceMasterTables = new System.Collections.Generic.List<DataTable>();

            SlpDbServerTable priceMasterServerTable = null;
            DataTable priceMasterTable = null;

			int nRecNoIndex, nIdx;
			int nRecNoFieldIdx = -1;
			long nRecNo;
			ArrayList aRow;
			int nPriceMaster = -1;
			DataOpType nOp;
			bool bKeyCannotSet;
			bool bModified;
			bool bIsMasterTableModified = false;
			bool bIsChildTableModified = false;
			bool bIsBatchTableDeletionModified = false;
			SlpErrCode status = SlpErrCode.OK;
            bool bNeedsUpdate = false;

			nModifiedRecCount = 0;
			nDeletedRecCount = 0;
			List<string> sModifiedPriceMasterList = new System.Collections.Generic.List<string>();
			List<string> sDeletedPriceMasterList = new System.Collections.Generic.List<string>();

			aModifiedRecords = new ArrayList();
			aDeletedRecords = new ArrayList();

            // find main index
			for (nIdx = 0; nIdx < aRecordFieldIds.Count; nIdx ++)
			{
				if ((int)aRecordFieldIds[nIdx] == 0) {
					nRecNoFieldIdx = nIdx;
				} 
			}
			if (nRecNoFieldIdx == -1)
				return SlpErrCode.NoRecordNumber;

            // Child tables 1 to 4 are the price master tables, so m_aChildTables needs at least
            // five entries. Their data tables are loaded up front.
            for (int nPriceMasterIndex = 1; nPriceMasterIndex < 5; nPriceMasterIndex ++)
            {
                PriceMasterServerTables.Add((SlpDbServerTable)m_aChildTables[nPriceMasterIndex]);
                PriceMasterTables.Add(((SlpDbServerTable)m_aChildTables[nPriceMasterIndex]).GetDataTable());
            }

			try
			{
				lock(m_slpDb) {
					if (batch != null) {
						SlpDbServerTable batchMasterServerTable = batch.m_MasterDb.GetServerTable(m_sName);
						if (batchMasterServerTable != null)
							batchMasterTable = batchMasterServerTable.GetDataTable();
					}
					for (nRecNoIndex = 0; nRecNoIndex < aRecords.Count; nRecNoIndex ++)
					{
                        tmpEslSendData = null;
                        if (aOps != null && nRecNoIndex < aOps.Count)
							nOp = (DataOpType) aOps[nRecNoIndex];
						else
							nOp = DataOpType.Update;
						aRow = (ArrayList) aRecords[nRecNoIndex];
						if (nRecNoIndex < aPriceMasters.Count) {
							// The incoming value minus 2 selects the table: values 2 to 5 give 0
							// to 3, i.e. child tables 1 to 4, and any other value gives -1,
							// meaning the PLU table itself. E.g. 3 selects m_aChildTables[2]. A
							// record beyond aPriceMasters keeps the previous record's choice.
							nPriceMaster = (int)aPriceMasters[nRecNoIndex] - 2;
							if ((nPriceMaster < -1) || (nPriceMaster > 3)) {
								nPriceMaster = -1;
							}
						}
						if (aRow != null && nRecNoFieldIdx < aRow.Count && aRow[nRecNoFieldIdx] != null) {
							nRecNo = (int)aRow[nRecNoFieldIdx];
							row = FindRow(masterDataTable, nRecNo);
							if (m_clientTable.IsValidRecNo(nRecNo))
							{
                                // The price master row is looked up by PLU number in the selected
                                // child table.
                                if (nPriceMaster != -1)
                                {
									priceMasterServerTable = PriceMasterServerTables[nPriceMaster];
									priceMasterTable = PriceMasterTables[nPriceMaster];

									priceMasterRow = priceMasterServerTable.FindRow(priceMasterTable, nRecNo);
								}
								if (nOp == DataOpType.UpdateOnlyExisting && row == null)
								{
									string sError = string.Format("Because target data to update did not exist, I was not able to update it. ([Operation]={0}, [TableName]={1} [Plu_No]={2})", SlpUtils.GetDataOpTypeName(nOp), m_sName, nRecNo.ToString());
									SlpApp.theApp.m_EventLog.LogMessage(sError);
									continue;
								}
								try
								{
									switch (nOp)
									{
										case DataOpType.Delete:								
											if (row != null)
											{
                                                // Deleting with -1 removes the PLU and all its child
                                                // rows. A price master selection deletes only that
                                                // table's row and leaves the PLU.
                                                if (nPriceMaster == -1)
                                                {
                                                    // ここで対象テーブルがPLUの場合は、ESL送信データを作成する
                                                    if (SlpApp.theApp.m_bConnectToEslLicense && SlpUtils.GetSetting(SlpSettingId.EnableToConnectToThePricerEsl))
                                                    {
														tmpEslSendData = new EslSendData();
														tmpEslSendData.OpType = DataOpType.Delete;
														tmpEslSendData.PluNo = (int)nRecNo;
														tmpEslSendData.PosCode = row[92].ToString(); // PosCode

													}
                                                    m_clientTable.OnDeleteRow(sUserName, batch != null, nRecNo);
													row.Delete();
													// applies deletions to child tables
													foreach (Object child in m_aChildTables)
													{
														((SlpDbServerTable)child).DeleteChildRows(nRecNo, ref bNeedsUpdate);
													}
													bIsMasterTableModified = true;
													m_clientTable.LogDeletion(SlpApp.theApp.m_EventLog, sUserName, nRecNo.ToString());
												}
                                                else if (priceMasterRow != null)
											    {
													priceMasterServerTable.m_clientTable.OnDeleteRow(sUserName, false, nRecNo);
													priceMasterRow.Delete();
													bIsMasterTableModified = true;
													bIsChildTableModified = true;

													priceMasterServerTable.m_clientTable.LogDeletion(SlpApp.theApp.m_EventLog, sUserName, nRecNo.ToString());
											    }
											}
                                            if (nPriceMaster == -1 && batch != null)
											{
												batch.AddDeletion(m_clientTable.m_nTableIdx, (int)nRecNo, ref bIsBatchTableDeletionModified);
											}
                                            // A price master deletion is reported as an Update of
                                            // the PLU, since the PLU remains, and as a deletion in
                                            // the price master list.
                                            if (nPriceMaster > -1 && priceMasterServerTable.m_clientTable.IsValidRecNo(nRecNo))
                                            {
												UpdateModArray(ref aModifiedRecords, ref aDeletedRecords, nRecNo, DataOpType.Update);
												UpdateModPriceMasterArray(sModifiedPriceMasterList, sDeletedPriceMasterList, nRecNo, nPriceMaster, nOp);
										    }
                                            else if (m_clientTable.IsValidRecNo(nRecNo))
                                            {
												UpdateModArray(ref aModifiedRecords, ref aDeletedRecords, nRecNo, nOp);
												UpdateModPriceMasterArray(sModifiedPriceMasterList, sDeletedPriceMasterList, nRecNo, nPriceMaster, nOp);
											}
											break;
										case DataOpType.Add:
										case DataOpType.Update:
										case DataOpType.UpdateOnlyExisting:
											// A missing PLU is created only for the PLU table. A
											// price master record for an unknown PLU is skipped,
											// and the log shows the price master as nPriceMaster +
											// 1.
											if (row == null) {
												if (nPriceMaster == -1) {
													// create new plu
													row = masterDataTable.NewRow();
													if (batch != null) {
														DataRow masterTmpRow = batchMasterTable.Rows.Find(nRecNo);
														if (masterTmpRow != null) {
															m_clientTable.CopyRowValues(row, masterTmpRow);
														} else {
															m_clientTable.SetDefaults(row, nRecNo);
														}
													} else {
														m_clientTable.SetDefaults(row, nRecNo);
													}														
													masterDataTable.Rows.Add(row);
													bKeyCannotSet = true;
												} else {
													// No PLU in PriceMaster - ie ignore update											
													SlpApp.theApp.m_EventLog.LogMessage(
														string.Format("Since the PLU table is unregistered it will skip.(PLU_No={0}, PriceMaster={1})",
														nRecNo.ToString(), (nPriceMaster + 1).ToString()));
													continue;
												}
											} else if (nOp == DataOpType.Add) {
                                                if (nPriceMaster == -1)
                                                {
                                                    m_clientTable.SetDefaults(row, nRecNo);
                                                    bKeyCannotSet = false;

                                                    foreach (Object child in m_aChildTables)
                                                    {
                                                        ((SlpDbServerTable)child).DeleteChildRows(nRecNo, ref bNeedsUpdate);
                                                    }
                                                }
                                                else
                                                {
                                                    // Add for a price master resets or creates that
                                                    // table's row only; the PLU row is untouched.
                                                    if (priceMasterRow == null)
                                                    {
														priceMasterRow = priceMasterTable.NewRow();
														priceMasterServerTable.m_clientTable.SetDefaults(priceMasterRow, nRecNo);
														priceMasterTable.Rows.Add(priceMasterRow);
														bKeyCannotSet = true;
													}
                                                    else
                                                    {
														priceMasterServerTable.m_clientTable.SetDefaults(priceMasterRow, nRecNo);
														bKeyCannotSet = false;

													}
													bIsChildTableModified = true;
												}
                                            } else {

                                                // Update for a price master creates the row from
                                                // defaults when it is missing; the fields are then
                                                // applied to it.
                                                if (nPriceMaster > -1 && priceMasterRow == null)
                                                {
													priceMasterRow = priceMasterTable.NewRow();
													priceMasterServerTable.m_clientTable.SetDefaults(priceMasterRow, nRecNo);
													priceMasterTable.Rows.Add(priceMasterRow);
												}
												bKeyCannotSet = false;
											}

                                            // PLUの場合はESL送信データとして保存
                                            if (SlpApp.theApp.m_bConnectToEslLicense && SlpUtils.GetSetting(SlpSettingId.EnableToConnectToThePricerEsl) && nPriceMaster == -1)
                                            {
                                                // ESL records are only built for PLU table changes
                                                // here, with incoming values preferred over the
                                                // row's current ones.
                                                if (aRecordFieldIds.Contains(92) || aRecordFieldIds.Contains(2)
                                                 || aRecordFieldIds.Contains(63) || aRecordFieldIds.Contains(62)
                                                 || aRecordFieldIds.Contains(94) || aRecordFieldIds.Contains(177))
                                                {
                                                    tmpEslSendData = new EslSendData();
                                                    tmpEslSendData.OpType = nOp;
                                                    tmpEslSendData.PluNo = (int)nRecNo;
                                                    if (aRecordFieldIds.Contains(92))
                                                    {
														tmpEslSendData.PosCode = aRow[aRecordFieldIds.IndexOf(92)].ToString();
													} else
                                                    {
														tmpEslSendData.PosCode = row[92].ToString(); // PosCode
													}
                                                    if (aRecordFieldIds.Contains(2))
                                                    {
														tmpEslSendData.SaleMode = (byte)aRow[aRecordFieldIds.IndexOf(2)];
													} else
                                                    {
														tmpEslSendData.SaleMode = (byte)row[2];          // Sale Mode
													}
                                                    if (aRecordFieldIds.Contains(63))
                                                    {
														tmpEslSendData.FixPrice = (Int32)aRow[aRecordFieldIds.IndexOf(63)];
													} else
                                                    {
														tmpEslSendData.FixPrice = (Int32)row[63];    // WeighingSellingPrice
													}
                                                    if (aRecordFieldIds.Contains(62))
                                                    {
														tmpEslSendData.UnitPrice = (Int32)aRow[aRecordFieldIds.IndexOf(62)];
													} else
                                                    {
														tmpEslSendData.UnitPrice = (Int32)row[62];       // CountingSellingPrice
													}
                                                    if (aRecordFieldIds.Contains(94))
                                                    {
														tmpEslSendData.Description = aRow[aRecordFieldIds.IndexOf(94)].ToString();
													} else
                                                    {
														tmpEslSendData.Description = row[94].ToString(); // Description
													}
                                                    if (aRecordFieldIds.Contains(177))
                                                    {
														tmpEslSendData.EslDispPattern = (Int32)aRow[aRecordFieldIds.IndexOf(177)]; // EslDispPattern
													} else
                                                    {
														tmpEslSendData.EslDispPattern = (Int32)row[177]; // EslDispPattern
													}
												}
                                            }

											bModified = false;
											for (nIdx = 0; 
												nIdx < aRow.Count && nIdx < aRecordFieldIds.Count; nIdx++)
											{
												// With -1, each field updates the PLU row. Otherwise
												// the price master's own UpdateAndLogValueSpecial
												// writes into priceMasterRow.
												if (nPriceMaster == -1) {
													if (m_clientTable.UpdateAndLogValue(SlpApp.theApp.m_EventLog, sUserName, 
														(int)aRecordFieldIds[nIdx],
														row, aRow[nIdx], bKeyCannotSet, ref bModified)) {
														bIsMasterTableModified = true;
													}
												} else {
													ArrayList aChildRow = null;
													if (((SlpApp.PriceMasterTable)priceMasterServerTable.m_clientTable).UpdateAndLogValueSpecial(SlpApp.theApp.m_EventLog, sUserName, 
													   (int)aRecordFieldIds[nIdx],
													   priceMasterRow, ref aChildRow, 0, aRow[nIdx], bKeyCannotSet, ref bModified)) {
													   bIsMasterTableModified = true;
													}
												}
											}
                                            if (nOp == DataOpType.Add) {
												bModified = true;
											}

											if (nPriceMaster == -1 && batch != null) {
													batch.RemoveDeletion(m_clientTable.m_nTableIdx, (int)nRecNo, ref bIsBatchTableDeletionModified);
											}
											if (bModified) {
												UpdateModArray(ref aModifiedRecords, ref aDeletedRecords, nRecNo, nOp);
												UpdateModPriceMasterArray(sModifiedPriceMasterList, sDeletedPriceMasterList, nRecNo, nPriceMaster, nOp);

                                                if (nPriceMaster == -1)
                                                {
													m_clientTable.OnModifyRow(sUserName, batch != null, nRecNo, row, (System.Data.DataRow)null);
												} else {
													priceMasterServerTable.m_clientTable.OnModifyRow(sUserName, false, nRecNo, priceMasterRow, (System.Data.DataRow)null);
													bIsChildTableModified = true;
												}
											}
											break;
									}
                                    // ESL送信データがあれば、ESL送信リストに登録する
                                    if (tmpEslSendData != null)
                                    {
                                        tmpEslSendDataList.Add(tmpEslSendData);
                                    }

                                }
								catch (Exception e) {
									string errMsg = $"Error updating database. ([Table name]={m_sName}, [Plu_No]={nRecNo.ToString()}, [Exception Message]={e.Message})";
									SlpApp.theApp.m_EventLog.LogError(errMsg);
								}
							}
						}
					}
					if (bIsMasterTableModified) {
						m_clientTable.OnModifyEnd(sUserName);
						if (bIsChildTableModified) {
							bNeedsUpdate = true;
						}
						status = UpdateChanges(bNeedsUpdate); // update all tables if any table deleted an external row
						if (batch != null)
							batch.m_bIsModified = true;
					}
					if (bIsBatchTableDeletionModified)
					{
						status = batch.m_BatchDb.GetServerTable(0).UpdateChanges();
						batch.m_bIsModified = true;
					}

	                // ESL送信データを送信する
	                if (tmpEslSendDataList.Count > 0)
	                {
	                    SlpPricerESL sendEslObj = new SlpPricerESL(this.m_slpDb.m_dbDef.m_nId);
	                    sendEslObj.ExportFile(tmpEslSendDataList);
	                }
				}

            }
			catch (Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				status = SlpErrCode.DbUpdateError;
			}
			// The counts come from the price master lists, not from aModifiedRecords or
			// aDeletedRecords.
			nModifiedRecCount = sModifiedPriceMasterList.Count;
			nDeletedRecCount = sDeletedPriceMasterList.Count;
			return status;
		}
		#endregion
		#region data access member functions
		/// <summary>
		/// Writes each column as 'name = value' to the console.
		/// </summary>
		public void DumpRow(DataRow row)
		{
			foreach(DataColumn col in row.Table.Columns)
				Console.WriteLine("{0} = {1}", col.ColumnName, row[col.ColumnName].ToString());
		}
		/// <summary>
		/// Returns this table from the shared DataSet, first filling it through m_da when it is
		/// load-on-demand and not yet present. A failed load is logged and yields null. A table
		/// that is neither present nor load-on-demand also yields null, since the DataSet indexer
		/// returns null for an unknown name.
		/// </summary>
		public DataTable GetDataTable()
		{
			if (m_bIsLoadOnDemand == true && (!this.m_slpDb.m_dataSet.Tables.Contains(this.m_sName)))
			{
				try
				{
					LoadData(this.m_slpDb.m_dataSet, m_da);
				}
				catch (Exception e)
				{
					SlpApp.theApp.m_EventLog.LogException(e);
					return null;
				}
			}
			return this.m_slpDb.m_dataSet.Tables[m_sName];
		}
		public void LoadData(DataSet ds, DbDataAdapter da)
		{
			// AddWithKey brings in the primary key from the store. The merge and lookup code
			// depends on it for Rows.Contains and Rows.Find.
			da.MissingSchemaAction = MissingSchemaAction.AddWithKey;
			da.Fill(ds, m_sName);
		}
		#endregion
	}
}
