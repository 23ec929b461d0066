/*
 * Hosts the layout options of the table group selected on an owning groups page: page break
 * location, new page, including a group header or footer, repeating them on new pages, keep
 * together, preventing orphaned headers or footers, and new section. Construction wires a resize
 * handler, creates the controls, stacks them vertically, subscribes to the owner's selection event
 * and then fills the controls from the current selection. Each selection change runs UpdateUi,
 * which rebinds the editors and sets the checkboxes while _suspendEvents is set. For detail
 * grouping, only the page break, new page and new section editors stay in use, bound to a wrapper
 * around the table's detail grouping.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	using GR=Resources.TableSmartPanel;
	using GRC=Resources.CommonSmartPanel;

	internal class TableGroupsLayoutPage : TablePageBase
	{
		#region fields
		/// <summary>
		/// Groups page that supplies the selected group, its index and the detail-grouping flag;
		/// its SizeChanged and SelectedTableGroupChanged events drive this page.
		/// </summary>
		private readonly TableGroupsPageBase _owner;
		/// <summary>
		/// Refreshed from the owner at the start of each UpdateUi; null when no group is selected,
		/// in which case the checkbox handlers drop the edit.
		/// </summary>
		private DesignTableGroup _activeTableGroup;
		private TypedValueEditor _pageBreakEditor;
		private TypedValueEditor _newPageEditor;
		private CheckBoxEx _checkboxIncludeGroupFooter;
		private CheckBoxEx _checkboxIncludeGroupHeader;
		private CheckBoxEx _keepTogether;
		/// <summary>
		/// Only OnIncludeGroupCheckedChanged reads this flag, so setting the include checkboxes
		/// from UpdateUi does not run toggle commands.
		/// </summary>
		private bool _suspendEvents;
		private TypedValueEditor _typedValueNewSection;
		private TypedValueEditor _typedValueRepeatGroupFooter;
		private TypedValueEditor _typedValueRepeatGroupHeader;
		private CheckBoxEx _checkboxPreventOrphanedFooter;
		private CheckBoxEx _checkboxPreventOrphanedHeader;
		/// <summary>
		/// Indent level given to every control, also subtracted in the resize handler at 20 pixels
		/// per level.
		/// </summary>
		private int _controlIndentions = 1;
		#endregion

		/// <summary>
		/// _owner must be assigned before InitializeComponent, which subscribes to the owner's
		/// events and reads IsDetailGrouping and the selection.
		/// </summary>
		public TableGroupsLayoutPage(TableDesigner a, TableGroupsPageBase b) : base(a, "GroupLayout_Panel", true)
		{
			_owner = b;
			InitializeComponent();
		}
		#region overrides
		/// <summary>
		/// Detail grouping pages get their own context; any other owner type falls back to the
		/// general table groups context.
		/// </summary>
		public override Guid UserContext => _owner switch
		{
			TableDetailGroupsPage => SmartPanelContexts.TableDetailGroupingSPGeneralContext,
			_ => SmartPanelContexts.TableGroupsSPGeneralContext,
		};
		#endregion

		/// <summary>
		/// Controls must exist before ConfigureLayout adds them and before UpdateUi binds them to
		/// the selected group.
		/// </summary>
		private void InitializeComponent()
		{
			ConvfigureHandlers();
			InitializeControls();
			ConfigureLayout();
			UpdateUi();
		}
		#region private members
		private void ConfigureLayout()
		{
			// In dashboard reports the page break and new page editors are never added, though
			// UpdateUi still binds them.
			if (!ReportDesignHelpers.IsDashboardReport(this.TableDesigner.ReportItem))
			{
				Controls.Add(_pageBreakEditor);
				Controls.Add(_newPageEditor);
			}
			Controls.Add(_checkboxIncludeGroupHeader);
			Controls.Add(_checkboxIncludeGroupFooter);
			Controls.Add(_typedValueRepeatGroupHeader);
			Controls.Add(_typedValueRepeatGroupFooter);
			Controls.Add(_checkboxPreventOrphanedHeader);
			Controls.Add(_checkboxPreventOrphanedFooter);
			Controls.Add(_typedValueNewSection);
			Controls.Add(_keepTogether);

			// The stack manager places controls top to bottom in the order they were added above,
			// and is disposed with the page.
			ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider) { Direction = StackLayoutDirection.Vertical });

			// data update event handlers

			_owner.SelectedTableGroupChanged += OnSelectedTableGroupChanged;
		}

		/// <summary>
		/// Each editor starts bound to a fresh placeholder object and a property name; UpdateUi or
		/// ClearControls later swaps in the real target.
		/// </summary>
		private void InitializeControls()
		{
			// create all the controls
			_pageBreakEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, GR.PageBreakLocationTitle, new GroupingWrapper(), "PageBreakLocation");
			_pageBreakEditor.Indentions = _controlIndentions;

			_newPageEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, GR.NewPageTitle, new GroupingWrapper(), "NewPage");
			_newPageEditor.Indentions = _controlIndentions;

			// Header and footer repeat editors edit the same property name but on a Header versus
			// a Footer object.
			_typedValueRepeatGroupHeader = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, GR.RepeatGroupHeader, new Header(), "RepeatOnNewPage");
			_typedValueRepeatGroupHeader.Indentions = _controlIndentions;

			_typedValueRepeatGroupFooter = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, GR.RepeatGroupFooter, new Footer(), "RepeatOnNewPage");
			_typedValueRepeatGroupFooter.Indentions = _controlIndentions;

			_typedValueNewSection = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, GRC.NewSection, new GroupingWrapper(), "NewSection");
			_typedValueNewSection.Indentions = _controlIndentions;

			_checkboxIncludeGroupHeader = new CheckBoxEx(ServiceProvider);
			_checkboxIncludeGroupHeader.Indentions = _controlIndentions;

			_checkboxIncludeGroupFooter = new CheckBoxEx(ServiceProvider);
			_checkboxIncludeGroupFooter.Indentions = _controlIndentions;

			_keepTogether = new CheckBoxEx(ServiceProvider);
			_keepTogether.Indentions = _controlIndentions;
			
			_checkboxPreventOrphanedFooter = new CheckBoxEx(ServiceProvider);
			_checkboxPreventOrphanedFooter.Indentions = _controlIndentions;

			_checkboxPreventOrphanedHeader = new CheckBoxEx(ServiceProvider);
			_checkboxPreventOrphanedHeader.Indentions = _controlIndentions;
			// configure the controls

			using var _ = new SuspendLayoutTransaction(this);
			// Clearing happens under a suspended layout so ConfigureLayout starts from an empty
			// control list.
			Controls.Clear();

			// _activeTableGroup has not been assigned yet at this point, so these initial states
			// come from the null branch of each expression.
			_checkboxIncludeGroupHeader.Checked = _activeTableGroup != null && _activeTableGroup.Header != null;
			_checkboxIncludeGroupHeader.Text = GR.IncludeGroupHeader;
			_checkboxIncludeGroupHeader.CheckedChanged += OnIncludeGroupCheckedChanged;
			_checkboxIncludeGroupHeader.Visible = !_owner.IsDetailGrouping;

			_checkboxIncludeGroupFooter.Checked = _activeTableGroup != null && _activeTableGroup.Footer != null;
			_checkboxIncludeGroupFooter.Text = GR.IncludeGroupFooter;
			_checkboxIncludeGroupFooter.CheckedChanged += OnIncludeGroupCheckedChanged;
			_checkboxIncludeGroupFooter.Visible = !_owner.IsDetailGrouping;

			_typedValueRepeatGroupHeader.ValueChanged += OnRepeatGroupChanged;

			_typedValueRepeatGroupFooter.ValueChanged += OnRepeatGroupChanged;

			_keepTogether.Checked = _activeTableGroup != null && _activeTableGroup.KeepTogether;
			_keepTogether.Text = GRC.KeepTogether;
			_keepTogether.CheckedChanged += KeepTogetherCheckedChanged;
			_keepTogether.Visible = !_owner.IsDetailGrouping;

			// Unlike the other checkboxes, a missing group leaves this one checked, matching the
			// default that ClearControls restores.
			_checkboxPreventOrphanedFooter.Checked = _activeTableGroup == null || _activeTableGroup.PreventOrphanedFooter;
			_checkboxPreventOrphanedFooter.Text = GRC.PreventOrphanedFooter;
			_checkboxPreventOrphanedFooter.CheckedChanged += PreventOrphanedFooterChanged;
			_checkboxPreventOrphanedFooter.Visible = !_owner.IsDetailGrouping;

			_checkboxPreventOrphanedHeader.Checked = _activeTableGroup != null && _activeTableGroup.PreventOrphanedHeader;
			_checkboxPreventOrphanedHeader.Text = GRC.PreventOrphanedHeader;
			_checkboxPreventOrphanedHeader.CheckedChanged += PreventOrphanedHeaderChanged;
			_checkboxPreventOrphanedHeader.Visible = !_owner.IsDetailGrouping;
		}

		private void ConvfigureHandlers()
		{
			// Keeps the page inside the owner's client area; for example width 400, margins 3 and
			// 3, padding 5 and 5, indent 1 gives 400 - 6 - 10 - 20 = 364.
			_owner.SizeChanged += (a, _) =>
			{
				if (a is TableGroupsPageBase ownerPage)
				{
					var intent = 20;
					Width = ownerPage.Width - ownerPage.Margin.Right - ownerPage.Margin.Left - ownerPage.Padding.Right - ownerPage.Padding.Left - (_controlIndentions * intent);
					Height = ownerPage.Height - ownerPage.Margin.Top - ownerPage.Margin.Bottom - ownerPage.Padding.Top - ownerPage.Padding.Bottom - (_controlIndentions * intent);
				}
			};
		}
		/// <summary>
		/// This handler and the next two write straight to the active group and do nothing when no
		/// group is selected.
		/// </summary>
		private void PreventOrphanedFooterChanged(object a, EventArgs b)
		{
			if (_activeTableGroup != null)
				_activeTableGroup.PreventOrphanedFooter = _checkboxPreventOrphanedFooter.Checked;
		}
		private void PreventOrphanedHeaderChanged(object a, EventArgs b)
		{
			if (_activeTableGroup != null)
				_activeTableGroup.PreventOrphanedHeader = _checkboxPreventOrphanedHeader.Checked;
		}
		private void KeepTogetherCheckedChanged(object a, EventArgs b)
		{
			if (_activeTableGroup != null)
				_activeTableGroup.KeepTogether = _keepTogether.Checked;
		}
		/// <summary>
		/// Only changes coming from the two repeat editors raise a component change notification.
		/// </summary>
		private void OnRepeatGroupChanged(object a, EventArgs b)
		{
			if (a == _typedValueRepeatGroupHeader || a == _typedValueRepeatGroupFooter)
			{
				RaiseComponentChanged();
			}
		}

		/// <summary>
		/// Header and footer are toggled through designer commands keyed by the selected group's
		/// index rather than by setting properties; a negative index means nothing is selected and
		/// the click is ignored.
		/// </summary>
		private void OnIncludeGroupCheckedChanged(object a, EventArgs b)
		{
			if (_suspendEvents)
				return;

			if (a == _checkboxIncludeGroupHeader)
			{
				int selectedTableGroupIndex = _owner.SelectedTableGroupIndex;
				if (selectedTableGroupIndex < 0)
				{
					return;
				}
				Properties.ExecuteCommand(ReportDesignerCommands.ToggleTableGroupHeader, new[] { selectedTableGroupIndex }, out _);
				return;
			}

			if (a == _checkboxIncludeGroupFooter)
			{
				int selectedTableGroupIndex2 = _owner.SelectedTableGroupIndex;
				if (selectedTableGroupIndex2 < 0)
				{
					return;
				}
				Properties.ExecuteCommand(ReportDesignerCommands.ToggleTableGroupFooter, new[] { selectedTableGroupIndex2 }, out _);
				return;
			}
		}
		private void OnSelectedTableGroupChanged(object a, EventArgs b)
		{
			UpdateUi();
		}

		/// <summary>
		/// Reloads the controls from the owner's current selection; also called once during
		/// construction.
		/// </summary>
		private void UpdateUi()
		{
			_activeTableGroup = _owner.SelectedTableGroup;

			_suspendEvents = true;
			try
			{
				// Detail grouping binds three editors to a wrapper initialized with the table's
				// detail grouping, hides the rest and returns before the enabled state is touched.
				if (_owner.IsDetailGrouping)
				{
					var w = new GroupingWrapper();
					w.Initialize(Table.Details.Grouping, Table);

					_pageBreakEditor.ComponentProperty = ComponentProperty.Create(w, "PageBreakLocation");
					_newPageEditor.ComponentProperty = ComponentProperty.Create(w, "NewPage");
					_typedValueNewSection.ComponentProperty = ComponentProperty.Create(w, "NewSection");
					_typedValueRepeatGroupHeader.Visible = false;
					_typedValueRepeatGroupFooter.Visible = false;
					_keepTogether.Visible = false;
					_checkboxIncludeGroupHeader.Visible = false;
					_checkboxIncludeGroupFooter.Visible = false;
					_checkboxPreventOrphanedFooter.Visible = false;
					_checkboxPreventOrphanedHeader.Visible = false;
					return;
				}

				// With no selected group the controls are disabled and reset to placeholder
				// values.
				var editMode = _activeTableGroup != null;
				SetEnabledState(editMode);
				if (!editMode)
				{
					ClearControls();
					return;
				}

				// A header counts as included only if it exists and has at least one row, so a
				// header with zero rows leaves the box unchecked.
				if (_activeTableGroup.Header == null)
					_checkboxIncludeGroupHeader.Checked = false;
				else
                    _checkboxIncludeGroupHeader.Checked = _activeTableGroup.Header.TableRows.Count > 0;

				if (_activeTableGroup.Footer == null)
					_checkboxIncludeGroupFooter.Checked = false;
				else
					_checkboxIncludeGroupFooter.Checked = _activeTableGroup.Footer.TableRows.Count > 0;

				// Repeat editors bind to the group's own header and footer objects; the other
				// editors bind to its grouping.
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
				// Runs on every exit, including the early returns above, so toggle commands are
				// never left blocked.
				_suspendEvents = false;
			}
		}
		/// <summary>
		/// The two prevent-orphaned checkboxes are not part of this set, so their enabled state is
		/// left as is.
		/// </summary>
		private void SetEnabledState(bool a)
		{
			_pageBreakEditor.Enabled = a;
			_newPageEditor.Enabled = a;
			_typedValueRepeatGroupHeader.Enabled = a;
			_typedValueRepeatGroupFooter.Enabled = a;
			_keepTogether.Enabled = a;
			_typedValueNewSection.Enabled = a;
			_checkboxIncludeGroupHeader.Enabled = a;
			_checkboxIncludeGroupFooter.Enabled = a;
		}

		/// <summary>
		/// Resets to the same defaults InitializeControls gives with no group: prevent orphaned
		/// footer checked, the other checkboxes unchecked. Called while _suspendEvents is set, so
		/// no toggle commands run, and the other checkbox handlers see a null group.
		/// </summary>
		private void ClearControls()
		{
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
		#endregion private members
	}
}
