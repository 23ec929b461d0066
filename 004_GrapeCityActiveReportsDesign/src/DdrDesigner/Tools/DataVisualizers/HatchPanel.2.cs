/*
 * Holds the editor panel for the hatch data visualizer. Its structure matches the gradient panel:
 * three editors bound to a HatchWrapper hold the style and two colors. GetExpression writes
 * "=Hatch(style,color1,color2)", and SetExpression reads the arguments back. Every edit
 * invalidates a preview box that is filled with a HatchBrush.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
	internal partial class HatchPanel : DataVisualizerBasePanel
	{
		public HatchPanel(IServiceProvider serviceProvider, IExpressionEvaluatorService expressionEvaluator)
			: base(serviceProvider, expressionEvaluator)
		{
			this.InitializeComponent();
		}

		public override string GetExpression()
		{
			return string.Format(
				System.Globalization.CultureInfo.InvariantCulture,
				"=Hatch({0},{1},{2})",
				ConvertToExpression(_hatchWrapper.HatchStyle.ToString()),                
				ConvertToExpression(_hatchWrapper.Color1),
				ConvertToExpression(_hatchWrapper.Color2));
		}

		public override void SetExpression(ExpressionInfo[] expressions, string keyField = null)
		{
			string exceptionText;
			var checkedValue = _hatchStyle.ConvertFromSafely(expressions[0].IsConstant ? expressions[0].EvalConst(false) : expressions[0], out exceptionText) as HatchStyle?;
			// A style that fails to convert falls back to Cross, and so does a number that is not
			// a defined HatchStyle member.
			_hatchWrapper.HatchStyle = (checkedValue != null) ? (HatchStyle)checkedValue : HatchStyle.Cross;
			if (Enum.IsDefined(typeof(HatchStyle), _hatchWrapper.HatchStyle) == false)
			{
				_hatchWrapper.HatchStyle = HatchStyle.Cross;
			}

			_hatchWrapper.Color1 = _color1.ConvertFromSafely(expressions[1].IsConstant ? expressions[1].EvalConst(false) : expressions[1], out exceptionText) as ExpressionInfo;
			_hatchWrapper.Color2 = _color2.ConvertFromSafely(expressions[2].IsConstant ? expressions[2].EvalConst(false) : expressions[2], out exceptionText) as ExpressionInfo;
			_hatchStyle.UpdateValue();
			_color1.UpdateValue();
			_color2.UpdateValue();
			_pbHatch.Invalidate();
		}

		private void DrawHatch(Graphics graphics)
		{
			// HatchBrush draws the pattern lines in its first color (Color1, with White as the
			// fallback) over a background in its second color (Color2, with Black as the
			// fallback).
			graphics.FillRectangle(
				new HatchBrush(_hatchWrapper.HatchStyle, ExpressionToColor(_hatchWrapper.Color1, Color.White), ExpressionToColor(_hatchWrapper.Color2, Color.Black)),
				_pbHatch.ClientRectangle);

			ControlPaint.DrawBorder(
				graphics,
				_pbHatch.ClientRectangle,
				Color.Black,
				ButtonBorderStyle.Solid
				);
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
		/// The wrapper is created before the editors because they bind to its properties by name.
		/// Each editor's ValueChanged repaints the preview.
		/// </summary>
		private void InitializeComponent()
		{
			this.AutoSize = true;
			Dock = DockStyle.Fill;
			this._hatchWrapper = new HatchWrapper();
			this._hatchStyle = new TypedValueEditor(this._serviceProvider, LayoutStyle.LabelAbove, CommonResources.DataVisualizerFormHatchStyleLabel, _hatchWrapper, "HatchStyle");
			this._color1 = new TypedValueEditor(this._serviceProvider, LayoutStyle.LabelAbove, CommonResources.DataVisualizerFormHatchColor1Label, _hatchWrapper, "Color1");
			this._color2 = new TypedValueEditor(this._serviceProvider, LayoutStyle.LabelAbove, CommonResources.DataVisualizerFormHatchColor2Label, _hatchWrapper, "Color2");
			this._pbHatch = new PictureBox();
            
            this.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._pbHatch)).BeginInit();

			this.Controls.Add(this._pbHatch, 0, 0);
			this.Controls.Add(this._hatchStyle, 0, 1);
			this.Controls.Add(this._color1, 0, 2);
			this.Controls.Add(this._color2, 0, 3);

			this._pbHatch.Location = new System.Drawing.Point(24, 7);
			this._pbHatch.Size = new System.Drawing.Size(223, 50);
			this._pbHatch.Margin = new System.Windows.Forms.Padding(24, 7, 0, 0);
			this._pbHatch.Paint += new System.Windows.Forms.PaintEventHandler(this.pbColorScale_Paint);

			this._hatchStyle.Indentions = 0;
			this._hatchStyle.Location = new System.Drawing.Point(15, 64);
			this._hatchStyle.Margin = new System.Windows.Forms.Padding(24, 0, 0, 0);
			this._hatchStyle.Size = new System.Drawing.Size(223, 48);
			this._hatchStyle.ValueChanged += new System.EventHandler(this.ValueChanged);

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
			((System.ComponentModel.ISupportInitialize)(this._pbHatch)).EndInit();
		}
	}
}
