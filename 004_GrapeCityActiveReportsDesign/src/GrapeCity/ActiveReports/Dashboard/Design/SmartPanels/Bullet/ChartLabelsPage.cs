/*
 * Builds the bullet chart's labels page. The nested LabelsEditor stacks a ShowLabels editor, a
 * LabelFormat editor and a text style editor for the designer's LabelStyle custom property, the
 * last two indented one level. Whenever ShowLabels changes, the format and style editors are
 * enabled or disabled to match, so they stay on the page but cannot be edited while labels are
 * off.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Bullet
{
    using LayoutStyle = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle;
    using Resources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;
    using DesignTextStyleEditor = GrapeCity.ActiveReports.Design.Win.Internal.TextStyleEditor;
    using VerticalPanel = GrapeCity.ActiveReports.Design.Win.Internal.VerticalStackPanel;
    using TypedValueEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor;
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Standard design pattern")]
	internal class ChartLabelsPage : ChartPageBase
	{
		public ChartLabelsPage(BulletChartDesigner designer) : base(designer, "Label_Panel")
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Add(Stack(
					new LabelsEditor(ServiceProvider, Designer)
				));
			}
		}

		private class LabelsEditor : VerticalPanel
		{
			private readonly IServiceProvider _serviceProvider;
			private readonly BulletChartDesigner _designer;

			private TypedValueEditor _labelsVisibilityEditor;
			private TypedValueEditor _labelFormatEditor;
			private DesignTextStyleEditor _labelFontEditor;

			public LabelsEditor(IServiceProvider serviceProvider, BulletChartDesigner designer)
			{
				_serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
				_designer = designer ?? throw new ArgumentNullException(nameof(designer));

				InitializeComponent();
				// Runs after InitializeComponent because it reads and sets all three editor
				// fields; calling it here makes the first enabled state match the stored
				// ShowLabels value.
				UpdateControlsVisibility();
			}

			private void InitializeComponent()
			{
				using (new SuspendLayoutTransaction(this))
				{
					_labelsVisibilityEditor = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove,
						Resources.BulletChartSmartPanelDisplayLabelsCaption,
						_designer.ReportItem, "ShowLabels");
					_labelsVisibilityEditor.Margin = Padding.Empty;
					_labelsVisibilityEditor.ValueChanged += (sender, args) => UpdateControlsVisibility();
					Controls.Add(_labelsVisibilityEditor);

					_labelFormatEditor = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove,
						Resources.BulletChartSmartPanelLabelsFormatCaption,
						_designer.ReportItem, "LabelFormat");
					_labelFormatEditor.Margin = GrapeCity.ActiveReports.Design.Win.Internal.LayoutHelpers.UpdateMarginByIndent(Padding.Empty, _serviceProvider, 1);
					Controls.Add(_labelFormatEditor);

					var labelStyleProperty = _designer.DesignerCustomProperties["LabelStyle"];
					_labelFontEditor = new DesignTextStyleEditor(_serviceProvider, _designer.ReportItem, labelStyleProperty);
					_labelFontEditor.Margin = GrapeCity.ActiveReports.Design.Win.Internal.LayoutHelpers.UpdateMarginByIndent(Padding.Empty, _serviceProvider, 1);
					Controls.Add(_labelFontEditor);
				}
			}

			private void UpdateControlsVisibility()
			{
				// The cast assumes the ShowLabels editor holds a boxed bool; any other value type
				// throws here.
				var isEnabled = (bool)_labelsVisibilityEditor.Value;
				_labelFormatEditor.Enabled = isEnabled;
				_labelFontEditor.Enabled = isEnabled;
			}
		}
	}
}
