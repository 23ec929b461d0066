namespace GrapeCity.ActiveReports.Imports.Excel
{
    // A class to look up localized string
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Strings
    {
        // A strongly-typed resource class, for looking up localized strings, etc.
        private static global::System.Resources.ResourceManager resourceMan;

        // If the property is set, this culture will be used instead
        // of the current thread's CurrentUICulture.
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Strings()
        {
        }

        /// Returns the cached ResourceManager instance used by this class.
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    var temp = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Imports.Excel.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// Overrides the current thread's CurrentUICulture property for all
        /// resource lookups using this strongly typed resource class.
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo ResourceCulture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// Looks up a localized string similar to Limited Expression Interpreter was failed to evaluate expression. Please change this control&apos;s data source and restart the import.
        internal static string ExpressionError
        {
            get
            {
                return ResourceManager.GetString("ExpressionError", resourceCulture);
            }
        }

        /// Looks up a localized string similar to Footer.
        internal static string Footer
        {
            get
            {
                return ResourceManager.GetString("Footer", resourceCulture);
            }
        }

        /// Looks up a localized string similar to Header.
        internal static string Header
        {
            get
            {
                return ResourceManager.GetString("Header", resourceCulture);
            }
        }

        /// Looks up a localized string similar to Unable to define group value for row &apos;{0}&apos;. Check expression &apos;{1}&apos;..
        internal static string InvalidGroup
        {
            get
            {
                return ResourceManager.GetString("InvalidGroup", resourceCulture);
            }
        }

        /// Looks up a localized string similar to Specified range contains no rows..
        internal static string NoRows
        {
            get
            {
                return ResourceManager.GetString("NoRows", resourceCulture);
            }
        }

        /// Looks up a localized string similar to Processing the contents of sheet &apos;{0}&apos; is not implemented..
        internal static string ProcessSheet
        {
            get
            {
                return ResourceManager.GetString("ProcessSheet", resourceCulture);
            }
        }

        /// Looks up a localized string similar to Starting report conversion..
        internal static string StartReportConversion
        {
            get
            {
                return ResourceManager.GetString("StartReportConversion", resourceCulture);
            }
        }
    }
}
