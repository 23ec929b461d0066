namespace GrapeCity.ActiveReports {
    /// <summary>
    ///   The string table of the section report (Messages.resx beside this file, embedded as
    ///   GrapeCity.ActiveReports.Messages.resources), written from its callers: each member reads the
    ///   entry of its own name. The tree does not hold the original table; the .resx holds only what
    ///   a run needs as data, so other lookups read null.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Messages() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Messages", typeof(Messages).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string CheckBoxDisplayName {
            get {
                return ResourceManager.GetString("CheckBoxDisplayName", resourceCulture);
            }
        }
        
        internal static string Desc_CheckBox {
            get {
                return ResourceManager.GetString("Desc_CheckBox", resourceCulture);
            }
        }
        
        internal static string Desc_CheckBox_BackColor {
            get {
                return ResourceManager.GetString("Desc_CheckBox_BackColor", resourceCulture);
            }
        }
        
        internal static string Desc_CheckBox_CheckAlignment {
            get {
                return ResourceManager.GetString("Desc_CheckBox_CheckAlignment", resourceCulture);
            }
        }
        
        internal static string Desc_CheckBox_Checked {
            get {
                return ResourceManager.GetString("Desc_CheckBox_Checked", resourceCulture);
            }
        }
        
        internal static string Desc_CheckBox_ClassName {
            get {
                return ResourceManager.GetString("Desc_CheckBox_ClassName", resourceCulture);
            }
        }
        
        internal static string Desc_CheckBox_Font {
            get {
                return ResourceManager.GetString("Desc_CheckBox_Font", resourceCulture);
            }
        }
        
        internal static string Desc_CheckBox_ForeColor {
            get {
                return ResourceManager.GetString("Desc_CheckBox_ForeColor", resourceCulture);
            }
        }
        
        internal static string Desc_CheckBox_Padding {
            get {
                return ResourceManager.GetString("Desc_CheckBox_Padding", resourceCulture);
            }
        }
        
        internal static string Desc_CheckBox_Style {
            get {
                return ResourceManager.GetString("Desc_CheckBox_Style", resourceCulture);
            }
        }
        
        internal static string Desc_CheckBox_Text {
            get {
                return ResourceManager.GetString("Desc_CheckBox_Text", resourceCulture);
            }
        }
        
        internal static string Desc_CheckBox_WrapMode {
            get {
                return ResourceManager.GetString("Desc_CheckBox_WrapMode", resourceCulture);
            }
        }
    }
}
