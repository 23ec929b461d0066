namespace GrapeCity.ActiveReports.Design.Resources
{
    /// <summary>
    /// The DvChartHome smart panel's strings and images, read by its pages (written for the build: declared in no file
    /// of the tree; members from the names the pages read; the _16/_32 members are icons).
    /// </summary>
    internal class DvChartHomeSmartPanel
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager => resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Design.Resources.DvChartHomeSmartPanel", typeof(DvChartHomeSmartPanel).Assembly));

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static System.Drawing.Bitmap Appearance_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Appearance_16", Culture);
        internal static string ChartFiltersLabelTitle => ResourceManager.GetString("ChartFiltersLabelTitle", Culture);
        internal static System.Drawing.Bitmap Data_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Data_16", Culture);
        internal static System.Drawing.Bitmap Ranges_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Ranges_16", Culture);
    }
}
