/*
 * Produces the data label of a placeholder chart point by reading the series label expression
 * itself. The expression is split at top-level & operators, and each piece is resolved on its own:
 * quoted text loses its quotes, Chr codes become characters, and field references become the
 * parent point's first data value. Format strings are applied by compiling and running a small
 * Format expression built around the value.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.RenderComponent;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal class StubPointLabel : IDataLabel
    {
        private DataSeries _definition;
        private StubDataPoint _parent;
        private IExpressionEvaluatorService _expressionEvaluatorService;
        /// <summary>
        /// ConnectingLine is a new Style that carries only the border style, width and color of the
        /// label's connecting line, so the label's other style settings do not reach it.
        /// </summary>
        public StubPointLabel(StubDataPoint parent, DataSeries series, IExpressionEvaluatorService evaluatorService)
        {
            _parent = parent;
            _expressionEvaluatorService = evaluatorService;
            _definition = series;
            Style = new DesignStyle(_definition.Label.Style, evaluatorService);
            ConnectingLine = new DesignStyle(new PageReportModel.Style()
            {
                Border = new PageReportModel.Border
                {
                    Style = _definition.Label.ConnectingLineStyle.Style,
                    Width = _definition.Label.ConnectingLineStyle.Width,
                    Color = _definition.Label.ConnectingLineStyle.Color
                }
            }, evaluatorService);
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
                // An empty label expression, or one that splits into no parts, gives an empty
                // string.
                if (_definition.Label.Value.IsEmptyString)
                {
                    return string.Empty;
                }

                string[] parts = SplitExpressionParts(_definition.Label.Value.Expression);
                if (parts.Length == 0)
                {
                    return string.Empty;
                }

                // A single part is formatted only when the label style has a Format other than
                // "Inherit". The part is tried as a date, then as a number, then as a field
                // reference, and otherwise it is formatted as raw text. On this path quoted text
                // keeps its quotes, because no trimming is done here.
                if (parts.Length == 1 && !_definition.Label.Style.Format.IsEmptyString && _definition.Label.Style.Format.Expression != "Inherit")
                {
                    object val;
                    if (System.DateTime.TryParse(parts[0], out var dt))
                        val = dt;
                    else if (double.TryParse(parts[0], out var dt1))
                        val = dt1;
                    else if (parts[0].Contains("Fields!"))
                        val = this._parent.DataValues.FirstOrDefault();
                    else
                        val = parts[0];
                    return GetFormatExpressionResult(val, _definition.Label.Style.Format.Expression);
                }

                // Multi-part expressions, and single parts without a usable format, are rewritten
                // piece by piece and then joined. For example, "Q" & Chr(10) & Fields!Sales.Value
                // becomes Q, then a line feed, then the first data value.
                for (int i = 0; i < parts.Length; i++)
                {
                    if (parts[i].Contains("Fields!"))
                    {
                        // Handle Field references
                        if (parts[i].StartsWith("Format"))
                        {
                            // Takes the text after the last comma, then strips closing
                            // parentheses, spaces and quotes. For example, Format(Fields!X.Value,
                            // "N2") reduces to N2.
                            string formatExpression = parts[i].Substring(parts[i].LastIndexOf(",") + 1).Trim(')').Trim().Trim('"');
                            parts[i] = GetFormatExpressionResult(this._parent.DataValues.FirstOrDefault()!, formatExpression);
                        }
                        else
                        {
                            // A missing or null first data value becomes an empty string.
                            parts[i] = _parent.DataValues.FirstOrDefault()?.ToString() ?? string.Empty;
                        }
                    }
                    else if (System.Text.RegularExpressions.Regex.IsMatch(parts[i], @"Chr\(\d+\)"))
                    {
                        // Handle Chr()
                        parts[i] = System.Text.RegularExpressions.Regex.Replace(parts[i], @"Chr\((\d+)\)", match =>
                        {
                            int code = int.Parse(match.Groups[1].Value);
                            // Only codes 9, 10, 13, 34 and 39 are converted, to a tab, line feed,
                            // carriage return, double quote and single quote. Any other Chr(n),
                            // such as Chr(65), stays as its literal text.
                            return code switch
                            {
                                9 => "\t",
                                10 => "\n",
                                13 => "\r",
                                34 => "\"",
                                39 => "'",
                                _ => match.Value
                            };
                        });
                    }
                    else
                    {
                        // Handle regular strings
                        parts[i] = parts[i].Trim('"');
                    }
                }
                // Parts are joined with no separator, matching the & concatenation in the
                // expression.
                return string.Join("", parts);
            }
        }
        /// <summary>
        /// Wraps the value as field A, column 0 of a one-row record, and evaluates
        /// =Format(Fields!A.Value, "&lt;format&gt;") against it. The format text is inserted
        /// between the quotes as it stands, and a null result comes back as null.
        /// </summary>
        private string GetFormatExpressionResult(object value, string format)
        {
            var compiled = GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.Eval.Compile(
                GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("=Format(Fields!A.Value, \"" + format + "\")"));
            Dictionary<string, int> dictionary = new Dictionary<string, int>()
        {
          {
            "A",
            0
          }
        };
            GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.Eval.IContext fn;
            // An int combined with a format starting with lowercase "p" is divided by 100 first,
            // so 25 is passed as 0.25. Other value types, and a format starting with "P", are
            // passed as they are.
            if (value is int && format.StartsWith("p"))
            {
                fn = GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.Eval.CreateContext(new GrapeCity.Enterprise.Data.DataEngine.Record(0, dictionary, new List<GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant>()
                {
                    GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant.FromObject((int) value / 100d)
                }), (GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.IExpressionContext) null);
                return compiled(fn)?.ToString();
            }
            fn = GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.Eval.CreateContext(new GrapeCity.Enterprise.Data.DataEngine.Record(0, dictionary, new List<GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant>()
            {
                GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant.FromObject(value)
            }), (GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.IExpressionContext) null);
            return compiled(fn)?.ToString();
        }
        /// <summary>
        /// Splits at &amp; only when the parenthesis depth is zero and the position is outside
        /// quotes, and trims each part. Every double quote toggles the quote state, and parentheses
        /// are counted even inside quoted text.
        /// </summary>
        private string[] SplitExpressionParts(string expression)
        {
            var parts = new List<string>();
            var currentPart = new StringBuilder();
            int parenthesisCount = 0;
            bool inString = false;

            for (int i = 0; i < expression.Length; i++)
            {
                char c = expression[i];

                if (c == '"')
                {
                    inString = !inString;
                }

                if (c == '(')
                {
                    parenthesisCount++;
                }

                if (c == ')')
                {
                    parenthesisCount--;
                }

                if (c == '&' && parenthesisCount == 0 && !inString)
                {
                    parts.Add(currentPart.ToString().Trim());
                    currentPart.Clear();
                }
                else
                {
                    currentPart.Append(c);
                }
            }

            // An empty trailing piece is dropped, but empty pieces between two & operators are
            // kept. For example, "a&&b" gives a, an empty part, and b, while "a&" gives only a.
            if (currentPart.Length > 0)
            {
                parts.Add(currentPart.ToString().Trim());
            }

            return parts.ToArray();
        }
    }
}
