/*
 * Keeps per-scale VAT totals (VAT number, rate, sales without VAT, VAT amount and sales with VAT)
 * in an eight-column table and moves them between the database and scales. UNI7 scales use a plain
 * request and a record-by-record receive path, in which GetReceiveRow makes a fresh row and
 * ProcessReceivedRecord fills it. The WMAI, UNI8, UNI9, UNI10 and WMMICRO models use a text
 * protocol of comma-separated lines ending in CR LF. In that protocol a header line lists field
 * IDs and a data line carries a command code, the department number and a value. Received records
 * are always appended, stamped with today's date and the scale's ID, and Compact later removes
 * those older than the configured keep period.
 */
using System;
using System.Data;
using System.Collections;
using System.Linq;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Resource;

using dbType = Teltavik.Slp.ScaleDb.dbType;

namespace Teltavik.Slp.SlpApp
{
	#region VAT合計テーブル
	/// <summary>
	/// VAT合計テーブル
	/// </summary>
	/// <remarks>
	/// 取引関連の合計情報
	/// </remarks>
	[Serializable]
	public class TableVatTotal : SlpDbTable
	{
		/// <summary>
		/// Position in this array is the column index: field IDs 4290 to 4294 map to columns 3 to
		/// 7. GetFieldsIdNet4 returns the first match, so "0000" resolves to 0.
		/// </summary>
		public static string[] VATTOTALFIELDSIDLIST = { "0000", "0000", "0000", "4290", "4291", "4292", "4293", "4294" };

		public TableVatTotal()
		{
		}

		public override int FieldCnt
		{
			get { return 8; }
		}
		public override long MaxRecNo
		{
			get { return Int32.MaxValue; }
		}

		#region データベースコンパクト
		public override SlpErrCode Compact(SlpDbServerTable table)
		{
			SlpErrCode err = SlpErrCode.OK;

			try
			{
				int nKeepDay = theApp.theSetup.m_GeneralSettings.m_nVatTotalDataKeepDays;

				// 保持すべき最古の日付を求める

				DateTime oKeepFrom = DateTime.Now.Date - new TimeSpan(nKeepDay, 0, 0, 0);

				DataTable tbl = table.GetDataTable();

				SlpDbField dataTimeField = GetField(1);

				SlpDbField primaryKeyField = GetField(0);

				// 削除対象となるレコードを取得する

				string sCondition;

				sCondition = string.Format("{0} < '{1}'", dataTimeField.m_sName, oKeepFrom.ToShortDateString());

				theApp.m_EventLog.LogMessage(string.Format("[Compact {0}] Condition = {1}", table.m_sName, sCondition));

				string sSortOrder = primaryKeyField.m_sName + " ASC";

				// Old rows are sorted by Record_No so that the lowest record numbers are reused
				// for the data that is kept.
				DataRow[] rows = tbl.Select(sCondition, sSortOrder);
				if (rows.Length == 0)
				{
					return SlpErrCode.OK;
				}

				// 削除対象外となるレコードを取得する

				sCondition = string.Format("{0} >= '{1}'", dataTimeField.m_sName, oKeepFrom.ToShortDateString());

				sSortOrder = primaryKeyField.m_sName + " ASC";

				DataRow[] keepRows = tbl.Select(sCondition, sSortOrder);

				// 後の列を前に詰める

				int i;

				// Kept data is copied into the old rows' slots, every column except Record_No
				// (column 0). For example, with old records 1 and 2 and kept records 3, 4 and 5,
				// records 1 and 2 receive the data of records 3 and 4.
				for (i = 0; i < keepRows.Length && i < rows.Length; i++)
				{
					foreach (SlpDbField field in m_aFields)
					{
						if (field.m_nColumnIdx != 0)
						{
							rows[i][field.m_nColumnIdx] = keepRows[i][field.m_nColumnIdx];
						}
					}
				}

				int nStartIdx = i;

				// キープ分より1行目は削除する

				int nDelCnt = 0;

				// Runs only when there are more old rows than kept rows; the old rows left over
				// are deleted.
				for (i = nStartIdx; i < rows.Length; i++)
				{
					rows[i].Delete();
					nDelCnt++;
				}

				// キープ分は後詰

				int j = 0;
				// Runs only when there are more kept rows than old rows; the remaining kept data
				// moves to the front of keepRows. Continuing the example, record 3 receives record
				// 5's data, and records 4 and 5 are then deleted below.
				for (i = nStartIdx; i < keepRows.Length; i++, j++)
				{
					foreach (SlpDbField field in m_aFields)
					{
						if (field.m_nColumnIdx != 0)
						{
							keepRows[j][field.m_nColumnIdx] = keepRows[i][field.m_nColumnIdx];
						}
					}
				}

				for (; j < keepRows.Length; j++)
				{
					keepRows[j].Delete();
					nDelCnt++;
				}

				// In both branches nDelCnt ends equal to the number of old rows, and the surviving
				// data sits in the lowest record numbers.
				theApp.m_EventLog.LogMessage(string.Format("Target rows count: {0}", nDelCnt.ToString()));


				// データベース更新を実行する

				table.UpdateChanges(false, "", 0);

				string sLogDetail = string.Format(ResourceManage.GetString("MsgLogCompactProdData"),
								m_sName);
				theApp.m_EventLog.LogMessage(sLogDetail);
			}
			catch (Exception ex)
			{
				theApp.m_EventLog.LogException(ex);
				err = SlpErrCode.InternalSoftError;
			}

			return err;
		}
		#endregion

		public override void AddTableFields()
		{
			AddField("Record_No", dbType.dbInteger, 0);
			AddField("ReadDate", dbType.dbDate, 1);
			AddField("ScaleId", dbType.dbInteger, 2);
			AddField("Vat_No", dbType.dbInteger, 3);
			AddField("Vat_Rate", dbType.dbInteger, 4);

			AddField("SalesWithoutVat", dbType.dbInteger, 5);
			AddField("Vat_Amount", dbType.dbInteger, 6);
			AddField("SalesWithVat", dbType.dbInteger, 7);
		}

		#region 差分転送データをﾊﾟｯｹｰｼﾞ化する
		public override bool GetScaleDeleteData(
			SlpCommsSerialize ar,
			int nSendRecNo,
			out int nMsgNo
			)
		{
			nMsgNo = 0;

			// UNI7 deletions send only the record number; the other models use
			// GetScaleDeleteDataNet4.
			if (ar.Model == SlpScaleModel.UNI7)
			{
				nMsgNo = (int)EappMsgNo.spmDataVatTotal;

				// データのﾊﾟｯｹｰｼﾞ化
				SerializeEmzValueDirect(ar, (int)(nSendRecNo));

				return true;
			}

			return false;
		}
		#endregion 差分転送データをﾊﾟｯｹｰｼﾞ化する


		#region スケールからのイベントレポート要求コマンド送信

		public override bool GetCommandRequestData(
			SlpCommsSerialize ar,
			SlpScaleCmd cmd,
			out int nMsgNo
			)
		{
			nMsgNo = 0;

			switch (ar.Model)
			{
				case SlpScaleModel.UNI7:
					nMsgNo = (int)EappMsgNo.spmDataVatTotalReq;
					ar.WriteValue("0,");//固定値

					break;
				case SlpScaleModel.WMAI:
				case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI8:
				case SlpScaleModel.UNI10:
				case SlpScaleModel.WMMICRO://JCID対応
					nMsgNo = (int)EappMsgNo.spmDataVatTotal;
					// Header line listing the field IDs, then a data line of car command 0, the
					// scale's department number and car number 0.
					ar.WriteValue(":4288,");//Car
					ar.WriteValue(":4289,");
					ar.WriteValue(":4290");//Item
					ar.WriteByteValue(13); ar.WriteByteValue(10);
					ar.WriteValue("0,");//Car Request
					ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");//DeptNo
					ar.WriteValue("0");//CarNo
					ar.WriteByteValue(13); ar.WriteByteValue(10);
					break;
				default:
					return false;
			}

			return true;
		}

		public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc)
		{
			nMsgNo = (int)EappMsgNo.spmDataVatTotal;
			ar.WriteValue(":4288,");//Car
			ar.WriteValue(":4289,");
			ar.WriteValue(":4290");//Item
			ar.WriteByteValue(13); ar.WriteByteValue(10);
			ar.WriteValue("0,");//Car Request
			ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");//DeptNo
			// sDesc takes the position where the first request writes car number 0.
			ar.WriteValue(sDesc);
			ar.WriteByteValue(13); ar.WriteByteValue(10);
			return true;
		}
		#endregion

		#region UNI7でデータを受け取り、データベースをアップデートする
		public override SlpErrCode GetReceiveRow(
										SlpScale scale, 
										SlpDbServerTable table,
										byte[] aRcvData,
										out long nRecNo,
										out DataRow row,
										out bool bNew)
		{
			nRecNo = 0;
			row = null;
			bNew = true;

			DataTable tbl = table.GetDataTable();

			// The record number is one past the current row count, for example 5 when the table
			// holds 4 rows. The new row stays detached, and aRcvData is not read here.
			nRecNo = tbl.Rows.Count + 1;
			row = tbl.NewRow();
			this.SetDefaults(row, nRecNo);

			return SlpErrCode.OK;
		}

		public override SlpErrCode ProcessReceivedRecord(
			SlpCommsSerialize ar,
			DataRow row,
			long nRecNo,
			ref bool bUpdateChildren
			)
		{
			if (ar.Model == SlpScaleModel.UNI7)
			{
				return SerializeScaleDataUni7(ar, row);
			}

			return SlpErrCode.OperationNotSupported;
		}

		public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar, DataRow row)
		{
			SlpErrCode err = SlpErrCode.OK;
			try
			{
				// These five calls run in column order 3 to 7; their sequence fixes which
				// transferred value lands in which column.
				SerializeEmzValue(ar, row, 3);//Vat_No
				SerializeEmzValue(ar, row, 4);//Vat_Rate
				SerializeEmzValue(ar, row, 5);//SalesWithoutVat
				SerializeEmzValue(ar, row, 6);//Vat_Amount
				SerializeEmzValue(ar, row, 7);//SalesWithVat

				DateTime ReadDate = DateTime.Now.Date;
				SetValue(row, 1, ReadDate);//ReadDate
				SetValue(row, 2, ar.m_Scale.m_nId);//ScaleId
			}
			catch (System.Exception ex)
			{
				theApp.m_EventLog.LogException(ex);
				// The error code depends on direction: a read failure marks the scale data
				// invalid, a write failure is an internal error.
				err = ((ar.IsReading) ? SlpErrCode.ScaleReceiveDataInvalid : SlpErrCode.InternalSoftError);
			}

			return err;
		}

		#region HP200
		private int GetFieldsIdNet4(string sFieldId)
		{
			int nIdx = -1;
			// Linear search over the eight entries; returns -1 for an unknown ID so the caller
			// skips that value.
			for(int i = 0; i < VATTOTALFIELDSIDLIST.Length; i++)
			{
				if (sFieldId == VATTOTALFIELDSIDLIST[i].ToString())
				{
					nIdx = i;
					break;
				}
			}
			return nIdx;
		}

		public override SlpErrCode ProcessReceivedRecordNet4(
											SlpCommsSerialize ar,
											DataTable dt,
											ArrayList aFieldIdList,
											ArrayList aValueList,
											out DataRow row,
											out long nRecNo,
											ref bool bUpdateChildren,
											ref bool bIsNew,
											bool bCompare)
		{
			SlpErrCode err = SlpErrCode.OK;
			nRecNo = 0;
			row = null;
			bIsNew = true;

			try
			{
				//新しい行を作成
				nRecNo = dt.Rows.Count + 1;
				row = dt.NewRow();
				this.SetDefaults(row, nRecNo);
				this.SetValue(row, 1, DateTime.Now.Date);//ReadDate
				this.SetValue(row, 2, (Int32)ar.m_Scale.m_nId);//ScaleId

				for (int i = 0; i < aFieldIdList.Count; i++)
				{
					int nFieldIdNo = GetFieldsIdNet4(aFieldIdList[i].ToString());
					if (nFieldIdNo != -1)
					{
						// Quotes and escaped quotes are stripped before parsing, so "150" in
						// quotes becomes 150. A non-numeric value throws, and the row is then not
						// added.
						Int32 nInt = Convert.ToInt32(aValueList[i].ToString().Replace("\\\"", "").Replace("\"",""));
						this.SetValue(row, nFieldIdNo, nInt);
					}
				}

				//行をデータテーブルの末尾に追加
				m_sNet4RequestDesc = aValueList[2].ToString();//CarNo
				if (bIsNew)
				{
					dt.Rows.Add(row);
				}

				bUpdateChildren = false;
			}
			catch (System.Exception ex)
			{
				theApp.m_EventLog.LogException(ex);

				err = SlpErrCode.ScaleReceiveDataInvalid;
			}

			return err;
		}
		#endregion

		#region  TableVatTotal
		public override bool GetScaleDeleteDataNet4(
											SlpCommsSerialize ar,
											int nSendRecNo,
											bool bFirst,
											out int nMsgNo
											)
		{
			switch (ar.Model)
			{
				case SlpScaleModel.WMAI:
				case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI8:
				case SlpScaleModel.UNI10:
				case SlpScaleModel.WMMICRO:
					nMsgNo = (int)EappMsgNo.spmDataVatTotal;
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
			// The header line is written only for the first record, so one batch of deletions
			// shares a single header.
			if (bFirst)
			{
				//Header
				ar.WriteValue(":4288,:4289,:4290");
				ar.WriteByteValue(13); ar.WriteByteValue(10);
			}

			ar.WriteValue("9,");//Car
			ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
			ar.WriteValue(nSendRecNo.ToString());
			ar.WriteByteValue(13); ar.WriteByteValue(10);
		}
		#endregion
		#endregion 
	}
	#endregion
}
