/*
 * Bridges the designer's JSON report format and the report store's XML formats. Saving and
 * updating parse the incoming JSON, serialize it to XML and hand it to the store under the store's
 * report type. Loading reads the stored XML and serializes it back to JSON. Types are translated
 * both ways: Rdl, Rdl_json and Spx on the designer side correspond to Rdlx, Rdlx_json and Rpx in
 * the store, and listed reports are mapped back so the designer sees only its own types.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Web.Designer;
using GrapeCity.ActiveReports.Web.Viewer;
using GrapeCity.ActiveReports.Rendering.Tools;
using System.Text;
using GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal class ReportDesignService : IReportStorage
    {
        private readonly IReportStore _reportStore;
        private readonly IResourceRepositoryProvider _resourceProvider;

        public ReportDesignService(IReportStore reportStore, IResourceRepositoryProvider resourceProvider)
        {
            // Both dependencies are required; a null argument fails construction with a plain
            // Exception.
            _reportStore = reportStore ?? throw new Exception("ReportStore is not specified");
            _resourceProvider = resourceProvider ?? throw new Exception("Resource provider is not specified");
        }

        /// <summary>
        /// The store's descriptor supplies the stored type that picks the converter; the type
        /// argument is not used. The store stream is disposed once the JSON stream has been
        /// produced.
        /// </summary>
        public Stream LoadReport(string reportId, ReportType? type = default)
        {
            var reportInfo = _reportStore.GetReportDescriptor(reportId);
            using (var reportJsonStream = _reportStore.LoadReport(reportId))
            {
                return ConvertToJson(reportJsonStream, reportInfo.Type);
            }
        }

        /// <summary>
        /// The XML stream from ReadReportFromJson is disposed as soon as the store returns, so the
        /// store has to consume it before then. For example, a save as Rdl_json reaches the store
        /// as Rdlx_json.
        /// </summary>
        public async Task<string> SaveReport(ReportType reportType, string reportId, Stream reportData, SaveSettings settings = SaveSettings.None)
        {
            using (var report = await ReadReportFromJson(reportData, reportType, reportId))
            {
                var reportTypeEx = ToExtendedReportType(reportType);
                return _reportStore.SaveReport(reportTypeEx, reportId, report, settings);
            }
        }

        public async Task<string> UpdateReport(ReportType reportType, string reportId, Stream reportData)
        {
            using (var report = await ReadReportFromJson(reportData, reportType, reportId))
            {
                var reportTypeEx = ToExtendedReportType(reportType);
                return _reportStore.UpdateReport(reportTypeEx, reportId, report);
            }
        }

        /// <summary>
        /// Each stored report is copied with its type mapped back; a stored type other than Rdlx,
        /// Rdlx_json or Rpx makes the whole listing throw.
        /// </summary>
        public ReportInfo[] ListReports() => _reportStore.ListReports().Select(WitdrawReportData).ToArray();

        /// <summary>
        /// Reports stored as ContinuousPage are shown to the designer as MultiSection; other
        /// subtypes and null pass through unchanged.
        /// </summary>
        private RdlSubtype? WitdrawRdlSubtype(RdlSubtype ? subtype)
        {
            switch (subtype)
            {
                case RdlSubtype.ContinuousPage: return RdlSubtype.MultiSection;
                default: return subtype;
            }
        }

        private ReportType WitdrawReportType(ReportType reportType)
        {
            switch (reportType)
            {
                case ReportType.Rdlx: return ReportType.Rdl;
                case ReportType.Rdlx_json: return ReportType.Rdl_json;
                case ReportType.Rpx: return ReportType.Spx;
                default: throw new ArgumentOutOfRangeException(nameof(reportType), reportType, null);
            }
        }

        public void DeleteReport(string reportId) => _reportStore.DeleteReport(reportId);

        /// <summary>
        /// Inverse of WitdrawReportType; only Rdl, Rdl_json and Spx are accepted, so save and
        /// update reject any other type.
        /// </summary>
        private ReportType ToExtendedReportType(ReportType reportType)
        {
            switch (reportType)
            {
                case ReportType.Rdl: return ReportType.Rdlx;
                case ReportType.Rdl_json: return ReportType.Rdlx_json;
                case ReportType.Spx: return ReportType.Rpx;
                default: throw new ArgumentOutOfRangeException(nameof(reportType), reportType, null);
            }
        }

        private async Task<Stream> ReadReportFromJson(Stream stream, ReportType reportType, string reportId = null)
        {
            switch (reportType)
            {
                case ReportType.Rdl:
                case ReportType.Rdl_json:
                    // The reader is created with leaveOpen set, so the caller's stream stays open.
                    // RDL reports are checked for external connection strings before they are
                    // serialized to XML.
                    var report = await (new StreamReader(stream, Encoding.UTF8, true, 1024, true).LoadRdlJson());
                    CheckExternalConnectionStringReferences(report);
                    return report.ToXmlStream();

                case ReportType.Spx:
                    var reportObject = await stream.LoadRpxJson();
                    if (!string.IsNullOrEmpty(reportId))
                    {
                        // The Rpx document name comes from the report id's file name, e.g.
                        // reports/Sales.rpx becomes Sales; a null or empty id keeps the name from
                        // the JSON.
                        reportObject.Document.Name = Path.GetFileNameWithoutExtension(reportId);
                    }
                    return reportObject.ToXmlStream();

                default:
                    throw new ArgumentOutOfRangeException(nameof(reportType), reportType, null);
            }
        }

        /// <summary>
        /// Rejects the report if any data source uses an external connection string; data sources
        /// without connection properties are skipped by the null-conditional.
        /// </summary>
        private static void CheckExternalConnectionStringReferences(PageReportModel.Report report)
        {
            if (report.DataSources.Any(s => s.ConnectionProperties?.ConnectStringType == PageReportModel.ConnectStringType.External))
            {
                throw new InvalidOperationException("The report which contains external connection string references cannot be saved.");
            }
        }
        private ReportInfo WitdrawReportData(ReportInfo reportInfo) => new ReportInfo
        {
            Id = reportInfo.Id,
            Name = reportInfo.Name,
            ReportType = WitdrawReportType(reportInfo.ReportType),
            RdlSubtype = WitdrawRdlSubtype(reportInfo.RdlSubtype)
        };

        /// <summary>
        /// Only the stored types Rdlx, Rdlx_json and Rpx can be loaded; anything else throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private Stream ConvertToJson(Stream stream, ReportType reportType)
        {
            switch (reportType)
            {
                case ReportType.Rdlx:
                case ReportType.Rdlx_json:
                    // Resources referenced by the report, such as themes or subreports, are
                    // resolved through the repository provider while the report loads.
                    // ReportExtensions' report serializers, named: this namespace's ToJsonStream(object) would take the call.
                    return ReportExtensions.ToJsonStream(new StreamReader(stream, Encoding.UTF8, true, 1024, true)
                        .LoadRdlXml(resourceInfo => _resourceProvider.GetResource(resourceInfo)));
                case ReportType.Rpx:
                    return ReportExtensions.ToJsonStream(stream.LoadRpxXml());

                default:
                    throw new ArgumentOutOfRangeException(nameof(reportType), reportType, null);
            }
        }
    }
}
