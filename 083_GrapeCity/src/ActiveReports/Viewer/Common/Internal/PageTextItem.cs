/*
 * A text page item that copies the adapter's bounds and text once, at construction, so later reads
 * of Text never go back to the canvas item.
 */
using static GrapeCity.Viewer.Common.Model.DocumentModel;
using TextItemAdapter = GrapeCity.ActiveReports.Viewer.Common.Internal.IHyperlinkItem;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Represents page item that is text.
	/// </summary>
	internal sealed class PageTextItem : TextItem
	{
		public PageTextItem(int itemIndex, TextItemAdapter textItemAdapter)
			: base(itemIndex, GetBounds(textItemAdapter))
		{
			_text = textItemAdapter.Text;
		}

		/// <summary>
		/// Runs during the base constructor call, so a null adapter throws before anything is read
		/// from it.
		/// </summary>
		private static GrapeCity.Viewer.Common.Rect GetBounds(TextItemAdapter textItemAdapter)
		{
			if (textItemAdapter == null)
				throw new System.ArgumentNullException(nameof(textItemAdapter));
			return textItemAdapter.Bounds;
		}

		public override string Text => _text;

		private readonly string _text;
	}
}
