using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed partial class RangePanel : BulletChartPanelBase
	{
		public RangePanel(BulletChartDesigner designer) : base(designer, "Range_Panel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			// Worst value.
			var range0Editor = new PropertyEditor(ServiceProvider, GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.BulletChartSmartPanelMinLabel, Designer.ReportItem, nameof(BulletChartDesigner.WorstValue));

			// Range Boundaries.
			Range2EditorGroup rangeBoundaryControl = new Range2EditorGroup(ServiceProvider, Designer);

			// Best value.
			var range1Editor = new PropertyEditor(ServiceProvider, GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.BulletChartSmartPanelMaxLabel, Designer.ReportItem, nameof(BulletChartDesigner.BestValue));

			using (new LayoutSuspender(this, true))
			{
				// Editors are stacked worst value, range boundary group, best value, matching the
				// order of the bound properties.
				Controls.Add(Stack(range0Editor, rangeBoundaryControl, range1Editor));
			}
		}

		private sealed partial class Range2EditorGroup : DesignerPanelBase
		{
			/// <summary>
			/// Both arguments are required before InitializeComponent builds the editors.
			/// </summary>
			public Range2EditorGroup(IServiceProvider serviceProvider, BulletChartDesigner designer)
			{
				_serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
				_designer = designer ?? throw new ArgumentNullException(nameof(designer));

				InitializeComponent();

				// Activate the range 2 checkbox and editor only if there is more than one range.

				_range2Editor.Enabled = _range2CheckBox.Checked = _designer.Ranges.Count > 1;
				// This is set last, so any CheckedChanged raised by the initial Checked assignment
				// above returns early and cannot clear Range2Boundary during construction.
				isCreated = true;
			}

			/// <summary>
			/// Unchecking clears a non-empty Range2 boundary. Checking keeps the box checked only
			/// when at least one range exists. The editor's enabled state always follows the box.
			/// </summary>
			private void UpdateRange2EditorState()
			{
				// Ignores events fired before construction finishes.
				if (!isCreated)
				{
					return;
				}

				// If Range 2 checkBox currently is not checked
				if (!_range2CheckBox.Checked)
				{
					// and there is a non-empty Range2 boundary, clear it.

					if (_designer.Range2Boundary != null)
					{
						// Only a non-empty expression is replaced. The designer and the editor
						// receive the same empty expression, so they stay in step.
						if (!ReportItemDesignerBase.IsEmptyExpression(_designer.Range2Boundary))
						{
							_range2Editor.Value = _designer.Range2Boundary = ExpressionInfo.FromString(String.Empty);
						}
					}
				}
				else
				{
					// Keep the Range2 checkBox checked only if there are ranges.
					_range2CheckBox.Checked = _designer.Ranges.Count > 0;
				}

				//Disable/Enable Range2 editor.
				_range2Editor.Enabled = _range2CheckBox.Checked;
			}

			private void OnRange2CheckBoxCheckedChanged(object sender, EventArgs e)
			{
				UpdateRange2EditorState();
			}
		}
	}
}
