/*
 * Imports a comma-separated text file of PLU records into the PLU table, then asks the configured
 * scales to pick up or drop the changed records. DoImport copies the chosen file to a temp file.
 * It maps the header columns to PLU table fields (DefineImportFields, CheckImportFields,
 * InitImportOp). It then parses each data line into a value list plus an Add/Update/Delete
 * operation (ReadImportLines, GetStringValue, AddToRecordValues). The value lists go to
 * SlpClient.SubmitRecordUpdates. The keys that call reports as modified or deleted become per-key
 * commands for non-ES-A scales and grouped commands for ES-A scales. The header pass must run
 * first, because it fills the column map and the PLU-number, department and label indexes that
 * every later line relies on.
 */
#region using

using System;
using System.Collections;
using System.IO;
using System.Text;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;

#endregion using

namespace Teltavik.Slp.AppLogic
{
	public class HostImpCaldaTix
	{
		#region FIELDS

		#region PUBLIC

        /// <summary>
        /// Message for the caller after a failure; DoImport sets it from the caught exception's
        /// text.
        /// </summary>
        public string m_sErrorMsg = "";
		/// <summary>
		/// Client session used for the permission check, table definitions, record submission,
		/// scale requests and all logging; it must be set before DoImport.
		/// </summary>
		public SlpClient m_SlpClient;
        /// <summary>
        /// Import options such as file path, title row, text format and default operation. DoImport
        /// returns InternalSoftError while this is null, and DefineImportFields rewrites its
        /// description format from the header titles.
        /// </summary>
        public SlpSetupImport m_ImportSettings;
		/// <summary>
		/// When a line fails to parse, its text and counted line number are kept here; DoImport
		/// resets both to empty and 0 before reading.
		/// </summary>
		public string m_sErrorLine = "";
		public int m_nErrorLineNo;

		#endregion PUBLIC

		#region PRIVATE

        //設備清單 ES-A
        private ArrayList m_aNet4ScaleList = new ArrayList();
        //設備清單 Discounter
        private ArrayList m_aOtherScaleList = new ArrayList();

		/// <summary>
		/// One entry per header column, in column order: an ImportField when the title matched a
		/// PLU field, otherwise null. A column's position here therefore equals its position in
		/// each parsed line.
		/// </summary>
		private ArrayList m_aImpFields = new ArrayList();
		/// <summary>
		/// Column position of the label-width or label-format column, or -1. ReadImportLines lowers
		/// it on each line by one for every command or unmatched column before it, turning it into
		/// a position within the record value list that GetLabelWidth indexes.
		/// </summary>
		private int m_nLabelWidthIdx = -1;
        /// <summary>
        /// Position of the department value within each record value list, or -1. InitImportOp
        /// overwrites the column position that CheckImportFields first stores here.
        /// </summary>
        private int m_nDeptIdx = -1;
		/// <summary>
		/// Position of the PLU number within each record value list; set by InitImportOp, -1 if
		/// absent.
		/// </summary>
		private int m_nRecNoIdx;

		#endregion PRIVATE

		#endregion FIELDS

		#region METHODS
		
		#region PUBLIC

        /// <summary>
        /// 設備清單
        /// </summary>
        private void GetScaleList()
        {
            //檢查所有設備的設備型號
            for (int i = 0; i < SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Count; i++)
            {
                // Disabled scales go into neither list, so DoImport sends them no commands.
                SlpScaleDef oScale = (SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[i];
                //如果設備是開啟的
                if (oScale.m_bIsEnabled)
                {
                    //如果設備型號為 ES-A
                    if (oScale.m_nModel == SlpScaleModel.SCALE_MODEL_ESA ||
                        //或是 ES-AH
                        oScale.m_nModel == SlpScaleModel.SCALE_MODEL_ESAH ||
                        //或是 ES-AN
                        oScale.m_nModel == SlpScaleModel.SCALE_MODEL_ESAN ||
                        //或是 RW-AN
                        oScale.m_nModel == SlpScaleModel.SCALE_MODEL_RWAN ||
                        //或是 RW-AS
                        oScale.m_nModel == SlpScaleModel.SCALE_MODEL_RWAS)
                    {
                        //將該設備加入 ES-A 清單
                        m_aNet4ScaleList.Add(oScale.m_nId);
                    }
                    //若不屬於指定型號
                    else
                    {
                        //將該設備加入 Discounter 清單
                        m_aOtherScaleList.Add(oScale.m_nId);
                    }
                }
            }
        }
        
		/// <summary>
		/// Runs a whole import and returns its result code. nReqId stays -1 unless a scale request
		/// is made. scalelist and cmdlist come back empty except in split mode with non-ES-A scales
		/// present; then they carry the ES-A scale ids and grouped commands for the caller to send.
		/// Exceptions are caught and logged, and become InternalSoftError unless an error code was
		/// already set.
		/// </summary>
		public SlpErrCode DoImport(out int nReqId, ImportProgressShow progress, bool bSplitCmd, out ArrayList scalelist, out ArrayList cmdlist )
		{
			SlpErrCode errCode = SlpErrCode.OK;
			FileStream fileStream = null;
			StreamReader streamReader = null;
			string sMsg;
			int nNewRecord = 0;
			int nDelRecord = 0;
			ArrayList aModifiedRecords = new ArrayList();
			ArrayList aDeletedRecords = new ArrayList();
			ArrayList aRecords = new ArrayList();
			ArrayList aRecordOps = new ArrayList();
			ArrayList aScaleCmds = new ArrayList();

            //在呼叫 SubmitRecordUpdate 時會用到
            scalelist = new ArrayList();
            cmdlist = new ArrayList();
			nReqId = -1;
            ArrayList pSCmds = new ArrayList();

            //取得所有設備清單
            GetScaleList();
			// GetScaleList has already run, so the scale lists are filled even when this check
			// returns early.
			if (m_ImportSettings == null)
			{
				return SlpErrCode.InternalSoftError;
			}

			if (!m_SlpClient.IsOperationSupported(SlpOperationId.HostImport))
			{
				// Permission denied.
				return SlpErrCode.OperationNotAllowed;
			}

			// Copy the user selected file to the temporary directory.
			string sTempDir = Path.Combine(SlpApp.theApp.m_sWorkDirectory, "Temp");
			// The copy keeps the original file name with a yyyyMMddHHmmss timestamp appended. All
			// parsing reads only this copy, which is deleted after the finally block.
			string sTempFile = Path.Combine(sTempDir, Path.GetFileName(m_ImportSettings.m_sFilePath) + DateTime.Now.ToString("yyyyMMddHHmmss"));
			try
			{
				// Returns from inside this try still run the finally block, but they skip the
				// temp-file delete and the error-log entry further down.
				if (!File.Exists(m_ImportSettings.m_sFilePath))
				{
					// Unable to find the user selected file.
					return SlpErrCode.FileNotExist;
				}
				if (!Directory.Exists(sTempDir))
				{
					Directory.CreateDirectory(sTempDir);
				}
				if (!SlpUtils.CopyFile(m_ImportSettings.m_sFilePath, sTempFile, true))
				{
					// Unable to copy the user selected file to the application's working directory.
					return SlpErrCode.FileNotExist;
				}

				fileStream = new FileStream(sTempFile, FileMode.Open, FileAccess.Read, FileShare.Read);
				// StreamReader still honours a byte-order mark in the file; without one, the text
				// is decoded as UTF-8.
				streamReader = new StreamReader(fileStream, Encoding.UTF8);

				sMsg = ResourceManage.GetString("LogTextImport");
				sMsg = string.Format(sMsg, m_SlpClient.m_sUserName, "Taiwan Torvelix host import", m_ImportSettings.m_sFilePath);
				SlpClient.m_EventLog.LogMessage(sMsg);
				m_SlpClient.WriteServerLog(sMsg);

                // aLines receives one value list per data line and aRecordOps the matching
                // operation, index for index. aFields lists the PLU field ids in the same order as
                // each value list.
                ArrayList aLines = new ArrayList();
				ArrayList aFields = null;
				m_nErrorLineNo = 0;
				m_sErrorLine = string.Empty;
				try
				{
					// InitImportOp throws on every header problem, so line reading starts only
					// after a PLU-number column has been mapped.
					errCode = InitImportOp(streamReader, ref aFields);
					if (errCode == SlpErrCode.OK)
					{
						errCode = ReadImportLines(streamReader, ref aLines, ref aRecordOps);
					}
				}
				catch (TextImportException einp)
				{
					m_sErrorMsg = ResourceManage.GetString("The import data does not comply with the file layout standards. Import aborted.");
					m_nErrorLineNo = einp.CurrentLineNo;
					m_sErrorLine = einp.CurrentLine;
					throw;
				}
				catch (Exception)
				{
					m_sErrorMsg = ResourceManage.GetString("The import data does not comply with the file layout standards. Import aborted.");
					throw;
				}

				// A file with no data lines skips submission, so no counts or scale commands are
				// produced.
				if (errCode == SlpErrCode.OK && aLines.Count > 0)
				{
                    //更新 Plu/TextData 的資料
                    errCode = m_SlpClient.SubmitRecordUpdates(
                        SlpDataTableId.PLU,
                        aFields,
                        aLines,
                        null,
                        aRecordOps,
                        progress,
                        out aModifiedRecords,
                        out aDeletedRecords);
                    // A failed submission becomes an exception so the outer handler logs it;
                    // errCode already holds the failure, so that handler keeps it.
                    if (errCode != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(errCode)); }

					// Per-key commands for non-ES-A scales: one delete per deleted key, then one
					// send per modified key. Nothing is added in batch mode.
					AddScaleCmds(SlpDataTableId.PLU, aModifiedRecords, aDeletedRecords, ref aScaleCmds);

					// nNewRecord counts every modified key, whether added or updated, and the
					// completion log reports it.
					nNewRecord += aModifiedRecords.Count;
					nDelRecord += aDeletedRecords.Count;

					// Change records.
					if (aModifiedRecords.Count > 0)
					{
                        //建立 commmand - 刪除所有記錄與 File System上的 Plu/TextData 檔案
                        SlpScaleCmd oScaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.PLU, 1, 1);
						oScaleCmd.m_bIsSerial = false;
                        //鍵內容依照數字排順
                        aModifiedRecords.Sort();
                        //將修改完成的 PLU No 區間加入 Tag 
                        oScaleCmd.m_Tag = aModifiedRecords;
                        //將要刪除的檔案加入撤除清單中
						pSCmds.Add(oScaleCmd);
					}

					// Delete records.
					if (aDeletedRecords.Count > 0)
					{
                        //建立 commmand - 刪除指定記錄與 File System上的 Plu/TextData 檔案
                        SlpScaleCmd oScaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)SlpDataTableId.PLU, 1, 1);
						oScaleCmd.m_bIsSerial = false;
                        //鍵內容依照數字排順
                        aDeletedRecords.Sort();
                        //將修改完成的 PLU No 區間加入 Tag 
                        oScaleCmd.m_Tag = aDeletedRecords;
                        //將要刪除的檔案加入撤除清單中
						pSCmds.Add(oScaleCmd);
					}
				}

                //如果非 batch 模式，且 SlpScaleCmd 清單的物件數量大於零
                if (!m_SlpClient.IsBatchMode && aScaleCmds.Count > 0)
				{
                    //先判斷非 ES-A 設備清單數量是否大於零
                    if (m_aOtherScaleList.Count > 0)
                    {
                        //通知 ES main server，(非 ES-A設備) 資料已更新，需更新設備
                        errCode = m_SlpClient.RequestScaleOp(m_aOtherScaleList, aScaleCmds, out nReqId);
                    }
                    else if (m_aNet4ScaleList.Count > 0)
                    {
                        //通知 ES main server，(ES-A設備) 資料已更新，需更新設備
                        errCode = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, pSCmds, out nReqId);
                    }
                    // At most one request has been made so far: to the non-ES-A scales when any
                    // exist, otherwise to the ES-A scales. Outside split mode with both groups
                    // present, the ES-A group is requested here as well. nReqId then holds this
                    // second request's id, and its error code is kept only when the first request
                    // returned ERR_NONE.
                    if(!bSplitCmd)
                    {
                        if (m_aNet4ScaleList.Count > 0 && m_aOtherScaleList.Count > 0)
                        {
                            SlpErrCode errCode2 = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, pSCmds, out nReqId);
                            if (errCode == SlpErrCode.ERR_NONE)
                                errCode = errCode2;
                        }
                    }
                    else if (m_aOtherScaleList.Count > 0)
                    {
                        // In split mode the ES-A request is left to the caller, which gets copies
                        // of the ES-A id list and the grouped commands. With no non-ES-A scales,
                        // the ES-A request was already made above and these stay empty.
                        scalelist = (ArrayList)m_aNet4ScaleList.Clone();
                        cmdlist = (ArrayList)pSCmds.Clone();
                    }
                    
				}

                // The scale status list is fetched once and shared by the summary, send and status
                // logs.
                SlpArrayList statusList = null;
                m_SlpClient.GetScaleStatusList(out statusList);
                string dbName = "";
                // The logged database name comes from the open database definition, falling back
                // to the last used database name.
                if (m_SlpClient.m_DbDef != null)
                    dbName = m_SlpClient.m_DbDef.m_sDbName;
                else
                    dbName = m_SlpClient.m_sLastDb;

                //如果開啟 Scale Import Summary Log
                if (aModifiedRecords.Count > 0 && SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSummary)
					m_SlpClient.WriteImportSummaryLog(
                        dbName,
						m_ImportSettings.m_sFilePath,
						aModifiedRecords.Count,
						aDeletedRecords.Count,
                        statusList
                        );

                //如果開啟 PLU Import Log
                if (SlpApp.theApp.theSetup.m_CustLog.m_bPluImport && aModifiedRecords.Count > 0)
                {
                    // The PLU import and send logs are built from modified keys only; deleted keys
                    // appear just as a count in the summary log.
                    ArrayList aLog = m_SlpClient.GetLogData(aModifiedRecords, dbName, m_ImportSettings.m_sFilePath);
                    m_SlpClient.WriteImportLog(SlpCustLogType.PLU_IMPORT, aLog, null);
                }

                //如果開啟 Scale Import Send Log
                if (SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSend && aModifiedRecords.Count > 0)
                {
                    ArrayList aLog = m_SlpClient.GetLogData(aModifiedRecords, dbName, m_ImportSettings.m_sFilePath);
                    m_SlpClient.WriteImportLog(SlpCustLogType.TEXT_IMPORT_SEND,  aLog, statusList);
                }

                // The scale status log is written on every import that reaches this point, even
                // when nothing changed.
                m_SlpClient.WriteImportLog(SlpCustLogType.SCALE_STATUS,  null, statusList);
				SlpUtils.RewriteCustomLogLastWriteTime(progress);
				if (errCode == SlpErrCode.OK)
				{
					sMsg = ResourceManage.GetString("LogTextImportDone");
					sMsg = string.Format(sMsg, nNewRecord, nDelRecord);
					SlpClient.m_EventLog.LogMessage(sMsg);
					m_SlpClient.WriteServerLog(sMsg);
				}
			}
			catch (Exception e)
			{
				// An error code set earlier, for example by SubmitRecordUpdates, is kept; only an
				// exception raised while errCode is still OK becomes InternalSoftError.
				if (errCode == SlpErrCode.OK)
				{
					errCode = SlpErrCode.InternalSoftError;
				}
				SlpClient.m_EventLog.LogException(e);
				m_sErrorMsg = e.Message;
			}
			finally
			{
				// Closing the reader also closes the underlying file stream, so the later Close on
				// the stream has no further effect.
				if (streamReader != null)
				{
					streamReader.Close();
				}
				if (fileStream != null)
				{
					fileStream.Close();
				}
			}

			// Try clean up.
			try
			{
				// Delete failures are swallowed so cleanup cannot change the result code.
				SlpUtils.DeleteFile(sTempFile);
			}
			catch {}

			// Failures that reach this point are written to the event and server logs with the
			// translated error message.
			if (errCode != SlpErrCode.OK)
			{
				sMsg = ResourceManage.GetString("LogTextImportError");
				sMsg = string.Format(sMsg, SlpUtils.GetErrorMessage(errCode));
				SlpClient.m_EventLog.LogMessage(sMsg);
				m_SlpClient.WriteServerLog(sMsg);
			}
			return errCode;
		}

		#endregion PUBLIC

		#region PRIVATE

		/// <summary>
		/// Reads and checks the header, then builds the field-id list passed to
		/// SubmitRecordUpdates. Every failure throws TextImportException, so a normal return always
		/// carries OK. An empty file passes DefineImportFields but fails CheckImportFields, because
		/// no PLU-number column was mapped.
		/// </summary>
		private SlpErrCode InitImportOp(StreamReader streamReader, ref ArrayList aRecordFieldIds)
		{
			SlpErrCode errCode = SlpErrCode.OK;
			errCode = DefineImportFields(streamReader);
			if (errCode != SlpErrCode.OK)
			{
				throw new TextImportException(string.Format("Error determining text import data fields: {0}", SlpUtils.GetErrorMessage(errCode)));
			}
			string sMsg;
			errCode = CheckImportFields(out sMsg);
			if (errCode != SlpErrCode.OK)
			{
				throw new TextImportException(sMsg);
			}

			// The header line has already been read, so CurrentEncoding reflects any byte-order
			// mark found in the file.
			sMsg = String.Format("  Read file encoding Info: [CodePage] = {0}, [WebName] = {1}, [EncodingName] = {2}",
				streamReader.CurrentEncoding.CodePage,
				streamReader.CurrentEncoding.WebName,
				streamReader.CurrentEncoding.EncodingName);
			SlpClient.m_EventLog.LogMessage(sMsg);

			// Positions here count only data fields, in the order ReadImportLines adds values, so
			// they index each record value list directly. Example: columns [PLUNO, unmatched,
			// DEPT] give field ids [PLUNO, DEPT], so m_nRecNoIdx = 0 and m_nDeptIdx = 1.
			m_nRecNoIdx = -1;
			m_nDeptIdx = -1;
			aRecordFieldIds = new ArrayList();
			foreach (ImportField oImpField in m_aImpFields)
			{
				if (oImpField != null && oImpField.IsDataField)
				{
					aRecordFieldIds.Add(oImpField.m_DbField.m_nFieldId);
					if (oImpField.m_DbField.m_nFieldId == (int)SlpApp.PLU_FIELDS.PLUNO)
					{
						m_nRecNoIdx = aRecordFieldIds.Count - 1;
					}
					if (oImpField.m_DbField.m_nFieldId == (int)SlpApp.PLU_FIELDS.DEPT)
					{
						m_nDeptIdx = aRecordFieldIds.Count - 1;
					}
				}
			}
			if (aRecordFieldIds.Count == 0)
			{
				throw new TextImportException(SlpUtils.GetErrorMessage(SlpErrCode.TextFormatError));
			}
			return errCode;
		}

		/// <summary>
		/// Always treats the first line as the header, whatever m_bColumnTitles says. Each
		/// comma-separated title becomes an ImportField for the matching PLU field, or a null
		/// placeholder. Returns OK for an empty file with nothing mapped. Returns TextFormatError
		/// when the line cannot be split or when a non-text field follows a description title.
		/// </summary>
		protected SlpErrCode DefineImportFields(StreamReader streamReader)
		{
			string sLine, sValue;
			bool bAdd;
			bool bDescExist = false;
			SlpDbField oDbField = null;

			sLine = streamReader.ReadLine();
			if (sLine == null)
			{
				// Empty file.
				return SlpErrCode.OK;
			}

			char[] aChars = sLine.ToCharArray();
			ArrayList aFieldIdxs, aFieldLens;
			if (!ParseLine(aChars, out aFieldIdxs, out aFieldLens))
			{
				return SlpErrCode.TextFormatError;
			}

			// A missing PLU table definition is thrown as a plain Exception and reaches DoImport's
			// general handler.
			SlpDbTable pTable = m_SlpClient.GetTable(SlpDataTableId.PLU);
			if (pTable == null)
			{
				throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", (int)SlpDataTableId.PLU));
			}
			for (int i = 0; i < aFieldIdxs.Count; i++)
			{
				sValue = new string(aChars, (int)aFieldIdxs[i], (int)aFieldLens[i]);
				bAdd = false;
				// Description titles bind to the first description (long text) field of the PLU
				// table. They also choose the description layout used by GetLineByLineDescText.
				if (sValue == "Font1" || sValue == "Line1" || sValue == "FontType1" || sValue == "Desc")
				{
					// Binds to the first long-binary field. If there is none, bAdd stays false and
					// the title falls through to ordinary name matching below.
					for (int j = 0; !bAdd && j < pTable.m_aFields.Count; j++)
					{
						oDbField = (SlpDbField)pTable.m_aFields[j];
						if (oDbField.m_nType == dbType.dbLongBinary)
							bAdd = true;
					}
					bDescExist = true;
					// Titles are read left to right, so later titles can refine the format. Font1
					// then Line1 keeps the font-per-line format, while Line1 alone selects the
					// plain line format. FontType1 always selects the font-plus-type-flag format,
					// and Desc the separated description format.
					if (sValue == "Font1" && m_ImportSettings.m_DescTextFormat != DescTextFormat.PluDescFontLine1SepLine2TypeFontSep)
						m_ImportSettings.m_DescTextFormat = DescTextFormat.PluDescFontLine1SepLine;
					else if (sValue == "FontType1")
						m_ImportSettings.m_DescTextFormat = DescTextFormat.PluDescFontLine1SepLine2TypeFontSep;
					else if (sValue == "Desc")
						m_ImportSettings.m_DescTextFormat = DescTextFormat.PluDescFontLine1SepDesc;
					else if (sValue == "Line1" &&
						m_ImportSettings.m_DescTextFormat != DescTextFormat.PluDescFontLine1SepLine && 
						m_ImportSettings.m_DescTextFormat != DescTextFormat.PluDescFontLine1SepLine2TypeFontSep)
						m_ImportSettings.m_DescTextFormat = DescTextFormat.PluDescFontLine1;
				}
				else if(sValue == "DescText")
				{
					// DescText only sets the format; its column is still bound by the name
					// matching below.
					m_ImportSettings.m_DescTextFormat = DescTextFormat.PluDescSepText;
				}

				// Skipped when a description title already bound the field.
				for (int j = 0; !bAdd && j < pTable.m_aFields.Count;j++)
				{
					oDbField = (SlpDbField)pTable.m_aFields[j];
					if (SlpUtils.IsMatchingField(oDbField, sValue, SlpDataTableId.PLU))
					{
						bAdd = true;
					}
				}

				// Once a description title has been seen, every later matched column must be text
				// or long binary, or the whole header is rejected. Example: Line1 followed by a
				// numeric price column returns TextFormatError.
				if (bAdd && bDescExist && oDbField.m_nType != dbType.dbText && oDbField.m_nType != dbType.dbLongBinary)
				{
					return SlpErrCode.TextFormatError;
				}
				
				if (bAdd)
				{
					ImportField oImportField = new ImportField();
					oImportField.m_DbField = oDbField;
					// When m_SlpField is null, AddToRecordValues parses integers with zero decimal
					// digits.
					oImportField.m_SlpField = SlpClient.m_Setup.m_aPluFields.GetSlpField(oDbField.m_nFieldId);
					m_aImpFields.Add(oImportField);
				}
				else
				{
					// The null keeps later columns at the same positions as in each parsed line.
					m_aImpFields.Add(null);
				}
			}
			return SlpErrCode.OK;
		}

		/// <summary>
		/// Splits a line into fields, using ',' as the delimiter.
		/// </summary>
		/// <param name="aChars"></param>
		/// <param name="aFieldIdxs">out : 依序紀錄欄位開始的位置</param>
		/// <param name="aFieldLens">out : 依序紀錄各個欄位的長度</param>
		/// <returns></returns>
		private bool ParseLine(char[] aChars, out ArrayList aFieldIdxs, out ArrayList aFieldLens)
		{
			// Returns the start index and length of each field within aChars. A field that begins
			// with a double quote right after a comma is quoted: its bounds exclude the quotes,
			// and commas inside it do not split. Example: a,"b,c",d gives starts 0,3,8 and lengths
			// 1,3,1. The first field is never treated as quoted, an empty line returns false, and
			// a trailing comma adds no empty last field.
			char cDelim = ',';
			aFieldIdxs = new ArrayList();
			aFieldLens = new ArrayList();

			if (aChars.Length == 0)
			{
				return false;
			}
			int i;
			bool bIsQuoteField = false;
			// Always start parsing from the first index (0)
			aFieldIdxs.Add(0);
			int nPrevIdx = 0;
			for (i = 0; i < aChars.Length; i++)
			{
				if (IsEndOfField(aChars, i, cDelim, bIsQuoteField))
				{
					// The length runs up to the delimiter, or up to the closing quote of a quoted
					// field.
					aFieldLens.Add(i-nPrevIdx);
					if (bIsQuoteField)
					{
						// For a quoted field, i moves from the closing quote onto the comma after
						// it.
						i++;
					}
					// A quote right after the comma opens a quoted field; i moves onto that quote
					// so the next field starts after it.
					if (cDelim == ',' && i+1 < aChars.Length && aChars[i+1] == '"')
					{
						bIsQuoteField = true;
						i++;
					}
					else
					{
						bIsQuoteField = false;
					}
					// No new start is recorded when the delimiter is the last character, which
					// drops a trailing empty field.
					if (i+1 < aChars.Length)
					{
						aFieldIdxs.Add(i+1);
						nPrevIdx = i+1;
					}
				}
			}
			// Add length for the last field
			if (aFieldLens.Count < aFieldIdxs.Count)
			{
				// A quoted last field has no comma after its closing quote, so the quote is
				// excluded here. Example: a,"b" ends with i = 5 and start 3, giving length 1 for
				// b.
				if (bIsQuoteField && i>= nPrevIdx+1 && aChars[i-1] == '"')
				{
					aFieldLens.Add((i-nPrevIdx-1));
				}
				else
				{
					aFieldLens.Add(i-nPrevIdx);
				}
			}
			return true;
		}

		/// <summary>
		/// use to determine if cur idx aChars[nIdx] += cDelim is the end of a field
		/// especially the case that cDelim == ','
		/// different cond for the IsQuoteField Buff for some seting
		/// </summary>
		/// <param name="aChars"></param>
		/// <param name="nIdx"></param>
		/// <param name="cDelim"></param>
		/// <param name="bIsQuoteField"></param>
		/// <returns></returns>
		private bool IsEndOfField(char[] aChars, int nIdx, char cDelim, bool bIsQuoteField)
		{
			// not "" field		
			if (!bIsQuoteField && aChars[nIdx] == cDelim)	
			{
				return true;
			}
			// "" field
			else if (bIsQuoteField && cDelim == ',')
			{		
				// hit last char of field
				if	( (aChars[nIdx] == '"') && 
					( (nIdx + 1 < aChars.Length) && (aChars[nIdx+1] == cDelim) ) ) 
				{
					// Inside a quoted field, only a quote directly followed by a comma ends it. A
					// quote as the line's final character is handled by ParseLine after its loop.
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Scans the column map for the PLU-number, label and department columns, recording column
		/// positions. A missing PLU-number column returns TextFormatError with a resource message
		/// in sMsg.
		/// </summary>
		protected SlpErrCode CheckImportFields(out string sMsg)
		{
			SlpErrCode errCode = SlpErrCode.OK;
			sMsg = "";
			int nRecNoIdx = -1;
			m_nLabelWidthIdx = -1;
			m_nDeptIdx = -1;

			for (int i = 0; i < m_aImpFields.Count; i++)
			{
				ImportField oImpField = (ImportField)m_aImpFields[i];
				if (oImpField != null && oImpField.m_DbField != null)
				{
					if (oImpField.m_DbField.m_nFieldId == (int)SlpApp.PLU_FIELDS.PLUNO)
					{
						nRecNoIdx = i;
					}
					// Find the Size No.
					if (SlpUtils.GetSetting(SlpSettingId.SI_USE_SIZE_FORMAT_NO))
					{
						// With size-format numbers on, the label-width column fills this role;
						// otherwise the label-format column does. If several match, the last one
						// wins.
						if (oImpField.m_DbField.m_nFieldId == (int)SlpApp.PLU_FIELDS.LABELWIDTH)
						{
							m_nLabelWidthIdx = i;
						}
					}
					else if (oImpField.m_DbField.m_nFieldId == (int)SlpApp.PLU_FIELDS.LABFMT1)
					{
						m_nLabelWidthIdx = i;
					}
					// Find the Dept No.
					if (oImpField.m_DbField.m_nFieldId == (int)SlpApp.PLU_FIELDS.DEPT)
					{
						m_nDeptIdx = i;
					}
				}
			}
			if (nRecNoIdx < 0)
			{
				sMsg = ResourceManage.GetString("MsgNoRecNoInImport");
				errCode = SlpErrCode.TextFormatError;
			}
			return errCode;
		}

		/// <summary>
		/// Parses each line after the header into a value list and an operation, appended to
		/// aRecords and aOps index for index. Any exception on a line, including a format error, is
		/// wrapped in a TextImportException carrying the line number and text, so one bad line
		/// stops the whole import.
		/// </summary>
		private SlpErrCode ReadImportLines(StreamReader streamReader, ref ArrayList aRecords, ref ArrayList aOps)
		{
			SlpErrCode errCode = SlpErrCode.OK;

			char[] aChars;
			ArrayList aFieldIdxs;
			ArrayList aFieldLens;
			ArrayList aRecordValues;
			ImportField oImpField;
			int nLineNo = 0;

			// nLineNo is the counter reported in errors; it starts one higher when a title row is
			// configured.
			if (m_ImportSettings.m_bColumnTitles)
				nLineNo = 1;

			string sLine = GetFirstLine(streamReader);
			nLineNo += 1;
			// nLabelFileIdx keeps the column position, and m_nLabelWidthIdx is reset from it on
			// each line. Example: columns [command, PLUNO, LABFMT1] give column position 2,
			// lowered to value position 1 once the command column is passed.
			int nLabelFileIdx = m_nLabelWidthIdx;
			while (sLine != null)
			{
				string sValue;
				DataOpType iRecordOp;
				int nPrevLen = -1;
				int nPrevDec = -1;
				try
				{
					aChars = sLine.ToCharArray();
					if (!ParseLine(aChars, out aFieldIdxs, out aFieldLens))
					{
						throw new TextImportException(SlpUtils.GetErrorMessage(SlpErrCode.TextFormatError), nLineNo, sLine);
					}

					// Each line starts with the configured default operation; a command column can
					// replace it.
					iRecordOp = m_ImportSettings.m_TextImportOpType;
					aRecordValues = new ArrayList();
					m_nLabelWidthIdx = nLabelFileIdx;
					// Columns beyond the header's count are ignored. A line-by-line description
					// column consumes every remaining column and moves i to the line's end. The
					// description is therefore the last mapped item, and any label, department or
					// PLU-number value it needs must come before it.
					for (int i=0; i < aFieldIdxs.Count && i < m_aImpFields.Count; i++)
					{
						oImpField = (ImportField)m_aImpFields[i];
						if (oImpField != null && oImpField.m_bIsCommand)
						{
							sValue = GetStringValue(ref i, aChars, aFieldIdxs, aFieldLens, null);
							iRecordOp = GetOperation(sValue, iRecordOp);
							if (nLabelFileIdx >= 0 && nLabelFileIdx > i)
							{
								m_nLabelWidthIdx--;
							}
						}
						else if (oImpField != null)
						{
							sValue = GetStringValue(ref i, aChars, aFieldIdxs, aFieldLens, aRecordValues);
							// De-quote QUOTED_STRING_WITH_UNICODE fields (double-quotes removed, "" -> ")
							if (sValue.StartsWith("\""))
							{
								// Drops the first and last character of a value that starts with a
								// quote, so "abc" becomes abc. Fields quoted after a comma have
								// already lost their quotes in ParseLine, so this mainly reaches
								// the first field.
								sValue = sValue.Substring(1, sValue.Length - 2);
							}
							if (m_ImportSettings.m_TextFormat == TextFormat.TA_NetShopper_Plu_QuotedString)
							{
								// Torvelix dose in fact have double quote in Data, so modify!
								if(sValue.Contains("\"\""))
								{
									// A doubled quote becomes one quote; otherwise any single
									// quotes are removed.
									sValue = sValue.Replace("\"\"", "\"");
								}
								else if(sValue.Contains("\""))
								{
									sValue = sValue.Replace("\"", "");
								}
							}
							if (SlpUtils.GetSetting(SlpSettingId.SI_USE_TOLABEL_CONV) && SlpUtils.GetSetting(SlpSettingId.SI_USE_SIZE_FORMAT_NO))
							{
								if (oImpField.m_DbField != null && oImpField.m_DbField.m_nFieldId == (int)SlpApp.PLU_FIELDS.LABELWIDTH)
								{
									// With both label settings on, the label column's value is
									// replaced by the open database's label format number.
									sValue = m_SlpClient.m_DbDef.m_nLabelFormatNo.ToString();
								}
							}
							// If an import field value is 4.000, then import to database just as 4.
							if (oImpField.m_DbField != null)
							{
								switch (oImpField.m_DbField.m_nFieldId)
								{
									case (int)SlpApp.PLU_FIELDS.UNITPRICE:
										int nTestValue;
                                        // A unit price that parses as exactly the integer 4 is
                                        // stored as 4.
                                        if (int.TryParse(sValue, out nTestValue) && nTestValue == 4)
                                        {
                                            // Only text that int.TryParse reads as exactly 4 is
                                            // rewritten, so "04" becomes "4". Text with a decimal
                                            // point fails TryParse and passes unchanged.
                                            sValue = nTestValue.ToString();
                                        }
                                        break;

                                    case (int)SlpApp.PLU_FIELDS.UNIT:
					          			// Find the "." then string.substring(0, ),
                                		int nIdxOfIgnoredChar = sValue.IndexOf(".");
                                    	// Drops the fraction, so "12.50" becomes "12"; a value
                                    	// that starts with "." is left as is.
                                    	if (nIdxOfIgnoredChar > 0)
                                    	{
                                        	sValue = sValue.Substring(0, nIdxOfIgnoredChar);
                                    	}
                                    	break;
								}
							}

							if (oImpField.IsDataField)
							{
								AddToRecordValues(oImpField, sValue, ref aRecordValues);
								// nPrevLen holds the unit-price value position and nPrevDec the
								// unit value position, both -1 until seen on this line. With
								// SI_INPUT_UNIT_PRICE_MIN_UNIT on and a unit price of 0, the unit
								// value is multiplied by 10, whichever column comes second,
								// provided the earlier one's position is above 0. Example: values
								// [PLUNO 12, UNIT 5, UNITPRICE 0] store UNIT as 50.
								if (oImpField.m_DbField.m_nFieldId != (int)SlpApp.PLU_FIELDS.PLUNO)
								{
									if (oImpField.m_DbField.m_nFieldId == (int)SlpApp.PLU_FIELDS.UNITPRICE)
									{
										nPrevLen = aRecordValues.Count - 1;
										if ((nPrevDec > 0) && ((int)aRecordValues[nPrevLen]) == 0 && SlpUtils.GetSetting(SlpSettingId.SI_INPUT_UNIT_PRICE_MIN_UNIT))
										{
											aRecordValues[nPrevDec] = (int)aRecordValues[nPrevDec]*10;
										}
									}
									else if (oImpField.m_DbField.m_nFieldId == (int)SlpApp.PLU_FIELDS.UNIT)
									{
										nPrevDec = aRecordValues.Count - 1;
										if ((nPrevLen > 0) && ((int)aRecordValues[nPrevLen]) == 0 && SlpUtils.GetSetting(SlpSettingId.SI_INPUT_UNIT_PRICE_MIN_UNIT))
										{
											aRecordValues[nPrevDec] = (int)aRecordValues[nPrevDec]*10;
										}
									}
								}
							}
						}
						else if (nLabelFileIdx > i)
						{
							// An unknown column adds no record value either.
							m_nLabelWidthIdx--;
						}
					}
					aRecords.Add(aRecordValues);
					aOps.Add(iRecordOp);
					sLine = streamReader.ReadLine();
					nLineNo++;
				}
				catch (Exception ex)
				{
					throw new TextImportException(SlpUtils.GetErrorMessage(SlpErrCode.InternalSoftError), ex, nLineNo, sLine);
				}
			}
			return errCode;
		}

		/// <summary>
		/// Read the first line of the File if it is not the Title of the file.
		/// </summary>
		/// <param name="streamReader"></param>
		/// <returns></returns>
		private string GetFirstLine(StreamReader streamReader)
		{
			// Runs after DefineImportFields has consumed the header, so this reads the file's
			// second line. With a title row configured, that line is returned as data unchecked.
			// Otherwise, if its first field holds any character other than a space or digit, it
			// counts as a title and the next line is returned instead.
			string sLine = streamReader.ReadLine();
			if (m_ImportSettings.m_bColumnTitles || sLine == null)
				return sLine;

			char[] aChars = sLine.ToCharArray();
			ArrayList aFieldIdxs;
			ArrayList aFieldLen;
			if (!ParseLine(aChars, out aFieldIdxs, out aFieldLen))
				return null;

			if (aFieldIdxs.Count == 0)
			{
				return null;
			}
			for (int nIndex = (int)aFieldIdxs[0]; nIndex < (int)aFieldIdxs[0]+(int)aFieldLen[0]; nIndex++)
			{
				if (aChars[nIndex] != ' ' && !char.IsDigit(aChars[nIndex]))
				{
					sLine = streamReader.ReadLine();
					return sLine;
				}
			}
			return sLine;
		}

		/// <summary>
		/// Returns the text of column nFieldIdx, or empty for an unmapped column. In line-by-line
		/// mode, long-binary description fields go to GetLineByLineDescText, which advances
		/// nFieldIdx past every column it uses. In Custom_QuoteString format, a value starting with
		/// a quote loses its first and last characters, and a lone quote yields empty text.
		/// </summary>
		protected string GetStringValue(ref int nFieldIdx, char[] aChars, ArrayList aFieldIdxs, ArrayList aFieldLengths, ArrayList aRecordValues)
		{
			ImportField oImpField = (ImportField)m_aImpFields[nFieldIdx];
			if (oImpField == null)
			{
				return "";
			}
			if (oImpField.m_DbField != null && (oImpField.m_DbField.m_nType == dbType.dbLongBinary))
			{
				string sRet = string.Empty;
				{	// Line by Line Desc part, Comma is consider to be the end of the desc field.
					if (m_ImportSettings.IsLineByLine)
					{
						sRet = GetLineByLineDescText(ref nFieldIdx, aChars, aFieldIdxs, aFieldLengths, aRecordValues);
					}
					else if (m_ImportSettings.m_TextFormat != TextFormat.Custom_QuoteString || aChars[(int)aFieldIdxs[nFieldIdx]] != '\"')
					{
						sRet = new string(aChars, (int)aFieldIdxs[nFieldIdx], (int)aFieldLengths[nFieldIdx]);
					}
					else if ((int)aFieldLengths[nFieldIdx] >= 2)
					{
						sRet = new string(aChars, (int)aFieldIdxs[nFieldIdx] + 1, (int)aFieldLengths[nFieldIdx] - 2);
					}
				}
				return sRet;
			}
			if (m_ImportSettings.m_TextFormat != TextFormat.Custom_QuoteString || aChars[(int)aFieldIdxs[nFieldIdx]] != '\"')
			{
				return new string(aChars, (int)aFieldIdxs[nFieldIdx], (int)aFieldLengths[nFieldIdx]);
			}
			if ((int)aFieldLengths[nFieldIdx] >= 2)
			{
				return new string(aChars, (int)aFieldIdxs[nFieldIdx] + 1, (int)aFieldLengths[nFieldIdx] - 2);
			}
			return "";
		}

		/// <summary>
		/// TryParse the text of Line by Line format, 
		/// and fill out the desc lines into one whole string to be sent.
		/// </summary>
		/// <param name="nFieldIdx"></param>
		/// <param name="aChars"></param>
		/// <param name="aFieldIdxs"></param>
		/// <param name="aFieldLengths"></param>
		/// <param name="aRecordValues"></param>
		/// <returns></returns>
		protected string GetLineByLineDescText(ref int nFieldIdx, char[] aChars, ArrayList aFieldIdxs, ArrayList aFieldLengths, ArrayList aRecordValues)
		{
			// Uses every column from nFieldIdx to the line's end, one description line per group.
			// The font-per-line format takes font then text, the type-flag format takes font,
			// flags and text, and other formats take text alone. Lines are joined by
			// SlpDescTextUtils.AppendDescLine at the width from GetLabelWidth. Example, type-flag
			// format: 3,NNY,Apple gives font 3, flag 2 set, text Apple.
			int nLine, j, nFont, nDescLen;
			string sDesc = "";
			bool[] aTypeFont = new bool[8];
			for (j = 0; j < 8; j++)
				aTypeFont[j] = false;
			nDescLen = 0;
			nLine = 0;
			while (nFieldIdx < aFieldIdxs.Count)
			{
				// Parse Font
				if (m_ImportSettings.m_DescTextFormat == DescTextFormat.PluDescFontLine1SepLine ||
					m_ImportSettings.m_DescTextFormat == DescTextFormat.PluDescFontLine1SepLine2TypeFontSep)
				{
					// A non-numeric font cell falls back to the default font for this line number.
					if (!int.TryParse(new string(aChars, (int)aFieldIdxs[nFieldIdx], (int)aFieldLengths[nFieldIdx]), out nFont))
					{
						// Set the default Font if the value is not a number
						nFont = SlpDescTextUtils.GetDefaultFont(SlpDataTableId.PLU, nLine, -1);
					}
					nFieldIdx++;
				}
				else // just using as seperator
				{
					nFont = SlpDescTextUtils.GetDefaultFont(SlpDataTableId.PLU, nLine, -1);
				}

				// If Desc format is Font||Plu desc||Line1+TypeFont
				if (m_ImportSettings.m_DescTextFormat == DescTextFormat.PluDescFontLine1SepLine2TypeFontSep && nFieldIdx < aFieldIdxs.Count)
				{
					string sTypeFont = new string(aChars, (int)aFieldIdxs[nFieldIdx], (int)aFieldLengths[nFieldIdx]);
					char[] sArray = sTypeFont.ToCharArray();
					// Flags are cleared for every line in this format; each of the first seven
					// characters that is Y or y sets the flag at the same index.
					for (j = 0; j < 8; j++)
						aTypeFont[j] = false;
					for (j = 0; j < sArray.Length && j < aTypeFont.Length; j++)
					{
						if (j >= 7)
						{
							if (aTypeFont.Length > j + 1 && (sArray[j] == 'Y' || sArray[j] == 'y'))
								aTypeFont[j+1] = true;	// [DESC_FONTTYPE_Size_last]
						}
						else if (sArray[j] == 'Y' || sArray[j] == 'y')
						{
							aTypeFont[j] = true;
						}
					}
					nFieldIdx++;
				}

				if (m_ImportSettings.m_DescTextFormat == DescTextFormat.PluDescFontLine1)
				{
					// The plain line format takes bold from the default PLU font setting on every
					// line.
					aTypeFont[0] = SlpApp.theApp.theSetup.m_ScaleFontSettings.m_bPluDefaultBold;
				}
				// Parse Desc String
				if (nFieldIdx < aFieldIdxs.Count)
				{
					sDesc = SlpDescTextUtils.AppendDescLine(sDesc, new string(aChars, (int)aFieldIdxs[nFieldIdx], (int)aFieldLengths[nFieldIdx]), nFont, aTypeFont, GetLabelWidth(aRecordValues));
					// nDescLen advances only for the first line or a non-empty one, so the
					// Substring below cuts off trailing empty lines. Example: lines A, B and an
					// empty third line leave the text as it stood after B.
					if (nLine == 0 || (int)aFieldLengths[nFieldIdx] > 0)
						nDescLen = sDesc.Length;
					nFieldIdx++;
				}
				nLine++;
			}
			// Trim the Desc, delete redundant space
			sDesc = sDesc.Substring(0, nDescLen);
			return sDesc;
		}

		/// <summary>
		/// Get Label Width
		/// oringal only focus 1) if nUseLabelFormatNo == true
		///	and 2) ImpField use Label no., Size No. usage, "the_98".
		/// but for many cases, if ImpField has no Label no. Size No. File
		/// , Plu no. the_98 will return the default Label Size
		/// But we want to STILL getLabelSize by DeptNo. Tag
		/// </summary>
		/// <param name="aRecordValues"></param>
		/// <returns></returns>
		protected int GetLabelWidth(ArrayList aRecordValues)
		{
			// Finds the description width of this record's label. It uses the database's label
			// format number when both label settings are on, else the label value already in the
			// record, else the default size for the PLU number and department. The department
			// comes from the record, then from the stored PLU summary, else 0.
			int nLabelWidth = 0;
			if (SlpUtils.GetSetting(SlpSettingId.SI_USE_TOLABEL_CONV) && SlpUtils.GetSetting(SlpSettingId.SI_USE_SIZE_FORMAT_NO))
			{
				nLabelWidth = SlpClient.m_Setup.m_LabelSizeSettings.GetLabelSize(m_SlpClient.m_DbDef.m_nLabelFormatNo).m_nDescWidth;
			}
			else if (m_nLabelWidthIdx >= 0)
			{
				nLabelWidth = SlpClient.m_Setup.m_LabelSizeSettings.GetLabelSize((int)aRecordValues[m_nLabelWidthIdx]).m_nDescWidth;
			}
			else
			{
				int nRecNo = (int)aRecordValues[m_nRecNoIdx];
				int nDeptNo = 0;
				if (m_nDeptIdx >= 0)
				{
					nDeptNo = (int)aRecordValues[m_nDeptIdx];
				}
				else
				{
					PluSummary pPluSummary = m_SlpClient.GetPluSummary(nRecNo);
					if (pPluSummary != null)
					{
						nDeptNo = pPluSummary.m_nDeptCode;
					}
				}
				nLabelWidth = SlpClient.m_Setup.m_LabelSizeSettings.GetDefaultLabelSize(nRecNo, nDeptNo).m_nDescWidth;
			}
			return nLabelWidth;
		}

		protected DataOpType GetOperation(string sValue, DataOpType nDefault)
		{
			// Compares case-insensitively against the configured add, update and delete words and
			// returns nDefault for any other value. With the add word set to A, both a and A give
			// Add.
			if (sValue.ToUpper() == SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdAdd.ToUpper())
				return DataOpType.Add;
			if (sValue.ToUpper() == SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdUpd.ToUpper())
				return DataOpType.Update;
			if (sValue.ToUpper() == SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdDel.ToUpper())
				return DataOpType.Delete;
			return nDefault;
		}

		/// <summary>
		/// Appends exactly one value per call, keeping positions aligned with the field-id list. An
		/// empty cell adds null, text and long-binary fields add the text as-is, dates and decimals
		/// are converted, and others add an integer from SlpConvert.String2Int at the field's
		/// decimal-digit count, or null when the text is not an integer.
		/// </summary>
		protected void AddToRecordValues(ImportField impField, string sValue, ref ArrayList aRecordValues)
		{
			if (sValue == "")
			{
				aRecordValues.Add(null);
				return;
			}
			bool bIsInt;
			int nValue;
			switch(impField.m_DbField.m_nType)
			{
				case dbType.dbText:
				case dbType.dbLongBinary:
					aRecordValues.Add(sValue);
					break;

				case dbType.dbDate:
					aRecordValues.Add(SlpConvert.String2DateTime(sValue));
					break;

				case dbType.dbDecimal:
					if (sValue == "")
					{
						sValue= "0";
					}
					decimal nFloatVal = Convert.ToDecimal(sValue);
					aRecordValues.Add(nFloatVal);
					break;

				default:
					if (impField.m_SlpField == null)
					{
						// m_SlpField may be null in the application.
						nValue = SlpConvert.String2Int(sValue, 0, out bIsInt);
					}
					else
					{
						nValue = SlpConvert.String2Int(sValue, impField.m_SlpField.m_nDecPtDigits, out bIsInt);
					}
					if (bIsInt)
					{
						aRecordValues.Add(nValue);
					}
					else
					{
						aRecordValues.Add(null);
					}
					break;
			}
		}

		private SlpErrCode AddScaleCmds(SlpDataTableId nTableId, ArrayList aModifiedRecords, ArrayList aDeletedRecords, ref ArrayList aScaleCmds)
		{
			// Builds single-key commands whose start and end are both the key, with deletes added
			// before sends. Adds nothing in batch mode and always returns OK.
			SlpErrCode errCode = SlpErrCode.OK;
			if (m_SlpClient.IsBatchMode)
				return errCode;

			SlpScaleCmd oScaleCmd;
			// Add "Delete Command" of the registered key
			foreach (long nKey in aDeletedRecords)
			{
				oScaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)nTableId, nKey, nKey);
				aScaleCmds.Add(oScaleCmd);
			}

			// Add "Clear Command" of the registered key
			foreach (long nKey in aModifiedRecords)
			{
				oScaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)nTableId, nKey, nKey);
				aScaleCmds.Add(oScaleCmd);
			}
			return errCode;
		}
		#endregion PRIVATE

		#endregion METHODS
	}
}
