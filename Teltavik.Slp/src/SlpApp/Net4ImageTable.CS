using System;
using System.IO;
using System.Data;
using System.Collections;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// Summary description for Net4ImageTable.
	/// </summary>
	///
	[Serializable]
	public class Net4ImageTable : SlpDbTable
	{
		public const int nMaxRecNo = 99999999;
		public long m_nCurrentNo;   // next avaliable image No, just in case other clients are uploading images.
		public const int MSG_NO = 36;

		public Net4ImageTable ()
		{
		}

		public override int FieldCnt
		{
			get { return 5; }
		}

		public override long MaxRecNo
		{
			get
			{ 
				return nMaxRecNo; 
			}
		}
         
		/// <summary>
		/// Add In Fields to This Class.
		/// </summary>
		public override void AddTableFields()
		{
			// Add Custom Fields.........
			AddField("ImageNo", dbType.dbInteger, 0);
			AddField("ImageName", dbType.dbText, 1, 40);
			AddField("ImageSize", dbType.dbInteger, 2);
			AddField("ImageType", dbType.dbText, 3, 8);
			AddField("ImageData", dbType.dbBinImage, 4);
		}

		/// <summary>
		/// Sets the default values in the underlying DataRow.
		/// </summary>
		/// <param name="dataRow">
		/// The DataRow whose values are to be set to default.
		/// </param>
		public override void SetDefaults(DataRow dataRow, long nRecNo)
		{
			SetValue(dataRow, 0,nRecNo);
			SetValue(dataRow, 1,"");
			SetValue(dataRow, 2,0);
		}

		public override bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
		{
			// Setup Scale Field Id array
			SerializeFieldId(ar, "3987", false);
			SerializeFieldId(ar, "3988", false);
			SerializeFieldId(ar, "3989", false);
			SerializeFieldId(ar, "3990", false);
			ar.WriteByteValue((byte) 0x0D); //CR
			ar.WriteByteValue((byte) 0x0A);  //LF

			return true;
		}

		private void SerializeFieldId(SlpCommsSerialize ar, String sVal, bool bIncFlag)
		{
			SerializeFieldsId(ar, sVal, bIncFlag, 0);
		}

		public override bool GetScaleSendDataNet4(SlpCommsSerialize ar, DataRow row, long nRecNo, 
			int nScaleId, out int nMsgNo)
		{
			nMsgNo = 0; 
				
			SlpScaleModel nModel = ar.Model; 

			if(nModel == SlpScaleModel.WMMINIPRO ||
				nModel == SlpScaleModel.WMRAPTOR ||
				nModel == SlpScaleModel.WMMICRO)
			{
				nMsgNo = MSG_NO;
				SerializeScaleDataNet4(ar, row, nScaleId);
			}
			else 
			{
				nMsgNo = 0; 
				return false;
			}
				
			return true;
		}

		public SlpErrCode SerializeScaleDataNet4(SlpCommsSerialize ar, DataRow row, int nScaleId)
		{
			// Each field command is formed into a
			// temp byte array then transfered to the main
			// array.
			SlpErrCode nRet = SlpErrCode.OK;

			try
			{
				int nCmdCnt = 1;
				SerializeEmzValueDirect(ar, nCmdCnt);		// 3987 command count is 1

				int nCode;
				nCode = GetNet4DeptNo(nScaleId);
				SerializeEmzValueDirect(ar, nCode);			// 3988 Department code

				SerializeEmzValue(ar, row, (int) NET4IMAGE_FIELDS.IMAGENO);	// 3989 image no
				SerializeEmzStringValue(ar, row, (int) NET4IMAGE_FIELDS.IMAGETYPE, 8); // 3990 image type

				// Terminate the message
				ar.WriteByteValue((byte) 0x0D); //CR
				ar.WriteByteValue((byte) 0x0A);  //LF

				int iOffset = ar.m_nOffset;
				if(ar.m_nOffset < 128)  // at least equal to 128 characters
				{
					for(int i = iOffset; i < 128; i++)
					{
						// Pad end of message with 0s so to reach recommended minimum of 128 chars
						ar.WriteByteValue((byte) 0x00);  
					}
				}
			}
			catch (Exception ex)
			{
				// Trouble Serializing Scale data!
				// Log Error.....
				theApp.m_EventLog.LogException(ex);

				// Bad Data ???
				if(ar.IsReading)
					nRet = SlpErrCode.ScaleReceiveDataInvalid;
				else
					nRet = SlpErrCode.InternalSoftError;
			}
			return nRet;
		}
        
		public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, 
			bool bFirst, out int nMsgNo )
		{
			SlpScaleModel nModel = ar.Model; 

			if(nModel == SlpScaleModel.WMMINIPRO ||
				nModel == SlpScaleModel.WMRAPTOR ||
				nModel == SlpScaleModel.WMMICRO)
			{
				nMsgNo = MSG_NO;
				SerializeNetDeleteData(ar, nSendRecNo, bFirst); 
			}
			else 
			{
				nMsgNo = 0; 
				return false;
			}
				
			return true;
		}

		public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
		{
			if(bFirst)
			{
				ar.WriteValue(":3987,:3988,:3989");
				// Terminate the heading with CR LF
				ar.WriteByteValue((byte) 0x0D); //CR
				ar.WriteByteValue((byte) 0x0A);  //LF
			}

			// Primary Key is the only required data for deletion.
			// Send Primary Key.
			ar.WriteValue("9,");
			ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
			ar.WriteValue(nSendRecNo.ToString()); 
			
			// Terminate the message
			ar.WriteByteValue((byte) 0x0D); //CR
			ar.WriteByteValue((byte) 0x0A);  //LF
		}
		
		public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd,
			out int nMsgNo)
		{
            nMsgNo = 0;
		
			SlpScaleModel nModel = ar.Model; 
			if(nModel == SlpScaleModel.WMMINIPRO ||
				nModel == SlpScaleModel.WMRAPTOR ||
				nModel == SlpScaleModel.WMMICRO)
			{
				nMsgNo = MSG_NO;

				// Setup Scale Field Id array
				ar.WriteValue(":3987,:3988,:3989");
				// Terminate the headings - CR LF
				ar.WriteByteValue((byte) 0x0D); //CR
				ar.WriteByteValue((byte) 0x0A);  //LF

				// Request record - command count always zero
				ar.WriteValue("0,");
				//department
				ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
				//Primary Key data - 0
				ar.WriteValue("0");
			
				// Terminate the message
				ar.WriteByteValue((byte) 0x0D); //CR
				ar.WriteByteValue((byte) 0x0A);  //LF
			}
			else 
			{
				return false;
			}
				
			return true;
		}

		public override bool GetCommandRequestData(SlpCommsSerialize ar, 
			int nNextRecNo, SlpScaleCmd cmd, out int nMsgNo )
		{
			// Used to request that the scale return it's next record
			nMsgNo = 0;
		
			SlpScaleModel nModel= ar.Model; 
			
			if(nModel == SlpScaleModel.WMMINIPRO ||
				nModel == SlpScaleModel.WMRAPTOR ||
				nModel == SlpScaleModel.WMMICRO)
			{
				nMsgNo = MSG_NO;

				// Setup Scale Field Id array
				ar.WriteValue(":3987,:3988,:3989");
				// Terminate the headings - CR LF
				ar.WriteByteValue((byte) 0x0D); //CR
				ar.WriteByteValue((byte) 0x0A);  //LF

				// Request record - command count always zero
				ar.WriteValue("0,");
				//department
				ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
				//Primary Key data - next record number
				ar.WriteValue(nNextRecNo.ToString());
			
				// Terminate the message
				ar.WriteByteValue((byte) 0x0D); //CR
				ar.WriteByteValue((byte) 0x0A);  //LF
			}
			else 
			{
				return false;
			}
				
			return true;
		}

		public override SlpErrCode ProcessReceivedRecordNet4( 
			SlpCommsSerialize ar, DataTable dt, ArrayList aFieldIdList, 
			ArrayList aValueList, out DataRow row, out long nRecNo, ref bool bUpdateChildren, 
			ref bool bIsNew, bool bCompare)
		{
			// With WM myprimary key is field 0
			// When we receive a record,
			// check to see if key exists in local db, in list Key data,
			// if so, get row and set new values otherwise set defaults
			// and parse new data into row.
			SlpErrCode nRet = SlpErrCode.OK;
			nRecNo = 0;
			row = null;

			try 
			{
				int i;
				// First check Fields in Message to find the Primary Key.
				for(i = 0; i < aFieldIdList.Count; i++)
				{
					int nfieldId = GetFieldsIdNet4(aFieldIdList[i].ToString());  
					if(nfieldId != -1)
					{
						if(nfieldId == 0)
						{
							// Primary key.
							nRecNo = System.Convert.ToInt64(aValueList[i].ToString());
							break;	// break out
						}
					}
				}

				// Ok to fetch 
			
				// Query for the existing row (update request, PC already has
				// an existing record on or added record so that primarykey
				// is unique. 
				DataRow[] rowArray = dt.Select("ImageNo = " 
					+ nRecNo.ToString());
				
				if(rowArray.Length > 0)
				{
					row = rowArray[0];
				}
				else
				{
					// New row! Must Initialise Row.
					row = dt.NewRow();
					SetDefaults(row, nRecNo);
					bIsNew = true;
				}

				// Now check each field FieldId list from scale, 
				// excluding primary key. Pull value from this msg
				// and update row in buffer...
				for(i = 0; i < aFieldIdList.Count; i++)
				{
					int nfieldId = GetFieldsIdNet4(aFieldIdList[i].ToString());  
					if(nfieldId != -1)
					{
						if(nfieldId == 0)
						{
							// Primary key OR bin data, skip
                            if (IsBinValue(nfieldId + 4))
                            {
                                // image data
                                continue;   
                            }
						}

						String strPutValue = aValueList[i].ToString();
						// Strip out any "'s (quotes)
						strPutValue = strPutValue.Replace("\\\"", "");
						strPutValue = strPutValue.Replace("\"", "");

						SetValue(row, nfieldId, strPutValue);
					}
				}

				// Deserialize image data
				ar.m_nOffset = 162;	// start after headings
				int nBinSize = ar.m_aData.Length - ar.m_nOffset - 2;
				SerializeBinValue(ar, row, (int) NET4IMAGE_FIELDS.IMAGEDATA, nBinSize);

                // first, make sure destination directory exists. That is required to create image files.
                if (!Directory.Exists(theApp.m_sNet4ImageDirectory))
                {
                    Directory.CreateDirectory(theApp.m_sNet4ImageDirectory);
                }
                
                // Now save image data to file
				String sFileName = Path.Combine(theApp.m_sNet4ImageDirectory, nRecNo.ToString() + "." + 
					GetStringValue(row, (int) NET4IMAGE_FIELDS.IMAGETYPE));
				SlpUtils.CreateImageFileNet4(sFileName, GetBinValue(row, (int) NET4IMAGE_FIELDS.IMAGEDATA));

				if (bIsNew)
				{
					SetValue(row, (int) NET4IMAGE_FIELDS.IMAGENAME, String.Format("{0}:Image{0}.{1}", 
					nRecNo.ToString(), GetStringValue(row, (int) NET4IMAGE_FIELDS.IMAGETYPE)));
				}

				// create thumbnail
                byte[] nThumbnail = SlpUtils.CreateThumbnailDataNet4(sFileName);
				SetValue(row, (int) NET4IMAGE_FIELDS.IMAGEDATA, nThumbnail);

				if (bIsNew)
					dt.Rows.Add(row);

				bUpdateChildren = false;    // optimization.....
			}
			catch(Exception ex)
			{
				theApp.m_EventLog.LogException(ex);
				nRet = SlpErrCode.ScaleReceiveDataInvalid;
			}

			return nRet;
		}

		private bool IsBinValue(int nfieldId)
		{
            if (nfieldId == 4)   // images data
            {
                return true;
            }

            return false;
		}
		
		private int GetFieldsIdNet4(string sFieldId)
		{
			int nRetVal = -1;

			// Primary Key
			if(sFieldId == "3989")		// image Number
				nRetVal = 0;

			if(sFieldId == "3990")		// image type
				nRetVal = 3;				
			
			return nRetVal;
		}
	}
}
