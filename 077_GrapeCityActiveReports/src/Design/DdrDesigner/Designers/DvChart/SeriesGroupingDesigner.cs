/*
 * Edits the series groupings of a chart plot. Each SeriesGroupingDesigner wraps one
 * SeriesGrouping, shows its group through a GroupDesigner and its sort list through a
 * SortingCollection, and takes its name from the group. SeriesGroupingDesignersCollection creates
 * a designer per grouping and gives each new grouping a name, built from the plot name, that no
 * other grouping in the collection has. On dispose, the sort and group designers are destroyed
 * through the designer host when one can be reached.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using SeriesGrouping = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.SeriesGrouping;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
  [TypeConverter(typeof(PlotVisibilityConverter))]
  internal class SeriesGroupingDesigner : DvChartPartDesigner<SeriesGrouping>, IPlotItem
  {
    public Plot ParentPlot { get; private set; }
    public SeriesGroupingDesigner(SeriesGrouping item, ReportItem parent, Plot plot, DesignerVerbCollection verbs)
    {
      Initialize(item, parent, verbs);
      ParentPlot = plot;
      Component = item;

      // Grouping and Sorting wrap this item's own Grouping and Sorting, and the group designer is
      // also given the plot.
      Grouping = new GroupDesigner(item.Grouping, plot);
      this.AddProperty(this, x => x.Grouping,
                       Categories.Data,
                       new DisplayNameAttribute(Resources.Ddr.Resources.SeriesGroupingDesigner_Grouping_DisplayName),
                       new DescriptionAttribute(Resources.Ddr.Resources.SeriesGroupingDesigner_Grouping_Description));

      Sorting = new SortingCollection(item.Sorting);
      this.AddProperty(this, x => x.Sorting,
                       Categories.Data,
                       new EditorAttribute(typeof(SortExpressionsCollectionEditor), typeof(UITypeEditor)));
    }

    public string Name => Grouping.Name;
    public GroupDesigner Grouping { get; private set; }
    public SortingCollection Sorting { get; set; }

    public override void Dispose()
    {
      // The host comes from the parent report item's site; if there is no parent, site or host,
      // the child designers are not destroyed and only the base dispose runs.
      var host = Parent?.Site?.GetService(typeof(IDesignerHost)) as IDesignerHost;
      if (host != null)
      {
        // Sort designers are destroyed first, then the group designer, and only after that does
        // the base dispose run.
        Sorting.ForEach(i => host.DestroyComponent(i));
        host.DestroyComponent(Grouping);
      }
      base.Dispose();
    }

    public override string ToString()
    {
      return Name;
    }
  }

  sealed class SeriesGroupingDesignersCollection : DesignCollection<SeriesGrouping, SeriesGroupingDesigner>
  {
    private readonly ReportItem _parent;
    private readonly Plot _plot;
    private readonly DvChartDesigner _chart;
    public SeriesGroupingDesignersCollection(System.Collections.ObjectModel.Collection<SeriesGrouping> col, ReportItem parent, Plot plot, DvChartDesigner chart)
    {
      _chart = chart;
      _parent = parent;
      _plot = plot;
      Initialize(col);
    }

    protected override SeriesGrouping CreateItem(Type type)
    {
      // Each new grouping receives a fresh group name as soon as it is created.
      return new SeriesGrouping { Grouping = { Name = GetNewGroupingName() } };
    }

    public override SeriesGroupingDesigner CreateDesigner(SeriesGrouping item)
    {
      return new SeriesGroupingDesigner(item, _parent, _plot, _chart.Verbs);
    }

    internal string GetNewGroupingName(string prefix = "")
    {
      string newName;
      int i = 0;
      do
      {
        // Without a prefix the names run <plot>_SeriesGroup0, <plot>_SeriesGroup1 and so on; with
        // prefix P they run <plot>_P_Group0 and so on. The loop stops at the first name no
        // existing group has, so if the valid plot name is Plot1 and Plot1_SeriesGroup0 is taken,
        // the result is Plot1_SeriesGroup1.
        newName = string.IsNullOrEmpty(prefix) ? $"{_plot.Name.GetValidName()}_SeriesGroup{i++}" : $"{_plot.Name.GetValidName()}_{prefix}_Group{i++}";
      } while (this.Any(d => d.Grouping.Name == newName));

      return newName;
    }
  }

  sealed class SeriesGroupingCollectionEditor : DesignCollectionEditor
  {
    public SeriesGroupingCollectionEditor(Type type)
      : base(type)
    {

    }

    protected override string GetDisplayText(object value)
    {
      // A value that is not a SeriesGroupingDesigner yields null as its text.
      return (value as SeriesGroupingDesigner)?.Component.Grouping.Name;
    }
  }
}
