/*
 * Maps a 23-field scheme record to database columns and moves it, together with up to 16 per-key
 * text rows kept in the first child table, between the server database and scales in two wire
 * formats. IPEMZ (only with EU comms or the Finland country version) and UNI7 use a fixed
 * positional layout: parent fields 0–8, then 16 key slots of 15 values each, then parent fields
 * 9–22. UNI8, UNI9, UNI10, WMAI and WMMICRO use message 83, with a header line of field IDs
 * followed by one data line per key row. When receiving in the positional format, the key rows are
 * gathered into a list and UpdateChildRows then replaces the stored rows with it. When receiving
 * in the field-ID format, each value is placed in the parent or key row by looking its ID up in
 * the two static lists. m_tableSchemeText does the defaulting, SetValue and formatting for key
 * rows in both formats.
 */
using System;
using System.Collections;
using System.Data;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Scheme record whose key text rows live in child table 0 of the comms table and are sent and
    /// received together with the parent.
    /// </summary>
    [Serializable]
    public class SchemeTable : SlpDbTable
    {
        /// <summary>
        /// Returned as MaxRecNo, so scheme numbers run up to 99999.
        /// </summary>
        public const int nMaxUnitNo		= 99999;
		/// <summary>
		/// Number of key slots in the positional layout and the size of the list GetKeyRows builds.
		/// </summary>
		public const int nNumKeys		= 16;

		/// <summary>
		/// Used only for key rows: setting defaults, setting values and serializing child fields
		/// 1–16.
		/// </summary>
		public SchemeTextTable m_tableSchemeText;
		/* this object is part of the actual scheme table as an entity object. We can't have a separate table for SchemeText 
		 * because the Scheme and SchemeTextTable objects share the same database, so the SchemeText is a field of SchemeTable
		 */

		public SchemeTable()
        {
        }
		public override  int FieldCnt
		{
			// Must equal the number of AddField calls below, which use indexes 0–22.
			get{return 23;}
		}
		public override long MaxRecNo{get{return nMaxUnitNo;}}
		/// <summary>
		/// The index passed to each AddField is the index used by every Serialize, GetNumericValue
		/// and SetValue call in this class. Position i of SCHEMEFIELDIDLIST also maps to field i,
		/// so reordering fields changes both wire formats.
		/// </summary>
		public override void AddTableFields()
		{
			AddField("Scheme_No", 				dbType.dbInteger, 	0);
			AddField("SchemeName", 				dbType.dbText, 		1, 	32);
			AddField("RetainLot", 				dbType.dbByte, 		2);
			AddField("PassportFormatNo", 		dbType.dbInteger, 	3);
			AddField("IconNo", 					dbType.dbInteger, 	4);
			AddField("LifeOffset", 				dbType.dbInteger, 	5);
			AddField("WeightLimitCtrl", 		dbType.dbByte, 		6);
			AddField("DateLimitCtrl", 			dbType.dbByte, 		7);
			AddField("Loss", 					dbType.dbInteger, 	8);
			// The three AI code fields are declared 32 characters wide but are always serialized
			// with a width argument of 5.
			AddField("LotNo_AICode", 			dbType.dbText, 		9, 	32);
			AddField("LotNo_StartPos", 			dbType.dbInteger, 	10);
			AddField("LotNo_StopPos", 			dbType.dbInteger, 	11);
			AddField("LotNo_MaxDigit", 			dbType.dbInteger, 	12);
			AddField("Gtin_AICode", 			dbType.dbText, 		13, 32);
			AddField("Gtin_StartPos", 			dbType.dbInteger, 	14);
			AddField("Gtin_StopPos", 			dbType.dbInteger, 	15);
			AddField("Gtin_MaxDigit", 			dbType.dbInteger, 	16);
			AddField("Weight_AICode", 			dbType.dbText, 		17, 32);
			AddField("Weight_StartPos", 		dbType.dbInteger, 	18);
			AddField("Weight_StopPos", 			dbType.dbInteger, 19);
			AddField("Weight_MaxDigit", 		dbType.dbInteger, 20);
			AddField("PassportLOTStartPosition", dbType.dbInteger, 	21);
			AddField("PassportGTINStartPosition",dbType.dbInteger, 	22);
		}

		
		//Override Comms Framework functions
		
		// Overriden from SlpDbTable
		public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table,
			byte[] aRcvData, out long nRecNo)
		{
			// Only IPEMZ and UNI7 use the base parsing; every other model gets
			// ScaleReceiveDataInvalid with nRecNo left at 0.
			nRecNo = 0;
			switch (scale.m_nModel)
			{
				case SlpScaleModel.IPEMZ:
				case SlpScaleModel.UNI7:
					return base.ReadReceiveRecNo(scale,table,aRcvData,out nRecNo);
				default:
					break;
			}

			return SlpErrCode.ScaleReceiveDataInvalid;
		}

		/// <summary>
		/// bIsEnd from GetKeyRows is not used here. When GetKeyRows returns null,
		/// SerializeScaleDataUni7 writes all 16 key slots as skipped values.
		/// </summary>
		public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
		{
			bool bIsEnd;
			nMsgNo = 0;
			ArrayList aKeyRows = null;
			switch (ar.Model)
			{
				case SlpScaleModel.IPEMZ:
				{
					// IPEMZ takes part only for EU comms or the Finland country version; otherwise
					// nothing is sent.
					if (SlpUtils.IsEUComms(ar) || ar.m_nCountryVersion == SlpCountryVersion.Finland)
					{
						nMsgNo = 1083;
						aKeyRows = GetKeyRows(ar, nRecNo, ar.m_Scale.m_nSendKeyNo, out bIsEnd);
						return (SerializeScaleDataUni7(ar, row, aKeyRows) == SlpErrCode.OK);
					}
					return false;
				}
				case SlpScaleModel.UNI7:
				{
					nMsgNo = 1083;
					aKeyRows = GetKeyRows(ar, nRecNo, ar.m_Scale.m_nSendKeyNo, out bIsEnd);
					return (SerializeScaleDataUni7(ar, row, aKeyRows) == SlpErrCode.OK);
				}
				default:
					break;
			}
			return false;
		}
		public override bool GetScaleSendDataNet4(SlpCommsSerialize ar, DataRow row, long nRecNo, int nScaleId, out int nMsgNo)
		{
			nMsgNo		= 0;
			// FindRows is called with nRecNo as both bounds to collect this scheme's key rows from
			// the child table.
			SlpDbServerTable serverTable									= (SlpDbServerTable) ar.m_Table.m_aChildTables[0];
			DataTable dtSchemeSchemeText									= serverTable.GetDataTable();

			ArrayList aChildRows = new ArrayList(serverTable.FindRows(dtSchemeSchemeText, nRecNo, nRecNo));
			switch (ar.Model)
			{
				case SlpScaleModel.UNI8:
				case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI10:
				case SlpScaleModel.WMAI:
				case SlpScaleModel.WMMICRO:
				{
					nMsgNo = 83;
					SerializeScaleDataNet4(ar, row, nScaleId, aChildRows);
					return true;
				}
				default:
				{
					nMsgNo = 0;
					return false;
				}
			}
		}

		public override bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
		{
			// The header lists the 41 IDs 4065–4105 in the same order as each data line: 4065
			// request code, 4066 department, 4067 scheme number, 4068 key number, 4069–4090 parent
			// fields 1–22, then 4091–4105 key fields 2–16.
			for (int nFieldId = 4065; nFieldId <= 4105; nFieldId++)
			{
				SerializeFieldsId(ar, nFieldId.ToString(), false, 0);
			}
			ar.WriteByteValue(ComsConstants.CR);
			ar.WriteByteValue(ComsConstants.LF);	

			return true;
		}

		/// <summary>
		/// nSendKeyNo only decides whether a list is returned at all; when it is, every key row of
		/// the scheme goes in. Each row goes to slot keyNo-1, so key numbers must be 1–16 or the
		/// ArrayList indexer throws, and a duplicate key number overwrites the earlier row. For
		/// example, rows with keys 2 and 5 fill slots 1 and 4 and leave the other 14 slots null.
		/// </summary>
		public ArrayList GetKeyRows(SlpCommsSerialize ar, long nRecNo, int nSendKeyNo, out bool bIsEnd)
		{
			SlpDbServerTable serverTable	= (SlpDbServerTable) ar.m_Table.m_aChildTables[0];
			DataTable dtScheme= serverTable.GetDataTable();
			DataRow[] schemeRows = serverTable.FindRows(dtScheme, nRecNo, nRecNo);
			//Create 16 entries for all keys
			ArrayList aChildRows = new ArrayList();

			// A scheme with no key rows ends at once for any non-negative nSendKeyNo.
			if(nSendKeyNo >= schemeRows.Length)
			{
				bIsEnd = true;
				return null;
			}

			for(int i=0; i<nNumKeys; i++)
			{
				aChildRows.Add(null);
			}
			//Populate childRow for valid key content
			bIsEnd = false;
			foreach(DataRow row in schemeRows)
			{
				long nKeyNo                 = serverTable.m_clientTable.GetNumericValue(row, 1);
				aChildRows[(int)nKeyNo -1]   = row;
			}
			return aChildRows;
		}

		/// <summary>
		/// Writes one data line per key row, each repeating all parent fields, or a single line
		/// built from defaults when the scheme has no key rows. The field order must match the
		/// header written by GetSendFieldsIdNet4.
		/// </summary>
		public SlpErrCode SerializeScaleDataNet4(SlpCommsSerialize ar, DataRow row, int nScaleId, ArrayList aChildRows)
		{
			SlpErrCode nError	= SlpErrCode.OK;
			int nRequestCode = 1;
			try
			{
				int nDepartmentNo = GetNet4DeptNo(nScaleId);
				if (aChildRows.Count == 0)
				{
					// The default key row is created detached and never added to the table; it
					// only supplies values for the text fields.
					SlpDbServerTable serverTable = (SlpDbServerTable)ar.m_Table.m_aChildTables[0];
					DataTable dt				 = serverTable.GetDataTable();
					DataRow rowChild			 = dt.NewRow();
					long nSchemeNo               = GetNumericValue(row, 0);
					m_tableSchemeText.SetDefaults(rowChild, nSchemeNo);

					SerializeEmzValueDirect(ar, nRequestCode);
					SerializeEmzValueDirect(ar, nDepartmentNo);
					SerializeEmzValue(ar, row, 0);
					// The key number is written as the literal 1 rather than taken from the
					// default row.
					m_tableSchemeText.SerializeEmzValueDirect(ar, 1); /* child row #1 */
					SerializeEmzStringValue(ar, row, 1,32);
					SerializeEmzValue(ar, row, 2);
					SerializeEmzValue(ar, row, 3);
					SerializeEmzValue(ar, row, 4);
					SerializeEmzValue(ar, row, 5);
					SerializeEmzValue(ar, row, 6);
					SerializeEmzValue(ar, row, 7);
					SerializeEmzValue(ar, row, 8);
					SerializeEmzStringValue(ar, row, 9,5);
					SerializeEmzValue(ar, row, 10);
					SerializeEmzValue(ar, row, 11);
					SerializeEmzValue(ar, row, 12);
					SerializeEmzStringValue(ar, row, 13,5);
					SerializeEmzValue(ar, row, 14);
					SerializeEmzValue(ar, row, 15);
					SerializeEmzValue(ar, row, 16);
					SerializeEmzStringValue(ar, row, 17,5);
					SerializeEmzValue(ar, row, 18);
					SerializeEmzValue(ar, row, 19);
					SerializeEmzValue(ar, row, 20);
					SerializeEmzValue(ar, row, 21);
					SerializeEmzValue(ar, row, 22);
					m_tableSchemeText.SerializeEmzStringValue(ar, rowChild, 2, 32);
					m_tableSchemeText.SerializeEmzValue(ar, rowChild, 3);
					m_tableSchemeText.SerializeEmzValue(ar, rowChild, 4);
					m_tableSchemeText.SerializeEmzStringValue(ar, rowChild, 5, 5);
					m_tableSchemeText.SerializeEmzValue(ar, rowChild, 6);
					m_tableSchemeText.SerializeEmzValue(ar, rowChild, 7);
					m_tableSchemeText.SerializeEmzValue(ar, rowChild, 8);
					m_tableSchemeText.SerializeEmzValue(ar, rowChild, 9);
					m_tableSchemeText.SerializeEmzValue(ar, rowChild, 10);
					m_tableSchemeText.SerializeEmzValue(ar, rowChild, 11);
					m_tableSchemeText.SerializeEmzStringValue(ar, rowChild, 12, 32);
					m_tableSchemeText.SerializeEmzValue(ar, rowChild, 13);
					m_tableSchemeText.SerializeEmzValue(ar, rowChild, 14);
					m_tableSchemeText.SerializeEmzValue(ar, rowChild, 15);
					m_tableSchemeText.SerializeEmzValue(ar, rowChild, 16);
					ar.WriteByteValue(ComsConstants.CR);
					ar.WriteByteValue(ComsConstants.LF);	
				}
				else
				{
					// Every entry here comes from FindRows, so no null slots occur, unlike the
					// 16-slot list used by the positional format.
					for (int i = 0; i < aChildRows.Count; i++)
					{
						DataRow rowChild = (DataRow)aChildRows[i];
                        SerializeEmzValueDirect(ar, nRequestCode);
                        SerializeEmzValueDirect(ar, nDepartmentNo);
						SerializeEmzValue(ar, row, 0);
						m_tableSchemeText.SerializeEmzValue(ar, rowChild, 1);
						SerializeEmzStringValue(ar, row, 1,32);
						SerializeEmzValue(ar, row, 2);
						SerializeEmzValue(ar, row, 3);
						SerializeEmzValue(ar, row, 4);
						SerializeEmzValue(ar, row, 5);
						SerializeEmzValue(ar, row, 6);
						SerializeEmzValue(ar, row, 7);
						SerializeEmzValue(ar, row, 8);
						SerializeEmzStringValue(ar, row, 9,5);
						SerializeEmzValue(ar, row, 10);
						SerializeEmzValue(ar, row, 11);
						SerializeEmzValue(ar, row, 12);
						SerializeEmzStringValue(ar, row, 13,5);
						SerializeEmzValue(ar, row, 14);
						SerializeEmzValue(ar, row, 15);
						SerializeEmzValue(ar, row, 16);
						SerializeEmzStringValue(ar, row, 17,5);
						SerializeEmzValue(ar, row, 18);
						SerializeEmzValue(ar, row, 19);
						SerializeEmzValue(ar, row, 20);
						SerializeEmzValue(ar, row, 21);
						SerializeEmzValue(ar, row, 22);

                        m_tableSchemeText.SerializeEmzStringValue(ar, rowChild, 2, 32);
						m_tableSchemeText.SerializeEmzValue(ar, rowChild, 3);
						m_tableSchemeText.SerializeEmzValue(ar, rowChild, 4);
						m_tableSchemeText.SerializeEmzStringValue(ar, rowChild, 5, 5);
						m_tableSchemeText.SerializeEmzValue(ar, rowChild, 6);
						m_tableSchemeText.SerializeEmzValue(ar, rowChild, 7);
						m_tableSchemeText.SerializeEmzValue(ar, rowChild, 8);
						m_tableSchemeText.SerializeEmzValue(ar, rowChild, 9);
						m_tableSchemeText.SerializeEmzValue(ar, rowChild, 10);
						m_tableSchemeText.SerializeEmzValue(ar, rowChild, 11);
						m_tableSchemeText.SerializeEmzStringValue(ar, rowChild, 12, 32);
						m_tableSchemeText.SerializeEmzValue(ar, rowChild, 13);
						m_tableSchemeText.SerializeEmzValue(ar, rowChild, 14);
						m_tableSchemeText.SerializeEmzValue(ar, rowChild, 15);
						m_tableSchemeText.SerializeEmzValue(ar, rowChild, 16);

						ar.WriteByteValue(ComsConstants.CR);
						ar.WriteByteValue(ComsConstants.LF);
					}
				}
				
			}
			catch (Exception e)
			{
				// The exception is logged and reported as InternalSoftError to the caller.
				theApp.m_EventLog.LogException(e);
				nError = SlpErrCode.InternalSoftError;
			}
			return nError;
		}

		/// <summary>
		/// The same call sequence both writes and reads, with the direction taken from
		/// ar.IsReading, so any change to the field order must keep both directions in step.
		/// </summary>
		public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar, DataRow row, ArrayList aChildRows)
		{
			SlpErrCode nError	 = SlpErrCode.OK;
			DataTable dtChildren = null;
			try
			{
				SerializeEmzValue(ar, row, 0);
				SerializeEmzStringValue(ar, row, 1,32);
				SerializeEmzValue(ar, row, 2);
				SerializeEmzValue(ar, row, 3);
				SerializeEmzValue(ar, row, 4);
				SerializeEmzValue(ar, row, 5);
				SerializeEmzValue(ar, row, 6);
				SerializeEmzValue(ar, row, 7);
				SerializeEmzValue(ar, row, 8);

				long nSchemeNo = GetNumericValue(row, 0);

				// When reading, slots beyond the list's current length get new default rows
				// appended, so an empty list grows to 16 rows, one per key. When writing, the list
				// from GetKeyRows already has 16 entries, and its null slots fall through to the
				// skip branch.
				for (int x = 0; x < nNumKeys; x++)
				{
					DataRow rowScheme = null;
					if (aChildRows != null)
					{
						if (x < aChildRows.Count)
						{
							rowScheme = (DataRow)aChildRows[x];
						}
						else
							if (ar.IsReading)
							{
								// The child table is fetched lazily, only once the first new row
								// is needed.
								if (dtChildren == null)
								{
									dtChildren = ((SlpDbServerTable) ar.m_Table.m_aChildTables[0]).GetDataTable();
								}
								rowScheme = dtChildren.NewRow();
								m_tableSchemeText.SetDefaults(rowScheme, nSchemeNo);
								aChildRows.Add(rowScheme);
							}
					}
					
					if (rowScheme != null)
					{ /* serialize a child */
					
                        // The scheme number and key number are set from the parent and the slot
                        // position rather than transmitted. Slot 0 gives key 1 and slot 15 gives
                        // key 16; when sending, these match the values already there, because
                        // GetKeyRows placed each row at its key number minus 1.
                        m_tableSchemeText.SetValue(rowScheme, 0, nSchemeNo);
						m_tableSchemeText.SetValue(rowScheme, 1, x+1);
						m_tableSchemeText.SerializeEmzStringValue(ar, rowScheme, 2, 32);
						m_tableSchemeText.SerializeEmzValue(ar, rowScheme, 3);
						m_tableSchemeText.SerializeEmzValue(ar, rowScheme, 4);
						m_tableSchemeText.SerializeEmzStringValue(ar, rowScheme, 5, 5);
						m_tableSchemeText.SerializeEmzValue(ar, rowScheme, 6);
						m_tableSchemeText.SerializeEmzValue(ar, rowScheme, 7);
						m_tableSchemeText.SerializeEmzValue(ar, rowScheme, 8);
						m_tableSchemeText.SerializeEmzValue(ar, rowScheme, 9);
						m_tableSchemeText.SerializeEmzValue(ar, rowScheme, 10);
						m_tableSchemeText.SerializeEmzValue(ar, rowScheme, 11);
						m_tableSchemeText.SerializeEmzStringValue(ar, rowScheme, 12, 32);
						m_tableSchemeText.SerializeEmzValue(ar, rowScheme, 13);
						m_tableSchemeText.SerializeEmzValue(ar, rowScheme, 14);
						m_tableSchemeText.SerializeEmzValue(ar, rowScheme, 15);
						m_tableSchemeText.SerializeEmzValue(ar, rowScheme, 16);
					}
					else
					{ /* skip empty children */
						// 15 values are skipped, matching the 15 key fields 2–16 serialized in the
						// branch above.
						SkipEmzValue(ar, 15);
					}
				}

				/* serialize the parent data */

				SerializeEmzStringValue(ar, row, 9,5);
				SerializeEmzValue(ar, row, 10);
				SerializeEmzValue(ar, row, 11);
				SerializeEmzValue(ar, row, 12);
				SerializeEmzStringValue(ar, row, 13,5);
				SerializeEmzValue(ar, row, 14);
				SerializeEmzValue(ar, row, 15);
				SerializeEmzValue(ar, row, 16);
				SerializeEmzStringValue(ar, row, 17,5);
				SerializeEmzValue(ar, row, 18);
				SerializeEmzValue(ar, row, 19);
				SerializeEmzValue(ar, row, 20);
				SerializeEmzValue(ar, row, 21);
				SerializeEmzValue(ar, row, 22);
			}
			catch (Exception e)
			{
				theApp.m_EventLog.LogException(e);
				// A failure while reading is treated as bad scale data, and one while writing as
				// an internal error.
				if (ar.IsReading)
				{
					nError = SlpErrCode.ScaleReceiveDataInvalid;
				}
				else
				{
					nError = SlpErrCode.InternalSoftError;
				}
			}
			return nError;

		}

		/// <summary>
		/// Removes all stored key rows of scheme nRecNo, then adds the received rows.
		/// bUpdateChildren becomes true if the delete reports a change or if any row is added.
		/// After a positional receive the list holds 16 rows, so every key slot is stored,
		/// including default ones.
		/// </summary>
		public SlpErrCode UpdateChildRows(SlpCommsSerialize ar, long nRecNo, ArrayList aChildRows, ref bool bUpdateChildren)
		{
			SlpDbServerTable serverChild		= (SlpDbServerTable) ar.m_Table.m_aChildTables[0];		// the text scheme table
			DataTable dtUpdateChild				= serverChild.GetDataTable();

			bUpdateChildren = false;
			serverChild.DeleteChildRows(nRecNo, ref bUpdateChildren);

			if (aChildRows != null)
			{
				foreach (DataRow childRow in aChildRows)
				{
					dtUpdateChild.Rows.Add(childRow);
					bUpdateChildren = true;
				}
			}
			return SlpErrCode.OK;
		}

		/// <summary>
		/// The key rows are replaced only when parsing returned OK, so a failed receive leaves the
		/// stored rows as they were.
		/// </summary>
		public override 
			SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, 
			ref bool bUpdateChildren)
		{
			SlpErrCode nError = SlpErrCode.OperationNotSupported;
			ArrayList aChildRows = new ArrayList();
			/* the child scheme data is agglomerated by SerializeScaleDataUni7 into an arraylist, so that the 
			 * child object is packaged together with the parent, as a single record for database processing. 
			 */
			switch (ar.Model)
			{
				case SlpScaleModel.UNI7:
				{
					nError = SerializeScaleDataUni7(ar, row, aChildRows);
					break;
				}

				case SlpScaleModel.IPEMZ:
				{
					if (SlpUtils.IsEUComms(ar)  || ar.m_nCountryVersion == SlpCountryVersion.Finland)
					{
						nError = SerializeScaleDataUni7(ar, row, aChildRows);
					}
					else
					{
						nError = SlpErrCode.OperationNotSupported;
					}
					break;
				}


				default:
				{
					nError = SlpErrCode.OperationNotSupported;
					break;
				}
			}
			if (nError == SlpErrCode.OK)
				nError = UpdateChildRows(ar, nRecNo, aChildRows, ref bUpdateChildren);
			return nError;
		}
		/// <summary>
		/// The parent list is searched first, so "4067" always resolves to parent index 0 and child
		/// index 0 is never returned. For example, "4068" gives child index 1 and "4091" gives
		/// child index 2. An unknown ID such as "4065" returns -1 and leaves bMaster unchanged.
		/// </summary>
		private int GetFieldsIdNet4(string sFieldId, ref bool bMaster)
		{
			int nCount = -1;
			for(int i=0; i<SCHEMEFIELDIDLIST.Length; i++)
			{
				if (sFieldId == SCHEMEFIELDIDLIST[i].ToString())
				{
					nCount = i;
					bMaster = true;
					break;
				}
			}
			if (nCount > -1)
				return nCount;

			for(int i=0; i<SCHEMETEXTFIELDIDLIST.Length; i++)
			{
				if (sFieldId == SCHEMETEXTFIELDIDLIST[i].ToString())
				{
					nCount = i;
					bMaster = false;
					break;
				}
			}
			return nCount;

		}
		/// <summary>
		/// Works in two passes over the ID/value lists. The first pass finds the scheme number and
		/// key number needed to locate or create the rows; the second copies the remaining values
		/// into them. bIsNew and bIsValueNew decide which new rows get added to the tables.
		/// </summary>
		public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, DataTable dt,
			ArrayList aFieldIdList, ArrayList aValueList, 
			out DataRow row, out long nRecNo, ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
		{
			SlpErrCode nError = SlpErrCode.OK;
			nRecNo		 = 0;
			row			 = null;
			bool bIsValueNew = false;
			bool bMaster	 = false;
			int nUnitNo		 = 0;

			try
			{
				for(int i=0; i<aFieldIdList.Count; i++)
				{
					int nIndex = GetFieldsIdNet4(aFieldIdList[i].ToString(), ref bMaster);
					if (nIndex != -1)
					{
						if ((nIndex == 0) & bMaster)
						{
							nRecNo = System.Convert.ToInt64(aValueList[i].ToString());
						}
						if ((nIndex == 1) && !bMaster)
						{
							nUnitNo = System.Convert.ToInt32(aValueList[i].ToString());
						}
					}
				}
				object[] aKValues        = { nRecNo };
				SlpDbServerTable child   = (SlpDbServerTable) m_serverTable.m_aChildTables[0];
				DataTable dtScaleSchemeTextTable = child.GetDataTable();
				DataRow rowChild;
				// Find needs a primary key on dt made of the single scheme number column.
				row = dt.Rows.Find(aKValues);			//Find parent
				if (row == null)
				{
					row = dt.NewRow();
					SetDefaults(row, nRecNo);	
					rowChild	= dtScaleSchemeTextTable.NewRow();
					child.m_clientTable.SetDefaults(rowChild, nRecNo);
					bIsNew	= true;
				}
				else
				{
					// In compare mode, changes go to detached copies of the parent and key rows. The
					// stored rows stay untouched and no row is added.
					if (bCompare)
					{
						DataRow rowDup	 = dt.NewRow();
						SlpDbServerTable.CopyRowData(rowDup, row);
						row			 = rowDup;
					}
					object[] akValues	= { nRecNo, nUnitNo };
					rowChild		= dtScaleSchemeTextTable.Rows.Find(akValues);
					// A key row missing under an existing scheme is created with defaults and
					// given nUnitNo as its key number, so Find can locate it on the next receive.
					if (rowChild == null)
					{
						rowChild	= dtScaleSchemeTextTable.NewRow();
						child.m_clientTable.SetDefaults(rowChild, nRecNo);
						child.m_clientTable.SetValue(rowChild, 1,nUnitNo);
						bIsValueNew	= true;
					}
					else if (bCompare)
					{
						DataRow rowChildDup	= dtScaleSchemeTextTable.NewRow();
						SlpDbServerTable.CopyRowData(rowChildDup, rowChild);
						rowChild		= rowChildDup;
					}
				}
				// Index 0 is skipped in both lists because the scheme number was already used for
				// the lookup. The key number (child index 1) is still written here, which also
				// sets it on a key row created together with a new parent.
				bMaster = false;
				for (int i = 0; i < aFieldIdList.Count; i++)
				{
					int nIndex = GetFieldsIdNet4(aFieldIdList[i].ToString(), ref bMaster);
					if (nIndex != -1)
					{
						if ((nIndex > 0) & bMaster)
						{
							string sData = aValueList[i].ToString();
							// Escaped quotes are removed before plain ones; for example, "\"ABC\""
							// becomes ABC.
							sData = sData.Replace("\\\"","");
							sData = sData.Replace("\"","");
							SetValue(row, nIndex, sData);
						}
						if ((nIndex > 0) && !bMaster)
						{
							string sData = aValueList[i].ToString();
							sData = sData.Replace("\\\"","");
							sData = sData.Replace("\"","");
							child.m_clientTable.SetValue(rowChild, nIndex, sData);
						}
					}
				}
				// Uses the values at positions 2 and 3 joined by a comma. With fewer than four
				// values the indexer throws, and the catch returns ScaleReceiveDataInvalid.
				m_sNet4RequestDesc = aValueList[2].ToString()+","+aValueList[3].ToString();
				// A new scheme adds both its parent and its key row. A new key under an existing
				// scheme adds only the key row. In compare mode nothing is added, yet
				// bUpdateChildren is still set to true.
				if (bIsNew && !bCompare)
				{
					dt.Rows.Add(row);
					dtScaleSchemeTextTable.Rows.Add(rowChild);
				}
				if (bIsValueNew && !bCompare)
					dtScaleSchemeTextTable.Rows.Add(rowChild);
				bUpdateChildren = true;
			}

			catch(Exception e)
			{
				theApp.m_EventLog.LogException(e);
				nError = SlpErrCode.ScaleReceiveDataInvalid;
			}
			return nError;
		}

		public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
		{
			nMsgNo = 0;
			switch (ar.Model)
			{
				// Unlike sending, deletion for IPEMZ is not limited to EU comms or Finland.
				case SlpScaleModel.IPEMZ:
				case SlpScaleModel.UNI7:
				{
					nMsgNo = 83;
					SerializeEmzValueDirect(ar, nSendRecNo);
					return true;
				}
				default:
				{
					return false;
				}
			}
		}

		public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
		{
			nMsgNo		= 0;
			switch (ar.Model)
			{
				case SlpScaleModel.UNI8:
				case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI10:
				case SlpScaleModel.WMAI:
				case SlpScaleModel.WMMICRO:
				{
					nMsgNo = 83;
					SerializeNetDeleteData(ar, nSendRecNo, bFirst);
					return true;
				}
				default:
				{
					nMsgNo = 0;
					return false;
				}
			}
		}
		/// <summary>
		/// The header line is written only when bFirst is set, so several deletions in one message
		/// share it. Each deletion is a data line with request code 9, the department, the record
		/// number and 0, separated by COMMA.
		/// </summary>
		public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
		{
			if (bFirst)
			{
				ar.WriteValue(":4065,:4066,:4067,:4068");
				ar.WriteByteValue(ComsConstants.CR);
				ar.WriteByteValue(ComsConstants.LF);
			}
			ar.WriteValue("9" + ComsConstants.COMMA);
			ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ComsConstants.COMMA);
			ar.WriteValue(nSendRecNo.ToString() + ComsConstants.COMMA);
			ar.WriteValue("0");
			ar.WriteByteValue(ComsConstants.CR);
			ar.WriteByteValue(ComsConstants.LF);
		}

		/// <summary>
		/// Requests the scheme list. The positional models send message 2083 with index type 0. The
		/// field-ID models send message 83 with a four-column header and a data line of index type
		/// 0, the department, record 0 and 0.
		/// </summary>
		public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
		{
			nMsgNo = 0;
			switch (ar.Model)
			{
				case SlpScaleModel.IPEMZ:
				case SlpScaleModel.UNI7:
				{
					nMsgNo = 2083;			
					ar.WriteValue("0" + ComsConstants.COMMA);//index type
					break;
				}
				case SlpScaleModel.WMAI:
				case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI8:
				case SlpScaleModel.UNI10:
				case SlpScaleModel.WMMICRO:
				{
					nMsgNo = 83;			
					ar.WriteValue(":4065" + ComsConstants.COMMA);
					ar.WriteValue(":4066" + ComsConstants.COMMA);
					ar.WriteValue(":4067" + ComsConstants.COMMA);
					ar.WriteValue(":4068");
					ar.WriteByteValue(ComsConstants.CR);
					ar.WriteByteValue(ComsConstants.LF);
					ar.WriteValue("0" + ComsConstants.COMMA);//index type
					ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ComsConstants.COMMA);//Department no.
					ar.WriteValue("0" + ComsConstants.COMMA);//Record no.
					ar.WriteValue("0");
					ar.WriteByteValue(ComsConstants.CR);
					ar.WriteByteValue(ComsConstants.LF);
					break;
				}
				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// Repeats the four-column header, but after the index type and department it writes sDesc
		/// as-is. sDesc therefore has to provide the values for both remaining columns, including
		/// its own separator.
		/// </summary>
		public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc)
		{
			nMsgNo = 83;
			ar.WriteValue(":4065" + ComsConstants.COMMA);
			ar.WriteValue(":4066" + ComsConstants.COMMA);
			ar.WriteValue(":4067" + ComsConstants.COMMA);
			ar.WriteValue(":4068");
			ar.WriteByteValue(ComsConstants.CR);
			ar.WriteByteValue(ComsConstants.LF);
			ar.WriteValue("0" + ComsConstants.COMMA);//index type
			ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ComsConstants.COMMA);//Department no.
			ar.WriteValue(sDesc);//Record no.
			ar.WriteByteValue(ComsConstants.CR);
			ar.WriteByteValue(ComsConstants.LF);
			return true;
		}

		/// <summary>
		/// Position i is parent field index i, with 4069–4090 as fields 1–22. 4068 is left out
		/// because it carries the key number in the key row.
		/// </summary>
		public static string[] SCHEMEFIELDIDLIST =
        {
            "4067", // Scheme No
			"4069",
			"4070",
			"4071",
			"4072",
			"4073",
			"4074",
			"4075",
			"4076",
			"4077",
			"4078",
			"4079",
			"4080",
			"4081",
			"4082",
			"4083",
			"4084",
			"4085",
			"4086",
			"4087",
			"4088",
			"4089",
			"4090"
        };
 
		/// <summary>
		/// Position i is key-row field index i. 4067 also appears in the parent list, which
		/// GetFieldsIdNet4 searches first.
		/// </summary>
		public static string[] SCHEMETEXTFIELDIDLIST =
        {
            "4067", // SchemeNo
			"4068", // SchemeTextKeyNo
			"4091",
			"4092",
			"4093",
			"4094",
			"4095", 
			"4096", 
			"4097", 
			"4098", 
			"4099",
			"4100",
			"4101",
			"4102",
			"4103",
			"4104",
			"4105"
        };


    }
}
