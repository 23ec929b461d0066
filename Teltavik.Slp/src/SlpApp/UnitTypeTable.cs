/*
 * Holds up to 99 unit types, each with a unit number and a description limited to 11 characters,
 * and serialises them to and from scales. UNI7 scales use one SerializeScaleDataUni7 routine for
 * both directions, choosing read or write from the stream's mode. The WMAI, UNI8, UNI9, UNI10 and
 * WMMICRO models use comma-separated lines ending in CR LF, each with a car command code (0
 * request, 1 send, 9 delete) and the department number. On receive, field ID 2162 carries Unit_No
 * and 2163 carries Description. A received unit updates the stored row with the same Unit_No, or a
 * new row is made when none exists.
 */
using System;
using System.Data;
using System.Collections;
using System.Linq;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;

using dbType = Teltavik.Slp.ScaleDb.dbType;

namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// 単位テーブル
	/// </summary>
	[Serializable]
	public class UnitTypeTable : SlpDbTable
	{
		public const int nMaxUnitNo = 99;
		public const int nMaxDescriptionLength = 11;

		#region コンストラクタ
		public UnitTypeTable()
		{
		}
		#endregion

		#region オーバーライド
		public override int FieldCnt
		{
			get { return 2; }
		}

		public override long MaxRecNo
		{
			// Record numbers are unit numbers, so the table holds at most 99 units.
			get { return nMaxUnitNo; }
		}

		public override void AddTableFields()
		{
			AddField("Unit_No", dbType.dbInteger, 0);
			// The column is 16 characters wide while serialisation limits the description to 11.
			AddField("Description", dbType.dbText, 1, nMaxDescriptionLength + 5);
		}

		public override bool GetScaleSendData(
			SlpCommsSerialize ar,
			DataRow row,
			long nRecNo,
			out int nMsgNo
			)
		{
			nMsgNo = 0;

			if (ar.Model == SlpScaleModel.UNI7)
			{
				nMsgNo = (int)EappMsgNo.spmDataUnitSend;
				return (SerializeScaleDataUni7(ar, row) == SlpErrCode.OK);
			}

			return false;
		}
	
		public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar, DataRow row)
		{
			SlpErrCode err = SlpErrCode.OK;
			try
			{
				SerializeEmzValue(ar, row, 0);

				// In write mode the description is read from the row and sent with at most 11
				// characters; in read mode it is parsed into the row.
				if (ar.IsWriting)
				{
					string s = GetStringValue(row, 1);
					SerializeEmzStringValueDirect(ar, s, nMaxDescriptionLength);
				}
				else
				{
					SerializeEmzStringValue(ar, row, 1, nMaxDescriptionLength);

					string s = row[1].ToString();
					if (s.Length >= 2)
					{
						// A received description beginning with \x or \X loses its first 8
						// characters, so a 12-character value keeps only its last 4. A prefixed
						// value shorter than 8 characters throws here and is reported as invalid
						// scale data.
						if (s.Substring(0, 2) == "\\x" || s.Substring(0, 2) == "\\X")
						{
							row[1] = s.Substring(8, s.Length - 8);
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				theApp.m_EventLog.LogException(ex);
				err = ((ar.IsReading) ? SlpErrCode.ScaleReceiveDataInvalid : SlpErrCode.InternalSoftError);
			}

			return err;
		}
		#region UNI7でデータを受け取り、データベースをアップデートする
		public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table,
				byte[] aRcvData, out long nRecNo)
		{
			nRecNo = 0;

			if (scale.m_nModel == SlpScaleModel.UNI7)
			{
				return base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
			}

			// For non-UNI7 models nRecNo stays 0, so the result depends on whether IsValidRecNo
			// accepts 0.
			if (IsValidRecNo(nRecNo))
			{
				return SlpErrCode.OK;
			}

			return SlpErrCode.ScaleReceiveDataInvalid;
		}
		#endregion UNI7でデータを受け取り、データベースをアップデートする

		public override bool GetScaleDeleteData(
			SlpCommsSerialize ar,
			int nSendRecNo,
			out int nMsgNo
			)
		{
			nMsgNo = 0;

			if (ar.Model == SlpScaleModel.UNI7)
			{
				nMsgNo = (int)EappMsgNo.spmDataUnit;
				SerializeEmzValueDirect(ar, (int)(nSendRecNo));
				return true;
			}

			return false;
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
					nMsgNo = (int)EappMsgNo.spmDataUnitReq;
					ar.WriteValue("0,");
					break;
				case SlpScaleModel.WMAI:
				case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI8:
				case SlpScaleModel.UNI10:
				case SlpScaleModel.WMMICRO://JCID対応
					nMsgNo = (int)EappMsgNo.spmDataUnit;
					ar.WriteValue(":2161,");//Car
					ar.WriteValue(":4054,");
					ar.WriteValue(":2162");//Item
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
			nMsgNo = (int)EappMsgNo.spmDataUnit;
			ar.WriteValue(":2161,");//Car
			ar.WriteValue(":4054,");
			ar.WriteValue(":2162");//Item
			ar.WriteByteValue(13); ar.WriteByteValue(10);
			ar.WriteValue("0,");//Car Request
			ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");//DeptNo
			ar.WriteValue(sDesc);
			ar.WriteByteValue(13); ar.WriteByteValue(10);
			return true;
		}

		private int GetFieldsIdNet4(string sFieldId)
		{
			int nIdx = -1;
			if (sFieldId == "2162")
			{
				nIdx = 0;
			}
			else if (sFieldId == "2163")
			{
				nIdx = 1;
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

			try
			{
				for (int i = 0; i < aFieldIdList.Count; i++)
				{
					int nFieldIdNo = GetFieldsIdNet4(aFieldIdList[i].ToString());
					// Only field ID 2162 gives index 0, so the first 2162 value becomes the record
					// number; without one, nRecNo stays 0.
					if (nFieldIdNo != -1 && nFieldIdNo == 0)
					{
						nRecNo = Convert.ToInt64(aValueList[i].ToString());
						break;
					}
				}

				DataRow[] rows = dt.Select("Unit_No = " + nRecNo.ToString());
				if (rows.Length != 0)
				{
					// In compare mode a new detached row is built and passed with the stored row
					// to CopyRowData, so the values written below go to that detached row and not
					// to rows[0].
					if (bCompare)
					{
						DataRow tmpRow = dt.NewRow();
						SetDefaults(tmpRow, nRecNo);
						SlpDbServerTable.CopyRowData(tmpRow, rows[0]);
						row = tmpRow;
					}
					else
					{
						row = rows[0];
					}
				}
				else
				{
					row = dt.NewRow();
					SetDefaults(row, nRecNo);
					// bIsNew is set only when no row matches; otherwise it keeps the value the
					// caller passed in.
					bIsNew = true;
				}
				for (int i = 0; i < aFieldIdList.Count; i++)
				{
					int nFieldIdNo = GetFieldsIdNet4(aFieldIdList[i].ToString());
					if (nFieldIdNo != -1)
					{
						string sVal = aValueList[i].ToString();
						sVal = sVal.Replace("\\\"", "");
						sVal = sVal.Replace("\"", "");

						// Every matched value is stored as text with its quotes removed, including
						// the Unit_No column.
						SetValue(row, nFieldIdNo, sVal);
					}
				}
				m_sNet4RequestDesc = aValueList[2].ToString();//CarNo
				if (bIsNew)
				{
					// A new row is appended only outside compare mode, so a comparison never
					// changes the table.
					if (bCompare == false)
					{
						dt.Rows.Add(row);
					}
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

		private bool IsStringValue(int nfieldId)
		{
			// Only column 1 (Description) is text; column 0 is numeric.
			if (nfieldId == 1)
			{
				return true;
			}
			return false;
		}

		public override bool GetScaleSendDataNet4(
											SlpCommsSerialize ar,
											DataRow row,
											long nRecNo,
											int nScaleId,
											out int nMsgNo
											)
		{
			nMsgNo = 0;
			switch (ar.Model)
			{
				case SlpScaleModel.WMAI:
				case SlpScaleModel.UNI9:
				case SlpScaleModel.UNI8:
				case SlpScaleModel.UNI10:
				case SlpScaleModel.WMMICRO:
					nMsgNo = (int)EappMsgNo.spmDataUnit;
					SerializeScaleDataNet4(ar, row, nScaleId);
					break;
				default:
					nMsgNo = 0;
					return false;
			}

			return true;
		}

		public SlpErrCode SerializeScaleDataNet4(SlpCommsSerialize ar, DataRow row, int nScaleId)
		{
			SlpErrCode err = SlpErrCode.OK;

			try
			{
				string sVal;
				int nCarCommand = 1;
				// The line carries car command 1, the department number and Unit_No, then the
				// description in double quotes as UTF-8 with a trailing comma, ending in CR LF.
				SerializeEmzValueDirect(ar, nCarCommand);//CarCommand
				int nScaleDeptNo = GetNet4DeptNo(nScaleId);
				SerializeEmzValueDirect(ar, nScaleDeptNo);//DeptNo
				SerializeEmzValue(ar, row, 0);//FieldId:0000

				sVal = GetStringValue(row, 1);
				ar.WriteUTF8Value("\"" + sVal + "\",");//Data
				ar.WriteByteValue(13); ar.WriteByteValue(10);
			}
			catch (System.Exception ex)
			{
				theApp.m_EventLog.LogException(ex);
				err = ((ar.IsReading) ? SlpErrCode.ScaleReceiveDataInvalid : SlpErrCode.InternalSoftError);
			}

			return err;
		}

		public override bool GetSendFieldsIdNet4(
			SlpCommsSerialize ar,
			SlpScaleCmd cmd
			)
		{
			//Header
			SerializeFieldId(ar, "2161", false);//Car
			// 2161 and 4054 are header IDs and pass false, while the data IDs 2162 and 2163 pass
			// true; all four are written with 0 as the last argument.
			SerializeFieldId(ar, "4054", false);

			//Data
			SerializeFieldId(ar, "2162", true);
			SerializeFieldId(ar, "2163", true);

			ar.WriteByteValue(13); ar.WriteByteValue(10);
			return true;
		}

		private void SerializeFieldId(SlpCommsSerialize ar, string sVal, bool bIncFlag)
		{
			SerializeFieldsId(ar, sVal, bIncFlag, 0);
		}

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
					nMsgNo = (int)EappMsgNo.spmDataUnit;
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
			// The header line is written only for the first record of a deletion batch, and each
			// record then adds a "9,<department>,<unit number>" line.
			if (bFirst)
			{
				//Header
				ar.WriteValue(":2161,:4054,:2162");
				ar.WriteByteValue(13); ar.WriteByteValue(10);
			}

			ar.WriteValue("9,");//Car
			ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
			ar.WriteValue(nSendRecNo.ToString());
			ar.WriteByteValue(13); ar.WriteByteValue(10);
		}
		#endregion
	}
}
