/*
 * Stores self-service preset keyboards as a parent table of keyboards and a child table of keys,
 * and moves them to and from UNI7 scales one 36-key page per message. For sending,
 * GetScaleSendData first calls CheckPageType, which sets the shared page-type flag that GetKeyRows
 * reads. GetKeyRows then picks the page window, and SerializeScaleDataUni3Self writes it. The
 * scale's m_nSendKeyNo is advanced by the keys sent, so the next call moves on to the next page.
 * Deletion follows the same loop with blank rows from GetDeletedKeyRows. On receive,
 * ProcessReceivedRecord sets m_nCurrentKeyNo before SerializeScaleDataUni3Self reads a page, and
 * UpdateChildRows swaps the stored rows of that page for the new ones.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Text;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;


namespace Teltavik.Slp.SlpApp
{
	#region "Universal 3 Self-Service Parent & Child Table"
	//---------------------------------------------------------------------------------
	//Uni3SelfPresetsTable: Universal Self-Service Preset table
	//---------------------------------------------------------------------------------
	[Serializable]
	public class Uni3SelfPresetsTable : SlpDbTable
	{
		/// <summary>
		/// Set by CheckPageType before each send and read by GetKeyRows to decide where sending
		/// ends; it is also true when the keyboard has no parent row.
		/// </summary>
		public bool m_bIs2PageKeyboartType = true;
		/// <summary>
		/// Used by the page-1 delete filter in the reading branch of SerializeScaleDataUni3Self;
		/// ProcessReceivedRecord sets it from the scale before reading.
		/// </summary>
		public long m_nCurrentKeyNo; //keyboard id
		
		//preset key table
		public Uni3SelfServicePresetKeyTable m_tableUni3SelfPresetKeys;


		public Uni3SelfPresetsTable()
		{

		}

		/// <summary>
		/// Field order fixes the column indexes used elsewhere: 0 KeyboardNo, 1 Name, 2
		/// KeyboardPages, which CheckPageType reads and ProcessReceivedRecord writes.
		/// </summary>
		public override void AddTableFields()
		{
			int index = 0;
			AddField("KeyboardNo", dbType.dbInteger, index++);
			AddField("Name", dbType.dbText, index++, 40);
			AddField("KeyboardPages", dbType.dbInteger, index++);
		}

		public override int FieldCnt
		{ 
			get
			{ 
				return 3; 
			} 
		}

		public override long MaxRecNo
		{
			get
			{
				return 999;
			}
		}

		/// <summary>
		/// A new keyboard gets its record number as KeyboardNo, the name SlpUtils gives the
		/// Uni3SelfPresets table followed by the number as Name (record 5 gets that name plus "
		/// 5"), and 2 as KeyboardPages.
		/// </summary>
		public override void SetDefaults(DataRow dataRow, long nRecNo)
		{
			SetValue(dataRow, 0, nRecNo);
			SetValue(dataRow, 1, SlpUtils.GetSlpDataTableName(SlpDataTableId.Uni3SelfPresets) + " " + nRecNo.ToString());
			SetValue(dataRow, 2, 2);
		}


		//parent table: extends
		public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
		{
			// Returns true while a page was serialized without error; false ends sending, either
			// because GetKeyRows found no more keys or because the model is not UNI7.
			nMsgNo = 0;
			if (ar.Model == SlpScaleModel.UNI7)
			{
				nMsgNo = 1072;
				bool bIsEnd;
				int nKeysNum = 0;

				// Must run before GetKeyRows, which reads the flag this sets.
				CheckPageType(nRecNo, ar);

				ArrayList aRows = GetKeyRows(ar, nRecNo, ar.m_Scale.m_nSendKeyNo, out bIsEnd);
                if (bIsEnd)
                {
                    return false;
                }

				// Pages are 1-based: m_nSendKeyNo 0 gives page 1, 36 gives page 2 and 72 gives
				// page 3.
				int nPageNo = ar.m_Scale.m_nSendKeyNo / Uni3SelfServicePresetKeyTable.m_nSelfKeysNum + 1;

				SlpErrCode eStatus = SerializeScaleDataUni3Self(ar, row, aRows, ref nPageNo, ref nKeysNum);
				// nKeysNum counts every slot of the page, empty ones included, so the offset moves
				// by 36 each call and the next call lands on the next page.
				ar.m_Scale.m_nSendKeyNo += nKeysNum;
				return (eStatus == SlpErrCode.OK);
			}

			return false;
		}

		/// <summary>
		/// Only the first parent row with this KeyboardNo is read; a KeyboardPages value of 2
		/// selects the 2-page type, and any other value lets GetKeyRows go on to the last stored
		/// key.
		/// </summary>
		private void CheckPageType(long nRecNo, SlpCommsSerialize ar)
		{
			DataTable table = ar.m_Table.GetDataTable();
			DataRow[] rows = table.Select("KeyboardNo = " + nRecNo.ToString());
			DataRow row = null;
			if (rows.Length >= 1)
			{
				row = rows[0];
				if (GetNumericValue(row, 2) == 2)//2-page type
				{
					m_bIs2PageKeyboartType = true;
				}
				else
				{
					m_bIs2PageKeyboartType = false;
				}
			}
            else//no data, using 2-page keyboard
            {
                m_bIs2PageKeyboartType = true;
            }
		}

		//child table: get records, return null when there are no more records
		public ArrayList GetKeyRows(SlpCommsSerialize ar, long nRecNo, int nSendKeyNo, out bool bIsEnd)
		{
			// Child rows of keyboard nRecNo are taken by position, with nSendKeyNo as an offset
			// into them. The result is a 36-slot list in which each row lands in the slot given by
			// its KeyNo minus nSendKeyNo. A row whose KeyNo falls outside that window leaves its
			// slot null.
			SlpDbServerTable childTable = (SlpDbServerTable) ar.m_Table.m_aChildTables[0];
			DataTable table = childTable.GetDataTable();
			DataRow[] childRows = childTable.FindRows(table, nRecNo, nRecNo);

			ArrayList aRows = new ArrayList();

			if (nSendKeyNo >= childRows.Length)
			{
				bIsEnd = true;
				return null;
			}
			// With 108 child rows, the 2-page type sends offsets 0 and 36 and ends at 72, while
			// the other type also sends offset 72 and ends at 108.
			if (m_bIs2PageKeyboartType)
			{
				if (nSendKeyNo >= (childRows.Length - Uni3SelfServicePresetKeyTable.m_nSelfKeysNum))
				{
					bIsEnd = true;
					return null;
				}
			}
			// Pre-filling with null lets rows be placed by key number and leaves gaps where keys
			// are missing.
			for (int i = 0; i < Uni3SelfServicePresetKeyTable.m_nSelfKeysNum; i++)
			{
				aRows.Add(null);
			}
			bIsEnd = false;
            for (int j = 0; j < aRows.Count; j++)
            {
                DataRow dataRow = childRows[j + nSendKeyNo];
                int nKeyNo = childTable.m_clientTable.GetNumericValue(dataRow, 3);
                if (nSendKeyNo <= nKeyNo)
                {
                    if (nKeyNo < (nSendKeyNo + Uni3SelfServicePresetKeyTable.m_nSelfKeysNum))
                    {
                        aRows[nKeyNo - nSendKeyNo] = dataRow;
                    }
                }
            }
			return aRows;
		}

		public SlpErrCode SerializeScaleDataUni3Self(
			SlpCommsSerialize ar
			, DataRow row
			, ArrayList aChildRows
			, ref int nPageNo
			, ref int nKeysNum
			)
		{
			SlpErrCode eStatus = SlpErrCode.OK;

			// Both branches use the same per-key sequence: three skipped values, KeyType (7),
			// KeyData (8), then two skipped values. This order must match the scale message.
			try
			{
				if (ar.IsReading)
				{
					SlpDbServerTable childTable = (SlpDbServerTable) ar.m_Table.m_aChildTables[0];
					DataTable table = childTable.GetDataTable();

					bool bUpdateChildren = false;

					// In reading mode the page number comes from the message and replaces the
					// caller's value; ProcessReceivedRecord then stores it as KeyboardPages.
					nPageNo = m_tableUni3SelfPresetKeys.SerializeEmzValueDirect(ar, nPageNo);

					//delete only the first group data in a table, the hostlink may just send 1 record. 
					if (nPageNo == 1)
					{
						// Clearing every key of the keyboard only on page 1 means later pages of
						// the same upload do not erase the pages received before them.
						string strFilter = "KeyboardNo = " + m_nCurrentKeyNo.ToString() + " And KeyNo >= 0";
						childTable.DeleteSelectedRows(strFilter, ref bUpdateChildren);
					}

					for (int i = 0; i < Uni3SelfServicePresetKeyTable.m_nSelfKeysNum; i++)
					{
						DataRow dataRow = table.NewRow();
						// The second SetDefaults call resets every field again with keyboard type
						// 1; the fields that matter are then set one by one below.
						m_tableUni3SelfPresetKeys.SetDefaults(dataRow, (int)ar.m_Scale.m_nKeyboardId, i, ar.m_Scale.nKeyboardType);
						m_tableUni3SelfPresetKeys.SetDefaults(dataRow, ar.m_Scale.m_nKeyboardId, 1);

						// Stored PageNo is zero-based and KeyNo runs across pages: received page
						// 2, slot 5 gives PageNo 1 and KeyNo 41.
						m_tableUni3SelfPresetKeys.SetValue(dataRow, 2, nPageNo - 1);
						m_tableUni3SelfPresetKeys.SetValue(dataRow, 3, (nPageNo - 1) * Uni3SelfServicePresetKeyTable.m_nSelfKeysNum + i);

						m_tableUni3SelfPresetKeys.SetValue(dataRow, 1, 1);//keyboardtype = 1
						m_tableUni3SelfPresetKeys.SkipEmzValue(ar, 3);//SetKeyFlags
						m_tableUni3SelfPresetKeys.SerializeEmzValue(ar, dataRow, 7);//KeyType
						m_tableUni3SelfPresetKeys.SerializeEmzValue(ar, dataRow, 8);//KeyData
						m_tableUni3SelfPresetKeys.SkipEmzValue(ar, 2);//Description, UnderLine


						m_tableUni3SelfPresetKeys.SetValue(dataRow, 14, 1);//UseDefault

						// The page name uses the zero-based page, so received page 2 looks up the
						// resource for "Page#2 Standard".
						m_tableUni3SelfPresetKeys.SetValue(dataRow, 22, Uni3SelfServicePresetKeyTable.GetPageName(nPageNo - 1));

						aChildRows.Add(dataRow);
						nKeysNum++;
					}
				}
				else
				{
					// Writing mode sends the page number and then only the non-null slots, yet
					// counts every slot so the caller's offset moves by a full page.
					m_tableUni3SelfPresetKeys.SerializeEmzValueDirect(ar, nPageNo);

					foreach (DataRow dataRow in aChildRows)
					{
						if (dataRow != null)
						{
							m_tableUni3SelfPresetKeys.SkipEmzValue(ar, 3);//SetKeyFlags
							m_tableUni3SelfPresetKeys.SerializeEmzValue(ar, dataRow, 7);
							m_tableUni3SelfPresetKeys.SerializeEmzValue(ar, dataRow, 8);
							m_tableUni3SelfPresetKeys.SkipEmzValue(ar, 2);//Description, UnderLine
						}
						nKeysNum++;
					}	
				}
			}
			catch (Exception ex)
			{
				theApp.m_EventLog.LogException(ex);
				if (ar.IsReading)
					eStatus = SlpErrCode.ScaleReceiveDataInvalid;
				else 
					eStatus = SlpErrCode.InternalSoftError;
			}
			
			return eStatus;
		}

		/// <summary>
		/// Requests keyboard data from a UNI7 scale with message 2072 and the payload "0,"; other
		/// models get false and no message.
		/// </summary>
		public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
		{
			nMsgNo = 0;
			if (ar.Model == SlpScaleModel.UNI7)
			{
				nMsgNo = 2072;
				ar.WriteValue("0,");
			}
			else
			{
				return false;
			}
			return true;
		}

		//child table: delete records
		public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo) //child table: delete records
		{
			// Sends blank pages to clear the keyboard on the scale, using the same offset loop as
			// GetScaleSendData; GetDeletedKeyRows ends the run after three pages, at offset 108.
			nMsgNo = 0;
			if (ar.Model == SlpScaleModel.UNI7)
			{
				nMsgNo = 1072;
				bool bIsEnd;
				int nKeysNum = 0;	
				ArrayList aRows = GetDeletedKeyRows(ar, nSendRecNo, ar.m_Scale.m_nSendKeyNo, out bIsEnd);
                if (bIsEnd)
                {
                    return false;
                }

				int nPageNo = ar.m_Scale.m_nSendKeyNo / Uni3SelfServicePresetKeyTable.m_nSelfKeysNum + 1;

				// No parent row is passed, because the writing branch serializes only the child
				// rows.
				SlpErrCode eStatus = SerializeScaleDataUni3Self(ar, null, aRows, ref nPageNo, ref nKeysNum);
				ar.m_Scale.m_nSendKeyNo += nKeysNum;
				return (eStatus == SlpErrCode.OK);
			}
			return false;
		}

		public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo)
		{
			// A scale without a keyboard id gets a free record number, which is assigned back to
			// the scale as its preset so later uploads map to the same record.
			nRecNo = scale.m_nKeyboardId;//record no = key board id
			if (nRecNo <= 0)
			{
				nRecNo = GetUnusedRecordNo(table);
				theApp.theScales.AssignUni7PresetToScale(theApp.theSetup.m_ScaleSettings, scale.m_nId, (int)nRecNo);
			}
			return SlpErrCode.OK;
		}

		//table: update args
		public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
		{
			// Non-UNI7 models keep OperationNotSupported, so UpdateChildRows is skipped and the
			// stored keys stay unchanged.
			SlpErrCode eStatus = SlpErrCode.OperationNotSupported;
			ArrayList aChildRows = new ArrayList();
					
			if (ar.Model == SlpScaleModel.UNI7)
			{
				SetValue(row, 0, ar.m_Scale.m_nKeyboardId);//keyboard id
				SetValue(row, 1, ar.m_Scale.m_sName);//keyboard name

				// Must be set before SerializeScaleDataUni3Self, whose page-1 delete filter reads
				// it.
				m_nCurrentKeyNo = ar.m_Scale.m_nKeyboardId;//get the keyboard id

				int nKeysNum = 0;
				int nPageNo = 0;

				eStatus = SerializeScaleDataUni3Self(ar, row, aChildRows, ref nPageNo, ref nKeysNum);
				SetValue(row, 2, nPageNo);
			}

			if (eStatus == SlpErrCode.OK)
				eStatus = UpdateChildRows(ar, nRecNo, aChildRows, ref bUpdateChildren);

			return eStatus;
		}

		public ArrayList GetDeletedKeyRows(SlpCommsSerialize ar, long nRecNo, int nSendKeyNo, out bool bIsEnd)
		{
			// The run ends at offset 3 × 36 = 108, so one delete run sends pages 1 to 3.
			if (nSendKeyNo >= (Uni3SelfServicePresetKeyTable.m_nSelfKeysPageMaxNum * Uni3SelfServicePresetKeyTable.m_nSelfKeysNum))
			{
				bIsEnd = true;
				return null;
			}

			ArrayList aRows = new ArrayList();

			for (int i = 0; i < Uni3SelfServicePresetKeyTable.m_nSelfKeysNum; i++)
			{
				aRows.Add(null);
			}

			bIsEnd = false;

			DataTable table = ((SlpDbServerTable) ar.m_Table.m_aChildTables[0]).GetDataTable();

			// Rows are built from the child table's schema but not added to it. Each holds KeyType
			// and KeyData 0, the only fields the writing branch sends.
			for (int i = 0; i < Uni3SelfServicePresetKeyTable.m_nSelfKeysNum; i++)
			{
				DataRow dataRow = table.NewRow();
				m_tableUni3SelfPresetKeys.SetValue(dataRow, 0, nRecNo);
				m_tableUni3SelfPresetKeys.SetValue(dataRow, 3, i);
				// Here KeyNo restarts at 0 on each page and PageNo is 1-based: offset 36 gives
				// PageNo 2.
				m_tableUni3SelfPresetKeys.SetValue(dataRow, 2, nSendKeyNo / Uni3SelfServicePresetKeyTable.m_nSelfKeysNum + 1);

				m_tableUni3SelfPresetKeys.SetValue(dataRow, 7, 0);
				m_tableUni3SelfPresetKeys.SetValue(dataRow, 8, 0);
				m_tableUni3SelfPresetKeys.SetValue(dataRow, 6, 3);
				m_tableUni3SelfPresetKeys.SetValue(dataRow, 4, 47);
				m_tableUni3SelfPresetKeys.SetValue(dataRow, 5, 11);
				m_tableUni3SelfPresetKeys.SetValue(dataRow, 9, "");

				aRows[i] = dataRow;
			}
			return aRows;
		}

		public SlpErrCode UpdateChildRows(SlpCommsSerialize ar, long nRecNo, ArrayList aChildRows, ref bool bUpdateChildren)
		{
			// Replaces one page of a keyboard: the PageNo of the first given row selects the
			// stored rows to remove, and then all given rows are added.
			DataTable childTable = ((SlpDbServerTable) ar.m_Table.m_aChildTables[0]).GetDataTable();

			int nPageNo = 0;
			//get the current page no, but they should be the same in current aChildRows;
			foreach (DataRow dataRow in aChildRows)
			{
				nPageNo = m_tableUni3SelfPresetKeys.GetNumericValue(dataRow, 2);//page number col no is 2, or 'PageNo'
				break;
			}

			// With an empty list, nPageNo stays 0, so stored page-0 rows are removed and nothing
			// is added.
			string strFilter = "KeyBoardNo = " + nRecNo.ToString() +
							" And PageNo = " + nPageNo.ToString() +
							" And KeyNo >= 0";


			// Select returns an array, so removing rows while looping over it does not disturb the
			// loop.
			foreach (DataRow dataRow in childTable.Select(strFilter))
			{
				childTable.Rows.Remove(dataRow);
			}

			foreach (DataRow dataRow in aChildRows)
			{
				childTable.Rows.Add(dataRow);
				// Set only when at least one row is added.
				bUpdateChildren = true;
			}

			return SlpErrCode.OK;
		}

		/// <summary>
		/// Deletes child rows whose PageNo is at or above the given page, for every keyboard in the
		/// table, never below 3: passing 1 or 2 deletes PageNo 3 and up.
		/// </summary>
		public SlpErrCode DeleteBlankPages(SlpDbServerTable table, int nBlankPageNo)
		{
			SlpDbServerTable childTable = (SlpDbServerTable) table.m_aChildTables[0];
			DataTable dt = childTable.GetDataTable();

			if (nBlankPageNo < 3)
				nBlankPageNo = 3;
		
			bool bGroupDeleted = false;
			string strFilter = "PageNo>=" + nBlankPageNo.ToString();
			return childTable.DeleteSelectedRows(strFilter, ref bGroupDeleted);
		}

	}
	#endregion

	#region "Uni3SelfServicePresetKeyTable: universal 3 self-service preset keys"

	/// <summary>
	/// Layout of self-service keys: 36 keys per page in a 6 × 6 grid, at most three pages, and page
	/// names up to 15 characters.
	/// </summary>
	[Serializable]
	public class Uni3SelfServicePresetKeyTable : SlpDbTable
	{
		public const int m_nSelfKeysNum = 36;
		public const int m_nSelfKeysRows = 6;
		public const int m_nSelfKeysCols = 6;
		public const int m_nSelfKeysPageMaxNum = 3;

		public const int m_nMaxPageNameSize = 15;

		public const string m_sPageStandardFormat = "Page#{0} Standard";
		public const string m_sPageOptionFormat = "Page#{0} Option";

        public Uni3SelfServicePresetKeyTable()
            : base()
        {
        }

        public override int FieldCnt
        {
            get { return 23; }
        }

        public override long MaxRecNo
        {
            get { return 99999999; }
        }

        /// <summary>
        /// Field order fixes the column indexes used with SetValue in this file, for example 7
        /// KeyType, 8 KeyData, 14 UseDefault and 22 PageName; FieldCnt must match these 23 fields.
        /// </summary>
        public override void AddTableFields()
        {
            int index = 0;
            AddField("KeyboardNo", dbType.dbInteger, index++);
            AddField("KeyboardType", dbType.dbShortInt, index++);
            AddField("PageNo", dbType.dbInteger, index++);
            AddField("KeyNo", dbType.dbInteger, index++);
            AddField("KeyColor", dbType.dbInteger, index++);
            AddField("TextColor", dbType.dbInteger, index++);
            AddField("KeySize", dbType.dbInteger, index++);
            AddField("KeyType", dbType.dbInteger, index++);
            AddField("KeyData", dbType.dbInteger, index++);
            AddField("Description", dbType.dbText, index++, 120);
            AddField("Font", dbType.dbInteger, index++);
            AddField("CharSet", dbType.dbByte, index++);
            AddField("FaceName", dbType.dbText, index++, 40);
            AddField("FontStyle", dbType.dbShortInt, index++);
            AddField("UseDefault", dbType.dbByte, index++);
            AddField("DefaultKeySize", dbType.dbInteger, index++);
            AddField("DefaultFont", dbType.dbInteger, index++);
            AddField("DefaultKeyColor", dbType.dbInteger, index++);
            AddField("DefaultTextColor", dbType.dbInteger, index++);
            AddField("DefaultCharSet", dbType.dbByte, index++);
            AddField("DefaultFaceName", dbType.dbText, index++, 40);
            AddField("DefaultFontStyle", dbType.dbShortInt, index++);
            AddField("PageName", dbType.dbText, index++, m_nMaxPageNameSize);
        }

		public void GetDefaultKeyDataRows(DataTable tableKey, ArrayList aKeyRows, long nKbdNo, int nStartPage, int nEndPage, int nKeyboardType)
		{
			// Does nothing when the page range is reversed or aKeyRows has fewer than (nEndPage +
			// 1) × 36 slots; pages 0 to 2 need 108.
			if ((nEndPage < nStartPage) || (aKeyRows.Count < (nEndPage + 1) * Uni3SelfServicePresetKeyTable.m_nSelfKeysNum))
				return;
			for (int nPageNo = nStartPage; nPageNo <= nEndPage; nPageNo++)
			{
				for (int nKeyNo = 0; nKeyNo < Uni3SelfServicePresetKeyTable.m_nSelfKeysNum; nKeyNo++)
				{
					DataRow dataRow = tableKey.NewRow();
					SetValue(dataRow, 0, nKbdNo);
					SetValue(dataRow, 1, nKeyboardType);
					SetValue(dataRow, 2, nPageNo);
					// KeyNo and the slot run across pages: page 1, key 0 gives 36.
					SetValue(dataRow, 3, nKeyNo + nPageNo * Uni3SelfServicePresetKeyTable.m_nSelfKeysNum);
					SetValue(dataRow, 7, 1);
					SetValue(dataRow, 8, 0);
					SetValue(dataRow, 6, 3);
					SetValue(dataRow, 10, 0);
					SetValue(dataRow, 11, 0);
					SetValue(dataRow, 12, "");
					SetValue(dataRow, 13, 0);
					// Tft7 keyboards store colors as the ARGB values of white and black, while
					// other types store the numbers 47 and 11.
					if (nKeyboardType == (int) KeyboardType.Tft7)
					{
						SetValue(dataRow, 4, Color.White.ToArgb());
						SetValue(dataRow, 5, Color.Black.ToArgb());
					}
					else
					{
						SetValue(dataRow, 4, 47);
						SetValue(dataRow, 5, 11);
					}
					SetValue(dataRow, 9, "");
					SetValue(dataRow, 14, 1);
                    SetValue(dataRow, 15, 3);
					if (nKeyboardType == (int) KeyboardType.Tft7)
					{
						SetValue(dataRow, 16, 0);
					}
					else
					{
						SetValue(dataRow, 16, 3);
					}
					if (nKeyboardType == (int) KeyboardType.Tft7)
					{
						SetValue(dataRow, 17, Color.White.ToArgb());
						SetValue(dataRow, 18, Color.Black.ToArgb());
					}
					else
					{
						SetValue(dataRow, 17, 47);
						SetValue(dataRow, 18, 11);
					}
					SetValue(dataRow, 19, 0);
					SetValue(dataRow, 20, "");
					SetValue(dataRow, 21, 0);
					SetValue(dataRow, 22, "");
					aKeyRows[nKeyNo + nPageNo * Uni3SelfServicePresetKeyTable.m_nSelfKeysNum] = dataRow;
				}
			}
		}


		public static string GetPageName(int nPageNo)
		{
			string sPageName = "";
			// Pages 0 and 1 are named Standard and any other page Option, numbered from 1, so page
			// 2 gives "Page#3 Option"; the text is then used as a resource key.
			if (nPageNo == 0 || nPageNo == 1)
			{
				sPageName = string.Format(m_sPageStandardFormat, nPageNo + 1);
			}
			else //pageNo = 2 or 3
			{
				sPageName = string.Format(m_sPageOptionFormat, nPageNo + 1);
			}
			sPageName = ResourceManage.GetString(sPageName);
			return sPageName;
		}


		/// <summary>
		/// Fills key defaults with KeyNo 0.
		/// </summary>
		public void SetDefaults(DataRow dataRow, long nRecNo, int nKeyboardType)
		{
			SetDefaults(dataRow, (int) nRecNo, 0, nKeyboardType);
		}

		/// <summary>
		/// Checks run in order, so text fields, PageName included, get an empty string before the
		/// field-id cases are reached. KeySize and DefaultKeySize get 3, and DefaultFont gets 3
		/// except on Tft7. UseDefault gets 1, colors depend on the keyboard type, and any other
		/// field gets 0.
		/// </summary>
		public void SetDefaults(DataRow dataRow, int nKeyboardNo, int nKeyNo, int nKeyboardType)
		{
			foreach (SlpDbField field in m_aFields)
			{
				if (field.m_nFieldId == 0)
				{
					SetValue(dataRow, field.m_nFieldId, nKeyboardNo);
				}
				else if (field.m_nFieldId == 3)
				{
					SetValue(dataRow, field.m_nFieldId, nKeyNo);
				}
				else if (field.m_nType == dbType.dbLongBinary
					|| field.m_nType == dbType.dbText)
				{
					SetValue(dataRow, field.m_nFieldId, "");
				}
				else if (field.m_nType == dbType.dbDate)
				{
					SetValue(dataRow, field.m_nFieldId, DateTime.Now);
				}
				else if (field.m_nFieldId == 6)
				{
					SetValue(dataRow, 6, 3);
				}
				else if (field.m_nFieldId == 4)
				{
					if (nKeyboardType == (int) KeyboardType.Tft7)
					{
						SetValue(dataRow, 4, Color.White.ToArgb());
					}
					else
					{
						SetValue(dataRow, 4, 47);
					}
				}
				else if (field.m_nFieldId == 5)
				{
					if (nKeyboardType == (int) KeyboardType.Tft7)
					{
						SetValue(dataRow, 5, Color.Black.ToArgb());
					}
					else
					{
						SetValue(dataRow, 5, 11);
					}
				}
				else if (field.m_nFieldId == 10)
				{
					SetValue(dataRow, 10, 0);
				}
                else if (field.m_nFieldId == 14)
                {
                    SetValue(dataRow, 14, 1);
                }
                else if (field.m_nFieldId == 15)
                {
                    SetValue(dataRow, 15, 3);
                }
                else if (field.m_nFieldId == 16)
                {
                    if (nKeyboardType == (int)KeyboardType.Tft7)
                    {
                        SetValue(dataRow, 16, 0);
                    }
                    else
                    {
                        SetValue(dataRow, 16, 3);
                    }
                }
                else if (field.m_nFieldId == 17)
                {
                    if (nKeyboardType == (int)KeyboardType.Tft7)
                    {
                        SetValue(dataRow, 17, Color.White.ToArgb());
                    }
                    else
                    {
                        SetValue(dataRow, 17, 47);
                    }
                }
                else if (field.m_nFieldId == 18)
                {
                    if (nKeyboardType == (int)KeyboardType.Tft7)
                    {
                        SetValue(dataRow, 18, Color.Black.ToArgb());
                    }
                    else
                    {
                        SetValue(dataRow, 18, 11);
                    }
                }
				else
				{
					SetValue(dataRow, field.m_nFieldId, 0);
				}
			}
		}
	}
	#endregion
}
