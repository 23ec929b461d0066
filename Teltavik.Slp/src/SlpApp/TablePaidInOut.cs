/*
 * Maps a paid-in/paid-out table with 109 columns onto scale communications and onto the stored
 * rows. AddTableFields fixes the column order, builds the parameterised UPDATE and DELETE text
 * from that order, and every later method addresses columns by the same numeric indices. Incoming
 * records take one of two paths. UNI7 binary data goes through GetReceiveRow and then
 * ProcessReceivedRecord. Net4-style field-ID/value lists go through ProcessReceivedRecordNet4,
 * which uses PAIDINOUTFIELDSIDLIST to turn each field ID into a column index. Request and delete
 * messages are written per scale model, and Compact moves kept rows down over expired ones.
 */
using System;
using System.Data;
using System.Collections;

using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.SlpApp
{
	[Serializable()]
	public class TablePaidInOut : SlpDbTable
	{
		/// <summary>
		/// Composite key for finding an existing row, filled by string.Format in the same
		/// placeholder order in both receive paths: read date, scale, record, network, machine,
		/// operator, account date and account time. Date arguments are formatted as text and quoted
		/// inside the filter.
		/// </summary>
		private string m_sSelectFilter =
			"ReadDate='{0}' AND ScaleId={1} AND Record_No={2} AND NetWork_No={3} AND Machine_No={4} AND " + 
			"Operator_No={5} AND AccountDate='{6}' AND AccountTime='{7}' ";

		/// <summary>
		/// Not serialized, so after deserialization these command strings stay empty until
		/// AddTableFields runs again.
		/// </summary>
		[NonSerialized()]
		public string m_sUpdateCmd = "";
		[NonSerialized()]
		public string m_sDeleteCmd = "";

		public TablePaidInOut()
			: base()
		{
		}

		/// <summary>
		/// Must equal the number of AddField calls, which use column indices 0 to 108.
		/// </summary>
		public override int FieldCnt
		{
			get { return 109; }
		}

		/// <summary>
		/// ＦＩＳＡＰ生成する時は使用する最大レコード番号を返して下さい。
		/// </summary>
		public override long MaxRecNo
		{
			// Equals int.MaxValue, so record numbers are bounded only by the 32-bit integer range.
			get { return 2147483647; }
		}

		/// <summary>
		/// Creates array of fields of this table.
		/// </summary>
		public override void AddTableFields()
		{
			// The third argument is the column index that SetValue, GetField and the Serialize
			// helpers use, and a fourth argument gives a text length. Reordering these calls
			// changes the UPDATE parameter order and breaks every hard-coded index in this class.
			AddField("Recod_No", dbType.dbInteger, 0);
			AddField("ReadDate", dbType.dbDate, 1);
			AddField("ScaleId", dbType.dbInteger, 2);
			AddField("Record_No", dbType.dbInteger, 3);
			AddField("NetWork_No", dbType.dbInteger, 4);
			AddField("Machine_No", dbType.dbInteger, 5);
			AddField("Currecy_Type", dbType.dbByte, 6);
			AddField("InTotal", dbType.dbText, 7, 12);
			AddField("Flat", dbType.dbInteger, 8);
			AddField("SALES", dbType.dbInteger, 9);
			AddField("Receipts", dbType.dbInteger, 10);
			AddField("OutTotal", dbType.dbText, 11, 12);
			AddField("DepositReturn", dbType.dbInteger, 12);
			AddField("SalesReturn", dbType.dbInteger, 13);
			AddField("Expenses", dbType.dbInteger, 14);
			AddField("UpliftsGrandTotal", dbType.dbText, 15, 12);
			AddField("UpliftsForeignTotal", dbType.dbInteger, 16);
			AddField("UpliftsForeignType1", dbType.dbInteger, 17);
			AddField("UpliftsForeignType2", dbType.dbInteger, 18);
			AddField("UpliftsForeignType3", dbType.dbInteger, 19);
			AddField("UpliftsForeignType4", dbType.dbInteger, 20);
			AddField("UpliftsForeignType5", dbType.dbInteger, 21);
			AddField("UpliftsForeignType6", dbType.dbInteger, 22);
			AddField("UpliftsForeignType7", dbType.dbInteger, 23);
			AddField("UpliftsForeignType8", dbType.dbInteger, 24);
			AddField("UpliftsForeignType9", dbType.dbInteger, 25);
			AddField("UpliftsForeignType10", dbType.dbInteger, 26);
			AddField("UpliftsForeignType11", dbType.dbInteger, 27);
			AddField("UpliftsForeignType12", dbType.dbInteger, 28);
			AddField("UpliftsForeignType13", dbType.dbInteger, 29);
			AddField("UpliftsForeignType14", dbType.dbInteger, 30);
			AddField("UpliftsForeignType15", dbType.dbInteger, 31);
			AddField("UpliftsForeignType16", dbType.dbInteger, 32);
			AddField("UpliftsForeignType17", dbType.dbInteger, 33);
			AddField("UpliftsForeignType18", dbType.dbInteger, 34);
			AddField("UpliftsForeignType19", dbType.dbInteger, 35);
			AddField("UpliftsForeignType20", dbType.dbInteger, 36);
			AddField("UpliftsLocalTotal", dbType.dbText, 37, 12);
			AddField("UpliftsLocalType1", dbType.dbInteger, 38);
			AddField("UpliftsLocalType2", dbType.dbInteger, 39);
			AddField("UpliftsLocalType3", dbType.dbInteger, 40);
			AddField("UpliftsLocalType4", dbType.dbInteger, 41);
			AddField("UpliftsLocalType5", dbType.dbInteger, 42);
			AddField("UpliftsLocalType6", dbType.dbInteger, 43);
			AddField("UpliftsLocalType7", dbType.dbInteger, 44);
			AddField("UpliftsLocalType8", dbType.dbInteger, 45);
			AddField("UpliftsLocalType9", dbType.dbInteger, 46);
			AddField("UpliftsLocalType10", dbType.dbInteger, 47);
			AddField("UpliftsLocalType11", dbType.dbInteger, 48);
			AddField("UpliftsLocalType12", dbType.dbInteger, 49);
			AddField("UpliftsLocalType13", dbType.dbInteger, 50);
			AddField("UpliftsLocalType14", dbType.dbInteger, 51);
			AddField("UpliftsLocalType15", dbType.dbInteger, 52);
			AddField("UpliftsLocalType16", dbType.dbInteger, 53);
			AddField("UpliftsLocalType17", dbType.dbInteger, 54);
			AddField("UpliftsLocalType18", dbType.dbInteger, 55);
			AddField("UpliftsLocalType19", dbType.dbInteger, 56);
			AddField("UpliftsLocalType20", dbType.dbInteger, 57);
			AddField("RequiredBalanceInHand", dbType.dbText, 58, 12);
			AddField("BalanceInHand", dbType.dbText, 59, 12);
			AddField("AccountDate", dbType.dbDate, 60);
			AddField("AccountTime", dbType.dbDate, 61);
			AddField("Operator_No", dbType.dbInteger, 62);
			AddField("Operator_Name", dbType.dbText, 63, 32);
			AddField("AccountGrandTotal", dbType.dbText, 64, 12);
			AddField("AccountForeignTotal", dbType.dbText, 65, 12);
			AddField("AccountForeignType1", dbType.dbInteger, 66);
			AddField("AccountForeignType2", dbType.dbInteger, 67);
			AddField("AccountForeignType3", dbType.dbInteger, 68);
			AddField("AccountForeignType4", dbType.dbInteger, 69);
			AddField("AccountForeignType5", dbType.dbInteger, 70);
			AddField("AccountForeignType6", dbType.dbInteger, 71);
			AddField("AccountForeignType7", dbType.dbInteger, 72);
			AddField("AccountForeignType8", dbType.dbInteger, 73);
			AddField("AccountForeignType9", dbType.dbInteger, 74);
			AddField("AccountForeignType10", dbType.dbInteger, 75);
			AddField("AccountForeignType11", dbType.dbInteger, 76);
			AddField("AccountForeignType12", dbType.dbInteger, 77);
			AddField("AccountForeignType13", dbType.dbInteger, 78);
			AddField("AccountForeignType14", dbType.dbInteger, 79);
			AddField("AccountForeignType15", dbType.dbInteger, 80);
			AddField("AccountForeignType16", dbType.dbInteger, 81);
			AddField("AccountForeignType17", dbType.dbInteger, 82);
			AddField("AccountForeignType18", dbType.dbInteger, 83);
			AddField("AccountForeignType19", dbType.dbInteger, 84);
			AddField("AccountForeignType20", dbType.dbInteger, 85);
			AddField("AccountLocalTotal", dbType.dbText, 86, 12);
			AddField("AccountLocalType1", dbType.dbInteger, 87);
			AddField("AccountLocalType2", dbType.dbInteger, 88);
			AddField("AccountLocalType3", dbType.dbInteger, 89);
			AddField("AccountLocalType4", dbType.dbInteger, 90);
			AddField("AccountLocalType5", dbType.dbInteger, 91);
			AddField("AccountLocalType6", dbType.dbInteger, 92);
			AddField("AccountLocalType7", dbType.dbInteger, 93);
			AddField("AccountLocalType8", dbType.dbInteger, 94);
			AddField("AccountLocalType9", dbType.dbInteger, 95);
			AddField("AccountLocalType10", dbType.dbInteger, 96);
			AddField("AccountLocalType11", dbType.dbInteger, 97);
			AddField("AccountLocalType12", dbType.dbInteger, 98);
			AddField("AccountLocalType13", dbType.dbInteger, 99);
			AddField("AccountLocalType14", dbType.dbInteger, 100);
			AddField("AccountLocalType15", dbType.dbInteger, 101);
			AddField("AccountLocalType16", dbType.dbInteger, 102);
			AddField("AccountLocalType17", dbType.dbInteger, 103);
			AddField("AccountLocalType18", dbType.dbInteger, 104);
			AddField("AccountLocalType19", dbType.dbInteger, 105);
			AddField("AccountLocalType20", dbType.dbInteger, 106);
			AddField("InventoryDiscrepancy", dbType.dbText, 107, 12);
			AddField("FloatForNextDay", dbType.dbInteger, 108);

			// Compose update command text.
			bool bFirst = true;
			// Builds one "name = ?" clause per field in m_aFields order, so the positional
			// parameters must be bound in column order, with Recod_No bound again last for the
			// WHERE clause.
			m_sUpdateCmd = "UPDATE PaidInOut SET";
			foreach (SlpDbField f in m_aFields)
			{
				// The flag keeps the comma off the first clause, giving " Recod_No = ? ,ReadDate =
				// ? ,..." with no leading separator.
				if (bFirst)
				{
					m_sUpdateCmd += string.Format(" {0} = ?", f.m_sName);
					bFirst = false;
				}
				else
					m_sUpdateCmd += string.Format(" ,{0} = ?", f.m_sName);
			}
			m_sUpdateCmd += " WHERE (Recod_No = ?)";

			// Compose delete command text.
			m_sDeleteCmd += "Delete FROM PaidInOut WHERE (Recod_No = ?)";
		}

		/// <summary>
		/// Returns the text built in AddTableFields, which is empty if that method has not run on
		/// this instance.
		/// </summary>
		public override string GetCustomUpdateSql()
		{
			return m_sUpdateCmd;
		}

		/// <summary>
		/// Override this function if custom delete command is used.
		/// </summary>
		public override string GetCustomDeleteSql()
		{
			return m_sDeleteCmd;
		}

		/// <summary>
		/// Gets response received from the scale.
		/// Finds specified row in table or creates new one.
		/// </summary>
		/// <param name="scale">Origin scale object for incoming response</param>
		/// <param name="table">Table object that contains callback</param>
		/// <param name="aRcvData">Response buffer</param>
		/// <param name="nRecNo">Record number of row</param>
		/// <param name="row">Row object</param>
		/// <param name="bNew">Specifies whether row is new or existed</param>
		public override SlpErrCode GetReceiveRow(SlpScale scale, SlpDbServerTable table,
			byte[] aRcvData, out long nRecNo, out DataRow row, out bool bNew)
		{
			// The out values are cleared first so that a caller sees zero or null if the model
			// check returns early.
			nRecNo = 0;
			row = null;
			bNew = false;
            long lRecordNo;
            long lNetWorkNo;
            long lMachineNo;
            long lOperatorNo = 0;
            string sDate;
            string sTime = "";
			
			// Only UNI7 responses carry the key fields that ReadReceiveRecNo extracts, and any
			// other model is rejected before the table is touched.
			if (scale.m_nModel == SlpScaleModel.UNI7)
			{
                ReadReceiveRecNo(scale, table, aRcvData, out lRecordNo, out lNetWorkNo, out lMachineNo, out lOperatorNo, out sDate, out sTime);
            }
            else
                return SlpErrCode.ScaleReceiveDataInvalid;

            DataTable dt = table.GetDataTable();

            // sDate must start with yyyymmdd. A shorter or non-numeric string throws here, and
            // nothing in this method catches it.
            DateTime readDate = new DateTime(Convert.ToInt32(sDate.Substring(0, 4)),
                                             Convert.ToInt32(sDate.Substring(4, 2)),
                                             Convert.ToInt32(sDate.Substring(6, 2)));
            
            // A three-digit time has lost its leading zero, so "830" becomes "0830" and then reads
            // as hour 08, minute 30. Seconds are always set to 0.
            if (sTime.Length == 3)
                sTime = "0" + sTime;

            // Only the hour and minute come from the scale, and the account time is stamped with
            // today's date.
            DateTime accountTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, Convert.ToInt32(sTime.Substring(0, 2)),
                                                             Convert.ToInt32(sTime.Substring(2, 2)), 0); 

            // ReadDate is matched against today, so a record is treated as already stored only
            // when it was read today from the same scale with the same key values.
            string sCmd = string.Format(m_sSelectFilter, DateTime.Now.Date.ToShortDateString(), scale.m_nId, lRecordNo, lNetWorkNo, lMachineNo, lOperatorNo, readDate, accountTime);
            DataRow[] aRows = dt.Select(sCmd);
			if (aRows.Length != 0)
			{
				// found row
				row = aRows[0];
				// Column 0 holds the row's record number, and the existing number is reused so
				// that the update targets the same row.
				nRecNo = GetNumericValue(row, 0);
				bNew = false;
			}
			else
			{
				// create new row
				nRecNo = dt.Rows.Count + 1;
				row = dt.NewRow();

				SetDefaults(row, nRecNo);

				bNew = true;
			}

			return SlpErrCode.OK;
		}

		/// <summary>
		/// Writes the request body for the scale model and returns its message number. Unsupported
		/// models return false with nMsgNo left at 0.
		/// </summary>
		public override bool GetCommandRequestData(SlpCommsSerialize ar, Teltavik.Slp.Setup.SlpScaleCmd cmd,
			out int nMsgNo)
		{
			nMsgNo = 0;

			// Check the scale model
			switch (ar.Model)
			{
				case SlpScaleModel.UNI7:
					// UNI7 uses message 2096 with just a flag value.
					nMsgNo = 2096;
					ar.WriteValue("0,");	//Flag
					break;

				// These models share message 96. The body is a header line of field IDs, then a
				// data line of flag, department number and a trailing 0, and each line ends in CR
				// LF.
				case SlpScaleModel.WMAI:
				case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
				case SlpScaleModel.WMMICRO:
					nMsgNo = 96;
					ar.WriteValue(":4303,");
					ar.WriteValue(":4304,");
					ar.WriteValue(":4305");
					ar.WriteByteValue(13);
					ar.WriteByteValue(10);

					ar.WriteValue("0,");	//Flag
					// The department number comes from GetNet4DeptNo for this scale's id.
					ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
					ar.WriteValue("0");
					ar.WriteByteValue(13);	//0x0d
					ar.WriteByteValue(10);	//0x0a
					break;
				default:
					return false;
			}

			return true;
		}

		/// <summary>
		/// Called when product data download is multiple rows.
		/// </summary>
		public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, Teltavik.Slp.Setup.SlpScaleCmd cmd,
			out int nMsgNo, string sDesc)
		{
			// Same layout as the message 96 branch of GetCommandRequestData, except that sDesc
			// replaces the trailing "0" in the data line.
			nMsgNo = 96;
			ar.WriteValue(":4303,");
			ar.WriteValue(":4304,");
			ar.WriteValue(":4305");
			ar.WriteByteValue(13);
			ar.WriteByteValue(10);

			ar.WriteValue("0,");	//Flag			
			

			ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");

			ar.WriteValue(sDesc);
			ar.WriteByteValue(13);	//0x0d
			ar.WriteByteValue(10);	//0x0a

			return true;
		}

		/// <summary>
		/// Fills given data row with scale data record.
		/// </summary>
		public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
		{
			// Columns 1 and 2 (read date and scale id) are written before the model check, so they
			// are set even when OperationNotSupported is returned.
			SetValue(row, 1, DateTime.Now.Date);
			SetValue(row, 2, ar.m_Scale.m_nId);

			if (ar.Model == SlpScaleModel.UNI7)
				return SerializeScaleDataUni7(ar, row);

			return SlpErrCode.OperationNotSupported;
		}

		/// <summary>
		/// Serializes incoming data records.
		/// </summary>
		public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar, DataRow row)
		{
			// Values are decoded in the order they appear on the wire, not in column order. Each
			// call consumes the next value, so inserting, removing or reordering a line shifts
			// every value after it.
			SlpErrCode err = SlpErrCode.OK;

			try
			{
                SerializeEmzValue(ar, row, 3);
                SerializeEmzValue(ar, row, 4);
                SerializeEmzValue(ar, row, 5);
                SerializeEmzValue(ar, row, 62);
                SerializeEmzStringValue(ar, row, 63, 32);
                SerializeEmzValue(ar, row, 6);
                // SkipEmzValue passes over wire data that has no column in this table.
                SkipEmzValue(ar, 2);

                SerializeEmzValue(ar, row, 8);
                SerializeEmzValue(ar, row, 9);
                SerializeEmzValue(ar, row, 10);
                SkipEmzValue(ar, 6);
                // Column 7 (InTotal) is a 12-character text column, so it is read as a numeric
                // string and not as an integer.
                SerializeEmzNumStringValue(ar, row, 7);
                SerializeEmzValue(ar, row, 12);
                SerializeEmzValue(ar, row, 13);
                SerializeEmzValue(ar, row, 14);

                SerializeEmzValue(ar, row, 17);
                SerializeEmzValue(ar, row, 18);
                SerializeEmzValue(ar, row, 19);
                SerializeEmzValue(ar, row, 20);
                SerializeEmzValue(ar, row, 21);
                SerializeEmzValue(ar, row, 22);
                SerializeEmzValue(ar, row, 23);
                SerializeEmzValue(ar, row, 24);
                SerializeEmzValue(ar, row, 25);
                SerializeEmzValue(ar, row, 26);
                SerializeEmzValue(ar, row, 27);
                SerializeEmzValue(ar, row, 28);
                SerializeEmzValue(ar, row, 29);
                SerializeEmzValue(ar, row, 30);
                SerializeEmzValue(ar, row, 31);
                SerializeEmzValue(ar, row, 32);
                SerializeEmzValue(ar, row, 33);
                SerializeEmzValue(ar, row, 34);
                SerializeEmzValue(ar, row, 35);
                SerializeEmzValue(ar, row, 36);

                SerializeEmzValue(ar, row, 38);
                SerializeEmzValue(ar, row, 39);
                SerializeEmzValue(ar, row, 40);
                SerializeEmzValue(ar, row, 41);
                SerializeEmzValue(ar, row, 42);
                SerializeEmzValue(ar, row, 43);
                SerializeEmzValue(ar, row, 44);
                SerializeEmzValue(ar, row, 45);
                SerializeEmzValue(ar, row, 46);
                SerializeEmzValue(ar, row, 47);
                SerializeEmzValue(ar, row, 48);
                SerializeEmzValue(ar, row, 49);
                SerializeEmzValue(ar, row, 50);
                SerializeEmzValue(ar, row, 51);
                SerializeEmzValue(ar, row, 52);
                SerializeEmzValue(ar, row, 53);
                SerializeEmzValue(ar, row, 54);
                SerializeEmzValue(ar, row, 55);
                SerializeEmzValue(ar, row, 56);
                SerializeEmzValue(ar, row, 57);

                // The foreign and local uplift totals and the grand total follow their twenty type
                // values on the wire, even though their columns come before them.
                SerializeEmzValue(ar, row, 16);
                SerializeEmzNumStringValue(ar, row, 37);
                SerializeEmzNumStringValue(ar, row, 15);
                SkipEmzValue(ar, 6);
                SerializeEmzNumStringValue(ar, row, 11);

                SerializeEmzNumStringValue(ar, row, 58);
                SkipEmzValue(ar, 2);
                // Columns 60 and 61 are decoded by the date and time helpers, which fill the
                // account date and account time.
                SerializeEmzNumDateValue(ar, row, 60);
                SerializeEmzNumTimeValue(ar, row, 61);
                SerializeEmzValue(ar, row, 66);
                SerializeEmzValue(ar, row, 67);
                SerializeEmzValue(ar, row, 68);
                SerializeEmzValue(ar, row, 69);
                SerializeEmzValue(ar, row, 70);
                SerializeEmzValue(ar, row, 71);
                SerializeEmzValue(ar, row, 72);
                SerializeEmzValue(ar, row, 73);
                SerializeEmzValue(ar, row, 74);
                SerializeEmzValue(ar, row, 75);
                SerializeEmzValue(ar, row, 76);
                SerializeEmzValue(ar, row, 77);
                SerializeEmzValue(ar, row, 78);
                SerializeEmzValue(ar, row, 79);
                SerializeEmzValue(ar, row, 80);
                SerializeEmzValue(ar, row, 81);
                SerializeEmzValue(ar, row, 82);
                SerializeEmzValue(ar, row, 83);
                SerializeEmzValue(ar, row, 84);
                SerializeEmzValue(ar, row, 85);

                SerializeEmzValue(ar, row, 87);
                SerializeEmzValue(ar, row, 88);
                SerializeEmzValue(ar, row, 89);
                SerializeEmzValue(ar, row, 90);
                SerializeEmzValue(ar, row, 91);
                SerializeEmzValue(ar, row, 92);
                SerializeEmzValue(ar, row, 93);
                SerializeEmzValue(ar, row, 94);
                SerializeEmzValue(ar, row, 95);
                SerializeEmzValue(ar, row, 96);
                SerializeEmzValue(ar, row, 97);
                SerializeEmzValue(ar, row, 98);
                SerializeEmzValue(ar, row, 99);
                SerializeEmzValue(ar, row, 100);
                SerializeEmzValue(ar, row, 101);
                SerializeEmzValue(ar, row, 102);
                SerializeEmzValue(ar, row, 103);
                SerializeEmzValue(ar, row, 104);
                SerializeEmzValue(ar, row, 105);
                SerializeEmzValue(ar, row, 106);
                // As with the uplifts, the account foreign, local and grand totals follow their
                // type values.
                SerializeEmzNumStringValue(ar, row, 65);
                SerializeEmzNumStringValue(ar, row, 86);
                SerializeEmzNumStringValue(ar, row, 64);
                SkipEmzValue(ar, 6);
                SerializeEmzNumStringValue(ar, row, 59);
                SerializeEmzNumStringValue(ar, row, 107);
                SkipEmzValue(ar, 2);
                SerializeEmzValue(ar, row, 108);

                SkipEmzValue(ar, 2);                
			}

			catch (Exception x)
			{
				// Any values decoded before the failure remain in the row. The error code depends
				// on direction: a read failure means bad scale data, and a write failure is
				// reported as an internal error.
				theApp.m_EventLog.LogException(x);

				if (ar.IsReading)
					err = SlpErrCode.ScaleReceiveDataInvalid;
				else
					err = SlpErrCode.InternalSoftError;
			}

			return err;
		}

		/// <summary>
		/// Deletes records older than the configured number of keep days.
		/// </summary>
		public override SlpErrCode Compact(SlpDbServerTable table)
		{
			SlpErrCode err = SlpErrCode.OK;

			try
			{
				// The keep-days setting sets the cutoff. For example, with 30 days, rows whose
				// AccountDate is earlier than today minus 30 days are expired.
				int nDays = theApp.theSetup.m_GeneralSettings.m_nPaidInOutDataKeepDays; 
				DateTime dt = DateTime.Now.Date - new TimeSpan(nDays, 0, 0, 0);

				DataTable dtable = table.GetDataTable();
				// Column 60 is AccountDate and column 0 is Recod_No, which fixes the sort order.
				SlpDbField f = GetField(60);
				SlpDbField fidx = GetField(0);

				string sCondition = string.Format("{0} < '{1}'", f.m_sName, dt.ToShortDateString());
				theApp.m_EventLog.LogMessage(string.Format("[Compact {0}] Condition = {1}", table.m_sName, sCondition));

				string sSort = fidx.m_sName + " ASC";
				DataRow[] aRoomToRows = dtable.Select(sCondition, sSort);
				// With no expired rows the table is left untouched and nothing is saved.
				if (aRoomToRows.Length == 0)
					return SlpErrCode.OK;

				sCondition = string.Format("{0} >= '{1}'", f.m_sName, dt.ToShortDateString());
				sSort = fidx.m_sName + " ASC";
				DataRow[] aRoomFromRows = dtable.Select(sCondition, sSort);

				// Copy group to rows that should be kept
				int i = 0;
				// Data is moved and record numbers stay in place. Column 0 is never copied, so
				// kept records end up packed into the lowest record numbers. Example: expired rows
				// 1-3 and kept rows 4-8. This loop copies rows 4, 5 and 6 into slots 1, 2 and 3.
				for (; i < aRoomFromRows.Length && i < aRoomToRows.Length; i++)
				{
					foreach (SlpDbField ff in m_aFields)
					{
						if (ff.m_nColumnIdx == 0)
							continue;

						aRoomToRows[i][ff.m_nColumnIdx] = aRoomFromRows[i][ff.m_nColumnIdx];
					}
				}

				// k marks how many expired slots were filled. Expired rows beyond that point have
				// nothing to receive and are deleted.
				int k = i;
				int nDel = 0;
				for (i = k; i < aRoomToRows.Length; i++)
				{
					aRoomToRows[i].Delete();
					nDel++;
				}

				// Kept rows not yet moved shift down to the front of the kept list. In the
				// example, rows 7 and 8 move into rows 4 and 5.
				for (i = k, k = 0; i < aRoomFromRows.Length; i++)
				{
					foreach (SlpDbField ff in m_aFields)
					{
						if (ff.m_nColumnIdx == 0)
							continue;

						aRoomFromRows[k][ff.m_nColumnIdx] = aRoomFromRows[i][ff.m_nColumnIdx];
					}

					k++;
				}

				// The kept rows left at the tail now duplicate moved data and are deleted. In the
				// example, rows 6, 7 and 8 go, leaving five rows with three deletions counted.
				for (; k < aRoomFromRows.Length; k++)
				{
					aRoomFromRows[k].Delete();
					nDel++;
				}

				theApp.m_EventLog.LogMessage(string.Format("Target rows count: {0}", nDel.ToString()));
				// One save writes both the rewritten and the deleted rows. An exception anywhere
				// before this point skips the save and returns InternalSoftError.
				table.UpdateChanges(false, "", 0);

				string sLog = string.Format(ResourceManage.GetString("MsgLogCompactProdData"), m_sName);
				theApp.m_EventLog.LogMessage(sLog);	
			}

			catch (Exception x)
			{
				theApp.m_EventLog.LogException(x);
				err = SlpErrCode.InternalSoftError;
			}

			return err;
		}

		public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
		{
			nMsgNo = 0;

			// Check the scale model
			if (ar.Model == SlpScaleModel.UNI7)
			{
				nMsgNo = 96;
				SerializeEmzValueDirect(ar, nSendRecNo);
			}
			else
				return false;

			return true;
		}

		/// <summary>
		/// Gets position of the field in the fieldid list.
		/// </summary>
		/// <param name="sFieldId"></param>
		/// <returns>Index number</returns>
		private int GetFieldsIdNet4(string sFieldId)
		{
			// This is a linear scan and the first match wins. The first three list entries are
			// identical, so that ID always resolves to index 0, and indices 1 and 2 are never
			// returned.
			int nIndex = -1;

			for (int i = 0; i < PAIDINOUTFIELDSIDLIST.Length; i++)
			{
				if (sFieldId == PAIDINOUTFIELDSIDLIST[i].ToString())
				{
					nIndex = i;
					break;
				}
			}
			return nIndex;
		}

        /// <summary>
        /// Each position is a column index from AddTableFields. For example, "4305" at position 3
        /// maps to Record_No (column 3), and "4308" at position 62 maps to Operator_No. Entries
        /// must stay aligned with the AddField order.
        /// </summary>
        public static string[] PAIDINOUTFIELDSIDLIST = new string[]
		{
			"0000",
			"0000",
			"0000",
			"4305",
            "4306",
            "4307",
			"4310",
			"4314",
			"4311",
			"4312",
			"4313",
			"4361",
			"4315",
			"4316",
			"4317",
			"4360",
			"4358",
			"4318",
			"4319",
			"4320",
			"4321",
			"4322",
			"4323",
			"4324",
			"4325",
			"4326",
			"4327",
			"4328",
			"4329",
			"4330",
			"4331",
			"4332",
			"4333",
			"4334",
			"4335",
			"4336",
			"4337",
			"4359",
			"4338",
			"4339",
			"4340",
			"4341",
			"4342",
			"4343",
			"4344",
			"4345",
			"4346",
			"4347",
			"4348",
			"4349",
			"4350",
			"4351",
			"4352",
			"4353",
			"4354",
			"4355",
			"4356",
			"4357",
			"4362",
			"4408",
			"4363",
			"4364",
			"4308",
            "4309",
			"4407",
			"4405",
			"4365",
			"4366",
			"4367",
			"4368",
			"4369",
			"4370",
			"4371",
			"4372",
			"4373",
			"4374",
			"4375",
			"4376",
			"4377",
			"4378",
			"4379",
			"4380",
			"4381",
			"4382",
			"4383",
			"4384",
			"4406",
			"4385",
			"4386",
			"4387",
			"4388",
			"4389",
			"4390",
			"4391",
			"4392",
			"4393",
			"4394",
			"4395",
			"4396",
			"4397",
			"4398",
			"4399",
			"4400",
			"4401",
			"4402",
			"4403",
			"4404",
			"4409",
			"4410",
		};

		/// <summary>
		/// Two passes over the field list are needed because the row lookup needs all key fields
		/// before any value can be written. aFieldIdList and aValueList are parallel, so entry j of
		/// one pairs with entry j of the other.
		/// </summary>
		public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, DataTable dt, 
			ArrayList aFieldIdList, ArrayList aValueList, out DataRow row, 
			out long nRecNo, ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
		{
			SlpErrCode err = SlpErrCode.OK;

			nRecNo = 0;
			row = null;

			//レジ番号(1-100)
			long lRecordNo = 0;
			//キー局番号(1-800)
			long lNetWorkNo = 0;
			//登録番号(1-250)
			long lMachineNo = 0;
			//担当者番号(0-99)
			long lOperatorNo = 0;
			//精算年月日(yyyymmdd)
			string sDate = "";
			//精算時刻(hhmmssxx)
			string sTime = "";

			try
			{
				// IDs not in PAIDINOUTFIELDSIDLIST are ignored. If a key ID is missing, its number
				// stays 0. If the date is missing, sDate stays empty and the Substring call below
				// throws.
				for (int j = 0; j < aFieldIdList.Count; j++)
				{
					int nIndex = GetFieldsIdNet4(aFieldIdList[j].ToString());
					if (nIndex != -1)
					{
                        if (nIndex == 3)
						{
							lRecordNo = Convert.ToInt64(aValueList[j].ToString());
						}
						if (nIndex == 4)
						{
							lNetWorkNo = Convert.ToInt64(aValueList[j].ToString());
						}
						if (nIndex == 5)
						{
							lMachineNo = Convert.ToInt64(aValueList[j].ToString());
						}
						if (nIndex == 62)
						{
							lOperatorNo = Convert.ToInt64(aValueList[j].ToString());
						}
						if (nIndex == 60)
						{
							sDate = aValueList[j].ToString().Trim();
						}
						if (nIndex == 61)
						{
							sTime = aValueList[j].ToString().Trim();
						}
					}
				}

				// The date and time are parsed once here and reused in the second pass, so the row
				// gets the same values used in the lookup filter.
				DateTime readDate = new DateTime(Convert.ToInt32(sDate.Substring(0, 4)),
												 Convert.ToInt32(sDate.Substring(4, 2)),
												 Convert.ToInt32(sDate.Substring(6, 2)));

				if (sTime.Length == 3)
					sTime = "0" + sTime;

				DateTime accountTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, Convert.ToInt32(sTime.Substring(0, 2)),
																 Convert.ToInt32(sTime.Substring(2, 2)), 0);

				string sCmd = string.Format(m_sSelectFilter, DateTime.Now.Date.ToShortDateString(), ar.m_Scale.m_nId, 
					lRecordNo, lNetWorkNo, lMachineNo, lOperatorNo, readDate, accountTime);
				DataRow[] aRows = dt.Select(sCmd);

				if (aRows.Length != 0)
				{
					// found row
					row = aRows[0];
					nRecNo = GetNumericValue(row, 0);
					bIsNew = false;
				}

				else
				{
					// create new row
					nRecNo = dt.Rows.Count + 1;
					row = dt.NewRow();

					SetDefaults(row, nRecNo);

					bIsNew = true;
				}

				SetValue(row, 1, DateTime.Now.Date);
				SetValue(row, 2, ar.m_Scale.m_nId);

				for (int j = 0; j < aFieldIdList.Count; j++)
				{
					int nIndex = GetFieldsIdNet4(aFieldIdList[j].ToString());
					if (nIndex != -1)
					{
						// The date and time columns take the parsed DateTime values and not the
						// raw strings.
						if (nIndex == 60)
						{
							SetValue(row, nIndex, readDate);
							continue;
						}
						if (nIndex == 61)
						{
							SetValue(row, nIndex, accountTime);
							continue;
						}
						if (!IsStringValue(nIndex))
						{
							// Backslash-escaped quotes are removed before bare quotes. Reversing
							// the order would leave stray backslashes. For example, \"100\"
							// becomes 100.
							string sValue = aValueList[j].ToString();

							//Ｆｌａｔは"が入ってくると問題が出るので、"を削除する
							sValue = sValue.Replace("\\\"", "");
							sValue = sValue.Replace("\"", "");

							SetValue(row, nIndex, sValue);
						}

						else
						{
							string sVal = aValueList[j].ToString();
							// Only text columns listed by IsStringValue are decoded with
							// ReadNet4Description.
							sVal = SlpConvert.ReadNet4Description(sVal);

							SetValue(row, nIndex, sVal);
						}
					}
				}

				// aValueList must hold at least three entries. Otherwise this throws after the
				// values are written but before a new row is added, and the method returns
				// ScaleReceiveDataInvalid.
				m_sNet4RequestDesc = aValueList[2].ToString();

				if (bIsNew)
				{
					dt.Rows.Add(row);
				}

				// The row is always reported as having no child updates.
				bUpdateChildren = false;
			}

			catch (Exception x)
			{
				theApp.m_EventLog.LogException(x);
				err = SlpErrCode.ScaleReceiveDataInvalid;
			}

			return err;
		}

		/// <summary>
		/// Only column 63 (Operator_Name) counts as text here. Every other mapped column is written
		/// as a quote-stripped string.
		/// </summary>
		private bool IsStringValue(int nfieldId)
		{
			//Description field
			if (nfieldId == 63)
				return true;

			return false;
		}

		/// <summary>
		/// Net models use message 96 with the body written by SerializeNetDeleteData. Any other
		/// model returns false with nMsgNo 0.
		/// </summary>
		public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
		{
			// Check the scale model
			switch (ar.Model)
			{
				case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
				case SlpScaleModel.WMMICRO:
				case SlpScaleModel.WMAI:
					nMsgNo = 96;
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
			// The field-ID header line is written only for the first record in a batch, and each
			// later call adds just one data line.
			if (bFirst)
			{
				ar.WriteValue(":4303,:4304,:4305");

				ar.WriteByteValue(0x0d);	//0x0d
				ar.WriteByteValue(0x0a);	//0x0a
			}

			// Flag 9 is followed by the department number and the record number to delete, and the
			// line ends in CR LF.
			ar.WriteValue("9,");	//Flag
			ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");

			ar.WriteValue(nSendRecNo.ToString());

			ar.WriteByteValue(0x0d);	//0x0d
			ar.WriteByteValue(0x0a);	//0x0a
		}
	}
}
