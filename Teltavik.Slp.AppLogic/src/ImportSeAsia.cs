/*
 * Imports fixed-width host text files into the scale database, in three layouts: full item
 * records, short price-change records and extra-message records. Each public Do method checks the
 * setup and operation support, logs the start, and reads the file line by line in the
 * country-version encoding. It hands each line's bytes to a matching Read method, which slices
 * fixed byte offsets through ReadVal, ReadTextVal and GetName. The gathered records then go to
 * SlpClient.SubmitRecordUpdates and the outcome is logged. Lines whose trailing message blocks do
 * not fit are noted in m_aImportErrorPluNo, which DoPlu and DoMessage clear and log after
 * submission.
 */
using System;
using System.Collections;
using System.IO;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.AppLogic
{
	public class ImportSeAsia
	{
		/// <summary>
		/// Client used for support checks, logging, table access and record submission; the
		/// constructor does not check it for null.
		/// </summary>
		public SlpClient m_SlpClient;
		/// <summary>
		/// Supplies the file path, the price-zone flag and, for DoMessage, the target table id; a
		/// null value makes every Do method return NoSetupData.
		/// </summary>
		public SlpSetupImport m_ImportSettings;
		/// <summary>
		/// Width of the zone column that ReadPlu reads after the 6-digit item number; every later
		/// field shifts right by this much when the column is present.
		/// </summary>
		private const int PRICE_ZONE_DIGITS = 3;

		/// <summary>
		/// Item or message numbers of lines skipped for a bad message-block length; ReadPlu and
		/// ReadMessage fill it and the Do methods log it after submission.
		/// </summary>
		private ArrayList m_aImportErrorPluNo = new ArrayList();

		public ImportSeAsia(SlpClient slpClient, SlpSetupImport importSet)
		{
			m_SlpClient = slpClient;
			m_ImportSettings = importSet;
		}

		/// <summary>
		/// Reads the short layout and submits either item rows or zone rows, chosen by
		/// m_bIncludePriceZone inside ReadPriceChange; nReqId is always -1 on return.
		/// </summary>
		public SlpErrCode DoPriceChange(ImportProgressShow progress, out int nReqId, 
			out ArrayList aModifiedRecords, out ArrayList aDeletedRecords)
		{
			SlpErrCode retCode = SlpErrCode.OK;
			FileStream infile = null;
			StreamReader sr = null;
			string line;
			string strLog;
			ArrayList aFieldIds = new ArrayList();
			ArrayList aPluRecords = new ArrayList();
			ArrayList aPriceZoneFieldIds = new ArrayList();
			ArrayList aPriceZoneRecords = new ArrayList();

			// Field ids are positional: they match the two values ReadPriceChange puts in each
			// item row, number then 8-digit value.
			aFieldIds.Add(0);
			aFieldIds.Add(62);

			// These four ids match the zone row order [item number, zone, 62, value] built by
			// ReadPriceChange and read by the Delete call below.
			aPriceZoneFieldIds.Add(0);
			aPriceZoneFieldIds.Add(1);
			aPriceZoneFieldIds.Add(2);

			aPriceZoneFieldIds.Add(3);

			aModifiedRecords = new ArrayList();
			aDeletedRecords = new ArrayList();
			SlpDbTable table = null;

			nReqId = -1;

			if (m_ImportSettings == null)
			{
				return SlpErrCode.NoSetupData;
			}

			if (!m_SlpClient.IsOperationSupported(SlpOperationId.HostImport))
			{
				// Feature not supported
				return SlpErrCode.OperationNotSupported;
			}

			try
			{
				// Check file path existence
				if (!System.IO.File.Exists(m_ImportSettings.m_sFilePath))
				{
					retCode = SlpErrCode.FileNotExist;
					throw new Exception(SlpUtils.GetErrorMessage(retCode));
				}

				infile = new FileStream(m_ImportSettings.m_sFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);

				// Offsets in the Read methods are byte offsets, so each line is turned back into
				// bytes with this same encoding before slicing.
				System.Text.Encoding encoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
				sr = new StreamReader(infile, encoding);

				// Save import event to log
				strLog = ResourceManage.GetString("LogTextImport");
				strLog = string.Format(strLog, m_SlpClient.m_sUserName, "SeAsia host import", m_ImportSettings.m_sFilePath);
				SlpClient.m_EventLog.LogMessage(strLog);
				m_SlpClient.WriteServerLog(strLog);

				// Get the existing price zone table
				table = m_SlpClient.GetTable(SlpDataTableId.PriceZone);

				// read line
				line = sr.ReadLine();
				// The loop stops at the first line whose Read method returns an error, but records
				// already gathered are still submitted below.
				while (retCode == SlpErrCode.OK && line != null)
				{
					byte[] charrecord = encoding.GetBytes(line);

					// retCode is set before the throw, so the catch block keeps TextFormatError
					// instead of mapping it to NoSetupData.
					if (charrecord.Length == 0)
					{
						retCode = SlpErrCode.TextFormatError;
						throw new Exception("Unrecognized file format - blank line in file");
					}

					// read PLU record
					retCode = ReadPriceChange(charrecord, ref aPluRecords, ref aPriceZoneRecords);

					line = sr.ReadLine(); // Next
				}

				// submit record update
				if (aPluRecords.Count > 0)
				{
					retCode = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.PLU, 
						aFieldIds, aPluRecords, null//price zone disabled
						, null,	progress, out aModifiedRecords, out aDeletedRecords);
				}


				// When both submits run, this second call replaces retCode and both out lists, so
				// the done log counts only zone rows.
				if (aPriceZoneRecords.Count > 0)
				{
					if(table != null)
					{
						foreach (ArrayList record in aPriceZoneRecords)
						{
							// Existing local zone rows with the same item, zone and field id are
							// removed from the cached table before the new rows are submitted.
							table.Delete( Convert.ToInt64(record[0]), "PriceZone", 
								Convert.ToInt64(record[1]), "FieldId", Convert.ToInt64(record[2])); 
						}
					}
					// submit record update
					retCode = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.PriceZone, 
						aPriceZoneFieldIds, aPriceZoneRecords, null,
						null,	progress, out aModifiedRecords, out aDeletedRecords);
				}

				if (retCode == SlpErrCode.OK)
				{
					// Save done import event to log
					strLog = ResourceManage.GetString("LogTextImportDone");
					strLog = string.Format(strLog, aModifiedRecords.Count, aDeletedRecords.Count);
					SlpClient.m_EventLog.LogMessage(strLog);
					m_SlpClient.WriteServerLog(strLog);						
				}
			}
			catch (Exception except)
			{
				// Exceptions with no error code set, such as stream or submit failures, are
				// reported as NoSetupData.
				if (retCode == SlpErrCode.OK)
				{
					retCode = SlpErrCode.NoSetupData;
				}

				SlpClient.m_EventLog.LogException(except);
			}
			finally
			{
				if (sr != null)
				{
					sr.Close();
				}

				if (infile != null)
				{
					infile.Close();
				}
			}

			// Runs after the finally block, so the error is logged once the file is closed,
			// whichever path set the code.
			if (retCode != SlpErrCode.OK)
			{
				strLog = ResourceManage.GetString("LogTextImportError");
				strLog = string.Format(strLog, SlpUtils.GetErrorMessage(retCode));
				SlpClient.m_EventLog.LogMessage(strLog);
				m_SlpClient.WriteServerLog(strLog);
			}

			return retCode;
		}

		/// <summary>
		/// Reads the full item layout; each line is one item row whose values line up with
		/// GetPluFieldIds, plus an optional zone list passed alongside.
		/// </summary>
		public SlpErrCode DoPlu(ImportProgressShow progress, out int nReqId,
			out ArrayList aModifiedRecords, out ArrayList aDeletedRecords)
		{
			SlpErrCode retCode = SlpErrCode.OK;
			FileStream infile = null;
			StreamReader sr = null;
			string line;
			string strLog;
			ArrayList aFieldIds = GetPluFieldIds();
			ArrayList aPluRecords = new ArrayList();

			// Stays null unless m_bIncludePriceZone is set; ReadPlu treats null as no zone column,
			// so this flag decides the byte layout of every line.
			ArrayList aPriceZoneRecords = null;

			aModifiedRecords = new ArrayList();
			aDeletedRecords = new ArrayList();

			nReqId = -1;

			if (m_ImportSettings == null)
			{
				return SlpErrCode.NoSetupData;
			}

			if (!m_SlpClient.IsOperationSupported(SlpOperationId.HostImport))
			{
				// Feature not supported
				return SlpErrCode.OperationNotSupported;
			}

			try
			{
				// Check file path existence
				if (!System.IO.File.Exists(m_ImportSettings.m_sFilePath))
				{
					retCode = SlpErrCode.FileNotExist;
					throw new Exception(SlpUtils.GetErrorMessage(retCode));
				}

				infile = new FileStream(m_ImportSettings.m_sFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);

				System.Text.Encoding encoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
				sr = new StreamReader(infile, encoding);

				// Save import event to log
				strLog = ResourceManage.GetString("LogTextImport");
				strLog = string.Format(strLog, m_SlpClient.m_sUserName, "SeAsia host import", m_ImportSettings.m_sFilePath);
				SlpClient.m_EventLog.LogMessage(strLog);
				m_SlpClient.WriteServerLog(strLog);

				if (m_ImportSettings.m_bIncludePriceZone)
				{
					aPriceZoneRecords = new ArrayList();
				}

				m_aImportErrorPluNo.Clear();

				// read line
				line = sr.ReadLine();
				while (retCode == SlpErrCode.OK && line != null)
				{
					byte[] charrecord = encoding.GetBytes(line);

					if (charrecord.Length == 0)
					{
						retCode = SlpErrCode.TextFormatError;
						throw new Exception("Unrecognized file format - blank line in file");
					}

					// read PLU record
					retCode = ReadPlu(charrecord, ref aPriceZoneRecords, ref aPluRecords);

					line = sr.ReadLine(); // Next
				}

				// With zones disabled in general settings the list is dropped, but the lines were
				// still parsed with the zone column if m_bIncludePriceZone was set.
				if (SlpApp.theApp.theSetup.m_GeneralSettings.IsPriceZonesEnabled == false)
				{
                    //PriceZone disabled
					aPriceZoneRecords = null;
				}
		
				// submit record update
				if (aPluRecords.Count > 0)
				{
					retCode = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.PLU, 
						aFieldIds, aPluRecords, aPriceZoneRecords, null,
						progress, out aModifiedRecords, out aDeletedRecords);
				}

				// Skipped lines are logged only here, after submission, and do not change retCode.
				if (m_aImportErrorPluNo.Count>0)
				{
					for(int nID=0; nID<m_aImportErrorPluNo.Count; nID++)
					{
						SlpClient.m_EventLog.LogMessage( "PLU " + m_aImportErrorPluNo[nID].ToString() + " format error, Import failed");						
					}
				}

				if (retCode == SlpErrCode.OK)
				{
					// Save done import event to log
					strLog = ResourceManage.GetString("LogTextImportDone");
					strLog = string.Format(strLog, aModifiedRecords.Count, aDeletedRecords.Count);
					SlpClient.m_EventLog.LogMessage(strLog);
					m_SlpClient.WriteServerLog(strLog);						
				}
			}
			catch (Exception except)
			{
				if (retCode == SlpErrCode.OK)
				{
					retCode = SlpErrCode.NoSetupData;
				}

				SlpClient.m_EventLog.LogException(except);
			}
			finally
			{
				if (sr != null)
				{
					sr.Close();
				}

				if (infile != null)
				{
					infile.Close();
				}
			}

			if (retCode != SlpErrCode.OK)
			{
				strLog = ResourceManage.GetString("LogTextImportError");
				strLog = string.Format(strLog, SlpUtils.GetErrorMessage(retCode));
				SlpClient.m_EventLog.LogMessage(strLog);
				m_SlpClient.WriteServerLog(strLog);
			}

			return retCode;
		}

		/// <summary>
		/// Reads the extra-message layout into the table named by m_nImportData; unlike the other
		/// two methods it submits with no progress object.
		/// </summary>
		public SlpErrCode DoMessage(out int nReqId, 
			out ArrayList aModifiedRecords, out ArrayList aDeletedRecords)
		{	
			SlpErrCode retCode = SlpErrCode.OK;
			FileStream infile = null;
			StreamReader sr = null;
			string line;
			string strLog;

			// Positional ids for the three values ReadMessage stores: number, label number, joined
			// message text.
			ArrayList aFieldIds = new ArrayList();
			aFieldIds.Add(0);
			aFieldIds.Add(1);
			aFieldIds.Add(4);

			ArrayList aRecords = new ArrayList();

			aModifiedRecords = new ArrayList();
			aDeletedRecords = new ArrayList();

			nReqId = -1;

			if (m_ImportSettings == null)
			{
				return SlpErrCode.NoSetupData;
			}

			if (!m_SlpClient.IsOperationSupported(SlpOperationId.HostImport))
			{
				// Feature not supported
				return SlpErrCode.OperationNotSupported;
			}

			try
			{
				// Check file path existence
				if (!System.IO.File.Exists(m_ImportSettings.m_sFilePath))
				{
					retCode = SlpErrCode.FileNotExist;
					throw new Exception(SlpUtils.GetErrorMessage(retCode));
				}

				System.Text.Encoding encoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);

				infile = new FileStream(m_ImportSettings.m_sFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);

				sr = new StreamReader(infile, encoding);

				// Save import event to log
				strLog = ResourceManage.GetString("LogTextImport");
				strLog = string.Format(strLog, m_SlpClient.m_sUserName, "Extra Message import", m_ImportSettings.m_sFilePath);
				SlpClient.m_EventLog.LogMessage(strLog);
				m_SlpClient.WriteServerLog(strLog);

				m_aImportErrorPluNo.Clear();

				// read line
				line = sr.ReadLine();
				while (retCode == SlpErrCode.OK && line != null)
				{
					byte[] charrecord = encoding.GetBytes(line);

					if (charrecord.Length == 0)
					{
						retCode = SlpErrCode.TextFormatError;
						throw new Exception("Unrecognized file format - blank line in file");
					}

					// read message record
					retCode = ReadMessage(charrecord, ref aRecords);

					line = sr.ReadLine(); // Next
				}

				// submit record update
				if (aRecords.Count > 0)
				{
					// The setting value is cast straight to a table id, so it must hold a valid
					// SlpDataTableId.
					retCode = m_SlpClient.SubmitRecordUpdates((SlpDataTableId)m_ImportSettings.m_nImportData, aFieldIds, aRecords, null, null,
						null, out aModifiedRecords, out aDeletedRecords);
				}

				if (m_aImportErrorPluNo.Count>0)
				{
					for(int nID=0; nID<m_aImportErrorPluNo.Count; nID++)
					{
						SlpClient.m_EventLog.LogMessage( "Message " + m_aImportErrorPluNo[nID].ToString() + " format error, Import failed");						
					}
				}

				if (retCode == SlpErrCode.OK)
				{
					// Save done import event to log
					strLog = ResourceManage.GetString("LogTextImportDone");
					strLog = string.Format(strLog, aModifiedRecords.Count, aDeletedRecords.Count);
					SlpClient.m_EventLog.LogMessage(strLog);
					m_SlpClient.WriteServerLog(strLog);						
				}
			}
			catch (Exception except)
			{
				if (retCode == SlpErrCode.OK)
				{
					retCode = SlpErrCode.NoSetupData;
				}

				SlpClient.m_EventLog.LogException(except);
			}
			finally
			{
				if (sr != null)
				{
					sr.Close();
				}

				if (infile != null)
				{
					infile.Close();
				}
			}

			if (retCode != SlpErrCode.OK)
			{
				strLog = ResourceManage.GetString("LogTextImportError");
				strLog = string.Format(strLog, SlpUtils.GetErrorMessage(retCode));
				SlpClient.m_EventLog.LogMessage(strLog);
				m_SlpClient.WriteServerLog(strLog);
			}

			return retCode;
		}

		/// <summary>
		/// Builds one row: a 4-digit number at offset 0, a label number found from the width at
		/// offset 44, then the text of each 57-byte block after the 48-byte header.
		/// </summary>
		private SlpErrCode ReadMessage(byte[] aChars, ref ArrayList aRecords)
		{
			SlpErrCode errCode = SlpErrCode.OK;

			int MINIMUM_LENGTH = 48;

			if (aChars.Length < MINIMUM_LENGTH)
			{
				return SlpErrCode.TextFormatError; // wrong format
			}

			int i;
			ArrayList aOneRecord = new ArrayList();

			int nDescWidth = 0;
			string sMessage = "";

			ReadVal(aChars, ref aOneRecord, 0, 4); // Item Code (=PLU NO)

			// The width read here first fills index 1; the loop below overwrites it with the
			// matching label number.
			nDescWidth = ReadVal(aChars, ref aOneRecord, 44, 4); // DescWidth
			bool bFound = false;
			foreach (SlpLabelSize ls in SlpApp.theApp.theSetup.m_LabelSizeSettings.m_aLabelSizes)
			{
				if(nDescWidth == ls.m_nDescWidth)
				{
					aOneRecord[1] = ls.m_nLabelNo;
					bFound = true;
					break;
				}
			}
			if(!bFound)
			{
				// Any width missing from the label size list maps to label 0.
				aOneRecord[1] = 0; // HardList label only
			}

			// Example: a 162-byte line leaves 114 bytes, two whole blocks; a 160-byte line leaves
			// a remainder and is skipped with OK, so the import goes on.
			if((aChars.Length - MINIMUM_LENGTH)%57 != 0) // 57 bytes per line
			{
				m_aImportErrorPluNo.Add(aOneRecord[0].ToString());
				return errCode; // do nothing
			}

			sMessage = "";
			if (aChars.Length !=MINIMUM_LENGTH)
			{
				// Blocks start at offsets 48, 105, 162 and so on; GetName reads only the first 56
				// bytes of each.
				for(i=MINIMUM_LENGTH; i<aChars.Length; i=i+57)
				{
					sMessage = sMessage + GetName(aChars, i, 50);
				}
			}
			aOneRecord.Add(sMessage);
			aRecords.Add(aOneRecord);

			return errCode;
		}

		private ArrayList GetPluFieldIds()
		{
			// Holds 28 ids, one per value ReadPlu adds, in the same order: 27 header fields then
			// the message text.
			return new ArrayList {0,2,62,63,64,42,		65,3,66,43,	4,44,	5, 8,	46,6,	47,92,91,	71,72,	67,89,	74,77,48,7,94};
		}

		private SlpErrCode ReadPlu(byte[] aChars, ref ArrayList aPriceZones, ref ArrayList aPluRecords)
		{
			SlpErrCode errCode = SlpErrCode.OK;
			int numExMsgDigits = SlpApp.theApp.theSetup.m_GeneralSettings.m_nNumExMsgDigits;
			// The minimum ignores the zone column, so a zone layout line needs 3 more bytes than
			// this to pass the block check below.
			int MINIMUM_LENGTH = 114 + numExMsgDigits;
			int PluOffset = 0;

			if (aChars.Length < MINIMUM_LENGTH)
			{
				return SlpErrCode.TextFormatError; // wrong format
			}

			int i;
			ArrayList aOnePluRecord = new ArrayList();
			
			ReadVal(aChars, ref aOnePluRecord, 0, 6);

			//Price Zone Read
			if (aPriceZones != null)
			{
				// One flat zone value is added per line, not a nested row; a failed parse becomes
				// 0.
				ReadVal(aChars, ref aPriceZones, 6, PRICE_ZONE_DIGITS);
				if(aPriceZones[aPriceZones.Count-1] == null)
					aPriceZones[aPriceZones.Count-1] = 0;
				PluOffset = PRICE_ZONE_DIGITS;
			}
			
			ReadVal(aChars, ref aOnePluRecord, 6 + PluOffset, 2);
			ReadVal(aChars, ref aOnePluRecord, 8 + PluOffset, 6);
			ReadVal(aChars, ref aOnePluRecord, 14 + PluOffset, 8);
			// When the 6-digit value at offset 8 is zero or fails to parse (Convert.ToInt32 of
			// null gives 0), it takes the 8-digit value read at offset 14.
			if (Convert.ToInt32(aOnePluRecord[2]) == 0)
			{
				aOnePluRecord[2] = aOnePluRecord[3];
			}

			ReadVal(aChars, ref aOnePluRecord, 22 + PluOffset, 6);
			ReadVal(aChars, ref aOnePluRecord, 28 + PluOffset, 4);
			ReadVal(aChars, ref aOnePluRecord, 32 + PluOffset, 6);
			ReadVal(aChars, ref aOnePluRecord, 38 + PluOffset, 2);
			ReadVal(aChars, ref aOnePluRecord, 40 + PluOffset, 6);
			ReadVal(aChars, ref aOnePluRecord, 46 + PluOffset, 4);
			ReadVal(aChars, ref aOnePluRecord, 50 + PluOffset, 2);
			ReadVal(aChars, ref aOnePluRecord, 52 + PluOffset, 4);
			// Offsets 56 to 59 and 98+n to 99+n are not read, and the header ends at 104+n,
			// leaving 10 unread bytes before 114+n.
			ReadVal(aChars, ref aOnePluRecord, 60 + PluOffset, 2);
			ReadVal(aChars, ref aOnePluRecord, 62 + PluOffset, 2);
			ReadVal(aChars, ref aOnePluRecord, 64 + PluOffset, 4);
			ReadVal(aChars, ref aOnePluRecord, 68 + PluOffset, 2);
			ReadVal(aChars, ref aOnePluRecord, 70 + PluOffset, 2);
			ReadTextVal(aChars, ref aOnePluRecord, 72 + PluOffset, 10);
			ReadVal(aChars, ref aOnePluRecord, 82 + PluOffset, 4);
			ReadVal(aChars, ref aOnePluRecord, 86 + PluOffset, 1);
			ReadVal(aChars, ref aOnePluRecord, 87 + PluOffset, 2);
			ReadVal(aChars, ref aOnePluRecord, 89 + PluOffset, 5);
			ReadVal(aChars, ref aOnePluRecord, 94 + PluOffset, 2);
			ReadVal(aChars, ref aOnePluRecord, 96 + PluOffset, numExMsgDigits);
			ReadVal(aChars, ref aOnePluRecord, 96+numExMsgDigits + PluOffset, 2);
			ReadVal(aChars, ref aOnePluRecord, 100+numExMsgDigits + PluOffset, 2);
			ReadVal(aChars, ref aOnePluRecord, 102 +numExMsgDigits + PluOffset , 2);
			// Example with numExMsgDigits 4 and a zone column: the header is 121 bytes, so a
			// 235-byte line has two blocks, read at offsets 121 and 178.
			if((aChars.Length - 114 - numExMsgDigits - PluOffset)%57 != 0) // 57 bytes per line
			{
				m_aImportErrorPluNo.Add(aOnePluRecord[0].ToString());
				return errCode; // do nothing
			}

			string message = "";
			i = 114;
			int nLen = 114 + numExMsgDigits + PluOffset;
			if (aChars.Length != (114 + numExMsgDigits + PluOffset))
			{
				// nLen is the end of the header, ExMsg digits and price zone included, and grows
				// with i by 57 per pass, so every message line is read.
				while(nLen < aChars.Length)
				{
					message = message + GetName(aChars, i + numExMsgDigits + PluOffset, 50);
					i += 57;
					nLen = nLen + 57;
				}
			}

			aOnePluRecord.Add(message);
			aPluRecords.Add(aOnePluRecord);

			return errCode;
		}

		/// <summary>
		/// Short layout: a 6-digit number, then either an 8-digit value at 6, or a 3-digit zone at
		/// 6 and an 8-digit value at 9. Lines for numbers with no item summary are dropped without
		/// error.
		/// </summary>
		private SlpErrCode ReadPriceChange(byte[] aChars, ref ArrayList aPluRecords, ref ArrayList aPriceZoneRecords)
		{
			SlpErrCode errCode = SlpErrCode.OK;

			if (aChars.Length < 14)
			{
				return SlpErrCode.TextFormatError; // wrong format
			}
			ArrayList aOnePluRecord = new ArrayList();
			ArrayList aOnePriceZoneRecord = new ArrayList();
			int nPluNo = ReadVal(aChars, ref aOnePluRecord, 0, 6);

			SlpApp.PluSummary plus = m_SlpClient.GetPluSummary(nPluNo);

			if (m_ImportSettings.m_bIncludePriceZone == false)
			{
				ReadVal(aChars, ref aOnePluRecord, 6, 8);
				if (plus != null)
				{
					aPluRecords.Add(aOnePluRecord);
				}
			}
			else
			{
				ReadVal(aChars, ref aOnePriceZoneRecord, 0, 6);
				// Zone 0 or an unparsable zone (ReadVal still returns its value) drops the line,
				// so only nonzero zones produce rows.
				if (ReadVal(aChars, ref aOnePriceZoneRecord, 6, 3) != 0 && plus != null)
				{
					aOnePriceZoneRecord.Add(62);//price change
					ReadVal(aChars, ref aOnePriceZoneRecord, 9, 8);
					aPriceZoneRecords.Add(aOnePriceZoneRecord);
				}
			}
			return errCode;
		}

		/// <summary>
		/// Decodes 50 text bytes and wraps them with markers chosen from flag bytes at nOffset+51
		/// to +55; blank text returns an empty string and the flags are not read.
		/// </summary>
		private string GetName(byte[] aChars, int nOffset, int nLength)
		{
			bool bHeight = false;
			bool bWidth = false;
			bool bSize = false;
			string lang = "";

			string str = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion).GetString(aChars, nOffset, nLength);
			if (str.Trim() == "")
			{
				return "";
			}

			// The verbatim literals hold the backslash escape text itself, not control characters,
			// so the result carries these sequences as plain text.
			if (aChars[nOffset + 51] == (byte)'1')
			{
				lang = @"\x02";
			}
			if (aChars[nOffset + 52] == (byte)'1')
			{
				lang += @"\x07";
			}
			// A space keeps the flag false; any byte other than '1' also gives false.
			if (aChars[nOffset + 53] != (byte)' ')
			{
				bHeight = (aChars[nOffset + 53] == (byte)'1');
			}
			if (aChars[nOffset + 54] != (byte)' ')
			{
				bWidth = (aChars[nOffset + 54] == (byte)'1');
			}
			if (aChars[nOffset + 55] != (byte)' ')
			{
				bSize = (aChars[nOffset + 55] == (byte)'1');
			}
			string thai = GetThaiFont(bHeight, bWidth, bSize);
			// The language marker goes on both sides of the trimmed text, after the
			// carriage-return text and the font marker.
			str = @"\x0d" + thai + lang + str.Trim() + lang;
			return str;
		}

		/// <summary>
		/// Folds the three flags into 0 to 7: size adds 4; height and width together add 3, height
		/// alone 1, width alone 2. Example: height and size give 5. Zero and 7 share a marker, and
		/// default is never reached.
		/// </summary>
		private string GetThaiFont(bool bHeight, bool bWidth, bool bSize)
		{
			int num = 0;
			if (bSize)
			{
				num = 4;
			}
			if (bHeight)
			{
				if (bWidth)
				{
					num += 3;
				}
				else
				{
					num++;
				}
			}
			else if (bWidth)
			{
				num += 2;
			}
			switch (num)
			{
				default:
					return @"\xe3";
				case 0:
				case 7:
					return @"\xe3";
				case 1:
					return @"\xe8";
				case 2:
					return @"\xe6";
				case 3:
					return @"\xe9";
				case 4:
					return @"\xe1";
				case 5:
					return @"\xe7";
				case 6:
					return @"\xe5";
			}
		}

		private string ReadTextVal(byte[] aChars, ref ArrayList aRecValues, int nOffset, int nLength)
		{
			string sVal = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion).GetString(aChars, nOffset, nLength);

			// Only an empty decode, such as a zero length, yields the ten-zero string; a field of
			// spaces is stored as spaces.
			if (sVal != "")
			{
				aRecValues.Add(sVal);
			}
			else
			{
				aRecValues.Add("0000000000");
			}

			return sVal;
		}

		/// <summary>
		/// Decodes a digit field and appends it to the row; on a failed parse it appends null but
		/// still returns nVal, which callers use as the value.
		/// </summary>
		private int ReadVal(byte[] aChars, ref ArrayList aRecValues, int nOffset, int nLength)
		{
			bool bOK;
			int nVal;

			nVal = SlpConvert.String2Int(SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion).GetString(aChars, nOffset, nLength), 0, out bOK);

			if (bOK)
			{
				aRecValues.Add(nVal);
			}
			else
			{
				aRecValues.Add(null);
			}

			return nVal;
		}
	}
}
