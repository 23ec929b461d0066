/*
 * Adds to the partial PluTable the code that moves one PLU record to or from a scale as a fixed
 * sequence of numeric values, and defines four more tables that use the same field ids.
 * SerializeScaleDataSr2000CT is one pass used in both directions: each Serialize or Skip call
 * takes the next position, so the order of calls is the record layout. It reads the row, its
 * per-zone overrides in aZoneValues and the linked price rows, and when reading it creates missing
 * link rows and writes decoded flags back. GetSendRecCount counts the rows a send will include.
 * The price master, weighing price master and delivery truck tables register sparse field ids and
 * take their defaults from the setup's PLU field definitions, while the price master variants
 * decide per scale model which fields to leave out when writing.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;

using System.Collections.Generic;

namespace Teltavik.Slp.SlpApp
{
    public partial class PluTable : SlpDbTable
    {
        #region Members
        /// <summary>
        /// The NonSerialized attribute keeps these two command strings and the two queues below out
        /// of the serialized table object; each starts empty.
        /// </summary>
        [NonSerialized]
        public string m_sUpdateCmd = "";
        [NonSerialized]
        public string m_sDeleteCmd = "";
        [NonSerialized]
        private ArrayList m_PosFileQueue = new ArrayList();
        [NonSerialized]
        private ArrayList m_PosFileQueueOp = new ArrayList();
        #endregion
        /// <summary>
        /// Each call below takes the next position in the stream, in either direction as
        /// ar.IsReading says, so adding, removing or moving any call shifts every later value and
        /// breaks the layout on the scale side. Returns OK on success; any exception is logged and
        /// turned into an error code, and the row may by then be partly updated.
        /// </summary>
        public SlpErrCode SerializeScaleDataSr2000CT(SlpCommsSerialize ar, DataRow row, ArrayList aZoneValues, ArrayList aPriceRows)
        {
            SlpErrCode eErr = SlpErrCode.OK; //incorporates same code from serializeSr2000ScaleData
            try
            {
                int i;
                // The scale's own price zone selects which overrides in aZoneValues apply to every
                // zone-aware call below.
                int nCurPriceZone = ar.m_Scale.m_nPriceZone;

                // Remeber plukey for CT
                SerializeEmzValue(ar, row, 0);
                // Read after field 0 has been handled, so when reading this already holds the PLU
                // number just received; it becomes the key of any link rows created further down.
                long nPluKey = GetNumericValue(row, 0);

                //Pz10010   B00	           WM5510	 3	Unit	                                           27 	1	y		                emz		        0x33
                SerializeEmzValue(ar, row, aZoneValues, 67, nCurPriceZone);
                int nAskShelfLife = 0, nAskExpTime = 0, nAskPackTime = 0, nUseByTime = 0, nAskTrayNo = 0, 
                    nWarningWeight = 0, nAskBestBefore = 0, nAskCostPrice = 0, nAskSafeHandlingNo = 0;
                // Works out the date and flag values from the row for this scale and zone. When
                // writing they are sent as they are; when reading, the SerializeEmzValueDirect
                // assignments below replace some of them with received values.
                GetSrDateFlags(ar.m_Scale.m_nId, row, aZoneValues, ar.m_Scale.m_nPriceZone,
                    out nAskShelfLife, out nAskExpTime, out nAskPackTime, out nUseByTime, out nWarningWeight,
                    out nAskBestBefore, out nAskSafeHandlingNo, out nAskCostPrice, out nAskTrayNo);
                // some SR4500V settings are not supported by AC4000E/MZ, although they are used
                // for SR2000 SR5500v scales, so overwrite nAskShelfLife, nAskExpTime
                // negative value interpreted as MDC
                nAskShelfLife = SerializeEmzValueDirect(ar, nAskShelfLife);
                // Each Direct call is assigned back to its local so that, when reading,
                // SetSrDateFlags sees the value taken from the stream rather than the one computed
                // from the row.
                nAskExpTime = SerializeEmzValueDirect(ar, nAskExpTime);
                nAskPackTime = SerializeEmzValueDirect(ar, nAskPackTime);
                //Pz10010	 B01	              WM5505	 2	 CostPrice	                                  28 	1	y		                emz		        0x33
                SerializeEmzValue(ar, row, aZoneValues, 46, nCurPriceZone);
                nAskSafeHandlingNo = SerializeEmzValueDirect(ar, nAskSafeHandlingNo);
                nWarningWeight = SerializeEmzValueDirect(ar, nWarningWeight);
                // Holds one position with no mapped field so that the values after it stay
                // aligned.
                SkipEmzValue(ar, 1);
                nAskCostPrice = SerializeEmzValueDirect(ar, nAskCostPrice);
                //Pz10010	 B01	              WM5500	 3	TrayNo	                                      29 	1	y		                emz		        0x33
                SerializeEmzValue(ar, row, aZoneValues, 45, nCurPriceZone);
                // Two unused positions.
                SkipEmzValue(ar, 2);//30-31
                // Runs only after every flag position has been handled. nUseByTime, nAskBestBefore
                // and nAskTrayNo never pass through the stream, so they go back unchanged from
                // GetSrDateFlags.
                if (ar.IsReading)
                {
                    SetSrDateFlags(ar.m_Scale.m_nId, row, aZoneValues, ar.m_Scale.m_nPriceZone,
                        nAskShelfLife, nAskExpTime, nAskPackTime, nUseByTime, nWarningWeight, 
                        nAskBestBefore, nAskSafeHandlingNo, nAskCostPrice, nAskTrayNo);
                }
                //Pz10010	 B04	              WM5539	 3	UpperWeight	                                  32 	1	y		                emz		        0x33
                SerializeEmzValue(ar, row, aZoneValues, 20, nCurPriceZone);
                //Pz10010	 B04	              WM5529	 2	MarkPrice 2	                                  34 	1	y		                emz		        0x33
                SerializeEmzValue(ar, row, aZoneValues, 10, nCurPriceZone);
                // Two more unused positions before the logo bank value.
                SkipEmzValue(ar, 2);//34-36
                //Pz10010	 B05	              WM5553	 2	LogoBank	                                  37 	1	y		                emz		        0x33
                SerializeEmzValue(ar, row, aZoneValues, 59, nCurPriceZone);
                SkipEmzValue(ar, 1);
                //PopMessage      Pz10010	 B06	              WM5510	 4	   PopMessage	                      38		y		                emz		        0x33
                int nFieldIndex = GetEMZFieldIndex(73);
                if (nFieldIndex > 0)
                    SerializeEmzValue(ar, row, aZoneValues, nFieldIndex, nCurPriceZone);
                else
                    SerializeEmzValue(ar, row, aZoneValues, 73, nCurPriceZone);    //fieldId
                //ExMessage4      Pz10010	 B07	              WM6055	 6	   Message A	                  42		y		                emz		        0x33	MESSAGE 5 ACTUAL FIELD ID 80
                nFieldIndex = GetEMZFieldIndex(80);
                if (nFieldIndex > 0)
                    SerializeEmzValue(ar, row, aZoneValues, nFieldIndex, nCurPriceZone);
                else    
                    SerializeEmzValue(ar, row, aZoneValues, 80, nCurPriceZone);
                //ExMessage5      Pz10010	 B08	              WM3745	 3	   Message B	                  46		y		                emz		        0x33	MESSAGE 6 ACTUAL FIELD ID 81
                nFieldIndex = GetEMZFieldIndex(81);
                if (nFieldIndex > 0)
                    SerializeEmzValue(ar, row, aZoneValues, nFieldIndex, nCurPriceZone);
                else    
                    SerializeEmzValue(ar, row, aZoneValues, 81, nCurPriceZone);
                //?               P10009	 B08	               3745	 1	 ptMessage_C	                      49		y		                emz		        0x33	MESSAGE 7 ACTUAL FIELD ID 82
                SerializeEmzValue(ar, row, aZoneValues, 82, nCurPriceZone);
                //Pz10010	 B09	              WM5811	 5	Link Msg1	                                  50		y		                emz		        0x33	FREETEXT MESSAGE 1 ACTUAL FIELD ID 84
                nFieldIndex = GetEMZFieldIndex(84);
                if (nFieldIndex > 0)
                    SerializeEmzValue(ar, row, aZoneValues, nFieldIndex, nCurPriceZone);
                else
                    SerializeEmzValue(ar, row, aZoneValues, 84, nCurPriceZone);
                //Pz10010	 B09	              WM5801	 2	Link Msg2	                                  51		y		                emz		        0x33	FREETEXT MESSAGE 2 ACTUAL FIELD ID 85
                nFieldIndex = GetEMZFieldIndex(85);
                if (nFieldIndex > 0)
                    SerializeEmzValue(ar, row, aZoneValues, nFieldIndex, nCurPriceZone);
                else
                    SerializeEmzValue(ar, row, aZoneValues, 85, nCurPriceZone);
                //Pz10010	 B09	              WM5803	 3	Link Msg3	                                  51		y		                emz		        0x33	FREETEXT MESSAGE 3 ACTUAL FIELD ID 86
                nFieldIndex = GetEMZFieldIndex(86);
                if (nFieldIndex > 0)
                    SerializeEmzValue(ar, row, aZoneValues, nFieldIndex, nCurPriceZone);
                else
                    SerializeEmzValue(ar, row, aZoneValues, 86, nCurPriceZone);
                //Pz10010	 B10	              WM5815	 7	Link Msg4                                   53		y		                emz		        0x33	FREETEXT MESSAGE 4 ACTUAL FIELD ID 87
                nFieldIndex = GetEMZFieldIndex(87);
                if (nFieldIndex > 0)
                    SerializeEmzValue(ar, row, aZoneValues, nFieldIndex, nCurPriceZone);
                else
                    SerializeEmzValue(ar, row, aZoneValues, 87, nCurPriceZone);
                //Pz10010	 B10	              WM5821	 3	Link Msg5                                   54		y		                emz		        0x33	FREETEXT MESSAGE 5 ACTUAL FIELD ID 88
                nFieldIndex = GetEMZFieldIndex(88);
                if (nFieldIndex > 0)
                    SerializeEmzValue(ar, row, aZoneValues, nFieldIndex, nCurPriceZone);
                else
                    SerializeEmzValue(ar, row, aZoneValues, 88, nCurPriceZone);
                // Five unused positions between the last link message and the tare number.
                SkipEmzValue(ar, 5);
                //Pz10010	 B12	              WM5507	 3	NumTare                                        61	 1	y		                emz		        0x33
                SerializeEmzValue(ar, row, aZoneValues, 58, nCurPriceZone);
                //Pz10010	 B12	              WM5501	 3	CouponNo	                                   62	 1	y		                emz		        0x33
                SerializeEmzValue(ar, row, aZoneValues, 28, nCurPriceZone);
                //Pz10010	 B12	              WM5516	 2	MarkPrice1	                                   63	 1	y		                emz		        0x33
                SerializeEmzValue(ar, row, aZoneValues, 65, nCurPriceZone);
                //Pz10010	 B12	                 c11	18	DefLabel/   
                //                                                RecipeNo 
                //                                                SafeHandling     	                       64		y		                emz		        0x33  pluregef2.wm56
                SerializeEmzValue(ar, row, aZoneValues, 48, nCurPriceZone);
                // One unused position after the label/recipe/safe-handling field.
                SkipEmzValue(ar, 1);
                //Pz10010	 B13	              WM5505	 3	Tare	                                       65	 1	y		                emz		        0x33
                SerializeEmzValue(ar, row, aZoneValues, 19, nCurPriceZone);
                //Pz10010	 B14	              WM5576	 1	Flg3	                                       68	 1	y		                emz		        0x33
                SerializeEmzValue(ar, row, aZoneValues, 23, nCurPriceZone);
                //Pz10010	 B15	              WM5577	 1	Flg2	                                       69		y		                emz		        0x33
                SerializeEmzValue(ar, row, aZoneValues, 24, nCurPriceZone);
                // Eight unused positions before the sales text.
                SkipEmzValue(ar, 8);
                //Pz10010   B18	                WM5560	100	SalesText	                               79		                            emz		        0x33
                SerializeSr2000Description(ar, row, 94, nMaxDescLengthAc4000Emz);
                // Price master values of the main row; the four link blocks follow right after.
                SerializePriceMaster(ar, ar.m_Table, row, aZoneValues, nCurPriceZone);
                // Each link block is 34 values. When there are no price rows, or setup uses a
                // single price master, all four blocks are skipped (4 × 34 = 136 positions) so
                // that the record length stays the same.
                if (aPriceRows == null || theApp.theSetup.IsSinglePriceMaster)
                {
                    for (i = 0; i < 4; i++) SkipEmzValue(ar, 34);//53-86 LinkBank 
                }
                else //0030 4034 4036 4038 4039 LinkPLU  index 1,2,3,4; (id:131,132,133,134,135)
                {
                    // Index i pairs child table i with aPriceRows[i] for i = 1 to 4. Both lists
                    // must therefore have at least five entries, or the cast or index throws and
                    // the catch below reports an error.
                    for (i = 1; i < 5; i++)
                    {
                        SlpDbServerTable linkTable = (SlpDbServerTable)ar.m_Table.m_aChildTables[i];
                        DataRow linkRow = (DataRow)aPriceRows[i];
                        bool bHasValidPlu;
                        if (linkRow != null)
                        {
                            // When reading, an existing row is always filled. When writing, it is
                            // sent only if its field 1 is above zero; otherwise its block is
                            // skipped.
                            bHasValidPlu = ar.IsReading || linkTable.m_clientTable.GetNumericValue(linkRow, 1) > 0;
                        }
                        else if (ar.IsReading)
                        {
                            // When reading a block that has no row yet, a new row is created with
                            // defaults keyed to the received PLU and stored back into aPriceRows,
                            // so the caller gets it in the list.
                            linkRow = linkTable.GetDataTable().NewRow();
                            linkTable.m_clientTable.SetDefaults(linkRow, nPluKey);
                            aPriceRows[i] = linkRow;
                            bHasValidPlu = true;
                        }
                        else
                        {
                            // When writing with no row, the 34 positions are skipped.
                            bHasValidPlu = false;
                        }
                        if (bHasValidPlu)
                        {
                            SerializeCTPriceMaster(ar, linkTable, linkRow);
                            // A block that has been read sets field 1 to 1, so the same row meets
                            // the "above zero" test and is sent on a later write.
                            if (ar.IsReading) linkTable.m_clientTable.SetValue(linkRow, 1, 1);
                        }
                        else SkipEmzValue(ar, 34);
                    }
                }
            }
            catch (Exception e)
            {
                // Both directions log the exception. A failure while reading is reported as
                // invalid received data and a failure while writing as an internal error.
                theApp.m_EventLog.LogException(e);
                if (ar.IsReading) eErr = SlpErrCode.ScaleReceiveDataInvalid;
                else eErr = SlpErrCode.InternalSoftError;
            }
            return eErr;
        }

        /// <summary>
        /// Adjusts shelf life and best-before before they are sent. With Add1toShelfLife, nonzero
        /// values go up by one, except that a shelf life of 999 or more stays as it is. With
        /// Send1toShelfLifeWhenValue0, zeros then become 1. Example with both settings on: 0 stays
        /// 0 in the first step and then becomes 1; 5 becomes 6.
        /// </summary>
        private void GetShelfLifeAndBestBefore(ref int nShelfLife, ref int nBestBefore)
        {
            if (SlpUtils.GetSetting(SlpSettingId.Add1toShelfLife))
            {
                // Values of 999 and above are not incremented, so a shelf life of 999 goes out as
                // 999.
                if(nShelfLife != 0 && nShelfLife < 999)
                    nShelfLife++;
                if(nBestBefore != 0)
                    nBestBefore++;
            }
            //IPST-231 
            if (SlpUtils.GetSetting(SlpSettingId.Send1toShelfLifeWhenValue0))
            {
                // Runs after the increment, so a zero that the first step left unchanged still
                // becomes 1 here.
                if (nShelfLife == 0)
                {
                    nShelfLife = 1;
                }
                if (nBestBefore == 0)
                {
                    nBestBefore = 1;
                }
            }
        }

        /// <summary>
        /// that would not work in all cases due to possible overflow (dates > 31) 
        /// because shelf life parameters are MODs now, not scalar values!!!
        /// </summary>
        /// <param name="nShelfLife"></param>
        /// <param name="nBestBefore"></param>
        private void SetShelfLifeAndBestBefore(ref int nShelfLife, ref int nBestBefore)
        {
            // Reverses GetShelfLifeAndBestBefore on received values, applying the two steps in the
            // opposite order. Example with both settings on: 1 becomes 0 and then stays 0; 6 stays
            // 6 in the first step and then becomes 5.
            if (SlpUtils.GetSetting(SlpSettingId.Send1toShelfLifeWhenValue0))
            {
                if (nShelfLife == 1)
                {
                    nShelfLife = 0;
                }
                if (nBestBefore == 1)
                {
                    nBestBefore = 0;
                }
            }

            // The same 999 bound as when sending keeps 999 unchanged in both directions.
            // Best-before has no upper bound in either direction.
            if (SlpUtils.GetSetting(SlpSettingId.Add1toShelfLife))
            {
                if (nShelfLife > 0 && nShelfLife < 999)
                    nShelfLife--;
                if (nBestBefore > 0)
                    nBestBefore--;
            }
        }

        //2097 added filtering to the number of products count
        public override long GetSendRecCount(SlpScale scale, SlpScaleCmd scaleCmd, ArrayList aAllRecords)
        {
            // Counts the records that a send of this command would include: those whose PLU number
            // lies in the command's start to end range and that the scale's filter does not
            // exclude.
            long recCount = 0;
            foreach (ArrayList values in aAllRecords)
            {
                // Position 0 of each record holds the PLU number.
                int nPluNo = Convert.ToInt32(values[0]);
                // take into account the filter, if any (2099)
                if (nPluNo >= scaleCmd.m_nStartRecNo && nPluNo <= scaleCmd.m_nEndRecNo && !scale.ExcludedByFilter(values, scaleCmd.m_nTableId))
                {
                    // IPEDEV-6485 filter out the PLUs with logo >999 at send time if "send 4 digit logo" is used
                    // check any logo field to contain a number > 999
                    if (SlpUtils.GetSetting(SlpSettingId.SupportSending4DigitLogo) 
                        && ((scale.m_nModel == SlpScaleModel.WMAI
                        || scale.m_nModel == SlpScaleModel.WMMICRO
                        || scale.m_nModel == SlpScaleModel.UNI7
                        ) 
                        && (Convert.ToInt32(values[53]) > 999 || Convert.ToInt32(values[54]) > 999 || Convert.ToInt32(values[96]) > 999)))
                        continue; //skip

                    recCount++;
                }
                // Stops at the first PLU above the end of the range. Records after it are never
                // examined, so the count is correct only if aAllRecords is in ascending PLU order.
                if (nPluNo > scaleCmd.m_nEndRecNo)
                    break;
            }

            return recCount;
        }
        /// <summary>
        /// A public static list of string codes read by position. Inserting or removing an entry
        /// shifts the position of every entry after it.
        /// </summary>
        public static string[] PLUFIELDSIDLIST = {
            "0022","0000","0101","0104","0024","0025","0112","2570","0030","2572",
            "0038","0125","0066","0000","0128","0000","0113","0107",  "2558","0000",
            "0045","0000","0040","0044","0037","0061","0000","0067",  "0000","0127",
            "0133","0000","0114","0000","0000","0000","0000","0000",  "0126","0000",
            "0000","0000","0106","0111","0032","0033","0028","0115",  "0058","0000",
            "0000","0000","0000","0120","0122","2596","2559","0000",  "0000","0042",
            "0043","2798","0102","0103","0108","4439","0105","0023",  "0000","0109",
            "0110","2575","2576","0000","2592","2593","2594","2591",  "2571","0124",
            "0000","0000","0000","0000","0050","0051","0052","0053",  "0054","0118",
            "0000","0117","0116","0000","0090","2573","2574","2586",  "2595","2577",
            "2578","2579","2580","2581","2582","2583","0000","2560",  "2561","2562",
            "2563","2564","2565","2566","2567","2568","2569","0000",  "0000","0000",
            "0039","0000","0000","4936","2802","2803","2804","3734",  "3735","0000",
            "0000","0063","0000","0000","0000","0000","0000","0000",  "0000","0000",
            "0000","0000","0000","0000","0000","0000","0000","0000",  "0000","0000",
            "0000","0000","0000","0000","0000","0000","0000","3732",  "3848","3849",
            "3736","3850","3738","3851","3739","3852","3740","0000",  "0151","4934",
            "0000","0000","0000","0000","0041","2352","0000","2840",  "2353","2354",
            "3242","3265","0000","0000","0000", "30303", "30304"
        };
    }
    /// <summary>
    /// A price master table: a sparse set of PLU field ids, each registered with a name and a
    /// storage type.
    /// </summary>
    [Serializable]
    public class PriceMasterTable : SlpDbTable
    {
        public override int FieldCnt
        {
            get
            {
                // The field count is fixed at 188 even though far fewer fields are registered; the
                // highest id used below is 176.
                return 188;
            }
        }
        public override long MaxRecNo // for AC4000CT table
        {
            get
            {
                // The largest record number comes from the general settings, not from a constant.
                return theApp.theSetup.m_GeneralSettings.m_nMaxPluNo;
            }
        }
        /// <summary>
        /// Each AddField pairs a column name and type with a field id. The ids are neither
        /// contiguous nor in call order (96 comes before 62, for example), and the two text fields
        /// also carry a length of 24 or 12.
        /// </summary>
        public override void AddTableFields()
        {

            AddField("Plu_No", dbType.dbInteger, 0);
            AddField("UsePrice", dbType.dbByte, 1);
            AddField("SalesMode", dbType.dbByte, 2);
            AddField("MarkFlag", dbType.dbByte, 3);
            AddField("PosSelect", dbType.dbByte, 6);
            AddField("WrappingMode", dbType.dbByte, 11);
            AddField("LabellingPos", dbType.dbByte, 14);
            AddField("BarCodeNum", dbType.dbByte, 16);
            AddField("Unit", dbType.dbByte, 17);
            AddField("PopFlag", dbType.dbByte, 26);
            AddField("ServeHeight", dbType.dbByte, 29);
            AddField("LabellingMode", dbType.dbByte, 30);
            AddField("Wrapping", dbType.dbByte, 31);
            AddField("PosFlagSelect", dbType.dbByte, 32);
            AddField("ItfCodeType", dbType.dbByte, 34);
            AddField("ItfFlag", dbType.dbByte, 35);
            AddField("Ean128CodeType", dbType.dbByte, 36);
            AddField("Ean128Flag", dbType.dbByte, 37);
            AddField("FeedRate", dbType.dbByte, 38);
            AddField("PackQuant", dbType.dbShortInt, 42);
            AddField("Tare", dbType.dbShortInt, 43);
            AddField("Posflag", dbType.dbShortInt, 47);
            AddField("Logo1", dbType.dbShortInt, 53);
            AddField("Logo2", dbType.dbShortInt, 54);
            AddField("No2Tare", dbType.dbShortInt, 61);
            AddField("SafeHandlingNo", dbType.dbShortInt, 96);
            AddField("UnitPrice", dbType.dbInteger, 62);
            AddField("FixedPrice", dbType.dbInteger, 63);
            AddField("Weight", dbType.dbInteger, 64);
            AddField("CostPrice", dbType.dbInteger, 65);
            AddField("MarkPrice", dbType.dbInteger, 66);
            AddField("UpperLimit", dbType.dbInteger, 69);
            AddField("LowerLimit", dbType.dbInteger, 70);
            AddField("TrayNo", dbType.dbInteger, 79);
            AddField("Comment", dbType.dbInteger, 83);
            AddField("PopMsg", dbType.dbInteger, 89);
            AddField("RegCode", dbType.dbInteger, 91);
            AddField("PosCode", dbType.dbText, 92, 24);
            AddField("PackType", dbType.dbText, 93, 12);
            AddField("Coupon", dbType.dbInteger, 77);
            AddField("ExMessage1", dbType.dbInteger, 74);
            AddField("ExMessage2", dbType.dbInteger, 75);
            AddField("ExMessage3", dbType.dbInteger, 76);
            AddField("Logo3", dbType.dbShortInt, 98);
            AddField("PropTare", dbType.dbShortInt, 55);
            AddField("TrayFlag", dbType.dbByte, 25);
            AddField("WrappingSpeed", dbType.dbByte, 12);
            AddField("TrayCentering", dbType.dbByte, 176);
        }
        public override void SetDefaults(DataRow dataRow, long nRecNo)
        {
            // Base defaults are set first, then every registered field with a nonzero id is
            // overwritten with the default from its setup definition. Fields with no definition
            // keep the base value, and id 0 (the PLU key) is never touched here.
            base.SetDefaults(dataRow, nRecNo);
            foreach (SlpDbField field in m_aFields)
            {
                if (field != null && field.m_nFieldId != 0)
                {
                    SlpField slpField = theApp.theSetup.m_aPluFields.GetSlpField(field.m_nFieldId);
                    if (slpField != null)
                    {
                        SetValue(dataRow, field.m_nFieldId, slpField.m_nDefaultValue);
                    }
                }
            }
        }

        // for AC4000CT 
        // If the database does not contain the flag for skipping send on a field we set the default explicitly here.
        // If the database does contain the flag the field gets updated accordingly at import.
        public override void SerializeEmzValue(SlpCommsSerialize ar, DataRow dataRow, int nFieldId)
        {
            // For UNI9, WMAI, UNI8, UNI10 and WMMICRO, a field to be skipped is left out
            // completely and takes no position. For every other model it still takes one empty
            // position, so later values keep their place. When reading, IsSkipScaleSend returns
            // false, so every field is serialized.
            if (ar.Model == SlpScaleModel.UNI9 || 
                ar.Model == SlpScaleModel.WMAI || ar.Model == SlpScaleModel.UNI8 || ar.Model == SlpScaleModel.UNI10 ||
                ar.Model == SlpScaleModel.WMMICRO)
            {
                // skip send only if data field does not match a certain condition
                if (!IsSkipScaleSend(ar, nFieldId))
                    base.SerializeEmzValue(ar, dataRow, nFieldId);
            }
            else
            {
                // skip send on UNI7 only if the flag indicates it...
                if (IsSkipScaleSend(ar, nFieldId))
                    SkipEmzValue(ar, 1);
                else
                    base.SerializeEmzValue(ar, dataRow, nFieldId);
            }
        }

        /// <summary>
        /// IPEDEV-5496 Only applicable to AC4000CT
        /// If no pack date is used this field must not send over network,
        /// since the scale does a partial validation. 
        /// When this would be sent the scale may get stuck into a livelock
        /// using 100% of the CPU. 
        /// The database should normally take care of the missing value.
        /// </summary>
        public bool UpdateAndLogValueSpecial(SlpEventLog eventLog, string sUserName, int nFieldId, DataRow oldRow, ref ArrayList aZoneValues, int nPriceZone, object oValue, bool bIsNew, ref bool bIsRowModified)
        {
            // Only field 62 is passed on to UpdateAndLogValue; any other id returns false, and the
            // row and zone values stay unchanged.
            bool bSuccess = false;
            if (nFieldId == 62)
            {
                bSuccess = UpdateAndLogValue(eventLog, sUserName, nFieldId, oldRow, ref aZoneValues, nPriceZone, oValue, bIsNew, ref bIsRowModified);
            }
            return bSuccess;
        }

        /// <summary>
        /// A field that is skipped returns here without taking a position in the stream, unlike the
        /// one-position skip in SerializeEmzValue for some models.
        /// </summary>
        public void SerializeTareField(SlpCommsSerialize ar, DataRow row, int nFieldId)
        {
            // for AC4000CT LW scales, skip send 
            if (IsSkipScaleSend(ar, nFieldId)) return;

            // The scaled format is used only when the scale asks for the special tare format and
            // the single-range setting is off. Otherwise the field goes through the model-aware
            // SerializeEmzValue above.
            if (ar.m_Scale.m_SpecialTareFormat && !SlpUtils.GetSetting(SlpSettingId.EnableSingleRangeUSA))
            {
                int nFieldValue = GetNumericValue(row, nFieldId);
                // Divides by ten and rounds half up for values of zero or more: 1234 becomes (1234
                // + 5) / 10 = 123.
                nFieldValue = (nFieldValue + 5) / 10;
                nFieldValue = SerializeEmzValueDirect(ar, nFieldValue);
                if (ar.IsReading)
                {
                    // A received value is multiplied back by ten before it is stored, so 123 is
                    // saved as 1230 and the last digit of the original is lost.
                    nFieldValue = nFieldValue * 10;
                    SetValue(row, nFieldId, nFieldValue);
                }
            }
            else
            {
                SerializeEmzValue(ar, row, nFieldId);
            }
        }

        #region Helpers
        /// <summary>
        /// Decides whether a field is left out when writing to the scale; it always returns false
        /// when reading. A field with no setup definition is always sent. IPEMZ uses flag 1, UNI7
        /// checks the NANO or UNI7 flag depending on m_bWM_NANO, UNI8, UNI9 and UNI10 share one
        /// flag, and WMAI and WMMICRO share another. Any other model returns false.
        /// </summary>
        public bool IsSkipScaleSend(SlpCommsSerialize ar, int nFieldId)
        {
            //work in taridf.c
            if (ar.IsWriting)
            {
                // for AC4000CT
                SlpField slpField = theApp.theSetup.m_aPluFields.GetSlpField(nFieldId);
                SlpScaleModel eModel = ar.m_Scale.m_nModel;
                if (slpField == null) return false;

                if (eModel == SlpScaleModel.IPEMZ && slpField.GetFlag(1) != 0) return true;

                if (eModel == SlpScaleModel.UNI7)
                {
                    if (ar.m_Scale.m_bWM_NANO && slpField.m_bSkipSendNANO) return true;
                    if (!ar.m_Scale.m_bWM_NANO && slpField.m_bSkipSendUNI7) return true;
                }

                if ((eModel == SlpScaleModel.UNI9 || eModel == SlpScaleModel.UNI8 || eModel == SlpScaleModel.UNI10) && slpField.m_bSkipSendNet4) return true;

                if ((eModel == SlpScaleModel.WMAI || eModel == SlpScaleModel.WMMICRO) && slpField.m_bSkipSendAI) return true;
            }
            return false;
        }
        #endregion
    }
    /// <summary>
    /// Holds per-zone overrides, one row for each PLU, zone and field id with its value.
    /// </summary>
    [Serializable]
    public class PriceZoneTable : SlpDbTable
    {
        public override int FieldCnt
        {
            get
            {
                return 4;
            }
        }
        public override long MaxRecNo
        {
            get
            {
                // Unlike the other tables, the upper record bound is a fixed 99999 and not the
                // setup's largest PLU number.
                return (Int64)99999; // for AC4000E IPST-1173
            }
        }

        public override void AddTableFields()
        {
            AddField("Plu_No", dbType.dbInteger, 0);
            AddField("PriceZone", dbType.dbInteger, 1);
            AddField("FieldId", dbType.dbShortInt, 2);
            AddField("FieldValue", dbType.dbInteger, 3);
        }

        /// <summary>
        /// Copies the four members into columns 0 to 3, in the order AddTableFields registered
        /// them.
        /// </summary>
        public void SetValuesToRow(PriceZoneValue zoneValue, ref DataRow row)
        {
            SetValue(row, 0, zoneValue.nPluNo);
            SetValue(row, 1, zoneValue.nZone);
            SetValue(row, 2, zoneValue.nFieldId);
            SetValue(row, 3, zoneValue.nValue);
        }
    }
    /// <summary>
    /// A second price master layout with its own field set, adding weight limits, free messages,
    /// date fields and label formats. It has no override of SerializeEmzValue, so the
    /// model-specific one-position skip in PriceMasterTable does not apply here.
    /// </summary>
    [Serializable]
    public class WplPriceMasterTable : SlpDbTable
    {
        /// <summary>
        /// Like PriceMasterTable, the field count is fixed at 188, above the highest id registered
        /// (147).
        /// </summary>
        public override int FieldCnt
        {
            get
            {
                return 188;
            }
        }
        public override long MaxRecNo // for AC4000T table
        {
            get
            {
                return theApp.theSetup.m_GeneralSettings.m_nMaxPluNo;
            }
        }
        public override void AddTableFields()
        {
            AddField("Plu_No", dbType.dbInteger, 0);
            AddField("SalesMode", dbType.dbByte, 2);
            AddField("UnitPrice", dbType.dbInteger, 62);
            AddField("FixedPrice", dbType.dbInteger, 63);
            AddField("MarkFlag", dbType.dbByte, 3);
            AddField("MarkPrice", dbType.dbInteger, 66);
            AddField("PackQuant", dbType.dbShortInt, 42);
            AddField("Unit", dbType.dbByte, 17);
            AddField("Weight", dbType.dbInteger, 64);
            AddField("UpperLimit", dbType.dbInteger, 69);
            AddField("LowerLimit", dbType.dbInteger, 70);
            AddField("Tare", dbType.dbShortInt, 43);
            // PosSelect, BarCodeNum and PosFlagSelect are stored as short integers here, while
            // PriceMasterTable stores the same ids as bytes.
            AddField("PosSelect", dbType.dbShortInt, 6);
            AddField("BarCodeNum", dbType.dbShortInt, 16);
            AddField("PosFlagSelect", dbType.dbShortInt, 32);
            AddField("Posflag", dbType.dbShortInt, 47);
            AddField("PosCode", dbType.dbText, 92, 24);
            AddField("PopMsg", dbType.dbInteger, 89);
            AddField("Comment", dbType.dbInteger, 83);
            AddField("Logo1", dbType.dbShortInt, 53);
            AddField("Logo2", dbType.dbShortInt, 54);
            AddField("TrayNo", dbType.dbInteger, 79);

            // The print positions and weight limit fields use ids 138 to 144, which
            // PriceMasterTable does not register.
            AddField("Upper1PrintPos", dbType.dbByte, 138);
            AddField("Upper2PrintPos", dbType.dbByte, 139);
            AddField("Nominal", dbType.dbInteger, 140);
            AddField("UpperWeight", dbType.dbInteger, 141);
            AddField("T1Weight", dbType.dbInteger, 142);
            AddField("T2Weight", dbType.dbInteger, 143);
            AddField("WarningWeight", dbType.dbInteger, 144);

            AddField("FreeMsg1", dbType.dbInteger, 84);
            AddField("FreeMsg2", dbType.dbInteger, 85);
            AddField("FreeMsg3", dbType.dbInteger, 86);
            // Date and best-before fields; each flag and its value use separate ids, for example
            // 18 and 56 for best-before.
            AddField("DateFlag", dbType.dbByte, 4);
            AddField("ExpTimeFlag", dbType.dbByte, 8);
            AddField("ShelfLife", dbType.dbShortInt, 44);
            AddField("ExpTime", dbType.dbShortInt, 45);
            AddField("BestBeforeFlag", dbType.dbByte, 18);
            AddField("BestBeforeTimeFlag", dbType.dbByte, 145);
            AddField("BestBefore", dbType.dbShortInt, 56);
            AddField("BestBeforeTime", dbType.dbInteger, 146);
            AddField("LabelFormatNo1", dbType.dbShortInt, 59);
            AddField("LabelFormatNo2", dbType.dbShortInt, 60);
            AddField("LabelFormatNo3", dbType.dbShortInt, 147);
        }

        /// <summary>
        /// Follows the same default rule as PriceMasterTable: base defaults first, then the setup
        /// default for every registered field with a nonzero id.
        /// </summary>
        public override void SetDefaults(DataRow dataRow, long nRecNo)
        {
            base.SetDefaults(dataRow, nRecNo);
            foreach (SlpDbField field in m_aFields)
            {
                if (field != null && field.m_nFieldId != 0)
                {
                    SlpField slpField = theApp.theSetup.m_aPluFields.GetSlpField(field.m_nFieldId);
                    if (slpField != null)
                    {
                        SetValue(dataRow, field.m_nFieldId, slpField.m_nDefaultValue);
                    }
                }
            }
        }

        /// <summary>
        /// Same code as PriceMasterTable.SerializeTareField, including the ×10 scaling, so a change
        /// to the tare format must be made in both places.
        /// </summary>
        public void SerializeTareField(SlpCommsSerialize ar, DataRow row, int nFieldId)
        {
            // for AC4000CT LW scales, skip send 
            if (IsSkipScaleSend(ar, nFieldId)) return;

            if (ar.m_Scale.m_SpecialTareFormat && !SlpUtils.GetSetting(SlpSettingId.EnableSingleRangeUSA))
            {
                int nFieldValue = GetNumericValue(row, nFieldId);
                nFieldValue = (nFieldValue + 5) / 10;
                nFieldValue = SerializeEmzValueDirect(ar, nFieldValue);
                if (ar.IsReading)
                {
                    nFieldValue = nFieldValue * 10;
                    SetValue(row, nFieldId, nFieldValue);
                }
            }
            else
            {
                SerializeEmzValue(ar, row, nFieldId);
            }
        }

        #region Helpers
        /// <summary>
        /// Same rules as PriceMasterTable.IsSkipScaleSend, model by model, so both copies must be
        /// kept in step.
        /// </summary>
        public bool IsSkipScaleSend(SlpCommsSerialize ar, int nFieldId)
        {
            //work in taridf.c
            if (ar.IsWriting)
            {
                // for AC4000T
                SlpField slpField = theApp.theSetup.m_aPluFields.GetSlpField(nFieldId);
                SlpScaleModel eModel = ar.m_Scale.m_nModel;
                if (slpField == null) return false;

                if (eModel == SlpScaleModel.IPEMZ && slpField.GetFlag(1) != 0) return true;

                if (eModel == SlpScaleModel.UNI7)
                {
                    if (ar.m_Scale.m_bWM_NANO && slpField.m_bSkipSendNANO) return true;
                    if (!ar.m_Scale.m_bWM_NANO && slpField.m_bSkipSendUNI7) return true;
                }

                if ((eModel == SlpScaleModel.UNI9 || eModel == SlpScaleModel.UNI8 || eModel == SlpScaleModel.UNI10) && slpField.m_bSkipSendNet4) return true;

                if ((eModel == SlpScaleModel.WMAI || eModel == SlpScaleModel.WMMICRO) && slpField.m_bSkipSendAI) return true;
            }
            return false;
        }
        #endregion
    }
    /// <summary>
    /// 'Tare Weight List' table in Web GUI, SlpDatabase.wmmr_delivery, IPSWM-29311
    /// </summary>
    [Serializable]
    public class DeliveryTruckTable : SlpDbTable
    {
        /// <summary>
        /// The field count is again fixed at 188 while the highest registered id is 173.
        /// </summary>
        public override int FieldCnt
        {
            get
            {
                return 188;
            }
        }
        public override long MaxRecNo // for AC4000CT table
        {
            get
            {
                // Shares the setup's largest PLU number as its upper record bound.
                return theApp.theSetup.m_GeneralSettings.m_nMaxPluNo;
            }
        }
        /// <summary>
        /// Registers only the PLU key, the date and time flags with their values, and the lock flag
        /// at id 173.
        /// </summary>
        public override void AddTableFields()
        {
            AddField("Plu_No", dbType.dbInteger, 0);
            AddField("DateFlag", dbType.dbByte, 4);
            AddField("TimeFlag", dbType.dbByte, 5);
            AddField("ExpTimeFlag", dbType.dbByte, 8);
            AddField("BestBeforeFlag", dbType.dbByte, 18);
            AddField("ShelfLife", dbType.dbShortInt, 44);
            AddField("ExpTime", dbType.dbShortInt, 45);
            AddField("PackTime", dbType.dbShortInt, 46);
            AddField("BestBefore", dbType.dbShortInt, 56);
            AddField("LockFlag", dbType.dbInteger, 173);
        }
        public override void SetDefaults(DataRow dataRow, long nRecNo)
        {
            // Follows the same default rule as the other tables: base defaults, then the setup
            // default for every registered field with a nonzero id that has a definition.
            base.SetDefaults(dataRow, nRecNo);
            foreach (SlpDbField field in m_aFields)
            {
                if (field != null && field.m_nFieldId != 0)
                {
                    SlpField slpField = theApp.theSetup.m_aPluFields.GetSlpField(field.m_nFieldId);
                    if (slpField != null)
                    {
                        SetValue(dataRow, field.m_nFieldId, slpField.m_nDefaultValue);
                    }
                }
            }
        }
    }
}
