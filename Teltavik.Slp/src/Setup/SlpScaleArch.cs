/*
 * Gives names to the numbers the setup layer passes around: table ids for scale data and
 * production totals, scale models, command states and results, error codes, scale operations and
 * database modes. It also declares the interface a setup item uses to serialize itself into an
 * archive. Most enums count implicitly from a fixed start, with an _End member one past the last
 * regular entry. Members declared after that marker are either aliases that reuse an existing
 * value or extra names that keep counting past it, so a range check against the marker leaves them
 * out. Because implicit values follow declaration order, adding or removing a member renumbers
 * everything after it, up to the next explicit value.
 */
using SlpSA = System.IO;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.Setup
{
    #region enum SlpDataTableId
    /// <summary>
    /// Message tables run 1 to 29, with MsgTables_End at 30 as their bound; main tables start again
    /// at 101 and end at SlpDataTable_End (177); child tables start at 501 and end at 544.
    /// </summary>
    public enum SlpDataTableId
    {
        /// <summary>
        /// none is 0, so a zeroed or default id names no table; PLU follows at 1, ExtraMsg1 to
        /// ExtraMsg3 at 2 to 4, Coupon at 5 and Comment at 6.
        /// </summary>
        none= 0,
        PLU,
        ExtraMsg1,
        ExtraMsg2,
        ExtraMsg3,
        Coupon,
        Comment,
        /// <summary>
        /// FreeMsg1 through FreeMsg15 take 7 to 21 in a row, so FreeMsgN has the value N plus 6.
        /// </summary>
        FreeMsg1,
        FreeMsg2,
        FreeMsg3,
        FreeMsg4,
        FreeMsg5,
        FreeMsg6,
        FreeMsg7,
        FreeMsg8,
        FreeMsg9,
        FreeMsg10,
        FreeMsg11,
        FreeMsg12,
        FreeMsg13,
        FreeMsg14,
        FreeMsg15,
        /// <summary>
        /// Ingredients is 22, right after FreeMsg15 at 21; the SCALE_INGR alias further down shares
        /// this value.
        /// </summary>
        Ingredients,
        /// <summary>
        /// Each entry without an explicit value is one more than the one before, so inserting a
        /// member here renumbers every later message table.
        /// </summary>
        FreeMsgName,        // 23
        /// <summary>
        /// StoreTemp is 24, then StoreInstruct 25, PopMsg 26, Origin 27, DeptName 28 and GroupName
        /// 29, the last message table below the bound.
        /// </summary>
        StoreTemp,
        StoreInstruct,
        PopMsg,
        Origin,
        DeptName,
        GroupName,
        /// <summary>
        /// DeptGroupSr2000 below is an alias with this same value 30, so turning 30 back into a
        /// name with Enum.ToString may give either name, since .NET picks no fixed one among equal
        /// values.
        /// </summary>
        MsgTables_End,      // 30
        /// <summary>
        /// Restarting at 101 leaves a gap after MsgTables_End, so a range check against
        /// MsgTables_End never takes in these tables.
        /// </summary>
        StoreSettings= 101,         
        /// <summary>
        /// MemoPresets is 102, counting on from StoreSettings; LabelFormat comes out at 116 and
        /// Logos at 118, values that the Labels, slpTableFormat and slpTableLogo aliases below
        /// reuse.
        /// </summary>
        MemoPresets,
        IndexPresets,
        Keyboard,
        Nutrition,
        Operators,
        Campaigns,
        ScrollMsg,
        Tray,
        PriceChanges,
        LabelBatch,
        Promotion,
        SrPresets,
        SrKeyImage,
        ConfigDataSet,
        LabelFormat,
        ScaleConfig,
        Logos,
        FieldTitles,
        BkgImage,
        CategoryPresets,
        Uni7Presets,
        Uni7KeyImage,
        UnitType,
        Uni7SelfPresets,
        MenuProtect,        // 126
        CassetteSettings,   // 127
        LabelSpecificationSettings,// 128
        Currency,
        Scheme,
        Gen,
        Lookup,             // 132
        LookupData,         // 133
        CookingTime,        // 134
        Traceability,
        MinceTraceabilityData,
        /// <summary>
        /// TransactionData is 137; the TRANSACTIONDATA alias below points at SalesTransactionData,
        /// 138, not at this member, despite the matching name.
        /// </summary>
        TransactionData,
        SalesTransactionData,               //  138
        CouponPrice,                        //  139
        SystemMasterOne,                    //  140
        SystemMasterTwo,                    //  141
        PrintPosition,                      //  142
        Tax,                                //  143
        ReceiptDescription,                 //  144 
        WMNANOTray,                         //  145  WM-NANO
        WMAITray,                           //  146  WM-AI
        Scheduler,                          //  147
        /// <summary>
        /// Net4Image has no trailing number but is 148, between Scheduler at 147 and
        /// WMAIMemoPresets at 149.
        /// </summary>
        Net4Image,
        WMAIMemoPresets,                    //  149
        Net4Presets,                        //  150
        Net4PresetKeyConfig,                //  151
        Uni3Presets,                        //  152
        Uni3SelfPresets,                    //  153
        IzItem,                             //  154
        IzBlend,                            //  155
        IzManufacturer,                     //  156
        IzFreeMsg1,                         //  157
        IzFreeMsg2,                         //  158
        IzFreeMsg3,                         //  159
        IzFreeMsg4,                         //  160
        IzFreeMsg5,                         //  161
        IzTare,                             //  162
        IzOperator,                         //  163
        IzInstruction,                      //  164
        ScaleConfigAdjust,                  //  165
        RankMaster,                         //  166
        Allergen,                           //  167
        AllergenItems,                      //  168
        CustomText,                         //  169
        Customer,                           //  170
        NutritionUSA,                       //  171
        CustomBarcode,                      //  172
        ExchangeRate,                       //  173
        Uni8Image,                          //  174
        Uni10Image,                         //  175
        WMMICROTray,                        //  176
        /// <summary>
        /// Counting on from StoreSettings at 101 gives 177 here; new main tables must go just above
        /// this marker to stay below it and keep the trailing numbers in the comments true.
        /// </summary>
        SlpDataTable_End,                   //  177
        /// <summary>
        /// Child tables start at 501, which leaves room for main tables to grow past 177 without
        /// overlapping them.
        /// </summary>
        PriceMaster2                       = 501,
        /// <summary>
        /// PriceMaster3 to PriceMaster5 follow at 502 to 504; this range has no PriceMaster1, its
        /// numbering begins with PriceMaster2.
        /// </summary>
        PriceMaster3,
        PriceMaster4,
        PriceMaster5, // 504
        /// <summary>
        /// PriceZone is 505, KeyboardKeys 506, CampaignPlus 507 and IndexPresetKeys 508, which
        /// brings PriceChangePlus to the 509 in its comment.
        /// </summary>
        PriceZone,
        KeyboardKeys,
        CampaignPlus,
        IndexPresetKeys,
        PriceChangePlus,    //509
        SrPresetKeys,
        CategoryPresetKeys,
        Uni7PresetKeys,
        Uni7SelfServicePresetKeys,
        SchemeText,     // 514
        /// <summary>
        /// TraceabilityData is 515 and Cassette 516, so this child table and the main table
        /// Traceability at 135 are distinct ids.
        /// </summary>
        TraceabilityData,
        Cassette,
        /// <summary>
        /// LabelSpecifications is 517, so WplPriceMaster2 begins the run of fourteen Wpl price
        /// masters at 518.
        /// </summary>
        LabelSpecifications,  
        WplPriceMaster2,            //  518
        WplPriceMaster3,            //  519
        WplPriceMaster4,            //  520
        WplPriceMaster5,            //  521
        WplPriceMaster6,            //  522
        WplPriceMaster7,            //  523
        WplPriceMaster8,            //  524
        WplPriceMaster9,            //  525
        WplPriceMaster10,           //  526
        WplPriceMaster11,           //  527
        WplPriceMaster12,           //  528
        WplPriceMaster13,           //  529
        WplPriceMaster14,           //  530
        WplPriceMaster15,           //  531
        DeliveryTruck2,             //   532
        DeliveryTruck3,             //   533
        DeliveryTruck4,             //   534
        Net4PresetKeys,             //   535
        Uni3PresetKeys,             //   536
        Uni3SelfServicePresetKeys,  //   537
        IzBlendData,                //   538
        IzInstructionData,          //   539
        IzInstructionTranData,      //   540
        Net4PresetDefLayout,        //   541
        Net4DefLayoutAssign,        //   542
        CustomerItems,              //   543
        /// <summary>
        /// This bound is set explicitly, so the implicit numbering before it has to reach 543 on
        /// its own; a member added or removed above shifts the others but leaves this value at 544.
        /// </summary>
        SlpChildTable_End          = 544,
        // Other names in use: an alias joins a name to its table; the rest are tables this build keeps no data for, numbered past the child tables
        Plu = PLU,
        Operator = Operators,
        /// <summary>
        /// This alias is 30, the message-table bound itself, not a table inside the 1 to 29 range.
        /// </summary>
        DeptGroupSr2000 = MsgTables_End,
        TRANSACTIONDATA = SalesTransactionData,
        ConfigDatasets = ConfigDataSet,
        Labels = LabelFormat,
        SCALE_INGR = Ingredients,
        SCALE_NUTR = Nutrition,
        slpTableFormat = LabelFormat,
        slpTableLogo = Logos,
        /// <summary>
        /// The three slpTableMaster aliases are not in numeric order: slpTableMaster is IzItem at
        /// 154, slpTableMaster2 is IzManufacturer at 156 and slpTableMaster3 is IzBlend at 155.
        /// </summary>
        slpTableMaster = IzItem,
        slpTableMaster2 = IzManufacturer,
        slpTableMaster3 = IzBlend,
        slpTableTare = IzTare,
        slpTableOperator = IzOperator,
        slpTableUserDefined1 = IzFreeMsg1,
        slpTableUserDefined2 = IzFreeMsg2,
        slpTableUserDefined3 = IzFreeMsg3,
        slpTableUserDefined4 = IzFreeMsg4,
        slpTableUserDefined5 = IzFreeMsg5,
        slpTableIzInstructions = IzInstruction,
        /// <summary>
        /// The explicit 545, one past SlpChildTable_End at 544, restarts implicit numbering after
        /// the aliases; without it this member would count on from slpTableIzInstructions at 164
        /// and land on 165, which is already ScaleConfigAdjust.
        /// </summary>
        slpTableCounterPDR = 545,
        slpTableDatetime,
        slpTableTransactionProdImport,
        /// <summary>
        /// Counting on from 545, slpTableDatetime is 546, slpTableTransactionProdImport 547 and
        /// TransHeader 548.
        /// </summary>
        TransHeader,
        TransData_Month,
        TransData_Day,
        ConfigData_MonthConfigData,
        ConfigData_ConfigData,
        ConfigData,
        Item,
        Group,
        FGroup,
        SCALE_LABEL_LIB,
        BaseData_Uni7Preset,
        BaseData_preset2,
        BaseData_Uni7CategoriesPreset,
        BaseData_preset,
        BaseData_msg,
        BaseData_preset3,
        BaseData_Category,
        BaseData_ProductDataMessages,
        BaseData_Scroll,
        BaseData_ExceptionSampleWeights,
        BaseData_LabelTemplate,
        BaseData_Label1Name,
        BaseData_Label2Name,
        BaseData_NutritionTemplate,
        BaseData_NutritionMessage,
        BaseData_PLUMaster,
        BaseData_NetworkConfiguration,
        BaseData_GS1ABarCodeDictionary,
        BaseData_OSplus,
        BaseData_RandomMessage,
        BaseData_SR2000PlatformMessage,
        ProductDataIngredientCodeHeaders,
        ProductDataMessageCodeHeaders,
        ProductDataMessageCodeTexts,
        ProductDataAdditiveCodeHeaders,
        CustomerWeighingData,
        /// <summary>
        /// slpPluData comes out at 584, counting one per member from slpTableCounterPDR at 545.
        /// </summary>
        slpPluData,
        slpPluTexts,
        slpPluPromoText,
        slpGraphicsData,
        slpPluNutriInfo,
        slpPluANameData,
        slpPluConsumerData,
        slpPluOriginData,
        slpPluParametricNutriInfo,
        slpPluLabelParameterData,
        slpPluPciFlag1Data,
        slpUDCharData,
        slpPluIzPackIndicator,
        slpPluIzLastSellIndicator,
        slpPluIzMeatWinCostData,
        slpPluIzWeightCheckData,
        slpPluIzTolerAdjustData,
        slpPluIzIngredientsData,
        slpPluIzPackingDateData,
        slpPluIzBlIndicatorData,
        slpPluIzBlTextData,
        slpPluIzSelfLifeData,
        slpPluIzLicNoData,
        slpPluIzExLicNoData,
        slpPluIzPriceSignFormatNoData,
        slpPluIzBlockNumberData,
        slpDepartment,
        slpPluIzCommonNoData,
        slpPluBlockOffData,
        slpGraphicsGroup,
        slpPluPieceWtData,
        /// <summary>
        /// slpGraphicsPageIndex is 615; the group comment after it is not a member, so
        /// DB_METEISETTING continues at 616.
        /// </summary>
        slpGraphicsPageIndex,
        // Named by Teltavik.Slp.SlpAdvanceTools (010)
        DB_METEISETTING,
        DB_MISCSCALECFGDATA,
        DB_PRINTERCONTROLSETTING,
        DB_WEIGHTSETTING,
        MM040_SCALE_USER_REPORT,
        MM599_SYSCODE_FAMILY,
        SLPDATA_CONFIGFILE,
        SLPDATA_SCALESETUP,
        SLP_LABELINFO,
        SLP_TBLID_LGI,
        ST_SCALE_DETAIL,
        SUP_MENU_MENU_TXT,
        ScaleConfigData2,
        ScaleConfigUni7,
        SetupLabel,
        TABLE_SSET_2,
        slpScaleCfgNet4_TmpTable,
        slpScaleNet4Config_Table,
        // Named by Teltavik.Slp.AppLogic (001)
        BMS,
        COOL,
        DATAID_AUX_MESSAGE,
        DEALAUPROPERTIESTABLE,
        DEFINE,
        DESCTEXT,
        DTI_MESSAGE,
        DT_MSG,
        EXTRA_MESSAGE4,
        FOOD,
        GENERICOUTPUTTABLE,
        ID_TABLE_EXFLASH,
        IZAREAFUNCTIONTABLE,
        IZDATEOFCHANGETABLE,
        IZGENERICCUSTOMERTABLE,
        IZPLUNUTRITMANLINESPROPERTIESTABLE,
        IZPLUNUTRITMANPROPERTIESTABLE,
        IZSCHEMETABLE,
        IZTDMESSTABLE,
        ItemMaster,
        IzPlu,
        IzPluPrice,
        IzTransaction,
        KDBUNI2OMPROPERTIESTABLE,
        KDBUNI2TOPPROPERTIESTABLE,
        LABEL,
        MESSAGE_RECORDS,
        MacroStartTimeTable,
        Message,
        Nutr_Ingred,
        PRINTWAITLIST,
        PRINTWAITLISTPLUS,
        ProdPriceMarkdown,
        SCMMESSAGETYPE1,
        SCMMESSAGETYPE2,
        SENDADPROPERTIESTABLE,
        SLP_COMMAND_TAG,
        SLP_DBT_MESSAGE,
        SLP_DBT_MSG_TEXT,
        SLP_DT_BITMAP,
        SLP_DT_PRESET_KEYBOARD_SETUP,
        SLP_DT_PRESET_KEYDATA,
        SLP_DT_PRESET_KEYLAYOUTKEY,
        SLP_DT_PRESET_KEYLAYOUTNO,
        SLP_ITEM,
        SLP_ITM_PLUORDER,
        SLP_IZ_BLEND,
        SLP_IZ_BLEND_ING_REL,
        SLP_IZ_PROD,
        SLP_IZ_UNIT,
        SLP_IZ_UNIT_ING_REL,
        SLP_MQ_DATAMSG1,
        SLP_PRICE,
        SLP_PRICE_PLAN_ITEM_REL,
        SLP_SHELFTAG_LOT,
        SLP_TABLEID_GENEARL,
        SLP_TABLE_BATCH,
        SLP_TABLE_NET4_PRESET_KYBD,
        SLP_TABLE_SCALE_PRICE,
        SLP_TBLID_ITEMCODE_EXTENSIONS,
        SLP_TBLID_ITEMS,
        SLP_TBLID_SCALE_LINKS,
        SLP_TEXT1,
        SLP_YIELD_LOT,
        SP_RESOURCE,
        SlpDiscountCodeTable,
        SlpLegend,
        SlpLogTable,
        T0608_PrcZneEmzPlu1,
        T17704_PrcMstPrcChgEMZ,
        T17710_LabPrcChgEMZ,
        T30157_PrcZneHotKey,
        TARE,
        TBL_EMZPRICE1,
        TBL_EMZPRICE2,
        TBL_EMZPRICE3,
        TBL_EMZPRICE4,
        TBL_MSG,
        TBL_PLU_QTYPRICE3,
        TableError,
        WINE_LINK_TABLE,
        desc,
        eIzKanjiTranTable,
        eMessageTable,
        ePluMessageTable,
        eUser3TranTable,
        extra_msgs,
        illum,
        prnet4_data,
        prnet4_plu,
        prnet4_wlu,
        /// <summary>
        /// prnet4_ylu is the last member, so a name added after it would take 726.
        /// </summary>
        prnet4_ylu,
    };
    #endregion

    #region enum SlpProdTableId
    /// <summary>
    /// Entries with implicit values run 1 to 16; IzTransaction jumps to 200, which puts
    /// SlpProdTable_End at 201.
    /// </summary>
    public enum SlpProdTableId
    {
        /// <summary>
        /// Values here overlap data table ids, with PluProd at 1 like PLU, but the two are separate
        /// enum types, so mixing them needs a cast.
        /// </summary>
        none= 0,
        PluProd,
        HourlyProd,
        OperatorProd,
        BatchProd,
        TraceabilityProd,
        TransactionProd,
        MarkdownPlu,
        ReturnedPlu,
        DepositReturned,
        VAT,
        PaidInOut,
        /// <summary>
        /// CouponPrice is 12 here, while SlpDataTableId.CouponPrice is 139; the shared name does
        /// not mean a shared number.
        /// </summary>
        CouponPrice,
        MinusPlu,
        OperatorVoid,
        PluVoid,
        /// <summary>
        /// DrawerReport at 16 is the last implicit value before the jump to 200.
        /// </summary>
        DrawerReport,
        /// <summary>
        /// The jump leaves 17 to 199 unused, so a check for values below IzTransaction covers
        /// PluProd to DrawerReport.
        /// </summary>
        IzTransaction   = 200,
        /// <summary>
        /// SlpProdTable_End counts on to 201; CatCut, declared after it, takes 202 and falls
        /// outside that bound.
        /// </summary>
        SlpProdTable_End,
        // Named by Teltavik.Slp.AppLogic (001)
        CatCut,
    };
    #endregion

    #region enum SlpScaleModel
    /// <summary>
    /// There is no explicit value, so models count from 0 and AC4000 is 0; reordering changes every
    /// stored model number.
    /// </summary>
    public enum SlpScaleModel
    {
        /// <summary>
        /// AC4000 is 0, so a zeroed model field reads as AC4000 rather than as no model; NoModel is
        /// a separate value further down.
        /// </summary>
        AC4000,
        IPEMZ,
        AstraXT,
        AC4000XT,
        AC3000,
        MSCU4,
        SR2000,
        BC4000,
        /// <summary>
        /// FileBasedScale is 8, between BC4000 at 7 and UNI7 at 9.
        /// </summary>
        FileBasedScale,
        UNI7,
        WPL5000,
        WMAI,
        UNI9,
        IZ7000,
        UNI8,
        UNI10,
        WMMICRO,
        /// <summary>
        /// WMMICRO at 16 puts SlpScaleModel_End at 17.
        /// </summary>
        SlpScaleModel_End,
        // Models named by other files, past SlpScaleModel_End (no column in the comms matrix)
        NoModel = SlpScaleModel_End + 1,
        slpScaleAuto,
        AC306,
        AC306DZ,
        BC30,
        BP30PRO,
        UNI9LAEB,
        CTSR2000,
        DX,
        DX_G,
        DX_L,
        HEWIE,
        PIXIE,
        E3000,
        JAUNI8,
        JAUNI9,
        SmartWeigh,
        UltraXt,
        SpectrumNet4,
        SpectrumNet4x,
        SpectrumIQNet4x,
        SpectrumPlus,
        SpectrumPlusVeg,
        WMMINIPRO,
        WMRAPTOR,
        YAMATO_MODEL_1,
        YAMATO_MODEL_2,
        YAMATO_MODEL_3,
        YAMATO_MODEL_4,
        /// <summary>
        /// YAMATO_MODEL_5 ends this run at 47.
        /// </summary>
        YAMATO_MODEL_5,
        // Named by Teltavik.Slp.SlpAdvanceTools (010)
        AC1000,
        AC1000XT,
        AC3030s,
        BEL_150_LHD,
        BEL_150_LHD_ULW,
        CL7200,
        CL_3000J,
        CL_5000J,
        COMS,
        DP1,
        DSI,
        DSM,
        DSW,
        EC4MCPT,
        EMZ,
        EmzScale,
        Excelink,
        FTP,
        FZ_1,
        FZ_2,
        GSU,
        HS9700,
        HS9700_,
        HS9700_LS,
        IL2000CA,
        IL_2000SA_A,
        IL_2000SA_D,
        IM_PL,
        JEL,
        M,
        MICRO2,
        MODEL_8BE4MZ,
        MODEL_DACS,
        MODEL_IP2000,
        MODEL_ISHIDASTORESERVER,
        MODEL_TITAN,
        MODEL_TS_11,
        MODEL_TS_14,
        MODEL_TS_15,
        MODEL_TS_16,
        MODEL_UNDEF,
        MODEL_UNI,
        MODEL_UNI_CP,
        MODEL_UNI_PRIME,
        MODEL_VARITYGX560CH,
        MODEL_VARITYGX560ME,
        MODEL_VARITYGX560MG,
        MODEL_VARITYGXST,
        MODEL_WC5,
        MODEL_WC6,
        MONO,
        NANOAI,
        NCJ_AEMZ_300,
        NCJ_AEZ_400MP,
        NCJ_HEMZ_300MP,
        NCJ_HEMZ_600MP,
        NET3,
        NET4,
        NET_3_D,
        NET_4_D,
        Network,
        OMNI4000,
        PCS,
        RSNET4,
        SCALE_MODEL_8210,
        SLPID_MODEL_UNKNOWN,
        SLP_200_Series,
        SLP_220_Series,
        SLP_300_Series,
        SLP_320_Series,
        SLP_520_Series,
        SLP_620_Series,
        SLP_C3,
        SLP_C5,
        SLP_CX2,
        SLP_DS60,
        SLP_DS85,
        SLP_EJ,
        SLP_EM,
        SLP_EMX,
        SLP_EMZ,
        SLP_HX,
        SLP_HX1,
        SLP_MODEL_40V,
        SLP_MODEL_AZ,
        SLP_MODEL_AZC,
        SLP_MODEL_AZW,
        SLP_MODEL_BC400,
        SLP_MODEL_EMZ,
        SLP_MODEL_EM_2,
        SLP_MODEL_IZ7K,
        SLP_MODEL_IZ7K_N,
        SLP_MODEL_NET4,
        SLP_MODEL_UNKNOWN_EZ,
        SLP_MODEL_V50,
        SLP_MODEL_Z_PRO,
        SLP_MZ,
        SLP_PLUS_200_Series,
        SLP_PLUS_300_Series,
        SLP_PR2,
        SLP_PR3,
        SLP_PR4,
        SLP_PX,
        SLP_S6,
        SLP_SM20,
        SLP_SM30,
        SLP_SP10H,
        SLP_W3,
        SLP_W5,
        SLP_WC,
        SLP_XZ,
        SMARTPACK,
        SMARTPACK2,
        SMARTSCALE,
        SR_2000A_A,
        SR_2000A_D,
        TOTALCHECKWEIGHER,
        UNI7NANO,
        Uni_7_Elite,
        WCL2011,
        WCL2151,
        WCL2311,
        WCL3311,
        WCL3411,
        WCL3610,
        WM_AI_NAO,
        WPFNet_D,
        eT3x00,
        eT5000SSPlus6_Basic,
        eT5000SSPlus6_Enhanced,
        eT5000SSPlus6_Professional,
        eT8000_125_3_print,
        eUni3SSPlus3_Basic,
        eUni3SSPlus3_Enhanced,
        /// <summary>
        /// AstraXt is an alias equal to AstraXT, which is 2; a member after it with no value of its
        /// own would count on from 2 and land on 3, which is AC4000XT.
        /// </summary>
        AstraXt = AstraXT,
        // Named by Teltavik.Slp.AppLogic (001)
        AWS = eUni3SSPlus3_Enhanced + 1,
        AWS2,
        Avery,
        CL7200S,
        CSS_8E,
        CSS_8IPNET,
        CSS_8NET,
        CSS_8NT,
        CSS_8WIFI,
        Counter_Pro,
        CvPlu,
        CvUlu,
        CxUlu,
        D100,
        D100e,
        D102,
        D200,
        D98,
        DataOut,
        Generic,
        LABEL_APPLICATOR,
        ML3i_Pro,
        MkScal,
        NET11e,
        NET2404,
        NET2501,
        NET2501_1224,
        NET2504,
        NET2504_1224,
        NET4e,
        NET8,
        NET8e,
        NTEP_CyvoZa_Net4,
        NTEP_liveSmart_4,
        NTEP_liveSmart_4c_U,
        NTEP_liveSmart_4nc_U,
        NTEP_liveSmart_6,
        Net,
        Net10,
        Net12,
        Net4,
        Net4AU,
        Net4B,
        Net4NZ,
        Net7,
        PSA_UNI3,
        QfUlu,
        QxUlu,
        SCALE_MODEL_ESA,
        SCALE_MODEL_ESAH,
        SCALE_MODEL_ESAN,
        SCALE_MODEL_RWAN,
        SCALE_MODEL_RWAS,
        SLA,
        SLP_APOLLO,
        SLP_FOUR_BAND_CIRCULAR,
        SLP_FOUR_BAND_LINEAR,
        SLP_MODEL_BIZERBA,
        SLP_MODEL_BIZERBA_LAN,
        SLP_MODEL_LP_7505,
        SLP_MODEL_LP_7506,
        SLP_MODEL_NHR,
        SLP_MZ2000,
        SLP_THREE_BAND_CIRCULAR,
        SLP_TW2000,
        SLP_TWO_BAND_CIRCULAR,
        SLP_TWO_BAND_LINEAR,
        Scale,
        Single_Pro,
        UDC4k,
        XC_Net4,
        XC_Net4V3,
        XC_W7_Net4V4,
        XC_W7_Net4V5,
        XC_W7_Net4V6,
        YAMA_NETFOUR,
        YAMA_NF_DN_15,
        YAMA_NF_LAB_WRAP_15,
        Y_NET_KILO_LABELER,
        Y_NET_KILO_WRAPPER,
        em106,
        em1060,
        iXL,
        // Named by SlpMain (092)
        AP,
        LP,
        IP,
        IP_US,
        /// <summary>
        /// After iXL at 264, AP is 265, LP 266, IP 267, IP_US 268 and AW_JP 269, and BWB below ends
        /// the enum at 270.
        /// </summary>
        AW_JP,
        // Named by Teltavik.Slp.AppLogic (001): SlpTcpServer.IsAstraComms
        BWB,
    };
    #endregion

    #region enum SlpScaleCmdStatus
    /// <summary>
    /// The order follows a command's life, from Waiting and Executing to one of the end states.
    /// </summary>
    public enum SlpScaleCmdStatus
    {
        /// <summary>
        /// None is 0, so a command whose status was never set is neither Waiting nor in an end
        /// state.
        /// </summary>
        None= 0,
        Waiting,
        Executing,        
        /// <summary>
        /// DoneNeedsResend is 3, between Executing at 2 and FinishedWithErrors at 4; Finished is 5.
        /// </summary>
        DoneNeedsResend,         
        FinishedWithErrors,      
        Finished,
        /// <summary>
        /// Cancelled is 6; Others, declared after it, is 7 and so sorts after every state in the
        /// life order.
        /// </summary>
        Cancelled,
        // Named by Teltavik.Slp.SlpAdvanceTools (010)
        Others,
    };
    #endregion

    #region enum SlpErrCode
    /// <summary>
    /// Codes other than OK start at 1001, so they never collide with small values such as the
    /// counts in SlpScaleCmdResult.
    /// </summary>
    public enum SlpErrCode
    {
        /// <summary>
        /// OK is 0 and the aliases SlpErrNone, slpErrOK and ERR_NONE at the end share it, so a test
        /// against any of them is a test for 0.
        /// </summary>
        OK= 0,
        ServerNotRunning= 1001,                             // 1000 range
        OpNotOkInThisDbMode,
        AnotherDbIsOpen,
        DbOpenError,
        DbFormatBad,                                        // 1005
        DbSaveAsError,
        DbUpdateError,
        DbSetupError,
        BadSessionId,
        InvalidTableName,                                   // 1010
        InternalSoftError,
        ScaleOffLine,
        ScaleOnLine,
        ErrorOnScale,
        SetupLoadError,                                     // 1015
        SetupSaveError,
        IncorrectPassword,
        InvalidUserName,
        UserCancel,
        OperationNotAllowed,                                // 1020
        OperationNotSupported,
        DataIsLocked,
        UserLogin,
        UserLogout,
        OpenDb,                                             // 1025
        DbNotOpen,
        InvalidParameter,
        NotInitialized,
        ScaleReceiveDataInvalid,
        CommsNotRunning,                                    // 1030
        ServerConnectError,
        ScaleConnectError,
        ScaleCommsError,
        OpNotOkInBatchMode,
        FileNotExist,                                       // 1035
        TextFormatError,
        NoRecordNumber,
        ExcludedByProfile,
        MissingRow,
        BatchNotExist,                                      // 1040
        BatchLoadError,
        DbTableFull,
        NoSetupData,
        UnknownDataInLabel,
        BadFileVersion,                                     // 1045
        ScaleModelMismatch,
        NoConfigDataSet,
        //UNI7
        LabelNoErr,                                         // 1048
        // AC3000
        CommsTimeout,                                       // 1049
        /// <summary>
        /// The trailing numbers count on from ServerNotRunning at 1001; DataBaseCount comes out at
        /// 1050 only while every member above stays in place.
        /// </summary>
        DataBaseCount,                                      // 1050   'Number of channel set in program is not one of 38/48/30
        UnitOrTitleOver,                                    // 1051      'Unit name count and Title name count (start from '0')  in program is unequle
        FtpFileNotExist,                                    // 1052   'FTP File don't exist
        BusyOnScale,                                        // 1053  'Scale in busy state
        OperatingOnIndicator,                               // 1054 'Operating indicator
        SkipActivation,                                     // 1055 'Indicates that mandatory activation can be skipped
        /// <summary>
        /// OSUpdateError counts on from SkipActivation at 1055 and is 1056.
        /// </summary>
        OSUpdateError,
        /// <summary>
        /// slpEvent_End is 1057; the codes after it keep counting, from NotLoggedIn at 1058 to
        /// ERR_LICENSE_SERVER_OPEN_FAILED at 1061, so they lie above this marker.
        /// </summary>
        slpEvent_End,
        NotLoggedIn,
        ERR_FILE_SLP3_BAC_FILE,                             // backup file in the SLP-3 format, not read
        ERR_PASSWORD_EXPIRED,                               // the user's password has run out
        ERR_LICENSE_SERVER_OPEN_FAILED,                     // the licence server could not be reached
        // Named by Teltavik.Slp.SlpAdvanceTools (010)
        CLIENT_FUNCTION_INVALID_SELECTION,
        ERR_DATA_CONFIG_FILE,
        ERR_EDITLABLE_UNKNOWN_ERROR,
        ERR_IGNORE,
        ERR_NORECORDSAFFECTED,
        ERR_SCALECONFIG,
        ERR_SCALECONFIG_MODEL_UNSUPPORTED,
        ERR_SCALE_CONFIG_DATA_UNSUPPORTED,
        ERR_SLPCLIENT,
        RES_SCALE_NO_RESPONSE,
        SCALE_ERROR,
        SCALE_FTPFLDR_NOTFOUND,
        SCALE_NOT_FOUND,
        SLPERR_CHANGEDB_FAILED,
        SLPERR_INVALID_DATABASE,
        SLPERR_NO_CHANGE_DATABASE,
        SLPERR_SETUPINITIAL,
        SLPERR_SLP_CANT_SEND,
        SLP_ERR_SYSTEM_FAILURE,
        SieOverflow,
        UNI_CHANGE_OP_MODE_FAILED,
        UNI_FTP_BUSY,
        // Named by SlpMain (092)
        ERR_MSGID_BACKUP_FAILED,
        ERR_PASSWORD_EXPIRED_OTHER_DB,
        ERR_NO_KEYBOARDS,
        ERR_PROD_DB_NOTFOUND,
        ERR_PROD_DB_DELETED,
        ERR_SCRIPT_PDB_DATABASE_RENAMED,
        ERR_UPDATE_PLUESL_ERROR,
        SlpErrNone = OK,
        slpErrOK = OK,
        ERR_NONE = OK,
    };
    #endregion

    #region enum SlpScaleCmdResult
    /// <summary>
    /// The trailing comments give values 7 to 9, counted from slpScaleCmdResultNone at 0.
    /// </summary>
    public enum SlpScaleCmdResult
    {
        slpScaleCmdResultNone= 0,
        /// <summary>
        /// Success here is 1, not 0 as in SlpErrCode.OK; 0 is slpScaleCmdResultNone, so a zeroed
        /// result does not read as success.
        /// </summary>
        slpScaleCmdResultOK,
        slpScaleCmdResultCancel,
        slpScaleCmdResultErrorOnScale,
        slpScaleCmdResultErrorOnSlp,
        /// <summary>
        /// ScaleOffline is 5 and ScaleCommsError 6; the trailing numbers 7 to 9 follow from these.
        /// </summary>
        slpScaleCmdResultScaleOffline, 
        slpScaleCmdResultScaleCommsError,
        slpScaleCmdResultBusyOnScale,               // 7
        slpScaleCmdResultOperatingOnIndicator,       // 8
        slpScaleCmdResultOpdateOSError            // 9
    };
    #endregion

    #region enum SlpScaleOp
    /// <summary>
    /// Operation numbers count from 0 with no gaps: slpScaleOpReceive is 1, slpScaleOpSend 3 and
    /// slpScaleOpReceiveTransToProd 14.
    /// </summary>
    public enum SlpScaleOp
    {
        slpScaleOpNone              = 0,
        slpScaleOpReceive,
        slpScaleOpCompare,
        slpScaleOpSend,
        slpScaleOpDelete,
        slpScaleOpPriceChange,
        slpScaleOpMkdPriceChange,
        slpScaleOpReceiveProd,
        slpScaleOpSendProd,
        slpScaleOpDeleteProd,
        slpScaleOpReceiveNonDb,
        slpScaleOpSendNonDb,        
        slpScaleOpDeleteNonDb,
        slpScaleOpReceiveTrans,
        slpScaleOpReceiveTransToProd,
        slpScaleOpEnd,
        /// <summary>
        /// slpScaleOpEnd is 15 and slpScaleOpSome 16, so a check below slpScaleOpEnd leaves out
        /// slpScaleOpSome and every name after it, FIRMWARE_UPDATE at 17 through SCALE_COMMAND at
        /// 33.
        /// </summary>
        slpScaleOpSome,
        // Named by Teltavik.Slp.SlpAdvanceTools (010)
        FIRMWARE_UPDATE,
        GET_FILE_FROM_SCALE,
        GetScaleInfo,
        INIT_ERRORLOG,
        KEY,
        MANUAL_SCALE_INFO,
        REMOTE_OPERATION,
        RES,
        SCALEOP_dn,
        SCALE_CMD_DOWNLOAD,
        ScaleBackup,
        ScaleMiscCmd,
        TestLink,
        UPD,
        Upload,
        // Named by Teltavik.Slp.AppLogic (001)
        CancelPlu,
        SCALE_COMMAND,
    };
    #endregion

    #region enum SlpDbMode
    /// <summary>
    /// slpDbModeNone is last, so a test such as "below slpDbModeNone" covers just the three real
    /// modes.
    /// </summary>
    public enum SlpDbMode
    {
        /// <summary>
        /// File-based is 0, so a zeroed mode field reads as file-based, not as slpDbModeNone.
        /// </summary>
        slpDbModeFileBased = 0,
        slpDbModeSingleDb,
        slpDbModeDepartment,
        /// <summary>
        /// slpDbModeNone is 3; SLP_DBM_REMOTE, declared after it, is 4, so a below-slpDbModeNone
        /// test also leaves the remote mode out.
        /// </summary>
        slpDbModeNone,
        // Named by SlpMain (092)
        SLP_DBM_REMOTE,
    };
    #endregion


    #region ISlpSetupItem interface
    /// <summary>
    /// An implementer writes its state to the archive passed in, through a single SlpSerialize
    /// method.
    /// </summary>
    public interface ISlpSetupItem
    {
        /// <summary>
        /// The method returns nothing, so whatever an item stores passes through the SlpArchive it
        /// is given.
        /// </summary>
        void SlpSerialize(
            SlpArchive ar
        );
    };
    #endregion
}
