// Written for the build: the Table smart panel's resource class under the name its pages read it by
// (declared in no file of the tree): SmartPanels.Table holds its members; the two icons that class lacks are added
// here in the generated form.
namespace GrapeCity.ActiveReports.Design.Resources {
    internal class TableSmartPanel : SmartPanels.Table {
        
        internal static System.Drawing.Bitmap Groups_16 {
            get {
                object obj = ResourceManager.GetObject("Groups_16", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Groups_Visibility_16 {
            get {
                object obj = ResourceManager.GetObject("Groups_Visibility_16", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
    }
}
