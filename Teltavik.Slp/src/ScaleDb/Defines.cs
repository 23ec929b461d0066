/*
 * Defines the integer codes that the scale-database code works with: kinds of received scale data,
 * database events, machine types, header and print orientation, label item kinds, label setup
 * field kinds, and index sets for key-lock and preset configuration fields. Every enum is
 * int-backed. Apart from a few explicit values (Unknown = -1, Bench = 20, and the Orientation and
 * LabelSetupType values), each member is one more than the one before it, so its value depends on
 * its position. Several enums carry an *_End member after their last ordinary member. Where
 * numbering starts at zero, that member equals the count of members before it and can bound a loop
 * or array. ScaleReceiveID and SlpItemType place more members after that marker.
 */
namespace Teltavik.Slp.ScaleDb
{
	/// <summary>
	/// NonVersionWithoutLfcTransTypeを除くTransType
	/// </summary>
	public enum ScaleReceiveID
	{
		/// <summary>
		/// Values run from 0 with no gaps, so each member equals its position. The trailing numeric
		/// comments (26 for FieldTitles, 98 for WMMICRO_Tray) hold only while nothing is inserted
		/// or removed above them. Any insertion renumbers every later member, including
		/// ScaleReceiveID_End and the whole block after it.
		/// </summary>
		Plu = 0,       // 未使用
		Store,         // 未使用
		ExMsg,
		ExMsg2,
		ExMsg3,
		Coupon,        // 未使用
		Preset,        // 未使用
		LabelFormat,
		Logo,
		ErrorLog,
		BatchLabel,
		Nutrition,
		Spare,
		Operator,
		PluProd,
		NextDayProd,
		RewrapProd,
		HourlyProd,
		OpProdOld,
		OpProd,
		ThermConfig,
		HeadDist,
		LabelSensor,
		FreeMem,
		ProgId,
		Program,
		FieldTitles,   //26 Field title force loaded
		Campaign,      //27
		ScrollMsg,     //28
		Config,
		BatchProd,
		PopMsg, //31
		Comment, //32
		/// <summary>
		/// Spare1 is 33, the slot that ScaleReceive_IDs gives to StoreInfo. From FreeMsg6 (39)
		/// onward the two enums no longer agree, so an int cast between them keeps the same name
		/// only for 0 to 38, and not for 7 or 33.
		/// </summary>
		Spare1, //33
		FreeMsg1, //34
		FreeMsg2, //35
		FreeMsg3, //36
		FreeMsg4, //37
		FreeMsg5, //38
		FreeMsg6, //39
		FreeMsg7, //40
		FreeMsg8, //41
		FreeMsg9, //42
		FreeMsg10, //43
		FreeMsg11, //44
		FreeMsg12, //45
		FreeMsg13, //46
		FreeMsg14, //47
		FreeMsg15, //48
		/// <summary>
		/// FreeMsgName is 49 here but 39 in ScaleReceive_IDs, because this enum has ten extra
		/// slots, FreeMsg6 to FreeMsg15, ahead of it.
		/// </summary>
		FreeMsgName, //49
		Ingred, //50
		Origin, //51
		StorageTemp, //52
		StorageInstructions, //53
		Dept, //54
		Group, //55
		PriceChange, //56
		MemoKey, // 57
		IndexKey, // 58
		Tray, //59
		DeptProd, //60
		GroupProd, //61
		HeadStatus, //62
		SrImage, //63
		CassetteSetting, //64
		LabelSpecSetting,//65
		AdMsgCombo,//66
		Uni7Presets,//67
		Uni7SelfPresets,//68
		UnitType,// 69
		Password,// 70
		CookingTime, //71
		SchemeTable,//72 EF05
		GenTable,//73 EF06
		LookupTable,//74 EF07
		LookupData,//75 EF08
		TraceabilityData,//76 EF09
		MinceTraceabilityData, //77
		Uni7Image,//78
		CouponPrice, // 79
		SystemMasterOne,//80
		SystemMasterTwo,//81
		PrintPosition,//82
		Tax,//83
		ReceiptDescriptions,//84
		WMNANO_Tray,//85
		WMAI_Tray,//86
		Uni3Presets,//87 uni3プリセット
		Uni3SelfPresets,//88 uni3セルフプリセット
		Net4Image,//89 net4プリセット
		Net4PresetConfig,//90
		Net4Preset,//91 
		Scheduler,//92
		RankMaster,//93
		CustomBarcode,//94
		ScaleConfigAdjust,//95 
		Uni8Image,//96
		Uni10Image,//97
		WMMICRO_Tray,//98
		/// <summary>
		/// ScaleReceiveID_End evaluates to 99, the count of members from Plu through WMMICRO_Tray.
		/// A loop or array bounded by it covers exactly those IDs and never reaches ProdPrgPres or
		/// anything after it.
		/// </summary>
		ScaleReceiveID_End,
		//---以上は従来のIDをそのまま使用----

		//---ここより、従来とは別の採番とし、ネットワークでは通信相手のPドラの条件から、上記IDを導き出す方法です。
		// SLP3 backup record kinds, mapped to the IDs above when a backup is restored
		ProdPrgPres,
		ProdPrgOffPres,
		NutMsgPres,
		GraphPres,
		LogoPrintItemPres,
		LogoPrintDataPres,
		StoreSetting,
		CarouselPgm,
		PatternPrg,
		FilterPrg,
		FilterPresInfo,
		WrapperWriteArea,
		KeySetting,
		ItemDescriptPres,
		// Named by Teltavik.Slp.SlpAdvanceTools (010)
		ADMESSAGE,
		ADVERTISE,
		ALL_MASTER_BACKUP_RESTORE_INFO_NET,
		BTLANGUAGE,
		/// <summary>
		/// Names here match earlier members only up to letter case. C# names are case-sensitive, so
		/// Campaign (27) and CAMPAIGN (118), or Coupon (5) and COUPON (120), are distinct values.
		/// </summary>
		CAMPAIGN,
		CLOCK,
		COUPON,
		DATE_TIME,
		EXTRA1,
		EXTRA2,
		EXTRA3,
		EXTRA4,
		EXTRA5,
		EXTRANAME,
		GTYPE7DEP,
		GTYPE7GROUP,
		HDD_INFO_NET,
		KEYTYPE,
		LABEL,
		LABELABT,
		LANGUAGE_BACKUP_RESTORE_INFO_NET,
		LNLANGUAGE,
		LOGO,
		MACHINENUM,
		MEAT,
		NOTICE,
		NUTRITION,
		OPERATOR,
		OPTIONFUNC,
		PLU,
		PLUCASHIER,
		POPMESSAGE,
		SAFETYSWITCH,
		SCALECONFIGURATION,
		/// <summary>
		/// SCALE_RECEIVE_ID_NUM is an ordinary member with value 148. Unlike ScaleReceiveID_End, it
		/// does not sit at the end and does not equal the member count of 160.
		/// </summary>
		SCALE_RECEIVE_ID_NUM,
		SCLOKPIECELIMIT,
		SCLOKPRICELIMIT,
		SCLOKWEIGHTLIMIT,
		SEND_SYSTEM_INFO_SW2_NET,
		SHOP,
		STARTIMAGE,
		SYSTEM_INFORMATION_SW1,
		SYSTEM_INFO_SW2,
		SYSTEM_INFO_SW2_NET,
		TOUCH_CALIBRATION,
		WLANKEY1,
	}

	//---データベースでの、通信相手の機種を抜きだすIDに対しひも付ける、もう一つのID---
	public enum ScaleReceive_IDs
	{
		/// <summary>
		/// Numbered from 0 like ScaleReceiveID, and identical to it for 0 to 32 except that slot 7
		/// is named Label rather than LabelFormat. After that the two differ: this enum has only
		/// five FreeMsg slots, and KeyImage (51), which ScaleReceiveID lacks.
		/// </summary>
		Plu = 0,       // 未使用
		Store,         // 未使用
		ExMsg,
		ExMsg2,
		ExMsg3,
		Coupon,        // 未使用
		Preset,        // 未使用
		Label,
		Logo,
		ErrorLog,
		BatchLabel,
		Nutrition,
		Spare,
		Operator,
		PluProd,
		NextDayProd,
		RewrapProd,
		HourlyProd,
		OpProdOld,
		OpProd,
		ThermConfig,
		HeadDist,
		LabelSensor,
		FreeMem,
		ProgId,
		Program,
		FieldTitles,   //26 Field title force loaded
		Campaign,      //27
		ScrollMsg,     //28
		Config,
		BatchProd,
		PopMsg, //31
		Comment, //32
		StoreInfo, //33
		FreeMsg1, //34
		FreeMsg2, //35
		FreeMsg3, //36
		FreeMsg4, //37
		FreeMsg5, //38
		FreeMsgName, //39
		Ingred, //40
		Origin, //41
		StorageTemp, //42
		StorageInstructions, //43
		Dept, //44
		Group, //45
		MemoKey, // 46
		IndexKey, // 47
		Tray, //48
		DeptProd, // 49
		GroupProd, // 50
		KeyImage, // 51
		HeadStatus,//52
		CassetteSetting, //53
		LabelSpecSetting, //54
		AdMsgCombo, //55
		/// <summary>
		/// ScaleReceive_IDs_End evaluates to 56, the member count. AdMsgCombo is 55 here but 66 in
		/// ScaleReceiveID, so values of the two enums cannot be exchanged by number.
		/// </summary>
		ScaleReceive_IDs_End,
	}

	//EX-V(TeltavikServer) SideViewer データベースの状態
	public enum SlpDbEventId
	{
		/// <summary>
		/// None is 0, so a default-initialised SlpDbEventId field or variable reads as None until
		/// Save (1) is assigned.
		/// </summary>
		None = 0,
		Save,
	}

	public enum MachineTypeOf880Auto
	{
		/// <summary>
		/// Unknown is explicitly -1, which puts Manual1Printer at 0. A default-initialised value of
		/// this enum is therefore Manual1Printer, not Unknown, so Unknown has to be assigned
		/// explicitly wherever it is meant.
		/// </summary>
		Unknown = -1,
		Manual1Printer,
		Manual2Printer,
		Auto1Printer,
		Auto2Printer,
		DP,
		StandAlone,
		IP,
		/// <summary>
		/// Bench restarts numbering at 20, leaving 7 to 19 unnamed between IP (6) and Bench, and
		/// the following members run from Elevator 21 to Bakery 25. Casting an int in that gap
		/// yields an unnamed value, for which Enum.IsDefined returns false.
		/// </summary>
		Bench = 20,
		Elevator,
		PoleOrShortPole,
		SelfService,
		Hanging,
		Bakery
	};

	//実はUni7系は基準位置が異なり、クラシックは0、最近は3だが、
	//品種はクラシック。判定方法もなしのため、2つに分けている。
	public enum OrientationForHeader
	{
		/// <summary>
		/// Values are 0, 1 and 2, which do not line up with Orientation, where OrientNormal is 1.
		/// Casting Reverse (2) to Orientation gives Orient90, so an int cast between the two
		/// changes the meaning.
		/// </summary>
		Normal = 0,
		OldScaleFixedValue,// Scale-Win Soften 2019 only dummy value because old scale always Orientation = 2 at Plu
		Reverse
	}

	public enum SlpItemType
	{
		/// <summary>
		/// FixedText through CompLink3 take 0 to 13 in order. Inserting a kind among them shifts
		/// every later value, including the end marker and the members after it.
		/// </summary>
		FixedText = 0,    // 固定文字
		VariableText,     // 可変
		Numeric,
		Line,
		Image,
		Barcode,
		Date,              // 170713 DateAndTime修正＠日付をData型ラベルとして通信
		JulianDate,
		Time,
		UserDefined,
		LabelCombine,      // ラベル合成
		CompLinkPick,
		CompLinkGive,
		CompLink3,
		/// <summary>
		/// Evaluates to 14, one past CompLink3 (13). Kinds added later must precede it.
		/// </summary>
		SlpItemType_End,   // 数値アドバイザリ
		// Named by Teltavik.Slp.SlpAdvanceTools (010)
		DateUnit,
		DescriptionUnit,
		GraphicUnit,
		ITEM_TYPE_LABELNAME,
		ITEM_TYPE_LOGO_NUMBER,
		ITEM_TYPE_PRINT_TIME,
		ITEM_TYPE_TITLE,
		ItemCode,
		ItemCodeFlex,
		NutritionalUnit,
		PriceUnit,
		QrCodeUnit,
		Reserved,
		SLP_UNIT_TYPE_TEXT,
		SalesDate,
		SubFormat,
		TextType,
		UNIT_TYPE_CPB,
		UNIT_TYPE_PRL,
		UNIT_TYPE_TEXT,
	}

	public enum Orientation
	{
		/// <summary>
		/// Numbering starts at 1, so the four orientations are 1 to 4 and Orientation_End is 5, not
		/// the count 4. The default value 0 of an Orientation field matches no member, while a loop
		/// from OrientNormal to below Orientation_End covers all four.
		/// </summary>
		OrientNormal = 1,
		Orient90 = 2,       //相対座標の移行が必要な機種　今なら2013の仕様までは確認必要。
		Orient180 = 3,
		Orient270 = 4,
		Orientation_End,
	}

	/*定義*/
	//FixedPhrase.LabSetupFieldInstrNumber に格納する値
	public enum LabelSetupType
	{
		/// <summary>
		/// Values are written out explicitly from 0 to 3, so reordering these lines leaves them
		/// unchanged. Only LabelSetupType_End (4) depends on position, and it equals the member
		/// count.
		/// </summary>
		Filler = 0,
		UnitProperties = 1,
		UnitTypes = 2,
		PrintId = 3,
		LabelSetupType_End,
	}

	public enum KEYLOCK_FUNCKEY_CONFIG_FIELDS
	{
		/// <summary>
		/// LockFuncKey0 to LockFuncKey400 are 401 members, so KEYLOCK_FUNCKEY_CONFIG_FIELDS_End is
		/// 401, not 400. An array indexed by these fields needs 401 slots, and the number in each
		/// name equals its value.
		/// </summary>
		LockFuncKey0 = 0,
		LockFuncKey1,
		LockFuncKey2,
		LockFuncKey3,
		LockFuncKey4,
		LockFuncKey5,
		LockFuncKey6,
		LockFuncKey7,
		LockFuncKey8,
		LockFuncKey9,
		LockFuncKey10,
		LockFuncKey11,
		LockFuncKey12,
		LockFuncKey13,
		LockFuncKey14,
		LockFuncKey15,
		LockFuncKey16,
		LockFuncKey17,
		LockFuncKey18,
		LockFuncKey19,
		LockFuncKey20,
		LockFuncKey21,
		LockFuncKey22,
		LockFuncKey23,
		LockFuncKey24,
		LockFuncKey25,
		LockFuncKey26,
		LockFuncKey27,
		LockFuncKey28,
		LockFuncKey29,
		LockFuncKey30,
		LockFuncKey31,
		LockFuncKey32,
		LockFuncKey33,
		LockFuncKey34,
		LockFuncKey35,
		LockFuncKey36,
		LockFuncKey37,
		LockFuncKey38,
		LockFuncKey39,
		LockFuncKey40,
		LockFuncKey41,
		LockFuncKey42,
		LockFuncKey43,
		LockFuncKey44,
		LockFuncKey45,
		LockFuncKey46,
		LockFuncKey47,
		LockFuncKey48,
		LockFuncKey49,
		LockFuncKey50,
		LockFuncKey51,
		LockFuncKey52,
		LockFuncKey53,
		LockFuncKey54,
		LockFuncKey55,
		LockFuncKey56,
		LockFuncKey57,
		LockFuncKey58,
		LockFuncKey59,
		LockFuncKey60,
		LockFuncKey61,
		LockFuncKey62,
		LockFuncKey63,
		LockFuncKey64,
		LockFuncKey65,
		LockFuncKey66,
		LockFuncKey67,
		LockFuncKey68,
		LockFuncKey69,
		LockFuncKey70,
		LockFuncKey71,
		LockFuncKey72,
		LockFuncKey73,
		LockFuncKey74,
		LockFuncKey75,
		LockFuncKey76,
		LockFuncKey77,
		LockFuncKey78,
		LockFuncKey79,
		LockFuncKey80,
		LockFuncKey81,
		LockFuncKey82,
		LockFuncKey83,
		LockFuncKey84,
		LockFuncKey85,
		LockFuncKey86,
		LockFuncKey87,
		LockFuncKey88,
		LockFuncKey89,
		LockFuncKey90,
		LockFuncKey91,
		LockFuncKey92,
		LockFuncKey93,
		LockFuncKey94,
		LockFuncKey95,
		LockFuncKey96,
		LockFuncKey97,
		LockFuncKey98,
		LockFuncKey99,
		LockFuncKey100,
		LockFuncKey101,
		LockFuncKey102,
		LockFuncKey103,
		LockFuncKey104,
		LockFuncKey105,
		LockFuncKey106,
		LockFuncKey107,
		LockFuncKey108,
		LockFuncKey109,
		LockFuncKey110,
		LockFuncKey111,
		LockFuncKey112,
		LockFuncKey113,
		LockFuncKey114,
		LockFuncKey115,
		LockFuncKey116,
		LockFuncKey117,
		LockFuncKey118,
		LockFuncKey119,
		LockFuncKey120,
		LockFuncKey121,
		LockFuncKey122,
		LockFuncKey123,
		LockFuncKey124,
		LockFuncKey125,
		LockFuncKey126,
		LockFuncKey127,
		LockFuncKey128,
		LockFuncKey129,
		LockFuncKey130,
		LockFuncKey131,
		LockFuncKey132,
		LockFuncKey133,
		LockFuncKey134,
		LockFuncKey135,
		LockFuncKey136,
		LockFuncKey137,
		LockFuncKey138,
		LockFuncKey139,
		LockFuncKey140,
		LockFuncKey141,
		LockFuncKey142,
		LockFuncKey143,
		LockFuncKey144,
		LockFuncKey145,
		LockFuncKey146,
		LockFuncKey147,
		LockFuncKey148,
		LockFuncKey149,
		LockFuncKey150,
		LockFuncKey151,
		LockFuncKey152,
		LockFuncKey153,
		LockFuncKey154,
		LockFuncKey155,
		LockFuncKey156,
		LockFuncKey157,
		LockFuncKey158,
		LockFuncKey159,
		LockFuncKey160,
		LockFuncKey161,
		LockFuncKey162,
		LockFuncKey163,
		LockFuncKey164,
		LockFuncKey165,
		LockFuncKey166,
		LockFuncKey167,
		LockFuncKey168,
		LockFuncKey169,
		LockFuncKey170,
		LockFuncKey171,
		LockFuncKey172,
		LockFuncKey173,
		LockFuncKey174,
		LockFuncKey175,
		LockFuncKey176,
		LockFuncKey177,
		LockFuncKey178,
		LockFuncKey179,
		LockFuncKey180,
		LockFuncKey181,
		LockFuncKey182,
		LockFuncKey183,
		LockFuncKey184,
		LockFuncKey185,
		LockFuncKey186,
		LockFuncKey187,
		LockFuncKey188,
		LockFuncKey189,
		LockFuncKey190,
		LockFuncKey191,
		LockFuncKey192,
		LockFuncKey193,
		LockFuncKey194,
		LockFuncKey195,
		LockFuncKey196,
		LockFuncKey197,
		LockFuncKey198,
		LockFuncKey199,
		LockFuncKey200,
		LockFuncKey201,
		LockFuncKey202,
		LockFuncKey203,
		LockFuncKey204,
		LockFuncKey205,
		LockFuncKey206,
		LockFuncKey207,
		LockFuncKey208,
		LockFuncKey209,
		LockFuncKey210,
		LockFuncKey211,
		LockFuncKey212,
		LockFuncKey213,
		LockFuncKey214,
		LockFuncKey215,
		LockFuncKey216,
		LockFuncKey217,
		LockFuncKey218,
		LockFuncKey219,
		LockFuncKey220,
		LockFuncKey221,
		LockFuncKey222,
		LockFuncKey223,
		LockFuncKey224,
		LockFuncKey225,
		LockFuncKey226,
		LockFuncKey227,
		LockFuncKey228,
		LockFuncKey229,
		LockFuncKey230,
		LockFuncKey231,
		LockFuncKey232,
		LockFuncKey233,
		LockFuncKey234,
		LockFuncKey235,
		LockFuncKey236,
		LockFuncKey237,
		LockFuncKey238,
		LockFuncKey239,
		LockFuncKey240,
		LockFuncKey241,
		LockFuncKey242,
		LockFuncKey243,
		LockFuncKey244,
		LockFuncKey245,
		LockFuncKey246,
		LockFuncKey247,
		LockFuncKey248,
		LockFuncKey249,
		LockFuncKey250,
		LockFuncKey251,
		LockFuncKey252,
		LockFuncKey253,
		LockFuncKey254,
		LockFuncKey255,
		LockFuncKey256,
		LockFuncKey257,
		LockFuncKey258,
		LockFuncKey259,
		LockFuncKey260,
		LockFuncKey261,
		LockFuncKey262,
		LockFuncKey263,
		LockFuncKey264,
		LockFuncKey265,
		LockFuncKey266,
		LockFuncKey267,
		LockFuncKey268,
		LockFuncKey269,
		LockFuncKey270,
		LockFuncKey271,
		LockFuncKey272,
		LockFuncKey273,
		LockFuncKey274,
		LockFuncKey275,
		LockFuncKey276,
		LockFuncKey277,
		LockFuncKey278,
		LockFuncKey279,
		LockFuncKey280,
		LockFuncKey281,
		LockFuncKey282,
		LockFuncKey283,
		LockFuncKey284,
		LockFuncKey285,
		LockFuncKey286,
		LockFuncKey287,
		LockFuncKey288,
		LockFuncKey289,
		LockFuncKey290,
		LockFuncKey291,
		LockFuncKey292,
		LockFuncKey293,
		LockFuncKey294,
		LockFuncKey295,
		LockFuncKey296,
		LockFuncKey297,
		LockFuncKey298,
		LockFuncKey299,
		LockFuncKey300,
		LockFuncKey301,
		LockFuncKey302,
		LockFuncKey303,
		LockFuncKey304,
		LockFuncKey305,
		LockFuncKey306,
		LockFuncKey307,
		LockFuncKey308,
		LockFuncKey309,
		LockFuncKey310,
		LockFuncKey311,
		LockFuncKey312,
		LockFuncKey313,
		LockFuncKey314,
		LockFuncKey315,
		LockFuncKey316,
		LockFuncKey317,
		LockFuncKey318,
		LockFuncKey319,
		LockFuncKey320,
		LockFuncKey321,
		LockFuncKey322,
		LockFuncKey323,
		LockFuncKey324,
		LockFuncKey325,
		LockFuncKey326,
		LockFuncKey327,
		LockFuncKey328,
		LockFuncKey329,
		LockFuncKey330,
		LockFuncKey331,
		LockFuncKey332,
		LockFuncKey333,
		LockFuncKey334,
		LockFuncKey335,
		LockFuncKey336,
		LockFuncKey337,
		LockFuncKey338,
		LockFuncKey339,
		LockFuncKey340,
		LockFuncKey341,
		LockFuncKey342,
		LockFuncKey343,
		LockFuncKey344,
		LockFuncKey345,
		LockFuncKey346,
		LockFuncKey347,
		LockFuncKey348,
		LockFuncKey349,
		LockFuncKey350,
		LockFuncKey351,
		LockFuncKey352,
		LockFuncKey353,
		LockFuncKey354,
		LockFuncKey355,
		LockFuncKey356,
		LockFuncKey357,
		LockFuncKey358,
		LockFuncKey359,
		LockFuncKey360,
		LockFuncKey361,
		LockFuncKey362,
		LockFuncKey363,
		LockFuncKey364,
		LockFuncKey365,
		LockFuncKey366,
		LockFuncKey367,
		LockFuncKey368,
		LockFuncKey369,
		LockFuncKey370,
		LockFuncKey371,
		LockFuncKey372,
		LockFuncKey373,
		LockFuncKey374,
		LockFuncKey375,
		LockFuncKey376,
		LockFuncKey377,
		LockFuncKey378,
		LockFuncKey379,
		LockFuncKey380,
		LockFuncKey381,
		LockFuncKey382,
		LockFuncKey383,
		LockFuncKey384,
		LockFuncKey385,
		LockFuncKey386,
		LockFuncKey387,
		LockFuncKey388,
		LockFuncKey389,
		LockFuncKey390,
		LockFuncKey391,
		LockFuncKey392,
		LockFuncKey393,
		LockFuncKey394,
		LockFuncKey395,
		LockFuncKey396,
		LockFuncKey397,
		LockFuncKey398,
		LockFuncKey399,
		LockFuncKey400,
		KEYLOCK_FUNCKEY_CONFIG_FIELDS_End,
	};

	public enum KEYLOCK_STDKEY_CONFIG_FIELDS
	{
		/// <summary>
		/// LockStdKey0 to LockStdKey20 are 21 members, so KEYLOCK_STDKEY_CONFIG_FIELDS_End
		/// evaluates to 21, and the number in each name is its value.
		/// </summary>
		LockStdKey0 = 0,
		LockStdKey1,
		LockStdKey2,
		LockStdKey3,
		LockStdKey4,
		LockStdKey5,
		LockStdKey6,
		LockStdKey7,
		LockStdKey8,
		LockStdKey9,
		LockStdKey10,
		LockStdKey11,
		LockStdKey12,
		LockStdKey13,
		LockStdKey14,
		LockStdKey15,
		LockStdKey16,
		LockStdKey17,
		LockStdKey18,
		LockStdKey19,
		LockStdKey20,
		KEYLOCK_STDKEY_CONFIG_FIELDS_End,
	};

	public enum PLU_OVERWRITE_CONFIG_FIELDS
	{
		/// <summary>
		/// AutoSave0 to AutoSave79 give 80 fields, so PLU_OVERWRITE_CONFIG_FIELDS_End is 80.
		/// </summary>
		AutoSave0 = 0,
		AutoSave1,
		AutoSave2,
		AutoSave3,
		AutoSave4,
		AutoSave5,
		AutoSave6,
		AutoSave7,
		AutoSave8,
		AutoSave9,
		AutoSave10,
		AutoSave11,
		AutoSave12,
		AutoSave13,
		AutoSave14,
		AutoSave15,
		AutoSave16,
		AutoSave17,
		AutoSave18,
		AutoSave19,
		AutoSave20,
		AutoSave21,
		AutoSave22,
		AutoSave23,
		AutoSave24,
		AutoSave25,
		AutoSave26,
		AutoSave27,
		AutoSave28,
		AutoSave29,
		AutoSave30,
		AutoSave31,
		AutoSave32,
		AutoSave33,
		AutoSave34,
		AutoSave35,
		AutoSave36,
		AutoSave37,
		AutoSave38,
		AutoSave39,
		AutoSave40,
		AutoSave41,
		AutoSave42,
		AutoSave43,
		AutoSave44,
		AutoSave45,
		AutoSave46,
		AutoSave47,
		AutoSave48,
		AutoSave49,
		AutoSave50,
		AutoSave51,
		AutoSave52,
		AutoSave53,
		AutoSave54,
		AutoSave55,
		AutoSave56,
		AutoSave57,
		AutoSave58,
		AutoSave59,
		AutoSave60,
		AutoSave61,
		AutoSave62,
		AutoSave63,
		AutoSave64,
		AutoSave65,
		AutoSave66,
		AutoSave67,
		AutoSave68,
		AutoSave69,
		AutoSave70,
		AutoSave71,
		AutoSave72,
		AutoSave73,
		AutoSave74,
		AutoSave75,
		AutoSave76,
		AutoSave77,
		AutoSave78,
		AutoSave79,
		PLU_OVERWRITE_CONFIG_FIELDS_End,
	};

	public enum PRESET_CUMU_CONFIG_FIELDS
	{
		/// <summary>
		/// JoinMon0 to JoinMon79 give 80 fields. The end marker here is named
		/// PRESET_REP_CONFIG_FIELDS_End rather than after the enum itself, and it evaluates to 80.
		/// </summary>
		JoinMon0 = 0,
		JoinMon1,
		JoinMon2,
		JoinMon3,
		JoinMon4,
		JoinMon5,
		JoinMon6,
		JoinMon7,
		JoinMon8,
		JoinMon9,
		JoinMon10,
		JoinMon11,
		JoinMon12,
		JoinMon13,
		JoinMon14,
		JoinMon15,
		JoinMon16,
		JoinMon17,
		JoinMon18,
		JoinMon19,
		JoinMon20,
		JoinMon21,
		JoinMon22,
		JoinMon23,
		JoinMon24,
		JoinMon25,
		JoinMon26,
		JoinMon27,
		JoinMon28,
		JoinMon29,
		JoinMon30,
		JoinMon31,
		JoinMon32,
		JoinMon33,
		JoinMon34,
		JoinMon35,
		JoinMon36,
		JoinMon37,
		JoinMon38,
		JoinMon39,
		JoinMon40,
		JoinMon41,
		JoinMon42,
		JoinMon43,
		JoinMon44,
		JoinMon45,
		JoinMon46,
		JoinMon47,
		JoinMon48,
		JoinMon49,
		JoinMon50,
		JoinMon51,
		JoinMon52,
		JoinMon53,
		JoinMon54,
		JoinMon55,
		JoinMon56,
		JoinMon57,
		JoinMon58,
		JoinMon59,
		JoinMon60,
		JoinMon61,
		JoinMon62,
		JoinMon63,
		JoinMon64,
		JoinMon65,
		JoinMon66,
		JoinMon67,
		JoinMon68,
		JoinMon69,
		JoinMon70,
		JoinMon71,
		JoinMon72,
		JoinMon73,
		JoinMon74,
		JoinMon75,
		JoinMon76,
		JoinMon77,
		JoinMon78,
		JoinMon79,
		PRESET_REP_CONFIG_FIELDS_End,
	};

	public enum PRESET_DAILY_CONFIG_FIELDS
	{
		/// <summary>
		/// JoinDay0 to JoinDay79 also give 80 fields, with PRESET_DAILY_CONFIG_FIELDS_End at 80, so
		/// this set matches the monthly set index for index.
		/// </summary>
		JoinDay0 = 0,
		JoinDay1,
		JoinDay2,
		JoinDay3,
		JoinDay4,
		JoinDay5,
		JoinDay6,
		JoinDay7,
		JoinDay8,
		JoinDay9,
		JoinDay10,
		JoinDay11,
		JoinDay12,
		JoinDay13,
		JoinDay14,
		JoinDay15,
		JoinDay16,
		JoinDay17,
		JoinDay18,
		JoinDay19,
		JoinDay20,
		JoinDay21,
		JoinDay22,
		JoinDay23,
		JoinDay24,
		JoinDay25,
		JoinDay26,
		JoinDay27,
		JoinDay28,
		JoinDay29,
		JoinDay30,
		JoinDay31,
		JoinDay32,
		JoinDay33,
		JoinDay34,
		JoinDay35,
		JoinDay36,
		JoinDay37,
		JoinDay38,
		JoinDay39,
		JoinDay40,
		JoinDay41,
		JoinDay42,
		JoinDay43,
		JoinDay44,
		JoinDay45,
		JoinDay46,
		JoinDay47,
		JoinDay48,
		JoinDay49,
		JoinDay50,
		JoinDay51,
		JoinDay52,
		JoinDay53,
		JoinDay54,
		JoinDay55,
		JoinDay56,
		JoinDay57,
		JoinDay58,
		JoinDay59,
		JoinDay60,
		JoinDay61,
		JoinDay62,
		JoinDay63,
		JoinDay64,
		JoinDay65,
		JoinDay66,
		JoinDay67,
		JoinDay68,
		JoinDay69,
		JoinDay70,
		JoinDay71,
		JoinDay72,
		JoinDay73,
		JoinDay74,
		JoinDay75,
		JoinDay76,
		JoinDay77,
		JoinDay78,
		JoinDay79,
		PRESET_DAILY_CONFIG_FIELDS_End,
	};

	public enum PRESET_WEEKLY_CONFIG_FIELDS
	{
		/// <summary>
		/// JoinWeek0 to JoinWeek31 give only 32 fields, so PRESET_WEEKLY_CONFIG_FIELDS_End is 32.
		/// An index that is valid for the daily or monthly sets, up to 79, can run past the end of
		/// this one.
		/// </summary>
		JoinWeek0 = 0,
		JoinWeek1,
		JoinWeek2,
		JoinWeek3,
		JoinWeek4,
		JoinWeek5,
		JoinWeek6,
		JoinWeek7,
		JoinWeek8,
		JoinWeek9,
		JoinWeek10,
		JoinWeek11,
		JoinWeek12,
		JoinWeek13,
		JoinWeek14,
		JoinWeek15,
		JoinWeek16,
		JoinWeek17,
		JoinWeek18,
		JoinWeek19,
		JoinWeek20,
		JoinWeek21,
		JoinWeek22,
		JoinWeek23,
		JoinWeek24,
		JoinWeek25,
		JoinWeek26,
		JoinWeek27,
		JoinWeek28,
		JoinWeek29,
		JoinWeek30,
		JoinWeek31,
		PRESET_WEEKLY_CONFIG_FIELDS_End,
	};
}
