/*
 * Converts chart definitions in both directions between the page report model (Chart, Plot, Axis,
 * encodings and options) and the design-side DV objects. The forward Convert(Chart) mostly copies
 * values as they are. It swaps inherited border parts for fixed placeholders and writes a default
 * DateMode as null. The reverse Convert(DVChart) fills each missing value from ChartDefaults, an
 * empty string or a new Style, and filters the placeholders back out. Both top-level methods go
 * down through collection helpers to single-item helpers and finish with ReportModelConverter for
 * data region and report item settings. All methods are static and share no state. In the reverse
 * direction the chart must exist before its plot area is built, because axes and legends are
 * created through it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using static GrapeCity.ActiveReports.PageReportModel.StyleExpressionExtensions;
using PRMDV = GrapeCity.ActiveReports.PageReportModel.DV;
using ChartDefaults = GrapeCity.ActiveReports.Core.Rdl.Serializers.ReportDefaults2;

namespace GrapeCity.ActiveReports.Rdl.Json.Mapper
{
    using Chart = GrapeCity.ActiveReports.PageReportModel.DV.Chart;
    using VAlign = GrapeCity.DataVisualization.Options.VAlign;
    /// <summary>
    /// Provides methods for converting Chart from Json design part to common chart.
    /// </summary>
    public static class ChartMapper
    {
        /// <summary>
        /// Copies each page-model axis field for field into a DVAxis, with no defaults applied, so
        /// a null in the model stays null in the design axis. Plots is copied into an array. A
        /// DateMode equal to the enum default is written as null, so the design model leaves it
        /// out, and the reverse ConvertAxes restores the same default.
        /// </summary>
        internal static Design.DVAxis[] ConvertAxes(IEnumerable<Axis> axes)
        {
            // Unlike the other collection converters in this direction, a null axes sequence
            // throws here. An axis with null Plots throws as well.
            return axes.Select(axis => new Design.DVAxis()
            {
                AxisLine = axis.AxisLine,
                Format = axis.Format,
                LabelAngle = axis.LabelAngle,
                LabelRowCount = axis.LabelRowCount,
                Labels = axis.Labels,
                LabelStyle = axis.LabelStyle,
                LineStyle = axis.LineStyle,
                LogBase = axis.LogBase,
                MajorGrid = axis.MajorGrid,
                MajorGridStyle = axis.MajorGridStyle,
                MajorTicks = axis.MajorTicks,
                MajorTickSize = axis.MajorTickSize,
                MajorTickStyle = axis.MajorTickStyle,
                MajorUnit = axis.MajorUnit,
                Max = axis.Max,
                Min = axis.Min,
                MinorGrid = axis.MinorGrid,
                MinorGridStyle = axis.MinorGridStyle,
                MinorTicks = axis.MinorTicks,
                MinorTickSize = axis.MinorTickSize,
                MinorTickStyle = axis.MinorTickStyle,
                MinorUnit = axis.MinorUnit,
                Origin = axis.Origin,
                OverlappingLabels = axis.OverlappingLabels,
                Plots = axis.Plots.ToArray(),
                Position = axis.Position,
                Reversed = axis.Reversed,
                Scale = axis.Scale,
                Style = axis.Style,
                TextStyle = axis.TextStyle,
                Title = axis.Title,
                TitleStyle = axis.TitleStyle,
                AxisType = axis.Type,
                MaxHeight = axis.MaxHeight,
                MaxWidth = axis.MaxWidth,
                Width = axis.Width,
                Height = axis.Height,
                LabelField = axis.LabelField,
                DateMode = axis.DateMode == default(AxisDateMode) ? (AxisDateMode?)null : axis.DateMode
            }).ToArray();
        }

        /// <summary>
        /// Builds one DVLegend per model legend in input order. The legend's own name is not
        /// copied, which is why the reverse ConvertLegends generates names from position.
        /// RangeOptions becomes an array only when present and stays null otherwise.
        /// </summary>
        internal static Design.DVLegend[] ConvertLegends(IEnumerable<LegendOption> legends)
        {
            // The legends sequence must be non-null. Unlike the encoding and rule helpers further
            // down, this method does not replace a null sequence with an empty one.
            return legends.Select(legend => new Design.DVLegend()
            {
                Hidden = legend.Hidden,
                Orientation = legend.Orientation,
                Position = legend.Position,
                Style = legend.Style,
                TextStyle = legend.TextStyle,
                Title = legend.Title,
                TitleStyle = legend.TitleStyle,
                IconColor = legend.IconColor,
                LegendType = legend.Type,
                MaxWidth = legend.MaxWidth,
                MaxHeight = legend.MaxHeight,
                RangeOptions = legend.RangeOptions?.ToArray()
            }).ToArray();
        }

        /// <summary>
        /// Turns each dictionary entry into a DVSubfield that keeps the key and the item's Value,
        /// with a null caption written as the empty string. The output follows the dictionary's
        /// enumeration order, and a null dictionary is not replaced with an empty one.
        /// </summary>
        internal static Design.DVSubfield[] ConvertSubfields(Dictionary<string, FieldItem> subfields)
        {
            return subfields.Select(x => new Design.DVSubfield
            {
                Key = x.Key,
                Value = x.Value.Value,
                Caption = x.Value.Caption ?? string.Empty
            }).ToArray();
        }

        /// <summary>
        /// Produces the design form of an encoding field. A simple field is split into two parallel
        /// arrays, Value and Captions, and index i of each belongs to the same item. A complex
        /// field becomes keyed subfields. The reverse ConvertField rebuilds simple items by pairing
        /// the two arrays by index.
        /// </summary>
        internal static Design.DVEncodingField ConvertField(EncodingField field)
        {
            // Any type other than Simple is treated as a ComplexField. The casts assume the
            // runtime type matches Type, and a mismatch would make the cast return null and throw.
            if (field.Type == EncodingField.FieldType.Simple)
            {
                // Example: items (a, "A") and (b, null) give Value [a, b] and Captions ["A", ""].
                // Both arrays come from the same Items list, so they always have the same length.
                return new Design.DVEncodingField
                {
                    FieldType = EncodingField.FieldType.Simple,
                    Value = (field as SimpleField).Items.Select(x => x.Value).ToArray(),
                    Captions = (field as SimpleField).Items.Select(x => x.Caption ?? string.Empty).ToArray()
                };
            }
            // The complex branch leaves Value and Captions unset and carries its items only in
            // Subfields.
            return new Design.DVEncodingField
            {
                FieldType = EncodingField.FieldType.Complex, 
                Subfields = ConvertSubfields((field as ComplexField).Items)
            };
        }

        /// <summary>
        /// Picks the DV subtype from the runtime type of the encoding and copies only the settings
        /// that type carries. Callers cast the result to the subtype they expect, and a mismatch
        /// there gives null.
        /// </summary>
        internal static Design.DVEncoding ConvertEncoding(ValueAggregateEncoding.Encoding encoding)
        {
            if (encoding == null)
            {
                return null;
            }
            Design.DVEncoding result;
            // TextAggregateEncoding is excluded here so that it reaches the text branch below. The
            // order of these checks matters because a text encoding also counts as an aggregate
            // encoding.
            if (encoding is ValueAggregateEncoding.AggregateEncoding aggregateEncoding && !(aggregateEncoding is ValueAggregateEncoding.TextAggregateEncoding))
            {
                // An aggregate encoding keeps its aggregate, and its action is converted through
                // ReportModelConverter.ConvertAction. The reverse ConvertEncoding does the same
                // with the design action.
                result = new Design.DVAggregateEncoding { Aggregate = aggregateEncoding.Aggregate,  Action = ReportModelConverter.ConvertAction(aggregateEncoding.Action) };
            }
            else if (encoding is ValueAggregateEncoding.DetailEncoding detailEncoding)
            {
                // A detail encoding carries grouping, sorting and null handling but no aggregate
                // of its own. SortingAggregate only decides the sort order.
                result = new Design.DVDetailEncoding
                {
                    ExcludeNulls = detailEncoding.ExcludeNulls,
                    Group = detailEncoding.Group,
                    Sort = detailEncoding.Sort,
                    SortingField = detailEncoding.SortingField,
                    SortingAggregate = detailEncoding.SortingAggregate
                };
            }
            else if (encoding is ValueAggregateEncoding.TextAggregateEncoding textAggregateEncoding)
            {
                // A text encoding carries only Aggregate and Target. Unlike the plain aggregate
                // branch, no action is copied.
                result = new Design.DVTextEncoding
                {
                    Aggregate = textAggregateEncoding.Aggregate,
                    Target = textAggregateEncoding.Target
                };
            }
            else if (encoding is ValueAggregateEncoding.CategoryEncoding categoryEncoding)
            {
                // A category encoding carries only its sort settings. Sort, SortingField and
                // SortingAggregate are copied as they stand.
                result = new Design.DVCategoryEncoding
                {
                    Sort = categoryEncoding.Sort,
                    SortingField = categoryEncoding.SortingField,
                    SortingAggregate = categoryEncoding.SortingAggregate
                };
            }
            else
            {
                // An encoding of the base type, or of any subtype not matched above, becomes a
                // plain DVEncoding that carries only the field.
                result = new Design.DVEncoding();
            }
            // The field is converted for every encoding kind, including the base fallback. A null
            // encoding was already returned as null above.
            result.Field = ConvertField(encoding.Field);
            return result;
        }

        /// <summary>
        /// Converts a value encoding into an aggregate plus a converted field. The argument is
        /// dereferenced directly, so callers pass non-null elements.
        /// </summary>
        internal static Design.DVValueAggregateEncoding ConvertValueAggregateEncoding(ValueAggregateEncoding encoding)
        {
            return new Design.DVValueAggregateEncoding
            {
                Aggregate = encoding.Aggregate,
                Field = ConvertField(encoding.Field)
            };
        }

        internal static Design.DVAggregateEncoding[] ConvertValueEncodings(IEnumerable<ValueAggregateEncoding.AggregateEncoding> values)
        {
            // These helpers treat a null sequence as empty. Each element is cast with as, so an
            // element whose result has a different type becomes null in the array.
            return (values ?? Enumerable.Empty<ValueAggregateEncoding.AggregateEncoding>()).Select(value => ConvertEncoding(value) as Design.DVAggregateEncoding).ToArray();
        }

        /// <summary>
        /// Each value goes through ConvertValueAggregateEncoding, so the output has one entry per
        /// input, in the same order.
        /// </summary>
        internal static Design.DVValueAggregateEncoding[] ConvertValueAggregateEncodings(IEnumerable<PRMDV.ValueAggregateEncoding> values)
        {
            return (values ?? Enumerable.Empty<PRMDV.ValueAggregateEncoding>()).Select(value => ConvertValueAggregateEncoding(value)).ToArray();
        }

        /// <summary>
        /// Each detail goes through the shared ConvertEncoding and keeps its input position. A null
        /// input gives an empty array.
        /// </summary>
        internal static Design.DVDetailEncoding[] ConvertDetailEncodings(IEnumerable<ValueAggregateEncoding.DetailEncoding> details)
        {
            return (details ?? Enumerable.Empty<ValueAggregateEncoding.DetailEncoding>()).Select(detail => ConvertEncoding(detail) as Design.DVDetailEncoding).ToArray();
        }

        /// <summary>
        /// Text encodings match the text branch of ConvertEncoding, because the aggregate branch
        /// excludes them, and the cast keeps each result as a DVTextEncoding.
        /// </summary>
        internal static Design.DVTextEncoding[] ConvertTextEncodings(IEnumerable<ValueAggregateEncoding.TextAggregateEncoding> texts)
        {
            return (texts ?? Enumerable.Empty<ValueAggregateEncoding.TextAggregateEncoding>()).Select(text => ConvertEncoding(text) as Design.DVTextEncoding).ToArray();
        }

        /// <summary>
        /// Flattens a plot style's border into a DVLineStyle. Each inherited part is replaced by a
        /// fixed placeholder: the empty color, "None" or "1pt". ConvertPlotConfig later compares
        /// against the same placeholders to tell an inherited border part from an explicit one.
        /// </summary>
        internal static Design.DVLineStyle ConvertLineStyle(PageReportModel.Border border)
        {
            // Example: a border with an explicit red color and an inherited style and width gives
            // red, "None" and "1pt". On the way back, only the color is written into the plot
            // style.
            return new Design.DVLineStyle
            {
                Color = border.Color.IsInheritedValue() ? ExpressionInfo.EmptyString : border.Color,
                Style = border.Style.IsInheritedValue() ? ExpressionInfo.Parse("None") : border.Style,
                Width = border.Width.IsInheritedValue() ? ExpressionInfo.Parse("1pt") : border.Width
            };
        }

        /// <summary>
        /// This works like ConvertLineStyle but uses the bar line fallbacks "Black", "Solid" and
        /// "1pt".
        /// </summary>
        internal static Design.DVLineStyle ConvertBarLineStyle(PageReportModel.Border border)
        {
            return new Design.DVLineStyle
            {
                Color = border.Color.IsInheritedValue() ? ExpressionInfo.Parse("Black") : border.Color,
                Style = border.Style.IsInheritedValue() ? ExpressionInfo.Parse("Solid") : border.Style,
                Width = border.Width.IsInheritedValue() ? ExpressionInfo.Parse("1pt") : border.Width
            };
        }

        /// <summary>
        /// Copies both parts as they stand. Nulls are not replaced in this direction. The reverse
        /// ConvertRuleProperty fills them from ChartDefaults.
        /// </summary>
        internal static Design.DVRuleProperty ConvertRuleProperty(RuleProperty ruleProperty)
        {
            return new Design.DVRuleProperty
            {
                TargetProperty = ruleProperty.TargetProperty,
                Value = ruleProperty.Value
            };
        }

        /// <summary>
        /// A null collection gives an empty array, and rule properties keep their order.
        /// </summary>
        internal static Design.DVRuleProperty[] ConvertRuleProperties(IEnumerable<PRMDV.RuleProperty> ruleProperties)
        {
            return (ruleProperties ?? Enumerable.Empty<PRMDV.RuleProperty>()).Select(ruleProperty => ConvertRuleProperty(ruleProperty)).ToArray();
        }

        /// <summary>
        /// Copies the rule's name and condition and converts its properties. The rule itself must
        /// be non-null.
        /// </summary>
        internal static Design.DVRule ConvertRule(Rule rule)
        {
            return new Design.DVRule
            {
                Name = rule.Name,
                Condition = rule.Condition,
                RuleProperties = ConvertRuleProperties(rule.RuleProperties)
            };
        }

        internal static Design.DVRule[] ConvertRules(IEnumerable<Rule> rules)
        {
            return (rules ?? Enumerable.Empty<Rule>()).Select(rule => ConvertRule(rule)).ToArray();
        }

        /// <summary>
        /// Overlays are converted one by one, in their original order. A null collection gives an
        /// empty array.
        /// </summary>
        internal static Design.DVOverlay[] ConvertOverlays(IEnumerable<PRMDV.Overlay> overlays)
        {
            return (overlays ?? Enumerable.Empty<PRMDV.Overlay>()).Select(overlay => ConvertOverlay(overlay)).ToArray();
        }

        /// <summary>
        /// Copies overlay settings one to one. Value is turned into text with ToString, and a null
        /// Value stays null. The reverse ConvertOverlay assigns that text straight back to Value.
        /// </summary>
        internal static Design.DVOverlay ConvertOverlay(PRMDV.Overlay overlay)
        {
            return new Design.DVOverlay
            {
                Name = overlay.Name,
                OverlayType = overlay.Type,
                Display = overlay.Display,
                Style = overlay.Style,
                Field = overlay.Field,
                DetailLevel = overlay.DetailLevel,
                Value = overlay.Value?.ToString(),
                LegendLabel = overlay.LegendLabel,
                Axis = overlay.Axis,
                AggregateType = overlay.AggregateType,
                Start = overlay.Start,
                End = overlay.End,
                Order = overlay.Order,
                Period = overlay.Period,
                ForwardForecastPeriod = overlay.ForwardForecastPeriod,
                BackwardForecastPeriod = overlay.BackwardForecastPeriod,
                Intercept = overlay.Intercept
            };
        }

        /// <summary>
        /// Custom labels keep their order. A null collection gives an empty array.
        /// </summary>
        internal static Design.DVCustomLabel[] ConvertCustomLabels(IEnumerable<PRMDV.CustomLabel> customLabels)
        {
            return (customLabels ?? Enumerable.Empty<PRMDV.CustomLabel>()).Select(customLabel => ConvertCustomLabel(customLabel)).ToArray();
        }

        /// <summary>
        /// Text, style and both offsets are copied unchanged. The reverse ConvertCustomLabel
        /// supplies the offsets when they are missing.
        /// </summary>
        internal static Design.DVCustomLabel ConvertCustomLabel(PRMDV.CustomLabel customLabel)
        {
            return new Design.DVCustomLabel
            {
                Text = customLabel.Text,
                Style = customLabel.Style,
                OffsetX = customLabel.OffsetX,
                OffsetY = customLabel.OffsetY
            };
        }

        /// <summary>
        /// Pointers keep their order. A null collection gives an empty array.
        /// </summary>
        internal static Design.DVPointer[] ConvertPointers(IEnumerable<PRMDV.Pointer> pointers)
        {
            return (pointers ?? Enumerable.Empty<PRMDV.Pointer>()).Select(pointer => ConvertPointer(pointer)).ToArray();
        }

        /// <summary>
        /// End, style and both needle widths are copied unchanged. The pointer itself must be
        /// non-null in this direction.
        /// </summary>
        internal static Design.DVPointer ConvertPointer(PRMDV.Pointer pointer)
        {
            return new Design.DVPointer
            {
                End = pointer.End,
                Style = pointer.Style,
                NeedleWidth = pointer.NeedleWidth,
                NeedlePinWidth = pointer.NeedlePinWidth
            };
        }

        /// <summary>
        /// Builds a DVPlot for each model plot from a flattened config and converted encodings.
        /// LineStyle is derived from the border of plot.Config.Style while Style is also copied
        /// whole, so the border appears in both places. The reverse ConvertPlotConfig writes
        /// LineStyle back onto Style. BarLineStyle, by contrast, keeps only its border.
        /// </summary>
        internal static Design.DVPlot[] ConvertPlots(IEnumerable<Plot> plots)
        {
            // Every part of plot.Config and plot.Encodings is read without a null check, so the
            // page model must supply all of them.
            return plots.Select(plot => new Design.DVPlot
            {
                Config = new Design.DVPlotConfig
                {
                    Action = ReportModelConverter.ConvertAction(plot.Config.Action),
                    Bar = new Design.DVBar
                    {
                        BottomWidth = plot.Config.Bar.BottomWidth,
                        NeckHeight = plot.Config.Bar.NeckHeight,
                        Overlap = plot.Config.Bar.Overlap,
                        TopWidth = plot.Config.Bar.TopWidth,
                        Width = plot.Config.Bar.Width
                    },
                    BarLines = plot.Config.BarLines,
                    BarLineStyle = ConvertBarLineStyle(plot.Config.BarLineStyle.Border),
                    ClippingMode = plot.Config.ClippingMode,
                    Offset = plot.Config.Offset,
                    InnerRadius = plot.Config.InnerRadius,
                    LineAspect = plot.Config.LineAspect,
                    AxisMode = plot.Config.AxisMode,
                    ShowNulls = plot.Config.ShowNulls,
                    StartAngle = plot.Config.StartAngle,
                    LineStyle = ConvertLineStyle(plot.Config.Style.Border),
                    Style = plot.Config.Style,
                    SwapAxes = plot.Config.SwapAxes,
                    Sweep = plot.Config.Sweep,
                    Symbols = plot.Config.Symbols,
                    SymbolShape = plot.Config.SymbolShape,
                    SymbolStyle = plot.Config.SymbolStyle,
                    Text = new Design.DVTextConfig
                    {
                        ConnectingLine = plot.Config.Text.ConnectingLine,
                        LinePosition = plot.Config.Text.LinePosition,
                        Offset = plot.Config.Text.Offset,
                        OverlappingLabels = plot.Config.Text.OverlappingLabels,
                        Style = plot.Config.Text.Style,
                        Template = plot.Config.Text.Template,
                        TextPosition = plot.Config.Text.TextPosition
                    },
                    Tooltip = new Design.DVTooltipConfig
                    {
                        Template = plot.Config.Tooltip.Template
                    },
                    Opacity = plot.Config.Opacity,
                    SymbolOpacity = plot.Config.SymbolOpacity,
                    SymbolSize = plot.Config.SymbolSize,
                    Rules = ConvertRules(plot.Config.Rules),
                    Overlays = ConvertOverlays(plot.Config.Overlays),
                    CustomLabels = ConvertCustomLabels(plot.Config.CustomLabels),
                    Pointers = ConvertPointers(plot.Config.Pointers),
                    UnpivotData = plot.Config.UnpivotData
                },
                Encodings = new Design.DVPlotEncodings
                {
                    Category = ConvertEncoding(plot.Encodings.Category) as Design.DVCategoryEncoding,
                    Color = ConvertEncoding(plot.Encodings.Color) as Design.DVAggregateEncoding,
                    Details = ConvertDetailEncodings(plot.Encodings.Details),
                    Shape = ConvertEncoding(plot.Encodings.Shape) as Design.DVAggregateEncoding,
                    Size = ConvertEncoding(plot.Encodings.Size) as Design.DVAggregateEncoding,
                    Values = ConvertValueAggregateEncodings(plot.Encodings.Values),
                    Texts = ConvertTextEncodings(plot.Encodings.Texts)
                },
                PlotName = plot.Name,
                PlotType = plot.Type,
                PlotChartType = plot.PlotChartType,
                PlotChartSubtype = plot.PlotChartSubtype,
            }).ToArray();
        }

        /// <summary>
        /// Builds the design-model chart from a page-model chart. Bar, header, footer, global
        /// legend, palettes, plot area and plots are converted here, and ReportModelConverter adds
        /// the data region and report item settings. Every nested part is read without a null
        /// check, so the chart must supply each of them.
        /// </summary>
        internal static Design.DVChart Convert(Chart chart)
        {
            var result = new Design.DVChart()
            {
                AccessibleDescription = chart.AccessibleDescription
            };
            // Chart-level bar values are copied as they are. The reverse ConvertBar fills missing
            // values from the ChartBar defaults, while the per-plot bar uses ConvertPlotBar
            // instead.
            result.Bar = new Design.DVBar
            {
                BottomWidth = chart.Bar.BottomWidth,
                NeckHeight = chart.Bar.NeckHeight,
                Overlap = chart.Bar.Overlap,
                TopWidth = chart.Bar.TopWidth,
                Width = chart.Bar.Width
            };
            // The header and footer are built from the same set of properties, which lets one
            // helper, CopyHeaderFooterData, restore both in reverse.
            result.Footer = new Design.DVFooter
            {
                Title = chart.Footer.Title,
                Style = chart.Footer.Style,
                TextStyle = chart.Footer.TextStyle,
                Height = chart.Footer.Height,
                HAlign = chart.Footer.HAlign,
                VAlign = chart.Footer.VAlign,
            };
            result.Header = new Design.DVHeader
            {
                Title = chart.Header.Title,
                Style = chart.Header.Style,
                TextStyle = chart.Header.TextStyle,
                Height = chart.Header.Height,
                HAlign = chart.Header.HAlign,
                VAlign = chart.Header.VAlign,
            };
            // The global legend carries Wrapping but no title, icon color or type, unlike the
            // plot-area legends handled by ConvertLegends.
            result.Legend = new Design.DVGlobalLegend
            {
                Hidden = chart.Legend.Hidden,
                Orientation = chart.Legend.Orientation,
                Position = chart.Legend.Position,
                Style = chart.Legend.Style,
                TextStyle = chart.Legend.TextStyle,
                TitleStyle = chart.Legend.TitleStyle,
                Wrapping = chart.Legend.Wrapping
            };
            // The palette name is copied as it stands. The reverse direction falls back to
            // ChartDefaults.ChartPalette when it is missing.
            result.Palette = chart.Palette;
            // This throws when CustomPalette is null. The reverse conversion treats a missing
            // palette as empty.
            result.CustomPalette = chart.CustomPalette.ToArray();
            // Axes and legends go through their own converters, and the plot area style is passed
            // through unchanged.
            result.PlotArea = new Design.DVPlotArea
            {
                Axes = ConvertAxes(chart.PlotArea.Axes),
                Legends = ConvertLegends(chart.PlotArea.Legends),
                Style = chart.PlotArea.Style
            };
            result.Plots = ConvertPlots(chart.Plots);
            // The data region and report item settings are copied last, after all the
            // chart-specific parts have been built.
            ReportModelConverter.ConvertDataRegion(result, chart);
            ReportModelConverter.ConvertReportItem(result, chart);
            return result;
        }

        /// <summary>
        /// Gives an axis its own collection of plot names. A null array gives an empty collection
        /// rather than null, so the axis always has a Plots collection to work with.
        /// </summary>
        internal static Collection<string> ConvertAxisPlots(string[] plotNames)
        {
            if (plotNames == null)
            {
                return new Collection<string>();
            }
            var list = new Collection<string>();
            // The plot names are copied in their original order, including any duplicates or null
            // entries.
            list.AddRange(plotNames);
            return list;
        }

        /// <summary>
        /// Rebuilds page-model axes from design axes in input order. Each missing value is replaced
        /// by the matching ChartDefaults entry, an empty string or a new Style, except Width and
        /// Height, which are assigned as given. A null array gives an empty collection.
        /// </summary>
        internal static Collection<Axis> ConvertAxes(PageReportModel.DV.Chart owner, Design.DVAxis[] axes)
        {
            var result = new Collection<Axis>();
            if (axes == null)
            {
                return result;
            }
            result.AddRange(axes.Select(axis =>
            {
                // The axis is created through the owning chart rather than constructed directly,
                // which is why the owner must be passed in.
                var plotAxis = owner.CreateAxis();
                // Scalar settings fall back to ChartDefaults, text settings such as Format, Min
                // and Max to the empty string, and each style to a new Style, so no two axes share
                // a default style instance.
                plotAxis.AxisLine = axis.AxisLine ?? ChartDefaults.ChartAxisAxisLine;
                plotAxis.Format = axis.Format ?? string.Empty;
                plotAxis.LabelAngle = axis.LabelAngle ?? ChartDefaults.ChartAxisLabelAngle;
                plotAxis.LabelRowCount = axis.LabelRowCount ?? ChartDefaults.ChartAxisLabelRowCount;
                plotAxis.Labels = axis.Labels ?? ChartDefaults.ChartAxisLabels;
                plotAxis.LabelStyle = axis.LabelStyle ?? new PageReportModel.Style();
                plotAxis.LineStyle = axis.LineStyle ?? new PageReportModel.Style();
                plotAxis.LogBase = axis.LogBase ?? ChartDefaults.ChartAxisLogBase;
                plotAxis.MajorGrid = axis.MajorGrid ?? ChartDefaults.ChartAxisMajorGrid;
                plotAxis.MajorGridStyle = axis.MajorGridStyle ?? new PageReportModel.Style();
                plotAxis.MajorTicks = axis.MajorTicks ?? ChartDefaults.ChartAxisMajorTicks;
                // The tick sizes fall back to the ChartAxisMajorTicksSize and
                // ChartAxisMinorTicksSize entries.
                plotAxis.MajorTickSize = axis.MajorTickSize ?? ChartDefaults.ChartAxisMajorTicksSize;
                plotAxis.MajorTickStyle = axis.MajorTickStyle ?? new PageReportModel.Style();
                plotAxis.MajorUnit = axis.MajorUnit ?? string.Empty;
                plotAxis.Max = axis.Max ?? string.Empty;
                plotAxis.Min = axis.Min ?? string.Empty;
                plotAxis.MinorGrid = axis.MinorGrid ?? ChartDefaults.ChartAxisMinorGrid;
                plotAxis.MinorGridStyle = axis.MinorGridStyle ?? new PageReportModel.Style();
                plotAxis.MinorTicks = axis.MinorTicks ?? ChartDefaults.ChartAxisMinorTicks;
                plotAxis.MinorTickSize = axis.MinorTickSize ?? ChartDefaults.ChartAxisMinorTicksSize;
                plotAxis.MinorTickStyle = axis.MinorTickStyle ?? new PageReportModel.Style();
                plotAxis.MinorUnit = axis.MinorUnit ?? string.Empty;
                plotAxis.Origin = axis.Origin ?? string.Empty;
                plotAxis.OverlappingLabels = axis.OverlappingLabels ?? ChartDefaults.ChartAxisOverlappingLabels;
                // Plot names go through ConvertAxisPlots, which turns a missing array into an
                // empty collection.
                plotAxis.Plots = ConvertAxisPlots(axis.Plots);
                plotAxis.Position = axis.Position ?? ChartDefaults.ChartAxisPosition;
                plotAxis.Reversed = axis.Reversed ?? ChartDefaults.ChartAxisReversed;
                plotAxis.Scale = axis.Scale ?? ChartDefaults.ChartAxisScale;
                plotAxis.Style = axis.Style ?? new PageReportModel.Style();
                plotAxis.TextStyle = axis.TextStyle ?? new PageReportModel.Style();
                plotAxis.Title = axis.Title ?? string.Empty;
                plotAxis.TitleStyle = axis.TitleStyle ?? new PageReportModel.Style();
                plotAxis.Type = axis.AxisType ?? ChartDefaults.ChartAxisType;
                // MaxHeight and MaxWidth share the single MaxWidthHeight default. The legend
                // converter below uses the same default.
                plotAxis.MaxHeight = axis.MaxHeight ?? ChartDefaults.MaxWidthHeight;
                plotAxis.MaxWidth = axis.MaxWidth ?? ChartDefaults.MaxWidthHeight;
                // Width and Height get no fallback. Whatever the design axis holds is assigned
                // directly.
                plotAxis.Width = axis.Width;
                plotAxis.Height = axis.Height;
                plotAxis.LabelField = axis.LabelField ?? string.Empty;
                // A null DateMode means the enum default, which mirrors the null produced when
                // converting in the other direction.
                plotAxis.DateMode = axis.DateMode.GetValueOrDefault();
                return plotAxis;
            }));
            return result;
        }

        /// <summary>
        /// Creates one page-model legend per design legend through the owning chart and fills
        /// missing values from the ChartPlotLegend defaults or new styles. A null array gives an
        /// empty collection, and nothing is created through the owner.
        /// </summary>
        internal static Collection<LegendOption> ConvertLegends(PageReportModel.DV.Chart owner, Design.DVLegend[] legends)
        {
            var result = new Collection<LegendOption>();
            if (legends == null)
            {
                return result;
            }
            // Legends are named by their 1-based position, so the first one is "Legend1" and the
            // third is "Legend3". Names from an earlier conversion are not kept.
            result.AddRange(legends.Select((l, i) =>
            {
                // CreateLegend receives the generated name, so the index i alone decides it.
                // Reordering the input array therefore renames the legends.
                var plotLegend = owner.CreateLegend($"Legend{i + 1}");
                plotLegend.Hidden = l.Hidden ?? ChartDefaults.ChartPlotLegendHidden;
                plotLegend.Orientation = l.Orientation ?? ChartDefaults.ChartPlotLegendOrientation;
                plotLegend.Position = l.Position ?? ChartDefaults.ChartPlotLegendPosition;
                plotLegend.Style = l.Style ?? new PageReportModel.Style();
                plotLegend.TextStyle = l.TextStyle ?? new PageReportModel.Style();
                plotLegend.TitleStyle = l.TitleStyle ?? new PageReportModel.Style();
                plotLegend.Title = l.Title ?? string.Empty;
                plotLegend.IconColor = l.IconColor ?? ChartDefaults.ChartPlotLegendIconColor;
                plotLegend.Type = l.LegendType ?? ChartDefaults.ChartPlotLegendType;
                plotLegend.MaxHeight = l.MaxHeight ?? ChartDefaults.MaxWidthHeight;
                plotLegend.MaxWidth = l.MaxWidth ?? ChartDefaults.MaxWidthHeight;
                // A null RangeOptions stays null instead of becoming an empty collection, matching
                // the null-conditional used in the forward conversion.
                plotLegend.RangeOptions = l.RangeOptions == null ? null : new Collection<LegendRangeOption>().AddRange(l.RangeOptions);
                return plotLegend;
            }));
            return result;
        }

        /// <summary>
        /// Rebuilds the keyed field items. A null array gives an empty dictionary. Missing values
        /// and captions become empty strings, which matches the forward method writing null
        /// captions as empty.
        /// </summary>
        internal static Dictionary<string, FieldItem> ConvertSubfields(Design.DVSubfield[] subfields)
        {
            var fieldItems = new Dictionary<string, FieldItem>();
            if (subfields == null)
            {
                return fieldItems;
            }
            subfields.ForEach(subfield =>
            {
                var fieldItem = new FieldItem(subfield.Value ?? string.Empty, subfield.Caption ?? string.Empty);
                // Keys are unique in the dictionary, so two subfields with the same Key throw on
                // Add. Null keys are stored as the empty string, which means two subfields with
                // null keys also collide.
                fieldItems.Add(subfield.Key ?? string.Empty, fieldItem);
            });
            return fieldItems;
        }

        /// <summary>
        /// Rebuilds an encoding field from its design form. For simple fields, Value and Captions
        /// are paired by index. Otherwise the subfields become a keyed dictionary.
        /// </summary>
        internal static EncodingField ConvertField(Design.DVEncodingField field)
        {
            if (field == null)
            {
                return new SimpleField();
            }
            // A missing FieldType is read as Simple. A null field becomes an empty SimpleField, so
            // callers always receive a non-null field.
            if (field.FieldType == null || field.FieldType == EncodingField.FieldType.Simple)
            {
                // Example: Value [a, null, c] with Captions ["A", "B", "C"] gives two items, (a,
                // "A") and (c, "C"). The caption at a skipped index is dropped together with its
                // value.
                var simpleField = new SimpleField();
                if (field.Value != null)
                {
                    for (int i = 0; i < field.Value.Length; i++)
                    {
                        // Null values are skipped, and a caption is taken from the same index in
                        // Captions. If Captions is null, the caption is null.
                        if (field.Value[i] != null)
                        {
                            var value = field.Value[i];
                            // This assumes Captions, when present, is at least as long as Value. A
                            // shorter array throws IndexOutOfRangeException.
                            var caption = field.Captions?[i];
                            var fieldItem = new FieldItem(value, caption);
                            simpleField.Items.Add(fieldItem);
                        }
                    }
                }
                return simpleField;
            }
            // Any FieldType other than missing or Simple is read as Complex, and its subfields
            // become the item dictionary.
            return new ComplexField
            {
                Items = ConvertSubfields(field.Subfields)
            };
        }

        /// <summary>
        /// Converts the Color encoding for ConvertPlotEncodings. It always returns an
        /// AggregateEncoding, whatever design subtype it receives, and the action goes through
        /// ReportModelConverter.ConvertAction.
        /// </summary>
        internal static ValueAggregateEncoding.Encoding ConvertColorEncoding(Design.DVAggregateEncoding encoding)
        {
            if (encoding == null)
            {
                return null;
            }

            // The Color encoding uses the enum default when no aggregate is set, not
            // ChartPlotEncodingAggregate, and it drops complex fields the same way ConvertEncoding
            // does.
            return new ValueAggregateEncoding.AggregateEncoding
            {
                Aggregate = encoding.Aggregate.GetValueOrDefault(),
                Field = (ConvertField(encoding.Field) as SimpleField),
                Action = ReportModelConverter.ConvertAction(encoding.Action)
            };
        }

        /// <summary>
        /// Mirrors the forward ConvertEncoding. The design subtype decides the page-model subtype,
        /// and each missing setting falls back to its ChartPlotEncoding default from ChartDefaults.
        /// </summary>
        internal static ValueAggregateEncoding.Encoding ConvertEncoding(Design.DVEncoding encoding)
        {
            if (encoding == null)
            {
                return null;
            }

            ValueAggregateEncoding.Encoding result;
            if (encoding is Design.DVAggregateEncoding aggregateEncoding)
            {
                result = new ValueAggregateEncoding.AggregateEncoding
                {
                    Aggregate = aggregateEncoding.Aggregate ?? ChartDefaults.ChartPlotEncodingAggregate,
                    Action = ReportModelConverter.ConvertAction(aggregateEncoding.Action)
                };
            }
            else if (encoding is Design.DVDetailEncoding detailEncoding)
            {
                // Each detail setting has its own default. SortingAggregate reuses the same
                // aggregate default as the aggregate encodings.
                result = new ValueAggregateEncoding.DetailEncoding
                {
                    ExcludeNulls = detailEncoding.ExcludeNulls ?? ChartDefaults.ChartPlotEncodingExcludeNulls,
                    Group = detailEncoding.Group ?? ChartDefaults.ChartPlotEncodingGroup,
                    Sort = detailEncoding.Sort ?? ChartDefaults.ChartPlotEncodingSort,
                    SortingField = detailEncoding.SortingField ?? ChartDefaults.ChartPlotEncodingSortingField,
                    SortingAggregate = detailEncoding.SortingAggregate ?? ChartDefaults.ChartPlotEncodingAggregate
                };
            }
            else if (encoding is Design.DVTextEncoding textEncoding)
            {
                // When Target is missing it takes the enum default rather than a ChartDefaults
                // entry. The aggregate uses the shared aggregate default.
                result = new ValueAggregateEncoding.TextAggregateEncoding
                {
                    Aggregate = textEncoding.Aggregate ?? ChartDefaults.ChartPlotEncodingAggregate,
                    Target = textEncoding.Target.GetValueOrDefault()
                };
            }
            else if (encoding is Design.DVCategoryEncoding categoryEncoding)
            {
                // A category encoding takes the same sort defaults as a detail encoding.
                result = new ValueAggregateEncoding.CategoryEncoding
                {
                    Sort = categoryEncoding.Sort ?? ChartDefaults.ChartPlotEncodingSort,
                    SortingField = categoryEncoding.SortingField ?? ChartDefaults.ChartPlotEncodingSortingField,
                    SortingAggregate = categoryEncoding.SortingAggregate ?? ChartDefaults.ChartPlotEncodingAggregate
                };
            }
            else
            {
                // A design encoding of the base type becomes a base Encoding that carries only the
                // field.
                result = new ValueAggregateEncoding.Encoding();
            }
            // Only SimpleField survives here. A ComplexField casts to null, so an encoding that
            // arrives with complex subfields loses its field.
            result.Field = (ConvertField(encoding.Field) as SimpleField);
            return result;
        }

        /// <summary>
        /// Unlike ConvertEncoding, value encodings keep the result of ConvertField without a
        /// SimpleField cast, so a complex field survives the conversion here. A null array gives an
        /// empty collection.
        /// </summary>
        internal static Collection<ValueAggregateEncoding> ConvertValueAggregateEncodings(Design.DVValueAggregateEncoding[] values)
        {
            if (values == null)
            {
                return new Collection<ValueAggregateEncoding>();
            }

            var results = new Collection<ValueAggregateEncoding>();
            results.AddRange(values.Select(value =>
                new ValueAggregateEncoding
                {
                    Aggregate = value.Aggregate ?? ChartDefaults.ChartPlotEncodingAggregate,
                    Field = ConvertField(value.Field)
                }));
            return results;
        }

        internal static Collection<ValueAggregateEncoding.AggregateEncoding> ConvertValueEncodings(Design.DVAggregateEncoding[] values)
        {
            if (values == null)
            {
                return new Collection<ValueAggregateEncoding.AggregateEncoding>();
            }

            var results = new Collection<ValueAggregateEncoding.AggregateEncoding>();
            // An element that does not convert to an AggregateEncoding, such as a text encoding,
            // is added as null.
            results.AddRange(values.Select(value =>
                ConvertEncoding(value) as ValueAggregateEncoding.AggregateEncoding
                ));
            return results;
        }

        /// <summary>
        /// Each detail goes through ConvertEncoding, in input order. A null array gives an empty
        /// collection.
        /// </summary>
        internal static Collection<ValueAggregateEncoding.DetailEncoding> ConvertDetailEncodings(Design.DVDetailEncoding[] details)
        {
            if (details == null)
            {
                return new Collection<ValueAggregateEncoding.DetailEncoding>();
            }

            var results = new Collection<ValueAggregateEncoding.DetailEncoding>();
            results.AddRange(details.Select(detail =>
                ConvertEncoding(detail) as ValueAggregateEncoding.DetailEncoding
                ));
            return results;
        }

        /// <summary>
        /// Each text encoding goes through ConvertEncoding, in input order. A null array gives an
        /// empty collection.
        /// </summary>
        internal static Collection<ValueAggregateEncoding.TextAggregateEncoding> ConvertTextEncodings(Design.DVTextEncoding[] texts)
        {
            if (texts == null)
            {
                return new Collection<ValueAggregateEncoding.TextAggregateEncoding>();
            }

            var results = new Collection<ValueAggregateEncoding.TextAggregateEncoding>();
            results.AddRange(texts.Select(text =>
                ConvertEncoding(text) as ValueAggregateEncoding.TextAggregateEncoding
                ));
            return results;
        }

        /// <summary>
        /// Fills each missing text setting from the ChartPlotConfigText defaults. The connecting
        /// line and the text style each get a new Style.
        /// </summary>
        internal static TextConfig ConvertTextConfig(Design.DVTextConfig config)
        {
            if (config == null)
            {
                // A null text config produces a TextConfig with the model's own defaults, not the
                // values from ChartDefaults.
                return new TextConfig();
            }
            return new TextConfig
            {
                ConnectingLine = config.ConnectingLine ?? new PageReportModel.Style(),
                LinePosition = config.LinePosition ?? ChartDefaults.ChartPlotConfigTextLinePosition,
                Offset = config.Offset ?? ChartDefaults.ChartPlotConfigTextOffset,
                OverlappingLabels = config.OverlappingLabels ?? ChartDefaults.ChartPlotConfigTextOverlappingLabels,
                Style = config.Style ?? new PageReportModel.Style(),
                TextPosition = config.TextPosition ?? ChartDefaults.ChartPlotConfigTextPosition,
                Template = config.Template ?? ChartDefaults.ChartPlotConfigTextTemplate
            };
        }

        /// <summary>
        /// A present config with no template takes ChartPlotConfigTooltipTemplate.
        /// </summary>
        internal static TooltipConfig ConvertTooltipConfig(Design.DVTooltipConfig config)
        {
            if (config == null)
            {
                // A null tooltip config produces a TooltipConfig with the model's own default
                // template.
                return new TooltipConfig();
            }
            return new TooltipConfig
            {
                Template = config.Template ?? ChartDefaults.ChartPlotConfigTooltipTemplate
            };
        }

        /// <summary>
        /// A missing target or value falls back to the rule property defaults. The argument itself
        /// must be non-null.
        /// </summary>
        internal static PRMDV.RuleProperty ConvertRuleProperty(Design.DVRuleProperty ruleProperty)
        {
            return new PRMDV.RuleProperty
            {
                TargetProperty = ruleProperty.TargetProperty ?? ChartDefaults.ChartPlotConfigRulePropertyTarget,
                Value = ruleProperty.Value ?? ChartDefaults.ChartPlotConfigRulePropertyValue
            };
        }

        internal static Collection<PRMDV.RuleProperty> ConvertRuleProperties(Design.DVRuleProperty[] ruleProperties)
        {
            if (ruleProperties == null)
            {
                return new Collection<PRMDV.RuleProperty>();
            }

            var results = new Collection<PRMDV.RuleProperty>();
            results.AddRange(ruleProperties.Select(ruleProperty =>
                ConvertRuleProperty(ruleProperty)));
            return results;
        }

        /// <summary>
        /// The rule name is copied even when null. Only the condition gets a default, and the
        /// properties are converted with an empty collection for a null array.
        /// </summary>
        internal static Rule ConvertRule(Design.DVRule rule)
        {
            return new Rule
            {
                Name = rule.Name,
                Condition = rule.Condition ?? ChartDefaults.ChartPlotConfigRuleCondition,
                RuleProperties = ConvertRuleProperties(rule.RuleProperties)
            };
        }

        /// <summary>
        /// Rules keep their order. A null array gives an empty collection.
        /// </summary>
        internal static Collection<Rule> ConvertRules(Design.DVRule[] rules)
        {
            if (rules == null)
            {
                return new Collection<Rule>();
            }

            var results = new Collection<Rule>();
            results.AddRange(rules.Select(rule =>
                ConvertRule(rule)));
            return results;
        }

        /// <summary>
        /// Overlays keep their order. A null array gives an empty collection.
        /// </summary>
        internal static Collection<PRMDV.Overlay> ConvertOverlays(Design.DVOverlay[] overlays)
        {
            if (overlays == null)
            {
                return new Collection<PRMDV.Overlay>();
            }   

            var results = new Collection<PRMDV.Overlay>();
            results.AddRange(overlays.Select(overlay => ConvertOverlay(overlay)));
            return results;
        }

        internal static PRMDV.Overlay ConvertOverlay(Design.DVOverlay overlay)
        {
            // Any value that is missing keeps what the new Overlay sets by itself. Value,
            // LegendLabel and Intercept are copied as given, even when null.
            var item = new PRMDV.Overlay();
            // Name is the only overlay value that falls back to the empty string. The rest fall
            // back to the value the new overlay already holds.
            item.Name = overlay.Name ?? string.Empty;
            item.Style = overlay.Style ?? item.Style;
            item.Type = overlay.OverlayType ?? item.Type;
            item.Display = overlay.Display ?? item.Display;
            item.Field = overlay.Field ?? item.Field;
            item.DetailLevel = overlay.DetailLevel ?? item.DetailLevel;
            // Value arrives as the text written by the forward ToString call and is assigned
            // without parsing.
            item.Value = overlay.Value;
            item.Start = overlay.Start ?? item.Start;
            item.End = overlay.End ?? item.End;
            item.Order = overlay.Order ?? item.Order;
            item.Period = overlay.Period ?? item.Period;
            item.LegendLabel = overlay.LegendLabel;
            item.Axis = overlay.Axis ?? item.Axis;
            item.AggregateType = overlay.AggregateType ?? item.AggregateType;
            item.ForwardForecastPeriod = overlay.ForwardForecastPeriod ?? item.ForwardForecastPeriod;
            item.BackwardForecastPeriod = overlay.BackwardForecastPeriod ?? item.BackwardForecastPeriod;
            item.Intercept = overlay.Intercept;
            return item;
        }

        /// <summary>
        /// Custom labels keep their order. A null array gives an empty collection.
        /// </summary>
        internal static Collection<PRMDV.CustomLabel> ConvertCustomLabels(Design.DVCustomLabel[] customLabels)
        {
            if (customLabels == null)
            {
                return new Collection<PRMDV.CustomLabel>();
            }   

            var results = new Collection<PRMDV.CustomLabel>();
            results.AddRange(customLabels.Select(customLabel => ConvertCustomLabel(customLabel)));
            return results;
        }

        internal static PRMDV.CustomLabel ConvertCustomLabel(Design.DVCustomLabel customLabel)
        {
            // When OffsetX is missing it becomes zero, and when OffsetY is missing it becomes
            // 0.5in. A null label still produces a CustomLabel whose Text and Style are null.
            return new PRMDV.CustomLabel
            {
                Text = customLabel?.Text,
                OffsetX = customLabel?.OffsetX ?? PageReportModel.Length.Zero,
                OffsetY = customLabel?.OffsetY ?? (PageReportModel.Length)"0.5in",
                Style = customLabel?.Style
            };
        }

        /// <summary>
        /// Pointers keep their order. A null array gives an empty collection.
        /// </summary>
        internal static Collection<PRMDV.Pointer> ConvertPointers(Design.DVPointer[] pointers)
        {
            if (pointers == null)
            {
                return new Collection<PRMDV.Pointer>();
            }   
            var results = new Collection<PRMDV.Pointer>();
            results.AddRange(pointers.Select(pointer => ConvertPointer(pointer)));
            return results;
        }

        internal static PRMDV.Pointer ConvertPointer(Design.DVPointer pointer)
        {
            // A null pointer still produces a Pointer, with End null and empty needle widths.
            var result = new PRMDV.Pointer
            {
                End = pointer?.End,
                NeedlePinWidth = pointer?.NeedlePinWidth ?? PageReportModel.Length.Empty,
                NeedleWidth = pointer?.NeedleWidth ?? PageReportModel.Length.Empty,
            };
            // The style is set after construction so that a missing style keeps the Pointer's own
            // default style.
            result.Style = pointer?.Style ?? result.Style;
            return result;
        }

        /// <summary>
        /// Builds the page-model plot config. Scalar settings are filled from the ChartPlotConfig
        /// defaults, and nested parts go through their own converters. Afterwards the design
        /// LineStyle is merged into Style and the bar line parts are written into BarLineStyle.
        /// </summary>
        internal static PRMDV.PlotConfig ConvertPlotConfig(Design.DVPlotConfig config)
        {
            // A null config produces a PlotConfig with the model's own defaults, which also skips
            // the line and bar line style handling below.
            if (config == null)
            {
                return new PRMDV.PlotConfig();
            }
            // Bar goes through ConvertPlotBar, so unset per-plot bar values stay null.
            // SymbolOpacity shares the ChartPlotConfigOpacity default with Opacity. A missing
            // UnpivotData becomes false.
            var result = new PRMDV.PlotConfig
            {
                Action = ReportModelConverter.ConvertAction(config.Action),
                Bar = ConvertPlotBar(config.Bar),
                BarLines = config.BarLines ?? ChartDefaults.ChartPlotConfigBarLines,
                ClippingMode = config.ClippingMode ?? ChartDefaults.ChartPlotConfigClippingMode,
                Offset = config.Offset ?? ChartDefaults.ChartPlotConfigOffset,
                InnerRadius = config.InnerRadius ?? ChartDefaults.ChartPlotConfigInnerRadius,
                LineAspect = config.LineAspect ?? ChartDefaults.ChartPlotConfigLineAspect,
                AxisMode = config.AxisMode ?? ChartDefaults.ChartPlotConfigAxisMode,
                ShowNulls = config.ShowNulls ?? ChartDefaults.ChartPlotConfigShowNulls,
                StartAngle = config.StartAngle ?? ChartDefaults.ChartPlotConfigStartAngle,
                Style = config.Style ?? new PageReportModel.Style(),
                SwapAxes = config.SwapAxes ?? ChartDefaults.ChartPlotConfigSwapAxes,
                Sweep = config.Sweep ?? ChartDefaults.ChartPlotConfigSweep,
                Symbols = config.Symbols ?? ChartDefaults.ChartPlotConfigSymbols,
                SymbolShape = config.SymbolShape ?? ChartDefaults.ChartPlotConfigSymbolShape,
                SymbolStyle = config.SymbolStyle ?? new PageReportModel.Style(),
                Text = ConvertTextConfig(config.Text),
                Tooltip = ConvertTooltipConfig(config.Tooltip),
                Opacity = config.Opacity ?? ChartDefaults.ChartPlotConfigOpacity,
                SymbolOpacity = config.SymbolOpacity ?? ChartDefaults.ChartPlotConfigOpacity,
                SymbolSize = config.SymbolSize ?? ChartDefaults.ChartPlotConfigSymbolSize,
                Rules = ConvertRules(config.Rules),                
                Overlays = ConvertOverlays(config.Overlays),
                CustomLabels = ConvertCustomLabels(config.CustomLabels),
                Pointers = ConvertPointers(config.Pointers),
                UnpivotData = config.UnpivotData == null ? false : config.UnpivotData.Value
            };
            // This reverses ConvertLineStyle. That method turns inherited border values into an
            // empty color, "None" and "1pt", so the same placeholder values are filtered out here
            // and the border stays inherited.
            if (config.LineStyle != null)
            {
                if (config.LineStyle.Color != null)
                {
                    // The border values are written onto result.Style, which already holds
                    // config.Style or a new style. This step must therefore come after the
                    // initializer, or it would be overwritten.
                    result.Style.BorderColor.Default = config.LineStyle.Color;
                }
                // Only a line style that differs from "None" is written into the plot style, so a
                // round trip does not turn an inherited border style into an explicit "None". A
                // null style in the design model still falls back to "None" here.
                if (config.LineStyle.Style != ExpressionInfo.Parse("None"))
                {
                    // Example: a line style of "Dash" is written into the plot style, while "None"
                    // is skipped and leaves the style's existing border style in place.
                    result.Style.BorderStyle.Default = config.LineStyle.Style ?? ExpressionInfo.Parse("None");
                }
                // Only a width that differs from "1pt" is written, which keeps an inherited border
                // width inherited after a round trip. A null width still falls back to "1pt".
                if (config.LineStyle.Width != ExpressionInfo.Parse("1pt"))
                {
                    // Example: "2pt" is written into the plot style, while "1pt" is skipped.
                    result.Style.BorderWidth.Default = config.LineStyle.Width ?? ExpressionInfo.Parse("1pt");
                }
            }
            
            // The bar line style is always written, even when the design model has none, and it
            // uses the same "Black"/"Solid"/"1pt" fallbacks that ConvertBarLineStyle puts in for
            // inherited values.
            result.BarLineStyle.BorderColor.Default = config.BarLineStyle?.Color ?? ExpressionInfo.Parse("Black");
            // Each bar line part falls back on its own. A missing color alone becomes "Black",
            // while a given style and width are kept.
            result.BarLineStyle.BorderStyle.Default = config.BarLineStyle?.Style ?? ExpressionInfo.Parse("Solid");
            result.BarLineStyle.BorderWidth.Default = config.BarLineStyle?.Width ?? ExpressionInfo.Parse("1pt");
            return result;
        }

        /// <summary>
        /// Color goes through ConvertColorEncoding, and Category, Shape and Size through
        /// ConvertEncoding, each cast to the subtype the plot expects. When the converted subtype
        /// does not match, that encoding is left null.
        /// </summary>
        internal static PRMDV.PlotEncodings ConvertPlotEncodings(Design.DVPlotEncodings encodings)
        {
            if (encodings == null)
            {
                // Null encodings produce an empty PlotEncodings. Inside it, each missing
                // collection becomes empty and each missing single encoding becomes null.
                return new PRMDV.PlotEncodings();
            }
            return new PRMDV.PlotEncodings()
            {
                Category = ConvertEncoding(encodings.Category) as ValueAggregateEncoding.CategoryEncoding,
                Color = ConvertColorEncoding(encodings.Color) as ValueAggregateEncoding.AggregateEncoding,
                Details = ConvertDetailEncodings(encodings.Details),
                Shape = ConvertEncoding(encodings.Shape) as ValueAggregateEncoding.AggregateEncoding,
                Size = ConvertEncoding(encodings.Size) as ValueAggregateEncoding.AggregateEncoding,
                Values = ConvertValueAggregateEncodings(encodings.Values),
                Texts = ConvertTextEncodings(encodings.Texts)
            };
        }

        /// <summary>
        /// Builds one page-model plot per design plot, in input order. Name, type, chart type and
        /// chart subtype fall back to ChartDefaults, and config and encodings go through their
        /// converters, which accept null.
        /// </summary>
        internal static Collection<PRMDV.Plot> ConvertPlots(Design.DVPlot[] plots)
        {
            if (plots == null)
            {
                return new Collection<PRMDV.Plot>();
            }
            var result = new Collection<PRMDV.Plot>();
            result.AddRange(plots.Select(plot =>
                new PRMDV.Plot
                {
                    Config = ConvertPlotConfig(plot.Config),
                    Encodings = ConvertPlotEncodings(plot.Encodings),
                    Name = plot.PlotName ?? ChartDefaults.ChartPlotName,
                    Type = plot.PlotType ?? ChartDefaults.ChartPlotType,
                    PlotChartType = plot.PlotChartType ?? ChartDefaults.PlotChartType,
                    PlotChartSubtype = plot.PlotChartSubtype ?? ChartDefaults.PlotChartSubtype,
                }));
            return result;
        }

        /// <summary>
        /// Writes into an existing header or footer instead of returning a new one. A null source
        /// leaves the destination unchanged.
        /// </summary>
        internal static void CopyHeaderFooterData(Design.DVHeaderFooter source, HeaderFooterOption destination)
        {
            if (source == null)
            {
                return;
            }
            destination.Title = source.Title ?? string.Empty;
            destination.Style = source.Style ?? new PageReportModel.Style();
            // Height is assigned as given, with no fallback.
            destination.Height = source.Height;
            destination.HAlign = source.HAlign.GetValueOrDefault();
            // When no vertical alignment is given, it falls back to Middle, while the horizontal
            // alignment falls back to the enum default.
            destination.VAlign = source.VAlign ?? VAlign.Middle;
            destination.TextStyle = source.TextStyle ?? new PageReportModel.Style();
        }

        internal static BarOption ConvertBar(Design.DVBar bar)
        {
            if (bar == null)
            {
                // A null chart bar produces a BarOption with the model's own defaults. Only a bar
                // that is present gets its missing values from ChartDefaults.
                return new BarOption();
            }
            return new BarOption()
            {
                BottomWidth = bar.BottomWidth ?? ChartDefaults.ChartBarBottomWidth,
                NeckHeight = bar.NeckHeight ?? ChartDefaults.ChartBarNeckHeight,
                Overlap = bar.Overlap ?? ChartDefaults.ChartBarOverlap,
                TopWidth = bar.TopWidth ?? ChartDefaults.ChartBarTopWidth,
                Width = bar.Width ?? ChartDefaults.ChartBarWidth
            };
        }

        /// <summary>
        /// Unlike ConvertBar, missing plot bar values stay null and are not filled with chart
        /// defaults. This leaves unset per-plot bar settings unset.
        /// </summary>
        internal static BarOption ConvertPlotBar(Design.DVBar bar)
        {
            // A null bar still produces a BarOption with every value null.
            return new BarOption()
            {
                BottomWidth = bar?.BottomWidth ?? null,
                NeckHeight = bar?.NeckHeight ?? null,
                Overlap = bar?.Overlap ?? null,
                TopWidth = bar?.TopWidth ?? null,
                Width = bar?.Width ?? null
            };
        }

        /// <summary>
        /// A null legend gives a GlobalLegendOption with the model's own defaults. Otherwise
        /// missing values come from the ChartLegend defaults, not the ChartPlotLegend defaults used
        /// for plot-area legends.
        /// </summary>
        internal static GlobalLegendOption ConvertGlobalLegend(Design.DVGlobalLegend legend)
        {
            if (legend == null)
            {
                return new GlobalLegendOption();
            }
            return new GlobalLegendOption()
            {
                Hidden = legend.Hidden ?? ChartDefaults.ChartLegendHidden,
                Orientation = legend.Orientation ?? ChartDefaults.ChartLegendOrientation,
                Position = legend.Position ?? ChartDefaults.ChartLegendPosition,
                Style = legend.Style ?? new PageReportModel.Style(),
                TextStyle = legend.TextStyle ?? new PageReportModel.Style(),
                TitleStyle = legend.TitleStyle ?? new PageReportModel.Style(),
                Wrapping = legend.Wrapping ?? ChartDefaults.ChartLegendWrapping
            };
        }

        /// <summary>
        /// Axes and legends are built through owner, so the chart passed in must be the one that
        /// receives this plot area.
        /// </summary>
        internal static PlotArea ConvertPlotArea(PageReportModel.DV.Chart owner, Design.DVPlotArea plotArea)
        {
            // A null plot area yields an empty PlotArea, with no axes or legends created through
            // the owner.
            var result = new PlotArea();
            if (plotArea == null)
            {
                return result;
            }
            result.Axes = ConvertAxes(owner, plotArea.Axes);
            result.Legends = ConvertLegends(owner, plotArea.Legends);
            result.Style = plotArea.Style ?? new PageReportModel.Style();
            return result;
        }

        /// <summary>
        /// Builds the page-model chart in stages. Top-level values go in the initializer, the
        /// header and footer are copied into the chart's own instances, and the plot area is built
        /// through the new chart. The data region and report item settings are applied last.
        /// </summary>
        internal static PageReportModel.DV.Chart Convert(Design.DVChart chart)
        {
            // Missing top-level values are filled from ChartDefaults or set to empty.
            var result = new PageReportModel.DV.Chart()
            {
                AccessibleDescription = chart.AccessibleDescription ?? ExpressionInfo.EmptyString,
                Bar = ConvertBar(chart.Bar),
                Legend = ConvertGlobalLegend(chart.Legend),
                Palette = chart.Palette ?? ChartDefaults.ChartPalette,
                CustomPalette = new ExpressionInfoCollection().AddRange(chart.CustomPalette ?? Array.Empty<ExpressionInfo>()),
                Plots = ConvertPlots(chart.Plots),
                Style = chart.Style ?? new PageReportModel.Style()
            };
            // The header and footer are copied into the instances the new chart already holds. If
            // the source is null, those instances keep their own defaults.
            CopyHeaderFooterData(chart.Header, result.Header);
            CopyHeaderFooterData(chart.Footer, result.Footer);
            // The plot area is converted after the chart exists, because axes and legends are
            // created through that chart instance.
            result.PlotArea = ConvertPlotArea(result, chart.PlotArea);
            // As in the forward Convert, ReportModelConverter runs after every chart-specific part
            // has been set.
            ReportModelConverter.ConvertDataRegion(result, chart);
            ReportModelConverter.ConvertReportItem(result, chart);
            return result;
        }
    }
}
