namespace GrapeCity.ActiveReports.Design.Resources
{
    /// <summary>
    /// The FormattedText smart panel's strings and images, read by its pages (written for the build: declared in no file
    /// of the tree; members from the names the pages read; the _16/_32 members are icons).
    /// </summary>
    internal class FormattedTextSmartPanel
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager => resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Design.Resources.FormattedTextSmartPanel", typeof(FormattedTextSmartPanel).Assembly));

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static System.Drawing.Bitmap DataOutput_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("DataOutput_16", Culture);
        internal static string EncodeMailMergeFields => ResourceManager.GetString("EncodeMailMergeFields", Culture);
        internal static string FormattedTextSmartPanelAppearancePageTitle => ResourceManager.GetString("FormattedTextSmartPanelAppearancePageTitle", Culture);
        internal static string FormattedTextSmartPanelAppearanceTitle => ResourceManager.GetString("FormattedTextSmartPanelAppearanceTitle", Culture);
        internal static string FormattedTextSmartPanelDataOutputPageTitle => ResourceManager.GetString("FormattedTextSmartPanelDataOutputPageTitle", Culture);
        internal static string FormattedTextSmartPanelDataOutputTitle => ResourceManager.GetString("FormattedTextSmartPanelDataOutputTitle", Culture);
        internal static string FormattedTextSmartPanelGeneralPageTitle => ResourceManager.GetString("FormattedTextSmartPanelGeneralPageTitle", Culture);
        internal static string FormattedTextSmartPanelGeneralTitle => ResourceManager.GetString("FormattedTextSmartPanelGeneralTitle", Culture);
        internal static string FormattedTextSmartPanelMailMergePageTitle => ResourceManager.GetString("FormattedTextSmartPanelMailMergePageTitle", Culture);
        internal static string FormattedTextSmartPanelMailMergeTitle => ResourceManager.GetString("FormattedTextSmartPanelMailMergeTitle", Culture);
        internal static string FormattedTextSmartPanelNavigationPageTitle => ResourceManager.GetString("FormattedTextSmartPanelNavigationPageTitle", Culture);
        internal static string FormattedTextSmartPanelNavigationTitle => ResourceManager.GetString("FormattedTextSmartPanelNavigationTitle", Culture);
        internal static string FormattedTextSmartPanelVisibilityPageTitle => ResourceManager.GetString("FormattedTextSmartPanelVisibilityPageTitle", Culture);
        internal static string FormattedTextSmartPanelVisibilityTitle => ResourceManager.GetString("FormattedTextSmartPanelVisibilityTitle", Culture);
        internal static System.Drawing.Bitmap General_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("General_16", Culture);
        internal static string MailMergeField => ResourceManager.GetString("MailMergeField", Culture);
        internal static string MailMergeFieldSmartPanelTitle => ResourceManager.GetString("MailMergeFieldSmartPanelTitle", Culture);
        internal static System.Drawing.Bitmap Navigation_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Navigation_16", Culture);
        internal static System.Drawing.Bitmap Visibility_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Visibility_16", Culture);
    }
}
