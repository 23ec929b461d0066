/*
 * Builds the XML serializer for one ApplyParameter, written as a Parameter element with a Name
 * attribute. Its Type child uses the ApplyParameterType enum with Set as the default, and its
 * Value expression defaults to null. ApplyParametersActionSerializer uses this serializer for each
 * item in its Parameters collection.
 */
using GrapeCity.ActiveReports.Core.Rdl.Extensibility;
using GrapeCity.ActiveReports.Core.Rdl.Persistence.Xml;
using GrapeCity.ActiveReports.Core.Rdl.Seralization.Common;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Rdl.Extensibility.XML
{
	/// <summary>
	/// Serializer for the ApplyParameter class.
	/// </summary>
	public static class ApplyParameterSerializer
	{
		/// <summary>
		/// Create the serializer.
		/// </summary>
		/// <param name="xmlNameSpace">The namespace to use.</param>
		public static IXmlItemSerializer Create(string xmlNameSpace)
		{
			// The element name matches the one used for drillthrough parameters, so the enclosing
			// element decides which serializer reads it.
			return SerializerBuilder.Type<ApplyParameter>("Parameter", xmlNameSpace)
				.Attr("Name", x => x.Name, Coders.StringDefEmpty)
				.Prop("Type", x => x.Type, Coders.Default(Coders.Enum<ApplyParameterType>(), ApplyParameterType.Set))
				.Prop("Value", x => x.Value, Coders.Default<ExpressionInfo>(ExpressionCoder.Expression, null))
				.BuildXmlSerializer();
		}
	}
}
