namespace Teltavik.Slp.SlpApp
{
	// START of KBD_FIELDS enum
    public enum KBD_FIELDS
    {
        /// <summary>
        /// Every *_FIELDS enum counts up from 0 with implicit values. Each member is therefore a
        /// column position, and its trailing *_END member is the number of columns. Here it is 19.
        /// Reordering or inserting members renumbers every column after that point.
        /// </summary>
        KEYBOARD_NO = 0,
        KEYBOARD_NAME,
        KEYBOARD_TYPE,
        /// <summary>
        /// The sixteen custom colours are indexes 3 through 18, so colour n is at 2 + n.
        /// </summary>
        CUSTOMCOLOR1,
        CUSTOMCOLOR2,
        CUSTOMCOLOR3,
        CUSTOMCOLOR4,
        CUSTOMCOLOR5,
        CUSTOMCOLOR6,
        CUSTOMCOLOR7,
        CUSTOMCOLOR8,
        CUSTOMCOLOR9,
        CUSTOMCOLOR10,
        CUSTOMCOLOR11,
        CUSTOMCOLOR12,
        CUSTOMCOLOR13,
        CUSTOMCOLOR14,
        CUSTOMCOLOR15,
        CUSTOMCOLOR16,
        KBD_FIELDS_END
    }
    // END of KBD_FIELDS enum
	
	// START of KeyLinkOptions enum
    public enum KeyLinkOptions
    {
        None = 0,
        Right,
        Below,
        RightAndBelow
    }
    // END of KeyLinkOptions enum
	
	// START of KeySize enum
    public enum KeySize
    {
        None = 0,
        Large,
        Medium,
        Small,
        Behind,
        SelfService,
        SelfLarge,
        SelfBehind,
        SelfMedium,
        KeySizeMedium = Medium,
        KeySizeSmall = Small,
    }
    // END of KeySize enum
	
	// START of KeyTextJustification enum
    public enum KeyTextJustification
    {
        Left = 0,
        Centered,
        Right
    }
    // END of KeyTextJustification enum
	
	// START of KeyTypeMeaning enum
    public enum KeyTypeMeaning
    {
        /// <summary>
        /// These values do not line up with MsgTextType for members with the same name. Coupon is 5
        /// here but 4 there, and Origin is 31 here but 26 there. Converting between the two enums
        /// needs a mapping, not a cast.
        /// </summary>
        None = 0,
        PLU,
        ExMsg1,
        ExMsg2,
        ExMsg3,
        Coupon,
        Operator,
        Tare,
        Group,
        Category,
        AnotherCategory,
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
        StorageTemp,
        StorageInstruction,
        POPMsg,
        Origin,
        /// <summary>
        /// At 32, this sentinel equals the number of members, including None.
        /// </summary>
        KeyTypeMeaning_End
    }
    // END of KeyTypeMeaning enum
	
	// START of LABEL_BATCH_FIELDS enum
    public enum LABEL_BATCH_FIELDS
    {
        BATCH_NO = 0,
        NAME,
        PLUNOLIST,
        QUANTITYLIST,
        LABEL_BATCH_FIELDS_END
    }
    // END of LABEL_BATCH_FIELDS enum
	
	// START of LABFMT_FIELDS enum
    public enum LABFMT_FIELDS
    {
        LABEL_NO = 0,
        NAME,
        DATASET,
        SHOW_BKG_BMP,
        BKG_BMP,
        BKG_BMP_SIZE_X,
        BKG_BMP_SIZE_Y,
        BKG_BMP_OFFSET_X,
        BKG_BMP_OFFSET_Y,
        /// <summary>
        /// The eight names are 9 through 16 and the eight show flags are 17 through 24. Sub-label n
        /// has its name at 8 + n and its flag at 16 + n, and LABEL_DATA follows at 25.
        /// </summary>
        SUB_LABEL_NAME1,
        SUB_LABEL_NAME2,
        SUB_LABEL_NAME3,
        SUB_LABEL_NAME4,
        SUB_LABEL_NAME5,
        SUB_LABEL_NAME6,
        SUB_LABEL_NAME7,
        SUB_LABEL_NAME8,
        SHOW_SUB_LABEL1,
        SHOW_SUB_LABEL2,
        SHOW_SUB_LABEL3,
        SHOW_SUB_LABEL4,
        SHOW_SUB_LABEL5,
        SHOW_SUB_LABEL6,
        SHOW_SUB_LABEL7,
        SHOW_SUB_LABEL8,
        LABEL_DATA,
        LABFMT_FIELDS_END
    }
    // END of LABFMT_FIELDS enum
	
	// START of LABFSPECSETTING_FIELDS enum
    public enum LABFSPECSETTING_FIELDS
    {
        GROUP_NO = 0,
        GROUP_NAME,
        LABFSPECSETTING_FIELDS_END
    }
    // END of LABFSPECSETTING_FIELDS enum
	
	// START of LABFSPEC_FIELDS enum
    public enum LABFSPEC_FIELDS
    {
        /// <summary>
        /// GROUP_NO is 0 in both this enum and LABFSPECSETTING_FIELDS. The sentinel here is 19.
        /// </summary>
        GROUP_NO = 0,
        LABEL_SPECIFICATION_NO,
        /// <summary>
        /// This column takes index 2 even though it is reserved. Removing it would move every later
        /// label setting down by one.
        /// </summary>
        RESERVED,
        LABEL_TYPE,
        LABEL_LENGTH,
        LABEL_GAP,
        FEED_LENGTH,
        PRINT_DIRECTION,
        BACK_FEED,
        SENSOR_TYPE,
        LABEL_SENSOR_DISTANCE,
        PEEL_SENSOR_DISTANCE,
        PRINT_SPEED,
        PRINT_DENSITY,
        LABEL_DISCHARGE,
        LABEL_GAP_DETECTION,
        LABEL_SHAPE,
        FEED_LENGTH_FOR_ROUNDING_LABEL,
        LABEL_SENSOR_DPM,
        LABFSPEC_FIELDS_END
    }
    // END of LABFSPEC_FIELDS enum
	
	// START of LOGO_FIELDS enum
    public enum LOGO_FIELDS
    {
        LOGO_NO = 0,
        NAME,
        DATASET,
        BMP_COMPRESSION,
        BMP_DATA_LENGTH,
        BITMAP_DATA,
        LOGO_FIELDS_END
    }
    // END of LOGO_FIELDS enum
	
	// START of LOOKUPDATA_FIELDS enum
    public enum LOOKUPDATA_FIELDS
    {
        ATTRIBUTEID = 0,
        LOOKUPDATA,
        LOOKUPNAME,
        LOOKUPDATA_FIELDS_END
    }
    // END of LOOKUPDATA_FIELDS enum
	
	// START of LOOKUP_FIELDS enum
    public enum LOOKUP_FIELDS
    {
        ATTRIBUTEID = 0,
        LOOKUPNAME,
        LOOKUP_FIELDS_END
    }
    // END of LOOKUP_FIELDS enum
	
	// START of MARKDOWNPLUTOTAL_FIELD enum
    public enum MARKDOWNPLUTOTAL_FIELD
    {
        /// <summary>
        /// The first four columns are record number, date, scale id and item, at indexes 0 to 3,
        /// the same as the other total tables. Quantity, weight and price follow, and the sentinel
        /// is 7.
        /// </summary>
        RECORD_NO = 0,
        DATE,
        SCALE_ID,
        PLU_NO,
        QUANTITY,
        WEIGHT,
        PRICE,
        MARKDOWNPLUTOTAL_END,
        // Report-setup items with no column, numbered from 200, clear of the columns
        ITEMNO = 201,
        COUNT,
        TOTALID,
    }
    // END of MARKDOWNPLUTOTAL_FIELD enum
	
	// START of MEMOKEYWMAI_FIELDS enum
    public enum MEMOKEYWMAI_FIELDS
    {
        /// <summary>
        /// The member names match MEMOKEY_FIELDS, but the sentinel here is 3, while MEMOKEY_FIELDS
        /// ends at 4 because of COUNTRY.
        /// </summary>
        KEYBOARD_NO = 0,
        KEYBOARD_NAME,
        PLULIST,
        MEMOKEY_FIELDS_END
    }
    // END of MEMOKEYWMAI_FIELDS enum
	
	// START of MEMOKEY_FIELDS enum
    public enum MEMOKEY_FIELDS
    {
        KEYBOARD_NO = 0,
        KEYBOARD_NAME,
        PLULIST,
        COUNTRY,
        MEMOKEY_FIELDS_END
    }
    // END of MEMOKEY_FIELDS enum
	
	// START of MENU_FIELDS enum
    public enum MENU_FIELDS
    {
        MENU_NO = 0,
        MENU_PROTECTED_FLAG,
        MENU_FIELDS_END
    }
    // END of MENU_FIELDS enum
	
	// START of MINCETRACEABIDATA_FIELDS enum
    public enum MINCETRACEABIDATA_FIELDS
    {
        /// <summary>
        /// The twelve lot numbers are 5 through 16, so lot n is at 4 + n. The sentinel is 17.
        /// </summary>
        MINCELOTNO = 0,
        DATE,
        SCALEID,
        LASTUPDATEDDATE,
        LASTUPDATEDTIME,
        LOTNO1,
        LOTNO2,
        LOTNO3,
        LOTNO4,
        LOTNO5,
        LOTNO6,
        LOTNO7,
        LOTNO8,
        LOTNO9,
        LOTNO10,
        LOTNO11,
        LOTNO12,
        MINCETRACEABIDATA_FIELDS_END
    }
    // END of MINCETRACEABIDATA_FIELDS enum
	
	// START of MINUSPLUTOTAL_FIELD enum
    public enum MINUSPLUTOTAL_FIELD
    {
        RECORD_NO = 0,
        DATE,
        SCALE_ID,
        PLUNO,
        QUANTITY,
        WEIGHT,
        PRICE,
        MINUSPLUTOTAL_END,
        // Report-setup items with no column, numbered from 200, clear of the columns
        DIVISIONSTATUS = 200,
        ITEMNO,
        COUNT,
        TOTALID,
    }
    // END of MINUSPLUTOTAL_FIELD enum
	
	// START of MSG_FIELDS enum
    public enum MSG_FIELDS
    {
        MESSAGE_NO = 0,
        LABELNO,
        DESCLEN,
        NAME,
        DESCRIPTION,
        WINDOWSFONTID,
        MSG_FIELDS_END
    };
    // END of MSG_FIELDS enum
	
	// START of MsgTextType enum
    public enum MsgTextType
    {
        /// <summary>
        /// There are no Operator, Tare, Group or Category entries here, and FreeMsgName, DeptName
        /// and GroupName appear only in this enum. That is why values shift relative to
        /// KeyTypeMeaning. The sentinel is 29.
        /// </summary>
        None = 0,
        ExtraMsg1,          /* Extra Message 1   */
        ExtraMsg2,          /* Extra Message 2   */
        ExtraMsg3,          /* Extra Message 3   */
        Coupon,             /* Coupon            */
        Comment,            /* Comment           */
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
        FreeMsgName,
        StoreTemp,
        StoreInstruct,
        PopMsg,
        Origin,
        DeptName,
        GroupName,
        MsgTextType_End
    };
    // END of MsgTextType enum
	
	// START of NET4IMAGE_FIELDS enum
    public enum NET4IMAGE_FIELDS
    {
        IMAGENO = 0,
        IMAGENAME,
        IMAGESIZE,
        IMAGETYPE,
        IMAGEDATA,
        /// <summary>
        /// As the comment says, this sentinel must stay last. Its value, 5, is the count of image
        /// fields. A member added after it would fall outside that count.
        /// </summary>
        IMAGEFIELDS_END /* This must be last.   This is a table driven struct. */
    };
    // END of NET4IMAGE_FIELDS enum
	
	// START of NET4_DEF_LAYOUT_ASSIGN_FIELDS enum
    public enum NET4_DEF_LAYOUT_ASSIGN_FIELDS
    {
        KEYBOARD_NO = 0,
        KEYAREA_TYPE,
        LAYOUT_KEY_ID,
        PLU_NO,
        NET4_DEF_LAYOUT_ASSIGN_FIELDS_END
    }
    // END of NET4_DEF_LAYOUT_ASSIGN_FIELDS enum
	
	// START of NET4_DEF_PRESET_KEYAREATYPE enum
    public enum NET4_DEF_PRESET_KEYAREATYPE
    {
        /// <summary>
        /// Numbering starts at 1, not 0, so a zero-initialised value matches no area type.
        /// </summary>
        MAIN = 1,
        RIGHT,
        LOWER,
        FUNCTION,
        SUBTOTAL,
        OPERATOR,
        SELFSERVICE,
        SELFSERVICE_PLU,
        /// <summary>
        /// Set explicitly to 10, so no member has the value 9. SELFSERVICE_PLU is 8 and the
        /// sentinel below is 11, so the sentinel is one more than the highest value, not the number
        /// of area types.
        /// </summary>
        SELFSERVICE_SEARCH = 10,
        NET4_DEF_PRESET_KEYAREATYPE_END
    };
    // END of NET4_DEF_PRESET_KEYAREATYPE enum
	
	// START of NET4_DEF_SCALEMODEL enum
    public enum NET4_DEF_SCALEMODEL
    {
        /// <summary>
        /// Numbering starts at 1, so zero is not a valid model. The sentinel below comes out as 13,
        /// one past WMMICRO at 12.
        /// </summary>
        WMAI = 1,
        UNI9,
        UNI8,
        UNI10_BASIC_RIGHT_101,
        UNI10_BASIC_RIGHT_121,
        UNI10_BASIC_101,
        UNI10_BASIC_121,
        UNI10_EXPANSION_RIGHT_101,
        UNI10_EXPANSION_RIGHT_121,
        UNI10_EXPANSION_101,
        UNI10_EXPANSION_121,
        WMMICRO,
        NET4_DEF_SCALEMODEL_END,
    };
    // END of NET4_DEF_SCALEMODEL enum
	
	// START of NET4_PRESETSCCONFIG_FIELDS enum
    public enum NET4_PRESETSCCONFIG_FIELDS
    {
        /// <summary>
        /// SCALEMODEL and KEYAREATYPE hold column positions 1 and 2. The values stored in those
        /// columns use the 1-based enums NET4_DEF_SCALEMODEL and NET4_DEF_PRESET_KEYAREATYPE. The
        /// sentinel is 13.
        /// </summary>
        KEYBOARD_NO = 0,
        SCALEMODEL,
        KEYAREATYPE,
        KEYAREAX,
        KEYAREAY,
        KEYAREAWIDTH,
        KEYAREAHEIGHT,
        KEYGRIDWIDTH,
        KEYGRIDHEIGHT,
        ISACTIVE,
        ISAUTOLAYOUT,
        DISP_ONLY_KEYID,
        ASSIGN_KEYID_COUNT,
        NET4_PRESETSCCONFIG_FIELDS_END
    };
    // END of NET4_PRESETSCCONFIG_FIELDS enum
	
	// START of NET4_PRESETS_DEF_LAYOUT_FIELDS enum
    public enum NET4_PRESETS_DEF_LAYOUT_FIELDS
    {
        /// <summary>
        /// Indexes 0 through 31 have the same names and positions as NET4_PRESETS_KEY_FIELDS.
        /// MAX_LINES (32) and AUTOMATED_KEY_LAYOUT_FLAG (33) are added on top, so the two sentinels
        /// are 34 and 32. Any change to the shared part has to be made in both enums.
        /// </summary>
        KEYBOARD_NO = 0,
        KEY_ID,
        KEYAREA_TYPE,
        GROUP_NO,
        PAGE_NO,
        KEY_NO,
        KEY_COLOR,
        CHAR_COLOR,
        SUBKEY_COLOR,
        SUBCHAR_COLOR,
        KEY_WIDTH,
        KEY_HEIGHT,
        KEY_SHAPE,
        KEY_TYPE,
        KEY_DATA,
        SUBKEY_DATA,
        DESCRIPTION,
        KEY_IMAGE_NO,
        TITLE_HEIGHT,
        SUBKEY_DESC,
        KEY_FONT,
        DEFAULT_KEY_WIDTH,
        DEFAULT_KEY_HEIGHT,
        DEFAULT_FONT,
        DEFAULT_KEY_COLOR,
        DEFAULT_CHAR_COLOR,
        DEFAULT_SUBKEY_COLOR,
        DEFAULT_SUBCHAR_COLOR,
        GROUPNAME,
        PAGENAME,
        DEFAULT_TITLEHEIGHT,
        LAYOUT_KEY_ID,
        MAX_LINES,
        AUTOMATED_KEY_LAYOUT_FLAG,
        NET4_PRESETS_DEF_LAYOUT_FIELDS_END,
        // Named by Teltavik.Slp.AppLogic (001)
        LABEL_ENABLED,
        PRESET_LABEL,
    };
    // END of NET4_PRESETS_DEF_LAYOUT_FIELDS enum
	
	// START of NET4_PRESETS_FIELDS enum
    public enum NET4_PRESETS_FIELDS
    {
        KEYBOARD_NO = 0,
        KEYBOARD_NAME,
        KEYBOARD_MODEL,
        KEYBOARD_GROUPCOUNT,
        KEYBOARD_GROUPNAMES,
        KEYBOARD_PAGECOUNT,
        KEYBOARD_PAGENAMES,
        NET4_PRESETS_FIELDS_END
    };
    // END of NET4_PRESETS_FIELDS enum
	
	// START of NET4_PRESETS_KEY_FIELDS enum
    public enum NET4_PRESETS_KEY_FIELDS
    {
        /// <summary>
        /// These positions mirror the first 32 members of NET4_PRESETS_DEF_LAYOUT_FIELDS.
        /// LAYOUT_KEY_ID is 31 in both.
        /// </summary>
        KEYBOARD_NO = 0,
        KEY_ID,
        KEYAREA_TYPE,
        GROUP_NO,
        PAGE_NO,
        KEY_NO,
        KEY_COLOR,
        CHAR_COLOR,
        SUBKEY_COLOR,
        SUBCHAR_COLOR,
        KEY_WIDTH,
        KEY_HEIGHT,
        KEY_SHAPE,
        KEY_TYPE,
        KEY_DATA,
        SUBKEY_DATA,
        DESCRIPTION,
        KEY_IMAGE_NO,
        TITLE_HEIGHT,
        SUBKEY_DESC,
        KEY_FONT,
        DEFAULT_KEY_WIDTH,
        DEFAULT_KEY_HEIGHT,
        DEFAULT_FONT,
        DEFAULT_KEY_COLOR,
        DEFAULT_CHAR_COLOR,
        DEFAULT_SUBKEY_COLOR,
        DEFAULT_SUBCHAR_COLOR,
        GROUPNAME,
        PAGENAME,
        DEFAULT_TITLEHEIGHT,
        LAYOUT_KEY_ID,
        NET4_PRESETS_KEY_FIELDS_END
    };
    // END of NET4_PRESETS_KEY_FIELDS enum
	
	// START of NUTRITIONUSA_FIELDS enum
    public enum NUTRITIONUSA_FIELDS
    {
        NUTRITION_NO = 0,
        SERVING_PER_CONTAINER,
        SERVING_SIZE,
        SERVING_SIZE_2,
        FORM_1,
        CALORIES,
        TOTAL_FAT,
        TOTAL_FAT_PER,
        SATURATED_FAT,
        SATURATED_FAT_PER,
        TRANS_FAT,
        CHOLESTEROL,
        CHOLESTEROL_PER,
        SODIUM,
        SODIUM_PER,
        TOTAL_CARBOHYDRATE,
        TOTAL_CARBOHYDRATE_PER,
        DIETARY_FIBER,
        DIETARY_FIBER_PER,
        TOTAL_SUGAR,
        ADDED_SUGAR,
        ADDED_SUGAR_PER,
        PROTEIN,
        VITAMIN_D,
        VITAMIN_D_PER,
        CALCIUM,
        CALCIUM_PER,
        IRON,
        IRON_PER,
        POTASSIUM,
        POTASSIUM_PER,
        /// <summary>
        /// The second panel repeats the first one 27 columns later. CALORIES is 5 and CALORIES_2 is
        /// 32, and TRANS_FAT is 10 while TRANS_FAT_2 is 37. Inserting a member into one block
        /// breaks that offset.
        /// </summary>
        FORM_2,
        CALORIES_2,
        TOTAL_FAT_2,
        TOTAL_FAT_2_PER,
        SATURATED_FAT_2,
        SATURATED_FAT_2_PER,
        TRANS_FAT_2,
        CHOLESTEROL_2,
        CHOLESTEROL_2_PER,
        SODIUM_2,
        SODIUM_2_PER,
        TOTAL_CARBOHYDRATE_2,
        TOTAL_CARBOHYDRATE_2_PER,
        DIETARY_FIBER_2,
        DIETARY_FIBER_2_PER,
        TOTAL_SUGAR_2,
        ADDED_SUGAR_2,
        ADDED_SUGAR_2_PER,
        PROTEIN_2,
        VITAMIN_D_2,
        VITAMIN_D_2_PER,
        CALCIUM_2,
        CALCIUM_2_PER,
        IRON_2,
        IRON_2_PER,
        POTASSIUM_2,
        POTASSIUM_2_PER,
        /// <summary>
        /// The free entries run from 58 to 67 as value and percent pairs. Free entry n has its
        /// value at 56 + 2n and its percent at 57 + 2n.
        /// </summary>
        NUTRITION_FREE_1,
        NUTRITION_FREE_1_PER,
        NUTRITION_FREE_2,
        NUTRITION_FREE_2_PER,
        NUTRITION_FREE_3,
        NUTRITION_FREE_3_PER,
        NUTRITION_FREE_4,
        NUTRITION_FREE_4_PER,
        NUTRITION_FREE_5,
        NUTRITION_FREE_5_PER,
        /// <summary>
        /// These two are appended after the free entries, at 68 and 69, instead of next to
        /// TOTAL_SUGAR. Code that walks the columns in order reaches them last. The sentinel is 70.
        /// </summary>
        TOTAL_SUGAR_PER,
        TOTAL_SUGAR_2_PER,
        NUTRITIONUSA_FIELDS_END,
        // Named by the UNI-3 nutrition export of Teltavik.Slp.AppLogic (001); the table has no column for them, so they read empty
        TITLE,
        PAGE_SETTING,
        CALORIES_FROM_FAT,
        TOTAL_FAT_SETTING,
        SATURATED_FAT_SETTING,
        CHOLESTEROL_SETTING,
        SODIUM_SETTING,
        TOTAL_CARBOHYDRATE_SETTING,
        DIETARY_FIBER_SETTING,
        TOTAL_SUGAR_SETTING,
    }
    // END of NUTRITIONUSA_FIELDS enum
	
	// START of NUTRITION_FIELDS enum
    public enum NUTRITION_FIELDS
    {
        NUTRITION_NO = 0,
        SERVE_SIZE,
        SERVE_CONT,
        SERVE_GRAM,
        SERVE_OZ,
        CALORIES,
        FAT_ENERGY,
        EXTRA1,
        EXTRA2,
        /// <summary>
        /// There are four blocks of twenty, each indexed 0 to 19. PER_SERVE_n is 9 + n, PER_100_n
        /// is 29 + n, UNITS_SERVE_n is 49 + n and UNITS_100_n is 69 + n. The sentinel is 89.
        /// Changing the size of any block moves every block after it.
        /// </summary>
        PER_SERVE_0,
        PER_SERVE_1,
        PER_SERVE_2,
        PER_SERVE_3,
        PER_SERVE_4,
        PER_SERVE_5,
        PER_SERVE_6,
        PER_SERVE_7,
        PER_SERVE_8,
        PER_SERVE_9,
        PER_SERVE_10,
        PER_SERVE_11,
        PER_SERVE_12,
        PER_SERVE_13,
        PER_SERVE_14,
        PER_SERVE_15,
        PER_SERVE_16,
        PER_SERVE_17,
        PER_SERVE_18,
        PER_SERVE_19,
        PER_100_0,
        PER_100_1,
        PER_100_2,
        PER_100_3,
        PER_100_4,
        PER_100_5,
        PER_100_6,
        PER_100_7,
        PER_100_8,
        PER_100_9,
        PER_100_10,
        PER_100_11,
        PER_100_12,
        PER_100_13,
        PER_100_14,
        PER_100_15,
        PER_100_16,
        PER_100_17,
        PER_100_18,
        PER_100_19,
        UNITS_SERVE_0,
        UNITS_SERVE_1,
        UNITS_SERVE_2,
        UNITS_SERVE_3,
        UNITS_SERVE_4,
        UNITS_SERVE_5,
        UNITS_SERVE_6,
        UNITS_SERVE_7,
        UNITS_SERVE_8,
        UNITS_SERVE_9,
        UNITS_SERVE_10,
        UNITS_SERVE_11,
        UNITS_SERVE_12,
        UNITS_SERVE_13,
        UNITS_SERVE_14,
        UNITS_SERVE_15,
        UNITS_SERVE_16,
        UNITS_SERVE_17,
        UNITS_SERVE_18,
        UNITS_SERVE_19,
        UNITS_100_0,
        UNITS_100_1,
        UNITS_100_2,
        UNITS_100_3,
        UNITS_100_4,
        UNITS_100_5,
        UNITS_100_6,
        UNITS_100_7,
        UNITS_100_8,
        UNITS_100_9,
        UNITS_100_10,
        UNITS_100_11,
        UNITS_100_12,
        UNITS_100_13,
        UNITS_100_14,
        UNITS_100_15,
        UNITS_100_16,
        UNITS_100_17,
        UNITS_100_18,
        UNITS_100_19,
        NUTRITION_FIELDS_END
    }
    // END of NUTRITION_FIELDS enum
	
	// START of NutritionItems enum
    public enum NutritionItems
    {
        /// <summary>
        /// These twenty items, 0 through 19, match the twenty slots in each block of
        /// NUTRITION_FIELDS. The sentinel is 20.
        /// </summary>
        Fat = 0,
        SaturatedFat,
        Cholestorol,
        Na,
        Carbohydrate,
        Fiber,
        Protein,
        Sugars,
        VitaminA,
        VitaminC,
        Ca,
        Fe,
        Energy,
        Extra1,
        Extra2,
        Nip1,
        Nip2,
        Nip3,
        Nip4,
        SugarAlcohol,
        NutritionItems_End
    }
    // END of NutritionItems enum
	
	// START of NutritionUnits enum
    public enum NutritionUnits
    {
        /// <summary>
        /// The values are set explicitly, so stored unit codes stay fixed even if the members are
        /// reordered.
        /// </summary>
        milligrams = 0,
        grams = 1,
    }
    // END of NutritionUnits enum
	
	// START of OPERATORVOIDTOTAL_FIELD enum
    public enum OPERATORVOIDTOTAL_FIELD
    {
        RECORD_NO = 0,
        DATE,
        SCALE_ID,
        OPERATORNO,
        VOIDQUANTITY,
        VOIDPRICE,
        OPERATORVOIDTOTAL_END,
        // Report-setup items with no column, numbered from 200, clear of the columns
        DIVISIONSTATUS = 200,
        ITEMNO,
        COUNT,
        TOTALID,
    };
    // END of OPERATORVOIDTOTAL_FIELD enum
	
	// START of OPERATOR_FIELDS enum
    public enum OPERATOR_FIELDS
    {
        OPERATOR_NO = 0,
        NAME,
        PASSWORD,
        LOGOFF_TIMER,
        ACCESS_LEVEL,
        UNI7_PASSWORD,
        WPL5K_PASSWORD,
        ADMIN_LEVEL,
        OPERATOR_FIELDS_END
    };
    // END of OPERATOR_FIELDS enum
	
	// START of OPPROD_FIELDS enum
    public enum OPPROD_FIELDS
    {
        /// <summary>
        /// The sentinel is 24, one past TAX at 23.
        /// </summary>
        RECORD_NO = 0,
        DATE,
        SCALE_ID,
        OPERATOR,
        QUANTITY,
        WEIGHT,
        PRICE,
        DISCOUNT_VALUE,
        DISCOUNT_QUANTITY,
        OVERRIDE_VALUE,
        OVERRIDE_QUANTITY,
        PURCHASE_QUANTITY,
        PURCHASE_TRANSACTIONS,
        PURCHASE_PRICE,
        VOID_QUANTITY,
        VOID_WEIGHT,
        VOID_PRICE,
        VOID_PURCHASE_QUANTITY,
        VOID_PURCHASE_TRANSACTIONS,
        VOID_PURCHASE_PRICE,
        SUBTOTAL_DISCOUNT,
        NUMBER_OF_SUBTRACTION,
        SUBTRACTION_PRICE,
        TAX,
        OPPROD_END,
        // Report-setup items with no column, numbered from 200, clear of the columns
        BATCH_TIME = 200,
        HOURE_TIME,
        CLIENTNO,
        CLIENTNAME,
        CANCEL_TOTAL,
        CURRENCY_NET,
        COUPONCALLTOTAL,
    };
    // END of OPPROD_FIELDS enum
	
	// START of PAIDINOUT_FIELDS enum
    public enum PAIDINOUT_FIELDS
    {
        /// <summary>
        /// Index 0 is RECOD_NO, while RECORD_NO below is index 3. They are two different columns,
        /// so renaming or merging either one moves every index that follows.
        /// </summary>
        RECOD_NO = 0,
        DATE,
        SCALE_ID,
        /// <summary>
        /// This is column 3. It is separate from RECOD_NO at index 0.
        /// </summary>
        RECORD_NO,
        NETWORK_NO,
        MACHINE_NO,
        CURRENCY_TYPE,
        IN_TOTAL,
        FLOAT,
        SALES,
        RECEIPTS,
        OUT_TOTAL,
        DEPOSIT_RETURN,
        SALES_RETURN,
        EXPENSES,
        UPLIFTS_GRAND_TOTAL,
        UPLIFTS_FOREIGN_TOTAL,
        /// <summary>
        /// The twenty foreign types are 17 through 36, so foreign type n is at 16 + n.
        /// UPLIFTS_LOCAL_TOTAL then follows at 37.
        /// </summary>
        UPLIFTS_FOREIGN_TYPE1,
        UPLIFTS_FOREIGN_TYPE2,
        UPLIFTS_FOREIGN_TYPE3,
        UPLIFTS_FOREIGN_TYPE4,
        UPLIFTS_FOREIGN_TYPE5,
        UPLIFTS_FOREIGN_TYPE6,
        UPLIFTS_FOREIGN_TYPE7,
        UPLIFTS_FOREIGN_TYPE8,
        UPLIFTS_FOREIGN_TYPE9,
        UPLIFTS_FOREIGN_TYPE10,
        UPLIFTS_FOREIGN_TYPE11,
        UPLIFTS_FOREIGN_TYPE12,
        UPLIFTS_FOREIGN_TYPE13,
        UPLIFTS_FOREIGN_TYPE14,
        UPLIFTS_FOREIGN_TYPE15,
        UPLIFTS_FOREIGN_TYPE16,
        UPLIFTS_FOREIGN_TYPE17,
        UPLIFTS_FOREIGN_TYPE18,
        UPLIFTS_FOREIGN_TYPE19,
        UPLIFTS_FOREIGN_TYPE20,
        UPLIFTS_LOCAL_TOTAL,
        /// <summary>
        /// The twenty local types are 38 through 57, so local type n is at 37 + n.
        /// </summary>
        UPLIFTS_LOCAL_TYPE1,
        UPLIFTS_LOCAL_TYPE2,
        UPLIFTS_LOCAL_TYPE3,
        UPLIFTS_LOCAL_TYPE4,
        UPLIFTS_LOCAL_TYPE5,
        UPLIFTS_LOCAL_TYPE6,
        UPLIFTS_LOCAL_TYPE7,
        UPLIFTS_LOCAL_TYPE8,
        UPLIFTS_LOCAL_TYPE9,
        UPLIFTS_LOCAL_TYPE10,
        UPLIFTS_LOCAL_TYPE11,
        UPLIFTS_LOCAL_TYPE12,
        UPLIFTS_LOCAL_TYPE13,
        UPLIFTS_LOCAL_TYPE14,
        UPLIFTS_LOCAL_TYPE15,
        UPLIFTS_LOCAL_TYPE16,
        UPLIFTS_LOCAL_TYPE17,
        UPLIFTS_LOCAL_TYPE18,
        UPLIFTS_LOCAL_TYPE19,
        UPLIFTS_LOCAL_TYPE20,
        REQUIRED_BALANCE_IN_HAND,
        BALANCE_IN_HAND,
        ACCOUNT_DATE,
        ACCOUNT_TIME,
        OPERATOR_NO,
        OPERATOR_NAME,
        ACCOUNT_GRAND_TOTAL,
        ACCOUNT_FOREIGN_TOTAL,
        /// <summary>
        /// The account foreign types are 66 through 85 (65 + n) and the account local types are 87
        /// through 106 (86 + n). The sentinel below is 109.
        /// </summary>
        ACCOUNT_FOREIGN_TYPE1,
        ACCOUNT_FOREIGN_TYPE2,
        ACCOUNT_FOREIGN_TYPE3,
        ACCOUNT_FOREIGN_TYPE4,
        ACCOUNT_FOREIGN_TYPE5,
        ACCOUNT_FOREIGN_TYPE6,
        ACCOUNT_FOREIGN_TYPE7,
        ACCOUNT_FOREIGN_TYPE8,
        ACCOUNT_FOREIGN_TYPE9,
        ACCOUNT_FOREIGN_TYPE10,
        ACCOUNT_FOREIGN_TYPE11,
        ACCOUNT_FOREIGN_TYPE12,
        ACCOUNT_FOREIGN_TYPE13,
        ACCOUNT_FOREIGN_TYPE14,
        ACCOUNT_FOREIGN_TYPE15,
        ACCOUNT_FOREIGN_TYPE16,
        ACCOUNT_FOREIGN_TYPE17,
        ACCOUNT_FOREIGN_TYPE18,
        ACCOUNT_FOREIGN_TYPE19,
        ACCOUNT_FOREIGN_TYPE20,
        ACCOUNT_LOCAL_TOTAL,
        ACCOUNT_LOCAL_TYPE1,
        ACCOUNT_LOCAL_TYPE2,
        ACCOUNT_LOCAL_TYPE3,
        ACCOUNT_LOCAL_TYPE4,
        ACCOUNT_LOCAL_TYPE5,
        ACCOUNT_LOCAL_TYPE6,
        ACCOUNT_LOCAL_TYPE7,
        ACCOUNT_LOCAL_TYPE8,
        ACCOUNT_LOCAL_TYPE9,
        ACCOUNT_LOCAL_TYPE10,
        ACCOUNT_LOCAL_TYPE11,
        ACCOUNT_LOCAL_TYPE12,
        ACCOUNT_LOCAL_TYPE13,
        ACCOUNT_LOCAL_TYPE14,
        ACCOUNT_LOCAL_TYPE15,
        ACCOUNT_LOCAL_TYPE16,
        ACCOUNT_LOCAL_TYPE17,
        ACCOUNT_LOCAL_TYPE18,
        ACCOUNT_LOCAL_TYPE19,
        ACCOUNT_LOCAL_TYPE20,
        INVENTORY_DISCREPANCY,
        FLOAT_FOR_NAXT_DAY,
        PAIDINOUT_END,
        // Report-setup items with no column, numbered from 200, clear of the columns
        DIVISIONSTATUS = 200,
        COUNT,
        TOTALID,
    };
    // END of PAIDINOUT_FIELDS enum
	
	// START of PLUPROD_EXTENSION_REPORT_FIELDS enum
    public enum PLUPROD_EXTENSION_REPORT_FIELDS
    {
        /// <summary>
        /// Values are explicit and start at 901, so they cannot collide with the PLUPROD_FIELDS
        /// indexes, which end at 19. The sentinel below is 906, one more than PRICEMASTER5, and is
        /// not a count of these fields.
        /// </summary>
        PRICEMASTER1 = 901,
        PRICEMASTER2 = 902,
        PRICEMASTER3 = 903,
        PRICEMASTER4 = 904,
        PRICEMASTER5 = 905,
        PLUPROD_EXTENSION_REPORT_FIELDS_END

    }
    // END of PLUPROD_EXTENSION_REPORT_FIELDS enum
	
	// START of PLUPROD_FIELDS enum
    public enum PLUPROD_FIELDS
    {
        /// <summary>
        /// The sentinel is 19. The three sales-only columns are 16 through 18.
        /// </summary>
        RECORD_NO = 0,
        DATE,
        SCALE_ID,
        PLUNO,
        QUANTITY,
        WEIGHT,
        PRICE,
        TARGETWEIGHT,
        UPPERWEIGHT,
        T1WEIGHT,
        T2WEIGHT,
        WARNINGWEIGHT,
        QUANTITYBETT1ANDT2,
        RATIOBETT1ANDT2,
        AVERAGEWEIGHT,
        STANDARDDEVIATION,
        QUANTITY_SALES,     //Quantity (Sales Only)
        WEIGHT_SALES,       //Weight (Sales Only)
        PRICE_SALES,        //Price (Sales Only)
        PLUPROD_END,
        // Report-setup items with no column, numbered from 200, clear of the columns
        SHORTNAME = 200,
        ITEM_NO,
        BATCH_TIME,
        HOUER_TIME,
        HISTORY,
        RESEND_CNT,
        FLAG,
        COUNT,
        // Named by the PLU production export of Teltavik.Slp.AppLogic (001): its department and group sort options; the table has no column for them
        DEPT_NO,
        GROUP_NO,
    }
    // END of PLUPROD_FIELDS enum
	
	// START of PLUVOIDTOTAL_FIELD enum
    public enum PLUVOIDTOTAL_FIELD
    {
        /// <summary>
        /// The sentinel is 6. The same layout is used by OPERATORVOIDTOTAL_FIELD, with OPERATORNO
        /// in place of PLUNO.
        /// </summary>
        RECORD_NO = 0,
        DATE,
        SCALE_ID,
        PLUNO,
        VOIDQUANTITY,
        VOIDPRICE,
        PLUVOIDTOTAL_END,
        // Report-setup items with no column, numbered from 200, clear of the columns
        DIVISIONSTATUS = 200,
        ITEMNO,
        COUNT,
        TOTALID,
    }
    // END of PLUVOIDTOTAL_FIELD enum
}
