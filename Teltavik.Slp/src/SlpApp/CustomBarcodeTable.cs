/*
 * Describes the custom barcode table as an eight-field record and builds the Net4 text exchanged
 * with scales for it. Each Net4 request is a line of colon-prefixed field ids followed by a line
 * of values, each line closed by CR LF. GetCommandRequestData opens a read, and
 * GetNextCommandRequestNet4 continues it with the description text from the previous reply. When
 * sending a row, GetSendFieldsIdNet4 writes the field-id line and SerializeScaleDataNet4 writes
 * the matching data line. The column order set in AddTableFields is the order
 * SerializeScaleDataNet4 writes, and MaxTextLength is shared by both. The receive-side and delete
 * overrides do no parsing or serialization and return fixed results.
 */
using System;
using System.Data;
using System.Collections;

using Teltavik.Slp.Setup;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpApp
{
	#region CustomBarcodeTable
	/// <summary>
	/// CustomBarcodeカスタとマーバーコードテーブル
	/// </summary>
	[Serializable]
	public class CustomBarcodeTable
		: SlpDbTable
	{
		#region Constants
		/// <summary>
		/// CustomBarcodeの最大番号
		/// </summary>
		public const int nMaxNo = 99;
		#endregion

		#region コンストラクタ
		/// <summary>
		/// CustomBarcodeテーブルを初期化する
		/// </summary>
		public CustomBarcodeTable()
		{
		}
		#endregion

		#region Properties
		/// <summary>
		/// テーブルのフィールドの数を取得する		
		/// </summary>
		public override int FieldCnt
		{
			get
			{
				// Eight fields, matching the column indexes 0 to 7 registered in AddTableFields.
				return 8;
			}
		}

		/// <summary>
		/// テーブルの最大レコード数を返す
		/// </summary>
		public override long MaxRecNo
		{
			get
			{
				// Record numbers for this table run up to nMaxNo, which is 99.
				return nMaxNo;
			}
		}

		/// <summary>
		/// Maximum length of the FixedChar text column; the same 32 defines the column and is
		/// passed when SerializeScaleDataNet4 writes that field.
		/// </summary>
		public static int MaxTextLength
		{
			get
			{
				// テキスト フィールドのサイスを返す
				return 32;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// テーブルのフィールドを定義する
		/// </summary>
		public override void AddTableFields()
		{
			// The index given to each field (0 to 7) is the same index SerializeScaleDataNet4
			// passes to SerializeEmzValue, and it follows the order of the ids 2320 to 2327 in
			// CUSTOMBARCODEFIELDSIDLIST, so a column added or moved here has to be changed in all
			// three places.
			AddField("ComboCodeNo", dbType.dbInteger, 0);
			AddField("ComboCodeDataNo", dbType.dbInteger, 1);
			AddField("PrintId", dbType.dbInteger, 2);
			AddField("EnableAllData", dbType.dbInteger, 3);
			AddField("StartPos", dbType.dbInteger, 4);
			AddField("EndPos", dbType.dbInteger, 5);
			AddField("FixedChar", dbType.dbText, 6, MaxTextLength);
			AddField("EnableParenthesis", dbType.dbInteger, 7);
		}
		/// <summary>
		/// このテーブルに対応するスケールからのレコード番号を読み取る。
		/// </summary>
		/// <param name="scale">返信が属するスケール</param>
		/// <param name="aRcvData">返信データ</param>
		/// <param name="nRecNo">レコード番号が読まれる場所</param>
		public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table,
			byte[] aRcvData, out long nRecNo)
		{
			// The out value is assigned first because the switch has only a default branch: every
			// model returns ScaleReceiveDataInvalid with nRecNo 0.
			nRecNo = 0;
			switch (scale.m_nModel)
			{
				default:
					return SlpErrCode.ScaleReceiveDataInvalid;
			}
		}

		/// <summary>
		/// データをバイナリにシリアライズしスケールに転送する
		/// </summary>
		/// <param name="ar">ターゲットデバイス</param>
		/// <param name="row">スケールに送信するデータ</param>
		/// <param name="nRecNo">行番号</param>
		/// <param name="nMsgNo">送信するメッセージ。</param>
		/// <returns>true:成功したならば</returns>
		public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo,
			out int nMsgNo)
		{
			// No legacy send data is built for this table: nMsgNo stays 0 and false is returned
			// for every row.
			nMsgNo = 0;
			return false;
		}

		/// <summary>
		/// 形式 7/UNIPRO/BP30を持つスケールのデータテーブルの送信レコードを削除する
		/// </summary>
		/// <param name="ar">ターゲットデバイス</param>
		/// <param name="nSendRecNo">削除するレコード</param>
		/// <param name="nMsgNo">送信するメッセージ。</param>
		/// <returns>true:成功したならば</returns>
		public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo,
			out int nMsgNo)
		{
			// Deletion data is not built either, so callers always get false with nMsgNo 0.
			nMsgNo = 0;
			return false;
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
			// Only the five models listed below get a read request; any other model returns false
			// with nMsgNo left at 0 and nothing written to ar.
			SlpScaleModel model = ar.Model;
			switch (model)
			{
				case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI9LAEB:
				case SlpScaleModel.BP30PRO:
				case SlpScaleModel.UNI7:
				case SlpScaleModel.BC30:
					{
						nMsgNo = (int)SlpScaleMsgNo.YB_ComboCode;
						// First line: the four requested field ids, colon-prefixed and
						// comma-separated, closed by CR LF.
						ar.WriteValue(":2319,");
						ar.WriteValue(":40115,");
						ar.WriteValue(":2320,");
						ar.WriteValue(":2321");
						ar.WriteByteValue((byte)'\r');
						ar.WriteByteValue((byte)'\n');
						// Second line: one value per requested id in the same order, so for a
						// scale whose Net4 department number is 3 the line reads 0,3,0,0.
						ar.WriteValue("0,");
						ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
						ar.WriteValue("0,0");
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
			// Unlike GetCommandRequestData this does not check the model; it writes the same
			// field-id line and department number but ends the value line with sDesc, the
			// description text taken from the previous reply, in place of 0,0.
			nMsgNo = (int)SlpScaleMsgNo.YB_ComboCode;
			ar.WriteValue(":2319,");
			ar.WriteValue(":40115,");
			ar.WriteValue(":2320,");
			ar.WriteValue(":2321");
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
		/// 読み込まれたカスタムバーコードデーターを処理
		/// </summary>
		/// <param name="ar">返信が属するターゲットデバイス</param>
		/// <param name="row">バーコード登録番号</param>
		/// <param name="bUpdateChildren">カスタムバーコードを分析のための</param>
		/// <returns>0=成功、エラーコード</returns>
		public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar,
			DataRow row, long nRecNo,
			ref bool bUpdateChildren)
		{
			return SlpErrCode.OperationNotSupported;
		}

		/// <summary>
		/// Returns the position of sFieldId in CUSTOMBARCODEFIELDSIDLIST, so "2324" gives 4
		/// (StartPos); an id not in the list, such as "2319", gives -1.
		/// </summary>
		private int GetFieldsIdNet4(string sFieldId)
		{
			int nFieldIdFetch = -1;
			for (int i = 0; i < CUSTOMBARCODEFIELDSIDLIST.Length; i++)
			{
				if (sFieldId == CUSTOMBARCODEFIELDSIDLIST[i].ToString())
				{
					nFieldIdFetch = i;
					break;
				}
			}
			return nFieldIdFetch;
		}

		/// <summary>
		/// 読み込まれたカスタムバーコードデーターを処理（Net4対応スケール）
		/// </summary>
		/// <param name="ar">返信が属するターゲットデバイス</param>
		/// <param name="dt">テーブル</param>
		/// <param name="aFieldIdList">フィールドIDリスト</param>
		/// <param name="aValueList">値リスト</param>
		/// <param name="row">バーコード登録番号</param>
		/// <param name="nRecNo">パラメータ管理番号</param>
		/// <param name="bUpdateChildren">カスタムバーコードを分析のための</param>
		/// <param name="bIsNew">True=新規</param>
		/// <param name="bCompare">True=比較</param>
		/// <returns>0=成功、エラーコード</returns>
		public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, DataTable dt, ArrayList aFieldIdList, ArrayList aValueList,
			out DataRow row, out long nRecNo, ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
		{
			// Received Net4 records are not parsed: the method reports OK but hands back a null
			// row and record number 0, and leaves bUpdateChildren and bIsNew as the caller passed
			// them.
			SlpErrCode nErrStatus = SlpErrCode.OK;

			nRecNo = 0;
			row = null;

			return nErrStatus;
		}

		/// <summary>
		/// 文字列の場合はTrueを返す
		/// </summary>
		/// <param name="nfieldId"></param>
		/// <returns></returns>
		private bool IsStringValue(int nfieldId)
		{
			// No custom barcode field is treated as a string value.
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

			// Same five models as GetCommandRequestData; any other model returns false.
			SlpScaleModel model = ar.Model;
			switch (model)
			{
				case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI9LAEB:
				case SlpScaleModel.BC30:
				case SlpScaleModel.BP30PRO:
				case SlpScaleModel.UNI7:
					{
						// nMsgNo is set before serializing, so it already holds YB_ComboCode when
						// a failed serialization makes this return false.
						nMsgNo = (int)SlpScaleMsgNo.YB_ComboCode;

						// A failed serialization is reported to the caller as false.
						if (SerializeScaleDataNet4(ar, row, nScaleId) != SlpErrCode.OK)
							return false;
					}
					break;

				default:
					nMsgNo = 0;
					return false;
			};
			return true;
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
				// The data line starts with a format value of 1 and the department number derived
				// from nScaleId, ahead of the eight row fields.
				int nFormat = 1;
				SerializeEmzValueDirect(ar, nFormat);
				int nDeptNo = GetNet4DeptNo(nScaleId);
				SerializeEmzValueDirect(ar, nDeptNo);

				// Row fields follow in column order 0 to 7; FixedChar goes through
				// SerializeEmzStringValue, which is given MaxTextLength as its length.
				SerializeEmzValue(ar, row, 0);                  // ComboCodeNo
				SerializeEmzValue(ar, row, 1);                  // ComboCodeDataNo
				SerializeEmzValue(ar, row, 2);                  // PrintId
				SerializeEmzValue(ar, row, 3);                  // EnableAllData
				SerializeEmzValue(ar, row, 4);                  // StartPos
				SerializeEmzValue(ar, row, 5);                  // EndPos
				SerializeEmzStringValue(ar, row, 6, MaxTextLength);	// FixedChar
				SerializeEmzValue(ar, row, 7);                  // EnableParenthesis
				// CR LF ends the record line.
				ar.WriteByteValue((byte)'\r');
				ar.WriteByteValue((byte)'\n');
			}
			catch (Exception e)
			{
				// Any exception is logged and turned into an error code instead of propagating;
				// whatever was already written to ar stays there.
				theApp.m_EventLog.LogException(e);

				// The code returned depends on the stream direction: ScaleReceiveDataInvalid when
				// ar is reading, InternalSoftError when writing.
				if (ar.IsReading)
					nErrStatus = SlpErrCode.ScaleReceiveDataInvalid;
				else
					nErrStatus = SlpErrCode.InternalSoftError;
			}

			return nErrStatus;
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
			// Writes the send-format line. Ids 2319 and 40115 go out with the flag false, then the
			// eight ids of CUSTOMBARCODEFIELDSIDLIST go out in list order with the flag true. That
			// gives ten ids, matching the ten values SerializeScaleDataNet4 writes: format,
			// department number and the eight columns.
			SerializeFieldId(ar, "2319", false);
			SerializeFieldId(ar, "40115", false);
			SerializeFieldId(ar, "2320", true);
			SerializeFieldId(ar, "2321", true);
			SerializeFieldId(ar, "2322", true);
			SerializeFieldId(ar, "2323", true);
			SerializeFieldId(ar, "2324", true);
			SerializeFieldId(ar, "2325", true);
			SerializeFieldId(ar, "2326", true);
			SerializeFieldId(ar, "2327", true);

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
		/// 形式 7/UNIPRO/BP30を持つスケールのデータテーブルの送信レコードを削除する（Net4対応スケール）
		/// </summary>
		/// <param name="ar">ターゲットデバイス</param>
		/// <param name="nSendRecNo">削除するレコード</param>
		/// <param name="bFirst">最初に送信されるパケットであれば、true</param>
		/// <param name="nMsgNo">送信するメッセージ。</param>
		/// <returns>true:成功したならば</returns>
		public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
		{
			// Delete data is not built for any model; the call returns false with nMsgNo 0.
			SlpScaleModel model = ar.Model;
			nMsgNo = 0;
			return false;
		}

		/// <summary>
		/// Net4対応スケール用
		/// </summary>
		/// <param name="ar"></param>
		/// <param name="nSendRecNo"></param>
		/// <param name="bFirst"></param>
		public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
		{
		}
		
		#endregion

		#region 結合文字列配列
		/// <summary>
		/// Net4 field ids for the table's columns; an id's position in the array equals the column
		/// index given in AddTableFields, so the order has to stay 2320 to 2327.
		/// </summary>
		public static string[] CUSTOMBARCODEFIELDSIDLIST = new string[] {
			"2320",	//2320,ComboCodeNo 
			"2321",	//2321,ComboCodeDataNo 
			"2322",	//2322,PrintId 
			"2323",	//2323,EnableAllData 
			"2324",	//2324,StartPos 
			"2325",	//2325,EndPos 
			"2326",	//2326,FixedChar 
			"2327",	//2327,EnableParenthesis 
		};
		#endregion
	}
	#endregion CustomBarcodeTable
}
