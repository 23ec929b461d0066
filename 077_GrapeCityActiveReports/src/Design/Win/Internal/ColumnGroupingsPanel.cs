/*
 * Edits one column grouping of a tablix: a group-by field, a sort option and four layout
 * checkboxes, laid out as labelled rows. The constructor keeps the shared TotalsLayoutModel,
 * builds the controls, and then listens to its Groupings list so that emptying the list clears
 * every checkbox. Each time a TotalsGroup is set, OnSetViewModel refills both combo boxes and
 * recomputes which checkboxes are enabled. It then registers two-way bindings between each editor
 * and the group, plus a Groupings listener that re-runs the expand/collapse rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ColumnGroupingsPanel : ViewBase<TotalsGroup>
	{
		private ComboBox _groupbyComboBox;
		private ComboBox _sortingComboBox;
		private CheckBoxEx _includeTotalRows;
		private CheckBoxEx _displayTotalRowsFirst;
		private CheckBoxEx _startOnNewPage;
		private CheckBoxEx _isExpandCollapse;
		/// <summary>
		/// Shared model of all column groupings. The panel reads its Groupings list and selection,
		/// while the per-group TotalsGroup arrives through OnSetViewModel.
		/// </summary>
		private TotalsLayoutModel _tablixColumnGroupingsViewModel;

		public ColumnGroupingsPanel(ControlFactory factory, TotalsLayoutModel viewModel) : base(factory)
		{
			// Stored before InitializeComponent because SubscribeToEvents dereferences it.
			_tablixColumnGroupingsViewModel = viewModel;
			InitializeComponent();
		}

		/// <summary>
		/// CreateLayout assigns the checkbox fields before the ListChanged handler is attached, so
		/// Items_ListChanged never sees an unassigned field. Scaling is declared against a 96 DPI
		/// baseline.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			Margin = Padding.Empty;
			Padding = Padding.Empty;
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
			var table = CreateLayout();
			SubscribeToEvents();
			Controls.Add(table);
			ResumeLayout(true);
		}

		private void SubscribeToEvents()
		{
			_tablixColumnGroupingsViewModel.Groupings.Items.ListChanged += Items_ListChanged;
		}

		/// <summary>
		/// Runs on every list change but acts only when no groups remain, for example after the
		/// last grouping is deleted; adds and edits leave the checkboxes as they are.
		/// </summary>
		private void Items_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
		{
			if (_tablixColumnGroupingsViewModel.Groupings.Items.Count <= 0)
			{
				_includeTotalRows.Checked = false;
				_displayTotalRowsFirst.Checked = false;
				_startOnNewPage.Checked = false;
				_isExpandCollapse.Checked = false;
			}
		}

		private TableLayoutPanel CreateLayout()
		{
			// The first column sizes to its labels and the second takes the remaining width. A
			// null first cell leaves the label column empty, so the extra checkboxes line up under
			// the Layout caption.
			TableLayoutPanel ret = ControlFactory.TableLayoutEditors(
				new [] {ControlFactory.ColumnAuto(), ControlFactory.ColumnPercent(100)},
				new[]
				{
					new Control[] {ControlFactory.Label(DataBindingWizardResources.GroupByCaption), _groupbyComboBox = ControlFactory.ComboBox(false, false)},
					new Control[] {ControlFactory.Label(DataBindingWizardResources.SortingCaption), _sortingComboBox = ControlFactory.ComboBox(false, false)},
					new Control[] {ControlFactory.Label(DataBindingWizardResources.LayoutCaption), _includeTotalRows = Ui.CheckBox(DataBindingWizardResources.IncludeTotalRowsCaption)},
					new Control[] {null, _displayTotalRowsFirst = Ui.CheckBox(DataBindingWizardResources.DisplayTotalRowsFirstCaption)},
					new Control[] {null, _startOnNewPage = Ui.CheckBox(DataBindingWizardResources.StartOnNewPageCaption)},
					new Control[] {null, _isExpandCollapse = Ui.CheckBox(DataBindingWizardResources.ExpandCollapseCaption)},
					new Control[] {null, ControlFactory.RowGap(0)}
				}
			);
			// Sorting items are the group's SortingValues objects, and the combo displays each
			// one's Name property.
			_sortingComboBox.DisplayMember = "Name";
			return ret;
		}

		/// <summary>
		/// Display total rows first only applies when there is a total row, so its enabled state
		/// follows IncludeTotalRow; Start on new page follows IsPageSettingsAllowed.
		/// </summary>
		private void UpdatedCheckBoxStates(TotalsGroup viewModel)
		{
			_displayTotalRowsFirst.Enabled = viewModel.IncludeTotalRow;
			_startOnNewPage.Enabled = viewModel.IsPageSettingsAllowed;
		}

		private void UpdateExpandCollapseState()
		{
			// With no groups there is nothing to decide. This check also guards the Last() call
			// below, which throws on an empty sequence.
			if (_tablixColumnGroupingsViewModel.Groupings == null || !_tablixColumnGroupingsViewModel.Groupings.Items.Any())
				return;

			// With three groupings, selecting the third gives true, and selecting the first or
			// second gives false.
			bool isOnlyGroupSelected = _tablixColumnGroupingsViewModel.Groupings.SelectedItem == _tablixColumnGroupingsViewModel.Groupings.Items.Last();

			//can't change child groups
			var isEnabled = (!isOnlyGroupSelected && _tablixColumnGroupingsViewModel.Groupings.Items.Count > 1);
			// With a single grouping the selected item is also the last, so the checkbox is
			// disabled. It is enabled only for a non-last item when Count is at least 2.
			_isExpandCollapse.Enabled = isEnabled;

			//set false last group expand collapse
			if (isOnlyGroupSelected)
				_tablixColumnGroupingsViewModel.Groupings.SelectedItem.IsExpandCollapse = false;
		}

		/// <summary>
		/// Combo items are refilled and the first entry is preselected before bindings are added.
		/// Enabled states are computed first so the controls start out matching the group.
		/// </summary>
		protected override void OnSetViewModel(TotalsGroup viewModel)
		{
			SuspendLayout();
			if (viewModel != null)
			{
				_groupbyComboBox.Items.Clear();
				// Group-by choices are the field names from ViewModel.SelectedFields; with no
				// fields the combo stays empty and unselected.
				_groupbyComboBox.Items.AddRange(ViewModel.SelectedFields.Select(f => f.Name).ToArray());
				if (_groupbyComboBox.Items.Count > 0)
					_groupbyComboBox.SelectedIndex = 0;

				_sortingComboBox.Items.Clear();
				// Sorting options are added as objects rather than names so that
				// ComboBoxValueAdapter<SortingOption> can pass the chosen value back to the group.
				_sortingComboBox.Items.AddRange(viewModel.SortingValues.Cast<object>().ToArray());
				if (_sortingComboBox.Items.Count > 0)
					_sortingComboBox.SelectedIndex = 0;

				UpdatedCheckBoxStates(viewModel);
				UpdateExpandCollapseState();

				// Choosing a group-by field writes the same text to both GroupName and
				// SourceFieldName. The Groupings listener re-evaluates expand/collapse whenever
				// that collection reports a change.
				AddBindings(
					_tablixColumnGroupingsViewModel.Groupings.Listen(p => UpdateExpandCollapseState()),
					viewModel.TwoWayBind(_groupbyComboBox, m => m.GroupName, (g,b) => { g.GroupName = b; g.SourceFieldName = b; }, new ComboBoxTextAdapter(_groupbyComboBox)),
					viewModel.TwoWayBind(_sortingComboBox, m => m.SortingValue, (h, b) => h.SortingValue = b, new ComboBoxValueAdapter<SortingOption>(_sortingComboBox)),
					viewModel.TwoWayBind(_includeTotalRows, m => m.IncludeTotalRow, (a,b) =>
						{
							a.IncludeTotalRow = b;
							// Refreshes enabled states at once, so unchecking Include total rows
							// disables Display total rows first in the same step.
							UpdatedCheckBoxStates(viewModel);
						}, new CheckBoxAdapter(_includeTotalRows)),
					viewModel.TwoWayBind(_isExpandCollapse, m => m.IsExpandCollapse, (i,b) => i.IsExpandCollapse = b, new CheckBoxAdapter(_isExpandCollapse)),
					viewModel.TwoWayBind(_displayTotalRowsFirst, m => m.DisplayTotalRowFirst, (j,b) => j.DisplayTotalRowFirst = b, new CheckBoxAdapter(_displayTotalRowsFirst)),
					viewModel.TwoWayBind(_startOnNewPage, m => m.StartEachGroupOnNewPage, (k,b) => k.StartEachGroupOnNewPage = b, new CheckBoxAdapter(_startOnNewPage))
				);
			}
			else
			{
				// With no group, both combos lose their selection and no bindings are registered.
				_groupbyComboBox.SelectedItem = null;
				_sortingComboBox.SelectedItem = null;
			}
			ResumeLayout(true);
		}
	}
}
