/*
 * Editor panel for RangeBar and RangeBarProgress visualizer expressions. It has seven value
 * editors and a progress checkbox. GetExpression builds the call text from the editors, and
 * SetExpression fills the editors from the parameters of an existing call. Any editor or checkbox
 * change redraws a preview: a literal expression with numeric fallbacks and the picture box size
 * is evaluated, and the result is shown as an image.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using System.Windows.Forms.Layout;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.ReportsCore.Tools;

#pragma warning disable IDE1006, CS0612

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
	internal class RangeBarPanel : DataVisualizerBasePanel
	{
		public RangeBarPanel(IServiceProvider serviceProvider, IExpressionEvaluatorService evaluator)
			: base(serviceProvider, evaluator)
		{
			this.InitializeComponent();
			UpdateRangeBarImage();
		}
		/// <summary>
		/// Argument order is min, max, color, start, length, then progress color and progress
		/// length when progress is on. That gives seven arguments, or five without progress.
		/// </summary>
		public override string GetExpression()
		{
			if (chkRangeBarProgress.Checked)
			{
				return string.Format(CultureInfo.InvariantCulture, "=RangeBarProgress({0},{1},{2},{3},{4},{5},{6})",
					ConvertToExpression((string)_rangeBarMinimum.ValueAsExpression),
					ConvertToExpression((string)_rangeBarMaximum.ValueAsExpression),
					ConvertToExpression((string)_rangeBarColor.ValueAsExpression),
					ConvertToExpression((string)_rangeBarStartingValue.ValueAsExpression),
					ConvertToExpression((string)_rangeBarLength.ValueAsExpression),
					ConvertToExpression((string)_rangeBarProgressColor.ValueAsExpression),
					ConvertToExpression((string)_rangeBarProgressLength.ValueAsExpression));
			}
			else
			{
				return string.Format(CultureInfo.InvariantCulture, "=RangeBar({0},{1},{2},{3},{4})",
					ConvertToExpression((string)_rangeBarMinimum.ValueAsExpression),
					ConvertToExpression((string)_rangeBarMaximum.ValueAsExpression),
					ConvertToExpression((string)_rangeBarColor.ValueAsExpression),
					ConvertToExpression((string)_rangeBarStartingValue.ValueAsExpression),
					ConvertToExpression((string)_rangeBarLength.ValueAsExpression));
			}
		}

		/// <summary>
		/// Accepts the 7/5-argument form that GetExpression writes, and also a 9/7-argument form
		/// that carries two extra size arguments at indexes 3 and 4, matching the preview layout.
		/// The helpers choose indexes by argument count.
		/// </summary>
		public override void SetExpression(ExpressionInfo[] parameters, string funcName)
		{
			bool isProgress = IsRangeBarProgress(funcName);
			string errorMessage;
			_rangeBarMinimum.Value = _rangeBarMinimum.ConvertFromSafely(parameters[0], out errorMessage);
			_rangeBarMaximum.Value = _rangeBarMaximum.ConvertFromSafely(parameters[1], out errorMessage);
			// A constant color is evaluated to its value; other arguments are passed as
			// ExpressionInfo.
			_rangeBarColor.Value = _rangeBarColor.ConvertFromSafely(parameters[2].IsConstant ? parameters[2].EvalConst() : parameters[2], out errorMessage);
			_rangeBarStartingValue.Value = _rangeBarStartingValue.ConvertFromSafely(GetFloatParameterValue(isProgress, parameters, 5, 3), out errorMessage);
			_rangeBarLength.Value = _rangeBarLength.ConvertFromSafely(GetFloatParameterValue(isProgress, parameters, 6, 4), out errorMessage);
			if (isProgress)
			{
				// Progress values come from indexes 7 and 8 for nine arguments, or 5 and 6 for
				// seven arguments with progress; otherwise they are null.
				_rangeBarProgressColor.Value = _rangeBarProgressColor.ConvertFromSafely(GetProgressParameterValue(isProgress, parameters.Select(f => f.IsConstant ? f.EvalConst() : f).ToArray(), 7, 5), out errorMessage);
				_rangeBarProgressLength.Value = _rangeBarProgressLength.ConvertFromSafely(GetProgressParameterValue(isProgress, parameters, 8, 6), out errorMessage);
			}
			// The explicit refresh covers the case where Checked does not change, because then
			// CheckedChanged does not fire.
			chkRangeBarProgress.Checked = isProgress;
			UpdateRangeBarImage();
		}

		/// <summary>
		/// Builds a sample from editor text, falling back when parsing fails. Example: empty fields
		/// give a range of 0–100, a start of 30 and a length of 30. With min 50 and max 10, the two
		/// are swapped to 10–50, the default start is 22 and the default length is 12; a start of
		/// 40 with a length of 20 is trimmed to length 10.
		/// </summary>
		private void UpdateRangeBarImage()
		{
			_rangeBarProgressColor.Enabled = chkRangeBarProgress.Checked;
			_rangeBarProgressLength.Enabled = chkRangeBarProgress.Checked;

			float minimum, maximum, startingValue;
			if (!float.TryParse((string)_rangeBarMinimum.ValueAsExpression, out minimum))
				minimum = 0;
			if (!float.TryParse((string)_rangeBarMaximum.ValueAsExpression, out maximum))
				maximum = minimum + 100;
			if (minimum > maximum)
			{
				var temp = maximum;
				maximum = minimum;
				minimum = temp;
			}
			if (!float.TryParse((string)_rangeBarStartingValue.ValueAsExpression, out startingValue))
				startingValue = (maximum - minimum) * 0.3f + minimum;
			if (startingValue < minimum || startingValue > maximum)
				startingValue = (maximum - minimum) * 0.3f + minimum;
			float length;
			if (!float.TryParse((string)_rangeBarLength.ValueAsExpression, out length))
				length = (maximum - minimum) * 0.3f;
			if (startingValue + length > maximum)
				length = maximum - startingValue;


			string expr;
			if (chkRangeBarProgress.Checked)
			{
				float progressLength;
				if (!float.TryParse((string)_rangeBarProgressLength.ValueAsExpression, out progressLength))
					progressLength = length;
				// Pixels are converted to inches at 96 per inch, with height before width; for
				// example, 48 px becomes 0.5in.
				expr = string.Format(CultureInfo.InvariantCulture, "=RangeBarProgress(\"{0}\",\"{1}\",\"{2}\",\"{3}in\",\"{4}in\",\"{5}\",\"{6}\",\"{7}\",\"{8}\")",
					minimum, maximum, _rangeBarColor.ValueAsExpression, pbRangeBar.Height / 96f, pbRangeBar.Width / 96f, startingValue, length, _rangeBarProgressColor.ValueAsExpression, progressLength);
			}
			else
			{
				expr = string.Format(CultureInfo.InvariantCulture, "=RangeBar(\"{0}\",\"{1}\",\"{2}\",\"{3}in\",\"{4}in\",\"{5}\",\"{6}\")",
					minimum, maximum, _rangeBarColor.ValueAsExpression, pbRangeBar.Height / 96f, pbRangeBar.Width / 96f, startingValue, length);
			}
			// The evaluator may return a DataVisualizerInfo, which is rendered at the box size, or
			// raw image bytes.
			var pictureObject = _expressionEvaluator.Evaluate(ExpressionInfo.FromString(expr));

			if (pictureObject is DataVisualizerInfo dvi)
			{
				pbRangeBar.Image = Image.FromStream(dvi.GetImage(pbRangeBar.Width, pbRangeBar.Height).Stream);
			}
			else if (pictureObject != null)
			{
				pbRangeBar.Image = Image.FromStream(new MemoryStream((byte[])pictureObject));
			}
		}

		/// <summary>
		/// Example: nine arguments with index 5 reads p[5]; five arguments with alterIndex 3 reads
		/// p[3].
		/// </summary>
		private static object GetFloatParameterValue(bool isProgress, object[] p, int index, int alterIndex)
		{
			const int parameterCount = 9;
			int length = p.Length;
			object value = null;
			if (length == parameterCount || (length == parameterCount - 2 && !isProgress))
				value = p[index];
			else
				value = p[alterIndex];
			return value;
		}

		/// <summary>
		/// Case-insensitive, invariant-culture match on the function name.
		/// </summary>
		private static bool IsRangeBarProgress(string funcName)
		{
			return string.Compare(funcName, "rangebarprogress", true, CultureInfo.InvariantCulture) == 0;
		}

		private static object GetProgressParameterValue(bool isProgress, object[] p, int index, int alterIndex)
		{
			const int parameterCount = 9;
			if (p.Length == parameterCount) // Progress.
				return p[index];
			else if (p.Length == parameterCount - 2 && isProgress)
				return p[alterIndex];
			else
				return null;
		}

		private void chkRangeBarProgress_CheckedChanged(object sender, EventArgs e)
		{
			UpdateRangeBarImage();
		}

		private void ValueChanged(object sender, EventArgs e)
		{
			UpdateRangeBarImage();
		}

		/// <summary>
		/// The checkbox starts checked before its handler is attached, so no event fires here and
		/// the constructor draws the first preview itself. All editors share one RangeBarWrapper,
		/// keyed by property name.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataVisualizerForm));
			this.chkRangeBarProgress = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.CheckBoxEx(_serviceProvider);
			var rangeBarWrapper = new RangeBarWrapper();
			this._rangeBarMinimum = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(_serviceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.CommonResources.DataVisualizerFormRangeBarMinimumLabel, rangeBarWrapper, "Minimum");
			this._rangeBarMaximum = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(_serviceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.CommonResources.DataVisualizerFormRangeBarMaximumLabel, rangeBarWrapper, "Maximum");
			this._rangeBarStartingValue = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(_serviceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.CommonResources.DataVisualizerFormRangeBarStartingValueLabel, rangeBarWrapper, "StartingValue");
			this._rangeBarLength = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(_serviceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.CommonResources.DataVisualizerFormRangeBarLengthLabel, rangeBarWrapper, "Length");
			this._rangeBarColor = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(_serviceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.CommonResources.DataVisualizerFormRangeBarColorLabel, rangeBarWrapper, "Color");
			this._rangeBarProgressLength = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(_serviceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.CommonResources.DataVisualizerFormRangeBarProgressLengthLabel, rangeBarWrapper, "ProgressLength");
			this._rangeBarProgressColor = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(_serviceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.CommonResources.DataVisualizerFormRangeBarProgressColorLabel, rangeBarWrapper, "ProgressColor");
			pbRangeBar = new PictureBox();

			this.SuspendLayout();
			((ISupportInitialize)(pbRangeBar)).BeginInit();

			resources.ApplyResources(this, "tlpRangeBar");
			this.Controls.Add(this.pbRangeBar, 0, 0);
			this.Controls.Add(this._rangeBarMinimum, 0, 1);
			this.Controls.Add(this._rangeBarMaximum, 0, 2);
			this.Controls.Add(this._rangeBarStartingValue, 0, 3);
			this.Controls.Add(this._rangeBarLength, 0, 4);
			this.Controls.Add(this._rangeBarColor, 0, 5);
			this.Controls.Add(this.chkRangeBarProgress, 0, 6);
			this.Controls.Add(this._rangeBarProgressLength, 0, 7);
			this.Controls.Add(this._rangeBarProgressColor, 0, 8);
			this.Name = "tlpRangeBar";

			this.pbRangeBar.BackColor = Color.White;
			this.pbRangeBar.BorderStyle = BorderStyle.FixedSingle;
			resources.ApplyResources(this.pbRangeBar, "pbRangeBar");
			this.pbRangeBar.Name = "_pbRangeBar";
			this.pbRangeBar.TabStop = false;

			resources.ApplyResources(this.chkRangeBarProgress, "chkRangeBarProgress");
			this.chkRangeBarProgress.Checked = true;
			this.chkRangeBarProgress.CheckState = CheckState.Checked;
			this.chkRangeBarProgress.Indentions = 0;
			this.chkRangeBarProgress.Name = "_chkRangeBarProgress";
			this.chkRangeBarProgress.Text = CommonResources.DataVisualizerFormUseProgressLabel;
			this.chkRangeBarProgress.UseVisualStyleBackColor = true;
			this.chkRangeBarProgress.CheckedChanged += new EventHandler(chkRangeBarProgress_CheckedChanged);

			this._rangeBarMinimum.Indentions = 0;
			resources.ApplyResources(this._rangeBarMinimum, "_rangeBarMinimum");
			this._rangeBarMinimum.Name = "_rangeBarMinimum";
			this._rangeBarMinimum.ValueChanged += ValueChanged;

			this._rangeBarMaximum.Indentions = 0;
			resources.ApplyResources(this._rangeBarMaximum, "_rangeBarMaximum");
			this._rangeBarMaximum.Name = "_rangeBarMaximum";
			this._rangeBarMaximum.ValueChanged += ValueChanged;

			this._rangeBarStartingValue.Indentions = 0;
			resources.ApplyResources(this._rangeBarStartingValue, "_rangeBarStartingValue");
			this._rangeBarStartingValue.Name = "_rangeBarStartingValue";
			this._rangeBarStartingValue.ValueChanged += ValueChanged;

			this._rangeBarLength.Indentions = 0;
			resources.ApplyResources(this._rangeBarLength, "_rangeBarLength");
			this._rangeBarLength.Name = "_rangeBarLength";
			this._rangeBarLength.ValueChanged += ValueChanged;

			this._rangeBarColor.Indentions = 0;
			resources.ApplyResources(this._rangeBarColor, "_rangeBarColor");
			this._rangeBarColor.Name = "_rangeBarColor";
			this._rangeBarColor.ValueChanged += ValueChanged;

			this._rangeBarProgressLength.Indentions = 0;
			resources.ApplyResources(this._rangeBarProgressLength, "_rangeBarProgressLength");
			this._rangeBarProgressLength.Name = "_rangeBarProgressLength";
			this._rangeBarProgressLength.ValueChanged += ValueChanged;

			this._rangeBarProgressColor.Indentions = 0;
			resources.ApplyResources(this._rangeBarProgressColor, "_rangeBarProgressColor");
			this._rangeBarProgressColor.Name = "_rangeBarProgressColor";
			this._rangeBarProgressColor.ValueChanged += ValueChanged;

			this.ResumeLayout(false);
			((ISupportInitialize)(pbRangeBar)).EndInit();
		}

		private TypedValueEditor _rangeBarMinimum;
		private TypedValueEditor _rangeBarMaximum;
		private TypedValueEditor _rangeBarStartingValue;
		private TypedValueEditor _rangeBarLength;
		private TypedValueEditor _rangeBarColor;
		private TypedValueEditor _rangeBarProgressLength;
		private TypedValueEditor _rangeBarProgressColor;
		private CheckBoxEx chkRangeBarProgress;
		private PictureBox pbRangeBar;
	}
}
