/*
 * Renders a container as a rectangle shape, exposing its child items, page-break settings, growth
 * and whitespace flags, and overflow mode. The constructor accepts only a ContainerProgram, which
 * is what lets MyProgram cast Program back to read the compiled page name. Children are created by
 * the rendering context in this rectangle's data scope on every read. DataElementOutput and
 * Overflow turn Auto in the definition into a concrete value.
 */
using System.Collections.Generic;
using System.Linq;

using IReportItem = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem;

namespace GrapeCity.ActiveReports.Rendering.Components
{
  using GrapeCity.ActiveReports.Core.Rendering.Internal;
  using GrapeCity.ActiveReports.PageReportModel;
  using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
  using Layout = GrapeCity.ActiveReports.Layout;

  internal sealed class Rectangle : ShapeReportItem, IRectangle
  {
    public Rectangle(ContainerProgram program, GrapeCity.ActiveReports.Rendering.IDataScopeInternal dataScope)
      : base(program, dataScope)
    {
    }

    private PageReportModel.Container RectangleDefinition
    {
      get { return (PageReportModel.Container)this.ReportItemDefinition; }
    }

    private ContainerProgram MyProgram
    {
      get { return (ContainerProgram) Program; }
    }

    public override GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput DataElementOutput
    {
      get
      {
        var dataElementOutput = this.ReportItemDefinition.DataElementOutput;
        // Auto becomes ContentsOnly before conversion; every other value passes through unchanged.
        if (dataElementOutput == PageReportModel.DataElementOutput.Auto)
        {
          dataElementOutput = PageReportModel.DataElementOutput.ContentsOnly;
        }

        return RenderTools.ConvertRdlDataElementOutput(dataElementOutput, this.RectangleDefinition);
      }
    }

    public override IEnumerable<GrapeCity.ActiveReports.Extensibility.Rendering.Components.IRenderComponent> RenderComponents
    {
      // Cast wraps the new sequence that ReportItems builds on each read.
      get { return this.ReportItems.Cast<GrapeCity.ActiveReports.Extensibility.Rendering.Components.IRenderComponent>(); }
    }

    public IEnumerable<IReportItem> ReportItems
    {
      get { return this.RenderingContext.CreateReportItems<IReportItem>(this.RectangleDefinition.ReportItems, this.DataScope); }
    }

    public bool PageBreakAtStart
    {
      get { return this.RectangleDefinition.PageBreakAtStart; }
    }

    public bool PageBreakAtEnd
    {
      get { return this.RectangleDefinition.PageBreakAtEnd; }
    }

    public Layout.EndSection EndSection
    {
      get { return this.RectangleDefinition.NewPage.ToEndSection(); }
    }

    public bool ConsumeWhiteSpace
    {
      // True when either the parent report's ConsumeContainerWhitespace or the rectangle's own
      // flag is set, so a rectangle cannot turn off the report-level setting.
      get { return this.ParentReport.ConsumeContainerWhitespace || this.RectangleDefinition.ConsumeWhiteSpace; }
    }

    public bool CanGrow
    {
      get { return this.RectangleDefinition.CanGrow; }
    }

    public Overflow Overflow
    {
      get
      {
        // Auto resolves to Scroll only when the parent report is a ReportBase with the Web viewer
        // type; any other viewer, or a parent that is not a ReportBase, gets Hidden. Explicit
        // values are returned as set.
        var overflowValue = this.RectangleDefinition.Overflow;
        if (overflowValue == Overflow.Auto)
        {
          var parentReport = this.ParentReport as GrapeCity.ActiveReports.Extensibility.Rendering.Components.ReportBase;
          if (parentReport != null && (parentReport.ViewerType == ViewerType.Web))
          {
            overflowValue = Overflow.Scroll;
          }
          else
          {
            overflowValue = Overflow.Hidden;
          }
        }

        return overflowValue;
      }
    }
    
    /// <summary>
    /// Evaluates the compiled page-name expression against this rectangle's data scope on each
    /// read.
    /// </summary>
    public string PageName => this.MyProgram.PageName(this.DataScope);
  }
}
