/*
 * Declares the numbered choices used in setup: one value per kind of setup data, per
 * transaction-file naming pattern, per text import/export data kind and delimiter style, per UNI3
 * scale type, and per tray-field send choice for three scale families. Each enum counts from 0 in
 * declaration order and has a closing _End-style member. Inserting or reordering a member shifts
 * every later value.
 */
namespace Teltavik.Slp.Setup
{
    /// <summary>Convert type enumeration</summary>
    public enum SlpSetupType
    {
        GeneralSettings,            //0
        ScaleSettings,              //1
        PluFields,                  //2
        StoreFields,                //3
        TrayFields,                 //4
        ProductionFields,           //5
        dbSettings,                 //6
        UserSettings,               //7
        ScaleFontSettings,          //8       
        LabelSizeSettings,          //9
        PresetKeySettings,          //10
        DefaultKeyboards,           //11
        ScheduledOps,               //12
        ImportDefs,                 //13
        ExportDefs,                 //14
        CommsErrorCodes,            //15
        ScaleErrorCodes,            //16
        PluTextImport,              //17
        PricePolicies,              //18
        Email,                      //19
        CustLog,                    //20
        TextImport,                 //21
        TextExport,                 //22
        LabelFormat,                //23
        ScaleConfig,                //24
        CampaignFlag,               //25
        MenuProtect,                //26
        LabelType,                  //27
        StringNo,                   //28
        //Formatter
        ProdReportField,            //29
        SalesTransDataField,        //30
        ProdTransactionField,       //31
        //Scale UNI7
        ScaleUni7Config,            //32
        WmNanoTrayFields,           //33
        //Scale WM-AI
        WMAITrayFields,             //34
        //	TEXTIMPORT WM-AI User-defined text import
        ItemTextImport,             //35
        ItemFields,                 //36
        IzProdTransactionField,     //37
        ScaleWmaiConfig,            //38
        ScaleUni9Config,            //39
        //Scale UNI3
        ScaleUni3Config,            //40
        ProdTransactionDataFieldForCSV,     //41
        CustomPLUImport,            //42
        //Scale UNI8
        ScaleUni8Config,            //43
        ScaleUni10Config,           //44
        ScaleWmMicroConfig,         //45
        WMMICROTrayFields,          //46
        /// <summary>
        /// SlpSetupType_End takes 47, one past ScaleWmMicroConfig (46), so it equals the number of
        /// setup types; a new type must go above it to keep that true.
        /// </summary>
        SlpSetupType_End
    }
    /// <summary>Transaction file name setup enumeration</summary>
    public enum SlpTranFileNameFormat
    {
        /// <summary>
        /// StandardName is 0 and the formats follow from 1, so TranFileNameFormat_End is 6.
        /// </summary>
        StandardName,
        SconNxxxx_dat,  //SCON00001.DAT
        ScoNxxxx_dat,   //SCO00001.DAT
        SconNxxx_dat,   //SCON001.DAT
        YYMMDDNSSxxxxxx_sco,   //YYMMDDNSSxxxxxx.SCO
        YYYYMMDDLLLLLLNNNN_csv,   //YYYYMMDDLLLLLLNNNN.csv
        TranFileNameFormat_End
    }
    /// <summary>
    /// Values run none 0, Prices 1, MarkdownPrices 2, so TextImExportDataType_end is 3, and none is
    /// 0, the default of an unset field of this type.
    /// </summary>
    public enum TextImExportDataType
    {
        none,
        Prices,             //Price item data
        MarkdownPrices,     //Markdown price item data
        TextImExportDataType_end
    }
    public enum TextFormat
    {
        none,
        comma,
        tab,
        SeAsia,	   // treat space as delimiter
        VertLine,  //Vertical line delimiter
        /// <summary>
        /// TextFormat_end is 5, counting only none through VertLine; the members below it continue
        /// from CsvWordPad at 6 to TA_NetShopper_Plu_QuotedString at 10, so a loop or range check
        /// that stops at TextFormat_end leaves them out.
        /// </summary>
        TextFormat_end,
        // Named by Teltavik.Slp.AppLogic (001)
        CsvWordPad,
        Custom_QuoteString,
        Normal,
        Presentation,
        TA_NetShopper_Plu_QuotedString,
    }
    public enum SlpUni3Type
    {
	    None,
	    Hanging,	
	    SelfServe,
        /// <summary>
        /// SlpUni3Type_End is 3, one past SelfServe at 2.
        /// </summary>
        SlpUni3Type_End
    }

    public enum WMAITrayFieldFlag
    {
        /// <summary>
        /// SendScaleFields is 0 and SkipScaleSend 1 in this enum and in the two below, each closing
        /// at 2; the three are separate types with equal values, so a value of one needs an
        /// explicit cast to become another.
        /// </summary>
        SendScaleFields,
        SkipScaleSend,
        WMAITrayFieldFlag_End
    }
    public enum WMNANOTrayFieldFlag
    {
        SendScaleFields,
        SkipScaleSend,
        WMNANOTrayFieldFlag_End
    }
    public enum WMMICROTrayFieldFlag
    {
        SendScaleFields,
        SkipScaleSend,
        WMMICROTrayFieldFlag_End
    }
}
