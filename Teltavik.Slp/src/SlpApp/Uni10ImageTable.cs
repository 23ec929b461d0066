using System;
using System.Collections;
using System.Data;
using System.Drawing.Imaging;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using System.Drawing;
using System.IO;


namespace Teltavik.Slp.SlpApp
{
	//-------------------------------- Uni10ImageTable --------------------------//
	/// <summary>
	/// Primarily acts as the ImageInfo definition table, but we also use this
	/// table to define some of the calculated fields that are found on the barcode
	/// label etc
	/// </summary>
	[Serializable]
	public partial class Uni10ImageTable : SlpDbTable
	{
		//-------------------------------------------------------------
		// CONSTANTS
		//-------------------------------------------------------------
		public const int      nMaxRecNo      = 99999999;
		//-------------------------------------------------------------

		// Current Record No in file
        public long m_nCurrentNo;
	    public const int MSG_NO = 36;

    	//-------------------------------------------------------------
		public Uni10ImageTable() : base()
		{
		}

		public override int    FieldCnt
		{
			get{ return  5; }
		}

		public override long MaxRecNo
		{
			get{ return 	nMaxRecNo; }
		}

		//-------------------------------------------------------------
		public override void AddTableFields()
		{
			// Add database fields and define some indices
			AddField  ("ImageNo",			dbType.dbInteger, 	(int)UNI10IMAGE_FIELDS.IMAGENO);
			AddField  ("ImageName",			dbType.dbText, 		(int)UNI10IMAGE_FIELDS.IMAGENAME, 40);
			AddField  ("ImageSize",			dbType.dbInteger, 	(int)UNI10IMAGE_FIELDS.IMAGESIZE);
			AddField  ("ImageType",			dbType.dbText,	 	(int)UNI10IMAGE_FIELDS.IMAGETYPE,8);			
			AddField  ("ImageData",		    dbType.dbBinImage, 	(int)UNI10IMAGE_FIELDS.IMAGEDATA);

		}

		//-------------------------------------------------------------
		public override void SetDefaults(DataRow dataRow, long nRecNo)
		{
			// ImageNo is our index
            SetValue(dataRow, (int)UNI10IMAGE_FIELDS.IMAGENO, nRecNo);

			// empty imagename
			SetValue(dataRow, (int)UNI10IMAGE_FIELDS.IMAGENAME,""); 
			// default to zero size
            SetValue(dataRow, (int)UNI10IMAGE_FIELDS.IMAGESIZE, 0);


		}

		//-------------------------------------------------------------
        public override bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
		{
		    // Send fieldIds
            SerializeFieldId(ar,  "3987", false);
            SerializeFieldId(ar, "3988", false);
            SerializeFieldId(ar, "3989", false);
            SerializeFieldId(ar, "3990", false);
          
			// The field-id list ends with CR LF, just as records do.
			ar.WriteByteValue((byte)SlpDescText.CR);
            ar.WriteByteValue((byte)SlpDescText.LF);

			return  true;
		}

        private void SerializeFieldId(SlpCommsSerialize ar, string sVal, bool bIncFlag)
        {
            SerializeFieldsId(ar, sVal, bIncFlag, 0);
        }

		//-------------------------------------------------------------
		// Serialize one  record to the scale
		public override bool GetScaleSendDataNet4(SlpCommsSerialize ar, DataRow row, long nRecNo, int nScaleId, out int  nMsgNo)
		{
            nMsgNo = MSG_NO;
            // Is used to send PLU's to the scale from Uni10 SLP. Serialize into EMZ format
            SerializeScaleDataUni10(ar, row, nScaleId);

			return  true;
	
		}


        //-------------------------------------------------------------
        public SlpErrCode SerializeScaleDataUni10(SlpCommsSerialize ar, DataRow row, int nScaleId)
        {
            SlpErrCode  nRet = SlpErrCode.OK;

            try
            { 
		        // Serialize data to the scale
                // Hard start code
                int nFlag = 1; // normal image
                SerializeEmzValueDirect(ar, nFlag);

		        int nDeptNo = GetUni10DeptNo(nScaleId);

                SerializeEmzValueDirect(ar, nDeptNo);
                SerializeEmzValue(ar, row, (int)UNI10IMAGE_FIELDS.IMAGENO);

                #region FileName, FirmwareでやっていたDataの格納方法をUni10は違う方法で行っている。

                SerializeEmzStringValue(ar, row, (int)UNI10IMAGE_FIELDS.IMAGETYPE, 8);
                ar.WriteByteValue((int)SlpDescText.CR);
                ar.WriteByteValue((int)SlpDescText.LF);

                // as Uni10 does not have flags and & dept selection of a SLP we need to pad to
                // 128 bytes
                int nOff = ar.m_nOffset;
                // The record header is padded with zeros to a fixed 128 bytes. Receive parsing
                // relies on this fixed layout when it skips to the image data.
                if (ar.m_nOffset < 128)
                {
                    for (int nX = nOff; nX < 128; nX++)
                    {
                        ar.WriteByteValue(0);
                    }
                }   
       
                #endregion

            }
            
            catch  (Exception e)
            {
                theApp.m_EventLog.LogException(e);

                if (ar.IsReading)
                    nRet = SlpErrCode.ScaleReceiveDataInvalid;
                else
                    nRet = SlpErrCode.InternalSoftError;
            }

            return  nRet;

        }

        //-------------------------------------------------------------
        // Serialize one  record to the scale
        public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int  nMsgNo)
        {
            nMsgNo = MSG_NO;
            // Is used to send PLU's to the scale from Uni10 SLP. Serialize into EMZ format
            SerializeUni10DeleteData(ar, nSendRecNo, bFirst);

            return true;

        }

        //-------------------------------------------------------------
        public  void  SerializeUni10DeleteData(SlpCommsSerialize  ar,  int  nSendRecNo,  bool  bFirst)
        {

            if (bFirst)
            {
                // Send Fieldids first
                ar.WriteValue(":3987,:3988,:3989");

                ar.WriteByteValue((int)SlpDescText.CR);
                ar.WriteByteValue((int)SlpDescText.LF);

            }
	
    		// Serialize data to the scale
            // Hard start code
            // Write delete flag
           ar.WriteValue("9,");

		    int nDeptNo = GetUni10DeptNo(ar.m_Scale.m_nId);

            ar.WriteValue(nDeptNo.ToString() + ",");
           
            ar.WriteValue(nSendRecNo.ToString());

          
            ar.WriteByteValue((int)SlpDescText.CR);
            ar.WriteByteValue((int)SlpDescText.LF);

        }

        //-------------------------------------------------------------
		public override bool GetCommandRequestData(SlpCommsSerialize  ar,  SlpScaleCmd cmd, out int  nMsgNo)
		{
            nMsgNo = MSG_NO;
            // Issue the command requested
            ar.WriteValue(":3987,:3988,:3989");

			ar.WriteByteValue((byte)SlpDescText.CR);
            ar.WriteByteValue((byte)SlpDescText.LF);
  
		    ar.WriteValue("0,");

		    int nDeptNo = GetUni10DeptNo(ar.m_Scale.m_nId);

		    ar.WriteValue(nDeptNo.ToString() + ",");

            // Write Record No
		    ar.WriteValue("0");

            ar.WriteByteValue((byte)SlpDescText.CR);
            ar.WriteByteValue((byte)SlpDescText.LF);

		    return  true;

		}

        //-------------------------------------------------------------
        public override bool GetCommandRequestData(SlpCommsSerialize ar, int nNextRecNo, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = MSG_NO;
            // Issue the command requested
            ar.WriteValue(":3987,:3988,:3989");

            ar.WriteByteValue((byte)SlpDescText.CR);
            ar.WriteByteValue((byte)SlpDescText.LF);

            ar.WriteValue("0,");

            int nDeptNo = GetUni10DeptNo(ar.m_Scale.m_nId);

            ar.WriteValue(nDeptNo.ToString() + ",");

            ar.WriteValue(nNextRecNo.ToString());

            ar.WriteByteValue((byte)SlpDescText.CR);
            ar.WriteByteValue((byte)SlpDescText.LF);

            return true;

        }

        //-------------------------------------------------------------
		public override  SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar,  DataTable  dt,  
                                                              ArrayList  aFieldIdList,  ArrayList  aValueList,  out  DataRow  row,  
                                                            out  long  nRecNo,  ref   bool  bUpdateChildren, ref   bool  bIsNew, 
                                                            bool  bCompare)
		{
			// Proccess data received from the scale.  Returns the dataRow and recno
			SlpErrCode  nRet = SlpErrCode.OK;
			nRecNo   = 0;
			row = null;

			try
			{
				// First find the key field
				for (int nI = 0; nI < aFieldIdList.Count; nI++)
				{
					int nCmsFieldIdx;

					nCmsFieldIdx = GetFieldsIdUni10(aFieldIdList[nI].ToString());
					
					if (nCmsFieldIdx != -1 && nCmsFieldIdx == (int)UNI10IMAGE_FIELDS.IMAGENO)
					{
						// The record number defaults to 0 if no ImageNo field was received.
						nRecNo = Convert.ToInt64(aValueList[nI].ToString());
						break;
					}
				}

				// now try and locate the record
				DataRow[] rows = dt.Select("ImageNo = " + nRecNo);

				// use existing record or create new
				if (rows.Length > 0)
					row = rows[0];
				else
				{
					row =  dt.NewRow();
					SetDefaults(row,  nRecNo);
					bIsNew = true;
				}
			
				// now import all fields into the record
				for (int nI = 0; nI < aFieldIdList.Count; nI++)
				{
					int nCmsFieldIdx = GetFieldsIdUni10(aFieldIdList[nI].ToString());
					if (nCmsFieldIdx != -1)
					{
                        // The ImageNo column is skipped only when the column four past it is the
                        // binary ImageData column. In every other case ImageNo is written as a
                        // value like any other field.
                        if (nCmsFieldIdx == (int)UNI10IMAGE_FIELDS.IMAGENO && IsBinValue(nCmsFieldIdx+4))
                        {
                            // do not write as a value first (overwrite with null VALUE later);
                        }
                        else
                        {
                            string sTempValue = aValueList[nI].ToString();
                            // Quotes, escaped or bare, are removed so that the image type can be
                            // used as a file extension.
                            sTempValue = sTempValue.Replace(@"\""", "");
                            sTempValue = sTempValue.Replace("\"", "");

                            SetValue(row, nCmsFieldIdx, sTempValue);
                        }
					}
				}

				    // point to start of image data (128 +34 +2 = 162)
                ar.m_nOffset = 162;
                // length of remainder of message
                int nLen =  (ar.m_aData.Length  -  ar.m_nOffset)  -  2;

               SerializeBinValue(ar, row, (int)UNI10IMAGE_FIELDS.IMAGEDATA, nLen);

                if (!Directory.Exists(theApp.m_sUni10ImageDirectory))
                {
                    Directory.CreateDirectory(theApp.m_sUni10ImageDirectory);
                }

                // convert bytes back to iamge and save file
                string sFileName = GetPathInsideDirectory(theApp.m_sUni10ImageDirectory, nRecNo.ToString() + "." + GetStringValue(row,(int)UNI10IMAGE_FIELDS.IMAGETYPE));
                SlpUtils.CreateImageFileUni10(sFileName, GetBinValue(row,(int)UNI10IMAGE_FIELDS.IMAGEDATA));

                if (bIsNew)
                {
                    // create relative name
                    SetValue(row, (int)UNI10IMAGE_FIELDS.IMAGENAME, string.Format("{0}:Image{0}.{1}", nRecNo.ToString(),GetStringValue(row, (int)UNI10IMAGE_FIELDS.IMAGETYPE)));
                }

                // now resave it as a thumbnail
                byte[] bTemp = SlpUtils.CreateThumbnailDataUni10(sFileName);
                SetValue(row, (int)UNI10IMAGE_FIELDS.IMAGEDATA, bTemp);

				if (bIsNew)
					// add record to Datatable
					dt.Rows.Add(row);

				// set up to refill table
				bUpdateChildren = false;

			}

			catch  (Exception  e)
			{
				theApp.m_EventLog.LogException(e);
				nRet = SlpErrCode.ScaleReceiveDataInvalid;
			}

			return  nRet;

		}

		private static string GetPathInsideDirectory(string sDirectory, string sName)
		{
			// The trailing separator makes the prefix check match whole folder names. Without it,
			// a sibling folder whose name starts with the same text would pass.
			string sBase = Path.GetFullPath(sDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string sFull = Path.GetFullPath(Path.Combine(sDirectory, sName));
			if (!sFull.StartsWith(sBase, StringComparison.OrdinalIgnoreCase))
				throw new InvalidDataException("Invalid image file name: " + sName);
			return sFull;
		}

		private bool IsBinValue(int nfieldId)
		{
			if (nfieldId == (int)UNI10IMAGE_FIELDS.IMAGEDATA)
				return true;
			else
				return false;
		}


		//-------------------------------------------------------------
		private int GetFieldsIdUni10(string  sFieldId)
		{
			int  nRet = -1;

            // Only ImageNo (3989) and ImageType (3990) are mapped from received field ids. Every
            // other id returns -1 and is ignored.
            if (sFieldId == "3989") nRet = (int)UNI10IMAGE_FIELDS.IMAGENO;
            if (sFieldId == "3990") nRet = (int)UNI10IMAGE_FIELDS.IMAGETYPE;

			return  nRet;

		}

	}  // end Uni10ImageTable

}     // end namespace
