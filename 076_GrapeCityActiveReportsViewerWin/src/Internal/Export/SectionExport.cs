/*
 * Wraps a section-report export filter behind the viewer's Export base class; the filter is
 * created by reflection from an optional export assembly. The constructor builds the filter once,
 * and Enabled stays false when no filter could be created. The display name, save-dialog filter
 * and extension follow the export type: Html switches to single-file form when forceOneFile is
 * set, and Xls switches to xlsx by reading the filter's FileFormat property. DoExport hands that
 * same filter to the viewer, either as a stream over the target file or as a FileInfo. SetMode
 * fills the list of filtered properties, which is null until it is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Export;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
    internal class SectionExport : Export
    {
        /// <summary>
        /// Filter instance built once in the constructor; it is null when its assembly or type is
        /// missing. It is also exposed as ExportOptions, so option changes made there apply to the
        /// next DoExport.
        /// </summary>
        private readonly IDocumentExport _export;
        /// <summary>
        /// When true, Html export produces one mht file instead of an html target, which also makes
        /// IsOneFileExport true.
        /// </summary>
        private readonly bool _forceOneFile;
        private List<string> _filteredProperties;

        /// <summary>
        /// Defaults to multi-file Html and skips the check for the Rdf export assembly.
        /// </summary>
        public SectionExport(ExportType exportType)
            : this(exportType, false, false)
        {
        }

        public SectionExport(ExportType exportType, bool forceOneFile, bool checkRdfRe)
            : base(exportType)
        {
            _forceOneFile = forceOneFile;
            _export = CreateExportFilter(exportType);
            // Enabled needs a created filter. When checkRdfRe is set, it also needs a successful
            // load of the Rdf export assembly.
            Enabled = _export != null && (!checkRdfRe || checkRdfRe && CheckRdfRe());
            DisplayName = GetLocalizedDisplayName(exportType);
        }

        private string GetLocalizedDisplayName(ExportType exportType)
        {
            switch (exportType)
            {
                case ExportType.Html:
                    return _forceOneFile ? ExportResources.SectionMhtDisplayName : ExportResources.SectionHtmlDisplayName;
                case ExportType.Image:
                    return ExportResources.SectionImageDisplayName;
                case ExportType.Pdf:
                    return ExportResources.SectionPdfDisplayName;
                case ExportType.Word:
                    return ExportResources.SectionWordDisplayName;
                case ExportType.Xls:
                    return ExportResources.SectionXlsDisplayName;
                case ExportType.Xml:
                    return ExportResources.SectionXmlDisplayName;
                default:
                    return string.Empty;
            }
        }

        private bool CheckRdfRe()
        {
            try
            {
                // Any load failure, such as a missing file, is caught below and reported as false
                // rather than thrown.
                return Assembly.Load(AssemblyNames2.GetAssemblyFullName("SOLDENIX.ActiveReports.Export.Rdf")) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Every type except Html counts as one file; Html does so only with forceOneFile.
        /// </summary>
        public override bool IsOneFileExport => ExportType != ExportType.Html || _forceOneFile;

        public override IList<string> FilteredProperties => _filteredProperties;

        public override string Filter
        {
            get
            {
                switch (ExportType)
                {
                    case ExportType.Html:
                        return _forceOneFile ? ExportResources.MhtFilter : ExportResources.HtmlFilter;
                    case ExportType.Image:
                        return ExportResources.TiffFilter;
                    case ExportType.Pdf:
                        return ExportResources.PdfFilter;
                    case ExportType.Word:
                        return ExportResources.RtfFilter;
                    case ExportType.Xls:
                        // Reads the filter's format at call time, so changing ExportOptions after
                        // construction changes the filter shown.
                        return IsXlsxExport(_export) ? ExportResources.XlsxFilter : ExportResources.XlsFilter;
                    case ExportType.Xml:
                        return ExportResources.TxtFilter;
                    default:
                        return ExportResources.AllFilesFilter;
                }
            }
        }

        public override string Extension
        {
            get
            {
                switch (ExportType)
                {
                    case ExportType.Html:
                        return _forceOneFile ? ".mht" : ".html";
                    case ExportType.Image:
                        return ".tiff";
                    case ExportType.Pdf:
                        return ".pdf";
                    case ExportType.Word:
                        return ".rtf";
                    case ExportType.Xls:
                        return IsXlsxExport(_export) ? ".xlsx" : ".xls";
                    case ExportType.Xml:
                        return ".txt";
                    default:
                        return string.Empty;
                }
            }
        }

        public override object ExportOptions => _export;

        public override void DoExport(IExportViewer viewer, string fileName)
        {
            Task exportTask = new Task(() =>
            {
                try
                {
                    // One-file exports get a stream over the target. FileMode.Create overwrites an
                    // existing file, and the using block closes the stream whether the export
                    // returns or throws.
                    if (IsOneFileExport)
                    {
                        using (var fileStream = new FileStream(fileName, FileMode.Create))
                        {
                            viewer.Export(_export, fileStream);
                        }
                    }
                    else
                    {
                        // Otherwise the viewer gets the target path as a FileInfo rather than an
                        // open stream.
                        viewer.Export(_export, new FileInfo(fileName));
                    }
                }
                catch (Exception ex)
                {
                    // Errors go to the viewer here, so the Wait below returns normally for them
                    // instead of throwing.
                    viewer.HandleError(ex);
                }
            });
            // Start followed by Wait runs the export on a pool thread but blocks the caller until
            // it finishes, so DoExport stays synchronous.
            exportTask.Start();
            exportTask.Wait();
            exportTask.Dispose();
        }

        /// <summary>
        /// Detects xlsx output by reflection, so it needs no compile-time reference to the Excel
        /// filter type. A null filter, a missing FileFormat property or getter, or a null value all
        /// give false. The value is converted to int and only 1 counts as xlsx: a FileFormat enum
        /// whose value is 1 gives true, and 0 gives false.
        /// </summary>
        internal static bool IsXlsxExport(IDocumentExport excelExport)
        {
            if (excelExport == null) return false;
            var prop = excelExport.GetType().GetProperty("FileFormat");
            if (prop == null) return false;
            var getMethod = prop.GetGetMethod();
            if (getMethod == null) return false;
            object xlsxVal = prop.GetGetMethod().Invoke(excelExport, new object[] { });
            if (xlsxVal == null) return false;
            try
            {
                return Convert.ToInt32(xlsxVal) == 1;
            }
            catch (InvalidCastException)
            {
                return false;
            }
        }

        /// <summary>
        /// Loads the export assembly for the type and creates its section filter by type name.
        /// GetType here does not throw and ignores case, so a missing assembly or type yields null
        /// instead of an exception. Word and Xls are tried only when LoadExcelMsAssembly returns an
        /// assembly, and export types without a case give null.
        /// </summary>
        internal static IDocumentExport CreateExportFilter(ExportType exportType)
        {
            Assembly dll = null;
            string filter = null;
            switch (exportType)
            {
                case ExportType.Html:
                    dll = LoadAssembly("SOLDENIX.ActiveReports.Export.Html");
                    filter = "GrapeCity.ActiveReports.Export.Html.Section.HtmlExport";
                    break;
                case ExportType.Pdf:
                    dll = LoadAssembly("SOLDENIX.ActiveReports.Export.Pdf");
                    filter = "GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport";
                    break;
                case ExportType.Xml:
                    dll = LoadAssembly("SOLDENIX.ActiveReports.Export.Xml");
                    filter = "GrapeCity.ActiveReports.Export.Xml.Section.TextExport";
                    break;
                case ExportType.Image:
                    dll = LoadAssembly("SOLDENIX.ActiveReports.Export.Image");
                    filter = "GrapeCity.ActiveReports.Export.Image.Tiff.Section.TiffExport";
                    break;
                case ExportType.Word:
                    if (LoadExcelMsAssembly() != null)
                    {
                        dll = LoadAssembly("SOLDENIX.ActiveReports.Export.Word");
                        filter = "GrapeCity.ActiveReports.Export.Word.Section.RtfExport";
                    }

                    break;
                case ExportType.Xls:
                    if (LoadExcelMsAssembly() != null)
                    {
                        dll = LoadAssembly("SOLDENIX.ActiveReports.Export.Excel");
                        filter = "GrapeCity.ActiveReports.Export.Excel.Section.XlsExport";
                    }
                    break;
            }

            var t = dll != null ? dll.GetType(filter, false, true) : null;
            var instance = (IDocumentExport)(t != null ? Activator.CreateInstance(t) : null);
            if (t != null && exportType == ExportType.Xml)
            {
                // The text export gets its Encoding set to UTF-8 through reflection right after it
                // is created.
                t.GetProperty("Encoding").GetSetMethod().Invoke(instance, new object[] { Encoding.UTF8 });
            }

            return instance;
        }

        internal void SetMode(CompatibilityModes mode)
        {
            _filteredProperties = GetFilteredProperties(ExportType, mode);
        }

        /// <summary>
        /// CrossPlatform mode filters nothing. Other modes hide Watermark for Pdf only, and null
        /// means no filtering.
        /// </summary>
        private static List<string> GetFilteredProperties(ExportType exportType, CompatibilityModes mode)
        {
            if (mode == CompatibilityModes.CrossPlatform)
                return null;

            if (exportType == ExportType.Pdf)
            {
                return new List<string> { "Watermark" };

            }
            return null;
        }
    }
}
