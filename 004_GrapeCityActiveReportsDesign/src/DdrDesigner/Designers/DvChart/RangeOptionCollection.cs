/*
 * Wraps the range options of a size legend in designers, giving each designer the legend that owns
 * the options.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
  using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

  internal class RangeOptionCollection : DesignCollection<LegendRangeOption, RangeOptionDesigner>
  {
    public RangeOptionCollection(SizeLegendSeries legend)
    {
      // Set ahead of Initialize because CreateDesigner reads it.
      this._legend = legend;
      this.Initialize(legend.RangeOptions);
    }

    public override RangeOptionDesigner CreateDesigner(LegendRangeOption item)
    {
      return new RangeOptionDesigner(this._legend, item);
    }

    private SizeLegendSeries _legend;
  }
}
