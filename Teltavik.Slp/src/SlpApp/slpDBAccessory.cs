
/*
 * Declares integer-backed enumerations of several kinds: numbered field positions for transaction,
 * traceability, tray, tax, unit, image and preset-keyboard tables; keyboard types; a sort mode; a
 * message status; and two series of database version numbers. Most field enums count up from zero
 * and end with an _END-style member whose value equals the number of members before it. A new
 * field therefore belongs before that member, or the count and every later value shift. Some enums
 * append aliases, which reuse an earlier value, and extra items numbered past the end member so
 * they stay clear of the column positions.
 */
namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Two keyboard kinds with implicit values: Standard is 0 and SelfServe is 1.
    /// </summary>
    public enum SrPresetKbdType
    {
        Standard = 0,
        SelfServe
    }

    /// <summary>
    /// Hanging is 0 and Bench is 1; the trailing comma after Bench adds no member.
    /// </summary>
    public enum Uni3PresetKbdType
    {
        Hanging = 0,
        Bench,
    }

    /// <summary>
    /// Three positions, 0 to 2; the end member is 3, the count of the positions before it.
    /// </summary>
    public enum UNI3_SELF_PRESETS_FIELDS
    {
        KEYBOARD_NO = 0,
        KEYBOARD_NAME,
        KEYBOARD_PAGES,
        UNI3_SELF_PRESETS_FIELDS_END,
    }

    /// <summary>
    /// Positions run 0 to 22, with PAGE_NAME at 22, and the end member is 23; inserting a member
    /// anywhere shifts every member after it by one.
    /// </summary>
    public enum UNI3_SELF_PRESETS_KEY_FIELDS
    {
        KEYBOARD_NO = 0,
        KEYBOARD_TYPE,
        PAGE_NO,
        KEY_NO,
        KEY_COLOR,
        CHARACTER_COLOR,
        KEY_SIZE,
        KEY_TYPE,
        KEY_DATA,
        DESCRIPTION,
        FONT,
        CHARSET,
        FACENAME,
        FONTSTYLE,
        USE_DEFAULT,
        DEFAULT_KEY_SIZE,
        DEFAULT_FONT,
        DEFAULT_KEY_COLOR,
        DEFAULT_CHARACTER_COLOR,
        DEFAULT_CHARSET,
        DEFAULT_FACENAME,
        DEFAULT_FONTSTYLE,
        PAGE_NAME,
        UNI3_SELF_PRESETS_KEY_FIELDS_END,
    }

    /// <summary>
    /// Same names and values as the Uni3 self-service preset fields: positions 0 to 2 and an end
    /// member of 3.
    /// </summary>
    public enum UNI7_SELF_PRESETS_FIELDS
    {
        KEYBOARD_NO = 0,
        KEYBOARD_NAME,
        KEYBOARD_PAGES,
        UNI7_SELF_PRESETS_FIELDS_END,
    }

    /// <summary>
    /// Shares its first ten names and values with the Uni3 self-service key fields, but from FONT
    /// on the values differ by one: FONT is 10 there and 11 here. The list then grows to
    /// DEFAULT_JUSTIFICATION at 29, so the end member is 30.
    /// </summary>
    public enum UNI7_SELF_PRESETS_KEY_FIELDS
    {
        KEYBOARD_NO = 0,
        KEYBOARD_TYPE,
        PAGE_NO,
        KEY_NO,
        KEY_COLOR,
        CHARACTER_COLOR,
        KEY_SIZE,
        KEY_TYPE,
        KEY_DATA,
        DESCRIPTION,
        /// <summary>
        /// This extra member at 10 is what pushes FONT and everything after it one place past the
        /// Uni3 layout.
        /// </summary>
        KEY_IMAGE_NO,
        FONT,
        CHARSET,
        FACENAME,
        FONTSTYLE,
        USE_DEFAULT,
        DEFAULT_KEY_SIZE,
        DEFAULT_FONT,
        DEFAULT_KEY_COLOR,
        DEFAULT_CHARACTER_COLOR,
        DEFAULT_CHARSET,
        DEFAULT_FACENAME,
        DEFAULT_FONTSTYLE,
        PAGE_NAME,
        JUSTIFICATION,
        DEFAULT_KEY_TYPE,
        DEFAULT_KEY_DATA,
        DEFAULT_DESCRIPTION,
        DEFAULT_KEY_IMAGE_NO,
        DEFAULT_JUSTIFICATION,
        UNI7_SELF_PRESETS_KEY_FIELDS_END,
    }

    /// <summary>
    /// Display sort mode
    /// </summary>
    public enum StoreSettingsSortMode
    {
        /// <summary>
        /// No is 0, Name 1 and Address 2, so the end member is 3, the number of real modes.
        /// </summary>
        No = 0,
        Name,
        Address,
        
        StoreSettingsSortMode_End,
    }

    /// <summary>
    /// SLP-db version
    /// </summary>
    public enum SlpSTranDbVersion
    {
        /// <summary>
        /// VersionDummy is pinned at 400 and Version401 at 401; the later members take the next
        /// integers, so Version405 is 405 only while nothing is inserted between them.
        /// </summary>
        VersionDummy = 400,
        Version401 = 401,
        Version402,
        Version403,
        Version404,
        Version405,
    }

    /// <summary>
    /// SLP-db version for production
    /// </summary>
    public enum SlpProdDbVersion
    {
        /// <summary>
        /// Explicit values leave gaps below 451, so these members are not a dense range; stepping
        /// through every integer from VersionNone to the last member would meet many values with no
        /// name.
        /// </summary>
        VersionNone = 0,
        VersionProd2 = 150,
        VersionProd3 = 350,
        VersionDummy = 400,
        /// <summary>
        /// From here each member takes the previous value plus one: 22 members run from 451 to
        /// Version472 at 472, and a member inserted in the middle would renumber all that follow.
        /// </summary>
        Version451 = 451,
        Version452,
        Version453,
        Version454,
        Version455,
        Version456,
        Version457,
        Version458,
        Version459,
        Version460,
        Version461,
        Version462,
        Version463,
        Version464,
        Version465,
        Version466,
        Version467,
        Version468,
        Version469,
        Version470,
        Version471,
        Version472,
    }

    /// <summary>
    /// Promotion message status
    /// </summary>
    public enum SlpPromoMsgStatus
    {
        /// <summary>
        /// Waiting 0, Started 1, Finished 2; the end member 3 counts the three states.
        /// </summary>
        Waiting = 0,
        Started,
        Finished,

        SlpPromoMsgStatus_End,
    }
    
    /// <summary>
    /// Three positions, 0 to 2, with the end member at 3.
    /// </summary>
    public enum TAX_FIELDS
    {
        TAX_NO = 0,
        TAX_TYPE,
        TAX_RATE,
        TAX_FIELDS_END
    }
    
    /// <summary>
    /// Report items numbered from 901, far above the highest TRANPROD_FIELDS value of 47, so the
    /// two sets of numbers do not overlap; the end member takes 905 by increment.
    /// </summary>
    public enum TRANPRODCSV_EXTENSION_REPORT_FIELDS
    {
        TRACETEXT = 901,
        LOTNOFORTRAN = 902,
        GTINFORTRAN = 903,
        CARCASSWEIGHT = 904,
        TRANPRODCSV_EXTENSION_REPORT_FIELDS_END,
    }
    
    /// <summary>
    /// Columns run 0 to 36 and TRANPROD_END is 37.
    /// </summary>
    public enum TRANPROD_FIELDS
    {
        RECORD_NO = 0,
        DATE,
        SCALE_ID,
        RECORD,
        PLUNO,
        DATATYPE,
        ADDFLAG,
        WRAPPINGMODE,
        TRAYNO,
        SALESMODE,
        UNITPRICE,
        FIXEDPRICE,
        MARKFLAG,
        MARKAMOUNT,
        PACKQUANT,
        WEIGHT,
        PRICE,
        MARKPRICE,
        SCHEMENO,
        LOTNO,
        GTIN,
        CREATEDATA,
        CREATTIME,
        SEQUENCENO,
        OPERATORNO,
        MEATCUTTESTNO,
        MACHINENO,
        LABELSERIALNO,
        COSTPRICE,
        STATUS,
        TRANSACTIONDELETEFLAG,
        COOLLOTNO,
        COOLTEXT,
        DATACREATEDTIMEWITHSECOND,
        MTSERIALNO,
        TARGETCOUNT1,
        TARGETCOUNT2,
        TRANPROD_END,
        // Names used by the table and the report setup: aliases of the columns above, then items with no column
        RECORDNO = RECORD,
        READDATE = DATE,
        SCALEID = SCALE_ID,
        SEQNO = SEQUENCENO,
        DATACREATEDWITHSECOND = DATACREATEDTIMEWITHSECOND,
        /// <summary>
        /// FIELDMAX equals TRANPROD_END, 37, the column count.
        /// </summary>
        FIELDMAX = TRANPROD_END,
        /// <summary>
        /// Counting resumes at 38 here, so these items run from PLANNO at 38 to PRODBEFOREDATE at
        /// 47.
        /// </summary>
        PLANNO = TRANPROD_END + 1,
        CHANGEFLAG,
        LABELCOUNTNO,
        PACKCOUNT,
        KEY1QUANT,
        KEY2QUANT,
        USEBYDATE,
        TRACEABLEDATE,
        PACKEDDATE,
        PRODBEFOREDATE,
    }
    
    /// <summary>
    /// Positions 0 to 28, with TRAY_FIELDS_END at 29.
    /// </summary>
    public enum TRAY_FIELDS
    {
        TRAY_NO = 0,
        NAME,
        TRAYTYPE,
        TRAYSHAPE,
        AUTODETECT,
        FILMSEL,
        LIFTSEL,
        WRAPSPEED,
        /// <summary>
        /// Three wrap groups of three members each: group n starts at 8 + 3(n - 1), so WRAPPOS1 is
        /// 8, WRAPPOS2 is 11 and WRAPPOS3 is 14.
        /// </summary>
        WRAPPOS1,
        WRAPSIDEPOS1,
        WRAPVERTICALPOS1,
        WRAPPOS2,
        WRAPSIDEPOS2,
        WRAPVERTICALPOS2,
        WRAPPOS3,
        WRAPSIDEPOS3,
        WRAPVERTICALPOS3,
        TRAYSEARCH,
        LENGTH,
        WIDTH,
        HEIGHT,
        BOTTOMLENGTH,
        DETECTLENGTH,
        DETECTWIDTH,
        TRAYWEIGHT,
        FILMWEIGHT,
        CONTAINER,
        FEEDINGSTOPPOSITION,
        GUIDEWIDTH,
        TRAY_FIELDS_END
    }
    
    /// <summary>
    /// Columns run 0 to 36 and the end member is 37.
    /// </summary>
    public enum TRACEABILITYDATA_FIELDS
    {
        LOTNO = 0,
        GTIN,
        SCHEMENO,
        UNITNO,
        ENABLEFLAG,
        DATATYPE,
        TITLETEXT,
        ATTRIBUTEID,
        ATTRCODE,
        /// <summary>
        /// ATTRDATAn equals 8 + n, so ATTRDATA1 is 9 and ATTRDATA10 is 18; ATTRDATACOUNT follows at
        /// 19.
        /// </summary>
        ATTRDATA1,
        ATTRDATA2,
        ATTRDATA3,
        ATTRDATA4,
        ATTRDATA5,
        ATTRDATA6,
        ATTRDATA7,
        ATTRDATA8,
        ATTRDATA9,
        ATTRDATA10,
        ATTRDATACOUNT,
        /// <summary>
        /// ATTRDATATEXTn equals 19 + n, so ATTRDATATEXT1 is 20 and ATTRDATATEXT10 is 29.
        /// </summary>
        ATTRDATATEXT1,
        ATTRDATATEXT2,
        ATTRDATATEXT3,
        ATTRDATATEXT4,
        ATTRDATATEXT5,
        ATTRDATATEXT6,
        ATTRDATATEXT7,
        ATTRDATATEXT8,
        ATTRDATATEXT9,
        ATTRDATATEXT10,
        DATATEXT,
        DATA,
        MANDATORYFLAG,
        CONDITIONALFLAG,
        CRFLAG,
        CHARACOUNT,
        RECODEINDEX,
        TRACEABILITYDATA_FIELDS_END,
        // IPEMZ record items that this table has no column for, numbered past the columns
        KEYNO = UNITNO,
        /// <summary>
        /// RESULTNO starts one past the end member at 38, and the items after it run on to
        /// PRODUCTION_DATE at 70.
        /// </summary>
        RESULTNO = TRACEABILITYDATA_FIELDS_END + 1,
        CHECKDIGITFLAG,
        PLUNAME,
        WEIGHT,
        PACK,
        PRICE,
        TOTALPRICE,
        PRINTXCOORD,
        PRINTYCOORD,
        BARCODETYPE,
        GTIN_NO,
        PRODUCTKEY1_NO,
        PRODUCTKEY2_NO,
        NUMVAL1,
        NUMVAL2,
        NUMVAL3,
        PRODUCTKEY1,
        PRODUCTKEY2,
        STRINGVAL1,
        STRINGVAL2,
        STRINGVAL3,
        STRINGVAL4,
        STRINGVAL5,
        STRINGVAL6,
        STRINGVAL7,
        STRINGVAL8,
        STRINGVAL9,
        STRINGVAL10,
        DBFLAG,
        ADJUSTIDTIME,
        USED_DATA,
        USED_DATE,
        PRODUCTION_DATE,
    }
    
    /// <summary>
    /// Same names and values as the transaction CSV extension items, 901 to 904 with the end at
    /// 905. It is a separate type, so moving a value between the two needs a cast.
    /// </summary>
    public enum TRACEABILITYPROD_EXTENSION_REPORT_FIELDS
    {
        TRACETEXT = 901,
        LOTNOFORTRAN = 902,
        GTINFORTRAN = 903,
        CARCASSWEIGHT = 904,
        TRACEABILITYPROD_EXTENSION_REPORT_FIELDS_END,
    }
    
    /// <summary>
    /// Columns run 0 to 11, and the end member is 12.
    /// </summary>
    public enum TRACEABILITYPROD_FIELDS
    {
        RECORDNO = 0,
        DATE,
        SCALE_ID,
        PLUNO,
        LOTNO,
        GTIN,
        SCHEMENO,
        QUANTITY,
        WEIGHT,
        PRICE,
        LASTUPDATEDDATE,
        LASTUPDATEDTIME,
        TRACEABILITYPROD_FIELDS_END,
        // Report-setup items with no column, numbered from 200, clear of the columns
        ITEM_NO = 200,
        /// <summary>
        /// Following ITEM_NO at 200, these take 201 upward, ending with COUNT at 209.
        /// </summary>
        BATCH_TIME,
        HOUER_TIME,
        DAY,
        COMBINE,
        DAY_CODE,
        MODIFYTIME,
        CREATETIME,
        SHORTNAME,
        COUNT,
    }
    
    /// <summary>
    /// Columns 0 to 18, with the end member at 19.
    /// </summary>
    public enum TRACEABILITY_FIELDS
    {
        LOTNO = 0,
        GTIN,
        SCHEMENO,
        CARCASSWEIGHT,
        LOSS,
        TOTALPACK,
        TOTALWEIGHT,
        TOTALPRICE,
        DATACREATEDATE,
        DATALIMITDATE,
        LASTUSEDDATE,
        LASTUSEDTIME,
        ERRORRESETDATE,
        INCOMPLETEFLAG,
        CONDITIONALEXISTENCE,
        TRACETEXT,
        BARCODEDATA,
        BARCODELENGTH,
        LOTNOFORTRAN,
        TRACEABILITY_FIELDS_END,
        /// <summary>
        /// An alias placed after the end member: BARCODETEXT shares the value 16 with BARCODEDATA,
        /// so it adds no position and leaves the count unchanged.
        /// </summary>
        BARCODETEXT = BARCODEDATA,
    }
    
    /// <summary>
    /// Two positions and an end member of 2.
    /// </summary>
    public enum UNIT_FIELDS
    {
        UNIT_NO = 0,
        DESCRIPTION,
        UNIT_FIELDS_END
    }
    
    /// <summary>
    /// Five positions, 0 to 4, and an end member of 5; UNI8IMAGE_FIELDS has the same names and
    /// values but is a separate type.
    /// </summary>
    public enum UNI10IMAGE_FIELDS
    {
        IMAGENO = 0,
        IMAGENAME,
        IMAGESIZE,
        IMAGETYPE,
        IMAGEDATA,
        IMAGEFIELDS_END
    }
    
    public enum UNI8IMAGE_FIELDS
    {
        IMAGENO = 0,
        IMAGENAME,
        IMAGESIZE,
        IMAGETYPE,
        IMAGEDATA,
        IMAGEFIELDS_END
    }
    
    /// <summary>
    /// LCD 0, HARD 1, SELF 2, end 3. The Uni3 keyboard types omit HARD_KEYBOARD, so SELF_KEYBOARD
    /// is 1 there; a raw number means different things in the two enums.
    /// </summary>
    public enum UNI7_KEYBOARD_TYPES
    {
        LCD_KEYBOARD = 0,
        HARD_KEYBOARD,
        SELF_KEYBOARD,
        UNI7_KEYBOARD_TYPES_END
    }
    
    /// <summary>
    /// Positions 0 to 2 and an end member of 3; unlike the self-service preset fields, the third
    /// position is KEYBOARD_TYPE rather than KEYBOARD_PAGES.
    /// </summary>
    public enum UNI7_PRESETS_FIELDS
    {
        KEYBOARD_NO = 0,
        KEYBOARD_NAME,
        KEYBOARD_TYPE,
        UNI7_PRESETS_FIELDS_END,
    }
    
    /// <summary>
    /// Same names in the same order as the Uni7 self-service key fields, so each member has the
    /// same value there, from KEYBOARD_NO at 0 to an end member of 30.
    /// </summary>
    public enum UNI7_PRESETS_KEY_FIELDS
    {
        KEYBOARD_NO = 0,
        KEYBOARD_TYPE,
        PAGE_NO,
        KEY_NO,
        KEY_COLOR,
        CHARACTER_COLOR,
        KEY_SIZE,
        KEY_TYPE,
        KEY_DATA,
        DESCRIPTION,
        KEY_IMAGE_NO,
        FONT,
        CHARSET,
        FACENAME,
        FONTSTYLE,
        USE_DEFAULT,
        DEFAULT_KEY_SIZE,
        DEFAULT_FONT,
        DEFAULT_KEY_COLOR,
        DEFAULT_CHARACTER_COLOR,
        DEFAULT_CHARSET,
        DEFAULT_FACENAME,
        DEFAULT_FONTSTYLE,
        PAGE_NAME,
        JUSTIFICATION,
        DEFAULT_KEY_TYPE,
        DEFAULT_KEY_DATA,
        DEFAULT_DESCRIPTION,
        DEFAULT_KEY_IMAGE_NO,
        DEFAULT_JUSTIFICATION,
        UNI7_PRESETS_KEY_FIELDS_END,
    }
    
    /// <summary>
    /// LCD_KEYBOARD is 0 and SELF_KEYBOARD 1, with the end member at 2.
    /// </summary>
    public enum UNI3_KEYBOARD_TYPES
    {
        LCD_KEYBOARD = 0,
        SELF_KEYBOARD,
        UNI3_KEYBOARD_TYPES_END
    }
    
    /// <summary>
    /// Positions 0 to 2 and an end member of 3, the same layout as the Uni7 preset fields.
    /// </summary>
    public enum UNI3_PRESETS_FIELDS
    {
        KEYBOARD_NO = 0,
        KEYBOARD_NAME,
        KEYBOARD_TYPE,
        UNI3_PRESETS_FIELDS_END,
    }
    
    /// <summary>
    /// A different key layout from the Uni3 self-service key fields: KEY_SIZE is 4 here and 6
    /// there. Positions run 0 to 22 and the end member is 23, the same count as that enum even
    /// though the columns differ.
    /// </summary>
    public enum UNI3_PRESETS_KEY_FIELDS
    {
        KEYBOARD_NO = 0,
        KEYBOARD_TYPE,
        PAGE_NO,
        KEY_NO,
        KEY_SIZE,
        KEY_TYPE,
        KEY_DATA,
        USEDEFAULT,
        SPLITKEY,
        DRAWSPLIT,
        IS_STRIKEOUT,
        IS_UNDERLINE,
        IS_ITALIC,
        CHARSET,
        JUSTIFICATION,
        FONTSIZE,
        IS_BOLD,
        FACENAME,
        LINKKEY,
        KEYTEXT,
        BKGCOLOR,
        CHARCOLOR,
        PAGE_NAME,
        UNI3_PRESETS_KEY_FIELDS_END,
    }
    
    /// <summary>
    /// Positions 0 to 7 and VATTOTAL_END at 8.
    /// </summary>
    public enum VATTOTAL_FIELD
    {
        RECORD_NO = 0,
        DATE,
        SCALE_ID,
        VATNO,
        VATRATE,
        SALESWITHOUTVAT,
        VATAMOUNT,
        SALESWITHVAT,
        VATTOTAL_END
    }
    
    /// <summary>
    /// Fields 0 to 28 come first, ending with TRAYTAPUNIT at 28. Three label groups of 36 members
    /// follow, then twenty-three timing and feed items ending at FEEDSTOP, 159, so the end member
    /// is 160.
    /// </summary>
    public enum WMAITRAY_FIELDS
    {
        TRAYNO = 0,
        SCALEID,
        TRAYMATERIAL,
        TRAYSHAPE,
        TRAYWEIGHT,
        FILMWEIGHT,
        TRAYNAME,
        TRAYCENTER,
        LENGTH,
        WIDTH,
        HEIGHT,
        LENGTHBOT,
        WIDTHBOT,
        LENGTHSCAN,
        WIDTHSCAN,
        HEIGHTSCAN,
        AUTOTRAYDETSETCOMP,
        FILMSELECT,
        LIFTSELECT,
        WRAPSPEED,
        FEEDRATE,
        CONVSTOPPOS,
        TRAYDETCORRECTDIRECT,
        TRAYDETCORRECTVAL,
        SEARCHALLTRAYFLAG,
        TRAYSENSOR,
        LABELPOSBOT,
        PUSHERSTOPPOS,
        TRAYTAPUNIT,
        /// <summary>
        /// Each label group has four header members, then eight positions of four members each.
        /// Group g starts at 29 + 36(g - 1), giving 29, 65 and 101. LABELPOSk_g is that start + 4 +
        /// 4(k - 1), with the X, Y and ROTAION members at +1, +2 and +3. For example, LABELPOS3_2
        /// is 65 + 4 + 8 = 77.
        /// </summary>
        LABELPRESSURE_1,
        LABELPOSSEL_1,
        HORIZONTALLABELPOS_1,
        VERTICALLABELPOS_1,
        LABELPOS1_1,
        LABELPOSXVALUE1_1,
        LABELPOSYVALUE1_1,
        LABELPOSROTAION1_1,
        LABELPOS2_1,
        LABELPOSXVALUE2_1,
        LABELPOSYVALUE2_1,
        LABELPOSROTAION2_1,
        LABELPOS3_1,
        LABELPOSXVALUE3_1,
        LABELPOSYVALUE3_1,
        LABELPOSROTAION3_1,
        LABELPOS4_1,
        LABELPOSXVALUE4_1,
        LABELPOSYVALUE4_1,
        LABELPOSROTAION4_1,
        LABELPOS5_1,
        LABELPOSXVALUE5_1,
        LABELPOSYVALUE5_1,
        LABELPOSROTAION5_1,
        LABELPOS6_1,
        LABELPOSXVALUE6_1,
        LABELPOSYVALUE6_1,
        LABELPOSROTAION6_1,
        LABELPOS7_1,
        LABELPOSXVALUE7_1,
        LABELPOSYVALUE7_1,
        LABELPOSROTAION7_1,
        LABELPOS8_1,
        LABELPOSXVALUE8_1,
        LABELPOSYVALUE8_1,
        LABELPOSROTAION8_1,
        LABELPRESSURE_2,
        LABELPOSSEL_2,
        HORIZONTALLABELPOS_2,
        VERTICALLABELPOS_2,
        LABELPOS1_2,
        LABELPOSXVALUE1_2,
        LABELPOSYVALUE1_2,
        LABELPOSROTAION1_2,
        LABELPOS2_2,
        LABELPOSXVALUE2_2,
        LABELPOSYVALUE2_2,
        LABELPOSROTAION2_2,
        LABELPOS3_2,
        LABELPOSXVALUE3_2,
        LABELPOSYVALUE3_2,
        LABELPOSROTAION3_2,
        LABELPOS4_2,
        LABELPOSXVALUE4_2,
        LABELPOSYVALUE4_2,
        LABELPOSROTAION4_2,
        LABELPOS5_2,
        LABELPOSXVALUE5_2,
        LABELPOSYVALUE5_2,
        LABELPOSROTAION5_2,
        LABELPOS6_2,
        LABELPOSXVALUE6_2,
        LABELPOSYVALUE6_2,
        LABELPOSROTAION6_2,
        LABELPOS7_2,
        LABELPOSXVALUE7_2,
        LABELPOSYVALUE7_2,
        LABELPOSROTAION7_2,
        LABELPOS8_2,
        LABELPOSXVALUE8_2,
        LABELPOSYVALUE8_2,
        LABELPOSROTAION8_2,
        LABELPRESSURE_3,
        LABELPOSSEL_3,
        HORIZONTALLABELPOS_3,
        VERTICALLABELPOS_3,
        LABELPOS1_3,
        LABELPOSXVALUE1_3,
        LABELPOSYVALUE1_3,
        LABELPOSROTAION1_3,
        LABELPOS2_3,
        LABELPOSXVALUE2_3,
        LABELPOSYVALUE2_3,
        LABELPOSROTAION2_3,
        LABELPOS3_3,
        LABELPOSXVALUE3_3,
        LABELPOSYVALUE3_3,
        LABELPOSROTAION3_3,
        LABELPOS4_3,
        LABELPOSXVALUE4_3,
        LABELPOSYVALUE4_3,
        LABELPOSROTAION4_3,
        LABELPOS5_3,
        LABELPOSXVALUE5_3,
        LABELPOSYVALUE5_3,
        LABELPOSROTAION5_3,
        LABELPOS6_3,
        LABELPOSXVALUE6_3,
        LABELPOSYVALUE6_3,
        LABELPOSROTAION6_3,
        LABELPOS7_3,
        LABELPOSXVALUE7_3,
        LABELPOSYVALUE7_3,
        LABELPOSROTAION7_3,
        LABELPOS8_3,
        LABELPOSXVALUE8_3,
        LABELPOSYVALUE8_3,
        LABELPOSROTAION8_3,
        /// <summary>
        /// Follows the third label group at 137.
        /// </summary>
        LIFTWAITTIME,
        RLADJUSTSTARTTIMING,
        RLADJUSTVOL,
        BACKSIDEADJUSTSTARTTIMING,
        PUSHSTARTTIMING,
        FRONTCENTERCLAMPSTOPTIME,
        FRONTSIDECLAMPSTOPTIME,
        REARCENTERCLAMPSTOPTIMING,
        REARSIDECLAMPSTOPTIMING,
        FILMLENGTH,
        FRONTFEEDSHIFTVOLAFTER,
        FRONTFEEDSHIFTTIMING,
        FRONTFEEDSHIFTVOLLINK,
        REARFEEDSTRETCHVOL,
        REARFEEDTUMBACKTIMING,
        REARFEEDTUMBACKVOL,
        FRONTFEEDTUMBACKFLAG,
        REARFEEDTUMBACKFLAG,
        TRAYTAPUNITONTIMING,
        TRAYTAPUNITOFFTIMING,
        FEEDSTOPPOS,
        FEEDSTOPTIME,
        FEEDSTOP,
        WMAITRAY_FIELDSEND
    }
    
    /// <summary>
    /// Repeats the tray fields above, name for name and value for value, up to FEEDSTOP at 159. It
    /// then adds eight micro items at 160 to 167, so its end member is 168 where the other has 160.
    /// </summary>
    public enum WMMICROTRAY_FIELDS
    {
        TRAYNO = 0,
        SCALEID,
        TRAYMATERIAL,
        TRAYSHAPE,
        TRAYWEIGHT,
        FILMWEIGHT,
        TRAYNAME,
        TRAYCENTER,
        LENGTH,
        WIDTH,
        HEIGHT,
        LENGTHBOT,
        WIDTHBOT,
        LENGTHSCAN,
        WIDTHSCAN,
        HEIGHTSCAN,
        AUTOTRAYDETSETCOMP,
        FILMSELECT,
        LIFTSELECT,
        WRAPSPEED,
        FEEDRATE,
        CONVSTOPPOS,
        TRAYDETCORRECTDIRECT,
        TRAYDETCORRECTVAL,
        SEARCHALLTRAYFLAG,
        TRAYSENSOR,
        LABELPOSBOT,
        PUSHERSTOPPOS,
        TRAYTAPUNIT,
        LABELPRESSURE_1,
        LABELPOSSEL_1,
        HORIZONTALLABELPOS_1,
        VERTICALLABELPOS_1,
        LABELPOS1_1,
        LABELPOSXVALUE1_1,
        LABELPOSYVALUE1_1,
        LABELPOSROTAION1_1,
        LABELPOS2_1,
        LABELPOSXVALUE2_1,
        LABELPOSYVALUE2_1,
        LABELPOSROTAION2_1,
        LABELPOS3_1,
        LABELPOSXVALUE3_1,
        LABELPOSYVALUE3_1,
        LABELPOSROTAION3_1,
        LABELPOS4_1,
        LABELPOSXVALUE4_1,
        LABELPOSYVALUE4_1,
        LABELPOSROTAION4_1,
        LABELPOS5_1,
        LABELPOSXVALUE5_1,
        LABELPOSYVALUE5_1,
        LABELPOSROTAION5_1,
        LABELPOS6_1,
        LABELPOSXVALUE6_1,
        LABELPOSYVALUE6_1,
        LABELPOSROTAION6_1,
        LABELPOS7_1,
        LABELPOSXVALUE7_1,
        LABELPOSYVALUE7_1,
        LABELPOSROTAION7_1,
        LABELPOS8_1,
        LABELPOSXVALUE8_1,
        LABELPOSYVALUE8_1,
        LABELPOSROTAION8_1,
        LABELPRESSURE_2,
        LABELPOSSEL_2,
        HORIZONTALLABELPOS_2,
        VERTICALLABELPOS_2,
        LABELPOS1_2,
        LABELPOSXVALUE1_2,
        LABELPOSYVALUE1_2,
        LABELPOSROTAION1_2,
        LABELPOS2_2,
        LABELPOSXVALUE2_2,
        LABELPOSYVALUE2_2,
        LABELPOSROTAION2_2,
        LABELPOS3_2,
        LABELPOSXVALUE3_2,
        LABELPOSYVALUE3_2,
        LABELPOSROTAION3_2,
        LABELPOS4_2,
        LABELPOSXVALUE4_2,
        LABELPOSYVALUE4_2,
        LABELPOSROTAION4_2,
        LABELPOS5_2,
        LABELPOSXVALUE5_2,
        LABELPOSYVALUE5_2,
        LABELPOSROTAION5_2,
        LABELPOS6_2,
        LABELPOSXVALUE6_2,
        LABELPOSYVALUE6_2,
        LABELPOSROTAION6_2,
        LABELPOS7_2,
        LABELPOSXVALUE7_2,
        LABELPOSYVALUE7_2,
        LABELPOSROTAION7_2,
        LABELPOS8_2,
        LABELPOSXVALUE8_2,
        LABELPOSYVALUE8_2,
        LABELPOSROTAION8_2,
        LABELPRESSURE_3,
        LABELPOSSEL_3,
        HORIZONTALLABELPOS_3,
        VERTICALLABELPOS_3,
        LABELPOS1_3,
        LABELPOSXVALUE1_3,
        LABELPOSYVALUE1_3,
        LABELPOSROTAION1_3,
        LABELPOS2_3,
        LABELPOSXVALUE2_3,
        LABELPOSYVALUE2_3,
        LABELPOSROTAION2_3,
        LABELPOS3_3,
        LABELPOSXVALUE3_3,
        LABELPOSYVALUE3_3,
        LABELPOSROTAION3_3,
        LABELPOS4_3,
        LABELPOSXVALUE4_3,
        LABELPOSYVALUE4_3,
        LABELPOSROTAION4_3,
        LABELPOS5_3,
        LABELPOSXVALUE5_3,
        LABELPOSYVALUE5_3,
        LABELPOSROTAION5_3,
        LABELPOS6_3,
        LABELPOSXVALUE6_3,
        LABELPOSYVALUE6_3,
        LABELPOSROTAION6_3,
        LABELPOS7_3,
        LABELPOSXVALUE7_3,
        LABELPOSYVALUE7_3,
        LABELPOSROTAION7_3,
        LABELPOS8_3,
        LABELPOSXVALUE8_3,
        LABELPOSYVALUE8_3,
        LABELPOSROTAION8_3,
        LIFTWAITTIME,
        RLADJUSTSTARTTIMING,
        RLADJUSTVOL,
        BACKSIDEADJUSTSTARTTIMING,
        PUSHSTARTTIMING,
        FRONTCENTERCLAMPSTOPTIME,
        FRONTSIDECLAMPSTOPTIME,
        REARCENTERCLAMPSTOPTIMING,
        REARSIDECLAMPSTOPTIMING,
        FILMLENGTH,
        FRONTFEEDSHIFTVOLAFTER,
        FRONTFEEDSHIFTTIMING,
        FRONTFEEDSHIFTVOLLINK,
        REARFEEDSTRETCHVOL,
        REARFEEDTUMBACKTIMING,
        REARFEEDTUMBACKVOL,
        FRONTFEEDTUMBACKFLAG,
        REARFEEDTUMBACKFLAG,
        TRAYTAPUNITONTIMING,
        TRAYTAPUNITOFFTIMING,
        FEEDSTOPPOS,
        FEEDSTOPTIME,
        FEEDSTOP,
        /// <summary>
        /// These eight members take 160 to 167, the values the other tray enum gives to its end
        /// member and beyond.
        /// </summary>
        FRONTCENTERCLAMPSTOPTIMEFORMICRO,
        FRONTSIDECLAMPSTOPTIMEFORMICRO,
        REARFEEDTUMBACKTIMINGFORMICRO,
        REARSIDECLAMPSTOPTIMINGFORMICRO,
        FILMLENGTHFORMICRO,
        FILMCENTERFORMICRO,
        RLADJUSTVOLFORMICRO,
        RLADJUSTSTARTTIMINGFORMICRO,
        WMMICROTRAY_FIELDSEND
    }
    
    /// <summary>
    /// A shorter layout, 0 to 15 with the end at 16. Names shared with the other tray enums do not
    /// keep their values: TRAYWEIGHT is 2 here and 4 there.
    /// </summary>
    public enum WMNANOTRAY_FIELDS
    {
        TRAYNO = 0,
        SCALEID,
        TRAYWEIGHT,
        FILMWEIGHT,
        TRAYNAME,
        LENGTH,
        WIDTH,
        HEIGHT,
        LRFOLDERON,
        LRFOLDER,
        FRONTCLAMP_C,
        FRONTCLAMP_LR,
        REARCLAMP_C,
        REARCLAMP_LR,
        FILMLENGTH,
        FILMCENTERINGON,
        WMNANOTRAY_FIELDS_END,
    }
}
