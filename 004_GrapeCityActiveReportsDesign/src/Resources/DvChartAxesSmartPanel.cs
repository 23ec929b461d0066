namespace GrapeCity.ActiveReports.Design.Resources
{
    /// <summary>
    /// The DvChartAxes smart panel's strings and images, read by its pages (written for the build: declared in no file
    /// of the tree; members from the names the pages read; the _16/_32 members are icons).
    /// </summary>
    internal class DvChartAxesSmartPanel
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager => resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Design.Resources.DvChartAxesSmartPanel", typeof(DvChartAxesSmartPanel).Assembly));

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static System.Drawing.Bitmap Labels_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Labels_16", Culture);
        internal static System.Drawing.Bitmap LineStyle_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("LineStyle_16", Culture);
        internal static System.Drawing.Bitmap Major_Gridlines_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Major_Gridlines_16", Culture);
        internal static System.Drawing.Bitmap Minor_Gridlines_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Minor_Gridlines_16", Culture);
        internal static System.Drawing.Bitmap Scale_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Scale_16", Culture);
    }
}
