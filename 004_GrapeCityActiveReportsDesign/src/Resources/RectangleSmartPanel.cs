// Written for the build: the Rectangle smart panel's resource class under the name its pages read it by
// (declared in no file of the tree): SmartPanels.Rectangle holds its members; the ones that class lacks are added
// here in the generated form (strings from the names the pages read; the _16/_32 members are icons).
namespace GrapeCity.ActiveReports.Design.Resources {
    internal class RectangleSmartPanel : SmartPanels.Rectangle {
        internal static System.Drawing.Bitmap DataOutput_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("DataOutput_16", Culture);
        internal static System.Drawing.Bitmap General_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("General_16", Culture);
    }
}
