/*
 * Writes a check box as an element named by its DataElementName, with a Checked attribute and its
 * text as content.
 */
using GrapeCity.ActiveReports.Export.Xml.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
	internal sealed class CheckBoxRenderer : TextItemRendererBase
	{
		public static readonly CheckBoxRenderer Instance = new CheckBoxRenderer();

		/// <summary>
		/// The cast throws for an item that is not an ICheckBox. An empty or null value writes no
		/// text content.
		/// </summary>
		protected override DataElementOutputResults WriteTextItem(XmlExportContext context, ITextItem item, string value, DataElementStyle style)
		{
			ICheckBox checkBox = (ICheckBox)item;
			context.Writer.WriteStartElement(item.DataElementName);
			context.Writer.WriteAttributeString("Checked", checkBox.Checked.ToString());
			if (!string.IsNullOrEmpty(value))
			{
				context.Writer.WriteValue(value);
			}
			context.Writer.WriteEndElement();
			return DataElementOutputResults.Default;
		}
	}
}
