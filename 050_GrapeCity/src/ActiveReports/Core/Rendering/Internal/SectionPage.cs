/*
 * Supplies page layout for one report section from its page definition. Header and footer
 * components are built once in the constructor, only for the parts the definition has, while Body
 * and Hidden are read from the owning section on each access. Page width, page height and margins
 * go through MakeValid, falling back to an 8.5in by 11in page and zero margins. A definition page
 * height of exactly zero switches pagination to AutoHeight, and PageHeight then reports zero.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using PaperOrientation = GrapeCity.ActiveReports.Extensibility.Rendering.Components.PaperOrientation;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  /// <summary>
  /// Defines the <see cref="SectionPage"/> class.
  /// </summary>
  internal sealed class SectionPage : PageBase
  {
    /// <summary>
    /// Fallbacks passed to MakeValid for the definition's page height and width.
    /// </summary>
    private static readonly Length DefaultPageHeight = new Length("11in");
    private static readonly Length DefaultPageWidth = new Length("8.5in");
    private readonly PageReportModel.ReportSectionPage definition;
    private readonly ReportSectionBase section;
    private readonly IPageSection pageHeader;
    private readonly IPageSection pageFooter;

    /// <summary>
    /// Initializes a new instance of the <see cref="SectionPage"/> class.
    /// </summary>
    public SectionPage(ReportSectionBase section, PageReportModel.ReportSectionPage reportSectionPage, IReportRenderingContext context, IDataScopeInternal dataScope)
    {
      // The section is kept so that Body and Hidden always reflect its current values rather than
      // copies taken here.
      this.section = section;
      this.definition = reportSectionPage;

      var header = this.definition.PageHeader;
      // Header and footer share the constructor's data scope; a missing one stays null.
      this.pageHeader = header != null ? new PageSectionComponent(context, header, dataScope) : null;
      var footer = this.definition.PageFooter;
      this.pageFooter = footer != null ? new PageSectionComponent(context, footer, dataScope) : null;
    }

    /// <inheritdoc/>
    public override PaperOrientation PaperOrientation => this.definition.PaperOrientation == PageReportModel.PaperOrientation.Landscape ? PaperOrientation.Landscape : PaperOrientation.Portrait;

    /// <inheritdoc/>
    public override Length PageWidth => this.definition.PageWidth.MakeValid(DefaultPageWidth);

    /// <inheritdoc/>
    public override Length PageHeight => this.Pagination == Extensibility.Rendering.Components.Pagination.AutoHeight ? Length.Zero : this.definition.PageHeight.MakeValid(DefaultPageHeight);

    /// <inheritdoc/>
    public override Length LeftMargin => this.definition.LeftMargin.MakeValid(Length.Zero);

    /// <inheritdoc/>
    public override Length TopMargin => this.definition.TopMargin.MakeValid(Length.Zero);

    /// <inheritdoc/>
    public override Length RightMargin => this.definition.RightMargin.MakeValid(Length.Zero);

    /// <inheritdoc/>
    public override Length BottomMargin => this.definition.BottomMargin.MakeValid(Length.Zero);

    /// <inheritdoc/>
    public override IPageSection PageHeader => this.pageHeader;

    /// <inheritdoc/>
    public override IBody Body => this.section.Body;

    /// <inheritdoc/>
    public override IPageSection PageFooter => this.pageFooter;

    /// <inheritdoc/>
    public override Pagination Pagination
    {
      get
      {
        // A zero definition height means auto height. For example, a height of 0 gives AutoHeight
        // with a reported PageHeight of zero, while 11in gives Standard with an 11in page.
        return this.definition.PageHeight == Length.Zero ? Pagination.AutoHeight : Pagination.Standard;
      }
    }

    /// <inheritdoc/>
    public override bool Hidden => this.section.Hidden;
  }
}
