namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

	/// <summary>
	/// A cell of a layout grid: one element (or none), the cell's own style and how many columns it spans.
	/// </summary>
	internal sealed class LayoutCell : LayoutElement
	{
		private ILayoutElement _item;

		public ILayoutElement Item
		{
			get => _item;
			set
			{
				_item = value;
				if (value != null)
					value.Parent = this;
			}
		}

		public IAction Action { get; set; }

		public new CellStyle Style { get; set; }

		public int ColumnSpan { get; set; } = 1;
	}
}
