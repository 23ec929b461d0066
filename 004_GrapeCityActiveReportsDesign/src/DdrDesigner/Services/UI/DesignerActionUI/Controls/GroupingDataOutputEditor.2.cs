/*
 * Edits three properties of a component: its data element name, its collection name, and whether
 * it produces output. The two names use typed value editors, and output uses a Yes/No radio pair.
 * Any change raises GroupingChanged. The output value is read and written through a
 * ComponentProperty wrapped by Output. UpdateUI copies the stored value back into the buttons, and
 * a counter makes OutputChangedHandler ignore the CheckedChanged events that copy causes.
 * RebindComponent points all three bindings at another component and then resyncs the buttons.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal partial class GroupingDataOutputEditor : DesignerActionContainer
	{
		public event EventHandler GroupingChanged;

		/// <summary>
		/// Casts the raw property value to DataElementOutput. The setter writes the value and then
		/// notifies GroupingChanged listeners.
		/// </summary>
		private DataElementOutput Output
		{
			get
			{
				return (DataElementOutput)elementOutput.GetValue();
			}
			set
			{
				elementOutput.SetValue(value);
				this.OnGroupingChanged();
			}
		}

		/// <summary>
		/// Rebinds to a new component without recreating any controls. It does not raise
		/// GroupingChanged itself.
		/// </summary>
		public void RebindComponent(object component)
		{
			this.elementOutput = ComponentProperty.Create(component, "DataElementOutput");
			this.elementNameEditor.ComponentProperty = ComponentProperty.Create(component, "DataElementName");
			this.collectionEditor.ComponentProperty = ComponentProperty.Create(component, "DataCollectionName");
			this.UpdateUI();
		}

		public GroupingDataOutputEditor(IServiceProvider serviceProvider, object component) : base(serviceProvider)
		{
			this.elementOutput = ComponentProperty.Create(component, "DataElementOutput");
			using (new SuspendLayoutTransaction(this, true))
			{
				this.elementNameEditor = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.ElementName, component, "DataElementName");
				this.elementNameEditor.ValueChanged += this.OnValueChanged;
				this.collectionEditor = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.Collection, component, "DataCollectionName");
				this.collectionEditor.ValueChanged += this.OnValueChanged;
				LabelEx labelEx = new LabelEx(this.ServiceProvider, null);
				labelEx.Text = CommonSmartPanel.Output;
				this.yesOutputButton = new RadioButtonEx(this.ServiceProvider);
				this.yesOutputButton.Text = CommonSmartPanel.Yes;
				// Set before the handler is attached on the next line, so the initial state is
				// never written back to the component.
				this.yesOutputButton.Checked = (this.Output == DataElementOutput.Output);
				this.yesOutputButton.CheckedChanged += this.OutputChangedHandler;
				this.yesOutputButton.Indentions = 1;
				this.noOutputButton = new RadioButtonEx(this.ServiceProvider);
				this.noOutputButton.Text = CommonSmartPanel.No;
				this.noOutputButton.CheckedChanged += this.OutputChangedHandler;
				this.noOutputButton.Indentions = 1;
				base.Controls.Add(this.elementNameEditor);
				base.Controls.Add(this.collectionEditor);
				base.Controls.Add(labelEx);
				base.Controls.Add(this.yesOutputButton);
				base.Controls.Add(this.noOutputButton);
			}
			// Runs once both buttons exist. If the stored value is neither Output nor NoOutput,
			// both buttons end up unchecked.
			this.UpdateUI();
		}

		private void OnValueChanged(object sender, EventArgs e)
		{
			this.OnGroupingChanged();
		}

		private void OnGroupingChanged()
		{
			if (this.GroupingChanged != null)
			{
				this.GroupingChanged(this, new EventArgs());
			}
		}

		private void OutputChangedHandler(object sender, EventArgs e)
		{
			// A positive count means UpdateUI is changing the buttons, so the echo must not be
			// written back.
			if (this._suppressOutputChangedEvent > 0)
			{
				return;
			}
			if (this.yesOutputButton.Checked)
			{
				this.Output = DataElementOutput.Output;
				return;
			}
			// When neither button is checked, for example during a switch or after UpdateUI
			// cleared both, nothing is written.
			if (this.noOutputButton.Checked)
			{
				this.Output = DataElementOutput.NoOutput;
			}
		}

		private void UpdateUI()
		{
			// A counter rather than a flag, so nested calls stay suppressed until the outermost
			// one finishes. The finally block restores it even if a setter throws.
			this._suppressOutputChangedEvent++;
			try
			{
				this.yesOutputButton.Checked = (this.Output == DataElementOutput.Output);
				this.noOutputButton.Checked = (this.Output == DataElementOutput.NoOutput);
			}
			finally
			{
				this._suppressOutputChangedEvent--;
			}
		}
	}
}
