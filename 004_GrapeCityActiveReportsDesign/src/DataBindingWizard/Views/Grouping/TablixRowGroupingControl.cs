/*
 * An editor for one row grouping of a tablix. It builds a label/editor grid with group-by and
 * sorting combos and four layout check boxes, then binds each control two ways to the view model
 * it is given. It listens to the shared row-groupings collection: when the collection becomes
 * empty, every check box is unchecked, and when the collection changes, the expand/collapse box is
 * re-evaluated. That box is disabled, and its value is forced off, when the last grouping is
 * selected or when there is only one group.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Grouping
{
	internal class TablixRowGroupingControl : CollectionItemEditor<TablixRowGroupingViewModel>
	{
		private ComboBox _groupbyComboBox;
		private ComboBox _sortingComboBox;
		private CheckBoxEx _includeTotalRows;
		private CheckBoxEx _displayTotalRowsFirst;
		private CheckBoxEx _startOnNewPage;
		private CheckBoxEx _isExpandCollapse;
		/// <summary>
		/// Holds every row grouping; its Items, SelectedItem and CountGroups feed the reset and the
		/// expand/collapse checks.
		/// </summary>
		private TablixRowGroupingsViewModel _tablixRowGroupingsViewModel;

		public TablixRowGroupingControl(DataWizardUiFactory ui, TablixRowGroupingsViewModel tablixRowGroupingsViewModel)
			: base(ui)
		{
			_tablixRowGroupingsViewModel = tablixRowGroupingsViewModel;
			// Building the controls needs the collection model, so it is stored first.
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			Margin = Padding.Empty;
			Padding = Padding.Empty;
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

			var mainLayout = CreateLayout();
			SubscribeToEvents();
			Controls.Add(mainLayout);
			ResumeLayout(true);
		}

		private void SubscribeToEvents()
		{
			// Subscribing after CreateLayout guarantees that the handler never sees null check
			// boxes.
			_tablixRowGroupingsViewModel.Groupings.Items.ListChanged += Items_ListChanged;
		}

		/// <summary>
		/// Acts only when Count is 0, for example after the last grouping is removed, and then
		/// clears all four layout boxes.
		/// </summary>
		private void Items_ListChanged(object sender, ListChangedEventArgs e)
		{
			if (_tablixRowGroupingsViewModel.Groupings.Items.Count <= 0)
			{
				_includeTotalRows.Checked = false;
				_displayTotalRowsFirst.Checked = false;
				_startOnNewPage.Checked = false;
				_isExpandCollapse.Checked = false;
			}
		}

		private TableLayoutPanel CreateLayout()
		{
			// An auto-width caption column plus a stretching editor column; rows with a null
			// caption align their check box under Layout.
			var mainLayout = DataWizardUiFactory.TableLayoutEditors(new[] { DataWizardUiFactory.ColumnAuto(), DataWizardUiFactory.ColumnPercent(100F) }, new Control[][]
			{
				new Control[] { DataWizardUiFactory.Label(DataBindingWizardResources.GroupByCaption), _groupbyComboBox = DataWizardUiFactory.ComboBox(false, false) },
				new Control[] { DataWizardUiFactory.Label(DataBindingWizardResources.SortingCaption), _sortingComboBox = DataWizardUiFactory.ComboBox(false, false) },
				new Control[] { DataWizardUiFactory.Label(DataBindingWizardResources.LayoutCaption), _includeTotalRows = Ui.CheckBox(DataBindingWizardResources.IncludeTotalRowsCaption) },
				new Control[] { null, _displayTotalRowsFirst = Ui.CheckBox(DataBindingWizardResources.DisplayTotalRowsFirstCaption) },
				new Control[] { null, _startOnNewPage = Ui.CheckBox(DataBindingWizardResources.StartOnNewPageCaption) },
				new Control[] { null,  _isExpandCollapse =Ui.CheckBox(DataBindingWizardResources.ExpandCollapseCaption)},
				new Control[] { null, DataWizardUiFactory.RowGap() },
			});

			_sortingComboBox.DisplayMember = nameof(SortingItem.Name);
			return mainLayout;
		}

		/// <summary>
		/// "Total rows first" is usable only while totals are included; "new page" follows the
		/// model's IsPageSettingsAllowed.
		/// </summary>
		private void UpdatedCheckBoxStates(TablixRowGroupingViewModel viewModel)
		{
			_displayTotalRowsFirst.Enabled = viewModel.IncludeTotalRow;
			_startOnNewPage.Enabled = viewModel.IsPageSettingsAllowed;
		}

		/// <summary>
		/// This does nothing if the collection is missing or empty.
		/// </summary>
		private void UpdateExpandCollapseState()
		{
			if (_tablixRowGroupingsViewModel.Groupings == null ||
				!_tablixRowGroupingsViewModel.Groupings.Items.Any())
			{
				return;
			}

			var isLastGroupingSelected = _tablixRowGroupingsViewModel.Groupings.SelectedItem == _tablixRowGroupingsViewModel.Groupings.Items.Last();
			// Here the count comes from CountGroups rather than Items.Count. Example: with two
			// groups and the first one selected, the box is enabled; selecting the second disables
			// it and clears its IsExpandCollapse.
			var enabled = !isLastGroupingSelected && _tablixRowGroupingsViewModel.CountGroups > 1;

			_isExpandCollapse.Enabled = enabled;

			if (isLastGroupingSelected)
			{
				_tablixRowGroupingsViewModel.Groupings.SelectedItem.IsExpandCollapse = false;
			}
		}

		protected override void OnSetViewModel(TablixRowGroupingViewModel viewModel)
		{
			SuspendLayout();
			if (viewModel != null)
			{
				// Field names are listed fresh for each model, and index 0 is selected whenever at
				// least one entry exists.
				_groupbyComboBox.Items.Clear();
				_groupbyComboBox.Items.AddRange(ViewModel.SelectedFields.Select(x => x.Name).ToArray());
				if (_groupbyComboBox.Items.Count > 0)
				{
					_groupbyComboBox.SelectedIndex = 0;
				}

				_sortingComboBox.Items.Clear();
				_sortingComboBox.Items.AddRange(viewModel.SortingValues.Cast<object>().ToArray());
				if (_sortingComboBox.Items.Count > 0)
				{
					_sortingComboBox.SelectedIndex = 0;
				}

				UpdatedCheckBoxStates(viewModel);
				UpdateExpandCollapseState();

				// The Listen registration re-runs the expand/collapse check whenever the groupings
				// collection changes. The group-by setter copies the field name into both
				// GroupName and SourceFieldName.
				AddBindings(
					_tablixRowGroupingsViewModel.Groupings.Listen(x => UpdateExpandCollapseState()),

					viewModel.TwoWayBind(
						_groupbyComboBox,
						m => m.GroupName,
						(t, v) => { t.GroupName = v; t.SourceFieldName = v; },
						new ComboBoxTextAdapter(_groupbyComboBox)),

					viewModel.TwoWayBind(
						_sortingComboBox,
						m => m.SortingValue,
						(t, v) => { t.SortingValue = v; },
						new ComboBoxValueAdapter<SortingItem>(_sortingComboBox)),

					viewModel.TwoWayBind(
						_includeTotalRows,
						m => m.IncludeTotalRow,
						(m, c) =>
						{
							m.IncludeTotalRow = c;
							// The state refresh follows the model update, so the dependent box
							// reacts as soon as totals are toggled.
							UpdatedCheckBoxStates(viewModel);
						},
						new CheckBoxAdapter(_includeTotalRows)),

					viewModel.TwoWayBind(
						_isExpandCollapse,
						m => m.IsExpandCollapse,
						(m, c) =>
						{
							m.IsExpandCollapse = c;
						},
						new CheckBoxAdapter(_isExpandCollapse)),

					viewModel.TwoWayBind(
						_displayTotalRowsFirst,
						m => m.DisplayTotalRowFirst,
						(m, c) => { m.DisplayTotalRowFirst = c; },
						new CheckBoxAdapter(_displayTotalRowsFirst)),

					viewModel.TwoWayBind(
						_startOnNewPage,
						m => m.StartEachGroupOnNewPage,
						(m, c) => { m.StartEachGroupOnNewPage = c; },
						new CheckBoxAdapter(_startOnNewPage))
				);
			}
			else
			{
				// A null model clears only the combo selections.
				_groupbyComboBox.SelectedItem = null;
				_sortingComboBox.SelectedItem = null;
			}

			ResumeLayout(true);
		}
	}
}
