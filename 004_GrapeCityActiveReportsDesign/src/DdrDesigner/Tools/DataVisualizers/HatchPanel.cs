/*
 * Edits a Hatch visualizer the same way as the gradient editor: a HatchWrapper holds the hatch
 * style and two colors, three bound editors change it, and a preview box refills itself with a
 * HatchBrush on every paint. SetExpression fills the wrapper from parsed arguments, and
 * GetExpression writes =Hatch(style,color1,color2) back.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.Core.Rendering;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
    internal class HatchPanel : DataVisualizerBasePanel
    {
        private PictureBox _pbHatch;
        private TypedValueEditor _hatchStyle;
        private TypedValueEditor _color1;
        private TypedValueEditor _color2;
        private HatchWrapper _hatchWrapper;

        #region Public methods

        public HatchPanel(IServiceProvider provider, IExpressionEvaluatorService expressionEvaluator) : base(provider, expressionEvaluator)
        {
            InitializeComponent();
        }

        public override string GetExpression()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "=Hatch({0},{1},{2})", ConvertToExpression(_hatchWrapper.HatchStyle.ToString()), ConvertToExpression(_hatchWrapper.Color1), ConvertToExpression(_hatchWrapper.Color2));
        }

        /// <summary>
        /// Reads arguments 0 to 2 as the style, first color and second color. A style that converts
        /// to null or to an undefined HatchStyle becomes Cross, the same value the wrapper starts
        /// with. Editors are refreshed after the wrapper is filled so they show the parsed values.
        /// </summary>
        public override void SetExpression(ExpressionInfo[] arguments, string functionName = null)
        {
            _hatchWrapper.HatchStyle = (_hatchStyle.ConvertFromSafely(arguments[0].IsConstant ? arguments[0].EvalConst() : (object)arguments[0], out _) as HatchStyle?) ?? HatchStyle.Cross;
            if (!Enum.IsDefined(typeof(HatchStyle), _hatchWrapper.HatchStyle))
                _hatchWrapper.HatchStyle = HatchStyle.Cross;
            _hatchWrapper.Color1 = _color1.ConvertFromSafely(arguments[1].IsConstant ? arguments[1].EvalConst() : (object)arguments[1], out _) as ExpressionInfo;
            _hatchWrapper.Color2 = _color2.ConvertFromSafely(arguments[2].IsConstant ? arguments[2].EvalConst() : (object)arguments[2], out _) as ExpressionInfo;
            _hatchStyle.UpdateValue();
            _color1.UpdateValue();
            _color2.UpdateValue();
            _pbHatch.Invalidate();
        }
        /// <summary>
        /// Color1 is the hatch line color and Color2 the background, falling back to White and
        /// Black when they cannot be resolved.
        /// </summary>
        private void DrawHatch(System.Drawing.Graphics g)
        {
            g.FillRectangle(new HatchBrush(_hatchWrapper.HatchStyle, ExpressionToColor(_hatchWrapper.Color1, System.Drawing.Color.White), ExpressionToColor(_hatchWrapper.Color2, System.Drawing.Color.Black)), _pbHatch.ClientRectangle);
            ControlPaint.DrawBorder(g, _pbHatch.ClientRectangle, System.Drawing.Color.Black, ButtonBorderStyle.Solid);
        }

        private void pbColorScale_Paint(object sender, PaintEventArgs e)
        {
            DrawHatch(e.Graphics);
        }

        private void ValueChanged(object sender, EventArgs e)
        {
            _pbHatch.Invalidate();
        }

        /// <summary>
        /// The wrapper is built first because each editor binds to one of its properties by name.
        /// Rows 0 to 3 hold the preview, style, Color1 and Color2, and every editor's change
        /// repaints the preview.
        /// </summary>
        private void InitializeComponent()
        {
            AutoSize = true;
            Dock = DockStyle.Fill;
            _hatchWrapper = new HatchWrapper();
            _hatchStyle = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, CommonResources.DataVisualizerFormHatchStyleLabel, _hatchWrapper, nameof(HatchWrapper.HatchStyle));
            _color1 = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, CommonResources.DataVisualizerFormHatchColor1Label, _hatchWrapper, nameof(HatchWrapper.Color1));
            _color2 = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, CommonResources.DataVisualizerFormHatchColor2Label, _hatchWrapper, nameof(HatchWrapper.Color2));
            _pbHatch = new PictureBox();
            SuspendLayout();
            (_pbHatch as System.ComponentModel.ISupportInitialize).BeginInit();
            Controls.Add(_pbHatch, 0, 0);
            Controls.Add(_hatchStyle, 0, 1);
            Controls.Add(_color1, 0, 2);
            Controls.Add(_color2, 0, 3);
            _pbHatch.Location = new System.Drawing.Point(24, 7);
            _pbHatch.Size = new System.Drawing.Size(223, 50);
            _pbHatch.Margin = new Padding(24, 7, 0, 0);
            _pbHatch.Paint += new PaintEventHandler(pbColorScale_Paint);
            _hatchStyle.Indentions = 0;
            _hatchStyle.Location = new System.Drawing.Point(15, 64);
            _hatchStyle.Margin = new Padding(24, 0, 0, 0);
            _hatchStyle.Size = new System.Drawing.Size(223, 48);
            _hatchStyle.ValueChanged += new EventHandler(ValueChanged);
            _color1.Indentions = 0;
            _color1.Location = new System.Drawing.Point(15, 105);
            _color1.Margin = new Padding(24, 0, 0, 0);
            _color1.Size = new System.Drawing.Size(223, 48);
            _color1.ValueChanged += new EventHandler(ValueChanged);
            _color2.Indentions = 0;
            _color2.Location = new System.Drawing.Point(15, 146);
            _color2.Margin = new Padding(24, 0, 0, 0);
            _color2.Size = new System.Drawing.Size(223, 48);
            _color2.ValueChanged += new EventHandler(ValueChanged);
            ResumeLayout(false);
            (_pbHatch as System.ComponentModel.ISupportInitialize).EndInit();
        }

        #endregion
    }
}
