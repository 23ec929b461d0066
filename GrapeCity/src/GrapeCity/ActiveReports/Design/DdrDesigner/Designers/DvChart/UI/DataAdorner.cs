/*
 * Builds the chart designer's data strips and decides which of them are shown for each chart type.
 * The constructor creates one adorner on the designer's behavior service and five glyphs, each
 * handed a callback that stores the kind of item last selected in SelectedEncodingPlotType. The
 * values, categories and encodings glyphs are added at once; the two gauge glyphs are created but
 * only added when SetVisibility is called for a gauge. SetVisibility first resets to the full set
 * and then removes or trims glyphs per chart type, so the outcome does not depend on the chart
 * type of the previous call.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.Win.Internal;
using ResourcesDdr = GrapeCity.ActiveReports.Design.Resources.Ddr;
using ChartResourcesDdr = GrapeCity.ActiveReports.Design.Resources.ChartHomeSmartPanel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal class DataAdorner
    {
        #region public properties

        public Adorner Adorner { get; }

        public ValuesGlyph ValuesGlyph { get; }

        public CategoryGlyph CategoryGlyph { get; }

        public EncodingsGlyph EncodingsGlyph { get; }

        public GaugeLabelsGlyph GaugeLabelsGlyph { get; }

        public GaugePointersGlyph GaugePointersGlyph { get; }
        #endregion

        #region public properties

        /// <summary>
        /// Set only by the glyph callbacks, so it holds the type of the last item picked in any
        /// glyph.
        /// </summary>
        public PlotGlyphType SelectedEncodingPlotType { get; private set; }

        #endregion

        #region public constructors

        public DataAdorner(DvChartDesigner designer)
        {
            var behavior = designer.BehaviorService;

            Adorner = new Adorner(behavior);

            ValuesGlyph = new ValuesGlyph(designer,
                PlotGlyphType => { SelectedEncodingPlotType = PlotGlyphType; });
            Adorner.Glyphs.Add(ValuesGlyph);

            CategoryGlyph = new CategoryGlyph(designer,
                PlotGlyphType => { SelectedEncodingPlotType = PlotGlyphType; });
            Adorner.Glyphs.Add(CategoryGlyph);

            EncodingsGlyph = new EncodingsGlyph(designer,
                PlotGlyphType => { SelectedEncodingPlotType = PlotGlyphType; });
            Adorner.Glyphs.Add(EncodingsGlyph);

            // The gauge glyphs are not added here; SetVisibility adds them for gauge charts.
            GaugeLabelsGlyph = new GaugeLabelsGlyph(designer,
                PlotGlyphType => { SelectedEncodingPlotType = PlotGlyphType; });

            GaugePointersGlyph = new GaugePointersGlyph(designer,
                PlotGlyphType => { SelectedEncodingPlotType = PlotGlyphType; });
        }

        /// <summary>
        /// Turns every encoding section back on and re-adds the encodings and category glyphs that
        /// an earlier call may have removed; the Contains checks prevent duplicates.
        /// </summary>
        void ShowAll()
        {
            EncodingsGlyph.ShowDetails = true;
            EncodingsGlyph.ShowColor = true;
            EncodingsGlyph.ShowShape = true;
            EncodingsGlyph.ShowSize = true;

            if (!Adorner.Glyphs.Contains(EncodingsGlyph))
            {
                Adorner.Glyphs.Add(EncodingsGlyph);
            }

            if (!Adorner.Glyphs.Contains(CategoryGlyph))
            {
                Adorner.Glyphs.Add(CategoryGlyph);
            }
        }

        internal void SetVisibility(PlotChartType chartType)
        {
            ShowAll();

            // The values glyph is taken out, reset to its values header, icon and DrawAtBottom
            // false, and added back, undoing gauge settings from a previous call.
            if (Adorner.Glyphs.Contains(ValuesGlyph))
            {
                Adorner.Glyphs.Remove(ValuesGlyph);
                ValuesGlyph.SetHeader(ResourcesDdr.Resources.DvChartValuesHeaderText);
                ValuesGlyph.SetIcon(CommonResources.DvChartValues);
                ValuesGlyph.DrawAtBottom = false;
                Adorner.Glyphs.Add(ValuesGlyph);
            }

            // Gauge glyphs are dropped first so a non-gauge chart loses them and the gauge
            // branch's plain Add does not add them twice.
            if (Adorner.Glyphs.Contains(GaugeLabelsGlyph))
            {
                Adorner.Glyphs.Remove(GaugeLabelsGlyph);
            }

            if (Adorner.Glyphs.Contains(GaugePointersGlyph))
            {
                Adorner.Glyphs.Remove(GaugePointersGlyph);
            }

            // Chart types not listed here keep every glyph and every encoding section that ShowAll
            // turned on.
            switch (chartType)
            {
            case PlotChartType.Column:
            case PlotChartType.Bar:
            case PlotChartType.Area:
            case PlotChartType.Gantt:
            case PlotChartType.PolarColumn:
            case PlotChartType.PolarBar:
            case PlotChartType.RadarArea:
            case PlotChartType.RangeArea:
            case PlotChartType.RangeBar:
            case PlotChartType.RangeColumn:
                // Bar-like and area charts keep color and details but hide shape and size.
                EncodingsGlyph.ShowShape = false;
                EncodingsGlyph.ShowSize = false;
                break;
            case PlotChartType.Pie:
            case PlotChartType.Pyramid:
            case PlotChartType.Funnel:
                // Pie, pyramid and funnel charts have no categories strip.
                if (Adorner.Glyphs.Contains(CategoryGlyph))
                {
                    Adorner.Glyphs.Remove(CategoryGlyph);
                }

                EncodingsGlyph.ShowShape = false;
                EncodingsGlyph.ShowSize = false;
                break;
            // Scatter charts keep shape and hide size; bubble charts do the reverse.
            case PlotChartType.Scatter:
            case PlotChartType.RadarScatter:
                EncodingsGlyph.ShowSize = false;
                break;
            case PlotChartType.Bubble:
            case PlotChartType.RadarBubble:
                EncodingsGlyph.ShowShape = false;
                break;
            case PlotChartType.Candlestick:
            case PlotChartType.HighLowClose:
            case PlotChartType.HighLowOpenClose:
                // Financial charts show no encodings strip at all.
                if (Adorner.Glyphs.Contains(EncodingsGlyph))
                {
                    Adorner.Glyphs.Remove(EncodingsGlyph);
                }

                break;
            case PlotChartType.Gauge:
                // A gauge shows only the values glyph, relabelled as ranges with the ranges icon
                // and DrawAtBottom set, plus the gauge labels and pointers glyphs; the values
                // glyph is removed and added again after its settings change.
                if (Adorner.Glyphs.Contains(ValuesGlyph))
                {
                    Adorner.Glyphs.Remove(ValuesGlyph);
                }

                if (Adorner.Glyphs.Contains(EncodingsGlyph))
                {
                    Adorner.Glyphs.Remove(EncodingsGlyph);
                }

                if (Adorner.Glyphs.Contains(CategoryGlyph))
                {
                    Adorner.Glyphs.Remove(CategoryGlyph);
                }

                ValuesGlyph.DrawAtBottom = true;
                ValuesGlyph.SetHeader(ResourcesDdr.Resources.DvChartRangesHeaderText);
                ValuesGlyph.SetIcon(ChartResourcesDdr.Ranges_16);
                Adorner.Glyphs.Add(ValuesGlyph);

                Adorner.Glyphs.Add(GaugeLabelsGlyph);
                Adorner.Glyphs.Add(GaugePointersGlyph);
                break;
            }
        }

        #endregion
    }
}
