/*
 * Holds the editor panel for the icon set data visualizer. One editor selects the icon set name,
 * and five editors hold the values paired with its icons. Each value editor sits beside a picture
 * box showing the icon at that position. The previews are built by evaluating an IconSet
 * expression through the expression evaluator. They are refreshed after construction, after
 * SetExpression and whenever the icon set editor's value changes; editing the five values does not
 * refresh them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.ReportsCore.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
	internal partial class IconSetPanel : DataVisualizerBasePanel
	{
		public IconSetPanel(IServiceProvider serviceProvider, IExpressionEvaluatorService expressionEvaluator)
			: base(serviceProvider, expressionEvaluator)
		{
			this.InitializeComponent();
			// The picture boxes must already exist from InitializeComponent before images can be
			// assigned.
			this.UpdateIconSetImages();
		}

		public override string GetExpression()
		{
			string iconSet = _iconSet.ValueAsExpression.Expression;
			// With no icon set chosen, the panel produces an empty expression instead of an
			// IconSet call.
			if (string.IsNullOrEmpty(iconSet))
				return string.Empty;

			return
				string.Format(
					System.Globalization.CultureInfo.InvariantCulture,
					"=IconSet({0},{1},{2},{3},{4},{5})",
					ConvertToExpression(iconSet),
					ConvertToExpression(_iconSetValue1.ValueAsExpression),
					ConvertToExpression(_iconSetValue2.ValueAsExpression),
					ConvertToExpression(_iconSetValue3.ValueAsExpression),
					ConvertToExpression(_iconSetValue4.ValueAsExpression),
					ConvertToExpression(_iconSetValue5.ValueAsExpression)
				);
		}

		public override void SetDefaultValue()
		{
			if (_iconSet != null)
			{
				string exceptionText;
				// Applies only once the editor has been created.
				_iconSet.Value = _iconSet.ConvertFromSafely("GrayArrows", out exceptionText);
			}
		}

		public override void SetExpression(ExpressionInfo[] expressions, string keyField)
		{
			string exceptionText;
			// Only the icon set name is evaluated as a constant. The five values go to their
			// editors as expressions, and at least six arguments are required.
			_iconSet.Value = _iconSet.ConvertFromSafely(expressions[0].IsConstant ? expressions[0].EvalConst(false) : expressions[0], out exceptionText);
			_iconSetValue1.Value = _iconSetValue1.ConvertFromSafely(expressions[1], out exceptionText);
			_iconSetValue2.Value = _iconSetValue2.ConvertFromSafely(expressions[2], out exceptionText);
			_iconSetValue3.Value = _iconSetValue3.ConvertFromSafely(expressions[3], out exceptionText);
			_iconSetValue4.Value = _iconSetValue4.ConvertFromSafely(expressions[4], out exceptionText);
			_iconSetValue5.Value = _iconSetValue5.ConvertFromSafely(expressions[5], out exceptionText);

			this.UpdateIconSetImages();
		}

		private void cbIconSet_SelectionChangeCommitted(object sender, EventArgs e)
		{
			this.UpdateIconSetImages();
		}

		private void UpdateIconSetImages()
		{
			_pbIcon1.Image = GetImage(0);
			_pbIcon2.Image = GetImage(1);
			_pbIcon3.Image = GetImage(2);
			_pbIcon4.Image = GetImage(3);
			_pbIcon5.Image = GetImage(4);
		}

		private Image GetImage(int index)
		{			
			// Exactly one flag is true and marks the icon to render. For index 2 the booleans
			// format as "False","False","True","False","False" after the icon set argument.
			string expression = string.Format(System.Globalization.CultureInfo.InvariantCulture, "=IconSet(\"{0}\",\"{1}\",\"{2}\",\"{3}\",\"{4}\",\"{5}\")", 
                _iconSet.ValueAsExpression, index == 0, index == 1, index == 2, index == 3, index == 4);
			object imageData = _expressionEvaluator.Evaluate(ExpressionInfo.FromString(expression));
			if (imageData == null)
				return null;			

			if (imageData is byte[])
				return Image.FromStream(new MemoryStream((byte[])imageData));

			if (imageData is Stream)
				return Image.FromStream(imageData as Stream);

			if (imageData is DataVisualizerInfo)
            {
                // A DataVisualizerInfo result is rendered at the size of _pbIcon1 at 96 DPI on
                // both axes. All five boxes therefore receive images of that one size.
                return Image.FromStream(((DataVisualizerInfo)imageData).GetImage(_pbIcon1.Width, _pbIcon1.Height, 96f, 96f, null, null).Stream);
            }

            return null;
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataVisualizerForm));
			this._pbIcon2 = new System.Windows.Forms.PictureBox();
			this._pbIcon3 = new System.Windows.Forms.PictureBox();
			this._pbIcon4 = new System.Windows.Forms.PictureBox();
			this._pbIcon5 = new System.Windows.Forms.PictureBox();
			this._pbIcon1 = new System.Windows.Forms.PictureBox();
			IconSetWrapper wrapper = new IconSetWrapper();
			this._iconSet = new TypedValueEditor(this._serviceProvider, LayoutStyle.LabelAbove, CommonResources.DataVisualizerFormIconSetLabel, wrapper, "IconSet");
			this._iconSetValue1 = new TypedValueEditor(this._serviceProvider, LayoutStyle.LabelAbove, CommonResources.DataVisualizerFormIconSetValue1Label, wrapper, "Value1");
			this._iconSetValue2 = new TypedValueEditor(this._serviceProvider, LayoutStyle.LabelAbove, CommonResources.DataVisualizerFormIconSetValue2Label, wrapper, "Value2");
			this._iconSetValue3 = new TypedValueEditor(this._serviceProvider, LayoutStyle.LabelAbove, CommonResources.DataVisualizerFormIconSetValue3Label, wrapper, "Value3");
			this._iconSetValue4 = new TypedValueEditor(this._serviceProvider, LayoutStyle.LabelAbove, CommonResources.DataVisualizerFormIconSetValue4Label, wrapper, "Value4");
			this._iconSetValue5 = new TypedValueEditor(this._serviceProvider, LayoutStyle.LabelAbove, CommonResources.DataVisualizerFormIconSetValue5Label, wrapper, "Value5");
			this.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._pbIcon2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._pbIcon3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._pbIcon4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._pbIcon5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._pbIcon1)).BeginInit();
			resources.ApplyResources(this, "tlpIconSet");
			this.Name = "tlpIconSet";
			this.Controls.Add(this._iconSet, 0, 0);
			this.Controls.Add(this._pbIcon1, 0, 1);
			this.Controls.Add(this._iconSetValue1, 1, 1);
			this.Controls.Add(this._pbIcon2, 0, 2);
			this.Controls.Add(this._iconSetValue2, 1, 2);
			this.Controls.Add(this._pbIcon3, 0, 3);
			this.Controls.Add(this._iconSetValue3, 1, 3);
			this.Controls.Add(this._pbIcon4, 0, 4);
			this.Controls.Add(this._iconSetValue4, 1, 4);
			this.Controls.Add(this._pbIcon5, 0, 5);
			this.Controls.Add(this._iconSetValue5, 1, 5);
			this.SetColumnSpan(this._iconSet, 2);
			this._pbIcon2.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this._pbIcon2, "pbIcon2");
			this._pbIcon2.Name = "_pbIcon2";
			this._pbIcon2.TabStop = false;
			this._pbIcon3.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this._pbIcon3, "pbIcon3");
			this._pbIcon3.Name = "_pbIcon3";
			this._pbIcon3.TabStop = false;
			this._pbIcon4.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this._pbIcon4, "pbIcon4");
			this._pbIcon4.Name = "_pbIcon4";
			this._pbIcon4.TabStop = false;
			this._pbIcon5.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this._pbIcon5, "pbIcon5");
			this._pbIcon5.Name = "_pbIcon5";
			this._pbIcon5.TabStop = false;
			this._pbIcon1.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this._pbIcon1, "pbIcon1");
			this._pbIcon1.Name = "_pbIcon1";
			this._pbIcon1.TabStop = false;
			this._iconSet.Indentions = 0;
			resources.ApplyResources(this._iconSet, "_iconSet");
			this._iconSet.Name = "_iconSet";
			this._iconSet.ValueChanged += new System.EventHandler(this.cbIconSet_SelectionChangeCommitted);
			this._iconSetValue1.Indentions = 0;
			resources.ApplyResources(this._iconSetValue1, "_iconSetValue1");
			this._iconSetValue1.Name = "_iconSetValue1";
			this._iconSetValue2.Indentions = 0;
			resources.ApplyResources(this._iconSetValue2, "_iconSetValue2");
			this._iconSetValue2.Name = "_iconSetValue2";
			this._iconSetValue3.Indentions = 0;
			resources.ApplyResources(this._iconSetValue3, "_iconSetValue3");
			this._iconSetValue3.Name = "_iconSetValue3";
			this._iconSetValue4.Indentions = 0;
			resources.ApplyResources(this._iconSetValue4, "_iconSetValue4");
			this._iconSetValue4.Name = "_iconSetValue4";
			this._iconSetValue5.Indentions = 0;
			resources.ApplyResources(this._iconSetValue5, "_iconSetValue5");
			this._iconSetValue5.Name = "_iconSetValue5";
			this.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._pbIcon2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._pbIcon3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._pbIcon4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._pbIcon5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._pbIcon1)).EndInit();
		}
	}
}
