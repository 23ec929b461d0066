/*
 * Smart-tag page for bullet chart labels. It holds one group of three editors bound to the report
 * item: label visibility, label format and the custom LabelStyle font. The visibility editor's
 * ValueChanged handler re-runs UpdateControlsVisibility, which enables the format and font editors
 * only while labels are shown.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using GrapeCity.ActiveReports.Dashboard.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class LabelPanel : BulletChartPanelBase
	{
		public LabelPanel(BulletChartDesigner designer) : base(designer, "Label_Panel")
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			using (new LayoutSuspender(this, true))
			{
				base.Controls.Add(Stack(new Control[] {
					new LabelEditorGroup(ServiceProvider, Designer)
				}));
			}
		}

		/// <summary>
		/// Provides smart-tag UI for configuration Bullet chart's label appearance.
		/// </summary>
		private partial class LabelEditorGroup : DesignerPanelBase
		{
			public LabelEditorGroup(IServiceProvider serviceProvider, BulletChartDesigner designer)
			{
				_serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
				_designer = designer ?? throw new ArgumentNullException(nameof(designer));

				InitializeComponent();
				// This must follow InitializeComponent, because it reads and sets editors created
				// there.
				UpdateControlsVisibility();
			}

			/// <summary>
			/// Initializes the visual components.
			/// </summary>
			private void InitializeComponent()
			{
				using (new LayoutSuspender(this))
				{
					// Show label
					_labelsVisibilityEditor = new PropertyEditor(_serviceProvider, GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.BulletChartSmartPanelDisplayLabelsCaption, _designer.ReportItem, "ShowLabels");
					_labelsVisibilityEditor.Margin = Padding.Empty;
					_labelsVisibilityEditor.ValueChanged +=
						 (object sender, EventArgs e) => UpdateControlsVisibility();
					base.Controls.Add(_labelsVisibilityEditor);

					// Label format
					_labelFormatEditor = new PropertyEditor(_serviceProvider, GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.BulletChartSmartPanelLabelsFormatCaption, _designer.ReportItem, "LabelFormat");
					_labelFormatEditor.Margin = LayoutHelper.UpdateMarginByIndent(Padding.Empty, _labelFormatEditor.ControlInfo, 1);
					base.Controls.Add(_labelFormatEditor);

					// Label font
					var labelStyle = (_designer.DesignerCustomProperties["LabelStyle"] as CustomStyleProperty);
					_labelFontEditor = new TextStyleEditor(_serviceProvider, _designer.ReportItem, labelStyle);
					_labelFontEditor.Margin = LayoutHelper.UpdateMarginByIndent(Padding.Empty, _serviceProvider, 1);
					base.Controls.Add(_labelFontEditor);
				}
			}

			/// <summary>
			/// Switches on/off formatters and font editor in depend on value of labels visibility editor.
			/// </summary>
			private void UpdateControlsVisibility()
			{
				//Enable editors if labels are visible
				bool enable = (bool)_labelsVisibilityEditor.Value;
				// The visibility editor's Value must be a bool; the cast fails on null or any
				// other type.
				_labelFormatEditor.Enabled = enable;
				_labelFontEditor.Enabled = enable;
			}

			private void OnLabelsVisibilityValueChanged(object sender, EventArgs e)
			{
				UpdateControlsVisibility();
			}
		}
	}
}
