/*
 * Writes the cassette-settings table to a delimited text file, joining each settings row with its
 * matching cassette rows. DoCassetteSettingExport checks support, fetches both tables, logs the
 * start, builds the combined column list with IniExportFieldList, opens the file in the configured
 * encoding, writes an optional title line, then passes the writer to WriteCassetteDataToFile.
 * Every column in the list carries its source table id, so the writer knows whether to read the
 * value from the settings row or the cassette row. Exceptions are turned into an error code plus
 * m_sErrorMsg, and the streams are closed in the finally block.
 */
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;

namespace Teltavik.Slp.AppLogic
{
	/// <summary>
	/// クラス　TextExportCassetteSetting
	/// </summary>
	public class TextExportCassetteSetting: TextExport
	{
		/// <summary>
		/// Holds the message of the last exception caught by DoCassetteSettingExport; it stays
		/// empty when no exception occurs.
		/// </summary>
		public string m_sErrorMsg = "";
		/// <summary>
		/// Separator placed between columns in both the title line and the data lines; only the
		/// value "," switches on double quoting of text fields.
		/// </summary>
		public string m_sDelim = "";
		public TextExportCassetteSetting(SlpClient slpClient, SlpSetupExport exportSettings)
			: base(slpClient, exportSettings)
		{
		}
		#region パブリック メソッド
		/// <summary>
		/// スケールのカセットセッティング情報をテキスト出力します
		/// </summary>
		public SlpErrCode DoCassetteSettingExport(ExportProgressShow progress)
		{
			SlpErrCode nErrCode = 0;
			string sLogMsg = "";
			FileStream fs = null;
			StreamWriter stFSW = null;

			ArrayList theFieldList = null;

			bool EOR = false;

			SlpDbTable CassetteSettingTable = null;
			SlpDbTable CassetteTable = null;

			// Support is checked for the table id configured in the export settings, before any
			// table is fetched or any file is created.
			if (!m_SlpClient.IsDataUpdateSupported((SlpDataTableId)m_ExportSettings.m_nExportData))
			{
				return SlpErrCode.OperationNotSupported;
			}
			try
			{
                CassetteSettingTable = m_SlpClient.GetTable(SlpDataTableId.CassetteSettings);
				if (CassetteSettingTable == null)
				{
					throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", m_ExportSettings.m_nExportData));
				}
				CassetteTable = m_SlpClient.GetTable(SlpDataTableId.Cassette);
				if (CassetteTable == null)
				{
					throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", m_ExportSettings.m_nExportData));
				}


				// The localized template receives the user name, the exported table's name and the
				// target file path as its three arguments.
				sLogMsg = ResourceManage.GetString("LogTextExport");
				sLogMsg = string.Format(sLogMsg, m_SlpClient.m_sUserName, SlpUtils.GetSlpDataTableName((SlpDataTableId)m_ExportSettings.m_nExportData), m_ExportSettings.m_sFilePath);
				SlpClient.m_EventLog.LogMessage(sLogMsg);
				m_SlpClient.WriteServerLog(sLogMsg);
				//エクスポート用フィールド一覧取得
				IniExportFieldList(CassetteSettingTable, CassetteTable, out theFieldList);

				// An empty column list is raised as an exception, which the catch block reports as
				// InternalSoftError.
				if (theFieldList.Count <= 0)
				{
					throw new Exception(string.Format("Initialization field list is failed {0}", theFieldList.Count));
				}

				//FileStreamオブジェクトの作成
				fs = new FileStream(m_ExportSettings.m_sFilePath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Write);
				Encoding encoding = null;
				// The encoding is chosen in order: UTF-8, then UTF-16 (Encoding.Unicode),
				// otherwise the encoding tied to the country version in the general settings.
				if (SlpUtils.IsExportImportByUTF8())
				{
					encoding = Encoding.UTF8;
				}
				else if (SlpUtils.IsExportImportByUniCode())
				{
					encoding = Encoding.Unicode;
				}
				else
				{
					encoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
				}
				//StreamWriterオブジェクトの作成
				stFSW = new StreamWriter(fs, encoding);

				if (this.m_ExportSettings.m_bColumnTitles)
				{
					if (theFieldList != null)
					{
						// EOR marks the first written column so it gets no leading separator; with
						// fields A (column 0), B (column -1) and C (column 2) and separator ";",
						// the title line is "A;C".
						EOR = true;
						//１行目にフィールド名を書き込む
						foreach (SlpDbField pField in theFieldList)
						{
							// Fieldアサインされてないものはスルー
							if (pField.m_nColumnIdx < 0)
								continue;
							// In line-by-line mode, text fields write their titles through
							// OutputLineByLineTitles instead of writing the field name directly.
							if ((pField.m_nType == dbType.dbText) && (this.m_ExportSettings.IsLineByLine))
							{
								this.OutputLineByLineTitles(EOR, this.m_sDelim, stFSW);
							}
							else
							{
								if (EOR)
								{
									stFSW.Write(pField.m_sName);
								}
								else
								{
									stFSW.Write(m_sDelim + pField.m_sName);
								}
							}
							EOR = false;
						}
						stFSW.WriteLine("");
					}
				}

				// If this call throws, nErrCode keeps its earlier value, and the catch block
				// decides the reported code.
				nErrCode = this.WriteCassetteDataToFile(CassetteSettingTable, CassetteTable, theFieldList, stFSW);
			}
			catch (Exception e)
			{
				// Only a code that is still OK is replaced, so an exception always ends with a
				// non-OK result.
				if (nErrCode == SlpErrCode.OK)
				{
					nErrCode = SlpErrCode.InternalSoftError;
				}

				SlpClient.m_EventLog.LogException(e);
				m_sErrorMsg = e.Message;
			}
			finally
			{
				// The writer is closed first so its buffered text is flushed into the FileStream
				// before that stream is closed.
				if (stFSW != null)
					stFSW.Close();
				if (fs != null)
					fs.Close();
			}

			// A failure is logged to both the event log and the server log, using the localized
			// text for the error code.
			if (nErrCode != SlpErrCode.OK)
			{
				sLogMsg = ResourceManage.GetString("LogTextExportError");
				sLogMsg = string.Format(sLogMsg, SlpUtils.GetErrorMessage(nErrCode));
				SlpClient.m_EventLog.LogMessage(sLogMsg);
				m_SlpClient.WriteServerLog(sLogMsg);
			}
			return nErrCode;
		}
		#endregion

		#region プライベート メソッド
		/// <summary>
		/// Builds the ordered column list: all cassette-settings fields in table order, then the
		/// cassette fields except GroupNo. Each entry copies name, type, id, size and m_nColumnIdx,
		/// and is tagged with its source table id; a negative m_nColumnIdx marks a column that the
		/// title and data loops skip.
		/// </summary>
		private void IniExportFieldList(SlpDbTable _CassetteSettingTable, SlpDbTable _CassetteTable, out ArrayList _FieldList)
		{
			//変数初期化
			_FieldList = new ArrayList();
			_FieldList.Clear();

			SlpDbFieldExtend pField = null;
			SlpDbField pDbField = null;

			for (int nIdx = 0; nIdx < _CassetteSettingTable.m_aFields.Count; nIdx++)
			{
				pDbField = (SlpDbField)_CassetteSettingTable.m_aFields[nIdx];

				// append field informattion
				pField = new SlpDbFieldExtend(pDbField.m_sName, pDbField.m_nType, pDbField.m_nFieldId, pDbField.m_nSize);
				pField.m_nColumnIdx = pDbField.m_nColumnIdx;
                pField.m_nDataTableId = SlpDataTableId.CassetteSettings;

				_FieldList.Add(pField);
			}

			// The cassette part of the list leaves out the field named GroupNo, so that field
			// appears neither in the title line nor in the data lines.
			foreach (SlpDbField item in _CassetteTable.m_aFields)
			{
				if (item.m_sName != "GroupNo")
				{
					pField = new SlpDbFieldExtend(item.m_sName, item.m_nType, item.m_nFieldId, item.m_nSize);
					pField.m_nColumnIdx = item.m_nColumnIdx;
                    pField.m_nDataTableId = SlpDataTableId.Cassette;
					_FieldList.Add(pField);
				}
			}
		}

		/// <summary>
		/// スケールのカセットセッティング情報をテキストファイルに吐き出します
		/// </summary>
		private SlpErrCode WriteCassetteDataToFile(SlpDbTable _CassetteSettingTable, SlpDbTable _CassetteTable, ArrayList _FieldList, StreamWriter streamWriter)
		{
			// Writes one line per cassette row found for each settings row, or a single line when
			// none is found. The column order, skipping and quoting follow the same list that
			// produced the title line, so every data line lines up with the titles.
			SlpErrCode nErrCode = SlpErrCode.OK;
			DataTable pCassetteSettingTable = null;
			DataTable pCassetteTable = null;
			object objValue;
			bool EOR = false;

			// If reading the settings table fails, its code is returned before any data line is
			// written.
			nErrCode = _CassetteSettingTable.Get(out pCassetteSettingTable);

			if (nErrCode != SlpErrCode.OK)
				return nErrCode;

			foreach (System.Data.DataRow r in pCassetteSettingTable.Rows)
			{
				// The first column of the settings row is the key: it is parsed as Int32 through
				// its string form and widened to long for the cassette lookup. A non-numeric value
				// throws, and the caller reports it as InternalSoftError.
				int keydata = System.Convert.ToInt32(r.ItemArray[0].ToString());
				string keyclass = _CassetteSettingTable.GetStringValue(pCassetteSettingTable.Rows[0], 1);
				nErrCode = _CassetteTable.Get(Convert.ToInt64(keydata), out pCassetteTable);

				if (nErrCode != SlpErrCode.OK)
				{
					// A failed cassette lookup aborts the export by exception, and lines already
					// written remain in the file.
					throw new Exception();
				}
				// Each cassette row produces its own line that repeats the settings values; for
				// example, a key with three cassette rows yields three lines.
				if (pCassetteTable.Rows.Count > 0)
				{
					//スケールにあるとき、インクルードしてもらう
					foreach (System.Data.DataRow dr in pCassetteTable.Rows)
					{
						EOR = true;
						string sSeparator = string.Empty;

						foreach (SlpDbFieldExtend field in _FieldList)
						{
							// Fieldアサインされてないものはスルー
							if (field.m_nColumnIdx >= 0)
							{
								if (EOR)
								{
									sSeparator = string.Empty;
								}
								else
								{
									sSeparator = m_sDelim;
								}

								string sAfter = "";

								// Text fields are quoted only when the separator is a comma: a
								// text value ABC in a later column is written as ,"ABC".
								if (this.m_sDelim == ",")
								{
									if (field.m_nType == dbType.dbText || field.m_nType == dbType.dbText)
									{
										sSeparator = sSeparator + "\"";
										sAfter = "\"";
									}
								}

								// The source table tag chooses the row, and m_nColumnIdx indexes
								// into that row's ItemArray.
								if (field.m_nDataTableId == SlpDataTableId.CassetteSettings)
								{
									objValue = r.ItemArray[field.m_nColumnIdx];
								}
								else if (field.m_nDataTableId == SlpDataTableId.Cassette)
								{
									objValue = dr.ItemArray[field.m_nColumnIdx];
								}
								else
								{
									// IniExportFieldList tags entries only as CassetteSettings or
									// Cassette, so this branch is not reached with that list.
									return SlpErrCode.DbOpenError;
								}

								// Line-by-line text values are handed to OutputLineByLineValue
								// with the first-column flag, bypassing the separator and quoting
								// built above.
								if ((field.m_nType == dbType.dbText) && (this.m_ExportSettings.IsLineByLine))
								{
									this.OutputLineByLineValue(EOR, this.m_sDelim, streamWriter, (string)objValue);
								}
								else
								{
									streamWriter.Write(sSeparator + objValue.ToString() + sAfter);
								}

								EOR = false;
							}
						}
						streamWriter.WriteLine("");
					}
				}
				else
				{
					// Without cassette rows, the settings row is still written once, so no
					// settings row is dropped from the file.
					EOR = true;
					string sSeparator = string.Empty;
					//スケールにないときは、カセットセッティングのデータのみを表示して、ほかは空白
					foreach (SlpDbFieldExtend field in _FieldList)
					{
						// Fieldアサインされてないものはスルー
						if (field.m_nColumnIdx >= 0)
						{
							if (EOR)
							{
								sSeparator = string.Empty;
							}
							else
							{
								sSeparator = m_sDelim;
							}

							string sAfter = "";

							if (this.m_sDelim == ",")
							{
								if (field.m_nType == dbType.dbText || field.m_nType == dbType.dbText)
								{
									sSeparator = sSeparator + "\"";
									sAfter = "\"";
								}
							}

							if (field.m_nDataTableId == SlpDataTableId.CassetteSettings)
							{
								objValue = r.ItemArray[field.m_nColumnIdx];
							}
							else if (field.m_nDataTableId == SlpDataTableId.Cassette)
							{
								// Cassette columns are written as empty strings but still get
								// their separator, and their quotes under a comma separator, so
								// the column count matches the title line.
								objValue = "";
							}
							else
							{
								return SlpErrCode.DbOpenError;
							}

							if ((field.m_nType == dbType.dbText) && (this.m_ExportSettings.IsLineByLine))
							{
								this.OutputLineByLineValue(EOR, this.m_sDelim, streamWriter, (string)objValue);
							}
							else
							{
								streamWriter.Write(sSeparator + objValue.ToString() + sAfter);
							}

							EOR = false;
						}
					}

					streamWriter.WriteLine("");
				}
			}
			return nErrCode;
		}

		#endregion
	}
}
