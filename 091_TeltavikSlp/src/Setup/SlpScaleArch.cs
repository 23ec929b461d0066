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
        none= 0,
        PLU,
        ExtraMsg1,
        ExtraMsg2,
        ExtraMsg3,
        Coupon,
        Comment,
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
        Ingredients,
        /// <summary>
        /// Each entry without an explicit value is one more than the one before, so inserting a
        /// member here renumbers every later message table.
        /// </summary>
        FreeMsgName,        // 23
        StoreTemp,
        StoreInstruct,
        PopMsg,
        Origin,
        DeptName,
        GroupName,
        MsgTables_End,      // 30
        /// <summary>
        /// Restarting at 101 leaves a gap after MsgTables_End, so a range check against
        /// MsgTables_End never takes in these tables.
        /// </summary>
        StoreSettings= 101,         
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
        PriceMaster3,
        PriceMaster4,
        PriceMaster5, // 504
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
        TraceabilityData,
        Cassette,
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
        DeptGroupSr2000 = MsgTables_End,
        TRANSACTIONDATA = SalesTransactionData,
        ConfigDatasets = ConfigDataSet,
        Labels = LabelFormat,
        SCALE_INGR = Ingredients,
        SCALE_NUTR = Nutrition,
        slpTableFormat = LabelFormat,
        slpTableLogo = Logos,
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
        slpTableCounterPDR = 545,
        slpTableDatetime,
        slpTableTransactionProdImport,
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
        slpGraphicsPageIndex,
    };
    #endregion

    #region enum SlpProdTableId
    /// <summary>
    /// Entries with implicit values run 1 to 16; IzTransaction jumps to 200, which puts
    /// SlpProdTable_End at 201.
    /// </summary>
    public enum SlpProdTableId
    {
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
        CouponPrice,
        MinusPlu,
        OperatorVoid,
        PluVoid,
        DrawerReport,
        IzTransaction   = 200,
        SlpProdTable_End
    };
    #endregion

    #region enum SlpScaleModel
    /// <summary>
    /// There is no explicit value, so models count from 0 and AC4000 is 0; reordering changes every
    /// stored model number.
    /// </summary>
    public enum SlpScaleModel
    {
        AC4000,
        IPEMZ,
        AstraXT,
        AC4000XT,
        AC3000,
        MSCU4,
        SR2000,
        BC4000,
        FileBasedScale,
        UNI7,
        WPL5000,
        WMAI,
        UNI9,
        IZ7000,
        UNI8,
        UNI10,
        WMMICRO,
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
        YAMATO_MODEL_5,
        AstraXt = AstraXT,
    };
    #endregion

    #region enum SlpScaleCmdStatus
    /// <summary>
    /// The order follows a command's life, from Waiting and Executing to one of the end states.
    /// </summary>
    public enum SlpScaleCmdStatus
    {
        None= 0,
        Waiting,
        Executing,        
        DoneNeedsResend,         
        FinishedWithErrors,      
        Finished,
        Cancelled
    };
    #endregion

    #region enum SlpErrCode
    /// <summary>
    /// Codes other than OK start at 1001, so they never collide with small values such as the
    /// counts in SlpScaleCmdResult.
    /// </summary>
    public enum SlpErrCode
    {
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
        OSUpdateError,
        slpEvent_End,
        NotLoggedIn,
        ERR_FILE_SLP3_BAC_FILE,                             // backup file in the SLP-3 format, not read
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
        slpScaleCmdResultOK,
        slpScaleCmdResultCancel,
        slpScaleCmdResultErrorOnScale,
        slpScaleCmdResultErrorOnSlp,
        slpScaleCmdResultScaleOffline, 
        slpScaleCmdResultScaleCommsError,
        slpScaleCmdResultBusyOnScale,               // 7
        slpScaleCmdResultOperatingOnIndicator,       // 8
        slpScaleCmdResultOpdateOSError            // 9
    };
    #endregion

    #region enum SlpScaleOp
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
        slpScaleOpSome,
    };
    #endregion

    #region enum SlpDbMode
    /// <summary>
    /// slpDbModeNone is last, so a test such as "below slpDbModeNone" covers just the three real
    /// modes.
    /// </summary>
    public enum SlpDbMode
    {
        slpDbModeFileBased = 0,
        slpDbModeSingleDb,
        slpDbModeDepartment,
        slpDbModeNone
    };
    #endregion


    #region ISlpSetupItem interface
    /// <summary>
    /// An implementer writes its state to the archive passed in, through a single SlpSerialize
    /// method.
    /// </summary>
    public interface ISlpSetupItem
    {
        void SlpSerialize(
            SlpArchive ar
        );
    };
    #endregion
}
