/*
 * Writes the keyboard table and its key rows to a delimited text file, one line per key row, with
 * the owning keyboard's columns repeated on each line. DoKbdExport checks permission, fetches both
 * tables, builds the column list with IniExportFieldList, opens the file in the selected encoding,
 * writes an optional title row and then hands the open writer to WriteKbdDataToFile. One ArrayList
 * drives both the title row and every data row, so each entry's table id and column index decide
 * where its cell comes from. WriteKbdDataToFile passes each cell through GetTextFieldValue, which
 * converts a few numeric key and colour columns, and fills the added scale columns from
 * GetScaleInfo.
 */
using System;
using System.Collections;
using System.IO;
using System.Data;
using Microsoft.VisualBasic;

using Teltavik.Slp;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Utils;
namespace Teltavik.Slp.AppLogic
{
	public class TextExportKbd : TextExport
	{
		/// <summary>
		/// Set from the exception caught in DoKbdExport; nothing here clears it, so it keeps an
		/// older message after a later successful run.
		/// </summary>
		public string m_sErrorMsg = "";
		/// <summary>
		/// Column separator; nothing in this class assigns it, so an empty value runs columns
		/// together, while a comma also makes text cells get double quotes.
		/// </summary>
		public string m_sDelim = "";

		public TextExportKbd(SlpClient slpClient,SlpSetupExport exportSettings) : base(slpClient,exportSettings)
		{
		}
		/// <summary>
		/// Returns OK, OperationNotAllowed when updates for the configured data id are refused,
		/// MissingRow or InternalSoftError passed up from the writer, or DbUpdateError when an
		/// exception escapes.
		/// </summary>
		public SlpErrCode DoKbdExport(ExportProgressShow progress)
		{
			SlpErrCode nErr = SlpErrCode.OK;
			string sMsg;
			FileStream fs = null;
			StreamWriter sw = null ;
			SlpDbTable pKbdDbTable = null;
			SlpDbTable pKbdKeysDbTable = null;
			bool		bFirst = false;
			System.Collections.ArrayList aDbFieldList = null;

			// Checked before any file is opened, so a refused export leaves an existing file as it
			// was.
			if( m_SlpClient.IsDataUpdateSupported( (SlpDataTableId)m_ExportSettings.m_nExportData ) == false )
			{
				return SlpErrCode.OperationNotAllowed;				
			}
			try
			{
				pKbdDbTable = m_SlpClient.GetTable( SlpDataTableId.Keyboard );
				if( pKbdDbTable == null )
				{
					throw new Exception(string.Format( "m_SlpClient.GetTable({0}) returned null" , m_ExportSettings.m_nExportData ));
				}
				pKbdKeysDbTable = m_SlpClient.GetTable( SlpDataTableId.KeyboardKeys );
				if( pKbdKeysDbTable == null )
				{
					throw new Exception(string.Format( "m_SlpClient.GetTable({0}) returned null" , m_ExportSettings.m_nExportData ));
				}

				// Output Start EventLog
				sMsg = ResourceManage.GetString("LogTextExport");
				sMsg = string.Format(sMsg,m_SlpClient.m_sUserName,
					SlpUtils.GetSlpDataTableName((SlpDataTableId)m_ExportSettings.m_nExportData),
					m_ExportSettings.m_sFilePath);
				SlpClient.m_EventLog.LogMessage(sMsg);
				m_SlpClient.WriteServerLog(sMsg);

				//Initialization field list for export
				IniExportFieldList(pKbdDbTable, pKbdKeysDbTable, out aDbFieldList);
				// An empty column list raises here, before the output file is created.
				if (aDbFieldList.Count <= 0)
				{
					throw new Exception(string.Format("Initialization field list is failed {0}",aDbFieldList.Count ));
				}
				// FileMode.Create truncates an existing file, so a failure after this point leaves
				// a partial or empty file behind.
				fs = new FileStream(m_ExportSettings.m_sFilePath ,System.IO.FileMode.Create, System.IO.FileAccess.Write,System.IO.FileShare.Write);
				System.Text.Encoding encoding  = null;
				// UTF-8 wins when both settings are on; Encoding.Unicode writes UTF-16
				// little-endian; otherwise the code page follows the configured country version.
				if( SlpUtils.IsExportImportByUTF8() == true )
				{
					encoding = System.Text.Encoding.UTF8;
				}
				else if( SlpUtils.IsExportImportByUniCode() == true )
				{
					encoding = System.Text.Encoding.Unicode;
				}
				else
				{
					encoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
				}
				sw = new System.IO.StreamWriter(fs,encoding);
 

				if (m_ExportSettings.m_bColumnTitles == true && aDbFieldList != null)
				{
					// bFirst suppresses the delimiter before the first title only; it is cleared
					// after every column, line-by-line text columns included.
					bFirst = true; // SPC-3493.
					// Write out the Column Titles if needed
					for(int i = 0;i<aDbFieldList.Count;i++)
					{
						SlpDbField field = (SlpDbField)aDbFieldList[i];
						if (field.m_nType == dbType.dbText && m_ExportSettings.IsLineByLine == true )
						{
							// SPC-3493.
							OutputLineByLineTitles( bFirst , m_sDelim , sw);
						}
						else if (bFirst)
						{
							sw.Write(field.m_sName);
						}
						else
						{
							sw.Write(m_sDelim + field.m_sName);
						}
						bFirst = false;
					}
					sw.WriteLine("");
				}

				//Outpout Table Data
				nErr = WriteKbdDataToFile(pKbdDbTable, pKbdKeysDbTable,aDbFieldList,sw);

			}
			catch(Exception e)
			{
				// An exception maps to DbUpdateError unless nErr already holds a code.
				if (nErr == SlpErrCode.OK)
				{
					nErr = SlpErrCode.DbUpdateError;
				}
				SlpClient.m_EventLog.LogException(e);
				this.m_sErrorMsg = e.Message;
			}
			finally
			{
				// The writer is closed before the stream so its buffered text reaches the file.
				if (sw != null) sw.Close();
				if (fs != null) fs.Close();
			}

			if (nErr != SlpErrCode.OK)
			{
				sMsg = ResourceManage.GetString("LogTextExportError");
				sMsg = string.Format(sMsg,SlpUtils.GetErrorMessage(nErr));
				SlpClient.m_EventLog.LogMessage(sMsg);
				m_SlpClient.WriteServerLog(sMsg);
			}
			return(nErr);
		}
		/// <summary>
		/// Reads the keyboard rows, loads the key rows for each keyboard and writes one line per
		/// key row in aDbFieldList order; unless an early return fires, the result is that of the
		/// last Get call.
		/// </summary>
		private SlpErrCode WriteKbdDataToFile(SlpDbTable kbdTable,
			SlpDbTable kbdKeysTable,
			System.Collections.ArrayList aDbFieldList,
			StreamWriter streamWriter)
		{
			SlpErrCode nErr = SlpErrCode.OK;
			DataTable Ds = null;
			DataTable DtKeys = null;
			object val;
			bool bFirst = false;
			string sDelem1, sDelem2;
			int nScaleId = 0;
			string sScaleName = "";

			// Single-keyboard mode applies only with a positive keyboard number; otherwise every
			// keyboard row is read.
			if( m_ExportSettings.m_bIsSingleKeyboard && m_ExportSettings.m_nKeyboardNo > 0 )
			{
				nErr = kbdTable.Get(m_ExportSettings.m_nKeyboardNo,out Ds );	// SPC-3644 Get sepcified data from table.
			}
			else
			{
				nErr = kbdTable.Get(out Ds);
			}
			// With no keyboard rows the file keeps only its title row and MissingRow is returned.
			if (Ds == null || Ds.Rows.Count <= 0)
			{
				return SlpErrCode.MissingRow;
			}
			foreach(DataRow dr in Ds.Rows)				// Record loop
			{
				// The first column is the keyboard number used to fetch that keyboard's key rows.
				int nKey = System.Convert.ToInt32(dr[0]);
				if (m_ExportSettings.m_bIsSingleKeyboard && m_ExportSettings.m_nKeyboardNo > 0)
				{
					// Single mode loads keys by the configured number, not by nKey; no key rows
					// returns MissingRow.
					nErr = kbdKeysTable.Get(m_ExportSettings.m_nKeyboardNo,out DtKeys);	// SPC-3644 Get sepcified data from table.
					if (DtKeys == null || DtKeys.Rows.Count <= 0)
					{
						return SlpErrCode.MissingRow;
					}
					foreach (DataRow dr1 in DtKeys.Rows)
					{
						bFirst = true;
						foreach(SlpDbFieldExtend field in aDbFieldList)
						{
							// A negative column index emits nothing in this branch, not even a
							// delimiter.
							if (field.m_nColumnIdx >= 0)
							{
								if (bFirst)
								{
									sDelem1 = "";
								}
								else
								{
									sDelem1 = m_sDelim;
								}
								sDelem2 = "";
								// With a comma separator text cells are quoted, the quote
								// following the delimiter: a second-column value AB is written as
								// ,"AB".
								if (m_sDelim == ",")
								{
									if (field.m_nType == dbType.dbText || field.m_nType == dbType.dbText)
									{
										sDelem1 = sDelem1 + "\"";
										sDelem2 = sDelem2 + "\"";
									}
								}
								// The table id picks the source row, dr for keyboard columns and
								// dr1 for key columns; any other id returns InternalSoftError with
								// a partial line already written.
								if (field.m_nDataTableId == SlpDataTableId.Keyboard)
								{
									val = dr[field.m_nColumnIdx];
								}
								else if (field.m_nDataTableId == SlpDataTableId.KeyboardKeys)
								{
									val = dr1[field.m_nColumnIdx];
								}
								else
								{
									return SlpErrCode.InternalSoftError;
								}
								// SPC-3493.
								if (field.m_nType == dbType.dbText && m_ExportSettings.IsLineByLine == true )
								{
									// Line-by-line text cells go to OutputLineByLineValue, which
									// is given bFirst and the delimiter instead of a prefixed
									// string.
									OutputLineByLineValue(bFirst, m_sDelim, streamWriter, val.ToString()); 
								}
								else
								{
									// SPC-3483
									streamWriter.Write(sDelem1 + GetTextFieldValue(val.ToString(),field) + sDelem2);
								}
								bFirst = false;
							}
						}

						streamWriter.WriteLine("");
					}
					// The single-keyboard branch is complete; the next keyboard row is handled the
					// same way.
					continue;
				}
				else
				{
					nErr = kbdKeysTable.Get(nKey,out DtKeys);	// SPC-3644 Get sepcified data from table.
					// A keyboard with no keys writes no line; the next keyboard follows.
					if (DtKeys == null || DtKeys.Rows.Count <= 0)
					{
						continue;
					}
					// Scale lookup runs once per keyboard and its result is reused for all of that
					// keyboard's key rows.
					GetScaleInfo(nKey,ref nScaleId, ref sScaleName);
					
					foreach (DataRow dr1 in DtKeys.Rows)
					{
						bFirst = true;
						foreach(SlpDbFieldExtend field in aDbFieldList)
						{
							if (bFirst)
							{
								sDelem1 = "";
							}
							else
							{
								sDelem1 = m_sDelim;
							}
							sDelem2 = "";
							if (m_sDelim == ",")
							{
								if (field.m_nType == dbType.dbText || field.m_nType == dbType.dbText)
								{
									sDelem1 = sDelem1 + "\"";
									sDelem2 = sDelem2 + "\"";
								}
							}

							if (field.m_nColumnIdx >= 0)
							{
								if (field.m_nDataTableId == SlpDataTableId.Keyboard)
								{
									val = dr[field.m_nColumnIdx];
								}
								else if (field.m_nDataTableId == SlpDataTableId.KeyboardKeys)
								{
									val = dr1[field.m_nColumnIdx];
								}
								else
								{
									return SlpErrCode.InternalSoftError;
								}
								// SPC-3493.
								if (field.m_nType == dbType.dbText && m_ExportSettings.IsLineByLine == true )
								{
									OutputLineByLineValue(bFirst, m_sDelim, streamWriter, val.ToString()); 
								}
								else
								{
									// SPC-3483
									streamWriter.Write(sDelem1 + GetTextFieldValue(val.ToString(),field) + sDelem2);
								}
								bFirst = false;
							}
							else
							{
								// Columns with a negative index are filled by name from the scale
								// lookup; bFirst is cleared even when the name matches neither, so
								// the next cell still gets a delimiter.
								if (field.m_sName == "ScaleId")
								{
									streamWriter.Write(sDelem1 + nScaleId.ToString().Trim() + sDelem2);
								}
								if (field.m_sName == "Scale")
								{
									streamWriter.Write(sDelem1 + sScaleName.Trim() + sDelem2);
								}
								bFirst = false;
							}

						}
						streamWriter.WriteLine("");
					}
				}
			}
			
			return(nErr);
		}
		/// <summary>
		/// Copies the id and name of the first scale definition whose keyboard id equals nKeyNo;
		/// with no match they stay 0 and empty and false is returned.
		/// </summary>
		private bool GetScaleInfo(int nKeyNo,ref int nScaleId, ref string sScaleName)
		{
			nScaleId = 0;
			sScaleName = "";
			foreach (SlpScaleDef objScale  in SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs)
			{
				if (objScale.m_nKeyboardId == nKeyNo)
				{
					nScaleId = objScale.m_nId;
					sScaleName = objScale.m_sName;
					return true;
				}
			}
			return false;
		}
		//Get field value for text file
		private string GetTextFieldValue(string sValue,SlpDbFieldExtend field)
		{
			// Trimmed, then each \n becomes ~~ so the cell stays on one physical line.
			sValue = sValue.Trim();
			sValue = sValue.Replace("\n","~~");
			// Key field 1: 240 becomes 0, anything above 240 becomes -1, otherwise one is added,
			// so 0 gives 1 and 239 gives 240. Non-numeric text makes Convert.ToInt32 throw, which
			// DoKbdExport reports as DbUpdateError.
			if (field.m_nDataTableId == SlpDataTableId.KeyboardKeys
				&& field.m_nFieldId == 1)
			{ 

				int iTemp = System.Convert.ToInt32(sValue);
				if (iTemp == 240)
				{
					iTemp = 0;
				}
				else if (iTemp > 240)
				{
					iTemp = -1;
				}
				else
				{
					iTemp = iTemp + 1;
				}
				sValue = iTemp.ToString();
			}
			else if ((field.m_nDataTableId == SlpDataTableId.Keyboard 
				&& (field.m_nFieldId >= 3 && field.m_nFieldId <= 18))
				|| 
				(field.m_nDataTableId == SlpDataTableId.KeyboardKeys
				&& (field.m_nFieldId == 17 || field.m_nFieldId == 18)))
			{
				// Keyboard fields 3 to 18 and key fields 17 and 18 go through ConvertColor.
				int iTemp = System.Convert.ToInt32(sValue);				
				iTemp = this.ConvertColor( iTemp);
				sValue = iTemp.ToString();
			}
			else if (field.m_nDataTableId == SlpDataTableId.KeyboardKeys
				&& field.m_nFieldId == 12)
			{
				// Integer division truncates toward zero: 125 gives 12 and -15 gives -1.
				int iTemp = System.Convert.ToInt32(sValue);				
				iTemp = iTemp/10;
				sValue = iTemp.ToString();
			}
			else if (field.m_nDataTableId == SlpDataTableId.KeyboardKeys
				&& field.m_nFieldId == 13)					
			{
				// Key field 13: 1 gives 700; any other value, 0 included, gives 300.
				int iTemp = System.Convert.ToInt32(sValue);
				if (iTemp == 1)
				{
					iTemp = 700;
				}
				else
				{
					iTemp = 300;
				}
				sValue = iTemp.ToString();
			}

			return sValue;
		}

		/// <summary>
		/// Adds 16777216, then swaps the lowest and third bytes: 255 becomes 16711680, and -1
		/// becomes 16777215 because the offset lifts it to 16777215 before the split.
		/// </summary>
		public int ConvertColor(int nColor)			
		{
			nColor += 16777216;
			int iA, iG, iB;
			iA = nColor % 256;
			iG = (nColor / 256) % 256;
			iB = (nColor / 65536) % 256;
			return iA * 65536 + iG * 256 + iB;
		}
		/// <summary>
		/// Initialization field list for export
		/// </summary>
		private void IniExportFieldList(SlpDbTable kbdTable,SlpDbTable kbdKeysTable,
			out System.Collections.ArrayList aDbFieldList)
		{
			aDbFieldList = new System.Collections.ArrayList();
			aDbFieldList.Clear();
			SlpDbFieldExtend field = null;
			int i = 0;
			// Single mode appends key fields from index 1 (index 0 is skipped), inserts Keyboard
			// fields named Color… from position 4 in table order and KeyboardType at position 1,
			// and leaves out every other keyboard column.
			if (m_ExportSettings.m_bIsSingleKeyboard)	//only single key pad, the order of fields by field id
			{
				i = 1;
				SlpDbField tempField = null;
				i = 1;
				for(i=1; i<kbdKeysTable.m_aFields.Count; i++)
				{
					tempField = (SlpDbField)kbdKeysTable.m_aFields[i];
					field = new SlpDbFieldExtend(tempField.m_sName,tempField.m_nType,
						tempField.m_nFieldId,tempField.m_nSize);
					field.m_nColumnIdx = tempField.m_nColumnIdx;  
					field.m_nDataTableId = SlpDataTableId.KeyboardKeys;
					aDbFieldList.Add(field);
				}
				i = 4;
				foreach (SlpDbField kbdField in kbdTable.m_aFields)
				{
					field = new SlpDbFieldExtend(kbdField.m_sName,kbdField.m_nType,
						kbdField.m_nFieldId ,kbdField.m_nSize);
					field.m_nColumnIdx = kbdField.m_nColumnIdx;  
					field.m_nDataTableId = SlpDataTableId.Keyboard;
					// The name must be longer than five characters, so a field named exactly Color
					// is not taken. Insert(4) throws ArgumentOutOfRangeException unless the list
					// already holds at least four entries.
					if ((kbdField.m_sName.Length > "Color".Length) 
						&& (kbdField.m_sName.Substring(0,5).Trim() == "Color" ))
					{
						aDbFieldList.Insert(i,field);
						i++;
					}
					else if (kbdField.m_sName == "KeyboardType")
					{
						// Positions count in the list as it stands at each insert, so the keyboard
						// table's field order decides the final column order.
						aDbFieldList.Insert(1,field);
					}
				}
			}
			else
			{
				
				// All-keyboard mode keeps every keyboard column, inserts ScaleId at position 1 and
				// Scale at position 2, then appends key fields from index 1.
				foreach (SlpDbField kbdField in kbdTable.m_aFields)
				{
					field = new SlpDbFieldExtend(kbdField.m_sName,kbdField.m_nType,
						kbdField.m_nFieldId ,kbdField.m_nSize);
					field.m_nColumnIdx = kbdField.m_nColumnIdx;  
					field.m_nDataTableId = SlpDataTableId.Keyboard;
					aDbFieldList.Add(field);

				}
				SlpDbField tempField=null;
				tempField = new SlpDbField("ScaleId",dbType.dbInteger,-1,5);
				field = new SlpDbFieldExtend(tempField.m_sName,tempField.m_nType,
					tempField.m_nFieldId,tempField.m_nSize);
				field.m_nColumnIdx = tempField.m_nColumnIdx;  
				// These entries belong to neither table; if their column index is negative,
				// WriteKbdDataToFile fills them from GetScaleInfo, and a non-negative index would
				// reach its InternalSoftError branch.
				field.m_nDataTableId = SlpDataTableId.SLP_TABLEID_GENEARL;
				aDbFieldList.Insert(1,field);

				tempField = new SlpDbField("Scale",dbType.dbText,-1,5);
				field = new SlpDbFieldExtend(tempField.m_sName,tempField.m_nType,
					tempField.m_nFieldId,tempField.m_nSize);
				field.m_nColumnIdx = tempField.m_nColumnIdx;  
				field.m_nDataTableId = SlpDataTableId.SLP_TABLEID_GENEARL;
				aDbFieldList.Insert(2,field);

				i = 1;
				i = 1;
				for(i=1; i<kbdKeysTable.m_aFields.Count; i++)
				{
					tempField = (SlpDbField)kbdKeysTable.m_aFields[i];
					field = new SlpDbFieldExtend(tempField.m_sName,tempField.m_nType,
						tempField.m_nFieldId,tempField.m_nSize);
					field.m_nColumnIdx = tempField.m_nColumnIdx;  
					field.m_nDataTableId = SlpDataTableId.KeyboardKeys;
					aDbFieldList.Add(field);
				}

			}
		}
	}
}
