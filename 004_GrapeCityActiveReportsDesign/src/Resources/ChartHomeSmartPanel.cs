// Written for the build: the ChartHome smart panel's resource class under the name its pages read it by
// (declared in no file of the tree): SmartPanels.ChartHome holds its members; the ones that class lacks are added
// here in the generated form (strings from the names the pages read; the _16/_32 members are icons).
namespace GrapeCity.ActiveReports.Design.Resources {
    internal class ChartHomeSmartPanel : SmartPanels.ChartHome {
        internal static System.Drawing.Bitmap Appearance_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Appearance_16", Culture);
        internal static System.Drawing.Bitmap Appearance_32 => (System.Drawing.Bitmap)ResourceManager.GetObject("Appearance_32", Culture);
        internal static System.Drawing.Bitmap Data_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Data_16", Culture);
        internal static System.Drawing.Bitmap Data_32 => (System.Drawing.Bitmap)ResourceManager.GetObject("Data_32", Culture);
        internal static string Home_Panel => ResourceManager.GetString("Home_Panel", Culture);
    }
}
