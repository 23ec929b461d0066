/*
 * Exposes a plot's PlotConfig settings as designer properties. Scalar settings are registered
 * through ComponentProperty with localized display names and descriptions. Bar line style and Bar
 * are nested designers. Pointers, custom labels and overlays are wrapped in design collections,
 * and each has its own collection editor. The owning report item and the plot are passed down to
 * those collections so their items can refer back to them.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel;
using System.Drawing.Design;
using Resources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal sealed class PlotConfigDesigner : ItemDesignerBase<PlotConfig>, IReportItemChild
    {
        /// <summary>
        /// Parent and Plot are plain constructor arguments. The collections below receive them
        /// directly, not through these properties.
        /// </summary>
        public PlotConfigDesigner(PlotConfig plotConfig, ReportItem parent, Plot plot) : base(plotConfig)
        {
            this.Parent = parent;
            this.Plot = plot;
            
            ComponentProperty(x => x.BarLines,
                Categories.Config,
                new DisplayNameAttribute(Resources.PlotConfigDesigner_BarLines_DisplayName),
                new DescriptionAttribute(Resources.PlotConfigDesigner_BarLines_Description));

            // The designer has to exist before AddProperty registers the BarLineStyle property
            // that returns it.
            BarLineStyle = new ChartLineDesigner(plotConfig.BarLineStyle, true, true, false);
            AddProperty<PlotConfigDesigner>(this, x => x.BarLineStyle,
                Categories.Config,
                new DisplayNameAttribute(Resources.PlotConfigDesigner_BarLinesStyle_DisplayName),
                new DescriptionAttribute(Resources.PlotConfigDesigner_BarLinesStyle_Description));

            ComponentProperty(x => x.ClippingMode,
                Categories.Config,
                new DisplayNameAttribute(Resources.PlotConfigDesigner_ClippingMode_DisplayName),
                new DescriptionAttribute(Resources.PlotConfigDesigner_ClippingMode_Description));

            // InnerRadius is shown and parsed through InnerRadiusConverter.
            ComponentProperty(x => x.InnerRadius,
                Categories.Config,
                new DisplayNameAttribute(Resources.PlotConfigDesigner_InnerRadius_DisplayName),
                new DescriptionAttribute(Resources.PlotConfigDesigner_InnerRadius_Description),
                new TypeConverterAttribute(typeof(InnerRadiusConverter)));

            ComponentProperty(x => x.LineAspect,
                new DisplayNameAttribute(Resources.PlotConfigDesigner_LineAspect_DisplayName),
                new DescriptionAttribute(Resources.PlotConfigDesigner_LineAspect_Description),
                Categories.Config);

            // Offset is shown and edited through PercentageConverter.
            ComponentProperty(x => x.Offset,
                Categories.Config,
                new TypeConverterAttribute(typeof(PercentageConverter)),
                new DisplayNameAttribute(Resources.PropertyOffset),
                new DescriptionAttribute(Resources.PlotConfigDesigner_Offset_Description));

            ComponentProperty(x => x.SwapAxes,
                Categories.Config,
                new DisplayNameAttribute(Resources.PlotConfigDesigner_SwapAxes_DisplayName),
                new DescriptionAttribute(Resources.PlotConfigDesigner_SwapAxes_Description));

            ComponentProperty(x => x.ShowNulls,
                Categories.Config,
                new DisplayNameAttribute(Resources.PlotConfigDesigner_ShowNulls_DisplayName),
                new DescriptionAttribute(Resources.PlotConfigDesigner_ShowNulls_Description));

            ComponentProperty(x => x.StartAngle,
                Categories.Config,
                new DisplayNameAttribute(Resources.PlotConfigDesigner_StartAngle_DisplayName),
                new DescriptionAttribute(Resources.PlotConfigDesigner_StartAngle_Description));

            ComponentProperty(x => x.Sweep,
                Categories.Config,
                new DisplayNameAttribute(Resources.PlotConfigDesigner_Sweep_DisplayName),
                new DescriptionAttribute(Resources.PlotConfigDesigner_Sweep_Description));

            // Bar is the only nested designer placed under Categories.Misc, not Config.
            Bar = new BarDesigner(plotConfig.Bar);
            AddProperty(this, x => x.Bar,
                Categories.Misc,
                new DisplayNameAttribute(Resources.PlotConfigDesigner_Bar_DisplayName),
                new DescriptionAttribute(Resources.PlotConfigDesigner_Bar_Description));

            // Pointers and custom labels receive both the report item and the plot.
            Pointers = new PointerCollection(plotConfig.Pointers, parent, plot);
            AddProperty(this, x => x.Pointers,
                Categories.Config,
                new EditorAttribute(typeof(PointerCollectionEditor), typeof(System.Drawing.Design.UITypeEditor)),
                new DisplayNameAttribute(Resources.PlotConfigDesigner_Pointers_DisplayName),
                new DescriptionAttribute(Resources.PlotConfigDesigner_Pointers_Description));

            CustomLabels = new LabelsCollection(plotConfig.CustomLabels, parent, plot);
            AddProperty(this, x => x.CustomLabels,
                Categories.Config,
                new EditorAttribute(typeof(LabelsCollectionEditor), typeof(UITypeEditor)),
                new DisplayNameAttribute(Resources.PlotConfigDesigner_CustomLabels_DisplayName),
                new DescriptionAttribute(Resources.PlotConfigDesigner_CustomLabels_Description));

            // Overlays receive only the plot. Each OverlayDesigner uses it to number unnamed
            // overlays and to check that names are unique.
            Overlays = new OverlayCollection(plotConfig.Overlays, plot);
            AddProperty(this, x => x.Overlays,
                Categories.Config,
                new EditorAttribute(typeof(OverlayCollectionEditor), typeof(UITypeEditor)),
                new DisplayNameAttribute(Resources.PlotConfigDesigner_Overlays_DisplayName),
                new DescriptionAttribute(Resources.PlotConfigDesigner_Overlays_Description));

            ComponentProperty(x => x.SeriesArrangement,
                Categories.Config,
                new DisplayNameAttribute(Resources.PlotConfigDesigner_SeriesArrangement_DisplayName),
                new DescriptionAttribute(Resources.PlotConfigDesigner_SeriesArrangement_Description));

            // Overlapping-label values go through the custom converter in Tools.
            ComponentProperty(x => x.OverlappingLabels,
                Categories.Config,
                new TypeConverterAttribute(typeof(Tools.OvelappingLaybelConverter)),
                new DisplayNameAttribute(Resources.PlotConfigDesigner_OverlappingLabels_DisplayName),
                new DescriptionAttribute(Resources.PlotConfigDesigner_OverlappingLabels_Description));
        }

        /// <summary>
        /// Only the constructor sets it, to a designer over plotConfig.BarLineStyle.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ChartLineDesigner BarLineStyle { get; private set; }
        /// <summary>
        /// These get-only properties are fixed in the constructor for the designer's lifetime. They
        /// are not rebuilt if the PlotConfig's collections are replaced.
        /// </summary>
        public ReportItem Parent { get; }
        public BarDesigner Bar { get; }
        public Plot Plot { get; }
        public OverlayCollection Overlays { get; }
        public PointerCollection Pointers { get; }
        public LabelsCollection CustomLabels { get; }
    }
}
