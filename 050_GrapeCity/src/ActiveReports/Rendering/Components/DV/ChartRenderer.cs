/*
 * Converts a report chart definition into the option tree used by the data-visualization engine,
 * then renders it onto a drawing canvas, computes its clickable areas, or serializes it as JSON.
 * CreateDvOption is the shared core: it maps the header, footer, bar settings, plots and their
 * encodings into _DvOption objects and attaches the chart rows as one data set. It then runs
 * ApplyCompatibilityFixes, whose steps change that tree in place in a fixed order. Render and
 * GetInteractiveAreas each build a FlexDV from the result with the same size scaling. Field names
 * pass through GetInternalName, which escapes commas, '>' and ':' before names are joined into
 * encoding strings or matched against label and tooltip templates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GrapeCity.DataVisualization.Options.Codec;
using GrapeCity.DataVisualization.Options;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Interactivity;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Formula.Resources;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Chart;

namespace GrapeCity.ActiveReports.Rendering.Components.DV
{
    /// <summary>
    /// Holds no state apart from the DebugDvChart hook; WriteData, GetInteractiveAreas and Render
    /// each rebuild the options from the chart, so they can be called in any order.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ChartRenderer
    {
        /// <summary>
        /// Template tokens with these names, compared case-insensitively, are never mapped to field
        /// encodings by TemplateFields or TemplateExpressions.
        /// </summary>
        private static readonly string[] PredefinedNames = { "xField", "valueField", "categoryField", "detailFields", "colorField", "sizeField", "shapeField" };
        /// <summary>
        /// Matches a brace token such as "{Unit Price[0].value:n2}". Group 1 captures the field
        /// name, including words separated by whitespace ("Unit Price" here). The optional index,
        /// property path and ':' format are matched but are not part of group 1.
        /// </summary>
        private static readonly Regex RegExp = new Regex(@"\{\s*((\w+\s+)*\w+)(\[(\d+)\])?(\.\w*)*\s*(\:\s*.+?)*\s*\}", RegexOptions.Compiled);
        /// <summary>
        /// Optional callback that receives the options JSON and the chart name; Render invokes it
        /// only when a layout area is supplied.
        /// </summary>
        public static Action<string, string> DebugDvChart;

        /// <summary>
        /// Writes one JSON object to the stream. It holds "Language" and the serialized "Options",
        /// plus an "Actions" map when any actions are given. A "DateTimeFormat" block is added only
        /// when the chart style names a language explicitly. Action values are appended verbatim,
        /// so each value must already be valid JSON text; keys are placed between quotes as given.
        /// </summary>
        public static void WriteData(IChart chart, Stream stream, Dictionary<string, string> actions)
        {
            var options = CreateDvOption(chart).ToJson();
            // Falls back to the current culture's name when the chart has no explicit language; in
            // that case the DateTimeFormat block below is skipped.
            var language = string.IsNullOrEmpty(chart?.Style?.Language) ? CultureInfo.CurrentCulture.Name : chart.Style.Language;
            var array = new StringBuilder();

            array.Append("{");
            array.Append("\"Language\":\"" + language + "\",");
            array.Append("\"Options\":" + options);

            if (actions.Count > 0)
            {
                array.Append(",\"Actions\":{");

                var first = true;
                foreach (var item in actions)
                {
                    if (!first)
                    {
                        array.Append(",");
                    }

                    // The first flag places commas only between entries, so a single action
                    // produces {"key":value} with no trailing comma.
                    array.Append("\"" + item.Key + "\":" + item.Value);
                    first = false;
                }

                array.Append("}");
            }

            if (!string.IsNullOrEmpty(chart.Style.Language))
            {
                array.Append(",\"DateTimeFormat\":{");

                // GetCultureInfo throws CultureNotFoundException if the language string is not a
                // recognized culture name.
                var culture = CultureInfo.GetCultureInfo(language);
                var dateFormat = culture.DateTimeFormat;
                array.Append(string.Format("\"Locale\":\"{0}\",", culture));
                array.Append("\"AMDesignator\":\"" + dateFormat.AMDesignator + "\",");
                array.Append("\"PMDesignator\":\"" + dateFormat.PMDesignator + "\",");
                array.Append("\"DateSeparator\":\"" + dateFormat.DateSeparator + "\",");
                array.Append("\"TimeSeparator\":\"" + dateFormat.TimeSeparator + "\",");
                // Single quotes mark literal text in .NET date patterns and are removed here, so
                // the consumer receives the bare pattern, e.g. "h 'h' mm" becomes "h h mm". The
                // same applies to each pattern below.
                array.Append("\"ShortDatePattern\":\"" + dateFormat.ShortDatePattern.Replace("'", "") + "\",");
                array.Append("\"LongDatePattern\":\"" + dateFormat.LongDatePattern.Replace("'", "") + "\",");
                array.Append("\"MonthDayPattern\":\"" + dateFormat.MonthDayPattern.Replace("'", "") + "\",");
                array.Append("\"Rfc1123Pattern\":\"" + dateFormat.RFC1123Pattern.Replace("'", "") + "\",");
                array.Append("\"SortableDateTimePattern\":\"" + dateFormat.SortableDateTimePattern.Replace("'", "") + "\",");
                array.Append("\"ShortTimePattern\":\"" + dateFormat.ShortTimePattern.Replace("'", "") + "\",");
                array.Append("\"LongTimePattern\":\"" + dateFormat.LongTimePattern.Replace("'", "") + "\",");
                array.Append("\"UniversalSortableDateTimePattern\":\"" + dateFormat.UniversalSortableDateTimePattern.Replace("'", "") + "\",");
                array.Append("\"FullDateTimePattern\":\"" + dateFormat.FullDateTimePattern.Replace("'", "") + "\",");
                array.Append("\"YearMonthPattern\":\"" + dateFormat.YearMonthPattern.Replace("'", "") + "\",");
                array.Append(string.Format("\"FirstDayOfWeek\":\"{0}\",", dateFormat.FirstDayOfWeek));
                array.Append("\"AbbreviatedDayNames\":[" + string.Join(",", dateFormat.AbbreviatedDayNames.Select(a => "\"" + a + "\"")) + "],");
                array.Append("\"DayNames\":[" + string.Join(",", dateFormat.DayNames.Select(a => "\"" + a + "\"")) + "],");

                // .NET month-name arrays hold 13 entries, and the last is empty for 12-month
                // calendars; empty names are filtered out so the JSON arrays list only real
                // months.
                var month = string.Join(",", dateFormat.AbbreviatedMonthNames.Where(a => !string.IsNullOrEmpty(a)).Select(a => "\"" + a + "\""));
                array.Append("\"AbbreviatedMonthNames\":[" + month + "],");

                month = string.Join(",", dateFormat.AbbreviatedMonthGenitiveNames.Where(a => !string.IsNullOrEmpty(a)).Select(a => "\"" + a + "\""));
                array.Append("\"AbbreviatedMonthGenitiveNames\":[" + month + "],");

                month = string.Join(",", dateFormat.MonthNames.Where(a => !string.IsNullOrEmpty(a)).Select(a => "\"" + a + "\""));
                array.Append("\"MonthNames\":[" + month + "],");

                month = string.Join(",", dateFormat.MonthGenitiveNames.Where(a => !string.IsNullOrEmpty(a)).Select(a => "\"" + a + "\""));
                // The last member has no trailing comma because the block closes right after it.
                array.Append("\"MonthGenitiveNames\":[" + month + "]");

                array.Append("}");
            }

            array.Append("}");

            // leaveOpen is true, so disposing the writer flushes the text but leaves the caller's
            // stream open.
            using (var sw = new StreamWriter(stream, Encoding.UTF8, 1024, true))
            {
                sw.Write(array.ToString());
            }
        }

        /// <summary>
        /// Computes hyperlink areas without drawing. The options go into a FlexDV created with no
        /// metrics provider or plugins, and Hyperlink.Fill maps its model back to the report's
        /// data-scope members. Charts that are not data-scope items yield an empty list.
        /// </summary>
        public static List<InteractiveArea> GetInteractiveAreas(IChart chart, GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea area)
        {
            var list = new List<InteractiveArea>();
            var bounds = new RectangleF(area.Bounds().Left, area.Bounds().Top, area.Bounds().Width, (float)area.Bounds().Height);
            // Width and height are divided by 15, the same scaling Render applies to its bounds.
            var flexDv = new FlexDV(CreateDvOption(chart), new GrapeCity.DataVisualization.Chart.Size(bounds.Width / 15.0f, bounds.Height / 15.0f));
            var data = chart as IDataScopeReportItem;

            if (!(data is null))
            {
                foreach (var hyperlink in Hyperlink.Fill(chart, flexDv.Model, bounds, data.DataScope.GetMembers().ToList().AsReadOnly(), false))
                {
                    // Each area is stamped with its page number; a missing area or page gives 0.
                    hyperlink.PageNumber = area?.Page?.PageNumber ?? 0;
                    list.Add(hyperlink);
                }
            }

            return list;
        }

        /// <summary>
        /// Draws the chart onto the canvas and returns the resulting model. It builds the options
        /// and passes them to DebugDvChart when there is an area. It then switches the canvas to
        /// high-quality smoothing, lays out and renders through FlexDV with the report's text
        /// metrics and fonts, and emits interactive areas when the canvas supports them. The
        /// finally block restores the caller's smoothing mode even when rendering throws.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static ChartModel Render(IChart chart, ITextMetricsProvider metricsProvider, IDrawingCanvas canvas, GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea area, RectangleF bounds, ITextLayoutService textLayoutService)
        {
            // Checked before any work, so a missing text layout service fails at once rather than
            // inside the metrics plugin.
            if (textLayoutService == null)
            {
                throw new ArgumentNullException(nameof(textLayoutService), "Unable to get ITextLayoutService");
            }

            var dvOptions = CreateDvOption(chart);
            if (area != null)
            {
                DebugDvChart?.Invoke(dvOptions.ToJson(), chart.Name);
            }

            // Saved so the finally block can restore the canvas exactly as the caller left it.
            var smoothingMode = canvas.SmoothingMode;
            try
            {
                canvas.SmoothingMode = SmoothingModeEx.HighQuality;

                // These plugins supply tooltips, legend data-point behaviour, fonts evaluated in
                // the chart's evaluation context, text measurement through the report's layout
                // service, and multi-row tick labels. All of them go into one collection handed to
                // FlexDV.
                var toolTipPlugin = new TooltipPlugin();
                var legendDataPointsPlugin = new CompatibleLegendDataPointsPolicyPlugin();
                var fontProvider = new DvFontProvider(chart.EvaluationContext);
                var metricsProviderPlugin = new MetricsProviderPlugin(textLayoutService, area?.ReportItem?.Style);
                var multiRowTickLabelLayout = new MultiRowTickLabelLayoutPlugin();
                var plugins = new PluginCollection();
                plugins.register(legendDataPointsPlugin);
                plugins.register(metricsProviderPlugin);
                plugins.register(fontProvider);
                plugins.register(toolTipPlugin);
                plugins.register(multiRowTickLabelLayout);

                // BridgeMetricsProvider ties text measurement to this canvas and these bounds; the
                // FlexDV in GetInteractiveAreas is built without one.
                var flexDv = new FlexDV(dvOptions, new GrapeCity.DataVisualization.Chart.Size(bounds.Width / 15.0f, bounds.Height / 15.0f), new BridgeMetricsProvider(canvas, metricsProvider, bounds), plugins);
                // Layout must run before Render, and both must finish before Hyperlink.Fill reads
                // positions from flexDv.Model.
                flexDv.Layout();
                flexDv.Render();

                if (chart is IDataScopeReportItem data)
                {
                    // A canvas that cannot receive interactive areas only gets the drawing; no
                    // hyperlinks are produced for it.
                    if (canvas is IInteractiveAreaRenderer interactiveAreaRenderer)
                    {
                        foreach (var hyperlink in Hyperlink.Fill(chart, flexDv.Model, bounds, data.DataScope.GetMembers().ToList().AsReadOnly(), true))
                        {
                            hyperlink.PageNumber = area?.Page?.PageNumber ?? 0;
                            interactiveAreaRenderer.RenderInteractiveArea(hyperlink);
                        }
                    }
                }

                // The returned model wraps the same flexDv.Model that the hyperlinks above were
                // read from.
                return new ChartModel(flexDv.Model);
            }
            finally
            {
                canvas.SmoothingMode = smoothingMode;
            }
        }

        /// <summary>
        /// Builds the full option tree for a chart. Header and footer heights become percentage
        /// values. Each plot gets its type, trimmed name, values, category, text and tooltip
        /// encodings. It also gets at most one size, shape, color and detail encoding, each taken
        /// from the first field item. Default label and tooltip templates are generated when none
        /// are configured. All chart rows go into a single data option, and ApplyCompatibilityFixes
        /// rewrites the tree before it is returned.
        /// </summary>
        private static _DvOption CreateDvOption(IChart a)
        {
            // The checks use "is double.NaN", a constant pattern that matches NaN where == would
            // not, so a NaN bar setting becomes null and stays unset.
            var dvOptions = new _DvOption()
            {
                config = new _ConfigOption()
                {
                    palette = a.GetPallete(),
                    bar = new _BarOption()
                    {
                        bottomWidth = a.Bar.BottomWidth is double.NaN ? null : a.Bar?.BottomWidth,
                        neckHeight = a.Bar.NeckHeight is double.NaN ? null : a.Bar?.NeckHeight,
                        topWidth = a.Bar.TopWidth is double.NaN ? null : a.Bar?.TopWidth,
                        width = a.Bar.Width is double.NaN ? null : a.Bar?.Width,
                        overlap = a.Bar.Overlap is double.NaN ? null : a.Bar?.Overlap,
                    },
                    header = new _HeaderOption()
                    {
                        hAlign = EnumHelper.ParseEnum<HAlign>(a.Header.HAlign.ToString()),
                        vAlign = EnumHelper.ParseEnum<VAlign>(a.Header.VAlign.ToString()),
                        textStyle = ChartRendererHelper.GetTextStyle(a.Header.TextStyle),
                        height = a.Header.Height == null ? null : EnumHelper.CreateValueOption(a.Header.Height.Value, ValueOptionType.Percentage),
                        title = a.Header.Title,
                        style = ChartRendererHelper.GetElementStyle(a.Header.Style),
                        padding = ChartRendererHelper.GetPaddings(a.Header.Style),
                        borderStyle = ChartRendererHelper.GetLineStyle(a.Header.Style)
                    },
                    footer = new _FooterOption
                    {
                        hAlign = EnumHelper.ParseEnum<HAlign>(a.Footer.HAlign.ToString()),
                        vAlign = EnumHelper.ParseEnum<VAlign>(a.Footer.VAlign.ToString()),
                        textStyle = ChartRendererHelper.GetTextStyle(a.Footer.TextStyle),
                        height = a.Footer.Height == null ? null : EnumHelper.CreateValueOption(a.Footer.Height.Value, ValueOptionType.Percentage),
                        title = a.Footer.Title,
                        style = ChartRendererHelper.GetElementStyle(a.Footer.Style),
                        padding = ChartRendererHelper.GetPaddings(a.Footer.Style),
                        borderStyle = ChartRendererHelper.GetLineStyle(a.Footer.Style)
                    },
                    plotAreas = ChartRendererHelper.GetPlotAreaOptions(a),
                },
                plots = new List<IPlotOption>(),
            };

            // populate plots
            foreach (var plot in a.Plots)
            {
                var plotOption = new _PlotOption
                {
                    type = plot.Type.ToString(),
                    name = plot.Name.Trim(),
                    encodings = new _PlotEncodingsOption
                    {
                        values = GetValuesEncoding(plot, plot.Encodings.Values, a),
                        category = GetCategoryEncoding(plot.Encodings.Category),
                        text = GetTextEncoding(plot, TextEncodingTarget.Text, a),
                        tooltip = GetTextEncoding(plot, TextEncodingTarget.Tooltip, a)
                    },
                    config = ChartRendererHelper.GetPlotConfigOptions(plot)
                };

                // Only the first item of a size field is used, escaped by GetInternalName; an
                // empty or missing name leaves the size encoding unset. The shape and color blocks
                // below follow the same rule, except that color defaults its aggregate to List
                // instead of Sum.
                var simpleField = plot.Encodings.Size?.Field as SimpleField;
                var fieldName = simpleField?.Items?.FirstOrDefault()?.Value.GetInternalName();
                if (!string.IsNullOrEmpty(fieldName))
                {
                    plotOption.encodings.size = new _SizeEncodingOption
                    {
                        field = fieldName,
                        aggregate = GetAggregateValue(plot.Encodings.Size?.Aggregate)
                    };
                }

                simpleField = plot.Encodings.Shape?.Field as SimpleField;
                fieldName = simpleField?.Items?.FirstOrDefault()?.Value.GetInternalName();
                if (!string.IsNullOrEmpty(fieldName))
                {
                    plotOption.encodings.shape = new _ShapeEncodingOption
                    {
                        field = fieldName,
                        aggregate = GetAggregateValue(plot.Encodings.Shape?.Aggregate)
                    };
                }

                simpleField = plot.Encodings.Color?.Field as SimpleField;
                fieldName = simpleField?.Items?.FirstOrDefault()?.Value.GetInternalName();
                if (!string.IsNullOrEmpty(fieldName))
                {
                    plotOption.encodings.color = new _ColorEncodingOption
                    {
                        field = fieldName,
                        aggregate = GetAggregateValue(plot.Encodings.Color?.Aggregate, Aggregate.List)
                    };
                }

                // Only the first detail encoding is carried over; when it has a field, its nulls
                // flag, grouping (Cluster by default) and sorting go with it.
                var detailEncoding = plot.Encodings.Details.FirstOrDefault();
                simpleField = detailEncoding?.Field as SimpleField;
                fieldName = simpleField?.Items?.FirstOrDefault()?.Value.GetInternalName();
                if (!string.IsNullOrEmpty(fieldName))
                {
                    plotOption.encodings.details = new List<IDetailEncodingOption>()
                    {
                        new _DetailEncodingOption()
                        {
                            excludeNulls = detailEncoding.ExcludeNulls,
                            field = fieldName,
                            group = GetGroupValue(detailEncoding.Group),
                            sort = GetSorting(detailEncoding)
                        }
                    };
                }

                // When the first label text option has no template, one is built from the text
                // encodings. With fields Sales and Profit it becomes
                // "{Sales.value};{Profit.value}" once the trailing ';' is trimmed; with no fields
                // it stays empty.
                if (string.IsNullOrEmpty(plotOption.config.text.First().template))
                {
                    var template = "";

                    foreach (var fieldEncodingOption in plotOption.encodings.text)
                    {
                        template += "{" + fieldEncodingOption.field + ".value};";
                    }

                    plotOption.config.text.First().template = template.Trim(';');
                }

                // A tooltip template is generated the same way when there is no tooltip option or
                // the first one has an empty template. In both cases the whole tooltip list is
                // replaced by that single option.
                if (plotOption.config.tooltip.Count == 0 || plotOption.config.tooltip.Count > 0 && string.IsNullOrEmpty(plotOption.config.tooltip.FirstOrDefault().template))
                {
                    var template = "";
                    foreach (var fieldEncodingOption in plotOption.encodings.tooltip)
                    {
                        template += "{" + fieldEncodingOption.field + ".value};";
                    }

                    _PlotConfigTooltipOption tooltip = new _PlotConfigTooltipOption();
                    tooltip.template = template.Trim(';');
                    plotOption.config.tooltip = new List<IPlotConfigTooltipOption>()
                    {
                        tooltip
                    };
                }

                dvOptions.plots.Add(plotOption);
            }

            // populate data
            var dataOptions = new List<IDataOption>();
            dataOptions.Add(new _DataOption()
            {
                values = new List<object>(a.ChartData)
            });

            // Every data option is told to parse dates with the "u" standard format, the universal
            // sortable pattern.
            dataOptions.ForEach(nm => { nm.dateFormats = new List<string>() { "u" }; });

            // Rebuilt so that the tree carries the data list; config and plots are reused as the
            // same objects.
            dvOptions = new _DvOption
            {
                config = dvOptions.config,
                plots = dvOptions.plots,
                data = dataOptions,
            };

            // Runs last because each fix reads or rewrites the finished config, plots and data.
            ApplyCompatibilityFixes(a, dvOptions);

            return dvOptions;
        }

        /// <summary>
        /// The steps run in this order on the same tree. The legend fixes run before
        /// ShowValuesNameFix, which pairs Color legends with plots by position and so sees the
        /// legends they added. AxisScalePolicyFix prunes axis plot lists before PlotsDefaultAxisFix
        /// appends unassigned plots. ApplyUnpivotTransform runs last and replaces the value, detail
        /// and color encodings of the plots it selects.
        /// </summary>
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
        /// Gives an advanced gauge in the first plot a value to bind to when it has no value
        /// encodings. A field named after the chart, e.g. "Gauge1Plot0StubValue1" for chart
        /// "Gauge1", becomes the only value and is set to 0 in every data row that lacks it. Only
        /// the first plot is examined, so the chart must have at least one plot.
        /// </summary>
        private static void AddStubValueEncodingForgaugeChart(IChart a, _DvOption b)
        {
            var chart = a;

            if (chart.Plots[0].PlotChartType == PlotChartType.AdvancedGauge)
            {
                if (b.plots[0].encodings.values.Count == 0)
                {
                    b.plots[0].encodings.values.Add(new _FieldsValueEncodingOption
                    {
                        field = chart.Name + "Plot0StubValue1",
                    });

                    // Rows are treated as Dictionary<string, object>; the key check leaves an
                    // existing value in place.
                    b.data.ForEach(cd =>
                    {
                        cd.values.ForEach(by =>
                        {
                            Dictionary<string, object> dataRow = by as Dictionary<string, object>;
                            if (!dataRow.ContainsKey(chart.Name + "Plot0StubValue1"))
                                dataRow.Add(chart.Name + "Plot0StubValue1", 0);
                        });
                    });
                }
            }
        }

        /// <summary>
        /// Adds Color legends that have gradient display turned off and a "{value:g}" template, in
        /// the first plot area only. If a Color legend exists and the nonPolarChart sequence has
        /// more than one plot, it adds count-1 copies that take that legend's position,
        /// orientation, styles, title and size limits; three plots give two copies. If no Color
        /// legend exists, one bare legend is added per plot. The existing legend itself is left
        /// unchanged.
        /// </summary>
        private static void AvoidDefaultGradientFillLegends(_DvOption a)
        {
            var config = a.config;
            var plots = a.plots;
            var legend = config.plotAreas[0].legends.Where(@do => @do.type == LegendType.Color).FirstOrDefault();

            var nonPolarChart = plots.Where(dy => dy.type != ChartType.OHLC.ToString() || dy.type != ChartType.Stock.ToString());

            if (legend != null && nonPolarChart.Count() > 1)
            {
                // The loop runs one short because the existing legend already covers one plot.
                for (int i = 0; i < nonPolarChart.Count() - 1; i++)
                {
                    config.plotAreas[0].legends.Add(new _LegendOption()
                    {
                        gradient = new _LegendGradientOption()
                        {
                            enabled = false,
                        },
                        position = legend.position,
                        orientation = legend.orientation,
                        textStyle = legend.textStyle,
                        titleStyle = legend.titleStyle,
                        style = legend.style,
                        padding = legend.padding,
                        title = legend.title,
                        type = legend.type,
                        borderStyle = legend.borderStyle,
                        maxHeight = legend.maxHeight,
                        maxWidth = legend.maxWidth,
                        template = "{value:g}"
                    });
                }
            }
            else if (legend == null && nonPolarChart.Count() >= 1)
            {
                // With no legend to copy from, each new legend carries only its type, the disabled
                // gradient and the template.
                for (int i = 0; i < nonPolarChart.Count(); i++)
                {
                    config.plotAreas[0].legends.Add(new _LegendOption()
                    {
                        gradient = new _LegendGradientOption()
                        {
                            enabled = false,
                        },
                        template = "{value:g}",
                        type = LegendType.Color
                    });
                }
            }
        }

        /// <summary>
        /// Applies the same per-plot legend expansion to Size legends and then to Shape legends.
        /// </summary>
        private static void MultiplePlotLegendFix(_DvOption a)
        {
            MultiplePlotLegendFixForType(a, LegendType.Size);
            MultiplePlotLegendFixForType(a, LegendType.Shape);
        }

        /// <summary>
        /// Same algorithm as AvoidDefaultGradientFillLegends, for legend type b. Copies take their
        /// type from the existing legend, and bare legends use b.
        /// </summary>
        private static void MultiplePlotLegendFixForType(_DvOption a, LegendType b)
        {
            var legendType = b;
            var config = a.config;
            var legend = config.plotAreas[0].legends.Where(by => by.type == legendType).FirstOrDefault();
            var nonPolarChart = a.plots.Where(el => el.type != ChartType.OHLC.ToString() || el.type != ChartType.Stock.ToString());

            if (legend != null && nonPolarChart.Count() > 1)
            {
                for (int i = 0; i < nonPolarChart.Count() - 1; i++)
                {
                    config.plotAreas[0].legends.Add(new _LegendOption()
                    {
                        gradient = new _LegendGradientOption()
                        {
                            enabled = false,
                        },
                        position = legend.position,
                        orientation = legend.orientation,
                        textStyle = legend.textStyle,
                        titleStyle = legend.titleStyle,
                        style = legend.style,
                        padding = legend.padding,
                        title = legend.title,
                        type = legend.type,
                        borderStyle = legend.borderStyle,
                        maxHeight = legend.maxHeight,
                        maxWidth = legend.maxWidth,
                        template = "{value:g}"
                    });
                }
            }
            else if (legend == null && nonPolarChart.Count() >= 1)
            {
                for (int i = 0; i < nonPolarChart.Count(); i++)
                {
                    config.plotAreas[0].legends.Add(new _LegendOption()
                    {
                        gradient = new _LegendGradientOption()
                        {
                            enabled = false,
                        },
                        template = "{value:g}",
                        type = legendType,
                    });
                }
            }
        }

        /// <summary>
        /// Hides the title of the Color legend that belongs to each plot whose first color field
        /// item has an expression containing "VALUESNAME", in any case. Plot i is paired with the
        /// i-th Color legend of the first plot area, counting only Color legends. With two plots
        /// where only the second matches, the second Color legend is replaced by a new one titled
        /// "STUBTITLE", with title position None and gradient off; none of its other settings are
        /// copied.
        /// </summary>
        private static void ShowValuesNameFix(IChart a, _DvOption b)
        {
            var configOption = b.config;
            Dictionary<int, bool> listContainValueName = new Dictionary<int, bool>();
            for (int i = 0; i < a.Plots.Count; i++)
            {
                // A plot without a color encoding gives null here and is recorded as false.
                var frstfieldItem = a.Plots[i].Encodings.Color?.Field.Items.FirstOrDefault();
                if (frstfieldItem != null && frstfieldItem.Value.Expression.IndexOf("VALUESNAME", StringComparison.OrdinalIgnoreCase) >= 0)
                    listContainValueName.Add(i, true);
                else
                    listContainValueName.Add(i, false);
            }

            for (int i = 0; i < listContainValueName.Count; i++)
            {
                bool valueNameDetected = true;
                // Keys 0 to Count-1 were all added above, so TryGetValue always finds the entry
                // and overwrites the initial true.
                listContainValueName.TryGetValue(i, out valueNameDetected);
                int cnt = 0;

                // cnt counts the Color legends seen so far; it restarts for each plot, so the
                // match is by position every time.
                for (int j = 0; j < configOption.plotAreas[0].legends.Count; j++)
                {
                    if (configOption.plotAreas[0].legends[j].type == LegendType.Color)
                    {
                        if (cnt == i && valueNameDetected)
                        {
                            configOption.plotAreas[0].legends[j] = new _LegendOption()
                            {
                                gradient = new _LegendGradientOption()
                                {
                                    enabled = false,
                                },
                                title = "STUBTITLE",
                                titlePosition = Position.None,
                                type = LegendType.Color,
                            };
                        }

                        cnt++;
                    }
                }
            }
        }

        /// <summary>
        /// In the first plot area, attaches every plot that no X axis lists to the first X axis,
        /// and likewise for Y. If there is no axis of a type, the plots stay unassigned for it.
        /// </summary>
        private static void PlotsDefaultAxisFix(_DvOption a)
        {
            var plotOption = a.plots;
            var config = a.config;

            var plotNames = plotOption.Select(cy => cy.name);
            var axisY = config.plotAreas[0].axes.Where(@do => @do.type == AxisType.Y);
            var axisX = config.plotAreas[0].axes.Where(ds => ds.type == AxisType.X);

            // These queries are lazy and are evaluated during AddRange.
            var namesX = plotNames.Where(dx => !axisX.Any(by => by.plots.Contains(dx)));
            var namesY = plotNames.Where(dy => !axisY.Any(by => by.plots.Contains(dy)));

            axisX.FirstOrDefault()?.plots.AddRange(namesX);
            axisY.FirstOrDefault()?.plots.AddRange(namesY);
        }

        /// <summary>
        /// For every axis in all plot areas, drops plot names that no longer match a plot. A Y axis
        /// then gets the ScalePolicy plugin "YLinearScalePolicyV1" when any plot it lists is a
        /// Stock or OHLC chart. Otherwise an empty list is appended and its plugins stay as they
        /// were.
        /// </summary>
        private static void AxisScalePolicyFix(_DvOption a)
        {
            var plotOption = a.plots;
            var config = a.config;
            var plotNames = plotOption.Select(cp => cp.name);

            foreach (var axis in config.plotAreas.SelectMany(cx => cx.axes))
            {
                axis.plots = axis.plots.Where(ds => plotNames.Any(by => by == ds)).ToList();
                if (axis.type == AxisType.Y)
                {
                    // Plot types were produced by ChartType.ToString() in CreateDvOption, so
                    // Enum.Parse maps them back to the same values.
                    var plotChartTypes = plotOption.Where(dx => axis.plots.Contains(dx.name)).Select(dy => (ChartType)Enum.Parse(typeof(ChartType), dy.type));
                    axis.plugins.AddRange(plotChartTypes.Where(el => el == ChartType.Stock || el == ChartType.OHLC).Any() ? new List<IConfigPluginOption>()
                    {
                        new _ConfigPluginOption()
                        {
                            type = "ScalePolicy",
                            name = "YLinearScalePolicyV1"
                        }
                    } : new List<IConfigPluginOption>());
                }
            }
        }

        /// <summary>
        /// Rewrites qualifying multi-value plots into a single series whose categories are the
        /// former value fields. A plot qualifies when its type is one of the listed bar, line,
        /// area, column, waterfall, bubble or cross-bar types, it has at least two values and
        /// UnpivotData is on. Every one of its DV value encodings must also be a plain field
        /// encoding. The transform list is always replaced, so it ends up empty when no plot
        /// qualifies.
        /// </summary>
        private static void ApplyUnpivotTransform(IChart a, _DvOption b)
        {
            var dvOptions = b;
            // The ternary consults UnpivotData only after the type and value-count checks pass;
            // otherwise the plot is excluded.
            var unpivotPlots = a.Plots.Where(cd => (cd.PlotChartType == PlotChartType.BarMinMax || cd.PlotChartType == PlotChartType.BarRange
             || cd.PlotChartType == PlotChartType.Bubble || cd.PlotChartType == PlotChartType.Bar || cd.PlotChartType == PlotChartType.Line
             || cd.PlotChartType == PlotChartType.Area || cd.PlotChartType == PlotChartType.AreaMinMax || cd.PlotChartType == PlotChartType.AreaRange
             || cd.PlotChartType == PlotChartType.Column || cd.PlotChartType == PlotChartType.WaterfallColumn || cd.PlotChartType == PlotChartType.WaterfallBar
             || cd.PlotChartType == PlotChartType.CrossBar) && cd.Encodings.Values.Count >= 2 ? cd.Config.UnpivotData : false).ToList();

            var plots = dvOptions.plots.Where(ch =>
            {
                var dvPlot = ch;
                // Report plots are matched to DV plots by trimmed name, the form CreateDvOption
                // stored; range and stock value encodings disqualify a plot.
                return unpivotPlots.Where(by => by.Name.Trim() == dvPlot.name).Any() && dvPlot.encodings.values.All(v => v is _FieldsValueEncodingOption);
            }).ToList();
            dvOptions.transform = new List<ITransformOption>();
            plots.ForEach(cp =>
            {
                var valuesFields = cp.encodings.values.Select(@do => ((_FieldsValueEncodingOption)@do).field).ToList();
                // Field names are joined with no separator. Values Sales and Profit on plot
                // "Plot1" give value field "SalesProfit", category field "categoryPlot1" and
                // output data "unpivotDataPlot1".
                var valueAsName = valuesFields.Aggregate((ds, ey) => ds + ey);
                var outputAs = "unpivotData" + cp.name;
                var fieldAs = "category" + cp.name;
                // The plot now reads the transform's output instead of the raw rows.
                cp.data = outputAs;
                dvOptions.transform.Add(new _UnpivotTransformOption
                {
                    type = TransformType.Unpivot,
                    category = new _UnpivotCategoryOption
                    {
                        fieldAs = fieldAs,
                        from = valuesFields,
                    },
                    valueFieldAs = valueAsName,
                    outputAs = outputAs,
                });

                // After unpivoting, the plot has one value field and stacks and colors by the new
                // category field, so each former value field becomes its own category. Its labels
                // include the combined value field.
                cp.encodings.values = new List<IValueEncodingOption>
                {
                    new _FieldsValueEncodingOption
                    {
                        field = valueAsName,
                    }
                };

                cp.encodings.details = new List<IDetailEncodingOption>
                {
                    new _DetailEncodingOption
                    {
                        field = fieldAs,
                        group = Group.Stack,
                    },
                };

                cp.encodings.color = new _ColorEncodingOption()
                {
                    field = fieldAs,
                };

                cp.encodings.text.Add(new _ContentEncodingOption()
                {
                    field = valueAsName,
                });
            });
        }

        /// <summary>
        /// Escapes ',', '&gt;' and ':' with a backslash, e.g. "Sales, Q1" becomes "Sales\, Q1".
        /// Commas and '&gt;' are the separators used when field items and category levels are
        /// joined, and ':' starts a format in template tokens. The expression's display name is
        /// escaped, not its source text.
        /// </summary>
        public static string GetInternalName(this ExpressionInfo exp)
        {
            return Regex.Replace(exp.GetDisplayName(), @"[,>:]", new MatchEvaluator(a => @"\" + a.Value));
        }

        /// <summary>
        /// Applies the same escaping to a plain name such as a caption or a resolved geographic
        /// name.
        /// </summary>
        public static string GetInternalName(this string name)
        {
            return Regex.Replace(name, @"[,>:]", new MatchEvaluator(a => @"\" + a.Value));
        }

        /// <summary>
        /// Returns false only when the template is empty and no rule sets property c; a non-empty
        /// template or any rule targeting c makes template fields required.
        /// </summary>
        private static bool TemplateFieldsRequired(string a, IItemCollection<IRule> b, TargetProperty c)
        {
            var templateType = c;

            if (string.IsNullOrEmpty(a) && b.Any(ch => ch.Properties.Any(by => by.TargetProperty == templateType)) is false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the content encodings a label or tooltip needs: one per value encoding, then one
        /// per template token that matches an entry in b. Tokens listed in PredefinedNames are
        /// skipped, and tokens that match nothing in b are ignored.
        /// </summary>
        private static List<IContentEncodingOption> TemplateFields(string a, List<IContentEncodingOption> b, List<IValueEncodingOption> c)
        {
            var result = new List<IContentEncodingOption>();

            if (c != null)
            {
                foreach (var item in c)
                {
                    // Stock values contribute their close field and range values their upper
                    // field, each with the value's aggregate.
                    if (item is IStockFieldValueEncodingOption stockField)
                    {
                        result.Add(new _ContentEncodingOption()
                        {
                            field = stockField.field.close,
                            aggregate = stockField.aggregate,
                        });
                    }
                    else if (item is IRangeFieldValueEncodingOption rangeField)
                    {
                        result.Add(new _ContentEncodingOption()
                        {
                            field = rangeField.field.upper,
                            aggregate = rangeField.aggregate,
                        });
                    }
                    else
                    {
                        // Any other value encoding is cast to IFieldsValueEncodingOption; a
                        // different kind would throw InvalidCastException.
                        var fieldsField = (IFieldsValueEncodingOption)item;
                        result.Add(new _ContentEncodingOption()
                        {
                            field = fieldsField.field,
                            aggregate = fieldsField.aggregate,
                        });
                    }
                }
            }

            var detail = b;
            // For the template "{Sales} and {valueField}", only "Sales" is looked up. The first
            // entry in b with that name, compared case-insensitively, is added with its aggregate.
            foreach (var item in ObtainTokens(a).Where(cy => !PredefinedNames.Contains(cy, StringComparer.InvariantCultureIgnoreCase)))
            {
                var detailItem = detail.FirstOrDefault(ds => string.Compare(item, ds.field, StringComparison.InvariantCultureIgnoreCase) == 0);

                if (detailItem != null)
                {
                    result.Add(new _ContentEncodingOption
                    {
                        field = detailItem.field,
                        aggregate = detailItem.aggregate,
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Turns template tokens into field expressions. Each token that is not predefined and
        /// names a content encoding of the given plot encodings becomes "= Fields!name.Value", in
        /// token order. An empty template returns an empty array, and unmatched tokens are dropped.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static ExpressionInfo[] TemplateExpressions(string template, PlotEncodings encodings)
        {
            if (string.IsNullOrEmpty(template))
            {
                return new ExpressionInfo[] { };
            }

            var groupValues = ObtainTokens(template).Where(a => !PredefinedNames.Contains(a, StringComparer.InvariantCultureIgnoreCase));

            // Called without a chart, so captions here skip geographic name resolution.
            var contentEncodings = GetContentEncoding(encodings);

            var result = new List<ExpressionInfo>();
            foreach (var item in groupValues)
            {
                var matched = contentEncodings.FirstOrDefault(a => string.Compare(item, a.field, StringComparison.InvariantCultureIgnoreCase) == 0);
                if (matched != null)
                {
                    result.Add(ExpressionInfo.FromString("= Fields!" + matched.field + ".Value"));
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Collects one content encoding for each value, detail, category, color, shape and size
        /// field. Only values receive the chart for caption resolution and an explicit aggregate;
        /// details and category get none. Value or detail fields that are not simple produce an
        /// empty field name.
        /// </summary>
        private static List<IContentEncodingOption> GetContentEncoding(PlotEncodings a, IChart b = null)
        {
            var chart = b;
            var result = new List<IContentEncodingOption>();
            if (a.Values != null)
            {
                result.AddRange(a.Values.Select(by => new _ContentEncodingOption
                {
                    field = by.Field is SimpleField field ? GetSimpleFieldEncoding(field, chart) : string.Empty,
                    aggregate = GetAggregateValue(by.Aggregate),
                }));
            }

            if (a.Details != null)
            {
                result.AddRange(a.Details.Select(cy => new _ContentEncodingOption
                {
                    field = cy.Field is SimpleField field ? GetSimpleFieldEncoding(field) : string.Empty,
                }));
            }

            // Several category levels are joined here with commas through GetSimpleFieldEncoding,
            // not in the '>' form used by GetCategoryEncoding.
            if (a.Category != null)
            {
                result.Add(new _ContentEncodingOption
                {
                    field = GetSimpleFieldEncoding(a.Category?.Field as SimpleField),
                });
            }

            // Color, shape and size are added only when they resolve to a field name that is not
            // blank.
            if (GetContentEncoding(a.Color) is _ContentEncodingOption contentEncodingOption)
            {
                result.Add(contentEncodingOption);
            }

            if (GetContentEncoding(a.Shape) is _ContentEncodingOption contentEncodingOption1)
            {
                result.Add(contentEncodingOption1);
            }

            if (GetContentEncoding(a.Size) is _ContentEncodingOption contentEncodingOption2)
            {
                result.Add(contentEncodingOption2);
            }

            return result;
        }

        /// <summary>
        /// Returns null for a missing encoding, a field that is not simple, or a blank name;
        /// otherwise the aggregate defaults to Sum through GetAggregateValue.
        /// </summary>
        private static _ContentEncodingOption GetContentEncoding(ValueAggregateEncoding.AggregateEncoding a)
        {
            var fieldValues = GetSimpleFieldEncoding(a?.Field as SimpleField);

            if (string.IsNullOrWhiteSpace(fieldValues))
            {
                return null;
            }

            return new _ContentEncodingOption
            {
                field = fieldValues,
                aggregate = GetAggregateValue(a?.Aggregate),
            };
        }

        /// <summary>
        /// Lazily yields group 1 of each RegExp match, the bare field name of every brace token;
        /// text outside braces is ignored.
        /// </summary>
        private static IEnumerable<string> ObtainTokens(this string originalString)
        {
            foreach (System.Text.RegularExpressions.Match match in RegExp.Matches(originalString))
            {
                yield return match.Groups[1].Value;
            }
        }

        /// <summary>
        /// Maps each value encoding of plot a to a DV value option. Complex fields with a lower or
        /// upper item become range options unless the plot is Stock or OHLC. Complex fields on
        /// stock plots, or with an open or close item, become stock options. Simple fields become
        /// plain field options, and complex fields that pass neither test produce nothing.
        /// </summary>
        private static List<IValueEncodingOption> GetValuesEncoding(IPlot a, Collection<ValueAggregateEncoding> b, IChart c = null)
        {
            var result = new List<IValueEncodingOption>();

            // Nulls are excluded only for Area and Line plots whose ShowNulls setting parses to
            // ConnectZero or Connected; every other plot keeps its nulls.
            var excludeNulls = a.Type == ChartType.Area || a.Type == ChartType.Line ? EnumHelper.ParseEnum<ShowNulls>(a.Config.ShowNulls.ToString()) == ShowNulls.ConnectZero || EnumHelper.ParseEnum<ShowNulls>(a.Config.ShowNulls.ToString()) == ShowNulls.Connected : false;

            foreach (var item in b)
            {
                var stockChart = a.Type == ChartType.Stock || a.Type == ChartType.OHLC;
                // The range test runs first, so a complex field with both upper and close items on
                // a plot that is not a stock chart becomes a range option.
                if (item.Field.Type == EncodingField.FieldType.Complex && !stockChart && IsRangeChart((ComplexField)item.Field))
                {
                    if (item.Field is ComplexField complexField)
                    {
                        result.Add(new _RangeFieldValueEncodingOption()
                        {
                            field = complexField.GetRangeFieldEncoding(c as IGeoLocationResolver),
                            aggregate = GetAggregateValue(item.Aggregate),
                            excludeNulls = excludeNulls
                        });
                    }
                }
                else if (((item.Field.Type == EncodingField.FieldType.Complex) && (stockChart || IsStockChart(item.Field as ComplexField))))
                {
                    if (!(item.Field is ComplexField stockField))
                    {
                        continue;
                    }

                    result.Add(new _StockFieldValueEncodingOption()
                    {
                        field = stockField.GetStockFieldEncoding(),
                        aggregate = GetAggregateValue(item.Aggregate),
                        excludeNulls = excludeNulls
                    });
                }
                else if (item.Field is SimpleField simpleField)
                {
                    // Only this branch passes the chart on for caption resolution.
                    result.Add(new _FieldsValueEncodingOption
                    {
                        field = simpleField.GetSimpleFieldEncoding(c),
                        aggregate = GetAggregateValue(item.Aggregate),
                        excludeNulls = excludeNulls
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// True when the field has a "close" or "open" item; "low" and "high" are not checked.
        /// </summary>
        private static bool IsStockChart(ComplexField a)
        {
            return a.Items.ContainsKey("close") || a.Items.ContainsKey("open");
        }

        /// <summary>
        /// True when either bound is present; one bound is enough.
        /// </summary>
        private static bool IsRangeChart(ComplexField a)
        {
            return a.Items.ContainsKey("lower") || a.Items.ContainsKey("upper");
        }

        /// <summary>
        /// Reads the lower and upper items and names each one through EvaluateCaption; both items
        /// are expected to exist, because their Caption is read directly.
        /// </summary>
        private static IRangeFieldOption GetRangeFieldEncoding(this ComplexField a, IGeoLocationResolver b)
        {
            a.Items.TryGetValue("lower", out var lowerField);
            a.Items.TryGetValue("upper", out var upperField);

            return new _RangeFieldOption
            {
                lower = EvaluateCaption(lowerField.Caption, lowerField.Value, b),
                upper = EvaluateCaption(upperField.Caption, upperField.Value, b),
            };
        }

        /// <summary>
        /// Chooses the escaped name for one bound. Without a resolver it uses the caption when that
        /// is not empty, else the expression's display name. With a resolver it uses the resolved
        /// geographic name when that is not empty, else the expression name, so an unresolved
        /// caption is never used.
        /// </summary>
        private static string EvaluateCaption(string caption, ExpressionInfo exp, IGeoLocationResolver c)
        {
            if (c == null)
            {
                return !string.IsNullOrEmpty(caption) ? caption.GetInternalName() : exp.GetInternalName();
            }

            var geoName = c.EvaluateCaption(caption)?.ToString();

            return !string.IsNullOrEmpty(geoName) ? geoName.GetInternalName() : exp.GetInternalName();
        }

        /// <summary>
        /// The low and high items are read directly; open and close are optional and become null
        /// when absent.
        /// </summary>
        private static IStockFieldOption GetStockFieldEncoding(this ComplexField a)
        {
            a.Items.TryGetValue("low", out var lowField);
            a.Items.TryGetValue("high", out var highField);
            a.Items.TryGetValue("open", out var openField);
            a.Items.TryGetValue("close", out var closeField);

            return new _StockFieldOption
            {
                low = lowField.Value.GetInternalName(),
                high = highField.Value.GetInternalName(),
                open = openField != null ? openField.Value.GetInternalName() : null,
                close = closeField != null ? closeField.Value.GetInternalName() : null
            };
        }

        /// <summary>
        /// Names each field item by its escaped caption, or by its expression display name when the
        /// caption is empty. When the chart resolves geographic captions, a non-empty resolved name
        /// is used instead. Names are joined with ',', so items "Sales" and "Profit" give
        /// "Sales,Profit"; a null field returns an empty string.
        /// </summary>
        private static string GetSimpleFieldEncoding(this SimpleField a, IChart b = null)
        {
            var chart = b;

            // Select is lazy, so the names are only computed when string.Join enumerates them.
            var fieldItems = a?.Items.Select(by =>
            {
                if (string.IsNullOrEmpty(by.Caption))
                {
                    return by.Value.GetInternalName();
                }

                if (chart is IGeoLocationResolver resolver)
                {
                    var geoName = resolver.EvaluateCaption(by.Caption)?.ToString();

                    return !string.IsNullOrEmpty(geoName) ? geoName.GetInternalName() : by.Caption.GetInternalName();
                }

                return by.Caption.GetInternalName();
            });

            if (a is SimpleField)
            {
                return string.Join(",", fieldItems);
            }

            return string.Empty;
        }

        /// <summary>
        /// A missing category gives an empty option. Otherwise the levels are joined with '&gt;'
        /// from their expression names, without captions, so Year then Month gives "Year&gt;Month";
        /// the encoding's sorting is attached.
        /// </summary>
        private static _CategoryEncodingOption GetCategoryEncoding(ValueAggregateEncoding.CategoryEncoding a)
        {
            if (a == null)
            {
                return new _CategoryEncodingOption();
            }

            return new _CategoryEncodingOption
            {
                field = string.Join(">", a.Field.Items.Select(by => by.Value.GetInternalName())),
                sort = GetSorting(a)
            };
        }

        /// <summary>
        /// Builds the label (b is Text) or tooltip content encodings of a plot. Fields derived from
        /// the template come first, via TemplateFields. Each explicit text encoding for the same
        /// target is then merged in: a field already listed takes the explicit aggregate, and a new
        /// field is appended.
        /// </summary>
        private static List<IContentEncodingOption> GetTextEncoding(IPlot a, TextEncodingTarget b, IChart c)
        {
            var target = b;
            // Value encodings are rebuilt here, and TemplateFields adds one content entry for each
            // of them.
            var simpleTokens = GetValuesEncoding(a, a.Encodings.Values, c);
            var result = new List<IContentEncodingOption>();
            // The full set of encodings is gathered when either the label or the tooltip needs
            // template fields, so both targets look tokens up in the same list.
            var allNamesRequired = TemplateFieldsRequired(a.Config.Text.Template, a.Config.Rules, TargetProperty.DataPointLabelText) || TemplateFieldsRequired(a.Config.Tooltip.Template, a.Config.Rules, TargetProperty.DataPointTooltipText);
            if (allNamesRequired)
            {
                result = GetContentEncoding(a.Encodings, c);
            }

            var list = new List<IContentEncodingOption>();
            if (target == TextEncodingTarget.Text)
            {
                list = TemplateFieldsRequired(a.Config.Text.Template, a.Config.Rules, TargetProperty.DataPointLabelText) ? TemplateFields(a.Config.Text.Template, result, simpleTokens) : new List<IContentEncodingOption>();
            }
            else
            {
                list = TemplateFieldsRequired(a.Config.Tooltip.Template, a.Config.Rules, TargetProperty.DataPointTooltipText) ? TemplateFields(a.Config.Tooltip.Template, result, simpleTokens) : new List<IContentEncodingOption>();
            }

            var encodings = a.Encodings.Texts;
            if (encodings.Count > 0)
            {
                var encodingItems = encodings.Where(by => by.Target == target);
                foreach (var encoding in encodingItems)
                {
                    // Each field item of an explicit text encoding is keyed by its caption and
                    // compared case-sensitively with the entries already in the list.
                    var fieldItems = encoding.GetFieldItems();

                    foreach (var fieldItem in fieldItems)
                    {
                        var encodingOption = new _ContentEncodingOption
                        {
                            field = fieldItem.Caption,
                        };

                        // The aggregate is set only when its name parses as Aggregate; otherwise
                        // it stays null, and null is then what matching entries receive.
                        if (Enum.TryParse(encoding.Aggregate.ToString(), out Aggregate aggregate))
                        {
                            encodingOption.aggregate = aggregate;
                        }

                        // verify if exists an item inside of list that matches fields
                        var aggregateFound = list.Where(ds => ds.field == encodingOption.field).ToList();

                        // if exists then apply the aggregate property
                        if (aggregateFound.Count > 0)
                        {
                            aggregateFound.ForEach(ey =>
                            {
                                ey.aggregate = encodingOption.aggregate;
                            });
                        }
                        else
                        {
                            // if does not exists then we add the item
                            list.Add(encodingOption);
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Has three outcomes. With a sorting field, it sorts by that escaped field in the given
        /// order and adds the sorting aggregate when its name parses. Without a field but with a
        /// sort type, only the order is set. With neither, an empty sort option is returned.
        /// </summary>
        private static ISortEncodingOption GetSorting(ValueAggregateEncoding.SortingEncoding a)
        {
            if (!a.SortingField.IsNullOrEmpty())
            {
                _SortEncodingOption sort = new _SortEncodingOption()
                {
                    field = a.SortingField.GetInternalName(),
                    order = EnumHelper.ParseEnum<OrderType>(a.Sort.ToString()),
                };

                if (Enum.TryParse(a.SortingAggregate.ToString(), out Aggregate aggregate))
                {
                    sort.aggregate = aggregate;
                }

                return sort;
            }
            else
            {
                // do not sort when no sort type is selected and field is empty
                if (a.Sort != SortType.None)
                {
                    var order = EnumHelper.ParseEnum<OrderType>(a.Sort.ToString());
                    return new _SortEncodingOption()
                    {
                        order = order,
                    };
                }
            }

            return new _SortEncodingOption();
        }

        /// <summary>
        /// Defaults to Cluster; a group type whose name parses as a Group, ignoring case, replaces
        /// it.
        /// </summary>
        private static Group GetGroupValue(ValueAggregateEncoding.DetailEncoding.GroupType? a)
        {
            var group = Group.Cluster;

            if (a != null)
            {
                if (Enum.TryParse(a.ToString(), true, out Group parsedGroup))
                {
                    group = parsedGroup;
                }
            }

            return group;
        }

        /// <summary>
        /// The result starts as b, or Sum when b is null, and becomes a when a's name parses as an
        /// Aggregate, ignoring case. Color encodings pass List, so a missing aggregate gives List
        /// there and Sum everywhere else; the result is never null.
        /// </summary>
        private static Aggregate? GetAggregateValue(AggregateType? a, Aggregate? b = null)
        {
            Aggregate? aggregateType = b ?? Aggregate.Sum;

            if (a != null)
            {
                if (Enum.TryParse(a.ToString(), true, out Aggregate parsedAggregateType))
                {
                    aggregateType = parsedAggregateType;
                }
            }

            return aggregateType;
        }
    }
}
