/*
 * Defines two table types for data exchanged with scales: a drawer report log that scales return
 * and that is trimmed by age, and a "Gen" table keyed by GenNo that is both sent to and received
 * from scales. Each type declares its columns in AddTableFields and then answers per-model hooks.
 * UNI7, and IPEMZ for GenTable, use positional Emz serialization, while WMAI, UNI8, UNI9, UNI10
 * and WMMICRO use the Net4 text format. A Net4 exchange writes a line of ":id" field ids followed
 * by CRLF, then a data line that starts with a command value and the department number from
 * GetNet4DeptNo. Received Net4 records arrive as parallel lists of field ids and values, which the
 * GetFieldsIdNet4 lookups map onto column indices.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.SlpApp
{
    [Serializable]
 	public class DrawerReportTable : SlpDbTable
	{
		/// <summary>
		/// The position in this array is the column index: "4475" sits at index 3 (FIELD_SEQNO) and
		/// "4480" at index 8 (FIELD_RECTIME). The three "0000" entries fill indices 0 to 2, whose
		/// ReadDate and ScaleId values ProcessReceivedRecordNet4 sets itself.
		/// </summary>
		public static string[] DRAWERREPORTFIELDSIDLIST = { "0000", "0000", "0000", "4475", "4476", "4477","4478","4479","4480" };

		/// <summary>
		/// These column indices match the AddField calls below and the positions in
		/// DRAWERREPORTFIELDSIDLIST.
		/// </summary>
		private const int FIELD_RECORDNO = 0;
		private const int FIELD_READDATE = 1;
		private const int FIELD_SCALEID = 2;
		private const int FIELD_SEQNO = 3;
		private const int FIELD_NETNO = 4;
		private const int FIELD_MACNO = 5;
		private const int FIELD_OPENO = 6;
		private const int FIELD_RECDATE = 7;
		private const int FIELD_RECTIME = 8;

		public DrawerReportTable() : base() {}

        /// <summary>
        /// Matches the nine AddField calls in AddTableFields.
        /// </summary>
        public override int FieldCnt { get { return(9); } }
        public override long MaxRecNo { get { return(2147483647); } }

		/// <summary>
		/// Removes rows whose ReadDate is older than the configured keep period. It moves the newer
		/// rows' data into the older rows' slots, so the surviving data sits in the lowest
		/// Record_No slots of the two sets, and then deletes the rows left over. Returns OK when
		/// nothing is old, or InternalSoftError after logging any exception.
		/// </summary>
		public override SlpErrCode Compact(SlpDbServerTable table)
		{
			SlpErrCode eErr = SlpErrCode.OK;
			try
			{
				int nKeepDays = theApp.theSetup.m_GeneralSettings.m_nDrawerReportDataKeepDays;
				// The cutoff is today's midnight minus the keep days. With 30 days, a row read 31
				// days ago falls before the cutoff and is trimmed, while a row read exactly 30
				// days ago is kept.
				DateTime dtLDDate = DateTime.Now.Date - new TimeSpan(nKeepDays,0,0,0);
				
				DataTable table0 = table.GetDataTable();
				SlpDbField FLD_DATE = GetField(FIELD_READDATE);
				SlpDbField FLD_SEQNO = GetField(FIELD_RECORDNO);

				{
				// The filter compares the date column with the cutoff, formatted as a short date
				// string inside the DataTable expression. Both selections sort by Record_No, so
				// the copy below pairs rows in record order.
				string strSelect = string.Format("{0} < '{1}'", FLD_DATE.m_sName, dtLDDate.ToShortDateString());
				theApp.m_EventLog.LogMessage(string.Format("[Compact {0}] Condition = {1}", table.m_sName, strSelect));
				string strOrder  = FLD_SEQNO.m_sName+" ASC";
				DataRow[] aRows0 = table0.Select(strSelect,strOrder);
				if (aRows0.Length == 0)
				{
					// Nothing is old enough to trim, so no rows change and UpdateChanges is not
					// called.
					return(SlpErrCode.OK);
				}

				strSelect = string.Format("{0} >= '{1}'", FLD_DATE.m_sName, dtLDDate.ToShortDateString());
				strOrder  = FLD_SEQNO.m_sName+" ASC";
				DataRow[] aRows1 = table0.Select(strSelect, strOrder);
				int nIndex;

				// Copies each newer row, in order, onto an old row's slot, taking every column
				// except Record_No, so the slot keeps its record number and takes the newer data.
				// Example: with 3 old and 5 newer rows, newer rows 0 to 2 go into old rows 0 to 2,
				// and nIndex ends at 3.
				for (nIndex = 0; nIndex < aRows1.Length	&& nIndex < aRows0.Length;	nIndex++)
				{
					foreach(SlpDbField fl in m_aFields)
					{
						if (fl.m_nColumnIdx != FIELD_RECORDNO)
						{
							aRows0[nIndex][fl.m_nColumnIdx] =aRows1[nIndex][fl.m_nColumnIdx];
						}
					}
				}
				// nStart counts how many newer rows were moved, and nRow counts deletions for the
				// log. With 5 old and 2 newer rows, old rows 2 to 4 are deleted here.
				int nStart = nIndex; int nRow = 0;
				for (nIndex = nStart; nIndex < aRows0.Length; nIndex++)
				{
					aRows0[nIndex].Delete(); nRow++;
				}
				
				// Newer rows not yet moved slide down to the front of aRows1. Continuing the
				// 3-old, 5-newer case, rows 3 and 4 are copied into aRows1[0] and [1], and nStart
				// ends at 2.
				for (nIndex = nStart,nStart = 0; nIndex < aRows1.Length;  nIndex++,nStart++)
				{
					foreach(SlpDbField fl in m_aFields)
					{
						if (fl.m_nColumnIdx != FIELD_RECORDNO)
						{
							aRows1[nStart][fl.m_nColumnIdx] = aRows1[nIndex][fl.m_nColumnIdx];
						}
					}
				}
				// Rows from nStart onward now duplicate data held elsewhere and are deleted. That
				// is indices 2 to 4 in the 3-and-5 case, and both newer rows in the 5-and-2 case,
				// whose data already sits in old rows 0 and 1 (5 deletions in total).
				for (; nStart < aRows1.Length;  nStart++)
				{
					aRows1[nStart].Delete(); nRow++;
				}
				theApp.m_EventLog.LogMessage(string.Format("Target rows count: {0}",nRow.ToString()));
				// Writes the edits and deletions back through the server table in one call, after
				// all rows have been rearranged.
				table.UpdateChanges(false, "", 0);
				}

				string strRes = string.Format(ResourceManage.GetString("MsgLogCompactProdData"), m_sName);
 				theApp.m_EventLog.LogMessage(strRes);
			}
			catch (Exception ex)
			{
				theApp.m_EventLog.LogException(ex);
				eErr = SlpErrCode.InternalSoftError;
			}
			return(eErr);
		}
		
		/// <summary>
		/// "Record_No" (FIELD_RECORDNO) is the row's own number and is never overwritten by
		/// Compact, while "RecordNo" (FIELD_SEQNO) holds the number the scale sends.
		/// </summary>
		public override void AddTableFields()
		{
			AddField("Record_No", dbType.dbInteger, FIELD_RECORDNO);

			AddField("ReadDate", dbType.dbDate, FIELD_READDATE);
			AddField("ScaleId", dbType.dbInteger, FIELD_SCALEID);
			AddField("RecordNo", dbType.dbInteger, FIELD_SEQNO);
			AddField("NetworkNo", dbType.dbInteger, FIELD_NETNO);
			AddField("MachineNo", dbType.dbInteger, FIELD_MACNO);
			AddField("OperatorNo", dbType.dbInteger, FIELD_OPENO);
			AddField("RecDate", dbType.dbDate, FIELD_RECDATE);
			AddField("RecTime", dbType.dbDate, FIELD_RECTIME);

		}

		/// <summary>
		/// Only UNI7 supports deletion through this path: message 0x004b carries nSendRecNo as a
		/// single value. Other models return false with nMsgNo 0.
		/// </summary>
		public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            nMsgNo = 0;
            if (ar.Model == SlpScaleModel.UNI7)
			{
				nMsgNo = 0x004b;
				SerializeEmzValueDirect(ar, nSendRecNo);
				return true;
			}
			else
			{
                return (false);
			}
		}

        /// <summary>
        /// Builds the first read request. UNI7 uses message 2075 with a lone "0,". The Net4 models
        /// use 0x004b with a field-id line for 4473, 4474 and 4475, then the data line
        /// "0,&lt;dept&gt;,0". Other models return false.
        /// </summary>
        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
		{
			nMsgNo = 0;

			switch(ar.Model)   
			{
				case SlpScaleModel.UNI7:
				{
					// command request
					nMsgNo = 2075;
					ar.WriteValue("0,");
				}
				break;
                case SlpScaleModel.WMAI:
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
				case SlpScaleModel.WMMICRO:
				{
					// command request
					nMsgNo = 0x004b;
					ar.WriteValue(":4473,");
					ar.WriteValue(":4474,");
					ar.WriteValue(":4475");
					ar.WriteByteValue(0x0d);
					ar.WriteByteValue(0x0a); 
					ar.WriteValue("0,"); 
					ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString()+","); 
					ar.WriteValue("0");
					ar.WriteByteValue(0x0d);
					ar.WriteByteValue(0x0a);
				}
				break;
				default:
				{
					return(false);
				}
			}
			return(true);
		}
	
		/// <summary>
		/// Writes the same two lines as the Net4 request in GetCommandRequestData, except that the
		/// data line ends with sDesc instead of "0". nMsgNo is set without checking the model.
		/// </summary>
		public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd , out int nMsgNo , string sDesc)
		{
			nMsgNo = 0x004b;
			ar.WriteValue(":4473,");
			ar.WriteValue(":4474,");
			ar.WriteValue(":4475");
			ar.WriteByteValue(0x0d);
			ar.WriteByteValue(0x0a); 
			ar.WriteValue("0,"); 
			ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString()+",");
			ar.WriteValue(sDesc);
			ar.WriteByteValue(0x0d);
			ar.WriteByteValue(0x0a);
			return(true);
		}

		/// <summary>
		/// Returns the position of sFieldId in DRAWERREPORTFIELDSIDLIST, which is its column index,
		/// or -1 when the id is not listed. For example, "4477" gives 5 (FIELD_MACNO).
		/// </summary>
		private int GetFieldsIdNet4(string sFieldId)
		{
			int nRet = -1;

			for(int i = 0; i < DRAWERREPORTFIELDSIDLIST.Length; i++)
			{
				if(sFieldId == DRAWERREPORTFIELDSIDLIST[i].ToString())
				{
					nRet = i;
					break;
				}
			}
			return nRet;
		}

		/// <summary>
		/// Builds a new row from one Net4 record: the record number is the current row count plus
		/// one, ReadDate is today and ScaleId is the sending scale. Any parse failure, including a
		/// missing date or time, is logged and returns ScaleReceiveDataInvalid before the row is
		/// added.
		/// </summary>
		public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, DataTable dt, System.Collections.ArrayList aFieldIdList, System.Collections.ArrayList aValueList, out DataRow row, out long nRecNo, ref bool bUpdateChildren, ref bool bIsNew , bool bCompare)
		{
			SlpErrCode eErr = SlpErrCode.OK;
			nRecNo = 0;
			row = null;
			bIsNew = true;
			try
			{
				nRecNo = dt.Rows.Count + 1;
				row = dt.NewRow();
				SetDefaults(row, nRecNo);
				SetValue(row, FIELD_READDATE, DateTime.Now.Date);
				SetValue(row, FIELD_SCALEID, ar.m_Scale.m_nId);
				
				string			strYMD	=	"";
				string			strHMS	=	"";
				for (int idx = 0; idx < aFieldIdList.Count; idx++)
				{
				   // Ids not in the list are skipped. Date and time are held as text until all
				   // values are read, because both are needed to build one DateTime.
				   int nfieldId =GetFieldsIdNet4(aFieldIdList[idx].ToString());
					if ( nfieldId != -1 )
					{
						if (nfieldId == FIELD_RECDATE)
						{
							strYMD = aValueList[idx].ToString().Trim();
						}
						else
						{
							if (nfieldId == FIELD_RECTIME)
							{
								strHMS = aValueList[idx].ToString().Trim();

							}
							else
							{
								// Numeric values may arrive quoted, either as \" or as ", so both
								// forms are stripped before parsing. A non-numeric value throws
								// and ends the record.
								int val = Convert.ToInt32(aValueList[idx].ToString().Replace("\\\"", "").Replace("\"",""));
								SetValue(row, nfieldId, val);
							}
						}
					}
				}

				// Build Datetime from string fields 
				strHMS = strHMS.PadLeft(4, '0');

				// The time text above is padded to four digits, so "930" becomes "0930" and gives
				// 09:30. The date text is read as YYYYMMDD, and seconds are set to 0.
				DateTime	dtDateTime = new DateTime(Convert.ToInt32(strYMD.Substring(0, 4)), 
					Convert.ToInt32(strYMD.Substring(4, 2)), 
					Convert.ToInt32(strYMD.Substring(6, 2)), 
					Convert.ToInt32(strHMS.Substring(0, 2)), 
					Convert.ToInt32(strHMS.Substring(2, 2)), 0);

				// Both columns receive the same full value, date and time together.
				SetValue(row, FIELD_RECDATE, dtDateTime);
				SetValue(row, FIELD_RECTIME, dtDateTime);
				
				// The third value of the record is kept in m_sNet4RequestDesc. It is read after
				// parsing, so a record with fewer than three values fails here and is not added.
				m_sNet4RequestDesc = aValueList[2].ToString();
				// bIsNew is set true at the top and never changed, so every record that parses is
				// appended.
				if (bIsNew)
				{
					dt.Rows.Add(row);
				}
				bUpdateChildren = false;
			}
			catch (Exception e)
			{
				theApp.m_EventLog.LogException(e);
				eErr = SlpErrCode.ScaleReceiveDataInvalid;
			}
			return(eErr);
		}

        /// <summary>
        /// Net4 deletion uses message 0x004b. Other models return false with nMsgNo 0.
        /// </summary>
        public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst , out int nMsgNo)
        {
			switch(ar.Model)   
			{
				case SlpScaleModel.WMAI:
				case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI8:
				case SlpScaleModel.UNI10:
				case SlpScaleModel.WMMICRO:
				{
					// command request
					nMsgNo = 0x004b;
					SerializeNetDeleteData(ar, nSendRecNo, bFirst);
				}
				break;
				default:
				{
					nMsgNo = 0;
					return(false);
				}
			}
			return(true);
        }

		/// <summary>
		/// Writes a delete request: the field-id line only when bFirst is true, then
		/// "9,&lt;dept&gt;,&lt;record&gt;" and CRLF. For department 3 and record 12, the data line
		/// is "9,3,12".
		/// </summary>
		public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo , bool bFirst)
		{
		if (bFirst)
		{
			//---- DBField ids ("4473","4474","4475")
			ar.WriteValue(":4473,:4474,:4475");
			ar.WriteByteValue(0x0d);
			ar.WriteByteValue(0x0a); 
        }

		// command
		ar.WriteValue("9,");
		ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString()+","); 
		ar.WriteValue(nSendRecNo.ToString());
		ar.WriteByteValue(0x0d);
		ar.WriteByteValue(0x0a);
		}

		/// <summary>
		/// Prepares a detached row numbered one past the current row count. The row is not added to
		/// the table here.
		/// </summary>
		public override SlpErrCode GetReceiveRow(SlpScale scale, SlpDbServerTable table,
									byte[] aRcvData, out long nRecNo, out DataRow row, out bool bNew)
		{
			nRecNo = 0;
			row = null;
			bNew = true;
			DataTable dt = table.GetDataTable();
			nRecNo = dt.Rows.Count + 1;
			row = dt.NewRow();
			SetDefaults(row, nRecNo);
			return(SlpErrCode.OK);
		}

		/// <summary>
		/// Only UNI7 records are parsed. Other models return OperationNotSupported without reading
		/// anything.
		/// </summary>
		public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
		{
			if (ar.Model == SlpScaleModel.UNI7)
			{
				return(SerializeScaleDataUni7(ar, row));
			}
			return(SlpErrCode.OperationNotSupported);
		}

		/// <summary>
		/// Reads four numbers in the scale's field order, then date and time as digit strings,
		/// using only the hours and minutes of the time. Unlike the Net4 path, ReadDate is the
		/// record's own date rather than today. An error while reading returns
		/// ScaleReceiveDataInvalid, and an error while writing returns InternalSoftError.
		/// </summary>
		public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar, DataRow row)
		{
			SlpErrCode eErr = SlpErrCode.OK;
			try
			{
				SerializeEmzValue(ar, row, FIELD_SEQNO);
				SerializeEmzValue(ar, row, FIELD_NETNO);
				SerializeEmzValue(ar, row, FIELD_MACNO);
				SerializeEmzValue(ar, row, FIELD_OPENO);

				string			strDate	=	"";
				string			strTime	=	"";
				ar.ReadNumStringValue(ref strDate);
				ar.ReadNumStringValue(ref strTime); // hhmmss
				DateTime		dtDateTime = new DateTime(Convert.ToInt32(strDate.Substring(0, 4)),
					Convert.ToInt32(strDate.Substring(4, 2)), Convert.ToInt32(strDate.Substring(6, 2)),
					Convert.ToInt32(strTime.Substring(0, 2)), Convert.ToInt32(strTime.Substring(2, 2)), 0);

				SetValue(row, FIELD_RECDATE, dtDateTime);
				SetValue(row, FIELD_RECTIME, dtDateTime);
				SetValue(row, FIELD_READDATE, dtDateTime.Date);
				SetValue(row, FIELD_SCALEID, ar.m_Scale.m_nId);
			}
			catch (Exception e)
			{
				theApp.m_EventLog.LogException(e);
				if (ar.IsReading)
				{
					eErr = SlpErrCode.ScaleReceiveDataInvalid;
				}
				else
				{
					eErr = SlpErrCode.InternalSoftError;
				}
			}

			return(eErr);
		}
	}

    #region GenTable class

    [Serializable]
	public class GenTable: SlpDbTable
	{
		/// <summary>
		/// The index in this array is the column index, so "4108" maps to GenNo (0) and "4112" to
		/// AttributeId (4). The request lines also name 4106 and 4107, which are not mapped here
		/// and are ignored when received.
		/// </summary>
		public static string[] GENFIELDSIDLIST = new string[]{
			"4108", "4109", "4110", "4111", "4112" };

		private const int FIELD_GENNO = 0;
		private const int FIELD_TITLETEXT = 1;
		private const int FIELD_STARTPOS = 2;
		private const int FIELD_STOPPOS = 3;
		private const int FIELD_ATTRIBUTEID = 4;

		public GenTable() : base() {}

        public override int FieldCnt { get { return(5); } }
		public override long MaxRecNo { get { return(9999); } }

		public override void AddTableFields()
		{
			AddField("GenNo", dbType.dbInteger,  FIELD_GENNO);
			// TitleText is the only text column, and IsStringValue picks it out by its index 1.
			AddField("TitleText", dbType.dbText, FIELD_TITLETEXT, 34);
			AddField("StartPos", dbType.dbInteger, FIELD_STARTPOS);
			AddField("StopPos", dbType.dbInteger, FIELD_STOPPOS);
			AddField("AttributeId", dbType.dbInteger, FIELD_ATTRIBUTEID);
		}

		/// <summary>
		/// Sets only GenNo, so the record number becomes the key that ProcessReceivedRecordNet4
		/// looks up.
		/// </summary>
		public override void SetDefaults(DataRow dataRow, long nRecNo)
		{
			SetValue(dataRow, FIELD_GENNO, nRecNo);
		}

        /// <summary>
        /// Builds the first read request. IPEMZ and UNI7 use message 2084 with "0,". The Net4
        /// models use 0x0054 with a field-id line for 4106, 4107 and 4108 and the data line
        /// "0,&lt;dept&gt;,0". Other models return false.
        /// </summary>
        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.IPEMZ:
                case SlpScaleModel.UNI7:
                {
                    // command request
                    nMsgNo = 2084;
                    ar.WriteValue("0,");
                    break;
                }

				case SlpScaleModel.WMAI:
				case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI8:
				case SlpScaleModel.UNI10:
				case SlpScaleModel.WMMICRO:
				{
					// command request
					nMsgNo = 0x0054;
					ar.WriteValue(":4106,");
					ar.WriteValue(":4107,");
					ar.WriteValue(":4108");
					ar.WriteByteValue(0x0d);
					ar.WriteByteValue(0x0a); 
					ar.WriteValue("0,"); 
					ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString()+","); 
					ar.WriteValue("0");
					ar.WriteByteValue(0x0d);
					ar.WriteByteValue(0x0a);
				}
				break;

                default:
                {
                    return (false);
                }
            }
            return (true);
        }

		/// <summary>
		/// Builds the continuation request: the same as the Net4 request above, with sDesc in place
		/// of the final "0". The model is not checked.
		/// </summary>
		public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd , out int nMsgNo , string sDesc)
		{
			nMsgNo = 0x0054;
			ar.WriteValue(":4106,");
			ar.WriteValue(":4107,");
			ar.WriteValue(":4108");
			ar.WriteByteValue(0x0d);
			ar.WriteByteValue(0x0a); 
			ar.WriteValue("0,"); 
			ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString()+",");
			ar.WriteValue(sDesc);
			ar.WriteByteValue(0x0d);
			ar.WriteByteValue(0x0a);
			return(true);
		}

		/// <summary>
		/// IPEMZ qualifies only under EU comms or the Finland country version, while UNI7 always
		/// qualifies. Both send message 0x0054 with the value 0, whatever nSendRecNo is.
		/// </summary>
		public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            nMsgNo = 0;
            switch (ar.Model)
			{
				case SlpScaleModel.IPEMZ:
                {
                    if (SlpUtils.IsEUComms(ar) || (ar.m_nCountryVersion == SlpCountryVersion.Finland))
					{
						nMsgNo = 0x0054;
						SerializeEmzValueDirect(ar, 0);
						return true;
					}
                    return (false); 
                }
				case SlpScaleModel.UNI7:
				{
					nMsgNo = 0x0054;
					SerializeEmzValueDirect(ar, 0);
					return true;
				}
                default: return (false);
            }
        }
		
		/// <summary>
		/// Numbers the row the same way as DrawerReportTable.GetReceiveRow, but this class's
		/// SetDefaults also writes the number into GenNo.
		/// </summary>
		public override SlpErrCode GetReceiveRow(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo,
											out DataRow row, out bool bNew)
		{
			nRecNo = 0;
			row = null;
			bNew = true;
			DataTable dt = table.GetDataTable();
			nRecNo = dt.Rows.Count + 1;
			row = dt.NewRow();
			SetDefaults(row, nRecNo);
			return(SlpErrCode.OK);
		}

		/// <summary>
		/// Sending uses message 1084 under the same model rules as GetScaleDeleteData. It succeeds
		/// only if SerializeScaleDataUni7 returns OK.
		/// </summary>
		public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
        {
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.IPEMZ:
                {
                    if (SlpUtils.IsEUComms(ar) || (ar.m_nCountryVersion == SlpCountryVersion.Finland))
					{
						nMsgNo = 1084;
						return(SerializeScaleDataUni7(ar, row) == SlpErrCode.OK);
					}
					else
					{
						return (false);
					}
                }
                case SlpScaleModel.UNI7:
                {
                    nMsgNo = 1084;
                    return (SerializeScaleDataUni7(ar, row) == SlpErrCode.OK);
                }
                default: return (false);
            }
        }

		/// <summary>
		/// The same field sequence serves both directions: GetScaleSendData calls it to write a
		/// row, and ProcessReceivedRecord calls it to read one. The title takes 32 characters and
		/// is followed by the three numeric fields.
		/// </summary>
		public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar, DataRow row)
		{
			SlpErrCode eErr = SlpErrCode.OK;
			try
			{
				SerializeEmzStringValue(ar, row, FIELD_TITLETEXT, 32);
				SerializeEmzValue(ar, row, FIELD_STARTPOS);
				SerializeEmzValue(ar, row, FIELD_STOPPOS);
				SerializeEmzValue(ar, row, FIELD_ATTRIBUTEID);
			}
			catch (Exception e)
			{
				theApp.m_EventLog.LogException(e);
				if (ar.IsReading)
				{
					eErr = SlpErrCode.ScaleReceiveDataInvalid;
				}
				else
				{
					eErr = SlpErrCode.InternalSoftError;
				}
			}
			return(eErr);
		}

		/// <summary>
		/// Runs the field sequence once for each step of four in i, as long as i does not exceed
		/// nRealCount. A count of 8 gives passes at 0, 4 and 8; 0 gives one pass; a negative count
		/// gives none. Every pass uses the same row's columns.
		/// </summary>
		public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar, DataRow row , int nRealCount)
		{
			SlpErrCode eErr = SlpErrCode.OK;
			try
			{
				for (int i = 0; i <= nRealCount; i += 3, i++)
				{
					SerializeEMZStringToValue(ar, row, FIELD_TITLETEXT, 32);
					SerializeEmzValue(ar, row, FIELD_STARTPOS);
					SerializeEmzValue(ar, row, FIELD_STOPPOS);
					SerializeEmzValue(ar, row, FIELD_ATTRIBUTEID);
				}
			}
			catch (Exception e)
			{
				theApp.m_EventLog.LogException(e);
				if (ar.IsReading)
				{
					eErr = SlpErrCode.ScaleReceiveDataInvalid;
				}
				else
				{
					eErr = SlpErrCode.InternalSoftError;
				}
			}
			return(eErr);
		}

		/// <summary>
		/// IPEMZ records are read only under EU comms or the Finland version. In any other case,
		/// and for models other than UNI7, OperationNotSupported is returned without reading.
		/// </summary>
		public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
		{
			SlpErrCode eErr = SlpErrCode.OK;
			switch (ar.Model)
			{
				case SlpScaleModel.IPEMZ:
				{
					if (SlpUtils.IsEUComms(ar) || (ar.m_nCountryVersion == SlpCountryVersion.Finland))
					{
						eErr = SerializeScaleDataUni7(ar, row);
						break;
					}
					return (SlpErrCode.OperationNotSupported);
				}
				case SlpScaleModel.UNI7:
				{
					eErr = SerializeScaleDataUni7(ar, row);
					break;
				}
				default: return(SlpErrCode.OperationNotSupported);
			}
			return(eErr);
		}

		/// <summary>
		/// The record number is taken from nCount, not from the received bytes.
		/// </summary>
		public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo, int nCount)
		{
			nRecNo = nCount;
			return(SlpErrCode.OK);
		}

		public override bool GetNeedSkip(SlpCommsSerialize ar,int SkipCount)
		{
			SkipEmzValue(ar, SkipCount);
			return true;
		}


	    /// <summary>
	    /// Writes a Net4 line shaped like a data line: command value 1, the department number and
	    /// nSkipNo, then skips SkipCount values through SkipEmzValue, then writes CRLF.
	    /// </summary>
	    public override bool GetNeedSkipNet4(SlpCommsSerialize ar,int SkipCount, int nScaleId, int nSkipNo)
	    {
		    int nVal = 1;
		    SerializeEmzValueDirect(ar, nVal);
		    int nDeptNo=GetNet4DeptNo(nScaleId);
		    SerializeEmzValueDirect(ar, nDeptNo);
		    SerializeEmzValueDirect(ar,nSkipNo);
		    SkipEmzValue(ar,SkipCount); 
		    ar.WriteByteValue(0x0d);
		    ar.WriteByteValue(0x0a);

		    return true;
	    }
	        /// <summary>
	        /// Returns the column index for a Net4 field id, or -1 if the id is not listed. For
	        /// example, "4110" gives 2 (StartPos).
	        /// </summary>
	        private int GetFieldsIdNet4(string sFieldId)
		    {
					int nRet = -1;

					for(int i = 0; i < GENFIELDSIDLIST.Length; i++)
					{
						if(sFieldId == GENFIELDSIDLIST[i].ToString())
						{
							nRet = i;
							break;
						}
					}
					return nRet;
	   		}

		   	/// <summary>
		   	/// Takes the record number from the GenNo value ("4108"). If that id is absent, nRecNo
		   	/// stays 0 and the lookup searches for GenNo 0. A found row is updated in place unless
		   	/// bCompare asks for a detached row. A missing row becomes a new one with bIsNew set.
		   	/// </summary>
		   	public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, DataTable dt, System.Collections.ArrayList aFieldIdList, System.Collections.ArrayList aValueList, out DataRow row, out long nRecNo, ref bool bUpdateChildren, ref bool bIsNew , bool bCompare)
		    {
				SlpErrCode eErr = SlpErrCode.OK;
				nRecNo = 0;
				row = null;
				try
				{
					// get record number
					for (int idx = 0; idx < aFieldIdList.Count; idx++)
					{
						int nfieldId =GetFieldsIdNet4(aFieldIdList[idx].ToString());
						if ( nfieldId != -1 )
						{
							if (nfieldId == 0)
							{
								nRecNo = Convert.ToInt64(aValueList[idx].ToString());
								break;
							}
						}
					}
					// The lookup puts the numeric record number into a DataTable filter
					// expression, and only the first match is used.
					DataRow[] aRows = dt.Select("GenNo = " + nRecNo.ToString());
					if(aRows.Length != 0)
					{
						// Check Specify Master
						if (bCompare)
						{
							// The received values go onto this new detached row, paired with the
							// stored match through CopyRowData, so the loop below does not edit
							// the stored row.
							DataRow currRow = dt.NewRow();
							SetDefaults(currRow, nRecNo);
							SlpDbServerTable.CopyRowData(currRow, aRows[0]);
							row = currRow;
						}
						else
						{
							row = aRows[0];
						}
					}
					else
					{
						// Not Found Specify Master
						row = dt.NewRow();
						SetDefaults(row, nRecNo);
						// bIsNew is set true only here. When a row is found, it keeps whatever
						// value the caller passed in.
						bIsNew = true;
					}

					// This second pass writes every mapped value onto the chosen row, GenNo
					// included.
					for (int idx = 0; idx < aFieldIdList.Count; idx++)
					{
						int nfieldId =GetFieldsIdNet4(aFieldIdList[idx].ToString());
						if ( nfieldId != -1 )
						{
							// Change Value of String field
							if ( IsStringValue(nfieldId))
							{
								string val = (string)aValueList[idx].ToString();
								// The title goes through ReadNet4Description. Other values have
								// their quotes stripped and are passed to SetValue as strings.
								val = Teltavik.Slp.Utils.SlpConvert.ReadNet4Description(val);
								SetValue(row, nfieldId, val);
							}
							else
							{
								string val = aValueList[idx].ToString();
								val = val.Replace("\\\"", "");
								val = val.Replace("\"","");

								SetValue(row, nfieldId, val);
							}
						}
					}
					m_sNet4RequestDesc = aValueList[2].ToString();
					// In compare mode the row is never added, even when it is new, so the caller
					// gets a detached row.
					if (bIsNew && !bCompare)
					{
						dt.Rows.Add(row);
					}
					bUpdateChildren = false;
				}
				catch (Exception e)
				{
					theApp.m_EventLog.LogException(e);
					eErr = SlpErrCode.ScaleReceiveDataInvalid;
				}
				return(eErr);
		    }

			/// <summary>
			/// Only index 1, TitleText, counts as a string field.
			/// </summary>
			private bool IsStringValue(int nfieldId)
			{
				bool	retBool	=	false;
				// TitleText field
				if ( nfieldId == 1 )
				{
					return true;
				}
				return retBool;
			}	
            /// <summary>
            /// The Net4 models send with message 0x0054. Other models return false with nMsgNo 0.
            /// </summary>
            public override bool GetScaleSendDataNet4(SlpCommsSerialize ar, DataRow row, long nRecNo , int nScaleId, out int nMsgNo)
            {
				nMsgNo = 0;
				switch(ar.Model)   
				{
					case SlpScaleModel.WMAI:
					case SlpScaleModel.UNI9:
					case SlpScaleModel.UNI8:
					case SlpScaleModel.UNI10:
					case SlpScaleModel.WMMICRO:
					{
						// command request
						nMsgNo = 0x0054;
						SerializeScaleDataNet4(ar, row , nScaleId);
					}
					break;
					default:
					{
						nMsgNo = 0;
						return(false);
					}
				}
				return(true);
            }

			/// <summary>
			/// Writes one Net4 data line: 1, the department, GenNo, the quoted title, StartPos,
			/// StopPos and AttributeId, then CRLF. The title is read by index instead of through
			/// the Emz helper so that it can be wrapped in quotes. For example, ab"c goes out as
			/// "ab""c",.
			/// </summary>
			public SlpErrCode SerializeScaleDataNet4(SlpCommsSerialize ar, DataRow row , int nScaleId)
			{
				SlpErrCode eErr = SlpErrCode.OK;
				try
				{
					//---Net4 header
					int nVal = 1;
					SerializeEmzValueDirect(ar, nVal);
					int nDeptNo=GetNet4DeptNo(nScaleId);
					SerializeEmzValueDirect(ar, nDeptNo);
					
					SerializeEmzValue(ar, row, 0);

					string sDesc = GetStringValue(row,1);
					// The title is written as UTF-8 inside double quotes. Quotes inside the title
					// are doubled, as the reader expects.
					ar.WriteUTF8Value("\""+sDesc.Replace("\"", "\"\"")+"\",");
					SerializeEmzValue(ar, row, 2);
					SerializeEmzValue(ar, row, 3);
					SerializeEmzValue(ar, row, 4);
					ar.WriteByteValue(0x0d);
					ar.WriteByteValue(0x0a);
				}
				catch (Exception e)
				{
					theApp.m_EventLog.LogException(e);
					if (ar.IsReading)
					{
						eErr = SlpErrCode.ScaleReceiveDataInvalid;
					}
					else
					{
						eErr = SlpErrCode.InternalSoftError;
					}
				}
				return(eErr);
			}

			/// <summary>
			/// Writes the field-id line for sending Gen records: 4106 and 4107 with the flag false,
			/// 4108 to 4112 with the flag true, then CRLF.
			/// </summary>
			public override bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
			{
				SerializeFieldId( ar , "4106" , false );
				SerializeFieldId( ar , "4107" , false );
				SerializeFieldId( ar , "4108" , true );
				SerializeFieldId( ar , "4109" , true );
				SerializeFieldId( ar , "4110" , true );
				SerializeFieldId( ar , "4111" , true );
				SerializeFieldId( ar , "4112" , true );
				ar.WriteByteValue(0x0d);
				ar.WriteByteValue(0x0a);
				return true;
			}
			/// <summary>
			/// Calls SerializeFieldsId with a fixed last argument of 0.
			/// </summary>
			private void SerializeFieldId(SlpCommsSerialize ar, string sVal, bool bIncFlag)
			{
				SerializeFieldsId(ar, sVal, bIncFlag,0);
			}


            /// <summary>
            /// Net4 deletion of Gen records uses message 0x0054. Other models return false with
            /// nMsgNo 0.
            /// </summary>
            public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst , out int nMsgNo)
            {
				switch(ar.Model)   
				{
					case SlpScaleModel.WMAI:
					case SlpScaleModel.UNI9:
					case SlpScaleModel.UNI8:
					case SlpScaleModel.UNI10:
					case SlpScaleModel.WMMICRO:
					{
						// command request
						nMsgNo = 0x0054;
						SerializeNetDeleteData(ar, nSendRecNo, bFirst);
					}
					break;
					default:
					{
						nMsgNo = 0;
						return(false);
					}
				}
				return(true);
            }

			/// <summary>
			/// Uses the same layout as DrawerReportTable.SerializeNetDeleteData, but with the 4106
			/// to 4108 field-id line.
			/// </summary>
			public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo , bool bFirst)
			{
				if (bFirst)
				{
					//---- DBField ids ("4106","4107","4108")
					ar.WriteValue(":4106,:4107,:4108");
					ar.WriteByteValue(0x0d);
					ar.WriteByteValue(0x0a); 
				}

				// command
				ar.WriteValue("9,");
				ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString()+","); 
				ar.WriteValue(nSendRecNo.ToString());
				ar.WriteByteValue(0x0d);
				ar.WriteByteValue(0x0a);
			}
	}

	#endregion
}
