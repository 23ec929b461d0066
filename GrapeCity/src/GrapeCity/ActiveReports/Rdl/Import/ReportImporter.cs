/*
 * Reads an RDL report from a file or a text reader and then shapes it for the RDL version
 * requested in the options. Both overloads follow the same path: a null options argument is
 * replaced with defaults, an RdlSerializer built from the shared component factory and the options
 * deserializes the root, and ConvertReport changes the report in place. For Rdl2011 the report is
 * upgraded. For any other version the first report section's body and page settings are copied
 * onto report-level properties and the section list is emptied.
 */
using System.IO;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.Rdl.Import
{
    public sealed class ReportImporter
    {
        /// <summary>
        /// Created once in the constructor and handed to every RdlSerializer this importer builds,
        /// so all imports through one instance share it.
        /// </summary>
        private readonly IReportComponentFactory _factory;

        public ReportImporter()
        {
            _factory = new ReportComponentFactory();
        }

        public Report ImportRdl(System.IO.FileInfo file, ImportOptions options)
        {
            // Defaults give a fresh ImportOptions whose Version is the enum's default value and
            // whose sub-option objects are newly created.
            if (options == null)
                options = new ImportOptions();

            var importer = new RdlSerializer(_factory, options);
            var report = importer.DeserializeRoot(file);
            // Conversion runs after deserialization because it works on the finished report
            // object.
            ConvertReport(report, options.Version);
            return report;
        }

        public Report ImportRdl(System.IO.TextReader file, ImportOptions options)
        {
            if (options == null)
                options = new ImportOptions();

            var importer = new RdlSerializer(_factory, options);
            var report = importer.DeserializeRoot(file);
            ConvertReport(report, options.Version);
            return report;
        }

        /// <summary>
        /// Only an exact Rdl2011 match upgrades; every other RdlVersion value goes to Downgrade.
        /// </summary>
        private static void ConvertReport(Report report, RdlVersion version)
        {
            if (version == RdlVersion.Rdl2011)
            { 
                report.Upgrade();
                return;
            }
            Downgrade(report);
        }

        private static void Downgrade(Report report)
        {
            // A report with no sections is returned unchanged.
            if (report.ReportSections.Count == 0)
                return;

            // Only the first section is read; any later sections are dropped by the Clear below.
            var section = report.ReportSections[0];
            // A section without a Page still yields page values, taken from a newly created
            // ReportSectionPage.
            var page = section.Page ?? new ReportSectionPage();

            report.PaperOrientation = page.PaperOrientation;
            report.Body = section.Body;
            report.Width = section.Width;
            report.PageFooter = page.PageFooter;
            report.PageHeader = page.PageHeader;
            report.PageWidth = page.PageWidth;
            report.PageHeight = page.PageHeight;
            report.BottomMargin = page.BottomMargin;
            report.TopMargin = page.TopMargin;
            report.LeftMargin = page.LeftMargin;
            report.RightMargin = page.RightMargin;

            // Clearing must come after the copies, since the copied values are read from the
            // section being removed.
            report.ReportSections.Clear();
        }
    }

    public class ImportOptions
    {
        public RdlVersion Version;
        public TextBoxImportOptions TextBoxOptions = new TextBoxImportOptions();
        public ChartImportOptions ChartOptions = new ChartImportOptions();
        public TablixImportOptions TablixOptions = new TablixImportOptions();
    }

    public class TextBoxImportOptions
    {
#pragma warning disable 809
        [System.Obsolete("Use ConversionType instead.")]
        public TextBoxConversionType CoversionType;
#pragma warning restore

        public TextBoxConversionType ConversionType;
    }

    public class TablixImportOptions
    {
#pragma warning disable 809
        [System.Obsolete("Use ConversionType instead.")]
        public TablixConversionType CoversionType;
#pragma warning restore

        public TablixConversionType ConversionType;
    }

    public class ChartImportOptions
    {
        /// <summary>
        /// The one option with a non-default initial value; the conversion types start at their
        /// enum defaults.
        /// </summary>
        public bool ConvertToDV = true;
    }
}
