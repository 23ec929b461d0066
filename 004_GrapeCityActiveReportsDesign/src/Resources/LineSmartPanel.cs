namespace GrapeCity.ActiveReports.Design.Resources
{
    /// <summary>
    /// The Line smart panel's strings and images, read by its pages (written for the build: declared in no file
    /// of the tree; members from the names the pages read; the _16/_32 members are icons).
    /// </summary>
    internal class LineSmartPanel
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager => resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Design.Resources.LineSmartPanel", typeof(LineSmartPanel).Assembly));

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string AnchorBottom => ResourceManager.GetString("AnchorBottom", Culture);
        internal static System.Drawing.Bitmap Appearance_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Appearance_16", Culture);
        internal static string CrossSectionLineSmartPanelAppearancePageTitle => ResourceManager.GetString("CrossSectionLineSmartPanelAppearancePageTitle", Culture);
        internal static string CrossSectionLineSmartPanelGeneralPageTitle => ResourceManager.GetString("CrossSectionLineSmartPanelGeneralPageTitle", Culture);
        internal static System.Drawing.Bitmap General_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("General_16", Culture);
        internal static string LineSmartPanelAppearancePageTitle => ResourceManager.GetString("LineSmartPanelAppearancePageTitle", Culture);
        internal static string LineSmartPanelAppearanceTitle => ResourceManager.GetString("LineSmartPanelAppearanceTitle", Culture);
        internal static string LineSmartPanelGeneralPageTitle => ResourceManager.GetString("LineSmartPanelGeneralPageTitle", Culture);
        internal static string LineSmartPanelGeneralTitle => ResourceManager.GetString("LineSmartPanelGeneralTitle", Culture);
        internal static string LineSmartPanelNavigationPageTitle => ResourceManager.GetString("LineSmartPanelNavigationPageTitle", Culture);
        internal static string LineSmartPanelNavigationTitle => ResourceManager.GetString("LineSmartPanelNavigationTitle", Culture);
        internal static string LineSmartPanelVisibilityPageTitle => ResourceManager.GetString("LineSmartPanelVisibilityPageTitle", Culture);
        internal static string LineSmartPanelVisibilityTitle => ResourceManager.GetString("LineSmartPanelVisibilityTitle", Culture);
        internal static System.Drawing.Bitmap Navigation_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Navigation_16", Culture);
        internal static System.Drawing.Bitmap Visibility_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Visibility_16", Culture);
    }
}
