namespace GrapeCity.ActiveReports.Design.Resources
{
    /// <summary>
    /// The Image smart panel's strings and images, read by its pages (written for the build: declared in no file
    /// of the tree; members from the names the pages read; the _16/_32 members are icons).
    /// </summary>
    internal class ImageSmartPanel
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager => resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Design.Resources.ImageSmartPanel", typeof(ImageSmartPanel).Assembly));

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static System.Drawing.Bitmap General_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("General_16", Culture);
        internal static string ImageMimeType => ResourceManager.GetString("ImageMimeType", Culture);
        internal static string ImageSmartPanelGeneralPageTitle => ResourceManager.GetString("ImageSmartPanelGeneralPageTitle", Culture);
        internal static string ImageSmartPanelGeneralTitle => ResourceManager.GetString("ImageSmartPanelGeneralTitle", Culture);
        internal static string ImageSmartPanelNavigationPageTitle => ResourceManager.GetString("ImageSmartPanelNavigationPageTitle", Culture);
        internal static string ImageSmartPanelNavigationTitle => ResourceManager.GetString("ImageSmartPanelNavigationTitle", Culture);
        internal static string ImageSmartPanelVisibilityPageTitle => ResourceManager.GetString("ImageSmartPanelVisibilityPageTitle", Culture);
        internal static string ImageSmartPanelVisibilityTitle => ResourceManager.GetString("ImageSmartPanelVisibilityTitle", Culture);
        internal static string ImageSource => ResourceManager.GetString("ImageSource", Culture);
        internal static string ImageValue => ResourceManager.GetString("ImageValue", Culture);
        internal static System.Drawing.Bitmap Navigation_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Navigation_16", Culture);
        internal static System.Drawing.Bitmap Visibility_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Visibility_16", Culture);
    }
}
