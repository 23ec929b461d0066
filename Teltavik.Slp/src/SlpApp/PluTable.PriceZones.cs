/*
 * Moves PLU records of the slp server between its data tables and scale wire formats, with
 * per-price-zone overrides. DoDigiPluComms, reached through WriteToFile under a lock, writes send
 * or delete records for a range of record numbers to a file stream and remembers each record's
 * field 71 value in scale.m_PluDepts for later deletes. ReadReceiveRecNo and GetScaleSendData pick
 * a decoding or a serializer by scale model. The SerializeMappedMsgNo methods run in both
 * directions: they read the current value through GetMappedMsgNo and store what was read through
 * SetMappedMsgNo. Zone overrides travel as an ArrayList of PriceZoneValue built by GetZoneRows and
 * written back by AddZoneRows or UpdateZoneRows, while GetPriceRows, GetWPLRows and
 * UpdatePriceRows handle rows of the other child tables keyed by record number.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Data;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpApp
{
    // The PLU table for the slp server.
    // This table is transferred between the slp server FileScale functionality
    // and the scale comms class, and is written to file for digi comms.
    public partial class PluTable : SlpDbTable
    {
        //--------------------------------------------------------------+
        // DoDigiPluComms.		                                        |
        // Upload(Send) : Stores multiple PLU data.		                |
        // Delete       : Delete multiple PLU data.	                    |
        // Takes:		                                                |
        // outStream                                                    |
        // FileStream object.                                           |
        //                                                              |
        // Returns:		                                                |
        // error code.                                                  |
        //--------------------------------------------------------------+
        public SlpErrCode DoDigiPluComms(SlpScaleCmd cmd, SlpFileScale scale, FileStream outStream)
        {
            // Each record written overwrites nErr, so the code returned is that of the last record
            // written. When no record falls in the range, OK is returned.
            SlpErrCode nErr = SlpErrCode.OK;
            // The text encoding comes from the configured country version and is used for every
            // record written in this call.
            Encoding eEncoding = SlpDescTextUtils.GetEncoding(theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
            try
            {
                DataTable dataTable = m_serverTable.GetDataTable();
                int nDeptNo = 0;
                long nRecNo = 0;

                if (cmd.m_nOp == SlpScaleOp.slpScaleOpSend)
                {
                    // Send walks only the rows that exist in the server table between the start
                    // and end record numbers, so gaps in the range write nothing.
                    foreach (var row in m_serverTable.FindRows(dataTable, cmd.m_nStartRecNo, cmd.m_nEndRecNo))
                    {
                        // use zone prices...
                        DataRow rowScale = GetWithPriceZone(scale.m_nPriceZone, m_serverTable, row);

                        // The zone-adjusted copy from GetWithPriceZone is what goes to the stream,
                        // while the record number and field 71 below are still read from the
                        // unadjusted server row.
                        nErr = SaveMsgDigi(cmd, rowScale, eEncoding, outStream);                        
                        cmd.m_RequestSts.IncrementSendRecCount(scale.m_ScaleDef);
                        nRecNo = GetRecordNo(row);
                        nDeptNo = GetNumericValue(row, 71);
                        // The field 71 value is remembered under the record number, as a string
                        // key and string value, so a later delete can still supply it after the
                        // row has left the table.
                        scale.m_PluDepts[nRecNo.ToString()] = nDeptNo.ToString();
                    }
                }
                else if (cmd.m_nOp == SlpScaleOp.slpScaleOpDelete)
                {
                    // Delete writes one record for every number in the inclusive range, whether or
                    // not a row exists. For example, a range of 10 to 12 writes three delete
                    // records.
                    for (nRecNo = cmd.m_nStartRecNo; nRecNo <= cmd.m_nEndRecNo; nRecNo++)
                    {
                        DataRow row = m_serverTable.FindRow(dataTable, nRecNo);
                        // The field 71 value is looked up in order: the live row first (which also
                        // refreshes the cache), then the value cached by an earlier send, and 0
                        // when neither has it.
                        if (row != null)
                        {
                            nDeptNo = GetNumericValue(row, 71);
                            scale.m_PluDepts[nRecNo.ToString()] = nDeptNo.ToString();
                        }
                        else if (scale.m_PluDepts != null && scale.m_PluDepts.ContainsKey(nRecNo.ToString()))
                        {
                            // The cached string is parsed back with Convert.ToInt32, so a
                            // non-numeric entry raises an exception and ends the whole call
                            // through the catch below.
                            nDeptNo = Convert.ToInt32(scale.m_PluDepts[nRecNo.ToString()]);
                        }
                        else
                        {
                            nDeptNo = 0;
                        }
                        nErr = SaveDelDigi(nRecNo, nDeptNo, eEncoding, outStream);
                        cmd.m_RequestSts.IncrementSendRecCount(scale.m_ScaleDef);
                    }//for

                }//delete
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as InternalSoftError. Records already
                // written to outStream before the failure stay in the stream.
                theApp.m_EventLog.LogException(ex);
                nErr = SlpErrCode.InternalSoftError;
            }
            return nErr;
        }

        //--------------------------------------------------------------+
        // WriteToFile.		                                            |
        // Takes:		                                                |
        //  cmd         - Command to write.                             |
        //  scale       - Scale to write to.                            |
        //  outStream   - Out stream.                                   |
        //                                                              |
        // Returns:		                                                |
        // error code.                                                  |
        //--------------------------------------------------------------+
        public override SlpErrCode WriteToFile(SlpScaleCmd cmd, SlpFileScale scale, FileStream outStream)
        {
            SlpErrCode nErr = SlpErrCode.OK;
            // Outside Digi comms mode nothing is written and OK is returned.
            if (SlpUtils.IsDigiComms())
            {
                // The lock is held for the whole DoDigiPluComms call, so two writes through the
                // same PluTable instance cannot interleave their records in a stream.
                lock (this) // Makes it thread safe.
                {
                    nErr = DoDigiPluComms(cmd, scale, outStream);
                }
            }
            return nErr;
        }

        //--------------------------------------------------------------+
        // ReadFromFile.		                                        |
        // Takes:		                                                |
        //  cmd         - Command to write.                             |
        //  scale       - Scale to write to.                            |
        //                                                              |
        // Returns:		                                                |
        // error code.                                                  |
        //--------------------------------------------------------------+
        public override SlpErrCode ReadFromFile(SlpScaleCmd cmd, SlpFileScale scale)
        {
            // Nothing is read here; the call only reports OK.
            return SlpErrCode.OK;
        }


        //--------------------------------------------------------------+
        // ReadReceiveRecNo	                                            |
        // Takes:		                                                |
        //  scale       - SLP scale object                              |
        //  table       - Table object                                  |
        //  aRcvData    - Data as received from scale.                  |
        // 	nRecNo      - received record no, returned here.            |
        //                                                              |
        // Returns:				                                        |
        //  error code.                                                 |
        //--------------------------------------------------------------+
        public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo)
        {
            // nOffs is the read position in aRcvData, and the converters advance it by reference.
            // nRecNo stays 0 on every path that does not set it.
            int nOffs = 0;
            nRecNo = 0;
            switch (scale.m_nModel)
            {
                case SlpScaleModel.AC4000:
                case SlpScaleModel.IPEMZ:
                case SlpScaleModel.SR2000:
                case SlpScaleModel.UNI7:
                case SlpScaleModel.WPL5000:
                    {
                        // These models use the record number decoding of the base table class.
                        return base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
                    }
                case SlpScaleModel.BC4000:
                    {
                        // A BC4000 takes the 8-digit BCD path only when IsChinaBc4000 says so; any
                        // other BC4000 falls back to the base decoding.
                        if (SlpUtils.IsChinaBc4000(scale.m_nModel))
                        {
                            // Eight BCD digits are read from the start of the reply. The number is
                            // accepted only if IsValidRecNo passes; otherwise the reply is
                            // rejected as invalid data.
                            nRecNo = SlpConvert.Bcd2Num(aRcvData, ref nOffs, 8);
                            if (IsValidRecNo(nRecNo))
                            {
                                return SlpErrCode.OK;
                            }
                            return SlpErrCode.ScaleReceiveDataInvalid;
                        }
                        return base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
                    }
                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    {
                        // AstraXT and AC4000XT replies carry the record number as 8 BCD digits at
                        // offset 0, the same as the China BC4000.
                        nRecNo = SlpConvert.Bcd2Num(aRcvData, ref nOffs, 8);
                        if (IsValidRecNo(nRecNo))
                        {
                            return SlpErrCode.OK;
                        }
                        return SlpErrCode.ScaleReceiveDataInvalid;
                    }
                case SlpScaleModel.AC3000:
                    {
                        // A UTF8Encoding is used to read the digits as plain ASCII, whatever
                        // country encoding is configured.
                        UTF8Encoding eEncoding = new UTF8Encoding();
                        // The 6 ASCII digits start at byte 2 for the Japan standard country
                        // version and at byte 4 for every other version.
                        if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.JapanStandard)
                        {
                            nOffs = 2;
                        }
                        else
                        {
                            nOffs = 4;
                        }
                        nRecNo = SlpConvert.Ascii2Num(eEncoding, aRcvData, ref nOffs, 6);
                        if (IsValidRecNo(nRecNo))
                        {
                            return SlpErrCode.OK;
                        }
                        return SlpErrCode.ScaleReceiveDataInvalid;
                    }
                default:
                    {
                        // A model with no case here cannot report a record number, and nRecNo is
                        // left at 0.
                        return SlpErrCode.ScaleReceiveDataInvalid;
                    }
            }
        }

        #region Scale Serialisation Functions

        //-------------------------------------------------------+
        // SerializeMappedMsgNoEmz	                             |
        // Serialize mapped message no as EMZ value.             |
        // Takes:					                             |
        //  ar object                                            |
        //  row, zone values and message type.                   |
        // Returns:					                             |
        //  nothing                                              |
        //-------------------------------------------------------+
        public void SerializeMappedMsgNoEmz(SlpCommsSerialize ar, DataRow row, ArrayList aZoneValues, MsgTextType nMsgType)
        {
            // The same code handles writing and reading. The mapped value is fetched and handed to
            // the EMZ serializer, which returns the value it wrote or, when reading, the value it
            // decoded from the scale.
            int nMsg = GetMappedMsgNo(row, aZoneValues, nMsgType, ar.m_Scale.m_nPriceZone);
            nMsg = SerializeEmzValueDirect(ar, nMsg);

            if (ar.IsReading)
            {
                // Only a read stores a value, so that the decoded number goes back into the same
                // field GetMappedMsgNo read from.
                SetMappedMsgNo(row, aZoneValues, nMsgType, ar.m_Scale.m_nPriceZone, nMsg);
            }
        }

        // for AstraXT and China BC4000 where mapped not in table...
        //-------------------------------------------------------+
        // SerializeMappedMsgNoAstraXt	                         |
        // Serialize 8 digit bcd, Astra and China bc4000         |
        // Takes:					                             |
        //  ar object                                            |
        //  row, zone values and message type.                   |
        // Returns:					                             |
        //  nothing                                              |
        //-------------------------------------------------------+
        public void SerializeMappedMsgNoAstraXt(SlpCommsSerialize ar, DataRow row, ArrayList aZoneValues, MsgTextType nMsgType)
        {
            int nMsg = GetMappedMsgNo(row, aZoneValues, nMsgType, ar.m_Scale.m_nPriceZone);
            // The message number is carried as 8 BCD digits. The write and read-back flow is the
            // same as in SerializeMappedMsgNoEmz.
            nMsg = SerializeBcdValueDirect(ar, nMsg, 8);

            if (ar.IsReading)
            {
                SetMappedMsgNo(row, aZoneValues, nMsgType, ar.m_Scale.m_nPriceZone, nMsg);
            }
        }


        //-------------------------------------------------------+
        // SerializeMappedMsgNoAc3000	                         |
        // Serialize ascii value, with specified no of digits.	 |
        // Takes:					                             |
        //  ar object                                            |
        //  row, zone values and message type.                   |
        // Returns:					                             |
        //  nothing                                              |
        //-------------------------------------------------------+
        public void SerializeMappedMsgNoAc3000(SlpCommsSerialize ar, DataRow row, ArrayList aZoneValues, MsgTextType nMsgType)
        {
            // The digit count starts at 2. It becomes 4 for NZ, or 6 for ExtraMsg1 under the China
            // setup country. For ExtraMsg1, a non-zero m_nNumExMsgDigits then overrides both; for
            // example, NZ with a setting of 3 gives 3 digits.
            int nMsgDigits = 2;
            if (ar.m_nCountryVersion == SlpCountryVersion.NZ)
            {
                nMsgDigits = 4;
            }
            else if (nMsgType == MsgTextType.ExtraMsg1 && theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.China)
            {
                // This branch tests the global setup country, not ar.m_nCountryVersion as the NZ
                // test does.
                nMsgDigits = 6;
            }
            if ((nMsgType == MsgTextType.ExtraMsg1) && (theApp.theSetup.m_GeneralSettings.m_nNumExMsgDigits != 0))
            {
                nMsgDigits = theApp.theSetup.m_GeneralSettings.m_nNumExMsgDigits;
            }

            int nMsg = GetMappedMsgNo(row, aZoneValues, nMsgType, ar.m_Scale.m_nPriceZone);

            //driving sls/slp 1000 ex msg first 2 digits from nutrition first 2.
            if (nMsgType == MsgTextType.ExtraMsg1)
            {
                if ((ar.m_nCountryVersion == SlpCountryVersion.JapanStandard) || (ar.m_nCountryVersion == SlpCountryVersion.SouthAfrica))
                {
                    // Only the last two digits survive; for example, 1234 is sent as 34. This
                    // trims only the outgoing value: on a read, the number decoded is stored back
                    // unchanged.
                    nMsg = nMsg % 100;
                }
            }
            // The value is passed as ASCII digits of the chosen width, and the returned number is
            // what was written or read.
            nMsg = SerializeAsciiValueDirect(ar, nMsg, nMsgDigits);

            if (ar.IsReading)
            {
                SetMappedMsgNo(row, aZoneValues, nMsgType, ar.m_Scale.m_nPriceZone, nMsg);
            }
        }

        #endregion

        #region Table Manipulation and Support functionality

        //--------------------------------------------------+
        // SetMappedMsgNo  	                                |
        // set the mapped field				                |
        // takes:					                        |
        //  nExMsgType - e.g. nutrition guide etc.          |
        //  nValue - int16, to set                          |
        // returns:					                        |
        // nothing                                          |
        //--------------------------------------------------+
        public void SetMappedMsgNo(DataRow row, ArrayList aZoneValues, MsgTextType nExMsgType, int nZone, int nNewValue)
        {
            // Two stages pick the target field. Coupon and ExtraMsg1 to ExtraMsg3 write their own
            // fields 77 and 74 to 76 when their general-settings mapping is None; otherwise the
            // mapped type decides the field in the second switch. FreeMsg1 to FreeMsg3 write
            // fields 84 to 86 directly.
            MsgTextType nMsgType;
            switch (nExMsgType)
            {
                // Any type without a case here is ignored, and nothing is written.
                default:
                    {
                        return;
                    }
                case MsgTextType.Coupon:
                    {
                        // When the coupon mapping is None, the coupon's own field 77 in the given
                        // zone takes the value.
                        if (theApp.theSetup.m_GeneralSettings.m_MapCoupon == MsgTextType.None)
                        {
                            this.SetZoneValue(row, aZoneValues, 77, nZone, nNewValue);
                            return;
                        }
                        nMsgType = theApp.theSetup.m_GeneralSettings.m_MapCoupon;
                        break;
                    }
                case MsgTextType.ExtraMsg1:
                    {
                        if (theApp.theSetup.m_GeneralSettings.m_MapExMsg1 == MsgTextType.None)
                        {
                            this.SetZoneValue(row, aZoneValues, 74, nZone, nNewValue);
                            return;
                        }
                        nMsgType = theApp.theSetup.m_GeneralSettings.m_MapExMsg1;
                        break;
                    }
                case MsgTextType.ExtraMsg2:
                    {
                        if (theApp.theSetup.m_GeneralSettings.m_MapExMsg2 == MsgTextType.None)
                        {
                            this.SetZoneValue(row, aZoneValues, 75, nZone, nNewValue);
                            return;
                        }
                        nMsgType = theApp.theSetup.m_GeneralSettings.m_MapExMsg2;
                        break;
                    }
                case MsgTextType.ExtraMsg3:
                    {
                        if (theApp.theSetup.m_GeneralSettings.m_MapExMsg3 == MsgTextType.None)
                        {
                            this.SetZoneValue(row, aZoneValues, 76, nZone, nNewValue);
                            return;
                        }
                        nMsgType = theApp.theSetup.m_GeneralSettings.m_MapExMsg3;
                        break;
                    }
                case MsgTextType.FreeMsg1:
                    {
                        this.SetZoneValue(row, aZoneValues, 84, nZone, nNewValue);
                        return;
                    }
                case MsgTextType.FreeMsg2:
                    {
                        this.SetZoneValue(row, aZoneValues, 85, nZone, nNewValue);
                        return;
                    }
                case MsgTextType.FreeMsg3:
                    {
                        this.SetZoneValue(row, aZoneValues, 86, nZone, nNewValue);
                        return;
                    }
                // A Comment passed in directly writes nothing; field 83 is written only when
                // another type is mapped to Comment.
                case MsgTextType.Comment:
                    {
                        return;
                    }
            }

            // no per-scale mapping for these functions.
            if (nMsgType != MsgTextType.Ingredients)
            {
                // check for if mapped to >16 bits. If so, ignore here, it is read from direct 24 bit field by scale in question.
                if (nNewValue > 0xFFFF)
                {
                    // For example, 70000 mapped to StoreTemp is dropped here, while 70000 mapped
                    // to Ingredients goes on to field 73.
                    return;
                }
            }

            // Mapped types: StoreTemp 80, StoreInstruct 81, FreeMsg1 to FreeMsg5 84 to 88,
            // Ingredients 73 and Comment 83. A mapped type not listed writes nothing.
            switch (nMsgType)
            {
                case MsgTextType.StoreTemp:
                    {
                        this.SetZoneValue(row, aZoneValues, 80, nZone, nNewValue);
                        return;
                    }
                case MsgTextType.StoreInstruct:
                    {
                        this.SetZoneValue(row, aZoneValues, 81, nZone, nNewValue);
                        return;
                    }
                case MsgTextType.FreeMsg1:
                    {
                        this.SetZoneValue(row, aZoneValues, 84, nZone, nNewValue);
                        return;
                    }
                case MsgTextType.FreeMsg2:
                    {
                        this.SetZoneValue(row, aZoneValues, 85, nZone, nNewValue);
                        return;
                    }
                case MsgTextType.FreeMsg3:
                    {
                        this.SetZoneValue(row, aZoneValues, 86, nZone, nNewValue);
                        return;
                    }
                case MsgTextType.FreeMsg4:
                    {
                        this.SetZoneValue(row, aZoneValues, 87, nZone, nNewValue);
                        return;
                    }
                case MsgTextType.FreeMsg5:
                    {
                        this.SetZoneValue(row, aZoneValues, 88, nZone, nNewValue);
                        return;
                    }
                case MsgTextType.Ingredients:
                    {
                        this.SetZoneValue(row, aZoneValues, 73, nZone, nNewValue);
                        return;
                    }
                case MsgTextType.Comment:
                    {
                        this.SetZoneValue(row, aZoneValues, 83, nZone, nNewValue);
                        return;
                    }
            }
        }


        //--------------------------------------------------+
        // GetMappedMsgNo  		                            |
        // get the mapped field				                |
        // takes:					                        |
        //  nExMsgType - e.g. nutrition guide etc.          |
        // table row, containing data to check.             |
        // returns:					                        |
        // value read from file.                            |
        //--------------------------------------------------+
        public int GetMappedMsgNo(DataRow row, ArrayList aZoneValues, MsgTextType nExMsgType, int nZone)
        {
            // nMsgType is set from the general-settings mapping for Coupon and ExtraMsg1 to
            // ExtraMsg3, as in SetMappedMsgNo. When unmapped (None), the own field nId is returned.
            MsgTextType nMsgType;
            // nId holds the message type's own field, read even when a mapping exists, and it is
            // the fallback result when the mapping is None or names a type with no field below.
            int nId;
            switch (nExMsgType)
            {
                case MsgTextType.Coupon:
                    {
                        nMsgType = theApp.theSetup.m_GeneralSettings.m_MapCoupon;
                        nId = this.GetNumericZoneValue(row, aZoneValues, 77, nZone);
                        break;
                    }
                case MsgTextType.ExtraMsg1:
                    {
                        nMsgType = theApp.theSetup.m_GeneralSettings.m_MapExMsg1;
                        nId = this.GetNumericZoneValue(row, aZoneValues, 74, nZone);
                        break;
                    }
                case MsgTextType.ExtraMsg2:
                    {
                        nMsgType = theApp.theSetup.m_GeneralSettings.m_MapExMsg2;
                        nId = this.GetNumericZoneValue(row, aZoneValues, 75, nZone);
                        break;
                    }
                case MsgTextType.ExtraMsg3:
                    {
                        nMsgType = theApp.theSetup.m_GeneralSettings.m_MapExMsg3;
                        nId = this.GetNumericZoneValue(row, aZoneValues, 76, nZone);
                        break;
                    }
                case MsgTextType.FreeMsg1:
                    {
                        nMsgType = MsgTextType.FreeMsg1;
                        nId = this.GetNumericZoneValue(row, aZoneValues, 84, nZone);
                        break;
                    }
                case MsgTextType.FreeMsg2:
                    {
                        nMsgType = MsgTextType.FreeMsg2;
                        nId = this.GetNumericZoneValue(row, aZoneValues, 85, nZone);
                        break;
                    }
                case MsgTextType.FreeMsg3:
                    {
                        nMsgType = MsgTextType.FreeMsg3;
                        nId = this.GetNumericZoneValue(row, aZoneValues, 86, nZone);
                        break;
                    }
                // Any other type, Comment included, reads as 0.
                default:
                    {
                        return 0;
                    }
            }
            // The mapped field is read with no 16-bit limit, unlike SetMappedMsgNo, so a value
            // above 0xFFFF can be read but is not written back by that method.
            switch (nMsgType)
            {
                case MsgTextType.None:
                    {
                        return nId;
                    }
                case MsgTextType.StoreTemp:
                    {
                        return this.GetNumericZoneValue(row, aZoneValues, 80, nZone);
                    }
                case MsgTextType.StoreInstruct:
                    {
                        return this.GetNumericZoneValue(row, aZoneValues, 81, nZone);
                    }
                case MsgTextType.FreeMsg1:
                    {
                        return this.GetNumericZoneValue(row, aZoneValues, 84, nZone);
                    }
                case MsgTextType.FreeMsg2:
                    {
                        return this.GetNumericZoneValue(row, aZoneValues, 85, nZone);
                    }
                case MsgTextType.FreeMsg3:
                    {
                        return this.GetNumericZoneValue(row, aZoneValues, 86, nZone);
                    }
                case MsgTextType.FreeMsg4:
                    {
                        return this.GetNumericZoneValue(row, aZoneValues, 87, nZone);
                    }
                case MsgTextType.FreeMsg5:
                    {
                        return this.GetNumericZoneValue(row, aZoneValues, 88, nZone);
                    }
                case MsgTextType.Ingredients:
                    {
                        return this.GetNumericZoneValue(row, aZoneValues, 73, nZone);
                    }
                case MsgTextType.Comment:
                    {
                        return this.GetNumericZoneValue(row, aZoneValues, 83, nZone);
                    }
                default:
                    {
                        return nId;
                    }
            }
        }

        //----------------------------------------------------------+
        // GetFullItemCode  		                                |
        // read in the full item code				                |
        // Takes:					                                |
        //   row - current row from DataTable                       |
        // Returns:					                                |
        // value read from file.                                    |
        //----------------------------------------------------------+
        public int GetFullItemCode(DataRow row, ArrayList aZoneValues, int nZone)
        {
            // Three fields combine into one decimal number. Field 67 forms the lowest digits,
            // field 72 the middle and field 71 the highest, each by its edit width, and the total
            // is capped at 8 digits.
            int nPartNumber = GetNumericZoneValue(row, aZoneValues, 71, nZone);
            int nPartDate = GetNumericZoneValue(row, aZoneValues, 72, nZone);
            int nPartDept = GetNumericZoneValue(row, aZoneValues, 67, nZone);

            // part 1
            SlpField field1 = theApp.theSetup.m_aPluFields.GetSlpField(71);
            // part 2
            SlpField field2 = theApp.theSetup.m_aPluFields.GetSlpField(72);
            // part 3
            SlpField field3 = theApp.theSetup.m_aPluFields.GetSlpField(67);

            // Example with widths 67=2, 72=2 and 71=4 and values 5, 31 and 1234: nStep becomes 100
            // and nResult 5; then 3105 with nStep 10000; then 12343105.
            int nResult = 0;
            int i;
            int nStep = 1;
            int nDigits = 0;

            // Without field 67, nStep stays 1, so field 72 starts at the units digit.
            if (field3 != null)
            {
                nDigits += field3.m_nEditWidth;
                if (nDigits > 8)
                {
                    // A field 67 width above 8 is cut to 8, which leaves no room for the other two
                    // parts.
                    nDigits = 8;
                }
                for (i = 0; i < nDigits; i++)
                {
                    nStep *= 10;
                }
                // A disabled or zero-width field 67 adds no digits, but nStep has already moved
                // past its width, so its slots read as zeros.
                if (field3.m_bIsEnabled && field3.m_nEditWidth > 0)
                {
                    nResult = nPartDept % nStep;
                }
            }

            if (field2 != null)
            {
                nDigits += field2.m_nEditWidth;
                // Field 72 counts only if the running total stays at or below 8 digits. Past that,
                // it neither adds digits nor shifts nStep. Its enabled flag is not checked here.
                if (nDigits <= 8)
                {
                    int nFact = 1;
                    if (field2.m_nEditWidth > 0)
                    {
                        for (i = 0; i < field2.m_nEditWidth; i++)
                        {
                            nFact *= 10;
                        }
                        // The modulo keeps only as many low digits of the part as its width
                        // allows; for example, 1234 with width 2 contributes 34.
                        nResult += (nPartDate % nFact) * nStep;
                    }
                    for (i = 0; i < field2.m_nEditWidth; i++)
                    {
                        nStep *= 10;
                    }
                }
            }

            if (field1 != null)
            {
                nDigits += field1.m_nEditWidth;
                // Field 71 is added only when it still fits within 8 digits and has a non-zero
                // width.
                if (nDigits <= 8 && field1.m_nEditWidth > 0)
                {
                    int nFact = 1;
                    for (i = 0; i < field1.m_nEditWidth; i++)
                    {
                        nFact *= 10;
                    }
                    nResult += nPartNumber % nFact * nStep;
                }
            }

            return nResult;
        }

        //----------------------------------------------------------+
        // SetFullItemCode  		                                |
        // sets the full item code				                    |
        // Takes:					                                |
        //  row, row - current row from DataTable                   |
        //  number new value to set.                                |
        // Returns:					                                |
        // nothing                                                  |
        //----------------------------------------------------------+
        public void SetFullItemCode(DataRow row, ArrayList aZoneValues, int nZone, int nValue)
        {
            // part 1
            SlpField s_field1 = theApp.theSetup.m_aPluFields.GetSlpField(71);
            // part 2
            SlpField s_field2 = theApp.theSetup.m_aPluFields.GetSlpField(72);
            // part 3
            SlpField s_field3 = theApp.theSetup.m_aPluFields.GetSlpField(67);

            // This reverses GetFullItemCode: digits are peeled from the low end by each field's
            // edit width, field 67 first, then 72, then 71. Unlike the getter, there is no 8-digit
            // cap.
            int nDivisor;
            int i;
            int nPart;
            // part 3
            if (s_field3 != null)
            {
                nDivisor = 1;
                for (i = 0; i < s_field3.m_nEditWidth; i++)
                {
                    nDivisor *= 10;
                }
                // A zero width gives a divisor of 1 and a part of 0. A disabled field is not
                // written, but its digits are still consumed, so the next part keeps its position.
                nPart = nValue % nDivisor;
                if (s_field3.m_bIsEnabled)
                {
                    SetZoneValue(row, aZoneValues, 67, nZone, nPart);
                }
                // Example: 12343105 with widths 2, 2 and 4 gives field 67 = 5 and leaves 123431;
                // then field 72 = 31 and leaves 1234; then field 71 = 1234.
                nValue = nValue / nDivisor;
            }

            // part 2
            if (s_field2 != null)
            {
                nDivisor = 1;
                for (i = 0; i < s_field2.m_nEditWidth; i++)
                {
                    nDivisor *= 10;
                }
                nPart = nValue % nDivisor;
                if (s_field2.m_bIsEnabled)
                {
                    SetZoneValue(row, aZoneValues, 72, nZone, nPart);
                }
                nValue = nValue / nDivisor;
            }

            // part 1
            if (s_field1 != null)
            {
                nDivisor = 1;
                for (i = 0; i < s_field1.m_nEditWidth; i++)
                {
                    nDivisor *= 10;
                }
                // Digits above field 71's width are discarded; for example, a remainder of 51234
                // with width 4 stores 1234.
                nPart = nValue % nDivisor;
                if (s_field1.m_bIsEnabled)
                {
                    SetZoneValue(row, aZoneValues, 71, nZone, nPart);
                }
            }
        }

        #endregion

        #region Support Functions for Price zone

        /// <summary>
        /// A zone row matches when columns 0, 1 and 2 equal the PLU number, zone and field id.
        /// bIsModified is then set if column 3 differs from the new value. A mismatch returns false
        /// with bIsModified false.
        /// </summary>
        private bool IsMatchingZoneRow(DataRow row, PriceZoneValue zoneValue, out bool bIsModified)
        {
            bIsModified = false;
            if (m_tablePriceZone.GetNumericValue(row, 0) != zoneValue.nPluNo)
            {
                return false;
            }
            if (m_tablePriceZone.GetNumericValue(row, 1) != zoneValue.nZone)
            {
                return false;
            }
            if (m_tablePriceZone.GetNumericValue(row, 2) != zoneValue.nFieldId)
            {
                return false;
            }
            bIsModified = (m_tablePriceZone.GetNumericValue(row, 3) != zoneValue.nValue);
            return true;
        }

        //-------------------------------------------------+
        // GetZoneRows		                               |
        // Takes:						                   |
        //   comms client object.	                       |
        //   nRecNo - long, record no.	                   |
        // Returns ArrayList of PriceZoneValues		       |
        //-------------------------------------------------+
        public ArrayList GetZoneRows(SlpCommsSerialize ar, long nRecNo)
        {
            // Child table 0 of the comms table serves as the price-zone table, and the scale's own
            // price zone selects the rows.
            return GetZoneRows(ar.m_Scale.m_nPriceZone, (SlpDbServerTable)ar.m_Table.m_aChildTables[0], nRecNo);
        }

        //-------------------------------------------------+
        // GetZoneRows		                               |
        // Takes:						                   |
        //   price zone and zone table.                    |
        //   nRecNo - long, record no.	                   |
        // Returns ArrayList of PriceZoneValues		       |
        //-------------------------------------------------+
        public ArrayList GetZoneRows(int nPriceZone, SlpDbServerTable zoneTable, long nRecNo)
        {
            ArrayList aZoneValues = null;
            // A price zone of 0 or less yields null rather than an empty list.
            if (nPriceZone > 0)
            {

                DataTable dataTable = zoneTable.GetDataTable();

                // The start and end record numbers are the same, so only rows for this one PLU are
                // returned.
                DataRow[] rows = zoneTable.FindRows(dataTable, nRecNo, nRecNo);

                return GetZoneRows(nPriceZone, rows, nRecNo);
            }
            return aZoneValues;
        }

        //-------------------------------------------------+
        // GetZoneRows		                               |
        // Takes:						                   |
        //   price zone and zone rows.                     |
        //   nRecNo - long, record no.	                   |
        // Returns ArrayList of PriceZoneValues		       |
        //-------------------------------------------------+
        public ArrayList GetZoneRows(int nPriceZone, DataRow[] zoneRows, long nRecNo)
        {
            ArrayList aZoneValues = null;
            if (nPriceZone > 0)
            {
                aZoneValues = new ArrayList();

                foreach (var row in zoneRows)
                {
                    // Only rows of the requested zone are kept. nPluNo is taken from nRecNo
                    // instead of being read from the row.
                    if (m_tablePriceZone.GetNumericValue(row, 1) == nPriceZone)
                    {
                        PriceZoneValue zoneValue = new PriceZoneValue();
                        zoneValue.nPluNo = nRecNo;
                        zoneValue.nZone = nPriceZone;
                        zoneValue.nFieldId = m_tablePriceZone.GetNumericValue(row, 2);
                        zoneValue.nValue = m_tablePriceZone.GetNumericValue(row, 3);
                        aZoneValues.Add(zoneValue);
                    }
                }
            }
            return aZoneValues;
        }

        //-------------------------------------------------+
        // GetPriceRows		                               |
        // Takes:						                   |
        //   comms client object.	                       |
        //   nRecNo - long, record no.	                   |
        // Returns ArrayList of DataRows, note that        |
        // first row is NULL, as these tables do not contain the SHIME data. |
        //-------------------------------------------------+
        public ArrayList GetPriceRows(SlpCommsSerialize ar, long nRecNo)
        {
            // Price rows are built only for IPEMZ, WMAI, UNI9, UNI8, UNI10 and WMMICRO, and only
            // when the setup is not a single price master; every other case gets null.
            if ((ar.Model != SlpScaleModel.IPEMZ && ar.Model != SlpScaleModel.WMAI && ar.Model != SlpScaleModel.UNI9 && ar.Model != SlpScaleModel.UNI8 && ar.Model != SlpScaleModel.UNI10 && ar.Model != SlpScaleModel.WMMICRO) || theApp.theSetup.IsSinglePriceMaster)
            {
                return null;
            }

            ArrayList rows = new ArrayList();
            object[] keys = new object[1];
            keys[0] = nRecNo;
            // no shime...
            rows.Add(null);

            // Child tables 1 to 4 are looked up by primary key on the record number. A missing row
            // adds a null, so the list always holds 5 entries, each index matching its child
            // table.
            for (int i = 1; i < 5; i++)
            {
                DataRow row = ((SlpDbServerTable)ar.m_Table.m_aChildTables[i]).GetDataTable().Rows.Find(keys);
                rows.Add(row);
            }
            return rows;
        }


        #endregion

        #region Support Functions for WPL charging functionality

        //-------------------------------------------------+
        // GetWPLRows		                               |
        // Takes:						                   |
        //   ar - established comms client object.	       |
        //   nRecNo - record no of current record	       |
        // Returns ArrayList of DataRows, note that        |
        // first row is NULL, as these tables do not contain the PLU data. |
        //-------------------------------------------------+
        public ArrayList GetWPLRows(SlpCommsSerialize ar, long nRecNo)
        {
            // Only WPL5000 scales get these rows; every other model gets null.
            if (ar.Model != SlpScaleModel.WPL5000)
            {
                return null;
            }

            ArrayList rows = new ArrayList();
            object[] keys = new object[1];
            keys[0] = nRecNo;

            // no pluTable...
            rows.Add(null);

            DataTable dataTable;
            DataRow row;

            // Each child table from index 1 up contributes one entry, so entry n lines up with
            // child table n and entry 0 stands in for the PLU table.
            for (int nTable = 1; nTable < ar.m_Table.m_aChildTables.Count; nTable++)
            {
                SlpDbServerTable childTable = (SlpDbServerTable)ar.m_Table.m_aChildTables[nTable];

                dataTable = childTable.GetDataTable();
                row = dataTable.Rows.Find(keys);
                if (row == null)
                {
                    // A missing row is made with NewRow and filled with defaults, but it is not
                    // added to the table here. UpdatePriceRows adds such a row when the table has
                    // none for the key.
                    row = dataTable.NewRow();

                    // The three DeliveryTruck tables by name get delivery defaults, and every
                    // other child table gets WPL price defaults.
                    if (childTable.m_sName == "DeliveryTruck2" ||
                    childTable.m_sName == "DeliveryTruck3" ||
                    childTable.m_sName == "DeliveryTruck4")
                    {
                        SetDeliveryDefaults(row, nRecNo);
                    }
                    else
                    {
                        SetWPLPriceDefaults(row, nRecNo);
                    }
                }
                rows.Add(row);
            }
            return rows;
        }

        #endregion

        #region Support Functions to update related price and zone tables

        public SlpErrCode AddZoneRows(int nPriceZone, SlpDbServerTable zoneTable, long nRecNo, ArrayList aZoneValues, ref bool bUpdateChildren)
        {
            // Without a price zone nothing is changed and bUpdateChildren is left as it was.
            if (nPriceZone <= 0)
            {
                return SlpErrCode.OK;
            }
            DataTable zoneDataTable = zoneTable.GetDataTable();

            DataRow[] oldZoneRow = zoneTable.FindRows(zoneDataTable, nRecNo, nRecNo);

            // Append mode updates matching rows and adds new ones, but keeps existing zone rows
            // that have no entry in the list.
            return DoUpdateZoneRows(nPriceZone, zoneDataTable, oldZoneRow, nRecNo, aZoneValues, true, ref bUpdateChildren);
        }

        public SlpErrCode AddZoneRows(SlpCommsSerialize ar, long nRecNo, ArrayList aZoneValues, ref bool bUpdateChildren)
        {
            return AddZoneRows(ar.m_Scale.m_nPriceZone, (SlpDbServerTable)ar.m_Table.m_aChildTables[0], nRecNo, aZoneValues, ref bUpdateChildren);
        }

        /// <summary>
        /// Replace mode also removes any existing row for this PLU that has no matching entry in
        /// the list.
        /// </summary>
        public SlpErrCode UpdateZoneRows(int nPriceZone, DataTable zoneDataTable, DataRow[] oldZoneRows, long nRecNo, ArrayList aZoneValues, ref bool bUpdateChildren)
        {
            return DoUpdateZoneRows(nPriceZone, zoneDataTable, oldZoneRows, nRecNo, aZoneValues, false, ref bUpdateChildren);
        }

        public SlpErrCode UpdateZoneRows(int nPriceZone, SlpDbServerTable zoneTable, long nRecNo, ArrayList aZoneValues, ref bool bUpdateChildren)
        {
            if (nPriceZone <= 0)
            {
                return SlpErrCode.OK;
            }
            DataTable zoneDataTable = zoneTable.GetDataTable();

            DataRow[] oldZoneRows = zoneTable.FindRows(zoneDataTable, nRecNo, nRecNo);

            return UpdateZoneRows(nPriceZone, zoneDataTable, oldZoneRows, nRecNo, aZoneValues, ref bUpdateChildren);
        }

        public SlpErrCode UpdateZoneRows(SlpCommsSerialize ar, long nRecNo, ArrayList aZoneValues, ref bool bUpdateChildren)
        {
            return UpdateZoneRows(ar.m_Scale.m_nPriceZone, (SlpDbServerTable)ar.m_Table.m_aChildTables[0], nRecNo, aZoneValues, ref bUpdateChildren);
        }

        /// <summary>
        /// Example: old rows are field 80=5 and field 81=7, and the list holds (80,6) and (84,2).
        /// Field 80 is updated to 6, field 81 is removed unless appending, and a row for field 84
        /// is added.
        /// </summary>
        public SlpErrCode DoUpdateZoneRows(int nPriceZone, DataTable zoneDataTable, DataRow[] oldZoneRows, long nRecNo, ArrayList aZoneValues, bool bAppend, ref bool bUpdateChildren)
        {
            // update zone table, delete old rows first...
            if (nPriceZone > 0)
            {
                int i;
                DataRow row;
                PriceZoneValue zoneValue;

                // Every old row is compared with the list, and both oldZoneRows and aZoneValues
                // must be non-null when a zone is set. Each matched entry is set to null in the
                // caller's list, so it is used only once and is not inserted again below.
                foreach (var oldRow in oldZoneRows)
                {
                    bool bFound = false;
                    i = 0;

                    bool bIsModified;
                    while (!bFound && i < aZoneValues.Count)
                    {
                        zoneValue = (PriceZoneValue)aZoneValues[i];
                        if (zoneValue != null)
                        {
                            if (IsMatchingZoneRow(oldRow, zoneValue, out bIsModified))
                            {
                                if (bIsModified)
                                {
                                    m_tablePriceZone.SetValue(oldRow, 3, zoneValue.nValue);
                                }
                                aZoneValues[i] = null;
                                bFound = true;
                            }
                        }
                        i++;
                    }

                    if (bFound == false)
                    {
                        if (!bAppend)
                        {
                            // Rows.Remove takes the row out of the collection at once, whereas
                            // UpdatePriceRows marks rows with Delete.
                            zoneDataTable.Rows.Remove(oldRow);
                        }
                    }
                }
                // Entries still non-null had no existing row and become new zone rows, keyed by
                // nRecNo rather than the entry's own nPluNo.
                for (i = 0; i < aZoneValues.Count; i++)
                {
                    zoneValue = (PriceZoneValue)aZoneValues[i];
                    if (zoneValue != null)
                    {
                        row = zoneDataTable.NewRow();
                        m_tablePriceZone.SetValue(row, 0, nRecNo);
                        m_tablePriceZone.SetValue(row, 1, zoneValue.nZone);
                        m_tablePriceZone.SetValue(row, 2, zoneValue.nFieldId);
                        m_tablePriceZone.SetValue(row, 3, zoneValue.nValue);
                        zoneDataTable.Rows.Add(row);
                    }
                }
                // bUpdateChildren is set whenever a zone is in force, even if no row actually
                // changed.
                bUpdateChildren = true;
            }
            return SlpErrCode.OK;
        }

        /// <summary>
        /// Entry i of aPriceRows pairs with child table i, and both are keyed by record number.
        /// Index 0 is skipped, and the loop stops at the shorter of the two counts.
        /// </summary>
        public SlpErrCode UpdatePriceRows(SlpCommsSerialize ar, long nRecNo, ArrayList aPriceRows, ref bool bUpdateChildren)
        {
            int i;
            DataTable zoneDataTable;
            object[] keys = new object[1];
            keys[0] = nRecNo;

            if (aPriceRows == null)
                return SlpErrCode.OK;
            DataRow oldZoneRow, newZoneRow;
            // start at one, as first one is old plu data.			
            for (i = 1; i < ar.m_Table.m_aChildTables.Count && i < aPriceRows.Count; i++)
            {
                zoneDataTable = ((SlpDbServerTable)ar.m_Table.m_aChildTables[i]).GetDataTable();
                oldZoneRow = zoneDataTable.Rows.Find(keys);

                newZoneRow = (DataRow)aPriceRows[i];

                // check if update or insert the zone level rows...
                if (oldZoneRow == null)
                {
                    if (newZoneRow != null)
                    {
                        zoneDataTable.Rows.Add(newZoneRow);
                    }
                }
                else
                {
                    if (newZoneRow == null)
                    {
                        oldZoneRow.Delete();
                    }
                }
                // The flag is raised for every index visited, whether or not a row was added or
                // deleted.
                bUpdateChildren = true;
            }
            return SlpErrCode.OK;
        }


        #endregion

        public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
        {
            // this will need to send other tables as well as main plu.
            ArrayList zoneRows = GetZoneRows(ar, nRecNo);
            // Any of the three lists may be null, depending on the price zone and the model; each
            // serializer receives only the lists it takes.
            ArrayList priceRows = GetPriceRows(ar, nRecNo);
            ArrayList wplRows = GetWPLRows(ar, nRecNo);

            // When the logo check fails, nothing is serialized and the caller gets false with
            // message number 0.
            if (!CheckLogoNo4digit(ar.m_Scale.m_nModel, row, zoneRows, ar.m_Scale.m_nPriceZone))
            {
                nMsgNo = 0;
                return false;
            }

            // Message number 1001 goes with IPEMZ, AC4000, SR2000, non-China BC4000, UNI7 and
            // WPL5000; 30 with AstraXT, AC4000XT, China BC4000 and MSCU4 in MSCU2000 mode; 65 with
            // AC3000 and other MSCU4.
            switch (ar.Model)
            {
                case SlpScaleModel.IPEMZ:
                    {
                        nMsgNo = 1001;
                        // these all need serialise function at this point...
                        if (ar.m_nCountryVersion == SlpCountryVersion.Taiwan || ar.m_nCountryVersion == SlpCountryVersion.HongKong)
                        {
                            SerializeScaleDataEmz(ar, row, zoneRows, priceRows);
                        }
                        else if (SlpUtils.IsEUComms(ar) || ar.m_nCountryVersion == SlpCountryVersion.Finland)
                        {
                            SerializeScaleDataWM4000EU(ar, row, zoneRows, priceRows);
                        }
                        else
                        {
                            SerializeScaleDataWM4000(ar, row, zoneRows, priceRows);
                        }
                        break;
                    }
                case SlpScaleModel.AC4000:
                    {
                        nMsgNo = 1001;
                        SerializeScaleDataAc4000(ar, row, zoneRows);
                        break;
                    }
                case SlpScaleModel.SR2000:
                    {
                        nMsgNo = 1001;
                        if (SlpUtils.IsSr2000CT())
                        {
                            SerializeScaleDataSr2000CT(ar, row, zoneRows, priceRows);
                        }
                        else
                        {
                            SerializeScaleDataSr2000(ar, row, zoneRows);
                        }
                        break;
                    }
                case SlpScaleModel.BC4000:
                    {
                        // full size packet...
                        if (SlpUtils.IsChinaBc4000(ar.Model))
                        {
                            nMsgNo = 30;
                            SerializeScaleDataAstraXt(ar, row, zoneRows);
                        }
                        else
                        {
                            nMsgNo = 1001;
                            SerializeScaleDataAc4000(ar, row, zoneRows);
                        }
                        break;
                    }
                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    {
                        nMsgNo = 30;
                        SerializeScaleDataAstraXt(ar, row, zoneRows);
                        break;
                    }
                case SlpScaleModel.AC3000:
                    {
                        nMsgNo = 65;
                        SerializeScaleDataAc3000(ar, row, zoneRows);
                        break;
                    }
                case SlpScaleModel.MSCU4:
                    {
                        // MSCU4 follows the global MSCU2000 switch: set, it uses its own
                        // serializer with message 30; otherwise it reuses the AC3000 layout with
                        // message 65.
                        if (SlpUtils.IsMscu2000)
                        {
                            nMsgNo = 30;
                            SerializeScaleDataMscu2000(ar, row, zoneRows);
                        }
                        else
                        {
                            nMsgNo = 65;
                            SerializeScaleDataAc3000(ar, row, zoneRows);
                        }
                        break;
                    }
                case SlpScaleModel.UNI7:
                    {
                        nMsgNo = 1001;
                        SerializeScaleDataUni7(ar, row, zoneRows);
                        break;
                    }
                case SlpScaleModel.WPL5000:
                    {
                        nMsgNo = 1001;
                        SerializeScaleDataWpl5000(ar, row, zoneRows, wplRows);
                        break;
                    }
                // Any model without a case here sends nothing and reports false with message
                // number 0.
                default:
                    {
                        nMsgNo = 0;
                        return false;
                    }
            }

            return true;
        }
    }
}
