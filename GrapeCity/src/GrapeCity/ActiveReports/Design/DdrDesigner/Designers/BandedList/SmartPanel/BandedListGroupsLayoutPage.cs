/*
 * Shows the layout settings of the group selected in the owning groups page of a banded list
 * designer and writes edits back to that group. Construction wires a resize handler on the owner,
 * builds the editors and check boxes, stacks them vertically, subscribes to the owner's selection
 * change and then fills them through UpdateUi. UpdateUi caches the owner's selected group in
 * _activeGroup and rebinds each editor to that group's Group, Header or Footer, or binds to fresh
 * wrappers when nothing is selected. Header and footer inclusion go through designer commands by
 * group index, while keep-together and orphan flags are written directly onto _activeGroup.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
	using System;
	using System.Windows.Forms;
	using Services.UI.DesignerActionUI.Controls;
	using ReportViewerWinForms.UI.Controls;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using Resources;
	using Controls;
	using SuspendLayoutTransaction = GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction;
	using StackLayoutManager = GrapeCity.ActiveReports.Design.Controls.StackLayoutManager;
	using Tools;

	internal class BandedListGroupsLayoutPage : BandedListPageBase
	{
		/// <summary>
		/// Supplies the selected group, its index and the selection-changed event, and its size
		/// drives this page's size.
		/// </summary>
		private readonly BandedListGroupsPageBase _owner;
		/// <summary>
		/// Refreshed from the owner on every UpdateUi call; null means no group is selected, and
		/// the flag handlers then do nothing.
		/// </summary>
		private DesignBandedListGroup _activeGroup;
		private CheckBoxEx _checkboxIncludeGroupFooter;
		private CheckBoxEx _checkboxIncludeGroupHeader;
		private TypedValueEditor _pageBreakEditor;
		private TypedValueEditor _newPageEditor;
		/// <summary>
		/// True only while UpdateUi runs, so that setting the include check boxes in code does not
		/// issue toggle commands.
		/// </summary>
		private bool _suspendEvents;
		private TypedValueEditor _typedValueNewSection;
		private CheckBoxEx _keepTogether;
		private CheckBoxEx _preventOrphanedHeader;
		private CheckBoxEx _preventOrphanedFooter;
		private TypedValueEditor _typedValueRepeatGroupFooter;
		private TypedValueEditor _typedValueRepeatGroupHeader;
		private TypedValueEditor _typedValuePrintAtBottomFooter;
		/// <summary>
		/// Passed to every control as its indentation level and also multiplied by 20 pixels when
		/// the page resizes itself.
		/// </summary>
		private readonly int _controlIndentions = 1;

		public BandedListGroupsLayoutPage(BandedListDesigner bandedListDesigner, BandedListGroupsPageBase owner)
			: base(bandedListDesigner, "GroupLayout_Panel")
		{
			_owner = owner;
			InitializeComponent();
		}

		/// <summary>
		/// Fits the page inside the owner's client area less one indentation step. For example, an
		/// owner 300 wide with margins 5+5, padding 10+10 and indention 1×20 gives a width of
		/// 300−10−20−20 = 250.
		/// </summary>
		private void ConvfigureHandlers()
		{
			_owner.SizeChanged += (sender, e) =>
			{
				var smartPanelTab = sender as BandedListGroupsPageBase;
				if (smartPanelTab != null)
				{
					var indention = 20;
					Width = smartPanelTab.Width - smartPanelTab.Margin.Right - smartPanelTab.Margin.Left
							- smartPanelTab.Padding.Right - smartPanelTab.Padding.Left
							- _controlIndentions * indention;
					Height = smartPanelTab.Height - smartPanelTab.Margin.Top - smartPanelTab.Margin.Bottom
							 - smartPanelTab.Padding.Top - smartPanelTab.Padding.Bottom
							 - _controlIndentions * indention;
				}
			};
		}

		private void InitializeControls()
		{
			// Each editor starts bound to a placeholder wrapper, and UpdateUi or ClearControls
			// later replaces its ComponentProperty with the real target.
			_pageBreakEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				BandedListSmartPanel.PageBreakLocationTitle, new GroupingWrapper(), "PageBreakLocation")
			{
				Indentions = _controlIndentions
			};

			_newPageEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				BandedListSmartPanel.NewPageTitle, new GroupingWrapper(), "NewPage")
			{
				Indentions = _controlIndentions
			};

			// Both repeat editors and the print-at-bottom editor use the same property names on
			// header or footer band wrappers. They tell the bands apart only by BandType.
			_typedValueRepeatGroupHeader = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
				BandedListSmartPanel.RepeatGroupHeaderBand, new HeaderFooterBand(BandType.HeaderBand, BandedListComponent),
				"RepeatOnNewPage")
			{
				Indentions = _controlIndentions
			};

			_typedValueRepeatGroupFooter = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
				BandedListSmartPanel.RepeatGroupFooterBand, new HeaderFooterBand(BandType.FooterBand, BandedListComponent),
				"RepeatOnNewPage")
			{
				Indentions = _controlIndentions
			};

			_typedValuePrintAtBottomFooter = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
				BandedListSmartPanel.PrintAtBottomFooter, new HeaderFooterBand(BandType.FooterBand, BandedListComponent),
				"PrintAtBottom")
			{
				Indentions = _controlIndentions
			};

			_checkboxIncludeGroupHeader = new CheckBoxEx(ServiceProvider) { Indentions = _controlIndentions };

			_checkboxIncludeGroupFooter = new CheckBoxEx(ServiceProvider) { Indentions = _controlIndentions };

			_typedValueNewSection = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
				CommonSmartPanel.NewSection, new GroupWrapper(BandedListComponent), "NewSection")
			{
				Indentions = _controlIndentions
			};

			_keepTogether = new CheckBoxEx(ServiceProvider) {Indentions = _controlIndentions};
			_preventOrphanedHeader = new CheckBoxEx(ServiceProvider) { Indentions = _controlIndentions };
			_preventOrphanedFooter = new CheckBoxEx(ServiceProvider) { Indentions = _controlIndentions };

			// Layout is suspended while the child list is rebuilt, and Controls.Clear drops any
			// existing children before ConfigureLayout adds the new set.
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();

				// UpdateUi has not run yet here, so _activeGroup is still null and every check box
				// starts unchecked. Each value is set before its handler is attached.
				_checkboxIncludeGroupHeader.Checked = _activeGroup != null && _activeGroup.Header != null;
				_checkboxIncludeGroupHeader.Text = BandedListSmartPanel.IncludeGroupHeaderBand;
				_checkboxIncludeGroupHeader.CheckedChanged += OnIncludeGroupCheckedChanged;
				_checkboxIncludeGroupHeader.Visible = true;

				_checkboxIncludeGroupFooter.Checked = _activeGroup != null && _activeGroup.Footer != null;
				_checkboxIncludeGroupFooter.Text = BandedListSmartPanel.IncludeGroupFooterBand;
				_checkboxIncludeGroupFooter.CheckedChanged += OnIncludeGroupCheckedChanged;
				_checkboxIncludeGroupFooter.Visible = true;

				_typedValueRepeatGroupHeader.ValueChanged += OnRepeatGroupChanged;
				_typedValueRepeatGroupFooter.ValueChanged += OnRepeatGroupChanged;
				_typedValuePrintAtBottomFooter.ValueChanged += PrintAtBottomChanged;

				_keepTogether.Checked = _activeGroup != null && _activeGroup.KeepTogether;
				_keepTogether.Text = CommonSmartPanel.KeepTogether;
				_keepTogether.CheckedChanged += KeepTogetherCheckedChanged;
				_preventOrphanedHeader.Checked = _activeGroup != null && _activeGroup.PreventOrphanedHeader;
				_preventOrphanedHeader.Text = CommonSmartPanel.PreventOrphanedHeader;
				_preventOrphanedHeader.CheckedChanged += PreventOrphanedHeaderChanged;
				_preventOrphanedFooter.Checked = _activeGroup != null && _activeGroup.PreventOrphanedFooter;
				_preventOrphanedFooter.Text = CommonSmartPanel.PreventOrphanedFooter;
				_preventOrphanedFooter.CheckedChanged += PreventOrphanedFooterChanged;
			}
		}

		private void ConfigureLayout()
		{
			// Dashboard reports never show the page-break and new-page editors, but UpdateUi still
			// binds and enables them.
			if (!ReportDesignHelpers.IsDashboardReport(BandedListDesigner.ReportItem))
			{
				Controls.Add(_pageBreakEditor);
				Controls.Add(_newPageEditor);
			}

			// The vertical stack layout places controls in the order they are added, so this
			// sequence is the on-screen order.
			Controls.Add(_checkboxIncludeGroupHeader);
			Controls.Add(_checkboxIncludeGroupFooter);

			Controls.Add(_typedValueRepeatGroupHeader);
			Controls.Add(_typedValueRepeatGroupFooter);
			Controls.Add(_typedValuePrintAtBottomFooter);

			Controls.Add(_preventOrphanedHeader);
			Controls.Add(_preventOrphanedFooter);

			Controls.Add(_typedValueNewSection);

			Controls.Add(_keepTogether);

			// The layout manager is kept only in ComponentsToDispose and is not held in a field.
			ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider)
			{
				Direction = GrapeCity.ActiveReports.Design.Controls.StackLayoutDirection.Vertical
			});
			// Subscribed after all controls exist, so a selection change can safely run UpdateUi.
			_owner.SelectedBandedListGroupChanged += OnSelectedBandedListGroupChanged;
		}

		/// <summary>
		/// The order matters: controls must exist before layout adds them, and UpdateUi needs both
		/// the controls and the owner's selection.
		/// </summary>
		private void InitializeComponent()
		{
			ConvfigureHandlers();
			InitializeControls();
			ConfigureLayout();
			UpdateUi();
		}
		/// <summary>
		/// Rebinds the page to the newly selected group, then asks the banded list component to
		/// update and notify about its custom report item.
		/// </summary>
		private void OnSelectedBandedListGroupChanged(object sender, EventArgs e)
		{
			UpdateUi();
			BandedListComponent.UpdateCustomReportItemAndNotify();
		}

		/// <summary>
		/// Shared by both repeat editors. Any change is reported to the designer as a component
		/// change.
		/// </summary>
		private void OnRepeatGroupChanged(object sender, EventArgs e)
		{
			if (sender == _typedValueRepeatGroupHeader || sender == _typedValueRepeatGroupFooter)
			{
				RaiseComponentChanged();
			}
		}

		private void PrintAtBottomChanged(object sender, EventArgs e)
		{
			if (sender == _typedValuePrintAtBottomFooter)
			{
				RaiseComponentChanged();
			}
		}
		/// <summary>
		/// Ignored during UpdateUi. A negative index means no group is selected, so nothing is
		/// toggled. After the command, UpdateUi re-reads the group so that the dependent header or
		/// footer editors are rebound and enabled to match.
		/// </summary>
		private void OnIncludeGroupCheckedChanged(object sender, EventArgs e)
		{
			if (_suspendEvents)
			{
				return;
			}
			if (sender == _checkboxIncludeGroupHeader)
			{
				var index = _owner.SelectedBandedListGroupIndex;
				if (index < 0)
				{
					return;
				}
				// Toggles the header band of the group at the selected index. The command's output
				// value is discarded.
				Properties.ExecuteCommand(ReportDesignerCommands.ToggleBandedListHeader, new[] { index }, out _);
				UpdateUi();
			}
			if (sender == _checkboxIncludeGroupFooter)
			{
				var index = _owner.SelectedBandedListGroupIndex;
				if (index < 0)
				{
					return;
				}
				Properties.ExecuteCommand(ReportDesignerCommands.ToggleBandedListFooter, new[] { index }, out _);
				UpdateUi();
			}
		}


		/// <summary>
		/// Writes straight to the group without checking _suspendEvents, so when UpdateUi sets
		/// Checked, the group's own value is simply written back.
		/// </summary>
		private void KeepTogetherCheckedChanged(object sender, EventArgs e)
		{
			if (_activeGroup != null)
			{
				_activeGroup.KeepTogether = _keepTogether.Checked;
			}
		}

		private void PreventOrphanedHeaderChanged(object sender, EventArgs e)
		{
			if (_activeGroup != null)
			{
				_activeGroup.PreventOrphanedHeader = _preventOrphanedHeader.Checked;
			}
		}

		private void PreventOrphanedFooterChanged(object sender, EventArgs e)
		{
			if (_activeGroup != null)
			{
				_activeGroup.PreventOrphanedFooter = _preventOrphanedFooter.Checked;
			}
		}
		/// <summary>
		/// Enables every control first and then disables those whose header or footer target is
		/// missing. With no selection it clears the controls and returns early, and the finally
		/// block still resets _suspendEvents.
		/// </summary>
		private void UpdateUi()
		{
			_activeGroup = _owner.SelectedBandedListGroup;

			_suspendEvents = true;
			try
			{
				var isGroupSelected = _activeGroup != null;

				SetEnabledState(isGroupSelected);

				if (!isGroupSelected)
				{
					ClearControls();
					return;
				}

				_pageBreakEditor.ComponentProperty = ComponentProperty.Create(_activeGroup.Group, "PageBreakLocation");
				_newPageEditor.ComponentProperty = ComponentProperty.Create(_activeGroup.Group, "NewPage");
				_checkboxIncludeGroupHeader.Checked = _activeGroup.Header != null;
				_checkboxIncludeGroupFooter.Checked = _activeGroup.Footer != null;

				// Without a header band, the header repeat editor and the orphaned-header box stay
				// disabled and are not rebound.
				if (_activeGroup.Header != null)
				{
					_typedValueRepeatGroupHeader.Enabled = true;
					_typedValueRepeatGroupHeader.ComponentProperty = ComponentProperty.Create(_activeGroup.Header, "RepeatOnNewPage");
					_preventOrphanedHeader.Enabled = true;
				}
				else
				{
					_typedValueRepeatGroupHeader.Enabled = false;
					_preventOrphanedHeader.Enabled = false;
				}

				// The footer needs all three footer controls: repeat, print at bottom and orphaned
				// footer.
				if (_activeGroup.Footer != null)
				{
					_typedValueRepeatGroupFooter.Enabled = true;
					_typedValueRepeatGroupFooter.ComponentProperty = ComponentProperty.Create(_activeGroup.Footer, "RepeatOnNewPage");
					_typedValuePrintAtBottomFooter.Enabled = true;
					_typedValuePrintAtBottomFooter.ComponentProperty = ComponentProperty.Create(_activeGroup.Footer, "PrintAtBottom");
					_preventOrphanedFooter.Enabled = true;
				}
				else
				{
					_typedValueRepeatGroupFooter.Enabled = false;
					_typedValuePrintAtBottomFooter.Enabled = false;
					_preventOrphanedFooter.Enabled = false;
				}

				_typedValueNewSection.ComponentProperty = ComponentProperty.Create(_activeGroup.Group, "NewSection");
				// Sets the flag boxes last. _activeGroup is set by then, so their handlers write
				// these same values back.
				_keepTogether.Checked = _activeGroup.KeepTogether;
				_preventOrphanedHeader.Checked = _activeGroup.PreventOrphanedHeader;
				_preventOrphanedFooter.Checked = _activeGroup.PreventOrphanedFooter;
			}
			finally
			{
				// Runs even if a binding throws, so later user clicks on the include boxes are not
				// silently ignored.
				_suspendEvents = false;
			}
		}

		/// <summary>
		/// Applies one flag to all eleven controls; UpdateUi then narrows the header and footer
		/// ones.
		/// </summary>
		private void SetEnabledState(bool e)
		{
			_pageBreakEditor.Enabled = e;
			_newPageEditor.Enabled = e;
			_typedValueRepeatGroupHeader.Enabled = e;
			_typedValueRepeatGroupFooter.Enabled = e;
			_typedValuePrintAtBottomFooter.Enabled = e;
			_checkboxIncludeGroupHeader.Enabled = e;
			_checkboxIncludeGroupFooter.Enabled = e;
			_typedValueNewSection.Enabled = e;
			_keepTogether.Enabled = e;
			_preventOrphanedHeader.Enabled = e;
			_preventOrphanedFooter.Enabled = e;
		}

		/// <summary>
		/// Binds every editor to a new wrapper over the banded list component instead of a real
		/// group, and unchecks every box. It runs with _suspendEvents set and _activeGroup null, so
		/// none of the check-box handlers change the report.
		/// </summary>
		private void ClearControls()
		{
			_pageBreakEditor.ComponentProperty = ComponentProperty.Create(new GroupWrapper(BandedListComponent), "PageBreakLocation");
			_newPageEditor.ComponentProperty = ComponentProperty.Create(new GroupWrapper(BandedListComponent), "NewPage");
			_typedValueRepeatGroupHeader.ComponentProperty = ComponentProperty.Create(new HeaderFooterBand(BandType.HeaderBand, BandedListComponent), "RepeatOnNewPage");
			_typedValueRepeatGroupFooter.ComponentProperty = ComponentProperty.Create(new HeaderFooterBand(BandType.FooterBand, BandedListComponent), "RepeatOnNewPage");
			_typedValuePrintAtBottomFooter.ComponentProperty = ComponentProperty.Create(new HeaderFooterBand(BandType.FooterBand, BandedListComponent), "PrintAtBottom");
			_typedValueNewSection.ComponentProperty = ComponentProperty.Create(new GroupWrapper(BandedListComponent), "NewSection");
			_checkboxIncludeGroupHeader.Checked = false;
			_checkboxIncludeGroupFooter.Checked = false;
			_keepTogether.Checked = false;
			_preventOrphanedHeader.Checked = false;
			_preventOrphanedFooter.Checked = false;
		}
	}
}
