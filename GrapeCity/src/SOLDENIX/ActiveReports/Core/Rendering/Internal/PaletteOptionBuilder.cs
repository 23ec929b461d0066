/*
 * Chooses the chart's color palette as a list of palette items. A custom palette is used only when
 * it has at least one non-empty entry; otherwise the built-in Office palette is used. Built-in
 * palettes are looked up by the palette's enum name.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using ChartPalette = GrapeCity.ActiveReports.PageReportModel.ChartPalette;
    internal static class PaletteOptionBuilder
    {
        private static IPaletteItemOption CreatePaletteItem(string s)
        {
            return new _PaletteItemOption { color = OptionValueConverter.CreateColorOption(s) };
        }

        public static List<IPaletteItemOption> GetPallete(IChart chart)
        {
            if (chart.Palette == ChartPalette.Custom)
            {
                // Once any entry is non-empty, every entry is converted, including empty ones.
                return chart.CustomPalette == null || !chart.CustomPalette.Any(a => !string.IsNullOrEmpty(a)) ? GetPaletteItems(ChartPalette.Office) : chart.CustomPalette.Select(CreatePaletteItem).ToList();
            }

            return GetPaletteItems(chart.Palette);
        }

        internal static List<IPaletteItemOption> GetPaletteItems(ChartPalette palette)
        {
            var paletteColors = PaletteColorUtility.getPaletteColors(palette.ToString());

            // An unknown palette name that returns null produces null, not an empty list.
            return paletteColors == null ? null : paletteColors.Select(CreatePaletteItem).ToList();
        }
    }
}
