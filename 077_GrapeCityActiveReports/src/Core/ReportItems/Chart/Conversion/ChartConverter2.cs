/*
 * Converts a legacy chart region into the newer chart definition and provides an XML serializer
 * that reads legacy chart XML and returns the converted chart. ConvertToChart copies the region's
 * layout and data properties and converts its plots. It then fills gaps on the converted plots
 * from region-level settings: bar sizes, X-axis label fields, legend styles and series titles.
 * Last, it turns each plot's conditional rules into per-series expressions through ApplyRules and
 * ConvertPropertyValue. The serializer wraps ChartItemSerializer.Instance: reading delegates to it
 * and passes the result through ConvertToChart, while writing goes to ChartXmlWriter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Rendering;
using GrapeCity.ActiveReports.Core.Rdl.Extensibility;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using LegacyAxisType = GrapeCity.ActiveReports.Core.ReportItems.Chart.Legacy.Definition.AxisType;
using LegacyLegendType = GrapeCity.ActiveReports.Core.ReportItems.Chart.Legacy.Definition.LegendType;
using LegacyTargetProperty = GrapeCity.ActiveReports.Core.ReportItems.Chart.Legacy.Definition.TargetProperty;

namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Conversion
{
    using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
    using ChartDefinition = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;

    /// <summary>
    /// Holds no state; every member is static, and the only shared value is the serializer instance
    /// built once at type initialization.
    /// </summary>
    internal static class ChartConverter2
    {
        /// <summary>
        /// Dereferences legacy.PlotArea, legacy.Bar and legacy.Legend without null checks. The
        /// index loops below pair chart.Plots[i] with legacy.Plots[i], so they rely on the
        /// converted list keeping the legacy order and count.
        /// </summary>
        internal static ChartDefinition ConvertToChart(ChartRegion legacy)
        {
            var chart = new ChartDefinition
            {
                Action = legacy.Action,
                AccessibleDescription = legacy.AccessibleDescription,
                Bookmark = legacy.Bookmark,
                DataElementName = legacy.DataElementName,
                DataElementOutput = legacy.DataElementOutput,
                DataSetName = legacy.DataSetName,
                FixedHeight = legacy.FixedHeight,
                FixedWidth = legacy.FixedWidth,
                Footer = HeaderFooterConverter.Convert(legacy.Footer),
                Header = HeaderFooterConverter.Convert(legacy.Header),
                Height = legacy.Height,
                KeepTogether = legacy.KeepTogether,
                Label = legacy.Label,
                LayerName = legacy.LayerName,
                Left = legacy.Left,
                LinkToChild = legacy.LinkToChild,
                Name = legacy.Name,
                NewPage = legacy.NewPage,
                NewSection = legacy.NewSection,
                NoRows = legacy.NoRows,
                PageBreakAtEnd = legacy.PageBreakAtEnd,
                PageBreakAtStart = legacy.PageBreakAtStart,
                PageName = legacy.PageName,
                Palette = PaletteConverter.ConvertPalette(legacy.Palette),
                PlotArea = PlotAreaConverter.Convert(legacy.PlotArea),
                Style = legacy.Style,
                ToolTip = legacy.ToolTip,
                Top = legacy.Top,
                Visibility = legacy.Visibility,
                Width = legacy.Width,
                ZIndex = legacy.ZIndex
            };
            // Custom entries go through a helper that also handles palette data, while the
            // remaining collections are copied item by item.
            chart.CustomProperties.AddRange(ChartTextHelpers.ConvertCustomWithPaletteToCustomProperties(legacy.Custom));
            chart.CustomPalette.AddRange(legacy.CustomPalette);
            chart.DataSetParameters.AddRange(legacy.DataSetParameters);
            chart.Filters.AddRange(legacy.Filters);
            chart.Plots.AddRange(CollectionConverter.Convert<ChartPlot, Plot>(legacy.Plots, PlotConverter.Convert));
            // A plot's own bar settings win, and region-level values fill only the nulls. For
            // example, a plot Width of null and a region Width of 0.8 gives 0.8, while a plot
            // Width of 0.5 stays 0.5.
            foreach (var tmpPlot in chart.Plots)
            {
                tmpPlot.Config.Bar.Width = tmpPlot.Config.Bar.Width ?? legacy.Bar.Width;
                tmpPlot.Config.Bar.NeckHeight = tmpPlot.Config.Bar.NeckHeight ?? legacy.Bar.NeckHeight;
                tmpPlot.Config.Bar.BottomWidth = tmpPlot.Config.Bar.BottomWidth ?? legacy.Bar.BottomWidth;
                tmpPlot.Config.Bar.TopWidth = tmpPlot.Config.Bar.TopWidth ?? legacy.Bar.TopWidth;
                tmpPlot.Config.Bar.Overlap = tmpPlot.Config.Bar.Overlap ?? legacy.Bar.Overlap;
            }

            // Only X axes are used. Each one sets its LabelField on the first category grouping of
            // every plot it lists by name, so if two X axes list the same plot, the later axis
            // wins.
            foreach (var legacyAxis in legacy.PlotArea.Axes.Where(x => x.Type == LegacyAxisType.X))
            {
                var plotSpec = new { plots = legacyAxis.Plots };
                foreach (var plot in chart.Plots.Where(x => plotSpec.plots.Contains(x.Name)).ToList())
                {
                    // Plots without category groupings are skipped, so no label is set for them.
                    if (plot.CategoryGroupings.Any())
                    {
                        plot.CategoryGroupings.First().Label = legacyAxis.LabelField;
                    }
                }
            }

            // These queries are deferred and re-run on each Any or First call below. Only the
            // first legend of each type is ever used.
            var legacyLegendColor = legacy.PlotArea.Legends.Where(x => x.Type == LegacyLegendType.Color);
            var legacyLegendShape = legacy.PlotArea.Legends.Where(x => x.Type == LegacyLegendType.Shape);
            var legacyLegendSize = legacy.PlotArea.Legends.Where(x => x.Type == LegacyLegendType.Size);
            foreach (var plot in chart.Plots)
            {
                if (legacyLegendSize.Any())
                {
                    LegendStyleCopier.CopyStyles(legacyLegendSize.First(), plot.SizeSeries, legacy.Legend);
                }
                // Shape styles are copied when a shape legend exists, or when the shape series
                // groups by series, or when it uses custom mode with a field. Without a legend,
                // the copier gets a null source and only the region legend.
                if (legacyLegendShape.Any() || (plot.ShapeSeries.Mode == LegendMode.SeriesGroups || (plot.ShapeSeries.Mode == LegendMode.Custom && !plot.ShapeSeries.Field.IsNullOrEmpty())))
                {
                    if (legacyLegendShape.Any())
                    {
                        LegendStyleCopier.CopyStyles(legacyLegendShape.First(), plot.ShapeSeries, legacy.Legend);
                    }
                    else
                    {
                        SeriesStyleCopier.CopyStyles(null, plot.ShapeSeries, legacy.Legend);
                    }
                }
                // Color series in DataValues mode take their styles through the series copier, and
                // other modes take them through the legend copier.
                if (legacyLegendColor.Any())
                {
                    if (plot.ColorSeries.Mode == LegendMode.DataValues)
                    {
                        SeriesStyleCopier.CopyStyles(legacyLegendColor.First(), plot.ColorSeries, legacy.Legend);
                    }
                    else
                    {
                        LegendStyleCopier.CopyStyles(legacyLegendColor.First(), plot.ColorSeries, legacy.Legend);
                    }
                }
            }

            // With no plot-area legends at all, every series takes its styles from the region
            // legend. Titles then come from the first field of each encoding.
            if (legacy.PlotArea.Legends.Count == 0)
            {
                foreach (var plot in chart.Plots)
                {
                    SeriesStyleCopier.CopyStyles(null, plot.ColorSeries, legacy.Legend);
                    SeriesStyleCopier.CopyStyles(null, plot.ShapeSeries, legacy.Legend);
                    SeriesStyleCopier.CopyStyles(null, plot.SizeSeries, legacy.Legend);
                }

                for (int i = 0; i < legacy.Plots.Count; i++)
                {
                    // DataValues color series keep whatever title they already have.
                    if (chart.Plots[i].ColorSeries.Mode != LegendMode.DataValues)
                    {
                        chart.Plots[i].ColorSeries.Title = GetDisplayNameOrEmpty(legacy.Plots[i].Encodings.Color.Field.Items.FirstOrDefault()?.Value);
                    }
                    chart.Plots[i].ShapeSeries.Title = GetDisplayNameOrEmpty(legacy.Plots[i].Encodings.Shape.Field.Items.FirstOrDefault()?.Value);
                    chart.Plots[i].SizeSeries.Title = GetDisplayNameOrEmpty(legacy.Plots[i].Encodings.Size.Field.Items.FirstOrDefault()?.Value);
                }
            }
            for (int i = 0; i < legacy.Plots.Count; i++)
            {
                // Rules are applied only when the legacy plot has rules and the converted plot has
                // data series. Every value of the target-property enum is tried in turn.
                if (legacy.Plots[i].Config.Rules.Count != 0 && chart.Plots[i].DataSeries.Count != 0)
                {
                    foreach (var property in Enum.GetValues(typeof(LegacyTargetProperty)))
                    {
                        ApplyRules((LegacyTargetProperty)property, legacy.Plots[i], chart.Plots[i], chart);
                    }
                }
            }

            // Show Legend for Gauge
            foreach (var plot in chart.Plots)
            {
                // Gauge plots show or hide their color series to match the region legend.
                if (plot.Type == PlotType.Gauge)
                {
                    plot.ColorSeries.Hidden = legacy.Legend.Hidden;
                }
            }

            return chart;
        }

        /// <summary>
        /// A null or empty field gives an empty-string expression, and any other field gives its
        /// display name.
        /// </summary>
        private static ExpressionInfo GetDisplayNameOrEmpty(ExpressionInfo field)
        {
            if (field.IsNullOrEmpty())
                return (ExpressionInfo)string.Empty;
            return (ExpressionInfo)field.GetDisplayName();
        }

        /// <summary>
        /// Builds, for each data series, one expression from every rule that targets the given
        /// property, then hands it to ExpressionConverter2.
        /// </summary>
        private static void ApplyRules(LegacyTargetProperty property, ChartPlot legacyPlot, Plot plot, ChartDefinition chart)
        {
            // Reversing the rules means later rules in legacy order are processed first and appear
            // first in the built expression.
            var rules = legacyPlot.Config.Rules.Where(x => x.RuleProperties.Any(y => y.TargetProperty == property)).ToList();
            rules.Reverse();
            var values = new List<ExpressionInfo>();
            bool isGauge = false;

            foreach (var dataSeries in plot.DataSeries)
            {
                // The gauge flag, the collected values and the expression start fresh for each
                // data series.
                isGauge = false;
                values.Clear();
                var expression = string.Empty;
                var template = string.Empty;
                foreach (var rule in rules)
                {
                    var condition = ExpressionConverter2.ConvertToExpression(rule, dataSeries, plot, chart);
                    var ruleValue = rule.RuleProperties.Where(x => x.TargetProperty == property).FirstOrDefault()?.Value;
                    // convert all template tags to actual expression
                    if (property == LegacyTargetProperty.LabelTemplate)
                        ruleValue = (ExpressionInfo)FieldTemplateConverter.ConvertFieldValueTemplates(FieldTemplateConverter.ConvertEncodingTemplates((string)ruleValue, legacyPlot, plot, out template), dataSeries, plot);
                    // Template properties have their encoding and field-value tags rewritten into
                    // expressions, and the template text is returned through the out parameter.
                    if (property == LegacyTargetProperty.TooltipTemplate)
                        ruleValue = (ExpressionInfo)FieldTemplateConverter.ConvertFieldValueTemplates(FieldTemplateConverter.ConvertEncodingTemplates((string)ruleValue, legacyPlot, plot, out template), dataSeries, plot);
                    // When a gauge's first value is a constant and the condition names no Fields,
                    // the condition is evaluated now. A true result keeps the rule value and a
                    // false one adds null, so later entries stay in the same order as the rules.
                    if (plot.Type == PlotType.Gauge)
                    {
                        var isEmpty = dataSeries.Values.FirstOrDefault()?.Value == null;
                        if (!isEmpty && dataSeries.Values.FirstOrDefault().Value.IsConstant && !condition.Contains("Fields"))
                        {
                            var result = GrapeCity.Enterprise.Data.Expressions.Evaluation.ExpressionExtensions.EvalConst(ExpressionInfo.FromString("=" + condition), false);
                            if (result is bool)
                            {
                                var res = (bool)result;
                                isGauge = true;
                                values.Add(res ? ruleValue : null);
                            }
                        }
                    }
                    // Each usable rule appends ",condition,value". For example, with legacy rules
                    // c1→Red and then c2→Blue, both constant, the built text is
                    // ",c2,\"Blue\",c1,\"Red\"", and trimming gives "c2,\"Blue\",c1,\"Red\"".
                    if (!string.IsNullOrEmpty(condition) && ruleValue != null && !ruleValue.IsEmptyString)
                        expression += "," + condition + "," + ConvertPropertyValue(ruleValue);
                }
                // isGauge stays true once any rule in the loop evaluated to a bool. The constant
                // applied is then the first non-null value in reversed rule order, or null if
                // every condition was false.
                if (isGauge)
                {
                    ExpressionConverter2.ApplyConst(values.FirstOrDefault(x => x != null), dataSeries, property, template);
                }
                else
                {
                    ExpressionConverter2.ApplyToDataSeries(expression.Trim(','), dataSeries, property, template);
                }
            }
        }

        /// <summary>
        /// Empty or inherited values become the literal null. Non-constant values, or any value
        /// containing Fields!, are passed through as expression text. Other constants are quoted,
        /// so Red becomes "Red".
        /// </summary>
        private static string ConvertPropertyValue(ExpressionInfo ruleValue)
        {
            return ruleValue.IsEmptyString || ruleValue.IsInheritedValue() ? "null" :
                    !ruleValue.IsConstant || ruleValue.Expression.Contains("Fields!") ? ruleValue.Expression :
                    "\"" + ruleValue.Expression + "\"";
        }

        /// <summary>
        /// A null read result stays null instead of being converted.
        /// </summary>
        public static readonly IXmlItemSerializer Instance =
            ChartItemSerializer.Instance.MakeSerializable<ChartRegion, ChartDefinition>(c => c == null ? null : ConvertToChart(c));

        /// <summary>
        /// Wraps a serializer so that whatever it reads is converted by func, and the wrapper
        /// reports T1 as its object type.
        /// </summary>
        private static IXmlItemSerializer MakeSerializable<T0, T1>(this IXmlItemSerializer c, System.Func<T0, T1> func)
        {
            return new ConvertingXmlItemSerializer<T0, T1>(c, typeof(T1), func);
        }

        /// <summary>
        /// Delegates element name and namespace to the wrapped serializer, so it matches the same
        /// XML elements as the legacy reader.
        /// </summary>
        private class ConvertingXmlItemSerializer<T0, T1> : IXmlItemSerializer
        {
            private IXmlItemSerializer _serializer;
            private System.Func<T0, T1> _func;
            private readonly Type _type;

            public ConvertingXmlItemSerializer(IXmlItemSerializer serializer, Type type, System.Func<T0, T1> func)
            {
                _serializer = serializer;
                _func = func;
                _type = type;
            }

            /// <summary>
            /// Writing bypasses the wrapped serializer and always uses ChartXmlWriter, so the value
            /// written is expected to be the converted chart.
            /// </summary>
            public void Write(XmlWriter writer, object value)
            {
                ChartXmlWriter.Instance.Write(writer, value);
            }

            public object Read(XmlReader xmlReader)
            {
                // The wrapped reader's result must be castable to T0, or the cast throws.
                T0 value = (T0)_serializer.Read(xmlReader);
                return _func(value);
            }

            public Type ObjectType
            {
                get
                {
                    return _type;
                }
            }

            public string ElementName
            {
                get
                {
                    return _serializer.ElementName;
                }
            }

            public string Namespace
            {
                get
                {
                    return _serializer.Namespace;
                }
            }

            /// <summary>
            /// Always reports itself as a legacy serializer.
            /// </summary>
            public bool IsLegacySerializer
            {
                get
                {
                    return true;
                }
            }
        }
    }
}
