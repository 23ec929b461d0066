/*
 * Holds print-position rows, each keyed by tray number, printer number and printer position, with
 * offsets, orientation and height. Scale exchange is implemented only for the WPL5000 model; for
 * any other model, sending, deleting and requesting return false, and processing a received record
 * returns OperationNotSupported. GetReceiveRow reads the three key values from received data to
 * find the matching row or build a new one. ProcessReceivedRecord reads the record using the same
 * SerializeScaleDataWpl5000 layout that sending writes.
 */
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using System;
using System.Data;

namespace Teltavik.Slp.SlpApp {
    [Serializable]
    public class PrintPositionTable : SlpDbTable {

        /// <summary>
        /// Doubles as MaxRecNo, so tray numbers, which are the record numbers, go up to 9999.
        /// </summary>
        public const int nMaxTrayNo = 9999;
        public PrintPositionTable() : base() { }

        #region Override

        public override int FieldCnt { get { return 7; } }
        public override Int64 MaxRecNo { get { return nMaxTrayNo; } }

        public override void AddTableFields() {
            AddField("Tray_No", dbType.dbInteger, 0);
            AddField("Printer_No", dbType.dbByte, 1);
            AddField("PrinterPosition", dbType.dbByte, 2);
            AddField("X_Offset", dbType.dbShortInt, 3);
            AddField("Y_Offset", dbType.dbShortInt, 4);
            AddField("Orientation", dbType.dbShortInt, 5);
            AddField("Height", dbType.dbShortInt, 6);
        }
        /// <summary>
        /// For any other model the message number stays 0 and the result is false; for WPL5000 the
        /// result is whether serialising the row succeeded.
        /// </summary>
        public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, Int64 nRecNo, out int nMsgNo) {
            nMsgNo = 0;
            bool r = false;
            if (ar.Model == SlpScaleModel.WPL5000) {
                nMsgNo = 1036;
                r = (SerializeScaleDataWpl5000(ar, row) == SlpErrCode.OK);
            }
            return(r);
        }
        /// <summary>
        /// Deletion sends only the record number, written directly without a row.
        /// </summary>
        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo) {
            nMsgNo = 0;
            if(ar.Model == SlpScaleModel.WPL5000) {
                nMsgNo = 36;
                SerializeEmzValueDirect(ar, nSendRecNo);
                return (true); 
            }
            return(false);
        }
        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo) {
            nMsgNo = 0;
            if (ar.Model == SlpScaleModel.WPL5000) {
                nMsgNo = 2036;
                ar.WriteValue("0,");
            }
            else {
                return (false);
            }
            return (true);
        }
        /// <summary>
        /// Only WPL5000 parses the record number from the data. For other models nRecNo stays 0 and
        /// the result depends on whether IsValidRecNo accepts 0.
        /// </summary>
        public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out Int64 nRecNo) {
            nRecNo = 0;
            if (scale.m_nModel == SlpScaleModel.WPL5000) {
                return(base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo));
            }
            if (IsValidRecNo(nRecNo)) {
                return (SlpErrCode.OK);
            }
            else {
                return (SlpErrCode.ScaleReceiveDataInvalid);
            }
        }
        /// <summary>
        /// The three leading numeric fields are read in order while nIdx advances; the first, the
        /// tray number, is read only to move past it, since nRecNo already holds it. The three
        /// values form the lookup key. A new row comes from NewRow, so it is not yet part of the
        /// table, and bNew marks it as new.
        /// </summary>
        public override SlpErrCode GetReceiveRow(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, 
                                                 out Int64 nRecNo, out DataRow row, out bool bNew) {
            SlpErrCode err = SlpErrCode.OK;
            nRecNo = 0;
            row = null;
            bNew = false;
            try {
                err = ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
                if (err == SlpErrCode.OK) {

                    int nIdx = 0, nValue = 0;
                    System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
                    SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nIdx, ref nValue);//tray no
                    SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nIdx, ref nValue);
                    int nPrinterNo = nValue;
                    SlpConvert.ReadEmzNumField(encoding, aRcvData, ref nIdx, ref nValue);
                    int nPrintPosition = nValue;
                    DataTable tbl = table.GetDataTable();
                    object[] keyValues = new object[] { (int)nRecNo, nPrinterNo, nPrintPosition };
                    DataRow[] rows = table.FindRows(tbl, keyValues, keyValues);
                    if (rows.Length > 0) {
                        row = rows[0];
                        bNew = false;
                    }
                    else {
                        row = tbl.NewRow();
                        SetDefaults(row, nRecNo, nPrinterNo, nPrintPosition);
                        bNew = true;
                    }
                }
            }
            catch (Exception e) {
                theApp.m_EventLog.LogException(e);
                err = SlpErrCode.InternalSoftError;
            }
            return (err);
        }
        /// <summary>
        /// Filling the printer number and position after the base defaults gives a new row the same
        /// compound key it was looked up by.
        /// </summary>
        public void SetDefaults(DataRow row, Int64 nTrayNo, int nPrinterNo, int nPrintPosition) {
            SetDefaults(row, nTrayNo);
            SetValue(row, 1, nPrinterNo);
            SetValue(row, 2, nPrintPosition);
        }

        #endregion

        #region Custom

        /// <summary>
        /// The same serializer used for sending handles the received record through ar;
        /// bUpdateChildren is left unchanged.
        /// </summary>
        public override SlpErrCode ProcessReceivedRecord( SlpCommsSerialize ar, DataRow row, Int64 nRecNo, ref bool bUpdateChildren) {
            if (ar.Model == SlpScaleModel.WPL5000) {
                return (SerializeScaleDataWpl5000(ar, row));
            }
            return (SlpErrCode.OperationNotSupported);
        }
        /// <summary>
        /// One layout serves both directions: tray, printer and position, then one skipped value,
        /// then X and Y offset, orientation and height. A failure maps to ScaleReceiveDataInvalid
        /// when reading and to InternalSoftError when writing.
        /// </summary>
        public SlpErrCode SerializeScaleDataWpl5000(SlpCommsSerialize ar, DataRow row) {
            SlpErrCode err = SlpErrCode.OK;
            try {

                SerializeEmzValue(ar, row, 0);
                SerializeEmzValue(ar, row, 1);
                SerializeEmzValue(ar, row, 2);
                SkipEmzValue(ar, 1);
                SerializeEmzValue(ar, row, 3);
                SerializeEmzValue(ar, row, 4);
                SerializeEmzValue(ar, row, 5);
                SerializeEmzValue(ar, row, 6);
            }
            catch (Exception e) {
                theApp.m_EventLog.LogException(e);
                if (ar.IsReading) {
                    err = SlpErrCode.ScaleReceiveDataInvalid; 
                }
                else {
                    err = SlpErrCode.InternalSoftError;
                }
            }
            return (err);
        }

        #endregion
    }
}
