/*
 * Sets up the property-grid view of a chart plot area. Border, background colour and padding
 * designers all wrap the plot area's style. Axes and legends are wrapped as collections, each
 * given the parent report item and the chart designer. Each designer is registered under the
 * Appearance or Common category, and Axes and Legends get their own collection editors.
 */
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal partial class PlotAreaDesigner : ItemDesignerBase<PlotArea>, IReportItemChild
    {
        public PlotAreaDesigner(PlotArea reportItem, GrapeCity.ActiveReports.PageReportModel.ReportItem parent, DvChartDesigner chartDesigner) : base(reportItem)
        {
            // Parent is set first because the Axes and Legends collections below are built from
            // it.
            Parent = parent;

            // The border, background and padding designers share the same reportItem.Style object,
            // so an edit through any of them changes the plot area's one style.
            Border = new LineStyleDesigner(reportItem.Style, false, false, false);
            AddProperty(this, x => x.Border, Categories.Appearance);
            BackgroundColor = new StyleDesigner(reportItem.Style, new[] { Styles.BackgroundColor }, false);
            GrabProperties(BackgroundColor);
            
            this.Axes = new AxesCollection(reportItem.Axes, Parent, chartDesigner);
            this.Legends = new LegendCollection(reportItem.Legends, Parent, chartDesigner);

            // The EditorAttribute makes the property grid open AxesCollectionEditor or
            // LegendCollectionEditor for these collections.
            AddProperty(this, x => x.Axes, Categories.Common,new EditorAttribute(typeof(AxesCollectionEditor),typeof(UITypeEditor)));
            AddProperty(this, x => x.Legends, Categories.Common, new EditorAttribute(typeof(LegendCollectionEditor), typeof(UITypeEditor)));

            Padding = new PaddingDesigner(reportItem.Style);
            AddProperty(this, x => x.Padding, Categories.Appearance, new DefaultValueAttribute(PaddingDesigner.DefaultPadding),
                new TypeConverterAttribute(typeof(PaddingItemDesignerConverter)));
        }
    }
}
