/*
 * Defines the numeric identifiers for scale configuration. CONFIG_FIELDS names single settings,
 * the *FieldType enums group settings for each model family, and the *UiPage enums name the pages.
 * Each enum has an *_End member whose value equals the number of members declared before it, so it
 * gives their count. Values are implicit and follow declaration order, so inserting or reordering
 * a member renumbers every member after it. Members placed after an *_End marker, or given
 * explicit values such as 2000 or 4000, fall outside those counted ranges.
 */
namespace Teltavik.Slp.ScaleDb
{
    /// <summary>
    /// Settings run from PosFlag = 0 to JulianDateFlag = 124, so CONFIG_FIELDS_End is 125; for
    /// example LoginPassword is 42, IpAddr is 43 and Server is 46.
    /// </summary>
    public enum CONFIG_FIELDS
    {
        PosFlag = 0,
        TenDigitFlag,
        BarcodeType,
        PoscodeType,
        BarcodeTypeITF,
        ManufactureCode,
        MachineNo,
        Code128Type,
        BarcodeTypeITF22,
        PositionJan08,
        PositionJan13,
        PositionDept,
        PositionGroup,
        DateFlag1,
        ShelfLife,
        PackedTimeFlag,
        ExpiryTimeFlag,
        BestBeforeFlag,
        BestBeforeDate,
        UnitType,
        TareSelFlag,
        StoreNo,
        SafeHandlingFlag,
        Logo1,
        Logo2,
        SafeHandlingImage,
        PackDateFlag,
        PriceFlag,
        UnitPriceFlag,
        WeightFlag,
        TareFlag,
        TaxRate,
        PLUSelect,
        TotalSumUpFlag,
        ForcedTareFlag,
        OpenPrice,
        DefaultPLU,
        ContLblPrintFlag,
        StoreAddrPrintFlag,
        TitlePrintFlag,
        HeadCheck,
        LoginName,
        LoginPassword,
        /// <summary>
        /// TCP-IP/IP Address
        /// </summary>
        IpAddr,
        /// <summary>
        /// TCP-IP/IP Address
        /// </summary>
        Gateway,
        /// <summary>
        /// TCP-IP/IP Address
        /// </summary>
        SubNetMask,
        /// <summary>
        /// TCP-IP/IP Address
        /// </summary>
        Server,
        /// <summary>
        /// Numbering continues straight on from Server, so EthernetMode is 47; the doc comments
        /// above do not affect the values.
        /// </summary>
        EthernetMode,
        MacAddr,
        Dhcp,
        PeelSensorFlag,
        PLURegFlag,
        CommodityFlag,
        PresetKeyFlag,
        StoreAddress,
        DateFlag2,
        ExtraMessage,
        DefaultPLUFlag,
        ItemList,
        RS232CComm,
    	/// <summary>
    	/// ExtraMsg2 is 60; the different indentation from here on has no effect on numbering.
    	/// </summary>
    	ExtraMsg2,
    	CouponMsg,
    	ExtraMsg3,
    	TCPIPComm,
    	Operator,
    	TitleMsg,
    	AdvertMsg,

    	/// <summary>
    	/// The blank line does not break the sequence: DeptName is 67, directly after AdvertMsg at
    	/// 66.
    	/// </summary>
    	DeptName,
    	GroupName,
    	Nutrition,
    	PopMsg,
    	PriceChange,
    	ItemClearTimer,
    	FuncKeyFlags,
    	Password,
    	RegModePassword,
    	TotalModePassword,
    	SubModePassword,
    	SetupModePassword,
    	TarePassword,
    	FixedLogoNo,
    	RoundingFlag,
    	BarCodeDataFlag,
    	MachineType,
    	/// <summary>
    	/// DstOffset is 84; the daylight-saving start and end are each split into five fields, year
    	/// through minute, valued 85–89 and 90–94.
    	/// </summary>
    	DstOffset,
    	DstStartYear,
    	DstStartMon,
    	DstStartDay,
    	DstStartHour,
    	DstStartMin,
    	DstEndYear,
    	DstEndMon,
    	DstEndDay,
    	DstEndHour,
    	DstEndMin,
    	SubTotalFormatNo,
    	LabelFormatNo,
    	LabelLength,
    	LabelWidth,
    	LabelSensor,
    	WeeklyTotals,
    	MonthlyTotals,
    	StoreNoFlag,
    	MachineNoFlag,
    	BatchTotals,
    	SecondPrintFmt,
    	TotalsFmt1,
    	TotalsFmt2,
        /// <summary>
        /// PLUSelect4000 is 108, which makes SelectedCassette 110.
        /// </summary>
        PLUSelect4000,
        PeelSensorDist,
        SelectedCassette,
        Campaign,
        TaxMode,
        VAT,
        VAT1,
        SaleMode,
        ReceiptNo,
        ReceiptMessageNo,
        Phase3StartDate,
        Phase3StartTime,
        Phase4StartDate,
        Phase4StartTime,
        DefaultPluCurrency,
        BarcodeCurrencyType,
        JulianDateFlag,


        /// <summary>
        /// Equals 125, the count of settings above it; adding a setting before it raises this value
        /// and renumbers later settings.
        /// </summary>
        CONFIG_FIELDS_End,



        /// <summary>
        /// The jump to 2000 puts the members after it at 2001 (AD_KEY_RANGES) through 2021
        /// (SELECTED_CASSETTE), clear of the 0–125 range.
        /// </summary>
        UserDefined = 2000,
        // Named by Teltavik.Slp.SlpAdvanceTools (010)
        AD_KEY_RANGES,
        BEST_BEFORE_DAY1,
        BEST_BEFORE_DAY2,
        BEST_BEFORE_MTH1,
        BEST_BEFORE_MTH2,
        BEST_BEFORE_TIME1,
        BEST_BEFORE_TIME1_MIN,
        BEST_BEFORE_TIME2,
        BEST_BEFORE_TIME2_MIN,
        BEST_BEFORE_YR1,
        BEST_BEFORE_YR2,
        FUNC_KEY_1,
        KG_PLUR_FIXED_TIME,
        KG_PLUR_FIXED_YR,
        LABEL_NO,
        NON_YARGE_MODEL,
        NON_YARGE_MODEL_2,
        NON_YARGE_MODEL_3,
        PLUR_FIXED_TIME,
        PLUR_FIXED_YR,
        /// <summary>
        /// SELECTED_CASSETTE (2021) is a separate member from SelectedCassette (110); the two
        /// spellings have different values.
        /// </summary>
        SELECTED_CASSETTE,
    };

    /// <summary>
    /// Filler is 0 and PluFile is 4, so ConfigFieldType_End is 5.
    /// </summary>
    public enum ConfigFieldType
    {
        Filler = 0,
        General,
        RomSwitch,
        Cassette,
        PluFile,

        ConfigFieldType_End,

    };

    /// <summary>
    /// Groups run from Filler 0 to TotalPrintSetting 13, with the end marker at 14. Reusing the
    /// name ConfigFieldType_End is legal because each enum scopes its own members.
    /// </summary>
    public enum ConfigNet4FieldType
    {
        Filler = 0,
        GeneralSystem,
        GeneralAdjust,
        KeyLock_DisplayKey,
        KeyLock_FunctionKey,
        KeyLock_StrokeKey,
        PluOverwrite,
        DataDist_Data,
        DataDist_Machine,
        PresetReport_Cumulative,
        PresetReport_Daily,
        PresetReport_Weekly,
        DataStorageTotalAdd,
        TotalPrintSetting,

        ConfigFieldType_End,

    };

    /// <summary>
    /// From KeyLock_DisplayKey onward the names match ConfigNet4FieldType, but the values are one
    /// higher here: KeyLock_DisplayKey is 4 here and 3 there. Casting one enum to the other by
    /// integer value does not keep the name.
    /// </summary>
    public enum ConfigNet4UiPage
    {
        None = 0,

        SetupPage,
        AdjustPage,
        MiscPage,
        KeyLock_DisplayKey,
        KeyLock_FunctionKey,
        KeyLock_StrokeKey,
        PluOverwrite,
        DataDist_Data,
        DataDist_Machine,
        PresetReport_Cumulative,
        PresetReport_Daily,
        PresetReport_Weekly,
        DataStorageTotalAdd,
        TotalPrintSetting,

        ConfigUiPage_End
    }

    /// <summary>
    /// Pages run from None 0 to Cassette 7.
    /// </summary>
    public enum ConfigUiPage
    {
        None = 0,
        SetupPage,
        MiscPage,
        TcpIpSet,
        PLUFileSelection,
        RomSwitchSet,
        ProgramSelect,
        Cassette,
        /// <summary>
        /// The end marker is 8. PAGE_PALLETWT follows it and is therefore 9, outside the counted
        /// range.
        /// </summary>
        ConfigUiPage_End,
        // Named by Teltavik.Slp.SlpAdvanceTools (010)
        PAGE_PALLETWT,
    }

    /// <summary>
    /// Filler is 0 and General is 1, then KeyLock_DisplayKey 2 through PresetReport_Weekly 10, with
    /// the end marker at 11.
    /// </summary>
    public enum ConfigUni3FieldType
    {
        Filler = 0,
        General,
        KeyLock_DisplayKey,
        KeyLock_FunctionKey,
        KeyLock_StrokeKey,
        PluOverwrite,
        DataDist_Data,
        DataDist_Machine,
        PresetReport_Cumulative,
        PresetReport_Daily,
        PresetReport_Weekly,


        ConfigFieldType_End,

    };

    /// <summary>
    /// Where the field-type enum has the single General, this enum has SetupPage and MiscPage. Each
    /// shared name is therefore one higher here, for example KeyLock_DisplayKey is 3 against 2; the
    /// end marker is 12.
    /// </summary>
    public enum ConfigUni3UiPage
    {
        None = 0,
        SetupPage,
        MiscPage,
        KeyLock_DisplayKey,
        KeyLock_FunctionKey,
        KeyLock_StrokeKey,
        PluOverwrite,
        DataDist_Data,
        DataDist_Machine,
        PresetReport_Cumulative,
        PresetReport_Daily,
        PresetReport_Weekly,


        ConfigUiPage_End
    }

    /// <summary>
    /// Has the same members and values as ConfigUni3FieldType, 0 to 10 with the end marker at 11,
    /// but it is a distinct type.
    /// </summary>
    public enum ConfigUni7FieldType
    {
        Filler = 0,
        General,
        KeyLock_DisplayKey,
        KeyLock_FunctionKey,
        KeyLock_StrokeKey,
        PluOverwrite,
        DataDist_Data,
        DataDist_Machine,
        PresetReport_Cumulative,
        PresetReport_Daily,
        PresetReport_Weekly,


        ConfigFieldType_End,

    };

    /// <summary>
    /// Matches ConfigUni3UiPage value for value, 0 to 11 with the end marker at 12.
    /// </summary>
    public enum ConfigUni7UiPage
    {
        None = 0,
        SetupPage,
        MiscPage,
        KeyLock_DisplayKey,
        KeyLock_FunctionKey,
        KeyLock_StrokeKey,
        PluOverwrite,
        DataDist_Data,
        DataDist_Machine,
        PresetReport_Cumulative,
        PresetReport_Daily,
        PresetReport_Weekly,


        ConfigUiPage_End
    }

    /// <summary>
    /// The four members are valued 0 to 3, with the end marker at 4; MstDisSys0_UserDefine at 2
    /// pushes MstDisSys0_machineAddr to 3.
    /// </summary>
    public enum DATADIST_MACHINE_CONFIG_FIELDS
    {
        MstDisSys0_machineNo,
        MstDisSys0_sendFlag,
        MstDisSys0_UserDefine, //SLAP 內部使用，表格不顯示（一個 Master 送多個，但 Server 不一樣時)
        MstDisSys0_machineAddr,
        //內部顯示，顯示給 User 看
        //Machine 列表中的 Server欄位

        DATADIST_MACHINE_CONFIG_FIELDS_End,

    };

    /// <summary>
    /// Leaves out MstDisSys0_UserDefine, so MstDisSys0_machineAddr is 2 here but 3 in
    /// DATADIST_MACHINE_CONFIG_FIELDS, and the end marker is 3.
    /// </summary>
    public enum DATADIST_MACHINE_NET4_CONFIG_FIELDS
    {

        MstDisSys0_machineNo,
        MstDisSys0_sendFlag,
        MstDisSys0_machineAddr,
        //內部顯示，顯示給 User 看
        //Machine 列表中的 Server欄位


        DATADIST_MACHINE_NET4_CONFIG_FIELDS_End,

    };

    /// <summary>
    /// Sixteen slots valued 0–15, the number in each name equal to its value, with the end marker
    /// at 16.
    /// </summary>
    public enum DATA_STORAGE_TOTAL_ADD
    {
        DataStorageTotalAdd0,
        DataStorageTotalAdd1,
        DataStorageTotalAdd2,
        DataStorageTotalAdd3,
        DataStorageTotalAdd4,
        DataStorageTotalAdd5,
        DataStorageTotalAdd6,
        DataStorageTotalAdd7,
        DataStorageTotalAdd8,
        DataStorageTotalAdd9,
        DataStorageTotalAdd10,
        DataStorageTotalAdd11,
        DataStorageTotalAdd12,
        DataStorageTotalAdd13,
        DataStorageTotalAdd14,
        DataStorageTotalAdd15,

        DATA_STORAGE_TOTAL_ADD_FIELDS_End,
    };

    /// <summary>
    /// Ninety-nine flags, MasterFlag0 = 0 through MasterFlag98 = 98, so
    /// DATADIST_DATA_CONFIG_FIELDS_End is 99.
    /// </summary>
    public enum DATADIST_DATA_CONFIG_FIELDS
    {
        MasterFlag0,
        MasterFlag1,
        MasterFlag2,
        MasterFlag3,
        MasterFlag4,
        MasterFlag5,
        MasterFlag6,
        MasterFlag7,
        MasterFlag8,
        MasterFlag9,
        MasterFlag10,
        MasterFlag11,
        MasterFlag12,
        MasterFlag13,
        MasterFlag14,
        MasterFlag15,
        MasterFlag16,
        MasterFlag17,
        MasterFlag18,
        MasterFlag19,
        MasterFlag20,
        MasterFlag21,
        MasterFlag22,
        MasterFlag23,
        MasterFlag24,
        MasterFlag25,
        MasterFlag26,
        MasterFlag27,
        MasterFlag28,
        MasterFlag29,
        MasterFlag30,
        MasterFlag31,
        MasterFlag32,
        MasterFlag33,
        MasterFlag34,
        MasterFlag35,
        MasterFlag36,
        MasterFlag37,
        MasterFlag38,
        MasterFlag39,
        MasterFlag40,
        MasterFlag41,
        MasterFlag42,
        MasterFlag43,
        MasterFlag44,
        MasterFlag45,
        MasterFlag46,
        MasterFlag47,
        MasterFlag48,
        MasterFlag49,
        MasterFlag50,
        MasterFlag51,
        MasterFlag52,
        MasterFlag53,
        MasterFlag54,
        MasterFlag55,
        MasterFlag56,
        MasterFlag57,
        MasterFlag58,
        MasterFlag59,
        MasterFlag60,
        MasterFlag61,
        MasterFlag62,
        MasterFlag63,
        MasterFlag64,
        MasterFlag65,
        MasterFlag66,
        MasterFlag67,
        MasterFlag68,
        MasterFlag69,
        MasterFlag70,
        MasterFlag71,
        MasterFlag72,
        MasterFlag73,
        MasterFlag74,
        MasterFlag75,
        MasterFlag76,
        MasterFlag77,
        MasterFlag78,
        MasterFlag79,
        MasterFlag80,
        MasterFlag81,
        MasterFlag82,
        MasterFlag83,
        MasterFlag84,
        MasterFlag85,
        MasterFlag86,
        MasterFlag87,
        MasterFlag88,
        MasterFlag89,
        MasterFlag90,
        MasterFlag91,
        MasterFlag92,
        MasterFlag93,
        MasterFlag94,
        MasterFlag95,
        MasterFlag96,
        MasterFlag97,
        MasterFlag98,


        DATADIST_DATA_CONFIG_FIELDS_End,

    };

    /// <summary>
    /// Settings run from Contro_l_Part = 0 to HeatFinshTime = 68, so the end marker is 69; for
    /// example SELF_IP_ADDRESS is 4 and WIFI_SSID is 48.
    /// </summary>
    public enum GENERAL_ADJUST_CONFIG_FIELDS
    {
        Contro_l_Part = 0,
        Network_No,
        MACHINE_NO,
        CR_CSIS_MODE,
        SELF_IP_ADDRESS,
        SUB_NET_MASK,
        DEFAULT_GATEWAY,
        DNS1_SERVER_ADDRESS,
        DNS2_SERVER_ADDRESS,
        SLPV_PC_IP_ADDRESS,
        SLPV_PORT_No,
        SELF_PORT_No,
        CSIS_MASTER_IP_ADDRESS,
        CSIS_MASTER_PORT_No,
        CSIS_SAT_PORT_No,
        CSIS_ONLINE_MODE,
        PLU_REFER,
        PLU_SYNC,
        MACHINE_TYPE,
        WRAPPER_JOIN,
        CAMERA_JOIN,
        PASTER_JOIN,
        SCALE_JOIN,
        PRINTER1_JOIN,
        PRINTER2_JOIN,
        POP_PRINTER_JOIN,
        UNDER_PRINTER_JOIN,
        RS232C_Dsub9_JOIN,
        RS232C_Din8_JOIN,
        CONTAINER_PRINTER_JOIN,
        REPORT_PRINTER_JOIN,
        PP_PRINTER_JOIN,
        LF_DISPLAY_JOIN,
        LF_JOIN,
        SAFE_JOIN,
        CONVEYOR_JOIN,
        SEAL_HEATER_POWER,
        SEAL_HEATER_TEMP,
        FILM_TENSION,
        FILM_MATERIAL,
        FILM_CENTERING_ADJ,
        FILM_LENGTH_ADJ,
        FAN_HEATER_POWER,
        FAN_HEATER_TEMP,
        SALES_MODE,
        MODEL_TYPE,
        WIFI_VER,
        WIFI_MAC,
        WIFI_SSID,
        WIFI_type,
        WIFI_TX_RATE,
        WIFI_CHANNEL,
        WIFI_SECURITY,
        WIFI_AUTHENTICATION,
        WIFI_ENCRYPTION,
        WIFI_KEY_INDEX,
        WIFI_KEYTYPE,
        WIFI_KEYSTR,
        WMNANO_JOIN,
        WRAPPER_TYPE,
        /// <summary>
        /// TEMPDISP (60) and TempDisp (66) are separate members, because C# names are
        /// case-sensitive.
        /// </summary>
        TEMPDISP,
        FILM_MOTOR_TRQ,
        SoundVolume,
        SoundMute,
        KeyboardJoin,
        BeepVolume,
        TempDisp,
        HeatStartTime,
        HeatFinshTime,

        GENERAL_ADJUST_CONFIG_FIELDS_End,
        /// <summary>
        /// UserDefined = 4000 lies far above the end marker at 69, outside the counted range.
        /// </summary>
        UserDefined = 4000
    };

    /// <summary>
    /// The two titles are 0 and 1, so FieldTitle_End is 2.
    /// </summary>
    public enum FieldTitle
    {
        NewFieldTitle,
        EditFieldTitle,

        FieldTitle_End,

    };
}
