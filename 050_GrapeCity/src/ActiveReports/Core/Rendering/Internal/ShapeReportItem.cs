/*
 * Base rendering item for shapes that reads the shape style and rounding radius from the shape
 * definition. ShapeStyle evaluates the definition's expression and keeps the parsed enum.
 * RoundingRadius depends on that style and stores its renderer only for styles other than
 * Rectangle.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  using GrapeCity.ActiveReports.Rendering.Components;

  internal abstract class ShapeReportItem : ReportItem, IShape
  {
    protected ShapeReportItem(GrapeCity.ActiveReports.Rendering.Components.IReportItemProgram<PageReportModel.ReportItem> program, GrapeCity.ActiveReports.Rendering.IDataScopeInternal dataScope)
      : base(program, dataScope)
    {
    }

    private ShapeBase ShapeDefinition
    {
      get { return (ShapeBase)this.ReportItemDefinition; }
    }

    public IRoundingRadius RoundingRadius
    {
      // The Rectangle style gets a new renderer over a default RoundingRadius on each read,
      // ignoring the definition's radius; any other style builds one renderer over the
      // definition's radius and reuses it.
      get { return this.ShapeStyle == ShapeStyle.Rectangle ? new RoundingRadiusRenderer(new RoundingRadius(), this) : this.roundingRadius ?? (this.roundingRadius = new RoundingRadiusRenderer(this.ShapeDefinition.RoundingRadius, this)); }
    }

    public ShapeStyle ShapeStyle
    {
      get
      {
        // A constant expression is evaluated only on first read, while a non-constant one is
        // evaluated on every read. A result that is not a string leaves the earlier value in
        // place.
        if (!this.shapeStyle.HasValue || !this.ShapeDefinition.ShapeStyle.IsConstant)
        {
          string str;
          if ((str = this.ExpressionEvaluator.Evaluate(this.ShapeDefinition.ShapeStyle) as string) != null)
          {
            // Enum.Parse throws ArgumentException when the string names no ShapeStyle member.
            this.shapeStyle = new ShapeStyle?((ShapeStyle)Enum.Parse(typeof(ShapeStyle), str));
          }
        }

        return this.shapeStyle.Value;
      }
    }

    private RoundingRadiusRenderer roundingRadius;
    protected ShapeStyle? shapeStyle;
  }
}
