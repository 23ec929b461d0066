/*
 * Presents one series grouping of a plot in the property grid. It builds a group designer over the
 * grouping's group definition and a sort collection over its sort list. Both are exposed as Data
 * properties, with sorts edited through the sort expression collection editor. The displayed name
 * comes from the group. On disposal it destroys these child components through the designer host
 * before its own disposal runs.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    using System.ComponentModel.Design;

    using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
    using GrapeCity.ActiveReports.Design.Resources.Ddr;
    using GrapeCity.ActiveReports.Design.Win.Internal;
    using GrapeCity.ActiveReports.PageReportModel;

    using System;
    using System.ComponentModel;
    using System.Drawing.Design;


    [TypeConverter(typeof(PlotVisibilityConverter))]
    internal class SeriesGroupingDesigner : DvChartPartDesigner<SeriesGrouping>, IPlotItem
    {
        #region IPlotItem

        public Plot ParentPlot { get; private set; }

        #endregion

        public SeriesGroupingDesigner(SeriesGrouping component, ReportItem parent, Plot plot, DesignerVerbCollection verbs)
        {
            this.Initialize(component, parent, verbs);

            this.ParentPlot = plot;
            this.Component = component;

            // The group designer also receives the plot.
            this.Grouping = new GroupDesigner(component.Grouping, plot);

            this.AddProperty(
                this,
                propertyExpression: x => x.Grouping,
                attributes: new Attribute[]
                    {
                        Categories.Data,
                        new DisplayNameAttribute(Resources.SeriesGroupingDesigner_Grouping_DisplayName),
                        new DescriptionAttribute(Resources.SeriesGroupingDesigner_Grouping_Description)
                    });

            // The designers in this collection wrap the grouping's own sort list.
            this.Sorting = new SortingCollection(component.Sorting);
            this.AddProperty(
                this,
                propertyExpression: x => x.Sorting,
                attributes: new Attribute[]
                    {
                        Categories.Data,
                        new EditorAttribute(
                        typeof(SortExpressionsCollectionEditor),
                        typeof(UITypeEditor))
                    });
        }

        public string Name
        {
            get
            {
                return this.Grouping.Name;
            }
        }

        public GroupDesigner Grouping { get; private set; }

        public SortingCollection Sorting { get; set; }

        public override void Dispose()
        {
            // The host is found through the parent item's site; with no site or no host, the
            // children are left alone and only the base disposal runs.
            var host = ((Component)this.Parent)?.Site?.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (host != null)
            {
                // Sort designers are destroyed first, then the group designer.
                CollectionHelper.ForEach(this.Sorting, x => host.DestroyComponent(x));
                host.DestroyComponent(this.Grouping);
            }

            base.Dispose();
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
