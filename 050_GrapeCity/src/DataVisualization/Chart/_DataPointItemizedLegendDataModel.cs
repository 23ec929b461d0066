/*
 * Base for itemized legends whose items map to groups of chart point views. It owns the
 * key-to-point-views map that subclasses fill during refresh and that items read. It also picks a
 * colour iterator and exposes the colour-legend interface only for colour-type legends.
 */
namespace GrapeCity.DataVisualization.Chart
{
  using GrapeCity.DataVisualization.Options;

  public abstract class _DataPointItemizedLegendDataModel:
    _ItemizedLegendDataModel,
    IDataPointItemizedLegendDataModel,
    IItemizedLegendDataModel,
    ILegendDataModel,
    IQueryInterface,
    IColorLegend

  {
    public _DataPointItemizedLegendDataModel(ILegendDefinition encodingDefinition, ILegendOption legendOption, ILegendAdopter adopter = null) : base(encodingDefinition, legendOption, adopter)
    {
      _labelBuilder._addLabel(encodingDefinition._label);

      // Created once here; the setter is private, so subclasses fill or clear it but never replace
      // it.
      _dataPointKeysMap = new _Map<DataValueType, System.Collections.Generic.List<IPointView>>();
    }

    _Map<DataValueType, System.Collections.Generic.List<IPointView>> dataPointKeysMapValue;
    public _Map<DataValueType, System.Collections.Generic.List<IPointView>> _dataPointKeysMap
    {
      get
      {
        return this.dataPointKeysMapValue;
      }

      private set
      {
        this.dataPointKeysMapValue = value;
      }
    }

    /// <summary>
    /// The plot definition's iterator wins; the plot area's iterator is used only when the
    /// definition returns null.
    /// </summary>
    public IColorIterator _getColorIterator(IPlotAreaView plotAreaView)
    {
      IColorIterator colorIterator = this._definition._plotDefinition.colorIterator();

      if (colorIterator == null)
      {
        colorIterator = plotAreaView._colorIterator;
      }
      return colorIterator;
    }
    
    public override IQueryInterface queryInterface(string name)
    {

      switch (name)
      {

        case nameof(IColorLegend):
          // A legend of any other type falls through to the base lookup, just as unknown names do.
          if (_LegendUtility._isType(this, LegendType.Color))
            return this;
          return base.queryInterface(name);
        default:
          return base.queryInterface(name);
      }
    }
  }
}
