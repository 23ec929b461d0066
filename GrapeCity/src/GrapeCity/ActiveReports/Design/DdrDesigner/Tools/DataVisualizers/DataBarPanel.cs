/*
 * Edits the arguments of a DataBar visualizer expression and shows a live preview of the bar. Six
 * typed editors share one wrapper object, and an alternate-color checkbox decides whether a
 * negative color is used. GetExpression turns the editor texts into "=DataBar(...)" text with five
 * or six arguments. SetExpression loads editors from parsed arguments. Every editor change and
 * checkbox toggle calls UpdateDataBarImage, which builds a literal-valued DataBar expression from
 * cleaned-up numbers and the picture size, evaluates it, and puts the resulting image into the
 * picture box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Editors;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
    using Image = System.Drawing.Image;
    internal class DataBarPanel : DataVisualizerBasePanel
    {
        #region Controls
        private CheckBoxEx chkDataBarAlternateColor;
        /// <summary>
        /// All six editors are bound to properties of a single DataBarWrapper created in
        /// InitializeComponent, and each one's ValueChanged event redraws the preview.
        /// </summary>
        private TypedValueEditor _dataBarValue;
        private TypedValueEditor _dataBarMinimum;
        private TypedValueEditor _dataBarMaximum;
        private TypedValueEditor _dataBarZero;
        private TypedValueEditor _dataBarColor;
        private TypedValueEditor _dataBarNegativeColor;
        private PictureBox pbDataBar;
        #endregion

        public DataBarPanel(IServiceProvider provider, IExpressionEvaluatorService expressionEvaluator) : base(provider, expressionEvaluator)
        {
            InitializeComponent();
            // Runs after InitializeComponent so the editors and picture box exist, and draws an
            // initial preview before any edit happens.
            UpdateDataBarImage();
        }

        /// <summary>
        /// Each editor text goes through ConvertToExpression: a leading "=" is stripped and
        /// unusable text becomes a quoted literal. Invariant culture keeps the argument separators
        /// as commas.
        /// </summary>
        public override string GetExpression()
        {
            // The negative color is emitted as a sixth argument only while the checkbox is on;
            // otherwise that editor's value is ignored.
            if (chkDataBarAlternateColor.Checked)
            {
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "=DataBar({0},{1},{2},{3},{4},{5})",
                    ConvertToExpression((string)_dataBarValue.ValueAsExpression),
                    ConvertToExpression((string)_dataBarMinimum.ValueAsExpression),
                    ConvertToExpression((string)_dataBarMaximum.ValueAsExpression),
                    ConvertToExpression((string)_dataBarZero.ValueAsExpression),
                    ConvertToExpression((string)_dataBarColor.ValueAsExpression),
                    ConvertToExpression((string)_dataBarNegativeColor.ValueAsExpression));
            }

            return string.Format(
                CultureInfo.InvariantCulture,
                "=DataBar({0},{1},{2},{3},{4})",
                ConvertToExpression((string)_dataBarValue.ValueAsExpression),
                ConvertToExpression((string)_dataBarMinimum.ValueAsExpression),
                ConvertToExpression((string)_dataBarMaximum.ValueAsExpression),
                ConvertToExpression((string)_dataBarZero.ValueAsExpression),
                ConvertToExpression((string)_dataBarColor.ValueAsExpression));
        }

        /// <summary>
        /// Indexes 0 to 4 are read without a length check, so callers must pass at least five
        /// arguments. Constant color arguments are evaluated first, so the color editors receive a
        /// value rather than an expression.
        /// </summary>
        public override void SetExpression(ExpressionInfo[] arguments, string name)
        {
            _dataBarValue.Value = _dataBarValue.ConvertFromSafely(arguments[0], out var msg);
            _dataBarMinimum.Value = _dataBarMinimum.ConvertFromSafely(arguments[1], out _);
            _dataBarMaximum.Value = _dataBarMaximum.ConvertFromSafely(arguments[2], out _);
            _dataBarZero.Value = _dataBarZero.ConvertFromSafely(arguments[3], out _);
            _dataBarColor.Value = _dataBarColor.ConvertFromSafely(arguments[4].IsConstant ? arguments[4].EvalConst() : arguments[4], out _);
            // An eight-argument call has the preview layout, with width and height at 5 and 6, so
            // the negative color comes from index 7. A six-argument call has it at index 5. Any
            // other count turns the alternate color off.
            if (arguments.Length == 8)
            {
                chkDataBarAlternateColor.Checked = true;
                _dataBarNegativeColor.Value = _dataBarNegativeColor.ConvertFromSafely(arguments[7].IsConstant ? arguments[7].EvalConst() : arguments[7], out _);
            }
            else if (arguments.Length == 6)
            {
                chkDataBarAlternateColor.Checked = true;
                _dataBarNegativeColor.Value = _dataBarNegativeColor.ConvertFromSafely(arguments[5].IsConstant ? arguments[5].EvalConst() : arguments[5], out _);
            }
            else
                chkDataBarAlternateColor.Checked = false;

            // Redraws even when Checked did not change, because in that case CheckedChanged would
            // not have fired.
            UpdateDataBarImage();
        }

        private void ValueChanged(object sender, EventArgs e)
        {
            UpdateDataBarImage();
        }

        private void chkDataBarAlternateColor_CheckedChanged(object sender, EventArgs e)
        {
            UpdateDataBarImage();
        }

        /// <summary>
        /// Unparsable or inconsistent numbers are replaced with defaults so the preview can always
        /// be drawn. The negative-color editor is enabled only while the checkbox is on.
        /// </summary>
        private void UpdateDataBarImage()
        {
            _dataBarNegativeColor.Enabled = chkDataBarAlternateColor.Checked;

            float value, zero, max;

            if (float.TryParse((string)_dataBarMinimum.ValueAsExpression, out var min) == false)
            {
                min = 0;
            }

            if (float.TryParse((string)_dataBarMaximum.ValueAsExpression, out max) == false)
            {
                // With no usable maximum, the range spans 100 from the minimum: a blank minimum
                // and maximum give 0 to 100.
                max = min + 100f;
            }

            // Swaps reversed bounds. For example, minimum 200 and maximum 10 become 10 and 200.
            if (min > max)
            {
                var t = max;
                max = min;
                min = t;
            }

            if (float.TryParse((string)_dataBarValue.ValueAsExpression, out value) == false)
            {
                value = ((max - min) * 0.5f) + min;
            }

            // A missing or out-of-range value is drawn at the midpoint. For 10 to 200 that is (190
            // * 0.5) + 10 = 105.
            if (value < min || value > max)
            {
                value = ((max - min) * 0.5f) + min;
            }

            if (float.TryParse((string)_dataBarZero.ValueAsExpression, out zero) == false)
            {
                zero = 0;
            }

            string expression;
            // All numbers are passed as quoted literals, and the size is given in inches at 96
            // pixels per inch: a 192 x 24 picture box becomes "2in" and "0.25in". Color texts are
            // inserted as they stand.
            if (chkDataBarAlternateColor.Checked)
            {
                expression = string.Format(
                CultureInfo.InvariantCulture,
                "=DataBar(\"{0}\",\"{1}\",\"{2}\",\"{3}\",\"{4}\",\"{5}in\",\"{6}in\",\"{7}\")",
                value,
                min,
                max,
                zero,
                _dataBarColor.ValueAsExpression,
                pbDataBar.Width / 96f,
                pbDataBar.Height / 96f,
                _dataBarNegativeColor.ValueAsExpression);
            }
            else
            {
                expression = string.Format(
                CultureInfo.InvariantCulture,
                "=DataBar(\"{0}\",\"{1}\",\"{2}\",\"{3}\",\"{4}\",\"{5}in\",\"{6}in\")",
                value,
                min,
                max,
                zero,
                _dataBarColor.ValueAsExpression,
                pbDataBar.Width / 96f,
                pbDataBar.Height / 96f);
            }

            // The result is either a DataVisualizerInfo rendered at the box size and 96 DPI, or a
            // byte array holding image data. A null result leaves the previous image in place.
            var evaluated = _expressionEvaluator.Evaluate(ExpressionInfo.FromString(expression));

            if (evaluated is DataVisualizerInfo dvinfo)
            {
                pbDataBar.Image = Image.FromStream(dvinfo.GetImage(pbDataBar.Width, pbDataBar.Height, 96f, 96f).Stream);
            }
            else if (evaluated != null)
            {
                pbDataBar.Image = Image.FromStream(new MemoryStream((byte[])evaluated));
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(DataVisualizerForm));
            this.chkDataBarAlternateColor = new CheckBoxEx(this._serviceProvider);
            var wrapper = new DataBarWrapper();
            this._dataBarValue = new TypedValueEditor(
                this._serviceProvider,
                LayoutStyle.LabelAbove,
                CommonResources.DataVisualizerFormDataBarValueLabel,
                wrapper,
                nameof(DataBarWrapper.Value));

            this._dataBarMinimum = new TypedValueEditor(
                this._serviceProvider,
                LayoutStyle.LabelAbove,
                CommonResources.DataVisualizerFormDataBarMinimumLabel,
                wrapper,
                nameof(DataBarWrapper.Minimum));

            this._dataBarMaximum = new TypedValueEditor(
                this._serviceProvider,
                LayoutStyle.LabelAbove,
                CommonResources.DataVisualizerFormDataBarMaximumLabel,
                wrapper,
                nameof(DataBarWrapper.Maximum));

            this._dataBarZero = new TypedValueEditor(
                this._serviceProvider,
                LayoutStyle.LabelAbove,
                CommonResources.DataVisualizerFormDataBarZeroValueLabel,
                wrapper,
                nameof(DataBarWrapper.Zero));

            this._dataBarColor = new TypedValueEditor(
                this._serviceProvider,
                LayoutStyle.LabelAbove,
                CommonResources.DataVisualizerFormDataBarColorLabel,
                wrapper,
                nameof(DataBarWrapper.Color));

            this._dataBarNegativeColor = new TypedValueEditor(
                this._serviceProvider,
                LayoutStyle.LabelAbove,
                CommonResources.DataVisualizerFormDataBarAlternateColorLabel,
                wrapper,
                nameof(DataBarWrapper.NegativeColor));

            this.pbDataBar = new PictureBox();
            this.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbDataBar)).BeginInit();
            // tlpDataBar
            resources.ApplyResources(this, "tlpDataBar");
            this.Controls.Add(this.pbDataBar, 0, 0);
            this.Name = "tlpDataBar";
            this.Controls.Add(this._dataBarValue, 0, 1);
            this.Controls.Add(this._dataBarMinimum, 0, 2);
            this.Controls.Add(this._dataBarZero, 0, 3);
            this.Controls.Add(this._dataBarMaximum, 0, 4);
            this.Controls.Add(this._dataBarColor, 0, 5);
            this.Controls.Add(this.chkDataBarAlternateColor, 0, 6);
            this.Controls.Add(this._dataBarNegativeColor, 0, 7);

            // 
            // pbDataBar
            // 
            this.pbDataBar.BackColor = System.Drawing.Color.White;
            this.pbDataBar.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.pbDataBar, "pbDataBar");
            this.pbDataBar.Name = "_pbDataBar";
            this.pbDataBar.TabStop = false;
            // 
            // chkDataBarAlternateColor
            // 
            resources.ApplyResources(this.chkDataBarAlternateColor, "chkDataBarAlternateColor");
            this.chkDataBarAlternateColor.Indentions = 0;
            this.chkDataBarAlternateColor.Name = "_chkDataBarAlternateColor";
            this.chkDataBarAlternateColor.Text = CommonResources.DataVisualizerFormUseAlternateColorLabel;
            this.chkDataBarAlternateColor.UseVisualStyleBackColor = true;
            this.chkDataBarAlternateColor.CheckedChanged += new System.EventHandler(this.chkDataBarAlternateColor_CheckedChanged);
            // 
            // _dataBarValue
            // 
            this._dataBarValue.Indentions = 0;
            resources.ApplyResources(this._dataBarValue, "_dataBarValue");
            this._dataBarValue.Name = "_dataBarValue";
            this._dataBarValue.ValueChanged += new System.EventHandler(this.ValueChanged);
            // 
            // _dataBarMinimum
            // 
            this._dataBarMinimum.Indentions = 0;
            resources.ApplyResources(this._dataBarMinimum, "_dataBarMinimum");
            this._dataBarMinimum.Name = "_dataBarMinimum";
            this._dataBarMinimum.ValueChanged += new System.EventHandler(this.ValueChanged);
            // 
            // _dataBarMaximum
            // 
            this._dataBarMaximum.Indentions = 0;
            resources.ApplyResources(this._dataBarMaximum, "_dataBarMaximum");
            this._dataBarMaximum.Name = "_dataBarMaximum";
            this._dataBarMaximum.ValueChanged += new System.EventHandler(this.ValueChanged);
            // 
            // _dataBarZero
            // 
            this._dataBarZero.Indentions = 0;
            resources.ApplyResources(this._dataBarZero, "_dataBarZero");
            this._dataBarZero.Name = "_dataBarZero";
            this._dataBarZero.ValueChanged += new System.EventHandler(this.ValueChanged);
            // 
            // _dataBarColor
            // 
            this._dataBarColor.Indentions = 0;
            resources.ApplyResources(this._dataBarColor, "_dataBarColor");
            this._dataBarColor.Name = "_dataBarColor";
            this._dataBarColor.ValueChanged += new System.EventHandler(this.ValueChanged);
            // 
            // _dataBarNegativeColor
            // 
            this._dataBarNegativeColor.Indentions = 0;
            resources.ApplyResources(this._dataBarNegativeColor, "_dataBarNegativeColor");
            this._dataBarNegativeColor.Name = "_dataBarNegativeColor";
            this._dataBarNegativeColor.ValueChanged += new System.EventHandler(this.ValueChanged);

            this.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbDataBar)).EndInit();
        }

        #endregion

    }
}
