/*
 * Collection serializer for a ReportItemCollection of ReportItem under the ReportItems element
 * name; all its behavior is inherited.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal sealed class ReportItemsSerializer : CollectionSerializer<ReportItemCollection, ReportItem>
	{
		public override string ElementName => "ReportItems";

		public ReportItemsSerializer(RdlSerializationContext manager)
			: base(manager)
		{
		}
	}
}
