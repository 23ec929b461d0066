using System;
using GrapeCity.ActiveReports.Core.Rdl.Extensibility;
using GrapeCity.ActiveReports.Core.Rdl.Persistence.Xml;
using GrapeCity.ActiveReports.Core.Rdl.Seralization.Common;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rdl.Extensibility.XML
{
	/// <summary>
	/// Serializer for the Drillthrough class.
	/// </summary>
	public static class DrillthroughSerializer
	{
		/// <summary>
		/// Create the serializer.
		/// </summary>
		/// <param name="xmlNameSpace">The namespace to use.</param>
		public static IXmlItemSerializer Create(string xmlNameSpace)
		{
			// Parameters uses ActionParameterSerializer, so each drill-through parameter carries
			// Omit as well as Name and Value. The Parameters element has no skip rule when the
			// collection is empty.
			return SerializerBuilder.Type<Drillthrough>("Drillthrough", xmlNameSpace)
				.Prop("ReportName", x => x.ReportName, ExpressionCoder.Expression.Default.EmptyString)
				.Prop("Parameters", x => x.Parameters, SerializerBuilder.Collection<Parameter>(ActionParameterSerializer.Create(xmlNameSpace)))
				.BuildXmlSerializer();
		}
	}
}
