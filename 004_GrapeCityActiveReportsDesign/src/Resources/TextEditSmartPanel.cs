// Written for the build: the TextEdit smart panel's resource class under the name its pages read it by
// (declared in no file of the tree): SmartPanels.TextEdit holds its members; the ones that class lacks are added
// here in the generated form (strings from the names the pages read; the _16/_32 members are icons).
namespace GrapeCity.ActiveReports.Design.Resources {
    internal class TextEditSmartPanel : SmartPanels.TextEdit {
        internal static System.Drawing.Bitmap Alignment_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Alignment_16", Culture);
        internal static System.Drawing.Bitmap Appearance_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Appearance_16", Culture);
        internal static System.Drawing.Bitmap Font_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Font_16", Culture);
        internal static System.Drawing.Bitmap Format_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Format_16", Culture);
        internal static System.Drawing.Bitmap General_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("General_16", Culture);
        internal static System.Drawing.Bitmap Summary_16 => (System.Drawing.Bitmap)ResourceManager.GetObject("Summary_16", Culture);
    }
}
