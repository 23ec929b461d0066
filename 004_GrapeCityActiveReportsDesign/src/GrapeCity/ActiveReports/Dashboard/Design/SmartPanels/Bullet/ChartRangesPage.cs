/*
 * Builds the bullet chart's ranges page: editors for WorstValue and BestValue around a nested
 * RangeEditor. RangeEditor shows the first range boundary, a check box that turns the second range
 * on, and the second boundary editor indented below it. Unchecking the box clears a non-empty
 * Range2Boundary and disables its editor.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.Enterprise.Data.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Bullet
{
    using LayoutStyle = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle;
    using Resources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;
    using VerticalPanel = GrapeCity.ActiveReports.Design.Win.Internal.VerticalStackPanel;
    using TypedValueEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor;
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Standard design pattern")]
	internal sealed class ChartRangesPage : ChartPageBase
	{
		public ChartRangesPage(BulletChartDesigner designer) : base(designer, "Range_Panel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			var minEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.BulletChartSmartPanelMinLabel,
				Designer.ReportItem, "WorstValue");
			var rangeEditor = new RangeEditor(ServiceProvider, Designer);
			var maxEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.BulletChartSmartPanelMaxLabel,
				Designer.ReportItem, "BestValue");

			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Add(Stack(
					minEditor,
					rangeEditor,
					maxEditor
				));
			}
		}

		private sealed class RangeEditor : VerticalPanel
		{
			private readonly IServiceProvider _serviceProvider;
			private readonly BulletChartDesigner _designer;
			/// <summary>
			/// Stays false while the constructor sets the check box's first state, so the
			/// CheckedChanged handler ignores that change.
			/// </summary>
			private readonly bool isCreated;

			private CheckBoxEx _range2CheckBox;
			private TypedValueEditor _range1Editor, _range2Editor;

			public RangeEditor(IServiceProvider serviceProvider, BulletChartDesigner designer)
			{
				_serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
				_designer = designer ?? throw new ArgumentNullException(nameof(designer));

				InitializeComponent();
				// The box starts checked, and the second editor enabled, only when the designer
				// already has two or more ranges; for example, one range leaves both off.
				_range2Editor.Enabled = _range2CheckBox.Checked = _designer.Ranges.Count > 1;
				isCreated = true;
			}

			private void InitializeComponent()
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					_range1Editor = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove,
						Resources.BulletChartSmartPanelRange1Label,
						_designer.ReportItem, "Range1Boundary");
					_range1Editor.Margin = Padding.Empty;
					Controls.Add(_range1Editor);

					_range2CheckBox = new CheckBoxEx(_serviceProvider);
					_range2CheckBox.Width = ClientSize.Width;
					_range2CheckBox.Text = Resources.BulletChartSmartPanelRange2Indicator;
					_range2CheckBox.CheckedChanged += (sender, args) => UpdateRange2EditorState();
					Controls.Add(_range2CheckBox);

					_range2Editor = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove,
						Resources.BulletChartSmartPanelRange2Label,
						_designer.ReportItem, "Range2Boundary");
					_range2Editor.Margin = GrapeCity.ActiveReports.Design.Win.Internal.LayoutHelpers.UpdateMarginByIndent(Padding.Empty, _serviceProvider, 1);
					Controls.Add(_range2Editor);
				}
			}

			private void UpdateRange2EditorState()
			{
				if (!isCreated)
					return;

				// Checking the box keeps it checked only if the designer has at least one range;
				// with zero ranges it is reset to unchecked, which raises CheckedChanged again and
				// runs the clearing branch.
				if (_range2CheckBox.Checked)
				{
					_range2CheckBox.Checked = _designer.Ranges.Count > 0;
				}
				else if (_designer.Range2Boundary != null &&
					!ReportItemDesignerBase.IsEmptyExpression(_designer.Range2Boundary))
				{
					// Writes an empty-string expression to both the designer and the editor so the
					// displayed value matches the model.
					_range2Editor.Value = _designer.Range2Boundary = ExpressionInfo.FromString(string.Empty);
				}

				_range2Editor.Enabled = _range2CheckBox.Checked;
			}
		}
	}
}
