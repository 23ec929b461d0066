/*
 * Edits an icon-set data visualizer in the report designer: one editor picks the icon set and five
 * editors hold the value for each icon, each shown beside a preview image. SetExpression spreads
 * an incoming array of six expressions over these editors, and GetExpression joins them back into
 * one =IconSet(...) expression. Previews come from passing a made-up IconSet expression for each
 * icon to the shared expression evaluator. They are refreshed after construction, when the set
 * editor's value changes, and after SetExpression. InitializeComponent must run before any
 * refresh, because it creates the picture boxes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using DesignResources = GrapeCity.ActiveReports;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
	class IconSetPanel : DataVisualizerBasePanel
	{
		/// <summary>
		/// The set editor and the five value editors share one IconSetWrapper, each bound to its
		/// own property: IconSet, then Value1 to Value5.
		/// </summary>
		private TypedValueEditor _iconSet;
		private TypedValueEditor _iconSetValue1;
		private TypedValueEditor _iconSetValue2;
		private TypedValueEditor _iconSetValue3;
		private TypedValueEditor _iconSetValue4;
		private TypedValueEditor _iconSetValue5;
		private PictureBox _pbIcon2;
		private PictureBox _pbIcon3;
		private PictureBox _pbIcon4;
		private PictureBox _pbIcon5;
		private PictureBox _pbIcon1;


		public IconSetPanel(IServiceProvider sp, IExpressionEvaluatorService expressionEvaluator)
			: base(sp, expressionEvaluator)
		{
			InitializeComponent();
			// Images are loaded once at construction so the default set shows before any
			// expression is set.
			UpdateIconSetImages();
		}

		public override string GetExpression()
		{
			var iconSetExp = _iconSet.ValueAsExpression.Expression;
			// With no icon set chosen, an empty string is returned instead of an IconSet call.
			if (string.IsNullOrEmpty(iconSetExp))
			{
				return string.Empty;
			}
			// The set is passed as its raw expression string, while each value passes its
			// expression object through the base class ConvertToExpression.
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "=IconSet({0},{1},{2},{3},{4},{5})",
				ConvertToExpression(iconSetExp), ConvertToExpression(_iconSetValue1.ValueAsExpression),
				ConvertToExpression(_iconSetValue2.ValueAsExpression), ConvertToExpression(_iconSetValue3.ValueAsExpression),
				ConvertToExpression(_iconSetValue4.ValueAsExpression), ConvertToExpression(_iconSetValue5.ValueAsExpression));
		}

		/// <summary>
		/// exps must hold at least six entries in this order: the set, then Value1 to Value5. A
		/// shorter array throws IndexOutOfRangeException at the first missing index.
		/// </summary>
		public override void SetExpression(ExpressionInfo[] exps, string rootClass)
		{
			string expression;
			// Only the icon set name is evaluated when constant; the five thresholds stay as
			// expressions so non-constant values survive.
			_iconSet.Value = _iconSet.ConvertFromSafely(exps[0].IsConstant ? exps[0].EvalConst() : exps[0], out expression);

			_iconSetValue1.Value = _iconSetValue1.ConvertFromSafely(exps[1], out expression);
			_iconSetValue2.Value = _iconSetValue2.ConvertFromSafely(exps[2], out expression);
			_iconSetValue3.Value = _iconSetValue3.ConvertFromSafely(exps[3], out expression);
			_iconSetValue4.Value = _iconSetValue4.ConvertFromSafely(exps[4], out expression);
			_iconSetValue5.Value = _iconSetValue5.ConvertFromSafely(exps[5], out expression);

			// Refresh explicitly, since setting Value here may not go through the selection path
			// that updates the images.
			UpdateIconSetImages();
		}

		private void cbIconSet_SelectionChangeCommitted(object sender, EventArgs e)
		{
			// This handler is attached to _iconSet.ValueChanged in InitializeComponent.
			UpdateIconSetImages();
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
			// Builds a one-off expression whose flags are all False except the one at index, e.g.
			// index 2 gives False,False,True,False,False, so the evaluator returns just that icon.
			var exp = string.Format(System.Globalization.CultureInfo.InvariantCulture, "=IconSet(\"{0}\",\"{1}\",\"{2}\",\"{3}\",\"{4}\",\"{5}\")", _iconSet.ValueAsExpression,
				index == 0, index == 1, index == 2, index == 3, index == 4);
			// The result may be bytes, a stream or a DataVisualizerInfo; any other type, or null,
			// leaves the preview box empty.
			var objStream = _expressionEvaluator.Evaluate(ExpressionInfo.FromString(exp));
			if (objStream == null)
			{
				return null;
			}
			if (objStream is byte[])
			{
				// The MemoryStream is left open because a GDI+ Image needs its source stream for
				// as long as the image is used.
				return Image.FromStream(new System.IO.MemoryStream(objStream as byte[]));
			}
			else if (objStream is System.IO.Stream)
            {
                return Image.FromStream(objStream as System.IO.Stream);
            }
            else if(objStream is ActiveReports.Rendering.GraphicalRenderers.DataVisualizerInfo)
            {
                // Every icon is rendered at the size of the first preview box, so all five boxes
                // are expected to share one size.
                return Image.FromStream(DataVisualizerInfoExtensions.GetImage(objStream as ActiveReports.Rendering.GraphicalRenderers.DataVisualizerInfo, _pbIcon1.Width, _pbIcon1.Height, 96f, 96f).Stream);
            }
			return null;
		}

		/// <summary>
		/// Resources are read from DataVisualizerForm's resource set, so keys such as "tlpIconSet"
		/// and "pbIcon1" must exist there. Row 0 holds the set editor spanning both columns. Rows 1
		/// to 5 each put a preview in column 0 and its value editor in column 1.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataVisualizerForm));
			_pbIcon2 = new PictureBox();
			_pbIcon3 = new PictureBox();
			_pbIcon4 = new PictureBox();
			_pbIcon5 = new PictureBox();
			_pbIcon1 = new PictureBox();
            IconSetWrapper icon = new IconSetWrapper();
            _iconSet = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, DesignResources.Design.Resources.CommonResources.DataVisualizerFormIconSetLabel, icon, "IconSet");
			_iconSetValue1 = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, DesignResources.Design.Resources.CommonResources.DataVisualizerFormIconSetValue1Label, icon, "Value1");
			_iconSetValue2 = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, DesignResources.Design.Resources.CommonResources.DataVisualizerFormIconSetValue2Label, icon, "Value2");
			_iconSetValue3 = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, DesignResources.Design.Resources.CommonResources.DataVisualizerFormIconSetValue3Label, icon, "Value3");
			_iconSetValue4 = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, DesignResources.Design.Resources.CommonResources.DataVisualizerFormIconSetValue4Label, icon, "Value4");
			_iconSetValue5 = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, DesignResources.Design.Resources.CommonResources.DataVisualizerFormIconSetValue5Label, icon, "Value5");
			SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(_pbIcon2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(_pbIcon3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(_pbIcon4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(_pbIcon5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(_pbIcon1)).BeginInit();
			resources.ApplyResources(this, "tlpIconSet");
			Name = "tlpIconSet";
			Controls.Add(_iconSet, 0, 0);
			Controls.Add(_pbIcon1, 0, 1);
			Controls.Add(_iconSetValue1, 1, 1);
			Controls.Add(_pbIcon2, 0, 2);
			Controls.Add(_iconSetValue2, 1, 2);
			Controls.Add(_pbIcon3, 0, 3);
			Controls.Add(_iconSetValue3, 1, 3);
			Controls.Add(_pbIcon4, 0, 4);
			Controls.Add(_iconSetValue4, 1, 4);
			Controls.Add(_pbIcon5, 0, 5);
			Controls.Add(_iconSetValue5, 1, 5);
			SetColumnSpan(_iconSet, 2);
			_pbIcon2.BackColor = Color.Transparent;
			resources.ApplyResources(_pbIcon2, "pbIcon2");
			_pbIcon2.Name = "_pbIcon2";
			_pbIcon2.TabStop = false;
			_pbIcon3.BackColor = Color.Transparent;
			resources.ApplyResources(_pbIcon3, "pbIcon3");
			_pbIcon3.Name = "_pbIcon3";
			_pbIcon3.TabStop = false;
			_pbIcon4.BackColor = Color.Transparent;
			resources.ApplyResources(_pbIcon4, "pbIcon4");
			_pbIcon4.Name = "_pbIcon4";
			_pbIcon4.TabStop = false;
			_pbIcon5.BackColor = Color.Transparent;
			resources.ApplyResources(_pbIcon5, "pbIcon5");
			_pbIcon5.Name = "_pbIcon5";
			_pbIcon5.TabStop = false;
			_pbIcon1.BackColor = Color.Transparent;
			resources.ApplyResources(_pbIcon1, "pbIcon1");
			_pbIcon1.Name = "_pbIcon1";
			_pbIcon1.TabStop = false;

			_iconSet.Indentions = 0;
			resources.ApplyResources(_iconSet, "_iconSet");
			_iconSet.Name = "_iconSet";
			_iconSet.ValueChanged += new EventHandler(cbIconSet_SelectionChangeCommitted);

			_iconSetValue1.Indentions = 0;
			resources.ApplyResources(_iconSetValue1, "_iconSetValue1");
			_iconSetValue1.Name = "_iconSetValue1";

			_iconSetValue2.Indentions = 0;
			resources.ApplyResources(_iconSetValue2, "_iconSetValue2");
			_iconSetValue2.Name = "_iconSetValue2";

			_iconSetValue3.Indentions = 0;
			resources.ApplyResources(_iconSetValue3, "_iconSetValue3");
			_iconSetValue3.Name = "_iconSetValue3";

			_iconSetValue4.Indentions = 0;
			resources.ApplyResources(_iconSetValue4, "_iconSetValue4");
			_iconSetValue4.Name = "_iconSetValue4";

			_iconSetValue5.Indentions = 0;
			resources.ApplyResources(_iconSetValue5, "_iconSetValue5");
			_iconSetValue5.Name = "_iconSetValue5";

			ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(_pbIcon2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(_pbIcon3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(_pbIcon4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(_pbIcon5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(_pbIcon1)).EndInit();

		}
	}
}
