/*
 * A legend item whose title comes from a getter called on demand, unless an item option supplies
 * fixed text, and whose label view builder is the overlay one.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
  public class _ItemizedOverlayLegendItem : _ItemizedLegendItemDataModel
  {
    private readonly StringGetter titleGetter;
    private string titleOverride;

    /// <summary>
    /// The getter is called once to give the base class its title and kept for later _title calls,
    /// so the shown title can change after construction.
    /// </summary>
    public _ItemizedOverlayLegendItem(
      _ItemizedLegendDataModel legend,
      StringGetter getter,
      ILegendSymbolView symbol,
      IStringFormatting stringFormatting)
      : base(legend, getter(), stringFormatting)
    {
      this._setSymbol(symbol);
      this.titleGetter = getter;
    }

    public override void _applyOption(ILegendItemOption option)
    {
      // Only non-null text replaces the title; a later option with null text leaves an earlier
      // override in place.
      if (option != null && option.text != null)
        this.titleOverride = option.text;
      base._applyOption(option);
    }

    public override string _title() => this.titleOverride == null ? this.titleGetter() : this.titleOverride;

    public override ILegendItemLabelViewBuilder _getLegendItemLabelViewBuilder()
    {
      return _OverlayLegendItemLabelViewBuilder._legendItemLabelViewBuilder();
    }
  }
}
