/*
 * Imports a text file or in-memory stream whose columns belong to several related database tables,
 * submits the parsed rows table by table, and can send the main table's changes to the scales.
 * DoImportMultiTable chooses the target table and the encoding and opens the reader. It then calls
 * InitImportOpMulti, which resolves the tables and lets DefineImportFieldsMulti fill m_aImpFields
 * from a header line, from configured field ids, or from every field that is not a relation field.
 * ReadImportLines then reads the data rows from the same reader, so any header line must already
 * have been consumed. PostProcessImportMulti splits the rows per table before SubmitRecordUpdates
 * applies them. Error details pass between these steps through m_sErrorMsg, m_nErrorLineNo and
 * m_sErrorLine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;
using System.IO.Ports;
using Teltavik.Slp.SlpApp;

namespace Teltavik.Slp.AppLogic
{
	#region TextImport

	public partial class TextImport
	{
		/// <summary>
		/// Returns OK or the first failing error code; exceptions inside the try become
		/// InternalSoftError unless a code was already set. nReqId stays -1 unless the data is sent
		/// to the scales. The out record lists are set by each SubmitRecordUpdates call, so they
		/// end up holding the output of the last table submitted.
		/// </summary>
		protected SlpErrCode DoImportMultiTable(Dictionary<SlpDataTableId, List<int>> nTableToKeysDict, SlpTableRelation relation, ImportProgressShow progress, out int nReqId, out ArrayList aModifiedRecords, out ArrayList aDeletedRecords)
		{
			aModifiedRecords = null;
			aDeletedRecords = null;
			SlpErrCode nErrCode = SlpErrCode.OK;
			string sLogEntry;
			FileStream fileStream = null;
			StreamReader streamReader = null;
			nReqId = -1;
			// Values below 500 are cast straight to a table id, and 501 and 502 both mean the
			// items table; 500 itself or anything above 502 throws. This throw is outside the try,
			// so it reaches the caller.
			if (m_ImportSettings.m_nImportData < 500)
			{
				m_nImportData = (SlpDataTableId)m_ImportSettings.m_nImportData;
			}
			else if (m_ImportSettings.m_nImportData > 500 && m_ImportSettings.m_nImportData <= 502)
			{
				m_nImportData = SlpDataTableId.SLP_TBLID_ITEMS;
			}
			else
			{
				throw new Exception(string.Format("Invalid import data type : {0}", m_ImportSettings.m_nImportData));
			}

			// Check is allowed to modify import data(not allowed for sold out by in-store scale)
			if (m_SlpClient.IsDataUpdateSupported(m_nImportData) == false)
			{
				// Returns before any stream is opened, so the finally block has nothing to close.
				return SlpErrCode.OperationNotAllowed;
			}

			try
			{
				// get encoding
				Encoding fileEncoding = null;
				// Precedence is the UTF-8 setting, then the Unicode (UTF-16) setting, then the
				// customer-code rule for items, and finally the country version's encoding.
				if (SlpUtils.IsExportImportByUTF8() == true)
				{
					fileEncoding = Encoding.UTF8;
				}
				else if (SlpUtils.IsExportImportByUniCode() == true)
				{
					fileEncoding = Encoding.Unicode;
				}
				else if (theApp.theSetup.m_GeneralSettings.m_sCustomerCode == "THDNQ" && m_nImportData == SlpDataTableId.SLP_TBLID_ITEMS)
				{
					fileEncoding = Encoding.UTF8;
				}
				else
				{
					fileEncoding = SlpDescTextUtils.GetEncoding(theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
				}

				TextImportException inportException;

				// An in-memory stream takes priority over the file path, and the backup and
				// temp-copy steps are skipped for it.
				if (m_MemoryStream != null)
				{
					streamReader = new StreamReader(m_MemoryStream, fileEncoding);
				}
				else
				{
					// file must exist
					if (File.Exists(m_ImportSettings.m_sFilePath) == false)
					{
						// The code is set before the throw so that the outer catch keeps
						// FileNotExist instead of replacing it with InternalSoftError.
						nErrCode = SlpErrCode.FileNotExist;
						throw new Exception(SlpUtils.GetErrorMessage(nErrCode));
					}

					string sImportfilePath = m_ImportSettings.m_sFilePath;
					if (m_ImportSettings.m_bIsBackupFile)
					{
						string backupfolderPath = String.Empty;
						// The lite version keeps backups next to the executable; other versions
						// use the configured backup directory.
						if (theApp.m_bIsLiteVersion)
						{
							backupfolderPath = Path.GetDirectoryName(Application.ExecutablePath) + "\\" + "Backup" + "\\" + "ImportedFile";
						}
						else
						{
							backupfolderPath = theApp.theSetup.m_GeneralSettings.m_sBackupDir + Path.DirectorySeparatorChar + "ImportedFile";
						}

						if (!Directory.Exists(backupfolderPath))
						{
							Directory.CreateDirectory(backupfolderPath);
						}

						// A timestamp is inserted before the extension, so items.csv becomes
						// items_<yyyyMMddHHmmss>.csv. A copy made within the same second
						// overwrites the earlier one because overwrite is true.
						String destFile = String.Format("{0}_{1}{2}",Path.GetFileNameWithoutExtension(sImportfilePath) ,DateTime.Now.ToString("yyyyMMddHHmmss") ,Path.GetExtension(sImportfilePath));
						String backupPath = Path.Combine(backupfolderPath, destFile);
						SlpClient.m_EventLog.LogMessage(string.Format("Back up the import file. ({0})", backupPath));
						File.Copy(sImportfilePath, backupPath, true);
					}

					#region "1.3.31.8- Add to send file work temp file option"
					if (m_ImportSettings.m_bIsMoveFile)
					{
						// Uses the drive letter of the system directory plus \Temp. The import
						// then reads the copy, so the source file is not held open; a same-named
						// file already in Temp is overwritten.
						string WorkTempDir = (Environment.SystemDirectory).Substring(0, 1) + ":\\Temp";
						if (!Directory.Exists(WorkTempDir))
						{
							Directory.CreateDirectory(WorkTempDir);
						}
						WorkTempDir = WorkTempDir + "\\" + Path.GetFileName(sImportfilePath);
						File.Copy(sImportfilePath, WorkTempDir, true);
						sImportfilePath = WorkTempDir;
					}
					#endregion
					// FileShare.Read lets other processes read the file but not write to it while
					// the import runs.
					fileStream = new FileStream(sImportfilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
					streamReader = new StreamReader(fileStream, fileEncoding);
				}
				// When column titles are enabled, the header line is consumed here, and
				// ReadImportLines continues from the first data line.
				nErrCode = InitImportOpMulti(streamReader, nTableToKeysDict, relation, out inportException);

				if (inportException != null)
				{
					// Throw the exception from inside InitImportOp up to the outer catch since that is where the logging occurs.
					throw inportException;
				}

				if (nErrCode == SlpErrCode.OK)
				{
					ArrayList aOpFields = new ArrayList();
					ArrayList aOpValues = null;
					ArrayList aOpLinks = null;
					ArrayList aLinesNo = new ArrayList();
					// Resets the error position so that the error log at the end reports only this
					// run's failing line.
					m_nErrorLineNo = 0;
					m_sErrorLine = string.Empty;

					try
					{
						// Execute the read line by line
						nErrCode = ReadImportLines(streamReader, ref aOpFields, ref aOpValues, ref aOpLinks, ref aLinesNo, out inportException);

						if (inportException != null)
						{
							// Throw the exception from inside ReadImportLines up to the outer catch since that is where the logging occurs.
							throw inportException;
						}
					}
					catch (TextImportException exTextImport)
					{
						// The message is set before rethrowing; the outer catch keeps it because
						// it only fills m_sErrorMsg when that is empty.
						m_sErrorMsg = ResourceManage.GetString(@"The import data does not comply with the file layout standards. Import aborted.");
						m_nErrorLineNo = exTextImport.CurrentLineNo;
						m_sErrorLine = exTextImport.CurrentLine;
						throw;
					}
					catch (Exception)                         // unhandled catchall
					{
						m_sErrorMsg = ResourceManage.GetString(@"The import data does not comply with the file layout standards. Import aborted.");
						throw;
					}

					// Copy the import data and split it by table ID ...
					Dictionary<SlpDataTableId, ArrayList> dictTableFields = null;
					Dictionary<SlpDataTableId, ArrayList> dictTableValues = null;
					Dictionary<SlpDataTableId, ArrayList> dictTableScrLinks = null;

					if (nErrCode == SlpErrCode.OK)
					{
						nErrCode = PostProcessImportMulti(aOpFields, aLinesNo, nTableToKeysDict, relation, out dictTableFields, out dictTableValues, out dictTableScrLinks);
					}
					if (nErrCode == SlpErrCode.OK)
					{
						// temporary for itemno -> single key ; version 1.0.7.5
						if (dictTableFields.ContainsKey(SlpDataTableId.SLP_TBLID_ITEMCODE_EXTENSIONS) && (DataOpType)aLinesNo[0] == DataOpType.Add)
						{
							// Generates key 16 for the scale-link rows, counting from 1 and
							// restarting at 1 whenever a row's first value differs from the
							// previous row's. For example, first values 5, 5, 7 receive keys 1, 2,
							// 1.
							long nKeys = 1;

							if (dictTableValues[SlpDataTableId.SLP_TBLID_SCALE_LINKS].Count != 0)
							{
								// The value count of the first link row is the position where the
								// new column's value will sit.
								int index = ((ArrayList)dictTableValues[SlpDataTableId.SLP_TBLID_SCALE_LINKS][0]).Count;

								if ((dictTableFields[SlpDataTableId.SLP_TBLID_SCALE_LINKS].Contains(16) == false))
								{
									dictTableFields[SlpDataTableId.SLP_TBLID_SCALE_LINKS].Add(16);

									for (int nIdx = 0; nIdx < dictTableValues[SlpDataTableId.SLP_TBLID_SCALE_LINKS].Count; nIdx++)
									{
										if ((nKeys >= 2) && (nIdx >= 1) && ((int)((ArrayList)((ArrayList)dictTableValues[SlpDataTableId.SLP_TBLID_SCALE_LINKS][nIdx]))[0] != (int)((ArrayList)((ArrayList)dictTableValues[SlpDataTableId.SLP_TBLID_SCALE_LINKS][nIdx - 1]))[0]))
										{
											nKeys = 1;
										}

										((ArrayList)dictTableValues[SlpDataTableId.SLP_TBLID_SCALE_LINKS][nIdx]).Add(16);
										((ArrayList)dictTableValues[SlpDataTableId.SLP_TBLID_SCALE_LINKS][nIdx])[index] = nKeys;
										nKeys++;
									}
								}
								else
								{
									// When field 16 was imported, only rows whose last value is 0
									// get a generated key. Skipped rows do not advance the
									// counter: last values 0, 3, 0 with the same first value yield
									// 1, 3, 2.
									for (int nIdx = 0; nIdx < dictTableValues[SlpDataTableId.SLP_TBLID_SCALE_LINKS].Count; nIdx++)
									{
										if ((int)((ArrayList)dictTableValues[SlpDataTableId.SLP_TBLID_SCALE_LINKS][nIdx])[index - 1] == 0)
										{
											if ((nKeys >= 2) && (nIdx >= 1) && ((int)((ArrayList)((ArrayList)dictTableValues[SlpDataTableId.SLP_TBLID_SCALE_LINKS][nIdx]))[0] != (int)((ArrayList)((ArrayList)dictTableValues[SlpDataTableId.SLP_TBLID_SCALE_LINKS][nIdx - 1]))[0]))
											{
												nKeys = 1;
											}

											((ArrayList)dictTableValues[SlpDataTableId.SLP_TBLID_SCALE_LINKS][nIdx])[index - 1] = nKeys;
											nKeys++;
										}
									}
								}
							}

							// For each extension row, this deletes the stored extension record
							// keyed by the row's first value and every scale-link record that has
							// the same value. It then deletes that key on the scale.
							for (int nExtIdx = 0; nExtIdx < dictTableValues[SlpDataTableId.SLP_TBLID_ITEMCODE_EXTENSIONS].Count; nExtIdx++)
							{
								SlpDbTable tblJun = m_SlpClient.GetTable(SlpDataTableId.SLP_TBLID_ITEMCODE_EXTENSIONS);
								SlpDbTable tblLink = m_SlpClient.GetTable(SlpDataTableId.SLP_TBLID_SCALE_LINKS);
								DataTable dtLink = null;
								// The link table is fetched again on each pass, so rows removed in
								// earlier passes are re-read from the table.
								tblLink.Get(out dtLink);

								tblJun.Delete((long)(int)((ArrayList)dictTableValues[SlpDataTableId.SLP_TBLID_ITEMCODE_EXTENSIONS][nExtIdx])[0], (long)(int)((ArrayList)dictTableValues[SlpDataTableId.SLP_TBLID_ITEMCODE_EXTENSIONS][nExtIdx])[0]);
								string sName = ((SlpDbField)(m_SlpClient.GetTable(SlpDataTableId.SLP_TBLID_ITEMCODE_EXTENSIONS).m_aFields[0])).m_sName;

								// Builds a filter expression such as "<field> = 42" from the name
								// of the extension table's first field and the row's key.
								string sFind = string.Format("{0} = {1}", sName, ((ArrayList)dictTableValues[SlpDataTableId.SLP_TBLID_ITEMCODE_EXTENSIONS][nExtIdx])[0]);

								// Copies the selected rows into a new list, so removing rows from
								// dtLink.Rows inside the loop does not disturb the enumeration.
								foreach (DataRow drLink in new ArrayList(dtLink.Select(sFind)))
								{
									long nKey2 = tblLink.GetNumericValue(drLink, 1);
									List<long> aList = new List<long>();
									aList.Add((long)(int)((ArrayList)dictTableValues[SlpDataTableId.SLP_TBLID_ITEMCODE_EXTENSIONS][nExtIdx])[0]);
									aList.Add(nKey2);

									m_SlpClient.LogDeletion(tblLink, new ArrayList(aList));

									// Each deletion is logged before it is attempted; the second
									// key comes from column 1 of the stored link row.
									SlpErrCode nErrar = tblLink.Delete((long)(int)((ArrayList)dictTableValues[SlpDataTableId.SLP_TBLID_ITEMCODE_EXTENSIONS][nExtIdx])[0], nKey2, "ItemNo");

									if (nErrar != SlpErrCode.OK)
									{
										try
										{
											switch (nErrar)
											{
												// Connection-type failures show a message, shut the
												// client down and exit the application; any other
												// failure only shows its message.
												case SlpErrCode.ServerNotRunning:
												case SlpErrCode.ScaleConnectError: // falling through...
												case SlpErrCode.ServerConnectError:
												case SlpErrCode.BadFileVersion:
													MessageBox.Show(ResourceManage.GetString("MsgServerConnectError"), theApp.sSoftName);

													if (m_SlpClient != null)
													{
														m_SlpClient.Shutdown();
													}

													Application.Exit();
													break;
												default:
													MessageBox.Show(SlpUtils.GetErrorMessage(nErrar), theApp.sSoftName);
													break;
											}
										}
										catch (Exception exDelete)
										{
											SlpClient.m_EventLog.LogException(exDelete);
										}
										// Skips removing the row from dtLink, so a link that
										// failed to delete stays in the in-memory copy.
										continue;
									}
									else
									{
										dtLink.Rows.Remove(drLink);
									}
								}

								// Runs whether or not the link deletions succeeded.
								m_SlpClient.DeleteOnScale((SlpDataTableId)tblJun.m_nTableIdx, (long)(int)((ArrayList)dictTableValues[SlpDataTableId.SLP_TBLID_ITEMCODE_EXTENSIONS][nExtIdx])[0]);
							}
						}

						SlpDataTableId nImportTableData = m_nImportData; // only this table send to scale

						ArrayList aModifiedForScale = null;
						ArrayList aDeletedForScale = null;

						// Tables are submitted in dictionary order, and the loop stops at the
						// first failure.
						foreach (SlpDataTableId nTableId in nTableToKeysDict.Keys)
						{
							nErrCode = m_SlpClient.SubmitRecordUpdates(nTableId, dictTableFields[nTableId], dictTableValues[nTableId], aOpValues, aOpLinks,
								dictTableScrLinks[nTableId], progress, out aModifiedRecords, out aDeletedRecords);

							if (nErrCode != SlpErrCode.OK)
								break;

							// save import table data separately (send to scale)
							if (nImportTableData == nTableId)
							{
								aModifiedForScale = new ArrayList(aModifiedRecords);
								aDeletedForScale = new ArrayList(aDeletedRecords);
							}
						}

						if (nErrCode == SlpErrCode.OK)
						{
							// download data on scale
							if (m_ImportSettings.m_bSendToScales == true)
							{
								nErrCode = SendToScales(aModifiedForScale, aDeletedForScale, out nReqId);
							}
						}

						if (nErrCode == SlpErrCode.OK)
						{
							sLogEntry = ResourceManage.GetString("LogTextImportDone");
							// The counts come from the last table submitted, not from a total
							// across tables.
							sLogEntry = String.Format(sLogEntry, aModifiedRecords.Count, aDeletedRecords.Count);
							SlpClient.m_EventLog.LogMessage(sLogEntry);
						}
					}
				}
			}
			catch (Exception exTextImport)
			{
				// A specific code set before the throw, such as FileNotExist, is preserved.
				if (nErrCode == SlpErrCode.OK)
				{
					nErrCode = SlpErrCode.InternalSoftError;
				}

				SlpClient.m_EventLog.LogException(exTextImport);

				if (string.IsNullOrEmpty(m_sErrorMsg)) // if not already set by sub-function
				{
					m_sErrorMsg = exTextImport.Message;
				}
			}
			finally
			{
				// All three streams are closed on every path, including the in-memory stream
				// supplied by the caller.
				if (streamReader != null)
				{
					streamReader.Close();
				}

				if (fileStream != null)
				{
					fileStream.Close();
				}

				if (m_MemoryStream != null)
				{
					m_MemoryStream.Close();
				}
			}

			if (nErrCode != SlpErrCode.OK)
			{
				sLogEntry = ResourceManage.GetString("LogTextImportError");
				sLogEntry = String.Format(sLogEntry, SlpUtils.GetErrorMessage(nErrCode));
				SlpClient.m_EventLog.LogError(sLogEntry);

				// The failing line is logged only when the row parser recorded a line number or
				// line text.
				if (!string.IsNullOrEmpty(m_sErrorLine) || m_nErrorLineNo > 0)
				{
					SlpClient.m_EventLog.LogError($"Error Line: {m_nErrorLineNo}: {m_sErrorLine}");
				}
			}

			return nErrCode;
		}

		/// <summary>
		/// Resolves every requested table and then fixes the column layout, consuming the header
		/// line if there is one. Layout and field-check failures are returned through e so that the
		/// caller rethrows them into its logging catch; a missing table throws directly instead. On
		/// success it logs the user, table, file path and reader encoding.
		/// </summary>
		private SlpErrCode InitImportOpMulti(StreamReader streamReader, Dictionary<SlpDataTableId, List<int>> nTableToKeysDict, SlpTableRelation relation, out TextImportException e)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;

			e = null;

			string sLogMsg;

			Dictionary<SlpDataTableId, SlpDbTable> slpTableDict = new Dictionary<SlpDataTableId, SlpDbTable>();
			foreach (SlpDataTableId nTableId in nTableToKeysDict.Keys)
			{
				SlpDbTable tbl = m_SlpClient.GetTable(nTableId);

				if (tbl == null)
				{
					throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", (int)nTableId));
				}

				slpTableDict.Add(nTableId, tbl);
			}

			// try to identify the layout of the file
			nErrCode = DefineImportFieldsMulti(streamReader, slpTableDict, relation);

			if (nErrCode != SlpErrCode.OK)
			{
				e = new TextImportException(string.Format("Error determining text import data fields: {0}", SlpUtils.GetErrorMessage(nErrCode)));
				return nErrCode;
			}

			// check we've found all required fields
			nErrCode = CheckImportFields(out sLogMsg);

			if (nErrCode != SlpErrCode.OK)
			{
				e = new TextImportException(sLogMsg);
				return nErrCode;
			}

			sLogMsg = ResourceManage.GetString("LogTextImport");
			sLogMsg = String.Format(sLogMsg, m_SlpClient.m_sUserName, SlpUtils.GetSlpDataTableName(m_nImportData), m_ImportSettings.m_sFilePath);
			SlpClient.m_EventLog.LogMessage(sLogMsg);
			sLogMsg = string.Format("  Read file encoding Info: [CodePage] = {0}, [WebName] = {1}, [EncodingName] = {2}",
					streamReader.CurrentEncoding.CodePage, streamReader.CurrentEncoding.WebName,
					streamReader.CurrentEncoding.EncodingName);
			SlpClient.m_EventLog.LogMessage(sLogMsg);
			return nErrCode;
		}

		/// <summary>
		/// Builds m_aImpFields, one entry per file column and in column order, using one of three
		/// modes. An empty file with column titles enabled returns OK with no fields.
		/// </summary>
		private SlpErrCode DefineImportFieldsMulti(StreamReader streamReader, Dictionary<SlpDataTableId, SlpDbTable> slpTableDict, SlpTableRelation relation)
		{
			m_aImpFields = new ArrayList();

			if (m_ImportSettings.m_bColumnTitles)
			{
				string sHeaders = streamReader.ReadLine();  // read heading line

				if (sHeaders == null)                        // end-of-file, can't find anything to match
				{
					return SlpErrCode.OK;
				}

				char[] aChars = sHeaders.ToCharArray();
				ArrayList aStarts;
				ArrayList aLengths;

				// parse the header line to get words (fields)
				if (!ParseLine(aChars, out aStarts, out aLengths))
				{
					return SlpErrCode.TextFormatError;
				}

				for (int nHeadingIndex = 0; nHeadingIndex < aStarts.Count; nHeadingIndex++)
				{
					// grab a new header string
					string sHeading = new string(aChars, (int)aStarts[nHeadingIndex], (int)aLengths[nHeadingIndex]);

					// loop over columns to find a match
					ImportField impField = null;
					// The first table in dictionary order that has a matching field wins, even
					// when a later table has one too.
					foreach (KeyValuePair<SlpDataTableId, SlpDbTable> kvp in slpTableDict)
					{
						foreach (SlpDbField checkdbField in kvp.Value.m_aFields)
						{
							if (SlpUtils.IsMatchingField(checkdbField, sHeading, kvp.Key) == true)
							{
								impField = new ImportField();
								impField.m_DbField = checkdbField;
								impField.m_SlpField = GetSlpFieldDef(checkdbField.m_nFieldId);
								impField.m_Table = kvp.Value;
								break;
							}
						}

						if (impField != null)
						{
							break;
						}
					}
					// An unmatched heading still adds a null entry, so later columns keep their
					// positions.
					m_aImpFields.Add(impField);
				}
			}
			else if (m_ImportSettings.m_aFieldIds != null && ((ArrayList)m_ImportSettings.m_aFieldIds).Count > 0)
			{
				foreach (int nFieldId in (ArrayList)m_ImportSettings.m_aFieldIds)
				{
					ImportField impField = null;

					// Configured ids are numbered across all tables: each table's field ids are
					// offset by the combined FieldCnt of the tables before it. If the first table
					// has 10 fields, field 3 of the second table is id 13.
					int nFieldIndex = 0;
					foreach (KeyValuePair<SlpDataTableId, SlpDbTable> kvp in slpTableDict)
					{
						foreach (SlpDbField checkdbField in kvp.Value.m_aFields)
						{
							int nSlpId = nFieldIndex + checkdbField.m_nFieldId;

							if (nFieldId == nSlpId)
							{
								impField = new ImportField();
								impField.m_DbField = checkdbField;
								impField.m_SlpField = GetSlpFieldDef(checkdbField.m_nFieldId);
								impField.m_Table = kvp.Value;
								break;
							}
						}

						if (impField != null)
						{
							break;
						}

						// The offset grows only after a whole table has been searched without a
						// match.
						nFieldIndex += kvp.Value.FieldCnt;
					}

					m_aImpFields.Add(impField);
				}
			}
			else
			{
				// get database file fields
				foreach (KeyValuePair<SlpDataTableId, SlpDbTable> kvp in slpTableDict)
				{
					foreach (SlpDbField dbField in kvp.Value.m_aFields)
					{
						// Without titles or configured ids, the layout is every field of every
						// table in order, except the fields the relation marks as links between
						// tables.
						if (relation.HasRelation((int)kvp.Key, dbField.m_nFieldId) != true)
						{
							ImportField impField = new ImportField();
							impField.m_DbField = dbField;
							impField.m_SlpField = GetSlpFieldDef(dbField.m_nFieldId);
							impField.m_Table = kvp.Value;
							m_aImpFields.Add(impField);
						}
					}
				}
			}

			return SlpErrCode.OK;
		}

	}
	#endregion // CTextImport

}
