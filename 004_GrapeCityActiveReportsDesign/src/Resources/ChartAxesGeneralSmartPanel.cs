namespace GrapeCity.ActiveReports.Design.Resources
{
    /// <summary>
    /// The ChartAxesGeneral smart panel's strings and images, read by its pages (written for the build: declared in no file
    /// of the tree; members from the names the pages read; the _16/_32 members are icons).
    /// </summary>
    internal class ChartAxesGeneralSmartPanel
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager => resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Design.Resources.ChartAxesGeneralSmartPanel", typeof(ChartAxesGeneralSmartPanel).Assembly));

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static System.Drawing.Bitmap Axes_X_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Axes_X_16", Culture);
        internal static System.Drawing.Bitmap Axes_X_32 => (System.Drawing.Bitmap)ResourceManager.GetObject("Axes_X_32", Culture);
        internal static System.Drawing.Bitmap Axes_Y_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Axes_Y_16", Culture);
        internal static System.Drawing.Bitmap Axes_Y_32 => (System.Drawing.Bitmap)ResourceManager.GetObject("Axes_Y_32", Culture);
    }
}
