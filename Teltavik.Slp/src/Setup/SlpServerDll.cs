/*
 * Declares the numeric codes shared by setup, settings, scale operations, logging, reporting and
 * label layout, plus a one-argument delegate that receives a setup event id. Most enums count up
 * from 0 and close with an _End marker one past the highest value before it, so the marker works
 * as an exclusive upper bound. Names appended after a marker continue its numbering implicitly and
 * lie outside that bound. Several enums pin explicit values, leave gaps, start above 0 or give one
 * number two names, and those details decide which name a stored number reads back as.
 */
using System;
using System.Windows.Forms;
using SlpSA = System.IO;
using Teltavik.Slp.ScaleDb;

                    
                                                        
namespace Teltavik.Slp.Setup
{
    #region enum SlpSetupEventId
    /// <summary>
    /// Callback shape for setup notifications: a subscriber receives only the SlpSetupEventId, with
    /// no sender or payload.
    /// </summary>
    public delegate void SlpSetupEventHandler(SlpSetupEventId nEventId);
    /// <summary>
    /// None is 0, the value of an unset id, and Refresh takes 1 implicitly.
    /// </summary>
    public enum SlpSetupEventId
    {
        None            = 0x0,
        // server events
        Refresh
    };
    #endregion

    #region enum ScaleConfigFieldFlag
    /// <summary>
    /// DisplayPageNo is 0 and ShowInHex is 1, so ScaleConfigFieldFlag_End comes out at 2, the
    /// number of flags.
    /// </summary>
    public enum ScaleConfigFieldFlag    // comes from BC4000Setup
    {
        DisplayPageNo   = 0,
        ShowInHex,
        ScaleConfigFieldFlag_End
    };
    #endregion

    #region enum SetupUtilMenu
    /// <summary>
    /// Every value is pinned, so lines can be reordered without changing any number; no member
    /// takes 8, 22 to 28 or 30, and a new entry has to pick a number not already in the list.
    /// </summary>
    public enum SetupUtilMenu
    {
        GeneralSetup = 0,
        DatabaseSetup = 1,
        UsersSetup = 2,
        ScaleSetup = 3,
        ProductionDataSetup = 4,
        PluFieldsSetup = 5,
        StoreFieldsSetup = 6,
        TrayFieldsSetup = 7,    //WMA
        // 8 reserved
        PresetKeySetup = 9,
        ScaleFontSetup = 10,
        DefaultScaleFontSetup = 11,
        DefaultLabelSize = 12,
        ErrorCodeSetup = 13,
        // new options
        PricePolicy = 14,
        Email = 15,
        CustomLog = 16,
        CustomPluTextImport = 17,
        ScaleConfigSetup = 18,
        LabelFormatSetup = 19,
        CampaignFlag = 20,
        MenuProtect = 21,
        // reports are 29 to 50
        ProductReportFieldSetup = 29,
        CustomItemTextImport = 31,  // 30 was not used
        ItemFieldsSetup     = 32
    };
    #endregion

    #region enum PriceZoneFlag
    /// <summary>
    /// None is 0 and the other two values take separate bits, 1 and 2; the type has no Flags
    /// attribute, so ToString on a combined 3 prints the number rather than both names.
    /// </summary>
    public enum PriceZoneFlag
    {
        None            = 0x0000,
        PriceZone       = 0x0001,
        PriceZoneGroup  = 0x0002
    };
    #endregion

    #region enum PluFieldFlag
    /// <summary>
    /// The two flags take 0 and 1, so PluFieldFlag_End is 2.
    /// </summary>
    public enum PluFieldFlag
    {
        // ScaleOp
        DisplayInPriceMaster= 0, // show up in PriceMaster.cs
        SkipScaleSend,           // do not send during Send/Recv to scales
        PluFieldFlag_End
    };
    #endregion

    #region enum PresetFieldFlag
    /// <summary>
    /// A single flag at 0, so PresetFieldFlag_End is 1.
    /// </summary>
    public enum PresetFieldFlag
    {
        // Preset related
        KeyTypeMeaning      = 0,
        PresetFieldFlag_End
    };
    #endregion

    #region enum LabelFieldFlag
    /// <summary>
    /// HideInSimpleMode is 0 and PropIdentifier 1, so LabelFieldFlag_End is 2.
    /// </summary>
    public enum LabelFieldFlag
    {
        // LabelFormat related
        HideInSimpleMode    = 0,
        PropIdentifier,
        LabelFieldFlag_End
    };
    #endregion

    #region enum SlpSettingId
    /// <summary>
    /// Ids before the end marker are pinned explicitly, none at 0 and settings 1 to 87, so moving a
    /// line does not change its number; only the names after SlpSettingId_End get implicit values.
    /// </summary>
    public enum SlpSettingId
    {
        none= 0,
        // no UI for now
        IsSinglePriceMaster         = 1,
        
        // for PriceMaster3 screen
        UseAstraXtMsg23             = 2,
        CampUsesDayOfWeek           = 3,        // used in put_DataRecord_Campaigns and put_DataRecord_Uni7Campaigns.
        CampUsesSaleMode            = 4,        // used in put_DataRecord_Campaigns/Uni7.
        UseFontsInStoreName         = 5,        // Used in put_DataRecord_Cassette

        // Label Format Editor
        Use2ColorPrinter            = 6,
        AllowDiffFontsInSameLine    = 7,
        SubstituteSmallerFontForWordWrap= 8,

        // Other
        PriceChangeUsesSaleMode     = 9,
        UseNzProgFormatStoreName    = 10,       // Tells the saver to save string with new line in it.
        UseDifPriceDecPtForWeighed  = 11,       // put_DataRecord for Price2 - used SPEC_DECPT_WEIGHED instead of SPEC_DECPT
        PromptWhenPluChanged        = 12,       // Put_Record for PriceMaster2
        MergeBBandDateFlag          = 13,       // AC4000 Utiles for Marge prod totals

        // BEHAVIOR
        AutoBackupDb                = 14,       // Used in SetDbMetrics - download of complete setup
        UseMsg90                    = 15,
        Add1toShelfLife             = 16,       // Used in put_DataRecord_Plu, for AC3000 value if set to 0 is changed to 1
        NoServerEvents              = 17,         // Used in CheckPluTimeChimeEvent for Server
        DuplicateIpAddress          = 18,           // reserved for 'Another device on network is using this IP address.'  
        ShowImageInPlu              = 19,
        DisableResendUnsendData     = 20,       // this is a UI element
        AssignAdMsgByScale          = 21,       // scheme.cs only put_DataRecord_AdMsgType (Needed for AstraXT)
        NoSendTrayNo                = 22,
        AssignPluLabFmtFromSetup    = 23,
        UseEuFormatSrPreset         = 24,       // StrPresets/CatPresetse put_DataRecord_SrPrsetKeys/put_DataRecord_CatPrsetKeys

        // InScaleSetup
        SendStoreSettingRecord      = 25,
        SupportBig5Code             = 26,       // SlpClient.FormatTextLine
        ConvertASCIIToBig5          = 27,

        PrintFlagToIngreNutri       = 28,
        EuropeCampaign              = 29,
        SendPingCmd                 = 30,
        ScalePortNoSetting          = 31,
        PluImageLinkUni7            = 32,
        UsePluSaleMode              = 33,
        ShowMarkdownPriceChange     = 34,
        Uni7CampUsesDayOfWeek       = 35,
        Uni7UTF8Comm                = 36,
        PluDeptFilter               = 37,
        DisableAc3OpenPriceInvert   = 38,       // Hides the UI for Open Price on the Preferences
        ExportImportByUTF8          = 39,       // export
        ExportImportByUniCode       = 40,       // export
        ReceiveSalesTransFromSatellite= 41,       // SlpReport 
        ExportSalesTranWidthoutSaveDB = 42,       // Export the transaction data without saving database
        ExportMeatCutFixLength      = 43,          // Export/Import of Meat Cut items is delimited as opposed to Fixed length with spaces. This change forces this to Fixed Length
        MultiDescPerPlu             = 44,
        UseLabelFormatNoInDesignatedDB = 45,
        UseDateFlagToUseSellByOrUseBy  = 46,
        EnableAutomatedKeyLayout       = 47,
        ImportCtrlFlagIsActive         = 48,
        CheckScaleStatusBeforeReceiveProductionData = 49,
        UsePresetsExtension = 50,
        UseExtraMessageName = 51,
        Use64characters     = 52,
        UseBC4000Supports3DigitsPackQty = 53,
        EnableSendReceivePermissions = 54,
        PluNoOnBC4kAndUni3PresetKeyTemplate = 55,
        Use95charsInScrollMsgForUni3 = 56,
        EnableSlpVFunctionsThailandOnly = 57,
        EnablePriceZoneGroup = 58,
        Use6500CharsInExMsg1And2ForUni9 = 59,
        EnableToConnectToThePricerEsl = 60,
        EnableToExportProdTranByEachLabel = 61,
        IncludeLabelSeqNoInExportedFileNameForProdTran = 62,
        ExportTranToSeparatedFolerByDate = 63,
        ExportTranForBizerbaFormat = 64,
        EnableBC4k100gWeightModeForUniSeries = 65,
        EnabletoexpandExtraMessage1forBC4k = 66,
        Use1stLinePluDescInUni7Preset = 67,
        LimitCharAutoCutInUni7LcdPreset = 68,      // for UNI7: Search in this code [Limit to 48 chars] and turn this bit off..
        SendDeleteCommsForUni7Presets = 69,
        ExportTransactionDataAsSconN = 70,
        ExportIz7000TranDataToCsv = 71,     // SLP_USES_SCONN_TRAN_FILE / SetDbMetrics
        EnableSupportOpenPriceRefer = 72,
        EncryptScaleConfigFile = 73,
        ExportSalesTran = 74,
        ExportProdTranWidthoutSaveDB = 75,
        Settings76 = 76,
        EnableNutritionUSAFor2018 = 77,   // Enables Nutrition USA to have the 'CHG' option
        EnableSingleRangeUSA      = 78,
        CreateBitmapCharData      = 79,
        Send1toShelfLifeWhenValue0 = 80,
        ChangeFlagWhenShelfLifeZero = 81,
        EnableNutritionCANADAFor2019 = 82,
        SupportSending4DigitLogo = 83,
        /// <summary>
        /// An alias equal to IsSinglePriceMaster (1); because its neighbours carry explicit values,
        /// placing it here does not push ACCESSORY2_OPTIONS_ENABLED off 84.
        /// </summary>
        slpSinglePriceMaster = IsSinglePriceMaster,
        ACCESSORY2_OPTIONS_ENABLED = 84,
        AutomaticLabelSelectionForThaiPO21 = 85,
        AdvertMode = 86,                // store record 1 goes to the scale as record 9999 (StoreTable)
        EnableTaiwanCostco = 87,        // meat cut files converted for Taiwan (SlpDbServer.ConvertMeatCutFile)
        /// <summary>
        /// With the last id at 87 this comes out at 88, one past the highest; a new setting takes
        /// 88 and moves this bound up.
        /// </summary>
        SlpSettingId_End,
        // Named by Teltavik.Slp.SlpAdvanceTools (010)
        Encrypt,
        // Named by Teltavik.Slp.AppLogic (001)
        AUTOMATIC_FUNCTION,
        /// <summary>
        /// Numbering continues implicitly past the end marker: Encrypt is 89, AUTOMATIC_FUNCTION 90
        /// and this name 91, through StoreReceiveOK at 118. None of these is pinned, so when a new
        /// setting takes 88 and the marker moves to 89, every one of them shifts up by one, for
        /// example Encrypt from 89 to 90.
        /// </summary>
        AUTO_PRESET_REFLECT,
        DATA_PLUID_CHANGE_NG,
        DATA_SCLUPD_HOPLUS_ADD,
        DB_MASTER_3600SCALE,
        EXPORT_2742_DATA_TO_TEXT_FILE,
        EXPORT_2742_DATA_TO_TEXT_FILE_NET4,
        ID_EX_AREA_NO,
        ID_PLU_TARE,
        ID_RECEIPT_PRINT,
        IN_BATCH_NET4_SAME_NET3_SALES,
        MLT_AV_LABEL_FORMAT,
        MLT_IS_CONFIGURABLE,
        PRICE_ZONE_FIELD,
        SCALE_COMMS,
        SELLBY_LABEL,
        SET_DATABASE_PLU_LABELLFNO,
        SET_DATABASE_PLU_PRINTLABELLFORMAT,
        SET_DATABASE_PRICEZONES_ENABLE,
        SI_INPUT_UNIT_PRICE_MIN_UNIT,
        SI_USE_SIZE_FORMAT_NO,
        SI_USE_TOLABEL_CONV,
        SLP_SETTING_AUTOMATIC_PRESET_KEYLAYOUT,
        SlpBulkTrsMeatcutAutoReceive,
        SlpOldVisibleSetting,
        SlpTotalDataLog,
        TYPE_LABEL,
        // Named by SlpMain (092)
        SlpSettings_PerformanceSetting,
        // Named by Teltavik.Slp.AppLogic (001)
        StoreReceiveOK,
    }
    #endregion

    #region enum ScaleSpecification
    /// <summary>
    /// There is no end marker: Weight is 0, Counting 1, Blend 2, and Eco takes 3 implicitly.
    /// </summary>
    public enum ScaleSpecification
    {
        Weight                 = 0,
        Counting,
        Blend,
        // add eco
        Eco
    };
    #endregion

    #region enum ScaleStatusButtons
    /// <summary>
    /// TestLink through TestAllLinks take 0 to 7, so the marker, named ScaleStatusFunctions_End
    /// rather than after the enum, is 8.
    /// </summary>
    public enum ScaleStatusButtons
    {
        TestLink= 0,
        EnableDisable,
        ClearWaitingData,
        ShowErrorLog,
        ShowUnsentData,
        EnableAllLinks,
        DisableAllLinks,
        TestAllLinks,
        ScaleStatusFunctions_End
    };
    #endregion

    #region enum ScaleType
    /// <summary>
    /// none is 0, so an unset ScaleType reads as none; Master is 1 and Satellite 2.
    /// </summary>
    public enum ScaleType
    {
        none= 0,
        Master,
        Satellite
    };
    #endregion

    #region enum SlpFontAttribute
    /// <summary>
    /// bold through capital take 0 to 7 and SlpFontAttribute_End is 8; Unknown follows at 9,
    /// outside any range bounded by the marker.
    /// </summary>
    public enum SlpFontAttribute
    {
        bold = 0,
        reverse,
        italic,
        underline,              // maybe not adviseable
        box,
        shadow,
        outline,
        capital,
        SlpFontAttribute_End,
        // Named by the line-by-line text export of Teltavik.Slp.AppLogic (001): the style slot it leaves out; no mask has it
        Unknown,
    };
    #endregion

    #region enum SlpFontColor
    /// <summary>
    /// black is 0, red 1 and white 2, so SlpFontColor_End is 3.
    /// </summary>
    public enum SlpFontColor
    {
        black =  0,
        red,
        white,
        SlpFontColor_End
    };
    #endregion

    #region enum SlpFontColorType
    /// <summary>
    /// text, background and effects take 0 to 2, and SlpFontColorType_End is 3, the number of
    /// colour roles.
    /// </summary>
    public enum SlpFontColorType
    {
        text = 0,
        background,
        effects,
        SlpFontColorType_End
    };
    #endregion

    #region enum CurrencyModelId
    /// <summary>
    /// Numbering starts at 1: Round1 1, Cutoff 2, Round 3, Round2 4 and the end marker 5. An unset
    /// field of this type holds 0, which no name carries, and the model count is the marker minus
    /// 1, that is 4.
    /// </summary>
    public enum CurrencyModelId
    {
        Round1 = 1,
        Cutoff,
        Round,
        Round2,
        CurrencyModelId_End
    };
    #endregion

    #region enum DataOpType
    /// <summary>
    /// Add is 0, so an unset DataOpType reads as Add; NONE is not the zero value but 6.
    /// </summary>
    public enum DataOpType
    {
        Add = 0,
        Update,
        Delete,
        UpdateOnlyExisting,
        DataOpType_end,
        /// <summary>
        /// REPLACE is 5, one past DataOpType_end (4), so a check against the marker treats it as
        /// out of range; NONE and Reset follow at 6 and 7.
        /// </summary>
        REPLACE,
        // Named by Teltavik.Slp.AppLogic (001)
        NONE,
        Reset,
    }
    #endregion

    #region enum DescTextFormat
    /// <summary>
    /// none is 0, TeltavikXML through TeltavikIdEnq take 1 to 5, and DescTextFormat_end is 6.
    /// </summary>
    public enum DescTextFormat
    {
        none=0,
        TeltavikXML,
        LineByLine,
        LineByLineWithFont,
        LineByLineWithFontAndType,   // only works for LAB_FONT_1
        TeltavikIdEnq,
        DescTextFormat_end,
        /// <summary>
        /// Names past the end marker continue implicitly: Unicode 7, CommaPrefix 8, QuotationMark
        /// 9, Desc1and2and3 10, and so on to Text at 21.
        /// </summary>
        Unicode,
        CommaPrefix,
        QuotationMark,
        // Named by Teltavik.Slp.AppLogic (001)
        Desc1and2and3,
        /// <summary>
        /// Desc3 is 11; the names through Text follow one by one, so inserting a line here
        /// renumbers everything below it.
        /// </summary>
        Desc3,
        DescTraceText,
        FontDesc1and2,
        LineByLineSize,
        PluDescFontLine1,
        PluDescFontLine1SepDesc,
        PluDescFontLine1SepLine,
        PluDescFontLine1SepLine2TypeFontSep,
        PluDescSepText,
        SINGLE_LINE_AND_BOLD,
        Text,
    };
    #endregion

    #region enum PluSrcSettingId
    /// <summary>
    /// none is 0, the ten search options take 1 to 10, and PluSrcSettingId_End is 11.
    /// </summary>
    public enum PluSrcSettingId
    {
        none = 0,
        Show2DesclinesInPluSearch,
        UsePluInPluSearch,
        UsePosCodeInPluSearch,
        UseDeptInPluSearch,
        UseGroupInPluSearch,
        Use2ndPriceInPluSearch,
        UseMkdPriceInPluSearch,
        UseMkdFlagInPluSearch,
        UseSaleModeInPluSearch,
        UseCostPriceInPluSearch,
        PluSrcSettingId_End
    };
    #endregion

    #region enum ItemSrcSettingId
    /// <summary>
    /// none is 0, the three search options take 1 to 3, and ItemSrcSettingId_End is 4.
    /// </summary>
    public enum ItemSrcSettingId
    {
        none = 0,
        Show2DesclinesInItemSearch,
        UseItemInItemSearch,
        UseItemCodeInItemSearch,
        ItemSrcSettingId_End
    };
    #endregion

    #region enum EventLogLevel
    /// <summary>
    /// The numbers do not follow verbosity: none is 2 and debug is 3, so a comparison such as level
    /// below none leaves debug out. detail is a second name for verbose (0), and ToString on 0 may
    /// give either name.
    /// </summary>
    public enum EventLogLevel
    {
        verbose= 0,
        consise,
        none,
        debug,
        detail = verbose,
    };
    #endregion

    #region enum SlpIViewEvent
    /// <summary>
    /// General through Additional take 0 to 4, so SlpIViewEvent_End is 5.
    /// </summary>
    public enum SlpIViewEvent
    {
        General = 0,    //General
        StatusChange,   //StatusChange
        Backup,         //Backup
        ProgramUpdate,  //ProgramUpdate
        Additional,// limit  /see SlpWordGlo.cs
        SlpIViewEvent_End
    };
    #endregion

    #region SlpScaleCountryVersion Definition
    #region enum  SlpCountryVersion
    /// <summary>
    /// Country codes are pinned from 0 to 31, so each country keeps its number if lines move, and
    /// SlpCountryVersion_End comes out at 32.
    /// </summary>
    public enum SlpCountryVersion
    {
        USA             = 0,
        NZ              = 1,
        Australia       = 2,
        Thailand        = 3,
        SouthAmerica    = 4,
        HongKong        = 5,
        Indonesia       = 6,
        China           = 7,
        Iceland         = 8,
        Phillipines     = 9,
        Taiwan          = 10,
        Singapore       = 11,
        Malaysia        = 12,
        SouthAfrica     = 13,
        Sweden          = 14,
        Turkey          = 15,
        Japan           = 16,
        WesternEurope   = 17,
        Hungary         = 18,
        International   = 19,
        Baltic          = 20,           // Latvia Lithuania
        Canada          = 21,
        EastEurope      = 22,           // Czech nad Slovak
        Cyrille         = 23,
        Greece          = 24,
        Mexico          = 25,
        India           = 26,
        Argentina       = 27,
        Finland         = 28,
        Vietnam         = 29,
        Arabia          = 30,           // Middle East
        Cambodia        = 31,
        SlpCountryVersion_End,
        // Other names: aliases join a name to its version; the rest lie past SlpCountryVersion_End
        US = USA,
        USATest = USA,
        JapanStandard = Japan,
        /// <summary>
        /// NoCountry is pinned at 33, one above the marker's 32, so it does not collide with the
        /// marker. The names after it continue implicitly, NotConnected 34 through Netherlands_Mall
        /// 37, then FarEast 38 up to USA_NO_LANGUAGE_2 at 45.
        /// </summary>
        NoCountry = 33,
        NotConnected,
        British,
        JapanOsaka,
        Netherlands_Mall,
        // Named by Teltavik.Slp.SlpAdvanceTools (010)
        FarEast,
        eCountryVersion_UK,
        // Named by Teltavik.Slp.AppLogic (001)
        Bulgaria,
        CANADA_NO_LANGUAGE,
        CountryLIT,
        EU,
        TAIWAN_EPRINT1,
        USA_NO_LANGUAGE_2,
    }
    #endregion
    #endregion

    #region SLPSCALEDBCLIENTLib Enums
    #region enum SlpRemoteOpeStatus
    public enum SlpRemoteOpeStatus
    {
        Disable = 0,
        Vnc,
        VncSsh
    }
    #endregion
    
    #region enum SlpNonDbScaleOp
    /// <summary>
    /// The twenty-two operations from CheckStatus to UpdateOSResult take 0 to 21, so
    /// SlpNonDbScaleOp_End is 22; CheckStatus is also the value of an unset field.
    /// </summary>
    public enum SlpNonDbScaleOp
    {
        CheckStatus = 0,
        DateTime,
        ErrorLog,
        ThermConfig,
        HeadDist,
        LabelSensor,
        FreeMem,
        ProgId,
        Program,
        HeadStatus,
        Backup,
        RamClear,
        SetupClear,
        ResetKey,
        ProgUpdMsg,
        TransactionData,
        SalesTransactionData,
        MeatCutItem,
        RemoteOperation,
        UpdateApps,
        UpdateOS,
        UpdateOSResult,
        SlpNonDbScaleOp_End,
        // Wrapper/labeler status reads of the 4000 scales, past SlpNonDbScaleOp_End
        WrapperCondition,
        WrapperStatus,
        LabelerOperatingStatus,
        LabelRemain,
        // Named by Teltavik.Slp.SlpAdvanceTools (010)
        AppStatus,
        GetAppScaleCommsPcTime,
        GetAppScaleConfigTime,
        GetAppScaleInfoTime,
        /// <summary>
        /// NoOp comes out at 31, after AppStatus 27 and the three time reads 28 to 30, so it is not
        /// the zero value.
        /// </summary>
        NoOp,
    };
    #endregion
    #region enum SlpAc3000CommsError
    /// <summary>
    /// Numbering starts at 90 and rises by one: ScaleDataSaveError 90 through Msg90Error 94, with
    /// the end marker at 95, so the error count is the marker minus 90, that is 5.
    /// </summary>
    public enum SlpAc3000CommsError
    {
        ScaleDataSaveError = 90,            // Scale data save error
        PriceChangeError,           // Price change error
        MaxNaksExceeded,            // Maximum nak count exceeded
        EotFromScale,               // EOT received while sending
        Msg90Error,                 // 'MSG 90' ERROR
        SlpAc3000CommsError_End
    };
    #endregion

    #region enum SlpLogKeepType
    /// <summary>
    /// KeepDays is 0, MaxSize 1 and KEEP_ONE_FILE 2; there is no end marker.
    /// </summary>
    public enum SlpLogKeepType
    {
        KeepDays = 0,
        MaxSize,
        // Named by Teltavik.Slp.AppLogic (001)
        KEEP_ONE_FILE,
    }
    #endregion
    #region enum SlpEmailTrigger
    /// <summary>
    /// The eleven triggers take 0 to 10, so Trigger_End is 11.
    /// </summary>
    public enum SlpEmailTrigger
    {
        ScaleStatusLog      = 0,
        TextImportError,
        ErrorOnScaleComms,
        OfflineScaleCheck,
        ErrorOnScaleOperation,
        TextExportError,
        ReadProdTotals,
        ReadTransTotals,
        BackupDatabase,
        GeneralBatch,
        PriceChangeBatch,
        Trigger_End
    }
    #endregion


    #region enum SlpCustLogType
    /// <summary>
    /// PLU_UPDATE through ITEM_SEND take 0 to 7, so END_TYPE is 8.
    /// </summary>
    public enum SlpCustLogType
    {
        PLU_UPDATE              = 0,
        PLU_SEND,
        SCALE_STATUS,
        TEXT_IMPORT_SUMMARY,
        PLU_IMPORT,
        TEXT_IMPORT_SEND,
        ITEM_IMPORT,
        ITEM_SEND,
        END_TYPE
    };
    #endregion

    #region enum SlpOperationId
    /// <summary>
    /// All values are implicit, so the trailing number comments only mirror the position:
    /// HostImport is 6 because five names sit between it and none. Inserting a line above
    /// UpdateApps (42) shifts every value below it, including SlpOperationId_End at 43.
    /// </summary>
    public enum SlpOperationId
    {
        none = 0,
        PriceChanges,
        ModifySetup,
        Scheduler,
        TextExport,
        TextImport,
        HostImport, // 6
        PluStatus,
        ReadFromScales,
        ReadTotalsFromScales,
        AdjustProd,
        BatchMode,
        ScaleMonitor,
        BackupRestore,
        ProgramUpdate,
        BulkPriceChanges,
        DbUtils,    // 16
        LabelFormat,
        FieldTitles,
        Logos,
        ErrorLog,
        Configuration,
        ThermalHead,
        ServiceJournal,         // 23
        AdvancedConfiguraionSetting,    // 24
        AdvancedLabelFormatSetting,        // 25
        UnitProperties,
        BulkDeletions,  // 27
        FileSaveAs,             // 28
        ScaleNetWorkStatus,     // 29
        SndAndRcv,              // 30
        UpdateDateTime,         // 31
        ServerSettings,         // 32
        CurrencyConvert,        // 33
        MeatCutTestBuyItem,     // 34
        HostImportIngredients,  // 35
        Net4PresetEditLocation, //36
        DeleteTotalOnScale, // 37
        DeleteTotalFromDb,  // 38
        UpdateAllPlusToPricerESL, // 39
        EUAllergenSettings,       // 40
        UpdateOS,                 // 41
        UpdateApps,               // 42
        SlpOperationId_End,
        // Operations of other scale families, past the 43 permission entries
        slpOperationFullLoad,
        slpOperationDelta,
        slpOperationMenuDelta,
        slpOperationRecallStoredRecord,
        slpOperationTransferPluInfo,
        slpOperationConsolidateOffers,
        slpOperationProgramScaling,
        // Named by Teltavik.Slp.SlpAdvanceTools (010)
        CFGUNI7,
        CLEAR_ELOG,
        DIRECT_STORE,
        FIELD_TITLE_REGISTRATION,
        GET_FORMAT,
        GET_LOGO,
        GET_TITLE,
        GetScaleInfoInstant,
        GetSetupDataset,
        IL_SR_SCALE_FW_UPDATE,
        LABEL_REGISTRATION,
        LOGO_REGISTRATION,
        LabelEditAdvanced,
        OPID_SEND_THERM_CONFIG_DATA,
        OPR_SERVICE_JOURNAL,
        REMOTE_UPDATE,
        RequestRemoteScaleStatus,
        RequestScaleOp,
        RestoreEnabled,
        SCALE_APP_FILE_OPERATION,
        SLPOPER_SCALEOPENCNFGFILE,
        SLP_OPER_LABEL_UPDATE,
        SLP_RECEIVE_DATA,
        SUPPORT_THERMALHEADDATA,
        SUP_OPERATION_SEND,
        /// <summary>
        /// slpScaleOp comes out at 76, and the two names after it take 77 and 78.
        /// </summary>
        slpScaleOp,
        // Named by Teltavik.Slp.AppLogic (001)
        SlpOpSendTransactions,
        // Named by SlpMain (092)
        SLPV_MenuProtect,
    };
    #endregion

    #region enum SlpSTranTableId
    /// <summary>
    /// none is 0 and SalesTransactionData 1, so SlpSTranTable_End is 2.
    /// </summary>
    public enum SlpSTranTableId
    {
        none= 0,
        SalesTransactionData,
        SlpSTranTable_End
    };
    #endregion

    #region enum SlpPricePolicyScope
    /// <summary>
    /// Written in hex, but the values are sequential codes 0 to 3 with the end marker at 4. Read as
    /// bits, WeighedOnly (3) would equal All plus FixedOnly, so these values are only meaningful
    /// when compared whole.
    /// </summary>
    public enum SlpPricePolicyScope
    {
        None        = 0x0000,
        All         = 0x0001,
        FixedOnly   = 0x0002,
        WeighedOnly = 0x0003,
        SlpPricePolicyScope_End
    };
    #endregion

    #region enum SlpReportId
    /// <summary>
    /// none is 0, PluList through PluTopLowest10ScaleTotals take 1 to 40, and SlpReport_End is 41.
    /// </summary>
    public enum SlpReportId
    {
        none= 0,
        PluList,
        MessageList,
        PluProduct,
        DeptGroupProduct,
        PluHourlyTotals,
        PluDailyTotals,
        PluWeeklyTotals,
        OpTotals,
        OpTotalsOverrides,
        ScaleTotals,
        RewrapProd,
        RewrapDailyTotals,
        RewrapWeeklyTotals,
        NextDayProd,
        NextDayDailyTotals,
        NextDayWeeklyTotals,
        BatchProd,
        BatchDailyProd,
        BatchWeeklyProd,
        PluPriceZone,
        Profit,
        Image,
        TraceabilityProd,
        SalesTransData,
        ProdTransData,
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
        IzProductionTotals,
        IzItemList,
        PricerEANCodeList,
        ScaleIndividualTotals,
        PluTopLowest10ScaleTotals,
        SlpReport_End,
        // Menu reports of other scale families, past SlpReport_End: the permission list (41 entries) holds none of them
        slpReportPluMenuLock,
        slpReportPluMenuBlock,
        slpReportMenuPluBlock,
        slpReportMenuMenuUsage,
        slpReportPluMenuSummary,
        slpReportPriceChange,
        slpReportProductionSummary,
        slpReportPluUpload,
        slpReportPluZipCode,
        slpReportPluOrigin,
        slpReportOrigPricePluMenuRptSummary,
        slpReportOrigPricePluMenuRptDetail,
        slpReportRedPricePluMenuRptSummary,
        slpReportRedPricePluMenuRptDetail,
        slpReportRemPricePluMenuRptSummary,
        slpReportRemPricePluMenuRptDetail,
        slpReportExtraPricePluMenuRptSummary,
        slpReportExtraPricePluMenuRptDetail,
        slpReportBlockPluMenuRptSummary,
        slpReportBlockPluMenuRptDetail,
        slpReportDuplicateRecords,
        slpReportInvalidRecords,
        slpReportPriceSigns,
        slpReportMenuMissingPlus,
        slpReportTraceabilityFunctSelf,
        slpReportTraceabilityProdSetting,
        slpReportTraceabilityRetailSetting,
        slpReportFontHardVersion,
        slpReportFontPurchases,
        slpReportIPLVersion,
        slpReportScaleModelVersion,
        slpReportScaleMemoryUtilization,
        slpReportPluMenuPieceWt,
        slpReportMenuUsageNutritional,
        // Named by SlpMain (092)
        PLU_SALES,
        PRODUCTION_TOTAL_ON_SCALE,
        // Named by Teltavik.Slp.AppLogic (001): scale report buttons
        NutritionReport,
        IngredientSequenceReport,
    };
    #endregion
    
    #region enum SlpLabelSelectCriteria
    /// <summary>
    /// PluNo is 0 and DepartmentCode 1, so SlpLabelSelectCriteria_End is 2.
    /// </summary>
    public enum SlpLabelSelectCriteria
    {
        PluNo = 0,
        DepartmentCode,
        SlpLabelSelectCriteria_End,
        /// <summary>
        /// PluCode is a second name for PluNo (0), so parsing either name gives the same value.
        /// </summary>
        PluCode = PluNo,
    };
    #endregion

    #region Utility Enums
    #region enum SlpRequestServiceTrigger
    /// <summary>
    /// Stop is 0, Start 1, Restart 2 and ServerHost 3; there is no end marker.
    /// </summary>
    public enum SlpRequestServiceTrigger
    {
        Stop = 0,
        Start,
        Restart,
        ServerHost
    }
    #endregion
    #endregion
    #endregion
}

namespace Teltavik.Slp.ScaleDb
{
    #region enum SlpLabelProp
    /// <summary>
    /// Every value is set explicitly and the end marker is 77, so a new property takes 77 and moves
    /// the marker up.
    /// </summary>
    public enum SlpLabelProp
    {
        /// <summary>
        /// Every value up to the marker is pinned, so inline positions can be checked directly
        /// against the numbers.
        /// </summary>
        UserDefined         = 0,
        FontSize            = 1,
        FontType            = 2,
        Orientation         = 3,
        Pitch               = 4,
        Justify             = 5,
        NumDigits           = 6,
        ZeroSupress         = 7,
        UnitCode            = 8,
        TextId              = 9,
        LineWidth           = 10,
        LineBox             = 11,

        HorizVert           = 12,
        ImageId             = 13,
        ImageClr            = 14,

        BcHeight            = 15,
        BcWidth             = 16,

        RMargin             = 17,
        LMargin             = 18,

        BarMag              = 19,
        OCR                 = 20,
        BarHeight           = 21,
        BarWidth            = 22,


        DateFlag            = 23,
        TimeFlag            = 24,
        TimeSymbol          = 25,

        Print               = 26,

        Y                   = 27,
        X                   = 28,
        Height              = 29,
        Width               = 30,

        ByteFiller          = 31,
        TwoByteFiller       = 32,

        UsrDef2Byte         = 33,
        UsrDefBitField      = 34,

        DecPtPos            = 35,

        XendPos             = 36,
        YendPos             = 37,

        LineType            = 38,
        DateFormat          = 39,

        ImageScaling        = 40,
        SubLabelByte        = 41,
        DateSymbol          = 42,
        ImageSelection      = 43,

        CharSet             = 44,

        Overlap             = 45,

        ForeColor           = 46,
        BackColor           = 47,
        EffectsColor        = 48,
        BracketColor        = 49,
        StrikeoutColor      = 50,
        PopColor            = 51,
        
        Color               = 52,

        OverflowFlag        = 53,

        OCR_StartStopChar   = 54,

        AsianChar           = 55,

        EnlargeDir          = 56,
        Correction          = 57,
        BarRatio            = 58,
        PrintFnc1           = 59,
        BarPrintType        = 60,
        BarCodeModel        = 61,
        ErrorCorrectRatio   = 62,
        BarCodeRange        = 63,
        TextPrintData       = 64,
        AssemblyPattern     = 65,
        DecPtSymb           = 66,
        LogoType            = 67,
        Code128Digits       = 68,
        QR_CodeModel        = 69,
        CD                  = 70,
        StartCharacter      = 71,
        StopCharacter       = 72,
        FormatNo            = 73,
        BarcodeType         = 74,
        SubLabelCode        = 75,
        IndirectFormat      = 76,
        SlpLabelProp_End    = 77,
        // Named by Teltavik.Slp.SlpAdvanceTools (010)
        BarNoOfDigits,
        BarWidthUnits,
        BwaOffsetForMetIC,
        DescTableId,
        DestDept,
        FontId,
        ItemCodeLabelNo1,
        ItemCodeLabelNo2,
        LIF_RIB_NO,
        LP_QUANTITYORDER,
        LabelFormatOffset,
        LineX1,
        LineY1,
        Logo,
        PrinterDetect,
        PrinterDetectThreshold,
        RetailPriceColspan,
        RetailPriceIndicator,
        RetailPriceRowspan,
        RetailPriceSelect,
        SLP_LABEL_UNIT_FONT_ID,
        ShroudSelect,
        ShroudValue,
        TextData,
        TimeDigits,
        UnitPackFormat,
        WPriceMontaSelect,
    };
    #endregion

    #region enum SubLabels (stands for Sub-Label Number)
    /// <summary>
    /// The first sub-label is 0, so LAB_SUB_n has the value n minus 1, and LAB_SUB_END (8) is the
    /// count.
    /// </summary>
    public enum SubLabels
    {
        LAB_SUB_1 = 0,
        LAB_SUB_2,
        LAB_SUB_3,
        LAB_SUB_4,
        LAB_SUB_5,
        LAB_SUB_6,
        LAB_SUB_7,
        LAB_SUB_8,
        LAB_SUB_END
    };
    #endregion
    #region enum dbType
    /// <summary>
    /// dbByte is 0, so an unset dbType reads as dbByte; dbNone is not the zero value but 9.
    /// </summary>
    public enum dbType
    {
        dbByte = 0,
        dbShortInt,
        dbInteger,
        /// <summary>
        /// dbDecimal is 3 and dbText 4, though they share one line.
        /// </summary>
        dbDecimal, dbText,
        dbLongBinary,
        dbDate,
        dbBinImage,
        dbAscii,
        dbNone,
        dbLong,
        dbSingle,
    };
    #endregion
    #region enum SlpPrintIdMeaning
    /// <summary>
    /// None is 0, ProductName through ExtraMessage take 1 to 5, and SlpPrintIdMeaning_End is 6.
    /// </summary>
    public enum SlpPrintIdMeaning
    {
        None = 0,
        ProductName,
        StoreName,
        Pop,
        Decimal,
        ExtraMessage,
        SlpPrintIdMeaning_End,
        // Named by Teltavik.Slp.SlpAdvanceTools (010)
        Filler,
        GraphicInset,
        LogoMap,
    };
    #endregion
}
