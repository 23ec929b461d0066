/*
 * Keeps the series groupings of a plot paired with designers for them. Each designer is created
 * with the report item, the plot and the chart designer's verbs. New groupings get a name, built
 * from the plot name, that no grouping in the collection uses. The editor labels each entry by its
 * grouping name.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
  using System;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.Drawing.Design;
  using System.Linq;
  using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
  using GrapeCity.ActiveReports.Design.Resources.Ddr;
  using GrapeCity.ActiveReports.Design.Win.Internal;
  using GrapeCity.ActiveReports.PageReportModel;

  internal sealed class SeriesGroupingDesignersCollection : DesignCollection<SeriesGrouping, SeriesGroupingDesigner>
  {
    #region Fields (3)

    private readonly ReportItem _parent;
    private readonly Plot _plot;
    private readonly DvChartDesigner _chart;
    #endregion Fields

    #region Constructors (1)

    public SeriesGroupingDesignersCollection(Collection<SeriesGrouping> series, ReportItem parent, Plot plot, DvChartDesigner chart)
    {
      this._chart = chart;
      this._parent = parent;
      this._plot = plot;
      this.Initialize(series);
    }

    #endregion Constructors

    #region Methods (3)

    // Protected Methods (1) 

    protected override SeriesGrouping CreateItem(Type type)
    {
      // The type argument is ignored; only the group name is set on the new grouping.
      return new SeriesGrouping { Grouping = { Name = this.GetNewGroupingName() } };
    }

    // Public Methods (1) 

    public override SeriesGroupingDesigner CreateDesigner(SeriesGrouping item)
    {
      return new SeriesGroupingDesigner(item, this._parent, this._plot, this._chart.Verbs);
    }

    // Internal Methods (1) 

    internal string GetNewGroupingName(string fieldName = "")
    {
      // With no field name the form is Prefix_SeriesGroupN, otherwise Prefix_Field_GroupN, where
      // Prefix is the plot name passed through DvUtils.GetValidName and N counts up from 0 until
      // unused; for field Region with Prefix_Region_Group0 taken, the result is
      // Prefix_Region_Group1.
      string name;
      int i = 0;
      do
      {
        name = string.IsNullOrEmpty(fieldName)
          ? $"{DvUtils.GetValidName(this._plot.Name)}_SeriesGroup{i++}"
          : $"{DvUtils.GetValidName(this._plot.Name)}_{fieldName}_Group{i++}";
      }
      while (this.Any(g => g.Grouping.Name == name));
      return name;
    }

    #endregion Methods
  }

  internal sealed class SeriesGroupingCollectionEditor : CollectionEditorBase
  {
    public SeriesGroupingCollectionEditor(Type type)
      : base(type)
    {
    }

    protected override string GetDisplayText(object value)
    {
      // Returns null for anything that is not a series grouping designer.
      return (value as SeriesGroupingDesigner)?.Component.Grouping.Name;
    }
  }
}
