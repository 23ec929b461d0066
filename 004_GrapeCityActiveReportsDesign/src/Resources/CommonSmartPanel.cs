// Written for the build: the Common smart panel's resource class under the name its pages read it by
// (declared in no file of the tree): SmartPanels.Common holds its members; the ones that class lacks are added
// here in the generated form.
namespace GrapeCity.ActiveReports.Design.Resources {
    internal class CommonSmartPanel : SmartPanels.Common {
        
        internal static System.Drawing.Bitmap Action_16 {
            get {
                object obj = ResourceManager.GetObject("Action_16", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Add {
            get {
                object obj = ResourceManager.GetObject("Add", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Data_Output_16 {
            get {
                object obj = ResourceManager.GetObject("Data_Output_16", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Data_Output_32 {
            get {
                object obj = ResourceManager.GetObject("Data_Output_32", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Down {
            get {
                object obj = ResourceManager.GetObject("Down", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Filters_16 {
            get {
                object obj = ResourceManager.GetObject("Filters_16", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Home {
            get {
                object obj = ResourceManager.GetObject("Home", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Remove {
            get {
                object obj = ResourceManager.GetObject("Remove", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Sorting_16 {
            get {
                object obj = ResourceManager.GetObject("Sorting_16", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Up {
            get {
                object obj = ResourceManager.GetObject("Up", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
    }
}
