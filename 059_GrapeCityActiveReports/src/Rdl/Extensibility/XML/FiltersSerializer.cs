using System;
using GrapeCity.ActiveReports.Core.Rdl.Extensibility;
using GrapeCity.ActiveReports.Core.Rdl.Persistence.Xml;
using GrapeCity.ActiveReports.Core.Rdl.Seralization.Common;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rdl.Extensibility.XML
{
	/// <summary>
	/// The XML serializer for the Filter class.
	/// </summary>
	public static class FiltersSerializer
	{
		///<summary>
		///Create the XML serializer
		///</summary>
		/// <param name="xmlNameSpace">The name space to use.</param>
		public static IXmlItemSerializer Create(string xmlNameSpace)
		{
			// Each FilterValue in FilterValues is written as its own element. Operator has no
			// default, so it is always written, even when the expression and values are empty.
			return SerializerBuilder.Type<Filter>("Filter", xmlNameSpace)
				.Prop("FilterExpression", x => x.FilterExpression, ExpressionCoder.Expression.Default.EmptyString)
				.Prop("FilterValues", x => x.FilterValues, SerializerBuilder.Expressions("FilterValue"))
				.Prop("Operator", x => x.Operator, Coders.Enum<FilterOperator>())
				.BuildXmlSerializer();
		}
	}
}
