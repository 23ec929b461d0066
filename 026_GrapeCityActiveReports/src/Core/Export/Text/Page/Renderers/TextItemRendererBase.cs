using GrapeCity.ActiveReports.Export.Xml.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
	internal abstract class TextItemRendererBase : ReportItemRendererBase
	{
		public override DataElementOutputResults Render(XmlExportContext context, IReportItem reportItem)
		{
			// Only text items may be passed here; any other item type throws an
			// InvalidCastException.
			ITextItem textData = (ITextItem)reportItem;
			DataElementOutput dataElementOutput = textData.DataElementOutput;
			bool outputTextboxConstantValues = context.XmlExportSettings.OutputTextboxConstantValues;
			// Items the engine marks NoOutput (a text box with a constant value under Auto) are
			// dropped unless constant textbox values are enabled in the settings.
			if (dataElementOutput == DataElementOutput.NoOutput && !outputTextboxConstantValues)
			{
				return DataElementOutputResults.NoContent;
			}
			DataElementStyle dataElementStyle = textData.DataElementStyle;
			string xmlStr = context.ToXmlString(textData.Value);
			return WriteTextItem(context, textData, xmlStr, dataElementStyle);
		}

		protected abstract DataElementOutputResults WriteTextItem(XmlExportContext context, ITextItem textData, string xmlStr, DataElementStyle dataElementStyle);
	}
}
