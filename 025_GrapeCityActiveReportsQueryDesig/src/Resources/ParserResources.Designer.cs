namespace GrapeCity.ActiveReports.QueryDesigner.Resources {
    using System;

    /// <summary>
    ///   The query designer's strongly-typed resource class for ParserResources, with the members its
    ///   callers read. Like the report library's other resource classes it reads the
    ///   ParserResources resources of this assembly by name.
    /// </summary>
    internal class ParserResources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ParserResources() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.QueryDesigner.Resources.ParserResources", typeof(ParserResources).Assembly);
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

        internal static string ErrAtLineColumn {
            get {
                return ResourceManager.GetString("ErrAtLineColumn", resourceCulture);
            }
        }
    }
}
