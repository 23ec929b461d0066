namespace GrapeCity.ActiveReports.Export.Excel.Page.AssemblyResources
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Reflection;
    using System.Resources;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0"), DebuggerNonUserCode]
    internal class ExcelTdResources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal ExcelTdResources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager manager = new ResourceManager("GrapeCity.ActiveReports.Export.Excel.Page.AssemblyResources.ExcelTdResources", typeof(ExcelTdResources).Assembly);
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

        internal static string AllowImagesName
        {
            get
            {
                return ResourceManager.GetString("AllowImagesName", resourceCulture);
            }
        }

        internal static string AutoRowsHeightName
        {
            get
            {
                return ResourceManager.GetString("AutoRowsHeightName", resourceCulture);
            }
        }

        internal static string ColumnsDelimiterName
        {
            get
            {
                return ResourceManager.GetString("ColumnsDelimiterName", resourceCulture);
            }
        }

        internal static string CsvName
        {
            get
            {
                return ResourceManager.GetString("CsvName", resourceCulture);
            }
        }

        internal static string DateTimeFormat_Description
        {
            get
            {
                return ResourceManager.GetString("DateTimeFormat_Description", resourceCulture);
            }
        }

        internal static string DateTimeFormat_Name
        {
            get
            {
                return ResourceManager.GetString("DateTimeFormat_Name", resourceCulture);
            }
        }

        internal static string Desc_AllowImages
        {
            get
            {
                return ResourceManager.GetString("Desc_AllowImages", resourceCulture);
            }
        }

        internal static string Desc_AutoRowsHeight
        {
            get
            {
                return ResourceManager.GetString("Desc_AutoRowsHeight", resourceCulture);
            }
        }

        internal static string Desc_ColumnsDelimiter
        {
            get
            {
                return ResourceManager.GetString("Desc_ColumnsDelimiter", resourceCulture);
            }
        }

        internal static string Desc_Csv
        {
            get
            {
                return ResourceManager.GetString("Desc_Csv", resourceCulture);
            }
        }

        internal static string Desc_Encoding
        {
            get
            {
                return ResourceManager.GetString("Desc_Encoding", resourceCulture);
            }
        }

        internal static string Desc_FileFormat
        {
            get
            {
                return ResourceManager.GetString("Desc_FileFormat", resourceCulture);
            }
        }

        internal static string Desc_NoHeader
        {
            get
            {
                return ResourceManager.GetString("Desc_NoHeader", resourceCulture);
            }
        }

        internal static string Desc_QuotationSymbol
        {
            get
            {
                return ResourceManager.GetString("Desc_QuotationSymbol", resourceCulture);
            }
        }

        internal static string Desc_RowsDelimiter
        {
            get
            {
                return ResourceManager.GetString("Desc_RowsDelimiter", resourceCulture);
            }
        }

        internal static string Desc_Xlsx
        {
            get
            {
                return ResourceManager.GetString("Desc_Xlsx", resourceCulture);
            }
        }

        internal static string EmptyValueError
        {
            get
            {
                return ResourceManager.GetString("EmptyValueError", resourceCulture);
            }
        }

        internal static string EncodingName
        {
            get
            {
                return ResourceManager.GetString("EncodingName", resourceCulture);
            }
        }

        internal static string FileFormatName
        {
            get
            {
                return ResourceManager.GetString("FileFormatName", resourceCulture);
            }
        }

        internal static string NoHeaderName
        {
            get
            {
                return ResourceManager.GetString("NoHeaderName", resourceCulture);
            }
        }

        internal static string NumericFormat_Description
        {
            get
            {
                return ResourceManager.GetString("NumericFormat_Description", resourceCulture);
            }
        }

        internal static string NumericFormat_Name
        {
            get
            {
                return ResourceManager.GetString("NumericFormat_Name", resourceCulture);
            }
        }

        internal static string QuotationSymbolName
        {
            get
            {
                return ResourceManager.GetString("QuotationSymbolName", resourceCulture);
            }
        }

        internal static string RowsDelimiterName
        {
            get
            {
                return ResourceManager.GetString("RowsDelimiterName", resourceCulture);
            }
        }

        internal static string TooManyRowsMessage
        {
            get
            {
                return ResourceManager.GetString("TooManyRowsMessage", resourceCulture);
            }
        }

        internal static string XlsxName
        {
            get
            {
                return ResourceManager.GetString("XlsxName", resourceCulture);
            }
        }
    }
}
