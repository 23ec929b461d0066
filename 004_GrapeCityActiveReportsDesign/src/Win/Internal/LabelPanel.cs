/*
 * Builds the label page of the bullet chart designer from an inner stack. The stack holds a
 * ShowLabels editor, an indented LabelFormat editor and an indented text style editor for the
 * LabelStyle custom property. Changing ShowLabels enables or disables the other two editors.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using GrapeCity.ActiveReports.Design.Resources.Dashboard;

	#region Label

	internal class LabelPanel : DesignerPanelBase
	{
		public LabelPanel(BulletChartDesigner designer) : base(designer, "Label_Panel")
		{
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			using (new LayoutSuspender(this, true))
			{
				this.Controls.Add(this.Stack(new LabelEditorsPanel(this.ServiceProvider, this.Designer)));
			}
		}

		private class LabelEditorsPanel : StackPanel
		{
			private readonly IServiceProvider _serviceProvider;
			private readonly BulletChartDesigner _designer;
			private PropertyEditor _labelsVisibilityEditor;
			private PropertyEditor _labelFormatEditor;
			private TextStyleEditor _labelFontEditor;

			public LabelEditorsPanel(IServiceProvider serviceProvider, BulletChartDesigner designer)
			{
				_serviceProvider = serviceProvider ?? throw new ArgumentNullException("serviceProvider");
				_designer = designer ?? throw new ArgumentNullException("designer");
				this.InitializeComponent();
				this.UpdateControlsVisibility();
			}

			private void InitializeComponent()
			{
				using (new LayoutSuspender(this))
				{
					_labelsVisibilityEditor = new PropertyEditor(
						_serviceProvider, Resources.BulletChartSmartPanelDisplayLabelsCaption,
						_designer.ReportItem, "ShowLabels");
					this._labelsVisibilityEditor.Margin = Padding.Empty;
					this._labelsVisibilityEditor.ValueChanged += (o, args) => UpdateControlsVisibility();
					this.Controls.Add(this._labelsVisibilityEditor);

					// Label Number format
					_labelFormatEditor = new PropertyEditor(
						_serviceProvider, Resources.BulletChartSmartPanelLabelsFormatCaption,
						_designer.ReportItem, "LabelFormat");
					this._labelFormatEditor.Margin = MarginHelper.UpdateMarginByIndent(Padding.Empty,
						this._labelFormatEditor.ControlInfo, 1);
					this.Controls.Add(_labelFormatEditor);
					// Label Style

					CustomProperty labelStyleProperty = _designer.DesignerCustomProperties["LabelStyle"];
					_labelFontEditor = new TextStyleEditor(_serviceProvider, _designer.ReportItem, labelStyleProperty);
					this._labelFontEditor.Margin = MarginHelper.UpdateMarginByIndent(Padding.Empty, this._serviceProvider,
						1);
					this.Controls.Add(_labelFontEditor);
				}
			}

			private void UpdateControlsVisibility()
			{
				// The editor value is unboxed directly, so it must be a bool. This runs once at
				// construction and again on each ValueChanged of the ShowLabels editor.
				var enabled = (bool)this._labelsVisibilityEditor.Value;
				this._labelFormatEditor.Enabled = enabled;
				this._labelFontEditor.Enabled = enabled;
			}
		}
	}

	#endregion
}
