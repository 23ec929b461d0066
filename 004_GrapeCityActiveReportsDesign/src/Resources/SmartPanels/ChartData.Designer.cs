namespace GrapeCity.ActiveReports.Design.Resources.SmartPanels
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly-typed resources of the chart data smart panel.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal class ChartData
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal ChartData()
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
                    resourceMan = new ResourceManager("GrapeCity.ActiveReports.Design.Resources.SmartPanels.ChartData", typeof(ChartData).Assembly);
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

        internal static string ActionTitle { get { return Text("ActionTitle"); } }
        internal static string AndLabel { get { return Text("AndLabel"); } }
        internal static string Angle { get { return Text("Angle"); } }
        internal static string BackgroundFillLabel { get { return Text("BackgroundFillLabel"); } }
        internal static Bitmap CategoryGroups_16 { get { return Image("CategoryGroups_16"); } }
        internal static Bitmap CategoryGroups_32 { get { return Image("CategoryGroups_32"); } }
        internal static string ChartCategoryGroupsDataOutputLabelTitle { get { return Text("ChartCategoryGroupsDataOutputLabelTitle"); } }
        internal static string ChartCategoryGroupsFiltersLabelTitle { get { return Text("ChartCategoryGroupsFiltersLabelTitle"); } }
        internal static string ChartCategoryGroupsLabelSubtitle { get { return Text("ChartCategoryGroupsLabelSubtitle"); } }
        internal static string ChartCategoryGroupsLabelTitle { get { return Text("ChartCategoryGroupsLabelTitle"); } }
        internal static string ChartCategoryGroupsSortingLabelTitle { get { return Text("ChartCategoryGroupsSortingLabelTitle"); } }
        internal static string ChartDataSubtitle { get { return Text("ChartDataSubtitle"); } }
        internal static string ChartDataTitle { get { return Text("ChartDataTitle"); } }
        internal static string ChartSeriesGroupsDataOutputLabelTitle { get { return Text("ChartSeriesGroupsDataOutputLabelTitle"); } }
        internal static string ChartSeriesGroupsFiltersLabelTitle { get { return Text("ChartSeriesGroupsFiltersLabelTitle"); } }
        internal static string ChartSeriesGroupsLabelSubTitle { get { return Text("ChartSeriesGroupsLabelSubTitle"); } }
        internal static string ChartSeriesGroupsLabelTitle { get { return Text("ChartSeriesGroupsLabelTitle"); } }
        internal static string ChartSeriesGroupsSortingLabelTitle { get { return Text("ChartSeriesGroupsSortingLabelTitle"); } }
        internal static string ChartSeriesValuesNavigationHeader { get { return Text("ChartSeriesValuesNavigationHeader"); } }
        internal static string ChartSmartPanelColorSeriesTitle { get { return Text("ChartSmartPanelColorSeriesTitle"); } }
        internal static string ChartSmartPanelDataHomePageTitle { get { return Text("ChartSmartPanelDataHomePageTitle"); } }
        internal static string ChartSmartPanelDataName { get { return Text("ChartSmartPanelDataName"); } }
        internal static string ChartSmartPanelDataOutputName { get { return Text("ChartSmartPanelDataOutputName"); } }
        internal static string ChartSmartPanelDataOutputPageTitle { get { return Text("ChartSmartPanelDataOutputPageTitle"); } }
        internal static string ChartSmartPanelDataOutputSubtitle { get { return Text("ChartSmartPanelDataOutputSubtitle"); } }
        internal static string ChartSmartPanelDataOutputTitle { get { return Text("ChartSmartPanelDataOutputTitle"); } }
        internal static string ChartSmartPanelDataSeriesTitle { get { return Text("ChartSmartPanelDataSeriesTitle"); } }
        internal static string ChartSmartPanelDataTitle { get { return Text("ChartSmartPanelDataTitle"); } }
        internal static string ChartSmartPanelSeriesValuesActionTitle { get { return Text("ChartSmartPanelSeriesValuesActionTitle"); } }
        internal static string ChartSmartPanelSeriesValuesDataMarkerImageSmall { get { return Text("ChartSmartPanelSeriesValuesDataMarkerImageSmall"); } }
        internal static string ChartSmartPanelSeriesValuesDataOutputTitle { get { return Text("ChartSmartPanelSeriesValuesDataOutputTitle"); } }
        internal static string ChartSmartPanelSeriesValuesLablesTitle { get { return Text("ChartSmartPanelSeriesValuesLablesTitle"); } }
        internal static string ChartSmartPanelSeriesValuesMarkersTitle { get { return Text("ChartSmartPanelSeriesValuesMarkersTitle"); } }
        internal static string ChartSmartPanelSeriesValuesPointLabelsImageSmall { get { return Text("ChartSmartPanelSeriesValuesPointLabelsImageSmall"); } }
        internal static string ChartSmartPanelSeriesValuesStyleImageSmall { get { return Text("ChartSmartPanelSeriesValuesStyleImageSmall"); } }
        internal static string ChartSmartPanelSeriesValuesStyleTitle { get { return Text("ChartSmartPanelSeriesValuesStyleTitle"); } }
        internal static string ChartSmartPanelSeriesValuesTitle { get { return Text("ChartSmartPanelSeriesValuesTitle"); } }
        internal static string ChartSmartPanelSeriesValuesValuesTitle { get { return Text("ChartSmartPanelSeriesValuesValuesTitle"); } }
        internal static string ChartSmartPanelShapeSeriesTitle { get { return Text("ChartSmartPanelShapeSeriesTitle"); } }
        internal static string ChartSmartPanelSizeSeriesTitle { get { return Text("ChartSmartPanelSizeSeriesTitle"); } }
        internal static string ChartTypeLabel { get { return Text("ChartTypeLabel"); } }
        internal static string ChartValuesLabelSubtitle { get { return Text("ChartValuesLabelSubtitle"); } }
        internal static string ChartValuesLabelTitle { get { return Text("ChartValuesLabelTitle"); } }
        internal static string Close { get { return Text("Close"); } }
        internal static string CommonGroup { get { return Text("CommonGroup"); } }
        internal static string DataLabel { get { return Text("DataLabel"); } }
        internal static string DataMarkers { get { return Text("DataMarkers"); } }
        internal static string DataOutput { get { return Text("DataOutput"); } }
        internal static string DataOutputTitle { get { return Text("DataOutputTitle"); } }
        internal static string FormatCode { get { return Text("FormatCode"); } }
        internal static string GeneralLabelTitle { get { return Text("GeneralLabelTitle"); } }
        internal static string High { get { return Text("High"); } }
        internal static string Low { get { return Text("Low"); } }
        internal static string MarkerSize { get { return Text("MarkerSize"); } }
        internal static string MarkerType { get { return Text("MarkerType"); } }
        internal static string Open { get { return Text("Open"); } }
        internal static string PlotDataAsLine { get { return Text("PlotDataAsLine"); } }
        internal static string PlotDataAsPoint { get { return Text("PlotDataAsPoint"); } }
        internal static string PlotDataAsSecondary { get { return Text("PlotDataAsSecondary"); } }
        internal static string PointLabels { get { return Text("PointLabels"); } }
        internal static string Position { get { return Text("Position"); } }
        internal static Bitmap SeriesGroups_16 { get { return Image("SeriesGroups_16"); } }
        internal static Bitmap SeriesGroups_32 { get { return Image("SeriesGroups_32"); } }
        internal static string SeriesStyle { get { return Text("SeriesStyle"); } }
        internal static string ShowMarkers { get { return Text("ShowMarkers"); } }
        internal static string ShowPointLabels { get { return Text("ShowPointLabels"); } }
        internal static string Size { get { return Text("Size"); } }
        internal static string Values { get { return Text("Values"); } }
        internal static Bitmap Values_16 { get { return Image("Values_16"); } }
        internal static Bitmap Values_32 { get { return Image("Values_32"); } }
        internal static Bitmap Values_DataMarkers_16 { get { return Image("Values_DataMarkers_16"); } }
        internal static Bitmap Values_PointLabels_16 { get { return Image("Values_PointLabels_16"); } }
        internal static Bitmap Values_Style_16 { get { return Image("Values_Style_16"); } }
        internal static string X { get { return Text("X"); } }
        internal static string Y { get { return Text("Y"); } }
        internal static string YAxisLabel { get { return Text("YAxisLabel"); } }
    }
}
