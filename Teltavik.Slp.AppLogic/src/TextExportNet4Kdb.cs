/*
 * Exports keyboard records and their keys to a delimited text file, writing one line per key that
 * joins the columns of the keyboard row with those of the key row. DoNet4KbdExport checks that the
 * export is supported, fetches both tables and logs the start. It then builds one combined field
 * list, opens the file with an encoding chosen from settings, and can write a title line.
 * WriteKbdDataToFile walks the keyboards, fetches each one's keys and calls WriteLineDataToFile
 * for every key. Each field list entry carries its source table id, which decides which row
 * supplies the value.
 */
namespace Teltavik.Slp.AppLogic
{
	using System;
	using System.IO;
	using System.Text;
	using System.Data;
	using System.Collections;
	using Teltavik.Slp.Setup;
	using Teltavik.Slp.ScaleDb;
	using Teltavik.Slp.Utils;
	using Teltavik.Slp.Resource;

	public class TextExportNet4Kdb : TextExport
	{
		/// <summary>
		/// Set to the exception message when export fails with an exception; nothing here clears it
		/// before a later run.
		/// </summary>
		public string	 			m_sErrorMsg = "";
		/// <summary>
		/// Separator written before every column but the first, in titles and data alike; when it
		/// is exactly "," text and ascii values are also wrapped in double quotes.
		/// </summary>
		public string	 			m_sDelim = "";

		public TextExportNet4Kdb(SlpClient slpClient,SlpSetupExport exportSettings) : base(slpClient,exportSettings)
		{
		}

		/// <summary>
		/// Exports the keyboards and their keys to the text file; returns SlpErrCode.OK or an error code
		/// </summary>
		public SlpErrCode DoNet4KbdExport(ExportProgressShow progress)
		{
			SlpErrCode nRetCode = SlpErrCode.OK;
			string sLogMessage;
			FileStream fStream = null;
			StreamWriter fileWriter = null;
			SlpDbTable  net4KdbTable = null;
			SlpDbTable  net4KbdKeysTable = null;
			ArrayList aDbFieldList = null;

			// The support check uses the table id from the export settings, not the two fixed
			// tables fetched below; if unsupported, nothing is logged and no file is created.
			if (! m_SlpClient.IsDataUpdateSupported((SlpDataTableId)m_ExportSettings.m_nExportData))
			{
				return SlpErrCode.OperationNotSupported;
			}

			try
			{
				net4KdbTable = m_SlpClient.GetTable(SlpDataTableId.Net4Presets);
				if (net4KdbTable == null) 
					throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", m_ExportSettings.m_nExportData));
				net4KbdKeysTable = m_SlpClient.GetTable(SlpDataTableId.Net4PresetKeys);
				if (net4KbdKeysTable == null) 
					throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", m_ExportSettings.m_nExportData));

				sLogMessage = ResourceManage.GetString("LogTextExport");
				sLogMessage = string.Format(sLogMessage,m_SlpClient.m_sUserName,SlpUtils.GetSlpDataTableName((SlpDataTableId)m_ExportSettings.m_nExportData),m_ExportSettings.m_sFilePath);
				SlpClient.m_EventLog.LogMessage(sLogMessage);
				m_SlpClient.WriteServerLog(sLogMessage);

				// Keyboard columns come first, then key columns; the same list drives both the
				// title line and every data line, which keeps them aligned.
				IniExportFieldList(net4KdbTable,net4KbdKeysTable, out aDbFieldList);
				// An empty list is raised as an exception, so the catch below turns it into
				// InternalSoftError.
				if (aDbFieldList.Count <= 0)
					throw new Exception(string.Format("Initialization field list is failed {0}", aDbFieldList.Count));

				// FileMode.Create replaces any existing file at the path, so a failure after this
				// point leaves a truncated or partial file.
				fStream = new FileStream(m_ExportSettings.m_sFilePath, FileMode.Create, FileAccess.Write, FileShare.Write);

				bool bFirst;
				System.Text.Encoding enc = null;
				// UTF-8 wins if both options are set; with neither, the encoding follows the
				// configured country version.
				if (SlpUtils.IsExportImportByUTF8())
				{
					enc = Encoding.UTF8;
				}
				else if (SlpUtils.IsExportImportByUniCode())
				{
					enc = Encoding.Unicode;
				}
				else
				{
					enc = SlpDescTextUtils.GetEncoding(Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
				}

				fileWriter = new StreamWriter(fStream, enc);

				if (m_ExportSettings.m_bColumnTitles && aDbFieldList != null)
				{
					bFirst = true;
					foreach (SlpDbField dbField in aDbFieldList)
					{
						// In line-by-line mode a text column's title is written by
						// OutputLineByLineTitles, which takes its own first-column flag and
						// delimiter.
						if (dbField.m_nType == dbType.dbText && m_ExportSettings.IsLineByLine)
						{
							OutputLineByLineTitles(bFirst,m_sDelim,fileWriter);
						}
						else if (bFirst)
						{
							fileWriter.Write(dbField.m_sName);
						}
						else
						{
							fileWriter.Write(m_sDelim + dbField.m_sName);
						}

						bFirst = false;
					}
					fileWriter.WriteLine("");
				}

				// A failure reported by the data writer comes back as a code rather than an
				// exception, so it skips the catch but is still logged below.
				nRetCode = WriteKbdDataToFile(net4KdbTable,net4KbdKeysTable,aDbFieldList,fileWriter);
			}
			catch (Exception ex)
			{
				// An exception maps to InternalSoftError unless a failure code was already stored.
				if (nRetCode == SlpErrCode.OK)
				{
					nRetCode = SlpErrCode.InternalSoftError;
				}

				SlpClient.m_EventLog.LogException(ex);
				m_sErrorMsg = ex.Message;
			}
			finally
			{
				if (fileWriter != null)
				{
					fileWriter.Close(); // fStream is closed by this command
				}
				if (fStream != null)
				{
					fStream.Close();
				}
			}

			// Failures, from the catch or from the data writer, are written to both the event log
			// and the server log with the error text.
			if (nRetCode != SlpErrCode.OK)
			{
				sLogMessage = ResourceManage.GetString("LogTextExportError");
				sLogMessage = string.Format(sLogMessage,SlpUtils.GetErrorMessage(nRetCode));
				SlpClient.m_EventLog.LogMessage(sLogMessage);
				m_SlpClient.WriteServerLog(sLogMessage);
			}

			return nRetCode;
		}

		/// <summary>
		/// Copies each table field into a SlpDbFieldExtend tagged with its source table and column
		/// index. For example, 3 keyboard fields and 5 key fields give 8 entries, or 7 in
		/// single-keyboard mode, where the first key field is skipped.
		/// </summary>
		private void IniExportFieldList(SlpDbTable net4KdbTable,SlpDbTable net4KbdKeysTable,out ArrayList aDbFieldList) 
		{
			aDbFieldList = new ArrayList();
			aDbFieldList.Clear();

			SlpDbFieldExtend newField = null;


			int nStartTable =  0;
			//simple keyboardの場合、先頭の１行目が"KeyboardNo"が含まれるため、読みとばす
			if(m_ExportSettings.m_bIsSingleKeyboard == true)
			{
				nStartTable = 1;
			}
			else
			{
				nStartTable = 0;
			}

			//Net4Kdb Table
			//
			SlpDbField field2;
			for (int i=0; i<net4KdbTable.m_aFields.Count; i++)
			{
				field2 = (SlpDbField)net4KdbTable.m_aFields[i];
				newField = new SlpDbFieldExtend(field2.m_sName,field2.m_nType,field2.m_nFieldId,field2.m_nSize);
				newField.m_nColumnIdx = field2.m_nColumnIdx;
				newField.m_nDataTableId = SlpDataTableId.Net4Presets;
				aDbFieldList.Add(newField);
			}

			
			//Net4Kdb Key Table
			//
			for (; nStartTable<net4KbdKeysTable.m_aFields.Count; nStartTable++)
			{
				field2 = (SlpDbField)net4KbdKeysTable.m_aFields[nStartTable];
				newField = new SlpDbFieldExtend(field2.m_sName,field2.m_nType,field2.m_nFieldId,field2.m_nSize);
				newField.m_nColumnIdx = field2.m_nColumnIdx;
				newField.m_nDataTableId = SlpDataTableId.Net4PresetKeys;
				aDbFieldList.Add(newField);
			}
		}

		/// <summary>
		/// Writes one line from a keyboard row and one key row, taking columns in field list order;
		/// bFirst keeps the first column free of a leading delimiter.
		/// </summary>
		private SlpErrCode WriteLineDataToFile(DataRow Presetrow, DataRow row,ArrayList aDbFieldList,StreamWriter streamWriter,bool bFirst)
		{
			string sMarkRight2 = "";
			string sMarkLeft = "";

			int nScaleId = 0;
			string sScaleName = "";

			//Keyboard Data
			//
			streamWriter.Write(sMarkLeft + sMarkRight2);

			object pValue;
			foreach(SlpDbFieldExtend field in aDbFieldList)
			{
				if (bFirst)
				{
					sMarkLeft = "";
				}
				else
				{
					sMarkLeft = m_sDelim;
				}

				sMarkRight2 = "";
				// With a comma delimiter, a text value abc after the first column is written as
				// ,"abc".
				if (m_sDelim == ",")
				{
					if (field.m_nType == dbType.dbText || field.m_nType == dbType.dbAscii)
					{
						sMarkLeft += "\"";
						sMarkRight2 += "\"";
					}
				}

				if (field.m_nDataTableId == SlpDataTableId.Net4Presets)
				{
					pValue = Presetrow.ItemArray[field.m_nColumnIdx];
				}
				else if (field.m_nDataTableId == SlpDataTableId.Net4PresetKeys)
				{
					pValue = row.ItemArray[field.m_nColumnIdx];
				}
				else if (field.m_nDataTableId == SlpDataTableId.none) //id=0:SLP_TABLE_VIRTUAL
				{
					// The scale lookup uses the first column of the key row, not of the keyboard
					// row.
					GetScaleInfo(Convert.ToInt32(row[0]),out nScaleId,out sScaleName);

					if (field.m_sName == "ScaleId")
					{
						pValue = nScaleId;
						if (pValue == null)
						{
							pValue = 0;
						}
					}
					else
					{
						pValue = sScaleName;
						if (pValue == null)
						{
							pValue = "";
						}
					}
				}
				else
				{
					// An unknown source table stops the line partway through; columns already
					// written stay in the file, and no line end follows.
					return SlpErrCode.InvalidParameter;
				}

				if (field.m_nType == dbType.dbText && m_ExportSettings.IsLineByLine)
				{
					OutputLineByLineValue(bFirst,m_sDelim,streamWriter,(string)pValue);
				}
				else if (pValue.ToString() == "")
				{
					streamWriter.Write(sMarkLeft + " " + sMarkRight2);
				}
				else if (field.m_nType == dbType.dbAscii)
				{
					// Key field 16 keeps line breaks by replacing each CR LF with the four
					// characters \x0d, so "A\r\nB" becomes "A\x0dB". Other ascii fields change
					// each LF to a tab, so the same value becomes "A\r\tB".
					if ((field.m_nDataTableId == SlpDataTableId.Net4PresetKeys) &&
						 field.m_nFieldId == 16 )
					{
						string sOldValue = pValue.ToString();
						string sCRLF = "\r\n";
						string sNewCRLF = "\\x0d";
						
						string sNewValue = sOldValue.Replace(sCRLF, sNewCRLF);
						streamWriter.Write(sMarkLeft + sNewValue + sMarkRight2);
					}
					else
					{
						string sOldValue = pValue.ToString();
						string sNewValue = sOldValue.Replace("\n", "\t");
						streamWriter.Write(sMarkLeft + sNewValue + sMarkRight2);
					}
				}
				else
				{
					streamWriter.Write(sMarkLeft + pValue.ToString() + sMarkRight2);
				}

				bFirst = false;
			}

			streamWriter.WriteLine("");

			return SlpErrCode.OK;
		}

		/// <summary>
		/// Reads one keyboard when single-keyboard mode names a positive number, otherwise all
		/// keyboards. A missing or empty keyboard table gives MissingRow whatever code Get
		/// returned.
		/// </summary>
		private SlpErrCode WriteKbdDataToFile(SlpDbTable net4KdbTable, SlpDbTable net4kbdKeysTable, ArrayList aDbFieldList,StreamWriter streamWriter)
		{
			SlpErrCode nRetCode = SlpErrCode.OK;

			DataTable table = null;
			DataTable tableKey = null;
			bool bFirst = true;
			if (m_ExportSettings.m_bIsSingleKeyboard && m_ExportSettings.m_nKeyboardNo>0)
			{
				nRetCode = net4KdbTable.Get((long)m_ExportSettings.m_nKeyboardNo,out table);
			}
			else
			{
				nRetCode = net4KdbTable.Get(out table);
			}
			if (table == null || table.Rows.Count<=0)
				return SlpErrCode.MissingRow;

			foreach (DataRow row in table.Rows)
			{
				int nKeyNo = Convert.ToInt32(row[0]);
				// The first column of the keyboard row is the key used to fetch that keyboard's
				// keys; a failed fetch ends the export, and lines already written stay.
				nRetCode = net4kbdKeysTable.Get((long)nKeyNo,out tableKey);

				if (nRetCode != SlpErrCode.OK)
					return nRetCode;

				// A keyboard without keys writes no line and the export goes on with the next one;
				// a single keyboard without keys ends it with SLPERR_NO_RECORD.
				if (tableKey==null || tableKey.Rows.Count<=0)
				{
					if (m_ExportSettings.m_bIsSingleKeyboard && m_ExportSettings.m_nKeyboardNo>0)
						return SlpErrCode.MissingRow;
					continue;
				}

				foreach (DataRow rec in tableKey.Rows)
				{
					// Reset for every key so that each line starts without a delimiter.
					bFirst = true;
					nRetCode = WriteLineDataToFile(row,rec,aDbFieldList,streamWriter,bFirst);

					if (nRetCode != SlpErrCode.OK)
						return nRetCode;
				}
			}

			// In multi-keyboard mode, keyboards with no keys leave the result OK, so the file may
			// hold only the title line.
			return nRetCode;
		}

		/// <summary>
		/// Linear search of the configured scale definitions in which the first match wins; with no
		/// match the outputs stay 0 and "" and the result is false.
		/// </summary>
		private bool GetScaleInfo(int nKeyNo, out int nScaleId, out string sScaleName)
		{
			nScaleId = 0;
			sScaleName = "";
			foreach(SlpScaleDef script in ((SlpApp.theApp.theSetup.m_ScaleSettings).m_aScaleDefs))
			{
				if (script.m_nKeyboardId == nKeyNo)
				{
					nScaleId = script.m_nId;
					sScaleName = script.m_sName;
					return true;
				}
			}
			return false;
		}
	}
}
