namespace GrapeCity.ActiveReports.Design.Resources
{
    /// <summary>
    /// The GroupHeader smart panel's strings and images, read by its pages (written for the build: declared in no file
    /// of the tree; members from the names the pages read; the _16/_32 members are icons).
    /// </summary>
    internal class GroupHeaderSmartPanel
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager => resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Design.Resources.GroupHeaderSmartPanel", typeof(GroupHeaderSmartPanel).Assembly));

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static System.Drawing.Bitmap Appearance_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Appearance_16", Culture);
        internal static System.Drawing.Bitmap General_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("General_16", Culture);
        internal static string GroupHeaderAppearancePageTitle => ResourceManager.GetString("GroupHeaderAppearancePageTitle", Culture);
        internal static string GroupHeaderAppearanceTitle => ResourceManager.GetString("GroupHeaderAppearanceTitle", Culture);
        internal static string GroupHeaderGeneralPageTitle => ResourceManager.GetString("GroupHeaderGeneralPageTitle", Culture);
        internal static string GroupHeaderGeneralTitle => ResourceManager.GetString("GroupHeaderGeneralTitle", Culture);
        internal static string GroupHeaderLayoutPageTitle => ResourceManager.GetString("GroupHeaderLayoutPageTitle", Culture);
        internal static string GroupHeaderLayoutTitle => ResourceManager.GetString("GroupHeaderLayoutTitle", Culture);
        internal static string InsertNewColumn => ResourceManager.GetString("InsertNewColumn", Culture);
        internal static string KeepSectionAndItsFooterOnSingleColumn => ResourceManager.GetString("KeepSectionAndItsFooterOnSingleColumn", Culture);
        internal static string KeepSectionAndItsFooterOnSinglePage => ResourceManager.GetString("KeepSectionAndItsFooterOnSinglePage", Culture);
        internal static string KeepSectionOnSinglePage => ResourceManager.GetString("KeepSectionOnSinglePage", Culture);
        internal static string KeepSectionUnderNeathFollowingSection => ResourceManager.GetString("KeepSectionUnderNeathFollowingSection", Culture);
        internal static System.Drawing.Bitmap Layout_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Layout_16", Culture);
        internal static string RepeatSection => ResourceManager.GetString("RepeatSection", Culture);
        internal static string SectionHeightLabel => ResourceManager.GetString("SectionHeightLabel", Culture);
        internal static string UseColumnLayout => ResourceManager.GetString("UseColumnLayout", Culture);
    }
}
