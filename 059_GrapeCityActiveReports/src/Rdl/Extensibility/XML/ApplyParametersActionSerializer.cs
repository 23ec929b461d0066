/*
 * Builds the XML serializer for an action's ApplyParameters element, which holds a Parameters
 * collection and a TargetBookmark expression. ActionSerializer creates it for its ApplyParameters
 * property.
 */
using GrapeCity.ActiveReports.Core.Rdl.Extensibility;
using GrapeCity.ActiveReports.Core.Rdl.Persistence.Xml;
using GrapeCity.ActiveReports.Core.Rdl.Seralization.Common;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rdl.Extensibility.XML
{
	/// <summary>
	/// Serializer for the ApplyParametersAction class.
	/// </summary>
	public static class ApplyParametersActionSerializer
	{
		/// <summary>
		/// Create the serializer.
		/// </summary>
		/// <param name="xmlNameSpace">The namespace to use.</param>
		public static IXmlItemSerializer Create(string xmlNameSpace)
		{
			// Each Parameters item is coded by a serializer from ApplyParameterSerializer that is
			// created with the same namespace string.
			return SerializerBuilder.Type<ApplyParametersAction>("ApplyParameters", xmlNameSpace)
				.Prop("Parameters", x => x.Parameters, SerializerBuilder.Collection<ApplyParameter>(ApplyParameterSerializer.Create(xmlNameSpace)))
				.Prop("TargetBookmark", x => x.TargetBookmark, ExpressionCoder.Expression.Default.EmptyString)
				.BuildXmlSerializer();
		}
	}
}
