/*
 * Builds the XML serializer for a drillthrough action's Parameter element, writing Name as an
 * attribute and Omit and Value as child elements.
 */
using System;
using GrapeCity.ActiveReports.Core.Rdl.Extensibility;
using GrapeCity.ActiveReports.Core.Rdl.Persistence.Xml;
using GrapeCity.ActiveReports.Core.Rdl.Seralization.Common;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rdl.Extensibility.XML
{
	public static class ActionParameterSerializer
	{
		public static IXmlItemSerializer Create(string xmlNameSpace)
		{
			// Omit uses an expression default of False, while Value defaults to an empty-string
			// expression.
			return SerializerBuilder.Type<Parameter>("Parameter", xmlNameSpace)
				.Attr("Name", x => x.Name, Coders.StringDefEmpty)
				.Prop("Omit", x => x.Omit, ExpressionCoder.Expression.Default.FromString("False"))
				.Prop("Value", x => x.Value, ExpressionCoder.Expression.Default.EmptyString)
				.BuildXmlSerializer();
		}
	}
}
