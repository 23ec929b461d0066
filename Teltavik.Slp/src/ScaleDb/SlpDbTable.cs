/*
 * Abstract base for one database table. A subclass declares its columns in AddTableFields, which
 * the base constructor calls, and AddField files each SlpDbField by field id. Typed getters and
 * setters reach DataRow cells through each field's column index and fall back to defaults on
 * missing fields, DBNull or conversion errors. Comms helpers either format a row value into an
 * SlpCommsSerialize message or parse it back, depending on IsWriting. Thin wrappers forward reads,
 * updates and deletes to SlpDbServer and turn exceptions into InternalSoftError. Net4 receive
 * parsing, comparison against scale rows, logging and overridable hooks complete the class.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;

using Teltavik.Slp;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;


namespace Teltavik.Slp.ScaleDb
{
// Base Single Table Class

[Serializable]
abstract public class SlpDbTable
{
    /// <summary>
    /// Write-only. GetKeyValues and AddChildTable use m_serverTable, so it must be assigned before
    /// they are called. The backing field is NonSerialized and is null again after deserialization.
    /// </summary>
    public SlpDbServerTable ServerTable {
        set { m_serverTable = value; }
    }

    // Table Definition Members
	public	string		m_sName;
	/// <summary>
	/// Table number. The server wrappers cast it to SlpDataTableId, SlpSTranTableId or
	/// SlpProdTableId, so the same value is read against whichever enum the called method uses;
	/// IsChildTable tests it against a fixed bound.
	/// </summary>
	public	int			m_nTableIdx;
	/// <summary>
	/// Indexed by field id. AddField creates it with FieldCnt null slots, so fields may be declared
	/// in any order and unused ids stay null; every loop over it skips nulls.
	/// </summary>
	public	ArrayList	m_aFields;
	/// <summary>
	/// Passed to every SlpDbServer call; set through SessionId.
	/// </summary>
	private	int			m_nSessionId = -1;			// used by DbTables in client only

    /// <summary>
    /// Target of all server wrappers. While it is null, every wrapper call throws inside its try
    /// block and returns InternalSoftError.
    /// </summary>
    [NonSerialized]
    private SlpDbServer m_slpDbServer;	// not set in client db tables

    /// <summary>
    /// Set to the scale's name at the start of each compare.
    /// </summary>
    private string m_CompareScaleNameBefore;

    [NonSerialized]
    protected SlpDbServerTable m_serverTable;	// not set in client db tables

    public string m_sNet4RequestDesc = "";

    /// <summary>
    /// AddTableFields is dispatched virtually from the base constructor. The derived override
    /// therefore runs after the derived field initializers but before the derived constructor body.
    /// FieldCnt, which AddField reads, is dispatched the same way, so it must not depend on state
    /// set in a derived constructor body.
    /// </summary>
    public SlpDbTable()
    {
	    // Define table fields
	    AddTableFields();
    }

	/// <summary>
	/// Convert the row version to the newer version.
	/// </summary>
	/// <param name="dest">destination row</param>
	/// <param name="src">source row</param>
	/// <param name="nOldVersion">old version number</param>
	/// <param name="nCount">row count</param>
	public virtual void ConvertRowVersion(DataRow dest, DataRow src, int nOldVersion, long nCount)
	{
	}

	/// <summary>
	/// Gets the additional SQL statement used when SQL Server table updated.
	/// </summary>
	/// <returns>SQL statement</returns>
    public virtual string GetCustomUpdateSql()
	{
		return "";
	}

    /// <summary>
    /// Gets the additional SQL statement used when SQL Server table deleted.
    /// </summary>
    /// <returns>SQL statement</returns>
	public virtual string GetCustomDeleteSql()
	{
		return "";
	}

    /// <summary>
    /// Sets the session ID.
    /// </summary>
	public int SessionId {
	    set { m_nSessionId = value; }
	}

	public SlpDbServer slpDbServer {
	set { m_slpDbServer = value; }}

	/// <summary>
	/// Names of the child server tables registered through AddChildTable, in the order they were
	/// added.
	/// </summary>
	public ArrayList m_aChildTableNames = new ArrayList();

	/// <summary>
	/// Gets the table smallest record no.
	/// </summary>
	/// <returns>smallest record no</returns>
	public virtual int MinRecNo {
	    // Lowest valid record number; IsValidRecNo combines it with MaxRecNo.
	    get { return 1; }
	}

    	/// <summary>
    	/// Implementations call AddField once per column; this runs during base construction.
    	/// </summary>
    	public abstract void AddTableFields();

	/// <summary>
	/// Gets the number of pre-defined field items.
	/// </summary>
	/// <returns>number of field items</returns>
	public abstract int FieldCnt {
	    // Number of field id slots; valid field ids run from 0 to FieldCnt - 1.
	    get;}

	/// <summary>
	/// Gets the table largest record no.
	/// </summary>
	/// <returns>largest record no</returns>
	public abstract long MaxRecNo {
	    get;}

	/// <summary>
	/// Gets a summary string of the row.
	/// </summary>
	/// <param name="row">A DataRow containing the row</param>
	/// <returns>row summary string</returns>
	public virtual string GetRowSummary(DataRow row) 
    {
        // Combines the display name of the table id with the record number from field 0, giving
        // "name #12" for record 12.
        return string.Format("{0} #{1}", SlpUtils.GetSlpDataTableName((SlpDataTableId)m_nTableIdx), GetRecordNo(row));
    }

    /// <summary>
    /// Decided by number alone: any table index above 177 counts as a child table, independently of
    /// the m_bIsChildTable flag that AddChildTable sets on server tables.
    /// </summary>
    public bool IsChildTable => m_nTableIdx > 177;

    /// <summary>
    /// Registers the child on the server table, remembers its name locally and flags it as a child.
    /// m_serverTable must be set. Adding the same child twice puts it in both lists twice.
    /// </summary>
    public void AddChildTable(SlpDbServerTable childServerTable)
    {
        m_serverTable.m_aChildTables.Add(childServerTable);
        m_aChildTableNames.Add(childServerTable.m_sName);
        childServerTable.m_bIsChildTable = true;
    }

    /// <summary>
    /// Format strings loaded from resources when the object is created; CompareRowData fills
    /// sCompareDetailFmt with the field name, the scale value and the database value, in that
    /// order.
    /// </summary>
    private string sCompareDetailFmt = Teltavik.Slp.Resource.ResourceManage.GetString("CompareNGDetail");
    private string sCompareNGDetailDesc = Teltavik.Slp.Resource.ResourceManage.GetString("CompareNGDetailDesc");

    /// <summary>
    /// Inclusive range check; with MinRecNo 1 and a MaxRecNo of 500, numbers 1 and 500 pass while 0
    /// and 501 fail.
    /// </summary>
    public virtual bool IsValidRecNo(long nRecNo)
	{
	    return (MinRecNo <= nRecNo && nRecNo <= MaxRecNo);
	}

	/// <summary>
	/// Gets if current db table row is availabe. (Eg.Plu row is active)
	/// </summary>
	/// <param name="row">A DataRow containing the row</param>
	/// <returns>true/false</returns>
	public virtual bool IsActive(DataRow row)
	{
	    // The base treats every row as active.
	    return true;
	}

	/// <summary>
	/// The base leaves both range arguments unchanged.
	/// </summary>
	public virtual void GetNextPermittedRecRange(SlpUser user, ref long nStartRecNo, ref long nEndRecNo)
	{
	}

	/// <summary>
	/// Remove the rows that the user doesn't have permission to modify.
	/// </summary>
    /// <param name="dataTable">table containing the rows</param>
    /// <param name="user">a SlpUser object containing user permissions</param>
	public virtual void RemoveExcludedRows(DataTable dataTable, SlpUser user)
	{
	}

	/// <summary>
	/// Adds a field definition.
	/// </summary>
	/// <param name="sColName">field name</param>
	/// <param name="nType">field type</param>
	/// <param name="nFieldId">field id</param>
	protected void AddField(string sColName, dbType nType,  int nFieldId)
	{
	    // Text and long binary fields need a size, because SetValue cuts strings to m_nSize and
	    // GetSqlDataType writes the size into the column type; every other type is stored with
	    // size 0.
	    if (nType == dbType.dbLongBinary || nType == dbType.dbText)
	    {
            throw new SlpDbException("AddField error : A length must be specified for Text and LongBinary fields");
	    }

	    // Created on first use with FieldCnt null entries so that assignment by index works. An id
	    // at or beyond FieldCnt makes the ArrayList indexer throw ArgumentOutOfRangeException, and
	    // a second call with the same id replaces the first definition.
	    if (m_aFields == null)
	    {
	        m_aFields = new ArrayList(FieldCnt);
	        for (int z = 0; z < FieldCnt; z++)
	        {
	            m_aFields.Add(null);
	        }
	    }
	    SlpDbField field = new SlpDbField(sColName, nType, nFieldId, 0);
	    m_aFields[nFieldId] = field;
	}

	/// <summary>
	/// Adds a field definition.
	/// </summary>
	/// <param name="sColName">field name</param>
	/// <param name="nType">field type</param>
	/// <param name="nFieldId">field id</param>
	/// <param name="nLen">field size</param>
	protected void AddField(string sColName, dbType nType,  int nFieldId, int nLen)
	{
	    // Accepts any type and any size without checks.
	    if (m_aFields == null)
	    {
	        m_aFields = new ArrayList(FieldCnt);
	        for (int z = 0; z < FieldCnt; z++)
	        {
	            m_aFields.Add(null);
	        }
	    }
		SlpDbField field = new SlpDbField(sColName, nType, nFieldId, nLen);
	    m_aFields[nFieldId] = field;
	}

	/// <summary>
	/// Gets the db table field by id.
	/// </summary>
	/// <param name="nFieldId">field id</param>
	/// <returns>a SlpDbField instance</returns>
	public SlpDbField GetField(int nFieldId)
	{
	    // The id is checked against FieldCnt, not against the list size; an undefined slot also
	    // gives null.
	    if (0 <= nFieldId && nFieldId < FieldCnt && m_aFields[nFieldId] != null)
	    {
	        return (SlpDbField)m_aFields[nFieldId];
	    }
	    else
	    {
	        return null;
	    }
	}

	/// <summary>
	/// Gets the db table field by name.
	/// </summary>
	/// <param name="sFieldName">field name</param>
	/// <returns>a SlpDbField instance</returns>
	public SlpDbField GetField(string sFieldName)
	{
	    // Exact, case-sensitive match on m_sName; if names repeat, the lowest field id wins, and
	    // null means no match.
	    SlpDbField field = null;

	    foreach (SlpDbField aField in m_aFields)
		{
		    if (aField != null && aField.m_sName == sFieldName)
		    {
		        field = aField;
		        break;
		    }
		}
	    return field;
	}

	/// <summary>
	/// Gets the db table field index in the column.
	/// </summary>
	/// <param name="nFieldId">field id</param>
	/// <returns>field index</returns>
	public int GetFieldColumnIdx(int nFieldId)
	{
	    // Returns -1 both for an unknown field and for a field whose column index was never
	    // assigned; the getters and setters check for a negative index rather than for null.
	    SlpDbField field = GetField(nFieldId);
	    if (field != null)
	    {
	        return field.m_nColumnIdx;
	    }
	    else
	    {
	        return -1;
	    }
	}
	//=================================================================
	/// <summary>
	/// Copy table field values from source row to destination row.
	/// </summary>
	/// <param name="dest">destination row</param>
	/// <param name="src">source row</param>
	/// <returns>true/false</returns>
	public bool CopyRowValues(DataRow dest, DataRow src)
	{

	    // Copies only the cells of defined fields that have a column index; other columns of dest
	    // stay as they are. If a copy fails part way, the earlier cells are already written; the
	    // exception is logged and false is returned.
	    bool bResult = true;
		try
		{
			foreach (SlpDbField field in m_aFields)
			{
			    if (field != null)
			    {
			        if (field.m_nColumnIdx >= 0)
			        {
			            dest[field.m_nColumnIdx] = src[field.m_nColumnIdx];
			        }
			    }
			}
		} catch (Exception ex)
		{
		    SlpApp.theApp.m_EventLog.LogException(ex);
		    bResult = false;
		}
		return bResult;
	}

	/// <summary>
	/// Copy table field values from source row to destination row and excludes the specific value.
	/// </summary>
	/// <param name="dest">destination row</param>
	/// <param name="src">source row</param>
    /// <param name="aExcludeFieldIds">exculded field ID array</param>
	/// <returns>true/false</returns>
	public bool CopyRowValuesExclSpecFields(DataRow dest, DataRow src, ArrayList aExcludeFieldIds)
	{

	    bool bResult = true;
	    try
	    {
	        foreach (SlpDbField field in m_aFields)
		    {
                // ArrayList.Contains compares boxed values with Equals, so aExcludeFieldIds must
                // hold ints: a boxed long 3 does not match field id 3.
                if ((field != null  &&  !aExcludeFieldIds.Contains(field.m_nFieldId)) && 
                        field.m_nColumnIdx >= 0)
		        {
		            dest[field.m_nColumnIdx] = src[field.m_nColumnIdx];
		        }
		        
		    }
	    }
	    catch (Exception ex)
	    {
            SlpApp.theApp.m_EventLog.LogException(ex);
		    bResult = false;
	    }

		return bResult;
		
	}

	/// <summary>
	/// Compares the destination row to the source row and see if the values are different.
	/// </summary>
	/// <param name="row1">destination row</param>
	/// <param name="row2">source row</param>
	/// <returns>true/false</returns>
    public bool IsRowModified(DataRow row1, DataRow row2)
	{
	    // Returns true at the first defined field whose values differ after conversion by its
	    // dbType; a field where both cells are DBNull counts as equal. Text and long binary
	    // compare lower-cased, so "Apple" against "apple" is unchanged. A conversion error, such
	    // as DBNull on only one side of a numeric or date field, is logged and reported as
	    // modified, whereas for text DBNull converts to "" and equals an empty string.
	    try
	    {
	        foreach (SlpDbField field in m_aFields)
		    {
			    if (field != null)
			    {
			        if ((row1[field.m_nColumnIdx] is System.DBNull) && (row2[field.m_nColumnIdx] is System.DBNull))
			        {
			            // OK
			        }
			        else
			        {
			            switch (field.m_nType)
			            {
			                case dbType.dbDate:
			                    {
			                        // Dates compare to the tick, so values that differ only in
			                        // milliseconds count as modified.
			                        if (System.Convert.ToDateTime(row1[field.m_nColumnIdx]) !=
			                            System.Convert.ToDateTime(row2[field.m_nColumnIdx]))
			                        {
			                            return true;
			                        }
			                        break;
			                    }
			                case dbType.dbInteger:
			                    {
			                        // Values are converted before comparing, so an int 5 in one
			                        // row and a long 5 in the other are equal.
			                        if (System.Convert.ToInt32(row1[field.m_nColumnIdx]) !=
			                            System.Convert.ToInt32(row2[field.m_nColumnIdx]))
			                        {
			                            return true;
			                        }
			                        break;
			                    }
			                case dbType.dbText:
			                case dbType.dbLongBinary:
			                    {
			                        if (System.Convert.ToString(row1[field.m_nColumnIdx]).ToLower() !=
			                            System.Convert.ToString(row2[field.m_nColumnIdx]).ToLower())
			                        {
			                            return true;
			                        }
			                        break;
			                    }
							case dbType.dbByte:
								{
									if (System.Convert.ToByte(row1[field.m_nColumnIdx]) !=
										System.Convert.ToByte(row2[field.m_nColumnIdx]))
									{
										return true;
									}
									break;
								}
							case dbType.dbDecimal:
								{
									if (System.Convert.ToDecimal(row1[field.m_nColumnIdx]) !=
										System.Convert.ToDecimal(row2[field.m_nColumnIdx]))
									{
										return true;
									}
									break;
								}
							case dbType.dbShortInt:
								{
									if (System.Convert.ToInt16(row1[field.m_nColumnIdx]) !=
										System.Convert.ToInt16(row2[field.m_nColumnIdx]))
									{
										return true;
									}
									break;
								}
							case dbType.dbBinImage:
								{
									// Byte arrays are compared by length and then byte by byte;
									// anything other than two byte arrays, such as DBNull on one
									// side, counts as modified.
									if((row1[field.m_nColumnIdx] is byte[])
										&& (row2[field.m_nColumnIdx] is byte[]))
									{
										int nRowLen1 = ((byte[])row1[field.m_nColumnIdx]).Length;
										int nRowLen2 = ((byte[])row2[field.m_nColumnIdx]).Length;

										if(nRowLen1!= nRowLen2)
										{
											return true;
										}

										for(int i=0; i<nRowLen1;++i)
										{
											if(((byte[])row1[field.m_nColumnIdx])[i]!= ((byte[])row2[field.m_nColumnIdx])[i])
											{
												return true;
											}
										}
									}
									else
									{
										return true;//For the safey point of view.
									}
									break;
								}
                            // dbNone and any other type are compared as Int32.
                            default:
                                {
                                    if (System.Convert.ToInt32(row1[field.m_nColumnIdx]) !=
                                        System.Convert.ToInt32(row2[field.m_nColumnIdx]))
                                    {
                                        return true;
                                    }
                                    break;
                                }
			            }
			        }
			    }
		    }
	    }
	    catch (Exception ex)
	    {
            SlpApp.theApp.m_EventLog.LogException(ex);
		    return true;
	    }
	    return false;
	}

	/// <summary>
	/// Gets the key values of the row.
	/// </summary>
	/// <param name="dataRow">A DataRow containing the row</param>
	/// <returns>values array</returns>
	public object[] GetKeyValues(DataRow dataRow)
	{
	    // Builds the key values in order: the primary index name first, then each additional index
	    // name. Example: additional names {"Zone"} give a two-element array holding the row's
	    // index value and its Zone value. Requires m_serverTable; an unknown column name makes
	    // DataRow throw.
	    int nIndexFieldCount = 1;
	    if (m_serverTable.m_sAdditionalIndexNames != null)
	    {
	        nIndexFieldCount = nIndexFieldCount + m_serverTable.m_sAdditionalIndexNames.Length;
	    }
	    object[] aIndexFieldValues = new object[nIndexFieldCount];

	    aIndexFieldValues[0] = dataRow[m_serverTable.m_sIndexName];
	    for (int z = 1; z < aIndexFieldValues.Length; z++)
	    {
	        aIndexFieldValues[z] = dataRow[m_serverTable.m_sAdditionalIndexNames[z-1]];
	    }
	    return aIndexFieldValues;
	}

	/// <summary>
	/// Gets the db table record number.
	/// </summary>
	/// <param name="dataRow">A DataRow containing the row</param>
	/// <returns>record no</returns>
	public long GetRecordNo(DataRow dataRow)
	{
	    // Field id 0 holds the record number; a null row, a missing field, DBNull or a failed
	    // conversion all return 0.
	    return GetLongValue(dataRow, 0);
	}

	public long GetRecordNo(DataRow dataRow, out long actionNo)
	{
	    // Field id 1 is returned as actionNo, with the same fallbacks to 0.
	    actionNo = GetLongValue(dataRow, 1);
        return GetLongValue(dataRow, 0);
	}

	/// <summary>
	/// Gets the db table integer type value.
	/// </summary>
	/// <param name="dataRow">A DataRow containing the row</param>
	/// <param name="nFieldId">field id</param>
	/// <returns>database table field value</returns>
	public int GetNumericValue(DataRow dataRow, int nFieldId)
	{
	    // A null row, an unknown field and DBNull all give 0, and only the unknown field is
	    // logged. Unlike the other getters, a conversion failure is rethrown: text "abc", or a
	    // value above Int32.MaxValue, reaches the caller as an exception. A decimal 2.5 becomes 2
	    // and 3.5 becomes 4, because Convert.ToInt32 rounds to even.
	    if (dataRow == null)
	    {
	        return 0;
	    }

	    int nRet = 0;

	    try
	    {
	        int nColumnIndex = GetFieldColumnIdx(nFieldId);
	        if (nColumnIndex < 0)
	        {
                SlpApp.theApp.m_EventLog.LogDebug(GetType().Name, string.Format("Field is not found. (Field ID = {0})", nFieldId));
	            return 0;
	        }
	        if (dataRow[nColumnIndex] is DBNull)
	        {
	            return 0;
	        }
		    nRet = Convert.ToInt32(dataRow[nColumnIndex]);
	    }
	    catch (Exception ex)
	    {
	        throw ex;
		}
		return nRet;
	}

	/// <summary>
	/// Gets the db table long type value.
	/// </summary>
	/// <param name="dataRow">A DataRow containing the row</param>
	/// <param name="nFieldId">field id</param>
	/// <returns>database table field value</returns>
	public long GetLongValue(DataRow dataRow, int nFieldId)
	{
	    // Same lookup as GetNumericValue, but conversion errors are swallowed and return 0, so a
	    // stored 0 cannot be told apart from a failed read.
	    if (dataRow == null)
	    {
	        return 0;
	    }

	    long fVal = 0;

	    try
	    {
	        int nColumnIndex = GetFieldColumnIdx(nFieldId);
	        if (nColumnIndex < 0)
	        {
	            SlpApp.theApp.m_EventLog.LogDebug(GetType().Name, string.Format("Field is not found. (Field ID = {0})", nFieldId));
	            return 0;
	        }

	        if (dataRow[nColumnIndex] is DBNull)
	        {
	            return 0;
		    }
			fVal = Convert.ToInt64(dataRow[nColumnIndex]);
	    }
	    catch (Exception)
	    {
        }
        return fVal;
	}

	/// <summary>
	/// Gets the db table decimal type value.
	/// </summary>
	/// <param name="dataRow">A DataRow containing the row</param>
	/// <param name="nFieldId">field id</param>
	/// <returns>database table field value</returns>
	public decimal GetDecimalValue(DataRow dataRow, int nFieldId)
	{
	    // Same fallbacks as GetLongValue, returning decimal 0.
	    if (dataRow == null)
	    {
	        return 0;
	    }

	    decimal fVal = 0;

	    try
	    {
	        int nColumnIndex = GetFieldColumnIdx(nFieldId);
	        if (nColumnIndex < 0)
	        {
                SlpApp.theApp.m_EventLog.LogDebug(GetType().Name, string.Format("Field is not found. (Field ID = {0})", nFieldId));
	            return 0;
	        }

	        if (dataRow[nColumnIndex] is DBNull)
	        {
	            return 0;
	        }
	        fVal = Convert.ToDecimal(dataRow[nColumnIndex]);
	    }
	    catch (Exception)
	    {
	    }
	    return fVal;
	}


	/// <summary>
	/// Gets the db table string type value.
	/// </summary>
	/// <param name="dataRow">A DataRow containing the row</param>
	/// <param name="nFieldId">field id</param>
	/// <returns>database table field value</returns>
	public string GetStringValue(DataRow dataRow, int nFieldId)
	{
	    // Decimal cells are formatted by SlpConvert.GetDecString and returned at once. Any other
	    // cell uses ToString, so DBNull gives "" and dates follow the current culture's format. A
	    // null row or an unknown field gives "".
	    if (dataRow == null)
	    {
	        return "";
	    }

	    string sVal = "";
	    int nColumnIndex = -1;
	    try
	    {
	        nColumnIndex = GetFieldColumnIdx(nFieldId);
	        if (nColumnIndex < 0)
	        {
                SlpApp.theApp.m_EventLog.LogDebug(GetType().Name, string.Format("Field is not found. (Field ID = {0})", nFieldId));
	            return "";
	        }

			// The test is by type name, so only System.Decimal cells take the GetDecString path.
			if(dataRow[nColumnIndex].GetType().Name == "Decimal")
			{
				sVal = Utils.SlpConvert.GetDecString(dataRow[nColumnIndex].ToString());
				return sVal;
			}
            else
            {
				sVal = dataRow[nColumnIndex].ToString();
            }
	    }
	    catch (Exception)
	    {
		    // Log error...
            var exValue = "";
            // The catch block reports the field id, the cell's type name and its value, writing
            // "null" for DBNull, and the method then returns whatever sVal held.
            if (dataRow[nColumnIndex] is DBNull)
            {
                exValue = "null";
            }
            else
            {
                exValue = dataRow[nColumnIndex].ToString();
            }
            SlpApp.theApp.m_EventLog.LogDebug(GetType().Name, string.Format("Failed to acquire character string data. (nFieldId = {0}, Data Type = {1}, Value = {2})", nFieldId, dataRow[nColumnIndex].GetType().Name, exValue));
	    }
		return sVal;
	}

	/// <summary>
	/// Gets the db table DateTime type value.
	/// </summary>
	/// <param name="dataRow">A DataRow containing the row</param>
	/// <param name="nFieldId">field id</param>
	/// <returns>database table field value</returns>
	public DateTime GetDateValue(DataRow dataRow, int nFieldId)
	{
	    // DateTime.MinValue stands for every failure case: null row, unknown field, DBNull or
	    // failed conversion. Unlike the numeric getters, nothing is logged here.
	    if (dataRow == null)
	    {
	        return DateTime.MinValue;
	    }

	    DateTime dtVal = DateTime.MinValue;

	    try
	    {
	        int nColumnIndex = GetFieldColumnIdx(nFieldId);
	        if (nColumnIndex < 0)
	        {
	            return DateTime.MinValue;
	        }
            if (dataRow[nColumnIndex] is DBNull)
	        {
	            return DateTime.MinValue;
	        }
	        dtVal = System.Convert.ToDateTime(dataRow[nColumnIndex]);
	    }
        catch (Exception)
	    {
	    }
	    return dtVal;
	}

	/// <summary>
	/// Gets the db table byte array type value.
	/// </summary>
	/// <param name="dataRow">a DataRow containing the row</param>
	/// <param name="nFieldId">field id</param>
	/// <returns>database table field value</returns>
    public byte[] GetBinValue(DataRow dataRow, int nFieldId)
    {
        // The cell is cast directly to byte[]; DBNull or any non-binary value fails the cast and
        // returns null, as does an unknown field.
        if (dataRow == null)
        {
            return null;
        }
        try
        {
            int nColumnIndex = GetFieldColumnIdx(nFieldId);
            if (nColumnIndex < 0)
            {
                return null;
            }

            return (byte[])dataRow[nColumnIndex];
        }
        catch
        {
            return null;
        }
    }

	/// <summary>
	/// The base ignores the zone list and the zone and reads the plain field; overrides can return
	/// a zone-specific value. The zone-aware comms helpers read through this method.
	/// </summary>
	public virtual int GetNumericZoneValue(DataRow dataRow, ArrayList aZoneValues, int nFieldId, int nPriceZone)
	{
	    return GetNumericValue(dataRow, nFieldId);
	}
	//=======================================================
	/// <summary>
	/// Sets the db table value into the specific field of the DataRow object.
	/// </summary>
	/// <param name="dataRow">A DataRow containing the row</param>
	/// <param name="nFieldId">field id</param>
	/// <param name="oValue">field value</param>
	public void SetValue(DataRow dataRow, int nFieldId, object oValue)
	{
	    // Converts oValue according to the field's dbType and stores it. Any failure, including an
	    // unknown field id or a failed conversion, is swallowed and leaves the cell unchanged.
	    // Dates are the only type that maps DBNull.Value to a null cell. Text types turn DBNull
	    // into "", and numeric types throw on it, so the cell keeps its old value.
	    if (dataRow == null)
	    {
	        return;
	    }

	    try
	    {
		    SlpDbField field = GetField(nFieldId);
            // Logs the field name, the cell's current value and the new value at debug level,
            // before any conversion happens.
            if (oValue != DBNull.Value)
            {
                SlpApp.theApp.m_EventLog.LogDebug(this.GetType().Name, 
                    string.Format("field = {0}, dataRow = {1}, oValue = {2}",
                    field.m_sName, dataRow[field.m_nColumnIdx], oValue));
            }
            else
            {
                SlpApp.theApp.m_EventLog.LogDebug(this.GetType().Name, 
                    string.Format("field = {0}, dataRow = {1}, oValue = [null]",
                    field.m_sName, dataRow[field.m_nColumnIdx]));
            }

            if (field != null && field.m_nColumnIdx >= 0)
			{
			    // lock(this) only serializes writes made through this table object; other code
			    // that writes the same DataRow is not excluded.
			    lock (this)
			    {
			        switch (field.m_nType)
			        {
			            case dbType.dbDate:
			                {
			                    if (oValue == DBNull.Value)
			                    {
			                        dataRow[field.m_nColumnIdx] = DBNull.Value;
			                    }
			                    else
			                    {
			                        dataRow[field.m_nColumnIdx] = Convert.ToDateTime(oValue);
			                    }
			                    break;
			                }
			            case dbType.dbText:
			            case dbType.dbLongBinary:
			                {
			                    // A size of 0 means no limit. With m_nSize 5, "ABCDEFG" is stored
			                    // as "ABCDE", and both the overflow and the cut are logged.
			                    if (field.m_nSize > 0 && Convert.ToString(oValue).Length > field.m_nSize)
			                    {
			                        string sLog = String.Format("The length of {0} is out of range.", field.m_sName);
			                        SlpApp.theApp.m_EventLog.LogError(sLog);

			                        dataRow[field.m_nColumnIdx] = Convert.ToString(oValue).Substring(0, field.m_nSize);

			                        sLog = String.Format("Characters that exceeds the maximum value will be cut. ({0} -> {1})",
			                            oValue, dataRow[field.m_nColumnIdx]);
			                        SlpApp.theApp.m_EventLog.LogMessage(sLog);
			                    }
			                    else
			                    {
			                        dataRow[field.m_nColumnIdx] = Convert.ToString(oValue);
			                    }
			                    break;
			                }
			            case dbType.dbByte:
			                {
			                    // Values outside 0 to 255 make Convert.ToByte throw
			                    // OverflowException, which is swallowed.
			                    dataRow[field.m_nColumnIdx] = Convert.ToByte(oValue);
			                    break;
			                }
			            case dbType.dbDecimal:
			                {
			                    dataRow[field.m_nColumnIdx] = Convert.ToDecimal(oValue);
			                    break;
			                }
			            case dbType.dbShortInt:
			                {
			                    dataRow[field.m_nColumnIdx] = Convert.ToInt16(oValue);
			                    break;
							}
						case dbType.dbBinImage:
							{
								// A value that is not a byte[] makes the cast throw, and the cell
								// keeps its old value.
								dataRow[field.m_nColumnIdx] = (byte[])oValue;				
								break;
							}
                        default:
                            {
                                // dbInteger and any other type are stored as Int32; a numeric
                                // string such as "12" is parsed.
                                dataRow[field.m_nColumnIdx] = Convert.ToInt32(oValue);
                                break;
                            }
			        }
			    }
			}
	    }
        catch (Exception)
	    {
	    }
	}

	/// <summary>
	/// Sets the db table int type value into the specific field of the DataRow object.
	/// </summary>
	/// <param name="dataRow">a DataRow containing the row</param>
	/// <param name="nFieldId">field id</param>
	/// <param name="nValue">field value</param>
	public void SetValue(DataRow dataRow, int nFieldId, int nValue)
	{
	    // Stores the int as given, without the type switch or the logging of the object overload;
	    // the DataColumn's own conversion decides whether it fits, and any exception is swallowed.
	    if (dataRow == null)
	    {
	        return;
	    }

	    try
	    {
	        int nColumnIndex = GetFieldColumnIdx(nFieldId);
		    if (nColumnIndex >= 0)
		    {
		        lock(this)
		        {
		            dataRow[nColumnIndex] = nValue;
		        }
		    }
	    }
        catch (Exception)
	    {
	    }
	}

	/// <summary>
	/// Sets the db table decimal type value into the specific field of the DataRow object.
	/// </summary>
	/// <param name="dataRow">a DataRow containing the row</param>
	/// <param name="nFieldId">field id</param>
	/// <param name="nValue">field value</param>
	public void SetValue(DataRow dataRow, int nFieldId, decimal nValue)
	{
	    // Also chosen for long arguments, because C# ranks the implicit long-to-decimal conversion
	    // above boxing to object; SetDefaults passes record numbers this way.
	    if (dataRow == null)
	    {
	        return;
	    }

	    try
	    {
	        int nColumnIndex = GetFieldColumnIdx(nFieldId);
		    if (nColumnIndex >= 0)
		    {
		        lock (this)
		        {
		            dataRow[nColumnIndex] = nValue;
		        }
		    }
	    }
	    catch (Exception)
	    {
	    }
	}

	/// <summary>
	/// Sets the db table string value into the specific field of the DataRow object.
	/// </summary>
	/// <param name="dataRow">a DataRow containing the row</param>
	/// <param name="nFieldId">field id</param>
	/// <param name="sValue">field value</param>
	public void SetValue(DataRow dataRow, int nFieldId, string sValue)
	{
	    // An empty string for a long binary field is stored as a single space. Text and long
	    // binary values are cut to m_nSize without logging; e.g. size 3 and "ABCD" stores "ABC".
	    // Unlike the object overload, a size of 0 is a real limit here, so every value becomes "".
	    if (dataRow == null)
	    {
	        return;
	    }

	    try
	    {
	        SlpDbField field = GetField(nFieldId);
		    if (field != null && field.m_nColumnIdx >= 0)
		    {
		        if (field.m_nType == dbType.dbLongBinary && sValue == "")
		        {
		            sValue = " ";
		        }
		        if (field.m_nType == dbType.dbLongBinary || field.m_nType == dbType.dbText)
		        {
		            if (sValue.Length > field.m_nSize)
		            {
		                sValue = sValue.Substring(0, field.m_nSize);
		            }
		        }
		        lock (this)
		        {
		            dataRow[field.m_nColumnIdx] = sValue;
		        }
			}
		}
	    catch (Exception)
	    {
	    }
	}

	/// <summary>
	/// Sets the db table DateTime type value into the specific field of the DataRow object.
	/// </summary>
	/// <param name="dataRow">a DataRow containing the row</param>
	/// <param name="nFieldId">field id</param>
	/// <param name="nValue">field value</param>
	public void SetValue(DataRow dataRow, int nFieldId, DateTime nValue)
	{
	    // Stores the DateTime as given; an unknown field leaves the row unchanged.
	    if (dataRow == null)
	    {
	        return;
	    }

	    try
	    {
	        int nColumnIndex = GetFieldColumnIdx(nFieldId);
		    if (nColumnIndex >= 0)
		    {
		        lock (this)
		        {
		            dataRow[nColumnIndex] = nValue;
		        }
		    }
	    }
	    catch (Exception)
	    {
	    }
	}

	/// <summary>
	/// The base ignores the zone and writes the plain field through the int SetValue.
	/// </summary>
	public virtual void SetZoneValue(DataRow dataRow, ArrayList aZoneValues, int nFieldId, int nPriceZone, int nValue)
	{
	    SetValue(dataRow, nFieldId, nValue);
	}

	/// <summary>
	/// Integer-typed fields are converted to int and routed to the int SetZoneValue, so an override
	/// of that overload handles them; a value that cannot be converted is dropped silently. Every
	/// other type goes to SetValue without zone handling.
	/// </summary>
	public virtual void SetZoneValue(DataRow dataRow, ArrayList aZoneValues, int nFieldId, int nPriceZone, object oValue)
	{
	    SlpDbField field = GetField(nFieldId);
	    if (field == null)
	    {
	        return;
	    }

	    switch (field.m_nType)
	    {
	        case dbType.dbInteger:
	        case dbType.dbByte:
	        case dbType.dbShortInt:
	            {
	                try
	                {
	                    SetZoneValue(dataRow, aZoneValues, nFieldId, nPriceZone,
	                        Convert.ToInt32(oValue));
	                }
	                catch
	                {
	                }
	                break;
	            }
	        default:
	            {
	                SetValue(dataRow, nFieldId, oValue);
	                break;
	            }
	    }
	}
	//================================================
	// Communications Serialization
	//
	// These methods are called by serialize methods in the bi-directional
	// file based scale comms objects
	//================================================
	public void SerializeByteFiller(SlpCommsSerialize ar, int nLen)
	{
	    // SkipFiller is called whether the archive is writing or reading, so this helper is used
	    // in both directions.
	    ar.SkipFiller(0, nLen);  // fill value as 0
	}

	/// <summary>
	/// Writing sends the field's int as a BCD value of length nLen through WriteBcdValue. Reading
	/// updates the field only when ReadBcdValue reports success, so a failed read leaves the row's
	/// value untouched.
	/// </summary>
	public void SerializeBcdValue(SlpCommsSerialize ar, DataRow dataRow, int nFieldId, int nLen)
	{
	    if (ar.IsWriting)
	    {
	        int nValue = GetNumericValue(dataRow, nFieldId);
	        ar.WriteBcdValue(nValue, nLen);
	    }
	    else
	    {
	        int nValue = 0;
	        if (ar.ReadBcdValue(ref nValue, nLen))
	        {
	            SetValue(dataRow, nFieldId, nValue);
	        }
	    }
	}

	/// <summary>
	/// Works on a caller variable instead of a row; the success flag from ReadBcdValue is not
	/// checked.
	/// </summary>
	public void SerializeBcdValue(SlpCommsSerialize ar, ref int nValue, int nLen)
	{
	    if (ar.IsWriting)
	    {
	        ar.WriteBcdValue(nValue, nLen);
	    }
	    else
	    {
	        ar.ReadBcdValue(ref nValue, nLen);
	    }
	}

	/// <summary>
	/// Zone-aware form: the value is read and written through GetNumericZoneValue and SetZoneValue,
	/// so overrides decide which zone is used.
	/// </summary>
	public void SerializeBcdValue(SlpCommsSerialize ar, DataRow dataRow, ArrayList aZoneValues, int nFieldId, int nLen, int nZone)
	{
	    if (ar.IsWriting)
	    {
	        int nValue = GetNumericZoneValue(dataRow, aZoneValues, nFieldId, nZone);
	        ar.WriteBcdValue(nValue, nLen);
	    }
	    else
	    {
	        int nValue = 0;
	        if (ar.ReadBcdValue(ref nValue, nLen))
	        {
	            SetZoneValue(dataRow, aZoneValues, nFieldId, nZone, nValue);
	        }
	    }
	}
	/// <summary>
	/// Returns the passed value when writing and the value read when reading; after a failed read
	/// it returns whatever ReadBcdValue left in nValue, which starts as the passed value.
	/// </summary>
	public int SerializeBcdValueDirect(SlpCommsSerialize ar, int nValue, int nLen)
	{
	    if (ar.IsWriting)
	    {
	        ar.WriteBcdValue(nValue, nLen);
	    }
	    else
	    {
	        ar.ReadBcdValue(ref nValue, nLen);
	    }
	    return nValue;
	}

	/// <summary>
	/// Reading always stores the result of ReadBinValue through the object SetValue overload, with
	/// no check of its length.
	/// </summary>
	public void SerializeBinValue(SlpCommsSerialize ar, DataRow dataRow, int nFieldId, int nLength)
	{
	    if (ar.IsWriting)
	    {
	        byte[] aValue = GetBinValue(dataRow, nFieldId);
	        ar.WriteBinValue(aValue);
	    }
	    else
	    {
	        byte[] aValue = ar.ReadBinValue(nLength);
	        SetValue(dataRow, nFieldId, aValue);
	    }
	}
	/// <summary>
	/// Writing sends aBytes unchanged; reading replaces it with nLength bytes from the message, and
	/// the return value carries the result.
	/// </summary>
	public byte[] SerializeBinValueDirect(SlpCommsSerialize ar, byte[] aBytes, int nLength)
	{
	    if (ar.IsWriting)
	    {
	        ar.WriteBinValue(aBytes);
	    }
	    else
	    {
	        aBytes = ar.ReadBinValue(nLength);
	    }
	    return aBytes;
	}

	/// <summary>
	/// Works directly on ar.m_aData at ar.m_nOffset and moves the offset by one in both directions.
	/// Writing keeps only the low 8 bits in an unchecked context, e.g. 300 is written as 44.
	/// Reading past the end of m_aData throws IndexOutOfRangeException.
	/// </summary>
	public void SerializeByteValue(SlpCommsSerialize ar, DataRow dataRow, int nFieldId)
	{
	    if (ar.IsWriting)
	    {
	        int nValue = GetNumericValue(dataRow, nFieldId);
	        ar.m_aData[ar.m_nOffset] = (byte)nValue;
	        ar.m_nOffset++;
	    }
	    else
	    {
	        int nValue = ((int)ar.m_aData[ar.m_nOffset]);
	        SetValue(dataRow, nFieldId, nValue);
	        ar.m_nOffset++;
	    }
	}

	/// <summary>
	/// Zone-aware single byte: same offset handling, with values going through GetNumericZoneValue
	/// and SetZoneValue.
	/// </summary>
	public void SerializeByteValue(SlpCommsSerialize ar, DataRow dataRow, ArrayList aZoneValues, int nFieldId, int nZone)
	{
	    if (ar.IsWriting)
	    {
	        int nValue = GetNumericZoneValue(dataRow, aZoneValues, nFieldId, nZone);
	        ar.m_aData[ar.m_nOffset] = (byte)nValue;
	        ar.m_nOffset++;
	    }
	    else
	    {
	        int nValue = ((int)ar.m_aData[ar.m_nOffset]);
	        SetZoneValue(dataRow, aZoneValues, nFieldId, nZone, nValue);
	        ar.m_nOffset++;
	    }
	}

	/// <summary>
	/// Single byte on a caller value; returns the byte read, or the passed value when writing.
	/// </summary>
	public int SerializeByteValueDirect(SlpCommsSerialize ar, int nValue)
	{
	    if (ar.IsWriting)
	    {
	        ar.m_aData[ar.m_nOffset] = (byte)nValue;
	        ar.m_nOffset++;
	    }
	    else
	    {
	        nValue = ((int)ar.m_aData[ar.m_nOffset]);
	        ar.m_nOffset++;
	    }
	    return nValue;
	}

	/// <summary>
	/// Writes a zero-terminated string. Under Asian country settings the characters are first
	/// converted with SlpConvert.GetFullChar. The length passed to WriteValue is the encoded byte
	/// count when it fits in nMaxLen; otherwise it is nMaxLen, with the string cut to nMaxLen
	/// characters. E.g. nMaxLen 10 and a 6-byte string writes 6 bytes followed by 0. Reading takes
	/// the bytes up to the next 0; a zero-length string stores "" without calling the reader.
	/// </summary>
	public void SerializeAstraStringValue(SlpCommsSerialize ar, DataRow dataRow, int nFieldId, int nMaxLen)
	{
	    if (ar.IsWriting)
	    {
	        string sValue = GetStringValue(dataRow, nFieldId);

	        // Special handling for mainly asian languages that have fixed with single byte characters and double byte characters
	        System.Text.Encoding encoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
	        if (SlpApp.theApp.theSetup.m_GeneralSettings.IsAsianCountry)
	        {
	            sValue = SlpConvert.GetFullChar(sValue, encoding);
	        }
	        // Byte length under the country encoding, which can exceed the character count when
	        // there are double-byte characters.
	        int nTmpLen = encoding.GetBytes(sValue).Length;    // Get byte (not char) length

	        if (nTmpLen > nMaxLen)
	        {
	            sValue = sValue.Substring(0, Math.Min(nMaxLen, sValue.Length));
	        }
	        else
	        {
	            // Use nTmpLen to inclue double byte characters instead of nMaxLen
	            nMaxLen = nTmpLen;
	        }
	        ar.WriteValue(sValue, nMaxLen);

	        // terminate with zero
	        ar.m_aData[ar.m_nOffset] = 0;
	        ar.m_nOffset++;
	    }
	    else
	    {
	        string sValue = "";
	        // Counts bytes from the current offset up to the first 0 or the end of the buffer;
	        // e.g. offset 4 with a 0 at index 9 gives a length of 5. The scan itself does not move
	        // the offset.
	        int nStrLen = ar.m_nOffset;

	        // Determine characters up to terminating zero
	        while (nStrLen < ar.m_aData.Length && ar.m_aData[nStrLen] != 0)
	        {
	            nStrLen++;
	        }
	        nStrLen = nStrLen - ar.m_nOffset;

	        // Only a successful read updates the field.
	        if (nStrLen > 0)
	        {
	            if (ar.ReadAsciiStringValue(ref sValue, nStrLen))
	            {
	                SetValue(dataRow, nFieldId, sValue);
	            }
	        }
	        else
	        {
		        SetValue(dataRow, nFieldId, sValue);
	        }
	    }
	}

	/// <summary>
	/// Writing wraps the text in double quotes, adds a comma and doubles embedded quotes, so the
	/// text say "hi" goes out as "say ""hi""",. Reading returns "" when ReadAc4000Description
	/// fails.
	/// </summary>
	public string SerializeAc4000DescriptionDirect(SlpCommsSerialize ar, string sValue, int nMaxLen)
	{
	    if (ar.IsWriting)
	    {
	        ar.WriteValue("\"");
	        string sVal = sValue.Replace("\"", "\"\"");
	        ar.WriteAc4000Description(sVal, nMaxLen);
	        ar.WriteValue("\",");
	    }
	    else
	    {
	        if (!ar.ReadAc4000Description(out sValue))
	        {
	            sValue = "";
	        }
	    }
	    return sValue;
	}
	/// <summary>
	/// Row-based form of SerializeAc4000DescriptionDirect; after a failed read the field is left
	/// unchanged.
	/// </summary>
	public void SerializeAc4000Description(SlpCommsSerialize ar, DataRow dataRow, int nFieldId, int nMaxLen)
	{
	    if (ar.IsWriting)
	    {
	        ar.WriteValue("\"");
	        string sValue = GetStringValue(dataRow, nFieldId);
	        sValue = sValue.Replace("\"", "\"\"");
	        ar.WriteAc4000Description(sValue, nMaxLen);
	        ar.WriteValue("\",");
	    }
	    else
	    {
	        string sValue;
	        if (ar.ReadAc4000Description(out sValue))
	        {
	            SetValue(dataRow, nFieldId, sValue);
	        }
	    }
	}

	/// <summary>
	/// Same quoting as the AC4000 variant, using the SR2000 description writer; a failed read
	/// returns "".
	/// </summary>
	public string SerializeSr2000DescriptionDirect(SlpCommsSerialize ar, string sDescText, int nMaxLen)
	{
	    string sVal = "";
	    if (ar.IsWriting)
	    {
	        ar.WriteValue("\"");
	        sVal = sDescText.Replace("\"", "\"\"");
	        ar.WriteSr2000Description(sVal, nMaxLen);
	        ar.WriteValue("\",");
	    }
	    else
	    {
	        if (!ar.ReadSr2000Description(out sVal))
	        {
	            sVal = "";
	        }
	    }

	    return sVal;
	}

	/// <summary>
	/// Row-based SR2000 description; the field is updated only after a successful read.
	/// </summary>
	public void SerializeSr2000Description(SlpCommsSerialize ar, DataRow dataRow, int nFieldId, int nMaxLen)
	{
	    if (ar.IsWriting)
	    {
	        ar.WriteValue("\"");
	        string sVal = GetStringValue(dataRow, nFieldId);
	        sVal = sVal.Replace("\"", "\"\"");
	        ar.WriteSr2000Description(sVal, nMaxLen);
	        ar.WriteValue("\",");
	    }
	    else
	    {
	        string sVal;
	        if (ar.ReadSr2000Description(out sVal))
	        {
	            SetValue(dataRow, nFieldId, sVal);
	        }
	    }
	}
	/// <summary>
	/// Written like an SR2000 description. On reading, text that does not start with the four
	/// characters \x0d (a backslash, x, 0 and d, not a control character) gets the tag of the
	/// default receipt description font prepended before it is stored.
	/// </summary>
	public void SerializeReceiptDescription(SlpCommsSerialize ar, DataRow dataRow, int nFieldId, int nMaxLen)
	{
	    if (ar.IsWriting)
	    {
	        ar.WriteValue("\"");
	        string sVal = GetStringValue(dataRow, nFieldId);
	        sVal = sVal.Replace("\"", "\"\"");
	        ar.WriteSr2000Description(sVal, nMaxLen);
	        ar.WriteValue("\",");
	    }
	    else
	    {
	        string sValue;
	        if (ar.ReadSr2000Description(out sValue))
	        {
	            // When the received text has no font, the default receipt font is added
				if (sValue.StartsWith("\\x0d"))
	            {
	                SetValue(dataRow, nFieldId, sValue);
	            }
	            else
                {
	                string sTag = SlpDescTextUtils.GetScaleFontString(SlpDescTextUtils.GetDefaultFont(SlpDataTableId.ReceiptDescription,0,SlpApp.theApp.theSetup.m_ScaleFontSettings.m_nReceiptDescFont)); 
	                sValue = sTag +sValue;

	                SetValue(dataRow, nFieldId, sValue);
	            }
	        }
	    }
	}

	/// <summary>
	/// WPL5000 description with the same quote framing; the field changes only on a successful
	/// read.
	/// </summary>
	public void SerializeWPL5000Description(SlpCommsSerialize ar, DataRow dataRow, int nFieldId, int nMaxLen)
	{
	    if (ar.IsWriting)
	    {
	        ar.WriteValue("\"");
	        string sVal = GetStringValue(dataRow, nFieldId);
	        sVal = sVal.Replace("\"", "\"\"");
	        ar.WriteWPL5000Description(sVal, nMaxLen);
	        ar.WriteValue("\",");
	    }
	    else
	    {
	        string sValue;
	        if (ar.ReadWPL5000Description(out sValue))
	        {
	            SetValue(dataRow, nFieldId, sValue);
	        }
	    }
	}
	/// <summary>
	/// When the archive's country version is Taiwan or Hong Kong, writing uses UTF-8 for UNI7 with
	/// the Uni7UTF8Comm setting, WriteTWValue for IPEMZ when the application's own country is
	/// Taiwan and SupportBig5Code is set, and plain WriteValue otherwise. Other countries use the
	/// SR2000 description writer. Reading mirrors the choice, except that the non-UTF-8 cases all
	/// use ReadStringValue.
	/// </summary>
	public void SerializeSpeDelDptFreeMesName(SlpCommsSerialize ar, DataRow dataRow, int nFieldId, int nMaxLen)
	{
	    if (ar.IsWriting)
	    {
	        ar.WriteValue("\"");
	        string sVal = GetStringValue(dataRow, nFieldId);
	        sVal = sVal.Replace("\"", "\"\"");
	        if(ar.m_nCountryVersion == SlpCountryVersion.Taiwan||ar.m_nCountryVersion == SlpCountryVersion.HongKong)
	        {
	            if(ar.Model == SlpScaleModel.UNI7 && SlpUtils.GetSetting(SlpSettingId.Uni7UTF8Comm))
	            {
	                ar.WriteUTF8Value(sVal, nMaxLen);
	            }
	            else if(ar.Model == SlpScaleModel.IPEMZ&& SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Taiwan && SlpUtils.GetSetting(SlpSettingId.SupportBig5Code))
	            {
	                ar.WriteTWValue(sVal, nMaxLen);
	            }
	            else
	            {
	                ar.WriteValue(sVal, nMaxLen);
	            }
	        }
	        else
	        {
	            ar.WriteSr2000Description(sVal, nMaxLen);
	        }
	        ar.WriteValue("\",");
	    }
	    else
	    {
	        string sValue = "";
	        // Every read path stores the text with two \x0d markers in front when it contains no
	        // marker anywhere, e.g. "ABC" is stored as "\x0d\x0dABC"; text that already contains a
	        // marker is stored unchanged.
	        if(ar.m_nCountryVersion == SlpCountryVersion.Taiwan||ar.m_nCountryVersion == SlpCountryVersion.HongKong)
	        {
	            if(ar.Model == SlpScaleModel.UNI7 && SlpUtils.GetSetting(SlpSettingId.Uni7UTF8Comm))
	            {
	                if (ar.ReadUTF8StringValue(ref sValue))
	                {
	                    if(sValue.IndexOf("\\x0d")<0)//send data with scale font
	                    {
	                        SetValue(dataRow, nFieldId, "\\x0d\\x0d"+sValue);
	                    }
	                    else
	                    {
	                        SetValue(dataRow, nFieldId, sValue);
	                    }
	                }
	            }
	            else
	            {
	                if(ar.ReadStringValue(ref sValue))
	                {
	                    if(sValue.IndexOf("\\x0d")<0)//send data with scale font
	                    {
	                        SetValue(dataRow, nFieldId, "\\x0d\\x0d"+sValue);
	                    }
	                    else
	                    {
	                        SetValue(dataRow, nFieldId, sValue);
	                    }
	                }
	            }
	        }
	        else if (ar.ReadSr2000Description(out sValue))
	        {
	            if(sValue.IndexOf("\\x0d")<0)//send data with scale font
	            {
	                SetValue(dataRow, nFieldId, "\\x0d\\x0d"+sValue);
	            }
	            else
	            {
	                SetValue(dataRow, nFieldId, sValue);
	            }             
	        }
	    }
	}

	/// <summary>
	/// On both writing and reading, a value starting with \x0d loses its first 8 characters, e.g.
	/// "\x0d\x0dTray" (two 4-character markers) becomes "Tray". On reading, sFont is then
	/// prepended, so the stored font comes from the caller rather than from the received text.
	/// </summary>
	public void SerializeWPL5000TrayName(SlpCommsSerialize ar, DataRow dataRow, int nFieldId, int nMaxLen, string sFont)
	{
	    if (ar.IsWriting)
	    {
	        ar.WriteValue("\"");
	        string sVal = GetStringValue(dataRow, nFieldId);
	        if(sVal.StartsWith("\\x0d"))
	        {
	            sVal = sVal.Substring(8);
	        }
	        sVal = sVal.Replace("\"", "\"\"");
	        ar.WriteWPL5000Description(sVal, nMaxLen);
	        ar.WriteValue("\",");
	    }
	    else
	    {
	        string sValue = "";
	        if (ar.ReadWPL5000Description(out sValue))
	        {
				if(sValue.StartsWith("\\x0d"))
	            {
	                sValue = sValue.Substring(8);
	            }
	            SetValue(dataRow, nFieldId, sFont+sValue);
	        }
	    }
	}

	/// <summary>
	/// Field-title rows sent to AstraXT, AC4000XT or BC4000 use the field-title writer and return
	/// early. Otherwise only text starting with a backslash is written; any other text goes out as
	/// an empty description. Reading stores whatever ReadAstraXtDescription produced, with no
	/// success check.
	/// </summary>
	public void SerializeAstraXtDescription(SlpCommsSerialize ar, DataRow dataRow, int nFieldId, int nMaxLen)
	{
	    if (ar.IsWriting)
	    {
	        string sVal = GetStringValue(dataRow, nFieldId);

	        if(ar.m_Table.m_clientTable.m_nTableIdx == (int)SlpDataTableId.FieldTitles)
	        {
	            if(ar.Model == SlpScaleModel.AstraXT || ar.Model == SlpScaleModel.AC4000XT || ar.Model == SlpScaleModel.BC4000)
	            {
	                ar.WriteAstraXtFldTtlDescription(sVal, nMaxLen, ar.Model);
	                return;
	            }
	        }

	        if (sVal.StartsWith("\\"))
	        {
	            ar.WriteAstraXtDescription(sVal, nMaxLen);
	        }
	        else
	        {
	            ar.WriteAstraXtDescription("", nMaxLen);
	        }
	    }
	    else
	    {
	        string sDescText;
	        ar.ReadAstraXtDescription(out sDescText);
	        SetValue(dataRow, nFieldId, sDescText);
	    }
	}

	/// <summary>
	/// Writing left-pads the text to 7 characters. Reading removes every space, not only the
	/// padding, so " A B" is stored as "AB"; a null read is passed to SetValue as it is.
	/// </summary>
	public void SerializeAstraXtField(SlpCommsSerialize ar, DataRow dataRow, int nFieldId, int nMaxLen)
	{
	    if (ar.IsWriting)
	    {
	        string sVal = GetStringValue(dataRow, nFieldId);
	        sVal = GetFullStringValue(sVal);
	        ar.WriteAstraXtField(sVal, nMaxLen);
	    }
	    else
	    {
	        string sVal = null;
	        ar.ReadAstraXtField(nMaxLen, out sVal);

	        if (sVal != null && sVal.Length > 0)
		    {
		        sVal = sVal.Replace(" ", "");
		    }
	        SetValue(dataRow, nFieldId, sVal);
	    }
	}
	//v.1.6.7 all fields length of BC4000 must be 7string
	private string GetFullStringValue(string sValue)
	{
	    int nTempValueLen = sValue.Length;
	    if (nTempValueLen < 7)
	    {
	        nTempValueLen = 7 - nTempValueLen;
	        for (int i = 0; i < nTempValueLen; i++)
		    {
		        sValue = " " + sValue;
		    }
	    }
	    return sValue;
	}
	/// <summary>
	/// Same backslash rule as SerializeAstraXtDescription; reading uses the AstraXt reader.
	/// </summary>
	public void SerializeBc4000Description(SlpCommsSerialize ar, DataRow dataRow, int nFieldId, int nMaxLen)
	{
	    if (ar.IsWriting)
	    {
	        string sVal = GetStringValue(dataRow, nFieldId);

	        if (sVal.StartsWith("\\"))
	        {
	            ar.WriteBc4000Description(sVal, nMaxLen);
	        }
	        else
	        {
	            ar.WriteBc4000Description("", nMaxLen);
	        }
	    }
	    else
	    {
	        string sDescText;
	        ar.ReadAstraXtDescription(out sDescText);
	        SetValue(dataRow, nFieldId, sDescText);
	    }
	}

	/// <summary>
	/// ID enquiry description with the same backslash rule: text that does not start with a
	/// backslash is written as empty.
	/// </summary>
	public void SerializeIdEnqDescription(SlpCommsSerialize ar, DataRow dataRow, int nFieldId, int nMaxLen)
	{
	    if (ar.IsWriting)
	    {
	        string sVal = GetStringValue(dataRow, nFieldId);

	        if (sVal.StartsWith("\\"))
	        {
	            ar.WriteIdEnqDescription(sVal, nMaxLen);
	        }
	        else
	        {
	            ar.WriteIdEnqDescription("", nMaxLen);
	        }
	    }
	    else
	    {
	        string sDescText;
	        ar.ReadIdEnqDescription(out sDescText);
	        SetValue(dataRow, nFieldId, sDescText);
	    }
	}
	///
	/// IP Electronics scales
	///
	public void SkipEmzValue(SlpCommsSerialize ar, int nLen)
	{
	    // Passes nLen to SkipValue in either direction; no row is touched.
	    ar.SkipValue(nLen);
	}

	/// <summary>
	/// Writing sends the number followed by a comma, e.g. 42 as "42,". Reading first sets nValue to
	/// 0, so a read that does not assign it returns 0.
	/// </summary>
	public int SerializeEmzValueDirect(SlpCommsSerialize ar, int nValue)
	{
	    if (ar.IsWriting)
	    {
	        string sVal = String.Format("{0},", nValue);
	        ar.WriteValue(sVal);
	    }
	    else
	    {
	        nValue = 0;
	        ar.ReadNumValue(ref nValue);
	    }
	    return nValue;
	}

	/// <summary>
	/// Comma-terminated number taken from the field; reading updates the field only on success.
	/// Because it is virtual, a table can change how its numeric fields are encoded.
	/// </summary>
	public virtual void SerializeEmzValue(SlpCommsSerialize ar, DataRow dataRow, int nFieldId)
	{
	    if (ar.IsWriting)
	    {
	        string sVal = String.Format("{0},", GetNumericValue(dataRow, nFieldId));
	        ar.WriteValue(sVal);
	    }
	    else
	    {
	        int nValue = 0;
	        if (ar.ReadNumValue(ref nValue))
	        {
	            SetValue(dataRow, nFieldId, nValue);
	        }
	    }
	}
	/// <summary>
	/// Writing sends the field's text unquoted, with a trailing comma. Reading strips one pair of
	/// enclosing double quotes before storing, so a value received as "0123" with its quotes is
	/// stored as 0123.
	/// </summary>
	public void SerializeEmzNumStringValue(SlpCommsSerialize ar, DataRow dataRow, int nFieldId)
	{
	    if (ar.IsWriting)
	    {
	        string sVal = String.Format("{0},", GetStringValue(dataRow, nFieldId));
	        ar.WriteValue(sVal);
	    }
	    else
	    {   
	        string sNumVal = "";
	        if (ar.ReadNumStringValue(ref sNumVal))
	        {
	            if (sNumVal.Substring(0, 1) == "\"" && sNumVal.Substring(sNumVal.Length - 1, 1) == "\"")
	            {
	                sNumVal = sNumVal.Substring(1, sNumVal.Length - 2);
	            }
	            SetValue(dataRow, nFieldId, sNumVal);
	        }
	    }
	}
	/// <summary>
	/// Reading stores Convert.ToInt32 of the text when SlpConvert.IsNumeric accepts it and 0
	/// otherwise, so the field is always set after a successful read.
	/// </summary>
	public void SerializeEmzStringNumValue(SlpCommsSerialize ar, DataRow dataRow, int nFieldId)
	{
	    if (ar.IsWriting)
	    {
	        string sVal = String.Format("{0},", GetStringValue(dataRow, nFieldId));
	        ar.WriteValue(sVal);
	    }
	    else
	    {
	        string sNumVal = "";
	        if (ar.ReadNumStringValue(ref sNumVal))
	        {
	            if(SlpConvert.IsNumeric(sNumVal))
	            {
	                SetValue(dataRow, nFieldId, Convert.ToInt32(sNumVal));
	            }
	            else
	            {
	                SetValue(dataRow, nFieldId, 0);
	            }
	        }
	    }
	}

	//V1.6.9
	public void SerializeFieldsId(SlpCommsSerialize ar, string sVal, bool bIncFlag, int nFlag)
	{
	    // Write-only; nothing is read. Emits ":id,", or ":id#flag," when bIncFlag is set on the
	    // PLU, StoreSettings or WMAITray table; e.g. id 25 with flag 1 gives ":25#1,". Requires
	    // ar.m_Table.m_clientTable.
	    if (ar.IsWriting)
	    {
	        sVal = ":" + sVal;

	        if (bIncFlag)
	        {
	            if (ar.m_Table.m_clientTable.m_nTableIdx == (int)SlpDataTableId.PLU || 
                    ar.m_Table.m_clientTable.m_nTableIdx == (int)SlpDataTableId.StoreSettings ||
                    ar.m_Table.m_clientTable.m_nTableIdx == (int)SlpDataTableId.WMAITray)
	            {
	                sVal = sVal + "#" + nFlag.ToString();
	            }
	        }

	        string sFinalValue = String.Format("{0},", sVal);
	        ar.WriteValue(sFinalValue);
	    }
	}

	/// <summary>
	/// Writing sends the date as yyyyMMdd followed by a comma. Reading takes characters 0 to 3, 4
	/// to 5 and 6 to 7 as year, month and day, and stores the date's short-date string through the
	/// string SetValue. The received text must hold at least 8 characters for the Substring calls.
	/// </summary>
	public void SerializeEmzNumDateValue(SlpCommsSerialize ar, DataRow dataRow, int nFieldId)
	{
	    if (ar.IsWriting)
	    {
	        string sVal = String.Format("{0},", GetDateValue(dataRow, nFieldId).ToString("yyyyMMdd"));
	        ar.WriteValue(sVal);
	    }
	    else
	    {
	        string sNumVal = "";
	        if (ar.ReadNumStringValue(ref sNumVal))
	        {
	            DateTime dtDate = new System.DateTime(Convert.ToInt32(sNumVal.Substring(0, 4)),
	                Convert.ToInt32(sNumVal.Substring(4, 2)), Convert.ToInt32(sNumVal.Substring(6, 2)));
	            SetValue(dataRow, nFieldId, dtDate.ToShortDateString());
	        }
	    }
	}
	/// <summary>
	/// Writing sends HHmm. Reading left-pads to 4 digits, so "930" becomes "0930", i.e. 09:30; this
	/// is combined with today's date and stored as the DateTime's string form.
	/// </summary>
	public void SerializeEmzNumTimeValue(SlpCommsSerialize ar, DataRow dataRow, int nFieldId)
	{
	    if (ar.IsWriting)
	    {
	        string sVal = String.Format("{0},", GetDateValue(dataRow, nFieldId).ToString("HHmm"));
	        ar.WriteValue(sVal);
	    }
	    else
	    {
	        string sNumVal = "";
	        if (ar.ReadNumStringValue(ref sNumVal))
	        {
	            if (sNumVal.Length < 4)
	            {
	                sNumVal = sNumVal.PadLeft(4, '0');
	            }
	            DateTime dtDate = new System.DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
	                Convert.ToInt32(sNumVal.Substring(0, 2)), Convert.ToInt32(sNumVal.Substring(2, 2)), 0);
	            SetValue(dataRow, nFieldId, dtDate.ToString());
	        }
	    }
	}

	/// <summary>
	/// Writes the value quoted, with embedded quotes doubled, in UTF-8 for UNI7 with Uni7UTF8Comm
	/// and plainly otherwise. Reading uses the matching reader and returns sValue as the reader
	/// left it.
	/// </summary>
	public string SerializeEmzStringValueDirect(SlpCommsSerialize ar, string sValue, int nMaxLen)
	{
	    if (ar.IsWriting)
	    {
	        ar.WriteValue("\"");
	        sValue = sValue.Replace("\"", "\"\"");
		if (ar.Model == SlpScaleModel.UNI7 && SlpUtils.GetSetting(SlpSettingId.Uni7UTF8Comm))
	        {
	            ar.WriteUTF8Value(sValue, nMaxLen);
	        }
		else
	        {
	            ar.WriteValue(sValue, nMaxLen);
	        }
	        ar.WriteValue("\",");
	    }
	    else
	    {
		if (ar.Model == SlpScaleModel.UNI7 && SlpUtils.GetSetting(SlpSettingId.Uni7UTF8Comm))
	        {
	            ar.ReadUTF8StringValue(ref sValue);
	        }
		else
	        {
	            ar.ReadStringValue(ref sValue);
	        }
	    }

	    return sValue;
	}
	/// <summary>
	/// Unlike SerializeEmzStringValueDirect, embedded quotes are not doubled and there is no UTF-8
	/// switch.
	/// </summary>
	public string SerializeEmzStringValueDirect2(SlpCommsSerialize ar, string sValue, int nMaxLen)
	{
	    if (ar.IsWriting)
	    {
	        ar.WriteValue("\"");
	        ar.WriteValue(sValue, nMaxLen);
	        ar.WriteValue("\",");
	    }
	    else
	    {
	        ar.ReadStringValue(ref sValue);
	    }

	    return sValue;
	}

	/// <summary>
	/// Always UTF-8, including the opening quote and the closing quote and comma.
	/// </summary>
	public string SerializeUTF8StringValueDirect(SlpCommsSerialize ar, string sValue, int nMaxLen)
	{
	    if (ar.IsWriting)
	    {
	        ar.WriteUTF8Value("\"");
	        sValue = sValue.Replace("\"", "\"\"");
	        ar.WriteUTF8Value(sValue, nMaxLen);
	        ar.WriteUTF8Value("\",");
	    }
	    else
	    {
	        ar.ReadUTF8StringValue(ref sValue);
	    }

	    return sValue;
	}

	/// <summary>
	/// Row-based UTF-8 form; the field changes only when the read succeeds.
	/// </summary>
	public void SerializeUTF8StringValueDirect(SlpCommsSerialize ar, DataRow dataRow, int nFieldId, int nMaxLen)
	{
	    string sUTFValue = "";
	    if (ar.IsWriting)
	    {
	        ar.WriteUTF8Value("\"");
	        sUTFValue = GetStringValue(dataRow, nFieldId);
	        sUTFValue = sUTFValue.Replace("\"", "\"\"");
	        ar.WriteUTF8Value(sUTFValue, nMaxLen);
	        ar.WriteUTF8Value("\",");
	    }
	    else
	    {
	        if (ar.ReadUTF8StringValue(ref sUTFValue))
	        {
	            SetValue(dataRow, nFieldId, sUTFValue);
	        }
	    }
	}

	/// <summary>
	/// Same writer choice as SerializeSpeDelDptFreeMesName uses for Taiwan and Hong Kong, applied
	/// whatever the archive's country is. Reading uses UTF-8 only for UNI7 with Uni7UTF8Comm and
	/// updates the field only on success.
	/// </summary>
	public void SerializeEmzStringValue(SlpCommsSerialize ar,
	                DataRow dataRow, int nFieldId, int nMaxLen)
	{
	    string sVal = "";
	    if (ar.IsWriting)
	    {
	        ar.WriteValue("\"");
	        sVal = GetStringValue(dataRow, nFieldId);
	        sVal = sVal.Replace("\"", "\"\"");
		if (ar.Model == SlpScaleModel.UNI7 && SlpUtils.GetSetting(SlpSettingId.Uni7UTF8Comm))
	        {
	            ar.WriteUTF8Value(sVal, nMaxLen);
	        }
		else if(ar.Model == SlpScaleModel.IPEMZ && SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Taiwan && SlpUtils.GetSetting(SlpSettingId.SupportBig5Code))
		{
		    ar.WriteTWValue(sVal, nMaxLen);
		}
		else
		{
		    ar.WriteValue(sVal, nMaxLen);
		}
	        ar.WriteValue("\",");
	    }
	    else
	    {
	        if (ar.Model == SlpScaleModel.UNI7 && SlpUtils.GetSetting(SlpSettingId.Uni7UTF8Comm))
	        {
	            if (ar.ReadUTF8StringValue(ref sVal))
	            {
	                SetValue(dataRow, nFieldId, sVal);
	            }
	        }
	        else
	        {
	            if (ar.ReadStringValue(ref sVal))
	            {
	                SetValue(dataRow, nFieldId, sVal);
	            }
	        }
	    }
	}
	/// <summary>
	/// The text is written without surrounding quotes, embedded quotes are not doubled, and only a
	/// comma follows.
	/// </summary>
	public void SerializeEmzStringValueNoDoubleQuotes(SlpCommsSerialize ar,
	                DataRow dataRow, int nFieldId, int nMaxLen)
	{
	    string sVal = "";
	    if (ar.IsWriting)
	    {
	        sVal = GetStringValue(dataRow, nFieldId);
	        if (ar.Model == SlpScaleModel.UNI7 && SlpUtils.GetSetting(SlpSettingId.Uni7UTF8Comm))
	        {
	            ar.WriteUTF8Value(sVal, nMaxLen);
	        }
		else if(ar.Model == SlpScaleModel.IPEMZ && SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Taiwan && SlpUtils.GetSetting(SlpSettingId.SupportBig5Code))
		{
		    ar.WriteTWValue(sVal, nMaxLen);
		}
	        else
	        {
	            ar.WriteValue(sVal, nMaxLen);
	        }
	        ar.WriteValue(",");
	    }
	    else
	    {
	        if (ar.Model == SlpScaleModel.UNI7 && SlpUtils.GetSetting(SlpSettingId.Uni7UTF8Comm))
	        {
	            if (ar.ReadUTF8StringValue(ref sVal))
	            {
	                SetValue(dataRow, nFieldId, sVal);
	            }
	        }
	        else
	        {
	            if (ar.ReadStringValue(ref sVal))
	            {
	                SetValue(dataRow, nFieldId, sVal);
	            }
	        }                    
	    }
	}

	/// <summary>
	/// Left-pads to 7 characters before quoting; reading removes every space, mirroring
	/// SerializeAstraXtField.
	/// </summary>
	public void SerializeBC4000StringValue(SlpCommsSerialize ar,
	                DataRow dataRow, int nFieldId, int nMaxLen)
	{
	    string sVal = "";
	    if (ar.IsWriting)
	    {
	        ar.WriteValue("\"");
	        sVal = GetStringValue(dataRow, nFieldId);
	        sVal = GetFullStringValue(sVal);
	        sVal = sVal.Replace("\"", "\"\"");
	        ar.WriteValue(sVal, nMaxLen);
	        ar.WriteValue("\",");
	    }
	    else
	    {
	        if (ar.ReadStringValue(ref sVal))
	        {
	            if (sVal != null && sVal.Length > 0)
		        {
		            sVal = sVal.Replace(" ", "");
		        }
	            SetValue(dataRow, nFieldId, sVal);
	        }
	    }
	}


	/// <summary>
	/// Reading tries a quoted string first and stores it. If that fails, a number is read into a
	/// local and discarded, so the row keeps its old value.
	/// </summary>
	public void SerializeEMZStringToValue(SlpCommsSerialize ar,
		                                  DataRow dataRow, int nFieldId, int nMaxLen)
	{
	    if (ar.IsWriting)
	    {
	        ar.WriteValue("\"");
	        string sVal = GetStringValue(dataRow, nFieldId);
	        sVal = sVal.Replace("\"", "\"\"");
	        ar.WriteValue(sVal, nMaxLen);
	        ar.WriteValue("\",");
	    }
	    else
	    {
	        string sVal = "";
            int nVal = 0;

	        if (ar.ReadStringValue(ref sVal))
	        {
	            SetValue(dataRow, nFieldId, sVal);

                return;
	        }
            ar.ReadNumValue(ref nVal);

        }
	}

	/// <summary>
	/// Zone-aware comma-terminated number; on reading, SetZoneValue is called only on success.
	/// </summary>
	public virtual void SerializeEmzValue(SlpCommsSerialize ar, DataRow dataRow, ArrayList aZoneValues, int nFieldId, int nPriceZone)
	{
	    if (ar.IsWriting)
	    {
	        string sVal = String.Format("{0},", GetNumericZoneValue(dataRow, aZoneValues, nFieldId, nPriceZone));
	        ar.WriteValue(sVal);
	    }
	    else
	    {
	        int nValue = 0;
	        if (ar.ReadNumValue(ref nValue))
	        {
	            SetZoneValue(dataRow, aZoneValues, nFieldId, nPriceZone, nValue);
	        }
	    }
	}

    //
    // IP Electronics Ascii Serialization Methods
    //
    public void SerializeAsciiValue(SlpCommsSerialize ar, DataRow dataRow, int nFieldId, int nLen)
    {
        // Fixed-width ASCII number of nLen characters with '0' as the fill character; the field
        // changes only on a successful read.
        if (ar.IsWriting)
        {
            ar.WriteAsciiValue(GetNumericValue(dataRow, nFieldId), '0', nLen);
        }
        else
        {
            int nValue = 0;
            if (ar.ReadAsciiValue(ref nValue, nLen))
            {
                SetValue(dataRow, nFieldId, nValue);
            }
        }
    }
	/// <summary>
	/// Same as SerializeAsciiValue but with a space as the fill character.
	/// </summary>
	public void SerializeAsciiValueNoFill(SlpCommsSerialize ar, DataRow dataRow, int nFieldId, int nLen)
	{
	    if (ar.IsWriting)
	    {
	        ar.WriteAsciiValue(GetNumericValue(dataRow, nFieldId), ' ', nLen);
	    }
	    else
	    {
	        int nValue = 0;
	        if (ar.ReadAsciiValue(ref nValue, nLen))
	        {
	            SetValue(dataRow, nFieldId, nValue);
	        }
	    }
	}

	/// <summary>
	/// Zone-aware fixed-width ASCII number, filled with '0'.
	/// </summary>
	public void SerializeAsciiValue(SlpCommsSerialize ar, DataRow dataRow,
	                                ArrayList aZoneValues, int nFieldId, int nLen, int nPriceZone)
	{
	    if (ar.IsWriting)
	    {
	        ar.WriteAsciiValue(GetNumericZoneValue(
	            dataRow, aZoneValues, nFieldId, nPriceZone), '0', nLen);
	    }
	    else
	    {
	        int nValue = 0;
	        if (ar.ReadAsciiValue(ref nValue, nLen))
	        {
	            SetZoneValue(dataRow, aZoneValues, nFieldId, nPriceZone, nValue);
	        }
	    }
	}
	/// <summary>
	/// Fixed-width ASCII number on a caller value; the success of the read is not checked.
	/// </summary>
	public int SerializeAsciiValueDirect(SlpCommsSerialize ar, int nValue, int nLen)
	{
	    if (ar.IsWriting)
	    {
	        ar.WriteAsciiValue(nValue, '0', nLen);
	    }
	    else
	    {
	        ar.ReadAsciiValue(ref nValue, nLen);
	    }
	    return nValue;
	}
	/// <summary>
	/// Pads to nLen on the chosen side before writing. PadLeft and PadRight never shorten, so "AB"
	/// with nLen 5, right padding and '.' gives "AB...", while longer text is passed unchanged
	/// together with nLen.
	/// </summary>
	public string SerializeAsciiStringValueDirect(SlpCommsSerialize ar, string sValue, int nLen, bool bPadRight, char cPadChar)
	{
	    if (ar.IsWriting)
	    {
	        if (bPadRight)
	        {
	            sValue = sValue.PadRight(nLen, cPadChar);
	        }
	        else
	        {
	            sValue = sValue.PadLeft(nLen, cPadChar);
	        }
	        ar.WriteValue(sValue, nLen);
	    }
	    else
	    {
	        ar.ReadAsciiStringValue(ref sValue, nLen);
	    }
	    return sValue;
	}

	/// <summary>
	/// Reading stores the text trimmed of surrounding whitespace but returns it untrimmed; writing
	/// returns the padded text.
	/// </summary>
	public string SerializeAsciiStringValue(SlpCommsSerialize ar, DataRow dataRow, int nFieldId, int nLen, bool bPadRight, char cPadChar)
	{
	    string sValue = "";

	    if (ar.IsWriting)
	    {
	        sValue = GetStringValue(dataRow, nFieldId);
	        if (bPadRight)
	        {
	            sValue = sValue.PadRight(nLen, cPadChar);
	        }
	        else
	        {
	            sValue = sValue.PadLeft(nLen, cPadChar);
	        }
	        ar.WriteValue(sValue, nLen);
	    }
	    else
	    {
	        ar.ReadAsciiStringValue(ref sValue, nLen);
	        SetValue(dataRow, nFieldId, sValue.Trim());
	    }
	    return sValue;
	}
	//======================================================
	// DB Server Access Methods
	//======================================================

	// Retrieves all rows from the specified table
	public SlpErrCode Get(out DataTable dataTable)
	{
	    // Every wrapper below follows one pattern. It calls m_slpDbServer with m_nSessionId and
	    // with m_nTableIdx cast to the enum the server method expects, and returns the server's
	    // code. On any exception it logs it and returns InternalSoftError. Out tables start as
	    // null, so a failure leaves them null.
	    dataTable = null;
	    SlpErrCode res = SlpErrCode.OK;
	    try
	    {
	        res = m_slpDbServer.Get(m_nSessionId, (SlpDataTableId)m_nTableIdx, out dataTable);
	    }
	    catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}

	// Retrieves all rows from the specified STran table
	public SlpErrCode GetSTran(out DataTable dataTable)
	{
	    dataTable = null;
	    SlpErrCode res = SlpErrCode.OK;
	    try
	    {
	        // Cast to SlpSTranTableId, so m_nTableIdx must be a number from that enum.
	        res = m_slpDbServer.GetsTran(
	            m_nSessionId,
	            (SlpSTranTableId)m_nTableIdx, out dataTable);
	    }
	    catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}
	// Retrieves all rows from the specified product table
	public SlpErrCode GetProd(out DataTable dataTable)
	{
	    dataTable = null;
	    SlpDbTable slpDbTable = null;
	    SlpErrCode res = SlpErrCode.OK;
	    try
	    {
	        // The table object the server returns is kept in a local and dropped; only dataTable
	        // reaches the caller.
	        res = m_slpDbServer.GetProdTable(m_nSessionId, (SlpProdTableId)m_nTableIdx,
	            out slpDbTable, out dataTable);
	    }
	    catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}

	// Retrieves the specified row of a table
	public SlpErrCode Get(long nRecNo, out DataTable dataTable)
	{
	    dataTable = null;
	    SlpErrCode res = SlpErrCode.OK;
	    try
	    {
	        // A single record is requested as the range nRecNo to nRecNo.
	        res = m_slpDbServer.Get(m_nSessionId, (SlpDataTableId)m_nTableIdx,
	            nRecNo, nRecNo, out dataTable);
	    }
	    catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}

	// Retrieves the specified rows of a table
	public SlpErrCode Get(long nStartRecNo, long nEndRecNo, out DataTable dataTable)
	{
	    dataTable = null;
	    SlpErrCode res = SlpErrCode.OK;
	    try
	    {
	        res = m_slpDbServer.Get(m_nSessionId, (SlpDataTableId)m_nTableIdx,
	            nStartRecNo, nEndRecNo, out dataTable);
	    }
	    catch (Exception ex) 
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}

	// Retrieves the specified row of a table that has a single key string
	public SlpErrCode Get(string sKeyValue, out DataTable dataTable)
	{
	    dataTable = null;
	    SlpErrCode res = SlpErrCode.OK;
	    try
	    {
	        // A single string key is requested as a range whose start and end are the same key.
	        res = m_slpDbServer.Get(m_nSessionId, (SlpDataTableId)m_nTableIdx, 
                sKeyValue, sKeyValue, out dataTable);
	    }
	    catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}

	// Retrieves the specified rows of a table that has a single key string
	public SlpErrCode Get(string sStartKeyValue, string sEndKeyValue, out DataTable dataTable)
	{
	    dataTable = null;
	    SlpErrCode res = SlpErrCode.OK;
	    try
	    {
	        res = m_slpDbServer.Get(m_nSessionId, (SlpDataTableId)m_nTableIdx,
	            sStartKeyValue, sEndKeyValue, out dataTable);
	    }
        catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}

	// Retrieves the specified row of a table that has multiple keys
	public SlpErrCode Get(ArrayList aKeyValues, out DataTable dataTable)
	{
	    dataTable = null;
	    SlpErrCode res = SlpErrCode.OK;
	    try
	    {
	        // The same key list is passed as both start and end, selecting one multi-key row.
	        res = m_slpDbServer.Get(m_nSessionId, (SlpDataTableId)m_nTableIdx,
	            aKeyValues, aKeyValues, out dataTable);
	    }
        catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}
	// Retrieves the child rows of the specified key for
	// a child table (RealTimeDSK and AllergyInformationDetail)
	public SlpErrCode GetChildRows(long nRecNo, out DataTable dataTable)
	{
	    dataTable = null;
	    SlpErrCode res = SlpErrCode.OK;
	    try
	    {
	        // Reads the child rows stored under nRecNo.
	        res = m_slpDbServer.GetChildRows(m_nSessionId, (SlpDataTableId)m_nTableIdx,
	            nRecNo, out dataTable);
	    }
        catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}

	// Updates/inserts rows into the specified table
	public SlpErrCode Update(DataTable updateRows)
	{
	    SlpErrCode res = SlpErrCode.OK;

	    try
	    {
	        // Only the rows reported by GetChanges are sent; when there are no changes the server
	        // is not called and OK is returned.
	        DataTable tableChanges = updateRows.GetChanges();
	        if (tableChanges == null)
	        {
	            return SlpErrCode.OK;
	        }
	        res = m_slpDbServer.Put(m_nSessionId, (SlpDataTableId)m_nTableIdx, tableChanges);
	        // AcceptChanges follows Put whatever code Put returned; only an exception skips it,
	        // leaving the changes pending.
	        updateRows.AcceptChanges();
	    }
        catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}

	// Updates/inserts rows into the specified STran table according to conditions
	public SlpErrCode UpdateTrans(DataTable updateRows)
	{
	    SlpErrCode res = SlpErrCode.OK;

	    try
	    {
	        DataTable tableChanges = updateRows.GetChanges();
	        if (tableChanges == null)
	        {
	            return SlpErrCode.OK;
	        }
	        // Same change handling as Update, sent through PutTrans.
	        res = m_slpDbServer.PutTrans(m_nSessionId, (SlpDataTableId)m_nTableIdx, tableChanges);
	        updateRows.AcceptChanges();
	    }
        catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}

	// Updates/inserts rows into the specified table using a secondary index
	public SlpErrCode Update(DataTable updateRows, string sSecIndexName, long nSecRecNo, string sThirdRecName, long nThirdRecNo)
	{
	    SlpErrCode res = SlpErrCode.OK;

	    try
	    {
	        DataTable tableChanges = updateRows.GetChanges();
	        if (tableChanges == null)
	        {
	            return SlpErrCode.OK;
	        }
	        // Sends the changes with the secondary and third key names and numbers; AcceptChanges
	        // runs as in Update.
	        res = m_slpDbServer.Put(m_nSessionId, (SlpDataTableId)m_nTableIdx, tableChanges,
	            sSecIndexName, nSecRecNo,sThirdRecName,nThirdRecNo);
	        updateRows.AcceptChanges();
	    }
	    catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}

	// Updates/inserts rows into the specified table using a secondary index
	public SlpErrCode Update(DataTable updateRows, string sSecIndexName)
	{
	    SlpErrCode res = SlpErrCode.OK;

	    try
	    {
	        DataTable tableChanges = updateRows.GetChanges();
	        if (tableChanges == null)
	        {
	            return SlpErrCode.OK;
	        }
	        // Changes keyed by a secondary index name, with the same change handling.
	        res = m_slpDbServer.Put(m_nSessionId, (SlpDataTableId)m_nTableIdx, tableChanges,
	            sSecIndexName);
	        updateRows.AcceptChanges();
	    }
	    catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}

	// Updates/inserts rows into the specified table using multiple-key fields
	public SlpErrCode Update(DataTable updateRows, bool bIsMultiKey)
	{
	    SlpErrCode res = SlpErrCode.OK;

	    try
	    {
	        DataTable tableChanges = updateRows.GetChanges();
	        if (tableChanges == null)
	        {
	            return SlpErrCode.OK;
	        }
	        // bIsMultiKey is passed on to Put unchanged.
	        res = m_slpDbServer.Put(m_nSessionId, (SlpDataTableId)m_nTableIdx,
	            tableChanges, bIsMultiKey);
	        updateRows.AcceptChanges();
	    }
	    catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}

	// Updates/inserts the child rows of the specified key for a child table (RealtimeDsk and AllergyInformationDetail)
	public SlpErrCode UpdateChildRows(long nRecNo, DataTable updateRows)
	{
	    SlpErrCode res = SlpErrCode.OK;
	    try
	    {
	        // Unlike Update, the whole table is sent rather than GetChanges, and the server is
	        // called even when nothing changed.
	        res = m_slpDbServer.PutChildRows(m_nSessionId, (SlpDataTableId)m_nTableIdx, nRecNo, updateRows);
	        updateRows.AcceptChanges();
	    }
	    catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}
	// Deletes the specified row
	public SlpErrCode Delete(long nRecNo)
	{
	    SlpErrCode res = SlpErrCode.OK;
	    try
	    {
	        // A single record is deleted as a range of one.
	        res = m_slpDbServer.Delete(m_nSessionId, (SlpDataTableId)m_nTableIdx, nRecNo, nRecNo);
	    }
        catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}

	// Deletes the specified row
	public SlpErrCode Delete(string sKeyValue)
	{
	    SlpErrCode res = SlpErrCode.OK;
	    try
	    {
	        res = m_slpDbServer.Delete(m_nSessionId, (SlpDataTableId)m_nTableIdx, sKeyValue);
	    }
        catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}

	// Deletes the specified row(s)
	public SlpErrCode Delete(ArrayList aKeyFieldIds, ArrayList aKeyValues)
	{
	    SlpErrCode res = SlpErrCode.OK;
	    try
	    {
	        res = m_slpDbServer.Delete(m_nSessionId, (SlpDataTableId)m_nTableIdx, aKeyFieldIds, aKeyValues);
	    }
        catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}
	// Deletes the specified row for a child table (RealtimeDsk and AllergyInformationDetail)
	public SlpErrCode Delete(long nRecNo, long nSelRecNo, string sSelName)
	{
	    SlpErrCode res = SlpErrCode.OK;
	    try
	    {
	        // Passes nRecNo as both start and end, plus the selector number and name.
	        res = m_slpDbServer.Delete(m_nSessionId, (SlpDataTableId)m_nTableIdx, nRecNo, nRecNo, nSelRecNo, sSelName);
	    }
	    catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}
	// Deletes the specified row
	public SlpErrCode Delete(long nRecNo, string sSecName, long nSecNo, string sThirdName, long nThirdNo)
	{
	    SlpErrCode res = SlpErrCode.OK;
	    try
	    {
	        // Record number together with the secondary and third key names and numbers.
	        res = m_slpDbServer.Delete(m_nSessionId, (SlpDataTableId)m_nTableIdx, 
	            nRecNo, sSecName, nSecNo, sThirdName,nThirdNo);
	    }
	    catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}

	// Deletes the specified rows
	public SlpErrCode Delete(long nStartRecNo, long nEndRecNo)
	{
	    SlpErrCode res = SlpErrCode.OK;
	    try
	    {
	        res = m_slpDbServer.Delete(m_nSessionId, (SlpDataTableId)m_nTableIdx, nStartRecNo, nEndRecNo);
	    }
	    catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}

	// Deletes all rows of the specified table
	public SlpErrCode DeleteAll()
	{
	    SlpErrCode res = SlpErrCode.OK;
	    try
	    {
	        res = m_slpDbServer.DeleteAll(m_nSessionId, (SlpDataTableId)m_nTableIdx);
	    }
	    catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }

	    return res;
	}

	// Deletes the specified rows from STran table
	public SlpErrCode DeleteSTran(long nStartRecNo, long nEndRecNo)
	{
	    SlpErrCode res = SlpErrCode.OK;
	    try
	    {
	        // Range delete cast to SlpSTranTableId.
	        res = m_slpDbServer.DeleteSTran(m_nSessionId, (SlpSTranTableId)m_nTableIdx, nStartRecNo, nEndRecNo);
	    }
	    catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}
	// Deletes the specified rows according to conditions from STran table
	public SlpErrCode DeleteSTran(ArrayList _aDeleteCondition)
	{
	    SlpErrCode res = SlpErrCode.OK;
	    try
	    {
	        // The condition list is passed to the server unchanged.
	        res = m_slpDbServer.DeleteSTran(m_nSessionId, (SlpSTranTableId)m_nTableIdx, _aDeleteCondition);
	    }
	    catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}

	// Deletes the specified rows from product table
	public SlpErrCode DeleteProd(long nStartRecNo, long nEndRecNo)
	{
	    SlpErrCode res = SlpErrCode.OK;
	    try
	    {
	        // Range delete cast to SlpProdTableId.
	        res = m_slpDbServer.DeleteProd(m_nSessionId, (SlpProdTableId)m_nTableIdx, nStartRecNo, nEndRecNo);
	    }
	    catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}

	// Deletes the child rows of a child table (RealtimeDsk and AllergyInformationDetail)
	public SlpErrCode DeleteChildRows(long nRecNo)
	{
	    SlpErrCode res = SlpErrCode.OK;
	    try
	    {
		    // Same server call as Delete(nRecNo).
		    res = m_slpDbServer.Delete(m_nSessionId, (SlpDataTableId)m_nTableIdx, nRecNo, nRecNo);
	    }
	    catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}

	// Deletes the specific child row of a child table (RealtimeDsk and AllergyInformationDetail)
	public SlpErrCode DeleteChildRows(string sKeyValue)
	{
	    SlpErrCode res = SlpErrCode.OK;
	    try
	    {
		    // Same server call as Delete(string).
		    res = m_slpDbServer.Delete(m_nSessionId, (SlpDataTableId)m_nTableIdx, sKeyValue);
	    }
	    catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}

	// Deletes the specific child row of a child table (RealtimeDsk and AllergyInformationDetail)
	public SlpErrCode DeleteChildRows(ArrayList aKeyFieldIds, ArrayList aKeyValues)
	{
	    SlpErrCode res = SlpErrCode.OK;

	    try
	    {
          // Same server call as Delete with key field ids and key values.
          res = m_slpDbServer.Delete(m_nSessionId,(SlpDataTableId)m_nTableIdx, aKeyFieldIds, aKeyValues);
	    }
	    catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
	    }

	    return res;
	}

	/// <summary>
	/// Gets the number of records that will be downloaded to the scale.
    /// </summary>
	/// <param name="scale">a SlpScale object containing the scale info</param>
	/// <param name="scaleCmd">a SlpScaleCmd object containing the command info</param>
	/// <param name="aAllRecords">list that contains all records</param>
	/// <returns>record count</returns>
	public virtual long GetSendRecCount(SlpScale scale, SlpScaleCmd scaleCmd, ArrayList aAllRecords)
	{
	    // Expects every element of aAllRecords to be a list whose item 0 is the record number,
	    // sorted ascending, because the loop stops at the first number beyond m_nEndRecNo.
	    // Example: start 5, end 10, records 1 to 20 with record 7 excluded by the scale's filter
	    // give 5, and the loop ends at record 11.
	    long nCount = 0;
	    // count all data records based on table type
	    foreach (ArrayList aRow in aAllRecords)
	    {
	        int nRecNo = Convert.ToInt32(aRow[0]);
	        if (scaleCmd.m_nStartRecNo <= nRecNo && nRecNo <= scaleCmd.m_nEndRecNo)
	        {
	            if (!scale.ExcludedByFilter(aRow, scaleCmd.m_nTableId))
	            {
	                nCount++;
	            }
	        }
	        if (nRecNo > scaleCmd.m_nEndRecNo)
	        {
	            break; // finished
	        }
	    }
	    return nCount;
	}

	/// <summary>
	/// Gets the byte array that represent the data to be writtent to the scale file.
    /// </summary>
	/// <param name="ar">a SlpCommsSerialize object to write the data</param>
	/// <param name="row">a DataRow contains the data</param>
    /// <param name="nRecNo">record no</param>
	/// <param name="nMsgNo">message no</param>
    /// <returns></returns>
	public virtual bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
	{
	    // The base versions of the send, delete, other-data and command-request builders below set
	    // nMsgNo to 0 and return false, so a table produces no scale data unless it overrides
	    // them.
	    nMsgNo = 0;
	    return false;
	}

	/// <summary>
	/// Gets the byte array that represents the data to be writtent to the scale file.
    /// </summary>
    /// <param name="ar">a SlpCommsSerialize object to write the data</param>
    /// <param name="row">a DataRow contains the data</param>
    /// <param name="sSendCode">destinated PLU code</param>
    /// <param name="nMsgNo">message no</param>
    /// <returns></returns>
    public virtual bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, string sSendCode, out int nMsgNo)
	{
	    nMsgNo = 0;
	    return false;
	}

	/// <summary>
	/// Gets the byte array that represents the data to be writtent to the scale file.
    /// </summary>
    /// <param name="ar">a SlpCommsSerialize object to write the data</param>
    /// <param name="row">a DataRow contains the data</param>
    /// <param name="aKeyValues">key values</param>
    /// <param name="nMsgNo">message no</param>
    /// <returns></returns>
    public virtual bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, ArrayList aKeyValues, out int nMsgNo)
	{
	    nMsgNo = 0;
	    return false;
	}

	public virtual bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
	{
	    return false;
	}
	/// <summary>
	/// Gets the headers that includes the field ID, etc. to the scale file.
	/// </summary>
    /// <param name="ar">a SlpCommsSerialize object to write the data</param>
    /// <param name="cmd">a SlpScaleCmd object containing the transfer info</param>
    /// <param name="spec">a ScaleSpecification instance containing the scale info</param>
    /// <returns></returns>
	public virtual  bool GetSendFieldsIdIz(SlpCommsSerialize ar, SlpScaleCmd cmd, ScaleSpecification spec)
	{	    
	    // The Iz builders also return false in the base; ProcessReceivedRecordIz returns
	    // OperationNotAllowed with row null.
	    return false;
	}

	public virtual bool GetSendFieldsIdIz(SlpCommsSerialize ar, SlpScaleCmd cmd, ScaleSpecification spec, int nDetailCount)
	{	    
	    return false;
	}
	public virtual bool GetScaleSendDataIz(SlpCommsSerialize ar, DataRow row, long nRecNo, ScaleSpecification spec)
	{	    
	    return false;
	}

	public virtual bool GetScaleSendDataIz(SlpCommsSerialize ar, DataRow row, long nRecNo, ScaleSpecification spec, bool append, int index)
	{	    
	    return false;
	}

	public virtual bool GetScaleSendDataIz(SlpCommsSerialize ar, DataRow[] rowSub, long nRecNo, ScaleSpecification spec)
	{	    
	    return false;
	}

	public virtual bool GetScaleSendDataIz(SlpCommsSerialize ar, DataRow row, DataRow[] rowSub, long nRecNo, ScaleSpecification spec, int nDetailCount)
	{	    
	    return false;
	}

	public virtual bool GetScaleDeleteDataIz(SlpCommsSerialize ar, int nSendRecNo, ScaleSpecification spec)
	{
	    return false;
	}
	public virtual bool GetCommandRequestDataIz(SlpCommsSerialize ar, SlpScaleCmd cmd, ScaleSpecification spec)
	{
	    return false;
	}
	public virtual SlpErrCode ProcessReceivedRecordIz(DataTable dt, ArrayList aFieldIdList, ArrayList aValueList, out DataRow row )
	{
        row = null;
		return SlpErrCode.OperationNotAllowed;
	}

	public virtual bool GetScaleSendDataNet4(SlpCommsSerialize ar, DataRow row, long nRecNo, int nScaleId, out int nMsgNo)
	{
	    // The Net4 send and delete builders follow the same rule: message number 0 and false.
	    nMsgNo = 0;
	    return false;
	}
	public virtual bool GetScaleSendDataNet4(SlpCommsSerialize ar, DataRow row, int nScaleId, out int nMsgNo)
	{
	    nMsgNo = 0;
	    return false;
	}
	public virtual bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
	{
	    nMsgNo = 0;
	    return false;
	}
	public virtual bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
	{
	    nMsgNo = 0;
	    return false;
	}
	public virtual bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, string sSendCode, bool bFirst, out int nMsgNo)
	{
	    nMsgNo = 0;
	    return false;
	}
	public virtual bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, ArrayList aSendKeyValues, bool bFirst, out int nMsgNo)
	{
	    nMsgNo = 0;
	    return false;
	}
	public virtual bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, int nSendSubRecNo, bool bFirst, out int nMsgNo)
	{
	    nMsgNo = 0;
	    return false;
	}

	public virtual bool GetScaleDeleteData(SlpCommsSerialize ar, long nSendRecNo, out int nMsgNo)
	{
	    nMsgNo = 0;
	    return false;
	}

	public virtual bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
	{
	    nMsgNo = 0;
	    return false;
	}

	public virtual bool GetScaleDeleteData(SlpCommsSerialize ar, string sSendCode, out int nMsgNo)
	{
	    nMsgNo = 0;
	    return false;
	}

	public virtual bool GetScaleDeleteData(SlpCommsSerialize ar, ArrayList aKeyValues, out int nMsgNo)
	{
	    nMsgNo = 0;
	    return false;
	}

	public virtual bool GetScaleOtherData(SlpCommsSerialize ar, DataRow row, long nRecNo, SlpScaleCmd cmd, out int nMsgNo)
	{
	    nMsgNo = 0;
	    return false;
	}

	public virtual bool GetScaleOtherData(SlpCommsSerialize ar, DataRow row, string sSendCode, SlpScaleCmd cmd, out int nMsgNo)
	{
	    nMsgNo = 0;
	    return false;
	}

	public virtual bool GetScaleOtherData(SlpCommsSerialize ar, DataRow row, ArrayList aKeyValues, SlpScaleCmd cmd, out int nMsgNo)
	{
	    nMsgNo = 0;
	    return false;
	}

	public virtual bool GetScaleOtherDataNet4(SlpCommsSerialize ar, DataRow row, long nRecNo, SlpScaleCmd cmd, int nScaleId, out int nMsgNo)
	{
	    nMsgNo = 0;
	    return false;
	}
	public virtual bool GetScaleOtherDataNet4(SlpCommsSerialize ar, DataRow row, string sKeyValue, SlpScaleCmd cmd, int nScaleId, out int nMsgNo)
	{
	    nMsgNo = 0;
	    return false;
	}
	public virtual bool GetScaleOtherDataNet4(SlpCommsSerialize ar, DataRow row, ArrayList aKeyValues, SlpScaleCmd cmd, int nScaleId, out int nMsgNo)
	{
	    nMsgNo = 0;
	    return false;
	}

	public virtual bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
	{
	    nMsgNo = 0;
	    return false;
	}
	public virtual bool GetCommandRequestData(SlpCommsSerialize ar, int nNextRecNo, SlpScaleCmd cmd, out int nMsgNo)
	{
	    nMsgNo = 0;
	    return false;
	}

	public virtual bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc)
	{
	    nMsgNo = 0;
	    return false;
	}

    /// <summary>
	/// Synchronizes the db table data to the file based scale.
    /// </summary>
    /// <param name="cmd">a SlpScaleCmd object containing the transfer command</param>
    /// <param name="scale">a SlpFileScale object containing the file based scale info</param>
	/// <returns>SlpErrCode.OK</returns>
	public virtual SlpErrCode WriteToFile(SlpScaleCmd cmd, SlpFileScale scale)
	{
	    // The base writes nothing and reports OK.
	    return SlpErrCode.OK;
	}

	/// <summary>
	/// Synchronizes the db table data to the file based scale.
    /// </summary>
    /// <param name="cmd">a SlpScaleCmd object containing the transfer command</param>
    /// <param name="scale">a SlpFileScale object containing the file based scale info</param>
    /// <param name="outStream">a FileStream object that stores the data</param>
	/// <returns>SlpErrCode.OK</returns>
    public virtual SlpErrCode WriteToFile(SlpScaleCmd cmd, SlpFileScale scale, FileStream outStream)
	{
	    return SlpErrCode.OK;
	}

	/// <summary>
	/// Synchronizes the file based scale data to the db table.
	/// </summary>
	/// <param name="cmd">a SlpScaleCmd object containing the transfer command</param>
	/// <param name="scale">a SlpFileScale object containing the file based scale info</param>
	/// <returns></returns>
	public virtual SlpErrCode ReadFromFile(SlpScaleCmd cmd, SlpFileScale scale)
	{
	    // The base reads nothing and reports OK.
	    return SlpErrCode.OK;
	}

	/// <summary>
	/// Gets the department no of the Net4 scale defined in the system.
	/// </summary>
	/// <param name="nScaleId"></param>
	/// <returns></returns>
	public virtual int GetNet4DeptNo(int nScaleId)
	{
	    // Single-database mode takes m_nDept of the first SlpNet4ScaleDef in the scale settings,
	    // whatever nScaleId is. Department mode takes m_nDeptNet4 of the database definition for
	    // nScaleId. Other modes, or no match, give 0.
	    int nDeptNo = 0;

	    if (SlpApp.theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
	    {
	        SlpNet4ScaleDef def = null;
	        for (int i = 0; i < SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Count; i++)
	        {
	            if (SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[i] is SlpNet4ScaleDef)
	            {
	                def = (SlpNet4ScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[i];
	                break;
	            }
	        }
	        if (def != null)
	        {
	            nDeptNo = def.m_nDept;
	        }
	    }

	    if (SlpApp.theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment)
	    {
	        SlpDbDef dbDef = SlpApp.theApp.theSetup.m_dbSettings.GetDbDefForScale(nScaleId);
	        if (dbDef != null)
	        {
	            nDeptNo = dbDef.m_nDeptNet4;
	        }
	    }
	    return nDeptNo;
	}

	/// <summary>
	/// Splits the received Net4 scale binary message into the field ID list and the value list.
	/// </summary>
	/// <param name="scale"></param>
	/// <param name="table"></param>
	/// <param name="aRcvData"></param>
	/// <param name="aFieldIdList"></param>
	/// <param name="aValueList"></param>
	/// <returns></returns>
	public virtual SlpErrCode GetReceiveDataNet4Bin(SlpScale scale, SlpDbServerTable table, byte[] aRcvData,
	                out ArrayList aFieldIdList, out ArrayList aValueList)
	{
	    // Ignores the first 34 bytes, treats the bytes up to the first CR LF as the field id line,
	    // and copies everything after that CR LF into aValueData for GetValueListForBin. The loop
	    // breaks after that first line, so all remaining bytes go to the value parser in one
	    // piece.
	    SlpErrCode res = SlpErrCode.OK;
	    ArrayList aFieldIds = new ArrayList();
	    ArrayList aValues = new ArrayList();
	    int nStart = 34;
	    int nLineNo = 1;
	    byte[] aValueData = null;

	    for (int i = 34; i < aRcvData.Length; i++)
	    {
	        if (aRcvData[i] == 0x0D && aRcvData[i + 1] == 0x0A)
	        {
	            // The line keeps its CR LF: if the first CR is at index 50, aLine holds bytes 34
	            // to 51 and aValueData starts at byte 52.
	            byte[] aLine = new byte[i - nStart + 2];
	            Array.Copy(aRcvData, nStart, aLine, 0, i - nStart + 2);
	            nStart = i;
	            if (nLineNo == 1)
	            {
	                GetFieldsIdList(aLine, ref aFieldIds);
	                aValueData = new byte[aRcvData.Length - i - 2];
	                Array.Copy(aRcvData, nStart + 2, aValueData, 0, aRcvData.Length - i - 2);
	                nLineNo++;
	                nStart = i - 34;
	                break;
	            }
	        }
	    }
	    if (aValueData != null)
	    {
	        // GetValueListForBin replaces aValues through its ref parameter with a new list of
	        // flat strings.
	        GetValueListForBin(aValueData, nStart, ref aValues);
	    }
	    aFieldIdList = aFieldIds;
	    aValueList = aValues;
	    return res;
	}

	/// <summary>
	/// Gets the data part of the received Net4 scale message.
	/// </summary>
	/// <param name="aRcvData"></param>
	/// <param name="aconfigData"></param>
	/// <returns></returns>
	public virtual SlpErrCode GetReceiveDataNet4(byte[] aRcvData, out byte[] aconfigData)
	{
	    // Returns everything after the first 34 bytes. Exactly 34 bytes give an empty array;
	    // shorter input makes the allocation throw, which is reported as InternalSoftError with
	    // aconfigData null.
	    SlpErrCode res = SlpErrCode.OK;
	    aconfigData = null;
	    try
	    {
	        int nLength = aRcvData.Length - 34;
	        aconfigData = new byte[nLength];
	        Array.Copy(aRcvData, 34, aconfigData, 0, nLength);
	    }
	    catch
	    {
	        res = SlpErrCode.InternalSoftError;
	    }
	    return res;
	}

	/// <summary>
	/// Splits the received Net4 scale message into the field ID list and the value list.
	/// </summary>
	/// <param name="scale"></param>
	/// <param name="table"></param>
	/// <param name="aRcvData"></param>
	/// <param name="aFieldIdList"></param>
	/// <param name="aValueList"></param>
	/// <returns></returns>
	public virtual SlpErrCode GetReceiveDataNet4(SlpScale scale, SlpDbServerTable table, byte[] aRcvData,
	                out ArrayList aFieldIdList, out ArrayList aValueList)
	{
	    // The first CR LF-terminated line starting at byte 34 is the field id line; each later
	    // line goes to GetValueList, which adds one row list. Parsing stops at the first line
	    // shorter than 3 bytes.
	    SlpErrCode res = SlpErrCode.OK;
	    ArrayList aFieldIds = new ArrayList();
	    ArrayList aValues = new ArrayList();
	    int nStart = 34;
	    int nLineNo = 1;

	    for (int i = 34; i < aRcvData.Length; i++)
	    {
	        if (aRcvData[i] == 0x0D && aRcvData[i + 1] == 0x0A)
	        {
	            byte[] aLine = new byte[i - nStart + 2];
	            Array.Copy(aRcvData, nStart, aLine, 0, i - nStart + 2);
	            // nStart moves to the CR itself, so each following line begins with the previous
	            // CR LF, which GetValueList skips.
	            nStart = i;
	            if (nLineNo == 1)
	            {
	                GetFieldsIdList(aLine, ref aFieldIds);
	                nLineNo++;
	            }
	            else if (!GetValueList(aLine, ref aValues))
	            {
	                break;
	            }
	        }
	    }
	    aFieldIdList = aFieldIds;
	    aValueList = aValues;
	    return res;
	}

	/// <summary>
	/// Gets the department no of the UNI8 scale defined in the system.
	/// </summary>
	/// <param name="nScaleId"></param>
	/// <returns></returns>
	public virtual int GetUni8DeptNo(int nScaleId)
	{
	    // Same lookup as GetNet4DeptNo, including the search for an SlpNet4ScaleDef and the use of
	    // m_nDeptNet4.
	    int nDeptNo = 0;

	    if (SlpApp.theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
	    {
	        SlpNet4ScaleDef def = null;
	        for (int i = 0; i < SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Count; i++)
	        {
	            if (SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[i] is SlpNet4ScaleDef)
	            {
	                def = (SlpNet4ScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[i];
	                break;
	            }
	        }
	        if (def != null)
	        {
	            nDeptNo = def.m_nDept;
	        }
	    }

	    if (SlpApp.theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment)
	    {
	        SlpDbDef dbDef = SlpApp.theApp.theSetup.m_dbSettings.GetDbDefForScale(nScaleId);
	        if (dbDef != null)
	        {
	            nDeptNo = dbDef.m_nDeptNet4;
	        }
	    }
	    return nDeptNo;
	}

	/// <summary>
	/// Gets the department no of the UNI10 scale defined in the system.
	/// </summary>
	/// <param name="nScaleId"></param>
	/// <returns></returns>
	public virtual int GetUni10DeptNo(int nScaleId)
	{
	    // Same lookup again, for UNI10 scales.
	    int nDeptNo = 0;

	    if (SlpApp.theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
	    {
	        SlpNet4ScaleDef def = null;
	        for (int i = 0; i < SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Count; i++)
	        {
	            if (SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[i] is SlpNet4ScaleDef)
	            {
	                def = (SlpNet4ScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[i];
	                break;
	            }
	        }
	        if (def != null)
	        {
	            nDeptNo = def.m_nDept;
	        }
	    }

	    if (SlpApp.theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment)
	    {
	        SlpDbDef dbDef = SlpApp.theApp.theSetup.m_dbSettings.GetDbDefForScale(nScaleId);
	        if (dbDef != null)
	        {
	            nDeptNo = dbDef.m_nDeptNet4;
	        }
	    }
	    return nDeptNo;
	}

	/// <summary>
	/// Gets the field ID from byte array that represent the Net4 scale message.
	/// </summary>
	/// <param name="byteFields"></param>
	/// <param name="fieldIdlist"></param>
	public virtual void GetFieldsIdList(byte[] byteFields, ref ArrayList fieldIdlist)
	{

	    // Each id is the UTF-8 text between the last ':' (0x3A) and the next ',' (0x2C) or CR LF,
	    // and is added as a string. Example: ":10,:25" followed by CR LF yields "10" and "25".
	    int nStart = 0;
	    string strField = "0000";

	    for (int index = 0; index < byteFields.Length; index++)
	    {
	        if (byteFields[index] == 0x3a)
	        {
	            nStart = index;
	        }
	        if (byteFields[index] == 0x2C || (byteFields[index] == 0x0D && byteFields.Length > index + 1 && byteFields[index + 1] == 0x0A))
	        {
	            int nPoi = nStart + 1;
	            strField = SlpConvert.Ascii2String(System.Text.Encoding.UTF8, byteFields, ref nPoi, index - nStart - 1);

	            fieldIdlist.Add(strField);
	        }
	    }
	}

	/// <summary>
	/// Gets the value from byte array that represent the Net4 scale message.
	/// </summary>
	/// <param name="databytes"></param>
	/// <param name="valueList"></param>
	/// <returns></returns>
	public virtual bool GetValueList(byte[] databytes, ref ArrayList valueList)
	{

	    if (databytes.Length < 3)
	    {
	        return false;
	    }

	    int nPoision = 0;
	    string strField = "";
	    ArrayList arrRow = new ArrayList();

	    // A leading CR LF left from the previous line is skipped by starting the first field at
	    // index 2.
	    if (databytes[0] == 0x0D && databytes[1] == 0x0A)
	    {
	        nPoision = 2;
	    }
	    int isComma = 0;
	    for (int i = 1; i < databytes.Length; i++)
	    {
	        if (databytes[i] == 0x22)
	        {
	            isComma++;
	        }
	        if (databytes[i] == 0x2C)
	        {
	            int nPoi = nPoision;
	            strField = SlpConvert.Ascii2String(System.Text.Encoding.UTF8, databytes, ref nPoi, i - nPoision);

	            if (strField != "" && strField.Substring(0, 1) == "\"" &&
	                strField.Substring(strField.Length - 1, 1) != "\"" || isComma % 2 != 0)
	            {
	                continue;
	            }
	            nPoision = i + 1;
	            arrRow.Add(strField);
	            isComma = 0;
	        }

	        if (databytes[i] == 0x0d && databytes.Length > i + 1 && databytes[i + 1] == 0x0A)
	        {
	            int nPoi = nPoision;
	            strField = SlpConvert.Ascii2String(System.Text.Encoding.UTF8, databytes, ref nPoi, i - nPoision);
	            arrRow.Add(strField);
	            valueList.Add(arrRow);
	        }
	    }
	    return true;
	}

	/// <summary>
	/// Check the byte array data is valid and can convert to the value list
	/// </summary>
	/// <param name="databytes"></param>
	/// <param name="nOffSet"></param>
	/// <param name="valueList"></param>
	/// <returns></returns>
	public virtual bool GetValueListForBin(byte[] databytes, int nOffSet, ref ArrayList valueList)
	{
	    // Assigns a new list to valueList, replacing the caller's list, and fills it with flat
	    // strings rather than row lists. Commas split fields, and a comma inside an opening-quoted
	    // value is skipped, without the quote counting used by GetValueList. Parsing ends at the
	    // first CR LF whose final field is shorter than 100 bytes; a longer one is passed over.
	    // Exceptions are logged, and true is still returned.
	    if (databytes.Length < 3)
	    {
	        return false;
	    }

	    int nPoision = 0;
	    string strField = "";
	    valueList = new ArrayList();

	    try
	    {
	        if(databytes[0]==0x0D && databytes[1]==0x0A)
	        {
	            nPoision = 2;
	        }
	        for(int i =1; i< databytes.Length; i++)
	        {
	            if(databytes[i]==0x2C)
	            {
	                int nPoi = nPoision;
	                strField = SlpConvert.Ascii2String(System.Text.Encoding.UTF8, databytes, ref nPoi, i-nPoision);
	                if(strField != "" && strField.Substring(0,1)=="\"" && strField.Substring(strField.Length -1 ,1)!="\"")
	                    continue;
	                nPoision = i+1 ; 
	                valueList.Add(strField);
	            }
	            if(databytes[i]==0x0d&& databytes.Length > i+1 && databytes[i+1]==0x0A)
	            {
	                int nPoi = nPoision;
	                if(i-nPoision < 100)//The max length of desc is 75.
	                {
	                    strField = SlpConvert.Ascii2String(System.Text.Encoding.UTF8, databytes, ref nPoi, i-nPoision);
	                    nPoision = i+1; 
	                    valueList.Add(strField);
	                    break ; 
	                }
	            }
	        }
	    }
	    catch(Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	    }
		return true;
	}

	/// <summary>
	/// Gets the data row from the Net4 scale receiving byte array.
	/// </summary>
	/// <param name="scale"></param>
	/// <param name="table"></param>
	/// <param name="aRcvData"></param>
	/// <param name="nRecNo"></param>
	/// <param name="row"></param>
	/// <param name="bNew"></param>
	/// <returns></returns>
	public virtual SlpErrCode GetReceiveRow(SlpScale scale,
	                SlpDbServerTable table, byte[] aRcvData,
	                out long nRecNo, out DataRow row, out bool bNew)
	{
	    // Reads the key, then finds or creates the target row. LookupData and WMNANOTray read two
	    // numbers and use the first as nRecNo. LookupData matches both against columns 0 and 1;
	    // WMNANOTray matches the first and the scale id in column 1. Other tables use Rows.Find on
	    // nRecNo, so their DataTable needs a primary key. A new row comes from NewRow plus
	    // SetDefaults and is not added to the table; bNew tells the caller.
	    nRecNo = 0;
	    row = null;
	    bNew = false;
	    ArrayList aKeyValues = null;
	    DataTable dataTable = table.GetDataTable();

        SlpErrCode res;

        // read some fields, LookupData has 2 keys, Tray Name info has 1 keys,
	    // others have only 1 key.
	    if (table.m_sName.Equals("LookupData"))
	    {
            res = ReadReceiveRecNo(scale, table, aRcvData, out aKeyValues);
	        // Unboxing with (long) works because the two-key ReadReceiveRecNo adds long values.
	        nRecNo = (long)aKeyValues[0];
	    }

		else if(table.m_sName=="WMNANOTray")
		{
		    res = ReadReceiveRecNo(scale, table, aRcvData, out aKeyValues);
		    nRecNo = (long)aKeyValues[0];
		}
		else{
            res = ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
		}

		// An invalid record number, or a read error, leaves row null and bNew false, while the
		// read code is still returned.
		if (res == SlpErrCode.OK && IsValidRecNo(nRecNo))

	    {
	        if (table.m_sName.Equals("LookupData"))
	        {
	            // Check if exists in db or create new
	            foreach (DataRow r in dataTable.Rows)
	            {
	                if (Convert.ToInt64(r[0]) == (long)aKeyValues[0] &&
	                    Convert.ToInt64(r[1]) == (long)aKeyValues[1])
	                {
	                    row = r;
	                    break;
	                }
	            }

	            if (row == null)
	            {
	                row = dataTable.NewRow();
	                SetDefaults(row, nRecNo);
	                bNew = true;
	            }

	        }

			else if(table.m_sName == "WMNANOTray")
		    {
		        foreach (DataRow r in dataTable.Rows)
		        {
		            if (Convert.ToInt64(r[0]) == (long)aKeyValues[0] &&
		                Convert.ToInt64(r[1]) == scale.m_nId)
		            {
		                row = r;
		                break;
		            }
		        }
		        if (row == null)
		        {
		            row = dataTable.NewRow();
		            SetDefaults(row, nRecNo);
		            // New tray rows are tied to the sending scale through column 1.
		            SetValue(row, 1, scale.m_nId);
		            bNew = true;
		        }
		    }
	        else
	        {
	            object[] aKeyValue = new object[1];
	            aKeyValue[0] = nRecNo;
	            row = dataTable.Rows.Find(aKeyValue);
	            if (row == null)
	            {
	                row = dataTable.NewRow();
	                SetDefaults(row, nRecNo);
	                bNew = true;
	            }
	        }
	    }
	    return res;
	}

	/// <summary>
	/// Gets the data row from the Net4 scale receiving byte array.
	/// </summary>
	/// <param name="scale"></param>
	/// <param name="table"></param>
	/// <param name="aRcvData"></param>
	/// <param name="aKeyValues"></param>
	/// <param name="row"></param>
	/// <param name="bNew"></param>
	/// <returns></returns>
	
	public virtual SlpErrCode GetReceiveRow(SlpScale scale,
	                SlpDbServerTable table, byte[] aRcvData,
	                out ArrayList aKeyValues, out DataRow row, out bool bNew)
	{
	    // Looks the row up with the full key array. A new row gets defaults from the first key,
	    // whose runtime type picks the string or long SetDefaults. Each further key goes into the
	    // column named by m_sAdditionalIndexNames at one position lower. No record number range
	    // check is made here.
	    aKeyValues = new ArrayList();
	    row = null;
	    bNew = false;
        SlpErrCode res = ReadReceiveRecNo(scale, table, aRcvData, out aKeyValues);
	    if (res == SlpErrCode.OK)
	    {
	        if (aKeyValues != null && aKeyValues.Count > 0)
	        {
	            DataTable dataTable = table.GetDataTable();
	            row = dataTable.Rows.Find(aKeyValues.ToArray());
			    if (row == null)
			    {
			        row = dataTable.NewRow();
			        SetDefaults(row, aKeyValues[0]);
			        for (int i = 1; i < aKeyValues.Count; i++)
			        {
			            row[table.m_sAdditionalIndexNames[i - 1]] = aKeyValues[i];
			        }
			        bNew = true;
			    }
	        }
	    }
	    return res;
	}
	
	/// <summary>
	/// Gets the data row from the Net4 scale receiving byte array.
	/// </summary>
	/// <param name="scale"></param>
	/// <param name="table"></param>
	/// <param name="aRcvData"></param>
	/// <param name="nRecNo"></param>
	/// <param name="row"></param>
	/// <param name="bNew"></param>
	/// <param name="nRealCount"></param>
	/// <returns></returns>
	public virtual SlpErrCode GetReceiveRow(SlpScale scale,
	                SlpDbServerTable table, byte[] aRcvData,
	                out long nRecNo, out DataRow row, out bool bNew, int nRealCount)
	{
	    // Like the first overload, but reads the record number using nRealCount and has no
	    // LookupData or tray special cases.
	    nRecNo = 0;
	    row = null;
	    bNew = false;
	    DataTable dataTable = table.GetDataTable();
        SlpErrCode res = ReadReceiveRecNo(scale, table, aRcvData, out nRecNo, nRealCount);
	    if (res == SlpErrCode.OK && IsValidRecNo(nRecNo))
	    {
	        object[] aKeyValue = new object[1];
	        aKeyValue[0] = nRecNo;
	        row = dataTable.Rows.Find(aKeyValue);
	        if (row == null)
	        {
	            row = dataTable.NewRow();
	            SetDefaults(row, nRecNo);
	            bNew = true;
	        }
	    }
	    return res;
	}

	/// <summary>
	/// Gets the data row from the Net4 scale receiving byte array.
	/// </summary>
	/// <param name="scale"></param>
	/// <param name="table"></param>
	/// <param name="aRcvData"></param>
	/// <param name="nRecNo"></param>
	/// <param name="row"></param>
	/// <param name="nRealCount"></param>
	/// <returns></returns>
	public virtual SlpErrCode GetReceiveRow(SlpScale scale,
	                SlpDbServerTable table, byte[] aRcvData, ref long nRecNo,
	                out DataRow row, int nRealCount)
	{
	    // Never searches the table: a fresh row is made only when ReadCheckReceive succeeds and
	    // reports a string first field through bIsBol, and the caller gets no new-row flag.
	    // ReadCheckReceive can set nRecNo to 0, which IsValidRecNo rejects with the default
	    // MinRecNo of 1.
	    row = null;
	    DataTable dataTable = table.GetDataTable();

	    nRecNo = nRecNo + 1; // MAKEBENAVI sends 0 for record number, increment to next rec no.
	    bool bIsBol = false;
        SlpErrCode res = ReadCheckReceive(scale, table, aRcvData, ref nRecNo, nRealCount, ref bIsBol);

	    if (res == SlpErrCode.OK && IsValidRecNo(nRecNo) && bIsBol)
	    {
	        row = dataTable.NewRow();
	        SetDefaults(row, nRecNo);
	    }
	    return res;
	}

	/// <summary>
	/// Gets the record no. for sending to the scale file.
	/// </summary>
	/// <param name="nSendRecNo"></param>
	/// <param name="table"></param>
	/// <returns></returns>
	public virtual long GetMaxRecordNo(long nSendRecNo, SlpDbServerTable table)
	{
	    // The base returns 0.
	    return 0;
	}

    /// <summary>
    /// Gets the DataRow for sending to the scale file.
    /// </summary>
    /// <param name="nSendRecNo"></param>
    /// <param name="cmd"></param>
    /// <param name="table"></param>
    /// <returns></returns>
	public virtual DataRow GetSendRow(long nSendRecNo, SlpScaleCmd cmd, SlpDbServerTable table)
	{
	    nSendRecNo = 0;
	    return null;
	}

	public virtual SlpErrCode GetSalseTransReceiveRow(SlpScale scale,
	                SlpDbServerTable table, byte[] aRcvData, out long nRecNo, out DataRow row, out bool bNew)
	{
	    // Ignores aRcvData and gives the new row the next number: the largest column 0 value plus
	    // 1, or 1 for an empty table. Example: rows 3, 8 and 5 give 9. The maximum starts at 1, so
	    // a table holding only 0 gives 2. Each call scans every row, and the row is not added to
	    // the table.
	    nRecNo = 0;
	    row = null;
	    bNew = false;
	    DataTable dataTable = table.GetDataTable();
	    if (dataTable.Rows.Count == 0)
	    {
	        // make RecNO 1 if there are no rows in the table
	        nRecNo = 1;
	    }

	    else
	    {
	        // make RecNo equal to highest Rec No in the table +1
	        nRecNo = 1;
	        for (int i = 0; i < dataTable.Rows.Count; i++)
	        {
	            if (Convert.ToInt32(dataTable.Rows[i].ItemArray[0].ToString()) > nRecNo)
	            {
	                nRecNo = Convert.ToInt32(dataTable.Rows[i].ItemArray[0].ToString());
	            }
	        }
	        nRecNo = nRecNo + 1;
	    }


	    SlpErrCode res = SlpErrCode.OK;

	    row = dataTable.NewRow();
	    SetDefaults(row, nRecNo);
	    bNew = true;

	    return res;
	}
	/// <summary>
	/// Restores the Net4 scale receiving byte array to the data row.
	/// </summary>
	/// <param name="ar"></param>
	/// <param name="row"></param>
	/// <param name="nRecNo"></param>
	/// <param name="bUpdateChildren"></param>
	/// <returns></returns>
	public virtual SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar,
	                                                DataRow row, long nRecNo, ref bool bUpdateChildren)
	{
		// The base rejects received records. CompareReceivedRecord calls this method to fill the
		// received row, so without an override every such compare ends with OperationNotAllowed
		// and CompareRowData is not reached.
		return SlpErrCode.OperationNotAllowed;
	}
	/// <summary>
	/// Restores the Net4 scale receiving byte array to the data row.
	/// </summary>
	/// <param name="ar"></param>
	/// <param name="row"></param>
	/// <param name="aKeyValues"></param>
	/// <param name="bUpdateChildren"></param>
	/// <param name="bIsNew"></param>
	/// <returns></returns>
	
	public virtual SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar,
	                                                DataRow row, ArrayList aKeyValues, ref bool bUpdateChildren, bool  bIsNew)
	{
		return SlpErrCode.OperationNotAllowed;
	}

	/// <summary>
	/// Restores the Net4 scale receiving byte array to the data row.
	/// </summary>
	/// <param name="ar"></param>
	/// <param name="dt"></param>
	/// <param name="aFieldIdList"></param>
	/// <param name="aValueList"></param>
	/// <param name="row"></param>
	/// <param name="nRecNo"></param>
	/// <param name="bUpdateChildren"></param>
	/// <param name="bIsNew"></param>
	/// <param name="bCompare"></param>
	/// <returns></returns>
	
	public virtual SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, DataTable dt, ArrayList aFieldIdList,
	                                                    ArrayList aValueList, out DataRow row, out long nRecNo, ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
	{
        row = null;
        nRecNo = 0;
        return SlpErrCode.OperationNotAllowed;
	}
	
	/// <summary>
	/// Restores the Net4 scale receiving byte array to the data row.
	/// </summary>
	/// <param name="ar"></param>
	/// <param name="row"></param>
	/// <param name="nRecNo"></param>
	/// <param name="aValueList"></param>
	/// <param name="bUpdateChildren"></param>
	/// <returns></returns>
	
	public virtual SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar,
	                DataRow row, long nRecNo, ArrayList aValueList,
	                                                    ref bool bUpdateChildren)
	{
        return SlpErrCode.OperationNotAllowed;
	}
		
	/// <summary>
	/// Restores the Net4 scale receiving byte array to the data row.
	/// </summary>
	/// <param name="ar"></param>
	/// <param name="scale"></param>
	/// <param name="dt"></param>
	/// <param name="aFieldIdList"></param>
	/// <param name="aValueList"></param>
	/// <param name="row"></param>
	/// <param name="nRecNo"></param>
	/// <param name="bUpdateChildren"></param>
	/// <param name="bIsNew"></param>
	/// <param name="bCompare"></param>
	/// <param name="bFirst"></param>
	/// <returns></returns>
	
	public virtual SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, SlpScale scale, DataTable dt, ArrayList aFieldIdList,
	                                                    ArrayList aValueList, out DataRow row, out long nRecNo, ref bool bUpdateChildren, ref bool bIsNew, bool bCompare, ref bool bFirst)
	{
	    row = null;
	    nRecNo = 0;
	    return SlpErrCode.OperationNotAllowed;
	}
	
	/// <summary>
	/// Restores the Net4 scale receiving byte array to the data row.
	/// </summary>
	/// <param name="ar"></param>
	/// <param name="row"></param>
	/// <param name="nRecNo"></param>
	/// <param name="bUpdateChildren"></param>
	/// <param name="nRealCount"></param>
	/// <returns></returns>
	public virtual SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar,
	                                                DataRow row, long nRecNo, ref bool bUpdateChildren, int nRealCount)
	{
		return SlpErrCode.OperationNotAllowed;
	}

	/// <summary>
	/// Gets if the byte array is skipped before restore.
	/// </summary>
	/// <param name="ar"></param>
	/// <param name="SkipCount"></param>
	/// <returns></returns>
	
	public virtual bool GetNeedSkip(SlpCommsSerialize ar, int SkipCount)
	{
	    // The base never asks for a skip.
	    return false;
	}

	/// <summary>
	/// Gets if the byte array is skipped before restore.
	/// </summary>
	/// <param name="ar"></param>
	/// <param name="SkipCount"></param>
	/// <param name="nScaleId"></param>
	/// <param name="nSkipNo"></param>
	/// <returns></returns>
	public virtual bool GetNeedSkipNet4(SlpCommsSerialize ar, int SkipCount, int nScaleId, int nSkipNo)
	{
	    return false;
	}

	/// <summary>
	/// Called when file-based scale transfer is completed.
	/// </summary>
	/// <param name="scale"></param>
	/// <param name="dataTable"></param>
	/// <returns></returns>
    public virtual SlpErrCode OnReceiveComplete(SlpScale scale, DataTable dataTable)
	{
        // The base completes without doing any work.
        return SlpErrCode.OK;
	}

	/// <summary>
	/// Called when Excel report is created.
	/// </summary>
    /// <param name="scale">a SlpScale object that represents the destination scale</param>
    /// <param name="dataTable">DataTable of the db table</param>
	/// <returns></returns>
    public virtual SlpErrCode ExportToText(SlpScale scale, DataTable dataTable)
	{
	    // The base exports nothing and reports OK; the other export variants below do the same.
	    return SlpErrCode.OK;
	}

	/// <summary>
	/// Called when Excel report is created.
	/// </summary>
    /// <param name="scale">a SlpScale object that represents the destination scale</param>
    /// <param name="dataTable">DataTable of the db table</param>
    /// <param name="dbServerSub">DB server table</param>
	/// <returns></returns>
    public virtual SlpErrCode ExportToText(SlpScale scale, DataTable dataTable, SlpDbServerTable dbServerSub)
	{
	    return SlpErrCode.OK;
	}

	/// <summary>
	/// Called when Excel report is created.
	/// </summary>
    /// <param name="scale">a SlpScale object that represents the destination scale</param>
    /// <param name="dataTable">DataTable of the db table</param>
	/// <returns></returns>
    public virtual SlpErrCode ExportToTextNet4(SlpScale scale, DataTable dataTable)
	{
	    return SlpErrCode.OK;
	}

	/// <summary>
	/// Called when Excel report is created.
	/// </summary>
    /// <param name="scale">a SlpScale object that represents the destination scale</param>
    /// <param name="dataTable">DataTable of the db table</param>
    /// <param name="dbServerSub">DB server table</param>
    /// <param name="nRecvReceiptNo">Receipt message no</param>
	/// <returns></returns>
    public virtual SlpErrCode ExportToTextNet4(SlpScale scale, DataTable dataTable, SlpDbServerTable dbServerSub, int nRecvReceiptNo)
	{
	    return SlpErrCode.OK;
	}
	//
	// Compare Actual Data with what is in the db
	//
	public virtual string GetFieldName(SlpDbField field)
	{
	    // Name shown in compare details and change logs; overrides can return another label.
	    return field.m_sName;
	}

	/// <summary>
	/// Walks every defined field in field id order, compares the database row with the row built
	/// from scale data, and records one NG entry in scale.m_CompareResult if anything differs.
	/// Model-specific rules accept known pairs, where a scale stores a code differently from the
	/// database, by skipping the field with continue. These rules test column indexes, not field
	/// ids, and several of them read other columns of either row. An exception is logged and stops
	/// the walk, but differences already found are still reported.
	/// </summary>
	public void CompareRowData(SlpScale scale, DataRow dbRow, DataRow scaleRow)
	{
	    int nColIdx;
	    int nCount = m_aFields.Count;
	    int nCol;
	    bool bFound = false;
	    string sDetails = "";
	    try
	    {
	        for (nCol = 0; nCol < nCount; nCol++)
	        {
	            SlpDbField field = (SlpDbField)m_aFields[nCol];
	            if (field != null)
	            {
	                nColIdx = field.m_nColumnIdx;

	                // Columns 71 and 72 go to the else branch below, where they are compared only
	                // when the database value is 0; column 67 is never compared.
	                if ((nColIdx != 71) &&  // Don't compare record no
	                    (nColIdx != 67) &&  // Don't compare Message count
	                    (nColIdx != 72))    // Don't compare Message number
	                {
	                    // bUni9Series excludes UNI10 and WMMICRO, so those two skip every rule in
	                    // this branch and go straight to CompareFieldValue.
	                    if (scale.m_nModel == SlpScaleModel.UNI9 || scale.m_nModel == SlpScaleModel.WMAI || scale.m_nModel == SlpScaleModel.UNI8 || scale.m_nModel == SlpScaleModel.UNI10 || scale.m_nModel == SlpScaleModel.WMMICRO)
	                    {
	                        bool bUni9Series = scale.m_nModel == SlpScaleModel.UNI9 || scale.m_nModel == SlpScaleModel.WMAI || scale.m_nModel == SlpScaleModel.UNI8;

	                        if (nColIdx == 5 && bUni9Series) // Compare Label Format Id
	                        {
	                            // Pairs list the database value first and the scale value second;
	                            // for column 5, a database 0 read back as 2 is accepted, while a 0
	                            // read back as 1 falls through to the normal comparison.
	                            if ((dbRow[nColIdx].ToString() == "0" && scaleRow[nColIdx].ToString() == "2") ||
	                                (dbRow[nColIdx].ToString() == "1" && scaleRow[nColIdx].ToString() == "0") ||
	                                (dbRow[nColIdx].ToString() == "2" && scaleRow[nColIdx].ToString() == "1") ||
	                                (dbRow[nColIdx].ToString() == "3" && scaleRow[nColIdx].ToString() == "2"))
	                            {
	                                // it's OK to continue even through the values are different
	                                continue;
	                            }
	                        }
	                        // For column 8, a database 0 read as 3, 1 read as 1 and 2 read as 2
	                        // are accepted.
	                        if (nColIdx == 8 && bUni9Series) // Compare Labels Attached Id
	                        {
	                            if ((dbRow[nColIdx].ToString() == "0" && scaleRow[nColIdx].ToString() == "3") ||
	                                (dbRow[nColIdx].ToString() == "1" && scaleRow[nColIdx].ToString() == "1") ||
	                                (dbRow[nColIdx].ToString() == "2" && scaleRow[nColIdx].ToString() == "2"))
	                            {
	                                continue;
	                            }
	                        }
	                        // For column 10, a database 1 matches any scale value except 2, and a
	                        // database 0 matches a scale 2.
	                        if (nColIdx == 10 && bUni9Series) // Compare Print Quantity (Number of Tagsets to Print)
	                        {
	                            if ((dbRow[nColIdx].ToString() == "1" && scaleRow[nColIdx].ToString() != "2") ||
	                                (dbRow[nColIdx].ToString() == "0" && scaleRow[nColIdx].ToString() == "2"))
	                            {
	                                continue;
	                            }
	                        }
	                        // For column 7, a database 0 or 1 is accepted with any scale value,
	                        // since differing values pass here and equal values pass the normal
	                        // comparison; a database 2 also accepts a scale 0.
	                        if (nColIdx == 7 && bUni9Series) // Compare number of Name Lines
	                        {
	                            if ((dbRow[nColIdx].ToString() == "0" && scaleRow[nColIdx].ToString() != "0") ||
	                                (dbRow[nColIdx].ToString() == "1" && scaleRow[nColIdx].ToString() != "1") ||
	                                (dbRow[nColIdx].ToString() == "2" && scaleRow[nColIdx].ToString() == "0"))
	                            {
	                                continue;
	                            }
	                        }
	                        // For column 95, a database 0 read back as 1 is accepted.
	                        if (nColIdx == 95 && bUni9Series) // Compare size of Desc1
	                        {
	                            if (dbRow[nColIdx].ToString() == "0" && scaleRow[nColIdx].ToString() == "1")
	                            {
	                                continue;
	                            }
	                        }

	                        if (SlpUtils.GetSetting(SlpSettingId.MergeBBandDateFlag))
	                        {
	                            if (nColIdx == 18 && bUni9Series) // SKU Date Flag
	                            {
	                                // With MergeBBandDateFlag, scale column 18 is checked against
	                                // database column 4 rather than against its own column; e.g.
	                                // database column 4 = 3 with scale 2 is accepted.
	                                if ((dbRow[4].ToString() == "0" && scaleRow[nColIdx].ToString() == "2") ||
	                                    (dbRow[4].ToString() == "1" && scaleRow[nColIdx].ToString() == "1") ||
	                                    (dbRow[4].ToString() == "2" && scaleRow[nColIdx].ToString() == "1") ||
	                                    (dbRow[4].ToString() == "3" && scaleRow[nColIdx].ToString() == "2") ||
	                                    (dbRow[4].ToString() == "4" && scaleRow[nColIdx].ToString() == "2") ||
	                                    (dbRow[4].ToString() == "5" && scaleRow[nColIdx].ToString() == "1") ||
	                                    (dbRow[4].ToString() == "6" && scaleRow[nColIdx].ToString() == "1") ||
	                                    (dbRow[4].ToString() == "7" && scaleRow[nColIdx].ToString() == "2"))
	                                {
	                                    continue;
	                                }
	                            }
	                            if (nColIdx == 44 && bUni9Series) // Sell By/Use By value
	                            {
	                                // Column 44 is accepted when database column 4 is 3 or 4 and
	                                // database column 18 equals the scale's column 44.
	                                if ((dbRow[4].ToString() == "3" || dbRow[4].ToString() == "4") &&
	                                    dbRow[18].ToString() == scaleRow[nColIdx].ToString())
	                                {
	                                    continue;
	                                }
	                            }
	                        }
	                        if (SlpUtils.GetSetting(SlpSettingId.UseDateFlagToUseSellByOrUseBy))
	                        {
	                            if (nColIdx == 18 && bUni9Series) // SKU Date Flag
	                            {
	                                // With UseDateFlagToUseSellByOrUseBy, database column 4 values
	                                // 0 to 4 must appear as 1 on the scale, and 5 or 6 as 2.
	                                if ((dbRow[4].ToString() == "0" && scaleRow[nColIdx].ToString() == "1") ||
	                                    (dbRow[4].ToString() == "1" && scaleRow[nColIdx].ToString() == "1") ||
	                                    (dbRow[4].ToString() == "2" && scaleRow[nColIdx].ToString() == "1") ||
	                                    (dbRow[4].ToString() == "3" && scaleRow[nColIdx].ToString() == "1") ||
	                                    (dbRow[4].ToString() == "4" && scaleRow[nColIdx].ToString() == "1") ||
	                                    (dbRow[4].ToString() == "5" && scaleRow[nColIdx].ToString() == "2") ||
	                                    (dbRow[4].ToString() == "6" && scaleRow[nColIdx].ToString() == "2"))
	                                {
	                                    continue;
	                                }
	                            }
	                            if (nColIdx == 44 && bUni9Series) // Sell By/Use By value
	                            {
	                                if ((dbRow[4].ToString() == "5" || dbRow[4].ToString() == "6") &&
	                                    dbRow[18].ToString() == scaleRow[nColIdx].ToString())
	                                {
	                                    continue;
	                                }
	                            }
	                        }

	                        // only use one of these - not both
	                        if (!(SlpUtils.GetSetting(SlpSettingId.UseDateFlagToUseSellByOrUseBy)) &&
	                            !(SlpUtils.GetSetting(SlpSettingId.MergeBBandDateFlag)))
	                        {
	                            // With both settings off, column 9 and column 18 each accept three
	                            // fixed pairs; e.g. for column 18, a database 2 read as 1 passes.
	                            if (nColIdx == 9 && bUni9Series) // Date Format
	                            {
	                                if ((dbRow[nColIdx].ToString() == "0" && scaleRow[nColIdx].ToString() == "2") ||
	                                    (dbRow[nColIdx].ToString() == "1" && scaleRow[nColIdx].ToString() == "1") ||
	                                    (dbRow[nColIdx].ToString() == "2" && scaleRow[nColIdx].ToString() == "2"))
	                                {
	                                    continue;
	                                }
	                            }
	                            if (nColIdx == 18 && bUni9Series)
	                            {
	                                if ((dbRow[nColIdx].ToString() == "0" && scaleRow[nColIdx].ToString() == "2") ||
	                                    (dbRow[nColIdx].ToString() == "1" && scaleRow[nColIdx].ToString() == "2") ||
	                                    (dbRow[nColIdx].ToString() == "2" && scaleRow[nColIdx].ToString() == "1"))
	                                {
	                                    continue;
	                                }
	                            }
	                        }
	                    }
	                    else
	                    {
	                        // Models outside that group use per-column rules. A break inside a
	                        // model switch only leaves the switch, so the later rules, and finally
	                        // CompareFieldValue, still run.
	                        if (nColIdx == 5)   // Compare Label Format Id
	                        {
	                            switch (scale.m_nModel)
	                            {
	                                // For SR2000, a database 2 read as 1 and a 3 read as 2 pass.
	                                case SlpScaleModel.SR2000:
	                                    if ((dbRow[nColIdx].ToString() == "2" && scaleRow[nColIdx].ToString() == "1") ||
	                                        (dbRow[nColIdx].ToString() == "3" && scaleRow[nColIdx].ToString() == "2"))
	                                    {
	                                        // it's OK to continue even through the values are different
	                                        continue;
	                                    }
	                                    break;
	                                // For IPEMZ, any database value other than 1 passes when the
	                                // scale reports 1, and a database 1 passes when the scale
	                                // reports 2.
	                                case SlpScaleModel.IPEMZ:
	                                    if ((dbRow[nColIdx].ToString() != "1" && scaleRow[nColIdx].ToString() == "1") ||
	                                        (dbRow[nColIdx].ToString() == "1" && scaleRow[nColIdx].ToString() == "2"))
	                                    {
	                                        continue;
	                                    }
	                                    break;
	                                case SlpScaleModel.UNI7:
	                                    if ((dbRow[nColIdx].ToString() == "0" && scaleRow[nColIdx].ToString() == "1") ||
	                                        (dbRow[nColIdx].ToString() == "1" && scaleRow[nColIdx].ToString() == "2") ||
	                                        (dbRow[nColIdx].ToString() == "3" && scaleRow[nColIdx].ToString() == "1"))
	                                    {
	                                        continue;
	                                    }
	                                    break;
	                                case SlpScaleModel.WPL5000:
	                                    if ((dbRow[nColIdx].ToString() == "1" && scaleRow[nColIdx].ToString() == "2") ||
	                                        (dbRow[nColIdx].ToString() == "2" && scaleRow[nColIdx].ToString() == "1") ||
	                                        (dbRow[nColIdx].ToString() == "3" && scaleRow[nColIdx].ToString() == "1"))
	                                    {
	                                        continue;
	                                    }
	                                    break;
	                            }
	                        }
	                        // For UNI7 and BC4000, when database column 2 is 0 or 3, or 2 under
	                        // the Canada country version, column 62 or 63 is accepted if database
	                        // column 62 equals scale column 63, whichever of the two columns is
	                        // being checked.
	                        if (nColIdx == 62 || nColIdx == 63)
	                        {
	                            switch (scale.m_nModel)
	                            {
	                                case SlpScaleModel.UNI7:
	                                    switch(dbRow[2].ToString())
	                                    {
	                                        case "0":
	                                            if (dbRow[62].ToString() == scaleRow[63].ToString())
	                                            {
	                                                continue;
	                                            }
	                                            break;
	                                        case "2":
	                                            if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Canada && dbRow[62].ToString() == scaleRow[63].ToString())
	                                            {
	                                                continue;
	                                            }
	                                            break;
	                                        case "3":
	                                            if (dbRow[62].ToString() == scaleRow[63].ToString())
	                                            {
	                                                continue;
	                                            }
	                                            break;
	                                    }
	                                    break;
	                                case SlpScaleModel.BC4000:
	                                    switch(dbRow[2].ToString())
	                                    {
	                                        case "0":
	                                            if (dbRow[62].ToString() == scaleRow[63].ToString())
	                                            {
	                                                continue;
	                                            }
	                                            break;
	                                        case "2":
	                                            if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Canada && dbRow[62].ToString() == scaleRow[63].ToString())
	                                            {
	                                                continue;
	                                            }
	                                            break;
	                                        case "3":
	                                            if (dbRow[62].ToString() == scaleRow[63].ToString())
	                                            {
	                                                continue;
	                                            }
	                                            break;
	                                    }
	                                    break;
	                            }
	                        }
	                        if (nColIdx == 8) // Compare Labels Attached Id
	                        {
	                            switch (scale.m_nModel)
	                            {
	                                case SlpScaleModel.UNI7:
	                                    if ((dbRow[nColIdx].ToString() == "0" && scaleRow[nColIdx].ToString() == "0") ||
	                                        (dbRow[nColIdx].ToString() == "1" && scaleRow[nColIdx].ToString() == "0") ||
	                                        (dbRow[nColIdx].ToString() == "2" && scaleRow[nColIdx].ToString() == "1"))
	                                    {
	                                        continue;
	                                    }
	                                    if (dbRow[nColIdx].ToString() == "3" && scaleRow[nColIdx].ToString() == "2")
	                                    {
	                                        continue;
	                                    }
	                                    break;
	                                case SlpScaleModel.IPEMZ: // IPEMZ had a slightly different implematenation
	                                    // Under EU comms, the IPEMZ rules for column 8 turn on
	                                    // database value 3 instead of 2.
	                                    if(SlpUtils.IsEUComms())
	                                    {
	                                        if ((dbRow[nColIdx].ToString() != "3" && scaleRow[nColIdx].ToString() == "2"))
	                                        {
	                                            continue;
	                                        }
	                                        if (dbRow[nColIdx].ToString() == "3" && scaleRow[nColIdx].ToString() == "1")
	                                        {
	                                            continue;
	                                        }
	                                        break;
	                                    }
	                                    if ((dbRow[nColIdx].ToString() != "2" && scaleRow[nColIdx].ToString() == "2"))
	                                    {
	                                        continue;
	                                    }
	                                    if (dbRow[nColIdx].ToString() == "2" && scaleRow[nColIdx].ToString() == "1")
	                                    {
	                                        continue;
	                                    }
	                                    break;
	                                case SlpScaleModel.SR2000:
	                                    if ((dbRow[nColIdx].ToString() == "1" && scaleRow[nColIdx].ToString() == "2") ||
	                                        (dbRow[nColIdx].ToString() == "2" && scaleRow[nColIdx].ToString() == "1"))
	                                    {
	                                        continue;
	                                    }
	                                    if (dbRow[nColIdx].ToString() == "3" && scaleRow[nColIdx].ToString() == "1")
	                                    {
	                                        continue;
	                                    }
	                                    break;
	                                case SlpScaleModel.WPL5000:// WPL5000 packed everything into header and 1st desc
	                                    if ((dbRow[nColIdx].ToString() == "1" && scaleRow[nColIdx].ToString() == "2") ||
	                                        (dbRow[nColIdx].ToString() == "2" && scaleRow[nColIdx].ToString() == "0") ||
	                                        (dbRow[nColIdx].ToString() == "3" && scaleRow[nColIdx].ToString() == "1"))
	                                    {
	                                        continue;
	                                    }
	                                    break;
	                            }
	                        }
	                        // WPL5000 ignores column 18 whenever the database holds 0.
	                        if (nColIdx == 18 && scale.m_nModel == SlpScaleModel.WPL5000)
	                        {
	                            if (dbRow[nColIdx].ToString() == "0")
	                            {
	                                continue;
	                            }
	                        }
	                        // For column 44, a database 0 matches a scale 1. A database 0 with any
	                        // other scale value is recorded as a difference right here and the
	                        // normal comparison is skipped, while a non-zero database value falls
	                        // through.
	                        if (SlpUtils.GetSetting(SlpSettingId.Send1toShelfLifeWhenValue0))
	                        {
	                            if (nColIdx == 44 && scale.m_nModel != SlpScaleModel.WPL5000)
	                            {
	                                // A database value of 0 is accepted when the scale holds 1.
	                                long nScaleShelfLife = Convert.ToInt64(scaleRow[nColIdx].ToString());

	                                if (Convert.ToInt64(dbRow[nColIdx].ToString()) == 0 && nScaleShelfLife == 1)
	                                {
	                                    continue;
	                                }
	                                else if (Convert.ToInt64(dbRow[nColIdx].ToString()) == 0 && nScaleShelfLife != 1)
	                                {
	                                    bFound = true;
	                                    sDetails = sDetails +
	                                        String.Format(sCompareDetailFmt, GetFieldName(field), scaleRow[nColIdx].ToString(), dbRow[nColIdx].ToString());
	                                    continue;
	                                }
	                            }
	                            if (nColIdx == 56 && scale.m_nModel != SlpScaleModel.WPL5000)
	                            {
	                                var nscaleSk = Convert.ToInt64(scaleRow[nColIdx].ToString());

	                                if (Convert.ToInt64(scaleRow[nColIdx].ToString()) == 0 && nscaleSk == 1)
	                                {
	                                    continue;
	                                }
	                                else if (Convert.ToInt64(scaleRow[nColIdx].ToString()) == 0 && nscaleSk != 1)
	                                {
	                                    bFound = true;
	                                    sDetails = sDetails +
	                                        String.Format(sCompareDetailFmt, GetFieldName(field), scaleRow[nColIdx].ToString(), dbRow[nColIdx].ToString());
	                                    continue;
	                                }
	                            }
	                        }
	                        // For the listed models, a database value exactly one above the
	                        // scale's is accepted; for column 44 only when the database value is
	                        // between 1 and 998. E.g. database 8 and scale 7 pass.
	                        if (SlpUtils.GetSetting(SlpSettingId.Add1toShelfLife))
	                        {
	                            if (nColIdx == 44)
	                            {
	                                switch (scale.m_nModel)
	                                {
	                                    case SlpScaleModel.IPEMZ: // Some scales added 1 week to Shelf life without sending it to the scale
	                                    case SlpScaleModel.AC3000:
	                                    case SlpScaleModel.MSCU4:
	                                    case SlpScaleModel.SR2000:
	                                    case SlpScaleModel.BC4000:
	                                    case SlpScaleModel.WPL5000:
	                                        // The scale value is read from scaleRow and the
	                                        // database value from dbRow.
	                                        long nShelfLife = Convert.ToInt64(scaleRow[nColIdx].ToString());
	                                        long nDbShelfLife = Convert.ToInt64(dbRow[nColIdx].ToString());
	                                        if (0 < nDbShelfLife &&
	                                            nDbShelfLife < 999 &&
	                                            (nDbShelfLife == nShelfLife+1))
	                                        {
	                                            continue;
	                                        }
	                                        break;
	                                }
	                            }
	                            if (nColIdx == 56)
	                            {
	                                switch (scale.m_nModel)
	                                {
	                                    case SlpScaleModel.IPEMZ:
	                                    case SlpScaleModel.AC3000:
	                                    case SlpScaleModel.MSCU4:
	                                    case SlpScaleModel.BC4000:
	                                    case SlpScaleModel.WPL5000:
	                                        long nSk = Convert.ToInt64(scaleRow[nColIdx].ToString());
	                                        long nDbSk = Convert.ToInt64(dbRow[nColIdx].ToString());
	                                        if (nDbSk > 0 &&
	                                            nDbSk == nSk+1)
	                                        {
	                                            continue;
	                                        }
	                                        break;
	                                }
	                            }
	                        }

	                        if (SlpUtils.GetSetting(SlpSettingId.MergeBBandDateFlag))
	                        {
	                            if (nColIdx == 4) // Use By Flag
	                            {
	                                switch (scale.m_nModel)
	                                {
	                                    case SlpScaleModel.IPEMZ:
	                                    case SlpScaleModel.BC4000:
	                                        // Rules for column 4 are chosen by the scale's value;
	                                        // for scale values 1 to 3 they apply only under the NZ
	                                        // or Australia country version with scale column 18
	                                        // equal to 2.
	                                        switch (scaleRow[nColIdx].ToString())
	                                        {
	                                            case "1":
	                                                if ((SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.NZ ||
	                                                    SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Australia) &&
	                                                    scaleRow[18].ToString() == "2" &&
	                                                    dbRow[nColIdx].ToString() == "1")
	                                                {
	                                                    continue;
	                                                }
	                                                break;

	                                            case "2":
	                                                if ((SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.NZ ||
	                                                    SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Australia) &&
	                                                    scaleRow[18].ToString() == "2" &&
	                                                    dbRow[nColIdx].ToString() == "4")
	                                                {
	                                                    continue;
	                                                }
	                                                break;

	                                            case "3":
	                                                if ((SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.NZ ||
	                                                    SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Australia) &&
	                                                    scaleRow[18].ToString() == "2" &&
	                                                    dbRow[nColIdx].ToString() == "5")
	                                                {
	                                                    continue;
	                                                }
	                                                break;

	                                            case "4":
	                                                if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.NZ ||
	                                                    SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Australia ||
	                                                    scaleRow[18].ToString() != "2")
	                                                {
	                                                    if (dbRow[nColIdx].ToString() == "6")
	                                                    {
	                                                        // For BC4000 China 02.02.01, this comparison is skiped.
	                                                        continue;
	                                                    }
	                                                }
	                                                else if (dbRow[nColIdx].ToString() == "7")
	                                                {
	                                                    continue;
	                                                }
	                                                break;
	                                        }
	                                        break;
	                                    case SlpScaleModel.UNI7:
	                                        if (dbRow[nColIdx].ToString() == "1" && scaleRow[nColIdx].ToString() == "0")
	                                        {
	                                            continue;
	                                        }
	                                        break;
	                                }
	                            }
	                            if (nColIdx == 44) // Shelf Life
	                            {
	                                switch (scale.m_nModel)
	                                {
	                                    case SlpScaleModel.UNI7:
	                                        if (scaleRow[nColIdx].ToString() == "0")
	                                        {
	                                            continue;
	                                        }
	                                        break;
	                                    // For BC4000, when database column 4 is 1 or 2, or is 3 or
	                                    // 4 with database column 44 at 0, the field is accepted if
	                                    // the scale's columns 56 and 44 hold the same value.
	                                    case SlpScaleModel.BC4000:
	                                        {
	                                            long scaleRowValue = Convert.ToInt64(scaleRow[nColIdx].ToString());
	                                            switch(dbRow[4].ToString())
	                                            {
	                                                case "1":
	                                                    if(scaleRow[56].ToString() == scaleRow[44].ToString())
	                                                    {
	                                                        continue;
	                                                    }
	                                                    break;
	                                                case "2":
	                                                    if(scaleRow[56].ToString() == scaleRow[44].ToString())
	                                                    {
	                                                        continue;
	                                                    }
	                                                    break;
	                                                case "3":
	                                                    if(dbRow[44].ToString() == "0")
	                                                    {
	                                                        if(scaleRow[56].ToString() == scaleRow[44].ToString())
	                                                        {
	                                                            continue;
	                                                        }
	                                                    }
	                                                    break;
	                                                case "4":
	                                                    if(dbRow[44].ToString() == "0")// comparing with default shelf life
	                                                    {
	                                                        if(scaleRow[56].ToString() == scaleRow[44].ToString())
	                                                        {
	                                                            continue;
	                                                        }
	                                                    }
	                                                    break;
	                                            }
	                                        }
	                                        break;
	                                    case SlpScaleModel.AC3000:
	                                    case SlpScaleModel.MSCU4:
	                                        // For AC3000 and MSCU4, a database column 4 of 3 or 4
	                                        // compares database column 56 with scale column 44;
	                                        // any other value compares column 44 of both rows as
	                                        // text.
	                                        if (dbRow[4].ToString() == "3" || dbRow[4].ToString() == "4")
	                                        {
	                                            if (Convert.ToInt32(dbRow[4].ToString()) > 0 &&
	                                                dbRow[56].ToString() == scaleRow[44].ToString())
	                                            {
	                                                continue;
	                                            }
	                                        }
	                                        else
	                                        {
	                                            if (dbRow[44].ToString() == scaleRow[44].ToString())
	                                            {
	                                                continue;
	                                            }
	                                        }
	                                        break;
	                                    case SlpScaleModel.IPEMZ:
	                                        if ((dbRow[5].ToString() == "3" && dbRow[nColIdx] == scaleRow[nColIdx]) ||
	                                            (dbRow[5].ToString() == "4" && dbRow[nColIdx] == scaleRow[nColIdx]))
	                                        {
	                                            continue;
	                                        }
	                                        break;
	                                    case SlpScaleModel.SR2000:
	                                        if ((dbRow[5].ToString() == "3" || dbRow[5].ToString() == "4") &&
	                                            dbRow[56].ToString() == scaleRow[nColIdx].ToString())
	                                        {
	                                            continue;
	                                        }
	                                        break;
	                                }
	                            }
	                            // With MergeBBandDateFlag, a UNI7 date format of 1 from the scale
	                            // is accepted whatever the database holds.
	                            if (nColIdx == 9 && // Date Format
	                                scale.m_nModel == SlpScaleModel.UNI7 &&
	                                scaleRow[nColIdx].ToString() == "1") // YMD
	                            {
	                                continue;
	                            }
	                            if (nColIdx == 18)
	                            {
	                                switch (scale.m_nModel)
	                                {
	                                    case SlpScaleModel.IPEMZ:
	                                        long nScaleSk = Convert.ToInt64(scaleRow[nColIdx].ToString());
	                                        long nDbSk = Convert.ToInt64(dbRow[nColIdx].ToString());
	                                        if (nDbSk > 0 &&
	                                            nDbSk == nScaleSk + 1 )
	                                        {
	                                            continue;
	                                        }
	                                        break;
	                                    case SlpScaleModel.SR2000:
	                                        // For SR2000 only the database row is consulted:
	                                        // column 18 is accepted when it fits the listed
	                                        // pairing with database column 5, whatever the scale
	                                        // sent.
	                                        if((dbRow[5].ToString()=="0" && dbRow[nColIdx].ToString() == "0")||
	                                           (dbRow[5].ToString()=="1" && dbRow[nColIdx].ToString() == "2") ||
	                                           (dbRow[5].ToString()=="2" && dbRow[nColIdx].ToString() == "2") ||
	                                           (dbRow[5].ToString()=="3" && dbRow[nColIdx].ToString() == "1") ||
	                                           (dbRow[5].ToString()=="4" && dbRow[nColIdx].ToString() == "1") ||
	                                           (dbRow[5].ToString()=="5" && dbRow[nColIdx].ToString() == "2") ||
	                                           (dbRow[5].ToString()=="6" && dbRow[nColIdx].ToString() == "2") ||
	                                           (dbRow[5].ToString()=="7" && dbRow[nColIdx].ToString() == "1"))
	                                        {
	                                            continue;
	                                        }
	                                        break;
	                                    case SlpScaleModel.UNI7:
	                                        if((dbRow[4].ToString()=="0" && scaleRow[nColIdx].ToString() == "1")||
	                                           (dbRow[4].ToString()=="1" && scaleRow[nColIdx].ToString() == "1") ||
	                                           (dbRow[4].ToString()=="2" && scaleRow[nColIdx].ToString() == "1") ||
	                                           (dbRow[4].ToString()=="3" && scaleRow[nColIdx].ToString() == "2") ||
	                                           (dbRow[4].ToString()=="4" && scaleRow[nColIdx].ToString() == "2") ||
	                                           (dbRow[4].ToString()=="5" && scaleRow[nColIdx].ToString() == "1") ||
	                                           (dbRow[4].ToString()=="6" && scaleRow[nColIdx].ToString() == "1") ||
	                                           (dbRow[4].ToString()=="7" && scaleRow[nColIdx].ToString() == "2"))
	                                        {
	                                            continue;
	                                        }
	                                        break;
	                                }
	                            }
	                        }
	                        else
	                        {
	                            // Rules used when MergeBBandDateFlag is off; a UNI7 date format of
	                            // 0 in the database is accepted when the scale reports 2.
	                            if (nColIdx == 9 && // Date Format
	                                scale.m_nModel == SlpScaleModel.UNI7 &&
	                                dbRow[nColIdx].ToString() == "0" &&
	                                scaleRow[nColIdx].ToString() == "2") // DMY
	                            {
	                                continue;
	                            }

	                            if (nColIdx == 44)// Shelf Life
	                            {
	                                switch (scale.m_nModel)
	                                {
	                                    case SlpScaleModel.IPEMZ: // 5 day issue - Db had 1 more than scale
	                                        long nDbSh = Convert.ToInt64(dbRow[nColIdx].ToString());
	                                        long nScaleSh = Convert.ToInt64(scaleRow[nColIdx].ToString());
	                                        if (nDbSh > 0 &&
	                                            nDbSh < 999 &&
	                                            nDbSh == nScaleSh + 1)
	                                        {
	                                            continue;
	                                        }
	                                        break;
	                                    case SlpScaleModel.AC3000:
	                                    case SlpScaleModel.MSCU4:
	                                        if (dbRow[4].ToString() == "3" || dbRow[4].ToString() == "4")
	                                        {
	                                            if (Convert.ToInt32(dbRow[4].ToString()) > 0 &&
	                                                dbRow[56].ToString() == scaleRow[44].ToString())
	                                            {
	                                                continue;
	                                            }
	                                        }
	                                        else
	                                        {
	                                            if (dbRow[44].ToString() == scaleRow[44].ToString())
	                                            {
	                                                continue;
	                                            }
	                                        }
	                                        break;
	                                }
	                            }
	                            // For column 56 on IPEMZ, a database value one above the scale's
	                            // passes.
	                            if (nColIdx == 56) // First Shelf Life
	                            {
	                                if (scale.m_nModel == SlpScaleModel.IPEMZ &&
	                                    Convert.ToInt32(dbRow[nColIdx].ToString()) > 0 &&
	                                    Convert.ToInt32(dbRow[nColIdx].ToString()) == Convert.ToInt32(scaleRow[nColIdx].ToString()) + 1)
	                                {
	                                    continue;
	                                }
	                            }
	                            if (nColIdx == 18)
	                            {
	                                switch (scale.m_nModel)
	                                {
	                                    case SlpScaleModel.IPEMZ:
	                                        if (dbRow[nColIdx].ToString() == "1" && scaleRow[nColIdx].ToString() == "2")
	                                        {
	                                            continue;
	                                        }
	                                        if (dbRow[nColIdx].ToString() == "2" && scaleRow[nColIdx].ToString() == "1")
	                                        {
	                                            continue;
	                                        }
	                                        if (dbRow[nColIdx].ToString() == "0" && scaleRow[nColIdx].ToString() == "0")
	                                        {
	                                            continue;
	                                        }
	                                        break;
	                                    case SlpScaleModel.UNI7:// many scales can't tell difference between NEVER and now.
	                                        if (dbRow[nColIdx].ToString() == "0" && (scaleRow[nColIdx].ToString() == "1"))
	                                        {
	                                            continue;
	                                        }
	                                        if (dbRow[nColIdx].ToString() == "1" && (scaleRow[nColIdx].ToString() == "2"))
	                                        {
	                                            continue;
	                                        }
	                                        if (dbRow[nColIdx].ToString() == "2" && (scaleRow[nColIdx].ToString() == "1"))
	                                        {
	                                            continue;
	                                        }
	                                        break;

	                                    case SlpScaleModel.SR2000: // so far there is no determined.
	                                        break;
	                                }
	                            }

	                            // For UNI7, columns 7 and 10 get the same tolerance as the UNI9
	                            // group's rules for those columns.
	                            if (nColIdx == 7 && scale.m_nModel == SlpScaleModel.UNI7 &&
	                                ((dbRow[nColIdx].ToString() == "0" && scaleRow[nColIdx].ToString() != "0") ||
	                                 (dbRow[nColIdx].ToString() == "1" && scaleRow[nColIdx].ToString() != "1") ||
	                                 (dbRow[nColIdx].ToString() == "2" && scaleRow[nColIdx].ToString() == "0")
	                                ))
	                            {
	                                continue;
	                            }

	                            if (nColIdx == 10 && scale.m_nModel == SlpScaleModel.UNI7 &&
	                                ((dbRow[nColIdx].ToString() == "1" && scaleRow[nColIdx].ToString() != "2") ||
	                                 (dbRow[nColIdx].ToString() == "0" && scaleRow[nColIdx].ToString() == "2")
	                                ))
	                            {
	                                continue;
	                            }
	                        }

	                        // Only while bitmap description creation is on: a few columns of the
	                        // Plus and ExtraMsg1 tables are skipped, selected by table name.
	                        if (Teltavik.Slp.Utils.DescBitmapUtil.IsCreateBitmap())
	                        {
	                            if (dbRow.Table.TableName == "Plus" && nColIdx == 94) // 払い戻し期限日数 (bitmap on UNI7-PK) not exist on scale
	                            {
	                                continue;
	                            }

	                            if (dbRow.Table.TableName == "Plus" && nColIdx == 74) // 払い戻し日有効フラグ (bitmap on IZ-FB) not exist on scale
	                            {
	                                continue;
	                            }

	                            if (dbRow.Table.TableName == "ExtraMsg1" && nColIdx == 4) // Desc Block No Specification (bitmap on UNI7-PK) not exist on scale
	                            {
	                                continue;
	                            }
	                        }
	                    }

	                    // CompareFieldValue returns true on a difference. A detail entry is added
	                    // only for column indexes above 0, so a difference in column 0 marks the
	                    // record without a detail.
	                    if (CompareFieldValue(dbRow, scaleRow, field))
	                    {
	                        bFound = true;
	                        if (nColIdx > 0)
	                        {
	                            sDetails = sDetails +
	                                String.Format(sCompareDetailFmt, GetFieldName(field), scaleRow[nColIdx].ToString(), dbRow[nColIdx].ToString());
	                        }
	                    }
	                }
	                else if (field.m_nColumnIdx != 67)     // Don't compare Message count
	                {
	                    // A non-zero database value skips the field altogether.
	                    if (Convert.ToInt32(dbRow[nColIdx]) == 0 && CompareFieldValue(dbRow, scaleRow, field))
	                    {
	                        bFound = true;
	                        if (nColIdx > 0)
	                        {
	                            sDetails = sDetails +
	                                String.Format(sCompareDetailFmt, GetFieldName(field), scaleRow[nColIdx].ToString(), dbRow[nColIdx].ToString());
	                        }
	                    }
	                }
	            }
	        }
	    }
	    catch (Exception ex)
	    {
            SlpApp.theApp.m_EventLog.LogException(ex);
        }
	    // Adds one NG record for the row: the record number from field 0 of the database row, plus
	    // a detail line made of that number, the quoted resource text and all the per-field
	    // details.
	    if (bFound)
	    {
	        long nRecNo = GetRecordNo(dbRow);
            scale.m_CompareResult.AddCompareNGRec(nRecNo);
	        scale.m_CompareResult.m_CompareDetails.Add(
	            String.Format("{0},\"{1}\"{2}", nRecNo,
                Teltavik.Slp.Resource.ResourceManage.GetString("CompareNGRec"),
	                sDetails));
	    }
	}
	/// <summary>
	/// Compares a field of the data row.
	/// </summary>
	/// <param name="row1">data row</param>
	/// <param name="row2">data row</param>
	/// <param name="field">field value</param>
	/// <returns></returns>
	public virtual bool CompareFieldValue(DataRow row1, DataRow row2, SlpDbField field)
	{
	    // Casts both cells to the DataColumn type of row1's table and compares them with !=, so
	    // strings compare case-sensitively, unlike in IsRowModified. A DBNull or a different
	    // runtime type makes the cast throw, which is logged and returned as no difference. Column
	    // types outside the list, such as byte[], are never reported.
	    try
	    {
	        int nIndex = field.m_nColumnIdx;

	        if (nIndex >= 0)
	        {
	            if (row1.Table.Columns[nIndex].DataType == typeof(byte))
	            {
	                if ((byte)row2[nIndex] != (byte)row1[nIndex])
	                {
	                    return true;
	                }
	                return false;
		        }
	            else if (row1.Table.Columns[nIndex].DataType == typeof(short))
	            {
	                if ((short)row2[nIndex] != (short)row1[nIndex])
	                {
	                    return true;
	                }
	                return false;
	            }
	            else if (row1.Table.Columns[nIndex].DataType == typeof(int))
	            {
	                if ((int)row2[nIndex] != (int)row1[nIndex])
	                {
	                    return true;
	                }
	                return false;
	            }
				else if (row1.Table.Columns[nIndex].DataType == typeof(long))
	            {
	                if ((long)row2[nIndex] != (long)row1[nIndex])
	                {
	                    return true;
	                }
	                return false;
	            }
	            else if (row1.Table.Columns[nIndex].DataType == typeof(decimal))
	            {
	                if ((decimal)row2[nIndex] != (decimal)row1[nIndex])
	                {
	                    return true;
	                }
	                return false;
	            }
	            else if (row1.Table.Columns[nIndex].DataType == typeof(DateTime))
	            {
	                if ((DateTime)row2[nIndex] != (DateTime)row1[nIndex])
	                {
	                    return true;
	                }
	                return false;
	            }
	            else if (row1.Table.Columns[nIndex].DataType == typeof(string))
	            {
	                if ((string)row2[nIndex] != (string)row1[nIndex])
	                {
	                    return true;
	                }
	                return false;
	            }
			}
	    }
	    catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	    }
	    return false;
	}

	/// <summary>
	/// Check if the field is in the list of fields that are not compared
	/// </summary>
	/// <param name="Idx">Field Id</param>
	/// <returns></returns>
	private bool Exsits(int Idx)
	{
	    bool bResult = false;
	    SlpApp.PluTable plu = new SlpApp.PluTable();
        ArrayList arrWithoutCompare = plu.WithoutCompareList();

	    foreach (int nCompareIdx in arrWithoutCompare)
	    {
	        if (Idx == nCompareIdx)
	        {
	            bResult = true;
	        }
	    }

	    return bResult;
	}

	/// <summary>
	/// For WMA-I. Get the row from the price zone.
	/// </summary>
	/// <param name="nPriceZone">price zone no</param>
	/// <param name="table">DB server table</param>
	/// <param name="row">data row</param>
	/// <returns></returns>
	public virtual DataRow GetWithPriceZone(int nPriceZone, SlpDbServerTable table, DataRow row)
	{
	    // The base returns the row unchanged; overrides can substitute the row for nPriceZone.
	    return row;
	}

	/// <summary>
	/// Compares the recieved Net4 scale data row to the db table.
	/// </summary>
	/// <param name="scale"></param>
	/// <param name="table"></param>
	/// <param name="aRcvData"></param>
	/// <param name="nRecNo"></param>
	/// <returns></returns>
	public virtual SlpErrCode CompareReceivedRecord(SlpScale scale,
	                SlpDbServerTable table, byte[] aRcvData, out long nRecNo)
	{

		// Parses aRcvData into a fresh row and compares it with the stored row of the same record
		// number. The fresh row starts from defaults and then takes the stored row's data through
		// CopyRowData, so fields absent from the message already agree before
		// ProcessReceivedRecord overwrites the rest.
		m_CompareScaleNameBefore = scale.m_sName;
	    DataRow ar = null;
	    DataTable dataTable = table.GetDataTable();

        SlpErrCode res = ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
	    if (res != SlpErrCode.OK)
	    {
	        return res;
	    }

	    object[] aKeyValue = new object[1];
	    aKeyValue[0] = nRecNo;

	    // Rows.Find needs a primary key on the DataTable.
	    ar = dataTable.Rows.Find(aKeyValue);
	    if (ar == null)
	    {
	        // could not find the row!
	        scale.m_CompareResult.AddNotInDbRec(nRecNo);
            scale.m_CompareResult.m_CompareDetails.Add(
                String.Format("{0},\"{1}\"", nRecNo, Teltavik.Slp.Resource.ResourceManage.GetString("CompareNotInDbRec")));
	        return SlpErrCode.OK;
	    }

	    // Applied to the stored row while the scale's price zone is still in effect.
	    ar = GetWithPriceZone(scale.m_nPriceZone, table, ar);

	    // Set Received Data in a new row with the Record No from the source DataRow
	    // Make sure record No was set correctly
	    DataRow recvRow = dataTable.NewRow();
	    SetDefaults(recvRow, nRecNo);

	    // set Values that will not be set by receive rows from scale
	    SlpDbServerTable.CopyRowData(recvRow, ar);


			// Do not consider price zone when reading comparing.
			int nPriceZone = scale.m_nPriceZone;
	    try
	    {
				// The zone is cleared only while parsing and is restored in finally, even when
				// parsing throws; a parse exception becomes InternalSoftError and skips the
				// comparison.
				scale.m_nPriceZone = 0;
	        SlpCommsSerialize slpComms = new SlpCommsSerialize(
	            aRcvData, aRcvData.Length, true, scale, table,
	            SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);

	        bool bUpdateChildren = false;
	        res = ProcessReceivedRecord(slpComms, recvRow, nRecNo, ref bUpdateChildren);
	    }
	    catch (Exception ex)
	    {
	        SlpApp.theApp.m_EventLog.LogException(ex);
	        res = SlpErrCode.InternalSoftError;
			}
			finally
			{
				scale.m_nPriceZone = nPriceZone;
			}
	    // Compare the 2 rows
	    if (res == SlpErrCode.OK)
	    {
	        CompareRowData(scale, ar, recvRow);
	    }
	    return res;
	}

	/// <summary>
	/// Compares the recieved Net4 scale data row to the db table.
	/// </summary>
	/// <param name="scale"></param>
	/// <param name="table"></param>
	/// <param name="row"></param>
	/// <param name="bIsNew"></param>
	/// <param name="nRecNo"></param>
	/// <returns></returns>
	public virtual SlpErrCode CompareReceivedRecordNet4(SlpScale scale,
	                SlpDbServerTable table, DataRow row, bool  bIsNew, long nRecNo)
	{
        // Here the caller has already parsed the received row; bIsNew means the database has no
        // row for nRecNo, which is reported as not in the database. The price-zone hook is applied
        // to the passed row before the stored row is found with Rows.Find.
        if (bIsNew)
        {
            // could not find the row!
            scale.m_CompareResult.AddNotInDbRec(nRecNo);
            scale.m_CompareResult.m_CompareDetails.Add(
                String.Format("{0},\"{1}\"", nRecNo, Teltavik.Slp.Resource.ResourceManage.GetString("CompareNotInDbRec")));
            return SlpErrCode.OK;
        }

	    m_CompareScaleNameBefore = scale.m_sName;

	    row = GetWithPriceZone(scale.m_nPriceZone, table, row);

	    DataTable dataTable = table.GetDataTable();

	    // Get current table Row
	    object[] aKeyValue = new object[1];
	    aKeyValue[0] = nRecNo;
	    DataRow dataTableRow = dataTable.Rows.Find(aKeyValue);
	    CompareRowData(scale, dataTableRow, row);
        return SlpErrCode.OK;

	}
	//
	// The methods below read key fields.
	// The default is record no, however some classes
	// may have multiple keys - see LookUpData as an example.
	//

	/// <summary>
	/// Gets the record number from the received Net4 scale databyte array.
	/// </summary>
	/// <param name="scale"></param>
	/// <param name="table"></param>
	/// <param name="aRcvData"></param>
	/// <param name="nRecNo"></param>
	/// <returns></returns>
	public virtual SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo)
	{
	    // Reads the first number of aRcvData with SlpConvert.ReadEmzNumField as the record number.
	    // The listed models, and models that SlpUtils.IsChinaBc4000 accepts, return
	    // ScaleReceiveDataInvalid with nRecNo -1 instead.
	    nRecNo = -1;
	    if (scale.m_nModel == SlpScaleModel.AC3000 || scale.m_nModel == SlpScaleModel.AC4000XT ||
	        scale.m_nModel == SlpScaleModel.AstraXT || scale.m_nModel == SlpScaleModel.MSCU4 ||
            Teltavik.Slp.Utils.SlpUtils.IsChinaBc4000((int)scale.m_nModel))
	    {
	        return SlpErrCode.ScaleReceiveDataInvalid;
	    }

	    int nOffset = 0;
	    int nVal1 = (int) nRecNo;
        System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
        SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nOffset, ref nVal1);
	    nRecNo = nVal1;
	    return SlpErrCode.OK;
	}

	/// <summary>
	/// Gets the update date and time from the received Net4 scale databyte array.
	/// </summary>
	/// <param name="scale">SlpScale object containing the scale</param>
	/// <param name="table">DB table object</param>
	/// <param name="aRcvData">byte array that represents the scale reply</param>
	/// <param name="sDate">updated date</param>
	/// <param name="sTime">updated time</param>
	/// <returns>SlpErrCode.OK</returns>
	public virtual SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out string sDate,
	                                           out string sTime)
	{
	    // The base returns empty strings and OK.
	    sDate = ""; sTime = "";
	    return SlpErrCode.OK;
	}

	/// <summary>
	/// Gets the record number from the received Net4 scale databyte array.
	/// </summary>
	/// <param name="scale">SlpScale object containing the scale</param>
	/// <param name="table">DB table object</param>
	/// <param name="aRcvData">byte array that represents the scale reply</param>
	/// <param name="nRecNo">plu no</param>
	/// <param name="sLotNo">lot no.</param>
	/// <param name="sGtin">gtin code.</param>
	/// <param name="nSchemeNo">scheme no.</param>
	/// <param name="sUpdateDate">updated date</param>
	/// <param name="sUpdateTime">updated date</param>
	/// <returns></returns>
	public virtual SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo,
	                                           out string sLotNo, out string sGtin, out long nSchemeNo, out string sUpdateDate, out string sUpdateTime)
	{
	    // Reads in message order: a first number that the second overwrites, which becomes nRecNo;
	    // then lot number, GTIN and scheme number; then two further numbers and a packed date/time
	    // that are read but not kept; then update date and update time. The time is left-padded to
	    // 4 digits, e.g. "930" becomes "0930". Every read advances nOffset, so the sequence must
	    // match the field order of the message exactly.
	    nSchemeNo = nRecNo = -1; sLotNo = sGtin = sUpdateDate = sUpdateTime = "";

	    if (scale.m_nModel == SlpScaleModel.AC3000 || scale.m_nModel == SlpScaleModel.AC4000XT ||
	        scale.m_nModel == SlpScaleModel.AstraXT || scale.m_nModel == SlpScaleModel.MSCU4 ||
            Teltavik.Slp.Utils.SlpUtils.IsChinaBc4000((int)scale.m_nModel))
	    {
	        return SlpErrCode.ScaleReceiveDataInvalid;
	    }

	    int nOffset = 0;
	    int nVal1 = (int)nRecNo;
        System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
        SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nOffset, ref nVal1);
	    SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nOffset, ref nVal1);
	    nRecNo = nVal1;
	    string str1 = "";
	    SlpConvert.ReadEmzNumStringField(encoding, aRcvData, ref nOffset, ref str1);
	    sLotNo = str1;
	    SlpConvert.ReadEmzNumStringField(encoding, aRcvData, ref nOffset, ref str1);
	    sGtin = str1;
	    SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nOffset, ref nVal1);
	    nSchemeNo = nVal1;
	    // consume 2 more fields
	    SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nOffset, ref nVal1);
	    SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nOffset, ref nVal1);
	    // skip packed date/time
	    SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nOffset, ref nVal1);
	    SlpConvert.ReadEmzNumStringField(encoding, aRcvData, ref nOffset, ref str1);
	    sUpdateDate = str1;
	    SlpConvert.ReadEmzNumStringField(encoding, aRcvData, ref nOffset, ref str1);
	    sUpdateTime = str1.PadLeft(4, '0');
	    return SlpErrCode.OK;
	}

	/// <summary>
	/// Gets the record number from the received Net4 scale databyte array.
	/// </summary>
	/// <param name="scale">SlpScale object containing the scale</param>
	/// <param name="table">DB table object</param>
	/// <param name="aRcvData">byte array that represents the scale reply</param>
	/// <param name="nRecNo">plu no</param>
	/// <param name="nNetWorkNo">network no.</param>
	/// <param name="nMachineNo">machine no.</param>
	/// <param name="nOperatorNo">operator no.</param>
	/// <param name="sUpdateDate">updated date</param>
	/// <param name="sUpdateTime">updated date</param>
	/// <returns></returns>
	public virtual SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo,
	                                           out long nNetWorkNo, out long nMachineNo, out long nOperatorNo, out string sUpdateDate, out string sUpdateTime)
	{
	    // UNI7 only. Reads the record, network machine, machine and clerk numbers from the first
	    // four fields. It then steps over a fixed run of fields: one string, one number, two
	    // skips, three numbers, six skips, fifty numbers, six skips, two numbers and two skips,
	    // before reading the update date and time. Each step moves nOffset, so the run must mirror
	    // the received field order.
	    nOperatorNo = nMachineNo = nRecNo = nNetWorkNo = -1; sUpdateDate = sUpdateTime = "";

	    if (scale.m_nModel != SlpScaleModel.UNI7)
	    {
	        return SlpErrCode.ScaleReceiveDataInvalid;
	    }

	    int nOffset = 0;
	    int nVal1 = (int)nRecNo;
        string sValue = "";
        System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
        SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nOffset, ref nVal1);
		nRecNo = nVal1;
	    // NetworkMachineNumber
	    SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nOffset, ref nVal1);
	    nNetWorkNo = nVal1;
	    // Machine Number
	    SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nOffset, ref nVal1);
	    nMachineNo = nVal1;
	    // Clerk Number
	    SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nOffset, ref nVal1);
	    nOperatorNo = nVal1;

	    SlpConvert.ReadEmzNumStringField(encoding, aRcvData, ref nOffset, ref sValue);
        SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nOffset, ref nVal1);
	    SlpConvert.SkipEmzField(encoding, aRcvData, ref nOffset);
	    SlpConvert.SkipEmzField(encoding, aRcvData, ref nOffset);

	    for (int i = 0; i < 3; i++)
	    {
	        SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nOffset, ref nVal1);
	    }
	    for (int i = 0; i < 6; i++)
	    {
	        SlpConvert.SkipEmzField(encoding, aRcvData, ref nOffset);
	    }
	    for (int i = 0; i < 50; i++)
	    {
	        SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nOffset, ref nVal1);
	    }
	    for (int i = 0; i < 6; i++)
	    {
	        SlpConvert.SkipEmzField(encoding, aRcvData, ref nOffset);
	    }
	    SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nOffset, ref nVal1);
	    SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nOffset, ref nVal1);
	    SlpConvert.SkipEmzField(encoding, aRcvData, ref nOffset);
	    SlpConvert.SkipEmzField(encoding, aRcvData, ref nOffset);

	    SlpConvert.ReadEmzNumStringField(encoding, aRcvData, ref nOffset, ref sValue);
	    sUpdateDate = sValue;
	    SlpConvert.ReadEmzNumStringField(encoding, aRcvData, ref nOffset, ref sValue);
	    sUpdateTime = sValue;
	    return SlpErrCode.OK;
	}

	/// <summary>
	/// Gets the scanning count from the received Net4 scale databyte array.
	/// </summary>
	/// <param name="scale">SlpScale object containing the scale</param>
	/// <param name="table">DB table object</param>
	/// <param name="aRcvData">byte array that represents the scale reply</param>
	/// <param name="nRecNo">plu no</param>
	/// <param name="nReadCount">record no</param>
	/// <returns></returns>
	public virtual SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table,
	                byte[] aRcvData, out long nRecNo, int nReadCount)
	{

	    // Reads nReadCount + 1 fields, alternating number and string and starting with a number,
	    // and returns the last number read; e.g. nReadCount 2 reads number, string, number and
	    // returns the second number. An exception sets nRecNo to 0 and still returns OK.
	    nRecNo = -1;
	    try
	    {
		    if (scale.m_nModel == SlpScaleModel.AC3000 || scale.m_nModel == SlpScaleModel.AC4000XT ||
                scale.m_nModel == SlpScaleModel.AstraXT || scale.m_nModel == SlpScaleModel.MSCU4 ||
                Teltavik.Slp.Utils.SlpUtils.IsChinaBc4000((int)scale.m_nModel))
		    {
			    return SlpErrCode.ScaleReceiveDataInvalid;
		    }

		    int nOffset = 0;
		    int nVal1 = (int)nRecNo;
			// Read Download Count
		    string sValue = "";
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            bool isNum = false;
		    for (int i = 0; i <= nReadCount; i++)
			{
                if (isNum == false)
			    {
                    SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nOffset, ref nVal1);
                    isNum = true;
			    }
                else
			    {
                    SlpConvert.ReadEmzStringField((System.Text.Encoding)encoding, aRcvData, ref nOffset, ref sValue);
                    isNum = false;
			    }
		    }

		    nRecNo = nVal1;
		    return SlpErrCode.OK;
	    }
	    catch
	    {
		    nRecNo = 0;
		    return SlpErrCode.OK;
	    }
	}

	/// <summary>
	/// Gets the two key values from the received Net4 scale databyte array.
	/// </summary>
	/// <param name="scale">SlpScale object containing the scale</param>
	/// <param name="table">DB table object</param>
	/// <param name="aRcvData">byte array that represents the scale reply</param>
	/// <param name="nRecNos">key values</param>
	/// <returns></returns>
	public virtual SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out ArrayList nRecNos)
	{
	    long nRecNo = -1;
	    nRecNos = new ArrayList();
	    if (scale.m_nModel == SlpScaleModel.AC3000 || scale.m_nModel == SlpScaleModel.AC4000XT ||
	        scale.m_nModel == SlpScaleModel.AstraXT || scale.m_nModel == SlpScaleModel.MSCU4 ||
	        Teltavik.Slp.Utils.SlpUtils.IsChinaBc4000((int)scale.m_nModel))
	    {
	        return SlpErrCode.ScaleReceiveDataInvalid;
	    }

	    int nOffset = 0;
	    int nVal1 = (int)nRecNo;
	    System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
	    SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nOffset, ref nVal1);
	    nRecNo = nVal1;
	    nRecNos.Add(nRecNo);
	    SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nOffset, ref nVal1);
	    nRecNo = nVal1;
	    nRecNos.Add(nRecNo);
	    return SlpErrCode.OK;
	}

	/// <summary>
	/// Gets the scanning count from the received Net4 scale databyte array.
	/// </summary>
	/// <param name="scale">SlpScale object containing the scale</param>
	/// <param name="table">DB table object</param>
	/// <param name="aRcvData">byte array that represents the scale reply</param>
	/// <param name="nRecNo">plu no</param>
	/// <param name="nRealCount">record no</param>
	/// <param name="IsBol">true/false</param>
	/// <returns></returns>
	public virtual SlpErrCode ReadCheckReceive(SlpScale scale, SlpDbServerTable table,
	                byte[] aRcvData, ref long nRecNo, int nRealCount, ref bool IsBol)
	{

		// Reads groups of four fields. The first field of a group is read as a string if it starts
		// with a double quote (0x22), setting IsBol true, and as a number otherwise, setting IsBol
		// false; three numbers follow. i advances by 4 per group, so nRealCount 3 reads one group
		// and 4 reads two, and IsBol reflects the last group. nRecNo becomes 0 when no string was
		// read and the last number was 0; otherwise it stays as passed. An exception sets it to 0
		// and returns OK.
		try
	    {
			if (scale.m_nModel == SlpScaleModel.AC3000 || scale.m_nModel == SlpScaleModel.AC4000XT ||
                scale.m_nModel == SlpScaleModel.AstraXT || scale.m_nModel == SlpScaleModel.MSCU4 ||
                Teltavik.Slp.Utils.SlpUtils.IsChinaBc4000((int)scale.m_nModel))
		    {
		        return SlpErrCode.ScaleReceiveDataInvalid;
		    }

		    int nPoision = 0;

		    int nVal1 = 0;
		    int nReadCount = 0;
		    int nCounts = 0;
		    string nCountVal = "";
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            for (int i = 0; i <= nRealCount; i++)
		    {
		        if (aRcvData[nPoision] != 0x22)
		        {
		            IsBol = false;
                    SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nPoision, ref nVal1);
		        }
		        else
		        {
		            IsBol = true;
                    SlpConvert.ReadEmzStringField((System.Text.Encoding)encoding, aRcvData, ref nPoision, ref nCountVal);
		        }

                SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nPoision, ref nVal1);
                SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nPoision, ref nVal1);
                SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nPoision, ref nVal1);
		        i = i + 3;

                if (nCountVal == "" && nReadCount == 0 && nCounts ==0 && nVal1==0)
                nRecNo = 0;
		    }
		    return SlpErrCode.OK;
	    }
	    catch
	    {
		    nRecNo = 0;
		    return SlpErrCode.OK;
	    }
	}

	/// <summary>
	/// Gets the scanning count from the received Net4 scale databyte array.
	/// </summary>
	/// <param name="aRcvData">byte array that represents the scale reply</param>
	/// <param name="nNumDigits">number of digits</param>
	/// <param name="nRecNo">id enquiry plu no</param>
	/// <returns></returns>
	public SlpErrCode ReadReceiveIdEnqRecNo(byte[] aRcvData, int nNumDigits, out long nRecNo)
	{
	    // Reads nNumDigits ASCII digits starting at offset 2 when the country version's numeric
	    // value is 0, and at offset 4 otherwise.
	    int nStart;
        System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
	    if ((int)SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == 0)
	    {
            nStart = 2;
	    }
	    else
	    {
            nStart = 4;
	    }

        nRecNo = SlpConvert.Ascii2Num(encoding, aRcvData, ref nStart, nNumDigits);
	    return SlpErrCode.OK;
	}

	/// <summary>
	/// Gets the cassette id from the received Net4 scale databyte array.
	/// </summary>
	/// <param name="scale">SlpScale object containing the scale</param>
	/// <param name="table">DB table object</param>
	/// <param name="aRcvData">byte array that represents the scale reply</param>
	/// <param name="nRecNo">cassette id</param>
	/// <returns></returns>
	public virtual SlpErrCode ReadCassetteReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo)
	{
	    // Skips the first number and returns the second as the cassette id, with the same model
	    // exclusions as ReadReceiveRecNo.
	    nRecNo = -1;
	    if (scale.m_nModel == SlpScaleModel.AC3000 || scale.m_nModel == SlpScaleModel.AC4000XT ||
            scale.m_nModel == SlpScaleModel.AstraXT || scale.m_nModel == SlpScaleModel.MSCU4 ||
            Teltavik.Slp.Utils.SlpUtils.IsChinaBc4000((int)scale.m_nModel))
	    {
	        return SlpErrCode.ScaleReceiveDataInvalid;
	    }

	    int nOffset = 0;
	    int nVal1 = (int)nRecNo;
        System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
        SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nOffset, ref nVal1);
        SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nOffset, ref nVal1);
	    nRecNo = nVal1;
	    return SlpErrCode.OK;
	}

	/// <summary>
	/// The base change hooks do nothing; the ArrayList overloads below forward single keys to them.
	/// </summary>
	public virtual void OnModifyRow(string sUserName, bool bIsBatch, long nRecNo, DataRow newRow, DataRow oldRow)
	{
	}

	public virtual void OnModifyRow(string sUserName, bool bIsBatch, string sKeyValue, DataRow newRow, DataRow oldRow)
	{
	}
	public virtual void OnDeleteRow(string sUserName, bool bIsBatch, long nRecNo)
	{
	}
	public virtual void OnDeleteRow(string sUserName, bool bIsBatch, string sKeyValue)
	{
	}
	public virtual void OnDeleteRow(string sUserName, bool bIsBatch, ArrayList aKeyFieldIds, ArrayList aKeyValues)
	{
	}
	/// <summary>
	/// Forwards a single-key list to the string or long overload according to the key's runtime
	/// type; the base ignores lists with no key or with several keys.
	/// </summary>
	public virtual void OnModifyRow(string sUserName, bool bIsBatch, ArrayList aRecNo, DataRow newRow, DataRow oldRow)
	{
	    if (aRecNo.Count == 1)
	    {
	        if (aRecNo[0].GetType() == typeof(string))
	        {
	            OnModifyRow(sUserName, bIsBatch, aRecNo[0].ToString(), newRow, oldRow);
	        }
	        else
	        {
	            OnModifyRow(sUserName, bIsBatch, Convert.ToInt64(aRecNo[0]), newRow, oldRow);
	        }
	    }
	}
	/// <summary>
	/// Same single-key dispatch for deletions.
	/// </summary>
	public virtual void OnDeleteRow(string sUserName, bool bIsBatch, ArrayList aRecNo)
	{
        if (aRecNo.Count == 1)
	    {
	        if (aRecNo[0].GetType() == typeof(string))
	        {
                OnDeleteRow(sUserName, bIsBatch, aRecNo[0].ToString());
	        }
	        else
	        {
                OnDeleteRow(sUserName, bIsBatch, Convert.ToInt64(aRecNo[0]));
	        }
	    }
	}

	public virtual void OnModifyEnd(string sUserName)
	{
	}

	public virtual bool OnLoad(DataTable dataTable)
	{
	    return false;
	}

	/// <summary>
	/// Gets an unused record no in case a row has to be added in a file save.
	/// </summary>
	/// <param name="table"></param>
	/// <returns></returns>
	public long GetUnusedRecordNo(SlpDbServerTable table)
	{
	    // Returns the lowest free record number from 1 upwards, probing with FindRow; existing
	    // numbers 1, 2 and 4 give 3. Each probe is a separate lookup, so the cost grows with the
	    // run of used numbers starting at 1.
	    DataTable datatable = table.GetDataTable();
	    long nRecNo = 1;

	    while (table.FindRow(datatable, nRecNo) != null)
	    {
	        nRecNo++;
	    }
	    return nRecNo;
	}
    //------------------------------------------------------------------
    // for Logging
    //------------------------------------------------------------------
    
    /// <summary>
    /// Gets if row versus field level logging is desired for Update/Insert/Delete operations.
    /// </summary>
    /// <returns></returns>
	public virtual bool LogRecUpdOnceOnly()
	{
	    return false; // default is that logging will be done if insert/update is 1 or multiple records
	}
	/// <summary>
	/// Saves a logging record when a record is inserted.
	/// </summary>
	/// <param name="eventLog"></param>
	/// <param name="sUserName"></param>
	/// <param name="sRecNo"></param>
	public void LogAddition(SlpEventLog eventLog, String sUserName, String sRecNo)
	{
	    // The resource text is filled with the table name, record number and user name, in that
	    // order.
	    String sMsg = Teltavik.Slp.Resource.ResourceManage.GetString("MsgLogAddRecord");
	    sMsg = String.Format(sMsg, m_sName, sRecNo, sUserName);
	    eventLog.LogMessage(sMsg);
	}

	/// <summary>
	/// Saves a logging record when a record is inserted.
	/// </summary>
	/// <param name="eventLog"></param>
	/// <param name="sUserName"></param>
	/// <param name="aRecNo"></param>
	public void LogAddition(SlpEventLog eventLog, String sUserName, ArrayList aRecNo)
	{
		// Record numbers are joined with commas and the final comma is removed, so [3, 7] becomes
		// "3,7"; aRecNo must hold at least one item for the Substring length to be valid.
		String sMsg = Teltavik.Slp.Resource.ResourceManage.GetString("MsgLogAddRecord");
		String sRecNoDetails = "";
		for (int i = 0; i < aRecNo.Count; i++)
		{
			sRecNoDetails = sRecNoDetails + aRecNo[i].ToString() + ",";
		}
		sMsg = String.Format(sMsg, m_sName, sRecNoDetails.Substring(0, sRecNoDetails.Length-1), sUserName);
		eventLog.LogMessage(sMsg);
	}

	/// <summary>
	/// Saves a logging record when a record is updated.
	/// </summary>
	/// <param name="eventLog"></param>
	/// <param name="sUserName"></param>
	/// <param name="sRecNo"></param>
	public void LogUpdate(SlpEventLog eventLog, String sUserName, String sRecNo)
	{
	    // Same placeholders as LogAddition, with the update message.
	    String sMsg = Teltavik.Slp.Resource.ResourceManage.GetString("MsgLogUpdateRecord");
	    sMsg = String.Format(sMsg, m_sName, sRecNo, sUserName);
	    eventLog.LogMessage(sMsg);
	}

	/// <summary>
	/// Saves the logging record when a record is updated.
	/// </summary>
	/// <param name="eventLog"></param>
	/// <param name="sUserName"></param>
	/// <param name="aRecNo"></param>
	public void LogUpdate(SlpEventLog eventLog, String sUserName, ArrayList aRecNo)
	{
		// Same joining as the list form of LogAddition; at least one record number is required.
		String sMsg = Teltavik.Slp.Resource.ResourceManage.GetString("MsgLogUpdateRecord");
		String sRecNoDetails = "";
		for (int i = 0; i < aRecNo.Count; i++)
		{
			sRecNoDetails = sRecNoDetails + aRecNo[i].ToString() + ",";
		}
		sMsg = String.Format(sMsg, m_sName, sRecNoDetails.Substring(0, sRecNoDetails.Length-1), sUserName);
		eventLog.LogMessage(sMsg);
	}

	/// <summary>
	/// Saves the logi record when all records are deleted.
	/// </summary>
	/// <param name="eventLog"></param>
	/// <param name="sUserName"></param>
	public void LogDeletionAll(SlpEventLog eventLog, String sUserName)
	{
	    // Filled with the table name and the user name only.
	    String sMsg = Teltavik.Slp.Resource.ResourceManage.GetString("MsgLogDeleteAllRecords");
	    sMsg = String.Format(sMsg, m_sName, sUserName);
	    eventLog.LogMessage(sMsg);
	}

	/// <summary>
	/// Saves a logging record when a single record is deleted
	/// </summary>
	/// <param name="eventLog"></param>
	/// <param name="sUserName"></param>
	/// <param name="sRecNo"></param>
	public virtual void LogDeletion(SlpEventLog eventLog, String sUserName, String sRecNo)
	{
	    // Virtual, so a table can change how a single deletion is logged.
	    String sMsg = Teltavik.Slp.Resource.ResourceManage.GetString("MsgLogDeleteRecord");
	    sMsg = String.Format(sMsg, m_sName, sRecNo, sUserName);
	    eventLog.LogMessage(sMsg);
	}

	/// <summary>
	/// Saves a logging record when multiple records are deleted
	/// </summary>
	/// <param name="eventLog"></param>
	/// <param name="sUserName"></param>
	/// <param name="sStartRec"></param>
	/// <param name="sEndRec"></param>
	public void LogDeletion(SlpEventLog eventLog, String sUserName, String sStartRec, String sEndRec)
	{
	    // Filled with the table name, start, end and user name.
	    String sMsg = Teltavik.Slp.Resource.ResourceManage.GetString("MsgLogDeleteRecords");
	    sMsg = String.Format(sMsg, m_sName, sStartRec, sEndRec, sUserName);
	    eventLog.LogMessage(sMsg);
	}

	/// <summary>
	/// Saves a logging record when a single record is deleted
	/// </summary>
	/// <param name="eventLog"></param>
	/// <param name="sUserName"></param>
	/// <param name="aRecNo"></param>
	public void LogDeletion(SlpEventLog eventLog, String sUserName, ArrayList aRecNo)
	{
		// List form with the single-record message; at least one record number is required.
		String sMsg = Teltavik.Slp.Resource.ResourceManage.GetString("MsgLogDeleteRecord");
		String sRecNoDetails = "";
		for (int i = 0; i < aRecNo.Count; i++)
		{
			sRecNoDetails = sRecNoDetails + aRecNo[i].ToString() + ",";
		}
		sMsg = String.Format(sMsg, m_sName, sRecNoDetails.Substring(0, sRecNoDetails.Length-1), sUserName);
		eventLog.LogMessage(sMsg);
	}

	/// <summary>
	/// Saves the detail logging record when the database table is updated.
	/// </summary>
	/// <param name="eventLog"></param>
	/// <param name="oldRow"></param>
	/// <param name="newRow"></param>
	public void LogDetails(SlpEventLog eventLog, DataRow oldRow, DataRow newRow)
	{
	    // Does nothing when oldRow is null. For each defined field it compares old and new by type
	    // (integers as ints, dates exactly, decimals and other types as strings, images never) and
	    // logs "name : old -> new" as additional info for each difference.
	    if (oldRow == null)
	    {
	        return;
	    }
	    foreach (SlpDbField field in m_aFields)
	    {
	        if (field != null)
	        {
	            bool bDifferent = false;
	            switch (field.m_nType)
	            {
		            case dbType.dbByte:
	                case dbType.dbShortInt:
	                case dbType.dbInteger:
	                    bDifferent = (GetNumericValue(oldRow, field.m_nFieldId) !=
	                                  GetNumericValue(newRow, field.m_nFieldId));
	                    break;
	                case dbType.dbDate:
	                    bDifferent |= (GetDateValue(oldRow, field.m_nFieldId) !=
	                                   GetDateValue(newRow, field.m_nFieldId));
	                    break;
	                case dbType.dbBinImage:
						break; // do nothing for image files
					case dbType.dbDecimal:
	                    if (GetStringValue(oldRow, field.m_nFieldId) !=
	                       GetStringValue(newRow, field.m_nFieldId))
	                {
	                    bDifferent = true;
	                }
	                    break;
	                default:
	                    if (GetStringValue(oldRow, field.m_nFieldId) !=
	                        GetStringValue(newRow, field.m_nFieldId))
	                {
	                    bDifferent = true;
	                }
	                    break;
	            }
	            if (bDifferent)
	            {
	                String sMsg = GetFieldName(field) + " : " + GetStringValue(oldRow, field.m_nFieldId);
	                sMsg = sMsg + " -> " + GetStringValue(newRow, field.m_nFieldId);
	                eventLog.LogAdditionalInfo(sMsg);
	            }
	        }
	    }
	}

	/// <summary>
	/// Zone-less form: passes a null zone list and zone 0 to the full version.
	/// </summary>
	public bool UpdateAndLogValue(SlpEventLog eventLog, string sUserName, int nFieldId, DataRow oldRow, object oValue,
	                              bool bIsNew, ref bool bIsRowModified)
	{
	    ArrayList aZoneValues = null;
	    return UpdateAndLogValue(eventLog, sUserName, nFieldId, oldRow, ref aZoneValues, 0, oValue, bIsNew,
	                             ref bIsRowModified);
	}


	/// <summary>
	/// Restores the data row to the client data row with price zone logging. 
	/// </summary>
	/// <param name="eventLog"></param>
	/// <param name="sUserName"></param>
	/// <param name="nFieldId"></param>
	/// <param name="oldRow"></param>
	/// <param name="aZoneValues"></param>
	/// <param name="nPriceZone"></param>
	/// <param name="oValue"></param>
	/// <param name="bIsNew"></param>
	/// <param name="bIsRowModified"></param>
	/// <returns></returns>
	public virtual bool UpdateAndLogValue(SlpEventLog eventLog, string sUserName, int nFieldId, DataRow oldRow,
	                                      ref ArrayList aZoneValues, int nPriceZone, object oValue, bool bIsNew, ref bool bIsRowModified)
	{
	    // Compares oValue with the current cell according to the field's type and writes it
	    // through SetZoneValue only when it differs; binary images always count as changed.
	    // Returns whether the value changed or the row is new. A null oValue or an unknown field
	    // changes nothing, yet a new row still returns true. Example: an int field holding 5 and
	    // an oValue of "5" convert to the same int, so nothing is written.
	    bool bValueModified = false;
	    SlpDbField field = GetField(nFieldId);

	    if (field != null && oValue != null)
	    {
	        switch (field.m_nType)
	        {
	            case dbType.dbDate:
	                {
	                    bValueModified |= GetDateValue(oldRow, nFieldId) != Convert.ToDateTime(oValue);
	                    break;
	                }
	            case dbType.dbDecimal:
	            case dbType.dbText:
	            case dbType.dbLongBinary:
	                {
	                    bValueModified |= GetStringValue(oldRow, nFieldId) != Convert.ToString(oValue);
	                    break;
	                }
	            case dbType.dbByte:
	            case dbType.dbShortInt:
	            case dbType.dbInteger:
	                {
	                    bValueModified |= GetNumericZoneValue(oldRow, aZoneValues, nFieldId, nPriceZone) !=
	                                      Convert.ToInt32(oValue);
	                    break;
	                }
				case dbType.dbBinImage:
					{
						bValueModified = true;
					}
					break;
				}

	        if (bValueModified && eventLog != null)
	        {
	            String sMsg;

	            // The summary line is written once per row, only while bIsRowModified is still
	            // false, with oldRow[0] as the record number.
	            if (!bIsRowModified && 
                    SlpApp.theApp.theSetup.m_GeneralSettings.IsLogSummary)
	            {
	                if (bIsNew)
	                {
	                    sMsg = Teltavik.Slp.Resource.ResourceManage.GetString("MsgLogAddRecord");
	                }
	                else
	                {
	                    sMsg = Teltavik.Slp.Resource.ResourceManage.GetString("MsgLogUpdateRecord");
	                }
	                sMsg = String.Format(sMsg, m_sName, oldRow[0], sUserName);
	                eventLog.LogMessage(sMsg);
	            }
	            // Detail lines are skipped for images.
	            if (SlpApp.theApp.theSetup.m_GeneralSettings.IsLogDetails && field.m_nType!=dbType.dbBinImage)
	            {
	                sMsg = GetFieldName(field) + " : " + GetStringValue(oldRow, field.m_nFieldId);
	                sMsg = sMsg + " -> " + Convert.ToString(oValue);
	                eventLog.LogAdditionalInfo(sMsg);
	            }
	        }
	        if (bValueModified)
	        {
	            SetZoneValue(oldRow, aZoneValues, nFieldId, nPriceZone, oValue);
	        }
	    }

	    // Once true, bIsRowModified stays true across later calls for the same row.
	    if (!bIsRowModified)
	    {
	        bIsRowModified = bValueModified | bIsNew;
	    }
	    return bValueModified | bIsNew;
	}
    /// <summary>
    /// Compact a table data
    /// </summary>
    /// <param name="table">associated slp table</param>
    /// <returns></returns>
	public virtual SlpErrCode Compact(SlpDbServerTable table)
	{
	    // The base does no compaction.
	    return SlpErrCode.OK;
	}

	/// <summary>
	/// Inserts the database table default value for every field.
	/// </summary>
	/// <param name="dataRow"></param>
	/// <param name="nRecNo"></param>
	public virtual void SetDefaults(DataRow dataRow, long nRecNo)
	{
	    // The first defined field of type dbInteger or dbShortInt, in field id order, receives
	    // nRecNo. Every other field gets a type default: "" for text, the current time for dates,
	    // an empty byte array for images and 0 otherwise. nRecNo is a long and so binds to the
	    // decimal SetValue, which stores it without the field's type switch.
	    bool bIsFirst = true;
	    foreach (SlpDbField field in m_aFields)
	    {
	        if (field != null)
	        {
	            if (bIsFirst && (field.m_nType == dbType.dbInteger || field.m_nType == dbType.dbShortInt))
	            {
	                SetValue(dataRow, field.m_nFieldId, nRecNo);
	                bIsFirst = false;
	            }
	            else if (field.m_nType == dbType.dbLongBinary ||
	                     field.m_nType == dbType.dbText)
	            {
	                SetValue(dataRow, field.m_nFieldId, "");
	            }
	            else if (field.m_nType == dbType.dbDate)
	            {
	                SetValue(dataRow, field.m_nFieldId, DateTime.Now);
	            }
	            else if (field.m_nType == dbType.dbBinImage)
			{
					SetValue(dataRow, field.m_nFieldId, new byte[0]);
				}
	            else
	            {
	                SetValue(dataRow, field.m_nFieldId, 0);
	            }
	        }
	    }
	}
	/// <summary>
	/// Inserts the database table default value for every field.
	/// </summary>
	/// <param name="dataRow"></param>
	/// <param name="oKeyValue"></param>
	public virtual void SetDefaults(DataRow dataRow, object oKeyValue)
	{
	    // Dispatches on exact type: a String key uses the string form, and anything else is
	    // converted with Convert.ToInt64, which throws for non-numeric values.
	    if (oKeyValue.GetType() == typeof(String))
	    {
	        SetDefaults(dataRow, oKeyValue.ToString());
	    }
	    else
	    {
	        SetDefaults(dataRow, Convert.ToInt64(oKeyValue));
	    }
	}
    /// <summary>
    /// Set the table default value.
    /// </summary>
    /// <param name="dataRow"></param>
    /// <param name="sKeyValue"></param>
	public virtual void SetDefaults(DataRow dataRow, String sKeyValue)
	{
	    // The first text field receives the key and later text fields get ""; integer fields are
	    // set to 0.
	    bool bIsFirst = true;
	    foreach (SlpDbField field in m_aFields)
	    {
	        if (field != null)
	        {
	            if (bIsFirst && field.m_nType == dbType.dbText)
	            {
	                SetValue(dataRow, field.m_nFieldId, sKeyValue);
	                bIsFirst = false;
	            }
	            else if (field.m_nType == dbType.dbLongBinary ||
	                     field.m_nType == dbType.dbText)
	            {
	                SetValue(dataRow, field.m_nFieldId, "");
	            }
	            else if (field.m_nType == dbType.dbDate)
	            {
	                SetValue(dataRow, field.m_nFieldId, DateTime.Now);
	            }
	            else if (field.m_nType == dbType.dbBinImage)
			{
					SetValue(dataRow, field.m_nFieldId, new byte[0]);
				}
	            else
	            {
	                SetValue(dataRow, field.m_nFieldId, 0);
	            }
	        }
	    }
	}
	/// <summary>
	/// Set default data
	/// </summary>
	/// <param name="dataRow">DataRow instance</param>
	/// <param name="nRecNo">record no</param>
	/// <param name="nActionNo">action no.</param>
    public virtual void SetDefaults(DataRow dataRow, long nRecNo, long nActionNo)
    {
        // The first two dbInteger fields receive nRecNo and nActionNo. Unlike the single-key form,
        // dbShortInt fields are not considered. Both longs bind to the decimal SetValue.
        bool bFirstFlag = true;
        bool bSecondFlag = true;
        foreach (SlpDbField field in m_aFields)
        {
            if (field != null)
            {
                if (bFirstFlag && field.m_nType == dbType.dbInteger)
                {
                    SetValue(dataRow, field.m_nFieldId, nRecNo);
                    bFirstFlag = false;
                }
                else if (bSecondFlag && field.m_nType == dbType.dbInteger)
                {
                    SetValue(dataRow, field.m_nFieldId, nActionNo);
                    bSecondFlag = false;
                }
                else if (field.m_nType == dbType.dbLongBinary ||
                        field.m_nType == dbType.dbText)
                {
                    SetValue(dataRow, field.m_nFieldId, "");
                }
                else if (field.m_nType == dbType.dbDate)
                {
                    SetValue(dataRow, field.m_nFieldId, DateTime.Now);
                }
                else if (field.m_nType == dbType.dbBinImage)
				{
						SetValue(dataRow, field.m_nFieldId, new byte[0]);
					}
                else
                {
                    SetValue(dataRow, field.m_nFieldId, 0);
                }
            }
        }
    }
	/// <summary>
	/// Inserts the default value for the db table.
	/// </summary>
	/// <param name="dataRow"></param>
	/// <param name="sRecNo1"></param>
	/// <param name="sRecNo2"></param>
	/// <param name="nRecNo3"></param>
    public virtual void SetDefaults(DataRow dataRow, string sRecNo1, string sRecNo2, int nRecNo3)
    {
        // The first two text fields receive sRecNo1 and sRecNo2, and the first dbInteger field
        // receives nRecNo3 through the int SetValue; every other field gets its type default.
        bool bFirstFlag = true;
        bool bSecondFlag = true;
        bool bThirdFlag = true;
        foreach (SlpDbField field in m_aFields)
        {
            if (field != null)
            {
                if (bFirstFlag && field.m_nType == dbType.dbText)
                {
                    SetValue(dataRow, field.m_nFieldId, sRecNo1);
                    bFirstFlag = false;
                }
                else if (bSecondFlag && field.m_nType == dbType.dbText)
                {
                    SetValue(dataRow, field.m_nFieldId, sRecNo2);
                    bSecondFlag = false;
                }
                else if (bThirdFlag && field.m_nType == dbType.dbInteger)
                {
                    SetValue(dataRow, field.m_nFieldId, nRecNo3);
                    bThirdFlag = false;
                }
                else if (field.m_nType == dbType.dbLongBinary ||
                        field.m_nType == dbType.dbText)
                {
                    SetValue(dataRow, field.m_nFieldId, "");
                }
                else if (field.m_nType == dbType.dbDate)
                {
                    SetValue(dataRow, field.m_nFieldId, DateTime.Now);
                }
                else if (field.m_nType == dbType.dbBinImage)
				{
						SetValue(dataRow, field.m_nFieldId, new byte[0]);
					}
                else
                {
                    SetValue(dataRow, field.m_nFieldId, 0);
                }
            }
        }
    }
    }
}
