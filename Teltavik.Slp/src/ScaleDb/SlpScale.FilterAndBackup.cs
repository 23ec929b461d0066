/*
 * Decides which records, keycodes or key arrays get sent to a scale and handles replies that are
 * not database records. GetNextOkFilterRecNo moves a record number forward past PLU profile
 * limits, filter ranges in m_aFilters, department ranges and the value list carried in cmd.m_Tag.
 * It repeats those checks until nothing moves the number or it passes the command's end. The two
 * GetNextOkFilterKeyCode overloads do the same for string keycodes and composite key arrays,
 * signalling the end with MAX_KEYCODE or an empty list. ProcessNonDbRecord routes received data by
 * the op held in cmd.m_nTableId to the error log parser, the backup or program writers, or
 * m_ScaleInfo. The backup writers also add to the counter in m_aRecCounts at index m_nSendRecNo.
 */
using System;
using System.Collections;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.Utils;
using System.Linq;
using System.Data;

namespace Teltavik.Slp.ScaleDb {

    // base class for scales
    public abstract partial class SlpScale {

        // get generated data to send to scale
        // return true if it has more
        public virtual bool GetNonDbSendData(SlpScaleCmd cmd, ref long nSendRecNo, 
			out int nMsgNo, byte[] aBuffer, out int nDataSize) {
			// Both out values are set before any return, so a caller sees zero size and message
			// number zero when nothing is generated.
			nDataSize = 0;
			nMsgNo = 0;

			// For each listed model, nSendRecNo is moved one past the command's end so the range
			// reads as finished, e.g. m_nEndRecNo 500 gives 501; any other model leaves it
			// unchanged, and every branch returns false, so no generated data follows.
			switch (m_nModel) {
				case SlpScaleModel.AC4000:
				case SlpScaleModel.IPEMZ:
				case SlpScaleModel.AstraXT:
				case SlpScaleModel.AC4000XT:
				case SlpScaleModel.SR2000:
				case SlpScaleModel.BC4000:
				case SlpScaleModel.UNI7:
				case SlpScaleModel.WPL5000:
				case SlpScaleModel.WMAI:
				case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI8:
				case SlpScaleModel.UNI10:
                case SlpScaleModel.WMMICRO:
                    nSendRecNo = cmd.m_nEndRecNo+1;
					return false;
					
				case SlpScaleModel.AC3000:
				case SlpScaleModel.MSCU4:
					nSendRecNo = cmd.m_nEndRecNo+1;
					return false;
					
				case SlpScaleModel.IZ7000:
					nSendRecNo = cmd.m_nEndRecNo+1;
					return false;
					
				default:
					return false;
			}
		}
		
		/// <summary>
		/// This base version has nothing to request: both outputs are zero and false means no data.
		/// </summary>
		public virtual bool GetNonDbRequestData(SlpScaleCmd cmd, out int nMsgNo, byte[] aBuffer, out int nDataSize) {
			nDataSize = 0;
			nMsgNo = 0;
			return false;
		}

		// returns next send rec no to check/send
		// which isn't marked for deletion and doesn't fal when filtering
		public long GetNextOkFilterRecNo(SlpScaleCmd cmd, long nRecNo) {
			// get next rec to send
			SlpDbServerTable sLookupServerTable=null, sAllServerTable=null;
			SlpDbServerTable sPluServerTable = null;
			PluTable sPluServerClientTable = null;
			DataTable sLookupData = null;
			bool bOk=true;
			SlpDbTable sNutriFactsClientTable = null;
			DataTable sPluData = null;
			SlpDbServerTable sMsgServerTable = null;
			MsgTextTable sMsgClientTable = null;
			DataTable sMsgData = null;

			// Only send, delete and the two price change ops are filtered; any other op gets
			// nRecNo back unchanged.
			if (cmd.m_nOp != SlpScaleOp.slpScaleOpSend
			    && cmd.m_nOp != SlpScaleOp.slpScaleOpDelete
			    && cmd.m_nOp != SlpScaleOp.slpScaleOpMkdPriceChange
			    && cmd.m_nOp != SlpScaleOp.slpScaleOpPriceChange)
				return nRecNo;
			// Keyboard tables are never filtered here.
			if (SlpUtils.IsKeyboardTable((SlpDataTableId)cmd.m_nTableId))
				return nRecNo;
			// Each pass starts with bOk false; any check that moves nRecNo sets it true, so all
			// checks run again on the new number until a pass moves nothing or nRecNo passes
			// cmd.m_nEndRecNo.
			while (bOk) {
				bOk = false;
				
				// PLU sends are checked against the session's PLU profile, but only when the
				// profile holds at least one entry.
				if (cmd.m_nOp == SlpScaleOp.slpScaleOpSend && cmd.m_nTableId == SlpTables.SLP_TABLE_PLU 
				    && SlpScales.session != null && SlpScales.session.m_UserSettings.m_aPluProfile.Count > 0) {
					// The lookup tables are loaded once per call and kept in locals shared across
					// passes and with the filter branches below, which reuse them when sLookupData
					// is already set.
					if (sLookupData == null) {
						SlpDb pScaleDb = GetDatabase(cmd);
						if (pScaleDb != null) {
							sLookupServerTable = (SlpDbServerTable)pScaleDb.GetServerTable(cmd.m_nTableId);
						}
						if (sLookupServerTable != null) {
							sLookupData = sLookupServerTable.GetDataTable();                      
							// The first child table is what GetZoneRows reads zone rows from, so
							// the department can be read for this scale's price zone m_nPriceZone.
							sAllServerTable = (SlpDbServerTable)sLookupServerTable.m_aChildTables[0];
							sPluServerClientTable = (PluTable)sLookupServerTable.m_clientTable;
						}
					}
					if (sLookupData != null) {
						DataRow row = sLookupServerTable.FindNextRow(sLookupData, nRecNo, sPluServerClientTable.MaxRecNo);
						if (row != null) {
							long lRecordNo = sPluServerClientTable.GetRecordNo(row);                        
							ArrayList pZoneRows = sPluServerClientTable.GetZoneRows(m_nPriceZone, sAllServerTable, lRecordNo);
							int nDept = sPluServerClientTable.GetNumericZoneValue(row, pZoneRows, SlpTables.SLP_TABLE_DEPT_DEPT, m_nPriceZone);

							// A record the profile does not allow is stepped over one at a time:
							// the post-increment moves nRecNo, e.g. from 42 to 43, and bOk forces
							// another pass; lRecordNo only receives the old value.
							if (!SlpScales.session.m_UserSettings.IsPermittedByProfile(lRecordNo, nDept)) { 
								lRecordNo = nRecNo++;                            
								bOk = true;
							}
							
						}
					}
				}
				// Each range in m_aFilters can move nRecNo; later ranges in the same pass already
				// see the moved number.
				foreach (SlpRecordRange sRecordRange in m_aFilters) {
					// The filter type defaults to the table id; custom text under EU comms or
					// Finland, and nutrition calories under the USA 2018 or Canada 2019 settings,
					// are filtered as departments so department ranges apply to them.
					int nFilterType = cmd.m_nTableId;
					if ((SlpUtils.IsEUComms() || SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion ==
					        SlpCountryVersion.Finland) && cmd.m_nTableId == SlpTables.SLP_TABLE_CUSTOMTEXT) {
						nFilterType = SlpTables.SLP_TABLE_DEPT;
					}
					if(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.USA && SlpUtils.GetSetting(SlpSettingId.EnableNutritionUSAFor2018) && 
					   cmd.m_nTableId == SlpTables.SLP_TABLE_NUTFACTCAL)
						nFilterType = SlpTables.SLP_TABLE_DEPT;
					if(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Canada && SlpUtils.GetSetting(SlpSettingId.EnableNutritionCANADAFor2019) &&
					   cmd.m_nTableId == SlpTables.SLP_TABLE_NUTFACTCAL)
						nFilterType = SlpTables.SLP_TABLE_DEPT;
					// A range of the same type that contains nRecNo jumps past its end, e.g. range
					// 100-199 with nRecNo 150 gives 200; continue only goes on to the next range.
					if (nFilterType == sRecordRange.m_nFilterType &&
					    sRecordRange.m_nStartRecNo <= nRecNo && nRecNo <= sRecordRange.m_nEndRecNo) {
						nRecNo = sRecordRange.m_nEndRecNo+1;
						bOk = true;
						continue;
					}
					else {
                        // Otherwise, for PLU, department or (in NZ/Australia) message text
                        // filtering, a range whose filter type is -1 holds department numbers, and
                        // records whose department lies inside it are skipped one by one.
                        if (nFilterType == SlpTables.SLP_TABLE_PLU || nFilterType == SlpTables.SLP_TABLE_DEPT
                            || (nFilterType == SlpTables.SLP_TABLE_MSGTEXT && SlpUtils.IsNzAust))
                        {
                            if (sRecordRange.m_nFilterType == -1)
                            {
                                // For PLUs the department comes from the zone-aware value, the
                                // same way as in the profile check.
                                if (nFilterType == SlpTables.SLP_TABLE_PLU)
                                {
                                    if (sLookupData == null)
                                    {
                                        SlpDb pScaleDb = GetDatabase(cmd);
                                        if (pScaleDb != null)
                                        {
                                            sLookupServerTable = (SlpDbServerTable)pScaleDb.GetServerTable(cmd.m_nTableId);
                                        }
                                        if (sLookupServerTable != null)
                                        {
                                            sLookupData = sLookupServerTable.GetDataTable();                      
                                            sAllServerTable = (SlpDbServerTable)sLookupServerTable.m_aChildTables[0];
                                            sPluServerClientTable = (PluTable)sLookupServerTable.m_clientTable;
                                        }
                                    }

                                    if (sLookupData != null)
                                    {
                                        DataRow row = sLookupServerTable.FindNextRow(sLookupData, nRecNo, sPluServerClientTable.MaxRecNo);
                                        if (row != null)
                                        {
                                            long lRecordNo = sPluServerClientTable.GetRecordNo(row);
                                            ArrayList pZoneRows = sPluServerClientTable.GetZoneRows(m_nPriceZone, sAllServerTable, lRecordNo);
                                            int nDept = sPluServerClientTable.GetNumericZoneValue(row, pZoneRows, SlpTables.SLP_TABLE_DEPT_DEPT, m_nPriceZone);

                                            // The department, not the record number, is compared
                                            // with the range bounds.
                                            if (sRecordRange.m_nStartRecNo <= nDept && nDept <= sRecordRange.m_nEndRecNo)
                                            {
                                                lRecordNo = nRecNo++;                            
                                                bOk = true;
                                            }
                                        }
                                    }
                                }
                                else if (nFilterType == SlpTables.SLP_TABLE_DEPT && SlpUtils.GetSetting(SlpSettingId.PluDeptFilter))
                                {
                                    // For tables filtered as departments, only when the
                                    // PluDeptFilter setting is on, the record comes from the
                                    // table's own row and the department from the PLU row with the
                                    // same number; the client table is cast as custom text or
                                    // nutrition by table id.
                                    if (sLookupData == null)
                                    {
                                        SlpDb pScaleDb = GetDatabase(cmd);
                                        if (pScaleDb != null)
                                        {
                                            sLookupServerTable = (SlpDbServerTable)pScaleDb.GetServerTable(cmd.m_nTableId);
                                        }
                                        if (sLookupServerTable != null)
                                        {
                                            sLookupData = sLookupServerTable.GetDataTable();      
                                            if((int)cmd.m_nTableId == SlpTables.SLP_TABLE_CUSTOMTEXT)
                                                sNutriFactsClientTable = (CustomTextTable)sLookupServerTable.m_clientTable;
                                            else
                                                sNutriFactsClientTable = (NutritionTable)sLookupServerTable.m_clientTable;
                                        }
                                        // The PLU server table is loaded as well because the
                                        // department value lives in PLU data.
                                        if (pScaleDb != null)
                                            sPluServerTable = (SlpDbServerTable)pScaleDb.GetServerTable(SlpTables.SLP_TABLE_PLU);
                                        if(sPluServerTable != null)
                                        {
                                            sPluData = sPluServerTable.GetDataTable();                      
                                            sPluServerClientTable = (PluTable)sPluServerTable.m_clientTable;
                                        }
                                    }

                                    if (sLookupData != null)
                                    {
                                        var pluRow1 = sLookupServerTable.FindNextRow(sLookupData, nRecNo, sPluServerClientTable.MaxRecNo);
                                        var pluRow2 = sPluServerTable.FindNextRow(sPluData, nRecNo, sPluServerClientTable.MaxRecNo);
                                        // Both rows are looked up from nRecNo; if either is
                                        // missing, this range skips nothing.
                                        if (pluRow1 != null && pluRow2 != null)
                                        {
                                            long lRecordNo = sNutriFactsClientTable.GetRecordNo(pluRow1);
                                            var nDept = sPluServerClientTable.GetNumericValue(pluRow2, SlpTables.SLP_TABLE_DEPT_DEPT);
                                            // A department inside the range steps nRecNo up by one
                                            // and forces another pass.
                                            if (sRecordRange.m_nStartRecNo <= nDept && nDept <= sRecordRange.m_nEndRecNo)
                                            {
                                                lRecordNo = nRecNo++;                            
                                                bOk = true;
                                            }
                                        }
                                    }
                                }
                                else if (nFilterType == SlpTables.SLP_TABLE_MSGTEXT
                                  && SlpUtils.IsNzAust && SlpUtils.GetSetting(SlpSettingId.PluDeptFilter))
                                {
                                    // Message text follows the same pattern: the message row gives
                                    // the record and the PLU row with the same number gives the
                                    // department; sMsgServerTable is loaded from the PLU table.
                                    if (sLookupData == null)
                                    {
                                        SlpDb pScaleDb = GetDatabase(cmd);
                                        if (pScaleDb != null)
                                        {
                                            sLookupServerTable = (SlpDbServerTable)pScaleDb.GetServerTable(cmd.m_nTableId);
                                        }
                                        if (sLookupServerTable != null)
                                        {
                                            sLookupData = sLookupServerTable.GetDataTable();
                                            sMsgClientTable = (MsgTextTable)sLookupServerTable.m_clientTable;
                                        }
                                        if (pScaleDb != null)
                                            sMsgServerTable = (SlpDbServerTable)pScaleDb.GetServerTable(SlpTables.SLP_TABLE_PLU);
                                        if (sMsgServerTable != null)
                                        {
                                            sMsgData = sMsgServerTable.GetDataTable();
                                            sPluServerClientTable = (PluTable)sMsgServerTable.m_clientTable;
                                        }
                                    }

                                    if (sLookupData != null)
                                    {
                                        var msgRow = sLookupServerTable.FindNextRow(sLookupData, nRecNo, sPluServerClientTable.MaxRecNo);
                                        var pluRow = sMsgServerTable.FindNextRow(sMsgData, nRecNo, sPluServerClientTable.MaxRecNo);
                                        if (msgRow != null && pluRow != null)
                                        {
                                            long lRecordNo = sMsgClientTable.GetRecordNo(msgRow);
                                            var nDept = sPluServerClientTable.GetNumericValue(pluRow, SlpTables.SLP_TABLE_DEPT_DEPT);
                                            if (sRecordRange.m_nStartRecNo <= nDept && nDept <= sRecordRange.m_nEndRecNo)
                                            {
                                                lRecordNo = nRecNo++;
                                                bOk = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

				// For non-serial send and price change ops, cmd.m_Tag holds a list of record
				// numbers; numbers below the list's last entry that are not in it are stepped over
				// one at a time, and the list must hold at least one entry.
				if (!cmd.m_bIsSerial && 
				    (cmd.m_nOp == SlpScaleOp.slpScaleOpSend ||
				     cmd.m_nOp == SlpScaleOp.slpScaleOpMkdPriceChange ||
				     cmd.m_nOp == SlpScaleOp.slpScaleOpPriceChange)) {
					ArrayList pDelValues = (ArrayList)cmd.m_Tag;
					// The last entry is taken as the upper bound, e.g. list {5, 9, 12} with nRecNo
					// 6 steps through 7 and 8 and stops at 9; at or past 12 no stepping happens.
					int nLastRec = Convert.ToInt32(pDelValues[pDelValues.Count-1]);
					if (nRecNo < nLastRec && !pDelValues.Contains(nRecNo)) {
						nRecNo++;
						bOk = true;
					}
				}
				// Past the command's end the loop stops, and the returned number above m_nEndRecNo
				// tells the caller the range is done.
				if (nRecNo > cmd.m_nEndRecNo) {
					bOk = false;
				}
			}
				return nRecNo;
		}

        // for long keycodes in a separate array
        public void GetNextOkFilterKeyCode(SlpScaleCmd cmd, ref string sSendCode) {			
			bool bOk = false;
			// For non-serial sends the next code comes from the list in cmd.m_Tag: the current
			// code is kept if listed, otherwise the first entry in list order that compares
			// greater is taken.
			if (!cmd.m_bIsSerial && cmd.m_nOp == SlpScaleOp.slpScaleOpSend) {
				ArrayList pDelValues = (ArrayList)cmd.m_Tag;
				if(pDelValues.Contains(sSendCode))
                    bOk = true;
				else {
					for (int i=0; i<pDelValues.Count; i++) {
						// String.CompareTo compares using the current culture, so keycode order
						// follows culture rules rather than plain ordinal order.
						if (pDelValues[i].ToString().CompareTo(sSendCode) > 0) {
							bOk = true;
							sSendCode = pDelValues[i].ToString();
							break;
						}
					}
				}
				// No later entry, or one past the end code, gives MAX_KEYCODE, which marks the end
				// of the range.
				if (!bOk || sSendCode.CompareTo(cmd.m_sEndCode) > 0) {
					sSendCode = MAX_KEYCODE;
					return;
				}
			}
			else {
				// Otherwise the table is searched only while the current code is below the end
				// code; at or past it, MAX_KEYCODE is set at the bottom.
				if (sSendCode.CompareTo(cmd.m_sEndCode) < 0) {
					SlpDbServerTable sServerTable=null;
					DataTable pData=null;
					SlpDb pScaleDb = GetDatabase(cmd);
					if (pScaleDb != null) {
						sServerTable = (SlpDbServerTable)pScaleDb.GetServerTable(cmd.m_nTableId);
					}
					if (sServerTable != null) {
						pData = sServerTable.GetDataTable();
					}
					DataRow[] dr = sServerTable.FindRows(pData, sSendCode, cmd.m_sEndCode);
					if (dr != null && dr.Length > 0) {
						// FindRows returns rows from the current code up to the end code; a first
						// row above the current code is the next one.
						if (dr[0][sServerTable.m_sIndexName].ToString().CompareTo(sSendCode) > 0) {
							sSendCode = dr[0][sServerTable.m_sIndexName].ToString();
							return;
						}
						// If the first row equals the current code, the second row is next, e.g.
						// rows "A10", "A12" with current "A10" give "A12"; a lone matching row
						// ends the range.
						if (dr[0][sServerTable.m_sIndexName].ToString().CompareTo(sSendCode) == 0 && dr.Length > 1) {
							sSendCode = dr[1][sServerTable.m_sIndexName].ToString();
							return;
						}
						sSendCode = MAX_KEYCODE;
						return;
					}
					else {
						sSendCode = MAX_KEYCODE;
						return;
					}
				}
				sSendCode = MAX_KEYCODE;
			}
		}
		
		// for keycode keyvalues in an array
		public void GetNextOkFilterKeyCode(SlpScaleCmd cmd, ref ArrayList aSendKeyValues) {
			bool bOk = false;
			// In the array form, each entry of the cmd.m_Tag list is a comma-separated key split
			// into parts, and the first entry in list order above the current key becomes the next
			// key.
			if (!cmd.m_bIsSerial && cmd.m_nOp == SlpScaleOp.slpScaleOpSend) {
				ArrayList pDelValues = (ArrayList)cmd.m_Tag;
				ArrayList pTemp = null;
				for (int i=0; i<pDelValues.Count; i++) {
					pTemp = new ArrayList(pDelValues[i].ToString().Split(','));
					if (CompareKeyArrayItem(cmd.m_nTableId, aSendKeyValues, pTemp) < 0) {
						bOk = true;
						aSendKeyValues = pTemp;
						break;
					}
				}
				// Clearing the list instead of replacing it is how the end is signalled, as
				// MAX_KEYCODE is for single codes.
				if (!bOk || CompareKeyArrayItem(cmd.m_nTableId, aSendKeyValues, cmd.m_aEndKeyValues) > 0) {
					aSendKeyValues.Clear();
					return;
				}
			}
			else {
				// The database is searched only while the current key is below the end key;
				// otherwise the list is cleared at the bottom.
				if (CompareKeyArrayItem(cmd.m_nTableId, aSendKeyValues, cmd.m_aEndKeyValues) < 0) {
					SlpDbServerTable sServerTable=null;
					DataTable pData=null;
					SlpDb pScaleDb = GetDatabase(cmd);
					if (pScaleDb != null) {
						sServerTable = (SlpDbServerTable)pScaleDb.GetServerTable(cmd.m_nTableId);
					}
					if (sServerTable != null) {
						pData = sServerTable.GetDataTable();
					}
					DataRow[] dr = sServerTable.FindRows(pData, 
						aSendKeyValues.ToArray(), cmd.m_aEndKeyValues.ToArray());
					if (dr != null && dr.Length > 0) {
						ArrayList aNextKeyValues=null;
						// Code option keys are built from the row's first three columns, the third
						// as an integer.
						if (cmd.m_nTableId == SlpTables.SLP_TABLE_CODEOPTIONS) {
							aNextKeyValues = new ArrayList();
							aNextKeyValues.Add(dr[0][0].ToString());
							aNextKeyValues.Add(dr[0][1].ToString());
							aNextKeyValues.Add(Convert.ToInt32(dr[0][2]));
						}
						// A result below zero means the current key is less than the found row,
						// as in the single-code version.
						if (CompareKeyArrayItem(cmd.m_nTableId, aSendKeyValues, aNextKeyValues) < 0) {
							aSendKeyValues = aNextKeyValues;
							return;
						}
						// If the first row equals the current key and there is a second row, the
						// second row's key is used, built the same way.
						if (CompareKeyArrayItem(cmd.m_nTableId, aSendKeyValues, aNextKeyValues) == 0 && dr.Length > 1) {
							if (cmd.m_nTableId == SlpTables.SLP_TABLE_CODEOPTIONS) {
								aNextKeyValues = new ArrayList();
								aNextKeyValues.Add(dr[1][0].ToString());
								aNextKeyValues.Add(dr[1][1].ToString());
								aNextKeyValues.Add(Convert.ToInt32(dr[1][2]));
							}
							aSendKeyValues = aNextKeyValues;
							return;
						}
						// A lone matching row, or no rows at all, ends the range with an empty
						// list.
						aSendKeyValues.Clear();
						return;
					}
					else {
						aSendKeyValues.Clear();
						return;
					}
				}
				aSendKeyValues.Clear();
			}
		}

		// non db records
		public SlpErrCode ProcessReceivedErrorLog(SlpScaleCmd cmd, byte[] aRcvData, int nDataSize) {
			SlpErrCode nRetCode = SlpErrCode.OK;
			try {
				SlpCommsSerialize comms = new SlpCommsSerialize(aRcvData, aRcvData.Length, true, this,
				                                                null, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
				SlpScaleElogEntry sErrInfo = new SlpScaleElogEntry();
				int tempDate = 0;
				bool bFound;
				// China BC4000 scales are parsed in the AC4000XT format; models not listed leave
				// the error list unchanged.
				SlpScaleModel nModel = m_nModel;
				if (SlpUtils.IsChinaBc4000(nModel))
					nModel = SlpScaleModel.AC4000XT;
				switch (nModel) {
					case SlpScaleModel.AC4000:							
					case SlpScaleModel.BC4000:							
						// AC4000 and BC4000 send one entry per reply: error id, count and a
						// six-digit date whose last two digits are the year after 2000.
						comms.ReadNumValue(ref sErrInfo.m_nErrorId);
						comms.ReadNumValue(ref sErrInfo.m_nCount);
						comms.ReadNumValue(ref tempDate);
						// USA/Canada dates are month first, e.g. 123124 gives 31 Dec 2024; others
						// are day first, e.g. 311224 gives 31 Dec 2024, since day is
						// tempDate/10000 and month is (tempDate/100)%100.
						if (SlpUtils.IsUsaCanadaBc4kAc4k(nModel))
							sErrInfo.m_dtLastEvent = new DateTime(2000+tempDate%100, tempDate/10000, (tempDate/100)%100);
						else
							sErrInfo.m_dtLastEvent = new DateTime(2000+tempDate%100, (tempDate/100)%100, tempDate/10000);
						bFound = false;
						// Entries merge by error id: a known id adds the count and takes the newer
						// date; a new id is appended, and the list is not cleared here, so totals
						// build up over replies.
						foreach (SlpScaleElogEntry sOldErrInfo in m_aScaleErrors) {
							if (sOldErrInfo.m_nErrorId == sErrInfo.m_nErrorId) {
								bFound = true;
								sOldErrInfo.m_nCount += sErrInfo.m_nCount;
								sOldErrInfo.m_dtLastEvent = sErrInfo.m_dtLastEvent;
								break;
							}
						}
						if (!bFound)
							m_aScaleErrors.Add(sErrInfo);
						break;						
					case SlpScaleModel.AstraXT:							
					case SlpScaleModel.AC4000XT:
						// XT replies carry the whole log, so the list is cleared and then filled
						// with entries read until the offset reaches nDataSize; repeated ids in
						// one reply are merged.
						m_aScaleErrors.Clear();
						while (comms.m_nOffset < nDataSize) {
							sErrInfo = new SlpScaleElogEntry();
							comms.ReadBcdValue(ref sErrInfo.m_nErrorId, 2);
							comms.SkipFiller(0, 1);
							comms.ReadBcdValue(ref sErrInfo.m_nCount, 6);
							comms.ReadBcdValue(ref tempDate, 6);
							// The date uses the day-first layout, e.g. 150324 gives 15 Mar 2024.
							sErrInfo.m_dtLastEvent = new DateTime(2000+tempDate%100, (tempDate/100)%100, tempDate/10000);
							bFound = false;
							foreach (SlpScaleElogEntry sOldErrInfo in m_aScaleErrors) {
								if (sOldErrInfo.m_nErrorId == sErrInfo.m_nErrorId) {
									bFound = true;
									sOldErrInfo.m_nCount += sErrInfo.m_nCount;
									sOldErrInfo.m_dtLastEvent = sErrInfo.m_dtLastEvent;
									break;
								}
							}
							if (!bFound)
								m_aScaleErrors.Add(sErrInfo);
						}
						break;						
					case SlpScaleModel.UNI7:							
						// UNI7 sends one event per reply with a fourteen-digit date-time, e.g.
						// 20240131143005 gives 31 Jan 2024 14:30:05.
						string dateTime="";
						comms.ReadNumStringValue(ref dateTime);

						sErrInfo.m_dtLastEvent = new DateTime(Convert.ToInt32(dateTime.Substring(0,4)),
                            Convert.ToInt32(dateTime.Substring(4,2)),
                            Convert.ToInt32(dateTime.Substring(6,2)),
                            Convert.ToInt32(dateTime.Substring(8,2)),
						                                      Convert.ToInt32(dateTime.Substring(10,2)),
                            Convert.ToInt32(dateTime.Substring(12,2)));
						
						comms.ReadNumValue(ref sErrInfo.m_nErrorId);
						comms.ReadNumValue(ref sErrInfo.m_nTableId);
						comms.ReadNumValue(ref sErrInfo.m_nTrayNo);
						comms.ReadStringValue(ref sErrInfo.m_sErrorMsg);
						
						// Each event counts as one; a known id increments its count and takes this
						// event's date, table, tray and message.
						sErrInfo.m_nCount = 1;
						bFound = false;
						foreach (SlpScaleElogEntry sOldErrInfo in m_aScaleErrors) {
							if (sOldErrInfo.m_nErrorId == sErrInfo.m_nErrorId) {
								bFound = true;
								sOldErrInfo.m_nCount++;
								sOldErrInfo.m_dtLastEvent = sErrInfo.m_dtLastEvent;
								sOldErrInfo.m_nTableId = sErrInfo.m_nTableId;
								sOldErrInfo.m_nTrayNo = sErrInfo.m_nTrayNo;
								sOldErrInfo.m_sErrorMsg = sErrInfo.m_sErrorMsg;
								break;
							}
						}
						if (!bFound)
							m_aScaleErrors.Add(sErrInfo);
						break;
				}
			}
			catch (Exception e) {
				// A malformed reply, such as a date that does not exist, throws into this handler,
				// which logs it and returns InternalSoftError.
				SlpApp.theApp.m_EventLog.LogException((Exception)e);
				nRetCode = SlpErrCode.InternalSoftError;
			}
			return nRetCode;
		}

		public SlpErrCode ProcessReceivedBackup(SlpScaleCmd cmd, byte[] aRcvData, int nDataSize) {
			SlpErrCode nRetCode = SlpErrCode.OK;
			try {
				// The raw reply is stored under the command's start record and the current send
				// record number for this model.
				SlpScaleBackup.WriteBackupRec((int)cmd.m_nStartRecNo, (int)m_nSendRecNo, 
				                              m_nModel, aRcvData);
				// The counter at m_nSendRecNo goes up by one only if that index exists in
				// m_aRecCounts; entries are boxed ints, hence the cast.
				if (m_nSendRecNo < m_aRecCounts.Count)
					m_aRecCounts[(int)m_nSendRecNo] = (int)m_aRecCounts[(int)m_nSendRecNo] + 1;
			}
			catch (Exception e) {
				SlpApp.theApp.m_EventLog.LogException((Exception)e);
				nRetCode = SlpErrCode.InternalSoftError;
			}
			return nRetCode;
		}

		/// <summary>
		/// Same as ProcessReceivedBackup, but the counter goes up by nBackupCount, e.g. 3 for a
		/// reply holding three records.
		/// </summary>
		public SlpErrCode ProcessReceivedBackupNet4(SlpScaleCmd cmd, byte[] aRcvData, int nDataSize, int nBackupCount) {
			SlpErrCode nRetCode = SlpErrCode.OK;
			try {
				SlpScaleBackup.WriteBackupRec((int)cmd.m_nStartRecNo, (int)m_nSendRecNo, 
				                              m_nModel, aRcvData);
				if (m_nSendRecNo < m_aRecCounts.Count)
					m_aRecCounts[(int)m_nSendRecNo] = (int)m_aRecCounts[(int)m_nSendRecNo] + nBackupCount;
			}
			catch (Exception e) {
				SlpApp.theApp.m_EventLog.LogException((Exception)e);
				nRetCode = SlpErrCode.InternalSoftError;
			}
			return nRetCode;
		}
		
		public SlpErrCode ProcessReceivedProgram(SlpScaleCmd cmd, byte[] aRcvData, int nDataSize) {
			SlpErrCode nRetCode = SlpErrCode.OK;
			try {
				// The reply is written to the work file selected by the command's start record
				// number.
				SlpApp.theApp.theWorkFiles.WriteToWorkFile((int)cmd.m_nStartRecNo, aRcvData);
			}
			catch (Exception e) {
				SlpApp.theApp.m_EventLog.LogException((Exception)e);
				nRetCode = SlpErrCode.InternalSoftError;
			}
			return nRetCode;
		}

		public SlpErrCode ProcessNonDbRecord(SlpScaleCmd cmd, byte[] aRcvData, int nDataSize) {
			SlpErrCode nRetCode = SlpErrCode.OK;
			// The op is the command's table id cast to SlpNonDbScaleOp; only UpdateOSResult
			// returns its own code, every other branch returns OK whatever the handler reports,
			// and unlisted ops do nothing.
			switch ((SlpNonDbScaleOp)cmd.m_nTableId) {
				case SlpNonDbScaleOp.ErrorLog:
					ProcessReceivedErrorLog(cmd, aRcvData, nDataSize);
					break;
				case SlpNonDbScaleOp.ThermConfig:
					// The scale info handlers run only when m_ScaleInfo exists; otherwise the
					// reply is dropped.
					if (m_ScaleInfo != null) {
						m_ScaleInfo.ProcessReceivedThermConfig(m_nModel, aRcvData, nDataSize);
					}
					break;
				case SlpNonDbScaleOp.HeadDist:
					if (m_ScaleInfo != null) {
						m_ScaleInfo.ProcessReceivedHeadDist(m_nModel, aRcvData, nDataSize);
					}
					break;
				case SlpNonDbScaleOp.LabelSensor:
					if (m_ScaleInfo != null) {
						m_ScaleInfo.ProcessReceivedLabelSensor(m_nModel, aRcvData, nDataSize);
					}
					break;
				case SlpNonDbScaleOp.ProgId:
					if (m_ScaleInfo != null) {
						m_ScaleInfo.ProcessReceivedProgId(m_nModel, aRcvData, nDataSize);
					}
					break;
				case SlpNonDbScaleOp.FreeMem:
					if (m_ScaleInfo != null) {
						m_ScaleInfo.ProcessReceivedFreeMem(m_nModel, aRcvData, nDataSize);
					}
					break;
				case SlpNonDbScaleOp.Program:
					ProcessReceivedProgram(cmd, aRcvData, nDataSize);
					break;
				case SlpNonDbScaleOp.HeadStatus:
					if (m_ScaleInfo != null) {
						m_ScaleInfo.ProcessReceivedHeadStatus(m_nModel, aRcvData, nDataSize);
					}
					break;
				case SlpNonDbScaleOp.Backup:
					ProcessReceivedBackup(cmd, aRcvData, nDataSize);
					break;
				case SlpNonDbScaleOp.UpdateOSResult:
					nRetCode = ProcessReceivedUpdateOSResult(cmd, aRcvData, nDataSize);
					break;
			}
			return nRetCode;
		}

		public SlpErrCode ProcessBackupRecordNet4(SlpScaleCmd cmd, byte[] aRcvData, int nDataSize, int nBackupCount) {
			// The Net4 backup result is not passed on; OK is always returned.
			ProcessReceivedBackupNet4(cmd, aRcvData, nDataSize, nBackupCount);
			return SlpErrCode.OK;
		}
    }
}
