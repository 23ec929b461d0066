using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using Paper = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Pagination;
using Orientation = GrapeCity.ActiveReports.Extensibility.Rendering.Components.PaperOrientation;
using PageSection = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IPageSection;
using Page = GrapeCity.ActiveReports.Extensibility.Rendering.Components.PageBase;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Adapts a report definition's page settings to a renderer page. Missing sizes fall back to US
	/// Letter and missing margins to zero, so a page always has usable dimensions.
	/// </summary>
	internal class ReportPage : Page
	{
		private readonly Extensibility.Rendering.Components.ReportSectionBase _section;
		private readonly Report _definition;
		private readonly PageSection _header;
		private readonly PageSection _footer;

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportPage"/> class.
		/// </summary>
		/// <param name="section">Base section.</param>
		/// <param name="def">Report definition that holds the page settings.</param>
		/// <param name="header">Page header.</param>
		/// <param name="footer">Page footer.</param>
		public ReportPage(Extensibility.Rendering.Components.ReportSectionBase section, Report def, PageSection header, PageSection footer)
		{
			// Header and footer may be null; the fixed page section builds this page with neither.
			_section = section;
			_definition = def;
			_header = header;
			_footer = footer;
		}

		/// <summary>
		/// Used only when the definition's height is not valid and pagination is standard; a zero
		/// height means auto-height and never reaches this default.
		/// </summary>
		private static readonly Length DefaultPageHeight = new Length("11in");

		/// <summary>
		/// Used when the definition's width is not valid, so every page gets a usable width even
		/// when none is set.
		/// </summary>
		private static readonly Length DefaultPageWidth = new Length("8.5in");

		/// <summary>
		/// Gets the orientation of the page.
		/// </summary>
		/// <value>The orientation of the paper.</value>
		public override Orientation PaperOrientation => _definition.PaperOrientation == PageReportModel.PaperOrientation.Landscape ? Orientation.Landscape : Orientation.Portrait;

		/// <summary>
		/// Gets the pagination type of this page.
		/// </summary>
		/// <value>The pagination type of this page.</value>
		public override Paper Pagination => _definition.PageHeight == Length.Zero ? Paper.AutoHeight : Paper.Standard;

		/// <summary>
		/// Gets a rule that indicates whether this section is hidden.
		/// </summary>
		/// <value><see langword="true"/> if the page section is hidden; otherwise, <see langword="false"/>.</value>
		public override bool Hidden => _section.Hidden;

		/// <summary>
		/// Gets a page section that defines the header of the current page.
		/// </summary>
		/// <value>
		/// The header section.
		/// </value>
		public override PageSection PageHeader => _header;

		/// <summary>
		/// Gets a body section of the current page.
		/// </summary>
		/// <value>
		/// The body section.
		/// </value>
		public override Extensibility.Rendering.Components.IBody Body => _section.Body;

		/// <summary>
		/// Gets a page section that defines the footer of the current page.
		/// </summary>
		/// <value>
		/// The footer section.
		/// </value>
		public override PageSection PageFooter => _footer;

		/// <summary>
		/// Gets the width of the current page.
		/// </summary>
		/// <value>The page width.</value>
		public override Length PageWidth => _definition.PageWidth.MakeValid(DefaultPageWidth);

		/// <summary>
		/// Gets the height of the current page.
		/// </summary>
		/// <value>
		/// The page height.
		/// </value>
		public override Length PageHeight => (Pagination == Paper.AutoHeight) ? Length.Zero : _definition.PageHeight.MakeValid(DefaultPageHeight);

		/// <summary>
		/// Gets the width of the left page margin.
		/// </summary>
		/// <value>The width of the left page margin.</value>
		public override Length LeftMargin => _definition.LeftMargin.MakeValid(Length.Zero);

		/// <summary>
		/// Gets the width of the top page margin.
		/// </summary>
		/// <value>The width of the top page margin.</value>
		public override Length TopMargin => _definition.TopMargin.MakeValid(Length.Zero);

		/// <summary>
		/// Gets the width of the right page margin.
		/// </summary>
		/// <value>The width of the right page margin.</value>
		public override Length RightMargin => _definition.RightMargin.MakeValid(Length.Zero);

		/// <summary>
		/// Gets the width of the bottom page margin.
		/// </summary>
		/// <value>The width of the bottom page margin.</value>
		public override Length BottomMargin => _definition.BottomMargin.MakeValid(Length.Zero);
	}
}
