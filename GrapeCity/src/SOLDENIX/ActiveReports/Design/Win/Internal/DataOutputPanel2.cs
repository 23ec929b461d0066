/*
 * Builds the bullet chart's data output settings: an element name editor plus radio buttons for
 * the report item's DataElementOutput. Each button starts checked from the property's current
 * value. Any button change rewrites the property from whichever button is checked. The Auto and
 * contents-only buttons are created only when their flags are set, and DataOutputPanel2 passes
 * true for both.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Bullet;
using ReportItemDataElementOutput = GrapeCity.ActiveReports.PageReportModel.DataElementOutput;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class DataOutputPanel2 : BulletChartPanelBase
	{
		public DataOutputPanel2(BulletChartDesigner designer)
			: base(designer, "DataOutputPanel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			var outputPanel = new OutputSelectorPanel(ServiceProvider, Designer, true,true);
			using (new LayoutSuspender(this, true))
			{
				Controls.Add(Stack(outputPanel));
			}
		}

		private sealed class OutputSelectorPanel : VerticalStackPanel
		{
			private RadioButtonEx autoOutputButton;
			private RadioButtonEx yesOutputButton;
			private RadioButtonEx noOutputButton;
			private RadioButtonEx _contentsOnlyButton;
			private PropertyEditor nameEditor;
			private readonly IServiceProvider _serviceProvider;
			private readonly BulletChartDesigner _designer;
			/// <summary>
			/// Bound once to the report item's DataElementOutput; read and written only through
			/// Output.
			/// </summary>
			private readonly PropertyEditorContext elementOutput;
			private readonly bool hasAuto;
			private readonly bool _hasContentsOnly;

			public OutputSelectorPanel(IServiceProvider serviceProvider, BulletChartDesigner designer, bool hasAuto, bool hasContentsOnly)
			{
				_serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
				_designer = designer ?? throw new ArgumentNullException(nameof(designer));
				this.hasAuto = hasAuto;
				this._hasContentsOnly = hasContentsOnly;
				elementOutput = PropertyEditorContext.Create(_designer.ReportItem, "DataElementOutput");
				InitializeComponent();
			}

			/// <summary>
			/// Each button's Checked is set before its handler is attached, so the initial state is
			/// not written back to the property.
			/// </summary>
			private void InitializeComponent()
			{
				using (new LayoutSuspender(this))
				{
					nameEditor = new PropertyEditor(_serviceProvider,Resources.ElementNameCaption, _designer.ReportItem,"DataElementName");
					nameEditor.Dock = DockStyle.Top;
					Controls.Add(nameEditor);
					// Output
					var outputLabel = new LabelEx(_serviceProvider, null)
					{
						Text = Resources.OutputCaption
					};
					outputLabel.Dock = DockStyle.Top;
					Controls.Add(outputLabel);

					if (hasAuto)
					{
						autoOutputButton = new RadioButtonEx(_serviceProvider);
						autoOutputButton.Text = Resources.AutoLabel;
						autoOutputButton.Checked = Output == ReportItemDataElementOutput.Auto;
						autoOutputButton.CheckedChanged += OutputChangedHandler;
						autoOutputButton.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, autoOutputButton.ControlInfo, 1);
						autoOutputButton.Dock = DockStyle.Top;
						Controls.Add(autoOutputButton);
					}

					yesOutputButton = new RadioButtonEx(_serviceProvider);
					yesOutputButton.Text = Resources.YesLabel;
					yesOutputButton.Checked = Output == ReportItemDataElementOutput.Output;
					yesOutputButton.CheckedChanged += OutputChangedHandler;
					yesOutputButton.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, yesOutputButton.ControlInfo, 1);
					yesOutputButton.Dock = DockStyle.Top;
					Controls.Add(yesOutputButton);

					noOutputButton = new RadioButtonEx(_serviceProvider);
					noOutputButton.Text = Resources.NoLabel;
					noOutputButton.Checked = Output == ReportItemDataElementOutput.NoOutput;
					noOutputButton.CheckedChanged += OutputChangedHandler;
					noOutputButton.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, noOutputButton.ControlInfo, 1);
					noOutputButton.Dock = DockStyle.Top;
					Controls.Add(noOutputButton);

					if (!_hasContentsOnly)
						return;

					_contentsOnlyButton = new RadioButtonEx(_serviceProvider);
					_contentsOnlyButton.Text = Resources.ContentOnlyButton;
					_contentsOnlyButton.Checked = Output == ReportItemDataElementOutput.ContentsOnly;
					_contentsOnlyButton.CheckedChanged += OutputChangedHandler;
					_contentsOnlyButton.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, _contentsOnlyButton.ControlInfo, 1);
					_contentsOnlyButton.Indentions = 1;
					_contentsOnlyButton.Dock = DockStyle.Top;
					Controls.Add(_contentsOnlyButton);
				}
			}

			private ReportItemDataElementOutput Output
			{
				get
				{
					return (ReportItemDataElementOutput)elementOutput.GetValue();
				}
				set
				{
					elementOutput.SetValue(value);
				}
			}

			/// <summary>
			/// Tests yes, then no, then Auto, then contents-only. The optional buttons are
			/// null-checked because they exist only under their flags. If no button is checked,
			/// nothing is written.
			/// </summary>
			private void OutputChangedHandler(object sender, EventArgs e)
			{
				if (yesOutputButton.Checked)
					Output = ReportItemDataElementOutput.Output;
				else if (noOutputButton.Checked)
					Output = ReportItemDataElementOutput.NoOutput;
				else if (autoOutputButton != null && autoOutputButton.Checked)
					Output = ReportItemDataElementOutput.Auto;
				else if (_contentsOnlyButton != null && _contentsOnlyButton.Checked)
					Output = ReportItemDataElementOutput.ContentsOnly;
			}
		}
	}
}
