// Written for the build: the Matrix smart panel's resource class under the name its pages read it by
// (declared in no file of the tree): SmartPanels.Matrix holds its members; the ones that class lacks are added
// here in the generated form.
namespace GrapeCity.ActiveReports.Design.Resources {
    internal class MatrixSmartPanel : SmartPanels.Matrix {
        
        internal static System.Drawing.Bitmap Data_Output_16 {
            get {
                object obj = ResourceManager.GetObject("Data_Output_16", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Filters_16 {
            get {
                object obj = ResourceManager.GetObject("Filters_16", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap General_16 {
            get {
                object obj = ResourceManager.GetObject("General_16", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
    }
}
