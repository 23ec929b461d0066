/*
 * Edits a component's DataElementName, DataCollectionName and DataElementOutput properties in a
 * designer action panel, and raises GroupingChanged whenever one of them is changed through the
 * panel. The two text editors write their own properties and report through OnValueChanged. The
 * Yes/No radio buttons are mapped onto DataElementOutput by OutputChangedHandler, which writes
 * through the Output property. UpdateUI pushes the stored value back into the buttons under a
 * suppression counter, so refreshing them does not write the property again. RebindComponent
 * points all three properties at another component and then refreshes the buttons.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal class GroupingDataOutputEditor : DesignerActionContainer
	{
		/// <summary>
		/// Not readonly because RebindComponent replaces it; the two TypedValueEditor fields keep
		/// their instances and only receive new bindings.
		/// </summary>
		private ComponentProperty elementOutput;
		private readonly TypedValueEditor elementNameEditor;
		private readonly TypedValueEditor collectionEditor;
		private readonly RadioButtonEx yesOutputButton;
		private readonly RadioButtonEx noOutputButton;
		/// <summary>
		/// A counter rather than a flag, so nested UpdateUI calls stay suppressed until the
		/// outermost one finishes; while it is above zero, radio button changes are not written to
		/// the component.
		/// </summary>
		private int _suppressOutputChangedEvent;

		public event EventHandler GroupingChanged;

		public GroupingDataOutputEditor(IServiceProvider serviceProvider, object component)
			: base(serviceProvider)
		{
			this.elementOutput = ComponentProperty.Create(component, "DataElementOutput");
			using (new SuspendLayoutTransaction(this, true))
			{
				this.elementNameEditor = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.ElementName, component, "DataElementName");
				this.elementNameEditor.ValueChanged += new EventHandler(this.OnValueChanged);
				this.collectionEditor = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.Collection, component, "DataCollectionName");
				this.collectionEditor.ValueChanged += new EventHandler(this.OnValueChanged);
				LabelEx label = new LabelEx(this.ServiceProvider, null);
				label.Text = CommonSmartPanel.Output;
				this.yesOutputButton = new RadioButtonEx(this.ServiceProvider);
				this.yesOutputButton.Text = CommonSmartPanel.Yes;
				// Set before the CheckedChanged handler is attached, so this does not write back;
				// the No button's state is set by UpdateUI at the end of the constructor.
				this.yesOutputButton.Checked = (this.Output == DataElementOutput.Output);
				this.yesOutputButton.CheckedChanged += new EventHandler(this.OutputChangedHandler);
				this.yesOutputButton.Indentions = 1;
				this.noOutputButton = new RadioButtonEx(this.ServiceProvider);
				this.noOutputButton.Text = CommonSmartPanel.No;
				this.noOutputButton.CheckedChanged += new EventHandler(this.OutputChangedHandler);
				this.noOutputButton.Indentions = 1;
				this.Controls.Add(this.elementNameEditor);
				this.Controls.Add(this.collectionEditor);
				this.Controls.Add(label);
				this.Controls.Add(this.yesOutputButton);
				this.Controls.Add(this.noOutputButton);
			}
			this.UpdateUI();
		}

		private DataElementOutput Output
		{
			get
			{
				return (DataElementOutput)this.elementOutput.GetValue();
			}
			// Writes the property first and then raises GroupingChanged, so listeners see the new
			// value.
			set
			{
				this.elementOutput.SetValue(value);
				this.OnGroupingChanged();
			}
		}

		public void RebindComponent(object component)
		{
			this.elementOutput = ComponentProperty.Create(component, "DataElementOutput");
			this.elementNameEditor.ComponentProperty = ComponentProperty.Create(component, "DataElementName");
			this.collectionEditor.ComponentProperty = ComponentProperty.Create(component, "DataCollectionName");
			this.UpdateUI();
		}

		private void OnValueChanged(object sender, EventArgs e)
		{
			this.OnGroupingChanged();
		}

		private void OnGroupingChanged()
		{
			if (GroupingChanged != null)
			{
				GroupingChanged(this, new EventArgs());
			}
		}

		private void OutputChangedHandler(object sender, EventArgs e)
		{
			if (_suppressOutputChangedEvent > 0)
			{
				return;
			}
			// If the stored value is neither Output nor NoOutput, UpdateUI leaves both buttons
			// unchecked and neither branch writes anything.
			if (yesOutputButton.Checked)
			{
				this.Output = DataElementOutput.Output;
			}
			else if (noOutputButton.Checked)
			{
				this.Output = DataElementOutput.NoOutput;
			}
		}
		private void UpdateUI()
		{
			_suppressOutputChangedEvent++;
			try
			{
				yesOutputButton.Checked = (this.Output == DataElementOutput.Output);
				noOutputButton.Checked = (this.Output == DataElementOutput.NoOutput);
			}
			finally
			{
				_suppressOutputChangedEvent--;
			}
		}
	}
}
