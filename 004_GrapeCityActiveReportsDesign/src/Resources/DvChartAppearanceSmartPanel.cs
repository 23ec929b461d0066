namespace GrapeCity.ActiveReports.Design.Resources
{
    /// <summary>
    /// The DvChartAppearance smart panel's strings and images, read by its pages (written for the build: declared in no file
    /// of the tree; members from the names the pages read; the _16/_32 members are icons).
    /// </summary>
    internal class DvChartAppearanceSmartPanel
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager => resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Design.Resources.DvChartAppearanceSmartPanel", typeof(DvChartAppearanceSmartPanel).Assembly));

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static System.Drawing.Bitmap Palette_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Palette_16", Culture);
        internal static System.Drawing.Bitmap Plot_Area_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Plot_Area_16", Culture);
        internal static System.Drawing.Bitmap Title_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Title_16", Culture);
    }
}
