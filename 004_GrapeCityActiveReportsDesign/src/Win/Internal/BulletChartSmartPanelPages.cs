using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Dashboard.Design.Properties;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.Enterprise.Data.Expressions;
using DashboardResources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using BoundPropertyEditor = PropertyEditor;
	/// <summary>
	/// The base class of the bullet chart smart panel pages.
	/// </summary>
	internal class BulletChartPanelBase : DesignerActionPage
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BulletChartPanelBase"/> class.
		/// </summary>
		/// <param name="designer">
		/// The <see cref="Dashboard.BulletChartDesigner"/> instance that owns the page.
		/// </param>
		/// <param name="panelName">The name of the panel.</param>
		protected BulletChartPanelBase(BulletChartDesigner designer, string panelName)
			: base(designer.ReportItem.Site, panelName)
		{
			Designer = designer;
			// Pages can hold more editors than the side panel's height, so they scroll instead of
			// clipping.
			AutoScroll = true;
		}

		/// <summary>
		/// Gets the designer that owns the page.
		/// </summary>
		public BulletChartDesigner Designer { get; }
	}

	/// <summary>
	/// The BulletChartGeneralPanel class.
	/// </summary>
	internal sealed class BulletChartGeneralPanel : BulletChartPanelBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BulletChartGeneralPanel"/> class.
		/// </summary>
		/// <param name="designer">
		/// The <see cref="Dashboard.BulletChartDesigner"/> instance that owns the page.
		/// </param>
		public BulletChartGeneralPanel(BulletChartDesigner designer)
			: base(designer, "General_Panel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			var nameEditor = CreateReportItemNameEditor(Designer.ReportItem);

			var tooltipEditor = new BoundPropertyEditor(
				ServiceProvider,
				DashboardResources.BulletChartSmartPanelTooltipLabel,
				Designer.ReportItem,
				"ToolTip");

			// Layout is suspended while controls are added so the stack lays out once when the
			// transaction ends.
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Add(Stack(true, nameEditor, tooltipEditor));
			}
		}
	}

	/// <summary>
	/// The BulletChartDataPanel class.
	/// </summary>
	internal class BulletChartDataPanel : BulletChartPanelBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BulletChartDataPanel"/> class.
		/// </summary>
		/// <param name="designer">
		/// The <see cref="Dashboard.BulletChartDesigner"/> instance that owns the page.
		/// </param>
		public BulletChartDataPanel(BulletChartDesigner designer)
			: base(designer, "Data_Panel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			var valueEditor = new BoundPropertyEditor(ServiceProvider, DashboardResources.BulletChartSmartPanelValueLabel, Designer.ReportItem, "Value");
			var expectedValueEditor = new BoundPropertyEditor(ServiceProvider, DashboardResources.BulletChartSmartPanelTargetValueLabel, Designer.ReportItem, "TargetValue");

			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Add(Stack(valueEditor, expectedValueEditor));
			}
		}

	}

	/// <summary>
	/// The BulletChartNavigationPanel class.
	/// </summary>
	internal class BulletChartNavigationPanel : BulletChartPanelBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BulletChartNavigationPanel"/> class.
		/// </summary>
		/// <param name="designer">
		/// The <see cref="Dashboard.BulletChartDesigner"/> instance that owns the page.
		/// </param>
		public BulletChartNavigationPanel(BulletChartDesigner designer)
			: base(designer, "Navigation_Panel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			var documentMap = new BoundPropertyEditor(
				ServiceProvider,
				DashboardResources.SparklineSmartPanelDocumentMapLabel,
				Designer.ReportItem,
				"Label");

			var bookmarkId = new BoundPropertyEditor(
				ServiceProvider,
				DashboardResources.SparklineSmartPanelBookmarkIDLabel,
				Designer.ReportItem,
				"Bookmark");

			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Add(Stack(documentMap, bookmarkId));
			}
		}

	}

	/// <summary>
	/// The BulletChartVisibilityPanel class.
	/// </summary>
	internal class BulletChartVisibilityPanel : BulletChartPanelBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BulletChartVisibilityPanel"/> class.
		/// </summary>
		/// <param name="designer">
		/// The <see cref="Dashboard.BulletChartDesigner"/> instance that owns the page.
		/// </param>
		public BulletChartVisibilityPanel(BulletChartDesigner designer)
			: base(designer, "Visibility_Panel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Add(Stack(new VisibilityEditor2(ServiceProvider, Designer.ReportItem)));
			}
		}
	}

	#region LabelsPage
	/// <summary>
	/// The BulletChartLabelsPanel class.
	/// </summary>
	internal class BulletChartLabelsPanel : BulletChartPanelBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BulletChartLabelsPanel"/> class.
		/// </summary>
		/// <param name="designer">
		/// The <see cref="Dashboard.BulletChartDesigner"/> instance that owns the page.
		/// </param>
		public BulletChartLabelsPanel(BulletChartDesigner designer)
			: base(designer, "Label_Panel")
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Add(Stack(new LabelsEditorPanel(ServiceProvider, Designer)));
			}
		}

		private class LabelsEditorPanel : VerticalStackPanel
		{
			private readonly IServiceProvider _serviceProvider;
			private readonly BulletChartDesigner _designer;
			#region Controls
			private BoundPropertyEditor _labelsVisibilityEditor;
			private BoundPropertyEditor _labelFormatEditor;
			private TextStyleEditor _labelFontEditor;
			#endregion

			public LabelsEditorPanel(IServiceProvider serviceProvider, BulletChartDesigner designer)
			{
				_serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
				_designer = designer ?? throw new ArgumentNullException(nameof(designer));
				InitializeComponent();
				// Applied once after the editors exist so format and font start enabled only when
				// labels are shown; later toggles go through ValueChanged.
				UpdateControlsVisibility();
			}

			private void InitializeComponent()
			{
				using (new SuspendLayoutTransaction(this))
				{
					_labelsVisibilityEditor = new BoundPropertyEditor(_serviceProvider, DashboardResources.BulletChartSmartPanelDisplayLabelsCaption, _designer.ReportItem, "ShowLabels");
					_labelsVisibilityEditor.Margin = Padding.Empty;
					_labelsVisibilityEditor.ValueChanged += (a, b) => UpdateControlsVisibility();
					Controls.Add(_labelsVisibilityEditor);

					_labelFormatEditor = new BoundPropertyEditor(_serviceProvider, DashboardResources.BulletChartSmartPanelLabelsFormatCaption, _designer.ReportItem, "LabelFormat");
					_labelFormatEditor.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, _labelFormatEditor.ControlInfo, 1);
					Controls.Add(_labelFormatEditor);

					var labelStylePropertyGroup = _designer.DesignerCustomProperties["LabelStyle"];
					_labelFontEditor = new TextStyleEditor(_serviceProvider, _designer.ReportItem, labelStylePropertyGroup);
					_labelFontEditor.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, _serviceProvider, 1);
					Controls.Add(_labelFontEditor);
				}
			}

			private void UpdateControlsVisibility()
			{
				// Assumes the ShowLabels editor always holds a bool; a null or other type throws
				// here.
				var visible = (bool)_labelsVisibilityEditor.Value;
				_labelFormatEditor.Enabled = visible;
				_labelFontEditor.Enabled = visible;
			}
		}
	}
	#endregion

	#region RangesPage
	/// <summary>
	/// The BulletChartRangesPanel class.
	/// </summary>
	internal sealed class BulletChartRangesPanel : BulletChartPanelBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BulletChartRangesPanel"/> class.
		/// </summary>
		/// <param name="designer">
		/// The <see cref="Dashboard.BulletChartDesigner"/> instance that owns the page.
		/// </param>
		public BulletChartRangesPanel(BulletChartDesigner designer)
			: base(designer, "Range_Panel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			var minEditor = new BoundPropertyEditor(ServiceProvider, DashboardResources.BulletChartSmartPanelMinLabel, Designer.ReportItem, "WorstValue");
			var rangesGroup = new RangeEditorPanel(ServiceProvider, Designer);
			var maxEditor = new BoundPropertyEditor(ServiceProvider, DashboardResources.BulletChartSmartPanelMaxLabel, Designer.ReportItem, "BestValue");

			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Add(Stack(minEditor, rangesGroup, maxEditor));
			}
		}

		private sealed class RangeEditorPanel : VerticalStackPanel
		{
			private readonly IServiceProvider _serviceProvider;
			private readonly BulletChartDesigner _designer;
			private readonly bool isCreated;

			private CheckBoxEx _range2CheckBox;
			private BoundPropertyEditor _range1Editor;
			private BoundPropertyEditor _range2Editor;

			public RangeEditorPanel(IServiceProvider serviceProvider, BulletChartDesigner designer)
			{
				_serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
				_designer = designer ?? throw new ArgumentNullException(nameof(designer));
				InitializeComponent();
				// The second range editor starts enabled and checked only when the designer
				// already holds more than one range; with zero or one range both start off.
				_range2Editor.Enabled = _range2CheckBox.Checked = _designer.Ranges.Count > 1;
				// Set last so the CheckedChanged handler, which the assignment above fires, does
				// nothing while the panel is still being built.
				isCreated = true;
			}

			private void InitializeComponent()
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					_range1Editor = new BoundPropertyEditor(
						_serviceProvider, 
						DashboardResources.BulletChartSmartPanelRange1Label,
						_designer.ReportItem, 
						"Range1Boundary");

					_range1Editor.Margin = Padding.Empty;
					Controls.Add(_range1Editor);

					_range2CheckBox = new CheckBoxEx(_serviceProvider);
					_range2CheckBox.Width = ClientSize.Width;
					_range2CheckBox.Text = DashboardResources.BulletChartSmartPanelRange2Indicator;
					_range2CheckBox.CheckedChanged += (a, b) => UpdateRange2EditorState();
					Controls.Add(_range2CheckBox);

					_range2Editor = new BoundPropertyEditor(
						_serviceProvider,
						DashboardResources.BulletChartSmartPanelRange2Label, 
						_designer.ReportItem, 
						"Range2Boundary");

					_range2Editor.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, _range2Editor.ControlInfo, 1);
					Controls.Add(_range2Editor);
				}
			}

			private void UpdateRange2EditorState()
			{
				// Ignores check changes raised during construction, when the initial state is
				// applied and the designer must not be modified.
				if (!isCreated)
					return;

				// On checking, the box stays checked only if the designer has at least one range;
				// with zero ranges it reverts to unchecked, and the enabled state below follows.
				if (_range2CheckBox.Checked)
				{
					_range2CheckBox.Checked = _designer.Ranges.Count > 0;
				}
				else if (_designer.Range2Boundary != null)
				{
					// On unchecking, a non-empty second boundary is cleared to an empty expression
					// in both the designer and the editor; an already empty one is left untouched
					// to avoid a redundant write.
					if (!ReportItemDesignerBase.IsEmptyExpression(_designer.Range2Boundary))
						_range2Editor.Value = _designer.Range2Boundary = ExpressionInfo.FromString(string.Empty);
				}

				// Runs after any correction above, so the editor's enabled state always matches
				// the final checkbox state.
				_range2Editor.Enabled = _range2CheckBox.Checked;
			}
		}
	}
	#endregion
}
