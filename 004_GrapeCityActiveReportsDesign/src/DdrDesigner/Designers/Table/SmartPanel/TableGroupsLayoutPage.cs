/*
 * Binds the layout options of the selected table group to editors and checkboxes: page break, new
 * page, header and footer inclusion and repetition, orphan prevention, new section and
 * keep-together. Construction hooks the owner's resizing and adds the controls, only the two
 * include checkboxes for dashboard reports. It then stacks them vertically and loads the current
 * group through UpdateUi, which each SelectedTableGroupChanged event calls again. Checkbox
 * handlers write directly to the active group, while including a header or footer runs a report
 * command using the group's index. _suspendEvents stops programmatic checkbox updates from running
 * those commands.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	internal partial class TableGroupsLayoutPage : TablePageBase
	{
		public override Guid UserContext
		{
			get
			{
				if (!(_owner is TableDetailGroupsPage))
				{
					return SmartPanelContexts.TableGroupsSPGeneralContext;
				}
				return SmartPanelContexts.TableDetailGroupingSPGeneralContext;
			}
		}

		public TableGroupsLayoutPage(TableDesigner table, TableGroupsPageBase owner)
			: base(table, "GroupLayout_Panel", useParentBackgroundColor: true)
		{
			// Counts indent steps of 20 pixels that OnOwnerSizeChanged subtracts from the owner's
			// width and height.
			_controlIndentions = 1;
			_owner = owner;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			ConvfigureHandlers();
			InitializeControls();
			ConfigureLayout();
			UpdateUi();
		}

		private void ConfigureLayout()
		{
			if (!DesignerHelper.IsDashboardReport(base.TableDesigner.ReportItem))
			{
				base.Controls.Add(_pageBreakEditor);
				base.Controls.Add(_newPageEditor);
				base.Controls.Add(_checkboxIncludeGroupHeader);
				base.Controls.Add(_checkboxIncludeGroupFooter);
				base.Controls.Add(_typedValueRepeatGroupHeader);
				base.Controls.Add(_typedValueRepeatGroupFooter);
				base.Controls.Add(_checkboxPreventOrphanedHeader);
				base.Controls.Add(_checkboxPreventOrphanedFooter);
				base.Controls.Add(_typedValueNewSection);
				base.Controls.Add(_keepTogether);
			}
			else
			{
				base.Controls.Add(_checkboxIncludeGroupHeader);
				base.Controls.Add(_checkboxIncludeGroupFooter);
			}
			// Registers a vertical stack layout for the controls added above and keeps it in
			// ComponentsToDispose.
			ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider)
			{
				Direction = StackLayoutDirection.Vertical
			});
			_owner.SelectedTableGroupChanged += OnSelectedTableGroupChanged;
		}

		private void ConvfigureHandlers()
		{
			_owner.SizeChanged += OnOwnerSizeChanged;
		}

		/// <summary>
		/// This handler and the two after it write the checkbox state straight to the active group.
		/// With no group selected, the change is dropped.
		/// </summary>
		private void PreventOrphanedFooterChanged(object sender, EventArgs args)
		{
			if (_activeTableGroup != null)
			{
				_activeTableGroup.PreventOrphanedFooter = _checkboxPreventOrphanedFooter.Checked;
			}
		}

		private void PreventOrphanedHeaderChanged(object sender, EventArgs args)
		{
			if (_activeTableGroup != null)
			{
				_activeTableGroup.PreventOrphanedHeader = _checkboxPreventOrphanedHeader.Checked;
			}
		}

		private void KeepTogetherCheckedChanged(object sender, EventArgs args)
		{
			if (_activeTableGroup != null)
			{
				_activeTableGroup.KeepTogether = _keepTogether.Checked;
			}
		}

		private void OnRepeatGroupChanged(object sender, EventArgs args)
		{
			// Only the two repeat editors raise a component change; any other sender is ignored.
			if (sender == _typedValueRepeatGroupHeader || sender == _typedValueRepeatGroupFooter)
			{
				RaiseComponentChanged();
			}
		}

		private void OnIncludeGroupCheckedChanged(object sender, EventArgs args)
		{
			// Skips while UpdateUi sets the checkboxes, so loading a group never toggles its
			// header or footer.
			if (_suspendEvents)
			{
				return;
			}
			if (sender == _checkboxIncludeGroupHeader)
			{
				// The toggle command receives the selected group's index in a one-element array. A
				// negative index means nothing is selected, and no command runs.
				int selectedTableGroupIndex = _owner.SelectedTableGroupIndex;
				if (selectedTableGroupIndex >= 0)
				{
					Properties.ExecuteCommand(ReportCommands.ToggleTableGroupHeader, new int[1] { selectedTableGroupIndex }, out var _);
				}
			}
			else if (sender == _checkboxIncludeGroupFooter)
			{
				int selectedTableGroupIndex2 = _owner.SelectedTableGroupIndex;
				if (selectedTableGroupIndex2 >= 0)
				{
					Properties.ExecuteCommand(ReportCommands.ToggleTableGroupFooter, new int[1] { selectedTableGroupIndex2 }, out var _);
				}
			}
		}

		private void OnSelectedTableGroupChanged(object sender, EventArgs args)
		{
			UpdateUi();
		}

		private void UpdateUi()
		{
			_activeTableGroup = _owner.SelectedTableGroup;
			_suspendEvents = true;
			try
			{
				// Detail grouping exposes only page break, new page and new section, bound to a
				// new wrapper around the table's detail grouping. Every header, footer, orphan and
				// keep-together control is hidden, and the enabled state is left unchanged.
				if (_owner.IsDetailGrouping)
				{
					GroupingWrapper groupingWrapper = new GroupingWrapper();
					groupingWrapper.Initialize(Table.Details.Grouping, Table);
					_pageBreakEditor.ComponentProperty = ComponentProperty.Create(groupingWrapper, "PageBreakLocation");
					_newPageEditor.ComponentProperty = ComponentProperty.Create(groupingWrapper, "NewPage");
					_typedValueNewSection.ComponentProperty = ComponentProperty.Create(groupingWrapper, "NewSection");
					_typedValueRepeatGroupHeader.Visible = false;
					_typedValueRepeatGroupFooter.Visible = false;
					_keepTogether.Visible = false;
					_checkboxIncludeGroupHeader.Visible = false;
					_checkboxIncludeGroupFooter.Visible = false;
					_checkboxPreventOrphanedFooter.Visible = false;
					_checkboxPreventOrphanedHeader.Visible = false;
					return;
				}
				bool flag = _activeTableGroup != null;
				SetEnabledState(flag);
				if (!flag)
				{
					ClearControls();
					return;
				}
				// A header counts as included only if it exists and has at least one row. For
				// example, a header with zero TableRows leaves the box unchecked; the footer below
				// follows the same rule.
				if (_activeTableGroup.Header == null)
				{
					_checkboxIncludeGroupHeader.Checked = false;
				}
				else
				{
					_checkboxIncludeGroupHeader.Checked = _activeTableGroup.Header.TableRows.Count > 0;
				}
				if (_activeTableGroup.Footer == null)
				{
					_checkboxIncludeGroupFooter.Checked = false;
				}
				else
				{
					_checkboxIncludeGroupFooter.Checked = _activeTableGroup.Footer.TableRows.Count > 0;
				}
				_typedValueRepeatGroupHeader.ComponentProperty = ComponentProperty.Create(_activeTableGroup.Header, "RepeatOnNewPage");
				_typedValueRepeatGroupFooter.ComponentProperty = ComponentProperty.Create(_activeTableGroup.Footer, "RepeatOnNewPage");
				_typedValueNewSection.ComponentProperty = ComponentProperty.Create(_activeTableGroup.Grouping, "NewSection");
				_keepTogether.Checked = _activeTableGroup.KeepTogether;
				_checkboxPreventOrphanedFooter.Checked = _activeTableGroup.PreventOrphanedFooter;
				_checkboxPreventOrphanedHeader.Checked = _activeTableGroup.PreventOrphanedHeader;
				_pageBreakEditor.ComponentProperty = ComponentProperty.Create(_activeTableGroup.Grouping, "PageBreakLocation");
				_newPageEditor.ComponentProperty = ComponentProperty.Create(_activeTableGroup.Grouping, "NewPage");
			}
			finally
			{
				_suspendEvents = false;
			}
		}

		/// <summary>
		/// Eight controls follow the selection here; the two orphan checkboxes keep whatever
		/// enabled state they had.
		/// </summary>
		private void SetEnabledState(bool value)
		{
			_pageBreakEditor.Enabled = value;
			_newPageEditor.Enabled = value;
			_typedValueRepeatGroupHeader.Enabled = value;
			_typedValueRepeatGroupFooter.Enabled = value;
			_keepTogether.Enabled = value;
			_typedValueNewSection.Enabled = value;
			_checkboxIncludeGroupHeader.Enabled = value;
			_checkboxIncludeGroupFooter.Enabled = value;
		}

		private void ClearControls()
		{
			// Binds the editors to newly created objects that belong to no group, so they show
			// default values and any edits go to those objects.
			_pageBreakEditor.ComponentProperty = ComponentProperty.Create(new GroupingWrapper(), "PageBreakLocation");
			_newPageEditor.ComponentProperty = ComponentProperty.Create(new GroupingWrapper(), "NewPage");
			_typedValueRepeatGroupHeader.ComponentProperty = ComponentProperty.Create(new Header(), "RepeatOnNewPage");
			_typedValueRepeatGroupFooter.ComponentProperty = ComponentProperty.Create(new Footer(), "RepeatOnNewPage");
			_typedValueNewSection.ComponentProperty = ComponentProperty.Create(new GroupingWrapper(), "NewSection");
			_checkboxIncludeGroupHeader.Checked = false;
			_checkboxIncludeGroupFooter.Checked = false;
			_keepTogether.Checked = false;
			_checkboxPreventOrphanedFooter.Checked = true;
			_checkboxPreventOrphanedHeader.Checked = false;
		}

		private void OnOwnerSizeChanged(object sender, EventArgs e)
		{
			// Resizes only when the sender is a TableGroupsPageBase.
			if (!(sender is TableGroupsPageBase tableGroupsPageBase))
			{
				return;
			}
			// Each indent step removes 20 pixels. Example: an owner 400 wide with left and right
			// margins of 3 each, paddings of 5 each and one indent gives 400 - 6 - 10 - 20 = 364.
			int num = 20;
			base.Width = tableGroupsPageBase.Width - tableGroupsPageBase.Margin.Right - tableGroupsPageBase.Margin.Left - tableGroupsPageBase.Padding.Right - tableGroupsPageBase.Padding.Left - _controlIndentions * num;
			base.Height = tableGroupsPageBase.Height - tableGroupsPageBase.Margin.Top - tableGroupsPageBase.Margin.Bottom - tableGroupsPageBase.Padding.Top - tableGroupsPageBase.Padding.Bottom - _controlIndentions * num;
		}
	}
}
