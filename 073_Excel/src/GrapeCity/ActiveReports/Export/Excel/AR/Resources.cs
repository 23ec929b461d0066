namespace GrapeCity.ActiveReports.Export.Excel.AR
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Reflection;
    using System.Resources;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0"), DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager manager = new ResourceManager("GrapeCity.ActiveReports.Export.Excel.AR.Resources", typeof(Resources).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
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

        internal static string Desc_OpenPassword
        {
            get
            {
                return ResourceManager.GetString("Desc_OpenPassword", resourceCulture);
            }
        }

        internal static string Desc_Orientation
        {
            get
            {
                return ResourceManager.GetString("Desc_Orientation", resourceCulture);
            }
        }

        internal static string Desc_PaperKind
        {
            get
            {
                return ResourceManager.GetString("Desc_PaperKind", resourceCulture);
            }
        }

        internal static string Desc_ProtectedBy
        {
            get
            {
                return ResourceManager.GetString("Desc_ProtectedBy", resourceCulture);
            }
        }

        internal static string Desc_ReadOnlyRecommended
        {
            get
            {
                return ResourceManager.GetString("Desc_ReadOnlyRecommended", resourceCulture);
            }
        }

        internal static string Desc_WritePassword
        {
            get
            {
                return ResourceManager.GetString("Desc_WritePassword", resourceCulture);
            }
        }

        internal static string Desc_XlsExport_AutoRowHeight
        {
            get
            {
                return ResourceManager.GetString("Desc_XlsExport_AutoRowHeight", resourceCulture);
            }
        }

        internal static string Desc_XlsExport_DisplayGridLines
        {
            get
            {
                return ResourceManager.GetString("Desc_XlsExport_DisplayGridLines", resourceCulture);
            }
        }

        internal static string Desc_XlsExport_FileFormat
        {
            get
            {
                return ResourceManager.GetString("Desc_XlsExport_FileFormat", resourceCulture);
            }
        }

        internal static string Desc_XlsExport_MinColumnWidth
        {
            get
            {
                return ResourceManager.GetString("Desc_XlsExport_MinColumnWidth", resourceCulture);
            }
        }

        internal static string Desc_XlsExport_MinRowHeight
        {
            get
            {
                return ResourceManager.GetString("Desc_XlsExport_MinRowHeight", resourceCulture);
            }
        }

        internal static string Desc_XlsExport_MultiSheet
        {
            get
            {
                return ResourceManager.GetString("Desc_XlsExport_MultiSheet", resourceCulture);
            }
        }

        internal static string Desc_XlsExport_OpenXmlStandard
        {
            get
            {
                return ResourceManager.GetString("Desc_XlsExport_OpenXmlStandard", resourceCulture);
            }
        }

        internal static string Desc_XlsExport_PageSettings
        {
            get
            {
                return ResourceManager.GetString("Desc_XlsExport_PageSettings", resourceCulture);
            }
        }

        internal static string Desc_XlsExport_Pagination
        {
            get
            {
                return ResourceManager.GetString("Desc_XlsExport_Pagination", resourceCulture);
            }
        }

        internal static string Desc_XlsExport_RemoveVerticalSpace
        {
            get
            {
                return ResourceManager.GetString("Desc_XlsExport_RemoveVerticalSpace", resourceCulture);
            }
        }

        internal static string Desc_XlsExport_Security
        {
            get
            {
                return ResourceManager.GetString("Desc_XlsExport_Security", resourceCulture);
            }
        }

        internal static string Desc_XlsExport_SheetName
        {
            get
            {
                return ResourceManager.GetString("Desc_XlsExport_SheetName", resourceCulture);
            }
        }

        internal static string Desc_XlsExport_Tweaks
        {
            get
            {
                return ResourceManager.GetString("Desc_XlsExport_Tweaks", resourceCulture);
            }
        }

        internal static string Desc_XlsExport_UseCellMerging
        {
            get
            {
                return ResourceManager.GetString("Desc_XlsExport_UseCellMerging", resourceCulture);
            }
        }

        internal static string Desc_XlsExport_UseCompression
        {
            get
            {
                return ResourceManager.GetString("Desc_XlsExport_UseCompression", resourceCulture);
            }
        }

        internal static string Desc_XlsExport_UseDefaultPalette
        {
            get
            {
                return ResourceManager.GetString("Desc_XlsExport_UseDefaultPalette", resourceCulture);
            }
        }

        internal static string Description_XlsExport
        {
            get
            {
                return ResourceManager.GetString("Description_XlsExport", resourceCulture);
            }
        }

        internal static string Exception_LessThanAndEqual
        {
            get
            {
                return ResourceManager.GetString("Exception_LessThanAndEqual", resourceCulture);
            }
        }
    }
}
