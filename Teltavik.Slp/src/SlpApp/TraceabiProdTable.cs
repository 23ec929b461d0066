using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;


namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// Collects per-lot production totals sent by scales. There is one row per day, scale, PLU,
	/// lot, GTIN, scheme and last-update time, and quantity, weight and price are summed into it.
	/// </summary>
	[Serializable()]
	public class TraceabiProdTable : SlpDbTable
	{
		/// <summary>
		/// The placeholders are filled in order with today's date, the PLU, scale id, lot, GTIN and
		/// scheme. Text values must already be wrapped in quotes because the filter is passed to
		/// DataTable.Select.
		/// </summary>
		private string m_sSelectFilter = "ReadDate='{0}' AND PluNo={1} AND ScaleId={2} AND LotNo={3} AND Gtin={4} AND SchemeNo={5}";

		#region Constructor
		public TraceabiProdTable()
		{
		}
		#endregion

		#region Overrides
		/// <summary>
		/// This is the number of fields we expect to serialize
		/// </summary>
		public override int FieldCnt
		{
			get
			{
				return 12;
			}
		}

		/// <summary>
		/// The max number of records allowable in this table
		/// </summary>
		public override long MaxRecNo
		{
			get
			{
				return 99999999;
			}
		}

		public override void AddTableFields()
		{
			AddField("RecordNo", dbType.dbInteger, 0);
			AddField("ReadDate", dbType.dbDate, 1);
			AddField("ScaleId", dbType.dbInteger, 2);
			AddField("PluNo", dbType.dbInteger, 3);
			AddField("LotNo", dbType.dbText, 4, 32);
			AddField("Gtin", dbType.dbText, 5, 16);
			AddField("SchemeNo", dbType.dbInteger, 6);
			AddField("Quantity", dbType.dbInteger, 7);
			AddField("Weight", dbType.dbInteger, 8);
			AddField("Price", dbType.dbInteger, 9);
			AddField("LastUpdatedDate", dbType.dbDate, 10);
			AddField("LastUpdateTime", dbType.dbDate, 11);
		}

		/// <summary>
		/// Finds the row for a received record, or creates a new one. The record number is the
		/// existing RecordNo, or the row count plus one for a new row.
		/// </summary>
		public override SlpErrCode GetReceiveRow(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo, out DataRow row, out bool bNew)
		{
			nRecNo = 0;
			row = null;
			bNew = false;

			long nReadDate = 0;
			long nLotNo = 0;
			string sLotNo = "";
			string sGtin = "";
			string sLastUpdateDate = "";
			string sLastUpdateTime = "000000";
			// Only UNI7 and IPEMZ scales use this path. Any other model is rejected as invalid
			// receive data.
			switch (scale.m_nModel)
			{
				case SlpScaleModel.UNI7:
				case SlpScaleModel.IPEMZ:
					ReadReceiveRecNo(scale, table, aRcvData, out nReadDate, out sLotNo, out sGtin, out nLotNo, out sLastUpdateDate, out sLastUpdateTime);
					break;
				default:
					return SlpErrCode.ScaleReceiveDataInvalid;
			}

			DataTable dt = table.GetDataTable();
			// Quotes are added if missing so the lot and GTIN become string literals in the
			// filter.
			if (sLotNo.StartsWith("\"") == false)
			{
				sLotNo = "\"" + sLotNo + "\"";
			}
			if (sGtin.StartsWith("\"") == false)
			{
				sGtin = "\"" + sGtin + "\"";
			}
			string sSelectFilter = m_sSelectFilter;
			// nReadDate fills the PluNo slot and nLotNo fills the SchemeNo slot, following the
			// filter's placeholder order.
			sSelectFilter = string.Format(sSelectFilter, DateTime.Now.Date.ToShortDateString(), nReadDate, scale.m_nId, sLotNo, sGtin, nLotNo);
			bool bFound = false;
			// DataTable.Select expects single-quoted string literals.
			sSelectFilter = sSelectFilter.Replace("\"", "'");
			DataRow[] rowarr = dt.Select(sSelectFilter);
			if (rowarr.Length > 0)
			{
				foreach (DataRow drRow in rowarr)
				{
					// A candidate counts as the same record only if its stored last-update date
					// and time match the received ones. Otherwise a new row is started for the
					// same key.
					if (IsDataExist(drRow, sLastUpdateDate, sLastUpdateTime))// is same 
					{
						row = drRow;
						nRecNo = GetNumericValue(row, 0);
						bNew = false;
						bFound = true;
					}
				}
				if (!bFound)
				{
					// Count + 1 stays unused only while record numbers run 1..N with no gaps.
					// Compact keeps them that way.
					nRecNo = dt.Rows.Count + 1;
					row = dt.NewRow();
					SetDefaults(row, nRecNo);
					bNew = true;
				}
			}
			else
			{
				nRecNo = dt.Rows.Count + 1;
				row = dt.NewRow();
				SetDefaults(row, nRecNo);
				bNew = true;
			}
			return SlpErrCode.OK;

		}

		/// <summary>
		/// Is Data exist
		/// </summary>
		/// <param name="row"></param>
		/// <param name="sUpdateDate"></param>
		/// <param name="sUpdateTime"></param>
		/// <returns></returns>
		private bool IsDataExist(DataRow row, string sUpdateDate, string sUpdateTime)
		{
			// sUpdateDate must be "yyyyMMdd". A shorter or non-numeric string throws here.
			DateTime dtDate = GetDateValue(row, 10);
			DateTime dtTempDate = new DateTime(Convert.ToInt32(sUpdateDate.Substring(0, 4)), Convert.ToInt32(sUpdateDate.Substring(4, 2)), Convert.ToInt32(sUpdateDate.Substring(6, 2)));

			DateTime dtTime = GetDateValue(row, 11);
			// Only hours and minutes are compared (the first four characters of "HHmmss"), on the
			// stored row's own date part. So a stored time of 14:05 matches a received "140533".
			DateTime dtTempTime = new DateTime(dtTime.Year, dtTime.Month, dtTime.Day,
			Convert.ToInt32(sUpdateTime.Substring(0, 2)), Convert.ToInt32(sUpdateTime.Substring(2, 2)), 0);
			
			if (dtDate == dtTempDate && dtTime == dtTempTime)
				return true;
			else
				return false;            
		}



		/// <summary>
		/// This method is called to serialize the data to send to the scale to
		/// delete the record. We only delete the core fields (i.e. no child tables).
		/// </summary>
		/// <param name="ar">the serialize class</param>
		/// <param name="nSendRecNo">The record no to delete</param>
		/// <param name="nMsgNo">The message no to send</param>
		/// <returns>whether the operation succeeded</returns>
		public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
		{
			nMsgNo = 0;
			switch (ar.Model)
			{
				case SlpScaleModel.UNI7:
					// UNI7 always supports the delete. IPEMZ supports it only with EU comms or the
					// Finland country version. Every other model returns false and nothing is
					// written.
					nMsgNo = 88;
					SerializeEmzValueDirect(ar, nSendRecNo);
					break;
				case SlpScaleModel.IPEMZ:
					if (SlpUtils.IsEUComms(ar) || ar.m_nCountryVersion == SlpCountryVersion.Finland)
					{
						nMsgNo = 88;
						SerializeEmzValueDirect(ar, nSendRecNo);
					}
					else
					{
						return false;
					}
					break;
				default:
					return false;
			}
			return true;
		}


		/// <summary>
		/// This method writes the request for the data of this table to the scale.
		/// </summary>
		/// <param name="ar">the serialize class we are writing to</param>
		/// <param name="cmd">the command we are sending</param>
		/// <param name="nMsgNo">the message no to send</param>
		/// <returns>
		/// true if we are sending data
		/// false if the scale model is not supported
		/// </returns>
		public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
		{
			nMsgNo = 0;
			switch (ar.Model)
			{
				case SlpScaleModel.UNI7:
					nMsgNo = 2088;
					// The request for UNI7 and IPEMZ is message 2088 with a single "0," parameter.
					ar.WriteValue("0,");
					break;
				case SlpScaleModel.IPEMZ:
					if (SlpUtils.IsEUComms(ar) || ar.m_nCountryVersion == SlpCountryVersion.Finland)
					{
						nMsgNo = 2088;
						ar.WriteValue("0,");
					}
					else
					{
						return false;
					}
					break;
				case SlpScaleModel.WMAI:
				case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI8:
				case SlpScaleModel.UNI10:
				case SlpScaleModel.WMMICRO:
					// Net scales get a header line listing field ids 4176 to 4178, then a request
					// line "0,dept,0". The final 0 asks for data from the start. Continued
					// requests are made by GetNextCommandRequestNet4.
					nMsgNo = 88;
					ar.WriteValue(":4176,");
					ar.WriteValue(":4177,");
					ar.WriteValue(":4178"); 
					ar.WriteByteValue(13);
					ar.WriteByteValue(10);
					ar.WriteValue("0,");
					ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
					ar.WriteValue("0");
					ar.WriteByteValue(13);
					ar.WriteByteValue(10);                    
					break;
				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// This writes the next data request to the scale, starting from the given description.
		/// </summary>
		/// <param name="ar">the serialize class we are writing to</param>
		/// <param name="cmd">the command we are sending</param>
		/// <param name="nMsgNo">the message no to send</param>
		/// <param name="sDesc">the description to continue the request from</param>
		/// <returns>
		/// true if the derived class wants to send further data to the scale
		/// false if the base class needs to send further standard stuff</returns>
		public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc)
		{
			nMsgNo = 88;
			ar.WriteValue(":4176,");
			ar.WriteValue(":4177,");
			ar.WriteValue(":4178");
			ar.WriteByteValue(13);
			ar.WriteByteValue(10);
			ar.WriteValue("0,");
			ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
			// This is the same as the first request, except the last value is the description kept
			// from the previous record, so the scale continues from there.
			ar.WriteValue(sDesc);
			ar.WriteByteValue(13);
			ar.WriteByteValue(10);
			return true;
		}

		/// <summary>
		/// Returns the position of the field id in TRACEABILITYPRODFIELDSIDLIST, which matches this
		/// table's column index, or -1 if the id is unknown.
		/// </summary>
		private int GetFieldsIdNet4(string sFieldId)
		{
			int nFieldId = -1;
			for (int i = 0; i < TRACEABILITYPRODFIELDSIDLIST.Length; i++)
			{
				if (sFieldId == TRACEABILITYPRODFIELDSIDLIST[i].ToString())
				{
					nFieldId = i;
					break;
				}
			}
			return nFieldId;
		}

		/// <summary>
		/// This method is called when we have received a record from the scale
		/// to be stored in the database. The derived class should fill in the
		/// table row fields from the serialize stream.
		/// </summary>
		/// <param name="ar">the commsrialize class we are reading/writing to</param>
		/// <param name="row">The data row we will fill in</param>
		/// <param name="nRecNo">The record no for this row</param>
		/// <param name="bUpdateChildren">To indicate update children or not</param>
		/// <returns>Wether the operation was successful</returns>
		public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, DataTable dt, ArrayList aFieldIdList, ArrayList aValueList, out DataRow row, out long nRecNo,
			ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
		{
			SlpErrCode eErr = SlpErrCode.OK;
			nRecNo = 0;
			row = null;

			long nReadDate = 0;
			long nLotNo = 0;
			string sLotNo = "";
			string sGtin = "";
			string sLastUpdateDate = "";
			string sLastUpdateTime = "000000";
			try
			{
				// check the index
				int i, index;
				// The first pass gathers only the key values, because the row has to be found
				// before the totals can be added to it.
				for (i = 0; i < aFieldIdList.Count; ++i)
				{
					index = GetFieldsIdNet4(aFieldIdList[i].ToString());
					if (index != -1)
					{
						switch (index)
						{
								// PluNo
							case 3:
								// Field index 3 (PluNo) goes into nReadDate and index 6 (SchemeNo)
								// into nLotNo. These are the same variables GetReceiveRow passes
								// into the filter.
								nReadDate = Convert.ToInt64(aValueList[i].ToString());
								break;
								//schemeno
							case 6:
								nLotNo = Convert.ToInt64(aValueList[i].ToString());
								break;
								// sLotNo
							case 4:
								sLotNo = aValueList[i].ToString();
								break;
								//sGtin
							case 5:
								sGtin = aValueList[i].ToString();
								break;
								// sLastUpdateDate
							case 10:
								sLastUpdateDate = aValueList[i].ToString();
								break;
								// sLastUpdateTime
							case 11:
								// The time can arrive without leading zeros, so it is padded to
								// "HHmmss". For example, "90500" becomes "090500".
								sLastUpdateTime = aValueList[i].ToString().PadLeft(6, '0');
								break;
						}
					}

				}

				string sSelectFilter = m_sSelectFilter;
				// When the scale sends no lot or GTIN, the empty value leaves the filter without a
				// literal. Select then throws, and the catch reports invalid data.
				sSelectFilter = string.Format(sSelectFilter, DateTime.Now.Date.ToShortDateString(), nReadDate, ar.m_Scale.m_nId, sLotNo, sGtin, nLotNo);
				bool bFound = false;
				sSelectFilter = sSelectFilter.Replace("\"", "'");
				DataRow[] rowarr = dt.Select(sSelectFilter);
				if (rowarr.Length > 0)
				{
					foreach (DataRow drRow in rowarr)
					{
						if (IsDataExist(drRow, sLastUpdateDate, sLastUpdateTime) == true)
						{
							row = drRow;
							nRecNo = GetNumericValue(row, 0);
							bIsNew = false;
							bFound = true;
						}
					}
					if (bFound == false)
					{
						nRecNo = dt.Rows.Count + 1;
						row = dt.NewRow();
						SetDefaults(row, nRecNo);
						bIsNew = true;
					}
				}
				else
				{
					nRecNo = dt.Rows.Count + 1;
					row = dt.NewRow();
					SetDefaults(row, nRecNo);
					bIsNew = true;
				}

				SetValue(row, 1, DateTime.Now.Date);
				SetValue(row, 2, ar.m_Scale.m_nId);
				SetValue(row, 3, nReadDate);
				// The key columns are stored without the quotes the scale sends.
				sLotNo = sLotNo.Trim(new char[] { '"' });
				SetValue(row, 4, sLotNo);
				sGtin = sGtin.Trim(new char[] { '"' });
				SetValue(row, 5, sGtin);
				SetValue(row, 6, nLotNo);



				// A missing or short last-update date throws here. The catch then turns it into
				// ScaleReceiveDataInvalid.
				DateTime dtLastUpdateDate = new DateTime(Convert.ToInt32(sLastUpdateDate.Substring(0, 4)), Convert.ToInt32(sLastUpdateDate.Substring(4, 2)), Convert.ToInt32(sLastUpdateDate.Substring(6, 2)));

				SetValue(row, 10, dtLastUpdateDate);

				// The time column carries today's date, so IsDataExist compares it against the
				// same day.
				DateTime dtLastUpdateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
				Convert.ToInt32(sLastUpdateTime.Substring(0, 2)), Convert.ToInt32(sLastUpdateTime.Substring(2, 2)), 0);

				SetValue(row, 11, dtLastUpdateTime);

				for (i = 0; i < aFieldIdList.Count; ++i)
				{
					index = GetFieldsIdNet4(aFieldIdList[i].ToString());
					if (index != -1)
					{
						switch (index)
						{
							// Quantity, weight and price are added to the row's current totals.
							// For a new row they are added to its defaults, so repeated matching
							// records accumulate.
							case 7:
							case 8:
							case 9:
								int nNumber = Convert.ToInt32(aValueList[i].ToString().Replace("\\\"", "").Replace("\"", ""));
								int nAdd = GetNumericValue(row, index);
								SetValue(row, index, nNumber + nAdd);
								break;
						}
					}
				}
				// keep the description for the next request
				m_sNet4RequestDesc = aValueList[2].ToString();
				// Only new rows are added to the table. A matched row is already in it and is
				// updated in place.
				if (bIsNew)
				{
					dt.Rows.Add(row);
				}
				bUpdateChildren = false;

			}
			catch (Exception ex)
			{
				theApp.m_EventLog.LogException(ex);
				eErr = SlpErrCode.ScaleReceiveDataInvalid;
			}
			return eErr;
		}

		public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
		{
			switch (ar.Model)
			{
				case SlpScaleModel.WMAI:
				case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI8:
				case SlpScaleModel.UNI10:
				case SlpScaleModel.WMMICRO:
					nMsgNo = 88;
					SerializeNetDeleteData(ar, nSendRecNo, bFirst);
					break;
				default:
					nMsgNo = 0;
					return false;
			}
			return true;
		}
		public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
		{
			if (bFirst)
			{
				// The field-id header goes out only with the first delete of a batch. Each later
				// delete adds just a "9,dept,recno" line.
				ar.WriteValue(":4176,:4177,:4178");
				ar.WriteByteValue(13);
				ar.WriteByteValue(10);
			}
			ar.WriteValue("9,");
			ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
			ar.WriteValue(nSendRecNo.ToString());
			ar.WriteByteValue(13);
			ar.WriteByteValue(10);
		}
		/// <summary>
		/// This method is called when we have received a record from the scale
		/// to be stored in the database. The derived class should fill in the
		/// table row fields from the serialize stream.
		/// </summary>
		public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
		{
			// The date and scale id are set from the server before deserializing, since the stream
			// does not carry them.
			SetValue(row, 1, DateTime.Now.Date);
			SetValue(row, 2, ar.m_Scale.m_nId);
			switch (ar.Model)
			{
				case SlpScaleModel.UNI7:
					return SerializeScaleDataUni7(ar, row);
				case SlpScaleModel.IPEMZ:
					{
						// IPEMZ uses the UNI7 layout only with EU comms or the Finland country
						// version.
						if (SlpUtils.IsEUComms(ar) || ar.m_nCountryVersion == SlpCountryVersion.Finland)
						{
							return SerializeScaleDataUni7(ar, row);
						}
						else
						{
							return SlpErrCode.OperationNotSupported;
						}
					}
				default:
					return SlpErrCode.OperationNotSupported;
			}
		}

		public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar, DataRow row)
		{
			SlpErrCode eErr = SlpErrCode.OK;
			try
			{
				int nRecNo;
				int nTemp = 0;
				if (ar.IsReading)
				{
					// The scale's own record number leads the stream. It is read and discarded.
					ar.ReadNumValue(ref nTemp);
				}

				SerializeEmzValue(ar, row, 3);// PluNo
				SerializeEmzNumStringValue(ar, row, 4);// lotno
				if (ar.IsReading)
				{
					string sTemp = GetStringValue(row, 4);
					// Quotes are removed only when they wrap both ends of the lot number. An empty
					// lot number makes Substring throw, which is reported as invalid receive data.
					if (((sTemp.Substring(0, 1) == "\"") && (sTemp.Substring(sTemp.Length - 1, 1) == "\"")))
					{
						sTemp = sTemp.Substring(1, sTemp.Length - 2);
						SetValue(row, 4, sTemp);
					}
				}
				SerializeEmzNumStringValue(ar, row, 5);// gtin
				SerializeEmzValue(ar, row, 6);// schemeno

				// nTemp receives each total in turn. The value is added to the row's stored total
				// rather than replacing it.
				nTemp = SerializeEmzValueDirect(ar, nTemp);
				nRecNo = GetNumericValue(row, 7);
				SetValue(row, 7, nTemp + nRecNo);

				nTemp = SerializeEmzValueDirect(ar, nTemp);
				nRecNo = GetNumericValue(row, 8);
				SetValue(row, 8, nTemp + nRecNo);

				nTemp = SerializeEmzValueDirect(ar, nTemp);
				nRecNo = GetNumericValue(row, 9);
				SetValue(row, 9, nTemp + nRecNo);


				SerializeEmzNumDateValue(ar, row, 10);// Lastupdate date
				SerializeEmzNumTimeValue(ar, row, 11);// Lastupdate time
			}
			catch (Exception ex)
			{
				theApp.m_EventLog.LogException(ex);
				// A failure while reading means the scale sent bad data. A failure while writing
				// is treated as an internal error.
				if (ar.IsReading)
				{
					eErr = SlpErrCode.ScaleReceiveDataInvalid;
				}
				else
				{
					eErr = SlpErrCode.InternalSoftError;
				}
			}
			return eErr;

		}

		/// <summary>
		/// This is called every day when we want to delete any records which
		/// need to be compacted down.
		/// </summary>
		/// <param name="table">the table the compaction is being carried out upon</param>
		/// <returns></returns>
		public override SlpErrCode Compact(SlpDbServerTable table)
		{
			SlpErrCode eErr = SlpErrCode.OK;
			try
			{
				int nKeepDays = theApp.theSetup.m_GeneralSettings.m_nTraceabilityProdDataKeepDays;
				// The cutoff is today minus the keep days. With 7 keep days, rows dated earlier
				// than 7 days ago are removed.
				DateTime dt = DateTime.Now.Date - new TimeSpan(nKeepDays, 0, 0, 0);
				DataTable tbl = table.GetDataTable();

				SlpDbField dateField = GetField(1);
				SlpDbField recNoField = GetField(0);
				String sConditions = String.Format("{0} < '{1}'", dateField.m_sName, dt.ToShortDateString());
				theApp.m_EventLog.LogMessage(String.Format("[Compact {0}] Condition = {1}", table.m_sName, sConditions));
				String sOrder = recNoField.m_sName + " ASC";
				DataRow[] rows = tbl.Select(sConditions, sOrder);
				// When nothing is older than the cutoff, the table is left untouched and nothing
				// is written.
				if (rows.Length == 0)
				{
					return SlpErrCode.OK;
				}

				sConditions = String.Format("{0} >= '{1}'", dateField.m_sName, dt.ToShortDateString());
				sOrder = recNoField.m_sName + " ASC";

				DataRow[] rows2 = tbl.Select(sConditions, sOrder);

				// Old rows are not deleted directly. Their low record numbers are reused for the
				// newer data and the highest numbers are deleted, so record numbers stay 1..N for
				// Count + 1. For example, with old rows 1 and 2 and newer rows 3 to 5, rows 1 and
				// 2 get the data of 3 and 4. Row 3 gets the data of 5, and rows 4 and 5 are
				// deleted.
				int i = 0;
				for (; i < rows2.Length && i < rows.Length; i++)
				{
					foreach (SlpDbField field in m_aFields)
					{
						if (field.m_nColumnIdx != 0) // no need to change primary key
							rows[i][field.m_nColumnIdx] = rows2[i][field.m_nColumnIdx];
					}
				}
				// Any old rows beyond the number of newer rows are simply deleted.
				int nBegin = i;
				int nCount = 0;
				for (; i < rows.Length; i++)
				{
					rows[i].Delete();
					nCount++;
				}
				int j = 0;
				// The remaining newer rows are shifted down over the rows whose data has already
				// been copied into old slots.
				for (i = nBegin; i < rows2.Length; i++, j++)
				{
					foreach (SlpDbField field in m_aFields)
					{
						if (field.m_nColumnIdx != 0) // no need to change primary key
							rows2[j][field.m_nColumnIdx] = rows2[i][field.m_nColumnIdx];
					}
				}
				// The trailing newer rows now hold duplicated data and are deleted.
				for (; j < rows2.Length; j++)
				{
					rows2[j].Delete();
					nCount++;
				}

				theApp.m_EventLog.LogMessage(String.Format("Target rows count: {0}", nCount.ToString()));

				// Deletions and field changes are written to the database in a single update.
				table.UpdateChanges(false, "", 0);

				string sMsg = string.Format(ResourceManage.GetString("MsgLogCompactProdData"), m_sName);
				theApp.m_EventLog.LogMessage(sMsg);

			}
			catch (Exception ex)
			{
				theApp.m_EventLog.LogException(ex);
				eErr = SlpErrCode.InternalSoftError;
			}
			return eErr;
		}

		#endregion
		/// <summary>
		/// The position of each id in this list is the column index it fills. The "0000" entries
		/// hold columns 1 and 2, which are never sent by the scale.
		/// </summary>
		public static string[] TRACEABILITYPRODFIELDSIDLIST = new string[]
		{
			"4178",   //0
			"0000",
			"0000",
			"4179",                   //3
			"4180",                  //4
			"4181",                      //5
			"4182",                      //6
			"4183",                      //7
			"4184",                      //8
			"4185",                      //9
			"4186",                      // 10
			"4187"                      // 11
		};

	}
}
