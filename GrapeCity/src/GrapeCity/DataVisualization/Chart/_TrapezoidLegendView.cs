/*
 * Legend view for a linear size legend drawn as a trapezoid icon. It keeps the data model for the
 * title text and resolves the icon color from the legend options. It hands drawing to a
 * _TrapezoidLegendContentView, which calls back into _iconColor.
 */
namespace GrapeCity.DataVisualization.Chart;
#nullable enable
public class _TrapezoidLegendView : GrapeCity.DataVisualization.Chart._LegendView
{
    readonly GrapeCity.DataVisualization.Chart.ILinearSizeLegendDataModel _dataModel;
    
    public _TrapezoidLegendView(
                GrapeCity.DataVisualization.Chart.IPlotAreaView plotAreaView, 
                GrapeCity.DataVisualization.Chart.ILinearSizeLegendDataModel data) : 
            base(plotAreaView, data, data._option, data._kind())
    {
        this._dataModel = data;
    }
    
    public GrapeCity.DataVisualization.Chart.ILegendDataModel _data()
    {
        return this._dataModel;
    }
    
    public override string? _title()
    {
        string? title = null;
        // An explicit title option wins; otherwise the data model's label builder supplies the
        // title.
        if ((this._option != null))
        {
            title = GrapeCity.DataVisualization.Chart._AnyTypeUtility._toStringOrNull(this._option.title);
        }
        if ((title != null))
        {
            return title;
        }
        return this._data()._labelBuilder._build();
    }
    
    public GrapeCity.DataVisualization.Chart.IColor? _iconColor()
    {
        // Lookup order: this legend's style first, then the plot area legend style, then the
        // global legend style. The result is null when none of them sets an icon color.
        GrapeCity.DataVisualization.Options.IColorOption? colorOption = this._option.style.iconColor;
        if ((colorOption == null))
        {
            colorOption = this._getPlotAreaView()._getDefinition()._plotAreaOption.legend.style.iconColor;
        }
        if ((colorOption == null))
        {
            colorOption = this._getPlotAreaView()._getDefinition()._dvConfigOption.legend.style.iconColor;
        }
        if ((colorOption == null))
        {
            return null;
        }
        return GrapeCity.DataVisualization.Chart._OptionUtility._colorFromOption(colorOption);
    }
    
    protected override GrapeCity.DataVisualization.Chart.ILegendContentView _createContentView()
    {
        return new GrapeCity.DataVisualization.Chart._TrapezoidLegendContentView(this);
    }
    
    protected override void _renderLegendContent(
                    GrapeCity.DataVisualization.Chart.IRender render, 
                    GrapeCity.DataVisualization.Chart.IRenderContext context)
    {
        // All drawing is done by the content view created in _createContentView.
        this._contentView()._render(render, context);
    }
}
