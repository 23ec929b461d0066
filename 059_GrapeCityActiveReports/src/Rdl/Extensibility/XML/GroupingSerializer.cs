/*
 * Builds the XML serializer for a Grouping element, writing Name as an attribute and the remaining
 * properties as child elements. Filter items are coded by FiltersSerializer, and interactive
 * filters by a collection coder from InteractiveFiltersSerializer, both created with the same
 * namespace.
 */
using System;
using GrapeCity.ActiveReports.Core.Rdl.Extensibility;
using GrapeCity.ActiveReports.Core.Rdl.Persistence.Xml;
using GrapeCity.ActiveReports.Core.Rdl.Seralization.Common;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rdl.Extensibility.XML
{
	/// <summary>
	/// XML serializer for the Grouping class.
	/// </summary>
	public static class GroupingSerializer
	{
		/// <summary>
		/// Create the XML serializer.
		/// </summary>
		/// <param name="xmlNameSpace">The XML name space to use.</param>
		public static IXmlItemSerializer Create(string xmlNameSpace)
		{
			// Filters and InteractiveFilters each get a predicate that is true for an empty
			// collection. Each GroupExpression item is coded as an expression, and
			// DataElementOutput falls back to Auto.
			return SerializerBuilder.Type<Grouping>("Grouping", xmlNameSpace)
				.Attr("Name", x => x.Name, Coders.StringDefEmpty)
				.Prop("Filters", x => x.Filters, SerializerBuilder.Collection<Filter>(FiltersSerializer.Create(xmlNameSpace)), x => x.Count == 0)
				.Prop("InteractiveFilters", x => x.InteractiveFilters, InteractiveFiltersSerializer.CollectionCoder(xmlNameSpace), x => x.Count == 0)
				.Prop("GroupExpressions", x => x.GroupExpressions, SerializerBuilder.Expressions("GroupExpression"))
				.Prop("Label", x => x.Label, ExpressionCoder.Expression.Default.EmptyString)
				.Prop("DataCollectionName", x => x.DataCollectionName, Coders.StringDefEmpty)
				.Prop("DataElementName", x => x.DataElementName, Coders.StringDefEmpty)
				.Prop("DataElementOutput", x => x.DataElementOutput, Coders.Default(Coders.Enum<DataElementOutput>(), DataElementOutput.Auto))
				.BuildXmlSerializer();
		}
	}
}
