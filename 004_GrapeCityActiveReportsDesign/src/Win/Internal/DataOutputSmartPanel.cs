/*
 * Builds the data output section of a bullet chart designer panel, editing the report item's
 * DataElementName and DataElementOutput. The outer panel only hosts an OutputOptionsPanel with
 * both optional choices, Auto and contents-only, turned on. That panel reads DataElementOutput
 * through one binding to check a matching radio button, then writes the choice back through the
 * same binding whenever a button changes.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using Res = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using BoundPropertyEditor = PropertyEditor;
	using PropertyBinding2 = BindingFactory;
	/// <summary>
	/// Represents the displaying of <see cref="GrapeCity.ActiveReports.Design.Win.Internal.DataOutputSmartPanel"/>.
	/// </summary>
	internal sealed class DataOutputSmartPanel : BulletChartPanelBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GrapeCity.ActiveReports.Design.Win.Internal.DataOutputSmartPanel"/> class.
		/// </summary>
		public DataOutputSmartPanel(BulletChartDesigner designer)
			: base(designer, "DataOutputPanel")
		{
			InitializeControls();
		}

		#region Intialization
		private void InitializeControls()
		{
			var rootStack = new OutputOptionsPanel(this.ServiceProvider, this.Designer, true, true);

			using (new SuspendLayoutTransaction(this, true))
			{
				this.Controls.Add(Stack(new Control[] { rootStack }));
			}
		}
		#endregion

		private sealed class OutputOptionsPanel : VerticalStackPanel
		{
			private RadioButtonEx autoOutputButton;
			private RadioButtonEx yesOutputButton;
			private RadioButtonEx noOutputButton;
			private RadioButtonEx _contentsOnlyButton;
			private BoundPropertyEditor nameEditor;

			private readonly IServiceProvider _serviceProvider;
			private readonly BulletChartDesigner _designer;
			/// <summary>
			/// This binding backs the Output property, so both the starting radio states and later
			/// changes go through it.
			/// </summary>
			private readonly PropertyBinding2 elementOutput;
			private readonly bool hasAuto;
			private readonly bool _hasContentsOnly;

			public OutputOptionsPanel(IServiceProvider serviceProvider, BulletChartDesigner designer, bool hasAutoOption, bool hasContentsOnlyOption)
			{
				this._serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
				this._designer = designer ?? throw new ArgumentNullException(nameof(designer));
				this.hasAuto = hasAutoOption;
				this._hasContentsOnly = hasContentsOnlyOption;
				this.elementOutput = PropertyBinding2.Create(this._designer.ReportItem, "DataElementOutput");

				InitializeComponent();
			}

			/// <summary>
			/// Each radio's Checked is set in its initializer before CheckedChanged is attached, so
			/// building the panel never writes DataElementOutput back. When contents-only is off,
			/// the early return still leaves the using block and ends the layout transaction.
			/// </summary>
			private void InitializeComponent()
			{
				using (new SuspendLayoutTransaction(this))
				{
					this.nameEditor = new BoundPropertyEditor(this._serviceProvider, Res.ElementNameCaption, this._designer.ReportItem, "DataElementName")
					{
						Dock = System.Windows.Forms.DockStyle.Top,
					};
					this.Controls.Add(this.nameEditor);

					var outputLabel = new LabelEx(this._serviceProvider, null)
					{
						Text = Res.OutputCaption,
						Dock = System.Windows.Forms.DockStyle.Top,
					};
					this.Controls.Add(outputLabel);

					if (this.hasAuto)
					{
						this.autoOutputButton = new RadioButtonEx(this._serviceProvider)
						{
							Text = Res.AutoLabel,
							Checked = Output == DataElementOutput.Auto
						};
						this.autoOutputButton.CheckedChanged += OutputChangedHandler;
						this.autoOutputButton.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, this.autoOutputButton.ControlInfo, 1);
						this.autoOutputButton.Dock = System.Windows.Forms.DockStyle.Top;
						this.Controls.Add(this.autoOutputButton);
					}

					this.yesOutputButton = new RadioButtonEx(this._serviceProvider)
					{
						Text = Res.YesLabel,
						Checked = Output == DataElementOutput.Output
					};
					this.yesOutputButton.CheckedChanged += OutputChangedHandler;
					this.yesOutputButton.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, this.yesOutputButton.ControlInfo, 1);
					this.yesOutputButton.Dock = System.Windows.Forms.DockStyle.Top;
					this.Controls.Add(this.yesOutputButton);

					this.noOutputButton = new RadioButtonEx(this._serviceProvider)
					{
						Text = Res.NoLabel,
						Checked = Output == DataElementOutput.NoOutput
					};
					this.noOutputButton.CheckedChanged += OutputChangedHandler;
					this.noOutputButton.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, this.noOutputButton.ControlInfo, 1);
					this.noOutputButton.Dock = System.Windows.Forms.DockStyle.Top;
					this.Controls.Add(this.noOutputButton);

					if (!this._hasContentsOnly)
						return;
					this._contentsOnlyButton = new RadioButtonEx(this._serviceProvider)
					{
						Text = Res.ContentOnlyButton,
						Checked = Output == DataElementOutput.ContentsOnly
					};
					this._contentsOnlyButton.CheckedChanged += OutputChangedHandler;
					this._contentsOnlyButton.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, this._contentsOnlyButton.ControlInfo, 1);
					this._contentsOnlyButton.Indentions = 1;
					this._contentsOnlyButton.Dock = System.Windows.Forms.DockStyle.Top;
					this.Controls.Add(this._contentsOnlyButton);
				}
			}

			private DataElementOutput Output
			{
				// The cast expects the binding to hold a DataElementOutput value.
				get => (DataElementOutput)this.elementOutput.GetValue();
				set => this.elementOutput.SetValue(value);
			}

			private void OutputChangedHandler(object sender, EventArgs e)
			{
				// Checks buttons in a fixed order: Yes, No, Auto, then contents-only. The last two
				// need null checks because they are not created when their option is off. If no
				// button is checked, Output is left unchanged.
				if (this.yesOutputButton.Checked)
					Output = DataElementOutput.Output;
				else if (this.noOutputButton.Checked)
					Output = DataElementOutput.NoOutput;
				else if (autoOutputButton != null && autoOutputButton.Checked)
					Output = DataElementOutput.Auto;
				else if (this._contentsOnlyButton != null && this._contentsOnlyButton.Checked)
					Output = DataElementOutput.ContentsOnly;
			}
		}
	}
}
