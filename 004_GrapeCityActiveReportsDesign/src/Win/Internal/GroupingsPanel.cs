/*
 * Edits one group's settings in a data-binding wizard: a group-by field, a sort order and six
 * checkboxes for header, footer, paging and expand/collapse options. The base class passes a group
 * view model to OnSetViewModel, which refills both combo boxes, selects their first entries and
 * binds every control two-way to a model property. The shared groupings model is also watched:
 * changes it reports re-run the enable rules, and an emptied item list unchecks all six
 * checkboxes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class GroupingsPanel : ViewModelHostBase<GroupSettingsViewModel>
	{
		public GroupingsPanel(ControlFactory factory, GroupingsViewModel groupingsViewModel) : base(factory)
		{
			// Must be assigned before InitializeComponent, because SubscribeToEvents dereferences
			// it while the layout is being built.
			_groupingsViewModel = groupingsViewModel;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			SuspendLayout();

			Margin = Padding.Empty;
			Padding = Padding.Empty;
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new SizeF(96, 96);
			DoubleBuffered = true;

			TableLayoutPanel layout = CreateLayout();
			SubscribeToEvents();
			Controls.Add(layout);
			ResumeLayout(true);
		}

		private void SubscribeToEvents()
		{
			// Only the emptied-list case is acted on; additions or edits leave the checkboxes as
			// they are.
			_groupingsViewModel.Groupings.Items.ListChanged += Items_ListChanged;
		}

		private void Items_ListChanged(object sender, ListChangedEventArgs e)
		{
			if(_groupingsViewModel.Groupings.Items.Count <= 0)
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
			TableLayoutPanel layout = ControlFactory.TableLayoutEditors(
				new[] { ControlFactory.ColumnAuto(), ControlFactory.ColumnPercent(100) },
				new Control[][]
				{
					new Control[] {ControlFactory.Label(DataBindingWizardResources.GroupByCaption), _groupbyComboBox = ControlFactory.ComboBox(false, false)},
					new Control[] {ControlFactory.Label(DataBindingWizardResources.SortingCaption), _sortingComboBox = ControlFactory.ComboBox(false, false)},
					new Control[] { null, _includeGroupHeader = Ui.CheckBox(DataBindingWizardResources.IncludeGroupHeaderCaption) },
					new Control[] { null, _repeatGroupHeader = Ui.CheckBox(DataBindingWizardResources.RepeatGroupHeaderCaption) },
					new Control[] { null, _includeGroupFooter = Ui.CheckBox(DataBindingWizardResources.IncludeGroupFooterCaption) },
					new Control[] { null, _repeatGroupFooter = Ui.CheckBox(DataBindingWizardResources.RepeatGroupFooterCaption) },
					new Control[] { null, _startOnNewPage = Ui.CheckBox(DataBindingWizardResources.StartOnNewPageCaption) },
					new Control[] { null, _expandCollapleGroup = Ui.CheckBox(DataBindingWizardResources.ExpandCollapseCaption) },
					new Control[]  { null, ControlFactory.RowGap(0) }
				})
			;

			// The sorting items are SortingOption objects, so the list shows their Name property.
			_sortingComboBox.DisplayMember = "Name";

			return layout;
		}

		/// <summary>
		/// Only Enabled changes here; Checked is kept. For example, with a rows layout, page
		/// settings allowed and a header included, both header boxes and expand/collapse are
		/// enabled. Without a rows layout, include header, repeat header and expand/collapse are
		/// disabled whatever the model holds. Include footer has no rule and keeps its enabled
		/// state.
		/// </summary>
		private void UpdateCheckBoxes(GroupSettingsViewModel viewModel)
		{
			_includeGroupHeader.Enabled = _groupingsViewModel.IsRowsLayout;
			_repeatGroupHeader.Enabled = _groupingsViewModel.IsRowsLayout && viewModel.IsPageSettingsAllowed && viewModel.IncludeGroupHeader;
			_repeatGroupFooter.Enabled = viewModel.IsPageSettingsAllowed && viewModel.IncludeGroupFooter;
			_startOnNewPage.Enabled = viewModel.IsPageSettingsAllowed;
			_expandCollapleGroup.Enabled = _groupingsViewModel.IsRowsLayout && viewModel.IncludeGroupHeader;
		}

		protected override void OnSetViewModel(GroupSettingsViewModel viewModel)
		{
			// A null model clears both selections and returns before any binding is added;
			// _viewModel keeps its previous value.
			if(viewModel == null)
			{
				_groupbyComboBox.SelectedItem = null;
				_sortingComboBox.SelectedItem = null;

				return;
			}

			_viewModel = viewModel;
			_groupbyComboBox.Items.Clear();
			// The group-by choices are the names of the selected fields, and the first one is
			// preselected so the binding starts from a value.
			_groupbyComboBox.Items.AddRange(ViewModel.SelectedFields.Select(f => f.Name).ToArray());

			if(_groupbyComboBox.Items.Count > 0)
				_groupbyComboBox.SelectedIndex = 0;

			_sortingComboBox.Items.Clear();
			_sortingComboBox.Items.AddRange(viewModel.SortingValues.Cast<object>().ToArray());

			if(_sortingComboBox.Items.Count > 0)
				_sortingComboBox.SelectedIndex = 0;

			UpdateCheckBoxes(viewModel);

			// The group-by binding writes the chosen name to both GroupName and SourceFieldName,
			// so a group carries the name of its field.
			AddBindings(new IDisposable[]
			{
				viewModel.TwoWayBind(_groupbyComboBox, m=>m.GroupName, (m, b)=> { m.GroupName = b; m.SourceFieldName = b; },
					new ComboBoxTextAdapter(_groupbyComboBox)),

				viewModel.TwoWayBind(_sortingComboBox,m => m.SortingValue, (m, b)=>m.SortingValue = b,
					new ComboBoxValueAdapter<SortingOption>(_sortingComboBox)),

				_groupingsViewModel.Listen(s => UpdateCheckBoxes(_viewModel)),

				viewModel.TwoWayBind(_includeGroupHeader, m => m.IncludeGroupHeader, (t, b) =>
				{
					// Repeat header and expand/collapse depend on this flag, so the enable rules
					// are run again at once.
					t.IncludeGroupHeader = b;
					UpdateCheckBoxes(t);
				}, 
					new CheckBoxAdapter(_includeGroupHeader)),

				viewModel.TwoWayBind(_repeatGroupHeader, m => m.RepeatGroupHeader, (m, b)=> m.RepeatGroupHeader = b,
					new CheckBoxAdapter(_repeatGroupHeader)),

				viewModel.TwoWayBind(_includeGroupFooter, m => m.IncludeGroupFooter, (t, b) =>
					{
						// Repeat footer depends on this flag, so the enable rules are run again at
						// once.
						t.IncludeGroupFooter = b;
						UpdateCheckBoxes(t);
					}, 
					new CheckBoxAdapter(_includeGroupFooter)),

				viewModel.TwoWayBind(_repeatGroupFooter, m => m.RepeatGroupFooter, (m, b) => m.RepeatGroupFooter = b,
					new CheckBoxAdapter(_repeatGroupFooter)),

				viewModel.TwoWayBind(_startOnNewPage, m => m.StartEachGroupOnNewPage, (m, b)=>m.StartEachGroupOnNewPage = b,
					new CheckBoxAdapter(_startOnNewPage)),

				viewModel.TwoWayBind(_expandCollapleGroup, m => m.IsExpandCollapse, (m, b) => m.IsExpandCollapse = b,
					new CheckBoxAdapter(_expandCollapleGroup))
			});
		}
	}
}
