namespace GrapeCity.ActiveReports.Export.Excel.Page.ExcelRe
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Reflection;
    using System.Resources;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0"), DebuggerNonUserCode]
    internal class ExcelREResources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal ExcelREResources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager manager = new ResourceManager("GrapeCity.ActiveReports.Export.Excel.Page.ExcelRe.ExcelREResources", typeof(ExcelREResources).Assembly);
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

        internal static string AuthorName
        {
            get
            {
                return ResourceManager.GetString("AuthorName", resourceCulture);
            }
        }

        internal static string CategoriesName
        {
            get
            {
                return ResourceManager.GetString("CategoriesName", resourceCulture);
            }
        }

        internal static string Desc_Author
        {
            get
            {
                return ResourceManager.GetString("Desc_Author", resourceCulture);
            }
        }

        internal static string Desc_Categories
        {
            get
            {
                return ResourceManager.GetString("Desc_Categories", resourceCulture);
            }
        }

        internal static string Desc_EnableToggles
        {
            get
            {
                return ResourceManager.GetString("Desc_EnableToggles", resourceCulture);
            }
        }

        internal static string Desc_FileFormat
        {
            get
            {
                return ResourceManager.GetString("Desc_FileFormat", resourceCulture);
            }
        }

        internal static string Desc_ImageDpi
        {
            get
            {
                return ResourceManager.GetString("Desc_ImageDpi", resourceCulture);
            }
        }

        internal static string Desc_MultiSheet
        {
            get
            {
                return ResourceManager.GetString("Desc_MultiSheet", resourceCulture);
            }
        }

        internal static string Desc_OpenXmlStandard
        {
            get
            {
                return ResourceManager.GetString("Desc_OpenXmlStandard", resourceCulture);
            }
        }

        internal static string Desc_PageOrientation
        {
            get
            {
                return ResourceManager.GetString("Desc_PageOrientation", resourceCulture);
            }
        }

        internal static string Desc_PageSettings
        {
            get
            {
                return ResourceManager.GetString("Desc_PageSettings", resourceCulture);
            }
        }

        internal static string Desc_Pagination
        {
            get
            {
                return ResourceManager.GetString("Desc_Pagination", resourceCulture);
            }
        }

        internal static string Desc_PaperSize
        {
            get
            {
                return ResourceManager.GetString("Desc_PaperSize", resourceCulture);
            }
        }

        internal static string Desc_Password
        {
            get
            {
                return ResourceManager.GetString("Desc_Password", resourceCulture);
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

        internal static string Desc_RightToLeft
        {
            get
            {
                return ResourceManager.GetString("Desc_RightToLeft", resourceCulture);
            }
        }

        internal static string Desc_Security
        {
            get
            {
                return ResourceManager.GetString("Desc_Security", resourceCulture);
            }
        }

        internal static string Desc_SheetMode
        {
            get
            {
                return ResourceManager.GetString("Desc_SheetMode", resourceCulture);
            }
        }

        internal static string Desc_SheetName
        {
            get
            {
                return ResourceManager.GetString("Desc_SheetName", resourceCulture);
            }
        }

        internal static string Desc_Title
        {
            get
            {
                return ResourceManager.GetString("Desc_Title", resourceCulture);
            }
        }

        internal static string Desc_UseCompression
        {
            get
            {
                return ResourceManager.GetString("Desc_UseCompression", resourceCulture);
            }
        }

        internal static string Desc_UseDefaultPalette
        {
            get
            {
                return ResourceManager.GetString("Desc_UseDefaultPalette", resourceCulture);
            }
        }

        internal static string Desc_WritePassword
        {
            get
            {
                return ResourceManager.GetString("Desc_WritePassword", resourceCulture);
            }
        }

        internal static string EmptyPropertyValueMessage
        {
            get
            {
                return ResourceManager.GetString("EmptyPropertyValueMessage", resourceCulture);
            }
        }

        internal static string EnableTogglesName
        {
            get
            {
                return ResourceManager.GetString("EnableTogglesName", resourceCulture);
            }
        }

        internal static string ExcelRE_PropertyLessThanOrEqual
        {
            get
            {
                return ResourceManager.GetString("ExcelRE_PropertyLessThanOrEqual", resourceCulture);
            }
        }

        internal static string FileFormatName
        {
            get
            {
                return ResourceManager.GetString("FileFormatName", resourceCulture);
            }
        }

        internal static string ForbiddenSheetNameCharactersMessage
        {
            get
            {
                return ResourceManager.GetString("ForbiddenSheetNameCharactersMessage", resourceCulture);
            }
        }

        internal static string ImageDpiName
        {
            get
            {
                return ResourceManager.GetString("ImageDpiName", resourceCulture);
            }
        }

        internal static string LongSheetNameMessage
        {
            get
            {
                return ResourceManager.GetString("LongSheetNameMessage", resourceCulture);
            }
        }

        internal static string MultiSheetName
        {
            get
            {
                return ResourceManager.GetString("MultiSheetName", resourceCulture);
            }
        }

        internal static string OpenXmlStandardName
        {
            get
            {
                return ResourceManager.GetString("OpenXmlStandardName", resourceCulture);
            }
        }

        internal static string PageOrientationName
        {
            get
            {
                return ResourceManager.GetString("PageOrientationName", resourceCulture);
            }
        }

        internal static string PageSettingsName
        {
            get
            {
                return ResourceManager.GetString("PageSettingsName", resourceCulture);
            }
        }

        internal static string PaginationName
        {
            get
            {
                return ResourceManager.GetString("PaginationName", resourceCulture);
            }
        }

        internal static string PaperSizeName
        {
            get
            {
                return ResourceManager.GetString("PaperSizeName", resourceCulture);
            }
        }

        internal static string PasswordName
        {
            get
            {
                return ResourceManager.GetString("PasswordName", resourceCulture);
            }
        }

        internal static string ProtectedByName
        {
            get
            {
                return ResourceManager.GetString("ProtectedByName", resourceCulture);
            }
        }

        internal static string ReadOnlyRecommendedName
        {
            get
            {
                return ResourceManager.GetString("ReadOnlyRecommendedName", resourceCulture);
            }
        }

        internal static string RightToLeftName
        {
            get
            {
                return ResourceManager.GetString("RightToLeftName", resourceCulture);
            }
        }

        internal static string SecurityName
        {
            get
            {
                return ResourceManager.GetString("SecurityName", resourceCulture);
            }
        }

        internal static string SheetModeName
        {
            get
            {
                return ResourceManager.GetString("SheetModeName", resourceCulture);
            }
        }

        internal static string SheetNameName
        {
            get
            {
                return ResourceManager.GetString("SheetNameName", resourceCulture);
            }
        }

        internal static string SheetNameStartsWithQuoteMessage
        {
            get
            {
                return ResourceManager.GetString("SheetNameStartsWithQuoteMessage", resourceCulture);
            }
        }

        internal static string TitleName
        {
            get
            {
                return ResourceManager.GetString("TitleName", resourceCulture);
            }
        }

        internal static string UseCompressionName
        {
            get
            {
                return ResourceManager.GetString("UseCompressionName", resourceCulture);
            }
        }

        internal static string UseDefaultPaletteName
        {
            get
            {
                return ResourceManager.GetString("UseDefaultPaletteName", resourceCulture);
            }
        }

        internal static string WritePasswordName
        {
            get
            {
                return ResourceManager.GetString("WritePasswordName", resourceCulture);
            }
        }
    }
}
