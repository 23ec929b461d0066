/*
 * Builds legend options for a chart: one global legend and one option for each plot-area legend.
 * Both paths turn a hidden legend into LegendPosition.None and parse position and orientation by
 * enum name, so the source names must exist in the target enums. The per-legend path also depends
 * on the legend type: icon color, label template and ranges change with Shape or Size.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class LegendOptionBuilder
    {
        public static _GlobalLegendOption GetGlobalLegendOption(IChart chart)
        {
            // Both branches below overwrite this initial value.
            var legendPosition = LegendPosition.Right;
            if (chart.Legend.Hidden == false)
            {
                // A position name with no matching LegendPosition fails in ParseEnum instead of
                // falling back.
                legendPosition = OptionValueConverter.ParseEnum<LegendPosition>(chart.Legend.Position.ToString());
            }
            else
            {
                legendPosition = LegendPosition.None;
            }

            var legend = new _GlobalLegendOption
            {
                position = legendPosition,
                orientation = OptionValueConverter.ParseEnum<Orientation>(chart.Legend.Orientation.ToString()),
                wrapping = chart.Legend.Wrapping,
                textStyle = chart.Legend.TextStyle.GetTextStyle(),
                titleStyle = chart.Legend.TitleStyle.GetTextStyle(),
                style = GetLegendStyleOption(chart.Legend.Style),
                padding = chart.Legend.Style.GetPaddings(),
                borderStyle = chart.Legend.Style.GetLineStyle()
            };

            return legend;
        }

        /// <summary>
        /// Gradient is always disabled here. Size legends show ranges as "{from:g}-{to:g}", and
        /// every other type shows "{value:g}".
        /// </summary>
        public static GrapeCity.DataVisualization.Options.ILegendOption GetLegendOption(GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.ILegendOption ilegend)
        {
            var legend = new _LegendOption
            {
                gradient = new _LegendGradientOption { enabled = false },
                position = ilegend.Hidden == false ? OptionValueConverter.ParseEnum<LegendPosition>(ilegend.Position.ToString()) : LegendPosition.None,
                orientation = OptionValueConverter.ParseEnum<Orientation>(ilegend.Orientation.ToString()),
                textStyle = ilegend.TextStyle.GetTextStyle(),
                titleStyle = ilegend.TitleStyle.GetTextStyle(),
                style = GetLegendStyleOption(ilegend.Style, ilegend.Type == GrapeCity.DataVisualization.Options.LegendType.Shape || ilegend.Type == GrapeCity.DataVisualization.Options.LegendType.Size ? ilegend.IconColor : null),
                padding = ilegend.Style.GetPaddings(),
                title = ilegend.Title,
                type = OptionValueConverter.ParseEnum<LegendType>(ilegend.Type.ToString()),
                borderStyle = ilegend.Style.GetLineStyle(),
                template = ilegend.Type == GrapeCity.DataVisualization.Options.LegendType.Size ? "{from:g}-{to:g}" : "{value:g}"
            };

            // One variable is reused for both limits; each becomes a percentage only when present.
            double? maxHeight = ilegend.MaxHeight;
            legend.maxHeight = maxHeight != null ? OptionValueConverter.CreateValueOption(maxHeight.Value, ValueOptionType.Percentage) : null;
            maxHeight = ilegend.MaxWidth;
            legend.maxWidth = maxHeight != null ? OptionValueConverter.CreateValueOption(maxHeight.Value, ValueOptionType.Percentage) : null;

            // Only Size legends get ranges; other types keep the default.
            if (ilegend.Type == GrapeCity.DataVisualization.Options.LegendType.Size)
                legend.ranges = GetRanges(ilegend.RangeOptions);

            return legend;
        }

        private static List<GrapeCity.DataVisualization.Options.ILegendRangeOption> GetRanges(IItemCollection<GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.ILegendRangeOption> ranges)
        {
            // A null or empty collection yields null rather than an empty list. Each range carries
            // only its upper bound and title.
            if (ranges != null && ranges.Count != 0)
                return ranges.Select(a => new _LegendRangeOption() { to = a.To, title = a.Title }).ToList<GrapeCity.DataVisualization.Options.ILegendRangeOption>();
            else
                return null;
        }

        /// <summary>
        /// Icon and background colors become null when their strings are empty, but fill and stroke
        /// are always created from the raw strings.
        /// </summary>
        private static ILegendStyleOption GetLegendStyleOption(GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle style, string iconcolor = null)
        {
            var legendStyle = new _LegendStyleOption
            {
                iconColor = string.IsNullOrEmpty(iconcolor) ? null : OptionValueConverter.CreateColorOption(iconcolor),
                backgroundColor = string.IsNullOrEmpty(style.BackgroundColor) ? null : OptionValueConverter.CreateColorOption(style.BackgroundColor),
                fill = OptionValueConverter.CreateColorOption(style.BackgroundColor),
                stroke = OptionValueConverter.CreateColorOption(style.DefaultBorderColor),
                strokeDasharray = style.GetDashArray(),
                strokeWidth = style.GetStrokeWidth(),
            };


            return legendStyle;
        }
    }
}
