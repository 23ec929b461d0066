using System;
using System.Data;

using Teltavik.Slp;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.SlpApp;
namespace Teltavik.Slp.SlpApp
{
	[Serializable()]
	public class TrayTable : SlpDbTable
	{
        public TrayTable()
		{
		}

        /// <summary>
        /// Must equal the number of AddField calls in AddTableFields (29).
        /// </summary>
        public override int FieldCnt
        {
            get { return 29; }
        }

        /// <summary>
        /// Record numbers run from 1 to 9999.
        /// </summary>
        public override long MaxRecNo
		{
			get { return 9999L; }
		}

        public const int nMaxNameLength = 23;
        public const int nMaxNmaeLengthWpl5000 = 10;
        /// <summary>
        /// Tray DB Table Description
        /// </summary>
        public override void AddTableFields()
        {
            AddField("Tray_No", dbType.dbInteger, (int)db_iTrayNo);
            // The database holds up to 32 characters, but at most 23 (IPEMZ) or 10 (WPL5000) are
            // exchanged with a machine.
            AddField("TrayName", dbType.dbText, (int)db_iTrayName, 32);
            AddField("TrayType", dbType.dbByte, (int)db_iTrayType);
            AddField("TrayShape", dbType.dbByte, (int)db_iTrayShape);
            AddField("AutoDetect", dbType.dbByte, (int)db_iTrayDetect);
            AddField("FilmSel", dbType.dbByte, (int)db_iFilmNo);
            AddField("LiftSel", dbType.dbByte, (int)db_iLiftNo);
            AddField("WrapSpeed", dbType.dbByte, (int)db_iWrapSpeed);
            AddField("Wrap1Pos", dbType.dbByte, (int)db_iWrapSel1);
            AddField("Wrap1SidePos", dbType.dbByte, (int)db_iWrapPos1);
            AddField("Wrap1VertPos", dbType.dbByte, (int)db_iWrapVert1);
            AddField("Wrap2Pos", dbType.dbByte, (int)db_iWrapSel2);
            AddField("Wrap2SidePos", dbType.dbByte, (int)db_iWrapPos2);
            AddField("Wrap2VertPos", dbType.dbByte, (int)db_iWrapVert2);
            AddField("Wrap3Pos", dbType.dbByte, (int)db_iWrapSel3);
            AddField("Wrap3SidePos", dbType.dbByte, (int)db_iWrapPos3);
            AddField("Wrap3VertPos", dbType.dbByte, (int)db_iWrapVert3);
            AddField("TraySearch", dbType.dbByte, (int)db_iTraySearch);
            AddField("TrayLength", dbType.dbShortInt, (int)db_iTrayLength);
            AddField("TrayWidth", dbType.dbShortInt, (int)db_iTrayWidth);
            AddField("TrayHeight", dbType.dbShortInt, (int)db_iTrayHeight);
            AddField("BottomLength", dbType.dbShortInt, (int)db_iBottomLength);
            AddField("DetectLength", dbType.dbShortInt, (int)db_iDetectLength);
            AddField("DetectWidth", dbType.dbShortInt, (int)db_iDetectWidth);
            AddField("TrayWeight", dbType.dbShortInt, (int)db_iTrayWeight);
            AddField("FilmWeight", dbType.dbShortInt, (int)db_iFilmWeight);
            AddField("TrayContainer", dbType.dbShortInt, (int)db_iContainerBarcode);
            AddField("FeedingStopPosition", dbType.dbShortInt, (int)db_iFeedingStopPos);
            AddField("GuideWidth", dbType.dbShortInt, (int)db_iGuideWidth);
        }

        /// <summary>
		/// send tray record data to scale
		/// </summary>
		/// <param name="ar">This SlpCommsSerialize (serialize class)</param>
		/// <param name="row">This data row</param>
		/// <param name="nRecNo">This record number 1...n</param>
		/// <param name="nMsgNo">Return message number for tray download</param>
		/// <returns>True if the record was serialized for the scale model</returns>
		public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
		{
			nMsgNo = 0;		// Message number for download
			switch(ar.Model)
			{
			case SlpScaleModel.IPEMZ:
			case SlpScaleModel.WPL5000:
					// IPEMZ and WPL5000 share the tray send message number. The field layout is
					// chosen inside SerializeScaleDataEmz.
					nMsgNo = 1030;
					// A record that fails to serialize is reported as not sent, and nMsgNo keeps
					// the value set above.
					if( SerializeScaleDataEmz(ar, row) != SlpErrCode.OK ){
						return false;
					}
					break;
			default:
				return false;
			}
		
			return true;
		}
		
		/// <summary>
		/// delete tray record on scale
		/// </summary>
		/// <param name="ar">This SlpCommsSerialize (serialize class)</param>
		/// <param name="nSendRecNo">Scale target record number</param>
		public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
		{
			nMsgNo = 0;
			switch(ar.Model)
			{
			case SlpScaleModel.IPEMZ:
			case SlpScaleModel.WPL5000:
				// Only the target record number is written. No tray fields go with a delete.
				nMsgNo = 30;
				SerializeEmzValueDirect( ar, nSendRecNo );
				break;
			default:
				return false;
			}
			return true;
		}
		/// <summary>
		/// request tray list for scale
		/// </summary>
		/// <param name="ar">This SlpCommsSerialize (serialize class)</param>
		/// <param name="cmd">Scale command</param>
		public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
		{
			nMsgNo = 0;
			switch(ar.Model)
			{
			case SlpScaleModel.IPEMZ:
			case SlpScaleModel.WPL5000:
				nMsgNo = 2030;
				// Written as sent, with its trailing comma, as the target of the tray request.
				ar.WriteValue("0,");				// Target for Tray from Scale
				break;
			default:
				return false;
			}
			return true;
		}

		/// <summary>
		/// record received from implicit insert: do any cross record data checking;
		/// adjust the record as necessary during serialization
		/// </summary>
		/// <param name="ar">This SlpCommsSerialize (serialize class) or null</param>
		/// <param name="row">This data row</param>
		/// <param name="nRecNo">This record number 1...n</param>
        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            // ar is read without a null check here, so a null serializer throws instead of being
            // handled as in the summary above.
            switch (ar.Model)
            {
            case SlpScaleModel.IPEMZ:
            case SlpScaleModel.WPL5000:
                return SerializeScaleDataEmz(ar, row);

            default:
                return SlpErrCode.OperationNotSupported;
            }
        }

		/// <summary>
		/// Serialize Scale Data (Receive/Send)
		/// </summary>
		/// <param name="ar"></param>
		/// <param name="row"></param>
		/// <returns></returns>
		public SlpErrCode SerializeScaleDataEmz(SlpCommsSerialize ar, DataRow row)
		{
			SlpErrCode errCode = SlpErrCode.OK;

			try
			{
				if(ar.Model == SlpScaleModel.WPL5000){
					// The same call sequence is used to read and to write, so the order and the
					// skip counts must match the machine record field for field. For example, tray
					// number, 3 skipped values, then length, width and height.
					SerializeEmzValue(ar, row, (int)db_iTrayNo);
					SkipEmzValue(ar, 3);
					SerializeEmzValue(ar, row, (int)db_iTrayLength);
					SerializeEmzValue(ar, row, (int)db_iTrayWidth);
					SerializeEmzValue(ar, row, (int)db_iTrayHeight);
					SkipEmzValue(ar, 5);
					// Set before the model check below, so this value is used whenever that check
					// is false.
					string strSeparatorString = @"\x0d\x0f";
					// The check is made on the IPEMZ model constant, not on ar.Model, so its
					// result does not depend on which machine this record is going to.
					bool bIsWm4000 = SlpUtils.IsWm4000(SlpScaleModel.IPEMZ);
					if (bIsWm4000)
					{
						strSeparatorString = @"\x0d\x0d";
					}
                    // The WPL5000 name is cut to nMaxNmaeLengthWpl5000 (10) characters, not the 23
                    // used for the other model.
                    SerializeWPL5000TrayName(ar, row, (int)db_iTrayName, nMaxNmaeLengthWpl5000, strSeparatorString);
					// The 15 skipped values keep GuideWidth at the position the WPL5000 record
					// expects after the name.
					SkipEmzValue(ar, 15);
					SerializeEmzValue(ar, row, (int)db_iGuideWidth);
				}else{
					SerializeEmzValue(ar, row, (int)db_iTrayNo);
					SerializeEmzValue(ar, row, (int)db_iTrayType);
					SerializeEmzValue(ar, row, (int)db_iTrayShape);
					SerializeEmzValue(ar, row, (int)db_iTrayDetect);
					SerializeEmzValue(ar, row, (int)db_iTrayLength);
					SerializeEmzValue(ar, row, (int)db_iTrayWidth);
					SerializeEmzValue(ar, row, (int)db_iTrayHeight);
					SerializeEmzValue(ar, row, (int)db_iBottomLength);
					SerializeEmzValue(ar, row, (int)db_iDetectLength);
					SerializeEmzValue(ar, row, (int)db_iDetectWidth);
					SerializeEmzValue(ar, row, (int)db_iTrayWeight);
					SerializeEmzValue(ar, row, (int)db_iFilmWeight);
					SerializeSr2000Description(ar, row, (int)db_iTrayName, nMaxNameLength);
					SerializeEmzValue(ar, row, (int)db_iFilmNo);
					SerializeEmzValue(ar, row, (int)db_iLiftNo);
					SerializeEmzValue(ar, row, (int)db_iWrapSpeed);
					SerializeEmzValue(ar, row, (int)db_iWrapSel1);
					SerializeEmzValue(ar, row, (int)db_iWrapPos1);
					SerializeEmzValue(ar, row, (int)db_iWrapVert1);
					SerializeEmzValue(ar, row, (int)db_iWrapSel2);
					SerializeEmzValue(ar, row, (int)db_iWrapPos2);
					SerializeEmzValue(ar, row, (int)db_iWrapVert2);
					SerializeEmzValue(ar, row, (int)db_iWrapSel3);
					SerializeEmzValue(ar, row, (int)db_iWrapPos3);
					SerializeEmzValue(ar, row, (int)db_iWrapVert3);
					SerializeEmzValue(ar, row, (int)db_iTraySearch);
					SerializeEmzValue(ar, row, (int)db_iContainerBarcode);
					// FeedingStopPos is only sent or read when IsUsaCanada is true. Otherwise the
					// record ends after ContainerBarcode, and the stored value is not touched by
					// this exchange.
					if (SlpUtils.IsUsaCanada)
					{
						SerializeEmzValue(ar, row, (int)db_iFeedingStopPos);
					}
				}
			}
			catch(Exception ex)
			{
				theApp.m_EventLog.LogException(ex);
				// The same failure is reported as bad scale data when receiving and as an internal
				// error when sending, so callers can tell the direction apart.
				if (ar.IsReading)
					errCode = SlpErrCode.ScaleReceiveDataInvalid;
				else
					errCode = SlpErrCode.InternalSoftError;
			}

			return errCode;
		}

		public override void SetDefaults(DataRow dataRow, long nRecNo)
		{
			// set default values for remote get
			foreach(SlpField slpField in theApp.theSetup.m_aTrayFields.m_aFields)
			{
				switch(slpField.m_nId)
				{
				case (int)db_iTrayNo:
					// The new record takes its own record number as its tray number.
					SetValue(dataRow, slpField.m_nId, (decimal)nRecNo );
					break;
				case (int)db_iTrayName:
					SetValue(dataRow, slpField.m_nId, "");
					break;
				case (int)db_iTrayType:		
				case (int)db_iTrayShape:		
				case (int)db_iFilmNo:			
				case (int)db_iLiftNo:			
				case (int)db_iWrapSpeed:		
				case (int)db_iWrapSel1:		
				case (int)db_iWrapPos1:		
				case (int)db_iWrapSel2:		
				case (int)db_iWrapPos2:		
				case (int)db_iWrapSel3:		
				case (int)db_iWrapPos3:		
				// FeedingStopPos defaults to 1 although it is only exchanged when IsUsaCanada is
				// true.
				case (int)db_iFeedingStopPos:
					SetValue(dataRow, slpField.m_nId, 1);
					break;
				case (int)db_iWrapVert1:
				case (int)db_iWrapVert2:
				case (int)db_iWrapVert3:
					SetValue(dataRow, slpField.m_nId, 6);
					break;
				case (int)db_iTrayDetect:
					SetValue(dataRow, slpField.m_nId, 2);
					break;
				case (int)db_iTrayLength:
					SetValue(dataRow, slpField.m_nId, 200);
					break;
				case (int)db_iTrayWidth:
					SetValue(dataRow, slpField.m_nId, 130);
					break;
				case (int)db_iTrayHeight:
					SetValue(dataRow, slpField.m_nId, 30 );
					break;
				case (int)db_iGuideWidth:
					SetValue(dataRow, slpField.m_nId, 80);
					break;
				default:
					// Every field without its own case, such as weights, search, bottom and detect
					// sizes and container, starts at 0.
					SetValue(dataRow, slpField.m_nId, 0);
					break; 
				}
			}
		}
	}
}
