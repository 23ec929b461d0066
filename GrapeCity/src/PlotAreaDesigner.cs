/*
 * Builds the property-grid view of a chart plot area. The border is edited through a
 * LineStyleDesigner over the area's Style, and the background color is pulled up from a style
 * designer. Axes and legends appear as hosted collections with their own editors, and padding has
 * its own default. Parent is set before the collections are built because both receive it along
 * with the chart designer.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;

namespace
    GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    using PlotArea = GrapeCity.ActiveReports.PageReportModel.DV.PlotArea;
    internal class PlotAreaDesigner : ItemDesignerBase<PlotArea>, IReportItemChild
    {
        public PlotAreaDesigner(PlotArea item, ReportItem parent, DvChartDesigner chartDesigner)
            : base(item)
        {
            Parent = parent;
            Border = new LineStyleDesigner(item.Style);
            AddProperty(this, x => x.Border, Categories.Appearance);

            BackgroundColor = new StyleDesigner(item.Style, new[] { Styles.BackgroundColor }, false);
            this.GrabProperties(BackgroundColor);

            Axes = new AxesCollection(item.Axes, Parent, chartDesigner);
            Legends = new LegendCollection(item.Legends, Parent, chartDesigner);
            // These editor attributes tie Axes to AxesCollectionEditor and Legends to
            // LegendCollectionEditor. Both editors cast their context instance back to this
            // designer to label entries.
            AddProperty(this, x => x.Axes, Categories.Common, new EditorAttribute(typeof(AxesCollectionEditor), typeof(UITypeEditor)));
            AddProperty(this, x => x.Legends, Categories.Common, new EditorAttribute(typeof(LegendCollectionEditor), typeof(UITypeEditor)));

            Padding = new PaddingDesigner(item.Style);
            // Padding shows PaddingDesigner.DefaultPadding as its grid default and is displayed
            // through PaddingItemDesignerConverter.
            AddProperty(this, x => x.Padding, Categories.Appearance, new DefaultValueAttribute(PaddingDesigner.DefaultPadding), new TypeConverterAttribute(typeof(PaddingItemDesignerConverter)));
        }

        public StyleDesigner BackgroundColor { get; set; }

        public PaddingDesigner Padding { get; set; }

        public LineStyleDesigner Border { get; }

        public AxesCollection Axes { get; }

        public LegendCollection Legends { get; }

        public ReportItem Parent { get; }
    }
}
