/*
 * Imports PLU records from a text file into the scale database through an SlpClient. The
 * constructor turns one import definition into an ordered field list, and DoPluImport opens the
 * file and expands that list into parallel arrays of ids, sequence numbers and from/to positions.
 * It then picks one of two readers: GetFixedValues, which splits delimited lines and selects
 * columns by sequence number, or GetUnfixedValues, which cuts each field from a byte range. Both
 * readers build records through AddPluValue and AddDescFields, and collect per-record operations,
 * price zones, zone flags and price masters; negative ids are pseudo-columns that are removed
 * before SubmitRecordUpdates. m_nPluNo is shared state: the readers set it, and AddDescFields and
 * PrioritySortInsert read it, so it must be set before they run for a line.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Data;

using Teltavik.Slp;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.AppLogic
{
	/// <summary>
	/// Custom PLU import
	/// </summary>
	public class TextPluImport
	{
		/// <summary>
		/// Source of setup, tables, PLU summaries and logging for every step; the constructor
		/// dereferences it at once, so a null client throws there.
		/// </summary>
		public SlpClient m_SlpClient;					// ref to our scales client object (should have called connect to server on it) 

		/// <summary>
		/// Null when the client has no definition for the requested number; the constructor then
		/// returns early, leaving m_aFields empty and m_asExtraDesc unset.
		/// </summary>
		public SlpSetupPluImport m_ImportSettings;		// Import settings selected in scales
		
		/// <summary>
		/// The order of entries here fixes the column order of every parsed record: command, price
		/// zone, zone flag, price master, enabled PLU fields, then extra description fields.
		/// </summary>
		private ArrayList m_aFields = new ArrayList();	// list of fields to be included
		/// <summary>
		/// One slot per extra description line of the line being parsed; the readers fill slots
		/// from ids below -4 and AddDescFields reads them.
		/// </summary>
		private string[] m_asExtraDesc;					// descriptions without a field on the fixed location
		public string m_sFilePath;						// path/filename to OPEN
		/// <summary>
		/// One-based; every per-field import list is indexed with this value minus one, so a value
		/// of 1 reads element 0.
		/// </summary>
		private int m_nPluImportDefNo = 1;				// default is 1
		/// <summary>
		/// Used for a line when its command cell matches no configured word; Delete also triggers
		/// the wine link cleanup in DoPluImport.
		/// </summary>
		public DataOpType m_TextImportOpType = DataOpType.Update;
		/// <summary>
		/// PLU number of the line being parsed; written by the readers and read by AddDescFields to
		/// fetch the existing summary and by PrioritySortInsert for ordering.
		/// </summary>
		private int m_nPluNo;

		/// <summary>
		/// When true, DoPluImport deletes the whole PLU record range before sending the parsed
		/// records.
		/// </summary>
		public bool m_bDeleteScaleDataBefSend;

		/// <summary>
		/// Collects the fields of the chosen definition in the order the readers will consume them;
		/// the order of the Add calls below is the record layout.
		/// </summary>
		public TextPluImport(SlpClient slpClient, int nPluImportDefNo)
		{
			m_SlpClient = slpClient;
			m_nPluImportDefNo = nPluImportDefNo;

			object Obj;
			// The returned object is cast straight to the definition list, from which the entry
			// for m_nPluImportDefNo is taken.
			m_SlpClient.GetSetupObject(SlpSetupType.PluTextImport, false, out Obj);
			m_ImportSettings = ((SlpSetupPluImportList)Obj).GetPluImportDef(m_nPluImportDefNo);

			//No settings
			if (m_ImportSettings == null)
			  return;

			//Always get CMD
		  	SlpField CmdField = m_ImportSettings.GetCmdField();
			if (CmdField != null)
				m_aFields.Add(CmdField);

			// Get Price Zone
			SlpField PzField = m_ImportSettings.GetPriceZoneField();
			if (PzField != null)
				m_aFields.Add(PzField);

			// The zone flag column is included only when price zones are enabled in the database
			// settings; the command, zone and master columns have no such gate here.
			if (SlpUtils.GetSetting(SlpSettingId.SET_DATABASE_PRICEZONES_ENABLE))
			{
				// Get Price Zone Flags
				SlpField PzFlagField = m_ImportSettings.GetPriceZoneFlagField();
				if (PzFlagField != null)
					m_aFields.Add(PzFlagField);
			}

			// Get Price Master
			SlpField PmField = m_ImportSettings.GetPriceMasterField();
			if (PmField != null)
				m_aFields.Add(PmField);

			// Only enabled PLU fields are considered, and each one's test depends on the mode. A
			// delimited definition needs a positive sequence number. A positional definition needs
			// both a positive from and a positive to position, so a field with from 5 and to 0 is
			// left out.
			foreach (SlpField Field in SlpApp.theApp.theSetup.m_aPluFields.m_aFields)
			{
				if (Field.m_bIsEnabled)
				{
					if (m_ImportSettings.m_bFixLocation && (int)Field.m_nImportSeqNoList[m_nPluImportDefNo - 1] > 0)
						m_aFields.Add(Field);
					else if (!m_ImportSettings.m_bFixLocation && (int)Field.m_nImportFromList[m_nPluImportDefNo - 1] > 0 &&
						(int)Field.m_nImportToList[m_nPluImportDefNo - 1] > 0)
						m_aFields.Add(Field);
				}
			}

			// Exactly 19 slots, matching the idx < 19 checks in both readers and the 19-step scan
			// in AddDescFields.
			m_asExtraDesc = new string[19];
			for (int i = 0; i < 19; i++)
			{
				m_asExtraDesc[i] = "";
				// Each configured extra description field is appended after the PLU fields; the
				// readers route ids below -4 into m_asExtraDesc[-(id + 5)].
				SlpField DescField = m_ImportSettings.GetDescField(i);
				if (DescField != null)
				{
					m_aFields.Add(DescField);
				}
			}
		}

		/// <summary>
		/// Runs the whole import and reports problems through the returned code instead of
		/// throwing. On success nPLULen becomes the number of records the submit deleted.
		/// aPluRecords is filled only by the wine link deletion path.
		/// </summary>
		public SlpErrCode DoPluImport(ImportProgressShow progress, out int nReqId, out ArrayList aModifiedRecords, 
			out ArrayList aDeletedRecords, out ArrayList aPluRecords, ref int nPLULen, out int nModifiedRecCount, out int nDeletedRecCount)
		{
			SlpErrCode errCode = SlpErrCode.OK;

			ArrayList aRecordFieldIds = null;
			ArrayList aLocation = null;
			ArrayList aFrom = null;
			ArrayList aTo = null;

			aModifiedRecords = null;
			aDeletedRecords = null;
			aPluRecords = null;

			nModifiedRecCount = 0;
			nDeletedRecCount = 0;

			nReqId = -1;
			// Returns before the file is touched when the server does not support PLU updates; all
			// outputs are already null or zero at this point.
			if (!m_SlpClient.IsDataUpdateSupported(SlpDataTableId.PLU))
				return SlpErrCode.InternalSoftError;

			FileStream fileStream = null;
			StreamReader streamReader = null;

			try
			{
				//Check file exists
				if (!File.Exists(m_sFilePath))
				{
					// errCode is set before throwing so that the catch keeps FileNotExist instead
					// of replacing it with TextFormatError.
					errCode = SlpErrCode.FileNotExist;
					throw new Exception(SlpUtils.GetErrorMessage(errCode));
				}

				fileStream = new FileStream(m_sFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);

                Encoding oEncoding = null;
                // UTF-8 is used when its setting is on, even if the Unicode setting is also on;
                // otherwise the country version picks the encoding.
                if (SlpUtils.IsExportImportByUTF8())
                {
                    oEncoding = Encoding.UTF8;
                }
                else if (SlpUtils.IsExportImportByUniCode())
                {
                    oEncoding = Encoding.Unicode;
                } 
                else
                {
                    oEncoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                }

                streamReader = new StreamReader(fileStream, oEncoding);

				//Get the field locations, sizes and seqno
				errCode = GetFields(ref aRecordFieldIds, ref aLocation, ref aFrom, ref aTo);

				//Get PLU file data
				ArrayList aRecords = new ArrayList();
				ArrayList aPriceZones = null;
				ArrayList aPriceZoneFlags = null;
				ArrayList aPriceMasters = null;
				ArrayList aOperations = new ArrayList();

				//Need price zone
				if (SlpApp.theApp.theSetup.m_GeneralSettings.IsPriceZonesEnabled && aRecordFieldIds.Contains(-2))
					aPriceZones = new ArrayList();

				//Need price zone group
				if (SlpApp.theApp.theSetup.m_GeneralSettings.IsPriceZoneGroupEnabled && aRecordFieldIds.Contains(-3))
					aPriceZoneFlags = new ArrayList();

				//Need price master
				if (aPriceZones == null && aRecordFieldIds.Contains(-4)) //Apply only when not using zones
					aPriceMasters = new ArrayList();

				if (errCode == SlpErrCode.OK)
				{
					if (m_ImportSettings.m_bFixLocation)
						errCode = GetFixedValues(streamReader, aRecordFieldIds, aLocation, aFrom, aTo, ref aRecords, ref aOperations, ref aPriceZones, ref aPriceZoneFlags, ref aPriceMasters);
					else
						errCode = GetUnfixedValues(streamReader, aRecordFieldIds, aFrom, aTo, ref aRecords, ref aOperations, ref aPriceZones, ref aPriceZoneFlags, ref aPriceMasters);
				}

				// When both label format settings are on and the file has no field 59, id 59 is
				// put first and each record gets the database label format number at index 0,
				// which keeps ids and record columns aligned.
				if (SlpUtils.GetSetting(SlpSettingId.SET_DATABASE_PLU_PRINTLABELLFORMAT) &&
					SlpUtils.GetSetting(SlpSettingId.SET_DATABASE_PLU_LABELLFNO) &&
					aRecordFieldIds.IndexOf(59) < 0)
				{
					aRecordFieldIds.Insert(0, 59);

					for (int i = 0; i < aRecords.Count; i++)
					{
						((ArrayList)aRecords[i]).Insert(0, m_SlpClient.m_DbDef.m_nLabelFormatNo);
					}
				}

				if (aOperations.Count == 0 && m_TextImportOpType == DataOpType.Delete)
					for (int i = 0; i < aRecords.Count; i++)
						aOperations.Add(DataOpType.Delete);

				// Removes pseudo-field ids so the id list matches record columns, since records
				// only hold values for ids 0 and above. For example, [-1, 0, 5, -6] becomes [0,
				// 5]. The i-- revisits the element that shifted into the freed position.
				for (int i = 0; i < aRecordFieldIds.Count; i++)
				{
					if ((int)aRecordFieldIds[i] < 0)
					{
						aRecordFieldIds.RemoveAt(i);
						i--;
					}
				}

				//Delete everything before import
				if (errCode == SlpErrCode.OK &&
					m_bDeleteScaleDataBefSend)
				{
					// Deletes records 0 through MaxRecNo before the new records are sent; a
					// failure here skips the submit.
					SlpDbTable PluTable = m_SlpClient.GetTable(SlpDataTableId.PLU);
					errCode = PluTable.Delete(0, PluTable.MaxRecNo);
				}

				if(errCode == SlpErrCode.OK)
					errCode = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.PLU, aRecordFieldIds, aRecords, aPriceZones,
						aPriceZoneFlags, aPriceMasters, aOperations, progress, out aModifiedRecords, out aDeletedRecords,
						out nModifiedRecCount, out nDeletedRecCount);

				if (errCode == SlpErrCode.OK)
				{
					// nPLULen is only updated when the submit succeeded.
					nPLULen = aDeletedRecords.Count;
				}

				//Delete the wine link records of the deleted PLUs
				if (errCode == SlpErrCode.OK && SlpUtils.IsArPelsanix && m_TextImportOpType == DataOpType.Delete)
				{
					ArrayList aFieldIdsWL = new ArrayList();
					ArrayList aRecordsWL = new ArrayList();
					aPluRecords = new ArrayList();
					ArrayList aOperationsWL = new ArrayList();
					int PluNo = 0;

					m_SlpClient.GetTable(SlpDataTableId.PLU);
					SlpDbTable PelsanixTabelle = m_SlpClient.GetTable(SlpDataTableId.WINE_LINK_TABLE);

					// Field id 0 is the only column sent for wine link deletions, and each wine
					// link record holds just the PLU number.
					aFieldIdsWL.Add(0);

					DataTable dtPelsanix;
					PelsanixTabelle.Get(out dtPelsanix);
					for (int y = 0; y < aRecords.Count; y++)
					{
						if ((int)aOperations[y] == (int)DataOpType.Delete)
						{
							// The PLU number comes from the column whose id is 0 after pseudo-ids
							// were removed; aOperations is indexed like aRecords because every
							// record added exactly one operation.
							PluNo = Convert.ToInt32((((ArrayList)aRecords[y])[aRecordFieldIds.IndexOf(0)]));
							string sFilter = string.Format("Message_No = {0}", PluNo);
							DataRow[] aDrSeledPelsanix = dtPelsanix.Select(sFilter);
							if (aDrSeledPelsanix.Length > 0) //Send requests only for PLUs present in the wine link table
							{
								aOperationsWL.Add(DataOpType.Delete);
								ArrayList dataSet = new ArrayList();
								dataSet.Add(PluNo);
								aRecordsWL.Add(dataSet);
								aPluRecords.Add((long)PluNo);
							}
						}
					}

					if (aRecordsWL.Count > 0)
					{
						// The wine link results replace aModifiedRecords and aDeletedRecords, and
						// the logging below counts these lists when both submit counts are zero.
						errCode = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.WINE_LINK_TABLE, aFieldIdsWL, aRecordsWL, null,
							aOperationsWL, progress, out aModifiedRecords, out aDeletedRecords);
					}
				}

				if (errCode == SlpErrCode.OK)
				{
					string sLogMessage = ResourceManage.GetString("LogTextImportDone");
					// Counts returned by the submit take precedence; the list sizes are used only
					// when both counts are zero.
					if (nModifiedRecCount == 0 && nDeletedRecCount == 0)
					{
						nModifiedRecCount = aModifiedRecords.Count;
						nDeletedRecCount = aDeletedRecords.Count;
					}
					sLogMessage = string.Format(sLogMessage, nModifiedRecCount.ToString(), nDeletedRecCount.ToString());
					SlpClient.m_EventLog.LogMessage(sLogMessage);
					m_SlpClient.WriteServerLog(sLogMessage);
				}
			}
			catch (Exception Ex)
			{
				// Keeps an error code that was already chosen, such as FileNotExist, and maps
				// every other exception to TextFormatError.
				if (errCode == SlpErrCode.OK)
					errCode = SlpErrCode.TextFormatError;

				SlpClient.m_EventLog.LogException(Ex);
			}
			finally
			{
				// The reader is closed before the stream it wraps.
				if (streamReader != null)
					streamReader.Close();
				if (fileStream != null)
					fileStream.Close();
			}

			if (errCode != SlpErrCode.OK)
			{
				string sLogMessage = ResourceManage.GetString("LogTextImportError");
				sLogMessage = string.Format(sLogMessage, SlpUtils.GetErrorMessage(errCode));

				SlpClient.m_EventLog.LogMessage(sLogMessage);
				m_SlpClient.WriteServerLog(sLogMessage);
			}
			else
			{
				// On success the scale status list and the database name feed the customer logs.
				// The name comes from the current definition, or else from the last used database.
				// Each log is gated by its own setting, except the scale status log, which is
				// always written.
				SlpArrayList aScaleStatusList = null;
				m_SlpClient.GetScaleStatusList(out aScaleStatusList);

				string sDbName = "";
				if (m_SlpClient.m_DbDef != null)
					sDbName = m_SlpClient.m_DbDef.m_sDbName;
				else
					sDbName = m_SlpClient.m_sLastDb;

				if (nModifiedRecCount == 0)
					nModifiedRecCount = aModifiedRecords.Count;

				if (nDeletedRecCount == 0)
					nDeletedRecCount = aDeletedRecords.Count;

				if (nModifiedRecCount > 0 && SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSummary)
					m_SlpClient.WriteImportSummaryLog(sDbName, m_sFilePath, nModifiedRecCount, nDeletedRecCount, aScaleStatusList);

				if (SlpApp.theApp.theSetup.m_CustLog.m_bPluImport && aModifiedRecords.Count > 0)
				{
					ArrayList logData = m_SlpClient.GetLogData(aModifiedRecords, sDbName, m_sFilePath);
					m_SlpClient.WriteImportLog(SlpCustLogType.PLU_IMPORT, logData, null);
				}

				if (SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSend && aModifiedRecords.Count > 0)
				{
					ArrayList logData = m_SlpClient.GetLogData(aModifiedRecords, sDbName, m_sFilePath);
					m_SlpClient.WriteImportLog(SlpCustLogType.TEXT_IMPORT_SEND, logData, aScaleStatusList);
				}
				m_SlpClient.WriteImportLog(SlpCustLogType.SCALE_STATUS, null, aScaleStatusList);

				// Rewrites the last write time if any custom log file is written
				SlpUtils.RewriteCustomLogLastWriteTime(progress);
			}

			return errCode;
		}

		/// <summary>
		/// Case-insensitive comparison against the three configured command words, checked in the
		/// order add, update, delete, so add wins if two words are equal; any other text returns
		/// nDefault.
		/// </summary>
		private DataOpType GetOperation(string sValue, DataOpType nDefault)
		{
			if (sValue.ToUpper() == SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdAdd.ToUpper())
				return DataOpType.Add;
			else if (sValue.ToUpper() == SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdUpd.ToUpper())
				return DataOpType.Update;
			else if (sValue.ToUpper() == SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdDel.ToUpper())
				return DataOpType.Delete;
			return nDefault;
		}

		/// <summary>
		/// Builds four parallel lists with one entry per m_aFields member, in the same order: field
		/// id, sequence number, from position and to position for this definition.
		/// </summary>
		private SlpErrCode GetFields(ref ArrayList aRecordFieldIds, ref ArrayList aLocation, ref ArrayList aFrom, ref ArrayList aTo)
		{
			aRecordFieldIds = new ArrayList();
			aLocation = new ArrayList();
			aFrom = new ArrayList();
			aTo = new ArrayList();

			foreach (SlpField Field in m_aFields)
			{
				aRecordFieldIds.Add(Field.m_nId);
				aLocation.Add(Field.m_nImportSeqNoList[m_nPluImportDefNo - 1]);
				aFrom.Add(Field.m_nImportFromList[m_nPluImportDefNo - 1]);
				aTo.Add(Field.m_nImportToList[m_nPluImportDefNo - 1]);

			}

			return SlpErrCode.OK;
		}

		/// <summary>
		/// Reads delimited lines. Each field's one-based sequence number picks a column from
		/// TextImport.ParseLine; quotes are then stripped, and an optional from/to pair trims the
		/// value further. Reading stops at the first line that sets an error. Records are appended
		/// together with their operation and zone, flag or master entries, so the lists stay
		/// index-aligned.
		/// </summary>
		private SlpErrCode GetFixedValues(StreamReader streamReader, ArrayList aFieldIds, ArrayList aLocation, ArrayList aFrom, ArrayList aTo, ref ArrayList aRecords, ref ArrayList aOps, ref ArrayList aPriceZones, ref ArrayList aPriceZoneFlags, ref ArrayList aPriceMasters)
		{
			SlpErrCode errCode = SlpErrCode.OK;
			SlpApp.PluTable pluTable = new SlpApp.PluTable();
			ArrayList dataFldStart;
			ArrayList dataFldLen;
			ArrayList eachRecord = null;
			string sLine;
			string sData;
			int descIdx = -1;
			int recordNum = 0;
			// ParseLine uses only the first character of m_sDataSplit, or a comma when it is
			// empty, while sValues below splits on every character of m_sDataSplit.
			char pluDelimiter = ',';
			int descIdxDesc1 = -1;
			bool descValueFound = false;

			try
			{
				//Delimiter
				if (m_ImportSettings.m_sDataSplit.Length > 0)
					pluDelimiter = m_ImportSettings.m_sDataSplit[0];

				// The title line is read and discarded but still counted, so recordNum matches
				// file line numbers in the error logs.
				if (m_ImportSettings.m_bIncludeTitle)
				{
					sLine = streamReader.ReadLine();
					recordNum++;
				}

				sLine = streamReader.ReadLine();
				recordNum++;

				while (sLine != null && errCode == SlpErrCode.OK)
				{
					bool bDeleteFlag = false;
					int nPriceZone = 0;
					int nPriceZoneFlag = 0;
					int nPriceMaster = 0;
					DataOpType nOpType = m_TextImportOpType;
					string[] sValues = sLine.Split(m_ImportSettings.m_sDataSplit.ToCharArray());	//Split by custom content
					char[] chars = sLine.ToCharArray();		//Split by fixed position
					int nLabelFmtNo = -1;

					// A field 59 found after the first column is read from sValues, using its
					// sequence number as a one-based index; int.Parse throws on non-numeric text,
					// which the catch turns into TextFormatError.
					int descLabelfmtIdx = aFieldIds.IndexOf(59);
					if (descLabelfmtIdx > 0)
					{
						nLabelFmtNo = int.Parse(sValues[(int)aLocation[descLabelfmtIdx] - 1]);
					}

					if (SlpUtils.GetSetting(SlpSettingId.SET_DATABASE_PLU_PRINTLABELLFORMAT) &&
						SlpUtils.GetSetting(SlpSettingId.SET_DATABASE_PLU_LABELLFNO))
					{
						nLabelFmtNo = m_SlpClient.m_DbDef.m_nLabelFormatNo;
					}

					//Split by fixed position
					if (TextImport.ParseLine(chars, pluDelimiter, out dataFldStart, out dataFldLen) &&
						dataFldStart.Count >= aFieldIds.Count)
					{
						//Parse out values from the line
						eachRecord = new ArrayList();

						//Get the field data
						for (int j = 0; j < aFieldIds.Count && errCode == SlpErrCode.OK; j++)
						{
							int nFieldId = Convert.ToInt32(aFieldIds[j]);
							int nLocation = Convert.ToInt32(aLocation[j]) - 1;

							// The column is cut from the character array using the start and
							// length ParseLine gave for that sequence number; sequence 3 reads
							// entry 2.
							sData = new string(chars, (int)dataFldStart[nLocation], (int)dataFldLen[nLocation]);

							// Quote stripping removes the first and last characters whenever the
							// value starts with a quote and is longer than two characters.
							if (m_ImportSettings.m_bUseQuotation && sData.Length > 2 && sData[0] == '"')
								sData = sData.Substring(1, sData.Length - 2);

							// if from and to are both "0" we don't need any trimming
							if (((int)aFrom[j] > 0) && ((int)aTo[j] > 0))
							{
								int subPos = sData.Length - (int)aTo[j];
								int subLen = 1 + (int)aTo[j] - (int)aFrom[j];

								// Handling special case, where the string to cut starts before the actual available bytes
								if (subPos < 0)
								{
									// When to reaches past the start, the cut is clamped to begin
									// at 0. For "ABC" with from 2 and to 5: subPos = -2 and subLen
									// = 4, which become 0 and 2, giving "AB".
									subLen += subPos;
									subPos = 0;
								}

								// Handling special case, where the string to cut is longer than the string itself
								if (subPos + subLen > sData.Length)
								{
									subLen = sData.Length - subPos;
								}

								// If we get something usefull to cut from, we do it
								if ((subLen >= 0) && (subPos < sData.Length))
								{
									sData = sData.Substring(subPos, subLen);	// Get selected bytes to convert back into an string
								}  // otherwise we leave an empty string
								else
								{
									sData = "";
								}
							}
							
							if (nFieldId >= 0)
							{
								//Find and add the data to the array
								SlpDbField field = pluTable.GetField(nFieldId);

								if (SlpUtils.GetSetting(SlpSettingId.SET_DATABASE_PLU_PRINTLABELLFORMAT) &&
									SlpUtils.GetSetting(SlpSettingId.SET_DATABASE_PLU_LABELLFNO) &&
									field.m_nFieldId == 59)
								{
									sData = m_SlpClient.m_DbDef.m_nLabelFormatNo.ToString();
								}

								// A failed conversion returns TextFormatError, which stops the
								// field loop; because errCode stays set, it also stops the line
								// loop. The two log lines name the line and then the column, field
								// and value.
								errCode = AddPluValue(field, sData, ref eachRecord, ref bDeleteFlag, nLabelFmtNo);
								if ((int)errCode == (int)SlpErrCode.TextFormatError)
								{
									string log = string.Format("Custom PLU import error on line {0}: {1}", recordNum, sLine);
									SlpClient.m_EventLog.LogError(log);
									log = string.Format("Position : {0}, field: {1}, value: {2}", (nLocation + 1).ToString(), field.m_sName, sData);
									SlpClient.m_EventLog.LogError(log);
								}
								
								//link to visibility flag
								if (nFieldId == 94)
								{
									// Remembers where field 94 sits in the record, so
									// AddDescFields can replace that value with the merged
									// description.
									descIdx = eachRecord.Count - 1;
								}

								if (nFieldId == 0)
								{
									// Index of field 0, whose value must be a positive number for
									// the line to be accepted; it stays valid for later lines
									// because every line has the same field order.
									descIdxDesc1 = eachRecord.Count - 1;
								}
							}
							else if (nFieldId == -1)
							{
								nOpType = GetOperation(sData, m_TextImportOpType);	//Set record operation
							}
							else if (nFieldId == -2)
							{
								if (aPriceZones != null)
								{
									//Parse price zones flag
									bool bConvert = false;
									int nConverted = SlpConvert.String2Int(sData, 0, out bConvert);
									if (bConvert)
										nPriceZone = nConverted;
									else
										errCode = SlpErrCode.TextFormatError;										
								}
							}
							else if (nFieldId == -3)
							{
								if (aPriceZoneFlags != null)
								{
									//Parse price zones flag
									bool bConvert = false;
									int nConverted = SlpConvert.String2Int(sData, 0, out bConvert);
									if (bConvert)
										nPriceZoneFlag = nConverted;
									else
										errCode = SlpErrCode.TextFormatError;										
								}
							}
							else if (nFieldId == -4)
							{
								if (aPriceMasters != null)
								{
									//Parse price masters flag
									bool bConvert = false;
									int nConverted = SlpConvert.String2Int(sData, 0, out bConvert);
									if (bConvert)
										nPriceMaster = nConverted;
									else
										errCode = SlpErrCode.TextFormatError;										
								}
							}
							
							else if (nFieldId < -4) //Basic support for extra description lines
							{
								// Ids below -4 map to slots: -5 gives slot 0, -6 slot 1, and -23
								// slot 18. Ids below that store nothing but still mark a
								// description as found.
								int idx = (-1) * (nFieldId + 5); // findId is the extra desc number
								if (idx < 19)
									m_asExtraDesc[idx] = sData;
								descValueFound = true;
							}
						}

						// The line is accepted only when field 0 holds a positive number; that
						// number becomes m_nPluNo before descriptions are merged, and otherwise
						// the import stops with NoRecordNumber.
						if (descIdxDesc1 >= 0 && (int)eachRecord[descIdxDesc1] > 0)
						{
							m_nPluNo = (int)eachRecord[descIdxDesc1];
							AddDescFields(descIdx, eachRecord,	descValueFound);
						}
						else
						{
							errCode = SlpErrCode.NoRecordNumber;
						}
					}
					else if (dataFldStart.Count > 1)
					{
						errCode = SlpErrCode.TextFormatError;
					}

					if (errCode == SlpErrCode.OK)
					{
						// A sale-mode delete flag found by AddPluValue overrides the command
						// column.
						if (bDeleteFlag)
							nOpType = DataOpType.Delete;

						//Add to the array for updating
						if (aPriceZones != null && aPriceZoneFlags != null)
							PrioritySortInsert(eachRecord, nOpType, nPriceZone,
								nPriceZoneFlag, aRecords, aOps, aPriceZones, aPriceZoneFlags);

						else if (aPriceZones != null)
						{
							aRecords.Add(eachRecord);
							aPriceZones.Add(nPriceZone);
							aOps.Add(nOpType);
						}
						else
						{
							aRecords.Add(eachRecord);
							aOps.Add(nOpType);
							if (aPriceMasters != null)
								aPriceMasters.Add(nPriceMaster);
						}

						// The next line is only read on success, so the loop ends at the first
						// error.
						sLine = streamReader.ReadLine();
						recordNum++;
					}
				}

				// Done once after all lines: the readers appended a description to every record
				// that had no field 94, so id 94 is appended to give that column an id.
				if (descIdx < 0 && descValueFound) //if extra lines are set, but there is no visibility flag
				{
					aFieldIds.Add(94); //We need to have the visibility flag as well
				}

			}
			catch (Exception Ex)
			{
				if (errCode == SlpErrCode.OK)
					errCode = SlpErrCode.TextFormatError;

				SlpClient.m_EventLog.LogException(Ex);
			}

			// Logs the line number where reading stopped, to both the event log and the server
			// log.
			if (errCode != SlpErrCode.OK)
			{
				string sLogMessage = string.Format("Custom PLU import error on line {0}", recordNum);
				SlpClient.m_EventLog.LogMessage(sLogMessage);
				m_SlpClient.WriteServerLog(sLogMessage);
			}

			return errCode;
		}

		/// <summary>
		/// Reads positional lines. Each field's one-based from and to positions select bytes of the
		/// line after it is re-encoded with the country encoding, whatever encoding the reader
		/// used. Whitespace-only lines produce no record. A bad number in a price column returns
		/// TextFormatError at once, without the line-number log at the end.
		/// </summary>
		private SlpErrCode GetUnfixedValues(StreamReader streamReader, ArrayList aFieldIds, ArrayList aFrom, ArrayList aTo, ref ArrayList aRecords, ref ArrayList aOps, ref ArrayList aPriceZones, ref ArrayList aPriceZoneFlags, ref ArrayList aPriceMasters)
		{
			SlpApp.PluTable pluTable = new SlpApp.PluTable();
			ArrayList eachRecord = null;
			string sLine = "";
			string sData;
			int descIdx = -1;
			int recordNum = 0;
			SlpErrCode errCode = SlpErrCode.OK;
			bool descValueFound = false;

			try
			{
				if (m_ImportSettings.m_bIncludeTitle)
				{
					sLine = streamReader.ReadLine();
					recordNum++;
				}				
				
				sLine = streamReader.ReadLine();

				while (sLine != null && errCode == SlpErrCode.OK)
				{
					recordNum++;
					if (sLine.Trim() == "")
					{	
						sLine = streamReader.ReadLine();
						recordNum++;
						continue;
					}

					bool bDeleteFlag = false;
					int nPriceZone = 0;
					int nPriceZoneFlag = 0;
					int nPriceMaster = 0;
					DataOpType nOpType = m_TextImportOpType;
					eachRecord = new ArrayList();

					int descLabelfmtIdx = aFieldIds.IndexOf(59);
					int nLabelFmtNo = -1;
					// Field 59 is read from its byte range when it is not the first column. For
					// example, from 5 and to 7 on a 6-byte line give start 4 and length min(3, 2)
					// = 2.
					if (descLabelfmtIdx > 0)
					{
						System.Text.Encoding appEncoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
						byte[] sLinebytes = appEncoding.GetBytes(sLine);
						int labelFmtTo = Convert.ToInt32(aFrom[descLabelfmtIdx]) - 1;
						int labelFmtLen = Convert.ToInt32(aTo[descLabelfmtIdx]) - Convert.ToInt32(aFrom[descLabelfmtIdx]) + 1;
						nLabelFmtNo = int.Parse(appEncoding.GetString(sLinebytes, labelFmtTo, Math.Min(labelFmtLen, sLinebytes.Length - labelFmtTo)));
					}

					if (SlpUtils.GetSetting(SlpSettingId.SET_DATABASE_PLU_PRINTLABELLFORMAT) &&
						SlpUtils.GetSetting(SlpSettingId.SET_DATABASE_PLU_LABELLFNO))
					{
						nLabelFmtNo = m_SlpClient.m_DbDef.m_nLabelFormatNo;
					}

					for (int j = 0; j < aFieldIds.Count && errCode == SlpErrCode.OK; j++)
					{
						int nFieldId = Convert.ToInt32(aFieldIds[j]);

						System.Text.Encoding appEncoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
						// The positions count bytes, not characters, so with a multibyte encoding
						// one character can span several positions. For example, from 3 and to 6
						// read 4 bytes starting at index 2. A start past the line end makes the
						// length negative, GetString throws, and the line fails as
						// TextFormatError.
						byte[] sLinebytes = appEncoding.GetBytes(sLine);
						int nFrom = Convert.ToInt32(aFrom[j]) - 1;
						int nLen = Convert.ToInt32(aTo[j]) - Convert.ToInt32(aFrom[j]) + 1;
						sData = appEncoding.GetString(sLinebytes, nFrom, Math.Min(nLen, sLinebytes.Length - nFrom));

						if (m_ImportSettings.m_bUseQuotation && sData.Length > 2 && sData[0] == '"')
							sData = sData.Substring(1, sData.Length - 2);

						if (nFieldId >= 0)
						{
							SlpDbField field = pluTable.GetField(nFieldId);

							if (SlpUtils.GetSetting(SlpSettingId.SET_DATABASE_PLU_PRINTLABELLFORMAT) &&
								SlpUtils.GetSetting(SlpSettingId.SET_DATABASE_PLU_LABELLFNO) &&
								field.m_nFieldId == 59)
							{
								sData = m_SlpClient.m_DbDef.m_nLabelFormatNo.ToString();
							}

							errCode = AddPluValue(field, sData, ref eachRecord, ref bDeleteFlag, nLabelFmtNo);
							if ((int)errCode == (int)SlpErrCode.TextFormatError)
							{
								string log = string.Format("Custom PLU import error on line {0}: {1}", recordNum, sLine);
								SlpClient.m_EventLog.LogError(log);
								log = string.Format("Index from: {0}, Index to: {1}, field: {2}, value: {3}", (nFrom + 1).ToString(), (nFrom + nLen).ToString(), field.m_sName, sData);
								SlpClient.m_EventLog.LogError(log);
							}

							//link to visibility flag
							if (nFieldId == 94)
							{
								descIdx = eachRecord.Count - 1;
							}
							// The PLU number is taken from record column 0 and refreshed after
							// each real field is added.
							m_nPluNo = Convert.ToInt32(eachRecord[0]);
						}
						else if (nFieldId == -1)
						{
							nOpType = GetOperation(sData, m_TextImportOpType);	//Set record operation
						}
						else if (nFieldId == -2)								//Parse price zones flag
						{
							// With the feature off, continue skips only this column; the line
							// itself is still processed.
							if (aPriceZones == null)
								continue;

							bool bConvert = false;
							int nConverted = SlpConvert.String2Int(sData, 0, out bConvert);
							if (bConvert)
								nPriceZone = nConverted;
							else
								return SlpErrCode.TextFormatError;
						}
						else if (nFieldId == -3)								//Parse price zone group flag
						{
							if (aPriceZoneFlags == null)
								continue;

							bool bConvert = false;
							int nConverted = SlpConvert.String2Int(sData, 0, out bConvert);
							if (bConvert)
								nPriceZoneFlag = nConverted;
							else
								return SlpErrCode.TextFormatError;
						}
						else if (nFieldId == -4)								//Parse price master
						{
							if (aPriceMasters == null)
								continue;

							bool bConvert = false;
							int nConverted = SlpConvert.String2Int(sData, 0, out bConvert);
							if (bConvert)
								nPriceMaster = nConverted;
							else
								return SlpErrCode.TextFormatError;
						}
						else if (nFieldId < -4) //Basic support for extra description lines
						{
							int idx = (-1)*(nFieldId + 5); // findId is the extra desc number
							if(idx<19)
								m_asExtraDesc[idx] = sData;
							descValueFound = true;
						}
					}

					// Merges the description for every non-blank line; AddDescFields returns at
					// once when there is neither a field 94 nor an extra description.
					AddDescFields(descIdx, eachRecord, descValueFound);

					if (bDeleteFlag)
						nOpType = DataOpType.Delete;

					//Add to the array for updating

					if (aPriceZones != null && aPriceZoneFlags != null)
						PrioritySortInsert(eachRecord, nOpType, nPriceZone, nPriceZoneFlag, 
																aRecords, aOps, aPriceZones, aPriceZoneFlags);


					else if (aPriceZones != null)
					{
						aRecords.Add(eachRecord);
						aPriceZones.Add(nPriceZone);
						aOps.Add(nOpType);
					}
					else
					{
						aRecords.Add(eachRecord);
						aOps.Add(nOpType);
						if (aPriceMasters != null)
							aPriceMasters.Add(nPriceMaster);
					}

					sLine = streamReader.ReadLine();
				}

				if (descIdx < 0 && descValueFound) //if extra lines are set, but there is no visibility flag
				{
					aFieldIds.Add(94); //We need to have the visibility flag as well
				}

			}
			catch (Exception Ex)
			{
				if (errCode == SlpErrCode.OK)
					errCode = SlpErrCode.TextFormatError;

				SlpClient.m_EventLog.LogException(Ex);
			}

			if (errCode != SlpErrCode.OK)
			{
				string sLogMessage = string.Format("Custom PLU import error on line {0}", recordNum);
				SlpClient.m_EventLog.LogMessage(sLogMessage);
				m_SlpClient.WriteServerLog(sLogMessage);
			}

			return errCode;
		}

		/// <summary>
		/// Builds the description text for the current record. The first line is the imported field
		/// 94 value; if there is none and update mode has old lines, it is the existing first line;
		/// otherwise it is blank. Later lines take imported extra descriptions at their slots and,
		/// in update mode, fall back to the existing PLU's lines. The text then goes through
		/// allergen decoration.
		/// </summary>
		private void AddDescFields(int nDescIdx, ArrayList aRecord, bool bExtraDesc)
		{
			if (nDescIdx < 0 && !bExtraDesc)
				return;

			//Get original description
			string[] sDescLines = null;
			// Existing description of m_nPluNo, split into lines; with no summary there are no old
			// lines, and the non-update branches are taken.
			SlpApp.PluSummary summary = m_SlpClient.GetPluSummary(Convert.ToInt64(m_nPluNo));
			if (summary != null)
				sDescLines = SlpDescTextUtils.GetAsText(summary.m_sDescLine).Replace("\r\n", "\n").Split('\n');

			//Modify new description
			int nuw = 0;
			string sDesc = String.Empty;
			int labelWidth = SlpClient.m_Setup.m_LabelSizeSettings.GetDefaultLabelWidth(1, -1);
			int FixedLocDescCount = -1;
			bool[] defaultBolds = null;

			// FixedLocDescCount becomes the highest slot with a configured extra description, or
			// stays -1 when none is configured; slots 0 and 3 configured give 3.
			int lvlCheck = 0;
			while (lvlCheck < 19)
			{
				if (m_ImportSettings.GetDescField(lvlCheck) != null)
					FixedLocDescCount = lvlCheck;
				lvlCheck++;
			}

			if (SlpApp.theApp.theSetup.m_ScaleFontSettings.m_bPluDefaultBold)
			{
				defaultBolds = new bool[1];
				defaultBolds[0] = true;
			}

			//#1 Desc from cust import
			if (nDescIdx >= 0)
			{
				sDesc = (string)aRecord[nDescIdx];
			}
			//Desc1 from original
			else if(m_ImportSettings.m_bDescUpdateFields && sDescLines!=null)
			{
				sDesc = SlpDescTextUtils.AppendDescLine(sDesc, sDescLines[0],
					SlpDescTextUtils.GetDefaultFont(SlpDataTableId.PLU, 1), defaultBolds, labelWidth);
			}
			// empty
			else
			{
				sDesc = SlpDescTextUtils.AppendDescLine(sDesc, "",
					SlpDescTextUtils.GetDefaultFont(SlpDataTableId.PLU, 1), defaultBolds, labelWidth);
			}

			if (m_ImportSettings.m_bDescUpdateFields && sDescLines!=null)
			{
				for (nuw = 0; nuw + 1 < sDescLines.Length || nuw <= FixedLocDescCount; nuw++)
				{
					bool descAdded = false;

					// fixed locations
					if (nuw <= FixedLocDescCount && m_ImportSettings.GetDescField(nuw) != null)
					{
						sDesc = SlpDescTextUtils.AppendDescLine(sDesc, m_asExtraDesc[nuw].Trim(),
							SlpDescTextUtils.GetDefaultFont(SlpDataTableId.PLU, nuw + 2), defaultBolds, labelWidth);
						descAdded = true;
					}

					if (!descAdded)
					{
						if (nuw + 1 < sDescLines.Length)
						{
							sDesc = SlpDescTextUtils.AppendDescLine(sDesc, sDescLines[nuw + 1], SlpDescTextUtils.GetDefaultFont(SlpDataTableId.PLU, nuw + 2), defaultBolds, labelWidth);
						}
						else
						{
							sDesc = SlpDescTextUtils.AppendDescLine(sDesc, "", SlpDescTextUtils.GetDefaultFont(SlpDataTableId.PLU, nuw + 2), defaultBolds, labelWidth);
						}
					}
				}
			}
			else
			{
				// Writes FixedLocDescCount + 1 further lines, blank for slots without a configured
				// field, and nothing when no slot is configured.
				for (nuw = 0; nuw <= FixedLocDescCount; nuw++)
				{
					if (m_ImportSettings.GetDescField(nuw) != null)
					{
						sDesc = SlpDescTextUtils.AppendDescLine(sDesc, m_asExtraDesc[nuw].Trim(), SlpDescTextUtils.GetDefaultFont(SlpDataTableId.PLU, nuw + 1), defaultBolds, labelWidth);
					}
					else
					{
						sDesc = SlpDescTextUtils.AppendDescLine(sDesc, "", SlpDescTextUtils.GetDefaultFont(SlpDataTableId.PLU, nuw + 1), defaultBolds, labelWidth);
					}
				}
			}
			// add allergen code with value from preference
			string srcDesc = sDesc;
			m_SlpClient.DecorateDescriptionForAllergen(SlpDataTableId.PLU, srcDesc, out sDesc);

			// Without a field 94 column the description becomes a new last column, matching the id
			// 94 that the readers append to the id list.
			if (nDescIdx < 0)
				aRecord.Add(sDesc);
			else
				aRecord[nDescIdx] = sDesc;
		}

		/// <summary>
		/// Converts one text value by the field's type and always appends exactly one entry to the
		/// record (null for a failed number), so record columns stay aligned with field ids.
		/// Returns TextFormatError for a failed number, or the allergen decoration's code for field
		/// 94.
		/// </summary>
		private SlpErrCode AddPluValue(SlpDbField dbField, string sValue, ref ArrayList aEachRecord, ref bool bDeleteFlag, int nLabelFmtNo)
		{
			SlpErrCode errCode = SlpErrCode.OK;

			bool bConvert = false;
			switch (dbField.m_nType)
			{
				case dbType.dbText:
				case dbType.dbAscii:
					if (dbField.m_nFieldId == 94)
					{
						//Default in product switched off?
						bool[] defaultBolds = null;
						if (SlpApp.theApp.theSetup.m_ScaleFontSettings.m_bPluDefaultBold)
						{
							defaultBolds = new bool[1];
							defaultBolds[0] = true;
						}

						int nLabelWidth;
						if (nLabelFmtNo >= 0)
						{
							// The description width comes from the line's label format when one is
							// known, and from the default label width otherwise.
							nLabelWidth = SlpClient.m_Setup.m_LabelSizeSettings.GetLabelSize(nLabelFmtNo).m_nDescWidth;
						}
						else
						{
							nLabelWidth = SlpClient.m_Setup.m_LabelSizeSettings.GetDefaultLabelWidth(1, -1);
						}

						sValue = SlpDescTextUtils.AppendDescLine("", sValue.Trim(), SlpDescTextUtils.GetDefaultFont(SlpDataTableId.PLU, 0), defaultBolds, nLabelWidth);
						
						string srcDesc = sValue;
						errCode = m_SlpClient.DecorateDescriptionForAllergen(SlpDataTableId.PLU, srcDesc, out sValue);
					}

					aEachRecord.Add(sValue);					
					break;
				case dbType.dbDate:
					aEachRecord.Add(SlpConvert.String2DateTime(sValue));
					break;
				default:
					int nValue;
                    if (dbField.m_nFieldId == 62 && m_ImportSettings.m_bIncludeDecimal)
                    {
                        nValue = SlpConvert.String2Int(sValue, 2, out bConvert);
                    }
                    else if (dbField.m_nFieldId == 2) //salemodes                            
					{
                        // A trimmed sale-mode cell equal to the configured delete flag marks the
                        // line for deletion and stores 0; an empty flag setting turns this check
                        // off.
                        if (m_ImportSettings.m_sSaleModeDelFlag != "" &&
                            sValue.Trim() == m_ImportSettings.m_sSaleModeDelFlag)
                        {
                            //we need to deal with del flag a little differently
							bDeleteFlag = true;
                            nValue = 0;
                            bConvert = true;
                        }
                        else
                        {
							// if not set just use value from scale import
							if (m_ImportSettings.m_sSalesModeValue == null ||
								m_ImportSettings.m_sSalesModeValue.Length < 1)
							{
								nValue = SlpConvert.String2Int(sValue, 0, out bConvert);
							}
							else 
							{
								// otherwise open the sales mode Value found
								string[] shouldBeSalesModeValues = m_ImportSettings.m_sSalesModeValue.Split(",".ToCharArray());
								ArrayList hits = new ArrayList();

								foreach (string elem in shouldBeSalesModeValues)
								{
									hits.Add(elem.Substring(1));
								}
								

								int index = hits.IndexOf(sValue);
								if (index >= 0)
								{
									sValue = shouldBeSalesModeValues[index].Substring(0, 1);
								}
								else
								{
									sValue = "0"; // 0 for none
								}

								nValue = SlpConvert.String2Int(sValue, 0, out bConvert);
							}
                        }
					}
                    else if (dbField.m_nFieldId == 7) //open prices                            
					{
						// if not set just use value from scale import
						if (m_ImportSettings.m_sOpenPriceValue == null ||
							m_ImportSettings.m_sOpenPriceValue.Length < 1)
						{
							nValue = SlpConvert.String2Int(sValue, 0, out bConvert);
						}
						else
						{
							// otherwise open the open price Value found
							string[] shouldBeOpenPriceValues = m_ImportSettings.m_sOpenPriceValue.Split(",".ToCharArray());
							ArrayList hits = new ArrayList();

							foreach (string elem in shouldBeOpenPriceValues)
							{
								hits.Add(elem.Substring(1));
							}


							int index = hits.IndexOf(sValue);
							if (index >= 0)
							{
								sValue = shouldBeOpenPriceValues[index].Substring(0, 1);
							}
							else
							{
								sValue = "0"; // 0 for none
							}

							nValue = SlpConvert.String2Int(sValue, 0, out bConvert);
						}
					}
					else
					{
                        nValue = SlpConvert.String2Int(sValue, 0, out bConvert);
					}

                    // The null keeps the column position even when conversion fails.
                    if (bConvert)
                        aEachRecord.Add(nValue);
                    else
                    {
                        aEachRecord.Add(null);
                        errCode = SlpErrCode.TextFormatError;
                    }
					break;
			}
			return errCode;
		}

		/// <summary>
		/// Inserts a record at one index in all four parallel lists, keeping them sorted by the PLU
		/// number in column 0. For the same PLU, a zone-0 record goes before zoned rows or rows
		/// with a higher flag, and a record goes before a zoned row with a lower flag. For example,
		/// a new PLU 5 with zone 0 is placed ahead of an existing PLU 5 with zone 2.
		/// </summary>
		private void PrioritySortInsert(ArrayList aEachRecord, DataOpType nOpType, int nPriceZone, int nPriceZoneFlag, ArrayList aRecords, ArrayList aOps, ArrayList aPriceZones, ArrayList aPriceZoneFlags)
		{
			int nIndex = -1;
			for(int i=0;i<aPriceZoneFlags.Count;i++)
				if ((int)((ArrayList)aRecords[i])[0] == m_nPluNo)
				{
					if (nPriceZone == 0 && ((int)aPriceZones[i] > 0 || (int)aPriceZoneFlags[i] > nPriceZoneFlag))
					{
						aRecords.Insert(i, aEachRecord);
						aPriceZones.Insert(i, nPriceZone);
						aPriceZoneFlags.Insert(i, nPriceZoneFlag);
						aOps.Insert(i, nOpType);
						nIndex = i;
						break;
					}
					if((int)aPriceZones[i] > 0 && (int)aPriceZoneFlags[i] < nPriceZoneFlag)
					{
						aRecords.Insert(i, aEachRecord);
						aPriceZones.Insert(i, nPriceZone);
						aPriceZoneFlags.Insert(i, nPriceZoneFlag);
						aOps.Insert(i, nOpType);
						nIndex = i;
						break;

					}
				}
				else if ((int)((ArrayList)aRecords[i])[0] > m_nPluNo)
				{
					aRecords.Insert(i, aEachRecord);
					aPriceZones.Insert(i, nPriceZone);
					aPriceZoneFlags.Insert(i, nPriceZoneFlag);
					aOps.Insert(i, nOpType);
					nIndex = i;
					break;
				}
			// No earlier position was found, so the record is appended at the end of all four
			// lists.
			if(nIndex<0)
			{
				aRecords.Add(aEachRecord);
				aPriceZones.Add(nPriceZone);
				aPriceZoneFlags.Add(nPriceZoneFlag);
				aOps.Add(nOpType);
			}
			return;
		}
	}
}
