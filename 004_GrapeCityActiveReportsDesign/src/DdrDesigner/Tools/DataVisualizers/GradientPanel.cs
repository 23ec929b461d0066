/*
 * Edits a Gradient visualizer's three arguments, a gradient type and two colors, held in a
 * GradientWrapper. Three property editors bind to that wrapper by property name, with a preview
 * box above them. SetExpression parses arguments into the wrapper and refreshes the editors,
 * GetExpression formats the wrapper back into a =Gradient(...) expression, and each paint of the
 * preview draws the wrapper's current values with a brush from CreateGradientBrush.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Globalization;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.Core.Rendering;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
    internal class GradientPanel : DataVisualizerBasePanel
    {
        private PictureBox _pbGradient;
        private TypedValueEditor _gradientType;
        private TypedValueEditor _color1;
        private TypedValueEditor _color2;
        private GradientWrapper _gradientWrapper;

        #region Private methods

        /// <summary>
        /// Returns null for a type not listed here. The circle types use an ellipse whose diameter
        /// is the rectangle's diagonal, so it spans the whole box: for a 223 by 50 preview that is
        /// about 228.5, centered at (111, 25) because the halves use integer division.
        /// </summary>
        private Brush CreateGradientBrush(Rectangle rect, GradientType dt, Color sampleColor1, Color sampleColor2)
        {
            Brush result = null;
            float circleDiagonal;
            switch (dt)
            {
                case GradientType.LeftRight:
                    result = new LinearGradientBrush(rect, sampleColor1, sampleColor2, LinearGradientMode.Horizontal);
                    break;
                case GradientType.TopBottom:
                    result = new LinearGradientBrush(rect, sampleColor1, sampleColor2, LinearGradientMode.Vertical);
                    break;
                case GradientType.Circle:
                case GradientType.DarkCircle:
                    circleDiagonal = (float)Math.Sqrt(rect.Width * rect.Width + rect.Height * rect.Height);
                    var circlePath = new System.Drawing.Drawing2D.GraphicsPath();
                    var circleCenter = new PointF(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
                    circlePath.AddEllipse(circleCenter.X - circleDiagonal / 2, circleCenter.Y - circleDiagonal / 2, circleDiagonal, circleDiagonal);
                    var path = new System.Drawing.Drawing2D.PathGradientBrush(circlePath);
                    path.CenterPoint = circleCenter;
                    // DarkCircle puts the first color at the center and the second at the rim, and
                    // Circle swaps them.
                    path.CenterColor = dt == GradientType.DarkCircle ? sampleColor1 : sampleColor2;
                    path.SurroundColors = new Color[] { dt == GradientType.DarkCircle ? sampleColor2 : sampleColor1 };
                    result = path;
                    break;
                case GradientType.DiagonalLeft:
                    result = new LinearGradientBrush(rect, sampleColor1, sampleColor2, LinearGradientMode.ForwardDiagonal);
                    break;
                case GradientType.DiagonalRight:
                    result = new LinearGradientBrush(rect, sampleColor1, sampleColor2, LinearGradientMode.BackwardDiagonal);
                    ((LinearGradientBrush)result).RotateTransform(180f);
                    break;
            }
            return result;
        }
        #endregion

        #region Public methods

        public GradientPanel(IServiceProvider provider, IExpressionEvaluatorService expressionEvaluator) : base(provider, expressionEvaluator)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Invariant culture keeps the formatted text independent of the user's locale, and the
        /// type is written by its enum name.
        /// </summary>
        public override string GetExpression()
        {
            return string.Format(CultureInfo.InvariantCulture, "=Gradient({0},{1},{2})", ConvertToExpression(_gradientWrapper.GradientType.ToString()), ConvertToExpression(_gradientWrapper.Color1), ConvertToExpression(_gradientWrapper.Color2));
        }

        /// <summary>
        /// Needs at least three arguments. A constant argument is evaluated first, and any other is
        /// passed as the expression itself. A type that converts to null, or to an undefined value
        /// such as (GradientType)99, becomes LeftRight rather than the wrapper's TopBottom default.
        /// A color whose result is not an ExpressionInfo becomes null. Editors are refreshed after
        /// the wrapper is filled, then the preview is redrawn.
        /// </summary>
        public override void SetExpression(ExpressionInfo[] arguments, string functionName = null)
        {
            _gradientWrapper.GradientType = (_gradientType.ConvertFromSafely(arguments[0].IsConstant ? arguments[0].EvalConst() : (object)arguments[0], out _) as GradientType?) ?? GradientType.LeftRight;
            if (!Enum.IsDefined(typeof(GradientType), _gradientWrapper.GradientType))
                _gradientWrapper.GradientType = GradientType.LeftRight;
            _gradientWrapper.Color1 = _color1.ConvertFromSafely(arguments[1].IsConstant ? arguments[1].EvalConst() : (object)arguments[1], out _) as ExpressionInfo;
            _gradientWrapper.Color2 = _color2.ConvertFromSafely(arguments[2].IsConstant ? arguments[2].EvalConst() : (object)arguments[2], out _) as ExpressionInfo;
            _gradientType.UpdateValue();
            _color1.UpdateValue();
            _color2.UpdateValue();
            _pbGradient.Invalidate();
        }

        /// <summary>
        /// White and Black are the fallbacks when a color cannot be resolved, matching the
        /// wrapper's defaults.
        /// </summary>
        private void DrawGradient(Graphics g)
        {
            g.FillRectangle(CreateGradientBrush(_pbGradient.ClientRectangle, _gradientWrapper.GradientType, ExpressionToColor(_gradientWrapper.Color1, Color.White), ExpressionToColor(_gradientWrapper.Color2, Color.Black)), _pbGradient.ClientRectangle);
            ControlPaint.DrawBorder(g, _pbGradient.ClientRectangle, Color.Black, ButtonBorderStyle.Solid);
        }

        private void pbColorScale_Paint(object sender, PaintEventArgs e)
        {
            DrawGradient(e.Graphics);
        }

        private void ValueChanged(object sender, EventArgs e)
        {
            _pbGradient.Invalidate();
        }

        /// <summary>
        /// The wrapper is built before the editors because each editor binds to one of its
        /// properties by name. Rows 0 to 3 of column 0 hold the preview, type, first color and
        /// second color, and a change in any editor repaints the preview.
        /// </summary>
        private void InitializeComponent()
        {
            AutoSize = true;
            Dock = DockStyle.Fill;
            _gradientWrapper = new GradientWrapper();
            _gradientType = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, CommonResources.DataVisualizerFormGradientTypeLabel, _gradientWrapper, nameof(GradientWrapper.GradientType));
            _color1 = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, CommonResources.DataVisualizerFormGradientColor1Label, _gradientWrapper, nameof(GradientWrapper.Color1));
            _color2 = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, CommonResources.DataVisualizerFormGradientColor2Label, _gradientWrapper, nameof(GradientWrapper.Color2));
            _pbGradient = new PictureBox();
            SuspendLayout();
            (_pbGradient as System.ComponentModel.ISupportInitialize).BeginInit();
            Controls.Add(_pbGradient, 0, 0);
            Controls.Add(_gradientType, 0, 1);
            Controls.Add(_color1, 0, 2);
            Controls.Add(_color2, 0, 3);
            _pbGradient.Location = new Point(24, 7);
            _pbGradient.Size = new Size(223, 50);
            _pbGradient.Margin = new Padding(24, 7, 0, 0);
            _pbGradient.Paint += new PaintEventHandler(pbColorScale_Paint);
            _gradientType.Indentions = 0;
            _gradientType.Location = new Point(15, 64);
            _gradientType.Margin = new Padding(24, 0, 0, 0);
            _gradientType.Size = new Size(223, 48);
            _gradientType.ValueChanged += new EventHandler(ValueChanged);
            _color1.Indentions = 0;
            _color1.Location = new Point(15, 105);
            _color1.Margin = new Padding(24, 0, 0, 0);
            _color1.Size = new Size(223, 48);
            _color1.ValueChanged += new EventHandler(ValueChanged);
            _color2.Indentions = 0;
            _color2.Location = new Point(15, 146);
            _color2.Margin = new Padding(24, 0, 0, 0);
            _color2.Size = new Size(223, 48);
            _color2.ValueChanged += new EventHandler(ValueChanged);
            ResumeLayout(false);
            (_pbGradient as System.ComponentModel.ISupportInitialize).EndInit();
        }

        #endregion
    }
}
