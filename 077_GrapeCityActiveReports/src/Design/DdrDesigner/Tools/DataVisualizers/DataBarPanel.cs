/*
 * Edits the data bar visualizer expression and shows a live preview of it. SetExpression loads
 * parsed arguments into the editors, and GetExpression writes them back as "=DataBar(...)"
 * expression text. Every editor change or checkbox toggle runs UpdateDataBarImage, which builds a
 * second DataBar expression from plain numbers, evaluates it with the shared evaluator and puts
 * the resulting picture into the preview box. The negative color editor counts only while the
 * alternate color checkbox is ticked, both in the written expression and in the preview.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
    internal class DataBarPanel : DataVisualizerBasePanel
    {
        private CheckBoxEx chkDataBarAlternateColor;
        private TypedValueEditor _dataBarValue;
        private TypedValueEditor _dataBarMinimum;
        private TypedValueEditor _dataBarMaximum;
        private TypedValueEditor _dataBarZero;
        private TypedValueEditor _dataBarColor;
        private TypedValueEditor _dataBarNegativeColor;
        private PictureBox pbDataBar;

        /// <summary>
        /// InitializeComponent has to run first, because the preview step reads the editors and the
        /// picture box size that it creates.
        /// </summary>
        public DataBarPanel(IServiceProvider serviceProviderDesigner, IExpressionEvaluatorService expressionEvaluator) : base(serviceProviderDesigner, expressionEvaluator)
        {
            InitializeComponent();
            UpdateDataBarImage();
        }

        /// <summary>
        /// Emits six arguments when the alternate color is ticked and five otherwise. Each editor
        /// value goes through ConvertToExpression, so an entry starting with "=" is inlined as an
        /// expression and other text may be quoted as a string literal.
        /// </summary>
        public override string GetExpression()
        {
            if (chkDataBarAlternateColor.Checked)
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "=DataBar({0},{1},{2},{3},{4},{5})",
                    ConvertToExpression((string)_dataBarValue.ValueAsExpression),
                    ConvertToExpression((string)_dataBarMinimum.ValueAsExpression),
                    ConvertToExpression((string)_dataBarMaximum.ValueAsExpression),
                    ConvertToExpression((string)_dataBarZero.ValueAsExpression),
                    ConvertToExpression((string)_dataBarColor.ValueAsExpression),
                    ConvertToExpression((string)_dataBarNegativeColor.ValueAsExpression));
            }
            else
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "=DataBar({0},{1},{2},{3},{4})",
                    ConvertToExpression((string)_dataBarValue.ValueAsExpression),
                    ConvertToExpression((string)_dataBarMinimum.ValueAsExpression),
                    ConvertToExpression((string)_dataBarMaximum.ValueAsExpression),
                    ConvertToExpression((string)_dataBarZero.ValueAsExpression),
                    ConvertToExpression((string)_dataBarColor.ValueAsExpression));
            }
        }

        /// <summary>
        /// Expects at least five arguments in the order value, minimum, maximum, zero, color.
        /// Conversion errors are dropped, and each editor takes whatever ConvertFromSafely returns.
        /// </summary>
        public override void SetExpression(ExpressionInfo[] exps, string binding = null)
        {
            string error;
            _dataBarValue.Value = _dataBarValue.ConvertFromSafely(exps[0], out error);
            _dataBarMinimum.Value = _dataBarMinimum.ConvertFromSafely(exps[1], out error);
            _dataBarMaximum.Value = _dataBarMaximum.ConvertFromSafely(exps[2], out error);
            _dataBarZero.Value = _dataBarZero.ConvertFromSafely(exps[3], out error);
            // A constant color is evaluated first, so the editor receives its value rather than
            // the expression.
            _dataBarColor.Value = _dataBarColor.ConvertFromSafely(exps[4].IsConstant ? exps[4].EvalConst() : exps[4], out error);
            // The argument count decides the negative color: with eight arguments it is the last
            // one at index 7, with six it is index 5. Any other count unticks the checkbox and
            // leaves the negative color editor as it was.
            if (exps.Length == 8)
            {
                this.chkDataBarAlternateColor.Checked = true;
                _dataBarNegativeColor.Value = _dataBarNegativeColor.ConvertFromSafely(exps[7].IsConstant ? exps[7].EvalConst() : exps[7], out error);
            }
            else if (exps.Length == 6)
            {
                this.chkDataBarAlternateColor.Checked = true;
                _dataBarNegativeColor.Value = _dataBarNegativeColor.ConvertFromSafely(exps[5].IsConstant ? exps[5].EvalConst() : exps[5], out error);
            }
            else
            {
                this.chkDataBarAlternateColor.Checked = false;
            }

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
        /// Uses numbers parsed from the editors in place of their expressions, and any editor that
        /// does not parse as a float gets a default.
        /// </summary>
        private void UpdateDataBarImage()
        {
            _dataBarNegativeColor.Enabled = this.chkDataBarAlternateColor.Checked;

            float currentValue, zeroValue;

            // A blank or non-numeric minimum falls back to 0, and a missing maximum to minimum
            // plus 100, so a minimum of 200 with a blank maximum gives the range 200 to 300.
            if (!float.TryParse((string)_dataBarMinimum.ValueAsExpression, out float minValue))
            {
                minValue = 0;
            }

            if (!float.TryParse((string)_dataBarMaximum.ValueAsExpression, out float maxValue))
            {
                maxValue = minValue + 100;
            }

            // Swaps reversed bounds, so minimum 10 and maximum 5 become 5 and 10.
            if (minValue > maxValue)
            {
                float val = maxValue;

                maxValue = minValue;

                minValue = val;
            }

            // A value that doesn't parse or lies outside the range is shown at the midpoint, so a
            // range of 0 to 100 gives 50.
            if (!float.TryParse((string)_dataBarValue.ValueAsExpression, out currentValue))
            {
                currentValue = (maxValue - minValue) * .5f + minValue;
            }

            if ((currentValue < minValue) || (currentValue > maxValue))
            {
                currentValue = (maxValue - minValue) * .5f + minValue;
            }

            if (!float.TryParse((string)_dataBarZero.ValueAsExpression, out zeroValue))
            {
                zeroValue = 0;
            }

            string formatString;

            // The size arguments convert the picture box pixels to inches at 96 per inch, so a 192
            // by 24 box is passed as "2in" and "0.25in". The invariant culture keeps the decimal
            // point a dot.
            if (this.chkDataBarAlternateColor.Checked)
            {
                formatString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "=DataBar(\"{0}\",\"{1}\",\"{2}\",\"{3}\",\"{4}\",\"{5}in\",\"{6}in\",\"{7}\")",
                    currentValue, minValue, maxValue, zeroValue, _dataBarColor.ValueAsExpression, (float)this.pbDataBar.Width / 96, (float)this.pbDataBar.Height / 96, this._dataBarNegativeColor.ValueAsExpression);
            }
            else
            {
                formatString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "=DataBar(\"{0}\",\"{1}\",\"{2}\",\"{3}\",\"{4}\",\"{5}in\",\"{6}in\")",
                    currentValue, minValue, maxValue, zeroValue, _dataBarColor.ValueAsExpression, (float)this.pbDataBar.Width / 96, (float)this.pbDataBar.Height / 96);
            }

            var dataBarObj = _expressionEvaluator.Evaluate(ExpressionInfo.FromString(formatString));

            // A DataVisualizerInfo is rendered to an image stream at the box's own pixel size and
            // 96 dpi. Any other non-null result is read as the bytes of an encoded image, and a
            // null result leaves the old picture in place.
            if (dataBarObj is DataVisualizerInfo dataBarInfo)
            {
                var memoryStream = dataBarInfo.GetImage(this.pbDataBar.Width, this.pbDataBar.Height, 96, 96).Stream;

                this.pbDataBar.Image = System.Drawing.Image.FromStream(memoryStream);
            }
            else if (dataBarObj != null)
            {
                this.pbDataBar.Image = System.Drawing.Image.FromStream(new MemoryStream((byte[])dataBarObj));
            }
        }

        /// <summary>
        /// Each editor is bound by property name to one shared DataBarWrapper, and its ValueChanged
        /// event redraws the preview. The table puts the preview in row 0, followed by value,
        /// minimum, zero, maximum, color, the checkbox and the negative color.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataVisualizerForm));

            var wrapper = new DataBarWrapper();
            this.chkDataBarAlternateColor = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.CheckBoxEx(this._serviceProvider);
            this._dataBarValue = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(
                this._serviceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove,
                CommonResources.DataVisualizerFormDataBarValueLabel,
                wrapper, "Value");

            this._dataBarMinimum = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(
                this._serviceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove,
                CommonResources.DataVisualizerFormDataBarMinimumLabel,
                wrapper, "Minimum");

            this._dataBarMaximum = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(
                this._serviceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove,
                CommonResources.DataVisualizerFormDataBarMaximumLabel,
                wrapper, "Maximum");

            this._dataBarZero = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(
               this._serviceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove,
               CommonResources.DataVisualizerFormDataBarZeroValueLabel,
               wrapper, "Zero");

            this._dataBarColor = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(
                this._serviceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove,
                CommonResources.DataVisualizerFormDataBarColorLabel,
                wrapper, "Color");

            this._dataBarNegativeColor = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(
               this._serviceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove,
               CommonResources.DataVisualizerFormDataBarAlternateColorLabel,
               wrapper, "NegativeColor");

            this.pbDataBar = new System.Windows.Forms.PictureBox();
            this.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbDataBar)).BeginInit();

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
            // _pbDataBar
            // 
            this.pbDataBar.BackColor = System.Drawing.Color.White;
            this.pbDataBar.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.pbDataBar, "pbDataBar");
            this.pbDataBar.Name = "_pbDataBar";
            this.pbDataBar.TabStop = false;

            // 
            // _chkDataBarAlternateColor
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
            this._dataBarValue.ValueChanged += new System.EventHandler(ValueChanged);

            //
            // _dataBarMinimum
            //
            this._dataBarMinimum.Indentions = 0;
            resources.ApplyResources(this._dataBarMinimum, "_dataBarMinimum");
            this._dataBarMinimum.Name = "_dataBarMinimum";
            this._dataBarMinimum.ValueChanged += new System.EventHandler(ValueChanged);

            //
            // _dataBarMaximum
            //
            this._dataBarMaximum.Indentions = 0;
            resources.ApplyResources(this._dataBarMaximum, "_dataBarMaximum");
            this._dataBarMaximum.Name = "_dataBarMaximum";
            this._dataBarMaximum.ValueChanged += new System.EventHandler(ValueChanged);

            //
            // _dataBarZero
            //
            this._dataBarZero.Indentions = 0;
            resources.ApplyResources(this._dataBarZero, "_dataBarZero");
            this._dataBarZero.Name = "_dataBarZero";
            this._dataBarZero.ValueChanged += new System.EventHandler(ValueChanged);

            //
            // _dataBarColor
            //
            this._dataBarColor.Indentions = 0;
            resources.ApplyResources(this._dataBarColor, "_dataBarColor");
            this._dataBarColor.Name = "_dataBarColor";
            this._dataBarColor.ValueChanged += new System.EventHandler(ValueChanged);

            //
            // _dataBarNegativeColor
            //
            this._dataBarNegativeColor.Indentions = 0;
            resources.ApplyResources(this._dataBarNegativeColor, "_dataBarNegativeColor");
            this._dataBarNegativeColor.Name = "_dataBarNegativeColor";
            this._dataBarNegativeColor.ValueChanged += new System.EventHandler(ValueChanged);

            this.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbDataBar)).EndInit();
        }
    }
}
