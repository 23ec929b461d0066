/*
 * Keeps customer master records and their per-customer history rows, and converts them to and from
 * the Net4 text exchanged with scales. GetCommandRequestData and GetNextCommandRequestNet4 write a
 * field-id line and a value line to request customers. ProcessReceivedRecordNet4 takes a reply
 * already split into parallel id and value lists and fills or updates one customer row. Outside
 * compare mode it also replaces that customer's rows in the items child table with entries
 * unpacked from four fixed-width fields. That child DataTable is reached through
 * ar.m_Table.m_aChildTables at the Tables.ItemsTable position, while its defaults and setters come
 * from m_tableCustomerItems. For sending, GetSendFieldsIdNet4 names five ids and
 * SerializeScaleDataNet4 writes the five matching values. SlpTableRelation is a typed DataTable
 * keyed on table and field ids, and AllergenStatusConvert holds two static lookup maps.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Collections;

using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpApp
{
	#region CustomerTable
	/// <summary>
	/// Customerテーブル
	/// </summary>
	[Serializable]
	public partial class CustomerTable
		: SlpDbTable
	{
		#region Constants
		/// <summary>
		/// Customerの最大番号
		/// </summary>
		public const int nMaxCustomerNo = 999999;

		/// <summary>
		/// 顧客名の最大文字列長
		/// </summary>
		public const int nMaxNameLength = 50;

		/// <summary>
		/// Positions of the child tables of this table (m_aChildTables).
		/// </summary>
		public enum Tables
		{
			/// <summary>
			/// Index of the customer items table in the parent table's m_aChildTables list, used by
			/// ProcessReceivedRecordNet4 to reach the child DataTable.
			/// </summary>
			ItemsTable = 0
		}
		#endregion
		#region Fields
		/// <summary>
		/// Items table whose SetDefaults and SetValue build the history rows. It has to be assigned
		/// before a reply with used dates is processed outside compare mode; otherwise the null
		/// access is caught and reported as ScaleReceiveDataInvalid.
		/// </summary>
		public CustomerItemsTable m_tableCustomerItems;

		#endregion
		#region Public Methods
		/// <summary>
		/// テーブルのフィールドの数を取得する		
		/// </summary>
		public override int FieldCnt
		{
			get
			{
				return (int)CUSTOMER_FIELDS.CUSTOMER_FIELDS_END;
			}
		}
		/// <summary>
		/// Customerの最大番号を返却する
		/// </summary>
		public override long MaxRecNo
		{
			get
			{
				return nMaxCustomerNo;
			}
		}

		/// <summary>
		/// テーブルのフィールドを定義する
		/// </summary>
		public override void AddTableFields()
		{
			// Each column index comes from CUSTOMER_FIELDS, the same numbering that
			// GetFieldsIdNet4 results are compared against and passed to SetValue.
			AddField("CustomerNo",   dbType.dbInteger, (int)CUSTOMER_FIELDS.CUSTOMER_NO);
			// Names are limited to nMaxNameLength (50) characters, the same limit passed to
			// WriteNet4Description when sending.
			AddField("CustomerName", dbType.dbText,    (int)CUSTOMER_FIELDS.CUSTOMER_NAME, nMaxNameLength);
			AddField("CreditLimit",  dbType.dbInteger, (int)CUSTOMER_FIELDS.CREDITLIMIT);
			AddField("AccountBalance", dbType.dbInteger, (int)CUSTOMER_FIELDS.ACCOUNTBALANCE);
			AddField("Deposit",      dbType.dbInteger, (int)CUSTOMER_FIELDS.DEPOSIT);
		}

		/// <summary>
		/// コマンド要求を送信バイナリに送信
		/// </summary>
		/// <param name="ar">ターゲットデバイス</param>
		/// <param name="nMsgNo">送信するメッセージ。</param>
		/// <returns>true:成功したならば</returns>
		public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
		{
			nMsgNo = 0;
			// Only UNI9, BC30 and BP30PRO get a request; other models return false with nothing
			// written.
			SlpScaleModel model = ar.Model;
			switch (model)
			{
				case SlpScaleModel.UNI9:
				case SlpScaleModel.BC30:
				case SlpScaleModel.BP30PRO:
					{
						nMsgNo = (int)SlpScaleMsgNo.YB_Customer;
						// The field-id line holds ids 4427, 4428 and 4429 and is closed by CR LF.
						// The value line has one value per id: 0, the Net4 department number, then
						// 0. For department 5 it reads 0,5,0.
						ar.WriteValue(":4427,");
						ar.WriteValue(":4428,");
						ar.WriteValue(":4429");
						ar.WriteByteValue((byte)'\r');
						ar.WriteByteValue((byte)'\n');
						ar.WriteValue("0,");
						ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
						ar.WriteValue("0");
						ar.WriteByteValue((byte)'\r');
						ar.WriteByteValue((byte)'\n');
					}
					break;
				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// 次のコマンド要求を送信バイナリに送信（Net4対応スケール）
		/// </summary>
		/// <param name="ar">ターゲットデバイス</param>
		/// <param name="cmd">スケールに送信されるコマンド</param>
		/// <param name="nMsgNo">送信するメッセージ。</param>
		/// <param name="sDesc">前回の返信で受け取った説明テキスト</param>
		/// <returns>true:成功したならば</returns>
		public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc)
		{
			// Written for any model, unlike GetCommandRequestData; the third value is sDesc, the
			// description text from the previous reply, instead of 0.
			nMsgNo = (int)SlpScaleMsgNo.YB_Customer;
			ar.WriteValue(":4427,");
			ar.WriteValue(":4428,");
			ar.WriteValue(":4429");
			ar.WriteByteValue((byte)'\r');
			ar.WriteByteValue((byte)'\n');
			ar.WriteValue("0,");
			ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
			ar.WriteValue(sDesc);
			ar.WriteByteValue((byte)'\r');
			ar.WriteByteValue((byte)'\n');
			return true;
		}

		/// <summary>
		/// 読み込まれた顧客データーを処理（Net4対応スケール）
		/// </summary>
		/// <param name="ar">返信が属するターゲットデバイス</param>
		/// <param name="dt">テーブル</param>
		/// <param name="aFieldIdList">フィールドIDリスト</param>
		/// <param name="aValueList">値リスト</param>
		/// <param name="row">顧客レコード</param>
		/// <param name="nRecNo">顧客番号</param>
		/// <param name="bUpdateChildren">子テーブルを更新する場合はtrue</param>
		/// <param name="bIsNew">True=新規</param>
		/// <param name="bCompare">True=比較</param>
		/// <returns>0=成功、エラーコード</returns>
		public override SlpErrCode ProcessReceivedRecordNet4(
			SlpCommsSerialize ar, DataTable dt, ArrayList aFieldIdList, ArrayList aValueList,
			out DataRow row, out long nRecNo, ref bool bUpdateChildren,
			ref bool bIsNew, bool bCompare
		)
		{
			SlpErrCode nErrStatus = SlpErrCode.OK;

			nRecNo = 0;
			row = null;

			try
			{
				int i;
				int nFieldIdFetch;

				List<DateTime?> listUsedDate;
				List<int> listUsedFlag;
				List<byte> listStatus;
				List<int> listUpdateSerialNo;

				DataRow[] rowRecordsFound;

				// The first pass only looks for the customer number, so the row can be located
				// before any values are applied. It stops at the first id mapping to CUSTOMER_NO.
				// If none is present, nRecNo stays 0 and the lookup below searches for customer 0.
				for (i = 0; i < aFieldIdList.Count; i++)
				{
					nFieldIdFetch = GetFieldsIdNet4(aFieldIdList[i].ToString());
					if (nFieldIdFetch != -1)
					{
						if (nFieldIdFetch == (int)CUSTOMER_FIELDS.CUSTOMER_NO)
						{
							// Convert.ToInt64 throws on non-numeric text, which the catch block
							// turns into ScaleReceiveDataInvalid.
							nRecNo = Convert.ToInt64(aValueList[i].ToString());
							break;
						}
					}
				}

				rowRecordsFound = dt.Select("CustomerNo = " + nRecNo.ToString());
				if (rowRecordsFound.Length != 0)
				{
					// In compare mode, incoming values go to a detached copy built from defaults
					// plus the stored row's data, so the stored row is not changed. Otherwise the
					// stored row is edited in place.
					if (bCompare)
					{
						DataRow row2 = dt.NewRow();

						SetDefaults(row2, nRecNo);
						SlpDbServerTable.CopyRowData(row2, rowRecordsFound[0]);

						row = row2;
					}
					else
					{
						row = rowRecordsFound[0];
					}
				}
				else
				{
					// With no stored row, a new row with defaults is created and bIsNew set. It is
					// added to dt only at the end, and only outside compare mode.
					row = dt.NewRow();

					SetDefaults(row, nRecNo);

					bIsNew = true;
				}

				// These four lists collect the packed history fields; entry n of each list belongs
				// to the same history slot.
				listUsedDate = new List<DateTime?>();
				listUsedFlag = new List<int>();
				listStatus = new List<byte>();
				listUpdateSerialNo = new List<int>();
				for (i = 0; i < aFieldIdList.Count; i++)
				{
					nFieldIdFetch = GetFieldsIdNet4(aFieldIdList[i].ToString());
					if (nFieldIdFetch != -1)
					{
						string sFieldIdNet4 = aFieldIdList[i].ToString();
						string sValue = aValueList[i].ToString();

						// Quotes, escaped or plain, are removed from every value except the
						// customer name.
						if (!IsStringValue(nFieldIdFetch))
						{
							sValue = sValue.Replace("\\\"", "");
							sValue = sValue.Replace("\"", "");		// V9
						}

						// Field 4434 packs 50 dates (the loop count is nMaxNameLength) as
						// 8-character groups read as year, month and day from characters 0-3, 4-5
						// and 6-7. A group of 00000000 marks an empty slot and is stored as null,
						// keeping positions aligned with the other lists. Fewer than 400
						// characters makes Substring throw, which ends the method with
						// ScaleReceiveDataInvalid.
						if (sFieldIdNet4 == "4434")
						{
							for (int n = 0; n < CustomerTable.nMaxNameLength; n++)
							{
								string sValInt = sValue.Substring(0, 8);
								sValue = sValue.Substring(8, sValue.Length - 8);
								if (sValInt != "00000000")
								{
									DateTime dt2 = new DateTime(int.Parse(sValInt.Substring(0, 4)), int.Parse(sValInt.Substring(4, 2)), int.Parse(sValInt.Substring(6, 2)));
									listUsedDate.Add(dt2);
								}
								else
								{
									listUsedDate.Add(null);
								}

							}
						}
						else if (sFieldIdNet4 == "4435")
						{
							// Field 4435 holds 50 integers of 8 digits each, 400 characters in
							// all.
							for (int n = 0; n < CustomerTable.nMaxNameLength; n++)
							{
								string sValInt = sValue.Substring(0, 8);
								sValue = sValue.Substring(8, sValue.Length - 8);
								listUsedFlag.Add(int.Parse(sValInt));
							}
						}
						else if (sFieldIdNet4 == "4436")
						{
							// Field 4436 holds 50 single-digit status bytes, one character each.
							for (int n = 0; n < CustomerTable.nMaxNameLength; n++)
							{
								string sValInt = sValue.Substring(0, 1);
								sValue = sValue.Substring(1, sValue.Length - 1);
								listStatus.Add(byte.Parse(sValInt));
							}
						}
						else if (sFieldIdNet4 == "4437")
						{
							// Field 4437 holds 50 integers of 8 digits each; they are later stored
							// in the Amount column.
							for (int n = 0; n < CustomerTable.nMaxNameLength; n++)
							{
								string sValInt = sValue.Substring(0, 8);
								sValue = sValue.Substring(8, sValue.Length - 8);
								listUpdateSerialNo.Add(int.Parse(sValInt));
							}
						}
						else
						{
							if (!IsStringValue(nFieldIdFetch))
							{
								sValue = sValue.Replace("\\\"", "");
								sValue = sValue.Replace("\"", "");		// V9
								SetValue(row, nFieldIdFetch, sValue);
							}
							else
							{
								//日本語Unicodeデーターの復調
								sValue = SlpConvert.ReadNet4Description(sValue);
								// Decoded names lose their first 8 characters, the same length as
								// the 8-character text \x0d\x0d that SerializeScaleDataNet4 puts
								// before the name. A decoded value shorter than 8 characters
								// throws.
								sValue = sValue.Substring(8, sValue.Length - 8);
								SetValue(row, nFieldIdFetch, sValue);
                            }
						}
					}
				}

				// The child DataTable comes from the parent table reached through ar, not from
				// m_tableCustomerItems. The cast throws if that child entry is not an
				// SlpDbServerTable.
				DataTable dt3 = ((SlpDbServerTable)ar.m_Table.m_aChildTables[(int)CustomerTable.Tables.ItemsTable]).GetDataTable();

				int nSeq = 1;
				// Outside compare mode, every stored history row of this customer is deleted
				// first, so the rows added below replace the history rather than adding to it.
				if (!bCompare)
				{
					foreach (DataRow rowOld in dt3.Select("CustomerNo = " + nRecNo.ToString()))
					{
						rowOld.Delete();
					}
				}
				// Only non-null date slots become rows, and SeqNo counts those rows from 1. Slots
				// null, D, null, D give SeqNo 1 and 2, taken from slots 1 and 3. Each slot's
				// EntryNo, OperationFlg and Amount come from the same position in the 4435, 4436
				// and 4437 lists. A reply with dates but without those fields therefore throws on
				// the index and is reported as invalid data.
				for (int n = 0; !bCompare && n < listUsedDate.Count; n++)
				{
					if (listUsedDate[n] != null)
					{
						DataRow row2 = dt3.NewRow();

						m_tableCustomerItems.SetDefaults(row2, nRecNo);
						m_tableCustomerItems.SetValue(row2, (int)CUSTOMER_ITEMS_FIELDS.SEQNO, nSeq);
						m_tableCustomerItems.SetValue(row2, (int)CUSTOMER_ITEMS_FIELDS.DATE, (object)listUsedDate[n]);
						m_tableCustomerItems.SetValue(row2, (int)CUSTOMER_ITEMS_FIELDS.ENTRYNO, listUsedFlag[n]);
						m_tableCustomerItems.SetValue(row2, (int)CUSTOMER_ITEMS_FIELDS.OPERATIONFLG, (int)listStatus[n]);
						m_tableCustomerItems.SetValue(row2, (int)CUSTOMER_ITEMS_FIELDS.AMOUNT, listUpdateSerialNo[n]);

						// Rows are added outside compare mode only, after earlier history for the
						// same customer has been deleted.
						dt3.Rows.Add(row2);

						nSeq++;
					}
				}

				//サーバーDBリストの通信状態表示に移譲するデーターのセット。
				m_sNet4RequestDesc = aValueList[2].ToString();	//aValueList[2]に説明テキストが入っている。

				// A new row joins dt only outside compare mode; in compare mode the caller
				// receives a detached row to compare.
				if (bIsNew && !bCompare)
				{
					dt.Rows.Add(row);
				}

				// Set only after every step succeeded; on an exception bUpdateChildren keeps the
				// caller's value.
				bUpdateChildren = true;
			}
			catch (Exception e)
			{
				theApp.m_EventLog.LogException(e);

				nErrStatus = SlpErrCode.ScaleReceiveDataInvalid;
			}

			return nErrStatus;
		}

		/// <summary>
		/// Maps a Net4 id to its position in CUSTOMERFIELDSLIST, so "4431" gives 3; unknown ids
		/// give -1 and are skipped by the caller.
		/// </summary>
		private int GetFieldsIdNet4(string sFieldId)
		{
			//顧客項目登録
			int nFieldIdFetch = -1;

			for (int i = 0; i < CUSTOMERFIELDSLIST.Length; i++)
			{
				if (sFieldId == CUSTOMERFIELDSLIST[i].ToString())
				{
					nFieldIdFetch = i;
					break;
				}
			}

			return nFieldIdFetch;
		}

		/// <summary>
		/// 文字列の場合はTrueを返す
		/// </summary>
		/// <param name="nfieldId"></param>
		/// <returns></returns>
		private bool IsStringValue(int nfieldId)
		{
			// The customer name is the only value decoded as Net4 description text; all others
			// have their quotes stripped instead.
			if (nfieldId == (int)CUSTOMER_FIELDS.CUSTOMER_NAME)       // 顧客名
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// データをバイナリにシリアライズしスケールに転送する（Net4対応スケール）
		/// </summary>
		/// <param name="ar">ターゲットデバイス</param>
		/// <param name="row">スケールに送信するデータ</param>
		/// <param name="nRecNo">行番号</param>
		/// <param name="nMsgNo">送信するメッセージ。</param>
		/// <returns>true:成功したならば</returns>
		public override bool GetScaleSendDataNet4(SlpCommsSerialize ar, DataRow row, long nRecNo, int nScaleId,
			out int nMsgNo)
		{
			nMsgNo = 0;

			// Same three models as GetCommandRequestData; others return false with nMsgNo 0.
			SlpScaleModel model = ar.Model;
			switch (model)
			{
				case SlpScaleModel.UNI9:
				case SlpScaleModel.BC30:
				case SlpScaleModel.BP30PRO:
				{
					nMsgNo = (int)SlpScaleMsgNo.YB_Customer;

					SerializeScaleDataNet4(ar, row, nScaleId);
				}
				break;
				default:
					nMsgNo = 0;
					return false;
			};
			return true;
		}

		/// <summary>
		/// 要求フォーマットを取得する
		/// </summary>
		/// <param name="ar">送信先ストリーム</param>
		/// <param name="cmd">スケールに送信されるコマンド</param>
		/// <returns>true:成功したならば</returns>
		/// <remarks>
		/// Net4
		/// </remarks>
		public override bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
		{
			// Send-format line: 4427 and 4428 go out with the flag false. CustomerNo (4429),
			// CustomerName (4430) and CreditLimit (4432) follow with the flag true, in the order
			// SerializeScaleDataNet4 writes their values. Balance, deposit and history are not
			// part of it.
			SerializeFieldId(ar, "4427", false);
			SerializeFieldId(ar, "4428", false);
			SerializeFieldId(ar, "4429", true);
			SerializeFieldId(ar, "4430", true);
			SerializeFieldId(ar, "4432", true);

			ar.WriteByteValue((byte)'\r');
			ar.WriteByteValue((byte)'\n');

			return true;
		}
		/// <summary>
		/// Passes the id and flag on to SerializeFieldsId with a last argument of 0.
		/// </summary>
		private void SerializeFieldId(SlpCommsSerialize ar, string sVal, bool bIncFlag)
		{
			SerializeFieldsId(ar, sVal, bIncFlag, 0);
		}

		/// <summary>
		/// バイナリにデータをシリアライズする
		/// </summary>
		/// <param name="ar">シリアル化に使用されるストリーム</param>
		/// <param name="row">スケールに送信するデータ</param>
		/// <param name="nScaleId">スケールID</param>
		/// <returns>0=no_error, enum SlpErrCode</returns>
		/// <remarks>
		/// Net4
		/// </remarks>
		public SlpErrCode SerializeScaleDataNet4(SlpCommsSerialize ar, DataRow row, int nScaleId)
		{
			SlpErrCode nErrStatus = SlpErrCode.OK;

			try
			{
				// The value line is format 1, the department number for nScaleId, the customer
				// number, the encoded name and the credit limit, then CR LF.
				int nFormat = 1;
				SerializeEmzValueDirect(ar, nFormat);
				int nDeptNo = GetNet4DeptNo(nScaleId);
				SerializeEmzValueDirect(ar, nDeptNo);

				SerializeEmzValue(ar, row, (int)CUSTOMER_FIELDS.CUSTOMER_NO);		
				// The name is prefixed with the 8-character text \x0d\x0d and encoded with a limit
				// of nMaxNameLength. It is then written as UTF-8 inside double quotes with its own
				// trailing comma.
				string sUnicode =SlpConvert.WriteNet4Description("\\x0d\\x0d" + GetStringValue(row, (int)CUSTOMER_FIELDS.CUSTOMER_NAME), CustomerTable.nMaxNameLength);
				ar.WriteUTF8Value("\"" + sUnicode + "\",");
				SerializeEmzValue(ar, row, (int)CUSTOMER_FIELDS.CREDITLIMIT);
				ar.WriteByteValue((byte)'\r');
				ar.WriteByteValue((byte)'\n');
			}
			catch (Exception e)
			{
				// Exceptions are logged and returned as ScaleReceiveDataInvalid when ar is
				// reading, InternalSoftError otherwise.
				theApp.m_EventLog.LogException(e);

				if (ar.IsReading)
					nErrStatus = SlpErrCode.ScaleReceiveDataInvalid;
				else
					nErrStatus = SlpErrCode.InternalSoftError;
			}

			return nErrStatus;
		}



		/// <summary>
		/// 価格表示のフォーマットを得る
		/// </summary>
		/// <param name="row">記録</param>
		/// <param name="nFieldId">リードプライスのフィールドID</param>
		/// <returns>フォーマットされた値段</returns>
		public string GetFormattedPrice(DataRow row, int nFieldId)
		{
			// The stored integer is formatted with the decimal-digit setting of the PLU unit price
			// field; if that field is not found, no decimals are shown.
			int nPrice = GetNumericValue(row, nFieldId);

			SlpField field = theApp.theSetup.m_aPluFields.GetSlpField((int)PLU_FIELDS.UNITPRICE);	//W43_単価を使用している
			int nDecPtDisp = 0;
			if (field != null)
				nDecPtDisp = field.m_nDecPtDigits;

			return SlpConvert.Int2String(nPrice, nDecPtDisp);
		}
		#endregion
		#region 結合文字列配列
		/// <summary>
		/// A matched id's array position is passed to SetValue as its column index, so positions 0
		/// to 4 have to agree with the CUSTOMER_FIELDS numbering; note that 4432 comes before 4431.
		/// Ids 4434 to 4437 are recognised only so their packed history data can be unpacked, and
		/// never reach SetValue.
		/// </summary>
		public static string[] CUSTOMERFIELDSLIST = new string[] {
			"4429",		//4429,CustomerNo 
			"4430",		//4430,CustomerName 
			"4432",		//4432,CreditLimit 
			"4431",		//4431,CurrentAmount 
			"4433",		//4433,AccountBalance 
			"4434",		//4434,UsedDate 
			"4435",		//4435,EntryNo 
			"4436",		//4436,OperationFlg 
			"4437",		//4437,UpdateSerialNo 
		};
		#endregion
	}
	#endregion CustomerTable
	#region CustomerItemsTable
	/// <summary>
	/// CustomerItemsテーブルクラス
	/// </summary>
	[Serializable]
	public class CustomerItemsTable
		: SlpDbTable
	{
		#region Constants
		/// <summary>
		/// CustomerItemsの最大番号
		/// </summary>
		public const int nMaxSeqNo = 50;
		/// <summary>
		/// エントリー番号の最大値
		/// </summary>
		public const int nMaxEntryNo = 99999999;
		#endregion
		#region Public Methods
		/// <summary>
		/// テーブルのフィールドの数を取得する		
		/// </summary>
		public override int FieldCnt
		{
			get
			{
				return (int)CUSTOMER_ITEMS_FIELDS.CUSTOMER_ITEMS_FIELDS_END;
			}
		}
		/// <summary>
		/// CustomerItemsの最大番号を返却する
		/// </summary>
		public override long MaxRecNo
		{
			get
			{
				// Up to 50 history rows per customer, the number of slots in each packed history
				// field.
				return nMaxSeqNo;
			}
		}
		/// <summary>
		/// テーブルのフィールドを定義する
		/// </summary>
		public override void AddTableFields()
		{
			AddField("CustomerNo",   dbType.dbInteger, (int)CUSTOMER_ITEMS_FIELDS.CUSTOMER_NO);
			AddField("SeqNo",        dbType.dbInteger, (int)CUSTOMER_ITEMS_FIELDS.SEQNO);
			AddField("ReadDate",     dbType.dbDate,    (int)CUSTOMER_ITEMS_FIELDS.DATE);
			AddField("EntryNo",     dbType.dbInteger, (int)CUSTOMER_ITEMS_FIELDS.ENTRYNO);
			AddField("OperationFlg", dbType.dbByte,    (int)CUSTOMER_ITEMS_FIELDS.OPERATIONFLG);
			AddField("Amount",      dbType.dbInteger, (int)CUSTOMER_ITEMS_FIELDS.AMOUNT);
		}
		/// <summary>
		/// 操作フラグの文字列を取得する
		/// </summary>
		/// <param name="row">記録</param>
		/// <returns></returns>
		public string GetOperationFlgName(DataRow row)
		{
			// 1:掛売,2:入金,3:預かり,4:預かり利用,	（1:Credit, 2:Receipt, 3:Deposit, 4:DepositUse,）
			if ( row == null ) { return string.Empty; }

			// OperationFlg values 1 to 4 map to resource strings; any other value gives an empty
			// string, as does a null row.
			string sOperFlgName = string.Empty;

			switch ( this.GetNumericValue( row, (int)CUSTOMER_ITEMS_FIELDS.OPERATIONFLG))
			{
				case 1:
					sOperFlgName = ResourceManage.GetString("Credit");
					break;
				case 2:		
					sOperFlgName = ResourceManage.GetString("Payment");
					break;
				case 3:		
					sOperFlgName = ResourceManage.GetString("Deposit");
					break;
				case 4:		
					sOperFlgName =  ResourceManage.GetString("Deposit Use");
					break;
			}
 
			return(sOperFlgName);
		}
		/// <summary>
		/// 価格表示のフォーマットを得る
		/// </summary>
		/// <param name="row">記録</param>
		/// <param name="nFieldId">リードプライスのフィールドID</param>
		/// <returns>フォーマットされた値段</returns>
		public string GetFormattedPrice(DataRow row, int nFieldId)
		{
			int nPrice = GetNumericValue(row, nFieldId);

			SlpField field = theApp.theSetup.m_aPluFields.GetSlpField((int)PLU_FIELDS.UNITPRICE);	//W43_単価を使用している
			int nDecPtDisp = 0;
			if (field != null)
				nDecPtDisp = field.m_nDecPtDigits;

			return SlpConvert.Int2String(nPrice, nDecPtDisp);
		}
		#endregion
	}
	#endregion CustomerItemsTable
	/// <summary>
	/// Typed DataTable recording which field of one table relates to a field of another table,
	/// keyed by table id and field id.
	/// </summary>
	public class SlpTableRelation : global::System.Data.TypedTableBase<SlpTableRelationItem>
	{
		
   		private global::System.Data.DataColumn columnTableId;
		
   		private global::System.Data.DataColumn columnFieldId;
		
   		private global::System.Data.DataColumn columnRelationTableId;
		
   		private global::System.Data.DataColumn columnRelationFieldId;
		
		public SlpTableRelation()
		{
			this.TableName = "SlpTableRelation";
			// Column TableId
			this.columnTableId = new global::System.Data.DataColumn("TableId", typeof(int), null, global::System.Data.MappingType.Element);
			base.Columns.Add(this.columnTableId);
			// Column FieldId
			this.columnFieldId = new global::System.Data.DataColumn("FieldId", typeof(int), null, global::System.Data.MappingType.Element);
			base.Columns.Add(this.columnFieldId);
			// Column RelationTableId
			this.columnRelationTableId = new global::System.Data.DataColumn("RelationTableId", typeof(int), null, global::System.Data.MappingType.Element);
			base.Columns.Add(this.columnRelationTableId);
			// Column RelationFieldId
			this.columnRelationFieldId = new global::System.Data.DataColumn("RelationFieldId", typeof(int), null, global::System.Data.MappingType.Element);
			base.Columns.Add(this.columnRelationFieldId);
			// The constraint is created as the primary key. That lets GetRelationItem use
			// Rows.Find, and makes AddRelation throw a ConstraintException when the same TableId
			// and FieldId pair is added twice.
			this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
							this.columnTableId,
							this.columnFieldId}, true));
			// Set Column allow DBNull status
			this.columnTableId.AllowDBNull = false;
			// Only the two key columns reject DBNull; the relation columns accept it, and their
			// typed getters in SlpTableRelationItem throw if read while null.
			this.columnFieldId.AllowDBNull = false;
		}
		
		/// <summary>
		/// Makes NewRow return SlpTableRelationItem instances, which the casts in AddRelation, the
		/// indexer and GetRelationItem depend on.
		/// </summary>
		protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder)
		{
			return new SlpTableRelationItem(builder);
		}
		
		public global::System.Data.DataColumn TableIdColumn
		{
			get
			{
				return this.columnTableId;
			}
		}
		
		public global::System.Data.DataColumn FieldIdColumn
		{
			get
			{
				return this.columnFieldId;
			}
		}
		
		public global::System.Data.DataColumn RelationTableIdColumn
		{
			get
			{
				return this.columnRelationTableId;
			}
		}
		
		public global::System.Data.DataColumn RelationFieldIdColumn
		{
			get
			{
				return this.columnRelationFieldId;
			}
		}

		public int Count {
			get { return this.Rows.Count; }
		}

		public SlpTableRelationItem this[int index] {
			get {
				return ((SlpTableRelationItem)(this.Rows[index]));
			}
		}

		/// <summary>
		/// Exposes the underlying row collection itself, not a copy.
		/// </summary>
		public global::System.Data.DataRowCollection Relations
		{
			get
			{
				return this.Rows;
			}
		}

		/// <summary>
		/// Values are assigned in column order TableId, FieldId, RelationTableId, RelationFieldId,
		/// and the row is added to the table before it is returned.
		/// </summary>
		public SlpTableRelationItem AddRelation(int TableId, int FieldId, int RelationTableId, int RelationFieldId)
		{
			SlpTableRelationItem rowSlpTableRelationItem = ((SlpTableRelationItem)(this.NewRow()));
			object[] columnValuesArray = new object[] {
					TableId,
					FieldId,
					RelationTableId,
					RelationFieldId};
			rowSlpTableRelationItem.ItemArray = columnValuesArray;
			this.Rows.Add(rowSlpTableRelationItem);
			return rowSlpTableRelationItem;
		}

		public bool HasRelation(int TableId, int FieldId)
		{
			SlpTableRelationItem relationTableItem = this.GetRelationItem(TableId,FieldId);
			return (relationTableItem != null);
		}

		/// <summary>
		/// Returns null when no row has the pair, which HasRelation turns into false.
		/// </summary>
		public SlpTableRelationItem GetRelationItem(int TableId, int FieldId)
		{
			return ((SlpTableRelationItem)(this.Rows.Find(new object[] {
						TableId,
						FieldId})));
		}
	}

	public class SlpTableRelationItem : global::System.Data.DataRow
	{
		
		private SlpTableRelation tableSlpTableRelation;
		
		internal SlpTableRelationItem(global::System.Data.DataRowBuilder rb) : 
				base(rb)
		{
			// The owning table is cached so the property accessors can reach its column objects.
			this.tableSlpTableRelation = ((SlpTableRelation)(this.Table));
		}
		
		public int TableId
		{
			get
			{
				return ((int)(this[this.tableSlpTableRelation.TableIdColumn]));
			}
			set
			{
				this[this.tableSlpTableRelation.TableIdColumn] = value;
			}
		}
		
		public int FieldId
		{
			get
			{
				return ((int)(this[this.tableSlpTableRelation.FieldIdColumn]));
			}
			set
			{
				this[this.tableSlpTableRelation.FieldIdColumn] = value;
			}
		}
		
		public int RelationTableId
		{
			get
			{
				return ((int)(this[this.tableSlpTableRelation.RelationTableIdColumn]));
			}
			set
			{
				this[this.tableSlpTableRelation.RelationTableIdColumn] = value;
			}
		}
		
		public int RelationFieldId
		{
			get
			{
				return ((int)(this[this.tableSlpTableRelation.RelationFieldIdColumn]));
			}
			set
			{
				this[this.tableSlpTableRelation.RelationFieldIdColumn] = value;
			}
		}

	}


	#region AllergenStatusConvert
	/// <summary>
	/// アレルゲンステータス⇔Net3EX以降とNet3、Net4のCommanRequest／CommandReply共通構造の変換クラス
	/// </summary>
	/// <remarks>
	/// コンバート用の静的クラス
	/// </remarks>
	public static class AllergenStatusConvert
	{
		/// <summary>
		/// Maps each data table id that can carry allergen status to its ALLERGENSTATUS_FIELDS
		/// entry; tables not listed have no entry.
		/// </summary>
		static public Dictionary<SlpDataTableId, ALLERGENSTATUS_FIELDS> m_UseMasterData = new Dictionary<SlpDataTableId, ALLERGENSTATUS_FIELDS>() {
			{SlpDataTableId.PLU, ALLERGENSTATUS_FIELDS.PLU},
			{SlpDataTableId.ExtraMsg1, ALLERGENSTATUS_FIELDS.EXTRAMSG1},
			{SlpDataTableId.ExtraMsg2, ALLERGENSTATUS_FIELDS.EXTRAMSG2},
			{SlpDataTableId.ExtraMsg3, ALLERGENSTATUS_FIELDS.EXTRAMSG3},
			{SlpDataTableId.FreeMsg1, ALLERGENSTATUS_FIELDS.FREEMSG1},
			{SlpDataTableId.FreeMsg2, ALLERGENSTATUS_FIELDS.FREEMSG2},
			{SlpDataTableId.FreeMsg3, ALLERGENSTATUS_FIELDS.FREEMSG3},
			{SlpDataTableId.FreeMsg4, ALLERGENSTATUS_FIELDS.FREEMSG4},
			{SlpDataTableId.FreeMsg5, ALLERGENSTATUS_FIELDS.FREEMSG5},
			{SlpDataTableId.FreeMsg6, ALLERGENSTATUS_FIELDS.FREEMSG6},
			{SlpDataTableId.FreeMsg7, ALLERGENSTATUS_FIELDS.FREEMSG7},
			{SlpDataTableId.FreeMsg8, ALLERGENSTATUS_FIELDS.FREEMSG8},
			{SlpDataTableId.FreeMsg9, ALLERGENSTATUS_FIELDS.FREEMSG9},
			{SlpDataTableId.FreeMsg10, ALLERGENSTATUS_FIELDS.FREEMSG10},
			{SlpDataTableId.FreeMsg11, ALLERGENSTATUS_FIELDS.FREEMSG11},
			{SlpDataTableId.FreeMsg12, ALLERGENSTATUS_FIELDS.FREEMSG12},
			{SlpDataTableId.FreeMsg13, ALLERGENSTATUS_FIELDS.FREEMSG13},
			{SlpDataTableId.FreeMsg14, ALLERGENSTATUS_FIELDS.FREEMSG14},
			{SlpDataTableId.FreeMsg15, ALLERGENSTATUS_FIELDS.FREEMSG15},
			{SlpDataTableId.Nutrition, ALLERGENSTATUS_FIELDS.NUTRITION},
		};
		/// <summary>
		/// Maps the decoration fields of an allergen status to the matching font attribute.
		/// </summary>
		static public Dictionary<ALLERGENSTATUS_FIELDS, SlpFontAttribute> m_DecorationConv = new Dictionary<ALLERGENSTATUS_FIELDS, SlpFontAttribute>() {
			{ALLERGENSTATUS_FIELDS.BOLD, SlpFontAttribute.bold},
			{ALLERGENSTATUS_FIELDS.ITALIC, SlpFontAttribute.italic},
			{ALLERGENSTATUS_FIELDS.UNDERLINE, SlpFontAttribute.underline},
			{ALLERGENSTATUS_FIELDS.REVERSE, SlpFontAttribute.reverse},
			{ALLERGENSTATUS_FIELDS.BOX, SlpFontAttribute.box},
			{ALLERGENSTATUS_FIELDS.CAPITAL, SlpFontAttribute.capital},
		};
	}
	#endregion AllergenStatusConvert
}
