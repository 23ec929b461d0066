namespace GrapeCity.ActiveReports.Design.Resources
{
    /// <summary>
    /// The ChartGrouping smart panel's strings and images, read by its pages (written for the build: declared in no file
    /// of the tree; members from the names the pages read; the _16/_32 members are icons).
    /// </summary>
    internal class ChartGroupingSmartPanel
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager => resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Design.Resources.ChartGroupingSmartPanel", typeof(ChartGroupingSmartPanel).Assembly));

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string CategoryGroups_Panel => ResourceManager.GetString("CategoryGroups_Panel", Culture);
    }
}
