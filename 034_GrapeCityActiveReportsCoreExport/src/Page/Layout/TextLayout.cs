namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

	/// <summary>
	/// A text item (text box) written as a paragraph.
	/// </summary>
	internal class TextLayout : LayoutElement
	{
		public TextLayout(ITextItem item)
		{
			FromItem(item);
		}

		public ITextItem TextItem => (ITextItem)ReportItem;
	}
}
