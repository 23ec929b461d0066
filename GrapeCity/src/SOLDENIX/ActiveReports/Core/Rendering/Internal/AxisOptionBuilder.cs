/*
 * Converts a report chart's axis definitions into axis option objects for the data-visualization
 * library. GetChartAxisOptions takes each axis in turn and sends it through CreateAxisOption,
 * which copies range, scale, tick, grid, style and label settings, and then through
 * ApplyAxisLayout, which adds percentage sizes and a label template to the same object. Small
 * switch helpers translate enum values and send any unlisted value to a fallback. No state is kept
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.DataVisualization.Options;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class AxisOptionBuilder
    {
        public static List<IAxisOption> GetChartAxisOptions(IEnumerable<IAxis> axes)
        {
            // The result keeps the input order, and the List constructor enumerates the sequence
            // only once.
            return new List<IAxisOption>(axes.Select(axis =>
            {
                var axisOption = CreateAxisOption(axis);
                // The second pass writes only the layout fields and labelTemplate, which
                // CreateAxisOption leaves unset.
                ApplyAxisLayout(axisOption, axis);
                return axisOption;
            }));
        }

        private static _AxisOption CreateAxisOption(IAxis axis)
        {
            // A limit counts as unset when it is null or its string form is empty; otherwise it is
            // converted to double.
            double? max = axis.Max != null && !string.IsNullOrEmpty(axis.Max.ToString()) ? (double?)OptionValueConverter.ConvertToDouble(axis.Max) : null;
            double? min = axis.Min != null && !string.IsNullOrEmpty(axis.Min.ToString()) ? (double?)OptionValueConverter.ConvertToDouble(axis.Min) : null;
            // An inverted range drops both limits, so Min 10 with Max 5 emits neither. If either
            // side is null, the lifted comparison is false and the other limit is kept.
            if (min > max)
            {
                max = min = null;
            }

            // The cast to IMultiRowLabels is unconditional, so every axis must implement it. Tick
            // sizes become pixels at 96 DPI through twips / 15, so 150 twips gives 10. Any axis
            // type other than Y becomes X.
            var axisOption = new _AxisOption
            {
                axisLine = axis.AxisLine,
                format = GetFormatOption(axis.Format),
                labelAngle = new List<double?> { Convert.ToDouble(axis.LabelAngle) },
                plugins = ((IMultiRowLabels)axis).RowsCount <= 0
                    ? new List<IConfigPluginOption>
                    {
                        new _ConfigPluginOption
                        {
                            // A RowsCount of zero or less still emits the plugin with row 1.
                            // Otherwise the row equals RowsCount, so 3 produces {"row": 3}.
                            type = "TickLabelLayout",
                            name = "MultiRowTickLabelLayoutPlugin",
                            arguments = new _Option(JsonDocument.Parse($"{{ \"row\": {1} }}").RootElement)
                        }
                    }
                    : new List<IConfigPluginOption>
                    {
                        new _ConfigPluginOption
                        {
                            type = "TickLabelLayout",
                            name = "MultiRowTickLabelLayoutPlugin",
                            arguments = new _Option(JsonDocument.Parse($"{{ \"row\": {((IMultiRowLabels)axis).RowsCount} }}").RootElement)
                        }
                    },
                reversed = axis.Reversed,
                logBase = axis.LogBase,
                labelStyle = GetLabelStyle(axis.LabelStyle),
                lineStyle = axis.LineStyle.GetLineStyle(),
                majorGrid = axis.MajorGrid,
                majorGridStyle = axis.MajorGridStyle.GetLineStyle(),
                majorTickSize = axis.MajorTickSize.ToTwips() / 15f,
                majorTickStyle = axis.MajorTickStyle.GetLineStyle(),
                majorTicks = GetTickMark(axis.MajorTicks),
                majorUnit = GetAxisUnitOption(axis.MajorUnit.ConvertToNullableDouble()),
                max = max != null ? OptionValueConverter.CreateValueOption(max.Value, ValueOptionType.Number) : null,
                min = min != null ? OptionValueConverter.CreateValueOption(min.Value, ValueOptionType.Number) : null,
                minorGrid = axis.MinorGrid,
                minorGridStyle = axis.MinorGridStyle.GetLineStyle(),
                minorTickSize = axis.MinorTickSize.ToTwips() / 15f,
                minorTickStyle = axis.MinorTickStyle.GetLineStyle(),
                minorTicks = GetTickMark(axis.MinorTicks),
                minorUnit = GetAxisUnitOption(axis.MinorUnit.ConvertToNullableDouble()),
                origin = axis.Origin.ConvertToNullableDouble(),
                overlappingLabels = (GrapeCity.DataVisualization.Options.OverlappingLabels)axis.OverlappingLabels,
                plots = new List<string>(axis.Plots),
                position = GetAxisPosition(axis.Position),
                scale = new _ValueScaleOption { type = GetValueScaleType(axis.Scale) },
                textStyle = axis.TextStyle.GetTextStyle(),
                title = axis.Title ?? string.Empty,
                titleStyle = GetLabelStyle(axis.TitleStyle),
                type = axis.Type == GrapeCity.DataVisualization.Options.AxisType.Y
                    ? GrapeCity.DataVisualization.Options.AxisType.Y
                    : GrapeCity.DataVisualization.Options.AxisType.X
            };

            // Date mode is set only for date axes whose mode is not Default. It is parsed by name,
            // so the names must exist in the library's DateMode.
            if (axis is IDateAxis dateAxis && dateAxis.DateMode != GrapeCity.ActiveReports.PageReportModel.DV.AxisDateMode.Default)
            {
                axisOption.dateMode = OptionValueConverter.ParseEnum<GrapeCity.DataVisualization.Options.DateMode>(dateAxis.DateMode.ToString());
            }

            // There are three outcomes: labels off gives None; labels on with an origin leaves
            // labels null; otherwise labels follow the axis Position, parsed by name.
            if (!axis.Labels)
            {
                axisOption.labels = AxisPosition.None;
            }
            else if (axis.Labels && axisOption.origin != null)
            {
                axisOption.labels = null;
            }
            else
            {
                axisOption.labels = OptionValueConverter.ParseEnum<GrapeCity.DataVisualization.Options.AxisPosition>(axis.Position.ToString());
            }

            return axisOption;
        }

        /// <summary>
        /// Linear, Logarithmic and Percentage pass through; any other value maps to Ordinal.
        /// </summary>
        private static ValueScaleType GetValueScaleType(GrapeCity.DataVisualization.Options.ValueScaleType scale)
        {
            switch (scale)
            {
                case GrapeCity.DataVisualization.Options.ValueScaleType.Linear:
                    return ValueScaleType.Linear;
                case GrapeCity.DataVisualization.Options.ValueScaleType.Logarithmic:
                    return ValueScaleType.Logarithmic;
                case GrapeCity.DataVisualization.Options.ValueScaleType.Percentage:
                    return ValueScaleType.Percentage;
                default:
                    return ValueScaleType.Ordinal;
            }
        }

        /// <summary>
        /// Cross, Inside and Outside pass through; any other mark maps to None.
        /// </summary>
        private static TickMark GetTickMark(GrapeCity.DataVisualization.Options.TickMark mark)
        {
            switch (mark)
            {
                case GrapeCity.DataVisualization.Options.TickMark.Cross:
                    return TickMark.Cross;
                case GrapeCity.DataVisualization.Options.TickMark.Inside:
                    return TickMark.Inside;
                case GrapeCity.DataVisualization.Options.TickMark.Outside:
                    return TickMark.Outside;
                default:
                    return TickMark.None;
            }
        }

        /// <summary>
        /// Only Far and Near pass through; every other position maps to None.
        /// </summary>
        private static AxisPosition GetAxisPosition(GrapeCity.DataVisualization.Options.AxisPosition position)
        {
            switch (position)
            {
                case GrapeCity.DataVisualization.Options.AxisPosition.Far:
                    return AxisPosition.Far;
                case GrapeCity.DataVisualization.Options.AxisPosition.Near:
                    return AxisPosition.Near;
                default:
                    return AxisPosition.None;
            }
        }

        private static void ApplyAxisLayout(_AxisOption target, IAxis sourse)
        {
            // Each size is emitted as a percentage only when it is present and not NaN; otherwise
            // the field is set to null.
            target.width = sourse.Width != null && !double.IsNaN(sourse.Width.Value) ? OptionValueConverter.CreateValueOption(sourse.Width.Value, ValueOptionType.Percentage) : null;
            target.maxWidth = sourse.MaxWidth != null && !double.IsNaN(sourse.MaxWidth.Value) ? OptionValueConverter.CreateValueOption(sourse.MaxWidth.Value, ValueOptionType.Percentage) : null;
            target.height = sourse.Height != null && !double.IsNaN(sourse.Height.Value) ? OptionValueConverter.CreateValueOption(sourse.Height.Value, ValueOptionType.Percentage) : null;
            target.maxHeight = sourse.MaxHeight != null && !double.IsNaN(sourse.MaxHeight.Value) ? OptionValueConverter.CreateValueOption(sourse.MaxHeight.Value, ValueOptionType.Percentage) : null;
            // A non-empty label field becomes a placeholder built from its expression's hash code,
            // such as "{12345.value}"; an empty field leaves the template null.
            target.labelTemplate = !sourse.LabelField.IsEmptyString ? "{" + sourse.LabelField.Expression.GetHashCode().ToString() + ".value}" : null;
        }

        private static IFormatOption GetFormatOption(string formatExpressionString)
        {
            // A null format expression falls back to the general "g" format.
            return new _FormatOption { value = formatExpressionString ?? "g" }; // default format
        }

        private static IAxisUnitOption GetAxisUnitOption(double? value)
        {
            return new _AxisUnitOption { value = value };
        }

        /// <summary>
        /// Font properties come from the style's text style; padding and text decoration are read
        /// from the style itself.
        /// </summary>
        private static _LabelStyleOption GetLabelStyle(IStyle style)
        {
            var textStyle = style.GetTextStyle();

            return new _LabelStyleOption
            {
                color = textStyle.color,
                fontFamily = textStyle.fontFamily,
                fontSize = textStyle.fontSize,
                fontStyle = textStyle.fontStyle,
                fontWeight = textStyle.fontWeight,
                padding = style.GetPaddings(),
                textDecoration = style.GetTextDecorationOption(),
                writingMode = textStyle.writingMode,
            };
        }
    }
}
