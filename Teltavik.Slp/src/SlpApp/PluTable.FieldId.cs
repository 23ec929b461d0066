namespace Teltavik.Slp.SlpApp
{
    public partial class PluTable
    {
        /// <summary>
        /// Other names of the PLU field ids (PLU_FIELDS) used by the scale serializers of PluTable.
        /// The child tables (price master, delivery truck) share the same ids. The date and time
        /// names follow the fields the Get...DateFlags methods read (4, 5, 8, 18, 44, 56); the
        /// price master names follow the WPL5000 price record, which has the same layout; the
        /// AC3000 names follow the fields the MSCU record sends in the same form.
        /// </summary>
        public static class FieldId
        {
            /// <summary>
            /// Id of record slots the PLUS table has no column for: a table has no field with this
            /// id, so reading drops the value and writing sends 0.
            /// </summary>
            public const int NoColumn = -1;

            // date and time flags
            public const int pack_date_flag = (int)PLU_FIELDS.DATEFLG;
            public const int pack_time_flag = (int)PLU_FIELDS.TFLAG;
            public const int useby_time_flag = (int)PLU_FIELDS.EXPTIMEFLAG;
            public const int expiry_time_flag = (int)PLU_FIELDS.BESTBEFORETIMEFLAG;
            public const int useby_time_prior_flag = (int)PLU_FIELDS.DATECALCULATION;
            public const int best_before_flag = (int)PLU_FIELDS.BESTBEFOREFLAG;
            public const int shelf_life = (int)PLU_FIELDS.SHELFLIFE;
            public const int shelf_life_ex = (int)PLU_FIELDS.SHELFLIFE;
            public const int best_before = (int)PLU_FIELDS.BESTBEFORE;
            public const int best_before_ex = (int)PLU_FIELDS.BESTBEFORE;

            // price master record
            public const int price_attribute = (int)PLU_FIELDS.SALEMODE;
            public const int tare = (int)PLU_FIELDS.UNITPRICE;
            public const int label_tare_attribute = (int)PLU_FIELDS.MKDFLAG;
            public const int label_tare = (int)PLU_FIELDS.MKDPRICE;
            public const int over_price = (int)PLU_FIELDS.PACKQUANT;
            public const int disc_balance = (int)PLU_FIELDS.UNIT;
            public const int price_per_kg = (int)PLU_FIELDS.FIXWGHT;
            public const int price_calc = (int)PLU_FIELDS.UPPERLIMIT;
            public const int price_conv = (int)PLU_FIELDS.LOWERLIMIT;
            public const int unit_price_unit = (int)PLU_FIELDS.TARE;
            public const int package_form = (int)PLU_FIELDS.POSCODE;
            public const int packing_material = (int)PLU_FIELDS.COMMENT;
            public const int treatment = (int)PLU_FIELDS.LOGO1;
            public const int distribution = (int)PLU_FIELDS.LOGO2;
            public const int ageing = (int)PLU_FIELDS.TRAYNO;
            public const int over_price_ex = NoColumn;
            public const int unit_price_unit2 = NoColumn;
            public const int unit_quantity_unit = NoColumn;
            public const int unit_quantity_unit2 = NoColumn;
            public const int unit_quantity = NoColumn;
            public const int pack_Kind_name = NoColumn;
            public const int print_use_by = NoColumn;
            public const int origin_flag = NoColumn;
            public const int keep_date_flag = NoColumn;
            public const int michiyuki_flag = NoColumn;
            public const int use_code = NoColumn;
            public const int plant_flag = NoColumn;

            // AC3000 record
            public const int PLU = (int)PLU_FIELDS.PLUNO;
            public const int UNIT_PRICE = (int)PLU_FIELDS.USEPRICE;
            public const int SELL_PRICE = (int)PLU_FIELDS.UNITPRICE;
            public const int UNIT_WEIGHT = (int)PLU_FIELDS.FIXWGHT;
            public const int SHELFLIFE_DAYS = NoColumn;
            public const int BEST_BEFORE = NoColumn;
            public const int PACKED_ON = NoColumn;
            public const int USE_BY = NoColumn;
            public const int TARE = (int)PLU_FIELDS.TARE;
            public const int PLU_SHELFLIFE = (int)PLU_FIELDS.SHELFLIFE;
            public const int NEG_ID = NoColumn;
            public const int ORIG_CODE = (int)PLU_FIELDS.ORIGIN;
            public const int BARCODE_SYMBOL = (int)PLU_FIELDS.BCODENUM;
            public const int EXTRA_BARCODE = NoColumn;
            public const int KEY_PRIORITY = NoColumn;
            public const int NUTRITION_ID = (int)PLU_FIELDS.NUTRITION;
            public const int SHORT_DESC = (int)PLU_FIELDS.POSCODE;
            public const int PRINT_MSG = (int)PLU_FIELDS.POPMSG;
            public const int TARE_ID = NoColumn;
            public const int USER_DATA_ID = NoColumn;
            public const int FRESH_ID = (int)PLU_FIELDS.OPENPRICE;
            public const int SEASONING_ID = NoColumn;
            public const int LANG_ID = NoColumn;
            public const int CONSIST_ID = NoColumn;
            public const int AIP_ID = NoColumn;
            public const int NET_WEIGHT_DESC_ID = NoColumn;
            public const int WEIGHT_UNIT_ID = (int)PLU_FIELDS.WEIGHTUNIT;
            public const int TARE_UNIT_ID = NoColumn;
            public const int ALT1_TARE_ID = (int)PLU_FIELDS.SECONDTARE;
            public const int DESCRIPTION = (int)PLU_FIELDS.DESCRIPTION;
        }

        /// <summary>
        /// Stored values of the PLU date, time and price master fields named in FieldId. The
        /// numbers are the raw field values the Get...DateFlags methods read back, so that each
        /// Set...DateFlags method stores what its Get method turns into the same scale flags.
        /// </summary>
        public static class FieldValue
        {
            /// <summary>pack time flag: 0 none, 1 price line, 2 name line, 3 date line</summary>
            public enum PACK_TIME_FLAG : int
            {
                NONE = 0,
                INPUT = 1,
                PC_INPUT = 2,
                CURRENT = 3,
            }
            /// <summary>use-by time flag as the SR scales read it</summary>
            public enum USEBY_TIME_FLAG : int
            {
                NONE = 0,
                NO_ENTRY = 1,
                HOUR_MINUTE = 2,
                PC_INPUT = 3,
            }
            /// <summary>use-by time flag as the WM4000 and EMZ scales read it</summary>
            public enum ITEM_USEBY_TIME_FLAG : int
            {
                NONE = 0,
                NO_ENTRY = 1,
                PC_INPUT = 2,
                HOUR_MINUTE = 3,
            }
            /// <summary>best-before time flag of the WPL5000</summary>
            public enum EXPIRY_TIME_FLAG : int
            {
                NONE = 0,
                NO_ENTRY = 1,
                HOUR_MINUTE = 3,
            }
            public enum USEBY_TIME_PRIOR_FLAG : int
            {
                DATE = 0,
                USEBY_TIME = 1,
            }
            /// <summary>date flag: which of pack date and shelf life are printed</summary>
            public enum PACK_DATE_FLAG : int
            {
                NONE = 0,
                PACK_DATE = 2,
                SHELF_LIFE = 3,
                BOTH = 4,
            }
            /// <summary>best-before flag of the WPL5000: 0/1/2 from the scale are stored as
            /// NONE/USE_BY/SELL_BY without swapping (SetWPL5000DateFlags)</summary>
            public enum BEST_BEFORE_FLAG : int
            {
                NONE = 0,
                USE_BY = 1,
                SELL_BY = 2,
            }
            /// <summary>price attribute: none and no entry carry the tare in the first slot</summary>
            public enum PRICE_ATTRIBUTE : int
            {
                NONE = 0,
                NO_ENTRY = 1,
            }
            public enum LABEL_TARE_ATTRIBUTE : int
            {
                NONE = 0,
            }
            public enum ORIGIN_FLAG : int
            {
                NONE = 0,
            }
            public enum KEEP_DATE_FLAG : int
            {
                NONE = 0,
            }
            public enum USE_CODE : int
            {
                NONE = 0,
            }
        }

        /// <summary>
        /// Other names of the PLU field ids (PLU_FIELDS) used by the description, nutrition and
        /// export methods of PluTable.
        /// </summary>
        public enum PluFieldId : int
        {
            PluNo = PLU_FIELDS.PLUNO,
            RecNo = PLU_FIELDS.PLUNO,
            WeighFlag = PLU_FIELDS.USEPRICE,
            SellTypeId = PLU_FIELDS.SALEMODE,
            FixTare = PLU_FIELDS.TARE,
            FixPrice = PLU_FIELDS.FIXPRICE,
            BarCode = PLU_FIELDS.ITEM,
            CtrlFlags = PLU_FIELDS.CTRLFLAG,
            Department = PLU_FIELDS.DEPT,
            ScaleDepartment = PLU_FIELDS.DEPT,
            Group = PLU_FIELDS.GROUP,
            Class = PLU_FIELDS.GROUP,
            UseByLibNo = PLU_FIELDS.EXTRAMSG1,
            ReplaceByLibNo = PLU_FIELDS.EXTRAMSG2,
            NutrTable = PLU_FIELDS.NUTRITION_FLAG,
            NzNutriOverrideId = PLU_FIELDS.NUTRITION,
            CountryId = PLU_FIELDS.ORIGIN,
            Name1 = PLU_FIELDS.DESCRIPTION,
            Graphic = PLU_FIELDS.IMAGE_NO,
            EanLanguageStr = PLU_FIELDS.DESCRIPTIONLOCALENO1,
            IdEnqLanguageStr = PLU_FIELDS.DESCRIPTIONLOCALENO2,
            NutrLanguageStr = PLU_FIELDS.DESCRIPTIONLOCALENO3,
            AllergenLanguageStr = PLU_FIELDS.DESCRIPTIONLOCALENO4,
            PreLanguageStr = PLU_FIELDS.DESCRIPTIONLOCALENO5,
            KeyCode = PLU_FIELDS.PRESETGROUP,
            LockFlag = PLU_FIELDS.LOCKFLAG,
            NutritionText = PLU_FIELDS.CUSTOMTEXT,
        }

        /// <summary>
        /// Clock source of the pack time: PLU is the time kept in the PLU (GetSrDateFlags gives it
        /// for the name-line time).
        /// </summary>
        public enum TIME_SOURCE_FLAG : int
        {
            PLU = 2,
        }

        /// <summary>
        /// Source of the use-by time: EXPIRY_TIME is the time kept in the PLU (GetSrDateFlags gives
        /// it for the date-line time).
        /// </summary>
        public enum LAST_DATE_FLAG : int
        {
            EXPIRY_TIME = 2,
        }

        /// <summary>
        /// Pack date source a UNI scale sends beside the date flags: GetUni7DateFlag sends 0 for a
        /// date that is not printed (Type_A) and 1, its default, for the date of the PLU table.
        /// </summary>
        public enum UniPluDateSourceFlag : int
        {
            Type_A = 0,
            PLU_Table = 1,
        }

        /// <summary>
        /// Open price flag of the SR2000 family; GetUni7DateFlag sends 0 for every stored value
        /// but 1.
        /// </summary>
        public enum Sr2000PluRemarkFlag : int
        {
            CanNotEntryOpenFixed = 0,
        }

        /// <summary>
        /// Forced tare flag as a scale sends it (GetUni7DateFlag: 1 uses the PLU tare, 2 ignores
        /// it).
        /// </summary>
        public enum SlpPluTareFlag : int
        {
            UsePluData = 1,
            Ignore = 2,
        }

        /// <summary>
        /// Second label flag: a stored 0 (never edited) goes to the scale as 2, so 2 from the scale
        /// is stored as 0 again.
        /// </summary>
        public enum SlpPluSecondPrintFlag : int
        {
            NeverPrint = 0,
            Print = 1,
            AlwaysPrint = 2,
        }

        public enum SlpCommonOnOffFlag : int
        {
            Off = 0,
            On = 1,
        }

        /// <summary>
        /// Nutrition control flag of a PLU (field PluFieldId.NutrTable): Free links the nutrition
        /// data by the override id or, without one, by the PLU number.
        /// </summary>
        public enum NutritionCtrlFlag : int
        {
            Free = 0,
        }

        /// <summary>
        /// Limits of PLU values where no field setup gives one: LongName is the longest
        /// description, PluNo the digits of a PLU number, Nutrition and NutritionText the highest
        /// link numbers.
        /// </summary>
        public enum PluFieldWidth : int
        {
            PluNo = 6,
            LongName = nMaxDescLengthAc4000,
            Nutrition = 999999,
            NutritionText = 999999,
        }
    }
}
