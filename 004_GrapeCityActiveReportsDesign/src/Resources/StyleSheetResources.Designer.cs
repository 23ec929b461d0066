// Written for the build: the generated resource class that the page designer's files read (declared in no file of
// the tree; its .resx is not in the tree either), with only the members they read.
namespace GrapeCity.ActiveReports.Design.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class StyleSheetResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal StyleSheetResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Design.Resources.StyleSheetResources", typeof(StyleSheetResources).Assembly);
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
        
        internal static string ChooseStylesheetHeader {
            get {
                return ResourceManager.GetString("ChooseStylesheetHeader", resourceCulture);
            }
        }
        
        internal static string ChooseStylesheetText {
            get {
                return ResourceManager.GetString("ChooseStylesheetText", resourceCulture);
            }
        }
        
        internal static string DeletionConfirmHeader {
            get {
                return ResourceManager.GetString("DeletionConfirmHeader", resourceCulture);
            }
        }
        
        internal static string EmbeddedSuffix {
            get {
                return ResourceManager.GetString("EmbeddedSuffix", resourceCulture);
            }
        }
        
        internal static string ErrorDuplicateStyleName {
            get {
                return ResourceManager.GetString("ErrorDuplicateStyleName", resourceCulture);
            }
        }
        
        internal static string ErrorEmptyStyleName {
            get {
                return ResourceManager.GetString("ErrorEmptyStyleName", resourceCulture);
            }
        }
        
        internal static string ErrorEmptyStyleSheetName {
            get {
                return ResourceManager.GetString("ErrorEmptyStyleSheetName", resourceCulture);
            }
        }
        
        internal static string ErrorInvalidStyleName {
            get {
                return ResourceManager.GetString("ErrorInvalidStyleName", resourceCulture);
            }
        }
        
        internal static string ErrorInvalidStyleSheetName {
            get {
                return ResourceManager.GetString("ErrorInvalidStyleSheetName", resourceCulture);
            }
        }
        
        internal static string FilesFilter {
            get {
                return ResourceManager.GetString("FilesFilter", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap General_16 {
            get {
                object obj = ResourceManager.GetObject("General_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string ItemDeletionConfirmMessage {
            get {
                return ResourceManager.GetString("ItemDeletionConfirmMessage", resourceCulture);
            }
        }
        
        internal static string ItemsDeletionConfirmMessage {
            get {
                return ResourceManager.GetString("ItemsDeletionConfirmMessage", resourceCulture);
            }
        }
        
        internal static string LabelSource {
            get {
                return ResourceManager.GetString("LabelSource", resourceCulture);
            }
        }
        
        internal static string LabelUri {
            get {
                return ResourceManager.GetString("LabelUri", resourceCulture);
            }
        }
        
        internal static string LoadErrorMessage {
            get {
                return ResourceManager.GetString("LoadErrorMessage", resourceCulture);
            }
        }
        
        internal static string NewStyleSheetText {
            get {
                return ResourceManager.GetString("NewStyleSheetText", resourceCulture);
            }
        }
        
        internal static string OpenFileDialogHeader {
            get {
                return ResourceManager.GetString("OpenFileDialogHeader", resourceCulture);
            }
        }
        
        internal static string PanelTitle {
            get {
                return ResourceManager.GetString("PanelTitle", resourceCulture);
            }
        }
        
        internal static string QueryStylesheetNameHeader {
            get {
                return ResourceManager.GetString("QueryStylesheetNameHeader", resourceCulture);
            }
        }
        
        internal static string QueryStylesheetNameText {
            get {
                return ResourceManager.GetString("QueryStylesheetNameText", resourceCulture);
            }
        }
        
        internal static string SaveStyleSheetError {
            get {
                return ResourceManager.GetString("SaveStyleSheetError", resourceCulture);
            }
        }
        
        internal static string SourceEmbedded {
            get {
                return ResourceManager.GetString("SourceEmbedded", resourceCulture);
            }
        }
        
        internal static string SourceExternal {
            get {
                return ResourceManager.GetString("SourceExternal", resourceCulture);
            }
        }
        
        internal static string StepLabel {
            get {
                return ResourceManager.GetString("StepLabel", resourceCulture);
            }
        }
        
        internal static string StyleSheetEditorFormHeader {
            get {
                return ResourceManager.GetString("StyleSheetEditorFormHeader", resourceCulture);
            }
        }
        
        internal static string StyleTypeCommon {
            get {
                return ResourceManager.GetString("StyleTypeCommon", resourceCulture);
            }
        }
        
        internal static string StyleTypeTableOfContent {
            get {
                return ResourceManager.GetString("StyleTypeTableOfContent", resourceCulture);
            }
        }
        
        internal static string StyleTypeTableOfContentLevel {
            get {
                return ResourceManager.GetString("StyleTypeTableOfContentLevel", resourceCulture);
            }
        }
        
        internal static string StyleTypeText {
            get {
                return ResourceManager.GetString("StyleTypeText", resourceCulture);
            }
        }
        
    }
}
