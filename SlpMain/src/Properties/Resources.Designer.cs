// Written for the build: the strongly typed resource class of SlpMain (Properties/Resources.resx),
// with the images MainForm takes from it.
namespace SlpMain.Properties {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SlpMain.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static System.Drawing.Bitmap ACBCXT_Preset {
            get {
                object obj = ResourceManager.GetObject("ACBCXT_Preset", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap AllergenSetting {
            get {
                object obj = ResourceManager.GetObject("AllergenSetting", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap BatchDaily {
            get {
                object obj = ResourceManager.GetObject("BatchDaily", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap BatchTotal {
            get {
                object obj = ResourceManager.GetObject("BatchTotal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap BatchWeekly {
            get {
                object obj = ResourceManager.GetObject("BatchWeekly", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Batch_mode {
            get {
                object obj = ResourceManager.GetObject("Batch_mode", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Category_Presets {
            get {
                object obj = ResourceManager.GetObject("Category_Presets", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Currency {
            get {
                object obj = ResourceManager.GetObject("Currency", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Customer_master {
            get {
                object obj = ResourceManager.GetObject("Customer_master", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Delete_Totals_from_DB {
            get {
                object obj = ResourceManager.GetObject("Delete_Totals_from_DB", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap DepositReturnedTotal {
            get {
                object obj = ResourceManager.GetObject("DepositReturnedTotal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Dept___Group_Totals {
            get {
                object obj = ResourceManager.GetObject("Dept___Group_Totals", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Discounted_PLU_Totals {
            get {
                object obj = ResourceManager.GetObject("Discounted_PLU_Totals", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Drawer_Total {
            get {
                object obj = ResourceManager.GetObject("Drawer_Total", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Export_to_Text_File {
            get {
                object obj = ResourceManager.GetObject("Export_to_Text_File", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Free {
            get {
                object obj = ResourceManager.GetObject("Free", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Hourly_Totals {
            get {
                object obj = ResourceManager.GetObject("Hourly_Totals", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IZ_01 {
            get {
                object obj = ResourceManager.GetObject("IZ_01", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IZ_02 {
            get {
                object obj = ResourceManager.GetObject("IZ_02", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IZ_03 {
            get {
                object obj = ResourceManager.GetObject("IZ_03", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IZ_04 {
            get {
                object obj = ResourceManager.GetObject("IZ_04", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IZ_05 {
            get {
                object obj = ResourceManager.GetObject("IZ_05", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IZ_06 {
            get {
                object obj = ResourceManager.GetObject("IZ_06", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IZ_07 {
            get {
                object obj = ResourceManager.GetObject("IZ_07", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IZ_08 {
            get {
                object obj = ResourceManager.GetObject("IZ_08", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IZ_09 {
            get {
                object obj = ResourceManager.GetObject("IZ_09", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IZ_10 {
            get {
                object obj = ResourceManager.GetObject("IZ_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IZ_10s {
            get {
                object obj = ResourceManager.GetObject("IZ_10s", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IZ_11 {
            get {
                object obj = ResourceManager.GetObject("IZ_11", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IZ_11s {
            get {
                object obj = ResourceManager.GetObject("IZ_11s", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IZ_12 {
            get {
                object obj = ResourceManager.GetObject("IZ_12", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IZ_13 {
            get {
                object obj = ResourceManager.GetObject("IZ_13", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IZ_13b {
            get {
                object obj = ResourceManager.GetObject("IZ_13b", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IZ_14 {
            get {
                object obj = ResourceManager.GetObject("IZ_14", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IZ_15a {
            get {
                object obj = ResourceManager.GetObject("IZ_15a", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IZ_15b {
            get {
                object obj = ResourceManager.GetObject("IZ_15b", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IZ_15c {
            get {
                object obj = ResourceManager.GetObject("IZ_15c", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IZ_15d {
            get {
                object obj = ResourceManager.GetObject("IZ_15d", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Import_from_Text_File {
            get {
                object obj = ResourceManager.GetObject("Import_from_Text_File", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Information {
            get {
                object obj = ResourceManager.GetObject("Information", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Label_Batch_Printing {
            get {
                object obj = ResourceManager.GetObject("Label_Batch_Printing", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Memo_Preset {
            get {
                object obj = ResourceManager.GetObject("Memo_Preset", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Message_List {
            get {
                object obj = ResourceManager.GetObject("Message_List", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Mince_Traceability_Data {
            get {
                object obj = ResourceManager.GetObject("Mince_Traceability_Data", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap NET4_Image {
            get {
                object obj = ResourceManager.GetObject("NET4_Image", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap NET4_Preset {
            get {
                object obj = ResourceManager.GetObject("NET4_Preset", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Open {
            get {
                object obj = ResourceManager.GetObject("Open", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Operator_Totals {
            get {
                object obj = ResourceManager.GetObject("Operator_Totals", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Operator_Void_Total {
            get {
                object obj = ResourceManager.GetObject("Operator_Void_Total", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Origin {
            get {
                object obj = ResourceManager.GetObject("Origin", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap PLU_List {
            get {
                object obj = ResourceManager.GetObject("PLU_List", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap PLU_Production {
            get {
                object obj = ResourceManager.GetObject("PLU_Production", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap PLU_Profit_List {
            get {
                object obj = ResourceManager.GetObject("PLU_Profit_List", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap PLU_Void_Total {
            get {
                object obj = ResourceManager.GetObject("PLU_Void_Total", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap PLU_by_Price_Zone {
            get {
                object obj = ResourceManager.GetObject("PLU_by_Price_Zone", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Paid_In_Out01 {
            get {
                object obj = ResourceManager.GetObject("Paid_In_Out01", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Price_Bach_Change {
            get {
                object obj = ResourceManager.GetObject("Price_Bach_Change", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Price_Change {
            get {
                object obj = ResourceManager.GetObject("Price_Change", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap PricerEANCodeList {
            get {
                object obj = ResourceManager.GetObject("PricerEANCodeList", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap ReceiptSettings {
            get {
                object obj = ResourceManager.GetObject("ReceiptSettings", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Receive_Totals_from_Scale {
            get {
                object obj = ResourceManager.GetObject("Receive_Totals_from_Scale", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Receive_Transaction_Data {
            get {
                object obj = ResourceManager.GetObject("Receive_Transaction_Data", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap ReturnedPLUTotal {
            get {
                object obj = ResourceManager.GetObject("ReturnedPLUTotal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SR_Image {
            get {
                object obj = ResourceManager.GetObject("SR_Image", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SR_Preset {
            get {
                object obj = ResourceManager.GetObject("SR_Preset", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SR___UNI_7_Preset_Image {
            get {
                object obj = ResourceManager.GetObject("SR___UNI_7_Preset_Image", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Scale_Network_Status2 {
            get {
                object obj = ResourceManager.GetObject("Scale_Network_Status2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Scale_Totals {
            get {
                object obj = ResourceManager.GetObject("Scale_Totals", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Schedular {
            get {
                object obj = ResourceManager.GetObject("Schedular", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Send___Receive {
            get {
                object obj = ResourceManager.GetObject("Send___Receive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Server_Settings4 {
            get {
                object obj = ResourceManager.GetObject("Server_Settings4", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Setup_Utility {
            get {
                object obj = ResourceManager.GetObject("Setup_Utility", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap StampPrice {
            get {
                object obj = ResourceManager.GetObject("StampPrice", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap StampPriceTotal {
            get {
                object obj = ResourceManager.GetObject("StampPriceTotal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Strage_Instructions {
            get {
                object obj = ResourceManager.GetObject("Strage_Instructions", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Strage_Temperature {
            get {
                object obj = ResourceManager.GetObject("Strage_Temperature", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Tax {
            get {
                object obj = ResourceManager.GetObject("Tax", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Traceability_Total {
            get {
                object obj = ResourceManager.GetObject("Traceability_Total", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Trays {
            get {
                object obj = ResourceManager.GetObject("Trays", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap UNI_3_Preset {
            get {
                object obj = ResourceManager.GetObject("UNI_3_Preset", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap UNI_7_Image {
            get {
                object obj = ResourceManager.GetObject("UNI_7_Image", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap UNI_7_Preset {
            get {
                object obj = ResourceManager.GetObject("UNI_7_Preset", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap UpdateAllPLUStoPricer_Server {
            get {
                object obj = ResourceManager.GetObject("UpdateAllPLUStoPricer_Server", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap VATTotal {
            get {
                object obj = ResourceManager.GetObject("VATTotal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap VirtualReceipt {
            get {
                object obj = ResourceManager.GetObject("VirtualReceipt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Weekly_Totals {
            get {
                object obj = ResourceManager.GetObject("Weekly_Totals", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap _114 {
            get {
                object obj = ResourceManager.GetObject("_114", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap _icon7040 {
            get {
                object obj = ResourceManager.GetObject("_icon7040", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap help {
            get {
                object obj = ResourceManager.GetObject("help", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon0002 {
            get {
                object obj = ResourceManager.GetObject("icon0002", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon1030 {
            get {
                object obj = ResourceManager.GetObject("icon1030", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon2010 {
            get {
                object obj = ResourceManager.GetObject("icon2010", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon2050 {
            get {
                object obj = ResourceManager.GetObject("icon2050", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon3010 {
            get {
                object obj = ResourceManager.GetObject("icon3010", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon3020 {
            get {
                object obj = ResourceManager.GetObject("icon3020", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon3030 {
            get {
                object obj = ResourceManager.GetObject("icon3030", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon3040 {
            get {
                object obj = ResourceManager.GetObject("icon3040", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon3050 {
            get {
                object obj = ResourceManager.GetObject("icon3050", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon3060 {
            get {
                object obj = ResourceManager.GetObject("icon3060", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon3080 {
            get {
                object obj = ResourceManager.GetObject("icon3080", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon3110 {
            get {
                object obj = ResourceManager.GetObject("icon3110", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon3120 {
            get {
                object obj = ResourceManager.GetObject("icon3120", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon3130 {
            get {
                object obj = ResourceManager.GetObject("icon3130", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon3140 {
            get {
                object obj = ResourceManager.GetObject("icon3140", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon3150 {
            get {
                object obj = ResourceManager.GetObject("icon3150", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon3170 {
            get {
                object obj = ResourceManager.GetObject("icon3170", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon3180 {
            get {
                object obj = ResourceManager.GetObject("icon3180", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon3190 {
            get {
                object obj = ResourceManager.GetObject("icon3190", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon3200 {
            get {
                object obj = ResourceManager.GetObject("icon3200", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon32100 {
            get {
                object obj = ResourceManager.GetObject("icon32100", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon33500 {
            get {
                object obj = ResourceManager.GetObject("icon33500", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon4020 {
            get {
                object obj = ResourceManager.GetObject("icon4020", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon4030 {
            get {
                object obj = ResourceManager.GetObject("icon4030", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon4050 {
            get {
                object obj = ResourceManager.GetObject("icon4050", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon4060 {
            get {
                object obj = ResourceManager.GetObject("icon4060", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon4180 {
            get {
                object obj = ResourceManager.GetObject("icon4180", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon4190 {
            get {
                object obj = ResourceManager.GetObject("icon4190", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon5010 {
            get {
                object obj = ResourceManager.GetObject("icon5010", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon7660 {
            get {
                object obj = ResourceManager.GetObject("icon7660", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon7661 {
            get {
                object obj = ResourceManager.GetObject("icon7661", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon8840 {
            get {
                object obj = ResourceManager.GetObject("icon8840", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon9010 {
            get {
                object obj = ResourceManager.GetObject("icon9010", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon9020 {
            get {
                object obj = ResourceManager.GetObject("icon9020", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon9030 {
            get {
                object obj = ResourceManager.GetObject("icon9030", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon9040 {
            get {
                object obj = ResourceManager.GetObject("icon9040", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
