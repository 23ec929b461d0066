/*
 * Base for itemized legends whose entries are backed by data points, holding the map from a
 * data-point key to the point views shown under that entry. Subclasses fill the map on refresh,
 * and each item looks up its own key in it to find its point views. The model also supplies the
 * color sequence and exposes itself as a color legend only for legends of the color type.
 */
namespace GrapeCity.DataVisualization.Chart;

public abstract class _DataPointItemizedLegendDataModel :
        _ItemizedLegendDataModel,
        IDataPointItemizedLegendDataModel,
        IColorLegend
{
    private _Map<GrapeCity.DataVisualization.Options.DataValueType, System.Collections.Generic.List<IPointView>> _dataPointKeys;
    public _Map<GrapeCity.DataVisualization.Options.DataValueType, System.Collections.Generic.List<IPointView>> _dataPointKeysMap
    {
        get
        {
            return _dataPointKeys;
        }
        private set
        {
            _dataPointKeys = value;
        }
    }
    
    public _DataPointItemizedLegendDataModel(ILegendDefinition encodingDefinition, GrapeCity.DataVisualization.Options.ILegendOption legendOption, ILegendAdopter adopter = null) : base(encodingDefinition, legendOption, adopter)
    {
        _labelBuilder._addLabel(encodingDefinition._label);
        // The map starts empty, so lookups before the first refresh return null and items report
        // no point views.
        _dataPointKeysMap = new();
    }

    public IColorIterator _getColorIterator(IPlotAreaView plotAreaView)
    {
        // A color iterator from the plot definition takes precedence; the plot area's iterator is
        // only the fallback when that returns null.
        var colorIterator = _definition._plotDefinition.colorIterator();
        if (colorIterator != null)
        {
            return colorIterator;
        }
        return plotAreaView._colorIterator;
    }
    
    public override IQueryInterface queryInterface(string name)
    {
        // Answers as IColorLegend only when the legend type is Color; any other name or type is
        // passed to the base lookup.
        if (name == "IColorLegend" && _LegendUtility._isType(this, GrapeCity.DataVisualization.Options.LegendType.Color))
        {
            return this;
        }
        return base.queryInterface(name);
    }
}
