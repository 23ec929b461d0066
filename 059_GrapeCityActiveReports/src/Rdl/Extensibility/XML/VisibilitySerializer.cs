using System;
using GrapeCity.ActiveReports.Core.Rdl.Extensibility;
using GrapeCity.ActiveReports.Core.Rdl.Persistence.Xml;
using GrapeCity.ActiveReports.Core.Rdl.Seralization.Common;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rdl.Extensibility.XML
{
	/// <summary>
	/// Serializer for the Visibility class.
	/// </summary>
	public static class VisibilitySerializer
	{
		/// <summary>
		/// Create the XML serializer.
		/// </summary>
		/// <param name="xmlNameSpace">The XML name space to use.</param>
		public static IXmlItemSerializer Create(string xmlNameSpace)
		{
			// Hidden and ToggleItem are left out when empty, so a Visibility with neither set
			// writes only its element.
			return SerializerBuilder.Type<Visibility>("Visibility", xmlNameSpace)
				.Prop("Hidden", x => x.Hidden, ExpressionCoder.Expression.Default.EmptyString)
				.Prop("ToggleItem", x => x.ToggleItem, Coders.StringDefEmpty)
				.BuildXmlSerializer();
		}
	}
}
