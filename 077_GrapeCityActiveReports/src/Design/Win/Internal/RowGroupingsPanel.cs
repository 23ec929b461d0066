/*
 * Edits one row grouping of a tablix through the same set of editors: a group-by field, a sort
 * option, and checkboxes for total rows, page breaks and expand/collapse. The shared
 * SteppedGroupingsModel supplies the list of groupings. When that list empties, every checkbox is
 * cleared, and its selection decides whether expand/collapse can be edited. Each SteppedGroup
 * passed to OnSetViewModel refills the combos, recomputes enabled states and gets two-way bindings
 * for each editor.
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
	internal class RowGroupingsPanel : ViewBase<SteppedGroup>
	{
		private ComboBox _groupbyComboBox;
		private ComboBox _sortingComboBox;
		private CheckBoxEx _includeTotalRows;
		private CheckBoxEx _displayTotalRowsFirst;
		private CheckBoxEx _startOnNewPage;
		private CheckBoxEx _isExpandCollapse;
		/// <summary>
		/// Shared row-grouping model. Its Groupings selection and CountGroups drive the
		/// expand/collapse rule for the current SteppedGroup.
		/// </summary>
		private SteppedGroupingsModel _tablixRowGroupingsViewModel;

		public RowGroupingsPanel(ControlFactory factory, SteppedGroupingsModel viewModel) : base(factory)
		{
			// Must be set before InitializeComponent, which subscribes to this model's list.
			_tablixRowGroupingsViewModel = viewModel;
			InitializeComponent();
		}

		/// <summary>
		/// Controls are created before the ListChanged subscription, so the handler always finds
		/// its checkbox fields assigned.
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
			_tablixRowGroupingsViewModel.Groupings.Items.ListChanged += Items_ListChanged;
		}

		/// <summary>
		/// Acts only when the groupings list becomes empty, and then resets all four layout
		/// checkboxes to unchecked.
		/// </summary>
		private void Items_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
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
			// Label column auto-sizes and the editor column fills the rest. Null first cells place
			// the extra checkboxes under the Layout label.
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
			// The combo shows each SortingValues object by its Name property.
			_sortingComboBox.DisplayMember = "Name";
			return ret;
		}

		/// <summary>
		/// Display total rows first is usable only while IncludeTotalRow is true, and Start on new
		/// page only while IsPageSettingsAllowed is true.
		/// </summary>
		private void UpdatedCheckBoxStates(SteppedGroup viewModel)
		{
			_displayTotalRowsFirst.Enabled = viewModel.IncludeTotalRow;
			_startOnNewPage.Enabled = viewModel.IsPageSettingsAllowed;
		}

		private void UpdateExpandCollapseState()
		{
			// Returns early on a missing or empty list, which also keeps Last() below from
			// throwing.
			if (_tablixRowGroupingsViewModel.Groupings == null || !_tablixRowGroupingsViewModel.Groupings.Items.Any())
				return;

			// True when the selection is the last grouping. With groupings A, B and C, selecting C
			// gives true, and A or B give false.
			bool isOnlyGroupSelected = _tablixRowGroupingsViewModel.Groupings.SelectedItem == _tablixRowGroupingsViewModel.Groupings.Items.Last();

			//can't change child groups
			var isEnabled = (!isOnlyGroupSelected && _tablixRowGroupingsViewModel.CountGroups > 1);
			// Enabled only for a non-last selection while CountGroups exceeds 1. This check uses
			// CountGroups rather than the Items count.
			_isExpandCollapse.Enabled = isEnabled;

			//set false last group expand collapse
			if (isOnlyGroupSelected)
				_tablixRowGroupingsViewModel.Groupings.SelectedItem.IsExpandCollapse = false;
		}

		/// <summary>
		/// Combos are refilled with the first entry preselected, and enabled states are set, before
		/// the bindings for this group are added.
		/// </summary>
		protected override void OnSetViewModel(SteppedGroup viewModel)
		{
			SuspendLayout();
			if (viewModel != null)
			{
				_groupbyComboBox.Items.Clear();
				// Lists the names of ViewModel.SelectedFields; if there are none, nothing is
				// preselected.
				_groupbyComboBox.Items.AddRange(ViewModel.SelectedFields.Select(f => f.Name).ToArray());
				if (_groupbyComboBox.Items.Count > 0)
					_groupbyComboBox.SelectedIndex = 0;

				_sortingComboBox.Items.Clear();
				// Options stay typed objects so ComboBoxValueAdapter<SortingOption> can return the
				// selected SortingOption.
				_sortingComboBox.Items.AddRange(viewModel.SortingValues.Cast<object>().ToArray());
				if (_sortingComboBox.Items.Count > 0)
					_sortingComboBox.SelectedIndex = 0;

				UpdatedCheckBoxStates(viewModel);
				UpdateExpandCollapseState();

				// The group-by setter copies the chosen text into both GroupName and
				// SourceFieldName. The Groupings listener reapplies the expand/collapse rule on
				// each change.
				AddBindings(
					_tablixRowGroupingsViewModel.Groupings.Listen(p => UpdateExpandCollapseState()),
					viewModel.TwoWayBind(_groupbyComboBox, m => m.GroupName, (g, b) => { g.GroupName = b; g.SourceFieldName = b; }, new ComboBoxTextAdapter(_groupbyComboBox)),
					viewModel.TwoWayBind(_sortingComboBox, m => m.SortingValue, (h, b) => h.SortingValue = b, new ComboBoxValueAdapter<SortingOption>(_sortingComboBox)),
					viewModel.TwoWayBind(_includeTotalRows, m => m.IncludeTotalRow, (a,b) =>
					{
						a.IncludeTotalRow = b;
						// Recomputes enabled states immediately, keeping Display total rows first
						// in step with the Include total rows checkbox.
						UpdatedCheckBoxStates(viewModel);
					}, new CheckBoxAdapter(_includeTotalRows)),
					viewModel.TwoWayBind(_isExpandCollapse, m => m.IsExpandCollapse, (i,b) => i.IsExpandCollapse = b, new CheckBoxAdapter(_isExpandCollapse)),
					viewModel.TwoWayBind(_displayTotalRowsFirst, m => m.DisplayTotalRowFirst, (j,b) => j.DisplayTotalRowFirst = b, new CheckBoxAdapter(_displayTotalRowsFirst)),
					viewModel.TwoWayBind(_startOnNewPage, m => m.StartEachGroupOnNewPage, (k,b) => k.StartEachGroupOnNewPage = b, new CheckBoxAdapter(_startOnNewPage))
				);
			}
			else
			{
				// A null group clears both combo selections and adds no bindings.
				_groupbyComboBox.SelectedItem = null;
				_sortingComboBox.SelectedItem = null;
			}
			ResumeLayout(true);
		}
	}
}
