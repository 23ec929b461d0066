/*
 * Wraps a page header or footer definition as a render component, reading its print flags and
 * height straight from the definition. Child report items are built by the rendering context on
 * every read of ReportItems, while the style is created on first read and then reused. The
 * constructor requires the rendering context, definition and data scope, and every getter depends
 * on those three.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using IReportItem = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  internal sealed class PageSectionComponent : GrapeCity.ActiveReports.Rendering.Components.RenderComponent, IPageSection
  {
    /// <summary>
    /// Each argument is checked for null and throws ArgumentNullException, so the getters below can
    /// dereference the fields without checks.
    /// </summary>
    internal PageSectionComponent(GrapeCity.ActiveReports.Rendering.Components.Interfaces.IReportRenderingContext parentReport, PageHeaderFooter rdlDefinition,
      GrapeCity.ActiveReports.Rendering.IDataScopeInternal dataScope)
    {
      if (parentReport == null)
      {
        throw new ArgumentNullException("parentReport");
      }
      
      if (rdlDefinition == null)
      {
        throw new ArgumentNullException("rdlDefinition");
      }

      if (dataScope == null)
      {
        throw new ArgumentNullException("dataScope");
      }

      this.renderingContext = parentReport;
      this.dataScope = dataScope;
      this.definition = rdlDefinition;
    }

    public bool PrintOnFirstPage
    {
      get { return this.definition.PrintOnFirstPage; }
    }

    public Length Height
    {
      get { return this.definition.Height; }
    }

    public bool PrintOnLastPage
    {
      get { return this.definition.PrintOnLastPage; }
    }

    public override IEnumerable<IRenderComponent> RenderComponents
    {
      get { return this.ReportItems; }
    }

    public IEnumerable<IReportItem> ReportItems
    {
      // Nothing is cached here, unlike Style: each read calls CreateReportItems again with the
      // section's items and data scope.
      get { return this.renderingContext.CreateReportItems<IReportItem>(this.definition.ReportItems, this.dataScope); }
    }

    public IStyle Style
    {
      // The data scope is cast to IExpressionEvaluatorService, so a scope that does not implement
      // it throws InvalidCastException on first read; after a successful read the stored style is
      // returned.
      get { return this.style ?? (this.style = this.renderingContext.CreateStyle(this.definition.Style, (IExpressionEvaluatorService)this.dataScope)); }
    }

    private readonly PageHeaderFooter definition;
    private readonly GrapeCity.ActiveReports.Rendering.Components.Interfaces.IReportRenderingContext renderingContext;
    private readonly GrapeCity.ActiveReports.Rendering.IDataScopeInternal dataScope;
    /// <summary>
    /// Null until Style is first read.
    /// </summary>
    private IStyle style;
  }
}
