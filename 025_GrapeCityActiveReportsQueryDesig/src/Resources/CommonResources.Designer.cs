namespace GrapeCity.ActiveReports.QueryDesigner.Resources {
    using System;

    /// <summary>
    ///   The query designer's strongly-typed resource class for CommonResources, with the members its
    ///   callers read. Like the report library's other resource classes it reads the
    ///   CommonResources resources of this assembly by name.
    /// </summary>
    internal class CommonResources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal CommonResources() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.QueryDesigner.Resources.CommonResources", typeof(CommonResources).Assembly);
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

        internal static string QueryDesignerTitle {
            get {
                return ResourceManager.GetString("QueryDesignerTitle", resourceCulture);
            }
        }

        internal static string ExpressionOfNonBooleanType {
            get {
                return ResourceManager.GetString("ExpressionOfNonBooleanType", resourceCulture);
            }
        }
    }
}
