// Written for the build: the generated resource class that the page designer's files read (declared in no file of
// the tree; its .resx is not in the tree either), with only the members they read.
namespace GrapeCity.ActiveReports.Design.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ThemeEditorResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal ThemeEditorResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Design.Resources.ThemeEditorResources", typeof(ThemeEditorResources).Assembly);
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
        
        internal static string Colors {
            get {
                return ResourceManager.GetString("Colors", resourceCulture);
            }
        }
        
        internal static string Constants {
            get {
                return ResourceManager.GetString("Constants", resourceCulture);
            }
        }
        
        internal static string ConstantsEditor_Description {
            get {
                return ResourceManager.GetString("ConstantsEditor_Description", resourceCulture);
            }
        }
        
        internal static string ConstantsEditor_Name {
            get {
                return ResourceManager.GetString("ConstantsEditor_Name", resourceCulture);
            }
        }
        
        internal static string ConstantsEditor_Value {
            get {
                return ResourceManager.GetString("ConstantsEditor_Value", resourceCulture);
            }
        }
        
        internal static string Fonts {
            get {
                return ResourceManager.GetString("Fonts", resourceCulture);
            }
        }
        
        internal static string Images {
            get {
                return ResourceManager.GetString("Images", resourceCulture);
            }
        }
        
        internal static string InvalidFontSize {
            get {
                return ResourceManager.GetString("InvalidFontSize", resourceCulture);
            }
        }
        
        internal static string MajorFont {
            get {
                return ResourceManager.GetString("MajorFont", resourceCulture);
            }
        }
        
        internal static string MinorFont {
            get {
                return ResourceManager.GetString("MinorFont", resourceCulture);
            }
        }
        
        internal static string NotConstantExpressionValue {
            get {
                return ResourceManager.GetString("NotConstantExpressionValue", resourceCulture);
            }
        }
        
        internal static string NotUniqueName {
            get {
                return ResourceManager.GetString("NotUniqueName", resourceCulture);
            }
        }
        
        internal static string NotValidExpressionValue {
            get {
                return ResourceManager.GetString("NotValidExpressionValue", resourceCulture);
            }
        }
        
        internal static string NotValidName {
            get {
                return ResourceManager.GetString("NotValidName", resourceCulture);
            }
        }
        
        internal static string DuplicateImageNameMessage {
            get {
                return ResourceManager.GetString("DuplicateImageNameMessage", resourceCulture);
            }
        }
        
        internal static string EmptyImageNameMessage {
            get {
                return ResourceManager.GetString("EmptyImageNameMessage", resourceCulture);
            }
        }
        
        internal static string InvalidImageCaption {
            get {
                return ResourceManager.GetString("InvalidImageCaption", resourceCulture);
            }
        }
        
        internal static string InvalidImageMessage {
            get {
                return ResourceManager.GetString("InvalidImageMessage", resourceCulture);
            }
        }
        
        internal static string OpenImageFilter {
            get {
                return ResourceManager.GetString("OpenImageFilter", resourceCulture);
            }
        }
        
        /// <summary>
        /// The image a new theme starts with (the theme editor's default theme): the tree holds none, a blank 32x32
        /// placeholder, PNG-encoded so that it saves in its own format.
        /// </summary>
        internal static global::System.Drawing.Bitmap logo {
            get {
                var stream = new global::System.IO.MemoryStream();
                using (var blank = new global::System.Drawing.Bitmap(32, 32))
                    blank.Save(stream, global::System.Drawing.Imaging.ImageFormat.Png);
                return new global::System.Drawing.Bitmap(stream);
            }
        }
        
    }
}
