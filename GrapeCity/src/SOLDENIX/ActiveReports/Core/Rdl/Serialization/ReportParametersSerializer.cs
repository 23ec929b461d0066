/*
 * Collection serializer for a ReportParameterCollection of ReportParameter under the
 * ReportParameters element name, inheriting all reading and writing behavior.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal sealed class ReportParametersSerializer : CollectionSerializer<ReportParameterCollection, ReportParameter>
	{
		public override string ElementName => "ReportParameters";

		public ReportParametersSerializer(RdlSerializationContext manager)
			: base(manager)
		{
		}
	}
}
