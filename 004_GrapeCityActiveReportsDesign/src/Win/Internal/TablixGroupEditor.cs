/*
 * Provides three WinForms editors for tablix grouping settings. The column and row editors work
 * the same way: each builds a label and control grid, and when a grouping view model is set, it
 * fills the group-by and sorting combo boxes and two-way binds them and four checkboxes to that
 * grouping's properties. Each also watches the parent groupings collection. When the collection
 * becomes empty, every checkbox is unchecked, and when it changes, the editor recomputes whether
 * expand/collapse can be offered for the selected grouping. The stepped row editor shows one
 * checkbox bound to the row groupings' SteppedRowGroups flag, and that checkbox is enabled only
 * while there are at least two groups.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using LayoutEditorBase = GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Common.IGeneralComponent;
	using SteppedGroupingsViewModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixRowGroupingsViewModel;
	using TotalGroupingsViewModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixColumnGroupingsViewModel;
	using SteppedGrouping = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixRowGroupingViewModel;
	// TablixColumnGroupingsEditor
	internal class TablixColumnGroupingsEditor : ViewModelEditorBase<TotalGrouping>
	{
		/// <summary>
		/// Lists the names of the selected fields. Its text is written to both GroupName and
		/// SourceFieldName of the grouping.
		/// </summary>
		private ComboBox _groupbyComboBox;
		private ComboBox _sortingComboBox;
		private GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.CheckBoxEx _includeTotalRows;
		private GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.CheckBoxEx _displayTotalRowsFirst;
		private GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.CheckBoxEx _startOnNewPage;
		private GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.CheckBoxEx _isExpandCollapse;
		/// <summary>
		/// Parent collection of column groupings. The editor reads its Items and SelectedItem, not
		/// only the single grouping passed to OnSetViewModel.
		/// </summary>
		private TotalGroupingsViewModel _tablixColumnGroupingsViewModel;

		public TablixColumnGroupingsEditor(DesignControlFactory ui,
			TotalGroupingsViewModel tablixColumnGroupingsViewModel) : base(ui)
		{
			_tablixColumnGroupingsViewModel = tablixColumnGroupingsViewModel;

			InitializeComponent();
		}

		/// <summary>
		/// CreateLayout runs before SubscribeToEvents so the checkbox fields already exist when
		/// Items_ListChanged first fires. Suspend and resume batch the layout work.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			Margin = Padding.Empty;
			Padding = Padding.Empty;
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			var layout = CreateLayout();
			SubscribeToEvents();
			Controls.Add(layout);
			ResumeLayout(performLayout: true);
		}

		private void SubscribeToEvents()
		{
			_tablixColumnGroupingsViewModel.Groupings.Items.ListChanged += Items_ListChanged;
		}

		/// <summary>
		/// Unchecks all four checkboxes only when the list count reaches zero. Adding, removing or
		/// changing items while at least one grouping remains leaves the checkboxes as they are.
		/// </summary>
		private void Items_ListChanged(object sender, ListChangedEventArgs e)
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
			var layout = DesignControlFactory.TableLayoutEditors(new[]
				{
					DesignControlFactory.ColumnAuto(),
					DesignControlFactory.ColumnPercent(100),
				}, new[]
				{
					new[] {DesignControlFactory.Label(DataBindingWizardResources.GroupByCaption), (Control)(_groupbyComboBox = DesignControlFactory.ComboBox(false, false))},
					new[] {DesignControlFactory.Label(DataBindingWizardResources.SortingCaption), (Control)(_sortingComboBox = DesignControlFactory.ComboBox(false, false))},
					new[] {DesignControlFactory.Label(DataBindingWizardResources.LayoutCaption), (Control)(_includeTotalRows = Ui.CheckBox(DataBindingWizardResources.IncludeTotalRowsCaption))},
					new[] {null, (Control)(_displayTotalRowsFirst = Ui.CheckBox(DataBindingWizardResources.DisplayTotalRowsFirstCaption))},
					new[] {null, (Control)(_startOnNewPage = Ui.CheckBox(DataBindingWizardResources.StartOnNewPageCaption))},
					new[] {null, (Control)(_isExpandCollapse = Ui.CheckBox(DataBindingWizardResources.ExpandCollapseCaption))},
					new[] {null, DesignControlFactory.RowGap(0)},
				});
			// Makes the sorting combo show each sorting value's Name property rather than its
			// ToString text.
			_sortingComboBox.DisplayMember = "Name";
			return layout;
		}

		/// <summary>
		/// Changes enabled state only, never checked state. Display total rows first is enabled
		/// only while IncludeTotalRow is true, and start on new page follows IsPageSettingsAllowed.
		/// </summary>
		private void UpdatedCheckBoxStates(TotalGrouping viewModel)
		{
			_displayTotalRowsFirst.Enabled = viewModel.IncludeTotalRow;
			_startOnNewPage.Enabled = viewModel.IsPageSettingsAllowed;
		}

		/// <summary>
		///This method disables and checks off the <i>Expanded Collapsed</i> checkbox if the selected grouping is the last in the list.
		/// </summary>
		private void UpdateExpandCollapseState()
		{
			// Returns early with nothing changed when there is no collection or no item, so Last()
			// below never runs on an empty sequence.
			if (_tablixColumnGroupingsViewModel.Groupings == null || !_tablixColumnGroupingsViewModel.Groupings.Items.Any())
			{
				return;
			}

			bool isSelectedLastGrouping =
				_tablixColumnGroupingsViewModel.Groupings.SelectedItem ==
				_tablixColumnGroupingsViewModel.Groupings.Items.Last();

			// With three groupings, selecting the second enables the checkbox, while selecting the
			// third disables it. With a single grouping, that grouping is both last and alone, so
			// the checkbox is disabled. This editor counts Items directly.
			bool enable = !isSelectedLastGrouping && _tablixColumnGroupingsViewModel.Groupings.Items.Count > 1;
			_isExpandCollapse.Enabled = enable;

			// Clears the flag on the model itself, not only the checkbox, so the last grouping
			// never keeps expand/collapse set.
			if (isSelectedLastGrouping)
			{
				_tablixColumnGroupingsViewModel.Groupings.SelectedItem.IsExpandCollapse = false;
			}
		}

		/// <summary>
		/// Runs each time a different grouping is shown. Items are cleared before being re-added so
		/// repeated calls do not duplicate entries. A default selection of index 0 is made before
		/// the bindings are created.
		/// </summary>
		protected override void OnSetViewModel(TotalGrouping viewModel)
		{
			SuspendLayout();
			if (viewModel != null)
			{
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

				// The Listen subscription reruns the expand/collapse check whenever the groupings
				// collection reports a change, such as a new selection, so enabled state tracks
				// which grouping is last.
				AddBindings(
					_tablixColumnGroupingsViewModel.Groupings.Listen(_ => UpdateExpandCollapseState()),
					viewModel.TwoWayBind(_groupbyComboBox,
						m => m.GroupName,
						(t, v) =>
						{
							// Keeps the group name and the source field name equal to the chosen
							// field.
							t.GroupName = v;
							t.SourceFieldName = v;
						},
						new ComboBoxTextAdapter(_groupbyComboBox)),
					viewModel.TwoWayBind(_sortingComboBox,
						m => m.SortingValue,
						(t, v) => t.SortingValue = v,
						new ComboBoxValueAdapter<SortingOption>(_sortingComboBox)),
					viewModel.TwoWayBind(_includeTotalRows,
						m => m.IncludeTotalRow,
						(m, c) =>
						{
							// Refreshes enabled states right after the model changes, so ticking
							// Include total rows immediately enables Display total rows first.
							m.IncludeTotalRow = c;
							UpdatedCheckBoxStates(viewModel);
						},
						new CheckBoxAdapter(_includeTotalRows)),
					viewModel.TwoWayBind(_isExpandCollapse,
						m => m.IsExpandCollapse,
						(m, c) => m.IsExpandCollapse = c,
						new CheckBoxAdapter(_isExpandCollapse)),
					viewModel.TwoWayBind(_displayTotalRowsFirst,
						m => m.DisplayTotalRowFirst,
						(m, c) => m.DisplayTotalRowFirst = c,
						new CheckBoxAdapter(_displayTotalRowsFirst)),
					viewModel.TwoWayBind(_startOnNewPage,
						m => m.StartEachGroupOnNewPage,
						(m, c) => m.StartEachGroupOnNewPage = c,
						new CheckBoxAdapter(_startOnNewPage)));
			}
			else
			{
				// With no grouping, only the combo selections are cleared. Checkboxes and existing
				// bindings are not touched here.
				_groupbyComboBox.SelectedItem = null;
				_sortingComboBox.SelectedItem = null;
			}

			ResumeLayout(performLayout: true);
		}
	}

	// TablixRowGroupingsEditor
	internal class TablixRowGroupingsEditor : ViewModelEditorBase<SteppedGrouping>
	{
		/// <summary>
		/// Same role as in the column editor: its text feeds both GroupName and SourceFieldName.
		/// </summary>
		private ComboBox _groupbyComboBox;
		private ComboBox _sortingComboBox;
		private GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.CheckBoxEx _includeTotalRows;
		private GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.CheckBoxEx _displayTotalRowsFirst;
		private GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.CheckBoxEx _startOnNewPage;
		private GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.CheckBoxEx _isExpandCollapse;
		/// <summary>
		/// Row groupings collection whose Items, SelectedItem and CountGroups drive the list-change
		/// and expand/collapse logic.
		/// </summary>
		private SteppedGroupingsViewModel _tablixRowGroupingsViewModel;

		public TablixRowGroupingsEditor(DesignControlFactory ui,
			SteppedGroupingsViewModel tablixRowGroupingsViewModel) : base(ui)
		{
			_tablixRowGroupingsViewModel = tablixRowGroupingsViewModel;
			InitializeComponent();
		}

		/// <summary>
		/// The order matches the column editor: controls are created before subscribing, because
		/// the handler writes to the checkbox fields.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			Margin = Padding.Empty;
			Padding = Padding.Empty;
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			var layout = CreateLayout();
			SubscribeToEvents();
			Controls.Add(layout);
			ResumeLayout(performLayout: true);
		}

		private void SubscribeToEvents()
		{
			_tablixRowGroupingsViewModel.Groupings.Items.ListChanged += Items_ListChanged;
		}

		private void Items_ListChanged(object sender, ListChangedEventArgs e)
		{
			// When the last row grouping is removed, all four checkboxes are unchecked. Any other
			// list change does nothing here.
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
			var layout = DesignControlFactory.TableLayoutEditors(new[]
				{
					DesignControlFactory.ColumnAuto(),
					DesignControlFactory.ColumnPercent(100),
				}, new[]
				{
					new[] {DesignControlFactory.Label(DataBindingWizardResources.GroupByCaption), (Control)(_groupbyComboBox = DesignControlFactory.ComboBox(false, false))},
					new[] {DesignControlFactory.Label(DataBindingWizardResources.SortingCaption), (Control)(_sortingComboBox = DesignControlFactory.ComboBox(false, false))},
					new[] {DesignControlFactory.Label(DataBindingWizardResources.LayoutCaption), (Control)(_includeTotalRows = Ui.CheckBox(DataBindingWizardResources.IncludeTotalRowsCaption))},
					new[] {null, (Control)(_displayTotalRowsFirst = Ui.CheckBox(DataBindingWizardResources.DisplayTotalRowsFirstCaption))},
					new[] {null, (Control)(_startOnNewPage = Ui.CheckBox(DataBindingWizardResources.StartOnNewPageCaption))},
					new[] {null, (Control)(_isExpandCollapse = Ui.CheckBox(DataBindingWizardResources.ExpandCollapseCaption))},
					new[] {null, DesignControlFactory.RowGap(0)},
				});
			// Sorting entries display their Name property.
			_sortingComboBox.DisplayMember = "Name";
			return layout;
		}

		/// <summary>
		/// Display total rows first depends on IncludeTotalRow, and start on new page depends on
		/// IsPageSettingsAllowed. Checked values are untouched.
		/// </summary>
		private void UpdatedCheckBoxStates(SteppedGrouping viewModel)
		{
			_displayTotalRowsFirst.Enabled = viewModel.IncludeTotalRow;
			_startOnNewPage.Enabled = viewModel.IsPageSettingsAllowed;
		}


		/// <summary>
		///This method disables and checks off the <i>Expanded Collapsed</i> checkbox if the selected grouping is the last in the list.
		/// </summary>
		private void UpdateExpandCollapseState()
		{
			// Guard against a missing or empty collection before Last() is called.
			if (_tablixRowGroupingsViewModel.Groupings == null || !_tablixRowGroupingsViewModel.Groupings.Items.Any())
			{
				return;
			}

			bool isSelectedLastGrouping =
				_tablixRowGroupingsViewModel.Groupings.SelectedItem ==
				_tablixRowGroupingsViewModel.Groupings.Items.Last();

			// Unlike the column editor, the group count comes from CountGroups rather than from
			// Items.Count.
			bool enable = !isSelectedLastGrouping && _tablixRowGroupingsViewModel.CountGroups > 1;
			_isExpandCollapse.Enabled = enable;

			if (isSelectedLastGrouping)
			{
				// The last row grouping has its IsExpandCollapse flag forced to false on the
				// model.
				_tablixRowGroupingsViewModel.Groupings.SelectedItem.IsExpandCollapse = false;
			}
		}

		/// <summary>
		/// Refill, default selection, enabled-state refresh and binding follow the same steps as
		/// the column editor, applied to a row grouping.
		/// </summary>
		protected override void OnSetViewModel(SteppedGrouping viewModel)
		{
			SuspendLayout();
			if (viewModel != null)
			{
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
				AddBindings(
					_tablixRowGroupingsViewModel.Groupings.Listen(_ => UpdateExpandCollapseState()),
					viewModel.TwoWayBind(_groupbyComboBox,
						m => m.GroupName,
						(t, v) => 
						{
							t.GroupName = v;
							t.SourceFieldName = v;
						},
						new ComboBoxTextAdapter(_groupbyComboBox)),
					viewModel.TwoWayBind(_sortingComboBox,
						m => m.SortingValue,
						(t, v) => t.SortingValue = v,
						new ComboBoxValueAdapter<SortingOption>(_sortingComboBox)),
					viewModel.TwoWayBind(_includeTotalRows,
						m => m.IncludeTotalRow,
						(m, c) =>
						{
							m.IncludeTotalRow = c;
							// Re-evaluates enabled states as soon as IncludeTotalRow changes.
							UpdatedCheckBoxStates(viewModel);
						},
						new CheckBoxAdapter(_includeTotalRows)),
					viewModel.TwoWayBind(_isExpandCollapse,
						m => m.IsExpandCollapse,
						(m, c) => m.IsExpandCollapse = c,
						new CheckBoxAdapter(_isExpandCollapse)),
					viewModel.TwoWayBind(_displayTotalRowsFirst,
						m => m.DisplayTotalRowFirst,
						(m, c) => m.DisplayTotalRowFirst = c,
						new CheckBoxAdapter(_displayTotalRowsFirst)),
					viewModel.TwoWayBind(_startOnNewPage,
						m => m.StartEachGroupOnNewPage,
						(m, c) => m.StartEachGroupOnNewPage = c,
						new CheckBoxAdapter(_startOnNewPage)));
			}
			else
			{
				// A null grouping only clears the combo selections.
				_groupbyComboBox.SelectedItem = null;
				_sortingComboBox.SelectedItem = null;
			}

			ResumeLayout(performLayout: true);
		}
	}

	// SteppedRowGroupsEditor
	internal class SteppedRowGroupsEditor : LayoutEditorBase
	{
		/// <summary>
		/// Control factory used to create the stepped-rows checkbox.
		/// </summary>
		private DesignControlFactory ui;
		private SteppedGroupingsViewModel _tablixRowGroupingsViewModel;

		public SteppedRowGroupsEditor(DesignControlFactory ui, SteppedGroupingsViewModel tablixRowGroupingsViewModel)
		{
			this.ui = ui;
			_tablixRowGroupingsViewModel = tablixRowGroupingsViewModel;
		}

		/// <summary>
		/// Top and bottom padding and margin of the checkbox are set to zero while the left and
		/// right values are kept. The checkbox sits alone in a one-column, auto-sized table.
		/// </summary>
		private TableLayoutPanel CreateControlsLayout()
		{
			_arrangeRows = ui.CheckBox(DataBindingWizardResources.SteppedRowGroupsCaption);
			_arrangeRows.Padding = new Padding(_arrangeRows.Padding.Left, 0, _arrangeRows.Padding.Right, 0);
			_arrangeRows.Margin = new Padding(_arrangeRows.Margin.Left, 0, _arrangeRows.Margin.Right, 0);
			var controlsLayout = DesignControlFactory.DefaultTableLayout(1,
				_ => DesignControlFactory.RowAuto(),
				columnStyles => columnStyles.Add(DesignControlFactory.ColumnPercent(100)),
				(_arrangeRows, 0, 0));
			controlsLayout.AutoSize = true;
			return controlsLayout;
		}

		private GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.CheckBoxEx _arrangeRows;

		/// <summary>
		/// The layout must exist before BindToModel, which reads and subscribes to _arrangeRows.
		/// The returned panel is named DefaultFocus.
		/// </summary>
		public TableLayoutPanel CreateComponent()
		{
			var controlsLayout = CreateControlsLayout();
			controlsLayout.Name = "DefaultFocus";
			BindToModel();
			return controlsLayout;
		}

		/// <summary>
		/// The checkbox is enabled only when CountGroups is at least 2. Work happens only when the
		/// enabled state actually flips. Going from 2 groups to 1 unchecks and then disables it,
		/// while going from 1 to 2 re-enables it without checking it again.
		/// </summary>
		private void UpdateCheckBoxes()
		{
			var isSteppedRowEnable = _tablixRowGroupingsViewModel.CountGroups >= 2;
			if (_arrangeRows.Enabled != isSteppedRowEnable)
			{
				if (!isSteppedRowEnable)
				{
					_arrangeRows.Checked = false;
				}
				_arrangeRows.Enabled = isSteppedRowEnable;
			}
		}

		/// <summary>
		/// Runs on every CheckedChanged, including changes made in code by UpdateCheckBoxes, and
		/// passes the new state to SetExpandCollapse.
		/// </summary>
		private void CheckedChanged(object sender, EventArgs e)
		{
			_tablixRowGroupingsViewModel.SetExpandCollapse(_arrangeRows.Checked);
		}

		/// <summary>
		/// The initial Checked value is assigned before the handler is attached, so loading the
		/// saved SteppedRowGroups value does not call SetExpandCollapse. Listen then keeps the
		/// enabled state current as groups change, and the two-way binding keeps SteppedRowGroups
		/// and the checkbox in step.
		/// </summary>
		private void BindToModel()
		{
			UpdateCheckBoxes();
			_arrangeRows.Checked = _tablixRowGroupingsViewModel.SteppedRowGroups;
			_arrangeRows.CheckedChanged += CheckedChanged;
			_tablixRowGroupingsViewModel.Listen(_ => UpdateCheckBoxes());
			_tablixRowGroupingsViewModel.TwoWayBind(_arrangeRows,
				m => m.SteppedRowGroups,
				(m,cb) => m.SteppedRowGroups = cb,
				new CheckBoxAdapter(_arrangeRows));
		}
	}
}
