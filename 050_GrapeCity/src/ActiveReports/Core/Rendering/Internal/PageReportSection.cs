/*
 * Wraps one report section definition for rendering and for the document map. The constructor
 * builds a SectionPage and evaluates the section's Label expression and Hidden visibility once
 * against the supplied data scope, so both stay fixed for the life of the instance. Body is built
 * lazily from the page's column settings and then cached. ForkForContext reruns the constructor
 * over a deep-cloned data scope, which evaluates the label and hidden flag again for the new
 * context.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using System.Collections.Generic;
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  internal sealed class PageReportSection : ReportSectionBase,  IDocumentMapItem
  {
    private readonly PageReportModel.ReportSection definition;
    private readonly IReportRenderingContext context;
    private readonly IDataScopeInternal dataContext;
    private BodyComponent body;
    private readonly PageBase page;
    private readonly string label;
    private readonly bool hidden;

    internal PageReportSection(PageReportModel.ReportSection section, IReportRenderingContext context, IDataScopeInternal dataContext)
    {
      this.definition = section;
      this.context = context;
      this.dataContext = dataContext;
      this.page = new SectionPage(this, section.Page, context, dataContext);
      // The compiler gets the context's constant evaluator and the scope's data content; the
      // second argument is true only when the context has more than one theme.
      var comb = new ExpressionCompiler(context.ConstEvaluator, context.ThemeCount > 1, dataContext.DataContent, false);
      // CompileExpression returns a delegate, which is invoked at once with the same data scope,
      // so the label is computed only here.
      this.label = comb.CompileExpression<string>(this.definition.Label, null)(dataContext);
      // The hidden flag is evaluated once at construction and is not re-read per page.
      this.hidden = Expressions.EvalServiceExtension.EvaluateBool(dataContext, this.definition.Visibility.Hidden);
    }

    internal PageReportSection ForkForContext(RenderingContext context)
    {
      var dataScopeClone = DataScopeFactory.DeepClone(this.dataContext, context);

      return new PageReportSection(definition, this.context, dataScopeClone);
    }

    public override IBody Body => body ?? (body = new BodyComponent(definition.Body, context, dataContext, definition.Page.Columns, definition.Page.ColumnSpacing));

    [System.Obsolete]
    public override PageBase Page => page;

    public override IList<PageBase> Pages
    {
      get
      {
        return new[] { Page };
      }
    }
    public override string Name => this.definition.Name;
    public override Length Width => this.definition.Width;
    public override string DataElementName
    {
      get
      {
        // A null or empty DataElementName falls back to the section name; for example, a section
        // named Section1 with no element name exports as Section1.
        if (string.IsNullOrEmpty(this.definition.DataElementName))
          return this.Name;
        else
          return this.definition.DataElementName;
      }
    }
    public override DataElementOutput DataElementOutput
    {
      get
      {
        // Maps the model enum onto the rendering enum; any other model value, such as Auto,
        // becomes ContentsOnly.
        switch (this.definition.DataElementOutput)
        {
          case GrapeCity.ActiveReports.PageReportModel.DataElementOutput.Output: return DataElementOutput.Output;
          case GrapeCity.ActiveReports.PageReportModel.DataElementOutput.ContentsOnly: return DataElementOutput.ContentsOnly;
          case GrapeCity.ActiveReports.PageReportModel.DataElementOutput.NoOutput: return DataElementOutput.NoOutput;
          default: return DataElementOutput.ContentsOnly;
        }
      }
    }

    /// <summary>
    /// Uses the evaluated label when it is non-empty, otherwise the section name.
    /// </summary>
    public override string DisplayName => string.IsNullOrEmpty(this.Label) ? this.Name : this.Label;

    public override string Label => this.label;

    public override bool Hidden => this.hidden;
  }
}
