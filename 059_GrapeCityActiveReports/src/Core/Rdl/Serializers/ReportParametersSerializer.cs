/*
 * Binds the report parameter collection to RDL XML through the generic collection serializer,
 * which groups the items under a ReportParameters element.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Core.Rdl.Persistence.Xml;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal sealed class ReportParametersSerializer : CollectionSerializer<ReportParameterCollection, ReportParameter>
    {
        public ReportParametersSerializer(ImportManager manager) : base(manager) { }
        public override string ElementName
        {
            get { return "ReportParameters"; }
        }
    }
}
