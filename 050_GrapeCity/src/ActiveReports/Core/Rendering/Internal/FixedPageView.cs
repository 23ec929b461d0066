using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using Paper = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Pagination;
using Orientation = GrapeCity.ActiveReports.Extensibility.Rendering.Components.PaperOrientation;
using PageSection = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IPageSection;
using Page = GrapeCity.ActiveReports.Extensibility.Rendering.Components.PageBase;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Renderer page for one page of a fixed layout. Each size or margin that is zero on the page
	/// definition falls back to the report's value and then to a default.
	/// </summary>
	internal class FixedPageView : Page
	{
		private readonly FixedPage _fixedPage;
		private readonly GrapeCity.ActiveReports.PageReportModel.Page _definition;
		private readonly Report _report;
		private readonly IReportRenderingContext _context;
		private readonly IDataScopeInternal _dataScope;
		private readonly bool _lastFplPage;

		/// <summary>
		/// Defaults are US Letter, used only when both the page and the report value are not valid.
		/// </summary>
		private static readonly Length DefaultPageHeight = new Length("11in");
		private static readonly Length DefaultPageWidth = new Length("8.5in");

		/// <summary>
		/// The body is built lazily on first access and cached.
		/// </summary>
		private Extensibility.Rendering.Components.IBody _body;
		/// <summary>
		/// Initializes a new instance of the <see cref="FixedPageView"/> class.
		/// </summary>
		/// <param name="fixedPage">Fixed page layout that holds the page.</param>
		/// <param name="def">Page definition.</param>
		/// <param name="report">Report definition.</param>
		/// <param name="context">Rendering context.</param>
		/// <param name="dataScope">Data scope of the page.</param>
		/// <param name="lastFplPage">Whether this is the last page of the fixed page layout.</param>
		public FixedPageView(FixedPage fixedPage, GrapeCity.ActiveReports.PageReportModel.Page def, Report report, IReportRenderingContext context,
			IDataScopeInternal dataScope, bool lastFplPage)
		{
			this._fixedPage = fixedPage;
			this._definition = def;
			this._report = report;
			this._context = context;
			this._dataScope = dataScope;
			this._lastFplPage = lastFplPage;
		}

		/// <summary>
		/// Gets the orientation of the page.
		/// </summary>
		/// <value>The orientation of the paper.</value>
		public override Orientation PaperOrientation => this._definition.PaperOrientation == PageReportModel.PaperOrientation.Landscape
			? Orientation.Landscape
			: Orientation.Portrait;

		/// <summary>
		/// Gets the pagination type of this page.
		/// </summary>
		/// <value>The pagination type of this page.</value>
		public override Paper Pagination => Paper.Standard;

		/// <summary>
		/// Gets a rule that indicates whether this section is hidden.
		/// </summary>
		/// <value><see langword="true"/> if the page section is hidden; otherwise, <see langword="false"/>.</value>
		public override bool Hidden => this._dataScope.EvaluateBool(this._definition.Visibility.Hidden);

		/// <summary>
		/// Gets a page section that defines the header of the current page.
		/// </summary>
		/// <value>
		/// The header section.
		/// </value>
		public override PageSection PageHeader => null;

		/// <summary>
		/// Gets a body section of the current page.
		/// </summary>
		/// <value>
		/// The body section.
		/// </value>
		public override Extensibility.Rendering.Components.IBody Body =>
			this._body ?? (this._body = new BodyComponent(
				new ReportItemCollection(new FixedPage[] { this._fixedPage }),
				this._report.Body.Style, this._report.Body.Height, this._context, this._dataScope, 1, Length.Zero, this._lastFplPage));

		/// <summary>
		/// Gets a page section that defines the footer of the current page.
		/// </summary>
		/// <value>
		/// The footer section.
		/// </value>
		public override PageSection PageFooter => null;

		/// <summary>
		/// Gets the width of the current page.
		/// </summary>
		/// <value>The page width.</value>
		public override Length PageWidth => (this._definition.Width.ToTwips() == 0 ? this._report.PageWidth : this._definition.Width).MakeValid(DefaultPageWidth);

		/// <summary>
		/// Gets the height of the current page.
		/// </summary>
		/// <value>
		/// The page height.
		/// </value>
		public override Length PageHeight => (this._definition.Height.ToTwips() == 0 ? this._report.PageHeight : this._definition.Height).MakeValid(DefaultPageHeight);

		/// <summary>
		/// Gets the width of the left page margin.
		/// </summary>
		/// <value>The width of the left page margin.</value>
		public override Length LeftMargin => (this._definition.LeftMargin.ToTwips() == 0 ? this._report.LeftMargin : this._definition.LeftMargin).MakeValid(Length.Zero);

		/// <summary>
		/// Gets the width of the top page margin.
		/// </summary>
		/// <value>The width of the top page margin.</value>
		public override Length TopMargin => (this._definition.TopMargin.ToTwips() == 0 ? this._report.TopMargin : this._definition.TopMargin).MakeValid(Length.Zero);

		/// <summary>
		/// Gets the width of the right page margin.
		/// </summary>
		/// <value>The width of the right page margin.</value>
		public override Length RightMargin => (this._definition.RightMargin.ToTwips() == 0 ? this._report.RightMargin : this._definition.RightMargin).MakeValid(Length.Zero);

		/// <summary>
		/// Gets the width of the bottom page margin.
		/// </summary>
		/// <value>The width of the bottom page margin.</value>
		public override Length BottomMargin => (this._definition.BottomMargin.ToTwips() == 0 ? this._report.BottomMargin : this._definition.BottomMargin).MakeValid(Length.Zero);
	}
}
