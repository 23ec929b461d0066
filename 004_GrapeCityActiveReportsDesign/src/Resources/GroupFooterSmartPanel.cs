namespace GrapeCity.ActiveReports.Design.Resources
{
    /// <summary>
    /// The GroupFooter smart panel's strings and images, read by its pages (written for the build: declared in no file
    /// of the tree; members from the names the pages read; the _16/_32 members are icons).
    /// </summary>
    internal class GroupFooterSmartPanel
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager => resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Design.Resources.GroupFooterSmartPanel", typeof(GroupFooterSmartPanel).Assembly));

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static System.Drawing.Bitmap Appearance_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Appearance_16", Culture);
        internal static System.Drawing.Bitmap General_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("General_16", Culture);
        internal static string GroupFooterAppearancePageTitle => ResourceManager.GetString("GroupFooterAppearancePageTitle", Culture);
        internal static string GroupFooterAppearanceTitle => ResourceManager.GetString("GroupFooterAppearanceTitle", Culture);
        internal static string GroupFooterGeneralPageTitle => ResourceManager.GetString("GroupFooterGeneralPageTitle", Culture);
        internal static string GroupFooterGeneralTitle => ResourceManager.GetString("GroupFooterGeneralTitle", Culture);
        internal static string GroupFooterLayoutPageTitle => ResourceManager.GetString("GroupFooterLayoutPageTitle", Culture);
        internal static string GroupFooterLayoutTitle => ResourceManager.GetString("GroupFooterLayoutTitle", Culture);
        internal static string InsertNewColumn => ResourceManager.GetString("InsertNewColumn", Culture);
        internal static string KeepSectionOnSinglePage => ResourceManager.GetString("KeepSectionOnSinglePage", Culture);
        internal static System.Drawing.Bitmap Layout_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Layout_16", Culture);
        internal static string PrintAtBottom => ResourceManager.GetString("PrintAtBottom", Culture);
        internal static string SectionHeightLabel => ResourceManager.GetString("SectionHeightLabel", Culture);
        internal static string UseColumnLayout => ResourceManager.GetString("UseColumnLayout", Culture);
    }
}
