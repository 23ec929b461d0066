/*
 * Defines an enum for each converted data table whose members name its column positions, plus
 * small enums for image formats, item control flags, list sorting and archive kinds, a
 * parameterless event delegate and the contract for a scheduled operation. Column enums count from
 * 0 in declaration order and close with an _END-style member equal to the column count. Some then
 * add members from 200 for report items that have no column, or alias members that reuse an
 * existing position. Because every value comes from position, inserting, removing or reordering a
 * member moves all later indexes.
 */
namespace Teltavik.Slp.SlpApp
{
 
 
/// <summary>
/// Trap event.
/// </summary>
public delegate void GeneralSetupEventDelegate();
    
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum ALLERGENITEMS_FIELDS  
    
{
    
	RECORD_NO, // = 0,
    
	DESCRIPTION, // = 1,	
    
    ALLERGENITEMS_FIELDS_END
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum ALLERGENSTATUS_FIELDS  
    
{
    
	/// <summary>
	/// Twenty-seven columns: RECORDNO, BOLD through CAPITAL at 1 to 6, PLU at 7, three extra
	/// messages at 8 to 10, fifteen free messages at 11 to 25 and NUTRITION at 26, so
	/// ALLERGENSTATUS_FIELDS_END is 27; FREEMSGn sits at 10 + n, e.g. FREEMSG15 is 25.
	/// </summary>
	RECORDNO,	                      // = 0,       
    
    BOLD,	                              // = 1,       
    
    ITALIC,	                          // = 2,       
    
    UNDERLINE,	                      // = 3,       
    
    REVERSE, 	                          // = 4,       
    
    BOX,	                              // = 5,       
    
    CAPITAL,  	                          // = 6,       
    
    PLU,	                              // = 7,       
    
    EXTRAMSG1,	                      // = 8,       
    
    EXTRAMSG2,	                      // = 9,       
    
    EXTRAMSG3,	                      // = 10,      
    
    FREEMSG1,	                      // = 11,      
    
    FREEMSG2,	                      // = 12,      
    
    FREEMSG3,	                      // = 13,      
    
    FREEMSG4,	                      // = 14,      
    
    FREEMSG5,	                      // = 15,      
    
    FREEMSG6,	                      // = 16,      
    
    FREEMSG7,	                      // = 17,      
    
    FREEMSG8,	                      // = 18,      
    
    FREEMSG9,	                      // = 19,      
    
    FREEMSG10,	                      // = 20,      
    
    FREEMSG11,	                      // = 21,      
    
    FREEMSG12,	                      // = 22,      
    
    FREEMSG13,	                      // = 23,      
    
    FREEMSG14,	                      // = 24,      
    
    FREEMSG15,	                      // = 25,      
    
    NUTRITION,	                      // = 26,      
    
    ALLERGENSTATUS_FIELDS_END
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum BATCHPROD_FIELDS  
    
{   
    
	/// <summary>
	/// RECORD_NO, DATE and SCALE_ID take 0, 1 and 2 here and in the coupon price total, deposit
	/// returned total, drawer report and hourly production tables below, so those three columns
	/// have the same positions in each.
	/// </summary>
	RECORD_NO,		// = 0,
    
	DATE,		        // = 1,
    
	SCALE_ID,		// = 2,
    
	BATCHNO,		// = 3,
    
	QUANTITY,		// = 4,
    
	WEIGHT,		        // = 5,
    
	PRICE,			// = 6,
    
	
    
	/// <summary>
	/// BATCHPROD_END is 7, the count of columns RECORD_NO through PRICE.
	/// </summary>
	BATCHPROD_END,
	// Report-setup items with no column, numbered from 200, clear of the columns
	ORDER = 200,
	/// <summary>
	/// Members after ORDER count on from 200, so HISTORY is 201 and END_TIME 205; a range check
	/// below BATCHPROD_END never accepts them, and columns 7 to 199, 193 values, stay free before
	/// any clash.
	/// </summary>
	HISTORY,
	BATCH_DAY,
	TIME,
	BEGIN_TIME,
	END_TIME,
    
};
    
    
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum CAMP_FIELDS  
    
{   
    
	CAMP_NO,			                // = 0,
    
	CAMP_NAME,				            // = 1,
    
	START_TIME,				            // = 2,
    
	END_TIME,                           // = 3,
    
	DAY_OF_WEEK,				        // = 4,  - This field sent as an int by the SCALE which has size 1	
    
	PRICEKIND,                          // = 5,
    
	GROUPPRICE,                         // = 6,
    
	/// <summary>
	/// SUNDAY through SATURDAY give one column per weekday at 7 to 13, in that order, apart from
	/// the DAY_OF_WEEK column at 4; the weekday of such a column is its value minus 7, counting
	/// Sunday as 0.
	/// </summary>
	SUNDAY,				                // = 7,
    
	MONDAY,			                    // = 8,
    
	TUESDAY,				            // = 9,
    
	WEDNESDAY,			                // = 10,
    
	THURSDAY,			                // = 11,
    
	FRIDAY,				                // = 12,
    
	SATURDAY,			                // = 13,
    
	SCHEDULETYPE,		                // = 14,
    
	
    
	CAMP_FIELDS_END 
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum CAMP_PLU_FIELDS
    
{   
    
	CAMP_NO	,				  // = 0,
    
	PLUNO,					  // = 1,
    
	PRICE,					  // = 2,
    
	SALEMODE,                 // = 3,
    
	OLDPRICE	,	          // = 4,
    
	MsgIndication,            // = 5,
    
	MsgLocation,              // = 6,
    
	MsgText,                  // = 7,
    
	/// <summary>
	/// Five condition blocks follow, each of nine columns in the same order from Weight to Price;
	/// block n starts at 8 + 9 × (n − 1), so Condition3Weight is 8 + 18 = 26 and Condition5Price is
	/// 44 + 8 = 52.
	/// </summary>
	Condition1Weight,	      // = 8,
    
	Condition1PCSNo,	      // = 9,
    
	Condition1ToleranceWeight,	      // = 10,
    
	Condition1TolerancePCSNo,         // = 11,
    
	Condition1PromptTolWeight,        // = 12,
    
	Condition1PromptTolPCS,           // = 13,
    
	Condition1FreeWeight,             // = 14,
    
	Condition1FreePCS,                // = 15,
    
	Condition1Price,                  // = 16,
    
	Condition2Weight,                 // = 17,
    
	Condition2PCSNo,                  // = 18,
    
	Condition2ToleranceWeight,        // = 19,
    
	Condition2TolerancePCSNo,         // = 20,
    
	Condition2PromptTolWeight,        // = 21,
    
	Condition2PromptTolPCS,           // = 22,
    
	Condition2FreeWeight,             // = 23,
    
	Condition2FreePCS,                // = 24,
    
	Condition2Price,                  // = 25,
    
	Condition3Weight,	              // = 26,
    
	Condition3PCSNo,	              // = 27,
    
	Condition3ToleranceWeight,	      // = 28,
    
	Condition3TolerancePCSNo,	      // = 29,
    
	Condition3PromptTolWeight,	      // = 30,
    
	Condition3PromptTolPCS,	          // = 31,
    
	Condition3FreeWeight,	          // = 32,
    
	Condition3FreePCS,	              // = 33,
    
	Condition3Price,	              // = 34,
    
	Condition4Weight,	              // = 35,
    
	Condition4PCSNo,	              // = 36,
    
	Condition4ToleranceWeight,	      // = 37,
    
	Condition4TolerancePCSNo,	      // = 38,
    
	Condition4PromptTolWeight,	      // = 39,
    
	Condition4PromptTolPCS,	          // = 40,
    
	Condition4FreeWeight,	          // = 41,
    
	Condition4FreePCS,	              // = 42,
    
	Condition4Price,	              // = 43,
    
	Condition5Weight,	              // = 44,
    
	Condition5PCSNo,	              // = 45,
    
	Condition5ToleranceWeight,	      // = 46,
    
	Condition5TolerancePCSNo,	      // = 47,
    
	Condition5PromptTolWeight,	      // = 48,
    
	Condition5PromptTolPCS,	          // = 49,
    
	Condition5FreeWeight,	          // = 50,
    
	Condition5FreePCS,	              // = 51,
    
	Condition5Price,	              // = 52,
    
	/// <summary>
	/// CAMP_PLU_FIELDS_END is 53: eight leading columns plus five blocks of nine.
	/// </summary>
	CAMP_PLU_FIELDS_END 
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum CASSETTE_FIELDS  
    
{   
    
	/// <summary>
	/// GROUP_NO is at 0 here as in CASSETTSETTING_FIELDS below, but the two are members of
	/// different types.
	/// </summary>
	GROUP_NO,   				// = 0,
    
	CASSETTE_NO,				// = 1,
    
	PRINTER_NO,					// = 2,
    
	LABELFMT_NO,			    // = 3,
    
	LABELSPEC_NO,	            // = 4,
    
	PEELMODE,	  				// = 5,
    
	PRINTMODE,	  				// = 6,
    
	LABELTYPE,				    // = 7,
    
	STOREPRINTFLAG,				// = 8,
    
	TITLEPRINTFLAG,				// = 9,
    
	COMNAMEOVFLOWFLAG,			// = 10,
    
	DEFPRESETPAGENO,			// = 11,
    
	LABELFMT_NO2,			    // = 12,
    
	SUBTOTALLABELFMT_NO,        // = 13,
    
	SALESMODE,                  // = 14,
    
	FIXPRICELFTNO,              // = 15,
    
	PRODUCTNAME,				// = 16,
    
	EXTRAMSG1,					// = 17,
    
	EXTRAMSG2,					// = 18,
    
	EXTRAMSG3,					// = 19,
    
	/// <summary>
	/// Four image columns at 20 to 23 are followed by their four height columns at 24 to 27 in the
	/// same order, so each HEIGHT column is the image column it is named after plus 4, e.g.
	/// LOGOIMG2 at 22 and HEIGHTLOGOIMG2 at 26.
	/// </summary>
	SAFEHANGIMG,				// = 20,
    
	LOGOIMG1,					// = 21,
    
	LOGOIMG2,					// = 22,
    
	LOGOIMG3,					// = 23,
    
	HEIGHTHANGIMG,				// = 24,
    
	HEIGHTLOGOIMG1,				// = 25,
    
	HEIGHTLOGOIMG2,				// = 26,
    
	HEIGHTLOGOIMG3,				// = 27,
    
	MAINGROUPNO,                // = 28	
    
	MAINPAGENO,                 // = 29	
    
	FUNCGROUPNO,                // = 30	
    
	FUNCPAGENO,                 // = 31,
    
	/// <summary>
	/// CASSETTE_FIELDS_END is 32, one past FUNCPAGENO.
	/// </summary>
	CASSETTE_FIELDS_END 
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum CASSETTSETTING_FIELDS  
    
{   
    
    GROUP_NO, 					// = 0,	  : this is 1000(Default) or other values
    
    GROUP_NAME,					// = 1,
    
    CASSETTESETTING_FIELDS_END 
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum CATEGORY_KBD_FIELDS  
    
{   
    
	/// <summary>
	/// Same values as INDEX_KBD_FIELDS, keyboard number at 0, name at 1 and end at 2, but a
	/// separate type, so a member of one needs a cast to be used as the other.
	/// </summary>
	KEYBOARD_NO,    		// = 0,
    
	KEYBOARD_NAME,			// = 1,
    
	CATEGORY_KBD_FIELDS_END 
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum CATEGORY_KEY_FIELDS  
    
{   
    
	KEYBOARD_NO,	        // = 0,
    
	KEY_NO,			        // = 1,
    
	NAME,			        // = 2,
    
	/// <summary>
	/// PLUNO00 to PLUNO104 give 105 item slots at 3 to 107; slot nn sits at 3 + nn, e.g. PLUNO50 is
	/// 53, and CATEGORY_KEY_FIELDS_END is 108.
	/// </summary>
	PLUNO00,		        // = 3,
    
	PLUNO01,		        // = 4,
    
	PLUNO02,		        // = 5,
    
	PLUNO03,		        // = 6,
    
	PLUNO04,		        // = 7,
    
	PLUNO05,		        // = 8,
    
	PLUNO06,		        // = 9,
    
	PLUNO07,		        // = 10,
    
	PLUNO08,		        // = 11,
    
	PLUNO09,		        // = 12,
    
	PLUNO10,		        // = 13,
    
	PLUNO11,		        // = 14,
    
	PLUNO12,		        // = 15,
    
	PLUNO13,		        // = 16,
    
	PLUNO14,		        // = 17,
    
	PLUNO15,		        // = 18,
    
	PLUNO16,		        // = 19,
    
	PLUNO17,		        // = 20,
    
	PLUNO18,		        // = 21,
    
	PLUNO19,		        // = 22,
    
	PLUNO20,		        // = 23,
    
	PLUNO21,		        // = 24,
    
	PLUNO22,		        // = 25,
    
	PLUNO23,		        // = 26,
    
	PLUNO24,		        // = 27,
    
	PLUNO25,		        // = 28,
    
	PLUNO26,		        // = 29,
    
	PLUNO27,		        // = 30,
    
	PLUNO28,		        // = 31,
    
	PLUNO29,		        // = 32,
    
	PLUNO30,		        // = 33,
    
	PLUNO31,		        // = 34,
    
	PLUNO32,		        // = 35,
    
	PLUNO33,		        // = 36,
    
	PLUNO34,		        // = 37,
    
	PLUNO35,		        // = 38,
    
	PLUNO36,		        // = 39,
    
	PLUNO37,		        // = 40,
    
	PLUNO38,		        // = 41,
    
	PLUNO39,		        // = 42,
    
	PLUNO40,		        // = 43,
    
	PLUNO41,		        // = 44,
    
	PLUNO42,		        // = 45,
    
	PLUNO43,		        // = 46,
    
	PLUNO44,		        // = 47,
    
	PLUNO45,		        // = 48,
    
	PLUNO46,		        // = 49,
    
	PLUNO47,		        // = 50,
    
	PLUNO48,		        // = 51,
    
	PLUNO49,		        // = 52,
    
	PLUNO50,		        // = 53,
    
	PLUNO51,		        // = 54,
    
	PLUNO52,		        // = 55,
    
	PLUNO53,		        // = 56,
    
	PLUNO54,		        // = 57,
    
	PLUNO55,		        // = 58,
    
	PLUNO56,		        // = 59,
    
	PLUNO57,		        // = 60,
    
	PLUNO58,		        // = 61,
    
	PLUNO59,		        // = 62,
    
	PLUNO60,		        // = 63,
    
	PLUNO61,		        // = 64,
    
	PLUNO62,		        // = 65,
    
	PLUNO63,		        // = 66,
    
	PLUNO64,		        // = 67,
    
	PLUNO65,		        // = 68,
    
	PLUNO66,		        // = 69,
    
	PLUNO67,		        // = 70,
    
	PLUNO68,		        // = 71,
    
	PLUNO69,		        // = 72,
    
	PLUNO70,		        // = 73,
    
	PLUNO71,		        // = 74,
    
	PLUNO72,		        // = 75,
    
	PLUNO73,		        // = 76,
    
	PLUNO74,		        // = 77,
    
	PLUNO75,		        // = 78,
    
	PLUNO76,		        // = 79,
    
	PLUNO77,		        // = 80,
    
	PLUNO78,		        // = 81,
    
	PLUNO79,		        // = 82,
    
	PLUNO80,		        // = 83,
    
	PLUNO81,		        // = 84,
    
	PLUNO82,		        // = 85,
    
	PLUNO83,		        // = 86,
    
	PLUNO84,		        // = 87,
    
	PLUNO85,		        // = 88,
    
	PLUNO86,		        // = 89,
    
	PLUNO87,		        // = 90,
    
	PLUNO88,		        // = 91,
    
	PLUNO89,		        // = 92,
    
	PLUNO90,		        // = 93,
    
	PLUNO91,		        // = 94,
    
	PLUNO92,		        // = 95,
    
	PLUNO93,		        // = 96,
    
	PLUNO94,		        // = 97,
    
	PLUNO95,		        // = 98,
    
	PLUNO96,		        // = 99,
    
	PLUNO97,		        // = 100,
    
	PLUNO98,		        // = 101,
    
	PLUNO99,		        // = 102,
    
	PLUNO100,		        // = 103,
    
	PLUNO101,		        // = 104,
    
	PLUNO102,		        // = 105,
    
	PLUNO103,		        // = 106,
    
	PLUNO104,		        // = 107,
    
	CATEGORY_KEY_FIELDS_END 
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum CONFIG_DATASET_FIELDS  
    
{   
    
	DATASET_NO,    				// = 0,
    
	NAME,					    // = 1,
    
	MODEL,					    // = 2,
    
	COUNTRY,					// = 3,
    
	VERSION,					// = 4,
    
	CONFIG_DATASET_FIELDS_END 
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum COOKINGTIME_FIELDS	  
    
{   
    
	COOKINGTIME_NO,	               // = 0,
    
	BASETIME,        	           // = 1,
    
	MIN,			               // = 2,
    
	LABELNO,			           // = 3,
    
	DESCLEN,			           // = 4,
    
	COOKINGMETHOD,		           // = 5,
    
    
    
	COOKINGTIME_END 
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum COUPONPRICETOTAL_FIELD  
    
{   
    
	/// <summary>
	/// COUPON_NO at 3 holds the place that BATCHNO holds in BATCHPROD_FIELDS, and this table has no
	/// WEIGHT column, so PRICE sits at 5 rather than 6.
	/// </summary>
	RECORD_NO,		        // = 0,
    
	DATE,		            // = 1,
    
	SCALE_ID,		        // = 2,
    
	COUPON_NO,		        // = 3,
    
	QUANTITY,		        // = 4,
    
	PRICE,			        // = 5,
    
	/// <summary>
	/// COUPONPRICETOTAL_FIELD_END is 6; the members after it restart at 200, so DIVISIONSTATUS is
	/// 200, ITEMNO 201, COUNT 202 and TOTALID 203.
	/// </summary>
	COUPONPRICETOTAL_FIELD_END,
	// Report-setup items with no column, numbered from 200, clear of the columns
	DIVISIONSTATUS = 200,
	ITEMNO,
	COUNT,
	TOTALID,
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum COUPONPRICE_FIELDS
    
{ 
    
	COUPON_NO,				    // = 0,
    
	COUPON_PRICE,				// = 1,
    
	REFERENCE_PRICE,		    // = 2,	
    
	COUPONPRICE_FIELDS_END 
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum CURRENCY_FIELDS  
    
{   
    
	CURRENCY_NO,	                 // = 0,
    
	DECIMALPOSITION,		         // = 1,
    
	CONVERSIONRATE,		             // = 2,
    
	RATEDECIMAL,	                 // = 3,
    
	DECIMALSYMBOL,		             // = 4,
    
	STRINGNO,	                     // = 5,
    
	STRINGNOTEXT,		             // = 6,
    
	 
    
	CURRENCY_FIELDS_END 
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum CUSTOMBARCODE_FIELDS  
    
{   
    
	COMBO_CODE_NO,	            // = 0,
    
	COMBO_CODE_DATA_NO,         // = 1,
    
	PRINT_ID,		            // = 2,
    
	ENABLE_ALL_DATA,	        // = 3,
    
	START_POS,		            // = 4,
    
	END_POS,		            // = 5,
    
	FIXED_CHAR,		            // = 6,
    
	ENABLE_PARENTHESIS,         // = 7,
    
 
    
	CUSTOMBARCODE_FIELDS_END 
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum CUSTOMER_FIELDS  
    
{   
    
	CUSTOMER_NO,	                // = 0,
    
	CUSTOMER_NAME,		            // = 1,
    
	CREDITLIMIT,		            // = 2,
    
	ACCOUNTBALANCE,		            // = 3,
    
	DEPOSIT,		                // = 4,
    
 
    
	CUSTOMER_FIELDS_END 
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum CUSTOMER_ITEMS_FIELDS  
    
{   
    
	/// <summary>
	/// CUSTOMER_NO is at position 0 here and in CUSTOMER_FIELDS, so both tables hold the customer
	/// number at the same index.
	/// </summary>
	CUSTOMER_NO,		            // = 0,
    
	SEQNO,	                        // = 1,
    
	DATE,			                // = 2,
    
	ENTRYNO,		                // = 3,
    
	OPERATIONFLG,		            // = 4,
    
	AMOUNT,		                    // = 5,
    
 
    
	CUSTOMER_ITEMS_FIELDS_END 
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum CUSTOMTEXT_FIELDS  
    
{   
    
	TEXT_NO,			        // = 0,
    
	CUSTOMTEXT_NO1,		        // = 1,
    
	CUSTOMTEXT_NO2,		        // = 2,
    
	CUSTOMTEXT_NO3,		        // = 3,
    
	/// <summary>
	/// CUSTOMTEXT_A4 to CUSTOMTEXT_F9 form six letter groups A to F, each with digits 4 to 9, at 4
	/// to 39; the index is 4 + 6 × letter position + (digit − 4), so C7 is 4 + 12 + 3 = 19.
	/// </summary>
	CUSTOMTEXT_A4,		        // = 4,
    
	CUSTOMTEXT_A5,		        // = 5,
    
	CUSTOMTEXT_A6,		        // = 6,
    
	CUSTOMTEXT_A7,		        // = 7,
    
	CUSTOMTEXT_A8,		        // = 8,
    
	CUSTOMTEXT_A9,		        // = 9,
    
	CUSTOMTEXT_B4,		        // = 10,
    
	CUSTOMTEXT_B5,		        // = 11,
    
	CUSTOMTEXT_B6,		        // = 12,
    
	CUSTOMTEXT_B7,		        // = 13,
    
	CUSTOMTEXT_B8,		        // = 14,
    
	CUSTOMTEXT_B9,		        // = 15,
    
	CUSTOMTEXT_C4,		        // = 16,
    
	CUSTOMTEXT_C5,		        // = 17,
    
	CUSTOMTEXT_C6,		        // = 18,
    
	CUSTOMTEXT_C7,		        // = 19,
    
	CUSTOMTEXT_C8,		        // = 20,
    
	CUSTOMTEXT_C9,		        // = 21,
    
	CUSTOMTEXT_D4,		        // = 22,
    
	CUSTOMTEXT_D5,		        // = 23,
    
	CUSTOMTEXT_D6,		        // = 24,
    
	CUSTOMTEXT_D7,		        // = 25,
    
	CUSTOMTEXT_D8,		        // = 26,
    
	CUSTOMTEXT_D9,		        // = 27,
    
	CUSTOMTEXT_E4,		        // = 28,
    
	CUSTOMTEXT_E5,		        // = 29,
    
	CUSTOMTEXT_E6,		        // = 30,
    
	CUSTOMTEXT_E7,		        // = 31,
    
	CUSTOMTEXT_E8,		        // = 32,
    
	CUSTOMTEXT_E9,		        // = 33,
    
	CUSTOMTEXT_F4,		        // = 34,
    
	CUSTOMTEXT_F5,		        // = 35,
    
	CUSTOMTEXT_F6,		        // = 36,
    
	CUSTOMTEXT_F7,		        // = 37,
    
	CUSTOMTEXT_F8,		        // = 38,
    
	CUSTOMTEXT_F9,		        // = 39,
    
 
    
	/// <summary>
	/// CUSTOMTEXT_FIELDS_END is 40 and stays 40: the four members after it are each set to an
	/// existing member, so they add no positions.
	/// </summary>
	CUSTOMTEXT_FIELDS_END,
	/// <summary>
	/// SlpDbFieldId equals TEXT_NO (0), and CUSTOMTEXT_1 to CUSTOMTEXT_3 equal CUSTOMTEXT_NO1 to
	/// CUSTOMTEXT_NO3 (1 to 3); for a value shared by two names, ToString and Enum.GetName may
	/// return either name.
	/// </summary>
	SlpDbFieldId = TEXT_NO,
	CUSTOMTEXT_1 = CUSTOMTEXT_NO1,
	CUSTOMTEXT_2 = CUSTOMTEXT_NO2,
	CUSTOMTEXT_3 = CUSTOMTEXT_NO3,
    
 
    
};
    
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum DEPOSITRETURNEDTOTAL_FIELD  
    
{   
    
	/// <summary>
	/// Same seven-column layout as BATCHPROD_FIELDS except that PLUNO at 3 takes BATCHNO's place;
	/// the closing member DEPOSITRETURNEDTOTAL_END is 7.
	/// </summary>
	RECORD_NO,		        // = 0,
    
	DATE,		            // = 1,
    
	SCALE_ID,		        // = 2,
    
	PLUNO,		            // = 3,
    
	QUANTITY,		        // = 4,
    
	WEIGHT,			        // = 5,
    
	PRICE,			        // = 6,
    
 
    
	DEPOSITRETURNEDTOTAL_END 
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum DRAWERREPORT_FIELD  
    
{   
    
	RECORD_NO,		        // = 0,
    
	DATE,		            // = 1,
    
	SCALE_ID,		        // = 2,
    
	/// <summary>
	/// RECORDNO at 3 is a column of its own, apart from RECORD_NO at 0; the two names differ only
	/// by the underscore, so the one picked decides which column is read.
	/// </summary>
	RECORDNO,		        // = 3,
    
	NETWORKNO,		        // = 4,
    
	MACHINENO,		        // = 5,
    
	OPERATORNO,		        // = 6,
    
	REC_DATE,		        // = 7,
    
	REC_TIME,		        // = 8,
    
	
    
	DRAWERREPORT_END 
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum EXCHANGERATE_FIELDS  
    
{   
    
	REC_NO,					    // = 0,
    
	EXCHANGERATE,				// = 1,
    
	/// <summary>
	/// DECIMALPOSITION is 2 here, while the same name in CURRENCY_FIELDS is 1; the two belong to
	/// different types and are not interchangeable.
	/// </summary>
	DECIMALPOSITION,			// = 2,
    
 
    
	EXCHANGERATE_FIELDS_END 
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum FIELD_TITLE_FIELDS  
    
{   
    
	TITLE_NO,	                 // = 0,
    
	DATASET,			         // = 1,
    
	TITLE_TEXT,		              // = 2,	   
    
	FIELD_TITLE_FIELDS_END 
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum GEN_FIELDS  
    
{   
    
	GEN_NO,		          // = 0,
    
	TITLETEXT,			  // = 1,
    
	/// <summary>
	/// STARTPOS and STOPPOS sit next to each other at 2 and 3, and GEN_END is 5, one past
	/// ATTRIBUTEID.
	/// </summary>
	STARTPOS,			  // = 2,
    
	STOPPOS,		      // = 3,
    
	ATTRIBUTEID,		  // = 4,
    
	GEN_END 
    
};
    
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum HOURLYPROD_FIELDS  
    
{   
    
	RECORD_NO,		                // = 0,
    
	DATE,		                    // = 1,
    
	SCALE_ID,		                // = 2,
    
	QUANTITY,		                // = 3,
    
	WEIGHT,		                    // = 4,
    
	PRICE,		                    // = 5,
    
	TARGETWEIGHT,		            // = 6,
    
	UPPERWEIGHT,		            // = 7,
    
	T1WEIGHT,		                // = 8,
    
	T2WEIGHT,		                // = 9,
    
	WARNINGWEIGHT,		            // = 10,
    
	QUANTITYBETT1ANDT2,		        // = 11,
    
	RATIOBETT1ANDT2,		        // = 12,
    
	AVERAGEWEIGHT,		            // = 13,
    
	STANDARDDEVIATION, 	            // = 14,
    
 
    
	/// <summary>
	/// The three sales columns at 15 to 17 repeat QUANTITY, WEIGHT and PRICE (3 to 5) with a _SALES
	/// suffix, so each sales column is its base column plus 12, e.g. WEIGHT 4 and WEIGHT_SALES 16.
	/// </summary>
	QUANTITY_SALES,		            // = 15,
    
	WEIGHT_SALES,		            // = 16,
    
	PRICE_SALES,		            // = 17,
    
	 
    
	/// <summary>
	/// HOURLYPROD_END is 18; the nine members after it run from BATCH_TIME at 200 to DAY at 208.
	/// </summary>
	HOURLYPROD_END,
	// Report-setup items with no column, numbered from 200, clear of the columns
	BATCH_TIME = 200,
	HOURE_TIME,
	TARE,
	NET,
	GROSS,
	COUNT,
	COUNT_REPRINT,
	CHTOTAL,
	DAY,
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum IMAGE_FIELDS  
    
{   
    
	IMAGE_NO,			            // = 0,
    
	IMAGE_NAME,			            // = 1,
    
	IMAGE_TYPE,			            // = 2,
    
	IMAGE_SIZE,			            // = 3,
    
	IMAGE_DATA,			            // = 4,
    
	IMAGE_FIELDS_END 
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum INDEX_KBD_FIELDS  
    
{   
    
	KEYBOARD_NO,		        // = 0,
    
	KEYBOARD_NAME,		        // = 1,
    
	INDEX_KBD_FIELDS_END 
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum INDEX_KEY_FIELDS  
    
{   
    
	KEYBOARD_NO,		// = 0,
    
	KEY_NO,		        // = 1,
    
	NAME,			    // = 2,
    
	/// <summary>
	/// START_PLUNO0 to START_PLUNO4 sit at 3 to 7 and END_PLUNO0 to END_PLUNO4 at 8 to 12, so the
	/// end column for range k is its start column plus 5, e.g. START_PLUNO2 at 5 pairs with
	/// END_PLUNO2 at 10.
	/// </summary>
	START_PLUNO0,	    // = 3,
    
	START_PLUNO1,	    // = 4,
    
	START_PLUNO2,	    // = 5,
    
	START_PLUNO3,	    // = 6,
    
	START_PLUNO4,	    // = 7,
    
	END_PLUNO0,	    	// = 8,
    
	END_PLUNO1,			// = 9,
    
	END_PLUNO2,			// = 10,
    
	END_PLUNO3,			// = 11,
    
	END_PLUNO4,			// = 12,
    
	/// <summary>
	/// CUTOFF_LENGTH is the last column, so INDEX_KEY_FIELDS_END is 14.
	/// </summary>
	CUTOFF_LENGTH,		// = 13,
    
 
    
	INDEX_KEY_FIELDS_END 
    
};
    
////EC-1919 EC-1463
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum IZ_BLENDDATA_FIELDS  
    
{   
    
    /// <summary>
    /// Most IZ_ enums below name their first member NO and all name their closing member
    /// FIELDS_END; because these names repeat across types, each use must carry the enum name, and
    /// FIELDS_END has a different value in each, here 17.
    /// </summary>
    NO,                	//0
    
    ITEMNO,            	//1
    
    /// <summary>
    /// Limits and settings come as value and symbol pairs with the symbol right after its value,
    /// from UPPERLIMIT 2 with UPPERLIMITSYMBOL 3 to SETTING3 12 with SETTING3SYMBOL 13.
    /// </summary>
    UPPERLIMIT,        	//2
    
    UPPERLIMITSYMBOL,	//3
    
    STANDARDVALUE,     	//4
    
    STANDARDVALUESYMBOL,//5
    
    LOWERLIMIT,         //6
    
    LOWERLIMITSYMBOL,   //7
    
    SETTING1,           //8
    
    SETTING1SYMBOL,     //9
    
    SETTING2,           //10
    
    SETTING2SYMBOL,     //11
    
    SETTING3,           //12
    
    SETTING3SYMBOL, 	//13
    
    SCALENO,        	//14	
    
    QTY,            	//15
    
    ORDERNO,            //16
    
	FIELDS_END  
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum IZ_BLEND_FIELDS  
    
{   
    
    NO,                	//0
    
    BLENDCODE,         	//1
    
    BLENDSUBCODE1,     	//2
    
    BLENDSUBCODE2,     	//3
    
    BATCHNO,           	//4
    
    BLENDMETHOD,       	//5
    
    MAGNIFICATIONSETTING,//6
    
    BLENDNAME,			//7
    
    /// <summary>
    /// PROCESSDATEFLAG through USEBYTIME at 8 to 16 follow, in the same order, the process and
    /// use-by columns of IZ_ITEM_FIELDS at 40 to 48, so a column here maps to the item column by
    /// adding 32; IZ_ITEM_FIELDS spells two of those names USERBY.
    /// </summary>
    PROCESSDATEFLAG,    //8
    
    PROCESSTIMEPRINTFLAG,//9
    
    PROCESSTIMEFLAG,   	//10
    
    PROCESSTIME,        //11
    
    USEBYFLAG,          //12
    
    USEBYTIMEPRINTFLAG, //13
    
    USEBYTIMEFLAG,      //14
    
    USEBYPERIOD,        //15
    
    USEBYTIME,          //16
    
    BLENDFORMATNO,      //17
    
    /// <summary>
    /// FREE1NO to FREE5NO sit at 18 to 22, so FIELDS_END here is 23.
    /// </summary>
    FREE1NO,            //18
    
    FREE2NO,            //19
    
    FREE3NO,            //20
    
    FREE4NO,            //21
    
    FREE5NO,            //22
    
    FIELDS_END  
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum IZ_FREEMSG_FIELDS  
    
{   
    
    /// <summary>
    /// Two columns, NO and DESC, the same shape as IZ_OPERATOR_FIELDS; FIELDS_END is 2 in both.
    /// </summary>
    NO,                	//0
    
    DESC,               //1
    
	FIELDS_END
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum IZ_INSTRUCTIONDATA_FIELDS  
    
{   
    
    /// <summary>
    /// NO at 0 and RECORDNO at 1 lead both this enum and IZ_INSTRUCTIONTRANDATA_FIELDS, and each
    /// has six columns, so FIELDS_END is 6 in both.
    /// </summary>
    NO,                 //0
    
    RECORDNO,           //1
    
    DESC,               //2
    
    SUBTOTALFLAG,       //3
    
    ITEMNO,             //4
    
    NUMBEROFINSTRUCTION,//5
    
	FIELDS_END
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum IZ_INSTRUCTIONTRANDATA_FIELDS  
    
{   
    
    NO,                			//0	
    
    RECORDNO,           //1
    
    NUMBEROFPRODUCTION, //2
    
    TOTALWEIGHT,        //3
    
    TOTALWEIGHTSYMBOL,  //4
    
    COMPLETEFLAG,       //5
    
	FIELDS_END
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum IZ_INSTRUCTION_FIELDS  
    
{   
    
    /// <summary>
    /// With NO as the only column, FIELDS_END here is 1.
    /// </summary>
    NO, 
    
	FIELDS_END
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum IZ_ITEM_FIELDS  
    
{   
    
    /// <summary>
    /// ITEM_NO rather than NO is the first member here; the table has 66 columns, so FIELDS_END is
    /// 66.
    /// </summary>
    ITEM_NO,                //0
    
    ITEMCODE,               //1
    
    UNITWEIGHT,        		//2
    
    UNITWEIGHTSYMBOL,  		//3
    
    SAFEFACTOR,        		//4
    
    TARGETQTY,         		//5
    
	/// <summary>
	/// From TARE on, most weight values come with a SYMBOL column right after them, e.g.
	/// WEIGHTLOWERLIMIT 34 with WEIGHTLOWERLIMITSYMBOL 35; SUBTOTALTARGETFREQUENCY at 29 has no
	/// symbol partner.
	/// </summary>
	TARE,					//6
	
	TARESYMBOL,				//7
    
    UPPERLIMIT,        		//8
    
    UPPERLIMITSYMBOL,  		//9
    
    STANDARDVALUE,     		//10
    
    STANDARDVALUESYMBOL,    //11
    
    LOWERLIMIT,         	//12
    
    LOWERLIMITSYMBOL,   	//13
    
    SETTING1,        		//14
    
    SETTING1SYMBOL,     	//15
    
    SETTING2,           	//16
    
    SETTING2SYMBOL,     	//17
    
    SETTING3,           	//18
    
    SETTING3SYMBOL,			//19
    
    LOCATION,           	//20
    
    SUBCODE1,           	//21
    
    SUBCODE2,           	//22
    
    STOCKWEIGHTQTY,     	//23
    
    STOCKWEIGHTQTYSYMBOL,   //24
    
    ORDERWEIGHTQTY,     	//25
    
    ORDERWEIGHTQTYSYMBOL,   //26
    
    SUBTOTALTARGET,         //27
    
    SUBTOTALTARGETSYMBOL,   //28
    
    SUBTOTALTARGETFREQUENCY,//29
    
    ITEMNAME,               //30
    
    MATERIALLOT,            //31
    
    WEIGHTUPPERLIMIT,       //32
    
    WEIGHTUPPERLIMITSYMBOL, //33
    
    WEIGHTLOWERLIMIT,       //34
    
    WEIGHTLOWERLIMITSYMBOL, //35
    
    FINISHEDWEIGHTUPPERLIMIT,       //36
    
    FINISHEDWEIGHTUPPERLIMITSYMBOL, //37
    
    FINISHEDWEIGHTLOWERLIMIT,       //38
    
    FINISHEDWEIGHTLOWERLIMITSYMBOL, //39
    
    PROCESSDATEFLAG,        //40
    
    PROCESSTIMEPRINTFLAG,   //41
    
    PROCESSTIMEFLAG,        //42
    
    PROCESSTIME,            //43
    
    USEBYFLAG,              //44
    
    USERBYTIMEPRINTFLAG,    //45
    
    USERBYTIMEFLAG,         //46
    
    USEBYPERIOD,            //47
    
    USEBYTIME,              //48
    
    FORMATNO,               //49
    
    SUBTOTALFORMATNO,       //50
    
	/// <summary>
	/// TARE1NO, TARE2NO and NUMBEROFTARE2 at 51 to 53 appear in IZ_TRANPROD_FIELDS at 66, 68 and
	/// 70, where a name column sits after each tare number.
	/// </summary>
	TARE1NO,				//51
	
	TARE2NO,				//52
	
	NUMBEROFTARE2,			//53
	
    BARCODE,                //54
    
	FREE1NO,				//55
	
	FREE2NO,				//56
	
	FREE3NO,				//57
	
	FREE4NO,				//58
	
	FREE5NO,				//59
	
	LOGONO,                 //60

	SCALENO, 				//61

	LABELQTY,			    //62

	SUBTOTALLABELQTY,		//63
    
    /// <summary>
    /// LOT and LOT2 close the row at 64 and 65; IZ_TRANPROD_FIELDS has the same two at 3 and 4,
    /// plus LOT3 at 107.
    /// </summary>
    LOT,                    //64
    
    LOT2,                   //65
    
	FIELDS_END  
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum IZ_MANUFACTURER_FIELDS  
    
{   
    
    NO,                		//0
    
    DESC,               	//1
    
    ADDRESS,            	//2
    
    /// <summary>
    /// FORMATNO and BLENDFORMATNO at 3 and 4 share names with IZ_ITEM_FIELDS.FORMATNO (49) and
    /// IZ_BLEND_FIELDS.BLENDFORMATNO (17), but each is a separate member with its own value.
    /// </summary>
    FORMATNO,           	//3
    
    BLENDFORMATNO,      	//4
    
	FIELDS_END
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum IZ_OPERATOR_FIELDS  
    
{   
    
    NO,                //0
    
    DESC,              //1
    
	FIELDS_END
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum IZ_TARE_FIELDS  
    
{   
    
    NO,                      //0
    
    /// <summary>
    /// WEIGHT and WEIGHTSYMBOL at 1 and 2 follow the value and symbol pairing used above;
    /// FIELDS_END is 4.
    /// </summary>
    WEIGHT,                  //1
    
    WEIGHTSYMBOL,            //2
    
    DESC,                    //3
    
	FIELDS_END
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum IZ_TRANPROD_FIELDS  
    
{   
    
    /// <summary>
    /// Unlike the other IZ_ tables, this one starts with DATE and TIME and has no NO member;
    /// RECORDNO sits near the end at 104.
    /// </summary>
    DATE,                             //0
    
    TIME,                             //1
    
    INDICATORNO,                      //2
    
    LOT,                              //3
    
    LOT2,                             //4
    
    PRINTSERIALNUMBER,                //5
    
    PRINTSERIAL,                      //6
    
    PRODUCTIONTOTALFLAG,              //7
    
    WEIGHT,                           //8
    
    UNIT,                    		  //9
    
    QTY,                     		  //10
    
    /// <summary>
    /// The NORMAL, OVER and LIGHT subtotal groups each take weight, symbol and number in that order
    /// at 11, 14 and 17, so group g (0 to 2) starts at 11 + 3g; their QTY columns come later at 56,
    /// 57 and 58.
    /// </summary>
    NORMALSUBTOTALWEIGHT,    		  //11
    
    NORMALSUBTOTALWEIGHTSYMBOL, 	  //12
        
    NORMALSUBTOTALNUMBER,            //13
    
    OVERSUBTOTALWEIGHT,              //14
    
    OVERSUBTOTALWEIGHTSYMBOL,        //15
    
    OVERSUBTOTALNUMBER,              //16
    
    LIGHTSUBTOTALWEIGHT,             //17
    
    LIGHTSUBTOTALWEIGHTSYMBOL,       //18
    
    LIGHTSUBTOTALNUMBER,             //19
    
    ITEMNO,                          //20
    
    UNITWGT,                   		 //21
    
    UNITWGTSYMBOL,             		 //22
    
    SAFEFACTOR,                		 //23
    
    TARGETQTY,                 		 //24
    
    ITEMCODE,                  		 //25
    
    LOCATION,                  		 //26
    
    TARE,	                    	 //27
	
	TARESYMBOL,				    	 //28
    
    STANDARDVALUE,             		 //29
    
    STANDARDVALUESYMBOL,       		 //30
    
    WEIGHTUPPERLIMIT,          		 //31
    
    WEIGHTUPPERLIMITSYMBOL,    		 //32
    
    WEIGHTLOWERLIMIT,          		 //33
    
    WEIGHTLOWERLIMITSYMBOL,    		 //34
    
    SETTING1,               	 //35
    
    SETTING1SYMBOL,            	 //36
    
    SETTING2,                  	 //37
    
    SETTING2SYMBOL,            	 //38
    
    SETTING3,                  	 //39
    
    SETTING3SYMBOL,            	 //40
   
    SUBTOTALTARGET,            	 //41
    
    SUBTOTALTARGETSYMBOL,      	 //42
    
    STOCKWEIGHT_QTY,           	 //43
    
    STOCKWEIGHT_QTYSYMBOL,     	 //44
    
    ORDERWEIGHT_QTY,           	 //45
    
    ORDERWEIGHT_QTYSYMBOL,     	 //46
    
    STOCKQTY,                  	 //47
    
    ORDERQTY,                  	 //48
    
    SUBCODE1,                  	 //49
    
    SUBCODE2,                  	 //50
    
    SUBTOTALPRESET,            	 //51
    
    ITEMNAME,                  	 //52
    
    MANUFACTURERNO,           	 //53
    
    MANUFACTURERNAME,          	 //54
    
    MANUFACTURERADDRESS,       	 //55
    
    NORMALSUBTOTALQTY,         	 //56
    
    OVERSUBTOTALQTY,           	 //57
    
    LIGHTSUBTOTALQTY,          	 //58
	
	SCALENO,					 //59
	
	GROSSWEIGHT,				 //60
	
	GROSSWEIGHTSYMBOL,			 //61
	
	TARE1,						 //62
	
	TARE1SYMBOL,				 //63
	
	TARE2,						 //64
	
	TARE2SYMBOL,				 //65
	
	TARE1NO,					 //66
	
	TARE1NAME,					 //67
	
	TARE2NO,					 //68
	
	TARE2NAME,					 //69
	
	NUMBEROFTARE2,				 //70
	
	OPERATORNO,					 //71
	
	OPERATORNAME,				 //72
	
	/// <summary>
	/// FREE1NO to FREE5DESC alternate number and description from 73 to 82, so FREEnNO is 71 + 2n
	/// and its DESC is one more, e.g. FREE3NO 77 and FREE3DESC 78.
	/// </summary>
	FREE1NO,					 //73
	
	FREE1DESC,					 //74
	
	FREE2NO,					 //75
	
	FREE2DESC,					 //76
	
	FREE3NO,					 //77
	
	FREE3DESC,					 //78
	
	FREE4NO,					 //79
	
	FREE4DESC,					 //80
	
	FREE5NO,					 //81
	
	FREE5DESC,					 //82
	
	PROCESSDATE,				 //83
	
	PROCESSTIME,			 	 //84
	
	USEBYDATE,					 //85
	
	USEBYTIME,					 //86
	
	BLENDNO,				 	 //87
	
	BLENDNAME,					 //88
	
	BLENDCODE,			 		 //89
	
	BLENDSUBCODE1,		 		 //90
	
	BLENDSUBCODE2,		 		 //91
	
	MATERIALITEMNO,				 //92
	
	MATERIALITEMNAME,		 	 //93
	
	MATERIALITEMCODE,	 		 //94
	
	MATERIALSUBCODE1,	 		 //95
	
	MATERIALSUBCODE2,	 		 //96
	
	NUMBEROFTOTALBATCH,	 		 //97
	
	NUMBEROFTOTALITEM,	 		 //98
	
	NUMBEROFBATCH,		 		 //99
	
	NUMBEROFITEM,		 		 //100
	
	BLENDWEIGHT,		 		 //101
	
	BLENDWEIGHTSYMBOL,	 		 //102
	
	INSTRUCTIONCODE,	 		 //103
	
	RECORDNO,			 		 //104
	
	MATERIALLOTNO,		 		 //105
	
	SSCCCODENO,			 		 //106
	
	LOT3,				 		 //107
	
	/// <summary>
	/// FIELDS_END is 108, one past LOT3; the members after it are set to existing positions and add
	/// none.
	/// </summary>
	FIELDS_END,
	/// <summary>
	/// PLU is ITEMNO (20), UNITNO is UNIT (9), QUANTITY is QTY (10), UNITWEIGHT is UNITWGT (21),
	/// BLENDWEIGHTINGSYMBOL is BLENDWEIGHTSYMBOL (102) and FIELDMAX is FIELDS_END (108), so either
	/// name of a pair gives the same index.
	/// </summary>
	PLU = ITEMNO,
	UNITNO = UNIT,
	QUANTITY = QTY,
	UNITWEIGHT = UNITWGT,
	BLENDWEIGHTINGSYMBOL = BLENDWEIGHTSYMBOL,
	FIELDMAX = FIELDS_END,
    
};
    
/// <summary>Image data type</summary>
    
public enum ImageType
    
{
    
	BMP,		// = 0,
    
	LZH,		// = 1,
    
	JPEG,		// = 2,
    
	GIF,		// = 3,
    
	/// <summary>
	/// ImageType_END is 4, the number of image formats listed.
	/// </summary>
	ImageType_END
    
};
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum ItemCtrlFlagIdx
    
{
    
	/// <summary>
	/// The mask written beside each member is 1 shifted left by its value, e.g. IsHostControlled 2
	/// gives 1 &lt;&lt; 2 = 0x0004, and ItemCtrlFlagIdxEnd is 3, the number of flags.
	/// </summary>
	IsDisabled = 0,				// 0x0001
    
	IsHostSupported,              // 0x0002
    
	IsHostControlled,             // 0x0004
    
	ItemCtrlFlagIdxEnd
    
};
    
    
    
public enum ItemListSortMode 
    
{
    
	/// <summary>
	/// none is 0, the default of an unset field; Item, ItemCode and ItemName take 1 to 3, each
	/// named after one list column, and ItemListSortMode_End is 4.
	/// </summary>
	none,
    
	Item,               //[Item Number] column 
    
	ItemCode,           //[Item Code] column 
    
	ItemName,           //[Item Name] column
    
	ItemListSortMode_End 
    
};
    
    
    
    
/// <summary>Conversion table field index. Do not change the order</summary>
    
public enum KBDKEY_FIELDS  
    
{   
    
	/// <summary>
	/// KEYBOARD_NO and KEY_NO lead the row at 0 and 1, as in CATEGORY_KEY_FIELDS and
	/// INDEX_KEY_FIELDS.
	/// </summary>
	KEYBOARD_NO,		            // = 0,
    
	KEY_NO,			                // = 1,
    
	KEY_TYPE,			            // = 2,
    
	KEY_DATA,			            // = 3,
    
	USEDEFAULT,		                // = 4,
    
	SPLITKEY,	  		            // = 5,
    
	DRAWSPLIT,		                // = 6,
    
	IS_STRIKEOUT,		            // = 7,
    
	IS_UNDERLINE,	    	        // = 8,
    
	IS_ITALIC,			            // = 9,
    
	CHARSET,			            // = 10,
    
	JUSTIFICATION,		            // = 11,
    
	FONTSIZE,			            // = 12,
    
	/// <summary>
	/// IS_BOLD sits at 13, apart from the other three IS_ flags at 7 to 9, so the IS_ members do
	/// not form one run.
	/// </summary>
	IS_BOLD,		                // = 13,
    
	FACENAME,			            // = 14,
    
	LINKKEY,			            // = 15,
    
	KEYTEXT,			            // = 16,
    
	BKGCOLOR,			            // = 17,
    
	CHARCOLOR,	  		            // = 18,
    
 
    
	/// <summary>
	/// KBDKEY_FIELDS_END is 19, one past CHARCOLOR.
	/// </summary>
	KBDKEY_FIELDS_END 
    
};
    
    
    
public enum ArchiveType
    
{
    
	/// <summary>
	/// Schedule is 0 and Protect 1; no closing member follows, so the number of kinds has to come
	/// from Enum.GetValues rather than from the enum itself.
	/// </summary>
	Schedule,
    
	Protect,
    
};
    
    
    
/// <summary>
/// An implementer must take an SlpArchive for serializing, accept another operation of the same
/// contract as a copy source, and report its kind as a ScheduleOpType.
/// </summary>
public interface ISlpScheduleOperation
    
{
    
	void SlpSerialize(Teltavik.Slp.Setup.SlpArchive ar);
    
	void Copy(ISlpScheduleOperation srcObj);
    
	/// <summary>
	/// The contract gives OpType no setter, so callers holding only the interface can read the kind
	/// but not change it.
	/// </summary>
	ScheduleOpType OpType{get;}
    
};
    
    
    
}
    
/* End of source */
