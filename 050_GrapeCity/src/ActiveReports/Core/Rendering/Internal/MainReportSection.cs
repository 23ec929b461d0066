/*
 * Turns a whole report definition into one rendering section. The constructor builds page header
 * and footer components only for the parts the definition has, and wraps them in a single
 * ReportPage. The body component is built on first read of Body and then cached. ForkForContext
 * makes an equivalent section over a deep-cloned data scope, so the fork gets its own header,
 * footer and body components rather than sharing the cached ones.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using System;
using System.Collections.Generic;
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
 
  /// <summary>
  /// Defines the <see cref="MainReportSection" />
  /// </summary>
  internal sealed class MainReportSection : ReportSectionBase
  {
    private readonly PageReportModel.Report report;
    private BodyComponent body;
    private readonly IReportRenderingContext context;
    private readonly IDataScopeInternal dataContext;
    private readonly PageBase page;

    /// <summary>
    /// Initializes a new instance of the <see cref="MainReportSection"/> class.
    /// </summary>
    public MainReportSection(PageReportModel.Report definition, IReportRenderingContext context, IDataScopeInternal dataScope)
    {
      this.report = definition;
      this.context = context;
      this.dataContext = dataScope;
      var header = definition.PageHeader;
      var pageHeader = header != null ? new PageSectionComponent(context, header, dataScope) : null;
      var footer = definition.PageFooter;
      // A missing PageHeader or PageFooter leaves that slot null; no empty component is created
      // for it.
      this.page = new ReportPage(this, definition, pageHeader, footer != null ? new PageSectionComponent(context, footer, dataScope) : null);
    }

    internal MainReportSection ForkForContext(RenderingContext context)
    {
      // The passed context is used only to clone the data scope. The new section keeps this
      // section's rendering context and report definition.
      var dataScopeClone = DataScopeFactory.DeepClone(this.dataContext, context);
      return new MainReportSection(this.report, this.context, dataScopeClone);
    }

    /// <inheritdoc/>
    public override IBody Body => this.body ?? (this.body = new BodyComponent(this.report.Body, context, dataContext, report.Body.Columns, report.Body.ColumnSpacing));

    /// <inheritdoc/>
    [Obsolete]
    public override PageBase Page => this.page;
    /// <summary>
    /// A new one-element array is built on every read, and it always holds the same page instance.
    /// </summary>
    public override IList<PageBase> Pages
    {
      get
      {
        return new[] { Page };
      }
    }
    /// <inheritdoc/>
    public override string Name => "MainSection";

    /// <inheritdoc/>
    public override Length Width => this.report.Width;
    /// <summary>
    /// Passed through unchanged, so it may be null or empty; unlike Name, there is no fallback.
    /// </summary>
    public override string DataElementName => this.report.DataElementName;

    /// <inheritdoc/>
    public override DataElementOutput DataElementOutput => DataElementOutput.ContentsOnly;

    /// <inheritdoc/>
    public override string DisplayName => this.Name;

    /// <inheritdoc/>
    public override string Label => null;

    /// <inheritdoc/>
    public override bool Hidden => false;
  }
}
