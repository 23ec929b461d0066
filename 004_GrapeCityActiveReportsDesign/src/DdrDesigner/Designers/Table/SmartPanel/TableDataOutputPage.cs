/*
 * Builds the table's data output smart panel page by stacking a shared element name and output
 * editor above a detail editor, both bound to the table. The detail editor binds two text editors
 * to the detail element name and detail collection name properties. It also shows the
 * DetailDataElementOutput value as a Yes/No radio pair, reading through a ComponentProperty when
 * built and writing back through it whenever either button's check state changes.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.PropertyEditors;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using DdrString=GrapeCity.ActiveReports.Design.DdrDesigner.Resources.Strings;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	internal class TableDataOutputPage : TablePageBase
	{
		private ElementNameAndOutputEditor _elementNameEditor;
		private DetailDataOutputEditor _detailDataOutputEditor;

		public TableDataOutputPage(TableDesigner designer)
			: base(designer ,"DataOutput_Panel", true)
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_elementNameEditor = new ElementNameAndOutputEditor(ServiceProvider, Table, true, true);
			_detailDataOutputEditor = new DetailDataOutputEditor(ServiceProvider, Table);

			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Add(_elementNameEditor);
				Controls.Add(_detailDataOutputEditor);
			}
		}

		/// <inheritdoc/>
		public override Guid UserContext => SmartPanelContexts.TableSPDataOutputContext;

		internal class DetailDataOutputEditor : DesignerActionContainer
		{
			private ComponentProperty elementOutput;
			private TypedValueEditor elementNameEditor;
			private TypedValueEditor collectionEditor;
			private RadioButtonEx yesOutputButton;
			private RadioButtonEx noOutputButton;

			/// <summary>
			/// Reads and writes go straight to the bound component property, so the radio buttons
			/// keep no copy of the value.
			/// </summary>
			private DataElementOutput Output
			{
				get => (DataElementOutput)elementOutput.GetValue();
				set => elementOutput.SetValue(value);
			}
			public DetailDataOutputEditor(IServiceProvider serviceProvider, object component) : base(serviceProvider)
			{
				// Checked before any binding, because every editor below is created against this
				// component.
				if (component == null) 
					throw new ArgumentNullException(nameof(component));

				InitializeComponent(component);
			}

			private void InitializeComponent(object component)
			{
				elementOutput = ComponentProperty.Create(component, nameof(TableCell.DetailDataElementOutput));

				using (new SuspendLayoutTransaction(this, true))
				{
					elementNameEditor = 
						new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Design.Resources.TableSmartPanel.DetailElementName,
							component, nameof(TableCell.DetailDataElementName));

					collectionEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Design.Resources.TableSmartPanel.DetailCollectionName,
											component, nameof(TableCell.DetailDataCollectionName));

					var labelOutput = new LabelEx(ServiceProvider, null)
					{
						Text = Design.Resources.TableSmartPanel.DataElementOutput
					};
					yesOutputButton = new RadioButtonEx(ServiceProvider)
					{
						Text = Design.Resources.CommonSmartPanel.Yes,
						Checked = Output == DataElementOutput.Output
					};
					yesOutputButton.CheckedChanged += OutputChangedHandler;
					yesOutputButton.Indentions = 1;
					noOutputButton = new RadioButtonEx(ServiceProvider)
					{
						Text = Design.Resources.CommonSmartPanel.No,
						Checked = Output == DataElementOutput.NoOutput
					};
					noOutputButton.CheckedChanged += OutputChangedHandler;
					noOutputButton.Indentions = 1;

					Controls.Add(elementNameEditor);
					Controls.Add(collectionEditor);
					Controls.Add(labelOutput);
					Controls.Add(yesOutputButton);
					Controls.Add(noOutputButton);
				}
			}
			/// <summary>
			/// Both buttons share this handler, so a single switch can run it more than once. Each
			/// run writes the value of whichever button is checked, and when neither is checked it
			/// writes nothing.
			/// </summary>
			private void OutputChangedHandler(object sender, EventArgs e)
			{
				if (yesOutputButton.Checked)
					Output = DataElementOutput.Output;
				else if (noOutputButton.Checked)
					Output = DataElementOutput.NoOutput;
			}
		}
	}
}
