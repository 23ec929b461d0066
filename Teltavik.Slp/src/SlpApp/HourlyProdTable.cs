/*
 * Keeps one row of hourly production totals per scale and hour, filled from scale uploads and
 * trimmed by age. Incoming data goes through GetReceiveRow for legacy protocols or
 * ProcessReceivedRecordNet4 for .net4 id/value lists. Both turn the scale's hour into a date-time,
 * find the row for that date-time and scale or create one, and add received counts to the values
 * already stored. ProcessReceivedRecord reads a legacy record body into such a row using a
 * per-model layout. The request and delete builders write outgoing messages, and Compact drops
 * rows older than the configured number of days.
 */
using System;
using System.Data;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Resource;
using System.Collections;
 
namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// Rows are keyed by Record_No (column 0) and located by ReadDate plus ScaleId (columns 1 and
	/// 2). The 18 columns declared in AddTableFields stay in step with FieldCnt and with the 18
	/// entries of HOURLYPRODFIELDSIDLIST, where the position of each .net4 id is the column it
	/// feeds.
	/// </summary>
	[Serializable]
	public class HourlyProdTable : SlpDbTable
	{
		// item data value fields Id list for .net4
		public static string[] HOURLYPRODFIELDSIDLIST = {
			
			"0000",		// Record_no
			 "3962", "0000", "3963", "3964", "3965", // ReadDate ~ Price
			
			"0000",		// targetWeight
			"0000",		// upperWeight
			"0000",		// t1Weight
			"0000",		// t2Weight
			"0000",		// warningWeight
			"0000",		// bet_qty
			"0000",		// bet_ratio
			"0000",		// avg_weight
			"0000",		// std_dev
			 "3966", "3967", "3968"			// Quantity_Sales~ Price_Sales
							
		};


		/// <summary>
		/// Row lookup format, with the date in {0} and the scale id in {1}. AddTableFields rebuilds
		/// it from the actual names of fields 1 and 2.
		/// </summary>
		private string m_sSelectFilter = "ReadDate='{0}' AND ScaleId={1}";

		public HourlyProdTable() : base()
		{
		}

		#region Properties
         
        public override int FieldCnt
        {
            get
            {
                // Equals the number of AddField calls and the length of HOURLYPRODFIELDSIDLIST.
                return 18;
            }
        }

        public override long MaxRecNo
        {
            get
            {
                return Int32.MaxValue;
            }
        }

        #endregion

        #region Methods

        public override void AddTableFields()
        {
            // These column indexes are the ones GetNumericValue and SetValue use throughout the
            // class. Columns 3 to 5 hold the basic totals. Columns 15 to 17 hold the sales totals,
            // filled only by UNI7 records and by .net4 ids 3966 to 3968.
            AddField("Record_No", dbType.dbInteger, 0);
            AddField("ReadDate", dbType.dbDate, 1);
            AddField("ScaleId", dbType.dbInteger, 2);
            AddField("Quantity", dbType.dbInteger, 3);
            AddField("Weight", dbType.dbInteger, 4);
            AddField("Price", dbType.dbInteger, 5);
            AddField("TargetWeight", dbType.dbInteger, 6);
            AddField("UpperWeight", dbType.dbInteger, 7);
            AddField("T1Weight", dbType.dbInteger, 8);
            AddField("T2Weight", dbType.dbInteger, 9);
            AddField("WarningWeight", dbType.dbInteger, 10);
            AddField("QuantityBet", dbType.dbInteger, 11);
            AddField("RatioBet", dbType.dbInteger, 12);
            AddField("AverageWeight", dbType.dbInteger, 13);
            AddField("StandardDeviation", dbType.dbInteger, 14);
            AddField("Quantity_Sales", dbType.dbInteger, 15);
            AddField("Customer_Sales", dbType.dbInteger, 16);
            AddField("Price_Sales", dbType.dbInteger, 17);

            // The filter is built here, after the fields exist, because it needs their names.
            SlpDbField dateField = GetField(1);
			SlpDbField scaleField = GetField(2);
			m_sSelectFilter = dateField.m_sName + "='{0}' AND ";
			m_sSelectFilter += scaleField.m_sName + "={1}";
		}

		/// <summary>
		/// Reads the hour at the start of a received legacy record and resolves it to a date-time.
		/// Returns the matching row for this scale, or a fresh row with bNew set that is not yet
		/// added to the table. The record's other values are not read here. Models not listed
		/// return ScaleReceiveDataInvalid with row left null.
		/// </summary>
		public override SlpErrCode GetReceiveRow(SlpScale scale, SlpDbServerTable table,
							byte[] aRcvData, out long nRecNo, out DataRow row, out bool bNew)
		{
			int nPos = 0;
			nRecNo = 0;
			row = null;
			bNew = false;
			long hour = 0;

			// BCD models decode the hour from the first two positions of aRcvData directly; the
			// others get it through the record-number readers.
			switch (scale.m_nModel)
			{
				case SlpScaleModel.AC4000:
				case SlpScaleModel.IPEMZ:
				case SlpScaleModel.SR2000:
				case SlpScaleModel.UNI7:
				case SlpScaleModel.WPL5000:
                    ReadReceiveRecNo(scale, table, aRcvData, out hour);
					break;
				case SlpScaleModel.BC4000:
					if (SlpUtils.IsChinaBc4000(scale.m_nModel))
					{
						hour = SlpConvert.Bcd2Num(aRcvData, ref nPos, 2);
					}
					else
					{
						ReadReceiveRecNo(scale, table, aRcvData, out hour);
					}
					break;
				case SlpScaleModel.AstraXT:
				case SlpScaleModel.AC4000XT:
					hour = SlpConvert.Bcd2Num(aRcvData, ref nPos, 2);
					break;
				case SlpScaleModel.AC3000:
				case SlpScaleModel.MSCU4:
					ReadReceiveIdEnqRecNo(aRcvData, 2, out hour);
					break;
				default:
					return SlpErrCode.ScaleReceiveDataInvalid;
			}

			DateTime now = DateTime.Now;
			DateTime dtProduct;
			// An hour later than the current hour is taken as yesterday's. Example: at 03:15, an
			// hour of 22 gives today's midnight minus 2 hours, i.e. yesterday 22:00, while an hour
			// of 3 gives today 03:00.
			if (hour > now.Hour)
			{
				dtProduct = now.Date - new TimeSpan((int)(24 - hour), 0, 0);
			}
			else
			{
				dtProduct = now.Date + new TimeSpan((int)hour, 0, 0);
			}

			DataTable dt = table.GetDataTable();
			// Matching on the whole-hour date-time plus scale id gives each scale one row per
			// hour, which later uploads for the same hour keep adding to.
			string sRowFilterFormat = string.Format(m_sSelectFilter, dtProduct.ToString(), scale.m_nId);
			DataRow[] ar = dt.Select(sRowFilterFormat);
			if (ar.Length > 0)
			{
				row = ar[0];
				nRecNo = GetNumericValue(row, 0);
				bNew = false;
			}
			else
			{
				// New record numbers continue from the current row count, so 40 rows give 41.
				nRecNo = dt.Rows.Count + 1;
				row = dt.NewRow();
				SetDefaults(row, nRecNo);
				SetValue(row, 1, dtProduct);
				SetValue(row, 2, scale.m_nId);
				bNew = true;
			}

			return SlpErrCode.OK;
		}

		/// <summary>
		/// Writes the message that clears hourly data on a legacy scale and sets its message
		/// number. Models with no such message return false with nMsgNo 0.
		/// </summary>
		public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
		{
			nMsgNo = 0;
			switch (ar.Model)
			{
				case SlpScaleModel.AC4000:
				case SlpScaleModel.IPEMZ:
				case SlpScaleModel.SR2000:
				case SlpScaleModel.UNI7:
					nMsgNo = 32;
					SerializeEmzValueDirect(ar, nSendRecNo);
					break;
				case SlpScaleModel.BC4000:
					if (SlpUtils.IsChinaBc4000(ar.Model))
					{
						nMsgNo = 12;
						SerializeBcdValueDirect(ar, nSendRecNo, 2);
					}
					else
					{
						nMsgNo = 32;
						SerializeEmzValueDirect(ar, nSendRecNo);
					}
					break;
				case SlpScaleModel.AstraXT:
				case SlpScaleModel.AC4000XT:
					nMsgNo = 12;
					SerializeBcdValueDirect(ar, nSendRecNo, 2);
					break;
				case SlpScaleModel.AC3000:
					// AC3000 sends only the command code: two characters for the International
					// version, four otherwise. nSendRecNo is not written for this model.
					nMsgNo = 17;
					if (ar.m_nCountryVersion == SlpCountryVersion.International)
					{
						ar.WriteValue("17");
					}
					else
					{
						ar.WriteValue("1701");
					}
					break;
				default:
					return false;
			}

			return true;
		}

		/// <summary>
		/// Writes the first request for hourly data. Legacy models get a single zero value in EMZ
		/// or BCD form. The .net4 models get a header line naming fields 3960 to 3962, then a data
		/// line of 0, the department number and 0, each line ended by CR LF.
		/// </summary>
		public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
		{
			nMsgNo = 0;
			switch (ar.Model)
			{
				case SlpScaleModel.AC4000:
				case SlpScaleModel.IPEMZ:
				case SlpScaleModel.SR2000:
				case SlpScaleModel.UNI7:
				case SlpScaleModel.WPL5000:
					nMsgNo = 2032;
					ar.WriteValue("0,");
					break;
				case SlpScaleModel.BC4000:
					if (SlpUtils.IsChinaBc4000(ar.Model))
					{
						nMsgNo = 62;
						ar.WriteBcdValue(0, 8);
					}
					else
					{
						nMsgNo = 2032;
						ar.WriteValue("0,");
					}
					break;
				case SlpScaleModel.AstraXT:
				case SlpScaleModel.AC4000XT:
					nMsgNo = 62;
					ar.WriteBcdValue(0, 8);
					break;
				case SlpScaleModel.AC3000:
					nMsgNo = 43;
					if (ar.m_nCountryVersion == SlpCountryVersion.International)
					{
						ar.WriteValue("43");
					}
					else
					{
						ar.WriteValue("4301");
					}
					break;
				case SlpScaleModel.WMAI:
				case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI8:
				case SlpScaleModel.UNI10:
				case SlpScaleModel.WMMICRO:
					nMsgNo = 32;
					ar.WriteValue(":3960,");
					ar.WriteValue(":3961,");
					ar.WriteValue(":3962");
					ar.WriteByteValue(SlpCommsSerialize.CR);
					ar.WriteByteValue(SlpCommsSerialize.LF);
					ar.WriteValue("0,");
					ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
					ar.WriteValue("0");
					ar.WriteByteValue(SlpCommsSerialize.CR);
					ar.WriteByteValue(SlpCommsSerialize.LF);
					break;
				default:
					return false;
			}

			return true;
		}

		/// <summary>
		/// Same .net4 request as in GetCommandRequestData, except the last value is sDesc instead
		/// of 0. ProcessReceivedRecordNet4 keeps the third received value in m_sNet4RequestDesc.
		/// </summary>
		public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc)
		{
			nMsgNo = 32;
			ar.WriteValue(":3960,");
			ar.WriteValue(":3961,");
			ar.WriteValue(":3962");
			ar.WriteByteValue(SlpCommsSerialize.CR);
			ar.WriteByteValue(SlpCommsSerialize.LF);
			ar.WriteValue("0,");                            // product cnt (always 0)
			ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
			ar.WriteValue(sDesc);
			ar.WriteByteValue(SlpCommsSerialize.CR);
			ar.WriteByteValue(SlpCommsSerialize.LF);

			return true;
		}

		// this function returns the field index of the given .net4 field id
		private int GetFieldsIdNet4(string sFieldId)
		{
			// Linear search that returns the position of the first matching entry as the column
			// index, or -1. Because "0000" fills the unused slots, the ids resolve as 3962→1,
			// 3963→3, 3964→4, 3965→5, 3966→15, 3967→16 and 3968→17, and "0000" resolves to 0.
			int iIndex = -1;
			for (int i = 0; i < HOURLYPRODFIELDSIDLIST.Length; i++)
			{
				if (sFieldId == HOURLYPRODFIELDSIDLIST[i].ToString())
				{
					iIndex = i;
					break;
				}
			}

			return iIndex;
		}


		/// <summary>
		/// Builds or updates one hourly row from a .net4 record given as parallel id and value
		/// lists. The hour is needed to find the row, so the lists are scanned twice: first for the
		/// hour, then to add the other values.
		/// </summary>
		public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, DataTable dt, ArrayList aFieldIdList, ArrayList aValueList, out DataRow row, out long nRecNo, ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			nRecNo = 0;
			row = null;
			long hour = 0;
			try
			{
				// find hour value
				for (int i = 0; i < aFieldIdList.Count; i++)
				{
					// Only id 3962 resolves to column 1, and its value is the hour. If it is
					// absent, hour stays 0 and the row falls on today's midnight.
					int iFieldIndex = GetFieldsIdNet4(aFieldIdList[i].ToString());
					if (iFieldIndex != -1)
					{
						if (iFieldIndex == 1)
						{
							// Values may arrive wrapped in escaped or plain quotes, and both kinds
							// are stripped before parsing. A non-numeric value throws into the
							// catch below.
							hour = Convert.ToInt64(aValueList[i].ToString().Replace("\\\"", "").Replace("\"", ""));
							break;
						}
					}
				}

				DateTime now = DateTime.Now;
				DateTime dtProduct;
				if (hour > now.Hour)
				{
					dtProduct = now.Date - new TimeSpan((int)(24 - hour), 0, 0);
				}
				else
				{
					dtProduct = now.Date + new TimeSpan((int)hour, 0, 0);
				}

				// find specified row &  if none then make a new one
				string sRowFilterFormat = string.Format(m_sSelectFilter, dtProduct.ToString(), ar.m_Scale.m_nId);
				// Same hour-to-row lookup as GetReceiveRow, but here a new row is added to dt at
				// the end of the method.
				DataRow[] ar1 = dt.Select(sRowFilterFormat);
				if (ar1.Length > 0)
				{
					row = ar1[0];
					nRecNo = GetNumericValue(row, 0);
					bIsNew = false;
				}
				else
				{
					nRecNo = dt.Rows.Count + 1;
					row = dt.NewRow();
					SetDefaults(row, nRecNo);
					SetValue(row, 1, dtProduct);
					SetValue(row, 2, ar.m_Scale.m_nId);
					bIsNew = true;
				}

				// add the new values to the dataset
				for (int i = 0; i < aFieldIdList.Count; i++)
				{
					// Values are accumulated, not overwritten: a Quantity of 10 plus a received
					// 3963 value of "5" leaves 15. The hour column is skipped because it was only
					// used to pick the row.
					int iFieldIndex = GetFieldsIdNet4(aFieldIdList[i].ToString());
					if (iFieldIndex != -1 && iFieldIndex != 1)				// skip the hour field
					{
						int nVal = Convert.ToInt32(aValueList[i].ToString().Replace("\\\"", "").Replace("\"", ""));

						int nCurVal = GetNumericValue(row, (int)iFieldIndex);
						SetValue(row, iFieldIndex, nVal + nCurVal);
					}
				}

				// Throws when fewer than three values arrive, and the catch turns that into
				// ScaleReceiveDataInvalid.
				m_sNet4RequestDesc = aValueList[2].ToString();

				// if new record then add a row to the dataset
				if (bIsNew)
				{
					// The row is added last, so a parse failure earlier leaves a new row out of
					// the table. Values already added to an existing row stay.
					dt.Rows.Add(row);
				}

				bUpdateChildren = false;
			}
			catch (Exception x)
			{
				// Any failure is logged and reported as invalid received data; row and nRecNo may
				// already be set.
				theApp.m_EventLog.LogException(x);
				nErrCode = SlpErrCode.ScaleReceiveDataInvalid;
			}

			return nErrCode;
		}


		// 자료 삭제 명령을 .net4 방시에 해당하는 형식으로 만든다.
		public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
		{
			// Only the .net4 models get a delete message, each with message number 32.
			SlpScaleModel nModel = ar.Model;
			switch (nModel)
			{
				case SlpScaleModel.UNI8:
				case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI10:
				case SlpScaleModel.WMAI:
				case SlpScaleModel.WMMICRO:
					nMsgNo = 32;
					SerializeNetDeleteData(ar, nSendRecNo, bFirst);
					break;

				default:
					nMsgNo = 0;
					return false;
			}
			return true;
		}

		/// <summary>
		/// Writes one delete line: control value 9, the department number, then nSendRecNo. The
		/// field-id header line is written only when bFirst is set, so several lines can follow one
		/// header.
		/// </summary>
		public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
		{
			if (bFirst)
			{
				ar.WriteValue(":3960,:3961,:3962");
				ar.WriteByteValue(SlpCommsSerialize.CR);
				ar.WriteByteValue(SlpCommsSerialize.LF);
			}
			ar.WriteValue("9,");										// control value:9
			ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");				// dept no 
			ar.WriteValue(nSendRecNo.ToString());						// delete count
			ar.WriteByteValue(SlpCommsSerialize.CR);
			ar.WriteByteValue(SlpCommsSerialize.LF);
		}

		/// <summary>
		/// Reads the body of a legacy hourly record into row, choosing the layout by model. Most
		/// models carry three values and UNI7 carries six. Models not listed return
		/// OperationNotSupported.
		/// </summary>
		public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, System.Data.DataRow row, long nRecNo, ref bool bUpdateChildren)
		{
			switch (ar.Model)
			{
				case SlpScaleModel.AC4000:
				case SlpScaleModel.IPEMZ:
				case SlpScaleModel.SR2000:
				case SlpScaleModel.WPL5000:
					return SerializeScaleDataAc4000(ar, row);
				case SlpScaleModel.UNI7:
					return SerializeScaleDataUni7(ar, row);
				case SlpScaleModel.BC4000:
					if (SlpUtils.IsChinaBc4000(ar.Model))
					{
						return SerializeScaleDataAc4000Xt(ar, row);
					}
					else
					{
						return SerializeScaleDataAc4000(ar, row);
					}
				case SlpScaleModel.AstraXT:
				case SlpScaleModel.AC4000XT:
					return SerializeScaleDataAc4000Xt(ar, row);
				case SlpScaleModel.AC3000:
				case SlpScaleModel.MSCU4:
					return SerializeScaleDataAc3000(ar, row);
			}

			return SlpErrCode.OperationNotSupported;
		}

		/// <summary>
		/// EMZ layout: after the record number, three values read in order are added to Quantity,
		/// Weight and Price. nPos only carries each value read.
		/// </summary>
		public SlpErrCode SerializeScaleDataAc4000(SlpCommsSerialize ar, DataRow row)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			try
			{
				int nData;
				int nPos = 0;
				SkipEmzValue(ar, 1);		// skip record no				

				nPos = SerializeEmzValueDirect(ar, nPos);
				nData = GetNumericValue(row, 3);
				SetValue(row, 3, nPos + nData);
				nPos = SerializeEmzValueDirect(ar, nPos);
				nData = GetNumericValue(row, 4);
				SetValue(row, 4, nPos + nData);
				nPos = SerializeEmzValueDirect(ar, nPos);
				nData = GetNumericValue(row, 5);
				SetValue(row, 5, nPos + nData);
			}
			catch (Exception x)
			{
				theApp.m_EventLog.LogException(x);
				// The error code separates a bad incoming record from a failure while writing.
				if (ar.IsReading)
				{
					nErrCode = SlpErrCode.ScaleReceiveDataInvalid;
				}
				else
				{
					nErrCode = SlpErrCode.InternalSoftError;
				}
			}

			return nErrCode;
		}

		/// <summary>
		/// BCD layout: the hour (width 2) and the minute-second part (width 6) are passed over,
		/// then three width-8 values are added to columns 3, 4 and 5.
		/// </summary>
		public SlpErrCode SerializeScaleDataAc4000Xt(SlpCommsSerialize ar, DataRow row)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			try
			{
				int nData;
				int nPos = 0;
				SerializeBcdValueDirect(ar, nPos, 2);			// skip hour
				SerializeBcdValueDirect(ar, nPos, 6);			// skip minute,second

				nPos = SerializeBcdValueDirect(ar, nPos, 8);
				nData = GetNumericValue(row, 3);
				SetValue(row, 3, nPos + nData);
				nPos = SerializeBcdValueDirect(ar, nPos, 8);
				nData = GetNumericValue(row, 4);
				SetValue(row, 4, nPos + nData);
				nPos = SerializeBcdValueDirect(ar, nPos, 8);
				nData = GetNumericValue(row, 5);
				SetValue(row, 5, nPos + nData);
			}
			catch (Exception x)
			{
				theApp.m_EventLog.LogException(x);
				if (ar.IsReading)
				{
					nErrCode = SlpErrCode.ScaleReceiveDataInvalid;
				}
				else
				{
					nErrCode = SlpErrCode.InternalSoftError;
				}
			}

			return nErrCode;
		}

		/// <summary>
		/// ASCII layout: a transmit number of 2 characters for International or 4 otherwise, a
		/// 2-character hour, then quantity of width 6 and weight and price of width 8.
		/// </summary>
		public SlpErrCode SerializeScaleDataAc3000(SlpCommsSerialize ar, DataRow row)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			try
			{
				int nData;
				int nPos = 0;
				if (ar.m_nCountryVersion == SlpCountryVersion.International)
				{
					ar.SkipFiller(0, 2);			// skip transmit no						
				}
				else
				{
					ar.SkipFiller(0, 4);			// skip transmit no						
				}

				int nPosTime = 0;
				SerializeAsciiValueDirect(ar, nPosTime, 2);			// skip hour
				nPos = SerializeAsciiValueDirect(ar, nPos, 6);
				nData = GetNumericValue(row, 3);
				SetValue(row, 3, nPos + nData);

				nPos = SerializeAsciiValueDirect(ar, nPos, 8);
				// With the special tare format the weight is multiplied by 10 before adding, so a
				// read 1234 adds 12340.
				if (ar.m_Scale.m_ScaleDef.m_SpecialTareFormat)
				{
					nPos *= 10;
				}
				nData = GetNumericValue(row, 4);
				SetValue(row, 4, nPos + nData);
				nPos = SerializeAsciiValueDirect(ar, nPos, 8);
				nData = GetNumericValue(row, 5);
				SetValue(row, 5, nPos + nData);
			}
			catch (Exception x)
			{
				theApp.m_EventLog.LogException(x);
				if (ar.IsReading)
				{
					nErrCode = SlpErrCode.ScaleReceiveDataInvalid;
				}
				else
				{
					nErrCode = SlpErrCode.InternalSoftError;
				}
			}

			return nErrCode;
		}

		/// <summary>
		/// Same as the AC4000 layout plus three more values, which are added to Quantity_Sales,
		/// Customer_Sales and Price_Sales.
		/// </summary>
		public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar, DataRow row)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			try
			{
				int nData;
				int nPos = 0;
				SkipEmzValue(ar, 1);		// skip record no				

				nPos = SerializeEmzValueDirect(ar, nPos);
				nData = GetNumericValue(row, 3);
				SetValue(row, 3, nPos + nData);
				nPos = SerializeEmzValueDirect(ar, nPos);
				nData = GetNumericValue(row, 4);
				SetValue(row, 4, nPos + nData);
				nPos = SerializeEmzValueDirect(ar, nPos);
				nData = GetNumericValue(row, 5);
				SetValue(row, 5, nPos + nData);
				nPos = SerializeEmzValueDirect(ar, nPos);
				nData = GetNumericValue(row, 15);
				SetValue(row, 15, nPos + nData);
				nPos = SerializeEmzValueDirect(ar, nPos);
				nData = GetNumericValue(row, 16);
				SetValue(row, 16, nPos + nData);
				nPos = SerializeEmzValueDirect(ar, nPos);
				nData = GetNumericValue(row, 17);
				SetValue(row, 17, nPos + nData);
			}
			catch (Exception x)
			{
				theApp.m_EventLog.LogException(x);
				if (ar.IsReading)
				{
					nErrCode = SlpErrCode.ScaleReceiveDataInvalid;
				}
				else
				{
					nErrCode = SlpErrCode.InternalSoftError;
				}
			}

			return nErrCode;
		}

		/// <summary>
		/// Removes rows dated before today's midnight minus the configured keep days. The kept data
		/// is moved into the lowest record numbers of the selected rows, reusing the numbers of
		/// removed rows.
		/// </summary>
		public override SlpErrCode Compact(SlpDbServerTable table)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			try
			{
				int nKeepDays = theApp.theSetup.m_GeneralSettings.m_nHourlyProdDataKeepDays;

				DateTime dtToday = DateTime.Now;
				// A keep-days value of 0 puts the cut at today's midnight, so every row from
				// earlier days is removed.
				DateTime dtTarget = dtToday.Date - new TimeSpan(nKeepDays, 0, 0, 0);

				DataTable dt = table.GetDataTable();

				SlpDbField dateField = GetField(1);
				SlpDbField keyField = GetField(0);
				string sSelectFilter = string.Format("{0} < '{1}'", dateField.m_sName, dtTarget.ToShortDateString());
				theApp.m_EventLog.LogMessage(string.Format("[Compact {0}] Condition = {1}", table.m_sName, sSelectFilter));
				string sSortFilter = keyField.m_sName + " ASC";
				DataRow[] aTargetRows = dt.Select(sSelectFilter, sSortFilter);
				// With nothing older than the cut, nothing is moved or deleted and nothing is
				// saved.
				if (aTargetRows.Length == 0)
				{
					return SlpErrCode.OK;	// no target row
				}

				DataRow[] aKeepRows;

				sSelectFilter = string.Format("{0} >= '{1}'", dateField.m_sName, dtTarget.ToShortDateString());
				sSortFilter = keyField.m_sName + " ASC";
				aKeepRows = dt.Select(sSelectFilter, sSortFilter);

				// 갱신할 부분.
				int nKeepRow = 0;
				// Step one copies kept data, all columns except the key, into the old records in
				// key order. Example: old keys 1, 2, 3 and kept keys 4, 5 holding A and B leave A
				// in key 1 and B in key 2.
				for (; nKeepRow < aKeepRows.Length && nKeepRow < aTargetRows.Length; nKeepRow++)
				{
					foreach (SlpDbField field in m_aFields)
					{
						if (field.m_nColumnIdx != 0)            // exclude key field
						{
							aTargetRows[nKeepRow][field.m_nColumnIdx] = aKeepRows[nKeepRow][field.m_nColumnIdx];
						}
					}
				}

				int nFrom = nKeepRow;
				int nGarbage = 0;
				// Old records left over after step one are deleted; in the example, key 3 goes.
				for (nKeepRow = nFrom; nKeepRow < aTargetRows.Length; nKeepRow++)
				{
					aTargetRows[nKeepRow].Delete();
					nGarbage++;
				}

				nKeepRow = nFrom;
				int nTarget = 0;
				// When kept rows outnumber old ones, the rest shift down within the kept set.
				// Example: old key 1 and kept keys 2, 3, 4 holding A, B, C; key 1 took A, now key
				// 2 takes B and key 3 takes C.
				while (nKeepRow < aKeepRows.Length)
				{
					foreach (SlpDbField field in m_aFields)
					{
						if (field.m_nColumnIdx != 0)            // exclude key field
						{
							aKeepRows[nTarget][field.m_nColumnIdx] = aKeepRows[nKeepRow][field.m_nColumnIdx];
						}
					}

					nKeepRow++;
					nTarget++;
				}

				// Kept rows whose data has moved are deleted: key 4 in the second example, keys 4
				// and 5 in the first. nGarbage counts every deleted row.
				for (; nTarget < aKeepRows.Length; nTarget++)
				{
					aKeepRows[nTarget].Delete();
					nGarbage++;
				}

				theApp.m_EventLog.LogMessage(string.Format("Target rows count: {0}", nGarbage.ToString()));
				// Deleted rows are only marked until this save writes the changes through the
				// server table.
				table.UpdateChanges(false, "", 0);
				string sMsg = string.Format(ResourceManage.GetString("MsgLogCompactProdData"), m_sName);
				theApp.m_EventLog.LogMessage(sMsg);
			}
			catch (Exception x)
			{
				theApp.m_EventLog.LogException(x);
				nErrCode = SlpErrCode.InternalSoftError;
			}

			return nErrCode;
		}
		#endregion
	}
}
