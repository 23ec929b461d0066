/*
 * Draws a trapezoid icon as legend content, sized from the legend's font height. _measure builds
 * the layered text style, measures the height of one line of text and stores two lengths in
 * fields. _layoutInnerContent then uses those stored lengths to build a _TrapezoidShape around the
 * given rectangle's center. _renderInnerContent fills and strokes that shape in the icon color.
 * The calls must come in that order: layout reads what _measure stored, and rendering does nothing
 * until layout has set the shape.
 */
namespace GrapeCity.DataVisualization.Chart;
#nullable enable
public class _TrapezoidLegendContentView : _LegendContentView
{
    /// <summary>
    /// Built by _layoutInnerContent and replaced on each layout; it stays null until then, which
    /// makes _renderInnerContent draw nothing.
    /// </summary>
    GrapeCity.DataVisualization.Chart._TrapezoidShape? _shape;
    /// <summary>
    /// Set by _measure to 1.8 times the font height; it is the measured box's short side and the
    /// trapezoid's wide base.
    /// </summary>
    double _lineLength;
    
    /// <summary>
    /// Set by _measure to 5 times the font height; it is the measured box's long side and the
    /// trapezoid's height.
    /// </summary>
    double _totalLength;
    
    
    public _TrapezoidLegendContentView(
                GrapeCity.DataVisualization.Chart.ILegendView trapezoidLegendView) : 
            base(trapezoidLegendView)
    {
        this._lineLength = 0;
        this._totalLength = 0;
    }
    
    public GrapeCity.DataVisualization.Chart._TrapezoidLegendView _trapezoidLegendView()
    {
        // Assumes the legend view given to the constructor is a _TrapezoidLegendView, which is
        // what _TrapezoidLegendView._createContentView passes; the ! only silences the null
        // warning.
        return (this._legendView() as GrapeCity.DataVisualization.Chart._TrapezoidLegendView)!;
    }
    
    private GrapeCity.DataVisualization.Chart.IStyle _buildTextStyle()
    {
        GrapeCity.DataVisualization.Chart.IStyle textStyle = GrapeCity.DataVisualization.Chart._StyleUtility._buildStyle(null, null, null, null, null, null, null);
        // Options are applied in order of scope: the global text style, then the plot area text
        // style, then the legend text styles at both levels, and last this legend's own option, so
        // later ones are layered over earlier ones.
        GrapeCity.DataVisualization.Chart._OptionUtility._applyTextStyleOption(textStyle, this._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.textStyle);
        GrapeCity.DataVisualization.Chart._OptionUtility._applyTextStyleOption(textStyle, this._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.textStyle);
        GrapeCity.DataVisualization.Chart._OptionUtility._applyTextStyleOption(textStyle, this._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.textStyle);
        GrapeCity.DataVisualization.Chart._OptionUtility._applyTextStyleOption(textStyle, this._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.textStyle);
        GrapeCity.DataVisualization.Chart._OptionUtility._applyTextStyleOption(textStyle, this._legendView()._option.textStyle);
        return textStyle;
    }
    
    public override GrapeCity.DataVisualization.Chart.IRectangleViewMetricsResult _measure(
                    GrapeCity.DataVisualization.Chart.IRender render, 
                    GrapeCity.DataVisualization.Chart.ISize suggestedSize)
    {
        render.beginTransform();
        GrapeCity.DataVisualization.Chart._StyleUtility._applyAllStyle(render, this._buildTextStyle());
        // The height of a single capital letter sets the scale of the whole icon, so the icon
        // grows with the legend's font.
        double fontHeight = render.measureSingleLineString("A").height;
        render.restoreTransform();
        GrapeCity.DataVisualization.Chart.Orientation orientation = this._orientation();
        // Example: a font height of 10 gives a line length of 18 and a total length of 50. A
        // vertical legend then reports an 18 by 50 box, and a horizontal one reports 50 by 18.
        double lineLength = ((double)(((double)(fontHeight * 0.6)) * 3));
        double totalLength = ((double)(fontHeight * 5));
        this._lineLength = lineLength;
        this._totalLength = totalLength;
        if ((orientation == GrapeCity.DataVisualization.Chart.Orientation.Vertical))
        {
            return new GrapeCity.DataVisualization.Chart._RectangleViewMetricsResult(new GrapeCity.DataVisualization.Chart.Size(lineLength, totalLength));
        }
        else
        {
            return new GrapeCity.DataVisualization.Chart._RectangleViewMetricsResult(new GrapeCity.DataVisualization.Chart.Size(totalLength, lineLength));
        }
    }
    
    protected override void _layoutInnerContent(
                    GrapeCity.DataVisualization.Chart.IRender render, 
                    GrapeCity.DataVisualization.Chart.IRectangle rectangle, 
                    GrapeCity.DataVisualization.Chart.IRenderContext context)
    {
        // A 90 degree bottom-left angle keeps the left side upright, and the short base (a third
        // of the long one) starts at the left; _inverse then swaps top and bottom, so the wide
        // base is on top. Example with the lengths above and center (0,0): the corners are
        // (-9,-25), (9,-25), (-3,25) and (-9,25). If _measure has not run, both lengths are 0 and
        // every corner sits on the center.
        this._shape = GrapeCity.DataVisualization.Chart._TrapezoidShape.CreateFromCenter(rectangle.center, this._lineLength, (this._lineLength / 3), this._totalLength, 90)._inverse();
        if ((this._orientation() == GrapeCity.DataVisualization.Chart.Orientation.Horizontal))
        {
            // Turns the upright shape a quarter turn around its own center, so its long axis lies
            // along the wide horizontal box.
            this._shape._rotate(-90);
        }
    }
    
    protected override void _renderInnerContent(
                    GrapeCity.DataVisualization.Chart.IRender render, 
                    GrapeCity.DataVisualization.Chart.IRectangle rectangle, 
                    GrapeCity.DataVisualization.Chart.IRenderContext context)
    {
        if ((this._shape == null))
        {
            return;
        }
        render.beginTransform();
        // Stroke and fill share one color, so the outline matches the filled body.
        GrapeCity.DataVisualization.Chart.IStyle strokeAndFill = GrapeCity.DataVisualization.Chart._StyleUtility._buildStyle(null, null, null, null, null, null, null);
        GrapeCity.DataVisualization.Chart.IColor color = this._getIconColor();
        strokeAndFill.stroke = color;
        strokeAndFill.fill = color;
        GrapeCity.DataVisualization.Chart._StyleUtility._applyStyle(render, strokeAndFill);
        System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IPoint> trapezoidPoint = this._shape._points();
        // drawPolygon takes the x and y coordinates as two parallel lists, both kept in the corner
        // order from _points.
        render.drawPolygon(GrapeCity.DataVisualization.TypeScript.ArrayExtension.map(trapezoidPoint, (GrapeCity.DataVisualization.Chart.IPoint a) => a.x), GrapeCity.DataVisualization.TypeScript.ArrayExtension.map(trapezoidPoint, (GrapeCity.DataVisualization.Chart.IPoint a) => a.y), null, null);
        render.restoreTransform();
    }
    
    private GrapeCity.DataVisualization.Chart.IColor _getIconColor()
    {
        // Falls back to the default style color when no icon color option is set at any level.
        if ((this._trapezoidLegendView()._iconColor() == null))
        {
            return GrapeCity.DataVisualization.Chart._CssColor._defaultStyleColor();
        }
        return this._trapezoidLegendView()._iconColor() ?? GrapeCity.DataVisualization.Chart._CssColor._defaultStyleColor();
    }
}
