/*
 * Presents the range options of a size legend for editing. RangeOptionCollection wraps the
 * legend's RangeOptions list and creates a RangeOptionDesigner for each option, which exposes To
 * and Title under the Misc category. The designer and the collection editor both label an item
 * "Range" followed by its one-based position.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
  internal class RangeOptionCollection : DesignCollection<LegendRangeOption, RangeOptionDesigner>
  {
    private SizeLegendSeries _legend;
    public RangeOptionCollection(SizeLegendSeries legend)
    {
      _legend = legend;
      Initialize(legend.RangeOptions);
    }

    public override RangeOptionDesigner CreateDesigner(LegendRangeOption item)
    {
      return new RangeOptionDesigner(_legend, item);
    }
  }

  internal class RangeOptionDesigner : ItemDesignerBase<LegendRangeOption>
  {
    private SizeLegendSeries _parent;
    public RangeOptionDesigner(SizeLegendSeries parent, LegendRangeOption item) : base(item)
    {
      _parent = parent;
      // To and Title of the wrapped option are registered with localized display names and
      // descriptions.
      ComponentProperty(x => x.To, new Attribute[]
      {
        Categories.Misc,
        new DisplayNameAttribute(Resources.Ddr.Resources.RangeOptionDesigner_To_DisplayName),
        new DescriptionAttribute(Resources.Ddr.Resources.RangeOptionDesigner_To_Description)
      });
      ComponentProperty(x => x.Title, new Attribute[]
      {
        Categories.Misc,
        new DisplayNameAttribute(Resources.Ddr.Resources.RangeOptionDesigner_Title_DisplayName),
        new DescriptionAttribute(Resources.Ddr.Resources.RangeOptionDesigner_Title_Description)
      });
    }
    public override string ToString()
    {
      // The position is one-based, so the first option in the legend's list shows as Range1.
      return $"Range{_parent.RangeOptions.IndexOf(Component) + 1}";
    }
  }

  internal class RangeOptionCollectionEditor : DesignCollectionEditor
  {
    public RangeOptionCollectionEditor(Type type)
      : base(type)
    {

    }

    protected override string GetDisplayText(object value)
    {
      // The position is read from the editing LegendSeriesDesigner's Ranges collection, so labels
      // follow the order shown in the editor.
      var col = ((LegendSeriesDesigner)Context.Instance).Ranges;
      return $"Range{col.IndexOf(value) + 1}";
    }
  }

}
