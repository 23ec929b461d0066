using System.IO;
using GrapeCity.ActiveReports.Core.Rdl.Json;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Rdl.Import
{
    /// <summary>
    /// Provides a method for importing RDL files into report definition.
    /// </summary>
    public sealed class ReportImporter
    {
        /// <summary>
        /// Created once and shared by every import made through this instance.
        /// </summary>
        private readonly IReportComponentFactory _factory;

        /// <summary>
        /// Initializes a new instance of <see cref="ReportImporter"/> class. 
        /// </summary>
        public ReportImporter()
        {
            _factory = new ReportComponentFactory();
        }

        /// <summary>
        /// Imports RDL file.
        /// </summary>
        /// <param name="file">RDL file to import.</param>
        /// <param name="options">Import options.</param>
        /// <returns><see cref="Report"/> imported from RDL file.</returns>
        public Report ImportRdl(FileInfo file, ImportOptions options)
        {
            // A null options argument falls back to a fresh ImportOptions, so all its default
            // settings apply.
            options ??= new ImportOptions();
            var deserializer = new ReportDeserializer(_factory, options);
            var report = deserializer.DeserializeRoot(file);
            ConvertReport(report, options.Version);
            return report;
        }

        /// <summary>
        /// Imports RDL file.
        /// </summary>
        /// <param name="file">RDL file to import.</param>
        /// <param name="options">Import options.</param>
        /// <returns><see cref="Report"/> imported from RDL file.</returns>
        public Report ImportRdl(TextReader file, ImportOptions options)
        {
            options ??= new ImportOptions();
            var deserializer = new ReportDeserializer(_factory, options);
            var report = deserializer.DeserializeRoot(file);
            ConvertReport(report, options.Version);
            return report;
        }

        /// <summary>
        /// Only Rdl2011 upgrades. Every other version value takes the downgrade path.
        /// </summary>
        private static void ConvertReport(Report report, RdlVersion version)
        {
            if (version == RdlVersion.Rdl2011)
            {
                report.Upgrade();
            }
            else
            {
                Downgrade(report);
            }
        }

        /// <summary>
        /// Folds the first section back into report-level properties. A report with no sections is
        /// left untouched.
        /// </summary>
        private static void Downgrade(Report report)
        {
            if (report.ReportSections.Count == 0)
            {
                return;
            }

            var reportSection = report.ReportSections[0];
            // When the section has no Page, the report's page settings are overwritten with the
            // defaults of a new ReportSectionPage, not kept.
            var page = reportSection.Page ?? new ReportSectionPage();

            // Move back all properties into Report.
            report.PaperOrientation = page.PaperOrientation;

            // Body
            report.Body = reportSection.Body;
            report.Width = reportSection.Width;

            // Page
            report.PageFooter = page.PageFooter;
            report.PageHeader = page.PageHeader;
            report.PageWidth = page.PageWidth;
            report.PageHeight = page.PageHeight;
            report.BottomMargin = page.BottomMargin;
            report.TopMargin = page.TopMargin;
            report.LeftMargin = page.LeftMargin;
            report.RightMargin = page.RightMargin;

            // Runs after all copying and removes every section. Content of sections after the
            // first is not carried over.
            report.ReportSections.Clear();
        }
    }

    /// <summary>
    /// Provides options for the import functionality.
    /// </summary>
    public class ImportOptions
    {
        /// <summary>
        /// Gets or sets the version of the RDL to upgrade the report to.
        /// </summary>
        public RdlVersion Version;

        /// <summary>
        /// Gets or sets the textbox import options.
        /// </summary>
        public TextBoxImportOptions TextBoxOptions = new TextBoxImportOptions();

        /// <summary>
        /// Gets or sets the chart import options.
        /// </summary>
        public ChartImportOptions ChartOptions = new ChartImportOptions();

        /// <summary>
        /// Gets or sets the tablix import options.
        /// </summary>
        public TablixImportOptions TablixOptions = new TablixImportOptions();
    }

    /// <summary>
    /// Provides options for the textbox import.
    /// </summary>
    public class TextBoxImportOptions
    {
        /// <summary>
        /// Gets or sets the conversion type of the textbox during import.
        /// </summary>
        [System.Obsolete("Use ConversionType instead.")]
        public TextBoxConversionType CoversionType;

        /// <summary>
        /// Gets or sets the conversion type of the textbox during import.
        /// </summary>
        public TextBoxConversionType ConversionType;
    }

    /// <summary>
    /// Provides options for the tablix import.
    /// </summary>
    public class TablixImportOptions
    {
        /// <summary>
        /// Gets or sets the conversion type of the tablix during import.
        /// </summary>
        [System.Obsolete("Use ConversionType instead.")]
        public TablixConversionType CoversionType;

        /// <summary>
        /// Gets or sets the conversion type of the tablix during import.
        /// </summary>
        public TablixConversionType ConversionType;
    }

    /// <summary>
    /// Provides options for the chart import.
    /// </summary>
    public class ChartImportOptions
    {
        /// <summary>
        /// Gets the whether to convert page report charts into Data Visualization components.
        /// </summary>
        public bool ConvertToDV = true;
    }
}
