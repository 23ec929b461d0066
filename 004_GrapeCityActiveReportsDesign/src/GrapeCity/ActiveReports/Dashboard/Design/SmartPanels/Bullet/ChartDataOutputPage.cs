/*
 * Builds the bullet chart's data output page: an element name editor plus a radio group that edits
 * the report item's DataElementOutput property. The nested editor reads the current value through
 * a ComponentProperty to preselect one button, and each button change writes the matching enum
 * value back. The Auto and Contents only buttons exist only when their constructor flags are set.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Bullet
{
    using LayoutStyle = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle;
    using Resources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;
    using VerticalPanel = GrapeCity.ActiveReports.Design.Win.Internal.VerticalStackPanel;
    using ComponentProperty = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ComponentProperty;
    using TypedValueEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor;
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Standard design pattern")]
	internal sealed class ChartDataOutputPage : ChartPageBase
	{
		public ChartDataOutputPage(BulletChartDesigner designer)
			: base(designer, "DataOutputPanel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			var content =
				new ElementNameAndOutputEditor(ServiceProvider, Designer, hasAutoOption: true, hasContentsOnlyOption: true);

			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Add(Stack(content));
			}
		}

		private sealed class ElementNameAndOutputEditor : VerticalPanel
		{
			private RadioButtonEx autoOutputButton;
			private RadioButtonEx yesOutputButton;
			private RadioButtonEx noOutputButton;
			private RadioButtonEx _contentsOnlyButton;
			private TypedValueEditor nameEditor;

			private readonly IServiceProvider _serviceProvider;
			private readonly BulletChartDesigner _designer;
			private readonly ComponentProperty elementOutput;
			private readonly bool hasAuto;
			private readonly bool _hasContentsOnly;

			private DataElementOutput Output
			{
				get
				{
					return (DataElementOutput)elementOutput.GetValue();
				}
				set
				{
					elementOutput.SetValue(value);
				}
			}

			public ElementNameAndOutputEditor(IServiceProvider serviceProvider, BulletChartDesigner designer, bool hasAutoOption, bool hasContentsOnlyOption)
			{
				_serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
				_designer = designer ?? throw new ArgumentNullException(nameof(designer));
				hasAuto = hasAutoOption;
				_hasContentsOnly = hasContentsOnlyOption;

				// Created before InitializeComponent because the buttons' initial Checked states
				// read Output through it.
				this.elementOutput = ComponentProperty.Create(_designer.ReportItem, "DataElementOutput");
				InitializeComponent();
			}

			/// <summary>
			/// Each button's Checked state is set before its handler is attached, so building the
			/// panel writes nothing back to the report item. Returning early when there is no
			/// contents-only option still leaves the using block, so the transaction is disposed.
			/// </summary>
			private void InitializeComponent()
			{
				using (new SuspendLayoutTransaction(this))
				{
					this.nameEditor = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, Resources.ElementNameCaption,
						_designer.ReportItem, "DataElementName");
					this.nameEditor.Dock = DockStyle.Top;
					this.Controls.Add(this.nameEditor);

					var label = new LabelEx(_serviceProvider, null) { Text = Resources.OutputCaption };
					label.Dock = DockStyle.Top;
					this.Controls.Add(label);

					if (hasAuto)
					{
						this.autoOutputButton = new RadioButtonEx(_serviceProvider);
						this.autoOutputButton.Text = Resources.AutoLabel;
						this.autoOutputButton.Checked = this.Output == DataElementOutput.Auto;
						this.autoOutputButton.CheckedChanged += this.OutputChangedHandler;
						this.autoOutputButton.Margin = GrapeCity.ActiveReports.Design.Win.Internal.LayoutHelpers.UpdateMarginByIndent(Padding.Empty, this.autoOutputButton.ControlInfo, 1);
						this.autoOutputButton.Dock = DockStyle.Top;
						this.Controls.Add(this.autoOutputButton);
					}
					this.yesOutputButton = new RadioButtonEx(_serviceProvider);
					this.yesOutputButton.Text = Resources.YesLabel;
					this.yesOutputButton.Checked = this.Output == DataElementOutput.Output;
					this.yesOutputButton.CheckedChanged += this.OutputChangedHandler;
					this.yesOutputButton.Margin = GrapeCity.ActiveReports.Design.Win.Internal.LayoutHelpers.UpdateMarginByIndent(Padding.Empty, this.yesOutputButton.ControlInfo, 1);
					this.yesOutputButton.Dock = DockStyle.Top;
					this.Controls.Add(this.yesOutputButton);

					this.noOutputButton = new RadioButtonEx(_serviceProvider);
					this.noOutputButton.Text = Resources.NoLabel;
					this.noOutputButton.Checked = this.Output == DataElementOutput.NoOutput;
					this.noOutputButton.CheckedChanged += this.OutputChangedHandler;
					this.noOutputButton.Margin = GrapeCity.ActiveReports.Design.Win.Internal.LayoutHelpers.UpdateMarginByIndent(Padding.Empty, this.noOutputButton.ControlInfo, 1);
					this.noOutputButton.Dock = DockStyle.Top;
					this.Controls.Add(this.noOutputButton);

					if (!_hasContentsOnly)
					{
						return;
					}
					_contentsOnlyButton = new RadioButtonEx(_serviceProvider);
					_contentsOnlyButton.Text = Resources.ContentOnlyButton;
					_contentsOnlyButton.Checked = Output == DataElementOutput.ContentsOnly;
					_contentsOnlyButton.CheckedChanged += OutputChangedHandler;
					_contentsOnlyButton.Margin = GrapeCity.ActiveReports.Design.Win.Internal.LayoutHelpers.UpdateMarginByIndent(Padding.Empty, _contentsOnlyButton.ControlInfo, 1);
					_contentsOnlyButton.Indentions = 1;
					_contentsOnlyButton.Dock = DockStyle.Top;
					Controls.Add(_contentsOnlyButton);
				}
			}

			/// <summary>
			/// Runs for both the button being cleared and the one being set; the pass that sees a
			/// checked button writes it, so the value ends as the new choice. Auto and Contents
			/// only are null-checked because they may not exist, and if none is checked Output is
			/// left as it was.
			/// </summary>
			private void OutputChangedHandler(object sender, EventArgs e)
			{
				if (this.yesOutputButton.Checked)
				{
					this.Output = DataElementOutput.Output;
				}
				else if (this.noOutputButton.Checked)
				{
					this.Output = DataElementOutput.NoOutput;
				}
				else if (this.autoOutputButton != null && this.autoOutputButton.Checked)
				{
					this.Output = DataElementOutput.Auto;
				}
				else if (_contentsOnlyButton != null && _contentsOnlyButton.Checked)
				{
					Output = DataElementOutput.ContentsOnly;
				}
			}
		}
	}
}
