/*
 * Owns the glyphs of the chart data adorner and decides which of them show for a plot type. The
 * constructor puts the series, category, series group and legend glyphs into the adorner in that
 * order and keeps the two gauge glyphs outside it. Each glyph gets a callback that stores the
 * glyph type last clicked in SelectedGlyphType. SetVisibility rebuilds the standard layout and
 * then removes or adds glyphs per plot type. The Has methods report that membership, which
 * CategoryGlyph reads to choose its border.
 */
using System;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal class DataAdorner
    {
        /// <summary>
        /// Changed only through the callbacks handed to the glyphs.
        /// </summary>
        public PlotGlyphType SelectedGlyphType { get; private set; }

        public Adorner Adorner { get; }

        public SeriesGlyph SeriesGlyph { get; }

        public CategoryGlyph CategoryGlyph { get; }

        public SeriesGroupGlyph SeriesGroupGlyph { get; }

        public LegendSeriesGlyph LegendsGlyph { get; }

        /// <summary>
        /// The gauge glyphs are created up front but enter the adorner only when SetVisibility is
        /// called with Gauge.
        /// </summary>
        public GaugeLabelsGlyph GaugeLabelsGlyph { get; }

        public GaugePointersGlyph GaugePointersGlyph { get; }

        public DataAdorner(DvChartDesigner designer)
        {
            Adorner = new Adorner(designer.BehaviorService);

            SeriesGlyph = new SeriesGlyph(designer, this, (t) => SelectedGlyphType = t);
            Adorner.Glyphs.Add(SeriesGlyph);

            CategoryGlyph = new CategoryGlyph(designer, this, (t) => SelectedGlyphType = t);
            Adorner.Glyphs.Add(CategoryGlyph);

            SeriesGroupGlyph = new SeriesGroupGlyph(designer, this, (t) => SelectedGlyphType = t);
            Adorner.Glyphs.Add(SeriesGroupGlyph);

            LegendsGlyph = new LegendSeriesGlyph(designer, this, (t) => SelectedGlyphType = t);
            Adorner.Glyphs.Add(LegendsGlyph);

            //Gauge Glyphs
            GaugeLabelsGlyph = new GaugeLabelsGlyph(designer, this, (t) => SelectedGlyphType = t);
            GaugePointersGlyph = new GaugePointersGlyph(designer, this, (t) => SelectedGlyphType = t);
        }

        /// <summary>
        /// Turns every legend encoding back on and reinserts any missing glyph at positions 1, 2
        /// and 3, behind the series glyph.
        /// </summary>
        private void ShowAll()
        {
            LegendsGlyph.ShowColor = true;
            LegendsGlyph.ShowShape = true;
            LegendsGlyph.ShowSize = true;

            if (!Adorner.Glyphs.Contains(CategoryGlyph))
            {
                Adorner.Glyphs.Insert(1, CategoryGlyph);
            }

            if (!Adorner.Glyphs.Contains(SeriesGroupGlyph))
            {
                Adorner.Glyphs.Insert(2, SeriesGroupGlyph);
            }

            if (!Adorner.Glyphs.Contains(LegendsGlyph))
            {
                Adorner.Glyphs.Insert(3, LegendsGlyph);
            }
        }

        internal void SetVisibility(PlotType type)
        {
            ShowAll();
            // The series glyph is moved to the front and given its standard caption, icon and
            // position. After a Gauge layout of pointers, series and labels, ShowAll produces
            // pointers, category, group, legend, series, labels. This move then gives series,
            // pointers, category, group, legend, labels, and removing the gauge glyphs below
            // restores series, category, group, legend.
            if (Adorner.Glyphs.Contains(SeriesGlyph))
            {
                Adorner.Glyphs.Remove(SeriesGlyph);

                SeriesGlyph.SetHeader(Resources.Ddr.Resources.SeriesGlyphLabel);
                SeriesGlyph.SetIcon(CommonResources.DvChartValues);
                SeriesGlyph.DrawAtBottom = false;

                Adorner.Glyphs.Insert(0, SeriesGlyph);
            }

            //switch to not gauge data, when necessary
            if (Adorner.Glyphs.Contains(GaugeLabelsGlyph))
            {
                Adorner.Glyphs.Remove(GaugeLabelsGlyph);
            }
            if (Adorner.Glyphs.Contains(GaugePointersGlyph))
            {
                Adorner.Glyphs.Remove(GaugePointersGlyph);
            }

            // Plot types without a case keep all four standard glyphs with every legend encoding
            // shown.
            switch (type)
            {
                case PlotType.Column:
                case PlotType.Bar:
                case PlotType.Area:
                case PlotType.Gantt:
                case PlotType.PolarColumn:
                case PlotType.PolarBar:
                case PlotType.RadarArea:
                case PlotType.RangeArea:
                case PlotType.RangeBar:
                case PlotType.RangeColumn:
                    //Display Size and Shape on the Series Section as a group
                    LegendsGlyph.ShowShape = false;
                    LegendsGlyph.ShowSize = false;
                    break;
                // Pie, pyramid and funnel drop the category box and show only colour in the legend
                // box.
                case PlotType.Pie:
                case PlotType.Pyramid:
                case PlotType.Funnel:
                    //Turn off the Categories and display all on the Series Section as a group
                    if (Adorner.Glyphs.Contains(CategoryGlyph))
                    {
                        Adorner.Glyphs.Remove(CategoryGlyph);
                    }
                    LegendsGlyph.ShowShape = false;
                    LegendsGlyph.ShowSize = false;
                    break;
                case PlotType.Scatter:
                case PlotType.RadarScatter:
                    //Size
                    LegendsGlyph.ShowSize = false;
                    break;
                case PlotType.Bubble:
                case PlotType.RadarBubble:
                    //Shape
                    LegendsGlyph.ShowShape = false;
                    break;
                // These plot types keep only the series and category boxes.
                case PlotType.Candlestick:
                case PlotType.HighLowClose:
                case PlotType.HighLowOpenClose:
                    if (Adorner.Glyphs.Contains(SeriesGroupGlyph))
                    {
                        Adorner.Glyphs.Remove(SeriesGroupGlyph);
                    }
                    if (Adorner.Glyphs.Contains(LegendsGlyph))
                    {
                        Adorner.Glyphs.Remove(LegendsGlyph);
                    }
                    break;
                // Drops all four standard glyphs, including the series glyph just moved to the
                // front. It then re-adds pointers, series (captioned as ranges with the ranges
                // icon and drawn at the bottom) and labels, in that order.
                case PlotType.Gauge:
                    if (Adorner.Glyphs.Contains(SeriesGlyph))
                    {
                        Adorner.Glyphs.Remove(SeriesGlyph);
                    }
                    if (Adorner.Glyphs.Contains(SeriesGroupGlyph))
                    {
                        Adorner.Glyphs.Remove(SeriesGroupGlyph);
                    }
                    if (Adorner.Glyphs.Contains(CategoryGlyph))
                    {
                        Adorner.Glyphs.Remove(CategoryGlyph);
                    }
                    if (Adorner.Glyphs.Contains(LegendsGlyph))
                    {
                        Adorner.Glyphs.Remove(LegendsGlyph);
                    }

                    SeriesGlyph.DrawAtBottom = true;
                    SeriesGlyph.SetHeader(Resources.Ddr.Resources.GaugeRangesGlyphLabel);
                    SeriesGlyph.SetIcon(ChartHomeSmartPanel.Ranges_16);

                    Adorner.Glyphs.Add(GaugePointersGlyph);
                    Adorner.Glyphs.Add(SeriesGlyph);
                    Adorner.Glyphs.Add(GaugeLabelsGlyph);
                    break;
            }
        }

        /// <summary>
        /// These checks reflect the glyph list left by the most recent SetVisibility call, or by
        /// the constructor before any call.
        /// </summary>
        internal bool HasCategories()
        {
            return Adorner.Glyphs.Contains(CategoryGlyph);
        }

        internal bool HasSeriesGroupings()
        {
            return Adorner.Glyphs.Contains(SeriesGroupGlyph);
        }

        internal bool HasLegends()
        {
            return Adorner.Glyphs.Contains(LegendsGlyph);
        }
    }
}
