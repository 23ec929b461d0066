namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.PageReportModel;

	/// <summary>
	/// The common part of the layout elements that the converters build from report items and the renderers write:
	/// a box in twips-based lengths relative to its container, with the item, its style and page breaks.
	/// </summary>
	internal abstract class LayoutElement : IStyledLayoutElement
	{
		private LayoutStyleOverride _override;

		public Length Left { get; set; }
		public Length Top { get; set; }
		public virtual Length Width { get; set; }
		public virtual Length Height { get; set; }
		public ILayoutElement Parent { get; set; }
		public IReportItem ReportItem { get; set; }
		public virtual IStyle Style { get; set; }
		public bool PageBreakBefore { get; set; }
		public bool PageBreakAfter { get; set; }
		public string Bookmark { get; set; }

		/// <summary>
		/// The overrides of the item's style for this element (null until asked for).
		/// </summary>
		public LayoutStyleOverride Override => _override;

		public LayoutStyleOverride OverrideStyle() => _override ?? (_override = new LayoutStyleOverride());

		/// <summary>
		/// The element takes its place and style from the report item.
		/// </summary>
		protected void FromItem(IReportItem item)
		{
			ReportItem = item;
			if (item == null)
				return;
			Left = item.Left;
			Top = item.Top;
			Width = item.Width;
			Height = item.Height;
			Style = item.Style;
			Bookmark = item.Bookmark;
		}
	}
}
