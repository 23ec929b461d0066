namespace GrapeCity.ActiveReports.Design.Resources {
    using System.Drawing;

    /// <summary>
    ///   Images the page designer reads from CommonResources that are not in the tree: blank
    ///   placeholders. The chart gallery's five simple chart type thumbnails (48x48) and the theme
    ///   list's new/edit buttons (16x16).
    /// </summary>
    internal partial class CommonResources {

        internal static Bitmap BarChartSelector => Blank(48);

        internal static Bitmap ColumnChartSelector => Blank(48);

        internal static Bitmap LineChartSelector => Blank(48);

        internal static Bitmap ScatterChartSelector => Blank(48);

        internal static Bitmap DotPlotChartSelector => Blank(48);

        internal static Bitmap DocumentNewIcon => Blank(16);

        internal static Bitmap DocumentEditIcon => Blank(16);

        private static Bitmap Blank(int size) => new Bitmap(size, size);
    }
}
