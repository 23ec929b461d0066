/*
 * Builds the range page of the bullet chart designer. A WorstValue editor and a BestValue editor
 * sit around an inner panel that pairs a checkbox with a second range boundary editor. That panel
 * keeps the checkbox, the editor's enabled state and the designer's Range2Boundary consistent.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using GrapeCity.ActiveReports.Design.Resources.Dashboard;

	internal sealed partial class RangePanel : DesignerPanelBase
	{
		public RangePanel(BulletChartDesigner designer) : base(designer, "Range_Panel")
		{
			this.InitializeControls();
		}

		private void InitializeControls()
		{
			var minValue = new PropertyEditor(this.ServiceProvider, Resources.BulletChartSmartPanelMinLabel, this.Designer.ReportItem, "WorstValue");
			var range2 = new Range2EditorPanel(this.ServiceProvider, this.Designer);
			var maxValue = new PropertyEditor(this.ServiceProvider, Resources.BulletChartSmartPanelMaxLabel, this.Designer.ReportItem, "BestValue");
			using (new LayoutSuspender(this, true))
			{
				this.Controls.Add(this.Stack(minValue, range2, maxValue));
			}
		}

		private sealed partial class Range2EditorPanel : StackPanel
		{
			private readonly IServiceProvider _serviceProvider;
			private readonly BulletChartDesigner _designer;
			private CheckBox _range2CheckBox;
			private PropertyEditor _range2Editor;
			private bool isCreated;

			public Range2EditorPanel(IServiceProvider serviceProvider, BulletChartDesigner designer)
			{
				_serviceProvider = serviceProvider ?? throw new ArgumentNullException("serviceProvider");
				_designer = designer ?? throw new ArgumentNullException("designer");
				this.InitializeComponent();
				// The checkbox starts checked, and the editor enabled, only when the designer has
				// more than one range; for example, two ranges check it.
				this._range2Editor.Enabled = this._range2CheckBox.Checked = _designer.Ranges.Count > 1;
				isCreated = true;
			}

			private void UpdateRange2EditorState()
			{
				// Any call made before the constructor sets isCreated does nothing, so setting the
				// initial checked state cannot clear the boundary.
				if (!isCreated)
					return;

				// A checked box stays checked only if at least one range exists. Unchecking with a
				// non-empty boundary resets it to an empty expression in both the designer and the
				// editor.
				if (this._range2CheckBox.Checked)
				{
					this._range2CheckBox.Checked = _designer.Ranges.Count > 0;
				}
				else if (_designer.Range2Boundary != null && !ReportItemDesignerBase.IsEmptyExpression(_designer.Range2Boundary))
				{
					this._range2Editor.Value = _designer.Range2Boundary = ExpressionInfo.FromString(string.Empty);
				}
				this._range2Editor.Enabled = this._range2CheckBox.Checked;
			}
		}
	}
}
