/*
 * Builds the general settings row of the table grouping page: a layout label followed by Rows and
 * Columns radio buttons. The rows button stays two-way bound to IsRowsLayout on the groupings
 * model. CreateComponent is the entry point; it builds the controls, names the panel and binds
 * them. A change of layout also passes the new value to UpdateGroupProperties.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Common;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views.TableGrouping
{
	internal class TableGroupingGeneralSettings : IGeneralComponent
	{
		private readonly TableGroupingsViewModel _groupingsViewModel;
		private RadioButton _rowsRadioButton;
		private RadioButton _columnsRadioButton;

		public TableGroupingGeneralSettings(TableGroupingsViewModel groupingsViewModel)
		{
			_groupingsViewModel = groupingsViewModel;
		}
		private TableLayoutPanel CreateControlsLayout()
		{
			var label1 = DataWizardUiFactory.Label(DataBindingWizardResources.LayoutCaption);
			// Keep only the right-hand padding and margin, removing the label's spacing on its
			// other sides.
			label1.Padding = new Padding(0, 0, label1.Padding.Right, 0);
			label1.Margin = new Padding(0, 0, label1.Margin.Right, 0);
			var layout = DataWizardUiFactory.TableLayoutEditors(
				new[] { DataWizardUiFactory.ColumnAuto(), DataWizardUiFactory.ColumnAuto(), DataWizardUiFactory.ColumnAuto()},
				new[]
				{
					new Control[] {label1, _rowsRadioButton, _columnsRadioButton}
				});
			// Replace the row styles with one auto-sized row for the single row of controls.
			layout.RowStyles.Clear();
			layout.RowStyles.Add(DataWizardUiFactory.RowAuto());
			layout.Dock = DockStyle.Fill;
			return layout;
		}

		/// <summary>
		/// The buttons must be created here before CreateControlsLayout places them in the grid.
		/// </summary>
		private TableLayoutPanel CreateLayout()
		{
			_rowsRadioButton = DataWizardUiFactory.RadioButton(DataBindingWizardResources.LayoutRowsCaption);
			_rowsRadioButton.Margin = new Padding(2, 0, 2, 0);
			_columnsRadioButton = DataWizardUiFactory.RadioButton(DataBindingWizardResources.LayoutColumnCaption);
			_columnsRadioButton.Margin = new Padding(2, 0, 2, 0);
			return CreateControlsLayout();
		}

		public TableLayoutPanel CreateComponent()
		{
			var layout = CreateLayout();
			layout.Name = "DefaultFocus";
			BindToModel();
			return layout;
		}

		private void InitializeLayoutRadioButtons()
		{
			// The starting check state is copied from the model before the binding is made.
			if (_groupingsViewModel.IsRowsLayout)
			{
				_rowsRadioButton.Checked = true;
			}
			else
			{
				_columnsRadioButton.Checked = true;
			}
		}

		private void BindToModel()
		{
			InitializeLayoutRadioButtons();
			// Only the rows button is bound, so the model receives the layout choice as that
			// button's checked state: true for rows and false otherwise.
			_groupingsViewModel.TwoWayBind(_rowsRadioButton, m => m.IsRowsLayout, (m, rb) =>
			{
				m.IsRowsLayout = rb;
				m.UpdateGroupProperties(rb);
			}, new RadioButtonAdapter(_rowsRadioButton));
		}
	}
}
