/*
 * Builds a WinForms panel for editing one tablix row grouping: a group-by field, a sort order and
 * four layout check boxes, laid out in a two-column table. The constructor stores the
 * row-groupings view model, builds the layout and subscribes to changes in its grouping list.
 * Setting a RowGroupingSettings view model refills both combo boxes and binds each control to a
 * settings property in both directions. Check-box enablement is recomputed from the settings and
 * from which grouping is selected.
 */
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class TablixRowGroupingsEditor : ViewModelHostBase<RowGroupingSettings>
	{
		public TablixRowGroupingsEditor(ControlFactory controlFactory, TablixRowGroupingsViewModel tablixRowGroupingsViewModel)
			: base(controlFactory)
		{
			// Must be assigned before InitializeComponent, because SubscribeToEvents reads it.
			_tablixRowGroupingsViewModel = tablixRowGroupingsViewModel;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			Margin = Padding.Empty;
			Padding = Padding.Empty;
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new SizeF(96F, 96F);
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
		/// Runs on every list change but acts only once the grouping list is empty, unchecking all
		/// four layout options.
		/// </summary>
		private void Items_ListChanged(object? sender, ListChangedEventArgs e)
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
			// Each row pairs a label with an editor. A null first cell leaves the label column
			// empty, so the extra check boxes stack under the Layout caption.
			var table = ControlFactory.TableLayoutEditors(
				new[] {ControlFactory.ColumnAuto(), ControlFactory.ColumnPercent(100)},
				new[]
				{
					new Control[] { ControlFactory.Label(DataBindingWizardResources.GroupByCaption), _groupbyComboBox = ControlFactory.ComboBox(false, false) },
					new Control[] { ControlFactory.Label(DataBindingWizardResources.SortingCaption), _sortingComboBox = ControlFactory.ComboBox(false, false) },
					new Control[] { ControlFactory.Label(DataBindingWizardResources.LayoutCaption), _includeTotalRows = Ui.CheckBox(DataBindingWizardResources.IncludeTotalRowsCaption) },
					new Control[] { null!, _displayTotalRowsFirst = Ui.CheckBox(DataBindingWizardResources.DisplayTotalRowsFirstCaption) },
					new Control[] { null!, _startOnNewPage = Ui.CheckBox(DataBindingWizardResources.StartOnNewPageCaption) },
					new Control[] { null!, _isExpandCollapse = Ui.CheckBox(DataBindingWizardResources.ExpandCollapseCaption) },
					new Control[] { null!, ControlFactory.RowGap(0) }
				});
			// Sorting items are the SortingValues objects themselves, so the list shows each one's
			// Name property.
			_sortingComboBox.DisplayMember = "Name";
			return table;
		}

		private void UpdatedCheckBoxStates(RowGroupingSettings m)
		{
			// Display-total-first is enabled only while a total row is included. Start-on-new-page
			// follows IsPageSettingsAllowed.
			_displayTotalRowsFirst.Enabled = m.IncludeTotalRow;
			_startOnNewPage.Enabled = m.IsPageSettingsAllowed;
		}

		private void UpdateExpandCollapseState()
		{
			if (_tablixRowGroupingsViewModel.Groupings == null ||
				!_tablixRowGroupingsViewModel.Groupings.Items.Any())
			{
				return;
			}
			// Expand/collapse is enabled only when the selected grouping is not the last one and
			// CountGroups is above one. For example, with three groups, selecting the second
			// enables it, while selecting the third disables it and clears its flag.
			var isLastItemSelected = _tablixRowGroupingsViewModel.Groupings.SelectedItem == _tablixRowGroupingsViewModel.Groupings.Items.Last();
			var isEnabled = !isLastItemSelected && _tablixRowGroupingsViewModel.CountGroups > 1;
			_isExpandCollapse.Enabled = isEnabled;
			if (isLastItemSelected)
			{
				_tablixRowGroupingsViewModel.Groupings.SelectedItem.IsExpandCollapse = false;
			}
		}

        protected override void OnSetViewModel(RowGroupingSettings viewModel)
		{
			SuspendLayout();
			if (viewModel != null)
			{
				// ComboBox
				_groupbyComboBox.Items.Clear();
				// The group-by list holds the names of the selected fields, and the first one is
				// preselected when any exist.
				_groupbyComboBox.Items.AddRange(ViewModel.SelectedFields.Select(g => g.Name).ToArray());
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
				// The Listen subscription re-evaluates expand/collapse whenever the groupings
				// change. Each TwoWayBind ties a property to a control through an adapter, and its
				// lambda writes the control's value back.
				AddBindings(
					_tablixRowGroupingsViewModel.Groupings.Listen(_ => UpdateExpandCollapseState()),

					viewModel.TwoWayBind(m => m.GroupName,
						_groupbyComboBox, (n, b) =>
							{
								// Choosing a group-by field also sets the source field name to the
								// same text.
								n.GroupName = b;
								n.SourceFieldName = b;
							},
						new ComboBoxTextAdapter(_groupbyComboBox)),

					viewModel.TwoWayBind(m => m.SortingValue,
						_sortingComboBox,
						(o, b) => o.SortingValue = b,
						new ComboBoxValueAdapter<SortingOption>(_sortingComboBox)),


					viewModel.TwoWayBind(m => m.IncludeTotalRow,
						_includeTotalRows, (m, b) =>
							{
								m.IncludeTotalRow = b;
								// Toggling the total row re-evaluates which dependent check boxes
								// are enabled.
								UpdatedCheckBoxStates(viewModel);
							},
						new CheckBoxAdapter(_includeTotalRows)),

					viewModel.TwoWayBind(m => m.IsExpandCollapse,
						_isExpandCollapse, (t, b) => t.IsExpandCollapse = b,
						new CheckBoxAdapter(_isExpandCollapse)),

					viewModel.TwoWayBind(m => m.DisplayTotalRowFirst,
						_displayTotalRowsFirst, (x, b) => x.DisplayTotalRowFirst = b,
						new CheckBoxAdapter(_displayTotalRowsFirst)),

					viewModel.TwoWayBind(m => m.StartEachGroupOnNewPage,
						_startOnNewPage, (cx, b) => cx.StartEachGroupOnNewPage = b,
						new CheckBoxAdapter(_startOnNewPage)));
				}
			else
			{
				// With no view model, both selections are cleared and no bindings are added.
				_groupbyComboBox.SelectedItem = null;
				_sortingComboBox.SelectedItem = null;
			}

			ResumeLayout(true);
		}
	}
}
