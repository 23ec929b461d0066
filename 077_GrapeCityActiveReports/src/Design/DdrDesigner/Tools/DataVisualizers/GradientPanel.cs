/*
 * Edits the gradient visualizer, a gradient type and two colors, with a preview box painted by
 * hand. The three editors are bound by property name to one GradientWrapper, which both
 * GetExpression and the painting read, so an edit lands in the wrapper and ValueChanged only has
 * to invalidate the preview. SetExpression works the other way: it writes into the wrapper
 * directly and then asks each editor to reload. The preview turns the color expressions into real
 * colors through ExpressionToColor and builds a GDI+ brush for each gradient type.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
    internal class GradientPanel : DataVisualizerBasePanel
    {
        private PictureBox _pbGradient;
        private TypedValueEditor _gradientType;
        private TypedValueEditor _color1;
        private TypedValueEditor _color2;
        private GradientWrapper _gradientWrapper;

        public GradientPanel(IServiceProvider serviceProviderDesigner, IExpressionEvaluatorService expressionEvaluator) : base(serviceProviderDesigner, expressionEvaluator)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds "=Gradient(type,color1,color2)" with the type given as its enum member name, and
        /// passes each part through ConvertToExpression.
        /// </summary>
        public override string GetExpression()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
               "=Gradient({0},{1},{2})",
               ConvertToExpression(_gradientWrapper.GradientType.ToString()),
               ConvertToExpression((string)_gradientWrapper.Color1),
               ConvertToExpression((string)_gradientWrapper.Color2));
        }

        /// <summary>
        /// Expects at least three arguments: type, first color, second color. Constants are
        /// evaluated first, so the editors convert values rather than expressions.
        /// </summary>
        public override void SetExpression(ExpressionInfo[] exps, string binding = null)
        {
            string error;
            // A conversion that yields no GradientType becomes the enum default, and a value that
            // is not a defined member is replaced by Horizontal.
            _gradientWrapper.GradientType = (_gradientType.ConvertFromSafely(exps[0].IsConstant ? exps[0].EvalConst() : exps[0], out error) as GradientType?) ?? default(GradientType);

            if (!Enum.IsDefined(typeof(GradientType), _gradientWrapper.GradientType))
            {
                _gradientWrapper.GradientType = GradientType.Horizontal;
            }

            _gradientWrapper.Color1 = _color1.ConvertFromSafely(exps[1].IsConstant ? exps[1].EvalConst() : exps[1], out error) as ExpressionInfo;
            _gradientWrapper.Color2 = _color2.ConvertFromSafely(exps[2].IsConstant ? exps[2].EvalConst() : exps[2], out error) as ExpressionInfo;

            // The wrapper was set directly, so the editors must reload to show the new values, and
            // the preview repaints once it is invalidated.
            _gradientType.UpdateValue();
            _color1.UpdateValue();
            _color2.UpdateValue();
            _pbGradient.Invalidate();
        }

        /// <summary>
        /// DiagonalUp uses the backward diagonal turned 180 degrees, and DiagonalDown uses the
        /// forward diagonal.
        /// </summary>
        private Brush CreateGradientBrush(Rectangle rect, GradientType gradientType, Color color1, Color color2)
        {
            Brush brush = null;

            switch (gradientType)
            {
                case GradientType.DiagonalUp:
                    brush = new LinearGradientBrush(rect, color1, color2, LinearGradientMode.BackwardDiagonal);
                    ((LinearGradientBrush)brush).RotateTransform(180);
                    break;

                case GradientType.DiagonalDown:
                    brush = new LinearGradientBrush(rect, color1, color2, LinearGradientMode.ForwardDiagonal);
                    break;

                // Both radial types fill a circle centered on the rectangle whose diameter is the
                // rectangle's diagonal, so the corners are covered; a 223 by 50 box gives about
                // 228.5. FromCenter puts color1 in the middle and color2 at the rim, and
                // FromCorner swaps them.
                case GradientType.FromCenter:
                case GradientType.FromCorner:
                    var length = (float)Math.Sqrt(rect.Width * rect.Width + rect.Height * rect.Height);
                    var path = new GraphicsPath();

                    // Uses integer division, so a 223-wide box at left 0 centers at x 111.
                    var center = new PointF(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
                    path.AddEllipse(center.X - length / 2, center.Y - length / 2, length, length);
                    var pgBrush = new PathGradientBrush(path);
                    pgBrush.CenterPoint = center;
                    pgBrush.CenterColor = gradientType == GradientType.FromCenter ? color1 : color2;
                    pgBrush.SurroundColors = new[]
                    {
                        gradientType == GradientType.FromCenter ? color2 : color1
                    };
                    brush = pgBrush;

                    break;

                case GradientType.Horizontal:
                    brush = new LinearGradientBrush(rect, color1, color2, LinearGradientMode.Horizontal);

                    break;

                case GradientType.Vertical:
                    brush = new LinearGradientBrush(rect, color1, color2, LinearGradientMode.Vertical);

                    break;
            }

            return brush;
        }

        /// <summary>
        /// Colors that can't be resolved fall back to white and black. The border is drawn after
        /// the fill so it stays on top.
        /// </summary>
        private void DrawGradient(Graphics graphics)
        {
            var gradient = CreateGradientBrush(
                this._pbGradient.ClientRectangle,
                _gradientWrapper.GradientType,
                ExpressionToColor(_gradientWrapper.Color1, System.Drawing.Color.White),
                ExpressionToColor(_gradientWrapper.Color2, System.Drawing.Color.Black));

            graphics.FillRectangle(gradient, this._pbGradient.ClientRectangle);

            ControlPaint.DrawBorder(
                graphics,
                _pbGradient.ClientRectangle,
                System.Drawing.Color.Black,
                ButtonBorderStyle.Solid);
        }

        private void pbColorScale_Paint(object sender, PaintEventArgs e)
        {
            DrawGradient(e.Graphics);
        }

        private void ValueChanged(object sender, EventArgs e)
        {
            this._pbGradient.Invalidate();
        }

        /// <summary>
        /// The wrapper is created before the editors because each editor needs it along with a
        /// property name. Positions and sizes are fixed here rather than read from resources.
        /// </summary>
        private void InitializeComponent()
        {
            this.AutoSize = true;
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            _gradientWrapper = new GradientWrapper();
            this._gradientType = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(
                this._serviceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove,
                CommonResources.DataVisualizerFormGradientTypeLabel,
                _gradientWrapper, "GradientType");

            this._color1 = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(
                this._serviceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove,
                CommonResources.DataVisualizerFormGradientColor1Label,
                _gradientWrapper, "Color1");

            this._color2 = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(
                this._serviceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove,
                CommonResources.DataVisualizerFormGradientColor2Label,
                _gradientWrapper, "Color2");

            _pbGradient = new System.Windows.Forms.PictureBox();
            this.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._pbGradient)).BeginInit();

            this.Controls.Add(_pbGradient, 0, 0);
            this.Controls.Add(this._gradientType, 0, 1);
            this.Controls.Add(this._color1, 0, 2);
            this.Controls.Add(this._color2, 0, 3);

            // 
            // _pbGradient
            // 
            this._pbGradient.Location = new System.Drawing.Point(24, 7);
            this._pbGradient.Size = new System.Drawing.Size(223, 50);
            this._pbGradient.Margin = new System.Windows.Forms.Padding(24, 7, 0, 0);
            this._pbGradient.Paint += new System.Windows.Forms.PaintEventHandler(this.pbColorScale_Paint);

            // 
            // _gradientType
            // 
            this._gradientType.Indentions = 0;
            this._gradientType.Location = new System.Drawing.Point(15, 64);
            this._gradientType.Margin = new System.Windows.Forms.Padding(24, 0, 0, 0);
            this._gradientType.Size = new System.Drawing.Size(223, 48);
            this._gradientType.ValueChanged += new System.EventHandler(ValueChanged);


            //
            // _color1
            //
            this._color1.Indentions = 0;
            this._color1.Location = new System.Drawing.Point(15, 105);
            this._color1.Margin = new System.Windows.Forms.Padding(24, 0, 0, 0);
            this._color1.Size = new System.Drawing.Size(223, 48);
            this._color1.ValueChanged += new System.EventHandler(ValueChanged);

            //
            // _color2
            //
            this._color2.Indentions = 0;
            this._color2.Location = new System.Drawing.Point(15, 146);
            this._color2.Margin = new System.Windows.Forms.Padding(24, 0, 0, 0);
            this._color2.Size = new System.Drawing.Size(223, 48);
            this._color2.ValueChanged += new System.EventHandler(ValueChanged);

            this.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._pbGradient)).EndInit();
        }
    }
}
