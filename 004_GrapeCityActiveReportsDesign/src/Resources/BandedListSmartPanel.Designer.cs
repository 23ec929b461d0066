// Written for the build: the generated resource class that the page designer's files read (declared in no file of
// the tree; its .resx is not in the tree either), with only the members they read.
namespace GrapeCity.ActiveReports.Design.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class BandedListSmartPanel {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal BandedListSmartPanel() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Design.Resources.BandedListSmartPanel", typeof(BandedListSmartPanel).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string BandSmartPanelActionPageTitle {
            get {
                return ResourceManager.GetString("BandSmartPanelActionPageTitle", resourceCulture);
            }
        }
        
        internal static string BandSmartPanelActionTitle {
            get {
                return ResourceManager.GetString("BandSmartPanelActionTitle", resourceCulture);
            }
        }
        
        internal static string BandedListSmartPanelDataOutputPageTitle {
            get {
                return ResourceManager.GetString("BandedListSmartPanelDataOutputPageTitle", resourceCulture);
            }
        }
        
        internal static string BandedListSmartPanelDataOutputTitle {
            get {
                return ResourceManager.GetString("BandedListSmartPanelDataOutputTitle", resourceCulture);
            }
        }
        
        internal static string BandedListSmartPanelFiltersPageTitle {
            get {
                return ResourceManager.GetString("BandedListSmartPanelFiltersPageTitle", resourceCulture);
            }
        }
        
        internal static string BandedListSmartPanelFiltersTitle {
            get {
                return ResourceManager.GetString("BandedListSmartPanelFiltersTitle", resourceCulture);
            }
        }
        
        internal static string BandedListSmartPanelGeneralPageTitle {
            get {
                return ResourceManager.GetString("BandedListSmartPanelGeneralPageTitle", resourceCulture);
            }
        }
        
        internal static string BandedListSmartPanelGeneralTitle {
            get {
                return ResourceManager.GetString("BandedListSmartPanelGeneralTitle", resourceCulture);
            }
        }
        
        internal static string BandedListSmartPanelGroupsDataOutputPageTitle {
            get {
                return ResourceManager.GetString("BandedListSmartPanelGroupsDataOutputPageTitle", resourceCulture);
            }
        }
        
        internal static string BandedListSmartPanelGroupsFiltersPageTitle {
            get {
                return ResourceManager.GetString("BandedListSmartPanelGroupsFiltersPageTitle", resourceCulture);
            }
        }
        
        internal static string BandedListSmartPanelGroupsGeneralPageTitle {
            get {
                return ResourceManager.GetString("BandedListSmartPanelGroupsGeneralPageTitle", resourceCulture);
            }
        }
        
        internal static string BandedListSmartPanelGroupsLayoutPageTitle {
            get {
                return ResourceManager.GetString("BandedListSmartPanelGroupsLayoutPageTitle", resourceCulture);
            }
        }
        
        internal static string BandedListSmartPanelGroupsPageTitle {
            get {
                return ResourceManager.GetString("BandedListSmartPanelGroupsPageTitle", resourceCulture);
            }
        }
        
        internal static string BandedListSmartPanelGroupsSortingPageTitle {
            get {
                return ResourceManager.GetString("BandedListSmartPanelGroupsSortingPageTitle", resourceCulture);
            }
        }
        
        internal static string BandedListSmartPanelGroupsTitle {
            get {
                return ResourceManager.GetString("BandedListSmartPanelGroupsTitle", resourceCulture);
            }
        }
        
        internal static string BandedListSmartPanelGroupsVisibilityPageTitle {
            get {
                return ResourceManager.GetString("BandedListSmartPanelGroupsVisibilityPageTitle", resourceCulture);
            }
        }
        
        internal static string BandedListSmartPanelNavigationPageTitle {
            get {
                return ResourceManager.GetString("BandedListSmartPanelNavigationPageTitle", resourceCulture);
            }
        }
        
        internal static string BandedListSmartPanelNavigationTitle {
            get {
                return ResourceManager.GetString("BandedListSmartPanelNavigationTitle", resourceCulture);
            }
        }
        
        internal static string BandedListSmartPanelVisibilityPageTitle {
            get {
                return ResourceManager.GetString("BandedListSmartPanelVisibilityPageTitle", resourceCulture);
            }
        }
        
        internal static string BandedListSmartPanelVisibilityTitle {
            get {
                return ResourceManager.GetString("BandedListSmartPanelVisibilityTitle", resourceCulture);
            }
        }
        
        internal static string ConsumeWhiteSpace {
            get {
                return ResourceManager.GetString("ConsumeWhiteSpace", resourceCulture);
            }
        }
        
        internal static string FitBandedListOnSinglePage {
            get {
                return ResourceManager.GetString("FitBandedListOnSinglePage", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap General_16 {
            get {
                object obj = ResourceManager.GetObject("General_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Groups_16 {
            get {
                object obj = ResourceManager.GetObject("Groups_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Groups_Visibility_16 {
            get {
                object obj = ResourceManager.GetObject("Groups_Visibility_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string IncludeGroupFooterBand {
            get {
                return ResourceManager.GetString("IncludeGroupFooterBand", resourceCulture);
            }
        }
        
        internal static string IncludeGroupHeaderBand {
            get {
                return ResourceManager.GetString("IncludeGroupHeaderBand", resourceCulture);
            }
        }
        
        internal static string InsertPageBreakAfterBandedList {
            get {
                return ResourceManager.GetString("InsertPageBreakAfterBandedList", resourceCulture);
            }
        }
        
        internal static string InsertPageBreakBeforeBandedList {
            get {
                return ResourceManager.GetString("InsertPageBreakBeforeBandedList", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Navigation_16 {
            get {
                object obj = ResourceManager.GetObject("Navigation_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string NewPageTitle {
            get {
                return ResourceManager.GetString("NewPageTitle", resourceCulture);
            }
        }
        
        internal static string PageBreakLocationTitle {
            get {
                return ResourceManager.GetString("PageBreakLocationTitle", resourceCulture);
            }
        }
        
        internal static string PreventOrphanedFooter {
            get {
                return ResourceManager.GetString("PreventOrphanedFooter", resourceCulture);
            }
        }
        
        internal static string PreventOrphanedHeader {
            get {
                return ResourceManager.GetString("PreventOrphanedHeader", resourceCulture);
            }
        }
        
        internal static string PrintAtBottomFooter {
            get {
                return ResourceManager.GetString("PrintAtBottomFooter", resourceCulture);
            }
        }
        
        internal static string RepeatFooterBand {
            get {
                return ResourceManager.GetString("RepeatFooterBand", resourceCulture);
            }
        }
        
        internal static string RepeatGroupFooterBand {
            get {
                return ResourceManager.GetString("RepeatGroupFooterBand", resourceCulture);
            }
        }
        
        internal static string RepeatGroupHeaderBand {
            get {
                return ResourceManager.GetString("RepeatGroupHeaderBand", resourceCulture);
            }
        }
        
        internal static string RepeatHeaderBand {
            get {
                return ResourceManager.GetString("RepeatHeaderBand", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Visibility_16 {
            get {
                object obj = ResourceManager.GetObject("Visibility_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
    }
}
