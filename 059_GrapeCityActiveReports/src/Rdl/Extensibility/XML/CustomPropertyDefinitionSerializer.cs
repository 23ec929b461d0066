using System;
using GrapeCity.ActiveReports.Core.Rdl.Extensibility;
using GrapeCity.ActiveReports.Core.Rdl.Persistence.Xml;
using GrapeCity.ActiveReports.Core.Rdl.Seralization.Common;
using GrapeCity.ActiveReports.PageReportModel;


namespace GrapeCity.ActiveReports.Rdl.Extensibility.XML
{
	/// <summary>
	/// Serializer for the CustomPropertyDefinition class.
	/// </summary>
	public static class CustomPropertyDefinitionSerializer
	{
		/// <summary>
		/// Create the serializer.
		/// </summary>
		/// <param name="xmlNameSpace">The name space to use</param>
		public static IXmlItemSerializer Create(string xmlNameSpace)
		{
			// The element name is CustomProperty, not the class name. Name is an attribute, and
			// Value is left out when it is an empty expression.
			return SerializerBuilder.Type<CustomPropertyDefinition>("CustomProperty", xmlNameSpace)
				.Attr("Name", x => x.Name, Coders.StringDefEmpty)
				.Prop("Value", x => x.Value, ExpressionCoder.Expression.Default.EmptyString)
				.BuildXmlSerializer();
		}
	}
}
