/*
 * Ties the generic collection serializer for ReportItemCollection and its ReportItem entries to
 * the ReportItems element name.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal sealed class ReportItemsSerializer : CollectionSerializer<ReportItemCollection, ReportItem>
    {
        public ReportItemsSerializer(SerializationContext manager) : base(manager) { }

        public override string ElementName => "ReportItems";
    }
}
