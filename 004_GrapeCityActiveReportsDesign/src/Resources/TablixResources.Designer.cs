// Written for the build: the generated resource class that the page designer's files read (declared in no file of
// the tree; its .resx is not in the tree either), with only the members they read.
namespace GrapeCity.ActiveReports.Design.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class TablixResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal TablixResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Design.Resources.TablixResources", typeof(TablixResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string MergeAskConfirmationCaption {
            get {
                return ResourceManager.GetString("MergeAskConfirmationCaption", resourceCulture);
            }
        }
        
        internal static string MergeAskConfirmationMessage {
            get {
                return ResourceManager.GetString("MergeAskConfirmationMessage", resourceCulture);
            }
        }
        
        internal static string TablixOperationCaption {
            get {
                return ResourceManager.GetString("TablixOperationCaption", resourceCulture);
            }
        }
        
        internal static string TablixOperationRollbackMessage {
            get {
                return ResourceManager.GetString("TablixOperationRollbackMessage", resourceCulture);
            }
        }
        
        internal static string Tooltip_Insert_Column {
            get {
                return ResourceManager.GetString("Tooltip_Insert_Column", resourceCulture);
            }
        }
        
        internal static string Tooltip_Insert_Row {
            get {
                return ResourceManager.GetString("Tooltip_Insert_Row", resourceCulture);
            }
        }
        
        internal static string TotalDefaultLabel {
            get {
                return ResourceManager.GetString("TotalDefaultLabel", resourceCulture);
            }
        }
        
    }
}
