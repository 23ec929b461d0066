using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents a base class for a page.
	/// </summary>
	public abstract class PageBase
	{
		/// <summary>
		/// Creates an instance of the page.
		/// </summary>
		protected internal PageBase()
		{
		}

		/// <summary>
		/// Gets the paper orientation of the rendered page.
		/// </summary>
		public virtual PaperOrientation PaperOrientation
		{
			// Subclasses may override this, so a page can report an orientation that differs from
			// its measured size.
			get
			{
				// The page is landscape only when it is wider than it is tall and the height is
				// not zero; a zero height counts as portrait whatever the width. A 11in by 8.5in
				// page is landscape.
				return PageWidth > PageHeight && !PageHeight.IsZero
					? PaperOrientation.Landscape
					: PaperOrientation.Portrait;
			}
		}
		/// <summary>
		/// Gets the full page width.
		/// </summary>
		public abstract Length PageWidth { get; }

		/// <summary>
		/// Gets the full page height.
		/// </summary>
		public abstract Length PageHeight { get; }

		/// <summary>
		/// Gets the left margin.
		/// </summary>
		public abstract Length LeftMargin { get; }

		/// <summary>
		/// Gets the top margin.
		/// </summary>
		public abstract Length TopMargin { get; }

		/// <summary>
		/// Gets the right margin.
		/// </summary>
		public abstract Length RightMargin { get; }

		/// <summary>
		/// Gets the bottom margin.
		/// </summary>
		public abstract Length BottomMargin { get; }

		/// <summary>
		/// Gets the report header information for the page (see RDL 1.1).
		/// </summary>
		public abstract IPageSection PageHeader { get; }

		/// <summary>
		/// Gets the report body information for the page (see RDL 1.1).
		/// </summary>
		public abstract IBody Body { get; }

		/// <summary>
		/// Gets the report footer information for the page (see RDL 1.1).
		/// </summary>
		public abstract IPageSection PageFooter { get; }

		/// <summary>
		/// Gets the definition for how the data from a DataRegion is to be paginated.
		/// </summary>
		/// <remarks>
		/// This value applies to every section. If this is not present, then the DataRegion is always paginated by one page.
		/// </remarks>
		public abstract Pagination Pagination { get; }

		/// <summary>
		///  Gets a value indicating whether the current page is hidden.
		/// </summary>
		public abstract bool Hidden { get; }
	}
}
