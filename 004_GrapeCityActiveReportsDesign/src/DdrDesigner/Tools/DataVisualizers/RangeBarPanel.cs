/*
 * Edits the arguments of a RangeBar or RangeBarProgress expression and shows a live preview.
 * SetExpression fills the editors from parsed arguments and sets the progress check box from the
 * function name. GetExpression writes the editors back out as seven arguments when progress is
 * checked and five otherwise. Each editor change and each check box toggle calls
 * UpdateRangeBarImage. It fills in defaults for unusable numbers, builds a sample expression sized
 * to the picture box, evaluates it and shows the image that comes back.
 */
using System;
using System.Globalization;
using System.ComponentModel;
using System.Drawing;
using System.ComponentModel.Design;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.ActiveReports.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
	/// <summary>
	/// Panel to edit RangeBar and RangeBarProgress Data Visualizers.
	/// </summary>
	internal class RangeBarPanel : DataVisualizerBasePanel
	{
		public RangeBarPanel(IServiceProvider provider, IExpressionEvaluatorService expressionEvaluator) :
			base(provider, expressionEvaluator)
		{
			// The editors must exist before the preview reads them. The check box starts checked,
			// so the first preview is a RangeBarProgress.
			InitializeComponent();
			UpdateRangeBarImage();
		}

		public override string GetExpression()
		{
		    return chkRangeBarProgress.Checked
		        ? string.Format(CultureInfo.InvariantCulture, "=RangeBarProgress({0},{1},{2},{3},{4},{5},{6})",
		            ConvertToExpression(_rangeBarMinimum.ValueAsExpression), ConvertToExpression(_rangeBarMaximum.ValueAsExpression), ConvertToExpression(_rangeBarColor.ValueAsExpression), ConvertToExpression(_rangeBarStartingValue.ValueAsExpression),
		            ConvertToExpression(_rangeBarLength.ValueAsExpression), ConvertToExpression(_rangeBarProgressColor.ValueAsExpression), ConvertToExpression(_rangeBarProgressLength.ValueAsExpression))
		        : string.Format(CultureInfo.InvariantCulture, "=RangeBar({0},{1},{2},{3},{4})",
					ConvertToExpression(_rangeBarMinimum.ValueAsExpression), ConvertToExpression(_rangeBarMaximum.ValueAsExpression), ConvertToExpression(_rangeBarColor.ValueAsExpression), ConvertToExpression(_rangeBarStartingValue.ValueAsExpression),
					ConvertToExpression(_rangeBarLength.ValueAsExpression));
		}

		/// <summary>
		/// Indexes 0 to 4 are always read, so arguments must hold at least five entries. Any values
		/// that fail to convert go to debugText, which is ignored.
		/// </summary>
		public override void SetExpression(ExpressionInfo[] arguments, string functionName)
		{
			var rangeBarProgress = IsRangeBarProgress(functionName);

			string debugText;
			_rangeBarMinimum.Value = _rangeBarMinimum.ConvertFromSafely(arguments[0], out debugText);
			_rangeBarMaximum.Value = _rangeBarMaximum.ConvertFromSafely(arguments[1], out debugText);
			// A constant color is evaluated first, so the editor gets the color value rather than
			// an expression. The progress color below gets the same treatment through Select.
			_rangeBarColor.Value = _rangeBarColor.ConvertFromSafely(arguments[2].IsConstant
				? arguments[2].EvalConst()
				: arguments[2], out debugText);
			// In 9-argument and 7-argument RangeBar calls, indexes 3 and 4 hold sizes, as in the
			// preview format below. Start and length then sit at 5 and 6; otherwise they sit at 3
			// and 4.
			_rangeBarStartingValue.Value = _rangeBarStartingValue.ConvertFromSafely(GetFloatParameterValue(rangeBarProgress, arguments, 5, 3),
				out debugText);
			_rangeBarLength.Value = _rangeBarLength.ConvertFromSafely(GetFloatParameterValue(rangeBarProgress, arguments, 6, 4),
				out debugText);

			if (rangeBarProgress)
			{
				_rangeBarProgressColor.Value = _rangeBarProgressColor.ConvertFromSafely(GetProgressParameterValue(rangeBarProgress, arguments.Select(arg => arg.IsConstant ? arg.EvalConst() : arg).ToArray(), 7, 5),
					out debugText);
				_rangeBarProgressLength.Value = _rangeBarProgressLength.ConvertFromSafely(GetProgressParameterValue(rangeBarProgress, arguments, 8, 6),
					out debugText);
			}

			chkRangeBarProgress.Checked = rangeBarProgress;

			UpdateRangeBarImage();
		}

		/// <summary>
		/// Updates the RangeBar image.
		/// </summary>
		private void UpdateRangeBarImage()
		{
			_rangeBarProgressColor.Enabled = chkRangeBarProgress.Checked;
			_rangeBarProgressLength.Enabled = chkRangeBarProgress.Checked;
			float startingValue;
			float length;

			float minimumValue;
			// Parsing uses the current culture. Example: if nothing parses, min = 0 and max = 100,
			// so start = 30 and length = 30.
			if (!float.TryParse(_rangeBarMinimum.ValueAsExpression, out minimumValue))
			{
				minimumValue = 0;
			}

			float maximumValue;
			if (!float.TryParse(_rangeBarMaximum.ValueAsExpression, out maximumValue))
			{
				maximumValue = minimumValue + 100;
			}

			// A reversed range is swapped, so min 50 and max 10 become 10 and 50.
			if (minimumValue > maximumValue)
			{
				var temp = maximumValue;
				maximumValue = minimumValue;
				minimumValue = temp;
			}

			if (!float.TryParse(_rangeBarStartingValue.ValueAsExpression, out startingValue))
			{
				startingValue = (maximumValue - minimumValue) * 0.3f + minimumValue;
			}

			// A start outside the range falls back to the point 30% of the way along it.
			if (startingValue < minimumValue || startingValue > maximumValue)
			{
				startingValue = (maximumValue - minimumValue) * 0.3f + minimumValue;
			}

			if (!float.TryParse(_rangeBarLength.ValueAsExpression, out length))
			{
				length = (maximumValue - minimumValue) * 0.3f;
			}

			// The bar is clipped to end at the maximum: start 90 and length 30 with max 100 give
			// length 10.
			if (startingValue + length > maximumValue)
			{
				length = maximumValue - startingValue;
			}

			string expression;
			if (chkRangeBarProgress.Checked)
			{
				float progressLength;
				if (!float.TryParse(_rangeBarProgressLength.ValueAsExpression, out progressLength))
				{
					progressLength = length;
				}

				// Pixels are turned into inches at 96 per inch, so a 48-pixel-high box gives
				// "0.5in". When the progress length doesn't parse, it takes the bar length.
				expression = string.Format(CultureInfo.InvariantCulture, "=RangeBarProgress(\"{0}\",\"{1}\",\"{2}\",\"{3}in\",\"{4}in\",\"{5}\",\"{6}\",\"{7}\",\"{8}\")", minimumValue, maximumValue, _rangeBarColor.ValueAsExpression,
						pbRangeBar.Height / 96f, pbRangeBar.Width / 96f, startingValue, length, _rangeBarProgressColor.ValueAsExpression, progressLength);
			}
			else
			{
				expression = string.Format(CultureInfo.InvariantCulture, "=RangeBar(\"{0}\",\"{1}\",\"{2}\",\"{3}in\",\"{4}in\",\"{5}\",\"{6}\")", minimumValue, maximumValue, _rangeBarColor.ValueAsExpression,
						pbRangeBar.Height / 96f, pbRangeBar.Width / 96f, startingValue, length);
			}

			var result = _expressionEvaluator.Evaluate(ExpressionInfo.FromString(expression));
			// The evaluator may return a DataVisualizerInfo, drawn at the box size at 96 dpi, or
			// raw image bytes. Any other result leaves the previous image in place.
			if (result is DataVisualizerInfo info)
			{
				pbRangeBar.Image = Image.FromStream(info.GetImage(pbRangeBar.Width, pbRangeBar.Height, 96f, 96f).Stream);
			}
			else if (result is byte[] imageData)
			{
				pbRangeBar.Image = Image.FromStream( new System.IO.MemoryStream(imageData) );
			}
		}

		private static object GetFloatParameterValue(bool rangeBarProgress, object[] arguments, int fullFormIndex, int simpleFormIndex)
		{
		    var arraySize = arguments.Length;
			object parameterValue = null;
		    // The full index is used for 9 arguments, or for 7 arguments when the call is not a
		    // progress call. Example: RangeBar with 5 arguments reads its start from index 3.
		    if (arraySize == 9 || ((arraySize == 7) && !rangeBarProgress))
			{
				parameterValue = arguments[fullFormIndex];
			}
			else
			{
				parameterValue = arguments[simpleFormIndex];
			}

			return parameterValue;
		}

        private static bool IsRangeBarProgress(string name)
		{
			// The name is matched ignoring case under the invariant culture. Any other name is
			// treated as a plain RangeBar.
			return string.Compare(name, "rangebarprogress", true, CultureInfo.InvariantCulture) == 0;
		}

		private static object GetProgressParameterValue(bool rangeBarProgress, object[] arguments, int fullFormIndex, int simpleFormIndex)
		{
		    var arraySize = arguments.Length;
			// Progress values come from 7 and 8 in the 9-argument form, or from 5 and 6 in a
			// 7-argument progress call. Any other count gives null.
			if (arraySize == 9)
			{
				return arguments[fullFormIndex];
			}
			
			return arraySize == 7 && rangeBarProgress ? arguments[simpleFormIndex] : null;
		}

		private void chkRangeBarProgress_CheckedChanged(object sender, EventArgs e)
		{
			UpdateRangeBarImage();
		}

		private void ValueChanged(object sender, EventArgs e)
		{
			UpdateRangeBarImage();
		}
		
		#region Designer generated code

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
		/// All seven editors share one RangeBarWrapper and differ only by property name. Each one's
		/// ValueChanged event triggers a preview redraw. Controls fill rows 0 to 8 of this panel.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(DataVisualizerForm));
			chkRangeBarProgress = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.CheckBoxEx(_serviceProvider);
			var _activeChart = new RangeBarWrapper();
			_rangeBarMinimum = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove,
				CommonResources.DataVisualizerFormRangeBarMinimumLabel,
				_activeChart, "Minimum");
			_rangeBarMaximum = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove,
				CommonResources.DataVisualizerFormRangeBarMaximumLabel,
				_activeChart, "Maximum");
			_rangeBarStartingValue = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove,
				CommonResources.DataVisualizerFormRangeBarStartingValueLabel,
				_activeChart, "StartingValue");
			_rangeBarLength = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove,
				CommonResources.DataVisualizerFormRangeBarLengthLabel,
				_activeChart, "Length");
			_rangeBarColor = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove,
				CommonResources.DataVisualizerFormRangeBarColorLabel,
				_activeChart, "Color");
			_rangeBarProgressLength = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove,
				CommonResources.DataVisualizerFormRangeBarProgressLengthLabel,
				_activeChart, "ProgressLength");
			_rangeBarProgressColor = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove,
				CommonResources.DataVisualizerFormRangeBarProgressColorLabel,
				_activeChart, "ProgressColor");
			pbRangeBar = new PictureBox();
			SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbRangeBar)).BeginInit();
			//
			// tlpRangeBar
			//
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
			// pbRangeBar
			//
			this.pbRangeBar.BackColor = System.Drawing.Color.White;
			this.pbRangeBar.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.pbRangeBar, "pbRangeBar");
			this.pbRangeBar.Name = "_pbRangeBar";
			this.pbRangeBar.TabStop = false;
			//
			// chkRangeBarProgress
			//
			resources.ApplyResources(this.chkRangeBarProgress, "chkRangeBarProgress");
			this.chkRangeBarProgress.Checked = true;
			this.chkRangeBarProgress.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkRangeBarProgress.Indentions = 0;
			this.chkRangeBarProgress.Name = "_chkRangeBarProgress";
			this.chkRangeBarProgress.Text = CommonResources.DataVisualizerFormUseProgressLabel;
			this.chkRangeBarProgress.UseVisualStyleBackColor = true;
			this.chkRangeBarProgress.CheckedChanged += new System.EventHandler(this.chkRangeBarProgress_CheckedChanged);
			//
			// _rangeBarMinimum
			//
			this._rangeBarMinimum.Indentions = 0;
			resources.ApplyResources(this._rangeBarMinimum, "_rangeBarMinimum");
			this._rangeBarMinimum.Name = "_rangeBarMinimum";
			this._rangeBarMinimum.ValueChanged += new System.EventHandler(this.ValueChanged);
			//
			// _rangeBarMaximum
			//
			this._rangeBarMaximum.Indentions = 0;
			resources.ApplyResources(this._rangeBarMaximum, "_rangeBarMaximum");
			this._rangeBarMaximum.Name = "_rangeBarMaximum";
			this._rangeBarMaximum.ValueChanged += new System.EventHandler(this.ValueChanged);
			//
			// _rangeBarStartingValue
			//
			this._rangeBarStartingValue.Indentions = 0;
			resources.ApplyResources(this._rangeBarStartingValue, "_rangeBarStartingValue");
			this._rangeBarStartingValue.Name = "_rangeBarStartingValue";
			this._rangeBarStartingValue.ValueChanged += new System.EventHandler(this.ValueChanged);
			//
			// _rangeBarLength
			//
			this._rangeBarLength.Indentions = 0;
			resources.ApplyResources(this._rangeBarLength, "_rangeBarLength");
			this._rangeBarLength.Name = "_rangeBarLength";
			this._rangeBarLength.ValueChanged += new System.EventHandler(this.ValueChanged);
			//
			// _rangeBarColor
			//
			this._rangeBarColor.Indentions = 0;
			resources.ApplyResources(this._rangeBarColor, "_rangeBarColor");
			this._rangeBarColor.Name = "_rangeBarColor";
			this._rangeBarColor.ValueChanged += new System.EventHandler(this.ValueChanged);
			//
			// _rangeBarProgressLength
			//
			this._rangeBarProgressLength.Indentions = 0;
			resources.ApplyResources(this._rangeBarProgressLength, "_rangeBarProgressLength");
			this._rangeBarProgressLength.Name = "_rangeBarProgressLength";
			this._rangeBarProgressLength.ValueChanged += new System.EventHandler(this.ValueChanged);
			//
			// _rangeBarProgressColor
			//
			this._rangeBarProgressColor.Indentions = 0;
			resources.ApplyResources(this._rangeBarProgressColor, "_rangeBarProgressColor");
			this._rangeBarProgressColor.Name = "_rangeBarProgressColor";
			this._rangeBarProgressColor.ValueChanged += new System.EventHandler(this.ValueChanged);
			//
			// RangeBarPanel
			//
			ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pbRangeBar)).EndInit();
		}

		#endregion
	}
}
