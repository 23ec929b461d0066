/*
 * Previews a chart report item with a chosen style. Setup keeps the chart from the options and
 * snapshots the styles of its report items. Each Render(styleTree) first puts that snapshot back
 * and empties the custom palette, then applies the tree's chart node style and palette, so one
 * style choice does not carry over into the next. Painting goes through the base Render, where the
 * shared renderer core calls GetReportItem and CreateBitmap.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector.PreviewRenderers.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.PageReportModel;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using StyleValues = GrapeCity.ActiveReports.Design.Win.Internal.StyleValueSet;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector.PreviewRenderers.ControlRenderers
{
    using Chart = GrapeCity.ActiveReports.PageReportModel.DV.Chart;
    internal sealed class ChartDesignRenderer : BaseDesignRenderer
    {
        private Chart? _reportItem;
        /// <summary>
        /// Snapshot taken in Setup. It is null when the options held no chart, and Render then
        /// restores nothing.
        /// </summary>
        private Dictionary<ReportItem, Style>? _savedStyles;

        public ChartDesignRenderer(StyleValues defaultStyle, IRendererCore rendererCore) : base(defaultStyle, rendererCore)
        {
        }

        public override void Setup(AIBasedWizardPreviewOptions options)
        {
            base.Setup(options);
            _reportItem = options.Descriptor.ReportItem as Chart;
            _savedStyles = _reportItem != null
                ? StyleTree.SaveStyles(_reportItem)
                : null;
        }

        public override Bitmap? Render(StyleTree? styleTree)
        {
            var chartNode = GetStyleNode(styleTree, "Chart");

            // Restoring before applying means each call starts from the chart as it was at Setup.
            if (_savedStyles != null)
            {
                _reportItem!.CustomPalette.Clear();
                StyleTree.RestoreStyles(_savedStyles);
            }

            // The chart takes the node's style and its palette as a custom palette, as the chart
            // wizard's builder gives its chart (ChartBuilder.ApplyCustomPalette).
            if (chartNode?.Value != null)
            {
                _reportItem!.Style = chartNode.Value;
                _reportItem.Palette = ChartPalette.Custom;
                _reportItem.CustomPalette.Clear();
                foreach (var color in GetPalette(chartNode))
                {
                    _reportItem.CustomPalette.Add(color);
                }
            }

            return Render();
        }

        private static string[] GetPalette(IStyleNode? chartNode)
        {
            // Used only when no color child gives a palette: it is the DefaultPalette of the first
            // color child, or null when there is no color child.
            string[]? defaultPalette = ((chartNode?.Children
                .FirstOrDefault(i => i is IColorNode))
                as IColorNode)?.DefaultPalette;

            // The color children, sorted by their Color property and mapped to their evaluated
            // colors. For example, three color children yield a three-entry palette in Color
            // order, and this result wins over the default palette.
            var expressionPalette = chartNode?.Children
                .Where(n => n is IColorNode)
                .OrderBy(n => (n as IColorNode)!.Color)
                .Select(n => n.GetEvaluatedValue().Color)
                .ToArray();

            if (expressionPalette is { Length: > 0 })
            {
                return expressionPalette;
            }

            return defaultPalette;
        }

        public override Bitmap CreateBitmap(IDesigner designer)
        {
            var chartDesigner = designer as DvChartDesigner;
            if (chartDesigner == null)
            {
                // A designer of any other type gives a blank 100x100 bitmap.
                return new Bitmap(100, 100);
            }

            // The bitmap takes the designer's own size; PreviewRenderer later fits it into the
            // preview.
            var chartBitmap = new Bitmap(chartDesigner.Width, chartDesigner.Height);

            using (var graphics = Graphics.FromImage(chartBitmap))
            {
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

                // The white fill, together with the white fallback on the chart body glyph, gives
                // the chart an opaque white background.
                graphics.Clear(Color.White);

                if (chartDesigner.ControlGlyph is ChartBodyGlyph cbg)
                {
                    cbg.BackgroundFallbackColor = Color.White;
                }

                chartDesigner.ControlGlyph.Paint(new PaintEventArgs(graphics, new Rectangle(0, 0, chartBitmap.Width, chartBitmap.Height)));

                return chartBitmap;
            }
        }

        public override ReportItem GetReportItem()
        {
            // Null when Setup found no chart in the descriptor.
            return _reportItem;
        }
    }
}
