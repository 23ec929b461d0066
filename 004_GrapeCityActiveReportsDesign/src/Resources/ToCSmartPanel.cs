// Written for the build: the ToC smart panel's resource class under the name its pages read it by
// (declared in no file of the tree): SmartPanels.ToC holds its members; the ones that class lacks are added
// here in the generated form.
namespace GrapeCity.ActiveReports.Design.Resources {
    internal class ToCSmartPanel : SmartPanels.ToC {
        
        internal static System.Drawing.Bitmap Appearance_16 {
            get {
                object obj = ResourceManager.GetObject("Appearance_16", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap DataOutput_16 {
            get {
                object obj = ResourceManager.GetObject("DataOutput_16", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Font_16 {
            get {
                object obj = ResourceManager.GetObject("Font_16", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Format_16 {
            get {
                object obj = ResourceManager.GetObject("Format_16", Culture);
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
