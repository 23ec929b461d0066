/*
 * Produces data-label text for a design-time data point from the series label definition. The
 * label's Value expression is split on top-level '&' into parts. Fields! references become the
 * parent point's first data value, Chr(n) calls become characters, and quoted literals lose their
 * quotes. Formatting uses the data engine's Format function, with the value bound to a one-field
 * record. The label style and connecting-line style are wrapped in DesignStyle objects built once
 * in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using System.Text.RegularExpressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    using TextPosition = GrapeCity.DataVisualization.Options.TextPosition;
    using LinePosition = GrapeCity.DataVisualization.Options.LinePosition;
    internal class StubPointLabel : IDataLabel
    {
        private DataSeries _definition;
        private StubDataPoint _parent;
        private IExpressionEvaluatorService _expressionEvaluatorService;

        public StubPointLabel(StubDataPoint dataPoint, DataSeries definition, IExpressionEvaluatorService evaluatorService)
        {
            _parent = dataPoint;
            _expressionEvaluatorService = evaluatorService;
            _definition = definition;
            Style = new DesignStyle(_definition.Label.Style, evaluatorService);
            // The connecting line gets a new Style whose Border copies the label's connecting-line
            // style, width and color. No other properties are set on it.
            ConnectingLine = new DesignStyle(new Style
            {
                Border = new Border()
                {
                    Style = _definition.Label.ConnectingLineStyle.Style,
                    Width = _definition.Label.ConnectingLineStyle.Width,
                    Color = _definition.Label.ConnectingLineStyle.Color
                }
            },
            evaluatorService);
        }

        public IStyle Style { get; }

        public IStyle ConnectingLine { get; }

        public LinePosition LinePosition => _definition.Label.LinePosition;

        public double Offset => _definition.Label.Offset;

        public TextPosition TextPosition => _definition.Label.TextPosition;

        public object Value
        {
            get
            {
                if (_definition.Label.Value.IsEmptyString)
                    return string.Empty;
                var parts = SplitExpressionParts(_definition.Label.Value.Expression);
                if (parts.Length == 0)
                    return string.Empty;
                // A single part with a real format (not empty and not "Inherit") is formatted as
                // one value. Parsing tries DateTime first and then double, so text that parses as
                // both is formatted as a date. A Fields! reference uses the first data value, and
                // anything else is formatted as raw text.
                if (parts.Length == 1 && !_definition.Label.Style.Format.IsEmptyString && _definition.Label.Style.Format.Expression != "Inherit")
                {
                    object parsedValue;
                    if (DateTime.TryParse(parts[0], out var dateTimeValue))
                        parsedValue = dateTimeValue;
                    else if (double.TryParse(parts[0], out var numberValue))
                        parsedValue = numberValue;
                    else if (parts[0].Contains("Fields!"))
                        parsedValue = _parent.DataValues.FirstOrDefault();
                    else
                        parsedValue = parts[0];
                    return GetFormatExpressionResult(parsedValue, _definition.Label.Style.Format.Expression);
                }
                // Otherwise each part becomes text and the parts are concatenated. For "Total: " &
                // Fields!Sales.Value, the parts are the quoted "Total: " and Fields!Sales.Value,
                // giving Total: followed by the first data value.
                for (int i = 0; i < parts.Length; i++)
                {
                    if (parts[i].Contains("Fields!"))
                    {
                        if (parts[i].StartsWith("Format"))
                        {
                            // The format is the text after the last comma. For
                            // Format(Fields!Sales.Value, "C2") that text is "C2"), which leaves C2
                            // once the closing parenthesis, spaces and quotes are stripped.
                            var format = parts[i].Substring(parts[i].LastIndexOf(",") + 1).Trim(')').Trim().Trim('"');
                            parts[i] = GetFormatExpressionResult(_parent.DataValues.FirstOrDefault(), format);
                        }
                        else
                            parts[i] = _parent.DataValues.FirstOrDefault()?.ToString() ?? string.Empty;
                    }
                    else if (Regex.IsMatch(parts[i], @"Chr\(\d+\)"))
                    {
                        // Only the listed codes map to characters; any other Chr(n), including 11
                        // and 12, stays in the text unchanged.
                        parts[i] = Regex.Replace(parts[i], @"Chr\((\d+)\)", m =>
                        {
                            int code = int.Parse(m.Groups[1].Value);
                            return code switch
                            {
                                9 => "\t", // Tab
                                10 => "\n", // Line Feed
                                13 => "\r", // Carriage Return
                                34 => "\"", // Quote
                                39 => "'", // Apostrophe
                                11 or 12 => m.Value, // Vertical Tab and Form Feed
                                _ => m.Value
                            };
                        });
                    }
                    else
                        parts[i] = parts[i].Trim('"');
                }
                return string.Join("", parts);
            }
        }

        /// <summary>
        /// Compiles =Format(Fields!A.Value, "&lt;format&gt;") and evaluates it against a record
        /// whose only field, A, holds obj. An int with a format starting with "p" is divided by 100
        /// first. So 25 becomes 0.25, and a percent format that scales by 100 shows 25, not 2500.
        /// </summary>
        private string GetFormatExpressionResult(object obj, string format)
        {
            var expression = GrapeCity.Enterprise.Data.DataEngine
                .ExpressionEvaluation.Eval.Compile(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("=Format(Fields!A.Value, \"" + format + "\")"));
            var fieldMap = new Dictionary<string, int> { { "A", 0 } };
            if (obj is int intObj && format.StartsWith("p"))
            {
                var context = GrapeCity.Enterprise.Data.DataEngine
                .ExpressionEvaluation.Eval.CreateContext(new GrapeCity.Enterprise.Data.DataEngine.Record
                (0, fieldMap, new List<GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant>(1) {
                GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant.FromObject(intObj / 100.0)}));
                return expression(context).ToString();
            }
            else
            {
                var context = GrapeCity.Enterprise.Data.DataEngine
                .ExpressionEvaluation.Eval.CreateContext(new GrapeCity.Enterprise.Data.DataEngine.Record
                (0, fieldMap, new List<GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant>(1) {
                GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant.FromObject(obj)}));
                return expression(context).ToString();
            }
        }

        /// <summary>
        /// Splits on '&amp;' only at parenthesis depth zero and outside double quotes, drops the
        /// '&amp;' and trims each part. For example, "a&amp;b" &amp; Format(X, "0") gives the two
        /// parts "a&amp;b" and Format(X, "0"). An empty expression gives an empty array.
        /// </summary>
        private string[] SplitExpressionParts(string expression)
        {
            var parts = new List<string>();
            var builder = new StringBuilder();
            int parentheses = 0;
            bool insideString = false;
            
            for (int i = 0; i < expression.Length; i++)
            {
                char c = expression[i];
                
                if (c == '"') 
                    insideString = !insideString;
                
                if (c == '(') 
                    parentheses++;
                
                if (c == ')') 
                    parentheses--;
                
                if (c == '&' && parentheses == 0 && !insideString)
                {
                    parts.Add(builder.ToString().Trim());
                    builder.Clear();
                }
                else
                {
                    builder.Append(c);
                }
            }
            
            if (builder.Length > 0)
            {
                parts.Add(builder.ToString().Trim());
            }
            
            return parts.ToArray();
        }
    }
}
