/*
 * Edits the arguments of a RangeBar or RangeBarProgress data-visualizer expression through seven
 * typed editors and a progress checkbox. GetExpression joins the editor expressions into a
 * five-argument RangeBar call or a seven-argument RangeBarProgress call. SetExpression loads the
 * editors back from parsed parameters and also accepts longer argument lists that carry height and
 * width. Each editor change or checkbox toggle redraws a preview: literal sample numbers are
 * clamped into range, evaluated with the picture box size, and the resulting image is shown.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
	internal class RangeBarPanel : DataVisualizerBasePanel
	{
		/// <summary>
		/// Controls must exist before the first preview is drawn.
		/// </summary>
		public RangeBarPanel(IServiceProvider serviceProvider, IExpressionEvaluatorService expressionEvaluator) :
			base(serviceProvider, expressionEvaluator)
		{
			this.InitializeComponent();
			UpdateRangeBarImage();
		}

		/// <summary>
		/// Argument order is minimum, maximum, color, start, length, then progress color and
		/// progress length for the progress form. InvariantCulture keeps the separators
		/// culture-independent.
		/// </summary>
		public override string GetExpression()
		{
			return chkRangeBarProgress.Checked
				? string.Format(CultureInfo.InvariantCulture, "=RangeBarProgress({0},{1},{2},{3},{4},{5},{6})",
					ConvertToExpression((string)_rangeBarMinimum.ValueAsExpression),
					ConvertToExpression((string)_rangeBarMaximum.ValueAsExpression),
					ConvertToExpression((string)_rangeBarColor.ValueAsExpression),
					ConvertToExpression((string)_rangeBarStartingValue.ValueAsExpression),
					ConvertToExpression((string)_rangeBarLength.ValueAsExpression),
					ConvertToExpression((string)_rangeBarProgressColor.ValueAsExpression),
					ConvertToExpression((string)_rangeBarProgressLength.ValueAsExpression))
				: string.Format(CultureInfo.InvariantCulture, "=RangeBar({0},{1},{2},{3},{4})",
					ConvertToExpression((string)_rangeBarMinimum.ValueAsExpression),
					ConvertToExpression((string)_rangeBarMaximum.ValueAsExpression),
					ConvertToExpression((string)_rangeBarColor.ValueAsExpression),
					ConvertToExpression((string)_rangeBarStartingValue.ValueAsExpression),
					ConvertToExpression((string)_rangeBarLength.ValueAsExpression));
		}

		public override void SetExpression(ExpressionInfo[] parameters, string functionName)
		{
			bool isProgress = IsRangeBarProgress(functionName);
			string errorMessage;
			_rangeBarMinimum.Value = _rangeBarMinimum.ConvertFromSafely(parameters[0], out errorMessage);
			_rangeBarMaximum.Value = _rangeBarMaximum.ConvertFromSafely(parameters[1], out errorMessage);
			// A constant color is evaluated first, so the editor receives the literal value rather
			// than an expression wrapping it.
			_rangeBarColor.Value = _rangeBarColor.ConvertFromSafely(parameters[2].IsConstant
				? parameters[2].EvalConst()
				: parameters[2], out errorMessage);
			_rangeBarStartingValue.Value = _rangeBarStartingValue.ConvertFromSafely(
				GetFloatParameterValue(isProgress, parameters, 5, 3), out errorMessage);
			_rangeBarLength.Value = _rangeBarLength.ConvertFromSafely(
				GetFloatParameterValue(isProgress, parameters, 6, 4), out errorMessage);
			if (isProgress)
			{
				_rangeBarProgressColor.Value = _rangeBarProgressColor.ConvertFromSafely(
					GetProgressParameterValue(isProgress,
						parameters.Select(ei => ei.IsConstant ? ei.EvalConst() : ei).ToArray(), 7, 5), out errorMessage);
				_rangeBarProgressLength.Value = _rangeBarProgressLength.ConvertFromSafely(
					GetProgressParameterValue(isProgress, parameters, 8, 6), out errorMessage);
			}

			// The explicit redraw below covers the case where the checkbox already had this state
			// and so raises no CheckedChanged.
			chkRangeBarProgress.Checked = isProgress;
			UpdateRangeBarImage();
		}

		/// <summary>
		/// Non-numeric editors fall back to defaults. For example, with no minimum or maximum the
		/// range is 0 to 100, the start becomes 30 and the length 30. A start of 90 with length 30
		/// has its length clipped to 10 so the bar ends at the maximum.
		/// </summary>
		private void UpdateRangeBarImage()
		{
			_rangeBarProgressColor.Enabled = chkRangeBarProgress.Checked;
			_rangeBarProgressLength.Enabled = chkRangeBarProgress.Checked;
			if (!float.TryParse((string)_rangeBarMinimum.ValueAsExpression, out float preMinValue))
			{
				preMinValue = 0;
			}
			if (!float.TryParse((string)_rangeBarMaximum.ValueAsExpression, out float preMaxValue))
			{
				preMaxValue = preMinValue + 100f;
			}
			// Reversed bounds are swapped: minimum 50 and maximum 10 become 10 and 50.
			if (preMinValue > preMaxValue)
			{
				float tmp = preMaxValue;
				preMaxValue = preMinValue;
				preMinValue = tmp;
			}
			float rangeStartValue;
			if (!float.TryParse((string)_rangeBarStartingValue.ValueAsExpression, out rangeStartValue))
			{
				rangeStartValue = (preMaxValue - preMinValue) * 0.3f + preMinValue;
			}
			if (rangeStartValue < preMinValue || rangeStartValue > preMaxValue)
			{
				rangeStartValue = (preMaxValue - preMinValue) * 0.3f + preMinValue;
			}
			if (!float.TryParse((string)_rangeBarLength.ValueAsExpression, out float rangeLength))
			{
				rangeLength = (preMaxValue - preMinValue) * 0.3f;
			}
			if (rangeStartValue + rangeLength > preMaxValue)
			{
				rangeLength = preMaxValue - rangeStartValue;
			}
			string expression;
			if (chkRangeBarProgress.Checked)
			{
				if (!float.TryParse((string)_rangeBarProgressLength.ValueAsExpression,
							out float progressLength))
				{
					// Without a number, progress fills the whole range bar.
					progressLength = rangeLength;
				}
				// Height and width are converted from pixels to inches at 96 per inch, so a
				// 192-pixel height becomes "2in".
				expression = string.Format(CultureInfo.InvariantCulture,
					"=RangeBarProgress(\"{0}\",\"{1}\",\"{2}\",\"{3}in\",\"{4}in\",\"{5}\",\"{6}\",\"{7}\",\"{8}\")",
					preMinValue,
					preMaxValue,
					_rangeBarColor.ValueAsExpression,
					pbRangeBar.Height / 96f,
					pbRangeBar.Width / 96f,
					rangeStartValue,
					rangeLength,
					_rangeBarProgressColor.ValueAsExpression,
					progressLength);
			}
			else
			{
				expression = string.Format(CultureInfo.InvariantCulture,
					"=RangeBar(\"{0}\",\"{1}\",\"{2}\",\"{3}in\",\"{4}in\",\"{5}\",\"{6}\")",
					preMinValue, preMaxValue, _rangeBarColor.ValueAsExpression, pbRangeBar.Height / 96f,
					pbRangeBar.Width / 96f,
					rangeStartValue,
					rangeLength);
			}
			// A DataVisualizerInfo result is rendered at the picture box size. Any other non-null
			// result is treated as encoded image bytes, and a null result leaves the previous
			// image.
			var test = _expressionEvaluator.Evaluate(ExpressionInfo.FromString(expression));
			if (test is DataVisualizerInfo dvi)
			{
				pbRangeBar.Image = Image.FromStream(
					dvi.GetImage(pbRangeBar.Width, pbRangeBar.Height, 96f, 96f).Stream);
			}
			else if (test != null)
			{
				pbRangeBar.Image = Image.FromStream(new MemoryStream((byte[])test));
			}
		}

		/// <summary>
		/// Chooses between the two index layouts from the argument count. Any count other than 9,
		/// or 7 for the plain form, uses the short-form index.
		/// </summary>
		private static object GetFloatParameterValue(bool isProgress, object[] parameters, int indexProgress,
			int index)
		{
			int length = parameters.Length;
			object parameter = null;
			if (length == 9 || (length == 7 && !isProgress))
			{
				parameter = parameters[indexProgress];
			}
			else
			{
				parameter = parameters[index];
			}

			return parameter;
		}

		private static bool IsRangeBarProgress(string functionName)
		{
			return string.Compare(functionName, "rangebarprogress", ignoreCase: true,
					culture: CultureInfo.InvariantCulture) ==
				0;
		}

		/// <summary>
		/// Returns null when the list has no progress arguments, for example the five-argument
		/// plain form.
		/// </summary>
		private static object GetProgressParameterValue(bool isProgress, object[] parameters, int index,
			int progressIndex)
		{
			if (parameters.Length == 9)
			{
				object parameter = parameters[index];
				return parameter;
			}
			else if (parameters.Length == 7 & isProgress)
			{
				object parameter2 = parameters[progressIndex];
				return parameter2;
			}
			else
			{
				return null;
			}
		}

		private void chkRangeBarProgress_CheckedChanged(object sender, EventArgs e)
		{
			UpdateRangeBarImage();
		}

		private void valueChanged(object sender, EventArgs e)
		{
			UpdateRangeBarImage();
		}

		private CheckBoxEx chkRangeBarProgress;
		private TypedValueEditor _rangeBarMinimum;
		private TypedValueEditor _rangeBarMaximum;
		private TypedValueEditor _rangeBarStartingValue;
		private TypedValueEditor _rangeBarLength;
		private TypedValueEditor _rangeBarColor;
		private TypedValueEditor _rangeBarProgressLength;
		private TypedValueEditor _rangeBarProgressColor;
		private PictureBox pbRangeBar;

		/// <summary>
		/// The CheckedChanged and ValueChanged handlers are attached after the initial Checked =
		/// true, so setup does not redraw before the constructor does.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(DataVisualizerForm));
			this.chkRangeBarProgress = new CheckBoxEx(_serviceProvider);
			var valueAsExpressionChecker = new RangeBarWrapper();
			this._rangeBarMinimum = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove,
				Resources.CommonResources.DataVisualizerFormRangeBarMinimumLabel, valueAsExpressionChecker,
				nameof(RangeBarWrapper.Minimum));
			this._rangeBarMaximum = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove,
				Resources.CommonResources.DataVisualizerFormRangeBarMaximumLabel, valueAsExpressionChecker,
				nameof(RangeBarWrapper.Maximum));
			this._rangeBarStartingValue = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove,
				Resources.CommonResources.DataVisualizerFormRangeBarStartingValueLabel, valueAsExpressionChecker,
				nameof(RangeBarWrapper.StartingValue));
			this._rangeBarLength = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove,
				Resources.CommonResources.DataVisualizerFormRangeBarLengthLabel, valueAsExpressionChecker,
				nameof(RangeBarWrapper.Length));
			this._rangeBarColor = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove,
				Resources.CommonResources.DataVisualizerFormRangeBarColorLabel, valueAsExpressionChecker,
				nameof(RangeBarWrapper.Color));
			this._rangeBarProgressLength = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove,
				Resources.CommonResources.DataVisualizerFormRangeBarProgressLengthLabel, valueAsExpressionChecker,
				nameof(RangeBarWrapper.ProgressLength));
			this._rangeBarProgressColor = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove,
				Resources.CommonResources.DataVisualizerFormRangeBarProgressColorLabel, valueAsExpressionChecker,
				nameof(RangeBarWrapper.ProgressColor));
			this.pbRangeBar = new PictureBox();
			this.SuspendLayout();
			((ISupportInitialize)(this.pbRangeBar)).BeginInit();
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
			//
			// _pbRangeBar
			//
			this.pbRangeBar.BackColor = Color.White;
			this.pbRangeBar.BorderStyle = BorderStyle.FixedSingle;
			resources.ApplyResources(this.pbRangeBar, "pbRangeBar");
			this.pbRangeBar.Name = "_pbRangeBar";
			this.pbRangeBar.TabStop = false;
			//
			// _chkRangeBarProgress
			//
			resources.ApplyResources(this.chkRangeBarProgress, "chkRangeBarProgress");
			this.chkRangeBarProgress.Checked = true;
			this.chkRangeBarProgress.CheckState = CheckState.Checked;
			this.chkRangeBarProgress.Indentions = 0;
			this.chkRangeBarProgress.Name = "_chkRangeBarProgress";
			this.chkRangeBarProgress.Text =
				Resources.CommonResources.DataVisualizerFormUseProgressLabel;
			this.chkRangeBarProgress.UseVisualStyleBackColor = true;
			this.chkRangeBarProgress.CheckedChanged += new EventHandler(this.chkRangeBarProgress_CheckedChanged);
			//
			// _rangeBarMinimum
			//
			this._rangeBarMinimum.Indentions = 0;
			resources.ApplyResources(this._rangeBarMinimum, "_rangeBarMinimum");
			this._rangeBarMinimum.Name = "_rangeBarMinimum";
			this._rangeBarMinimum.ValueChanged += new EventHandler(this.valueChanged);
			//
			// _rangeBarMaximum
			//
			this._rangeBarMaximum.Indentions = 0;
			resources.ApplyResources(this._rangeBarMaximum, "_rangeBarMaximum");
			this._rangeBarMaximum.Name = "_rangeBarMaximum";
			this._rangeBarMaximum.ValueChanged += new EventHandler(this.valueChanged);
			//
			// _rangeBarStartingValue
			//
			this._rangeBarStartingValue.Indentions = 0;
			resources.ApplyResources(this._rangeBarStartingValue, "_rangeBarStartingValue");
			this._rangeBarStartingValue.Name = "_rangeBarStartingValue";
			this._rangeBarStartingValue.ValueChanged += new EventHandler(this.valueChanged);
			//
			// _rangeBarLength
			//
			this._rangeBarLength.Indentions = 0;
			resources.ApplyResources(this._rangeBarLength, "_rangeBarLength");
			this._rangeBarLength.Name = "_rangeBarLength";
			this._rangeBarLength.ValueChanged += new EventHandler(this.valueChanged);
			//
			// _rangeBarColor
			//
			this._rangeBarColor.Indentions = 0;
			resources.ApplyResources(this._rangeBarColor, "_rangeBarColor");
			this._rangeBarColor.Name = "_rangeBarColor";
			this._rangeBarColor.ValueChanged += new EventHandler(this.valueChanged);
			//
			// _rangeBarProgressLength
			//
			this._rangeBarProgressLength.Indentions = 0;
			resources.ApplyResources(this._rangeBarProgressLength, "_rangeBarProgressLength");
			this._rangeBarProgressLength.Name = "_rangeBarProgressLength";
			this._rangeBarProgressLength.ValueChanged += new EventHandler(this.valueChanged);
			//
			// _rangeBarProgressColor
			//
			this._rangeBarProgressColor.Indentions = 0;
			resources.ApplyResources(this._rangeBarProgressColor, "_rangeBarProgressColor");
			this._rangeBarProgressColor.Name = "_rangeBarProgressColor";
			this._rangeBarProgressColor.ValueChanged += new EventHandler(this.valueChanged);
			this.ResumeLayout(false);
			((ISupportInitialize)(this.pbRangeBar)).EndInit();
		}
	}
}
