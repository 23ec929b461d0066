/*
 * Builds the XML serializer for an Action element. BookmarkLink and Hyperlink use expression
 * coders, and Drillthrough and ApplyParameters use nested serializers built with the namespace
 * passed to Create.
 */
using GrapeCity.ActiveReports.Core.Rdl.Extensibility;
using GrapeCity.ActiveReports.Core.Rdl.Persistence.Xml;
using GrapeCity.ActiveReports.Core.Rdl.Seralization.Common;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rdl.Extensibility.XML
{
	public static class ActionSerializer
	{
		public static IXmlItemSerializer Create(string xmlNameSpace)
		{
			// Only ApplyParameters gets an extra predicate, which is true when its value is null.
			return SerializerBuilder.Type<Action>("Action", xmlNameSpace)
				.Prop("BookmarkLink", x => x.BookmarkLink, ExpressionCoder.Expression.Default.EmptyString)
				.Prop("Drillthrough", x => x.Drillthrough, DrillthroughSerializer.Create(xmlNameSpace))
				.Prop("Hyperlink", x => x.Hyperlink, ExpressionCoder.Expression.Default.EmptyString)
				.Prop("ApplyParameters", x => x.ApplyParameters, ApplyParametersActionSerializer.Create(xmlNameSpace), x => x == null)
				.BuildXmlSerializer();
		}
	}
}
