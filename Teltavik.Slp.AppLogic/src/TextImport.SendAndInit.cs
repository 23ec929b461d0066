using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.AppLogic
{
	/// <summary>
	/// Class For Text File Import Function
	/// </summary>
	public partial class TextImport
	{
		// Does not apply to prnet4 as it is sent as a different type of command (prices vs data)
		protected SlpErrCode SendToScales(System.Collections.ArrayList aModifiedRecords, System.Collections.ArrayList aDeletedRecords,
										  out int nReqId, 
										  bool bSplitCmd, out System.Collections.ArrayList scalelist, out System.Collections.ArrayList cmdlist)
		{
			// Commands are built in two lists: aCmdList goes to the non-net4 scales and
			// aAltCmdList to the net4 scales. The net4 list is kept short by a few sentinel
			// commands that carry the whole sorted key list in m_Tag.
			SlpErrCode nResult = SlpErrCode.OK;
			nReqId = -1;

			scalelist = new ArrayList();
			cmdlist = new ArrayList();

			// CAS-PDR-AS-599
			if(m_SlpClient.IsBatchMode)
			{
				// Don't populate the global command list until after the processing has completed.
				return nResult;
			}

			// aCmdList is kept sorted by key so that per-record commands reach the scale in
			// ascending key order.
			ArrayList aCmdList = new ArrayList();	// multi - serial
			ArrayList aAltCmdList = new ArrayList();// multi - parallel
			SlpScaleCmd cmd, cmdExist, cmdDel;
			bool bInserted = false;
			// The insert-and-sort loops below rely on m_aOtherScaleList and m_aNet4ScaleList, so
			// GetScaleList must run before any command is added or sent.
			GetScaleList();					// The list of scales to process gets set in GetScaleList.

			/* Delete -> Create command */
			if (m_ImportSettings.m_bDelScaleBefSend && m_nImportData == SlpDataTableId.PLU)	//DEL -> IMPORT (EXCLUDE>499)
			{
				// A key range of 0..0 stands for the whole table. It is placed first in both lists
				// so every later delete and update runs against an emptied PLU table.
				cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)m_nImportData, 0, 0);
				aCmdList.Add(cmd);

                cmdDel = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)m_nImportData, 0, 0);
				aAltCmdList.Add(cmdDel);
			}

			// Each deleted key is inserted before the first existing command whose end key is
			// greater than it, so equal keys stay in arrival order. For example, keys 7, 3, 5 end
			// up as 3, 5, 7.
			foreach (var record in aDeletedRecords)
			{
				// CAS-PDR-AS-979.5 - No delete command for records with bitmap information - file sent separately
				if (m_nImportData == SlpDataTableId.extra_msgs && DescBitmapUtil.IsCreateBitmap())
				{
					// The loop exits on the first record, so this table gets no per-record
					// deletes; its bitmap commands are built further down.
					break;
				}

                // CAS-PDR-652
                if(record is ArrayList)
                {
                    ArrayList list = (ArrayList)record;
				    cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)m_nImportData, list, list);
                }
                else if (record is string)
                {
                    cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)m_nImportData, (string)record, (string)record);
                }
				else
				{
				    // Anything that is neither an ArrayList nor a string is cast to long, so a
				    // boxed int here throws InvalidCastException.
				    cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)m_nImportData, (long)record, (long)record);
				}
				bInserted = false;

				for(int ii = 0; bInserted == false && ii < aCmdList.Count; ii++)
				{
					cmdExist = (SlpScaleCmd)aCmdList[ii];
					if (record is ArrayList && ArrayCompareTo((ArrayList)record, cmdExist.m_aEndKeyValues) >= 0)
						continue;
					else if (record is string && ((string)record).CompareTo(cmdExist.m_sEndCode) >= 0)
						continue;
					else if (record is long && ((long)record).CompareTo(cmdExist.m_nEndRecNo) >= 0)
						continue;
					else
					{
						aCmdList.Insert(ii, cmd);
						bInserted = true;
					}
				}

				if(!bInserted)
				{
					aCmdList.Add(cmd);
				}
			}

			// TEC-17032
			if (aDeletedRecords.Count > 0)	// Add the *sentinel* delete command for performance
			{
				// CAS-PDR-652 - Updated to support IZ group id (integer) and name (string)
				//
				// Reverted this change for TEC-17080 since PLU descriptor delete only supports the single 1 record number for delete.
				// The overall delete operation may be incorrect for all tables other that PLU for scales like the scps controller which
				// may need a change.

				cmdDel = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)m_nImportData, 1, 1);
				// Sentinel commands are flagged as not serial, which keeps them apart from the
				// per-record serial commands in aCmdList.
				cmdDel.m_bIsSerial = false;

				// For table 135 each record is a composite key. The records are sorted by elements
				// 0, 1 and 2, then each key is flattened to a comma-joined string. For example,
				// the key [4, 12, 3] becomes "4,12,3".
				if (m_nImportData == SlpDataTableId.Traceability)
				{
					// Sort the delete records into groups of 3
					ArrayComparerEx comparer = new ArrayComparerEx(new ArrayList() { 0, 1, 2 });
					aDeletedRecords.Sort(comparer);

					// Use a delimited string for transmission
					ArrayList list = new ArrayList();
					string sCommaDelimitedValue = string.Empty;

					foreach (ArrayList lKeys in aDeletedRecords)
					{
						sCommaDelimitedValue = string.Empty;

						for (int ii = 0; ii < lKeys.Count; ii++)
						{
							if (ii > 0)
							{
								sCommaDelimitedValue += ",";
							}

							sCommaDelimitedValue += lKeys[ii].ToString();
						}

						list.Add(sCommaDelimitedValue);
					}

					cmdDel.m_Tag = list;
				}
				else
				{
					// The plain Sort on the caller's list reorders aDeletedRecords itself, and
					// m_Tag holds that same list rather than a copy.
					aDeletedRecords.Sort();
					cmdDel.m_Tag = aDeletedRecords;
				}

				aAltCmdList.Add(cmdDel);
			}

			// nDelCnts marks where the delete block ends, so the update inserts below never move a
			// command into the delete section.
			int nDelCnts = aCmdList.Count;

			// CAS-PDR-652
			// Insert commands for new categories for new images (as applicable) - insert at the top
			if (IsIzBlendImport)
			{
				// Every modified record here must be a boxed long, because the foreach casts each
				// element to long.
				foreach (long record in aModifiedRecords)
				{
					// These extra deletes are ordered by m_nStartRecNo and are counted in the
					// delete block, so they run ahead of all updates.
					cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)m_nImportData, record, record);
					bInserted = false;

					for (int ii = 0; bInserted == false && ii < aCmdList.Count; ii++)
					{
						cmdExist = (SlpScaleCmd)aCmdList[ii];
						if (record < cmdExist.m_nStartRecNo)
						{
							aCmdList.Insert(ii, cmd);
							bInserted = true;
						}
					}

					if(!bInserted)
					{
						aCmdList.Add(cmd);
					}
				}
			}

			// The count is taken again so that the IZ blend deletes added above also fall inside
			// the delete block.
			nDelCnts = aCmdList.Count;

			SlpScaleOp nOpType = SlpScaleOp.slpScaleOpSend;
			int nDataTable = (int)m_nImportData;

			foreach (var record in aModifiedRecords)
			{
				// CAS-PDR-AS-979.5 - No commands for records with bitmap information - file sent separately
				if (m_nImportData == SlpDataTableId.extra_msgs && DescBitmapUtil.IsCreateBitmap())
				{
					// The loop exits on the first record, so per-record update commands are
					// skipped for this table.
					break;
				}

				// The op type and table are chosen inside the loop, but the values do not depend
				// on the record, so all commands in one call share them. With presentation-format
				// prices, table 1 is targeted instead of m_nImportData.
				if (IsPriceImport && m_ImportSettings.m_TextFormat == TextFormat.Presentation)	// TEC-15998.3 - Updated techniques for price file processing
				{
					nOpType = SlpScaleOp.slpScaleOpSend;
					nDataTable = 1;
				}
				else if (IsPriceImport && m_ImportSettings.m_TextFormat != TextFormat.Presentation)	// TEC-15998.3
				{
					nOpType = SlpScaleOp.slpScaleOpSend;
				}
				else if (IsMkdPriceImport)	// CAS-20114
				{
					nOpType = SlpScaleOp.slpScaleOpMkdPriceChange;	// for pr6000mkd
				}

				if(record is ArrayList)
				{
					ArrayList list = (ArrayList)record;
					cmd = new SlpScaleCmd(nOpType, nDataTable, list, list);
				}
                else if (record is string)
                {
                    cmd = new SlpScaleCmd(nOpType, nDataTable, (string)record, (string)record);
                }
				else
				{
					cmd = new SlpScaleCmd(nOpType, nDataTable, (long)record, (long)record);
				}
				bInserted = false;
				
				// The search starts at nDelCnts, so update commands are only ever ordered among
				// themselves, after all deletes.
				for(int ii = nDelCnts; bInserted == false && ii < aCmdList.Count; ii++)
				{
					cmdExist = (SlpScaleCmd)aCmdList[ii];
                    if (record is ArrayList && ArrayCompareTo((ArrayList)record, cmdExist.m_aEndKeyValues) >= 0)
						continue;
					else if (record is string && ((string)record).CompareTo(cmdExist.m_sEndCode) >= 0)
						continue;
					else if (record is long && ((long)record).CompareTo(cmdExist.m_nEndRecNo) >= 0)
						continue;
					else
					{
						aCmdList.Insert(ii, cmd);
						bInserted = true;
					}
				}

				if(!bInserted)
				{
					aCmdList.Add(cmd);
				}
			}

			// TEC-17032
			if (aModifiedRecords.Count > 0)	// Add the *sentinel* operation command for performance (update or merch update)
			{
				// nDataTable stays as m_nImportData unless the presentation-format price branch
				// set it to 1, so table 135 is only grouped when that branch did not run.
				if (nDataTable == 135)
				{
					// Sort the delete records into groups of 3
					ArrayComparerEx comparer = new ArrayComparerEx(new ArrayList() { 0, 1, 2 });
					// This sorts the caller's aModifiedRecords in place. The desc/illum loop
					// further down sees it in sorted order.
					aModifiedRecords.Sort(comparer);
				}
				else
				{
					aModifiedRecords.Sort();
				}

				if (IsPriceImport && m_ImportSettings.m_TextFormat == TextFormat.Presentation)	// TEC-15998.3 - Updated techniques for price file processing
				{
					// The sentinel's table follows the same rule as the per-record commands: table
					// 1 for presentation prices, otherwise the import table.
					cmdDel = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, 1, 1, 1);
				}
				else if (IsPriceImport && m_ImportSettings.m_TextFormat != TextFormat.Presentation)	// TEC-15998.3
				{
					cmdDel = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)m_nImportData, 1, 1);
	            }
				else if (IsMkdPriceImport)	// CAS-20114
				{
					cmdDel = new SlpScaleCmd(SlpScaleOp.slpScaleOpMkdPriceChange, (int)m_nImportData, 1, 1);	// for pr6000mkd
				}
				else
				{                 
                    cmdDel = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)m_nImportData, 1, 1);
				}

				cmdDel.m_bIsSerial = false;

				if (nDataTable == 135)
				{
					// Use a delimited string for transmission
					ArrayList list = new ArrayList();
					string sCommaDelimitedValue = string.Empty;

					foreach (ArrayList lKeys in aModifiedRecords)
					{
						sCommaDelimitedValue = string.Empty;

						for (int ii = 0; ii < lKeys.Count; ii++)
						{
							if (ii > 0)
							{
								sCommaDelimitedValue += ",";
							}

							sCommaDelimitedValue += lKeys[ii].ToString();
						}

						list.Add(sCommaDelimitedValue);
					}

					cmdDel.m_Tag = list;
				}
				else
				{
					// m_Tag holds the caller's list itself, so later changes to aModifiedRecords
					// show up in this command.
					cmdDel.m_Tag = aModifiedRecords;
				}

                aAltCmdList.Add(cmdDel);
			}

			// TEC-17651 - Repeat the image download update requests for the descriptor text in the PL tables
			// CAS-PDR-652 - TEC-17032 - sentinel covers this differently now
			if(m_nImportData == SlpDataTableId.desc || (SlpUtils.IsNzAust && m_nImportData == SlpDataTableId.illum))
			{
				// The descriptor update commands are appended after everything built so far and
				// sorted only among themselves. They target table 1 and cast each record to long.
				nDelCnts = aCmdList.Count;

				foreach (var record in aModifiedRecords)
				{
					cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, 1, (long)record, (long)record);
					bInserted = false;

					for (int ii = nDelCnts; bInserted == false && ii < aCmdList.Count; ii++)
					{
						cmdExist = (SlpScaleCmd)aCmdList[ii];
						if ((long)record < cmdExist.m_nStartRecNo)
						{
							aCmdList.Insert(ii, cmd);
							bInserted = true;
						}
					}

					if (!bInserted)
					{
						aCmdList.Add(cmd);
					}
				}
            }

            // This replaces the whole serial list with two commands: a full-table delete (0..0),
            // then an update over the table's MinRecNo..MaxRecNo range. The net4 list is left as
            // built.
            if (IsIzInstructionImport)  // Override the delete/create assembly of the command list
            {
                // CAS-PDR-652
                // New sentinel algorithm
                aCmdList = new ArrayList();
                cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)m_nImportData, 0, 0);
				aCmdList.Add(cmd);

                SlpDbTable table = m_SlpClient.GetTable(m_nImportData);
				// This dereferences table without a null check, so GetTable must return a table
				// for this import type.
				cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)m_nImportData, table.MinRecNo, table.MaxRecNo); 
				aCmdList.Add(cmd);
            }

            // CAS-PDR-AS-979.5 - This functionality impacts the import of the PLU file and the import of the PLU Label Attributes file.
            //                  - Difference rests in initial delete of data out of all records.
			if (m_nImportData == SlpDataTableId.PLU && DescBitmapUtil.IsCreateBitmap())
			{
				List<SlpScaleCmd> execBitmapCmds = new List<SlpScaleCmd>();

				if(aDeletedRecords.Count > 0)
				{
					// Unlike the other bitmap builders, the result of GetPluEmptyBitmapCmd is not
					// checked.
					GetPluEmptyBitmapCmd(aDeletedRecords, execBitmapCmds);
				}
				if(aModifiedRecords.Count > 0)
				{
					nResult = GetPluBitmapCmd(aModifiedRecords, execBitmapCmds);
					if (nResult != SlpErrCode.OK)
					{
						return nResult;
					}
				}

				if(execBitmapCmds.Count > 0)
				{
					// The bitmap commands are sorted and inserted at the front in that order, so
					// they run before every delete and update in aCmdList.
					execBitmapCmds.Sort(new SlpScaleCmdComparer());
					for (int ii = 0; ii < execBitmapCmds.Count; ii++)
					{
						aCmdList.Insert(ii, execBitmapCmds[ii]);
					}
				}
			}

			// TEC-20562 - This functionality impacts the import of the PLU Label Attributes file and the import of the Extra Label Message file.
			if (m_nImportData == SlpDataTableId.extra_msgs && DescBitmapUtil.IsCreateBitmap())
			{
				List<SlpScaleCmd> execBitmapCmds = new List<SlpScaleCmd>();

				if (aDeletedRecords.Count > 0)
				{
					nResult = GetExtraMsgEmptyBitmapCmd(aDeletedRecords, execBitmapCmds);
					if (nResult != SlpErrCode.OK)
					{
						return nResult;
					}
				}
				if (aModifiedRecords.Count > 0)
				{
					nResult = GetExtraMsgBitmapCmd(aModifiedRecords, execBitmapCmds);
					if (nResult != SlpErrCode.OK)
					{
						return nResult;
					}
				}

				if (execBitmapCmds.Count > 0)
				{
					execBitmapCmds.Sort(new SlpScaleCmdComparer());
					for (int ii = 0; ii < execBitmapCmds.Count; ii++)
					{
						aCmdList.Insert(ii, execBitmapCmds[ii]);
					}
				}
			}

			if(aCmdList.Count > 0) 
			{
				// When non-net4 scales exist they get aCmdList, and the net4 scales are handled
				// below according to bSplitCmd. With no non-net4 scales, the net4 list goes out on
				// its own.
				if (m_aOtherScaleList.Count > 0)
                {
                    nResult = m_SlpClient.RequestScaleOp(m_aOtherScaleList, aCmdList, out nReqId);
                }
				// this else if is to handle net4 scales only
				else if (m_aNet4ScaleList.Count > 0)
				{
					nResult = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, aAltCmdList, out nReqId);
				}

				// Without a split, a mixed setup sends both requests now, and nReqId and nResult
				// end up holding the net4 request's values. With a split, the net4 scales and a
				// copy of their commands are handed back to the caller to send later.
				if (!bSplitCmd)
				{
					// this if is to handle mixed setups
					if(m_aNet4ScaleList.Count > 0 && m_aOtherScaleList.Count > 0)
						nResult = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, aAltCmdList, out nReqId);
				}
				else if (m_aOtherScaleList.Count > 0) 
				{
					// Clones are returned so the caller's lists do not share storage with this
					// method's lists.
					scalelist = (ArrayList)m_aNet4ScaleList.Clone();
					cmdlist = (ArrayList)aAltCmdList.Clone();
				}
			}

            return nResult;
		}


		// TEC-17031
		protected int ArrayCompareTo(ArrayList aSrc, ArrayList aDest)
		{
			// Elements are compared pairwise up to the shorter length, and the type of each aSrc
			// element picks the comparison. Elements of other types, such as decimal or null, are
			// skipped.
			int compare = 0;

			for (int ii = 0; ii < aSrc.Count && ii < aDest.Count; ii++)
			{
				if (aSrc[ii] is string)
				{
					// ToString comparison follows the current culture, not ordinal order.
					compare = aSrc[ii].ToString().CompareTo(aDest[ii].ToString());
					if (compare != 0)
					{
						return compare;
					}
				}
				else if (aSrc[ii] is DateTime)
				{
					compare = Convert.ToDateTime(aSrc[ii]).CompareTo(Convert.ToDateTime(aDest[ii]));
					if (compare != 0)
					{
						return compare;
					}
				}
				else if (aSrc[ii] is long || aSrc[ii] is int)
				{
					compare = Convert.ToInt64(aSrc[ii]).CompareTo(Convert.ToInt64(aDest[ii]));
					if (compare != 0)
					{
						return compare;
					}
				}
			}

			// CAS-PDR-652
			// Instead of SUCCESS = 0 = default, we will perform the following number of elements comparison first
			//	[0] if count of src > count of dst; return a negative value (item in dst < item in src).
			//	[1] if count of src < count of dst; return a positive value (item in dst > item in src).
			if(aSrc.Count > aDest.Count)
				return -1;
			else if(aSrc.Count < aDest.Count)
				return 1;

			return 0;
		}

		// TEC-15998.3 - Used by price files
		protected DataOpType GetOperation(string sValue, DataOpType nDefault)
		{
			// Matching ignores case, and the keywords come from the general settings. A value that
			// matches none of them gets nDefault. A null sValue throws.
			if (sValue.ToUpper() == SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdAdd.ToUpper())
			{
				return DataOpType.Add;
			}
			else if (sValue.ToUpper() == SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdUpd.ToUpper())
			{
				return DataOpType.Update;
			}
			else if (sValue.ToUpper() == SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdDel.ToUpper())
			{
				return DataOpType.Delete;
			}

			return nDefault;
		}

		protected void AddToRecordValues(ImportField impField, string sValue, ref ArrayList aRecordValues)
		{
			// An empty field always adds null, which keeps aRecordValues aligned one-to-one with
			// the field ids. The DOUBLE branch below therefore never sees an empty string.
			if (sValue == "")
			{
				aRecordValues.Add(null);
				return;
			}

			switch (impField.m_DbField.m_nType)
			{
				case dbType.dbText:
				case dbType.dbLongBinary:
					// CAS-39965.3.2.1
					// do NOT use EmzLib.Mulilang.StrSpecialConvert to convert escaped characters
					aRecordValues.Add(sValue);
					break;
				case dbType.dbDate:
					aRecordValues.Add(SlpConvert.String2DateTime(sValue));
					break;
				case dbType.dbDecimal:
					if (sValue == "")
					{
						sValue = "0";
					}
					// Convert.ToDecimal parses using the current culture and throws
					// FormatException on text it cannot parse.
					decimal dValue = Convert.ToDecimal(sValue);
					aRecordValues.Add(dValue);
					break;
				default:
					// This is the standard situation
					bool bVal;
					int nValue;
					if (impField.m_SlpField == null)
					{
						// The decimal-digit count passed in comes from m_SlpField, or is 0 when
						// that is missing. A failed parse adds null instead of failing the import.
						nValue = SlpConvert.String2Int(sValue, 0, out bVal);
					}
					else
					{
						nValue = SlpConvert.String2Int(sValue, impField.m_SlpField.m_nDecPtDigits, out bVal);
					}
					if (bVal)
						aRecordValues.Add(nValue);
					else
						aRecordValues.Add(null);
					break;
			}
		}
		
		// CAS-21102 - a priority refactor for SQLite
		/// <summary>
		/// Initializes the establish definition of the import data and the containment for individual records.
		/// </summary>
		/// <param name="streamReader"></param>
		/// <param name="slpTable"></param>
		/// <param name="aRecordFieldIds"></param>
		/// <param name="dicRecordFieldIdsForEmzPriceList">The collection is column mapping information only used during handling of EMZ Price data type handling.</param>
		/// <param name="e"></param>
		/// <returns></returns>
		protected SlpErrCode InitImportOp(StreamReader streamReader, ref SlpDbTable slpTable, ref ArrayList aRecordFieldIds, ref Dictionary<SlpDataTableId, ArrayList> dicRecordFieldIdsForEmzPriceList, out TextImportException e)
		{
			SlpErrCode nResult = SlpErrCode.OK;
            e = null;

            slpTable = m_SlpClient.GetTable(m_nImportData);
            if (slpTable == null)
				throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", (int)m_nImportData));

			// Field definitions have to be checked before the log entry is written, so a bad
			// column mapping ends the import without logging it.
			nResult = DefineImportFields(streamReader, slpTable);
			if (nResult != SlpErrCode.OK)
			{
                e = new TextImportException(string.Format("Error determining text import data fields: {0}", SlpUtils.GetErrorMessage(nResult)));
				return nResult;
			}

			string sMessage;
			nResult = CheckImportFields(out sMessage);
			if (nResult != SlpErrCode.OK)
			{
                e = new TextImportException(sMessage);
				return nResult;
			}

			sMessage = ResourceManage.GetString("LogTextImport");
			sMessage = String.Format(sMessage, m_SlpClient.m_sUserName, SlpUtils.GetSlpDataTableName(m_nImportData), m_ImportSettings.m_sFilePath);
			SlpClient.m_EventLog.LogMessage(sMessage);

			/* Get charset of import file */
			sMessage = String.Format("  Read file encoding Info: [CodePage] = {0}, [WebName] = {1}, [EncodingName] = {2}", streamReader.CurrentEncoding.CodePage, streamReader.CurrentEncoding.WebName, streamReader.CurrentEncoding.EncodingName);
			SlpClient.m_EventLog.LogMessage(sMessage);

			// The index stays -1 when no mapped data field has field id 0, meaning the file
			// carries no record number column.
			m_nRecNoIdx = -1;
			aRecordFieldIds = new ArrayList();	// of data fields only
			dicRecordFieldIdsForEmzPriceList = new Dictionary<SlpDataTableId, ArrayList>();
            // All four price lists are pre-created so that the indexer below cannot throw
            // KeyNotFoundException for these tables. A price field from any other table would
            // still throw.
            dicRecordFieldIdsForEmzPriceList.Add(SlpDataTableId.prnet4_plu, new ArrayList());	// keeps track of which EMZ price list index has column data
            dicRecordFieldIdsForEmzPriceList.Add(SlpDataTableId.prnet4_ylu, new ArrayList());	// keeps track of which EMZ price list index has column data
            dicRecordFieldIdsForEmzPriceList.Add(SlpDataTableId.prnet4_wlu, new ArrayList());	// keeps track of which EMZ price list index has column data
            dicRecordFieldIdsForEmzPriceList.Add(SlpDataTableId.prnet4_data, new ArrayList());	// keeps track of which EMZ price list index has column data
            // CAS-39965.6
            foreach (ImportField impField in m_aImpFields)
			{
				if (impField != null && impField.IsDataField)
				{
					aRecordFieldIds.Add(impField.m_DbField.m_nFieldId);	// this can set the m_nRecNoIdx var after this loop has completed
					if(impField.m_DbField.m_nFieldId == 0)	// the record number is designated as field id: 0
					{
						m_nRecNoIdx = aRecordFieldIds.Count - 1;
					}
				}
				else if (impField != null && impField.m_bIsEmzPriceField)
				{
					dicRecordFieldIdsForEmzPriceList[(SlpDataTableId)impField.m_Table.m_nTableIdx].Add(impField.m_DbField.m_nFieldId);
					m_bIncludeEmzPriceField = true;
				}
			}

			// At least one data field has to be mapped. A file that maps only price fields is
			// rejected.
			if (aRecordFieldIds.Count == 0)
			{
				nResult = SlpErrCode.TextFormatError;
                e = new TextImportException(SlpUtils.GetErrorMessage(nResult));
                return nResult;
			}

			// CAS-21102 - Handle EMZ price file indexes
			if (m_bIncludeEmzPriceField && !m_ImportSettings.m_bIncludePriceZone && !m_ImportSettings.m_bIncludePriceMaster)
			{
				// See documentation in the column mapping screen: IMPORT_PRICE_MASTER_INDEX = 5; IMPORT_PRICE_ZONE_INDEX = 2
				dicRecordFieldIdsForEmzPriceList[SlpDataTableId.prnet4_plu].Insert(0, 0);
                dicRecordFieldIdsForEmzPriceList[SlpDataTableId.prnet4_ylu].Insert(0, 0);
                dicRecordFieldIdsForEmzPriceList[SlpDataTableId.prnet4_wlu].Insert(0, 0);
                dicRecordFieldIdsForEmzPriceList[SlpDataTableId.prnet4_data].Insert(0, 0);
            }

            return nResult;
		}

		// CAS-21036 - PL-Presentation Import Refactor
		protected SlpErrCode InitImportOpProd(StreamReader streamReader, out SlpDbTable slpTable, out ArrayList aRecordFieldIds, out Exception e)
		{
			// The out parameters must be assigned before the throw below, so the list is created
			// here and then replaced later.
			aRecordFieldIds = new ArrayList();
            e = null;

            /* Initialize variable */
            slpTable = m_SlpClient.GetProdTable(m_nImportProd);
            if (slpTable == null)
                throw new Exception(string.Format("m_SlpClient.GetProdTable({0}) returned null", (int)m_nImportProd));

            SlpErrCode nResult = DefineImportFields(streamReader, slpTable);
			if (nResult != SlpErrCode.OK)
			{
                e = new Exception(string.Format("Error determining text import data fields: {0}", SlpUtils.GetErrorMessage(nResult)));
				return nResult;
			}

			nResult = CheckImportFields(out string sMessage);
			if (nResult != SlpErrCode.OK)
			{
                e = new Exception(sMessage);
                return nResult;
			}

			sMessage = ResourceManage.GetString("LogTextImport");
			sMessage = string.Format(sMessage, m_SlpClient.m_sUserName, SlpUtils.GetSlpProdTableName(m_nImportProd), m_ImportSettings.m_sFilePath);
			SlpClient.m_EventLog.LogMessage(sMessage);

			/* Get charset of import file */
			sMessage = string.Format("  Read file encoding Info: [CodePage] = {0}, [WebName] = {1}, [EncodingName] = {2}", streamReader.CurrentEncoding.CodePage, streamReader.CurrentEncoding.WebName, streamReader.CurrentEncoding.EncodingName);
			SlpClient.m_EventLog.LogMessage(sMessage);

			m_nRecNoIdx = -1;
			aRecordFieldIds = new ArrayList();	// of data fields only
			foreach (ImportField impField in m_aImpFields)
			{
				if (impField != null && impField.IsDataField)
				{
					aRecordFieldIds.Add(impField.m_DbField.m_nFieldId);	// this can set the m_nRecNoIdx var after this loop has completed
					if(impField.m_DbField.m_nFieldId == 0)	// the record number is designated as field id: 0
					{
						m_nRecNoIdx = aRecordFieldIds.Count - 1;
					}
				}
			}

			if (aRecordFieldIds.Count == 0)
			{
				nResult = SlpErrCode.TextFormatError;
                e = new Exception(SlpUtils.GetErrorMessage(nResult));
                return nResult;
			}

			return nResult;
		}

		/// <summary>
		/// Call this method to process pricing data and store individual values by merch table number.
		/// The underlying call parses the value into decimal points per the scale record layout and adds
		/// each value as an empty string "", to ensure that list indexes always match up. 
		/// </summary>
		/// <param name="streamReader"></param>
		/// <param name="aRecords"></param>
		/// <param name="aPriceZones"></param>
		/// <param name="aPriceZoneFlags">No pricing data should get added to the priceZone list since processing is done separately.</param>
		/// <param name="aOps"></param>
		/// <param name="e"></param>
		/// <returns></returns>
		protected SlpErrCode ReadImportLines(StreamReader streamReader, ref ArrayList aRecords, ref ArrayList aPriceZones, ref ArrayList aPriceZoneFlags, ref ArrayList aOps, out TextImportException e)
		{
			// This overload passes null for the price value and field id lists, so no price column
			// handling is requested.
			ArrayList aRecordValuesForEmzPrice = null;
			Dictionary<SlpDataTableId, ArrayList> aRecordFieldIdsForEmzPriceList = null;
			return ReadImportLines(streamReader, ref aRecords, ref aPriceZones, ref aPriceZoneFlags, ref aRecordValuesForEmzPrice, ref aRecordFieldIdsForEmzPriceList, ref aOps, out e);
		}
	}

	/* End of File */
}
