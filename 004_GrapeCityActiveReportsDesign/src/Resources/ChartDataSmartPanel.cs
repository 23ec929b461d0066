// Written for the build: the ChartData smart panel's resource class under the name its pages read it by
// (declared in no file of the tree): SmartPanels.ChartData holds its members; the ones that class lacks are added
// here in the generated form (strings from the names the pages read; the _16/_32 members are icons).
namespace GrapeCity.ActiveReports.Design.Resources {
    internal class ChartDataSmartPanel : SmartPanels.ChartData {
        internal static string ChartCategoryGroupsGeneralLabelTitle => ResourceManager.GetString("ChartCategoryGroupsGeneralLabelTitle", Culture);
        internal static string ChartSeriesGroupsGeneralLabelTitle => ResourceManager.GetString("ChartSeriesGroupsGeneralLabelTitle", Culture);
        internal static string DataOutput_Panel => ResourceManager.GetString("DataOutput_Panel", Culture);
        internal static string Edit_Panel => ResourceManager.GetString("Edit_Panel", Culture);
        internal static string Menu_Panel => ResourceManager.GetString("Menu_Panel", Culture);
        internal static string SeriesValues_Panel => ResourceManager.GetString("SeriesValues_Panel", Culture);
    }
}
