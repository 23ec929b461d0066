using GrapeCity.ActiveReports.Core.Rdl.Extensibility;
using GrapeCity.ActiveReports.Core.Rdl.Persistence.Xml;
using GrapeCity.ActiveReports.Core.Rdl.Seralization.Common;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rdl.Extensibility.XML
{
	/// <summary>
	/// Serializer for the DataSetParameters class.
	/// </summary>
	public static class DataSetParametersSerializer
	{
		/// <summary>
		/// Create the serializer.
		/// </summary>
		/// <param name="xmlNameSpace">The namespace to use.</param>
		public static IXmlItemSerializer Create(string xmlNameSpace)
		{
			// This writes the same element name, Parameter, as ActionParameterSerializer, but it
			// has no Omit. Which serializer is used depends on where it is plugged in, not on the
			// XML.
			return SerializerBuilder.Type<Parameter>("Parameter", xmlNameSpace)
				.Attr("Name", x => x.Name, Coders.StringDefEmpty)
				.Prop("Value", x => x.Value, ExpressionCoder.Expression.Default.EmptyString)
				.BuildXmlSerializer();
		}
	}
}
