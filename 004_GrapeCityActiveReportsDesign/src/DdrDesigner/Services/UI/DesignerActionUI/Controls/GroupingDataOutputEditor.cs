/*
 * Edits three output properties of a grouping component: DataElementName and DataCollectionName
 * through two typed value editors, and DataElementOutput through a Yes/No radio pair. A change in
 * either editor, or a radio click that writes Output, raises GroupingChanged. UpdateUI copies the
 * current DataElementOutput value into the radios. While it does so, a counter makes the radio
 * handler ignore the resulting CheckedChanged events, so syncing never writes back.
 * RebindComponent points all three bindings at another component and then resyncs the radios.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using System.Windows.Forms.Layout;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal partial class GroupingDataOutputEditor : DesignerActionContainer
	{
		/// <summary>
		/// Binding to the component's DataElementOutput property; the two text editors hold their
		/// own bindings, so RebindComponent must replace all three.
		/// </summary>
		private ComponentProperty elementOutput;
		private readonly TypedValueEditor elementNameEditor;
		private readonly TypedValueEditor collectionEditor;
		private readonly RadioButtonEx yesOutputButton, noOutputButton;
		/// <summary>
		/// Greater than zero only while UpdateUI is setting the radios; it is a counter rather than
		/// a flag, so nested suppression unwinds correctly.
		/// </summary>
		private int _suppressOutputChangedEvent;

		public event EventHandler GroupingChanged;

		/// <summary>
		/// Setting writes through to the component and raises GroupingChanged; getting casts
		/// whatever the bound property currently returns.
		/// </summary>
		private DataElementOutput Output
		{
			get
			{
				return (GrapeCity.ActiveReports.PageReportModel.DataElementOutput)this.elementOutput.GetValue();
			}

			set
			{
				this.elementOutput.SetValue(value);
				OnGroupingChanged();
			}
		}

		public void RebindComponent(object component)
		{
			// Replaced before UpdateUI runs, because UpdateUI reads Output through this binding.
			this.elementOutput = ComponentProperty.Create(component, "DataElementOutput");
			this.elementNameEditor.ComponentProperty = ComponentProperty.Create(component, "DataElementName");
			this.collectionEditor.ComponentProperty = ComponentProperty.Create(component, "DataCollectionName");
			UpdateUI();
		}

		public GroupingDataOutputEditor(IServiceProvider provider, object component) : base(provider)
		{
			// Assigned first because the Yes button's initial state below reads Output.
			this.elementOutput = ComponentProperty.Create(component, "DataElementOutput");
			using(new SuspendLayoutTransaction(this, true))
			{
				this.elementNameEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Common.ElementName, component, "DataElementName");
				elementNameEditor.ValueChanged += OnValueChanged;
				this.collectionEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Common.Collection, component, "DataCollectionName");
				collectionEditor.ValueChanged += OnValueChanged;
				var outputlabel = new LabelEx(ServiceProvider);
				outputlabel.Text = Common.Output;

				yesOutputButton = new RadioButtonEx(ServiceProvider);
				yesOutputButton.Text = Common.Yes;
				// Set before the handler is attached, so this initial check causes no write; the
				// No button is left to UpdateUI.
				yesOutputButton.Checked = Output == DataElementOutput.Output;
				yesOutputButton.CheckedChanged += OutputChangedHandler;
				yesOutputButton.Indentions = 1;

				noOutputButton = new RadioButtonEx(ServiceProvider);
				noOutputButton.Text = Common.No;
				noOutputButton.CheckedChanged += OutputChangedHandler;
				noOutputButton.Indentions = 1;

				this.Controls.Add(this.elementNameEditor);
				this.Controls.Add(this.collectionEditor);
				this.Controls.Add(outputlabel);
				this.Controls.Add(this.yesOutputButton);
				this.Controls.Add(this.noOutputButton);
			}

			UpdateUI();
		}

		private void OnValueChanged(object sender, EventArgs e)
		{
			OnGroupingChanged();
		}

		private void OnGroupingChanged()
		{
			GroupingChanged?.Invoke(this, new EventArgs());
		}

		/// <summary>
		/// When the stored value is neither Output nor NoOutput, both radios can be unchecked, and
		/// then nothing is written.
		/// </summary>
		private void OutputChangedHandler(object sender, EventArgs e)
		{
			if(_suppressOutputChangedEvent > 0)
				return;
			if(yesOutputButton.Checked)
				Output = DataElementOutput.Output;
			else if(noOutputButton.Checked)
				Output = DataElementOutput.NoOutput;
		}

		private void UpdateUI()
		{
			// Raised before the Checked assignments so the CheckedChanged events they fire return
			// early in OutputChangedHandler.
			_suppressOutputChangedEvent++;
			try
			{
				// Any other enum value leaves both radios unchecked.
				yesOutputButton.Checked = Output == DataElementOutput.Output;
				noOutputButton.Checked = Output == DataElementOutput.NoOutput;
			}
			finally
			{
				_suppressOutputChangedEvent--;
			}
		}
	}
}
