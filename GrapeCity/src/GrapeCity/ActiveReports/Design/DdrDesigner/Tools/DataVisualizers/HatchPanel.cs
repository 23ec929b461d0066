/*
 * Provides a designer panel that edits the three arguments of a Hatch expression (a hatch style
 * and two colors) and shows a live preview of them. SetExpression loads the parsed arguments into
 * a HatchWrapper. The three TypedValueEditor controls are bound to that wrapper by property name,
 * and GetExpression formats its values back into "=Hatch(style,color1,color2)". Any change in an
 * editor raises ValueChanged, which invalidates the picture box so that its Paint handler redraws
 * the hatch from the wrapper's current values.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using DesignResources = GrapeCity.ActiveReports;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
	class HatchPanel : DataVisualizerBasePanel
	{
		private PictureBox _pbHatch;
		private TypedValueEditor _hatchStyle;
		private TypedValueEditor _color1;
		private TypedValueEditor _color2;
		private HatchWrapper _hatchWrapper;

		public HatchPanel(IServiceProvider sp, IExpressionEvaluatorService expressionEvaluator)
			: base(sp, expressionEvaluator)
		{
			InitializeComponent();
		}

		public override string GetExpression()
		{
			// Invariant culture keeps the generated text independent of the user's locale, and the
			// hatch style is passed as its enum name string.
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "=Hatch({0},{1},{2})", ConvertToExpression(_hatchWrapper.HatchStyle.ToString()), ConvertToExpression(_hatchWrapper.Color1), ConvertToExpression(_hatchWrapper.Color2));
		}

		public override void SetExpression(ExpressionInfo[] exps, string rootClass = null)
		{
			string expression;
			// Expects at least three arguments. A constant argument is evaluated to its value
			// before conversion, and an argument that does not convert to a HatchStyle falls back
			// to Cross.
			_hatchWrapper.HatchStyle = _hatchStyle.ConvertFromSafely(exps[0].IsConstant ? exps[0].EvalConst() : exps[0], out expression) as HatchStyle? ?? HatchStyle.Cross;
			// A converted value that is not a defined HatchStyle member is also replaced by Cross.
			if (!Enum.IsDefined(typeof(HatchStyle), _hatchWrapper.HatchStyle))
			{
				_hatchWrapper.HatchStyle = HatchStyle.Cross;
			}
			_hatchWrapper.Color1 = _color1.ConvertFromSafely(exps[1].IsConstant ? exps[1].EvalConst() : exps[1], out expression) as ExpressionInfo;
			_hatchWrapper.Color2 = _color2.ConvertFromSafely(exps[2].IsConstant ? exps[2].EvalConst() : exps[2], out expression) as ExpressionInfo;
			// Editors are refreshed only after all three wrapper fields are set, so each one
			// displays the newly loaded value.
			_hatchStyle.UpdateValue();
			_color1.UpdateValue();
			_color2.UpdateValue();
			_pbHatch.Invalidate();

		}

		private void DrawHatch(Graphics g)
		{
			// A color expression that cannot be turned into a Color is drawn as White foreground
			// or Black background, matching the wrapper's defaults.
			g.FillRectangle(new HatchBrush(_hatchWrapper.HatchStyle, ExpressionToColor(_hatchWrapper.Color1, Color.White), ExpressionToColor(_hatchWrapper.Color2, Color.Black)),
				_pbHatch.ClientRectangle);

			ControlPaint.DrawBorder(g, _pbHatch.ClientRectangle, Color.Black, ButtonBorderStyle.Solid);
		}

		private void pbColorScale_Paint(object sender, PaintEventArgs e)
		{
			DrawHatch(e.Graphics);
		}

		private void ValueChanged(object sender, EventArgs e)
		{
			_pbHatch.Invalidate();
		}

		private void InitializeComponent()
		{
			AutoSize = true;
			Dock = DockStyle.Fill;

			_hatchWrapper = new HatchWrapper();
			_hatchStyle = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove,
				DesignResources.Design.Resources.CommonResources.DataVisualizerFormHatchStyleLabel, _hatchWrapper, nameof(HatchWrapper.HatchStyle));
		    _color1 = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove,
		        DesignResources.Design.Resources.CommonResources.DataVisualizerFormHatchColor1Label, _hatchWrapper, nameof(HatchWrapper.Color1));
		    _color2 = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove,
		        DesignResources.Design.Resources.CommonResources.DataVisualizerFormHatchColor2Label, _hatchWrapper, nameof(HatchWrapper.Color2));
			_pbHatch = new PictureBox();

			SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._pbHatch)).BeginInit();
			Controls.Add(this._pbHatch, 0, 0);
			Controls.Add(this._hatchStyle, 0, 1);
			Controls.Add(this._color1, 0, 2);
			Controls.Add(this._color2, 0, 3);
			// _pbHatch
			this._pbHatch.Location = new Point(24, 7);
            _pbHatch.Size = new Size(223, 50);
            this._pbHatch.Margin = new Padding(24, 7, 0, 0);
			this._pbHatch.Paint += new PaintEventHandler(this.pbColorScale_Paint);
			this._hatchStyle.Indentions = 0;
            _hatchStyle.Location = new Point(15, 64);
            this._hatchStyle.Margin = new Padding(24, 0, 0, 0);
            _hatchStyle.Size = new Size(223, 48);
            this._hatchStyle.ValueChanged += new EventHandler(this.ValueChanged);
            this._color1.Indentions = 0;
            _color1.Location = new Point(15, 105);
            this._color1.Margin = new Padding(24, 0, 0, 0);
            _color1.Size = new Size(223, 48);
            this._color1.ValueChanged += new EventHandler(this.ValueChanged);
            this._color2.Indentions = 0;
            _color2.Location = new Point(15, 146);
            this._color2.Margin = new Padding(24, 0, 0, 0);
            _color2.Size = new Size(223, 48);
            this._color2.ValueChanged += new EventHandler(this.ValueChanged);
            ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._pbHatch)).EndInit();
		}
	}

	/// <summary>
	/// Holds the values that the three editors bind to by property name. The attributes on each
	/// property choose its type converter and drop-down editor.
	/// </summary>
	class HatchWrapper
	{
		private HatchStyle _hatchStyle;
		private ExpressionInfo _color1;
		private ExpressionInfo _color2;

		/// <summary>
		/// These defaults match the fallbacks used in SetExpression and DrawHatch.
		/// </summary>
		internal HatchWrapper()
		{
			_hatchStyle = HatchStyle.Cross;
			_color1 = ExpressionInfo.FromString("White");
			_color2 = ExpressionInfo.FromString("Black");
		}

		[System.ComponentModel.TypeConverter(typeof(EnumNumericConverter))]
        [System.ComponentModel.Editor(typeof(ActiveReports.Chart.Win.Editors.PatternEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public HatchStyle HatchStyle
		{
			get
			{
				return _hatchStyle;
			}

			set
			{
				_hatchStyle = value;
			}
		}

		[System.ComponentModel.TypeConverter(typeof(ColorTransparentExpressionInfoConverter))]
		[System.ComponentModel.Editor(typeof(ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent), typeof(System.Drawing.Design.UITypeEditor))]
		public ExpressionInfo Color1
		{
			get
			{
				return _color1;
			}

			set
			{
				_color1 = value;
			}
		}

		[System.ComponentModel.TypeConverter(typeof(ColorTransparentExpressionInfoConverter))]
		[System.ComponentModel.Editor(typeof(ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent), typeof(System.Drawing.Design.UITypeEditor))]
		public ExpressionInfo Color2
		{
			get
			{
				return _color2;
			}

			set
			{
				_color2 = value;
			}
		}

	}
}
