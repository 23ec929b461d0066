/*
 * Holds the editor panel for the gradient data visualizer. Three typed value editors are bound to
 * one GradientWrapper and show its gradient type and two colors. SetExpression fills the wrapper
 * from parsed arguments, and GetExpression turns the wrapper back into an
 * "=Gradient(type,color1,color2)" expression. Any change in an editor, or any new expression,
 * invalidates the picture box. Its Paint handler then redraws a preview from the wrapper's current
 * values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
	internal partial class GradientPanel : DataVisualizerBasePanel
	{
		/// <summary>
		/// Maps each GradientType to a GDI+ brush that covers gradientRect. The linear modes use
		/// LinearGradientBrush. FromCenter and FromCorner share one radial PathGradientBrush and
		/// differ only in which color sits at the centre. Any other value falls to the default
		/// branch and returns null.
		/// </summary>
		private Brush CreateGradientBrush(Rectangle gradientRect, GradientType gradientType, Color color1, Color color2)
		{
			Brush brush = null;
			switch (gradientType)
			{
				// BackwardDiagonal is rotated by 180 degrees, so the blend runs in the opposite
				// direction along that diagonal.
				case GradientType.DiagonalDown:
					brush = new LinearGradientBrush(gradientRect, color1, color2, LinearGradientMode.BackwardDiagonal);
					((LinearGradientBrush)brush).RotateTransform(180);
					break;
				case GradientType.DiagonalUp:
					brush = new LinearGradientBrush(gradientRect, color1, color2, LinearGradientMode.ForwardDiagonal);
					break;
				case GradientType.FromCenter:
				case GradientType.FromCorner:
					// The circle's diameter is the rectangle's diagonal, so the circle reaches
					// every corner. For the 223x50 preview, sqrt(49729+2500) ≈ 228.5, which gives
					// a radius of about 114 around centre (111,25). The halves use integer
					// division.
					float maxRadius = (float)Math.Sqrt(gradientRect.Width * gradientRect.Width + gradientRect.Height * gradientRect.Height);
					GraphicsPath path = new GraphicsPath();
					var centerPoint = new PointF(gradientRect.Left + gradientRect.Width / 2, gradientRect.Top + gradientRect.Height / 2);
					path.AddEllipse(centerPoint.X - maxRadius / 2, centerPoint.Y - maxRadius / 2, maxRadius, maxRadius);
					PathGradientBrush pgBrush = new PathGradientBrush(path);
					pgBrush.CenterPoint = centerPoint;
					// FromCorner swaps the roles of the colors: color2 sits at the centre and
					// color1 at the rim.
					pgBrush.CenterColor = (gradientType == GradientType.FromCenter) ? color1 : color2;
					pgBrush.SurroundColors = new Color[] { (gradientType == GradientType.FromCenter) ? color2 : color1 };
					brush = pgBrush;
					break;
				case GradientType.Horizontal:
					brush = new LinearGradientBrush(gradientRect, color1, color2, LinearGradientMode.Horizontal);
					break;
				case GradientType.Vertical:
					brush = new LinearGradientBrush(gradientRect, color1, color2, LinearGradientMode.Vertical);
					break;
				default:
					break;
			}

			return brush;
		}

		public GradientPanel(IServiceProvider serviceProvider, IExpressionEvaluatorService expressionEvaluator)
			: base(serviceProvider, expressionEvaluator)
		{
			this.InitializeComponent();
		}

		public override string GetExpression()
		{
			return string.Format(
				System.Globalization.CultureInfo.InvariantCulture, 
				"=Gradient({0},{1},{2})",
				ConvertToExpression(_gradientWrapper.GradientType.ToString()),
				ConvertToExpression(_gradientWrapper.Color1),
				ConvertToExpression(_gradientWrapper.Color2));
		}

		public override void SetExpression(ExpressionInfo[] expressions, string keyField = null)
		{
			string exceptionText;
			// A constant argument is evaluated first so the editor converts a plain value; a
			// non-constant one is passed as the expression itself. If the conversion fails, the
			// result is null and GetValueOrDefault yields the enum's zero value.
			var checkedValue = _gradientType.ConvertFromSafely(expressions[0].IsConstant ? expressions[0].EvalConst(false) : expressions[0], out exceptionText) as GradientType?;
			_gradientWrapper.GradientType = checkedValue.GetValueOrDefault();
			// A number outside the enum's defined members is replaced with Horizontal.
			if (Enum.IsDefined(typeof(GradientType), _gradientWrapper.GradientType) == false)
			{
				_gradientWrapper.GradientType = GradientType.Horizontal;
			}
			_gradientWrapper.Color1 = _color1.ConvertFromSafely(expressions[1].IsConstant ? expressions[1].EvalConst(false) : expressions[1], out exceptionText) as ExpressionInfo;
			_gradientWrapper.Color2 = _color2.ConvertFromSafely(expressions[2].IsConstant ? expressions[2].EvalConst(false) : expressions[2], out exceptionText) as ExpressionInfo;
			// The wrapper was written directly, so each editor is told to reload its displayed
			// value before the preview repaints.
			_gradientType.UpdateValue();
			_color1.UpdateValue();
			_color2.UpdateValue();
			_pbGradient.Invalidate();
		}

		private void DrawGradient(Graphics graphics)
		{
			// White and Black are passed to ExpressionToColor as the fallback colors for Color1
			// and Color2.
			graphics.FillRectangle(
				CreateGradientBrush(_pbGradient.ClientRectangle, _gradientWrapper.GradientType, ExpressionToColor(_gradientWrapper.Color1, Color.White), ExpressionToColor(_gradientWrapper.Color2, Color.Black)),
				_pbGradient.ClientRectangle);

			ControlPaint.DrawBorder(
				graphics,
				_pbGradient.ClientRectangle,
				Color.Black,
				ButtonBorderStyle.Solid
				);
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
		/// The editors bind to _gradientWrapper by property name, so the wrapper must exist before
		/// they are built. The preview and the three editors go in column 0, rows 0 to 3.
		/// </summary>
		private void InitializeComponent()
		{
			this.AutoSize = true;
			Dock = DockStyle.Fill;
			this._gradientWrapper = new GradientWrapper();
			this._gradientType = new TypedValueEditor(this._serviceProvider, LayoutStyle.LabelAbove, CommonResources.DataVisualizerFormGradientTypeLabel, _gradientWrapper, "GradientType");
			this._color1 = new TypedValueEditor(this._serviceProvider, LayoutStyle.LabelAbove, CommonResources.DataVisualizerFormGradientColor1Label, _gradientWrapper, "Color1");
			this._color2 = new TypedValueEditor(this._serviceProvider, LayoutStyle.LabelAbove, CommonResources.DataVisualizerFormGradientColor2Label, _gradientWrapper, "Color2");
			this._pbGradient = new PictureBox();

			this.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._pbGradient)).BeginInit();

			this.Controls.Add(this._pbGradient, 0, 0);
			this.Controls.Add(this._gradientType, 0, 1);
			this.Controls.Add(this._color1, 0, 2);
			this.Controls.Add(this._color2, 0, 3);

			this._pbGradient.Location = new System.Drawing.Point(24, 7);
			this._pbGradient.Size = new System.Drawing.Size(223, 50);
			this._pbGradient.Margin = new System.Windows.Forms.Padding(24, 7, 0, 0);
			this._pbGradient.Paint += new System.Windows.Forms.PaintEventHandler(this.pbColorScale_Paint);

			this._gradientType.Indentions = 0;
			this._gradientType.Location = new System.Drawing.Point(15, 64);
			this._gradientType.Margin = new System.Windows.Forms.Padding(24, 0, 0, 0);
			this._gradientType.Size = new System.Drawing.Size(223, 48);
			this._gradientType.ValueChanged += new System.EventHandler(this.ValueChanged);

			this._color1.Indentions = 0;
			this._color1.Location = new System.Drawing.Point(15, 105);
			this._color1.Margin = new System.Windows.Forms.Padding(24, 0, 0, 0);
			this._color1.Size = new System.Drawing.Size(223, 48);
			this._color1.ValueChanged += new System.EventHandler(this.ValueChanged);

			this._color2.Indentions = 0;
			this._color2.Location = new System.Drawing.Point(15, 146);
			this._color2.Margin = new System.Windows.Forms.Padding(24, 0, 0, 0);
			this._color2.Size = new System.Drawing.Size(223, 48);
			this._color2.ValueChanged += new System.EventHandler(this.ValueChanged);

			this.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._pbGradient)).EndInit();
		}
	}
}
