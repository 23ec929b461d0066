/*
 * Edits one table grouping entry in the data binding wizard: a group-by field, a sort order and
 * six section options shown as check boxes. The groupings model passed in at construction is
 * watched in two ways. Its item list is watched so that every check box is cleared once no
 * grouping remains, and its own changes are watched so that the enabled states are recomputed.
 * Each time an item is set, both combo boxes are refilled from that item, and two-way bindings
 * then connect every editor to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views.TableGrouping
{
	internal class TableGroupingControl : CollectionItemEditor<TableGroupingViewModel>
	{
		private ComboBox _groupbyComboBox;
		private ComboBox _sortingComboBox;
		private CheckBoxEx _includeGroupHeader;
		private CheckBoxEx _repeatGroupHeader;
		private CheckBoxEx _includeGroupFooter;
		private CheckBoxEx _repeatGroupFooter;
		private CheckBoxEx _startOnNewPage;
		private CheckBoxEx _expandCollapleGroup;
		/// <summary>
		/// Holds the rows/columns layout choice that gates several check boxes, and the item list
		/// watched for emptiness.
		/// </summary>
		private readonly TableGroupingsViewModel _groupingsViewModel;
		/// <summary>
		/// This is the most recent item passed to OnSetViewModel. The groupings listener reads this
		/// field when it fires, so it refreshes the item currently shown.
		/// </summary>
		private TableGroupingViewModel _viewModel;

		public TableGroupingControl(DataWizardUiFactory ui, TableGroupingsViewModel tableGroupingsViewModel)
			: base(ui)
		{
			_groupingsViewModel = tableGroupingsViewModel;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			Margin = Padding.Empty;
			Padding = Padding.Empty;
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96, 96);
			DoubleBuffered = true;
			var layout = CreateLayout();
			SubscribeToEvents();
			Controls.Add(layout);
			ResumeLayout(true);
		}

		private void SubscribeToEvents()
		{
			// The subscription lasts for the control's lifetime. The handler only acts when the
			// list has become empty.
			_groupingsViewModel.Groupings.Items.ListChanged += Items_ListChanged;
		}

		private void Items_ListChanged(object sender, ListChangedEventArgs e)
		{
			// Any change that leaves the list with no items unticks all six boxes. A list that
			// still has items leaves them untouched.
			if (_groupingsViewModel.Groupings.Items.Count <= 0)
			{
				_includeGroupHeader.Checked = false;
				_repeatGroupHeader.Checked = false;
				_includeGroupFooter.Checked = false;
				_repeatGroupFooter.Checked = false;
				_startOnNewPage.Checked = false;
				_expandCollapleGroup.Checked = false;
			}
		}

		private TableLayoutPanel CreateLayout()
		{
			// The grid has two columns: labels size to their content and editors take the
			// remaining width. Check-box rows leave the label cell null so the boxes sit in the
			// editor column, and the last row is a zero-size gap.
			var layout = DataWizardUiFactory.TableLayoutEditors(
				new[] { DataWizardUiFactory.ColumnAuto(), DataWizardUiFactory.ColumnPercent(100) },
				new[]
				{
					new Control[] {DataWizardUiFactory.Label(DataBindingWizardResources.GroupByCaption), _groupbyComboBox = DataWizardUiFactory.ComboBox(false,false)},
					new Control[] {DataWizardUiFactory.Label(DataBindingWizardResources.SortingCaption), _sortingComboBox = DataWizardUiFactory.ComboBox(false,false)},
					new Control[] {null, _includeGroupHeader = Ui.CheckBox(DataBindingWizardResources.IncludeGroupHeaderCaption)},
					new Control[] {null, _repeatGroupHeader = Ui.CheckBox(DataBindingWizardResources.RepeatGroupHeaderCaption)},
					new Control[] {null, _includeGroupFooter = Ui.CheckBox(DataBindingWizardResources.IncludeGroupFooterCaption)},
					new Control[] {null, _repeatGroupFooter = Ui.CheckBox(DataBindingWizardResources.RepeatGroupFooterCaption)},
					new Control[] {null, _startOnNewPage = Ui.CheckBox(DataBindingWizardResources.StartOnNewPageCaption)},
					new Control[] {null, _expandCollapleGroup = Ui.CheckBox(DataBindingWizardResources.ExpandCollapseCaption)},
					new Control[] {null, DataWizardUiFactory.RowGap(0)}
				});
			// The sorting combo holds SortingItem objects, so it is told to display their Name
			// property.
			_sortingComboBox.DisplayMember = nameof(SortingItem.Name);
			return layout;
		}

		/// <summary>
		/// Recomputes only the Enabled states from the layout choice and the item's flags, leaving
		/// Checked values as they are. For example, with a columns layout, include header, repeat
		/// header and expand-collapse are all disabled whatever the item holds. Repeat footer still
		/// follows IsPageSettingsAllowed and IncludeGroupFooter.
		/// </summary>
		private void UpdateCheckBoxes(TableGroupingViewModel viewModel)
		{
			_includeGroupHeader.Enabled = _groupingsViewModel.IsRowsLayout;
			_repeatGroupHeader.Enabled = _groupingsViewModel.IsRowsLayout && viewModel.IsPageSettingsAllowed && viewModel.IncludeGroupHeader;
			_repeatGroupFooter.Enabled = viewModel.IsPageSettingsAllowed && viewModel.IncludeGroupFooter;
			_startOnNewPage.Enabled = viewModel.IsPageSettingsAllowed;
			_expandCollapleGroup.Enabled = _groupingsViewModel.IsRowsLayout && viewModel.IncludeGroupHeader;
		}

		protected override void OnSetViewModel(TableGroupingViewModel viewModel)
		{
			if (viewModel != null)
			{
				_viewModel = viewModel;

				_groupbyComboBox.Items.Clear();
				// The group-by choices are the names of the selected fields, read through the
				// inherited ViewModel property.
				_groupbyComboBox.Items.AddRange(ViewModel.SelectedFields.Select(x => x.Name).ToArray());
				// Preselect the first entry when there is one; an empty list leaves nothing
				// selected.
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

				// Sets the enabled states before the bindings are added. The header and footer
				// setters below call this again on each change.
				UpdateCheckBoxes(viewModel);
				// Each TwoWayBind links one control to one model property through an adapter. All
				// the resulting bindings are handed to AddBindings in a single call.
				AddBindings(
					viewModel.TwoWayBind(_groupbyComboBox, m => m.GroupName, (t, v) =>
					{
						// Choosing a group-by field sets both the group name and its source field
						// to the same text.
						t.GroupName = v;
						t.SourceFieldName = v;
					}
						, new ComboBoxTextAdapter(_groupbyComboBox)),
					viewModel.TwoWayBind(_sortingComboBox, m => m.SortingValue, (t, v) => t.SortingValue = v,
						new ComboBoxValueAdapter<SortingItem>(_sortingComboBox)),
					_groupingsViewModel.Listen(_ => UpdateCheckBoxes(_viewModel)),
					viewModel.TwoWayBind(_includeGroupHeader, m => m.IncludeGroupHeader, (m, c) =>
					{
						// Toggling include header changes which dependent boxes may be used, so
						// the states are recomputed right after the value is stored.
						m.IncludeGroupHeader = c;
						UpdateCheckBoxes(m);
					}, new CheckBoxAdapter(_includeGroupHeader)),
					viewModel.TwoWayBind(_repeatGroupHeader, m => m.RepeatGroupHeader, (m, c) => m.RepeatGroupHeader = c,
						new CheckBoxAdapter(_repeatGroupHeader)),
					viewModel.TwoWayBind(_includeGroupFooter, m => m.IncludeGroupFooter, (m, c) =>
					{
						// Include footer gates repeat footer, so the states are recomputed here as
						// well.
						m.IncludeGroupFooter = c;
						UpdateCheckBoxes(m);
					}, new CheckBoxAdapter(_includeGroupFooter)),
					viewModel.TwoWayBind(_repeatGroupFooter, m => m.RepeatGroupFooter, (m, c) => m.RepeatGroupFooter = c,
						new CheckBoxAdapter(_repeatGroupFooter)),
					viewModel.TwoWayBind(_startOnNewPage, m => m.StartEachGroupOnNewPage, (m, c) => m.StartEachGroupOnNewPage = c,
						new CheckBoxAdapter(_startOnNewPage)),
					viewModel.TwoWayBind(_expandCollapleGroup, m => m.IsExpandCollapse, (m, c) => m.IsExpandCollapse = c,
						new CheckBoxAdapter(_expandCollapleGroup))
				);
			}
			else
			{
				// With no item, both combo boxes show no selection. Their item lists and the check
				// boxes are left as they were.
				_groupbyComboBox.SelectedItem = null;
				_sortingComboBox.SelectedItem = null;
			}
		}
	}
}
