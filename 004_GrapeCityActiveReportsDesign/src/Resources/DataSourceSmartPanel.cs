// Written for the build: the DataSource smart panel's resource class under the name its pages read it by
// (declared in no file of the tree): SmartPanels.DataSource holds its members; the ones that class lacks are added
// here in the generated form.
namespace GrapeCity.ActiveReports.Design.Resources {
    internal class DataSourceSmartPanel : SmartPanels.DataSource {
        
        internal static System.Drawing.Bitmap ConnectionString_Panel {
            get {
                object obj = ResourceManager.GetObject("ConnectionString_Panel", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
    }
}
