/*
 * Writes a text item's value to XML as an attribute or an element, depending on its data element
 * style and the current render pass.
 */
using GrapeCity.ActiveReports.Export.Xml.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
	internal sealed class TextItemRenderer : TextItemRendererBase
	{
		public static readonly TextItemRenderer Instance = new TextItemRenderer();

		protected override DataElementOutputResults WriteTextItem(XmlExportContext context, ITextItem textData, string xmlStr, DataElementStyle dataElementStyle)
		{
			// An empty value is skipped unless the settings ask for empty attributes.
			if (string.IsNullOrEmpty(xmlStr) && !context.XmlExportSettings.WriteEmptyAttributes)
			{
				return DataElementOutputResults.NoContent;
			}
			// AttributeNormal items become attributes, except during the element-only pass, where
			// they fall through to element output.
			if (dataElementStyle == DataElementStyle.AttributeNormal && context.RenderType != DataElementOutput.ElementOnly)
			{
				context.Writer.WriteAttributeString(textData.DataElementName, xmlStr);
				return DataElementOutputResults.XmlAttribute | DataElementOutputResults.DynamicContent;
			}
			context.Writer.WriteElementString(textData.DataElementName, xmlStr);
			return DataElementOutputResults.Default;
		}
	}
}
