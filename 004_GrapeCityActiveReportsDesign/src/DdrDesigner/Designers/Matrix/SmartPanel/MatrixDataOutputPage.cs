/*
 * Builds the matrix smart-panel page for data output, stacking an element name and output editor
 * above a detail editor for the cell's data element. The detail editor binds a name editor to
 * CellDataElementName and two radio buttons to CellDataElementOutput, writing the checked choice
 * back to the component.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
	internal sealed partial class MatrixDataOutputPage : MatrixPageBase
	{
		internal partial class DetailDataOutputEditor : DesignerActionContainer
		{
			/// <summary>
			/// Reads and writes CellDataElementOutput through elementOutput, so elementOutput must
			/// be created before the radio buttons read this to set their initial checked state.
			/// </summary>
			private DataElementOutput Output
			{
				get => (DataElementOutput) elementOutput.GetValue();
				set => elementOutput.SetValue(value);
			}

			public DetailDataOutputEditor(IServiceProvider serviceProvider, object component)
				: base(serviceProvider)
			{
				if (component == null)
					throw new ArgumentNullException(nameof(component));

				InitializeComponent(component);
			}

			private void InitializeComponent(object component)
			{
				elementOutput = ComponentProperty.Create(component, "CellDataElementOutput");

				using (new SuspendLayoutTransaction(this))
				{
					elementNameEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
						MatrixSmartPanel.CellElementName, component, "CellDataElementName");

					LabelEx outputLabel = new(ServiceProvider) {Text = MatrixSmartPanel.CellElementOutput};
					yesOutputButton = new RadioButtonEx(ServiceProvider)
					{
						Text = CommonSmartPanel.Yes, Checked = Output == DataElementOutput.Output, Indentions = 1
					};
					yesOutputButton.CheckedChanged += OutputChangedHandler;

					noOutputButton = new RadioButtonEx(ServiceProvider)
					{
						Text = CommonSmartPanel.No, Checked = Output == DataElementOutput.NoOutput, Indentions = 1
					};
					noOutputButton.CheckedChanged += OutputChangedHandler;

					Controls.Add(elementNameEditor);
					Controls.Add(outputLabel);
					Controls.Add(yesOutputButton);
					Controls.Add(noOutputButton);
					ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
				}
			}

			/// <summary>
			/// Both buttons share this handler, so it also runs for the button being unchecked.
			/// When neither is checked, the property keeps its current value.
			/// </summary>
			private void OutputChangedHandler(object sender, EventArgs e)
			{
				if (yesOutputButton.Checked)
				{
					Output = DataElementOutput.Output;
					return;
				}

				if (noOutputButton.Checked)
					Output = DataElementOutput.NoOutput;
			}
		}

		public MatrixDataOutputPage(MatrixDesigner designer) : base(designer, "DataOutput_Panel")
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_elementNameEditor = new ElementNameAndOutputEditor(ServiceProvider, Matrix);
			_detailDataOutputEditor = new DetailDataOutputEditor(ServiceProvider, Matrix);

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Add(_elementNameEditor);
				Controls.Add(_detailDataOutputEditor);
			}
		}

		public override Guid UserContext => SmartPanelContexts.MatrixSPDataOutputContext;
	}
}
