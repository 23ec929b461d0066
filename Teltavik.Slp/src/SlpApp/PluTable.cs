/*
 * Defines the PLU table of the scale database: its column layout with fixed field numbers, the
 * hand-built SQL UPDATE and DELETE statements keyed on Plu_No, and the per-model rules used when
 * PLU values are written to or read from scales. AddTableFields must run before GetCustomUpdateSql
 * or GetCustomDeleteSql, because it builds the strings they return. During scale transfer, both
 * SerializeEmzValue overloads first ask IsSkipScaleSend whether a field is withheld for the
 * connected model. The price-zone overload also remaps certain values for the Canada and
 * IsAusAlreza setups before falling back to the base serialization. ConvertRowVersion upgrades
 * rows from older database versions, and OnLoad runs per-row checks when a table is loaded.
 */
using System;
using System.Collections;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;
using System.Data;
using ICSharpCode.SharpZipLib.Zip;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Maintains the PLU data for the Slp Database
    /// </summary>
    [Serializable] 
    public partial class PluTable : SlpDbTable
    {
        /* Note read setup\ReadMe before changing Plu fields!!
         * Check this list against TABLE PLUS in data/scaleaccess_template.mdb 
         */
        #region constants

        /// <summary>
        /// These are set at maximums, since we cannot older scale 
        /// pagesettings as is databases, NB these lengths include NUL at end of c string
        /// </summary>

        public const int nMaxDescLengthAstraXt = 2050;
        public const int nMaxDescLengthAc4000Emz = 1025;
        public const int nMaxDescLengthAc4000 = 2049;
        public const int nMaxDescLengthAc3000 = 1000;
        public const int nMaxDescLengthAc3000Nz = 150;			// [Korea][Restore] 21" Nz Korean is limited to 150 bytes. Extend 300bytes char compatibility.
        public const int nMaxDescLongLengthBC4000 = 2049;
        public const int nMaxDescLengthSr2000 = 2049;
        public const int nMaxDescLengthUni7 = 5121; 
        public const int nMaxDescLongLengthEmz = 2045;
        /// <summary>
        /// The length reserved in the database for description fields.
        /// Any truncation needed will take place at time of writing to scale memory 
        /// </summary>
        public const int nMaxDescLengthDB = 8000;

        public const int nMaxDescLengthUni9 = 5120;
        public const int nMaxDescLengthWpl5000 = 519;         // WPL5000 Product Name is limited to 519 bytes

        public const string sDisablePosFileOutput = "DisablePosFileOutput";

        #endregion
        #region classes

        /// <summary>
        /// PLU page settings, users preferences for each PLU, limited to 
        /// 256 entries (database must conform to pagesettings in scale)
        /// </summary>
        public PriceZoneTable m_tablePriceZone;

         /// <summary>
         /// The table references below are marked NonSerialized, so unlike m_tablePriceZone they
         /// are left out when this object is serialized and come back null after deserialization;
         /// whatever uses them must set them again.
         /// </summary>
         [NonSerialized]
         public SlpDbServerTable m_IngredTable;   // ingredients string table

         [NonSerialized]
         public SlpDbServerTable m_NutrTable;     // Nutrition Id table (data for Plugin creator)

         [NonSerialized]
         public SlpDbServerTable m_PreparationTable;   // Preparation table

         [NonSerialized]
         public SlpDbServerTable m_AllergenTable;  // Allergens table

         [NonSerialized]
         public SlpDbServerTable m_CustomTextTable;// Custom Texts table

         [NonSerialized]
         public SlpDbServerTable m_NutrtionUSATable;     // NutrtionUSA table

        #endregion
        #region properties
        /// <summary>
        /// Number of the fields in the Plus table - these are linked to the pegesetting numbers in 
        /// the scales
        /// </summary>
        public override int FieldCnt
        {
            // Fixed at 188 because the field numbers passed to AddField in AddTableFields run up
            // to 187. A new PLU field with the next number needs this count raised to match, or
            // code that sizes or loops by FieldCnt will not reach it.
            get
            {
                return 188;
            }
        }
        /// <summary>
        /// Record the maximum number of PLUs in tis database
        /// </summary>
        public override long MaxRecNo
        {
            get
            {
                // Read from the general settings on every access rather than cached, so a change
                // to the maximum PLU number takes effect the next time this property is read.
                return theApp.theSetup.m_GeneralSettings.m_nMaxPluNo;
            }
        }
        #endregion
        #region Fields
        /// <summary>
        /// Builds a new ArrayList on every call, so a caller can add or remove entries without
        /// changing what later callers receive. The nine entries are PLU_FIELDS values (flags and
        /// times tied to dates) rather than column names.
        /// </summary>
        public ArrayList WithoutCompareList()
        {
            /* fiels return from scale -> not compare send former version macro */
            return new ArrayList() { 
                                     PLU_FIELDS.TFLAG,
                                     PLU_FIELDS.DATEFLG,
                                     PLU_FIELDS.EXPTIMEFLAG,
                                     PLU_FIELDS.EXPTIME,
                                     PLU_FIELDS.PACKTIME,
                                     PLU_FIELDS.BESTBEFORETIMEFLAG,
                                     PLU_FIELDS.BESTBEFORETIME,
                                     PLU_FIELDS.DATECALCULATION,
                                     PLU_FIELDS.JULIANDATEFLAG
                                   };
        }
        /// <summary>
        /// Define the fields of the PLU database, order must match defines order
        /// in PluTable header!
        /// </summary>
        public override void AddTableFields()
        {
            // The third argument is the field number, which is independent of call order:
            // SafeHandlingFlag (95) is added among the byte fields numbered up to 41, and FreeMsg6
            // to FreeMsg15 (107 to 116) follow FreeMsg5 (88). Any new field keeps its place in the
            // update SQL by the order it holds in m_aFields, so add it with the next free number
            // and keep FieldCnt in step.
            AddField("Plu_No", dbType.dbInteger, 0);
            AddField("UsePrice", dbType.dbByte, 1);
            AddField("SalesMode", dbType.dbByte, 2);
            AddField("MarkFlag", dbType.dbByte, 3);
            AddField("DateFlag", dbType.dbByte, 4);
            AddField("TimeFlag", dbType.dbByte, 5);
            AddField("PosSelect", dbType.dbByte, 6);
            AddField("OpenPrice", dbType.dbByte, 7);
            AddField("ExpTimeFlag", dbType.dbByte, 8);
            AddField("ForcedTare", dbType.dbByte, 9);
            AddField("No2PrintFlag", dbType.dbByte, 10);
            AddField("WrappingMode", dbType.dbByte, 11);
            AddField("WrappingSpeed", dbType.dbByte, 12);
            AddField("Volume", dbType.dbByte, 13);
            AddField("LabellingPos", dbType.dbByte, 14);
            AddField("Rotate", dbType.dbByte, 15);
            AddField("BarCodeNum", dbType.dbByte, 16);
            AddField("Unit", dbType.dbByte, 17);
            AddField("BestBeforeFlag", dbType.dbByte, 18);
            AddField("TotalsFlag", dbType.dbByte, 19);
            AddField("TopPrintFlag", dbType.dbByte, 20);
            AddField("BottomPrintFlag", dbType.dbByte, 21);
            AddField("EyeCatchPrintFlag", dbType.dbByte, 22);
            AddField("TopBarFlag", dbType.dbByte, 23);
            AddField("PrintFlag", dbType.dbByte, 24);
            AddField("TrayFlag", dbType.dbByte, 25);
            AddField("PopFlag", dbType.dbByte, 26);
            AddField("TopTypeFlag", dbType.dbByte, 27);
            AddField("CostPriceFlag", dbType.dbByte, 28);
            AddField("ServeHeight", dbType.dbByte, 29);
            AddField("LabellingMode", dbType.dbByte, 30);
            AddField("Wrapping", dbType.dbByte, 31);
            AddField("PosFlagSelect", dbType.dbByte, 32);
	        AddField("SecondBotPrintFlag", dbType.dbByte, 33);
	        AddField("ItfCodeType", dbType.dbByte, 34);
	        AddField("ItfFlag", dbType.dbByte, 35);
	        AddField("Ean128CodeType", dbType.dbByte, 36);
	        AddField("Ean128Flag", dbType.dbByte, 37);
	        AddField("FeedRate", dbType.dbByte, 38);
			AddField("TaiwanKgPrint", dbType.dbByte, 39);
			AddField("StockFlag", dbType.dbByte, 40);
			AddField("NutritionFlag", dbType.dbByte, 41);
            AddField("SafeHandlingFlag", dbType.dbByte, 95);

	        AddField("PackQuant", dbType.dbShortInt, 42);
	        AddField("Tare", dbType.dbShortInt, 43);
	        AddField("ShelfLife", dbType.dbShortInt, 44);
	        AddField("ExpTime", dbType.dbShortInt, 45);
	        AddField("PackTime", dbType.dbShortInt, 46);
	        AddField("Posflag", dbType.dbShortInt, 47);
	        AddField("TaxNo", dbType.dbShortInt, 48);
	        AddField("Random", dbType.dbShortInt, 49);
	        AddField("SalesLife", dbType.dbShortInt, 50);
	        AddField("LabelWidth", dbType.dbShortInt, 51);
	        AddField("DescLen", dbType.dbShortInt, 52);
	        AddField("Logo1", dbType.dbShortInt, 53);
	        AddField("Logo2", dbType.dbShortInt, 54);
	        AddField("PropTare", dbType.dbShortInt, 55);
	        AddField("BestBefore", dbType.dbShortInt, 56);
	        AddField("TaxRate", dbType.dbInteger, 57);
	        AddField("StoreId", dbType.dbShortInt, 58);
	        AddField("LabelFormatNo1", dbType.dbShortInt, 59);
	        AddField("LabelFormatNo2", dbType.dbShortInt, 60);
	        AddField("No2Tare", dbType.dbShortInt, 61);
            AddField("SafeHandlingNo", dbType.dbShortInt, 96); 
	        AddField("UnitPrice", dbType.dbInteger, 62);
	        AddField("FixedPrice", dbType.dbInteger, 63);
	        AddField("Weight", dbType.dbInteger, 64);
	        AddField("CostPrice", dbType.dbInteger, 65);
	        AddField("MarkPrice", dbType.dbInteger, 66);
	        AddField("ItemCode", dbType.dbInteger, 67);
	        AddField("CtrlFlag", dbType.dbInteger, 68);
	        AddField("UpperLimit", dbType.dbInteger, 69);
	        AddField("LowerLimit", dbType.dbInteger, 70);
	        AddField("DeptCode", dbType.dbInteger, 71);
	        AddField("GroupCode", dbType.dbInteger, 72);
	        AddField("Ingredients", dbType.dbInteger, 73);
	        AddField("ExMessage1", dbType.dbInteger, 74);
	        AddField("ExMessage2", dbType.dbInteger, 75);
	        AddField("ExMessage3", dbType.dbInteger, 76);
	        AddField("Coupon", dbType.dbInteger, 77);
	        AddField("NutritionID", dbType.dbInteger, 78);
	        AddField("TrayNo", dbType.dbInteger, 79);
	        AddField("StoreTemp", dbType.dbInteger, 80);
	        AddField("StorageInstruct", dbType.dbInteger, 81);
	        AddField("Origin", dbType.dbInteger, 82);
	        AddField("Comment", dbType.dbInteger, 83);
	        AddField("FreeMsg1", dbType.dbInteger, 84);
	        AddField("FreeMsg2", dbType.dbInteger, 85);
	        AddField("FreeMsg3", dbType.dbInteger, 86);
	        AddField("FreeMsg4", dbType.dbInteger, 87);
	        AddField("FreeMsg5", dbType.dbInteger, 88);
            AddField("FreeMsg6", dbType.dbInteger, 107);
            AddField("FreeMsg7", dbType.dbInteger, 108);
            AddField("FreeMsg8", dbType.dbInteger, 109);
            AddField("FreeMsg9", dbType.dbInteger, 110);
            AddField("FreeMsg10", dbType.dbInteger, 111);
            AddField("FreeMsg11", dbType.dbInteger, 112);
	        AddField("FreeMsg12", dbType.dbInteger, 113);
	        AddField("FreeMsg13", dbType.dbInteger, 114);
	        AddField("FreeMsg14", dbType.dbInteger, 115);
	        AddField("FreeMsg15", dbType.dbInteger, 116);
	        AddField("PopMsg", dbType.dbInteger, 89);
	        AddField("SecondPrice", dbType.dbInteger, 90);
	        AddField("RegCode", dbType.dbInteger, 91);
	        // Text fields take a fourth argument giving their length, for example 24 for PosCode
	        // and 12 for PackType.
	        AddField("PosCode", dbType.dbText, 92, 24); 
	        AddField("PackType", dbType.dbText, 93, 12); 

	        // All five description fields (DescText and DescText2 to DescText5) are long binary
	        // columns reserved at nMaxDescLengthDB, regardless of which scale model the data is
	        // later sent to.
	        AddField("DescText", dbType.dbLongBinary, 94, nMaxDescLengthDB); 
	        AddField("ImageNo", dbType.dbInteger, 97); 
	        AddField("Logo3", dbType.dbShortInt, 98); 
	        AddField("TargetFlag", dbType.dbInteger, 99); 
	        AddField("TargetLimit", dbType.dbInteger, 100); 
	        AddField("FeeFlag", dbType.dbInteger, 101); 
	        AddField("Fee", dbType.dbInteger, 102); 
	        AddField("CookingNo", dbType.dbInteger, 103); 
	        AddField("TraceFlag", dbType.dbInteger, 104); 
	        AddField("SchemeNo", dbType.dbInteger, 105); 
	        AddField("LotNo", dbType.dbText, 106, 32); 
	        AddField("TaxMode", dbType.dbByte, 117);
	        AddField("CurrencyType", dbType.dbByte, 118);
	        AddField("WeightUnit", dbType.dbByte, 119);
	        AddField("bLabelType", dbType.dbByte, 120); 
	        AddField("ShelfLifeType", dbType.dbByte, 121);
	        AddField("UseByType", dbType.dbByte, 122);
	        AddField("DateCalculation", dbType.dbByte, 123);
	        AddField("PointFlag", dbType.dbByte, 124); 
	        AddField("PointType", dbType.dbByte, 125); 
	        AddField("Points", dbType.dbInteger, 126); 
	        AddField("LinkPluNo", dbType.dbInteger, 127); 
	        AddField("DepositFlag", dbType.dbByte, 128); 
	        AddField("PhotoNo", dbType.dbInteger, 129); 
	        AddField("BoxQuant", dbType.dbShortInt, 130);
	        AddField("MDNo", dbType.dbInteger, 131);
	        AddField("PrinterHeight", dbType.dbByte, 132);
	        AddField("Upper1CassetteCheck", dbType.dbShortInt, 133);
	        AddField("UnderCassetteCheck", dbType.dbShortInt, 134);
	        AddField("Upper2CassetteCheck", dbType.dbShortInt, 135);
	        AddField("PrinterSel", dbType.dbByte, 136);
            AddField("Upper2LabelNo", dbType.dbShortInt, 137);
	        AddField("Upper1PrintPos", dbType.dbByte, 138);
	        AddField("Upper2PrintPos", dbType.dbByte, 139);
	        AddField("Nominal", dbType.dbInteger, 140);
	        AddField("UpperWeight", dbType.dbInteger, 141);
	        AddField("T1Weight", dbType.dbInteger, 142);
	        AddField("T2Weight", dbType.dbInteger, 143);
	        AddField("WarningWeight", dbType.dbInteger, 144);
            AddField("BestBeforeTimeFlag", dbType.dbByte, 145);
            AddField("BestBeforeTime", dbType.dbInteger, 146);
            AddField("LabelFormatNo3", dbType.dbShortInt, 147);
            AddField("PackedPlant", dbType.dbShortInt, 148);
            AddField("ThirdPluNo", dbType.dbInteger, 149);
	        // The field number here comes from nMaxDescLengthAc3000Nz, whose value is 150, so the
	        // run ThirdPluNo (149), Caloriy_No (150), PlantSymbol (151) relies on that constant
	        // keeping its value.
	        AddField("Caloriy_No", dbType.dbShortInt, nMaxDescLengthAc3000Nz);  
	        AddField("PlantSymbol", dbType.dbText, 151, 1);   
	        AddField("RecycleMark", dbType.dbShortInt, 152); 
            AddField("PriceGroup1", dbType.dbInteger, 153);
            AddField("PriceGroup2", dbType.dbInteger, 154);
            AddField("PriceGroup3", dbType.dbInteger, 155);
            AddField("PriceGroup4", dbType.dbInteger, 156);
            AddField("PriceGroup5", dbType.dbInteger, 157);
	        AddField("LabelFormatNoPrep", dbType.dbInteger, 158);
	        AddField("DescLocalNo1", dbType.dbText, 159, 2);
	        AddField("DescLocalNo2", dbType.dbText, 160, 2);
	        AddField("DescText2", dbType.dbLongBinary, 161, nMaxDescLengthDB);
	        AddField("DescLocalNo3", dbType.dbText, 162, 2);
	        AddField("DescText3", dbType.dbLongBinary, 163, nMaxDescLengthDB);
	        AddField("DescLocalNo4", dbType.dbText, 164, 2);
	        AddField("DescText4", dbType.dbLongBinary, 165, nMaxDescLengthDB);
	        AddField("DescLocalNo5", dbType.dbText, 166, 2);
	        AddField("DescText5", dbType.dbLongBinary, 167, nMaxDescLengthDB);
            AddField("JulianDateFlag", dbType.dbByte, 168);
            AddField("IXResavationNo", dbType.dbInteger, 169);
            AddField("TrayHeightAutoDetect", dbType.dbShortInt, 170);
            AddField("BarcodePrint", dbType.dbShortInt, 171);
            AddField("PresetGroup", dbType.dbInteger, 172);
            AddField("LockFlag", dbType.dbInteger, 173);
            AddField("RankMaster", dbType.dbByte, 174);
            AddField("SubLabelPrint", dbType.dbByte, 175);
            AddField("TrayCentering", dbType.dbByte, 176);
            AddField("EslDispPattern", dbType.dbInteger, 177);
            AddField("CustomText", dbType.dbInteger, 178);
            AddField("3rdLabelFlag", dbType.dbByte, 179);
            AddField("3rdLabelNo", dbType.dbInteger, 180);
            AddField("TrayHold", dbType.dbByte, 181);
            AddField("TrayFeedStop", dbType.dbByte, 182);
            AddField("PosCode2", dbType.dbText, 183, 24); 
            AddField("IngredPrintFlag", dbType.dbByte, 184);
            AddField("WindowsFontId", dbType.dbShortInt, 185);
            AddField("TargetLimitLevel2", dbType.dbInteger, 186);
            AddField("TargetLimitLevel3", dbType.dbInteger, 187);
            /* define an update command for sql sending
             * UPDATE<table> SET(<field> = ?, ...)
             */
            /* notice Access (Oledb) 2010 has a limit of 254 parameters -> gets exception
            System.Data.OleDb.OleDbException (0x80040E37): No value given for one or more required parameters.
                             */
            bool bFirst = true;
            // The statement is rebuilt from scratch here by assignment, then extended with one
            // "name = ?" placeholder per field in m_aFields order. The first field gets " name =
            // ?" and every later one " ,name = ?", so no comma precedes the first assignment.
            // Parameters bound to this command must follow that same field order.
            m_sUpdateCmd = "UPDATE Plus SET";
            foreach (SlpDbField field in m_aFields)
            {
                if (bFirst)
                {
                    m_sUpdateCmd += string.Format(" {0} = ?", field.m_sName);
                    bFirst = false;
                }
                else
                {
                    m_sUpdateCmd += string.Format(" ,{0} = ?", field.m_sName);
                }
            }
            // The key placeholder comes last, so the Plu_No value for the WHERE clause is the
            // final parameter, after one value for each field in the SET list.
            m_sUpdateCmd += " WHERE ( (Plu_No = ?) )";

            // The delete statement takes a single parameter, the Plu_No of the row to remove.
            m_sDeleteCmd += "Delete FROM PLUS WHERE ( (Plu_No = ?) )";
        }
        #endregion
        #region virtual functions
        /// <summary>
        /// Return the Sql update PLUs to the _calling_ function, we do not use
        /// the build in Database commands
        /// </summary>
        /// <returns>The sql string</returns>
        public override string GetCustomUpdateSql()
        {
            // Returns the string built in AddTableFields, so it reflects whatever fields were
            // registered when that ran.
            return m_sUpdateCmd;
        }

        /// <summary>
        /// Return the Sql delete PLUs to the _calling_ function
        /// </summary>
        /// <returns>The sql string</returns>
        public override string GetCustomDeleteSql()
        {
            return m_sDeleteCmd;
        }
 
        #endregion
        #region Localizer and Emz Serialization functions
        /// <summary>
        /// Allow disabling of some fields from scale updates - e.g. printer specific only fields
        /// </summary>
       
        public bool IsSkipScaleSend(SlpCommsSerialize ar, int nFieldId)
        {
            // Only writes are filtered: when reading from a scale this method falls through to
            // return false, so every field sent back is accepted.
            if (ar.IsWriting)
            {
                // A field number with no setup entry is never skipped.
                SlpField field = theApp.theSetup.m_aPluFields.GetSlpField(nFieldId);
                SlpScaleModel model = ar.m_Scale.m_nModel;
                if (field == null)
                {
                    return false;
                }
				// Change not to send OpenPriceFlag	
                if ((model == SlpScaleModel.IPEMZ) && (field.GetFlag(1) != 0))
                {
                    return true;
                }
                // UNI7 scales choose between two skip flags: m_bSkipSendNANO when the scale
                // reports m_bWM_NANO, and m_bSkipSendUNI7 otherwise.
                if (model == SlpScaleModel.UNI7)
                {
                    if (ar.m_Scale.m_bWM_NANO == true)
                    {
                        if (field.m_bSkipSendNANO)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (field.m_bSkipSendUNI7)
                        {
                            return true;
                        }
                    }
                }
                // UNI8, UNI9 and UNI10 share the single m_bSkipSendNet4 flag.
                switch (model)
                {
                    case SlpScaleModel.UNI9:
                    case SlpScaleModel.UNI8:
                    case SlpScaleModel.UNI10:
                        {
                            if (field.m_bSkipSendNet4)
                            {
                                return true;
                            }
                            break;
                        }
                }
                // WMAI and WMMICRO share m_bSkipSendAI. A model not tested above, such as the
                // Canada-era UNI7 remapping path below, gets false here unless an earlier check
                // already returned true.
                if ((model == SlpScaleModel.WMAI) || (model == SlpScaleModel.WMMICRO))
                {
                    if (field.m_bSkipSendAI)
                    {
                        return true;
                    }
                }
                
            }
            return false;
        }

        /// <summary>
        /// Serialise the PLU data between a SlpDBTable data source and to and from a 
        /// Scale object
        /// Process the values i.e. convert between scale numbers and db names
        /// </summary>
        /// <param name="ar">the Serialize object for scale comms processing</param>
        /// <param name="dataRow">the database Row for this record</param>
        /// <param name="aZoneValues">the ArraryList of Pricezones</param>
        /// <param name="nFieldId">the field number within the Row</param>
        /// <param name="nPriceZone">the PriceZone</param>
        public override void SerializeEmzValue(SlpCommsSerialize ar, DataRow dataRow, ArrayList aZoneValues, int nFieldId, int nPriceZone)
        {
            // new generation scales
            if (ar.Model == SlpScaleModel.UNI9 || ar.Model == SlpScaleModel.WMAI || ar.Model == SlpScaleModel.UNI8 || ar.Model == SlpScaleModel.UNI10 || ar.Model == SlpScaleModel.WMMICRO)
            {
                // For the newer models a skipped field is simply not serialized at all, and none
                // of the country-specific remapping below applies to them.
                if (!IsSkipScaleSend(ar, nFieldId))
                {
                    base.SerializeEmzValue(ar,dataRow, aZoneValues, nFieldId, nPriceZone);
                }
                return;
            }

            // Older models handle a skipped field through SkipEmzValue with a count of 1 instead
            // of returning silently as the newer models do.
            if (IsSkipScaleSend(ar, nFieldId) == true)
            {
                SkipEmzValue(ar, 1);
                return;
            }

            // In the Canada branch every field is serialized here directly as "value," and the
            // base class is never called, for both reading and writing.
            if (ar.m_nCountryVersion == SlpCountryVersion.Canada)
            {
                if (ar.IsWriting)
                {
                    // The zone value is formatted with a trailing comma, so the comparisons below
                    // test strings such as "2," rather than numbers.
                    string s = string.Format("{0},", GetNumericZoneValue(dataRow, aZoneValues, nFieldId, nPriceZone));
                    // On UNI7 the UsePrice values 2 and 4 are swapped on the way out; for example
                    // a stored 2 is sent as "4,". Any other value is sent unchanged. The read path
                    // below swaps them back, so a round trip restores the stored value.
                    if ((ar.Model == SlpScaleModel.UNI7) && (nFieldId == (int)PLU_FIELDS.USEPRICE))
                    {
                        // Modify the handling of UsePrice field for UNI-7/8 VU in Canada
                        #region [canada]
                        if (s == "2,")
                        {
                            ar.WriteValue("4,");
                        }
                        else if (s == "4,")
                        {
                            ar.WriteValue("2,");
                        }
                        #endregion
                        #region [other]
                        else
                        {
                            ar.WriteValue(s);
                        }
                        #endregion
                    }
                    else if ((ar.Model != SlpScaleModel.UNI7) && (nFieldId == (int)PLU_FIELDS.USEPRICE))
                    {
                        if ((s == "3,") ||
                            (s == "4,"))
                        {
                            ar.WriteValue("0,");    // Page settings don't match, map onto Scales SEWS
                        }
                        else
                        {
                            ar.WriteValue(s);
                        }
                    }
                    else
                    {
                        ar.WriteValue(s);
                    }
                }
                else
                {
                    int nValue = 0;
                    // When ReadNumValue fails nothing is stored, and the row keeps its existing
                    // value for this field.
                    if (ar.ReadNumValue(ref nValue))
                    {
                        // Mirror of the write mapping: a UNI7 scale reporting 2 stores 4 and
                        // reporting 4 stores 2, so the database and the scale keep opposite
                        // meanings for these two codes.
                        if ((ar.Model == SlpScaleModel.UNI7) && (nFieldId == (int)PLU_FIELDS.USEPRICE))
                        {
                            // Modify the handling of UsePrice field for UNI-7/8 VU in Canada
                            #region [canada]
                            if (nValue == 2)
                            {
                                SetZoneValue(dataRow, aZoneValues, nFieldId, nPriceZone, 4);
                            }
                            else if (nValue == 4)
                            {
                                SetZoneValue(dataRow, aZoneValues, nFieldId, nPriceZone, 2);
                            }
                            #endregion
                            else
                            {
                                SetZoneValue(dataRow, aZoneValues, nFieldId, nPriceZone, nValue);
                            }
                        }
                        else
                        {
                            SetZoneValue(dataRow, aZoneValues, nFieldId, nPriceZone, nValue);
                        }
                    }
                }
            }
            else
            {
                // With the IsAusAlreza setting, only the UseByType field on IPEMZ scales is
                // remapped; every other field and model goes through the base serialization.
                if (SlpUtils.IsAusAlreza == true)
                {
                    // Use By Type <--> Use By Flag
                    if (ar.IsWriting)
                    {
                        if (ar.Model == SlpScaleModel.IPEMZ && nFieldId == (int)PLU_FIELDS.USEBYTYPE)
                        {
                            // Any UseByType other than 2 is collapsed to 1 before sending; for
                            // example 0 or 3 goes out as "1,", while 2 goes out as "2,".
                            int index = GetNumericZoneValue(dataRow, aZoneValues, nFieldId, nPriceZone);
                            if (index != 2)
                            {
                                index = 1;
                            }
                            ar.WriteValue(string.Format("{0},", index));
                        }
                        else
                        {
                            base.SerializeEmzValue(ar, dataRow, aZoneValues, nFieldId, nPriceZone);
                        }
                    }
                    else
                    {
                        if (ar.Model == SlpScaleModel.IPEMZ && nFieldId == (int)PLU_FIELDS.USEBYTYPE)
                        {
                            int nValue = 0;
                            // The read side applies the same collapse, so after a round trip any
                            // value but 2 becomes 1.
                            if (ar.ReadNumValue(ref nValue))
                            {
                                if (nValue != 2)
                                {
                                    nValue = 1;
                                }
                                SetZoneValue(dataRow, aZoneValues, nFieldId, nPriceZone, nValue);
                            }
                            else
                            {
                                // On a failed read nValue is stored as ReadNumValue left it,
                                // having started at 0, so unlike the Canada path the zone value is
                                // still overwritten.
                                SetZoneValue(dataRow, aZoneValues, nFieldId, nPriceZone, nValue);
                            }
                        }
                        else
                        {
                            base.SerializeEmzValue(ar, dataRow, aZoneValues, nFieldId, nPriceZone);
                        }
                    }
                }
                else if ((ar.Model == SlpScaleModel.UNI7 && nFieldId == (int)PLU_FIELDS.POSFLAGCD && ar.IsWriting == true))
                {
                    if (ar.IsWriting)
                    {
                        try
                        {
                            string s = string.Format("{0},", GetNumericZoneValue(dataRow, aZoneValues, nFieldId, nPriceZone)); // value of PosFlag
                            if (s == "")
                            {
                                s = "00";
                            }
                            // A length of 2 means a single digit plus the comma, so it is padded
                            // to three characters with a leading zero: 5 becomes "5," and then
                            // "05,". A value such as 12 gives "12," and is sent as is.
                            if (s.Length == 2)
                            {
                                //add 0 for left when s value is 2 digits
                                s = s.PadLeft(3, '0');
                            }
                            ar.WriteValue(s);
                        }
                        catch
                        {
                            // If reading or formatting the value throws, the field is serialized
                            // the standard way instead of being dropped.
                            base.SerializeEmzValue(ar, dataRow, aZoneValues, nFieldId, nPriceZone);
                        }
                    }                    
                }
                else
                {
                    base.SerializeEmzValue(ar, dataRow, aZoneValues, nFieldId, nPriceZone);
                }
            }
        }

        /// <summary>
        /// Version of SerializeEmzValue that does not search for Zone Overwrites as a point saving
        /// This should only be called when not used PriceZones
        /// </summary>
        /// <param name="ar">the Serialize object for scale comms processing</param>
        /// <param name="dataRow">the database Row for this record</param>
        /// <param name="nFieldId">the field number within the Row</param>

        public override void SerializeEmzValue(SlpCommsSerialize ar, DataRow dataRow, int nFieldId)
        {
            // new generation scales
            switch(ar.Model)
            {
                case SlpScaleModel.UNI9:
                case SlpScaleModel.WMAI:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMMICRO:
                    // Newer models omit a skipped field completely, as in the overload above.
                    if (!IsSkipScaleSend(ar, nFieldId))
                    {
                        base.SerializeEmzValue(ar, dataRow, nFieldId);
                    }
                    return;
            }

            // Older models pass a skipped field to SkipEmzValue with a count of 1, matching the
            // price-zone overload.
            if (IsSkipScaleSend(ar, nFieldId))
            {
                SkipEmzValue(ar, 1);
                return;
            }
            base.SerializeEmzValue(ar, dataRow, nFieldId);
            return;
        }
        #endregion
        #region serialization
        /// <summary>
        /// Return a summary of the PLU row for logging
        /// </summary>
        /// <param name="row">The table row to summarise</param>
        public override string GetRowSummary(DataRow row)
        {
            // The unit price is formatted together with UsePrice, so the summary shows the price
            // in the form that UsePrice selects.
            int nUnitPrice = GetNumericValue(row, (int)PLU_FIELDS.UNITPRICE);
            int nUsePrice = GetNumericValue(row, (int)PLU_FIELDS.USEPRICE);
            // The layout comes from the LogPluRecordSummary resource string, which receives the
            // record number, the formatted price and the PLU name as arguments 0, 1 and 2.
            return string.Format(ResourceManage.GetString("LogPluRecordSummary"),
                GetRecordNo(row), SlpUtils.GetFormattedPrice(nUnitPrice, nUsePrice), GetName(row));
        }

        /// <summary>
        /// Allow the PLU table to deal with PLU 
        /// </summary>
        /// <param name="dest">Destination data row</param>
        /// <param name="src">Source data row, from which values will be get can be null under some circumstances</param>
        /// <param name="nOldVersion">Version from which we going</param>
        /// <param name="nCount">The row of the PLU</param>

        public override void ConvertRowVersion(DataRow dest, DataRow src, int nOldVersion, long nCount)
        {
            // The version checks are independent and run in sequence, so one old row can receive
            // several of them: a row from version 350, for example, gets WeightUnit reset, column
            // 183 set to "0", and then the PRINTFLAG check below.
            if (nOldVersion < 404) //V40.40
            {
                SetValue(dest, (int)PLU_FIELDS.WEIGHTUNIT, 0);
            }
            // Versions 425 and 426 copy the third PLU number by position: the value is taken only
            // when source column 149 is named "3rdPluNo", and written to the renamed ThirdPluNo
            // column. For 425 the column count is checked first.
            if ((nOldVersion == 425)
                && (src.Table.Columns.Count > 149) && (src.Table.Columns[149].ColumnName == "3rdPluNo"))
            {
                dest["ThirdPluNo"] = src["3rdPluNo"];
            }
            if ((nOldVersion == 426)
                && (src.Table.Columns[149].ColumnName == "3rdPluNo"))
            {
                dest["ThirdPluNo"] = src["3rdPluNo"];
            }

            if (nOldVersion < 458)
            {
                // Column 183 is addressed by position, not by name, so this default lands on
                // whatever column sits at that index in the destination table.
                dest[183] = "0";        // default value.
            }

            // Rows from version 400 onward stop here; the PRINTFLAG handling that follows applies
            // only to older rows.
            if (nOldVersion >= 400)
            {
                return;
            }
            string sFieldId = "PRINTFLAG";
            int nIdx = src.Table.Columns.IndexOf(sFieldId);
            // A source table without a PRINTFLAG column leaves the destination value as it is.
            if (nIdx < 0)
            {
                return;
            }
            int nValue = Convert.ToInt32(src[nIdx]);
            // Only 1 and 2 are carried over; any other stored value, for example 0 or 3, is
            // replaced by the default that the setup defines for the PrintFlag field. For 1 or 2
            // nothing is written here, so dest keeps whatever value it already holds.
            if ((nValue != 1) && (nValue != 2))
            {
                long nDefaultValue = theApp.theSetup.m_aPluFields.GetSlpField((int)PLU_FIELDS.PRINTFLAG).m_nDefaultValue;
                dest[sFieldId] = nDefaultValue;
            }
        
        }
        #endregion
        #region Table Fix Ups

        /// <summary>
        /// Callback to handle PLU customer versions. i.E. change the behaviaour of the
        /// table loading based on the connected scale.
        /// </summary>
        /// <param name="dataTable">The table being loaded</param>
        /// <returns>if reconciliation is called for </returns>
        public override bool OnLoad(DataTable dataTable)
        {
            bool bReconcile = false;
            try
            {
                if (dataTable.Rows == null)
                {
                    return false;
                }
                // CheckEmzFields is still called for every row, even though its result is thrown
                // away just below.
                foreach (DataRow row in dataTable.Rows)
                {
                    if (CheckEmzFields(row))
                    {
                        bReconcile = true;
                    }
                }
				#region No need to reconcile
                // Resetting the flag after the loop means OnLoad returns false in every path,
                // whether or not any row check returned true.
                bReconcile = false;
				#endregion
            }
            catch (Exception ex)
            {
                // Any exception during the row checks is logged and load carries on with no
                // reconciliation.
                theApp.m_EventLog.LogException(ex);
                bReconcile = false;
            }
            return bReconcile;
        }

        /// <summary>
        /// Set the Control Flag 
        /// </summary>
        /// <param name="nControlFlag"></param>
        /// <param name="nIdx"></param>
        /// <param name="bValue"></param>
        /// <returns></returns>
        public static int ChangeControlFlag(int nControlFlag, PluCtrlFlagIdx nIdx, bool bValue)
        {
            // The flag is passed by value, so nothing is changed in place: the caller receives the
            // updated flag from SlpUtils.SetBit, with position (int)nIdx set according to bValue,
            // and must store that result itself.
            return SlpUtils.SetBit(nControlFlag, (int)nIdx, bValue);
        }

        #endregion
    }

}
