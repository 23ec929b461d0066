namespace GrapeCity.ActiveReports.Design.Resources.SmartPanels
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly-typed resources of the chart legend smart panel.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal class ChartLegend
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal ChartLegend()
        {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("GrapeCity.ActiveReports.Design.Resources.SmartPanels.ChartLegend", typeof(ChartLegend).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's UI culture for lookups through this class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        private static string Text(string name)
        {
            return ResourceManager.GetString(name, resourceCulture);
        }

        private static Bitmap Image(string name)
        {
            return (Bitmap)ResourceManager.GetObject(name, resourceCulture);
        }

        internal static string ChartLegendGeneralPageTitle { get { return Text("ChartLegendGeneralPageTitle"); } }
        internal static string ChartLegendLayoutLabel { get { return Text("ChartLegendLayoutLabel"); } }
        internal static string ChartLegendPositionLabel { get { return Text("ChartLegendPositionLabel"); } }
        internal static string ChartLegendShowLegendInPlotAreaLabel { get { return Text("ChartLegendShowLegendInPlotAreaLabel"); } }
        internal static string ChartLegendShowLegendLabel { get { return Text("ChartLegendShowLegendLabel"); } }
        internal static string ChartLegendStylePageTitle { get { return Text("ChartLegendStylePageTitle"); } }
        internal static string ChartLegendTitle { get { return Text("ChartLegendTitle"); } }
        internal static string ChartLegendUseSmartSettingsLabel { get { return Text("ChartLegendUseSmartSettingsLabel"); } }
        internal static string ChartLegnedSubTitle { get { return Text("ChartLegnedSubTitle"); } }
        internal static string ChartSmartPanelLegendName { get { return Text("ChartSmartPanelLegendName"); } }
        internal static string ChartSmartPanelLegendPageTitle { get { return Text("ChartSmartPanelLegendPageTitle"); } }
        internal static string ChartSmartPanelLegendTitle { get { return Text("ChartSmartPanelLegendTitle"); } }
        internal static Bitmap Legend_16 { get { return Image("Legend_16"); } }
        internal static Bitmap Legend_32 { get { return Image("Legend_32"); } }
        internal static string LegendGeneralSubTitle { get { return Text("LegendGeneralSubTitle"); } }
        internal static string LegendGeneralTitle { get { return Text("LegendGeneralTitle"); } }
        internal static string LegendStyleSubTitle { get { return Text("LegendStyleSubTitle"); } }
        internal static string LegendStyleTitle { get { return Text("LegendStyleTitle"); } }
        internal static Bitmap Style_16 { get { return Image("Style_16"); } }
        internal static Bitmap Style_32 { get { return Image("Style_32"); } }
    }
}
