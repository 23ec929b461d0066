using System;
using GrapeCity.ActiveReports.Core.Rdl.Extensibility;
using GrapeCity.ActiveReports.Core.Rdl.Persistence.Xml;
using GrapeCity.ActiveReports.Core.Rdl.Seralization.Common;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rdl.Extensibility.XML
{
	/// <summary>
	/// Serializer for the SortBy class.
	/// </summary>
	public static class SortBySerializer
	{
		/// <summary>
		/// Create the XML serializer.
		/// </summary>
		/// <param name="xmlNameSpace">The XML name space to use.</param>
		public static IXmlItemSerializer Create(string xmlNameSpace)
		{
			// Direction is left out when it is Ascending, so a missing Direction element reads
			// back as Ascending. SortExpression is left out when it is an empty expression.
			return SerializerBuilder.Type<SortBy>("SortBy", xmlNameSpace)
				.Prop("Direction", x => x.Direction, Coders.Default(Coders.Enum<SortByDirection>(), SortByDirection.Ascending))
				.Prop("SortExpression", x => x.SortExpression, ExpressionCoder.Expression.Default.EmptyString)
				.BuildXmlSerializer();
		}
	}
}
