/*
 * Describes the tray table: which fields a tray record stores, how many records it may hold, and
 * how records are exchanged with a scale. For the IPEMZ and WPL5000 models, sending, deleting and
 * requesting trays each set a message number. Sending records and processing received ones both go
 * through SerializeScaleDataEmz, which writes or reads fields in a fixed order. SetDefaults fills
 * a new row before remote data is received. Any other scale model is refused with false or
 * OperationNotSupported.
 */
using System;
using System.Data;

using Teltavik.Slp;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.SlpApp;
namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// Tray table with 29 fields, keyed by tray number, holding at most 9999 records.
	/// </summary>
	[Serializable()]
	public class TrayTable : SlpDbTable
	{
        public TrayTable()
		{
		}

        /// <summary>
        /// Must equal the number of AddField calls in AddTableFields, which is 29.
        /// </summary>
        public override int FieldCnt
        {
            get { return 29; }
        }

        public override long MaxRecNo
		{
			get { return 9999L; }
		}

        /// <summary>
        /// Maximum tray name length handed to SerializeSr2000Description for IPEMZ records.
        /// </summary>
        public const int nMaxNameLength = 23;
        /// <summary>
        /// Shorter name limit used only in the WPL5000 layout.
        /// </summary>
        public const int nMaxNmaeLengthWpl5000 = 10;
        /// <summary>
        /// Tray DB Table Description
        /// </summary>
        public override void AddTableFields()
        {
            // The third argument ties each column to its TRAY_FIELDS id, and the serializers and
            // SetDefaults look fields up by that id. The column order here does not set the order
            // on the scale.
            AddField("Tray_No", dbType.dbInteger, (int)TRAY_FIELDS.TRAY_NO);
            AddField("TrayName", dbType.dbText, (int)TRAY_FIELDS.NAME, 32);
            AddField("TrayType", dbType.dbByte, (int)TRAY_FIELDS.TRAYTYPE);
            AddField("TrayShape", dbType.dbByte, (int)TRAY_FIELDS.TRAYSHAPE);
            AddField("AutoDetect", dbType.dbByte, (int)TRAY_FIELDS.AUTODETECT);
            AddField("FilmSel", dbType.dbByte, (int)TRAY_FIELDS.FILMSEL);
            AddField("LiftSel", dbType.dbByte, (int)TRAY_FIELDS.LIFTSEL);
            AddField("WrapSpeed", dbType.dbByte, (int)TRAY_FIELDS.WRAPSPEED);
            AddField("Wrap1Pos", dbType.dbByte, (int)TRAY_FIELDS.WRAPPOS1);
            AddField("Wrap1SidePos", dbType.dbByte, (int)TRAY_FIELDS.WRAPSIDEPOS1);
            AddField("Wrap1VertPos", dbType.dbByte, (int)TRAY_FIELDS.WRAPVERTICALPOS1);
            AddField("Wrap2Pos", dbType.dbByte, (int)TRAY_FIELDS.WRAPPOS2);
            AddField("Wrap2SidePos", dbType.dbByte, (int)TRAY_FIELDS.WRAPSIDEPOS2);
            AddField("Wrap2VertPos", dbType.dbByte, (int)TRAY_FIELDS.WRAPVERTICALPOS2);
            AddField("Wrap3Pos", dbType.dbByte, (int)TRAY_FIELDS.WRAPPOS3);
            AddField("Wrap3SidePos", dbType.dbByte, (int)TRAY_FIELDS.WRAPSIDEPOS3);
            AddField("Wrap3VertPos", dbType.dbByte, (int)TRAY_FIELDS.WRAPVERTICALPOS3);
            AddField("TraySearch", dbType.dbByte, (int)TRAY_FIELDS.TRAYSEARCH);
            AddField("TrayLength", dbType.dbShortInt, (int)TRAY_FIELDS.LENGTH);
            AddField("TrayWidth", dbType.dbShortInt, (int)TRAY_FIELDS.WIDTH);
            AddField("TrayHeight", dbType.dbShortInt, (int)TRAY_FIELDS.HEIGHT);
            AddField("BottomLength", dbType.dbShortInt, (int)TRAY_FIELDS.BOTTOMLENGTH);
            AddField("DetectLength", dbType.dbShortInt, (int)TRAY_FIELDS.DETECTLENGTH);
            AddField("DetectWidth", dbType.dbShortInt, (int)TRAY_FIELDS.DETECTWIDTH);
            AddField("TrayWeight", dbType.dbShortInt, (int)TRAY_FIELDS.TRAYWEIGHT);
            AddField("FilmWeight", dbType.dbShortInt, (int)TRAY_FIELDS.FILMWEIGHT);
            AddField("TrayContainer", dbType.dbShortInt, (int)TRAY_FIELDS.CONTAINER);
            AddField("FeedingStopPosition", dbType.dbShortInt, (int)TRAY_FIELDS.FEEDINGSTOPPOSITION);
            AddField("GuideWidth", dbType.dbShortInt, (int)TRAY_FIELDS.GUIDEWIDTH);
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
			// Both supported models use message 1030. The number is set before serialization, so a
			// false return still leaves nMsgNo at 1030.
			nMsgNo = 0;		// Message number for download
			switch(ar.Model)
			{
			case SlpScaleModel.IPEMZ:
			case SlpScaleModel.WPL5000:
					nMsgNo = 1030;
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
			// A delete sends only the target record number, with message 30.
			nMsgNo = 0;
			switch(ar.Model)
			{
			case SlpScaleModel.IPEMZ:
			case SlpScaleModel.WPL5000:
				nMsgNo = 30;
				// Written straight from the scale record number, without a data row.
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
			// Requests the tray list with message 2030. The cmd argument is not read for either
			// model.
			nMsgNo = 0;
			switch(ar.Model)
			{
			case SlpScaleModel.IPEMZ:
			case SlpScaleModel.WPL5000:
				nMsgNo = 2030;
				// Writes the fixed target value that comes before the request.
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
            // Received records are parsed by the same routine that sends them, so any layout
            // change affects both directions.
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
			// The same calls read or write depending on the direction of ar. The call order is the
			// record layout on the scale, so fields must not be reordered here.
			SlpErrCode errCode = SlpErrCode.OK;

			try
			{
				// WPL5000 exchanges only tray number, length, width, height, name and guide width.
				// The other positions in its record are passed over with SkipEmzValue.
				if(ar.Model == SlpScaleModel.WPL5000){
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.TRAY_NO);
					// The skip counts 3, 5 and 15 keep the following fields at their expected
					// positions in the WPL5000 record.
					SkipEmzValue(ar, 3);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.LENGTH);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.WIDTH);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.HEIGHT);
					SkipEmzValue(ar, 5);
					// Verbatim string, so the backslash sequences are kept as literal text. It is
					// replaced below when SlpUtils.IsWm4000 returns true.
					string strSeparatorString = @"\x0d\x0f";
					bool bIsWm4000 = SlpUtils.IsWm4000(SlpScaleModel.IPEMZ);
					if (bIsWm4000)
					{
						strSeparatorString = @"\x0d\x0d";
					}
                    // The name is limited to nMaxNmaeLengthWpl5000 (10) and framed by the chosen
                    // separator string.
                    SerializeWPL5000TrayName(ar, row, (int)TRAY_FIELDS.NAME, nMaxNmaeLengthWpl5000, strSeparatorString);
					SkipEmzValue(ar, 15);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.GUIDEWIDTH);
				}else{
					// IPEMZ layout: 27 values in this fixed order, with the name between film
					// weight and film selection. GUIDEWIDTH is not part of this layout.
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.TRAY_NO);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.TRAYTYPE);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.TRAYSHAPE);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.AUTODETECT);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.LENGTH);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.WIDTH);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.HEIGHT);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.BOTTOMLENGTH);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.DETECTLENGTH);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.DETECTWIDTH);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.TRAYWEIGHT);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.FILMWEIGHT);
					// The name uses the description serializer with a limit of 23 instead of the
					// plain value call.
					SerializeSr2000Description(ar, row, (int)TRAY_FIELDS.NAME, nMaxNameLength);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.FILMSEL);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.LIFTSEL);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.WRAPSPEED);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.WRAPPOS1);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.WRAPSIDEPOS1);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.WRAPVERTICALPOS1);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.WRAPPOS2);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.WRAPSIDEPOS2);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.WRAPVERTICALPOS2);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.WRAPPOS3);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.WRAPSIDEPOS3);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.WRAPVERTICALPOS3);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.TRAYSEARCH);
					SerializeEmzValue(ar, row, (int)TRAY_FIELDS.CONTAINER);
					// FEEDINGSTOPPOSITION is added as a last value only when SlpUtils.IsUsaCanada
					// is true. The sender and the scale must agree on this setting, or the record
					// length differs.
					if (SlpUtils.IsUsaCanada)
					{
						SerializeEmzValue(ar, row, (int)TRAY_FIELDS.FEEDINGSTOPPOSITION);
					}
				}
			}
			catch(Exception ex)
			{
				// Any exception is logged and turned into an error code instead of being rethrown.
				// When reading, it becomes ScaleReceiveDataInvalid. When writing, it becomes
				// InternalSoftError.
				theApp.m_EventLog.LogException(ex);
				if (ar.IsReading)
					errCode = SlpErrCode.ScaleReceiveDataInvalid;
				else
					errCode = SlpErrCode.InternalSoftError;
			}

			return errCode;
		}

		/// <summary>
		/// Goes through the configured tray field list, not the table columns, so only fields in
		/// theApp.theSetup.m_aTrayFields get a default.
		/// </summary>
		public override void SetDefaults(DataRow dataRow, long nRecNo)
		{
			// set default values for remote get
			foreach(SlpField slpField in theApp.theSetup.m_aTrayFields.m_aFields)
			{
				switch(slpField.m_nId)
				{
				case (int)TRAY_FIELDS.TRAY_NO:
					// The tray number defaults to the record number, converted to decimal. For
					// example, record 12 gets Tray_No 12.
					SetValue(dataRow, slpField.m_nId, (decimal)nRecNo );
					break;
				case (int)TRAY_FIELDS.NAME:
					SetValue(dataRow, slpField.m_nId, "");
					break;
				case (int)TRAY_FIELDS.TRAYTYPE:		
				case (int)TRAY_FIELDS.TRAYSHAPE:		
				case (int)TRAY_FIELDS.FILMSEL:			
				case (int)TRAY_FIELDS.LIFTSEL:			
				case (int)TRAY_FIELDS.WRAPSPEED:		
				case (int)TRAY_FIELDS.WRAPPOS1:		
				case (int)TRAY_FIELDS.WRAPSIDEPOS1:		
				case (int)TRAY_FIELDS.WRAPPOS2:		
				case (int)TRAY_FIELDS.WRAPSIDEPOS2:		
				case (int)TRAY_FIELDS.WRAPPOS3:		
				case (int)TRAY_FIELDS.WRAPSIDEPOS3:		
				case (int)TRAY_FIELDS.FEEDINGSTOPPOSITION:
					// Type, shape, selection, speed, wrap and side positions, and feeding stop
					// position all start at 1.
					SetValue(dataRow, slpField.m_nId, 1);
					break;
				case (int)TRAY_FIELDS.WRAPVERTICALPOS1:
				case (int)TRAY_FIELDS.WRAPVERTICALPOS2:
				case (int)TRAY_FIELDS.WRAPVERTICALPOS3:
					// The three vertical wrap positions default to 6.
					SetValue(dataRow, slpField.m_nId, 6);
					break;
				case (int)TRAY_FIELDS.AUTODETECT:
					SetValue(dataRow, slpField.m_nId, 2);
					break;
				case (int)TRAY_FIELDS.LENGTH:
					// Default size is 200 long, 130 wide and 30 high. Guide width defaults to 80.
					SetValue(dataRow, slpField.m_nId, 200);
					break;
				case (int)TRAY_FIELDS.WIDTH:
					SetValue(dataRow, slpField.m_nId, 130);
					break;
				case (int)TRAY_FIELDS.HEIGHT:
					SetValue(dataRow, slpField.m_nId, 30 );
					break;
				case (int)TRAY_FIELDS.GUIDEWIDTH:
					SetValue(dataRow, slpField.m_nId, 80);
					break;
				default:
					// Any other field, such as TraySearch, BottomLength, the detect sizes, the
					// weights or TrayContainer, defaults to 0.
					SetValue(dataRow, slpField.m_nId, 0);
					break; 
				}
			}
		}
	}
}
