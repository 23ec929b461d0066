/*
 * Seven editors (value, minimum, middle, maximum and a colour for each bound) share one wrapper
 * object, seeded from the report item's value. GetExpression turns their current values into a
 * ColorScale formula, and SetExpression spreads a parsed argument list back into them. Every
 * editor's ValueChanged and the middle-colour checkbox only invalidate the picture box. Its Paint
 * handler then redraws the gradient and also updates the middle editors' Enabled state, so those
 * two things always change together at paint time.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
    /// <summary>
    /// Builds ColorScale2 or ColorScale3 expressions for conditional formatting and paints a
    /// preview of the gradient.
    /// </summary>
    internal class ColorScalePanel : DataVisualizerBasePanel
    {
        /// <summary>
        /// Read only by DetermineReportItemValue while InitializeComponent builds the shared
        /// wrapper.
        /// </summary>
        private readonly ReportItem _reportItem;
        /// <summary>
        /// Its Checked state picks the three-colour or two-colour form in GetExpression, and the
        /// paint code copies it into the middle editors' Enabled flags.
        /// </summary>
        private CheckBoxEx chkColorScaleMiddleColor;
        private PictureBox pbColorScale;
        private TypedValueEditor _colorScaleValue;
        private TypedValueEditor _colorScaleMinimum;
        private TypedValueEditor _colorScaleMinimumColor;
        private TypedValueEditor _colorScaleMiddle;
        private TypedValueEditor _colorScaleMiddleColor;
        private TypedValueEditor _colorScaleMaximum;
        private TypedValueEditor _colorScaleMaximumColor;

        internal ColorScalePanel(IServiceProvider serviceProvider, IExpressionEvaluatorService evaluator, ReportItem reportItem)
            : base(serviceProvider, evaluator)
        {
            _reportItem = reportItem;
            // Must run after _reportItem is assigned, because building the wrapper reads the
            // item's value.
            InitializeComponent();
            // Requests a first paint so the preview and the middle editors' enabled state match
            // the initial checkbox state.
            pbColorScale.Invalidate();
        }

        /// <summary>
        /// Argument order is value, minimum, middle, maximum, then the colours min, middle, max;
        /// middle entries appear only when the middle colour is checked. InvariantCulture keeps
        /// number formats independent of the user's locale.
        /// </summary>
        public override string GetExpression()
        {
            // Only the checkbox decides the form: middle values typed earlier stay in their
            // editors but are left out of the two-colour formula.
            if (chkColorScaleMiddleColor.Checked)
            {
                return
                    string.Format(
                        CultureInfo.InvariantCulture, "=ColorScale3({0},{1},{2},{3},{4},{5},{6})",
                        ConvertToExpression((string)_colorScaleValue.ValueAsExpression),
                        ConvertToExpression((string)_colorScaleMinimum.ValueAsExpression),
                        ConvertToExpression((string)_colorScaleMiddle.ValueAsExpression),
                        ConvertToExpression((string)_colorScaleMaximum.ValueAsExpression),
                        ConvertToExpression((string)_colorScaleMinimumColor.ValueAsExpression),
                        ConvertToExpression((string)_colorScaleMiddleColor.ValueAsExpression),
                        ConvertToExpression((string)_colorScaleMaximumColor.ValueAsExpression));
            }
            return
                string.Format(
                    CultureInfo.InvariantCulture, "=ColorScale2({0},{1},{2},{3},{4})",
                    ConvertToExpression((string)_colorScaleValue.ValueAsExpression),
                    ConvertToExpression((string)_colorScaleMinimum.ValueAsExpression),
                    ConvertToExpression((string)_colorScaleMaximum.ValueAsExpression),
                    ConvertToExpression((string)_colorScaleMinimumColor.ValueAsExpression),
                    ConvertToExpression((string)_colorScaleMaximumColor.ValueAsExpression));
        }

        /// <summary>
        /// Expects 5 or 7 arguments in the order GetExpression writes them; any other length but 7
        /// is read as the 5-argument form.
        /// </summary>
        public override void SetExpression(ExpressionInfo[] arguments, string color)
        {
            // Worked order for 7 arguments: index 0 value, 1 minimum, 2 middle, 3 maximum, 4
            // minimum colour, 5 middle colour, 6 maximum colour; with 5 the two middle slots are
            // skipped, so the colours sit at 3 and 4.
            bool isColorScale3 = arguments.Length == 7;
            int index = 0;
            string unparsableString;
            // Each argument is converted by the editor that receives it, so the conversion follows
            // that editor's own type.
            _colorScaleValue.Value = _colorScaleValue.ConvertFromSafely(arguments[index++], out unparsableString);
            _colorScaleMinimum.Value = _colorScaleMinimum.ConvertFromSafely(arguments[index++], out unparsableString);
            // In the two-colour form the middle editors are not touched and keep whatever values
            // they held before.
            if (isColorScale3)
            {
                _colorScaleMiddle.Value = _colorScaleMiddle.ConvertFromSafely(arguments[index++], out unparsableString);
            }
            _colorScaleMaximum.Value = _colorScaleMaximum.ConvertFromSafely(arguments[index++], out unparsableString);
            _colorScaleMinimumColor.Value = _colorScaleMinimumColor.ConvertFromSafely(arguments[index++], out unparsableString);
            if (isColorScale3)
            {
                _colorScaleMiddleColor.Value = _colorScaleMiddleColor.ConvertFromSafely(arguments[index++], out unparsableString);
            }
            _colorScaleMaximumColor.Value = _colorScaleMaximumColor.ConvertFromSafely(arguments[index++], out unparsableString);
            chkColorScaleMiddleColor.Checked = isColorScale3;
            // Repaints even when the checkbox already had the state just assigned.
            pbColorScale.Invalidate();
        }

        /// <summary>
        /// Only text items have a value expression to seed the editors; other items start empty.
        /// </summary>
        private ExpressionInfo DetermineReportItemValue()
        {
            // Any item that is not a TextItem seeds the editors with an empty expression.
            if (!(_reportItem is TextItem))
            {
                return ExpressionInfo.FromString(String.Empty);
            }
            return ((TextItem)_reportItem).Value;
        }

        /// <summary>
        /// Called only from the Paint handler; the Enabled updates below mean the middle editors
        /// follow the checkbox only once a repaint happens.
        /// </summary>
        private void DrawColorScaleImage(Graphics graphics)
        {
            _colorScaleMiddle.Enabled = chkColorScaleMiddleColor.Checked;
            _colorScaleMiddleColor.Enabled = chkColorScaleMiddleColor.Checked;

            // Names that Color.FromName does not know give zero ARGB, so grey defaults are shown
            // instead of transparent.
            Color cMin = Color.FromName((string)_colorScaleMinimumColor.ValueAsExpression);
            if (cMin.IsEmpty || cMin.ToArgb() == 0)
                cMin = Color.Silver;
            Color cMid = Color.FromName((string)_colorScaleMiddleColor.ValueAsExpression);
            if (cMid.IsEmpty || cMid.ToArgb() == 0)
                cMid = Color.Gainsboro;
            Color cMax = Color.FromName((string)_colorScaleMaximumColor.ValueAsExpression);
            if (cMax.IsEmpty || cMax.ToArgb() == 0)
                cMax = Color.WhiteSmoke;
            // The client rectangle is the full area both gradient branches fill and the border
            // outlines.
            Rectangle rc = pbColorScale.ClientRectangle;
            if (chkColorScaleMiddleColor.Checked)
            {
                // With a middle colour, the left half fades min to mid and the right half fades
                // mid to max. For example, width 200 fills 0–99, then 99–199.
                rc.Width /= 2;
                using (var gradient = new System.Drawing.Drawing2D.LinearGradientBrush(rc, cMin, cMid, System.Drawing.Drawing2D.LinearGradientMode.Horizontal))
                    graphics.FillRectangle(gradient, rc);

                // The second rectangle starts one pixel before the first one's edge; the brush is
                // made on this rectangle before it is narrowed, so the gradient lines up with the
                // fill.
                int oldRight = rc.Right - 1;
                rc = pbColorScale.ClientRectangle;
                // With width 200, oldRight is 99, so this rectangle becomes X 99 with width 101
                // and the second brush spans 99 to 199.
                rc.Width -= oldRight - rc.Left;
                rc.X = oldRight;
                using (var gradient = new System.Drawing.Drawing2D.LinearGradientBrush(rc, cMid, cMax, System.Drawing.Drawing2D.LinearGradientMode.Horizontal))
                {
                    // Narrowed to X 100 and width 100, so the fill leaves column 99 to the first
                    // half while the brush, made on the wider rectangle, keeps its gradient
                    // starting at 99.
                    rc.Width--;
                    rc.X++;
                    graphics.FillRectangle(gradient, rc);
                }
            }
            else
            {
                // Without a middle colour, one gradient runs from the minimum colour to the
                // maximum colour across the whole width.
                using (var gradient = new System.Drawing.Drawing2D.LinearGradientBrush(rc, cMin, cMax, System.Drawing.Drawing2D.LinearGradientMode.Horizontal))
                    graphics.FillRectangle(gradient, rc);
            }
            // The border is drawn last so the gradients do not paint over it.
            ControlPaint.DrawBorder(graphics, pbColorScale.ClientRectangle, Color.Black, ButtonBorderStyle.Solid);
        }

        void chkColorScaleMiddleColor_CheckedChanged(object sender, EventArgs e)
        {
            pbColorScale.Invalidate();
        }

        /// <summary>
        /// Shared by all seven editors; any edit only schedules a repaint, and the drawing itself
        /// happens in pbColorScale_Paint.
        /// </summary>
        void ValueChanged(object sender, EventArgs e)
        {
            pbColorScale.Invalidate();
        }

        private void pbColorScale_Paint(object sender, PaintEventArgs e)
        {
            DrawColorScaleImage(e.Graphics);
        }

        /// <summary>
        /// Every editor binds to a single ColorScaleWrapper built from the item's value, so all
        /// fields read and write one shared object.
        /// </summary>
        void InitializeComponent()
        {

            var resources = new System.ComponentModel.ComponentResourceManager(typeof(DataVisualizerForm));
            this.chkColorScaleMiddleColor = new CheckBoxEx(_serviceProvider);
            var cw = new ColorScaleWrapper(DetermineReportItemValue());
            this._colorScaleValue = new TypedValueEditor(this._serviceProvider, LayoutStyle.LabelAbove, CommonResources.DataVisualizerFormColorScaleValueLabel, cw, "Value");
            this._colorScaleMinimum = new TypedValueEditor(this._serviceProvider, LayoutStyle.LabelAbove, CommonResources.DataVisualizerFormColorScaleMinimumLabel, cw, "Minimum");
            this._colorScaleMinimumColor = new TypedValueEditor(this._serviceProvider, LayoutStyle.LabelAbove, CommonResources.DataVisualizerFormColorScaleMinimumColorLabel, cw, "MinimumColor");
            this._colorScaleMiddle = new TypedValueEditor(this._serviceProvider, LayoutStyle.LabelAbove, CommonResources.DataVisualizerFormColorScaleMiddleLabel, cw, "Middle");
            this._colorScaleMiddleColor = new TypedValueEditor(this._serviceProvider, LayoutStyle.LabelAbove, CommonResources.DataVisualizerFormColorScaleMiddleColorLabel, cw, "MiddleColor");
            this._colorScaleMaximum = new TypedValueEditor(this._serviceProvider, LayoutStyle.LabelAbove, CommonResources.DataVisualizerFormColorScaleMaximumLabel, cw, "Maximum");
            this._colorScaleMaximumColor = new TypedValueEditor(this._serviceProvider, LayoutStyle.LabelAbove, CommonResources.DataVisualizerFormColorScaleMaximumColorLabel, cw, "MaximumColor");
            this.pbColorScale = new PictureBox();
            this.SuspendLayout();

            ((System.ComponentModel.ISupportInitialize)(this.pbColorScale)).BeginInit();
            resources.ApplyResources(this, "tlpColorScale");
            this.Controls.Add(this.pbColorScale, 0, 0);
            this.Name = "tlpColorScale";
            this.Controls.Add(this._colorScaleValue, 0, 1);
            this.Controls.Add(this._colorScaleMinimum, 0, 2);
            this.Controls.Add(this._colorScaleMinimumColor, 0, 3);
            this.Controls.Add(this.chkColorScaleMiddleColor, 0, 4);
            this.Controls.Add(this._colorScaleMiddle, 0, 5);
            this.Controls.Add(this._colorScaleMiddleColor, 0, 6);
            this.Controls.Add(this._colorScaleMaximum, 0, 7);
            this.Controls.Add(this._colorScaleMaximumColor, 0, 8);

            // 
            // pbColorScale
            // 
            resources.ApplyResources(this.pbColorScale, "pbColorScale");
            this.pbColorScale.Name = "_pbColorScale";
            this.pbColorScale.TabStop = false;
            this.pbColorScale.Paint += new PaintEventHandler(this.pbColorScale_Paint);
            // 
            // chkColorScaleMiddleColor
            // 
            this.chkColorScaleMiddleColor.Checked = true;
            this.chkColorScaleMiddleColor.CheckState = CheckState.Checked;
            resources.ApplyResources(this.chkColorScaleMiddleColor, "chkColorScaleMiddleColor");
            this.chkColorScaleMiddleColor.Indentions = 0;
            this.chkColorScaleMiddleColor.Name = "_chkColorScaleMiddleColor";
            this.chkColorScaleMiddleColor.Text = CommonResources.DataVisualizerFormUseMiddleColorLabel;
            this.chkColorScaleMiddleColor.UseVisualStyleBackColor = true;
            this.chkColorScaleMiddleColor.CheckedChanged += new System.EventHandler(this.chkColorScaleMiddleColor_CheckedChanged);
            // 
            // _colorScaleValue
            // 
            this._colorScaleValue.Indentions = 0;
            resources.ApplyResources(this._colorScaleValue, "_colorScaleValue");
            this._colorScaleValue.Name = "_colorScaleValue";
            this._colorScaleValue.ValueChanged += new System.EventHandler(this.ValueChanged);
            // 
            // _colorScaleMinimum
            // 
            this._colorScaleMinimum.Indentions = 0;
            resources.ApplyResources(this._colorScaleMinimum, "_colorScaleMinimum");
            this._colorScaleMinimum.Name = "_colorScaleMinimum";
            this._colorScaleMinimum.ValueChanged += new System.EventHandler(this.ValueChanged);
            // 
            // _colorScaleMinimumColor
            // 
            this._colorScaleMinimumColor.Indentions = 0;
            resources.ApplyResources(this._colorScaleMinimumColor, "_colorScaleMinimumColor");
            this._colorScaleMinimumColor.Name = "_colorScaleMinimumColor";
            this._colorScaleMinimumColor.ValueChanged += new System.EventHandler(this.ValueChanged);
            // 
            // _colorScaleMiddle
            // 
            this._colorScaleMiddle.Indentions = 0;
            resources.ApplyResources(this._colorScaleMiddle, "_colorScaleMiddle");
            this._colorScaleMiddle.Name = "_colorScaleMiddle";
            this._colorScaleMiddle.ValueChanged += new System.EventHandler(this.ValueChanged);
            // 
            // _colorScaleMiddleColor
            // 
            this._colorScaleMiddleColor.Indentions = 0;
            resources.ApplyResources(this._colorScaleMiddleColor, "_colorScaleMiddleColor");
            this._colorScaleMiddleColor.Name = "_colorScaleMiddleColor";
            this._colorScaleMiddleColor.ValueChanged += new System.EventHandler(this.ValueChanged);
            // 
            // _colorScaleMaximum
            // 
            this._colorScaleMaximum.Indentions = 0;
            resources.ApplyResources(this._colorScaleMaximum, "_colorScaleMaximum");
            this._colorScaleMaximum.Name = "_colorScaleMaximum";
            this._colorScaleMaximum.ValueChanged += new System.EventHandler(this.ValueChanged);
            // 
            // _colorScaleMaximumColor
            // 
            this._colorScaleMaximumColor.Indentions = 0;
            resources.ApplyResources(this._colorScaleMaximumColor, "_colorScaleMaximumColor");
            this._colorScaleMaximumColor.Name = "_colorScaleMaximumColor";
            this._colorScaleMaximumColor.ValueChanged += new System.EventHandler(this.ValueChanged);

            this.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbColorScale)).EndInit();
        }
    }
}
