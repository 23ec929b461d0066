/*
 * Writes keyboard scheme data to a delimited text file. DoSchemeExport loads the Scheme (keyboard)
 * and SchemeText (key) tables and gets the column order from IniExportFieldList. It then opens the
 * target file, writes an optional title line and passes the open writer to WriteKbdDataToFile.
 * That method writes one line per key row, taking each column from either the keyboard row or the
 * key row according to the source table recorded on the field, and fills scale columns through
 * GetScaleInfo. m_sDelim must be set before the export runs, and failures end as a logged error
 * code rather than an exception.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Collections;

using Teltavik.Slp;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.AppLogic
{
	/// <summary>
	/// Text export of keyboard scheme data.
	/// </summary>
    public class TextExportScheme : TextExport
    {        
        /// <summary>
        /// Message of the last exception caught by DoSchemeExport; only the catch block assigns it,
        /// so a later successful export leaves the old text in place.
        /// </summary>
        public string m_sErrorMsg = "";
        /// <summary>
        /// Column separator set by the caller; when it is exactly ",", text values are also wrapped
        /// in double quotes.
        /// </summary>
        public string m_sDelim = ""; // delimiter char

        #region Constructors
        public TextExportScheme(SlpClient slpClient, SlpSetupExport exportSettings)
            : base(slpClient, exportSettings)
        {
            
        }
        #endregion///Constructors
        
        /// <summary>
		/// Export SchemeTable and SchemeTextTable
		/// </summary>
        public SlpErrCode DoSchemeExport(ExportProgressShow progress)
        {
            // Only the return of WriteKbdDataToFile changes this, so an exception always reaches
            // the catch block with OK still set.
            SlpErrCode code = SlpErrCode.OK;
            string strWrite = null;
            FileStream fileStream = null;
            StreamWriter streamWriter = null;
            SlpDbTable SchemeTable = null;
            SlpDbTable SchemeTextTable = null;
            ArrayList aDbFieldList = null;

            //Export Keyboard
            //
            if (!m_SlpClient.IsDataUpdateSupported((SlpDataTableId)m_ExportSettings.m_nExportData))
            {
                return SlpErrCode.OperationNotSupported;
            }

            try
            {
                //SchemeTable for keyboard
                SchemeTable = m_SlpClient.GetTable(SlpDataTableId.Scheme);
                if (SchemeTable == null)
                {
                    throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", 
						m_ExportSettings.m_nExportData));
                }

                //SchemeTextTable for key
                SchemeTextTable = m_SlpClient.GetTable(SlpDataTableId.SchemeText);
                if (SchemeTextTable == null)
                {
                    throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null",
						m_ExportSettings.m_nExportData));
                }

                // The resource text is a format string taking the user name, the readable table
                // name and the target path, in that order; the message goes to both the event log
                // and the server log.
                strWrite = ResourceManage.GetString("LogTextExport");
                strWrite = String.Format(strWrite,
                                  m_SlpClient.m_sUserName,
                                  SlpUtils.GetSlpDataTableName((SlpDataTableId)m_ExportSettings.m_nExportData),
                                  m_ExportSettings.m_sFilePath);
                SlpClient.m_EventLog.LogMessage(strWrite);
                m_SlpClient.WriteServerLog(strWrite);

                //Get Fields list
                //
                IniExportFieldList(SchemeTable, SchemeTextTable, out aDbFieldList);
                if (aDbFieldList.Count <= 0)
                {
                    throw new Exception(string.Format("Initialization field list is failed {0}",
						aDbFieldList.Count));
                }

                // FileMode.Create replaces an existing file, so a run that fails later leaves only
                // what was written up to that point.
                fileStream = new FileStream(m_ExportSettings.m_sFilePath, 
										FileMode.Create, 
										FileAccess.Write, FileShare.Write);
				// The encoding follows the global import/export setting: UTF-8 first, then UTF-16
				// (Encoding.Unicode), otherwise the code page for the configured country version.
				Encoding uniEncoding = null;
				if (SlpUtils.IsExportImportByUTF8 ())
				{
					uniEncoding = Encoding.UTF8;
				}
				else if (SlpUtils.IsExportImportByUniCode ())
				{
					uniEncoding = Encoding.Unicode;
				}
				else
				{
					uniEncoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
				}
                streamWriter = new StreamWriter(fileStream, uniEncoding);

                //Write Column Caption
                //
                if (m_ExportSettings.m_bColumnTitles && aDbFieldList != null)
                {
                    // bFirst suppresses the delimiter before the first title; line-by-line text
                    // fields receive the flag and the delimiter and write their own titles.
                    bool bFirst = true;
                    foreach(SlpDbFieldExtend dbField in aDbFieldList)
                    {
						if (dbField.m_nType == dbType.dbText 
							&& m_ExportSettings.IsLineByLine)
						{
							OutputLineByLineTitles(bFirst, m_sDelim, streamWriter);
						}
						else if (bFirst)
						{
							streamWriter.Write(dbField.m_sName);
						}
						else
						{
							streamWriter.Write(m_sDelim + dbField.m_sName);
						}
						bFirst = false;
                    }

                    streamWriter.WriteLine("");
                }
                
                //Export Keyboard
                //
                code = WriteKbdDataToFile(SchemeTable, SchemeTextTable, 
					aDbFieldList, streamWriter);
            }
            catch (Exception e)
            {
				// Any exception is reported as FileNotExist, whether it came from a missing table,
				// an empty field list, opening the file or writing.
				if (code == SlpErrCode.OK)
				{
					code = SlpErrCode.FileNotExist;
				}
                SlpClient.m_EventLog.LogException(e);
                m_sErrorMsg = e.Message;
            }
            finally
            {
                // The writer is closed before the stream so its buffered text is flushed into the
                // file; the null checks cover failures before either was created.
                if (streamWriter != null)
                {
                    streamWriter.Close();
                }
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }         

			if (code != SlpErrCode.OK)
			{
				strWrite = ResourceManage.GetString("LogTextExportError");
				strWrite = String.Format(strWrite, SlpUtils.GetErrorMessage(code));
				SlpClient.m_EventLog.LogMessage(strWrite);
				m_SlpClient.WriteServerLog(strWrite);
			}

			return code;
        }

        /// <summary>
        /// Get field list to export
        /// </summary>
        /// <param name="SchemeTable"></param>
        /// <param name="SchemeTextTable"></param>
        /// <param name="aDbFieldList"></param>
        private void IniExportFieldList(SlpDbTable SchemeTable, SlpDbTable SchemeTextTable, out ArrayList aDbFieldList)
        {
            // Copies field definitions from both tables into SlpDbFieldExtend entries that keep
            // the column index and source table, which WriteKbdDataToFile uses to choose the row
            // to read. Index 0 of SchemeTextTable is skipped in both modes. Example: Scheme fields
            // A, B and SchemeText fields KeyboardNo, K1, K2 give K1, K2, A, B in single-keyboard
            // mode and A, B, K1, K2 otherwise.
            aDbFieldList = new ArrayList();
            aDbFieldList.Clear();
			SlpDbFieldExtend dbFieldInfoTemp = null;
			int i = 0;
			if (m_ExportSettings.m_bIsSingleKeyboard)
			{
				//The first field is "KeyboardNo"
				i = 1;
                SlpDbField dbField = null;

                i = 1;
                for (; i < SchemeTextTable.m_aFields.Count; i++)
                {
                    dbField = (SlpDbField)SchemeTextTable.m_aFields[i];
					dbFieldInfoTemp = new SlpDbFieldExtend(dbField.m_sName, 
						                                   dbField.m_nType, 
						                                   dbField.m_nFieldId, 
						                                   dbField.m_nSize);
					dbFieldInfoTemp.m_nColumnIdx = dbField.m_nColumnIdx;
					dbFieldInfoTemp.m_nDataTableId = SlpDataTableId.SchemeText;
					aDbFieldList.Add(dbFieldInfoTemp);
                }
                // In single-keyboard mode the SchemeTable columns follow the SchemeTextTable
                // columns.
                foreach(SlpDbField dbField1 in SchemeTable.m_aFields)
                {
					dbFieldInfoTemp = new SlpDbFieldExtend(dbField1.m_sName, 
						                                   dbField1.m_nType, 
						                                   dbField1.m_nFieldId, 
						                                   dbField1.m_nSize);
					dbFieldInfoTemp.m_nColumnIdx = dbField1.m_nColumnIdx;
					dbFieldInfoTemp.m_nDataTableId = SlpDataTableId.Scheme;
					aDbFieldList.Add(dbFieldInfoTemp);
				}
			}
			else
			{
				//First to keyboardtable list
                foreach(SlpDbField dbField1 in SchemeTable.m_aFields)
                {
					dbFieldInfoTemp = new SlpDbFieldExtend(dbField1.m_sName, 
						                                   dbField1.m_nType, 
						                                   dbField1.m_nFieldId, 
						                                   dbField1.m_nSize);
					dbFieldInfoTemp.m_nColumnIdx = dbField1.m_nColumnIdx;
					dbFieldInfoTemp.m_nDataTableId = SlpDataTableId.Scheme;
					aDbFieldList.Add(dbFieldInfoTemp);
				}

				//Second to Keytable list
				//The first field is "KeyboardNo"
				SlpDbField dbField = null;
				for (i = 1, dbField = null; i < SchemeTextTable.m_aFields.Count; i++)
                {
                    dbField = (SlpDbField)SchemeTextTable.m_aFields[i];
					dbFieldInfoTemp = new SlpDbFieldExtend(dbField.m_sName, 
						                                   dbField.m_nType, 
						                                   dbField.m_nFieldId, 
						                                   dbField.m_nSize);
					dbFieldInfoTemp.m_nColumnIdx = dbField.m_nColumnIdx;
					dbFieldInfoTemp.m_nDataTableId = SlpDataTableId.SchemeText;
					aDbFieldList.Add(dbFieldInfoTemp);
				}
			}
		}
        
        private SlpErrCode WriteKbdDataToFile(SlpDbTable SchemeTable, 
											    SlpDbTable SchemeTextTable,
			                                    ArrayList  aDbFieldList, 
			                                    StreamWriter streamWriter)
        {
            // In both branches, a column gets a delimiter prefix unless it is the first one
            // written, and the value comes from the keyboard row or the key row according to the
            // field's source table. The result is the status of the last Get call, unless a
            // missing row or an unknown source table ends the method early with its own code.
            SlpErrCode code = SlpErrCode.OK;
            DataTable tableData = null;
            DataTable tableDataChild = null;
            object objValue = null;
            string  sWriteStr = "";
            string  sExpSymbol;
            bool    bFirst;
            string scale = "";
            int scaleId = 0;
			
			//Get Data
			//
            if (m_ExportSettings.m_bIsSingleKeyboard && m_ExportSettings.m_nKeyboardNo > 0)
            {
                code = SchemeTable.Get(m_ExportSettings.m_nKeyboardNo, out tableData);
            }
            else
            {
                code = SchemeTable.Get(out tableData);
            }
            if (tableData == null || tableData.Rows.Count <= 0)
            {
                return SlpErrCode.MissingRow;
            }
            foreach (DataRow rowKbd in tableData.Rows)
            {
                //Keyboard Id
				int nKeyboardId = Convert.ToInt32(rowKbd[0]);
				//
                if (m_ExportSettings.m_bIsSingleKeyboard 
					&& m_ExportSettings.m_nKeyboardNo > 0)
                {
                    // Here key rows are fetched by the configured keyboard number, and an empty
                    // result stops the export with MissingRow instead of skipping.
                    code = SchemeTextTable.Get((long)m_ExportSettings.m_nKeyboardNo, 
						out tableDataChild);
                    if (tableDataChild == null || tableDataChild.Rows.Count <= 0)
                    {
                        return SlpErrCode.MissingRow;
                    }
                    foreach (DataRow row in tableDataChild.Rows)
                    {
                        bFirst = true;

                        foreach(SlpDbFieldExtend dbField in aDbFieldList)
                        {
							// Fields with a negative column index are skipped here and leave
							// bFirst unchanged, so no cell is written for them.
							if (dbField.m_nColumnIdx >= 0)
							{
								if (bFirst)
								{
									sExpSymbol = "";
								}
								else
								{
									sExpSymbol = m_sDelim;
								}

								sWriteStr = "";
								// Example: with "," and an integer field 5 followed by a text
								// field "Meat", the second prefix becomes a comma plus an opening
								// quote and the line reads 5,"Meat".
								if (m_sDelim == ",")
								{
									if (dbField.m_nType == dbType.dbText 
										|| dbField.m_nType == dbType.dbText)
									{
										sExpSymbol += "\"";
										sWriteStr  += "\"";
									}
								}

								if (dbField.m_nDataTableId == SlpDataTableId.Scheme)
								{
									objValue = rowKbd.ItemArray[dbField.m_nColumnIdx];
								}
								else if (dbField.m_nDataTableId == SlpDataTableId.SchemeText)
								{
									objValue = row.ItemArray[dbField.m_nColumnIdx];
								}
								else
								{
									return SlpErrCode.InvalidParameter;
								}
								// Line-by-line text fields bypass the quote prefix and suffix; the
								// helper gets bFirst and the delimiter and places its own
								// separators.
								if (dbField.m_nType == dbType.dbText 
									&& m_ExportSettings.IsLineByLine)
								{
									OutputLineByLineValue(bFirst, m_sDelim, streamWriter, 
										(string)objValue);
								}
								else
								{
									streamWriter.Write(sExpSymbol + objValue.ToString() + sWriteStr);
								}
								bFirst = false;
							}
                        }
                        streamWriter.WriteLine("");
                    }
                }
                else
                {
                    // Keys are looked up by the keyboard id read from column 0 of the current
                    // keyboard row; a keyboard without keys writes no line.
                    code = SchemeTextTable.Get(nKeyboardId,
                        out tableDataChild);
					// A keyboard without keys writes no line; the next keyboard follows.
					if (tableDataChild == null || tableDataChild.Rows.Count <= 0)
					{
						continue;
					}

                    // Export URXs for demand generation
                    GetScaleInfo(nKeyboardId, ref scaleId, ref scale);

                    foreach (DataRow row in tableDataChild.Rows)
                    {
                        bFirst = true;
                        foreach(SlpDbFieldExtend dbField in aDbFieldList)
                        {
							// Unlike the single-keyboard branch, the prefix is computed for every
							// field, including those without a table column.
							if (bFirst)
							{
								sExpSymbol = "";
							}
							else
							{
								sExpSymbol = m_sDelim;
							}

							sWriteStr = "";
							if (m_sDelim == ",")
							{
								if (dbField.m_nType == dbType.dbText 
									|| dbField.m_nType == dbType.dbText)
								{
									sExpSymbol += "\"";
									sWriteStr  += "\"";
								}
							}

                            if (dbField.m_nColumnIdx >= 0)
							{
								if (dbField.m_nDataTableId == SlpDataTableId.Scheme)
								{
									objValue = rowKbd.ItemArray[dbField.m_nColumnIdx];
								}
								else if (dbField.m_nDataTableId == SlpDataTableId.SchemeText)
								{
									objValue = row.ItemArray[dbField.m_nColumnIdx];
								}
								else
								{
									return SlpErrCode.InvalidParameter;
								}

								if (dbField.m_nType == dbType.dbText 
									&& m_ExportSettings.IsLineByLine)
								{
									OutputLineByLineValue(bFirst, m_sDelim, streamWriter, 
										(string)objValue);
								}
								else
								{
									streamWriter.Write(sExpSymbol + objValue.ToString() + sWriteStr);
								}
								bFirst = false;
							}
                            else
                            {
                                // Columns with no table column are filled by name from the scale
                                // lookup; any other such field writes nothing, but bFirst is still
                                // cleared, so the next field keeps its delimiter.
                                if (dbField.m_sName == "ScaleId")
                                {
                                    streamWriter.Write(sExpSymbol + scaleId.ToString().Trim() + sWriteStr);
                                }
                                else if (dbField.m_sName == "Scale")
                                {
                                    streamWriter.Write(sExpSymbol + scale.Trim() + sWriteStr);
                                }
                                bFirst = false;
                            }
                        }
                        streamWriter.WriteLine("");
                    }
                }
            }

            return code;
        }


        /// <summary>
        /// Get scale data
        /// </summary>
        /// <param name="nKeyNo"></param>
        /// <param name="nScaleId"></param>
        /// <param name="sScaleName"></param>
        /// <returns></returns>
        private bool GetScaleInfo(int nKeyNo, ref int nScaleId, ref string sScaleName)
        {
            ArrayList aScaleDefs = null;

            // The outputs are reset first, so no match leaves 0 and "". The scale definitions are
            // scanned in order, and the first one bound to this keyboard wins and returns true.
            nScaleId = 0;
            sScaleName = "";

            aScaleDefs = SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs;
            foreach(SlpScaleDef scaleDef in aScaleDefs)
            {
                if (scaleDef.m_nKeyboardId == nKeyNo)
                {
                    nScaleId = scaleDef.m_nId;
                    sScaleName = scaleDef.m_sName;
                    return true;
                }
            }

            //No scale uses this keyboard
            return false;
        }
    }
}//namespace Teltavik.Slp.AppLogic
