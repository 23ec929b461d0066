/*
 * Defines four SlpDbTable subclasses. Each one declares its column layout, column count and
 * record-number ceiling, and three of them also override the per-model hooks that build outgoing
 * scale messages and parse incoming ones. PromotionTable runs a scheduled price change:
 * GetNextExecTime picks the start or end date by status, DoPromotion swaps the PLU price and
 * queues a send command, and UpdateAfterExecute advances the status. RankMasterTable and
 * ReceiptDescriptionsTable each exchange records with one scale model. TableReturnedPluTotal
 * collects returned-item totals from scales, builds NET4 text requests, and compacts rows older
 * than a configured number of days.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Promotion schedule table. DoPromotion looks rows up with Rows.Find on the PLU number, so the
    /// table's primary key must be that number.
    /// </summary>
    [Serializable]
    public class PromotionTable : SlpDbTable
    {
        public PromotionTable()
        {
        }

        /// <summary>
        /// Must equal the number of AddField calls in AddTableFields, which is eight (indices 0 to
        /// 7).
        /// </summary>
        public override int FieldCnt
        {
            get
            {
                return (8);
            }
        }

        public override long MaxRecNo
        {
            get
            {
                return ((long)(999999));
            }
        }

        // PluNo
        // StartDate
        // EndDate
        // OldMarkFlag
        // MarkFlag
        // OldAmount
        // Amount
        // Status

        public override void AddTableFields()
        {
            // 記録番号
            AddField("PluNo", dbType.dbInteger, 0);

            // The methods below read these columns by index, not by name: 1 and 2 are the start
            // and end dates, 5 holds the saved price, 6 the promotional price, and 7 the status.
            AddField("StartDate", dbType.dbDate, 1);

            AddField("EndDate", dbType.dbDate, 2);

            AddField("OldMarkFlag", dbType.dbShortInt, 3);

            AddField("MarkFlag", dbType.dbShortInt, 4);

            AddField("OldAmount", dbType.dbInteger, 5);

            AddField("Amount", dbType.dbInteger, 6);

            AddField("Status", dbType.dbShortInt, 7);

        }

        /// <summary>
        /// Returns true when the row still has an action due, with the time in dtNextExecTime: the
        /// start date for a waiting row and the end date for a started row. Disabled, ended and
        /// unknown statuses return false. On the false paths of the waiting branch dtNextExecTime
        /// still holds the start date, so callers should test the return value before using it.
        /// </summary>
        public bool GetNextExecTime(DataRow row, out DateTime dtNextExecTime)
        {
            bool bRet = true;
            ScheduleItemSts nSts = (ScheduleItemSts)GetNumericValue(row, 7);
            dtNextExecTime = DateTime.MinValue;
            switch (nSts)
            {
                case ScheduleItemSts.Disabled:
                case ScheduleItemSts.Ended:
                case ScheduleItemSts.EndedWithError:
                    bRet = false;
                    break;
                case ScheduleItemSts.Waiting:
                    dtNextExecTime = GetDateValue(row, 1);
                    // A year of 1 is how an unset date reads back (DateTime.MinValue). A missing
                    // start means nothing is run. A missing end is never treated as past, so a
                    // waiting row with a start and no end stays due.
                    DateTime dtEndTime = GetDateValue(row, 2);

                    // スタート時刻が含まれていない場合は実行なし
                    if (dtNextExecTime.Year == 1)
                    {
                        bRet = false;
                    }
                    else
                    {
                        // 終了時刻が現在時刻を過ぎていた場合は開始しない
                        if (DateTime.Now > dtEndTime && dtEndTime.Year != 1)
                        bRet = false;
                    }
                    break;
                // Started rows report the end date without comparing it with now. An end that has
                // already passed is returned as a past time with true, and an unset end comes back
                // as year 1 with true.
                case ScheduleItemSts.Started:
                case ScheduleItemSts.StartedWithError:
                    dtNextExecTime = GetDateValue(row, 2);
                    break;

                default:
                    bRet = false;
                    break;
            }

            return bRet;
        }

        /// <summary>
        /// Applies one transition of a promotion to its PLU. It swaps the PLU price, appends one
        /// send command to aScaleCmds, advances the status, logs a start or end message plus one
        /// detail line, and commits both tables. Any exception is logged and returned as
        /// InternalSoftError; in that case the UpdateChanges calls at the end are skipped.
        /// </summary>
        public SlpErrCode DoPromotion(int nSessionId, SlpDb db, long nPluNo, ref ArrayList aScaleCmds)
        {
            SlpErrCode nRet = SlpErrCode.OK;
            try
            {
                SlpDbServerTable tblPromotion = db.GetServerTable(112);
                SlpDbServerTable tblPlu = db.GetServerTable(1);

                // The server tables supply the DataTables, the row lookup and the commits. Field
                // values are read and written by column index through their client table objects.
                SlpDbTable tblClientPromotion = tblPromotion.m_clientTable;
                PluTable tblClientPLU = (PluTable)tblPlu.m_clientTable;

                DataTable dtPluPromotion = tblPromotion.GetDataTable();
                DataTable dtPLU = tblPlu.GetDataTable();

                DataRow rowPromotion;
                DataRow rowPLU;

                int nOldPrice;
                int nTmpPrice;
                ScheduleItemSts nSts = ScheduleItemSts.Waiting;

                String sMsg;
                SlpScaleCmd cmd;
                ArrayList aMsgLogDetailList = new ArrayList();

                string sLogDetail = ResourceManage.GetString("LogPromotionChangeDetail");
                
                // Rows.Find searches the primary key, and both the status read and the price
                // writes below use this row.
                rowPromotion = dtPluPromotion.Rows.Find(nPluNo);
                nSts = (ScheduleItemSts)GetNumericValue(rowPromotion, 7);

                rowPLU = tblPlu.FindRow(dtPLU, nPluNo);
                // If the PLU row is not found, no price changes, no command is queued and the
                // status does not move. The start or end message is still logged and both tables
                // are still committed.
                if (rowPLU != null)
                {
                    // 単価
                    nOldPrice = tblClientPLU.GetNumericValue(rowPLU, 62);
                    // Example: the PLU price is 300 and column 6 holds 250. A waiting row saves
                    // 300 into column 5 and the PLU gets 250. On the later started run the PLU
                    // gets column 5, 300, back.
                    if (nSts == ScheduleItemSts.Started || nSts == ScheduleItemSts.StartedWithError)
                        nTmpPrice = tblClientPromotion.GetNumericValue(rowPromotion, 5);
                    else
                    {
                        nTmpPrice = tblClientPromotion.GetNumericValue(rowPromotion, 6);
                        // The current price is saved only on the start transition. Other
                        // non-started statuses write column 6 to the PLU without saving anything
                        // first.
                        if (nSts == ScheduleItemSts.Waiting)
                            tblClientPromotion.SetValue(rowPromotion, 5, nOldPrice);
                    }
                    tblClientPLU.SetValue(rowPLU, 62, nTmpPrice);

                    // The first and last PLU numbers are both nPluNo, so the command covers this
                    // single PLU. Commands are only collected here; the caller owns aScaleCmds.
                    cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, 1, nPluNo, nPluNo);
                    aScaleCmds.Add(cmd);

                    // The resource string is formatted with three arguments: PLU number, old
                    // price, new price.
                    sMsg = string.Format(sLogDetail, nPluNo.ToString(), nOldPrice.ToString(), nTmpPrice.ToString());
                    aMsgLogDetailList.Add(sMsg);

                    // nRet is only changed in the catch block, so it is OK here, and this call
                    // always advances to Started or Ended, never to an error status.
                    UpdateAfterExecute(rowPromotion, nRet);
                }

                // nSts was read before UpdateAfterExecute changed the row, so the message names
                // the transition just performed.
                if (nSts == ScheduleItemSts.Waiting)    
                    sMsg = ResourceManage.GetString("LogPromotionChangeStart");
                else
                    sMsg = ResourceManage.GetString("LogPromotionChangeEnd");

                theApp.m_EventLog.LogMessage(sMsg);


                foreach (string strMsg in aMsgLogDetailList)
                {
                    theApp.m_EventLog.LogAdditionalInfo(strMsg);
                }

                aMsgLogDetailList.Clear();

                // The PLU table is committed before the promotion table, with the same arguments
                // for both.
                tblPlu.UpdateChanges("",0);
                tblPromotion.UpdateChanges("",0);
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                nRet = SlpErrCode.InternalSoftError;
            }
            return nRet;
        }
        /// <summary>
        /// Moves the status one step. Waiting becomes Started, or StartedWithError when nResult is
        /// not OK. Every other status, Disabled included, becomes Ended or EndedWithError. The
        /// change is made on the row only; committing it is up to the caller.
        /// </summary>
        public void UpdateAfterExecute(DataRow row, SlpErrCode nResult)
		{
			ScheduleItemSts nSts = (ScheduleItemSts)GetNumericValue(row, 7);
			if (nSts == ScheduleItemSts.Waiting)
			{
				if (nResult == SlpErrCode.OK)
					nSts = ScheduleItemSts.Started;
				else
					nSts = ScheduleItemSts.StartedWithError;
			}
			else
			{
				if (nResult == SlpErrCode.OK)
					nSts = ScheduleItemSts.Ended;
				else
					nSts = ScheduleItemSts.EndedWithError;
			}
			SetValue(row, 7, nSts);
		}

    }

    /*ランクマスタテーブル*/
    [Serializable]
    public class RankMasterTable : SlpDbTable
    {
        /// <summary>
        /// Name length limit. The name column is declared two characters wider than this.
        /// </summary>
        public const int nMaxRankMasterNameChars = 100;

        public RankMasterTable()
        {
        }

        /// <summary>
        /// Twelve columns: record number, name, five weight limits at 2 to 6 and five unit prices
        /// at 7 to 11.
        /// </summary>
        public override int FieldCnt
        {
            get
            {
                return (12);
            }
        }

        public override long MaxRecNo
        {
            get
            {
                return ((long)(99999999));
            }
        }

        public override void AddTableFields()
        {
            // ランク記録番号
            AddField("RankMaster_No", dbType.dbInteger, 0);
            // ランク名称
            AddField("RankMaster_Name", dbType.dbText, 1, nMaxRankMasterNameChars + 2);

            // 重量リミット
            for (int i = 0; i < 5; ++i)
                AddField("WeightLimit" + Convert.ToString(i + 1), dbType.dbInteger, 2 + i);

            // 換算単価
            for (int i = 0; i < 5; ++i)
                AddField("UnitPrice" + Convert.ToString(i + 1), dbType.dbInteger, 7 + i);
        }

        /// <summary>
        /// Only AC4000XT replies are accepted. The record number is decoded with Bcd2Num from
        /// offset 0 using width 8 and then checked with IsValidRecNo. Any other model, or a number
        /// that fails the check, gives ScaleReceiveDataInvalid.
        /// </summary>
        public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData,
            out long nRecNo)
        {
            int nPos = 0;
            nRecNo = 0L;
            if (scale.m_nModel == SlpScaleModel.AC4000XT)
            {
                nRecNo = SlpConvert.Bcd2Num(aRcvData, ref nPos, 8);
            }
            else
            {
                return SlpErrCode.ScaleReceiveDataInvalid;
            }

            if (IsValidRecNo(nRecNo))
                return SlpErrCode.OK;
            return SlpErrCode.ScaleReceiveDataInvalid;
        }

        /// <summary>
        /// For AC4000XT this sets the message number and serializes the row. It returns false for
        /// other models or when serialization fails.
        /// </summary>
        public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
        {
            nMsgNo = 0;
            if (ar.Model == SlpScaleModel.AC4000XT)
            {
                nMsgNo = 24;
                return SerializeScaleDataAc4000Xt(ar, row) == SlpErrCode.OK;
            }
            return false;
        }
        /// <summary>
        /// Get CmdReq/SendData DELETE data.
        /// </summary>
        /// <param name="ar">SlpCommSerialize object.</param>
        /// <param name="nSendRecNo">SendRecordNo.</param>
        /// <param name="nMsgNo">MsgNo.</param>
        /// <returns>If it successes, it is treated "true". If it failures, it is treated "false".</returns>
        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            // The delete request carries only the record number, in the same BCD width of 8 that
            // the data layout uses for it.
            nMsgNo = 0;
            if (ar.Model == SlpScaleModel.AC4000XT)
            {
                nMsgNo = 49;
                SerializeBcdValueDirect(ar, nSendRecNo, 8);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Get command request data.
        /// </summary>
        /// <param name="ar">Send/Receive class object.</param>
        /// <param name="cmd">Command info.</param>
        /// <param name="nMsgNo">MsgNo for send/receive.</param>
        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            // For AC4000XT the request body is a zero record number of width 8. Other models
            // return false and write nothing.
            nMsgNo = 0;
            if (ar.Model == SlpScaleModel.AC4000XT)
            {
                nMsgNo = 29;
                ar.WriteBcdValue(0, 8);
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reading reuses the same serializer as sending, with ar in reading mode.
        /// </summary>
        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            if (ar.Model == SlpScaleModel.AC4000XT)
            {
                return SerializeScaleDataAc4000Xt(ar, row);
            }

            return SlpErrCode.OperationNotSupported;
        }

        /// <summary>
        /// Serves both directions: ar.IsReading decides whether the row is filled or written out,
        /// and it also chooses the error code. The record number goes first with width 8, then five
        /// weight-limit and unit-price pairs with width 6 each. The name column is not exchanged.
        /// </summary>
        public SlpErrCode SerializeScaleDataAc4000Xt(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode nRet = SlpErrCode.OK;
            try
            {
                // ランク記録番号
                SerializeBcdValue(ar, row, 0, 8);

                // 重量リミット、換算単価
                for (int i = 0; i < 5; ++i)
                {
                    // The pairs are interleaved, so the column order on the wire is 2, 7, 3, 8, 4,
                    // 9, 5, 10, 6, 11 rather than the table order.
                    SerializeBcdValue(ar, row, 2 + i, 6);
                    SerializeBcdValue(ar, row, 7 + i, 6);
                }
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                // A failure while reading means the data from the scale was bad. A failure while
                // writing is reported as an internal error.
                if (ar.IsReading)
                    nRet = SlpErrCode.ScaleReceiveDataInvalid;
                else
                    nRet = SlpErrCode.InternalSoftError;
            }
            return nRet;
        }
    }

    /// <summary>
    /// レシートヘッダー・フッターテーブル
    /// </summary>
    [Serializable]
    public class ReceiptDescriptionsTable : SlpDbTable
    {
        /// <summary>
        /// Single-record table; this constant matches MaxRecNo.
        /// </summary>
        public const int nMaxRecNo = 1;
        /// <summary>
        /// Size limit for the header and for the footer, each on its own. It is used for the column
        /// size, for serialization and for IsTextLengthOk.
        /// </summary>
        public const int nMaxNameCharsLength = 490;

        public ReceiptDescriptionsTable()
        {
        }

        public override int FieldCnt
        {
            get
            {
                return (3);
            }
        }

        public override long MaxRecNo
        {
            get
            {
                return ((long)(1));
            }
        }

        /// <summary>
        /// Static, so callers can get the limit without a table instance.
        /// </summary>
        public static int MaxTextLength
        {
            get
            {
                return ((int)(nMaxNameCharsLength));
            }
        }

        /// <summary>
        /// テーブルフィールドを定義
        /// </summary>
        public override void AddTableFields()
        {
            // 記録番号
            AddField("Record_No", dbType.dbShortInt, 0);
            // Header and footer are stored as long binary columns sized to nMaxNameCharsLength,
            // not as text columns.
            AddField("HeaderText", dbType.dbLongBinary, 1, nMaxNameCharsLength);
            AddField("FooterText", dbType.dbLongBinary, 2, nMaxNameCharsLength);
        }

        /// <summary>
        /// 受信データから記録番号を取得する。
        /// </summary>
        /// <param name="scale">秤</param>
        /// <param name="table">対象テーブルオブジェクト</param>
        /// <param name="aRcvData">受信したデータ</param>
        /// <param name="nRecNo">読取対象番号</param>
        /// <returns>処理結果</returns>
        public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo)
        {
            // UNI7 uses the base class parsing; every other model is rejected.
            nRecNo = 0L;
            if (scale.m_nModel == SlpScaleModel.UNI7)
            {
                return base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
            }
            else
            {
                return SlpErrCode.ScaleReceiveDataInvalid;
            }
        }

        /// <summary>
        /// 機種ごとの送信用データを作成する。
        /// </summary>
        /// <param name="ar">送信データオブジェクト</param>
        /// <param name="row">送信データ対象行</param>
        /// <param name="nRecNo">記録No.</param>
        /// <param name="nMsgNo">メッセージNo.</param>
        /// <returns>結果 成功時;true、失敗時;false</returns>
        public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
        {
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.UNI7:
                    nMsgNo = 1077;
                    return SerializeScaleDataUni7(ar, row) == SlpErrCode.OK;

                default:
                    return false;
            }
        }

        /// <summary>
        /// 機種ごとの削除用データを作成する。
        /// </summary>
        /// <param name="ar">送信データオブジェクト</param>
        /// <param name="nSendRecNo">送信対象記録No.</param>
        /// <param name="nMsgNo">メッセージNo.</param>
        /// <returns>結果 成功時;true、失敗時;false</returns>
        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.UNI7:
                    // For UNI7 the delete request is just the record number as an EMZ value.
                    nMsgNo = 77;
                    SerializeEmzValueDirect(ar, nSendRecNo);
                    return true;

                
                default:
                    return false;
            }
        }

        /// <summary>
        /// Get command request data.
        /// </summary>
        /// <param name="ar">Send/Receive class object.</param>
        /// <param name="cmd">Command info.</param>
        /// <param name="nMsgNo">MsgNo for send/receive.</param>
        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.UNI7:
                    // For UNI7 the request body is the literal text "0,".
                    nMsgNo = 2077;
                    ar.WriteValue("0,");
                    break;
                                
                default:
                    return false;
            }
            return true;
        }
        

        /// <summary>
        /// 受信データを処理
        /// </summary>
        /// <param name="ar">受信データ</param>
        /// <param name="row">書き込み先行データオブジェクト</param>
        /// <param name="nRecNo">記録番号</param>
        /// <param name="bUpdateChildren">子テーブル更新フラグ</param>
        /// <returns>処理結果</returns>
        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            switch (ar.Model)
            {
                case SlpScaleModel.UNI7:
                    return SerializeScaleDataUni7(ar, row);

                default:
                    return SlpErrCode.OperationNotSupported;
            }
        }
        /// <summary>
        /// Wire layout: one EMZ value that is skipped, the header, the footer, then 17 more skipped
        /// EMZ values. When reading, the record number is not taken from the data but set to 1,
        /// which matches the one-record limit.
        /// </summary>
        public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode nRet = SlpErrCode.OK;
            try
            {
                // Both branches skip the same leading value; only reading also sets column 0.
                if (ar.IsReading)
                {
                    SetValue(row, 0, 1);          // 記録番号を1固定
                    SkipEmzValue(ar, 1);
                }
                else
                {
                    SkipEmzValue(ar, 1);
                }

                SerializeReceiptDescription(ar, row, 1, nMaxNameCharsLength);
                SerializeReceiptDescription(ar, row, 2, nMaxNameCharsLength);

                SkipEmzValue(ar, 17);

            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                if (ar.IsReading)
                    nRet = SlpErrCode.ScaleReceiveDataInvalid;
                else
                    nRet = SlpErrCode.InternalSoftError;
            }

            return nRet;
        }

        /// <summary>
        /// ヘッダー・フッターの文字数が秤の容量以内かチェック
        /// </summary>
        /// <param name="sHeader">header文字列</param>
        /// <param name="sFooter">footer文字列</param>
        /// <returns>true 文字数以内</returns>
        public static bool IsTextLengthOk(string sHeader, string sFooter)
        {
            // Encodes the header and then the footer into a 1024-byte scratch buffer, using the
            // encoding for the configured country version, and returns false if either one
            // overflows nMaxNameCharsLength. nPos and nPos2 both start at 0, so each text is
            // limited on its own. The footer is checked only when the header fits. When no UNI7
            // scale type is configured nothing is checked and the result is true.
            bool bOver = false;
            int nPos = 0;
            int nPos2 = 0;
            byte[] aBuf = new byte[1024];

            Encoding encMs = SlpDescTextUtils.GetEncoding(theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
            if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.UNI7))
            {
                SlpConvert.WriteSr2000Description(encMs, aBuf, ref nPos, sHeader, nMaxNameCharsLength, out bOver);
                if (!bOver)
                {
                    SlpConvert.WriteSr2000Description(encMs, aBuf, ref nPos2, sFooter, nMaxNameCharsLength, out bOver);
                }
            }
            return !bOver;
        }
    }

    /// <summary>
    /// 返却量売り商品集計テーブルクラス
    /// </summary>
    [Serializable]
    public class TableReturnedPluTotal : SlpDbTable
    {
        public TableReturnedPluTotal()
        {
        }

        /// <summary>
        /// Seven columns: record number, read date, scale id, PLU number, quantity, weight, price.
        /// </summary>
        public override int FieldCnt
        {
            get { return 7; }
        }

        public override long MaxRecNo
        {
            get { return Int32.MaxValue; }
        }

        /// <summary>
        /// Removes rows whose ReadDate is before today minus the keep-days setting. It does this by
        /// moving the surviving data into the lowest-numbered rows instead of deleting the old rows
        /// in place, so the result matches the Count + 1 numbering used when rows are received.
        /// Example: old rows 1 and 2, kept rows 3, 4 and 5. Rows 1 and 2 get the data of 3 and 4,
        /// row 3 gets the data of 5, rows 4 and 5 are deleted, and the logged count is 2.
        /// </summary>
        public override SlpErrCode Compact(SlpDbServerTable table)
        {
            SlpErrCode nRet = SlpErrCode.OK;

            try
            {
                int nKeepDays = theApp.theSetup.m_GeneralSettings.m_nReturnedPluTotalDataKeepDays;

                // Cutoff is midnight today minus nKeepDays. With 30 days, a row read exactly 30
                // days ago is kept and older ones are removed.
                DateTime dtBeforeDate = DateTime.Now.Date - new TimeSpan(nKeepDays, 0, 0, 0);

                DataTable dt = table.GetDataTable();
                SlpDbField fieldDataDate = GetField(1);

                SlpDbField field_Record_No = GetField(0);

                // 上記日付より前のデータを抽出（削除対象）
                //"ReadDate" < '{0}'
                string sCond = string.Format("{0} < '{1}'", fieldDataDate.m_sName, dtBeforeDate.ToShortDateString());
                theApp.m_EventLog.LogMessage(string.Format("[Compact {0}] Condition = {1}", table.m_sName, sCond));

                string sSort = field_Record_No.m_sName + " ASC";
                // The cutoff is put into the filter through ToShortDateString, and both row sets
                // are sorted by record number so that the copying below pairs rows in number
                // order.
                DataRow[] rowsToDelete = dt.Select(sCond, sSort);

                // When nothing is old, the method returns without copying, committing or logging a
                // count.
                if (rowsToDelete.Length == 0)
                    return SlpErrCode.OK;

                // 残す対象 << to save
                //"ReadDate" >= '{0}'
                sCond = string.Format("{0} >= '{1}'", fieldDataDate.m_sName, dtBeforeDate.ToShortDateString());
                sSort = field_Record_No.m_sName + " ASC";
                DataRow[] rowsToSave = dt.Select(sCond, sSort);

                int i = 0;
                // 残す対象 (to save) is written from the first row 
                // Overwrite the old data as new data
                for (; i < rowsToSave.Length && i < rowsToDelete.Length; ++i)
                {
                    // Column 0 is skipped so each row keeps its own record number and only the
                    // data moves.
                    foreach (SlpDbField tf in m_aFields)
                    {
                        if (tf.m_nColumnIdx != 0)
                            rowsToDelete[i][tf.m_nColumnIdx] = rowsToSave[i][tf.m_nColumnIdx];
                    }
                }

                // nPos is the number of old rows that now hold kept data: the smaller of the two
                // counts.
                int nPos = i;

                // Delete the rest of table
                int nDeletedCnt = 0;
                // Old rows beyond nPos got no data because there were more old rows than kept
                // ones, so they are deleted.
                for (i = nPos; i < rowsToDelete.Length; ++i)
                {
                    rowsToDelete[i].Delete();
                    nDeletedCnt++;
                }

                // update record No.
                i = nPos;
                int j = 0;
                // The kept rows whose data was not copied in the first loop (from nPos on) are
                // shifted down onto the front of rowsToSave, whose own data already lives in old
                // rows.
                for (; i < rowsToSave.Length; ++i, ++j)
                {
                    foreach (SlpDbField tf in m_aFields)
                    {
                        if (tf.m_nColumnIdx != 0)
                            rowsToSave[j][tf.m_nColumnIdx] = rowsToSave[i][tf.m_nColumnIdx];
                    }
                }
                // The tail of rowsToSave now duplicates data held elsewhere and is deleted.
                // Example: 3 old rows and 1 kept row gives nPos 1, deletes old rows 2 and 3 and
                // then the kept row, for a count of 3.
                for (; j < rowsToSave.Length; ++j)
                {
                    rowsToSave[j].Delete();
                    nDeletedCnt++;
                }

                theApp.m_EventLog.LogMessage(string.Format("Target rows count: {0}", nDeletedCnt.ToString()));

                table.UpdateChanges(false, "", 0);

                string sLog = string.Format(ResourceManage.GetString("MsgLogCompactProdData"), m_sName);
                theApp.m_EventLog.LogMessage(sLog);
                return SlpErrCode.OK;
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                nRet = SlpErrCode.InternalSoftError;
            }
            return nRet;
        }

        public override void AddTableFields()
        {
            // 記録番号
            AddField("Record_No", dbType.dbInteger, 0);
            // ReadDate is the column Compact filters on. Received rows set it to the date of
            // receipt.
            AddField("ReadDate", dbType.dbDate, 1);
            AddField("ScaleId", dbType.dbInteger, 2);
            AddField("Plu_No", dbType.dbInteger, 3);
            AddField("Quantity", dbType.dbInteger, 4);
            AddField("Weight", dbType.dbInteger, 5);
            AddField("Price", dbType.dbInteger, 6);
        }

        /// <summary>
        /// For UNI7 the delete request is the record number as an EMZ value; other models return
        /// false.
        /// </summary>
        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.UNI7:
                    nMsgNo = 93;
                    SerializeEmzValueDirect(ar, nSendRecNo);
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Get command request data.
        /// </summary>
        /// <param name="ar">Send/Receive class object.</param>
        /// <param name="cmd">Command info.</param>
        /// <param name="nMsgNo">MsgNo for send/receive.</param>
        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            // UNI7 gets the literal "0,". The NET4 models get two text lines, each ending in CR
            // LF: a header of field ids, then execution method 0, this scale's department number
            // and 0.
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.UNI7:
                    nMsgNo = 2093;
                    ar.WriteValue("0,");
                    break;

                case SlpScaleModel.WMAI:
                case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI8:
				case SlpScaleModel.UNI10:
				case SlpScaleModel.WMMICRO:
                    nMsgNo = 93;
                    // 操作方法、集計エリア要求
                    ar.WriteValue(":4276,");
                    ar.WriteValue(":4277,");
                    ar.WriteValue(":4278");
                    ar.WriteByteValue(0x0D);
                    ar.WriteByteValue(0x0A);
                    // 操作方法,集計エリア要求
                    ar.WriteValue("0,");            // Execution method
                                                    // 部門Ｎ
                    ar.WriteValue((GetNet4DeptNo(ar.m_Scale.m_nId)).ToString() + ",");
                    ar.WriteValue("0");
                    ar.WriteByteValue(0x0D);
                    ar.WriteByteValue(0x0A);

                    break;

                default:
                    return false;
            }
            return true;
        }

        // using for NetCount NET4, send command data
        public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc)
        {
            // Writes the same two lines as the NET4 case of GetCommandRequestData, except that
            // sDesc replaces the trailing 0. The model is not checked, and nMsgNo is always 93.
            nMsgNo = 93;
            // 操作方法、集計エリア要求
            ar.WriteValue(":4276,");
            ar.WriteValue(":4277,");
            ar.WriteValue(":4278");
            ar.WriteByteValue(0x0D);
            ar.WriteByteValue(0x0A);
            // 操作方法,集計エリア要求
            ar.WriteValue("0,");            // Execution method
                                            // 部門Ｎ
            ar.WriteValue((GetNet4DeptNo(ar.m_Scale.m_nId)).ToString() + ",");
            ar.WriteValue(sDesc);
            ar.WriteByteValue(0x0D);
            ar.WriteByteValue(0x0A);

            return true;
        }


        /// <summary>
        /// 受信用の新規行を作成する。
        /// </summary>
        /// <param name="scale">秤</param>
        /// <param name="table">対象テーブルオブジェクト</param>
        /// <param name="aRcvData">受信したデータ</param>
        /// <param name="nRecNo">記録番号</param>
        /// <returns>処理結果</returns>
        public override SlpErrCode GetReceiveRow(SlpScale scale, SlpDbServerTable table, byte[] aRcvData,
    out long nRecNo, out DataRow row, out bool bNew)
        {
            // Record_No to add
            nRecNo = 0L;
            // aRcvData is not read. The new row is numbered one past the current row count, and it
            // is not added to the table here. Example: 4 rows gives record 5.
            row = null;
            bNew = true;

            DataTable dt = table.GetDataTable();
            nRecNo = (dt.Rows.Count) + 1;
            row = dt.NewRow();
            SetDefaults(row, nRecNo);

            return SlpErrCode.OK;
        }
        /// <summary>
        /// 受信データを処理
        /// </summary>
        /// <param name="ar">受信データ</param>
        /// <param name="row">整理後受信データ</param>
        /// <param name="nRecNo">記録番号</param>
        /// <param name="bUpdateChildren">子テーブル更新フラグ</param>
        /// <returns>処理結果</returns>
        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            // For UNI7 the row is filled by SerializeScaleDataUni7; other models are not
            // supported.
            switch (ar.Model)
            {
                case SlpScaleModel.UNI7:
                    return SerializeScaleDataUni7(ar, row);

                default:
                    return SlpErrCode.OperationNotSupported;
            }
        }
        /// <summary>
        /// Only PLU number, quantity, weight and price go over the wire, as EMZ values in that
        /// order. Date and scale id are not in the data. In either direction they are set
        /// afterwards from today's date and the scale's id.
        /// </summary>
        public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode nRet = SlpErrCode.OK;
            try
            {
                // PLU番号
                SerializeEmzValue(ar, row, 3);
                // 個数
                SerializeEmzValue(ar, row, 4);
                // 重量
                SerializeEmzValue(ar, row, 5);
                // 金額
                SerializeEmzValue(ar, row, 6);

                DateTime dateTmp = DateTime.Now.Date;
                SetValue(row, 1, dateTmp);
                SetValue(row, 2, ar.m_Scale.m_nId);
                // 機器番号
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                if (ar.IsReading)
                    nRet = SlpErrCode.ScaleReceiveDataInvalid;
                else
                    nRet = SlpErrCode.InternalSoftError;
            }
            return nRet;
        }

        /// <summary>
        /// Linear search that maps a NET4 field id to a column index by its position in
        /// RETURNEDPLUTOTALFIELDSIDLIST, returning -1 when the id is not found. The first match
        /// wins, so "0000" maps to index 0.
        /// </summary>
        private int GetFieldsIdNet4(string sFieldId)
        {
            int iIndex = -1;
            for (int i = 0; i < RETURNEDPLUTOTALFIELDSIDLIST.Length; i++)
            {
                if (sFieldId == RETURNEDPLUTOTALFIELDSIDLIST[i].ToString())
                {
                    iIndex = i;
                    break;
                }
            }

            return iIndex;
        }

        /// <summary>
        /// NET4の受信データから返却量売り商品集計データを作成する。
        /// </summary>
        /// <param name="ar">受信データ</param>
        /// <param name="dt">集計データテーブル</param>
        /// <param name="aFieldIdList">フィールドidリスト</param>
        /// <param name="aValueList">バリューリスト</param>
        /// <param name="row">追加した行</param>
        /// <param name="nRecNo">記録番号</param>
        /// <returns>処理結果</returns>
        public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, DataTable dt, ArrayList aFieldIdList, ArrayList aValueList, out DataRow row, out long nRecNo, ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
        {
            // Creates one row per call, numbered Count + 1 and stamped with today's date and the
            // scale id. Every column whose id appears in aFieldIdList gets the value at the same
            // position in aValueList; unknown ids are skipped. bCompare is not used. A value that
            // does not parse, or fewer than three values, throws; the error is logged and
            // ScaleReceiveDataInvalid is returned, and the row is not added.
            SlpErrCode nRet = SlpErrCode.OK;
            row = null;
            nRecNo = 0;
            bIsNew = true;
            try
            {
                // 記録番号
                nRecNo = (dt.Rows.Count) + 1;
                row = dt.NewRow();
                SetDefaults(row, nRecNo);
                SetValue(row, 1, DateTime.Now.Date);
                SetValue(row, 2, ar.m_Scale.m_nId);

                for (int i = 0; i < aFieldIdList.Count; i++)
                {
                    int nFieldIndex = GetFieldsIdNet4(aFieldIdList[i].ToString());
                    if (nFieldIndex != -1)
                    {
                        // Escaped and plain double quotes are removed before parsing. Example: ids
                        // 4278, 4279 and 4281 with values "12", 3 and 350 set Plu_No 12, Quantity
                        // 3 and Price 350.
                        int nValue = Convert.ToInt32(aValueList[i].ToString().Replace("\\\"", "").Replace("\"",""));

                        SetValue(row, nFieldIndex, nValue);                 
                    }
                }

                // テーブルに持つ警告文更新用
                m_sNet4RequestDesc = aValueList[2].ToString();

                // bIsNew was set to true at the top, so every row that gets this far is added.
                if (bIsNew)
                {
                    dt.Rows.Add(row);
                }

                bUpdateChildren = false;

            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                nRet = SlpErrCode.ScaleReceiveDataInvalid;
            }

            return nRet;
        }

        /// <summary>
        /// Get CmdReq/SendData DELETE data (Net4).
        /// </summary>
        /// <param name="ar">SlpCommSerialize object.</param>
        /// <param name="nSendRecNo">Send record number.</param>
        /// <param name="bFirst">true for first record, else false.</param>
        /// <param name="nMsgNo">(out) Message number.</param>
        /// <returns>If it success, it is treated true. Else it is treated false.</returns>
        public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo,
                                                                        bool bFirst, out int nMsgNo)
        {
            // Only the NET4 models build a delete request; every other model gets message number 0
            // and false.
            switch (ar.Model)
            {
                case SlpScaleModel.WMAI:
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMMICRO:
                    nMsgNo = 93;
                    SerializeNetDeleteData(ar, nSendRecNo, bFirst);
                    return true;

                default:
                    nMsgNo = 0;
                    return false;
            }
        }

        /// <summary>
        /// Serialize net delete data.
        /// </summary>
        /// <param name="ar">SlpCommsSerialize object.</param>
        /// <param name="nSendRecNo">Send record number.</param>
        /// <param name="bFirst">true for first record, else false.</param>
        public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
        {
            if (bFirst)
            {
                // Send new exec method request header
                ar.WriteValue(":4276,:4277,:4278");
                ar.WriteByteValue(0x0D); // CR
                ar.WriteByteValue(0x0A); // LF
            }

            // Options
            ar.WriteValue("9,"); // Execution method
            ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");    // Dept N 

			ar.WriteValue(nSendRecNo.ToString()); // Record number

            ar.WriteByteValue(0x0D); // CR
            ar.WriteByteValue(0x0A); // LF
        }


        /// <summary>
        /// Position i holds the NET4 field id for column i, so the order must match AddTableFields.
        /// The first three columns have no id and hold "0000".
        /// </summary>
        public static string[] RETURNEDPLUTOTALFIELDSIDLIST = {
            "0000",
            "0000",
            "0000",
            "4278",   // Plu_No
            "4279",   // Quantity
            "4280",   // Weight
            "4281",   // Price
                              };

    }
}
