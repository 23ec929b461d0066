/*
 * Builds the CSV files a scale reads: one DoExport call checks the data permission for one export
 * kind, joins a header line from a CreateHeader method with the data rows from the matching
 * CreateData method, and writes the text to a fixed file name in a Data01 folder under the export
 * path. Every data builder reads its table through GetTable and GetDBtable on the SlpClient,
 * copies the rows into an ArrayList, sorts them with DbRowComparer and formats each row as one CR
 * LF terminated line. The item export also merges price zone entries found by GetZoneRows, using
 * the zone from m_MyScaleSts. The preset export reads the keyboard id and type from m_MyScaleSts,
 * so that field must be set before either of these runs. Each call replaces any file of the same
 * name written before.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Text;	   
using System.Data;
using System.Data.SqlClient;
using System.Collections;

//Add a using statement here for all projects that require reference
//to the Scale Database System.
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;
using Teltavik.Slp.SlpApp;

namespace Teltavik.Slp.AppLogic
{
    /// <summary>
    /// TextExportUni3Format 的摘要描述。
    /// </summary>
    public class TextExportUni3Format
    {
        /// <summary>
        /// Output file names the scale side reads; each export always writes to the same name, so a
        /// new export replaces the previous file.
        /// </summary>
        private const string CSV_PLU = "01ITEM.CSV";
        private const string CSV_STORE = "01ADDR.CSV";
        private const string CSV_EXMSG1 = "01FRE16.CSV";
        private const string CSV_EXMSG2 = "01FRE17.CSV";
        private const string CSV_EXMSG3 = "01FRE18.CSV";
        /// <summary>
        /// All four message-style files, the three extra message files and this coupon file, get
        /// their rows from CreateDataMessage. Only the header codes and the file name tell them
        /// apart.
        /// </summary>
        private const string CSV_COUPON = "01FRE19.CSV";
        private const string CSV_SCROLLMSG = "01ADVM.CSV";
        private const string CSV_CAMPAIGN = "01CAMP.CSV";
        private const string CSV_CAMPAIGNITEM = "01CAMPIT.CSV";    
        /// <summary>
        /// The content of this file depends on the keyboard id and type in m_MyScaleSts. Two scales
        /// with different keyboards can therefore get different preset files from the same
        /// database.
        /// </summary>
        private const string CSV_UNI3PRESET = "01MEMB.CSV";
        /// <summary>
        /// DoExport writes this file only for two country versions. The row layout inside it also
        /// depends on which of those two versions is set.
        /// </summary>
        private const string CSV_NUTRITION = "01NUTRI.CSV";

        /// <summary>
        /// GetTable calls this client directly for every table, so it must be non-null before any
        /// export runs. Any exception it throws is caught and logged by DoExport.
        /// </summary>
        private SlpClient m_SlpClient;
        /// <summary>
        /// ExportCSVFile appends m_sDirectoryData1 straight onto this value without adding a
        /// separator. A base of X therefore becomes X\Data01\ followed by the file name.
        /// </summary>
        private string m_sExportDirPath = string.Empty;
        /// <summary>
        /// Subfolder under the export path that every CSV is written into; it keeps its leading and
        /// trailing backslashes so it can be joined by plain concatenation.
        /// </summary>
        private const string m_sDirectoryData1 = @"\Data01\";
        /// <summary>
        /// Scale status supplied by the caller before export; the item export reads the price zone
        /// from it and the preset export reads the keyboard id and type, so it must be set before
        /// those run.
        /// </summary>
        public SlpScaleSts m_MyScaleSts;
        /// <summary>
        /// This separator is used for every header and data row. Nothing escapes it on its own;
        /// builders that write free text wrap those fields in double quotes by hand.
        /// </summary>
        private const string DELIM = ",";
        /// <summary>
        /// CR LF is written literally, whatever Environment.NewLine is. DoExport uses it to end the
        /// header line and every builder ends each data row with it, so a written file ends in CR
        /// LF.
        /// </summary>
        private const string NEWLINE = "\r\n";
        /// <summary>
        /// Number of blank preset rows written when no preset record matches a keyboard of type 1.
        /// </summary>
        private const int m_nUni3PresetBenchMaxCount = 178;
        /// <summary>
        /// Number of blank preset rows written when no preset record matches any other keyboard
        /// type.
        /// </summary>
        private const int m_nUni3PresetHangMaxCount = 188;  
        /*****************************************************************************
        *   Class:          TextExportUni3Format
        *   Description:    Constructor
        *   Arguments:      slpClient: ScaleDB client for DB interaction
        *   Returns:        nothing
        *   Notes:
        *****************************************************************************/      
        /// <summary>
        /// TextExportUni3Format 構造函式
        /// </summary>
        public TextExportUni3Format(SlpClient slpClient, string sExportDirPath)
        {
            // The constructor only stores the two arguments. No table is read and no folder is
            // touched until DoExport runs.
            m_SlpClient = slpClient;
            m_sExportDirPath = sExportDirPath;
        }
        /*****************************************************************************
        *   Class:          TextExportUni3Format
        *   Description:    
        *   Arguments:      num: indicates file content
        *   Returns:        SlpErrCode:  SLP error code
        *              
        *   Notes:          Uni7 -> Uni3
        *         *****************************************************************************/
        public SlpErrCode DoExport(UNI3_CSVEXPORT_NUM num, ref bool bIgnore)
        {
            // Only the item case and the catch block change this value. When the switch leaves it
            // at OK, the result of ExportCSVFile becomes the return value.
            SlpErrCode err = SlpErrCode.OK;
            // Start as skipped; only a successful path through ExportCSVFile clears this.
            bIgnore = true;
            // Collects the header line, its NEWLINE and all data rows into one string, which
            // ExportCSVFile then writes in a single call.
            string sexportdata = string.Empty;
            string sfilename = string.Empty;
            sfilename = string.Empty;

            // Any exception thrown while reading tables, building text or writing the file lands
            // in the catch below. Callers therefore always receive an error code and never the
            // exception itself.
            try
            {
                // Every case follows the same pattern: check the data permission, build the
                // header, add NEWLINE, add the data rows, then set the file name. The file name
                // doubles as the "something to write" marker tested after the switch.
                switch (num)
                {
                    case UNI3_CSVEXPORT_NUM.EXPORT_PLU:
                        // The table id is cast to int to index the permission settings. A false
                        // result leaves sfilename empty, so this case writes nothing and returns
                        // OK with bIgnore still true.
                        if (SlpApp.theApp.theSetup.m_GeneralSettings.m_aDataPermissions.GetSetting((int)SlpDataTableId.PLU))
                        {
                            sexportdata = this.CreateHeaderPlu();
                            sexportdata += NEWLINE;
                            string sdata = this.CreateDataPlu();
                            // CreateDataPlu returns null when the item table or the price zone
                            // table can't be read. The error set here stops the write after the
                            // switch, and bIgnore stays true even though sfilename is set below.
                            if (sdata == null)
                            {
                                err = SlpErrCode.InternalSoftError;
                            }
                            sexportdata += sdata;
                            sfilename = CSV_PLU;
                        }
                        break;
                    case UNI3_CSVEXPORT_NUM.EXPORT_STORE:
                        // Store settings feed the address file. Its header and rows each have four
                        // columns.
                        if (SlpApp.theApp.theSetup.m_GeneralSettings.m_aDataPermissions.GetSetting((int)SlpDataTableId.StoreSettings))
                        {
                            sexportdata = this.CreateHeaderStore();
                            sexportdata += NEWLINE;
                            sexportdata += this.CreateDataStore();
                            sfilename = CSV_STORE;
                        }
                        break;
                    case UNI3_CSVEXPORT_NUM.EXPORT_EXMSG1:
                        if (SlpApp.theApp.theSetup.m_GeneralSettings.m_aDataPermissions.GetSetting((int)SlpDataTableId.ExtraMsg1))
                        {
                            sexportdata = this.CreateHeaderExMsg1();
                            sexportdata += NEWLINE;
                            // The table id tells CreateDataMessage which message table to read.
                            // The header and the file name differ for each case, but the row
                            // layout stays the same.
                            sexportdata += this.CreateDataMessage(SlpDataTableId.ExtraMsg1);
                            sfilename = CSV_EXMSG1;
                        }
                        break;
                    case UNI3_CSVEXPORT_NUM.EXPORT_EXMSG2:
                        if (SlpApp.theApp.theSetup.m_GeneralSettings.m_aDataPermissions.GetSetting((int)SlpDataTableId.ExtraMsg2))
                        {
                            sexportdata = this.CreateHeaderExMsg2();
                            sexportdata += NEWLINE;
                            sexportdata += this.CreateDataMessage(SlpDataTableId.ExtraMsg2);
                            sfilename = CSV_EXMSG2;
                        }
                        break;
                    case UNI3_CSVEXPORT_NUM.EXPORT_EXMSG3:
                        if (SlpApp.theApp.theSetup.m_GeneralSettings.m_aDataPermissions.GetSetting((int)SlpDataTableId.ExtraMsg3))
                        {
                            sexportdata = this.CreateHeaderExMsg3();
                            sexportdata += NEWLINE;
                            sexportdata += this.CreateDataMessage(SlpDataTableId.ExtraMsg3);
                            sfilename = CSV_EXMSG3;
                        }
                        break;
                    case UNI3_CSVEXPORT_NUM.EXPORT_COUPON:
                        if (SlpApp.theApp.theSetup.m_GeneralSettings.m_aDataPermissions.GetSetting((int)SlpDataTableId.Coupon))
                        {
                            sexportdata = this.CreateHeaderCoupon();
                            sexportdata += NEWLINE;
                            sexportdata += this.CreateDataMessage(SlpDataTableId.Coupon);
                            sfilename = CSV_COUPON;
                        }
                        break;
                    case UNI3_CSVEXPORT_NUM.EXPORT_SCROLLMSG:
                        if (SlpApp.theApp.theSetup.m_GeneralSettings.m_aDataPermissions.GetSetting((int)SlpDataTableId.ScrollMsg))
                        {
                            // The scroll message header and its rows each have thirteen columns,
                            // matched by position.
                            sexportdata = this.CreateHeaderScrollMsg();
                            sexportdata += NEWLINE;
                            sexportdata += this.CreateDataScrollMsg();
                            sfilename = CSV_SCROLLMSG;
                        }
                        break;
                    case UNI3_CSVEXPORT_NUM.EXPORT_CAMPAIGN:
                        if (SlpApp.theApp.theSetup.m_GeneralSettings.m_aDataPermissions.GetSetting((int)SlpDataTableId.Campaigns))
                        {
                            sexportdata = this.CreateHeaderCampaignSchedule();
                            sexportdata += NEWLINE;
                            // Each schedule row counts the valid items of its campaign by reading
                            // that campaign's item list. It does not depend on the campaign item
                            // export having run.
                            sexportdata += this.CreateDataCampaign();
                            sfilename = CSV_CAMPAIGN;
                        }
                        break;
                    case UNI3_CSVEXPORT_NUM.EXPORT_CAMPAIGNITEM:
                        // Campaign items have no permission of their own; they are gated by the
                        // campaign permission.
                        if (SlpApp.theApp.theSetup.m_GeneralSettings.m_aDataPermissions.GetSetting((int)SlpDataTableId.Campaigns))
                        {
                            sexportdata = this.CreateHeaderCampaignItem();
                            sexportdata += NEWLINE;
                            // CreateDataCampaignItem reads the campaign table again and then each
                            // campaign's own items. The two campaign exports are independent and
                            // can run in either order.
                            sexportdata += this.CreateDataCampaignItem();
                            sfilename = CSV_CAMPAIGNITEM;
                        }
                        break;
                    case UNI3_CSVEXPORT_NUM.EXPORT_UNI3PRESET:
                        if (SlpApp.theApp.theSetup.m_GeneralSettings.m_aDataPermissions.GetSetting((int)SlpDataTableId.Uni3Presets))
                        {
                            sexportdata = this.CreateHeaderUni3Preset();
                            sexportdata += NEWLINE;
                            // CreateDataUNI3Preset reads m_MyScaleSts whenever the preset table
                            // can be read. If the status is unset, the NullReferenceException that
                            // follows is turned into InternalSoftError by the catch below.
                            sexportdata += this.CreateDataUNI3Preset();
                            sfilename = CSV_UNI3PRESET;
                        }
                        break;
                    case UNI3_CSVEXPORT_NUM.EXPORT_NUTRITION:
                        // Nutrition data is stored in the EXFLASH table, so that permission
                        // governs this export.
                        if (SlpApp.theApp.theSetup.m_GeneralSettings.m_aDataPermissions.GetSetting((int)SlpDataTableId.NutritionUSA))
                        {
                            // Only these two country versions have a nutrition layout; for any
                            // other version nothing is written and bIgnore stays true.
                            if ((SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.CANADA_NO_LANGUAGE) ||
                                (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.USA_NO_LANGUAGE_2))
                            {
                                sexportdata = this.CreateHeaderNutrition();
                                sexportdata += NEWLINE;
                                // CreateDataNutrition picks its row layout by testing the same
                                // country version checked here. The two checks must list the same
                                // versions.
                                sexportdata += this.CreateDataNutrition();
                                sfilename = CSV_NUTRITION;
                            }
                        }
                        break;

                    default:
                        // An enum value with no case leaves sfilename empty. OK is returned with
                        // bIgnore still true and no file touched.
                        break;
                }
                // An empty file name means the export was skipped. In that case no file is created
                // or deleted, so an earlier file from a previous run is left as it was.
                if (sfilename != string.Empty && err == SlpErrCode.OK)
                {
                    // bIgnore is cleared only after ExportCSVFile returns. If the write throws,
                    // the catch runs first and bIgnore stays true.
                    err = this.ExportCSVFile(sexportdata, sfilename);
                    bIgnore = false;
                }
            }
            catch (Exception ex)
            {
                err = SlpErrCode.InternalSoftError;
                // The exception is logged through the static event log on SlpClient. The caller
                // sees only the error code.
                SlpClient.m_EventLog.LogException(ex);
            }
            return err;
        } 
/*****************************************************************************
        *   Class:          TextExportUni3Format
        *   Description:    Export CSV file for EXFLASH 
        *   Arguments:      none
        *   Return:         Error code
        *   Notes:        
        *****************************************************************************/

        private SlpErrCode ExportCSVFile(string exportdata, string filename)
        {
            // This value is never changed below. Write failures arrive as exceptions, which
            // DoExport catches, so whenever this method returns it returns OK.
            SlpErrCode nError = SlpErrCode.OK;

            // The folder path is the base path plus \Data01\. Creating it here lets the first
            // export to a new location succeed; Directory.CreateDirectory also creates any missing
            // parent folders.
            string fn = m_sExportDirPath + m_sDirectoryData1;
            if (!(Directory.Exists(fn)))
            {
                Directory.CreateDirectory(fn);
            }
            // The file name is appended only after the folder check. Before this line fn names the
            // folder, and from here on it names the file.
            fn += filename;
            // The old file is deleted first because the stream below opens in Append mode; without
            // the delete, a second export would add a second header and duplicate rows to the old
            // content.
            if (File.Exists(fn))
            {
                SlpUtils.DeleteFile(fn);
            }

            // The old file was removed just above, so Append here starts a new file at offset zero
            // and behaves like Create.
            using (FileStream fsSave = new FileStream(fn, FileMode.Append, FileAccess.Write))
            {

                // Encoding.Default is the runtime's default encoding. The bytes written for
                // non-ASCII characters in names and messages therefore depend on the platform and
                // machine settings.
                using (StreamWriter swSave = new StreamWriter(fsSave, System.Text.Encoding.Default))
                {

                    // Leaving the inner using block disposes the writer, which flushes its buffer
                    // and closes the file stream. The file is complete once this method returns.
                    swSave.Write(exportdata);
                }
            }
            return nError;
        }

/*****************************************************************************
        *   Class:          TextExportUni3Format
        *   Description:    
        *   Arguments:      none
        *   Return:         none
        *   Notes:          Export PLU Header        
        *****************************************************************************/        
        private string CreateHeaderPlu()
        {
            // Builds the item file's one header line from 110 labels, each a column name and a
            // code after a colon, joined by DELIM with no delimiter after the last. CreateDataPlu
            // writes exactly 110 values per row in the same order, so a label added or moved here
            // needs a matching value at the same position in every data row. DoExport adds the
            // NEWLINE after this line.
            StringBuilder objStr = new StringBuilder();
            objStr.Append("CONTROL PART:0020");
            objStr.Append(DELIM);
            objStr.Append("SECTION:0021");
            objStr.Append(DELIM);
            objStr.Append("PLU No.:0022");
            objStr.Append(DELIM);
            objStr.Append("ITEM CODE:0023");
            objStr.Append(DELIM);
            objStr.Append("PACK DATE PRINT:0024");
            objStr.Append(DELIM);
            objStr.Append("PACK TIME PRINT:0025");
            objStr.Append(DELIM);
            objStr.Append("PACK TIME SELECT:0026");
            objStr.Append(DELIM);
            objStr.Append("PACK DATE:0027");
            objStr.Append(DELIM);
            objStr.Append("PACK TIME DATA:0028");
            objStr.Append(DELIM);
            objStr.Append("SELL BY DATE PRINT:0029");
            objStr.Append(DELIM);
            objStr.Append("SELL BY TIME PRINT:0030");
            objStr.Append(DELIM);
            objStr.Append("SELL BY TIME MODE:0031");
            objStr.Append(DELIM);
            objStr.Append("SELF LIFE:0032");
            objStr.Append(DELIM);
            objStr.Append("SELL BY TIME:0033");
            objStr.Append(DELIM);

            // Added for Uni3-Uni7
            objStr.Append("USE BY DATE PRINT:2558");
            // These two labels are columns 15 and 16. The item rows fill them with
            // nMPriceConditionFlag and the BESTBEFORE value after the tare and receipt print
            // adjustments.
            objStr.Append(DELIM);
            objStr.Append("USE BY DATE:2559");
            objStr.Append(DELIM);
            // End
            
            objStr.Append("AFFIXING ON THE FRONT SEL:0037");
            objStr.Append(DELIM);
            objStr.Append("AFFIXING ON THE BACK SEL:0039");
            objStr.Append(DELIM);
            objStr.Append("FRONT FORMAT No.:0042");
            objStr.Append(DELIM);
            objStr.Append("BACK FORMAT No.:0043");
            objStr.Append(DELIM);
            objStr.Append("INGREDIENTS No.:0046");
            objStr.Append(DELIM);
            objStr.Append("FREE #1:0050");
            objStr.Append(DELIM);
            objStr.Append("FREE #2:0051");
            objStr.Append(DELIM);
            objStr.Append("FREE #3:0052");
            objStr.Append(DELIM);
            objStr.Append("FREE #4:0053");
            objStr.Append(DELIM);
            objStr.Append("FREE #5:0054");
            objStr.Append(DELIM);

            // Added for Uni3-Uni7
            objStr.Append("FREE #6:2560");
            // FREE #6 to FREE #15 are columns 27 to 36. They take FREEMSG6 to FREEMSG15 from each
            // item row, in field order.
            objStr.Append(DELIM);
            objStr.Append("FREE #7:2561");
            objStr.Append(DELIM);
            objStr.Append("FREE #8:2562");
            objStr.Append(DELIM);
            objStr.Append("FREE #9:2563");
            objStr.Append(DELIM);
            objStr.Append("FREE #10:2564");
            objStr.Append(DELIM);
            objStr.Append("FREE #11:2565");
            objStr.Append(DELIM);
            objStr.Append("FREE #12:2566");
            objStr.Append(DELIM);
            objStr.Append("FREE #13:2567");
            objStr.Append(DELIM);
            objStr.Append("FREE #14:2568");
            objStr.Append(DELIM);
            objStr.Append("FREE #15:2569");
            objStr.Append(DELIM);
            // End
            
            objStr.Append("TAX No.:0058");
            objStr.Append(DELIM);
            objStr.Append("TAX RATE:0059");
            objStr.Append(DELIM);
            objStr.Append("RESULTS FLAG:0060");
            objStr.Append(DELIM);
            objStr.Append("FRONT BARCODE PRINT:0044");
            objStr.Append(DELIM);
            objStr.Append("PRINT MODE:0045");
            objStr.Append(DELIM);
            objStr.Append("BACK PRINT SEL:0038");
            objStr.Append(DELIM);

            // Added for Uni3-Uni7
            objStr.Append("OPEN PRICE:2570");
            // OPEN PRICE is column 43 and receives nOpenPriceSetting. NUTRITION No. after it,
            // column 44, receives the item number a second time.
            objStr.Append(DELIM);
            objStr.Append("NUTRITION No.:2571");
            objStr.Append(DELIM);
            objStr.Append("FORCE TARE:2572");
            objStr.Append(DELIM);
            objStr.Append("SAFE HANDLING FLAG:2573");
            objStr.Append(DELIM);
            objStr.Append("SAFE HANDLING IMAGE No:2574");
            objStr.Append(DELIM);
            objStr.Append("L CLASS:2575");
            objStr.Append(DELIM);
            objStr.Append("M CLASS:2576");
            objStr.Append(DELIM);
            objStr.Append("TARGET FLAG:2577");
            objStr.Append(DELIM);
            objStr.Append("TARGET LIMIT:2578");
            objStr.Append(DELIM);
            objStr.Append("SERVICE FEE FLAG:2579");
            objStr.Append(DELIM);
            objStr.Append("SERVICE FEE:2580");
            objStr.Append(DELIM);
            objStr.Append("COOK No.:2581");
            objStr.Append(DELIM);
            objStr.Append("TRACE ENABLE:2582");
            objStr.Append(DELIM);
            objStr.Append("TRACE SCHEME No:2583");
            objStr.Append(DELIM);
            objStr.Append("Lot No:2584");
            objStr.Append(DELIM);
            objStr.Append("GTIN No:2585");
            objStr.Append(DELIM);
            objStr.Append("DISPLAY IMAGE No:2586");
            objStr.Append(DELIM);
            // End

            objStr.Append("PRODUCT NAME:0090");
            // PRODUCT NAME is column 60. It is the only quoted text column in the item row before
            // the two zero-padded POS fields at columns 93 and 94.
            objStr.Append(DELIM);

            // Added for Uni3-Uni7
            objStr.Append("POINT FLAG:2802");
            objStr.Append(DELIM);
            objStr.Append("POINT TYPE:2803");
            objStr.Append(DELIM);
            objStr.Append("POINT SEL:2804");
            objStr.Append(DELIM);
            objStr.Append("LINK PLU No.:2805");
            objStr.Append(DELIM);
            objStr.Append("DEPOSIT FLAG:2806");
            objStr.Append(DELIM);

            objStr.Append("GNUTRITION No.:2840");
            objStr.Append(DELIM);

            objStr.Append("FRONT FORMAT No.(B):2841");
            objStr.Append(DELIM);
            
            objStr.Append("TARGET QTY. FLAG:2842");
            objStr.Append(DELIM);
            objStr.Append("TARGET QTY. LIMIT:2843");
            objStr.Append(DELIM);
            objStr.Append("TARGET WGT. FLAG:2844");
            objStr.Append(DELIM);
            objStr.Append("TARGET WGT. LIMIT:2845");
            objStr.Append(DELIM);
            objStr.Append("TARGET PRI. FLAG:2846");
            objStr.Append(DELIM);
            objStr.Append("TARGET PRI. LIMIT:2847");
            objStr.Append(DELIM);
            
            objStr.Append("UNIT PRICE No.:0100");
            // UNIT PRICE No. through FIXED PRICE are columns 74 to 77. There the item rows write a
            // constant 1, then the SALEMODE index, then the UNITPRICE value in exactly one of the
            // two following columns and 0 in the other.
            objStr.Append(DELIM);
            objStr.Append("WEIGHING MODE:0101");
            objStr.Append(DELIM);
            objStr.Append("UNIT PRICE:0102");
            objStr.Append(DELIM);
            objStr.Append("FIXED PRICE:0103");
            objStr.Append(DELIM);
            objStr.Append("M PRICE MODE:0104");
            objStr.Append(DELIM);
            objStr.Append("M PRICE:0105");
            objStr.Append(DELIM);
            objStr.Append("THE NUMBER OF FIXED PRICE:0106");
            objStr.Append(DELIM);
            objStr.Append("FIXED PRICE SYMBOL:0107");
            objStr.Append(DELIM);
            objStr.Append("FIXED WEIGHT:0108");
            objStr.Append(DELIM);
            objStr.Append("UPPER LIMIT:0109");
            objStr.Append(DELIM);
            objStr.Append("LOWER LIMIT:0110");
            objStr.Append(DELIM);
            objStr.Append("TARE WEIGHT:0111");
            objStr.Append(DELIM);
                     
            objStr.Append("ITF TYPE:2587");
            objStr.Append(DELIM);
            objStr.Append("ITF FLAG:2588");
            objStr.Append(DELIM);
            objStr.Append("EAN128 TYPE:2589");
            objStr.Append(DELIM);
            objStr.Append("EAN128 FLAG:2590");
            objStr.Append(DELIM);
            
            // CODE CATEGORY through POS CODE are columns 90 to 94. POS FLAG and POS CODE are the
            // two quoted, zero-padded values in each item row.
            objStr.Append("CODE CATEGORY:0112");
            objStr.Append(DELIM);
            // The tab between POS and KIND is part of the label text written to the file.
            objStr.Append("POS\tKIND:0113");
            objStr.Append(DELIM);
            objStr.Append("FLAG REFERENCE:0114");
            objStr.Append(DELIM);
            objStr.Append("POS FLAG:0115");
            objStr.Append(DELIM);
            objStr.Append("POS CODE:0116");
            objStr.Append(DELIM);
            objStr.Append("REGISTER CODE:0117");
            objStr.Append(DELIM);
            objStr.Append("POP No.:0118");
            objStr.Append(DELIM);

            // Added for Uni3-Uni7
            objStr.Append("COUPON No.:2591");
            objStr.Append(DELIM);
            objStr.Append("EXTRA MESSAGE1 No.:2592");
            objStr.Append(DELIM);
            objStr.Append("EXTRA MESSAGE2 No.:2593");
            objStr.Append(DELIM);
            objStr.Append("EXTRA MESSAGE3 No.:2594");
            objStr.Append(DELIM);
            // End
            
            objStr.Append("IMAGE No.:0120");
            objStr.Append(DELIM);
            objStr.Append("IMAGE 2 No.:0122");
            objStr.Append(DELIM);

            // Added for Uni3-Uni7
            objStr.Append("IMAGE 3 No.:2595");
            objStr.Append(DELIM);
            // End
            
            objStr.Append("PROPORTIONAL TARE:2596");
            objStr.Append(DELIM);

            // Added for Uni3-Uni7
            objStr.Append("SECOND TARE:2798");
            objStr.Append(DELIM);
            objStr.Append("UNIT PRICE GRP.1:2900");
            objStr.Append(DELIM);
            objStr.Append("UNIT PRICE GRP.2:2901");
            objStr.Append(DELIM);
            objStr.Append("UNIT PRICE GRP.3:2902");
            objStr.Append(DELIM);
            objStr.Append("UNIT PRICE GRP.4:2903");
            objStr.Append(DELIM);
            // The last label carries no DELIM. This matches the item rows, whose last value is
            // followed by NEWLINE instead of a delimiter.
            objStr.Append("UNIT PRICE GRP.5:2904");
            // End

            return objStr.ToString();
        } 
/*****************************************************************************
        *   Class:          TextExportUni3Format
        *   Description:    
        *   Arguments:      none
        *   Return:         none
        *   Notes:          Export Header for Address file        
        *****************************************************************************/        
        private string CreateHeaderStore()
        {
            // Four columns. CreateDataStore writes the fixed 1, the store number, the quoted name
            // and the quoted address in that order.
            StringBuilder objStr = new StringBuilder();
            objStr.Append("CONTROL PART:0200");
            objStr.Append(DELIM);
            objStr.Append("CALL No.:0201");
            objStr.Append(DELIM);
            objStr.Append("SHOP:0202");
            objStr.Append(DELIM);
            objStr.Append("ADDR:0203");
            return objStr.ToString();
        }
/*****************************************************************************
        *   Class:          TextExportUni3Format
        *   Description:    
        *   Arguments:      none
        *   Return:         none
        *   Notes:          Export EXFLASH 11, 12, 13, 14 and 15 Message's Header File       
        *****************************************************************************/
        private string CreateHeaderExMsg1()
        {
            // Three columns shared by all four message-style files; only the codes after the
            // colons differ between ExMsg1, ExMsg2, ExMsg3 and Coupon. CreateDataMessage fills
            // each of them with the fixed 1, the message number and the quoted description.
            StringBuilder objStr = new StringBuilder();
            objStr.Append("CONTROL PART:2627");
            objStr.Append(DELIM);
            objStr.Append("CALL No.:2628");
            objStr.Append(DELIM);
            objStr.Append("NAME:2629");
            return objStr.ToString();
        }
 
/*****************************************************************************
        *   Class:          TextExportUni3Format
        *   Description:    
        *   Arguments:      none
        *   Return:         none
        *   Notes:          Export EXFLASH 11, 12, 13, 14 and 15 Message's Header File       
        *****************************************************************************/  
        private string CreateHeaderExMsg2()
        {
            // These are the same three columns as CreateHeaderExMsg1, with the codes used by the
            // second extra message file.
            StringBuilder objStr = new StringBuilder();
            objStr.Append("CONTROL PART:2630");
            objStr.Append(DELIM);
            objStr.Append("CALL No.:2631");
            objStr.Append(DELIM);
            objStr.Append("NAME:2632");
            return objStr.ToString();
        }

/*****************************************************************************
        *   Class:          TextExportUni3Format
        *   Description:    
        *   Arguments:      none
        *   Return:         none
        *   Notes:          Export EXFLASH 11, 12, 13, 14 and 15 Message's Header File       
        *****************************************************************************/  
        private string CreateHeaderExMsg3()
        {
            // These are the same three columns as CreateHeaderExMsg1, with the codes used by the
            // third extra message file.
            StringBuilder objStr = new StringBuilder();
            objStr.Append("CONTROL PART:2633");
            objStr.Append(DELIM);
            objStr.Append("CALL No.:2634");
            objStr.Append(DELIM);
            objStr.Append("NAME:2635");
            return objStr.ToString();
        }

/*****************************************************************************
        *   Class:          TextExportUni3Format
        *   Description:    
        *   Arguments:      none
        *   Return:         none
        *   Notes:          Export EXFLASH 11, 12, 13, 14 and 15 Message's Header File       
        *****************************************************************************/     
        private string CreateHeaderCoupon()
        {
            // These are the same three columns as the extra message headers, with the codes used
            // by the coupon file.
            StringBuilder objStr = new StringBuilder();
            objStr.Append("CONTROL PART:2636");
            objStr.Append(DELIM);
            objStr.Append("CALL No.:2637");
            objStr.Append(DELIM);
            objStr.Append("NAME:2638");
            return objStr.ToString();
        }

/*****************************************************************************
        *   Class:          TextExportUni3Format
        *   Description:    
        *   Arguments:      none
        *   Return:         none
        *   Notes:          Export Scroll Msg Header File        
        *****************************************************************************/
        private string CreateHeaderScrollMsg()
        {
            // Thirteen columns, matched one for one by CreateDataScrollMsg: the fixed 1, the
            // advert number, four display values, six image numbers and the quoted text last.
            StringBuilder objStr = new StringBuilder();
            objStr.Append("CONTROL PART:1201");
            objStr.Append(DELIM);
            objStr.Append("Advertisement Message Number:1202");
            objStr.Append(DELIM);
            objStr.Append("Text Display Speed:1203");
            objStr.Append(DELIM);
            objStr.Append("Text Display Type:1204");
            objStr.Append(DELIM);
            objStr.Append("Text Display Count:1205");
            objStr.Append(DELIM);
            /* Uni3 Enhanced-ITC*/
            objStr.Append("Image Change Count:1206");
            objStr.Append(DELIM);
            /* Uni3 Enhanced- 20 Images*/
            objStr.Append("Image No1:1207");
            objStr.Append(DELIM);
            objStr.Append("Image No2:1208");
            objStr.Append(DELIM);
            objStr.Append("Image No3:1209");
            objStr.Append(DELIM);
            objStr.Append("Image No4:1210");
            objStr.Append(DELIM);
            objStr.Append("Image No5:1211");
            objStr.Append(DELIM);
            objStr.Append("Image No6:1212");
            objStr.Append(DELIM);
            objStr.Append("Advertisement Message Text:1213");
            return objStr.ToString();
        }

/*****************************************************************************
        *   Class:          TextExportUni3Format
        *   Description:    
        *   Arguments:      none
        *   Return:         none
        *   Notes:          Export Campaign Schedule Header File        
        *****************************************************************************/       
        private string CreateHeaderCampaignSchedule()
        {
            // Seventeen named columns come first, followed by generated RESERVE labels.
            // CreateDataCampaign writes values only for the named columns and pads the rest of the
            // row with empty fields.
            StringBuilder objStr = new StringBuilder();
            objStr.Append("CONTROL PART:0950");
            objStr.Append(DELIM);
            objStr.Append("CAMPAIGN No.:0952");
            objStr.Append(DELIM);
            objStr.Append("BEGIN DATE:0953");
            objStr.Append(DELIM);
            objStr.Append("BEGIN TIME:0954");
            objStr.Append(DELIM);
            objStr.Append("END DATE:0955");
            objStr.Append(DELIM);
            objStr.Append("END TIME:0956");
            objStr.Append(DELIM);
            objStr.Append("RECORD COUNT:0957");
            objStr.Append(DELIM);
            objStr.Append("GROUP PRICE:0958");
            objStr.Append(DELIM);
            objStr.Append("GROUP PROMOTION FLG:0959");
            objStr.Append(DELIM);
            objStr.Append("WEEKLY SUN:0960");
            objStr.Append(DELIM);
            objStr.Append("WEEKLY MON:0961");
            objStr.Append(DELIM);
            objStr.Append("WEEKLY TUE:0962");
            objStr.Append(DELIM);
            objStr.Append("WEEKLY WED:0963");
            objStr.Append(DELIM);
            objStr.Append("WEEKLY THU:0964");
            objStr.Append(DELIM);
            objStr.Append("WEEKLY FRI:0965");
            objStr.Append(DELIM);
            objStr.Append("WEEKLY SAT:0966");
            objStr.Append(DELIM);
            objStr.Append("SCHEDULE TYPE:0967");
            objStr.Append(DELIM);
            string strTmp;

            // Added for Uni3-Uni7
            for (int i = 0; i < 32; i++)  
            {
                // {0:d4} pads the number to four digits, so i = 0 gives RESERVE:0968 and i = 31
                // gives RESERVE:0999.
                strTmp = string.Format("RESERVE:{0:d4}", (968 + i));
                objStr.Append(strTmp);
                objStr.Append(DELIM);
            }
            for (int i = 0; i < 35; i++)  
            {
                // The second block runs from RESERVE:6000 to RESERVE:6034 as i goes from 0 to 34.
                strTmp = string.Format("RESERVE:{0:d4}", (6000 + i));
                objStr.Append(strTmp);
                objStr.Append(DELIM);
            }
            for (int i = 0; i < 16; i++)  
            {
                // The third block starts at 6036: i = 0 gives RESERVE:6036 and i = 15 gives
                // RESERVE:6051.
                strTmp = string.Format("RESERVE:{0:d4}", (6036 + i));
                objStr.Append(strTmp);
                objStr.Append(DELIM);
            }
            // End
            
            strTmp = string.Format("RESERVE:{0:d4}", 6052);
            // This label is appended after the loops so that the header ends on it with no
            // trailing DELIM.
            objStr.Append(strTmp);
            return objStr.ToString();

        }

/*****************************************************************************
        *   Class:          TextExportUni3Format
        *   Description:    
        *   Arguments:      none
        *   Return:         none
        *   Notes:          Export Campaign Schedule Header File        
        *****************************************************************************/  
        private string CreateHeaderCampaignItem()
        {
            // 48 columns: five leading ones, then eight for each of the five conditions, then
            // message flag, location and text. CreateDataCampaignItem writes the same 48 values
            // per item row in the same order.
            StringBuilder objStr = new StringBuilder();
            objStr.Append("CONTROL PART:0901");
            objStr.Append(DELIM);
            objStr.Append("CAMPAIGN No.:0902");
            objStr.Append(DELIM);
            objStr.Append("ITEM No.:0903");
            objStr.Append(DELIM);
            objStr.Append("CAMPAIGN MODE:0904");
            objStr.Append(DELIM);
            objStr.Append("CAMPAIGN PRICE:0905");
            objStr.Append(DELIM);
            objStr.Append("WEIGHT1:0906");
            objStr.Append(DELIM);
            objStr.Append("NUM1:0907");
            objStr.Append(DELIM);
            objStr.Append("FREEWEIGHT1:0908");
            objStr.Append(DELIM);
            objStr.Append("FREENUM1:0909");
            objStr.Append(DELIM);
            objStr.Append("PROMPT TOLERANCE WEIGHT1:0910");
            objStr.Append(DELIM);
            objStr.Append("PROMPT TOLERANCE NUM1:0911");
            objStr.Append(DELIM);
            objStr.Append("TOLERANCE WEIGHT1:0912");
            objStr.Append(DELIM);
            objStr.Append("PRICE1:0913");
            objStr.Append(DELIM);
            objStr.Append("WEIGHT2:0914");
            objStr.Append(DELIM);
            objStr.Append("NUM2:0915");
            objStr.Append(DELIM);
            objStr.Append("FREEWEIGHT2:0916");
            objStr.Append(DELIM);
            objStr.Append("FREENUM2:0917");
            objStr.Append(DELIM);
            objStr.Append("PROMPT TOLERANCE WEIGHT2:0918");
            objStr.Append(DELIM);
            objStr.Append("PROMPT TOLERANCE NUM2:0919");
            objStr.Append(DELIM);
            objStr.Append("TOLERANCE WEIGHT2:0920");
            objStr.Append(DELIM);
            objStr.Append("PRICE2:0921");
            objStr.Append(DELIM);
            objStr.Append("WEIGHT3:0922");
            objStr.Append(DELIM);
            objStr.Append("NUM3:0923");
            objStr.Append(DELIM);
            objStr.Append("FREEWEIGHT3:0924");
            objStr.Append(DELIM);
            objStr.Append("FREENUM3:0925");
            objStr.Append(DELIM);
            objStr.Append("PROMPT TOLERANCE WEIGHT3:0926");
            objStr.Append(DELIM);
            objStr.Append("PROMPT TOLERANCE NUM3:0927");
            objStr.Append(DELIM);
            objStr.Append("TOLERANCE WEIGHT3:0928");
            objStr.Append(DELIM);
            objStr.Append("PRICE3:0929");
            objStr.Append(DELIM);
            objStr.Append("WEIGHT4:0930");
            objStr.Append(DELIM);
            objStr.Append("NUM4:0931");
            objStr.Append(DELIM);
            objStr.Append("FREEWEIGHT4:0932");
            objStr.Append(DELIM);
            objStr.Append("FREENUM4:0933");
            objStr.Append(DELIM);
            objStr.Append("PROMPT TOLERANCE WEIGHT4:0934");
            objStr.Append(DELIM);
            objStr.Append("PROMPT TOLERANCE NUM4:0935");
            objStr.Append(DELIM);
            objStr.Append("TOLERANCE WEIGHT4:0936");
            objStr.Append(DELIM);
            objStr.Append("PRICE4:0937");
            objStr.Append(DELIM);
            objStr.Append("WEIGHT5:0938");
            objStr.Append(DELIM);
            objStr.Append("NUM5:0939");
            objStr.Append(DELIM);
            objStr.Append("FREEWEIGHT5:0940");
            objStr.Append(DELIM);
            objStr.Append("FREENUM5:0941");
            objStr.Append(DELIM);
            objStr.Append("PROMPT TOLERANCE WEIGHT5:0942");
            objStr.Append(DELIM);
            objStr.Append("PROMPT TOLERANCE NUM5:0943");
            objStr.Append(DELIM);
            objStr.Append("TOLERANCE WEIGHT5:0944");
            objStr.Append(DELIM);
            objStr.Append("PRICE5:0945");
            objStr.Append(DELIM);
            objStr.Append("MESSAGE:0946");
            objStr.Append(DELIM);
            objStr.Append("LOCATION:0947");
            objStr.Append(DELIM);
            objStr.Append("MESSAGE TEXT:0948");
            return objStr.ToString();
        }

/*****************************************************************************
    *   Class:          TextExportUni3Format
    *   Description:    
    *   Arguments:      none
    *   Return:         none
    *   Notes:          Export Uni3 Preset Header File        
    *****************************************************************************/  
        private string CreateHeaderUni3Preset()
        {
            // Four columns. The preset key rows and the fill rows written when no keyboard matches
            // both hold the fixed 1, the position and two numeric values.
            StringBuilder objStr = new StringBuilder();
            objStr.Append("CONTROL PART:0001");
            objStr.Append(DELIM);
            objStr.Append("Func No.:0002");
            objStr.Append(DELIM);
            objStr.Append("Function Code:0003");
            objStr.Append(DELIM);
            objStr.Append("Call No.:0004");
            return objStr.ToString();
        }

/*****************************************************************************
        *   Class:          TextExportUni3Format
        *   Description:    
        *   Arguments:      none
        *   Return:         none
        *   Notes:          Export Nutrition Header File        
        *****************************************************************************/       
        private string CreateHeaderNutrition()
        {
            // 52 columns, codes 0800 to 0851. CreateDataNutrition writes two leading values per
            // row, and either country builder adds 50 more, so every nutrition row has 52 fields
            // like this header.
            StringBuilder objStr = new StringBuilder();
            objStr.Append("CONTROL PART:0800");
            objStr.Append(DELIM);
            objStr.Append("CALL No.:0801");
            objStr.Append(DELIM);
            objStr.Append("Serving Per Cont:0802");
            objStr.Append(DELIM);
            objStr.Append("Total Calory:0803");
            objStr.Append(DELIM);
            objStr.Append("Calory From Fat:0804");
            objStr.Append(DELIM);
            objStr.Append("Total Fat(g):0805");
            objStr.Append(DELIM);
            objStr.Append("Total Fat(%):0806");
            objStr.Append(DELIM);
            objStr.Append("Saturated Fat(g):0807");
            objStr.Append(DELIM);
            objStr.Append("Saturated Fat(%):0808");
            objStr.Append(DELIM);
            objStr.Append("Cholesterol(mg):0809");
            objStr.Append(DELIM);
            objStr.Append("Cholesterol(%):0810");
            objStr.Append(DELIM);
            objStr.Append("Sodium(mg):0811");
            objStr.Append(DELIM);
            objStr.Append("Sodium(%):0812");
            objStr.Append(DELIM);
            objStr.Append("Carbohydrate(g):0813");
            objStr.Append(DELIM);
            objStr.Append("Carbohydrate(%):0814");
            objStr.Append(DELIM);
            objStr.Append("DietaryFiber:0815");
            objStr.Append(DELIM);
            objStr.Append("DietaryFiber(%):0816");
            objStr.Append(DELIM);
            objStr.Append("Protein(g):0817");
            objStr.Append(DELIM);
            objStr.Append("Protein(%):0818");
            objStr.Append(DELIM);
            objStr.Append("Sugars(g):0819");
            objStr.Append(DELIM);
            objStr.Append("Sugars(%):0820");
            objStr.Append(DELIM);
            objStr.Append("Vitamin A(%):0821");
            objStr.Append(DELIM);
            objStr.Append("Vitamin C(%):0822");
            objStr.Append(DELIM);
            objStr.Append("Calcium(%):0823");
            objStr.Append(DELIM);
            objStr.Append("Iron(%):0824");
            objStr.Append(DELIM);
            objStr.Append("Trans Fat(g):0825");
            objStr.Append(DELIM);
            objStr.Append("Serving Size:0826");
            objStr.Append(DELIM);
            objStr.Append("Serving Size #2:0827");
            objStr.Append(DELIM);

            objStr.Append("Serving Per Cont Txt:0828");
            objStr.Append(DELIM);
            objStr.Append("Total Calory Txt:0829");
            objStr.Append(DELIM);
            objStr.Append("Calory From Fat Txt:0830");
            objStr.Append(DELIM);
            objStr.Append("Total Fat(g) Txt:0831");
            objStr.Append(DELIM);
            objStr.Append("Total Fat(%) Txt:0832");
            objStr.Append(DELIM);
            objStr.Append("Saturated Fat(g) Txt:0833");
            objStr.Append(DELIM);
            objStr.Append("Saturated Fat(%) Txt:0834");
            objStr.Append(DELIM);
            objStr.Append("Cholesterol(mg) Txt:0835");
            objStr.Append(DELIM);
            objStr.Append("Cholesterol(%) Txt:0836");
            objStr.Append(DELIM);
            objStr.Append("Sodium(mg) Txt:0837");
            objStr.Append(DELIM);
            objStr.Append("Sodium(%) Txt:0838");
            objStr.Append(DELIM);
            objStr.Append("Carbohydrate(g) Txt:0839");
            objStr.Append(DELIM);
            objStr.Append("Carbohydrate(%) Txt:0840");
            objStr.Append(DELIM);
            objStr.Append("DietaryFiber Txt:0841");
            objStr.Append(DELIM);
            objStr.Append("DietaryFiber(%) Txt:0842");
            objStr.Append(DELIM);
            objStr.Append("Protein(g) Txt:0843");
            objStr.Append(DELIM);
            objStr.Append("Protein(%) Txt:0844");
            objStr.Append(DELIM);
            objStr.Append("Sugars(g) Txt:0845");
            objStr.Append(DELIM);
            objStr.Append("Sugars(%) Txt:0846");
            objStr.Append(DELIM);
            objStr.Append("Vitamin A(%) Txt:0847");
            objStr.Append(DELIM);
            objStr.Append("Vitamin C(%) Txt:0848");
            objStr.Append(DELIM);
            objStr.Append("Calcium(%) Txt:0849");
            objStr.Append(DELIM);
            objStr.Append("Iron(%) Txt:0850");
            objStr.Append(DELIM);
            objStr.Append("Trans Fat(g) Txt:0851");
            return objStr.ToString();
        }

/*****************************************************************************
        *   Class:          TextExportUni3Format
        *   Description:    
        *   Arguments:      none
        *   Return:         none
        *   Notes:          Export Plu to the Uni3 Format       
        *****************************************************************************/       
        private string CreateDataPlu()
        {
            // Returns all item rows as CSV text, each with 110 values in header order. It returns
            // null if the item table or the price zone table can't be read, which DoExport treats
            // as an error and writes no file.
            SlpDbTable slpDBtablePLU;
            DataTable aDataTablPLU;
            SlpErrCode err = GetTable(SlpDataTableId.PLU, -1, out slpDBtablePLU, out aDataTablPLU);
            // The cast comes before the error check; GetTable sets the table object whenever the
            // client returns one, even if reading its rows failed.
            PluTable tablePlu = (PluTable)slpDBtablePLU;
            if (err != SlpErrCode.OK)
            {
                return null;
            }
            SlpDbTable slpDBtablePriceZone;
            DataTable aDataTablPriceZone;
            // This all-records load mainly confirms that the price zone table can be read. Inside
            // the loop each item reloads the table with only its own rows.
            if (GetTable(SlpDataTableId.PriceZone, -1, out slpDBtablePriceZone, out aDataTablPriceZone) != SlpErrCode.OK)
            {
                return null;
            }

            // The tare setting is read once, so every row uses the same value. The receipt print
            // setting, by contrast, is fetched again each time a value below uses it.
            bool bTare = SlpUtils.GetSetting(SlpSettingId.ID_PLU_TARE);
            StringBuilder objStr = new StringBuilder();

            // DataTable rows are copied into an ArrayList so they can be sorted with the table's
            // own comparer before writing.
            ArrayList rowlist = new ArrayList();
            foreach (DataRow oRow in aDataTablPLU.Rows)
            {
                rowlist.Add(oRow);
            }
            rowlist.Sort(new DbRowComparer(tablePlu));

            // Rows are written in sorted order, one CSV line each. The only state carried from one
            // item to the next is the reloaded price zone table and the growing output.
            foreach (DataRow oRow in rowlist)
            {
                // This item number fills column 3. It is also the key for the price zone reload
                // and for GetZoneRows.
                long lnRecNo = tablePlu.GetNumericValue(oRow, (int)PLU_FIELDS.PLUNO);
                long lnValue;
                // Zone taken from the scale status; 0 means no zone override (GetZoneRows returns
                // null), and the base item values are used.
                int nPriceZone = m_MyScaleSts.m_nPriceZone;

                // Reloads the price zone table with only the rows for this item number. This
                // replaces the all-records data fetched above, so GetZoneRows then scans just this
                // item's zone entries.
                GetDBtable(lnRecNo, ref slpDBtablePriceZone, out aDataTablPriceZone);

                int nUnitPriceFlag, nWeightPriceFlag, nOpenPriceFlag, nIsPluPriceFlag;
                int nTarget1ConditionFlag, nTarget2ConditionFlag, nTarget3ConditionFlag;
                int nIsTargeAvailable, nMPriceConditionFlag, nMPriceMode, nIsMPriceEnable;
                int nOpenPriceSetting, nBackPrintFlag;

                // rowPlus is null when the zone is 0; otherwise it is a list of PriceZoneValue
                // entries for this item, possibly empty. Each GetNumericZoneValue call below
                // receives both the base row and this list along with the zone.
                ArrayList rowPlus = this.GetZoneRows(slpDBtablePriceZone, aDataTablPriceZone, nPriceZone, lnRecNo);

                // Derives the per-item flags used by the columns below (price modes, targets, open
                // price, M price, back print) from the row and its zone overrides.
                tablePlu.GetUni7DateFlag(-1, oRow, rowPlus, nPriceZone, out nUnitPriceFlag, out nTarget1ConditionFlag, out nTarget2ConditionFlag, out nWeightPriceFlag,
                    out nTarget3ConditionFlag, out nIsPluPriceFlag, out nOpenPriceFlag, out nIsTargeAvailable,
                    out nIsMPriceEnable, out nMPriceConditionFlag, out nOpenPriceSetting, out nMPriceMode, out nBackPrintFlag);

                // Control part and section are always 1.
                objStr.Append("1");
                objStr.Append(DELIM);
                objStr.Append("1");
                objStr.Append(DELIM);
                objStr.Append(lnRecNo.ToString());
                objStr.Append(DELIM);
                // The ITEM field fills column 4, headed ITEM CODE.
                long lnDepartment = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.ITEM, nPriceZone);
                objStr.Append(lnDepartment.ToString());
                objStr.Append(DELIM);
                // Column 5, headed PACK DATE PRINT, takes nUnitPriceFlag exactly as
                // GetUni7DateFlag returned it.
                objStr.Append(nUnitPriceFlag.ToString());
                objStr.Append(DELIM);
                // Pack date print: weight price flags 2 and 3 write 1; any other flag writes 2.
                // For example, flag 2 gives 1 and flag 0 gives 2.
                if ((nWeightPriceFlag == 2) || (nWeightPriceFlag == 3))
                {
                    lnValue = 1;
                }
                else
                {
                    lnValue = 2;
                }
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                // Pack time print is 1 only for flag 3; flag 2 still prints the date above but
                // writes 2 here.
                if (nWeightPriceFlag == 3) // Num PLU Sale
                {
                    lnValue = 1;
                }
                else
                {
                    lnValue = 2;
                }
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                // Fixed 0 in the pack time select column.
                objStr.Append("0");
                objStr.Append(DELIM);
                // PACKTIME fills column 9, headed PACK TIME DATA. Like most fields here, it is
                // read through the zone list.
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.PACKTIME,nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                // Column 10, headed SELL BY DATE PRINT, takes nIsPluPriceFlag unchanged.
                objStr.Append(nIsPluPriceFlag.ToString());
                objStr.Append(DELIM);
                // Open price flags 2 and 3 write 1 in this column; anything else writes 2.
                if ((nOpenPriceFlag == 2) || (nOpenPriceFlag == 3))
                {
                    lnValue = 1;
                }
                else
                {
                    lnValue = 2;
                }
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                // Only open price flag 2 writes 1 in this column; flag 3 writes 2 here, unlike the
                // column before.
                if (nOpenPriceFlag == 2)
                {
                    lnValue = 1;
                }
                else
                {
                    lnValue = 2;
                }
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                // SHELFLIFE fills column 13. It passes through the two setting-dependent
                // adjustments below before it is written.
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus,(int)PLU_FIELDS.SHELFLIFE,nPriceZone);
                // With the item tare setting on, the receipt message number is shifted up by one.
                // 0 and values of 999 or more stay as they are, e.g. 5 becomes 6 and 999 stays
                // 999.
                if (bTare)
                {
                    if ((lnValue != 0) && (lnValue < 999))
                    {
                        lnValue = lnValue + 1;
                    }
                }
                // Runs after the tare shift, so a 0 that the shift left alone becomes 1 when
                // receipt printing is on. For example, 0 with both settings on is written as 1.
                if (SlpUtils.GetSetting(SlpSettingId.ID_RECEIPT_PRINT))
                {
                    if (lnValue == 0)
                    {
                        lnValue = 1;
                    }
                }
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                // EXPTIME fills column 14 without adjustment. nMPriceConditionFlag follows in
                // column 15.
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.EXPTIME,nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                objStr.Append(nMPriceConditionFlag.ToString());
                objStr.Append(DELIM);
                // Worked through both settings: a stored 0 with tare on is left at 0 by the shift
                // and then becomes 1 if receipt printing is on. A stored 4 with tare on becomes 5
                // and is then left alone.
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.BESTBEFORE,nPriceZone);
                // Same shift for M price, but with no upper bound: any nonzero value goes up by
                // one, e.g. 999 becomes 1000.
                if (bTare)
                {
                    if (lnValue != 0)
                    {
                        lnValue = lnValue + 1;
                    }
                }
                // As above, a 0 M price becomes 1 when receipt printing is on; this check comes
                // after the tare shift.
                if (SlpUtils.GetSetting(SlpSettingId.ID_RECEIPT_PRINT))
                {
                    if (lnValue == 0)
                    {
                        lnValue = 1;
                    }
                }
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                // PRINTFLAG fills column 17. A fixed 0 follows in column 18, then the two label
                // format numbers in columns 19 and 20.
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.PRINTFLAG,nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                // Fixed 0 column in the item row.
                objStr.Append("0");
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.LABFMT1,nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.LABFMT2,nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                // Column 21, headed INGREDIENTS No., is always 0.
                objStr.Append("0");
                objStr.Append(DELIM);
                // FREEMSG1 to FREEMSG15 fill columns 22 to 36 in field order, matching FREE #1 to
                // FREE #15 in the header.
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.FREEMSG1,nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.FREEMSG2,nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.FREEMSG3,nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.FREEMSG4,nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.FREEMSG5,nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.FREEMSG6,nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.FREEMSG7,nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.FREEMSG8,nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.FREEMSG9,nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.FREEMSG10,nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.FREEMSG11,nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.FREEMSG12,nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.FREEMSG13,nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.FREEMSG14,nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.FREEMSG15,nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                // TAX fills column 37. The four fixed values after it fill columns 38 to 41, TAX
                // RATE through PRINT MODE.
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.TAX,nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                // The next three fixed values (0, 0, 1) fill the results flag and front barcode
                // print columns; the print mode after them is fixed too.
                objStr.Append("0");
                objStr.Append(DELIM);
                objStr.Append("0");
                objStr.Append(DELIM);
                objStr.Append("1");
                objStr.Append(DELIM);
                objStr.Append("1");  // PRINT MODE
                objStr.Append(DELIM);
                // nBackPrintFlag and nOpenPriceSetting, both from GetUni7DateFlag, fill columns 42
                // and 43.
                objStr.Append(nBackPrintFlag.ToString());
                objStr.Append(DELIM);
                objStr.Append(nOpenPriceSetting.ToString());
                objStr.Append(DELIM);
                // The item number is written a second time here, in the nutrition number column.
                objStr.Append(lnRecNo.ToString());
                objStr.Append(DELIM);
                // nMPriceMode fills column 45, headed FORCE TARE. The two safe handling fields
                // follow in columns 46 and 47.
                objStr.Append(nMPriceMode.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.SAFEHANDLING_FLAG,nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.SAFEHANDLING_NO,nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                // DEPT and GROUP fill columns 48 and 49, headed L CLASS and M CLASS. TARGETFLAG
                // and TARGETLMT follow in columns 50 and 51.
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.DEPT, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.GROUP, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM); 
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.TARGETFLAG, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.TARGETLMT, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                // Columns 52 and 53, the service fee pair in the header, are always 0.
                objStr.Append("0");
                objStr.Append(DELIM);
                objStr.Append("0");
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.COOKINGNO, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.TRACEFLAG, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.SCHEMENO, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                // Columns 57 and 58, Lot No and GTIN No, are always 0. IMAGE_NO then fills column
                // 59.
                objStr.Append("0");
                objStr.Append(DELIM);
                objStr.Append("0");
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.IMAGE_NO, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                // The item name is converted by WriteNet4Description and wrapped in double quotes
                // so embedded commas stay inside one field. Quotes inside the text are not escaped
                // here.
                string strByte = tablePlu.GetStringValue(oRow, (int)PLU_FIELDS.DESCRIPTION);
                // GetStringValue reads the name from the base row only. The description therefore
                // ignores rowPlus and the price zone, unlike the numeric columns around it.
                string strValue = "\"" + SlpConvert.WriteNet4Description(strByte, -1) + "\"";
                objStr.Append(strValue);
                objStr.Append(DELIM);
                // Columns 61 to 65 take the point flag, point type, points, linked item number and
                // deposit flag in header order.
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.POINTFLAG, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.POINTTYPE, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.POINTS, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.LINKPLUNO, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.DEPOSITFLAG, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                // Column 66 is 0, and LABFMT3 fills column 67, headed FRONT FORMAT No.(B).
                objStr.Append("0");
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.LABFMT3, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);


                // Six reserved columns, always 0.
                objStr.Append("0");      //Reserve  
                objStr.Append(DELIM);
                objStr.Append("0");      //Reserve
                objStr.Append(DELIM);
                objStr.Append("0");      //Reserve
                objStr.Append(DELIM);
                objStr.Append("0");      //Reserve
                objStr.Append(DELIM);
                objStr.Append("0");      //Reserve
                objStr.Append(DELIM);
                objStr.Append("0");      //Reserve
                objStr.Append(DELIM);

                // Target quantity flag always 1; the following index decides which of the two
                // limit columns gets the tolerance weight.
                objStr.Append("1");
                objStr.Append(DELIM);
                int nTargetIdx = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.SALEMODE, nPriceZone); // Target Index
                objStr.Append(nTargetIdx.ToString());
                objStr.Append(DELIM);
                // Index 0, 3 or 4 puts the tolerance weight in the first limit column; any other
                // index writes 0 there.
                switch (nTargetIdx)
                {
                    // For example, index 3 writes the UNITPRICE value into column 76 and 0 into
                    // column 77, while index 5 gives 0 and then the UNITPRICE value.
                    case 0:
                    case 3:
                    case 4:
                        lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.UNITPRICE, nPriceZone);
                        objStr.Append(lnValue.ToString());
                        break;
                    default:
                        objStr.Append("0");
                        break;
                }
                objStr.Append(DELIM);
                // Index 1, 2 or 5 puts the tolerance weight in the second limit column instead. An
                // index outside 0–5 writes 0 in both columns.
                if ((nTargetIdx == 1) || (nTargetIdx == 2) || (nTargetIdx == 5))
                {
                    lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.UNITPRICE, nPriceZone);
                    objStr.Append(lnValue.ToString());
                }
                else
                {
                    objStr.Append("0");
                }
                objStr.Append(DELIM);
                //Copy over
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.MKDFLAG, nPriceZone);
                // MKDFLAG and the four fields after it fill columns 78 to 82, M PRICE MODE through
                // FIXED WEIGHT.
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.MKDPRICE, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.PACKQUANT, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.UNIT, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.FIXWGHT, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);

                // ADD_PLU_2 is written before ADD_PLU_1; the column order follows the scale
                // layout, not the field numbering.
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.UPPERLIMIT, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.LOWERLIMIT, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                // TARE fills column 85. Columns 86 to 89, the ITF and EAN128 pairs in the header,
                // are always 0.
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.TARE, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                objStr.Append("0");
                objStr.Append(DELIM);
                objStr.Append("0");
                objStr.Append(DELIM);
                objStr.Append("0");
                objStr.Append(DELIM);
                objStr.Append("0");
                objStr.Append(DELIM);
                // POSCDSEL, BCODENUM and POSFLAGSEL fill columns 90 to 92, CODE CATEGORY through
                // FLAG REFERENCE.
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.POSCDSEL, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.BCODENUM, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.POSFLAGSEL, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);

                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.POSFLAGCD, nPriceZone);
                // The ITF type is left-padded to two digits and quoted, e.g. 7 is written as "07".
                // Values of two digits or more are written unchanged.
                objStr.Append("\"" + lnValue.ToString().PadLeft(2, '0') + "\"");
                objStr.Append(DELIM);
                // POSCODE is read as text from the base row, like the description, so price zone
                // entries don't affect it.
                strByte = tablePlu.GetStringValue(oRow, (int)PLU_FIELDS.POSCODE);
                // The ITF code is left-padded with zeros to 14 characters and quoted, e.g. "12345"
                // becomes "00000000012345". Longer codes are not truncated.
                objStr.Append("\"" + strByte.ToString().PadLeft(14, '0') + "\"");
                objStr.Append(DELIM);

                // Columns 95 to 100 hold the register code, the POP message, the coupon and the
                // three extra message numbers.
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.REGCODE, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.POPMSG, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.COUPON, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.EXTRAMSG1, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.EXTRAMSG2, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.EXTRAMSG3, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);

                // LOGO1 to LOGO3 fill the three image columns 101 to 103. PROPTARE and SECONDTARE
                // follow in columns 104 and 105.
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.LOGO1, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.LOGO2, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.LOGO3, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.PROPTARE, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);

                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.SECONDTARE, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);

                // PRICEGROUP1 to PRICEGROUP5 are the last five columns, 106 to 110.
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.PRICEGROUP1, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.PRICEGROUP2, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.PRICEGROUP3, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.PRICEGROUP4, nPriceZone);
                objStr.Append(lnValue.ToString());
                objStr.Append(DELIM);
                lnValue = tablePlu.GetNumericZoneValue(oRow, rowPlus, (int)PLU_FIELDS.PRICEGROUP5, nPriceZone);
                objStr.Append(lnValue.ToString());
                // The last column ends the row with NEWLINE instead of a delimiter.
                objStr.Append(NEWLINE);
                // Lets the UI thread process pending messages between rows so a long export does
                // not block DDE traffic.
                Application.DoEvents(); // to support DDE message
            } // For loop
            // If the item table has no rows, the result is an empty string, and DoExport writes a
            // file holding only the header line and its NEWLINE.
            return objStr.ToString();
        }
/*****************************************************************************
        *   Class:          TextExportUni3Format
        *   Description:    
        *   Arguments:      none
        *   Return:         none
        *   Notes:          Export Store       
        *****************************************************************************/
        private string CreateDataStore()
        {
            // Returns one four-column row per store record in sorted order, or null if the store
            // table can't be read.
            SlpDbTable slpDBtableStore;
            DataTable aDataTablStore;
            if (GetTable(SlpDataTableId.StoreSettings, -1, out slpDBtableStore, out aDataTablStore) != SlpErrCode.OK)
            {
                return null;
            }
            StringBuilder objStr = new StringBuilder();

            ArrayList rowlist = new ArrayList();
            foreach (DataRow oRow in aDataTablStore.Rows)
            {
                rowlist.Add(oRow);
            }
            rowlist.Sort(new DbRowComparer(slpDBtableStore));

            foreach (DataRow oRow in rowlist)
            {
                objStr.Append("1");
                objStr.Append(DELIM);
                // The store number fills column 2. The name and the address follow, each converted
                // by WriteNet4Description and wrapped in quotes.
                long lnRecNo = ((StoreTable)slpDBtableStore).GetNumericValue(oRow, (int)STORE_FIELDS.STORE_NO);
                objStr.Append(lnRecNo.ToString());
                objStr.Append(DELIM);
                string sValue = ((StoreTable)slpDBtableStore).GetStringValue(oRow, (int)STORE_FIELDS.STORE_NAME);
                string strValue = "\"" + SlpConvert.WriteNet4Description(sValue, -1) + "\"";
                objStr.Append(strValue.ToString());
                objStr.Append(DELIM);
                sValue = ((StoreTable)slpDBtableStore).GetStringValue(oRow, (int)STORE_FIELDS.STORE_ADDR);
                strValue = "\"" + SlpConvert.WriteNet4Description(sValue, -1) + "\"";
                objStr.Append(strValue.ToString());
                // The address is the last column, so the row ends with NEWLINE and no DELIM.
                objStr.Append(NEWLINE);
                Application.DoEvents(); // to support DDE message
            } // For loop END

            return objStr.ToString();
        }
/*****************************************************************************
        *   Class:          TextExportUni3Format
        *   Description:    
        *   Arguments:      
        *   Return:         none
        *   Notes:          Export EXFLASH 11, 12, 13, 14 and 15 Message's Data     
        *****************************************************************************/

        private string CreateDataMessage(SlpDataTableId nTableId)
        {
            // Serves the three extra message tables and the coupon table. All four are read with
            // MSG_FIELDS, so they must share that field layout. Returns null if the table can't be
            // read, or an empty string if it has no rows.
            SlpDbTable slpDBtableMsg;
            DataTable aDataTablMsg;
            if (GetTable(nTableId, -1, out slpDBtableMsg, out aDataTablMsg) != SlpErrCode.OK)
            {
                return null;
            }
            StringBuilder objStr = new StringBuilder();

            ArrayList rowlist = new ArrayList();
            foreach (DataRow oRow in aDataTablMsg.Rows)
            {
                rowlist.Add(oRow);
            }
            rowlist.Sort(new DbRowComparer(slpDBtableMsg));

            foreach (DataRow oRow in rowlist)
            {
                objStr.Append("1");
                objStr.Append(DELIM);
                // Each row is the fixed 1, the message number and the converted, quoted
                // description, matching the three header columns.
                long lnRecNo = slpDBtableMsg.GetNumericValue(oRow, (int)MSG_FIELDS.MESSAGE_NO);
                objStr.Append(lnRecNo.ToString());
                objStr.Append(DELIM);
                string sValue = slpDBtableMsg.GetStringValue(oRow, (int)MSG_FIELDS.DESCRIPTION);
                string strValue = "\"" + SlpConvert.WriteNet4Description(sValue, -1) + "\"";
                objStr.Append(strValue.ToString());
                objStr.Append(NEWLINE);
                Application.DoEvents(); // to support DDE message
            }
            return objStr.ToString();

        }

/*****************************************************************************
        *   Class:          TextExportUni3Format
        *   Description:    Export Scroll Message Data
        *   Arguments:      
        *   Return:         Error code
        *   Notes:          Export Scroll Msg Data 
        *****************************************************************************/ 
        private string CreateDataScrollMsg()
        {
            // Returns one 13-column row per advert in sorted order, or null if the scroll message
            // table can't be read.
            SlpDbTable slpDBtableScroll;
            DataTable aDataTablScroll;
            if (GetTable(SlpDataTableId.ScrollMsg, -1, out slpDBtableScroll, out aDataTablScroll) != SlpErrCode.OK)
            {
                return null;
            }
            StringBuilder objStr = new StringBuilder();

            ArrayList rowlist = new ArrayList();
            foreach (DataRow oRow in aDataTablScroll.Rows)
            {
                rowlist.Add(oRow);
            }
            rowlist.Sort(new DbRowComparer(slpDBtableScroll));

            foreach (DataRow oRow in rowlist)
            {
                objStr.Append("1");
                objStr.Append(DELIM);
                long lnRecNo = slpDBtableScroll.GetNumericValue(oRow, (int)SCROLLMSG_FIELDS.SCROLLMSG_NO);
                // With the area-number setting on, every advert is written as number 1, so all
                // rows carry the same number whatever their stored number.
                if (SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting((int)SlpSettingId.ID_EX_AREA_NO))
                {
                    lnRecNo = 1;
                }
                objStr.Append(lnRecNo.ToString());
                objStr.Append(DELIM);
                // lnRecNo is reused here for the remaining numeric values, not only for the record
                // number.
                lnRecNo = slpDBtableScroll.GetNumericValue(oRow, (int)SCROLLMSG_FIELDS.TEXT_MOVING_SPEED);
                // The four display values fill columns 3 to 6 in this order: moving speed, display
                // type, waiting time and image change speed.
                objStr.Append(lnRecNo.ToString());
                objStr.Append(DELIM);
                lnRecNo = slpDBtableScroll.GetNumericValue(oRow, (int)SCROLLMSG_FIELDS.TEXT_DISPLAY_TYPE);
                objStr.Append(lnRecNo.ToString());
                objStr.Append(DELIM);
                lnRecNo = slpDBtableScroll.GetNumericValue(oRow, (int)SCROLLMSG_FIELDS.TEXT_WAITING_TIME);
                objStr.Append(lnRecNo.ToString());
                objStr.Append(DELIM);
                lnRecNo = slpDBtableScroll.GetNumericValue(oRow, (int)SCROLLMSG_FIELDS.IMAGE_CHANGE_SPEED);    /* Uni3 Enhanced-ITC*/
                objStr.Append(lnRecNo.ToString());
                objStr.Append(DELIM);
                // IMAGE1 to IMAGE6 fill columns 7 to 12 in order.
                lnRecNo = slpDBtableScroll.GetNumericValue(oRow, (int)SCROLLMSG_FIELDS.IMAGE1);  /* Uni3 Enhanced- 20 Images*/
                objStr.Append(lnRecNo.ToString());
                objStr.Append(DELIM);
                lnRecNo = slpDBtableScroll.GetNumericValue(oRow, (int)SCROLLMSG_FIELDS.IMAGE2);  /* Uni3 Enhanced- 20 Images*/
                objStr.Append(lnRecNo.ToString());
                objStr.Append(DELIM);
                lnRecNo = slpDBtableScroll.GetNumericValue(oRow, (int)SCROLLMSG_FIELDS.IMAGE3);  /* Uni3 Enhanced- 20 Images*/
                objStr.Append(lnRecNo.ToString());
                objStr.Append(DELIM);
                lnRecNo = slpDBtableScroll.GetNumericValue(oRow, (int)SCROLLMSG_FIELDS.IMAGE4);  /* Uni3 Enhanced- 20 Images*/
                objStr.Append(lnRecNo.ToString());
                objStr.Append(DELIM);
                lnRecNo = slpDBtableScroll.GetNumericValue(oRow, (int)SCROLLMSG_FIELDS.IMAGE5);  /* Uni3 Enhanced- 20 Images*/
                objStr.Append(lnRecNo.ToString());
                objStr.Append(DELIM);
                lnRecNo = slpDBtableScroll.GetNumericValue(oRow, (int)SCROLLMSG_FIELDS.IMAGE6);  /* Uni3 Enhanced- 20 Images*/
                objStr.Append(lnRecNo.ToString());
                objStr.Append(DELIM);
                // The message text is the thirteenth and last column. It is wrapped in quotes
                // exactly as read from the table.
                string sValue = "\"" + slpDBtableScroll.GetStringValue(oRow, (int)SCROLLMSG_FIELDS.MESSAGE_TEXT) + "\"";
                objStr.Append(sValue.ToString());
                objStr.Append(NEWLINE);
                Application.DoEvents(); // to support DDE message
            }

            return objStr.ToString();
        } 
    
/*********************
        *   Class:          TextExportUni3Format
        *   Description:    Export Campaign Schedule Data
        *   Arguments:      
        *   Return:         Error code
        *   Notes:          Export Scroll Msg Data 
        *****************************************************************************/

        private String CreateDataCampaign()
        {
            // Builds one schedule row per campaign in sorted order. Each row's item count comes
            // from that campaign's own item list. Returns null if the campaign table can't be
            // read.
            SlpDbTable slpDBtableCampaign;
            DataTable aDataTablCampaign;
            if (GetTable(SlpDataTableId.Campaigns, -1, out slpDBtableCampaign, out aDataTablCampaign) != SlpErrCode.OK)
            {
                return null;
            }

            StringBuilder objStr = new StringBuilder();

            ArrayList rowlist = new ArrayList();
            foreach (DataRow oRow in aDataTablCampaign.Rows)
            {
                rowlist.Add(oRow);
            }
            rowlist.Sort(new DbRowComparer(slpDBtableCampaign));
            foreach (DataRow oRow in rowlist)
            {
                objStr.Append("1");
                objStr.Append(DELIM);
                long lnRecNo = slpDBtableCampaign.GetNumericValue(oRow, (int)CAMP_FIELDS.CAMP_NO);
                objStr.Append(lnRecNo.ToString());
                objStr.Append(DELIM);
                // START_TIME supplies both the begin date column and the begin time column.
                // END_TIME below does the same for the two end columns.
                DateTime dtValue = slpDBtableCampaign.GetDateValue(oRow, (int)CAMP_FIELDS.START_TIME);
                // The yyyyMMdd format always gives eight digits, year then month then day, with
                // leading zeros.
                string strValue = dtValue.ToString("yyyyMMdd");
                objStr.Append(strValue.ToString());
                objStr.Append(DELIM);
                // The scale expects HHmmss, and seconds are always written as 00, e.g. 13:45
                // becomes "134500".
                strValue = dtValue.ToString("HHmm");
                objStr.Append(strValue.ToString() + "00");
                objStr.Append(DELIM);
                dtValue = slpDBtableCampaign.GetDateValue(oRow, (int)CAMP_FIELDS.END_TIME);
                strValue = dtValue.ToString("yyyyMMdd");
                objStr.Append(strValue.ToString());
                objStr.Append(DELIM);
                strValue = dtValue.ToString("HHmm");
                objStr.Append(strValue.ToString() + "00");
                objStr.Append(DELIM);

                SlpDbTable slpDBtablePLU_CAMPAIGN;
                DataTable aDataTablPLU_CAMPAIGN;
                // Reads only the items of this campaign. Its error code is not checked; a null
                // data table is handled below by writing a count of 0.
                GetTable(SlpDataTableId.CampaignPlus, lnRecNo, out slpDBtablePLU_CAMPAIGN, out aDataTablPLU_CAMPAIGN);
                ArrayList rowlistTemp = new ArrayList();

                ArrayList rowlistPr = null;

                // GetTable leaves this null when the item table object or its rows can't be read.
                // The campaign row is still written, with 0 in the RECORD COUNT column.
                if (aDataTablPLU_CAMPAIGN == null)
                {
                    objStr.Append("0");
                }
                else
                {
                    foreach (DataRow cdRow in aDataTablPLU_CAMPAIGN.Rows)
                    {
                        rowlistTemp.Add(cdRow);
                    }
                    // The count is of items that GetValidCampaigns accepts for the CL7200S model,
                    // not of all stored items. A null result is written as 0.
                    rowlistPr = ((CampaignTable)slpDBtableCampaign).GetValidCampaigns(SlpScaleModel.CL7200S, aDataTablPLU_CAMPAIGN, rowlistTemp);
                    if (rowlistPr == null)
                    {
                        objStr.Append("0");
                    }
                    else
                    {
                        objStr.Append(rowlistPr.Count.ToString());
                    }
                }
                
                // Neither count branch appends a delimiter itself. This single DELIM closes
                // whichever value was written.
                objStr.Append(DELIM);
                // lnRecNo now holds GROUPPRICE, column 8. The campaign number is no longer needed
                // once the item lookup is done.
                lnRecNo = slpDBtableCampaign.GetNumericValue(oRow, (int)CAMP_FIELDS.GROUPPRICE);
                objStr.Append(lnRecNo.ToString());
                objStr.Append(DELIM);
                lnRecNo = slpDBtableCampaign.GetNumericValue(oRow, (int)CAMP_FIELDS.PRICEKIND);
                objStr.Append(lnRecNo.ToString());
                objStr.Append(DELIM);
                // Seven weekday flags, Sunday first, fill columns 10 to 16 to match WEEKLY SUN to
                // WEEKLY SAT. SCHEDULETYPE follows in column 17.
                lnRecNo = slpDBtableCampaign.GetNumericValue(oRow, (int)CAMP_FIELDS.SUNDAY);
                objStr.Append(lnRecNo.ToString());
                objStr.Append(DELIM);
                lnRecNo = slpDBtableCampaign.GetNumericValue(oRow, (int)CAMP_FIELDS.MONDAY);
                objStr.Append(lnRecNo.ToString());
                objStr.Append(DELIM);
                lnRecNo = slpDBtableCampaign.GetNumericValue(oRow, (int)CAMP_FIELDS.TUESDAY);
                objStr.Append(lnRecNo.ToString());
                objStr.Append(DELIM);
                lnRecNo = slpDBtableCampaign.GetNumericValue(oRow, (int)CAMP_FIELDS.WEDNESDAY);
                objStr.Append(lnRecNo.ToString());
                objStr.Append(DELIM);
                lnRecNo = slpDBtableCampaign.GetNumericValue(oRow, (int)CAMP_FIELDS.THURSDAY);
                objStr.Append(lnRecNo.ToString());
                objStr.Append(DELIM);
                lnRecNo = slpDBtableCampaign.GetNumericValue(oRow, (int)CAMP_FIELDS.FRIDAY);
                objStr.Append(lnRecNo.ToString());
                objStr.Append(DELIM);
                lnRecNo = slpDBtableCampaign.GetNumericValue(oRow, (int)CAMP_FIELDS.SATURDAY);
                objStr.Append(lnRecNo.ToString());
                objStr.Append(DELIM);
                lnRecNo = slpDBtableCampaign.GetNumericValue(oRow, (int)CAMP_FIELDS.SCHEDULETYPE);
                objStr.Append(lnRecNo.ToString());
                objStr.Append(DELIM);

                // 86 empty fields pad the row out to the header width; changing the reserve
                // columns in CreateHeaderCampaignSchedule requires changing this count to match.
                for (int i = 0; i < 86; i++)    // 86 fields to cover entire csv file
                {
                    objStr.Append(DELIM);
                }
                    
                // Each DELIM above is followed by another field, so the row ends on the last empty
                // field before NEWLINE.
                objStr.Append(NEWLINE);
                Application.DoEvents(); // to support DDE message
            }

            return objStr.ToString();
        } 
/************************
        *   Class:          TextExportUni3Format
        *   Description:    Export Campaign Schedule Data
        *   Arguments:      
        *   Return:         Error code
        *   Notes:          Export Scroll Msg Data 
        *****************************************************************************/

        private String CreateDataCampaignItem()
        {
            // Writes one row per item of every campaign. Campaigns are taken in sorted order, and
            // within each one the items are sorted with a comparer built from the item table. A
            // campaign whose item table comes back null adds no rows. Returns null only when the
            // campaign table itself can't be read.
            SlpDbTable slpDBtableCampaign;
            DataTable aDataTablCampaign;
            if (GetTable(SlpDataTableId.Campaigns, -1, out slpDBtableCampaign, out aDataTablCampaign) != SlpErrCode.OK)
            {
                return null;
            }

            StringBuilder objStr = new StringBuilder();

            ArrayList rowlist = new ArrayList();
            foreach (DataRow oRow in aDataTablCampaign.Rows)
            {
                rowlist.Add(oRow);
            }
            rowlist.Sort(new DbRowComparer(slpDBtableCampaign));
            foreach (DataRow oRow in rowlist)
            {
                long lnRecNo = slpDBtableCampaign.GetNumericValue(oRow, (int)CAMP_FIELDS.CAMP_NO);
                SlpDbTable slpDBtablePLU_CAMPAIGN;
                DataTable aDataTablPLU_CAMPAIGN;
                // Here nRecNo is the campaign number, so GetDBtable reads only this campaign's
                // items.
                GetTable(SlpDataTableId.CampaignPlus, lnRecNo, out slpDBtablePLU_CAMPAIGN, out aDataTablPLU_CAMPAIGN);

                if (aDataTablPLU_CAMPAIGN != null)
                {
                    ArrayList rowlistPLU_CAMPAIGN = new ArrayList();
                    foreach (DataRow oRow1 in aDataTablPLU_CAMPAIGN.Rows)
                    {
                        rowlistPLU_CAMPAIGN.Add(oRow1);
                    }
                    rowlistPLU_CAMPAIGN.Sort(new DbRowComparer(slpDBtablePLU_CAMPAIGN));
                    foreach (DataRow PLUCRow in rowlistPLU_CAMPAIGN)
                    {
                        objStr.Append("1");
                        objStr.Append(DELIM);
                        // The campaign number from the outer row is repeated on every item row of
                        // that campaign.
                        objStr.Append(lnRecNo.ToString());
                        objStr.Append(DELIM);

                        long lnValue;
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.PLUNO);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);

                        // The raw SALEMODE value goes into the CAMPAIGN MODE column. The sale mode
                        // derived from it below only chooses how the price column is formatted.
                        int nCampaignIdx = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.SALEMODE);
                        objStr.Append(nCampaignIdx.ToString());                 //CAMPAIGN_INDEX
                        objStr.Append(DELIM);
                        // The sale mode is derived from the item's campaign index for the CL7200S
                        // model and decides how the price column is written.
                        int nSaleMode = ((CampaignTable)slpDBtableCampaign).RefreshSaleMode2(SlpScaleModel.CL7200S, nCampaignIdx);

                        // In this mode the stored price is a step number that is written
                        // multiplied by 10, e.g. 3 becomes "30". A 0 is written as "000" rather
                        // than "0".
                        if (((CampaignTable)slpDBtableCampaign).IsCampainFlag2(nSaleMode))  //CAMPAIGN_PRICE is Times
                        {
                            long lnButtonIndex = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.PRICE);
                            if (lnButtonIndex == 0)
                            {
                                objStr.Append("000");
                            }
                            else
                            {
                                objStr.Append(string.Format("{0}", lnButtonIndex * 10));
                            }    
                        }
                        else
                        {
                            int nValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.PRICE);
                            objStr.Append(nValue.ToString());
                        }
                        objStr.Append(DELIM);
                        // Each of the five condition blocks writes eight values in the same order:
                        // weight, piece count, free weight, free pieces, prompt tolerance weight,
                        // prompt tolerance pieces, tolerance weight and price. This matches the
                        // header's groups of eight.
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition1Weight);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition1PCSNo);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition1FreeWeight);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition1FreePCS);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition1PromptTolWeight);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition1PromptTolPCS);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition1ToleranceWeight);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition1Price);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);

                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition2Weight);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition2PCSNo);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition2FreeWeight);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition2FreePCS);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition2PromptTolWeight);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition2PromptTolPCS);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition2ToleranceWeight);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition2Price);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);


                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition3Weight);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition3PCSNo);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition3FreeWeight);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition3FreePCS);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition3PromptTolWeight);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition3PromptTolPCS);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition3ToleranceWeight);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition3Price);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);

                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition4Weight);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition4PCSNo);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition4FreeWeight);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition4FreePCS);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition4PromptTolWeight);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition4PromptTolPCS);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition4ToleranceWeight);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition4Price);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition5Weight);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition5PCSNo);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition5FreeWeight);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition5FreePCS);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition5PromptTolWeight);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition5PromptTolPCS);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition5ToleranceWeight);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.Condition5Price);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);

                        // After the fifth block come the message flag and the location. The text
                        // follows as the 48th and last value.
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.MsgIndication);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        lnValue = slpDBtablePLU_CAMPAIGN.GetNumericValue(PLUCRow, (int)CAMP_PLU_FIELDS.MsgLocation);
                        objStr.Append(lnValue.ToString());
                        objStr.Append(DELIM);
                        // The message text is written unquoted, so a comma inside it splits the
                        // field on the reading side.
                        string strValue = slpDBtablePLU_CAMPAIGN.GetStringValue(PLUCRow, (int)CAMP_PLU_FIELDS.MsgText);
                        objStr.Append(strValue);
                        objStr.Append(NEWLINE);
                        Application.DoEvents(); // to support DDE message
                    }
                }
            }

            return objStr.ToString();
        }     
      
/*****************************************************************************
    *   Class:          TextExportUni3Format
    *   Description:    Export Campaign Schedule Data
    *   Create Date:    2010/09/30
    *   Arguments:      
    *   Return:         Error code
    *   Notes:          Export Scroll Msg Data 
    *****************************************************************************/

        private String CreateDataNutrition()
        {
            string sJunk = string.Empty;
            SlpDbTable slpDBtableNutrition;
            DataTable aDataTablNutrition;
            // Returns null if the nutrition table can't be read. Otherwise each row starts with
            // the fixed 1 and the nutrition number, followed by 50 values from the country
            // builder, 52 fields in all like the header.
            if (GetTable(SlpDataTableId.NutritionUSA, -1, out slpDBtableNutrition, out aDataTablNutrition) != SlpErrCode.OK)
            {
                return null;
            }
            else
            {
                StringBuilder objStr = new StringBuilder();

                ArrayList rowlist = new ArrayList();
                foreach (DataRow oRow in aDataTablNutrition.Rows)
                {
                    rowlist.Add(oRow);
                }
                rowlist.Sort(new DbRowComparer(slpDBtableNutrition));

                foreach (DataRow oRow in rowlist)
                {
                    objStr.Append("1");
                    objStr.Append(DELIM);
                    int snutritionno = slpDBtableNutrition.GetNumericValue(oRow, (int)NUTRITIONUSA_FIELDS.NUTRITION_NO);
                    objStr.Append(snutritionno.ToString());
                    objStr.Append(DELIM);
                    // sJunk is not reset per row. If the country version is neither of the two
                    // handled here, each row gets the previous row's text, or an empty string on
                    // the first row. DoExport only calls this for those two versions.
                    if(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.CANADA_NO_LANGUAGE)
                    {
                        // The table object is passed by ref, but both country builders only read
                        // from it.
                        sJunk = CreateDataNutritionCanada(ref slpDBtableNutrition, oRow);
                    }
                    else if(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.USA_NO_LANGUAGE_2)
                    {
                        sJunk = CreateDataNutritionUSA(ref slpDBtableNutrition, oRow);
                    }
                    objStr.Append(sJunk);
                    objStr.Append(NEWLINE);
                    Application.DoEvents();
                }
                return objStr.ToString();
            }
        }   

/*****************************************************************************
        *   Class:          TextExportUni3Format
        *   Description:    Create the string for Canada
        *   Arguments:      
        *   Return:         Error code
        *   Notes:          Export Scroll Msg Data 
        *****************************************************************************/

        private string CreateDataNutritionCanada(ref SlpDbTable slpDBtableNutrition, DataRow Nurow)
        {
            // Canadian layout: 24 zero fields, then title, page setting, servings, serving size,
            // calories and calories from fat. Then come setting, amount and percent for six
            // nutrients, and finally sugar setting and sugar, 50 fields in all.
            StringBuilder objStr = new StringBuilder();
            string sValue;
            // Reserved fields come before the data in this layout, the reverse of the USA layout.
            for (int i = 0; i < 24; i++)
            {
                objStr.Append("0");    //student-t reserved field
                objStr.Append(DELIM);
            }
            // From here on every value is read with GetStringValue and appended unchanged and
            // unquoted, including the title.
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.TITLE); //nutritionname
            objStr.Append(sValue);
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.PAGE_SETTING);
            objStr.Append(sValue); //pageB_setting
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.SERVING_PER_CONTAINER);
            objStr.Append(sValue); //Servings Per Container
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.SERVING_SIZE);
            objStr.Append(sValue); //Serving Size
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.CALORIES);
            objStr.Append(sValue); //Calories
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.CALORIES_FROM_FAT);
            objStr.Append(sValue); //Calories from Fat
            objStr.Append(DELIM);

            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.TOTAL_FAT_SETTING);
            objStr.Append(sValue); //Totalfat_setting
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.TOTAL_FAT);
            objStr.Append(sValue);//Totalfat
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.TOTAL_FAT_PER);
            objStr.Append(sValue);//Totalfat_DV
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.SATURATED_FAT_SETTING);
            objStr.Append(sValue);//Saturated fat_setting
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.SATURATED_FAT);
            objStr.Append(sValue); //Saturated fat
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.SATURATED_FAT_PER);
            objStr.Append(sValue);//Saturated fat_DV
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.CHOLESTEROL_SETTING);
            objStr.Append(sValue);//Cholesterol_setting
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.CHOLESTEROL);
            objStr.Append(sValue);//Cholesterol
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.CHOLESTEROL_PER);
            objStr.Append(sValue);//Cholesterol_DV
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.SODIUM_SETTING);
            objStr.Append(sValue);//Sodium_setting
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.SODIUM);
            objStr.Append(sValue);
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.SODIUM_PER);
            objStr.Append(sValue);//Sodium_DV
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.TOTAL_CARBOHYDRATE_SETTING);
            objStr.Append(sValue);//Total Carb_setting
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.TOTAL_CARBOHYDRATE);
            objStr.Append(sValue);//Total Carb
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.TOTAL_CARBOHYDRATE_PER);
            objStr.Append(sValue);//Total Carb_DV
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.DIETARY_FIBER_SETTING);
            objStr.Append(sValue);//Dietary Fiber_setting
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.DIETARY_FIBER);
            objStr.Append(sValue);//Dietary Fiber
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.DIETARY_FIBER_PER);
            objStr.Append(sValue);//Dietary Fiber_DV
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.TOTAL_SUGAR_SETTING);
            objStr.Append(sValue);//Sugars_setting
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.TOTAL_SUGAR);
            // The last field gets no DELIM. CreateDataNutrition adds the NEWLINE after the
            // returned text.
            objStr.Append(sValue);
            return objStr.ToString();
        }
        /// <summary>
        /// USA row layout: servings, size, calories, nutrient triples and sugars first, then the
        /// quoted title and 25 empty quoted reserved fields.
        /// </summary>
        private string CreateDataNutritionUSA(ref SlpDbTable slpDBtableNutrition, DataRow Nurow)
        {
            string sValue;
            int nValue;
            StringBuilder objStr = new StringBuilder();
            // Only this first value is cleaned. The other text fields in this layout are appended
            // exactly as read.
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.SERVING_PER_CONTAINER);
            // Decimal points are removed, not rounded, e.g. "2.5" becomes "25" and "10" stays
            // "10". A blank value becomes "0".
            sValue = sValue.Replace("." , "");
            if (sValue.Trim() == "")
                sValue = "0";
            objStr.Append(sValue); //Servings Per Container
            objStr.Append(DELIM);
            // Serving size, calories, fiber and sugar setting are read as numbers here, where the
            // Canadian layout reads them as text.
            nValue = slpDBtableNutrition.GetNumericValue(Nurow, (int)NUTRITIONUSA_FIELDS.SERVING_SIZE);
            objStr.Append(nValue.ToString());
            objStr.Append(DELIM);
            nValue = slpDBtableNutrition.GetNumericValue(Nurow, (int)NUTRITIONUSA_FIELDS.CALORIES);
            objStr.Append(nValue.ToString());
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.CALORIES_FROM_FAT);
            objStr.Append(sValue); //Calories from Fat
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.TOTAL_FAT_SETTING);
            objStr.Append(sValue); //Totalfat_setting
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.TOTAL_FAT);
            objStr.Append(sValue);//Totalfat
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.TOTAL_FAT_PER);
            objStr.Append(sValue);//Totalfat_DV
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.SATURATED_FAT_SETTING);
            objStr.Append(sValue);//Saturated fat_setting
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.SATURATED_FAT);
            objStr.Append(sValue); //Saturated fat
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.SATURATED_FAT_PER);
            objStr.Append(sValue);//Saturated fat_DV
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.CHOLESTEROL_SETTING);
            objStr.Append(sValue);//Cholesterol_setting
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.CHOLESTEROL);
            objStr.Append(sValue);//Cholesterol
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.CHOLESTEROL_PER);
            objStr.Append(sValue);//Cholesterol_DV
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.SODIUM_SETTING);
            objStr.Append(sValue);//Sodium_setting
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.SODIUM);
            objStr.Append(sValue);
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.SODIUM_PER);
            objStr.Append(sValue);//Sodium_DV
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.TOTAL_CARBOHYDRATE_SETTING);
            objStr.Append(sValue);//Total Carb_setting
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.TOTAL_CARBOHYDRATE);
            objStr.Append(sValue);//Total Carb
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.TOTAL_CARBOHYDRATE_PER);
            objStr.Append(sValue);//Total Carb_DV
            objStr.Append(DELIM);
            nValue = slpDBtableNutrition.GetNumericValue(Nurow, (int)NUTRITIONUSA_FIELDS.DIETARY_FIBER_SETTING);
            objStr.Append(nValue.ToString());//Dietary Fiber_setting
            objStr.Append(DELIM);
            nValue = slpDBtableNutrition.GetNumericValue(Nurow, (int)NUTRITIONUSA_FIELDS.DIETARY_FIBER);
            objStr.Append(nValue.ToString());//Dietary Fiber
            objStr.Append(DELIM);
            nValue = slpDBtableNutrition.GetNumericValue(Nurow, (int)NUTRITIONUSA_FIELDS.DIETARY_FIBER_PER);
            objStr.Append(nValue.ToString());//Dietary Fiber_DV
            objStr.Append(DELIM);
            nValue = slpDBtableNutrition.GetNumericValue(Nurow, (int)NUTRITIONUSA_FIELDS.TOTAL_SUGAR_SETTING);
            objStr.Append(nValue.ToString());//Sugars_setting
            objStr.Append(DELIM);
            sValue = slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.TOTAL_SUGAR);
            objStr.Append(sValue);
            objStr.Append(DELIM);

            // The title is quoted in this layout and comes after the nutrient values. The Canadian
            // layout writes it unquoted right after its reserved fields.
            sValue = "\"" + slpDBtableNutrition.GetStringValue(Nurow, (int)NUTRITIONUSA_FIELDS.TITLE) + "\""; //nutritionname
            objStr.Append(sValue);
            objStr.Append(DELIM);
            // 24 empty quoted fields with commas plus one without, 25 in total, so the row ends
            // without a trailing delimiter.
            for (int i = 0; i < 24 ; i++)
            {
                objStr.Append("\"\",");    //student-t reserved field
            }
            objStr.Append("\"\"");
            return objStr.ToString();
        }

/*****************************************************************************
        *   Class:          TextExportUni3Format
        *   Description:    Export the preset keys of uni3 P0074
        *   Arguments:      none
        *   Return:         none
        *   Notes:   
        *****************************************************************************/
        private string CreateDataUNI3Preset()
        {
            // Returns null if the preset table can't be read. Otherwise it scans every preset
            // record and exports the keys of each record whose keyboard number and type equal
            // those in m_MyScaleSts. If no record matches, a block of blank keys is written
            // instead.
            SlpDbTable slpDBtable;
            DataTable aDataTable;
            if (GetTable(SlpDataTableId.Uni3Presets, -1, out slpDBtable, out aDataTable) != SlpErrCode.OK)
            {
                return null;
            }

            StringBuilder objStr = new StringBuilder();
            // Set as soon as any record matches. It decides whether the blank block at the end is
            // written.
            bool bsearch = false;
            foreach (DataRow oRow in aDataTable.Rows)
            {
                int nKeyboardId = slpDBtable.GetNumericValue(oRow, (int)UNI3_PRESETS_FIELDS.KEYBOARD_NO);
                int nKeyboardType = slpDBtable.GetNumericValue(oRow, (int)UNI3_PRESETS_FIELDS.KEYBOARD_TYPE);
                if ((m_MyScaleSts.m_nKeyboardId == nKeyboardId)&&
                (m_MyScaleSts.nKeyboardType == nKeyboardType))
                {
                    bsearch = true;
                    SlpDbTable slpDBtable2;
                    DataTable aDataTable2;
                    // Reads the key items of the matching keyboard. The rows are used in the order
                    // returned, unsorted.
                    GetTable(SlpDataTableId.Uni3PresetKeys, nKeyboardId, out slpDBtable2, out aDataTable2);
                    // Position counter for this keyboard's rows. It restarts at 1 for each
                    // matching record and advances only when a row is written, so skipped keys
                    // leave no gaps.
                    int nPos = 1;
                    foreach (DataRow oRow1 in aDataTable2.Rows)
                    {
                        //export 'Special PLU', preset no, id and call id of same preset no
                        int nTmpPreSetNo = Convert.ToInt32(oRow1.ItemArray[3]); 
                        // The keyboard type passed here comes from the scale status, not from the
                        // record. The two are equal at this point because of the match above.
                        if (Uni3PresetsTable.IsPresetKey((Uni3PresetKbdType)m_MyScaleSts.nKeyboardType, nTmpPreSetNo))
                        {

                            objStr.Append("1");
                            objStr.Append(DELIM);
                            objStr.Append(nPos.ToString());
                            objStr.Append(DELIM);
                            // nKeyboardType and nKeyboardId are reused to hold the key's function
                            // code and call number; the keyboard values are not needed after the
                            // match.
                            nKeyboardType = Convert.ToInt32(oRow1.ItemArray[5]);
                            nKeyboardId = Convert.ToInt32(oRow1.ItemArray[6]);
                            objStr.Append(nKeyboardType.ToString());
                            objStr.Append(DELIM);
                            objStr.Append(nKeyboardId.ToString());
                            objStr.Append(NEWLINE);
                            Application.DoEvents();
                            nPos++;
                        }
                        else
                        {
                            //legacy BCL series export P1001-76
                            if ((nPos >= 85) && (nPos <= 94) && ((int)m_MyScaleSts.nKeyboardType==1))
                            {
                                // For example, on a type 1 keyboard with nPos at 90, a key that is
                                // not a preset key still produces a zero row at position 90, and
                                // nPos becomes 91. At nPos 95 the same key is skipped, with no row
                                // written and nPos unchanged.
                                nKeyboardType = 0;
                                nKeyboardId = 0;
                                objStr.Append("1");
                                objStr.Append(DELIM);
                                objStr.Append(nPos.ToString());
                                objStr.Append(DELIM);
                                objStr.Append(nKeyboardType.ToString());
                                objStr.Append(DELIM);
                                objStr.Append(nKeyboardId.ToString());
                                objStr.Append(DELIM);
                                objStr.Append(NEWLINE);
                                nPos++;
                            }
                        }
                    }
                }
            }
            // No keyboard record matched, so a full set of empty keys is written to clear the
            // scale's presets; for example, a type 1 keyboard gets rows 1 to 178.
            if (!bsearch)
            {

                int nMaxCount = m_nUni3PresetHangMaxCount;
                if ((int)m_MyScaleSts.nKeyboardType == 1)
                {
                    nMaxCount = m_nUni3PresetBenchMaxCount;
                }
                // Positions run from 1 to nMaxCount inclusive. Each row holds the fixed 1, the
                // position and two zeros.
                for (int i = 1; i <= nMaxCount; i++)
                {
                    objStr.Append("1");
                    objStr.Append(DELIM);
                    objStr.Append(i.ToString());
                    objStr.Append(DELIM);
                    objStr.Append("0");
                    objStr.Append(DELIM);
                    objStr.Append("0");
                    objStr.Append(NEWLINE);
                    Application.DoEvents(); // to support DDE message
                }
            }
            return objStr.ToString();
        }
 
/*****************************************************************************
        *   Class:          TextExportUni3Format
        *   Description:    Get table from ScaleDB using SlpClient object
        *   Arguments:      tableId: PLU Table Name
        *                   nRecNo: Rec No for that table
        *                   slpDBtable: output to contain a valid SlpDbTable object
        *                   aDataTable: output to contain a valid DataTable object
        *   Return:         SlpErrCode: SlpErrCode.OK if successful
        *   Notes:          This API will create and send to SlpClient access object
        *****************************************************************************/
        private SlpErrCode GetTable(SlpDataTableId ntableId, long nRecNo, out SlpDbTable slpDBtable, out DataTable aDataTable)
        {
            // Both outputs start as null, so aDataTable stays null on every path that fails before
            // rows are read.
            SlpErrCode err = SlpErrCode.OK;
            slpDBtable = null;
            aDataTable = null;
            // The client is asked for the table object on every call. This class caches no table
            // between exports.
            slpDBtable = m_SlpClient.GetTable(ntableId);
            if (slpDBtable == null)
            {
                err = SlpErrCode.InternalSoftError;			//ScaleDB Exception
                return err;
            }
            // From here the error code reflects reading rows, while slpDBtable keeps the object
            // returned above even if that read fails.
            err = this.GetDBtable(nRecNo, ref slpDBtable, out aDataTable);
            return err;
        }

/*****************************************************************************
        *   Class:          TextExportUni3Format
        *   Description:    Get records of a table
        *   nRecNo:         if it's -1, get all records,
        *                   otherwise, just get the plecified record 
        *   slpDBtable:     slpDBtable for correspondant table
        *   aDataTable:     returned datatable
        *   err:            SLPERR_OK if successful
        *******************************************************************************/

        public SlpErrCode GetDBtable(long nRecNo, ref SlpDbTable slpDBtable, out DataTable aDataTable)
        {
            // Public, so outside callers and CreateDataPlu can reload rows into an existing table
            // object. The meaning of nRecNo depends on the table, as this class passes it: an item
            // number for the price zone table, a campaign number for campaign items and a keyboard
            // number for preset keys.
            SlpErrCode err = SlpErrCode.OK;
            aDataTable = null;
            // A null table returns InternalSoftError with aDataTable left null.
            if (slpDBtable == null)
            {
                err = SlpErrCode.InternalSoftError;			//ScaleDB Exception
                return err;
            }
            if (nRecNo == -1)
            {
                // -1 is the only value that requests all records. Any other number, including 0
                // and other negatives, goes to the per-record Get.
                err = slpDBtable.Get(out aDataTable);
            }
            else
            {
                err = slpDBtable.Get(nRecNo, out aDataTable);
            }
            return err;
        }       

     
/*****************************************************************************
        *   Class:          TextExportUni3Format
        *   Description:    Get PRICEZONE rows on PLU rows
        *   Arguments:      tablePriceZone: the PRICEZONE table object
        *                   aDataTablPriceZone: A data set of PRICEZONE table
        *                   nPriceZone: specified Price Zone to look for
        *                   nRecNo: Record No of the PLU
        *   Return:         rows of the PriceZone table, null if not found
        *  
        *******************************************************************************/
       
        public ArrayList GetZoneRows(SlpDbTable tablePriceZone, DataTable aDataTablPriceZone, int nPriceZone, long nRecNo)
        {
            // Returns null when nPriceZone is 0 or negative, and an empty list when the zone is
            // positive but no row carries it. CreateDataPlu passes either result straight to
            // GetNumericZoneValue.
            ArrayList rowlist = null;

            if (nPriceZone > 0) // Do nothing if nPriceZone is 0
            {
                rowlist = new ArrayList();
                foreach (DataRow oRow in aDataTablPriceZone.Rows)
                {
                    // Only the zone is compared; rows are not filtered by item number here.
                    if (tablePriceZone.GetNumericValue(oRow, (int)PRICEZONE_FIELDS.ZONE) == nPriceZone)
                    {
                        PriceZoneValue rowData = new PriceZoneValue();
                        // Item number and zone are copied from the arguments, not read from the
                        // row; the caller must have loaded this item's rows only, as CreateDataPlu
                        // does with GetDBtable.
                        rowData.nPluNo = nRecNo;
                        rowData.nZone = nPriceZone;
                        // Each matching row becomes its own PriceZoneValue, so repeated field ids
                        // for the zone all end up in the list. For example, with zone 2 and rows
                        // (zone 2, field 7), (zone 3, field 9) and (zone 2, field 7), the list
                        // gets two entries, both for field 7.
                        rowData.nFieldId = tablePriceZone.GetNumericValue(oRow, (int)PRICEZONE_FIELDS.FIELD_ID);
                        rowData.nValue = tablePriceZone.GetNumericValue(oRow, (int)PRICEZONE_FIELDS.VALUE);
                        rowlist.Add(rowData);
                    }
                }
            }
            return rowlist;
        }
       
    }
}
