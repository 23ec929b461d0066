namespace GrapeCity.ActiveReports.Design.Resources.SmartPanels
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly-typed resources of the chart home smart panel.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal class ChartHome
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal ChartHome()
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
                    resourceMan = new ResourceManager("GrapeCity.ActiveReports.Design.Resources.SmartPanels.ChartHome", typeof(ChartHome).Assembly);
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

        internal static Bitmap Axes_16 { get { return Image("Axes_16"); } }
        internal static Bitmap Axes_32 { get { return Image("Axes_32"); } }
        internal static Bitmap Chart_Gallery_16 { get { return Image("Chart_Gallery_16"); } }
        internal static Bitmap Chart_Gallery_32 { get { return Image("Chart_Gallery_32"); } }
        internal static string ChartAdvancedButtonLabel { get { return Text("ChartAdvancedButtonLabel"); } }
        internal static string ChartFiltersLabelSubTitle { get { return Text("ChartFiltersLabelSubTitle"); } }
        internal static string ChartFiltersLabelTitle { get { return Text("ChartFiltersLabelTitle"); } }
        internal static string ChartGalleryLabelSubtitle { get { return Text("ChartGalleryLabelSubtitle"); } }
        internal static string ChartGalleryThreeDRadioButtonText { get { return Text("ChartGalleryThreeDRadioButtonText"); } }
        internal static string ChartGalleryTitle { get { return Text("ChartGalleryTitle"); } }
        internal static string ChartGalleryTwoDRadioButtonText { get { return Text("ChartGalleryTwoDRadioButtonText"); } }
        internal static string ChartPanelSubtypeTitle { get { return Text("ChartPanelSubtypeTitle"); } }
        internal static string ChartPanelTypeTitle { get { return Text("ChartPanelTypeTitle"); } }
        internal static string ChartSmartPanelGalleryName { get { return Text("ChartSmartPanelGalleryName"); } }
        internal static string ChartSmartPanelGalleryTitle { get { return Text("ChartSmartPanelGalleryTitle"); } }
        internal static string ChartSmartPanelHomePageTitle { get { return Text("ChartSmartPanelHomePageTitle"); } }
        internal static string ChartTitleLabel { get { return Text("ChartTitleLabel"); } }
        internal static Bitmap Legend_16 { get { return Image("Legend_16"); } }
        internal static Bitmap Legend_32 { get { return Image("Legend_32"); } }
        internal static Bitmap Ranges_16 { get { return Image("Ranges_16"); } }
    }
}
