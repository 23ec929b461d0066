/*
 * Edits a Gradient call through three editors (gradient type and two colors) that all write into
 * one shared GradientWrapper, and previews the result in a picture box. SetExpression loads call
 * arguments into the wrapper, refreshes the editors and invalidates the box. Painting then reads
 * the wrapper, turns the color expressions into colors and fills the box with a brush chosen by
 * type. GetExpression also reads the wrapper, not the editors, so the wrapper is the single store
 * of state. InitializeComponent must run first because it creates that wrapper.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using System.Globalization;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
    /// <summary>
    /// Editor panel for the Gradient function. The preview is painted directly with GDI+ brushes
    /// rather than through the evaluator.
    /// </summary>
    internal class GradientPanel : DataVisualizerBasePanel
    {
        /// <summary>
        /// Preview surface, fixed at 223 by 50 pixels and drawn only by the Paint handler.
        /// </summary>
        private PictureBox _pbGradient;

        private TypedValueEditor _gradientType;
        private TypedValueEditor _color1;
        private TypedValueEditor _color2;

        /// <summary>
        /// Shared by all three editors through their property names, and read by GetExpression,
        /// SetExpression and DrawGradient.
        /// </summary>
        private GradientWrapper _gradientWrapper;

        /// <summary>
        /// Returns null for a GradientType that has no case here.
        /// </summary>
        private Brush CreateGradientBrush(Rectangle rectangle, GradientType gradientType, Color color1, Color color2)
        {
            // Stays null when the switch has no case for the value.
            Brush result = null;

            switch (gradientType)
            {
                case GradientType.DiagonalUp:
                    // BackwardDiagonal turned through 180 degrees reverses the direction of the
                    // blend.
                    var diagonalUpBrush = new LinearGradientBrush(rectangle, color1, color2, LinearGradientMode.BackwardDiagonal);
                    diagonalUpBrush.RotateTransform(180f);
                    result = diagonalUpBrush;
                    break;
                case GradientType.DiagonalDown:
                    result = new LinearGradientBrush(rectangle, color1, color2, LinearGradientMode.ForwardDiagonal);
                    break;
                case GradientType.FromCenter:
                case GradientType.FromCorner:
                    // The diameter equals the diagonal of the rectangle, so the ellipse covers
                    // every corner. For a 223 by 50 box it is about 228.5.
                    var radius = (float)Math.Sqrt(rectangle.Width * rectangle.Width + rectangle.Height * rectangle.Height);
                    // Integer division floors the half size, so a 223 wide box puts the center 111
                    // pixels from the left edge.
                    var center = new PointF(rectangle.Left + rectangle.Width / 2, rectangle.Top + rectangle.Height / 2);

                    var path = new GraphicsPath();
                    // The ellipse's bounding square has a side of that diameter and is centered on
                    // the rectangle.
                    path.AddEllipse(center.X - radius / 2, center.Y - radius / 2, radius, radius);
                    var brush = new PathGradientBrush(path);

                    brush.CenterPoint = center;
                    // FromCenter blends from color1 in the middle out to color2; FromCorner swaps
                    // the two colors.
                    brush.CenterColor = GradientType.FromCenter == gradientType ? color1 : color2;
                    // A single surround color is used for the whole ellipse edge.
                    brush.SurroundColors = new[] { GradientType.FromCenter == gradientType ? color2 : color1 };
                    result = brush;
                    break;
                case GradientType.Horizontal:
                    result = new LinearGradientBrush(rectangle, color1, color2, LinearGradientMode.Horizontal);

                    break;
                case GradientType.Vertical:
                    result = new LinearGradientBrush(rectangle, color1, color2, LinearGradientMode.Vertical);
                    break;
            }

            return result;
        }

        /// <summary>
        /// No preview call is needed here; the box draws itself on its first Paint event.
        /// </summary>
        public GradientPanel(IServiceProvider provider, IExpressionEvaluatorService expressionEvaluator) : base(provider, expressionEvaluator)
        {
            InitializeComponent();
        }

        public override string GetExpression()
        {
            // The enum name, such as Horizontal, goes through ConvertToExpression, which wraps
            // text in quotes when it does not form a usable expression.
            return string.Format(CultureInfo.InvariantCulture,
                "=Gradient({0},{1},{2})",
                ConvertToExpression(_gradientWrapper.GradientType.ToString()),
                ConvertToExpression((string)_gradientWrapper.Color1),
                ConvertToExpression((string)_gradientWrapper.Color2));
        }

        /// <summary>
        /// Undefined numeric enum values fall back to Horizontal. A null or wrong-typed conversion
        /// result becomes the enum's default value before that check runs.
        /// </summary>
        public override void SetExpression(ExpressionInfo[] arguments, string functionName = null)
        {
            // Expects at least three arguments; constant arguments are evaluated first so the
            // editor converts the value rather than the expression text.
            _gradientWrapper.GradientType = (_gradientType.ConvertFromSafely(arguments[0].IsConstant ? arguments[0].EvalConst() : arguments[0], out var msg) as GradientType?).GetValueOrDefault();
            if (!Enum.IsDefined(typeof(GradientType), _gradientWrapper.GradientType))
            {
                _gradientWrapper.GradientType = GradientType.Horizontal;
            }

            // A conversion result that is not an ExpressionInfo stores null in the wrapper.
            _gradientWrapper.Color1 = _color1.ConvertFromSafely(arguments[1].IsConstant ? arguments[1].EvalConst() : arguments[1], out _) as ExpressionInfo;
            _gradientWrapper.Color2 = _color2.ConvertFromSafely(arguments[2].IsConstant ? arguments[2].EvalConst() : arguments[2], out _) as ExpressionInfo;

            // The wrapper fields are set directly, so the editors are refreshed by hand and the
            // preview is repainted.
            _gradientType.UpdateValue();
            _color1.UpdateValue();
            _color2.UpdateValue();
            _pbGradient.Invalidate();
        }

        /// <summary>
        /// Unset or unreadable colors fall back to white for the first color and black for the
        /// second.
        /// </summary>
        private void DrawGradient(Graphics g)
        {
            // The brush is created on each paint and is not disposed here.
            g.FillRectangle(
                CreateGradientBrush(
                    _pbGradient.ClientRectangle,
                    _gradientWrapper.GradientType,
                    ExpressionToColor(_gradientWrapper.Color1, Color.White),
                    ExpressionToColor(_gradientWrapper.Color2, Color.Black)),
                _pbGradient.ClientRectangle);

            // Drawn after the fill so the border stays on top of the gradient.
            ControlPaint.DrawBorder(g, _pbGradient.ClientRectangle, Color.Black, ButtonBorderStyle.Solid);
        }

        private void pbColorScale_Paint(object sender, PaintEventArgs e)
        {
            DrawGradient(e.Graphics);
        }

        /// <summary>
        /// All three editors share this handler; the next paint reads the updated wrapper.
        /// </summary>
        private void ValueChanged(object sender, EventArgs e)
        {
            _pbGradient.Invalidate();
        }

        /// <summary>
        /// Rows follow the order of Controls.Add: preview first, then type, first color and second
        /// color.
        /// </summary>
        private void InitializeComponent()
        {
            AutoSize = true;
            Dock = DockStyle.Fill;
            _gradientWrapper = new GradientWrapper();
            _gradientType = new TypedValueEditor(
                this._serviceProvider,
                LayoutStyle.LabelAbove,
                CommonResources.DataVisualizerFormGradientTypeLabel,
                _gradientWrapper,
                nameof(GradientWrapper.GradientType));

            _color1 = new TypedValueEditor(
                this._serviceProvider,
                LayoutStyle.LabelAbove,
                CommonResources.DataVisualizerFormGradientColor1Label,
                _gradientWrapper,
                nameof(GradientWrapper.Color1));
            _color2 = new TypedValueEditor(
                this._serviceProvider,
                LayoutStyle.LabelAbove,
                CommonResources.DataVisualizerFormGradientColor2Label,
                _gradientWrapper,
                nameof(GradientWrapper.Color2));

            this._pbGradient = new PictureBox();
            SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._pbGradient)).BeginInit();

            Controls.Add(this._pbGradient, 0, 0);
            Controls.Add(this._gradientType, 0, 1);
            Controls.Add(this._color1, 0, 2);
            Controls.Add(this._color2, 0, 3);

            this._pbGradient.Location = new Point(24, 7);
            this._pbGradient.Size = new Size(223, 50);
            this._pbGradient.Margin = new Padding(24, 7, 0, 0);
            this._pbGradient.Paint += new PaintEventHandler(pbColorScale_Paint);

            this._gradientType.Indentions = 0;
            this._gradientType.Location = new Point(15, 64);
            this._gradientType.Margin = new Padding(24, 0, 0, 0);
            this._gradientType.Size = new Size(223, 48);
            this._gradientType.ValueChanged += new EventHandler(ValueChanged);

            this._color1.Indentions = 0;
            this._color1.Location = new Point(15, 105);
            this._color1.Margin = new Padding(24, 0, 0, 0);
            this._color1.Size = new Size(223, 48);
            this._color1.ValueChanged += new EventHandler(ValueChanged);

            this._color2.Indentions = 0;
            this._color2.Location = new Point(15, 146);
            this._color2.Margin = new Padding(24, 0, 0, 0);
            this._color2.Size = new Size(223, 48);
            this._color2.ValueChanged += new EventHandler(ValueChanged);

            ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._pbGradient)).EndInit();
        }
    }
}
