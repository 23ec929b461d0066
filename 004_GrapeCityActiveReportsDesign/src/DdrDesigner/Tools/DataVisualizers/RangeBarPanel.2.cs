/*
 * Edits the arguments of a range bar data visualizer and shows a live preview of it. GetExpression
 * builds a RangeBar or RangeBarProgress call from the editor values, and the checkbox picks which
 * one. SetExpression does the reverse: it loads parsed call parameters into the editors.
 * UpdateRangeBarImage reads the same editors to build a numeric preview expression sized to the
 * picture box. It evaluates that expression and shows the resulting image, and it runs after
 * construction, after loading, and from both event handlers.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using System.Drawing;
using System.Globalization;
using System.IO;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.ActiveReports.Core.Rendering;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
    internal partial class RangeBarPanel : DataVisualizerBasePanel
    {
        public RangeBarPanel(IServiceProvider serviceProvider, IExpressionEvaluatorService evaluator) : base(serviceProvider, evaluator)
        {
            // The designer-created controls must exist before UpdateRangeBarImage reads the
            // editors and the picture box.
            InitializeComponent();
            UpdateRangeBarImage();
        }

        public override string GetExpression()
        {
            // The progress form appends the progress color and progress length after the five
            // arguments that both functions share.
            if (chkRangeBarProgress.Checked)
                return string.Format(CultureInfo.InvariantCulture, "=RangeBarProgress({0},{1},{2},{3},{4},{5},{6})",
                        ConvertToExpression((string)_rangeBarMinimum.ValueAsExpression),
                        ConvertToExpression((string)_rangeBarMaximum.ValueAsExpression),
                        ConvertToExpression((string)_rangeBarColor.ValueAsExpression),
                        ConvertToExpression((string)_rangeBarStartingValue.ValueAsExpression),
                        ConvertToExpression((string)_rangeBarLength.ValueAsExpression),
                        ConvertToExpression((string)_rangeBarProgressColor.ValueAsExpression),
                        ConvertToExpression((string)_rangeBarProgressLength.ValueAsExpression)
                    );

            return string.Format(CultureInfo.InvariantCulture, "=RangeBar({0},{1},{2},{3},{4})",
                        ConvertToExpression((string)_rangeBarMinimum.ValueAsExpression),
                        ConvertToExpression((string)_rangeBarMaximum.ValueAsExpression),
                        ConvertToExpression((string)_rangeBarColor.ValueAsExpression),
                        ConvertToExpression((string)_rangeBarStartingValue.ValueAsExpression),
                        ConvertToExpression((string)_rangeBarLength.ValueAsExpression)
                    );
        }

        public override void SetExpression(ExpressionInfo[] expressionParameters, string funcName)
        {
            // The function name is matched case-insensitively, so "RANGEBARPROGRESS" also selects
            // the progress layout.
            var isProgress = IsRangeBarProgress(funcName);
            _rangeBarMinimum.Value = _rangeBarMinimum.ConvertFromSafely(expressionParameters[0], out _);
            _rangeBarMaximum.Value = _rangeBarMaximum.ConvertFromSafely(expressionParameters[1], out _);
            // A constant color argument is evaluated first, so the editor receives the color value
            // rather than the expression wrapping it.
            _rangeBarColor.Value = _rangeBarColor.ConvertFromSafely(expressionParameters[2].IsConstant ? expressionParameters[2].EvalConst() : expressionParameters[2], out _);
            // Index 5 or 6 is used for 9-argument calls and for 7-argument plain RangeBar calls,
            // and index 3 or 4 otherwise; a 5-argument RangeBar therefore reads its start and
            // length from indexes 3 and 4.
            _rangeBarStartingValue.Value = _rangeBarStartingValue.ConvertFromSafely(GetFloatParameterValue(isProgress, expressionParameters, 5, 3), out _);
            _rangeBarLength.Value = _rangeBarLength.ConvertFromSafely(GetFloatParameterValue(isProgress, expressionParameters, 6, 4), out _);
            if (isProgress)
            {
                // Every constant parameter is evaluated before picking index 7 (9 arguments) or 5
                // (7-argument progress call). With any other count the value is null.
                _rangeBarProgressColor.Value = _rangeBarProgressColor.ConvertFromSafely(GetProgressParameterValue(isProgress, expressionParameters.Select(f => f.IsConstant ? f.EvalConst() : f).ToArray(), 7, 5), out _);
                _rangeBarProgressLength.Value = _rangeBarProgressLength.ConvertFromSafely(GetProgressParameterValue(isProgress, expressionParameters, 8, 6), out _);
            }

            // The checkbox is set only after all editors hold their loaded values, so the refresh
            // that follows sees a complete set.
            chkRangeBarProgress.Checked = isProgress;
            UpdateRangeBarImage();
        }

        /// <summary>
        /// Also enables the progress editors only while the progress form is chosen.
        /// </summary>
        private void UpdateRangeBarImage()
        {
            _rangeBarProgressColor.Enabled = chkRangeBarProgress.Checked;
            _rangeBarProgressLength.Enabled = chkRangeBarProgress.Checked;

            if (!float.TryParse((string)_rangeBarMinimum.ValueAsExpression, out var minimum))
                minimum = 0;

            if (!float.TryParse((string)_rangeBarMaximum.ValueAsExpression, out var maximum))
                maximum = minimum + 100;

            // Reversed bounds are swapped, so a range of 100..0 is previewed as 0..100.
            if (minimum > maximum) (minimum, maximum) = (maximum, minimum);

            if (!float.TryParse((string)_rangeBarStartingValue.ValueAsExpression, out var startValue))
                startValue = ((maximum - minimum) * 0.3f) + minimum;

            if (startValue < minimum || startValue > maximum)
                startValue = ((maximum - minimum) * 0.3f) + minimum;

            if (!float.TryParse((string)_rangeBarLength.ValueAsExpression, out var length))
                length = (maximum - minimum) * 0.3f;

            // The bar is clipped at the maximum: with a start of 80, a length of 30 and a maximum
            // of 100, the length becomes 20.
            if (startValue + length > maximum)
                length = maximum - startValue;

            string exp;

            if (chkRangeBarProgress.Checked)
            {
                if (!float.TryParse((string)_rangeBarProgressLength.ValueAsExpression, out var pLength))
                    pLength = length;
                // The preview passes height and then width in inches, at 96 pixels per inch; a
                // 192-pixel-high box becomes "2in". All arguments are quoted literals.
                exp = string.Format(CultureInfo.InvariantCulture, "=RangeBarProgress(\"{0}\",\"{1}\",\"{2}\",\"{3}in\",\"{4}in\",\"{5}\",\"{6}\",\"{7}\",\"{8}\")", minimum, maximum, _rangeBarColor.ValueAsExpression, pbRangeBar.Height / 96f, pbRangeBar.Width / 96f, startValue, length, _rangeBarProgressColor.ValueAsExpression, pLength);
            }
            else
            {
                exp = string.Format(CultureInfo.InvariantCulture, "=RangeBar(\"{0}\",\"{1}\",\"{2}\",\"{3}in\",\"{4}in\",\"{5}\",\"{6}\")", minimum, maximum, _rangeBarColor.ValueAsExpression, pbRangeBar.Height / 96f, pbRangeBar.Width / 96f, startValue, length);
            }

            var result = _expressionEvaluator.Evaluate(ExpressionInfo.FromString(exp));

            // A DataVisualizerInfo result is rendered at the box size, and null leaves the
            // previous image in place. Any other result is read as encoded image bytes.
            switch (result)
            {
                case DataVisualizerInfo rangeBar:
                    pbRangeBar.Image = Image.FromStream(rangeBar.GetImage(pbRangeBar.Width, pbRangeBar.Height).Stream);
                    break;
                case null:
                    break;
                default:
                    pbRangeBar.Image = Image.FromStream(new MemoryStream((byte[])result));
                    break;
            }
        }

        private static object GetFloatParameterValue(bool isProgress, object[] parameters, int pIndexProgress, int pIndexBar)
        {
            var nROfParams = parameters.Length;
            object rval = null;

            // The && binds tighter, so this means 9 arguments, or 7 arguments in a plain RangeBar
            // call.
            if (nROfParams == 9 || nROfParams == 7 && !isProgress)
            {
                rval = parameters[pIndexProgress];
            }
            else
            {
                rval = parameters[pIndexBar];
            }

            return rval;
        }

        private static bool IsRangeBarProgress(string funcName)
        {
            return String.Compare(funcName, "rangebarprogress", true, CultureInfo.InvariantCulture) == 0;
        }

        /// <summary>
        /// Returns null when the call carries no progress arguments, so the progress editors are
        /// then given null.
        /// </summary>
        private static object GetProgressParameterValue(bool isProgress, object[] parameters, int pIndexProgress, int pIndexBar)
        {
            if (parameters.Length == 9)
            {
                return parameters[pIndexProgress];
            }
            else if (parameters.Length == 7 && isProgress)
            {
                return parameters[pIndexBar];
            }
            return null;
        }

        private void chkRangeBarProgress_CheckedChanged(object sender, EventArgs e)
        {
            // Refreshing here also enables or disables the progress editors.
            UpdateRangeBarImage();
        }

        private void ValueChanged(object sender, EventArgs e)
        {
            // Shared handler that redraws the preview after an editor value changes.
            UpdateRangeBarImage();
        }
    }
}
