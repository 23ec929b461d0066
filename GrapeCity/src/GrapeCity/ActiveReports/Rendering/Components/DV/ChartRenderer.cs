/*
 * Turns a report chart definition (IChart) into a DataVisualization option tree and uses it in
 * three ways. It serializes the tree to JSON with culture and action data, lays it out and draws
 * it on a drawing canvas through FlexDV, and computes interactive areas for hit testing.
 * CreateDvOption builds a fresh option on every call. It maps palette, bar, header, footer and
 * plot areas, builds each plot's encodings and one data option from the chart rows, then runs a
 * fixed chain of in-place adjustments over legends, axes and unpivot transforms. Field names go
 * through GetInternalName so separator characters are escaped. Label and tooltip templates are
 * tokenized with RegExp to decide which content fields each plot needs.
 */
namespace GrapeCity.ActiveReports.Rendering.Components.DV
{
    using GrapeCity.ActiveReports.Drawing;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
    using GrapeCity.ActiveReports.Extensibility.Layout;
    using GrapeCity.DataVisualization.Chart;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.Json;
    using GrapeCity.ActiveReports.PageReportModel.DV;
    using GrapeCity.Enterprise.Data.Expressions;
    using GrapeCity.DataVisualization.Options;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
    using GrapeCity.ActiveReports.Rendering.Text;
    using GrapeCity.ActiveReports.Core.Rendering.Components;
    using GrapeCity.ActiveReports.Core.Rendering.Internal;
    using AggregateType = GrapeCity.ActiveReports.PageReportModel.DV.AggregateType;
    using Group = GrapeCity.DataVisualization.Options.Group;
    using ChartType = GrapeCity.ActiveReports.PageReportModel.ChartType;

    /// <summary>
    /// A utility class that helps render DV chart.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ChartRenderer
    {
        /// <summary>
        /// The debug action.
        /// </summary>
        public static Action<string, string> DebugDvChart;

        /// <summary>
        /// Template tokens with these names, compared case-insensitively, are never matched against
        /// content encodings in TemplateFields or TemplateExpressions. A token such as {valueField}
        /// therefore adds no field of its own.
        /// </summary>
        private static readonly string[] PredefinedNames = new[]
        {
            "xField",
            "valueField",
            "categoryField",
            "detailFields",
            "colorField",
            "sizeField",
            "shapeField",
        };

        /// <summary>
        /// Matches one brace token: one or more whitespace-separated words (group 1), an optional
        /// [n] index, optional dotted members and an optional ":format" part. For example "{Sales
        /// Amount.value:n2}" gives group 1 "Sales Amount" and "{x[0].value}" gives "x".
        /// ObtainTokens reads only group 1.
        /// </summary>
        private static readonly Regex RegExp = new Regex(@"\{\s*((\w+\s+)*\w+)(\[(\d+)\])?(\.\w*)*\s*(\:\s*.+?)*\s*\}", RegexOptions.Compiled);

        /// <summary>
        /// Writes JSON needed to render the Chart component.
        /// </summary>
        public static void WriteData(
            IChart chart,
            Stream stream,
            Dictionary<string, string> actions)
        {
            // The option is built first; culture falls back to the current culture's name when the
            // chart style has no Language, so the "Language" key is always written.
            var optionJson = CreateDvOption(chart).ToJson();
            var culture = string.IsNullOrEmpty(chart?.Style?.Language) ? CultureInfo.CurrentCulture.Name : chart.Style.Language;
            var sb = new StringBuilder();
            // The envelope is assembled by string concatenation around the option JSON, with keys
            // in the order Language, Options, then the optional Actions and DateTimeFormat
            // objects.
            sb.Append("{");
            sb.Append("\"Language\":\"" + culture + "\",");
            sb.Append("\"Options\":" + optionJson);
            // Actions must be a non-null dictionary; the object is written only when it has
            // entries, each key quoted and each value inserted as raw JSON text, e.g. "a1":{...}.
            if (actions.Count > 0)
            {
                sb.Append(",\"Actions\":{");
                // The flag puts a comma before every entry except the first, so two actions give
                // {"k1":v1,"k2":v2}.
                var first = true;
                foreach (KeyValuePair<string, string> kvp in actions)
                {
                    if (!first)
                    {
                        sb.Append(",");
                    }

                    sb.Append("\"" + kvp.Key + "\":" + kvp.Value);
                    first = false;
                }

                sb.Append("}");
            }

            //If no style language specified for the chart report element, DateTimeFormat tag won't be inserted to DV json.
            if (!string.IsNullOrEmpty(chart.Style.Language))
            {
                sb.Append(",\"DateTimeFormat\":{");
                // Here culture equals the style's Language, so an unknown culture name makes
                // GetCultureInfo throw CultureNotFoundException before anything is written to the
                // stream.
                var culturalInfo = CultureInfo.GetCultureInfo(culture);
                var cfi = culturalInfo.DateTimeFormat;
                // Interpolating the CultureInfo writes its name, e.g. "de-DE".
                sb.Append($"\"Locale\":\"{culturalInfo}\",");
                sb.Append("\"AMDesignator\":\"" + cfi.AMDesignator + "\",");
                sb.Append("\"PMDesignator\":\"" + cfi.PMDesignator + "\",");
                sb.Append("\"DateSeparator\":\"" + cfi.DateSeparator + "\",");
                sb.Append("\"TimeSeparator\":\"" + cfi.TimeSeparator + "\",");
                // .NET patterns use single quotes around literal text; removing them turns, for
                // example, "d' de 'MMMM" into "d de MMMM" so the client sees the literal words
                // without quote marks.
                sb.Append("\"ShortDatePattern\":\"" + cfi.ShortDatePattern.Replace("'", "") + "\",");
                sb.Append("\"LongDatePattern\":\"" + cfi.LongDatePattern.Replace("'", "") + "\",");
                sb.Append("\"MonthDayPattern\":\"" + cfi.MonthDayPattern.Replace("'", "") + "\",");
                sb.Append("\"Rfc1123Pattern\":\"" + cfi.RFC1123Pattern.Replace("'", "") + "\",");
                sb.Append("\"SortableDateTimePattern\":\"" + cfi.SortableDateTimePattern.Replace("'", "") + "\",");
                sb.Append("\"ShortTimePattern\":\"" + cfi.ShortTimePattern.Replace("'", "") + "\",");
                sb.Append("\"LongTimePattern\":\"" + cfi.LongTimePattern.Replace("'", "") + "\",");
                sb.Append("\"UniversalSortableDateTimePattern\":\"" + cfi.UniversalSortableDateTimePattern.Replace("'", "") + "\",");
                sb.Append("\"FullDateTimePattern\":\"" + cfi.FullDateTimePattern.Replace("'", "") + "\",");
                sb.Append("\"YearMonthPattern\":\"" + cfi.YearMonthPattern.Replace("'", "") + "\",");
                // The enum is written by name as a string, e.g. "Monday", not as its number.
                sb.Append($"\"FirstDayOfWeek\":\"{cfi.FirstDayOfWeek}\",");
                // Day-name arrays always hold seven entries and are written unfiltered, each
                // wrapped in quotes and joined with commas.
                var abbreviatedDayNames = string.Join(",", cfi.AbbreviatedDayNames.Select(a => "\"" + a + "\""));
                sb.Append("\"AbbreviatedDayNames\":[" + abbreviatedDayNames + "],");
                var dayNames = string.Join(",", cfi.DayNames.Select(a => "\"" + a + "\""));
                sb.Append("\"DayNames\":[" + dayNames + "],");
                // .NET month arrays have 13 slots, the last usually empty for 12-month calendars;
                // empty entries are dropped so such cultures give exactly 12 names.
                var abbreviatedMonthNames = string.Join(",", cfi.AbbreviatedMonthNames
                    .Where(a => !string.IsNullOrEmpty(a))
                    .Select(a => "\"" + a + "\""));
                sb.Append("\"AbbreviatedMonthNames\":[" + abbreviatedMonthNames + "],");
                var abbreviatedMonthGenitiveNames = string.Join(",", cfi.AbbreviatedMonthGenitiveNames
                    .Where(a => !string.IsNullOrEmpty(a))
                    .Select(a => "\"" + a + "\""));
                sb.Append("\"AbbreviatedMonthGenitiveNames\":[" + abbreviatedMonthGenitiveNames + "],");
                var monthNames = string.Join(",", cfi.MonthNames
                    .Where(a => !string.IsNullOrEmpty(a))
                    .Select(a => "\"" + a + "\""));
                sb.Append("\"MonthNames\":[" + monthNames + "],");
                var monthGenitiveNames = string.Join(",", cfi.MonthGenitiveNames
                    .Where(a => !string.IsNullOrEmpty(a))
                    .Select(a => "\"" + a + "\""));
                sb.Append("\"MonthGenitiveNames\":[" + monthGenitiveNames + "]");
                sb.Append("}");
            }

            sb.Append("}");

            // leaveOpen is true, so disposing the writer flushes the text as UTF-8 but leaves the
            // caller's stream open for further use.
            using (var writer = new StreamWriter(stream, Encoding.UTF8, 1024, true))
            {
                writer.Write(sb.ToString());
            }
        }

        /// <summary>
        /// Returns interactive areas for chart.
        /// </summary>
        public static List<InteractiveArea> GetInteractiveAreas(IChart chart, ILayoutArea area)
        {
            // The layout area's bounds become a rectangle that positions the areas; only its size
            // feeds the FlexDV model.
            var list = new List<InteractiveArea>();
            var r = new RectangleF(LayoutAreaExtensions2.Bounds(area).Left, LayoutAreaExtensions2.Bounds(area).Top, LayoutAreaExtensions2.Bounds(area).Width, (float)LayoutAreaExtensions2.Bounds(area).Height);

            // Width and height are divided by 15 as in Render, so equal bounds give equally sized
            // models. No render engine, plugins or data are passed; only dv.Model is used below.
            var dv = new GrapeCity.DataVisualization.Chart.FlexDV(CreateDvOption(chart), new GrapeCity.DataVisualization.Chart.Size((float)r.Width / 15, (float)r.Height / 15), null, null, null);

            // Only charts that also implement IReportItedalteVik produce areas; others return an
            // empty list. The data scope is cast to GroupScope and its members are passed as a
            // read-only list. The final argument is false here and true in Render.
            if (chart is IReportItedalteVik canGetMembers)
            {
                foreach (var interactiveArea in InteractiveAreaBuilder2.Fill(chart, dv.Model, r,
                             ((GroupScope)canGetMembers.DataScope).GetMembers().ToList().AsReadOnly(), false))
                {
                    // The page number comes from the area's page, or 0 when the area or its page
                    // is null.
                    interactiveArea.PageNumber = area?.Page?.PageNumber ?? 0;
                    list.Add(interactiveArea);
                }
            }

            return list;
        }

        /// <summary>
        /// Renders DV chart on the provided canvas.
        /// </summary>
        /// <returns>DataModel for layouting</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static ChartModel Render(
            IChart chart,
            GrapeCity.ActiveReports.Drawing.ITextMetricsProvider metricsProvider,
            IDrawingCanvas canvas,
            ILayoutArea area,
            RectangleF bounds,
            ITextLayoutService textLayoutService)
        {
            // The service is required because StringFormatPlugin below is built from it.
            if (textLayoutService == null)
            {
                throw new ArgumentNullException(nameof(textLayoutService), "Unable to get ITextLayoutService");
            }

            var dvOption = CreateDvOption(chart);
            // The debug callback receives the option JSON and the chart name, and runs only when a
            // layout area is given.
            if (area != null && DebugDvChart != null)
            {
                DebugDvChart(dvOption.ToJson(), chart.Name);
            }

            // The current smoothing mode is saved so the finally block can restore it even if
            // layout or rendering throws, leaving the canvas as the caller set it.
            var oldSmoothingMode = canvas.SmoothingMode;
            try
            {
                // The DV algorithms are approximations. We should use the highest rendering quality to get chart image
                canvas.SmoothingMode = SmoothingModeEx.HighQuality;

                // Five plugins are created per call; the calculation engine plugin gets the
                // chart's evaluation context, and the text plugin gets the report item's style, or
                // null when the area or its item is missing.
                var interactiveAreaPlugin = new DonutRenderPlugin();
                var legendDataPointsPolicyPlugin = new CompatibleLegendDataPointsPolicyPlugin();
                var axesDataPlugin = new CalculationEnginePlugin(chart.EvaluationContext);
                var measureTextPlugin = new StringFormatPlugin(textLayoutService, area?.ReportItem?.Style);
                var multiRowTickLabelLayoutPlugin = new MultiRowTickLabelLayoutPlugin();
                var pluginCollection = new PluginCollection();
                pluginCollection.register(legendDataPointsPolicyPlugin);
                pluginCollection.register(measureTextPlugin);
                pluginCollection.register(axesDataPlugin);
                pluginCollection.register(interactiveAreaPlugin);
                pluginCollection.register(multiRowTickLabelLayoutPlugin);

                // The engine draws on the given canvas within bounds; size uses the same
                // divide-by-15 conversion as GetInteractiveAreas. Data is null because the rows
                // are already embedded in dvOption.data.
                var dv = new GrapeCity.DataVisualization.Chart.FlexDV(
                    dvOption,
                    new GrapeCity.DataVisualization.Chart.Size(bounds.Width / 15, bounds.Height / 15),
                    new ChartRenderEngine(canvas, metricsProvider, bounds), //Canvas (rendering engine) comes here
                    pluginCollection, //plugins
                    null); //data

                // Layout runs before Render, and dv.Model is read afterwards both for interactive
                // areas and for the returned ChartModel.
                dv.Layout();

                dv.Render();

                // Interactive areas are emitted only when the chart implements IReportItedalteVik
                // and the canvas implements IInteractiveAreaRenderer; otherwise the chart is drawn
                // without them.
                if (chart is IReportItedalteVik canGetMembers)
                {
                    if (canvas is IInteractiveAreaRenderer interactiveAreaRenderer)
                    {
                        foreach (var interactiveArea in InteractiveAreaBuilder2.Fill(chart, dv.Model, bounds,
                                     ((GroupScope)canGetMembers.DataScope).GetMembers().ToList().AsReadOnly(), true))
                        {
                            interactiveArea.PageNumber = area?.Page?.PageNumber ?? 0;
                            interactiveAreaRenderer.RenderInteractiveArea(interactiveArea);
                        }
                    }
                }

                // The returned ChartModel wraps the laid-out model so callers can use it for
                // layouting.
                return new ChartModel(dv.Model);
            }
            finally
            {
                canvas.SmoothingMode = oldSmoothingMode;
            }
        }

        #region DV option factory methods

        /// <summary>
        /// Builds a new option tree per call, shared in shape by WriteData, GetInteractiveAreas and
        /// Render. Config comes first, then one plot option per report plot, then a single data
        /// option, and finally the adjustment chain that mutates the tree in place.
        /// </summary>
        private static _DvOption CreateDvOption(IChart a)
        {
            // Bar sizes that are NaN become null. Header and footer heights become percentage
            // value options, or null when unset. Alignment enums are converted by name through
            // ToString and ParseEnum, so the names must match between the report and DV enums.
            var config = new _ConfigOption
            {
                palette = PaletteOptionBuilder.GetPallete(a),
                bar = new _BarOption
                {
                    bottomWidth = a.Bar.BottomWidth.HasValue && double.IsNaN(a.Bar.BottomWidth.Value) ? null : a.Bar?.BottomWidth,
                    neckHeight = a.Bar.NeckHeight.HasValue && double.IsNaN(a.Bar.NeckHeight.Value) ? null : a.Bar?.NeckHeight,
                    topWidth = a.Bar.TopWidth.HasValue && double.IsNaN(a.Bar.TopWidth.Value) ? null : a.Bar?.TopWidth,
                    width = a.Bar.Width.HasValue && double.IsNaN(a.Bar.Width.Value) ? null : a.Bar?.Width,
                    overlap = a.Bar.Overlap.HasValue && double.IsNaN(a.Bar.Overlap.Value) ? null : a.Bar?.Overlap,
                },
                header = new _HeaderOption
                {
                    hAlign = OptionValueConverter.ParseEnum<GrapeCity.DataVisualization.Options.HAlign>(a.Header.HAlign.ToString()),
                    vAlign = OptionValueConverter.ParseEnum<GrapeCity.DataVisualization.Options.VAlign>(a.Header.VAlign.ToString()),
                    textStyle = StyleOptionFactory.GetTextStyle(a.Header.TextStyle),
                    height = a.Header.Height.HasValue ? OptionValueConverter.CreateValueOption(a.Header.Height.Value, ValueOptionType.Percentage) : null,
                    title = a.Header.Title,
                    style = StyleOptionFactory.GetElementStyle(a.Header.Style),
                    padding = StyleOptionFactory.GetPaddings(a.Header.Style),
                    borderStyle = StyleOptionFactory.GetLineStyle(a.Header.Style)
                },
                footer = new _FooterOption
                {
                    hAlign = OptionValueConverter.ParseEnum<GrapeCity.DataVisualization.Options.HAlign>(a.Footer.HAlign.ToString()),
                    vAlign = OptionValueConverter.ParseEnum<GrapeCity.DataVisualization.Options.VAlign>(a.Footer.VAlign.ToString()),
                    textStyle = StyleOptionFactory.GetTextStyle(a.Footer.TextStyle),
                    height = a.Footer.Height.HasValue ? OptionValueConverter.CreateValueOption(a.Footer.Height.Value, ValueOptionType.Percentage) : null,
                    title = a.Footer.Title,
                    style = StyleOptionFactory.GetElementStyle(a.Footer.Style),
                    padding = StyleOptionFactory.GetPaddings(a.Footer.Style),
                    borderStyle = StyleOptionFactory.GetLineStyle(a.Footer.Style)
                },
                plotAreas = PlotAreaOptionBuilder.GetPlotAreaOptions(a),
            };

            // Plots keep the report order. Each name is trimmed, and that trimmed name is what the
            // axis and unpivot steps match on.
            var plots = new List<IPlotOption>();
            foreach (var b in a.Plots)
            {
                // The type string is the report ChartType name, which the axis step later parses
                // back with Enum.Parse. Label and tooltip encodings each come from GetTextEncoding
                // with their own target.
                var c = new _PlotOption
                {
                    type = b.Type.ToString(),
                    name = b.Name.Trim(),
                    encodings = new _PlotEncodingsOption
                    {
                        values = GetValuesEncoding(b, b.Encodings.Values, a),
                        category = GetCategoryEncoding(b.Encodings.Category),
                        text = GetTextEncoding(b, TextEncodingTarget.Label, a),
                        tooltip = GetTextEncoding(b, TextEncodingTarget.ToolTip, a),
                    },
                    config = PlotConfigBuilder.GetPlotConfigOptions(b),
                };

                // Size, shape and color use only the first item of their field, and each encoding
                // is set only when that item's escaped name is non-empty.
                var size = b.Encodings.Size;
                var sizeField = size?.Field?.Items?.FirstOrDefault()?.Value.GetInternalName();
                if (!string.IsNullOrEmpty(sizeField))
                {
                    c.encodings.size = new _SizeEncodingOption
                    {
                        field = sizeField,
                        aggregate = GetAggregateValue(size.Aggregate)
                    };
                }

                var shape = b.Encodings.Shape;
                var shapeField = shape?.Field?.Items?.FirstOrDefault()?.Value.GetInternalName();
                if (!string.IsNullOrEmpty(shapeField))
                {
                    c.encodings.shape = new _ShapeEncodingOption
                    {
                        field = shapeField,
                        aggregate = GetAggregateValue(shape.Aggregate)
                    };
                }

                var color = b.Encodings.Color;
                var colorField = color?.Field?.Items?.FirstOrDefault()?.Value.GetInternalName();
                if (!string.IsNullOrEmpty(colorField))
                {
                    // Color defaults to the List aggregate when none is given, whereas size and
                    // shape fall back to Sum inside GetAggregateValue.
                    c.encodings.color = new _ColorEncodingOption
                    {
                        field = colorField,
                        aggregate = GetAggregateValue(color.Aggregate, Aggregate.List)
                    };
                }

                // Only the first details entry is used; any further detail encodings on the report
                // plot are ignored here.
                var details = b.Encodings.Details.FirstOrDefault();
                var detailsField = details?.Field?.Items?.FirstOrDefault()?.Value.GetInternalName();
                if (!string.IsNullOrEmpty(detailsField))
                {
                    c.encodings.details = new List<IDetailEncodingOption>
                    {
                        new _DetailEncodingOption
                        {
                            excludeNulls = details.ExcludeNulls,
                            field = detailsField,
                            group = GetGroupValue(details.Group),
                            sort = GetSorting(details)
                        }
                    };
                }

                // This relies on the plot config holding at least one text entry. An empty label
                // template is built from the text encodings as one "{field.value}" per field
                // joined by ';'. Fields A and B give "{A.value};{B.value}" after the trailing ';'
                // is trimmed.
                if (string.IsNullOrEmpty(c.config.text.First().template))
                {
                    var template = string.Empty;
                    foreach (var encoding in c.encodings.text)
                    {
                        template += $"{{{encoding.field}.value}};";
                    }
                    c.config.text.First().template = template.Trim(';');
                }

                // When there is no tooltip, or the first has an empty template, the whole tooltip
                // list is replaced by one entry built the same way from the tooltip encodings; any
                // other tooltip entries are dropped.
                if (c.config.tooltip.Count == 0 || (c.config.tooltip.Count > 0 && string.IsNullOrEmpty(c.config.tooltip.FirstOrDefault().template)))
                {
                    var template = string.Empty;
                    foreach (var encoding in c.encodings.tooltip)
                    {
                        template += $"{{{encoding.field}.value}};";
                    }
                    _PlotConfigTooltipOption plotConfigTooltipOption = new _PlotConfigTooltipOption();
                    plotConfigTooltipOption.template = template.Trim(';');
                    c.config.tooltip = new List<IPlotConfigTooltipOption> { plotConfigTooltipOption };
                }

                plots.Add(c);
            }

            // One data option holds a new list of the chart rows, and every data option declares
            // the "u" format (universal sortable, e.g. "2000-01-31 13:45:00Z") for dates.
            var data = new List<IDataOption>
            {
                new _DataOption
                {
                    values = new List<object>(a.ChartData)
                }
            };
            data.ForEach(d => d.dateFormats = new List<string> { "u" });

            var dvOption = new _DvOption
            {
                config = config,
                plots = plots,
                data = data
            };
            // The steps run in this order on the same tree. The axis step drops unknown plot names
            // and picks the Y scale policy before the default-axis step adds unassigned plots, so
            // plots added there do not affect that policy choice. Unpivot runs last, after the
            // legend steps.
            ApplyCompatibilityFixes(a, dvOption);
            return dvOption;
        }

        private static void ApplyCompatibilityFixes(IChart a, _DvOption b)
        {
            AddStubValueEncodingForgaugeChart(a, b);
            AvoidDefaultGradientFillLegends(b);
            MultiplePlotLegendFix(b);
            ShowValuesNameFix(a, b);
            AxisScalePolicyFix(b);
            PlotsDefaultAxisFix(b);
            ApplyUnpivotTransform(a, b);
        }

        /// <summary>
        /// This reads a.Plots[0], so the chart needs at least one plot. A gauge with no value
        /// encodings gets a stub field named chart name + "Plot0StubValue1", e.g.
        /// "Gauge1Plot0StubValue1". The value 0 is added to every row that lacks it.
        /// </summary>
        private static void AddStubValueEncodingForgaugeChart(IChart a, _DvOption b)
        {
            if (a.Plots[0].PlotChartType == PlotChartType.Gauge) //We have just one plot for gauge
            {
                if (b.plots[0].encodings.values.Count == 0)
                {
                    b.plots[0].encodings.values.Add(new _FieldsValueEncodingOption
                    {
                        field = a.Name + "Plot0StubValue1"
                    });
                    b.data.ForEach(c =>
                    {
                        c.values.ForEach(d =>
                        {
                            // Each row must be a Dictionary<string, object>; the key check keeps
                            // repeated calls on shared rows from throwing on Add.
                            var dict = d as System.Collections.Generic.Dictionary<string, object>;
                            if (!dict.ContainsKey(a.Name + "Plot0StubValue1"))
                            {
                                dict.Add(a.Name + "Plot0StubValue1", 0);
                            }
                        });
                    });
                }
            }
        }

        /// <summary>
        /// Works only on the first plot area's legends. With an existing Color legend and more than
        /// one plot, it adds one copy per extra plot, with gradient off and template "{value:g}".
        /// The original keeps its own gradient setting. Three plots give two copies.
        /// </summary>
        private static void AvoidDefaultGradientFillLegends(_DvOption a)
        {
            var cObj = a.config;
            var plObj = a.plots;
            var lSObj = cObj.plotAreas[0].legends.Where(b => b.type == LegendType.Color).FirstOrDefault();
            var newLobj = plObj
                .Where(p => p.type != ChartType.HighLowOpenClose.ToString() || p.type != ChartType.Candlestick.ToString());
            if (lSObj != null && newLobj.Count() > 1)
            {
                for (var i = 0; i < newLobj.Count() - 1; i++)
                {
                    cObj.plotAreas[0].legends.Add(new _LegendOption
                    {
                        gradient = new _LegendGradientOption
                        {
                            enabled = false
                        },
                        position = lSObj.position,
                        orientation = lSObj.orientation,
                        textStyle = lSObj.textStyle,
                        titleStyle = lSObj.titleStyle,
                        style = lSObj.style,
                        padding = lSObj.padding,
                        title = lSObj.title,
                        type = lSObj.type,
                        borderStyle = lSObj.borderStyle,
                        maxHeight = lSObj.maxHeight,
                        maxWidth = lSObj.maxWidth,
                        template = "{value:g}"
                    });
                }
            }
            else if (lSObj == null && newLobj.Count() >= 1)
            {
                // Without any Color legend, one plain Color legend per plot is added with gradient
                // off; two plots give two new legends.
                for (var i = 0; i < newLobj.Count(); i++)
                {
                    cObj.plotAreas[0].legends.Add(new _LegendOption
                    {
                        gradient = new _LegendGradientOption
                        {
                            enabled = false
                        },
                        template = "{value:g}",
                        type = LegendType.Color,
                    });
                }
            }
        }

        /// <summary>
        /// The same legend-per-plot scheme is applied for Size and then Shape legends in the first
        /// plot area.
        /// </summary>
        private static void MultiplePlotLegendFix(_DvOption a)
        {
            MultiplePlotLegendFixForType(a, LegendType.Size);
            MultiplePlotLegendFixForType(a, LegendType.Shape);
        }

        /// <summary>
        /// Copies take their position, styles, title and limits from the first legend of the
        /// requested type; legends created from scratch get only the type, template and disabled
        /// gradient.
        /// </summary>
        private static void MultiplePlotLegendFixForType(_DvOption a, LegendType b)
        {
            LegendType legendType = b;
            var cfObj = a.config;
            var lSObj = cfObj.plotAreas[0].legends.Where(p => p.type == legendType).FirstOrDefault();
            var newLObj = a.plots
                .Where(p => p.type != ChartType.HighLowOpenClose.ToString() || p.type != ChartType.Candlestick.ToString());
            if (lSObj != null && newLObj.Count() > 1)
            {
                for (var i = 0; i < newLObj.Count() - 1; i++)
                {
                    cfObj.plotAreas[0].legends.Add(new _LegendOption
                    {
                        gradient = new _LegendGradientOption
                        {
                            enabled = false
                        },
                        position = lSObj.position,
                        orientation = lSObj.orientation,
                        textStyle = lSObj.textStyle,
                        titleStyle = lSObj.titleStyle,
                        style = lSObj.style,
                        padding = lSObj.padding,
                        title = lSObj.title,
                        type = lSObj.type,
                        borderStyle = lSObj.borderStyle,
                        maxHeight = lSObj.maxHeight,
                        maxWidth = lSObj.maxWidth,
                        template = "{value:g}"
                    });
                }
            }
            else if (lSObj == null && newLObj.Count() >= 1)
            {
                for (var i = 0; i < newLObj.Count(); i++)
                {
                    cfObj.plotAreas[0].legends.Add(new _LegendOption
                    {
                        gradient = new _LegendGradientOption
                        {
                            enabled = false
                        },
                        template = "{value:g}",
                        type = legendType,
                    });
                }
            }
        }

        /// <summary>
        /// Marks each report plot whose first color field expression contains "VALUESNAME" in any
        /// case. For plot i, the i-th Color legend of the first plot area is replaced by one titled
        /// "STUBTITLE" with titlePosition None. Plot 1 using VALUESNAME replaces the second Color
        /// legend, which the legend steps above provide per plot.
        /// </summary>
        private static void ShowValuesNameFix(IChart a, _DvOption b)
        {
            var cfObj = b.config;
            var colorFieldList = new Dictionary<int, bool>();

            for (var i = 0; i < a.Plots.Count; i++)
            {
                // A plot without a color encoding yields null here and is marked false.
                var colorEncodingsPlot = a.Plots[i].Encodings.Color?.Field.Items.FirstOrDefault();
                if (colorEncodingsPlot != null && colorEncodingsPlot.Value.Expression.IndexOf("VALUESNAME", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    colorFieldList.Add(i, true);
                }
                else
                {
                    colorFieldList.Add(i, false);
                }
            }
            for (var i = 0; i < colorFieldList.Count; i++)
            {
                // Keys 0..n-1 are all added above, so TryGetValue always finds the flag and
                // overwrites this initial value.
                var value = true;
                colorFieldList.TryGetValue(i, out value);
                var len = 0;
                // len counts only Color legends, so legends of other types between them do not
                // shift which plot a Color legend belongs to.
                for (var j = 0; j < cfObj.plotAreas[0].legends.Count; j++)
                {
                    if (cfObj.plotAreas[0].legends[j].type == LegendType.Color)
                    {

                        if (len == i && value)
                        {
                            cfObj.plotAreas[0].legends[j] = new _LegendOption
                            {
                                gradient = new _LegendGradientOption
                                {
                                    enabled = false
                                },
                                title = "STUBTITLE",
                                titlePosition = Position.None,
                                type = LegendType.Color
                            };
                        }
                        len++;
                    }
                }
            }
        }

        /// <summary>
        /// Any plot name not listed on some X axis is appended to the first X axis, and likewise
        /// for Y. If the first plot area has no axis of a type, nothing is added for it. Plots P1
        /// and P2 with the X axis listing only P1 leave X listing P1 and P2.
        /// </summary>
        private static void PlotsDefaultAxisFix(_DvOption a)
        {
            var plots = a.plots;
            var cfObj = a.config;

            var plotNames = plots.Select(p => p.name);
            var axisY = cfObj.plotAreas[0].axes.Where(p => p.type == AxisType.Y);
            var axisX = cfObj.plotAreas[0].axes.Where(p => p.type == AxisType.X);
            var notPresentInAxisX = plotNames.Where(plotname => !axisX.Any(p => p.plots.Contains(plotname)));
            var notPresentInAxisY = plotNames.Where(plotname => !axisY.Any(p => p.plots.Contains(plotname)));
            //For plots that are not inside any axis, add it to first axis, make it as default behaviour
            axisX.FirstOrDefault()?.plots.AddRange(notPresentInAxisX);
            axisY.FirstOrDefault()?.plots.AddRange(notPresentInAxisY);
        }

        /// <summary>
        /// For every axis in every plot area, names of plots that do not exist are removed. Y axes
        /// with a remaining Candlestick or HighLowOpenClose plot get a "YLinearScalePolicyV1"
        /// ScalePolicy plugin. The type strings parse back because they were written from the
        /// report ChartType.
        /// </summary>
        private static void AxisScalePolicyFix(_DvOption a)
        {
            var plots = a.plots;
            var config = a.config;

            var plotNames = plots.Select(p => p.name);

            foreach (var axis in config.plotAreas.SelectMany(p => p.axes))
            {
                // plotNames is a lazy query over the current plots, re-evaluated for each axis
                // name tested.
                axis.plots = axis.plots.Where(nm => plotNames.Any(by => by == nm)).ToList();
                if (axis.type == AxisType.Y)
                {
                    var plotCharts = plots.Where(cp => axis.plots.Contains(cp.name))
                        .Select(cs => (ChartType)Enum.Parse(typeof(ChartType), cs.type));

                    axis.plugins.AddRange(plotCharts.Any(cx => cx == ChartType.Candlestick || cx == ChartType.HighLowOpenClose) ?
                        new List<IConfigPluginOption>
                        {
                            new _ConfigPluginOption
                            {
                                type = "ScalePolicy",
                                name = "YLinearScalePolicyV1"
                            }
                        } : new List<IConfigPluginOption>()
                    );
                }
            }
        }

        /// <summary>
        /// Selects report plots of the listed types that have at least two value encodings and
        /// UnpivotData set, then the DV plots with the same trimmed name whose values are all plain
        /// field encodings. The transform list is replaced on each call, so only transforms added
        /// here remain.
        /// </summary>
        private static void ApplyUnpivotTransform(IChart a, _DvOption b)
        {
            _DvOption dvOptions = b;
            var unpivotPlots = a.Plots
                .Where(cb => (cb.PlotChartType == PlotChartType.Pie ||
                              cb.PlotChartType == PlotChartType.Area ||
                              cb.PlotChartType == PlotChartType.Bar ||
                              cb.PlotChartType == PlotChartType.Column ||
                              cb.PlotChartType == PlotChartType.Funnel ||
                              cb.PlotChartType == PlotChartType.PolarBar ||
                              cb.PlotChartType == PlotChartType.PolarColumn ||
                              cb.PlotChartType == PlotChartType.RadarArea ||
                              cb.PlotChartType == PlotChartType.RangeArea ||
                              cb.PlotChartType == PlotChartType.RangeBar ||
                              cb.PlotChartType == PlotChartType.RangeColumn ||
                              cb.PlotChartType == PlotChartType.Pyramid) && cb.Encodings.Values.Count >= 2 ?
                                  cb.Config.UnpivotData :
                                  false
                ).ToList();

            var dvPlots = dvOptions.plots.Where(cc =>
            {
                var dvPlot = cc;

                return unpivotPlots.Any(by => by.Name.Trim() == dvPlot.name) && dvPlot.encodings.values.All(v => v is _FieldsValueEncodingOption);
            }).ToList();

            dvOptions.transform = new List<ITransformOption>();

            dvPlots.ForEach(cd =>
            {
                // Only plots whose value encodings are all plain fields encodings are unpivoted,
                // so the cast holds; range and stock encodings are left as they are.
                var unpivotFields = cd.encodings.values.Select(ci => ((_FieldsValueEncodingOption)ci).field).ToList();
                // The unpivoted value field is the concatenation of the source field names. For
                // plot "Plot1" with values "Sales" and "Cost" this gives value "SalesCost",
                // category "categoryPlot1" and output dataset "unpivotDataPlot1".
                var valueAs = unpivotFields.Aggregate((cp, dc) => cp + dc);
                var name = "unpivotData" + cd.name;
                var categoryFieldAs = "category" + cd.name;

                // The plot now reads the transform's output dataset instead of the main data.
                cd.data = name;
                _UnpivotTransformOption item = new _UnpivotTransformOption
                {
                    type = TransformType.Unpivot,
                    category = new _UnpivotCategoryOption
                    {
                        fieldAs = categoryFieldAs,
                        from = unpivotFields
                    },
                    valueFieldAs = valueAs,
                    outputAs = name
                };

                // The original value encodings are replaced by the single unpivoted value. Details
                // become a stacked group on the category field and color is keyed on it, so each
                // former value field shows as its own colored stack segment.
                cd.encodings.values = new List<IValueEncodingOption>() { new _FieldsValueEncodingOption { field = valueAs } };

                cd.encodings.details = new List<IDetailEncodingOption> { new _DetailEncodingOption { field = categoryFieldAs, group = Group.Stack } };

                cd.encodings.color = new _ColorEncodingOption
                {
                    field = categoryFieldAs
                };

                // The unpivoted value is appended to the label encodings, so the template built
                // earlier from the original fields is left unchanged.
                cd.encodings.text.Add(new _ContentEncodingOption { field = valueAs });
                dvOptions.transform.Add(item);
            });
        }

        #endregion

        #region Traits from PageReportModel.DV.ValueAggregateEncoding

        #region GetContentEncoding

        /// <summary>
        /// Gets the internal field name of the expression with the separator characters escaped.
        /// </summary>
        /// <param name="exp">The expression</param>
        /// <returns>The escaped display name of the expression.</returns>
        public static string GetInternalName(this ExpressionInfo exp)
        {
            // A backslash is put before each ',', '>' and ':' because ',' joins simple-field items
            // and '>' joins category levels elsewhere in this class. For example "Sales, Q1"
            // becomes "Sales\, Q1".
            return Regex.Replace(exp.GetDisplayName(), @"[,>:]", (a) => @"\" + a.Value);
        }

        /// <summary>
        /// Gets the internal field name with the separator characters escaped.
        /// </summary>
        /// <param name="name">The name</param>
        /// <returns>The escaped name.</returns>
        public static string GetInternalName(this string name)
        {
            // Same escaping as the ExpressionInfo overload, applied to an already computed name
            // such as an evaluated caption.
            return Regex.Replace(name, @"[,>:]", (a) => @"\" + a.Value);
        }

        /// <summary>
        /// Returns false only when the template is empty and no rule targets this template
        /// property, so a rule that sets the template still makes the fields required.
        /// </summary>
        private static bool TemplateFieldsRequired(string a, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IItemCollection<IRule> b, TargetProperty c)
        {
            TargetProperty templateType = c;
            var exist = b.Any(cc => cc.Properties.Any(by => by.TargetProperty == templateType));
            if (string.IsNullOrEmpty(a) && !exist)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Starts with one content entry per value encoding: the close field for stock, the upper
        /// field for range, otherwise the plain field, each with its aggregate. Each template token
        /// that is not predefined then adds the first content option whose field matches
        /// case-insensitively. With template "{valueField} {Region}", only Region can be added.
        /// </summary>
        private static List<IContentEncodingOption> TemplateFields(string a, List<IContentEncodingOption> b, List<IValueEncodingOption> c)
        {
            var predefinedEncodingOption = new List<IContentEncodingOption>();
            if (c != null)
            {
                foreach (var valueEncoding in c)
                {
                    if (valueEncoding is IStockFieldValueEncodingOption stockField)
                    {
                        predefinedEncodingOption.Add(new _ContentEncodingOption { field = stockField.field.close.ToString(), aggregate = stockField.aggregate });
                    }
                    else if (valueEncoding is IRangeFieldValueEncodingOption rangeField)
                    {
                        predefinedEncodingOption.Add(new _ContentEncodingOption { field = rangeField.field.upper.ToString(), aggregate = rangeField.aggregate });
                    }
                    else
                    {
                        predefinedEncodingOption.Add(new _ContentEncodingOption { field = ((IFieldsValueEncodingOption)valueEncoding).field.ToString(), aggregate = ((IFieldsValueEncodingOption)valueEncoding).aggregate });
                    }
                }
            }
            var contentList = b;
            // Tokens come from ObtainTokens in template order, and predefined names are skipped
            // case-insensitively.
            foreach (var name in a.ObtainTokens().Where(cg => !PredefinedNames.Contains(cg, StringComparer.InvariantCultureIgnoreCase)))
            {
                var option = contentList.FirstOrDefault(cp => string.Compare(name, cp.field, StringComparison.InvariantCultureIgnoreCase) == 0);
                if (option != null)
                {
                    predefinedEncodingOption.Add(new _ContentEncodingOption { field = option.field, aggregate = option.aggregate });
                }
            }
            return predefinedEncodingOption;
        }

        /// <summary>
        /// Gets list of <see cref="ExpressionInfo"/> from specified chart template. Collection includes all tokens except predefined.
        /// </summary>
        /// <param name="template">The template.</param>
        /// <returns>The list of <see cref="ExpressionInfo"/></returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static ExpressionInfo[] TemplateExpressions(string template, PlotEncodings encodings)
        {
            if (string.IsNullOrEmpty(template))
            {
                return new ExpressionInfo[0];
            }
            var tokens = template
                .ObtainTokens()
                .Where(a => !PredefinedNames.Contains(a, StringComparer.InvariantCultureIgnoreCase));

            var contentList = GetContentEncoding(encodings);
            var result = new List<ExpressionInfo>();
            foreach (var name in tokens)
            {
                var option = contentList.FirstOrDefault(a => string.Compare(name, a.field, StringComparison.InvariantCultureIgnoreCase) == 0);
                if (option != null)
                {
                    result.Add(ExpressionInfo.FromString("= Fields!" + option.field + ".Value"));
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Collects candidate content fields from values (simple fields only; others give an empty
        /// name), details, category, color, shape and size. Only value entries carry aggregates
        /// from the report, and only values get the chart for caption evaluation.
        /// </summary>
        private static List<IContentEncodingOption> GetContentEncoding(PlotEncodings a, IChart b = null)
        {
            var chart = b;
            List<IContentEncodingOption> encodingOptionList = new List<IContentEncodingOption>();
            if (a.Values != null)
            {
                encodingOptionList.AddRange(a.Values.Select(by => new _ContentEncodingOption
                {
                    field = (by.Field as SimpleField) is SimpleField simpleField ? GetSimpleFieldEncoding(simpleField, chart) : string.Empty,
                    aggregate = GetAggregateValue(by.Aggregate)
                }));
            }

            if (a.Details != null)
            {
                encodingOptionList.AddRange(a.Details.Select(cg => new _ContentEncodingOption { field = cg.Field is SimpleField by ? GetSimpleFieldEncoding(by) : string.Empty }));
            }

            if (a.Category != null)
            {
                // The category field goes through the simple-field path, so multiple category
                // items are joined with ',' here rather than '>' as in GetCategoryEncoding.
                encodingOptionList.Add(new _ContentEncodingOption { field = GetSimpleFieldEncoding(a.Category?.Field) });
            }

            var colorOption = GetContentEncoding(a.Color);
            if (colorOption != null)
            {
                encodingOptionList.Add(colorOption);
            }

            var shapeOption = GetContentEncoding(a.Shape);
            if (shapeOption != null)
            {
                encodingOptionList.Add(shapeOption);
            }

            var sizeOption = GetContentEncoding(a.Size);
            if (sizeOption != null)
            {
                encodingOptionList.Add(sizeOption);
            }

            return encodingOptionList;
        }

        /// <summary>
        /// Returns null when the field name is blank, so callers skip optional color, shape and
        /// size encodings; the aggregate falls back to Sum.
        /// </summary>
        private static _ContentEncodingOption GetContentEncoding(ValueAggregateEncoding.AggregateEncoding a)
        {
            var field = GetSimpleFieldEncoding(a?.Field);
            if (string.IsNullOrWhiteSpace(field))
            {
                return null;
            }
            return new _ContentEncodingOption
            {
                field = field,
                aggregate = GetAggregateValue(a?.Aggregate)
            };
        }

        /// <summary>
        /// Lazily yields group 1 of each token match in order, e.g. "{A.value} and {B}" yields "A"
        /// then "B".
        /// </summary>
        private static IEnumerable<string> ObtainTokens(this string a)
        {
            var originalString = a;
            var matches = RegExp.Matches(originalString);
            foreach (Match match in matches)
            {
                yield return match.Groups[1].Value;
            }
        }

        #endregion

        #region GetValueEncoding

        /// <summary>
        /// excludeNulls is true only for Area and Line plots whose ShowNulls maps to the DV default
        /// or Connected, and false otherwise. Complex fields with lower/upper become range
        /// encodings unless the plot is Candlestick/HighLowOpenClose. Those plots, or fields with
        /// close/open, become stock encodings, and simple fields become plain field encodings.
        /// Complex fields matching neither are dropped.
        /// </summary>
        private static List<IValueEncodingOption> GetValuesEncoding(IPlot a, Collection<ValueAggregateEncoding> b, IChart c = null)
        {
            var chart = c;
            var valueEncodingOptionList = new List<IValueEncodingOption>();
            var excludeNulls = a.Type == ChartType.Area || a.Type == ChartType.Line ?
                                        (OptionValueConverter.ParseEnum<GrapeCity.DataVisualization.Options.ShowNulls>(a.Config.ShowNulls.ToString()) == default(GrapeCity.DataVisualization.Options.ShowNulls) ||
                                        OptionValueConverter.ParseEnum<GrapeCity.DataVisualization.Options.ShowNulls>(a.Config.ShowNulls.ToString()) == GrapeCity.DataVisualization.Options.ShowNulls.Connected) :
                                        false;
            foreach (var valueEncoding in b)
            {
                var isCandlestick = a.Type == ChartType.Candlestick || a.Type == ChartType.HighLowOpenClose;

                if (valueEncoding.Field.Type == EncodingField.FieldType.Complex && !isCandlestick && IsRangeChart((ComplexField)valueEncoding.Field))
                {
                    if (valueEncoding.Field is ComplexField rangeEncoding)
                    {
                        valueEncodingOptionList.Add(new _RangeFieldValueEncodingOption
                        {
                            field = GetRangeFieldEncoding(rangeEncoding, chart as ChartComponent),
                            aggregate = GetAggregateValue(valueEncoding.Aggregate),
                            excludeNulls = excludeNulls
                        });
                    }
                }
                else
                {
                    if (valueEncoding.Field.Type == EncodingField.FieldType.Complex && (isCandlestick || IsStockChart((ComplexField)valueEncoding.Field)))
                    {
                        if (valueEncoding.Field is ComplexField stockEncoding)
                        {
                            valueEncodingOptionList.Add(new _StockFieldValueEncodingOption
                            {
                                field = GetStockFieldEncoding(stockEncoding),
                                aggregate = GetAggregateValue(valueEncoding.Aggregate),
                                excludeNulls = excludeNulls
                            });
                        }
                    }
                    else
                    {
                        if (valueEncoding.Field is SimpleField simpleField)
                        {
                            valueEncodingOptionList.Add(new _FieldsValueEncodingOption
                            {
                                field = GetSimpleFieldEncoding(simpleField, chart),
                                aggregate = GetAggregateValue(valueEncoding.Aggregate),
                                excludeNulls = excludeNulls
                            });
                        }
                    }
                }
            }

            return valueEncodingOptionList;
        }

        private static bool IsStockChart(ComplexField a)
        {
            return a.Items.ContainsKey("close") || a.Items.ContainsKey("open");
        }

        private static bool IsRangeChart(ComplexField a)
        {
            return a.Items.ContainsKey("lower") || a.Items.ContainsKey("upper");
        }

        /// <summary>
        /// Both "lower" and "upper" items are expected, since each item's Caption is read even
        /// though IsRangeChart needs only one of the keys.
        /// </summary>
        private static GrapeCity.DataVisualization.Options.IRangeFieldOption GetRangeFieldEncoding(ComplexField a, ChartComponent b)
        {
            a.Items.TryGetValue("lower", out var lowerItem);
            a.Items.TryGetValue("upper", out var upperItem);
            return new _RangeFieldOption
            {
                lower = EvaluateCaption(lowerItem.Caption, lowerItem.Value, b),
                upper = EvaluateCaption(upperItem.Caption, upperItem.Value, b)
            };
        }

        /// <summary>
        /// Without a chart, the caption is used as written, or the expression's display name when
        /// the caption is empty. With a chart, the caption is evaluated first and the expression
        /// name is the fallback when that result is null or empty. Either way the result is
        /// escaped.
        /// </summary>
        private static string EvaluateCaption(string caption, ExpressionInfo expression, ChartComponent chart)
        {
            if (chart == null)
            {
                return !string.IsNullOrEmpty(caption) ? caption.GetInternalName() : expression.GetInternalName();
            }
            var name = chart.EvaluateCaption(caption)?.ToString();
            return !string.IsNullOrEmpty(name) ? name.GetInternalName() : expression.GetInternalName();
        }

        /// <summary>
        /// Low and high must be present because they are dereferenced directly; open and close
        /// become null when missing, as for a high-low chart without an open value.
        /// </summary>
        private static GrapeCity.DataVisualization.Options.IStockFieldOption GetStockFieldEncoding(ComplexField a)
        {
            a.Items.TryGetValue("low", out var lowItem);
            a.Items.TryGetValue("high", out var highItem);
            a.Items.TryGetValue("open", out var openItem);
            a.Items.TryGetValue("close", out var closeItem);
            return new _StockFieldOption
            {
                low = lowItem.Value.GetInternalName(),
                high = highItem.Value.GetInternalName(),
                open = openItem != null ? openItem.Value.GetInternalName() : null,
                close = closeItem != null ? closeItem.Value.GetInternalName() : null,
            };
        }

        /// <summary>
        /// Each item uses its escaped expression name when it has no caption. Otherwise it uses the
        /// evaluated caption when the chart is a ChartComponent and evaluation gives text, or the
        /// raw caption. Items are joined with ',': "Sales" and caption "Cost, net" give
        /// "Sales,Cost\, net". A null field gives an empty string.
        /// </summary>
        private static string GetSimpleFieldEncoding(SimpleField a, IChart b = null)
        {
            var chart = b;
            var items = a?.Items.Select(
                by =>
                {
                    if (string.IsNullOrEmpty(by.Caption))
                    {
                        return by.Value.GetInternalName();
                    }
                    if (chart is ChartComponent canEvaluate)
                    {
                        var name = canEvaluate.EvaluateCaption(by.Caption)?.ToString();
                        if (!string.IsNullOrEmpty(name))
                        {
                            return name.GetInternalName();
                        }
                        return by.Caption.GetInternalName();
                    }
                    return by.Caption.GetInternalName();
                });
            return a != null ? string.Join(",", items) : string.Empty;
        }

        #endregion

        #region CategoryEncoding, TextEncoding, SortEncoding

        /// <summary>
        /// A null category gives an empty option. Items are joined with '&gt;' as a hierarchy, e.g.
        /// "Year&gt;Month", and sorting comes from the same encoding.
        /// </summary>
        private static _CategoryEncodingOption GetCategoryEncoding(ValueAggregateEncoding.CategoryEncoding a)
        {
            if (a == null)
            {
                return new _CategoryEncodingOption();
            }
            var field = string.Join(">", a.Field.Items.Select(by => by.Value.GetInternalName()));
            return new _CategoryEncodingOption
            {
                field = field,
                sort = GetSorting(a)
            };
        }

        /// <summary>
        /// Recomputes the value encodings and decides whether label or tooltip templates need
        /// fields. Content fields are gathered once if either does, and the fields for the
        /// requested target are picked from them. Explicit text encodings for that target are then
        /// merged in: an existing field gets the new aggregate, and a new one is appended.
        /// </summary>
        private static List<IContentEncodingOption> GetTextEncoding(IPlot a, TextEncodingTarget b, IChart c)
        {
            var target = b;
            var valuesEncoding = GetValuesEncoding(a, a.Encodings.Values, c);
            var customFields  = new List<IContentEncodingOption>();
            var customLabelRequired = TemplateFieldsRequired(a.Config.Text.Template, a.Config.Rules, TargetProperty.LabelTemplate);
            var customTooltipRequired = TemplateFieldsRequired(a.Config.Tooltip.Template, a.Config.Rules, TargetProperty.TooltipTemplate);
            if (customLabelRequired || customTooltipRequired)
            {
                customFields = GetContentEncoding(a.Encodings, c);
            }
            var templateFields = new List<IContentEncodingOption>();
            if (target == TextEncodingTarget.Label)
            {
                templateFields = customLabelRequired ? TemplateFields(a.Config.Text.Template, customFields, valuesEncoding) : new List<IContentEncodingOption>();
            }
            else
            {
                templateFields = customTooltipRequired ? TemplateFields(a.Config.Tooltip.Template, customFields, valuesEncoding) : new List<IContentEncodingOption>();
            }
            var list = a.Encodings.Texts;
            if (list.Count > 0)
            {
                foreach (var item in list.Where(by => by.Target == target))
                {
                    foreach (var fieldItem in item.GetFieldItems())
                    {
                        // The raw Caption is used as the field and compared to earlier entries
                        // with exact, case-sensitive equality, unlike the case-insensitive
                        // template matching.
                        var encodingOption = new _ContentEncodingOption() { field = fieldItem.Caption };
                        Aggregate encodingAggregate;
                        // An aggregate name with no DV counterpart leaves the aggregate null on a
                        // new entry, and also clears it on matching entries below.
                        if (Enum.TryParse(item.Aggregate.ToString(), out encodingAggregate))
                        {
                            encodingOption.aggregate = encodingAggregate;
                        }

                        var prevContent = templateFields.Where(cp => cp.field == encodingOption.field).ToList();
                        if (prevContent.Count > 0)
                        {
                            prevContent.ForEach(dc => dc.aggregate = encodingOption.aggregate);
                        }
                        else
                        {
                            templateFields.Add(encodingOption);
                        }
                    }
                }
            }
            return templateFields;
        }

        /// <summary>
        /// Without a sorting field, an order is set only when Sort is not None, and otherwise an
        /// empty sort option is returned. With a field, the escaped field name and order are set.
        /// The aggregate is set only when its name parses as a DV Aggregate.
        /// </summary>
        private static ISortEncodingOption GetSorting(ValueAggregateEncoding.SortingEncoding a)
        {
            if (a.SortingField.IsNullOrEmpty())
            {
                if (a.Sort != SortType.None)
                {
                    return new _SortEncodingOption() { order = OptionValueConverter.ParseEnum<OrderType>(a.Sort.ToString()) };
                }
            }
            else
            {
                var opt = new _SortEncodingOption()
                {
                    field = a.SortingField.GetInternalName(),
                    order = OptionValueConverter.ParseEnum<OrderType>(a.Sort.ToString())
                };
                Aggregate resultAggregate;
                if (Enum.TryParse(a.SortingAggregate.ToString(), out resultAggregate))
                {
                    opt.aggregate = resultAggregate;
                }
                return opt;
            }
            return new _SortEncodingOption();
        }

        #endregion

        /// <summary>
        /// Defaults to Cluster; a given group type is matched by name case-insensitively, and a
        /// null or unmatched name keeps Cluster.
        /// </summary>
        private static Group GetGroupValue(ValueAggregateEncoding.DetailEncoding.GroupType? a)
        {
            var groupEnum = Group.Cluster;
            if (a.HasValue)
            {
                Group g;
                if (Enum.TryParse(a.ToString(), true, out g))
                {
                    groupEnum = g;
                }
            }
            return groupEnum;
        }

        /// <summary>
        /// The result is never null. It starts from b, or Sum when b is null, and is replaced by
        /// the parsed AggregateType name when one is given and matches case-insensitively. A null
        /// type with b = List gives List, and a null type with no b gives Sum.
        /// </summary>
        private static Aggregate? GetAggregateValue(AggregateType? a, Aggregate? b = null)
        {
            var myaggregate = (Aggregate?)b.GetValueOrDefault(Aggregate.Sum);
            if (a.HasValue)
            {
                Aggregate resultAggregate;
                if (Enum.TryParse(a.ToString(), true, out resultAggregate))
                {
                    myaggregate = resultAggregate;
                }
            }
            return myaggregate;
        }

        #endregion
    }
}
