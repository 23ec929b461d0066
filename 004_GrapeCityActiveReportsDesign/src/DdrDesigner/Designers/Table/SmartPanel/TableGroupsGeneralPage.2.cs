/*
 * Shows the general settings of the table group selected in the owner page and checks that an
 * entered group name is unique. UpdateUI reloads the editor whenever the owner's selection
 * changes. While it reloads, _suspendEvents is set, so the name-change handler does not treat the
 * loaded name as user input. Each accepted name change reports its result through
 * IUserMessageProvider and then asks the owner to refresh the group name.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	internal partial class TableGroupsGeneralPage : TablePageBase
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

		public TableGroupsGeneralPage(TableDesigner table, TableGroupsPageBase owner, bool isDetailGrouping)
			: base(table, "GroupGeneral_Panel", useParentBackgroundColor: false)
		{
			_currentName = string.Empty;
			_owner = owner;
			_userMessageProvider = (ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider);
			InitializeComponent(isDetailGrouping);
		}

		private void InitializeComponent(bool isDetailGrouping)
		{
			_isInitialized = false;
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider)
			{
				Dock = DockStyle.Top,
				TabIndex = 0,
				Text = CommonSmartPanel.General
			};
			_groupsGeneralEditor = (isDetailGrouping ? new GeneralGroupsEditor(ServiceProvider, new GroupingWrapper(Table.Details.Grouping, Table), isDetailGrouping: true) : new GeneralGroupsEditor(ServiceProvider, new GroupingWrapper(Table)));
			_groupsGeneralEditor.Dock = DockStyle.Top;
			_groupsGeneralEditor.GroupingNameChanged += OnGroupinNameChanged;
			_groupsGeneralEditor.GroupingChanged += OnGroupingChanged;
			using (new SuspendLayoutTransaction(this))
			{
				base.Controls.Clear();
				base.Controls.Add(Stack(stackUp: true, _headingLabel, _groupsGeneralEditor));
				base.AutoScroll = true;
				UpdateUI();
			}
			_owner.SelectedTableGroupChanged += OnSelectedTableGroupChanged;
			_isInitialized = true;
		}

		private void OnGroupinNameChanged(object sender, EventArgs e)
		{
			TypedValueEditor typedValueEditor = (TypedValueEditor)sender;
			string text = typedValueEditor.Value.ToString();
			// Returns while UpdateUI is binding or when the text equals the last seen name.
			// Repeated notifications carrying the same name therefore do nothing.
			if (_suspendEvents || !(_currentName != text))
			{
				return;
			}
			_currentName = text;
			// Starts from an empty message so that an earlier error for this editor is cleared
			// once the name becomes unique. A disabled editor is never flagged.
			UserMessage value = new UserMessage(MessageKind.None, string.Empty, typedValueEditor);
			if (typedValueEditor.Enabled && !_owner.IsUniqueName(_currentName))
			{
				value = new UserMessage(MessageKind.Error, string.Format(CommonSmartPanel.InvalidGeneralGroupName, _currentName), typedValueEditor);
			}
			_userMessageProvider.SetMessage(value);
			_owner.UpdateTableGroupName();
		}

		private void OnGroupingChanged(object sender, EventArgs args)
		{
			// Only a TableGroupsListPage owner has tabs whose state is rechecked after a grouping
			// change.
			if (_owner is TableGroupsListPage)
			{
				((TableGroupsListPage)_owner).CheckStateOfTabs();
			}
		}

		private void OnSelectedTableGroupChanged(object sender, EventArgs args)
		{
			UpdateUI();
		}

		private void UpdateUI()
		{
			_activeTableGroup = _owner.SelectedTableGroup;
			_suspendEvents = true;
			try
			{
				// For detail grouping, the editor only receives an initial name built from the
				// table name, such as "Table1_Detail_Group" for a table named Table1. Enabling and
				// rebinding are skipped.
				if (_owner.IsDetailGrouping)
				{
					_groupsGeneralEditor.SetInitialGroupName($"{Table.Name}_Detail_Group");
					return;
				}
				bool flag = _activeTableGroup != null;
				SetEnabledState(flag);
				if (!flag)
				{
					ClearControls();
					return;
				}
				_groupsGeneralEditor.ResetGrouping(_activeTableGroup.Grouping);
				// Recording the loaded name lets the next name-change event compare against it
				// rather than against the previous group's name.
				_currentName = _activeTableGroup.Grouping.Name;
			}
			finally
			{
				_suspendEvents = false;
			}
		}

		private void SetEnabledState(bool value)
		{
			_groupsGeneralEditor.Enabled = value;
		}

		private void ClearControls()
		{
			_groupsGeneralEditor.ResetGrouping(new GroupingWrapper());
		}

		public override void ValidatePage(CancelEventArgs args)
		{
			_groupsGeneralEditor?.ValidateEditor(args, true);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && _groupsGeneralEditor != null)
			{
				_groupsGeneralEditor.Dispose();
				_groupsGeneralEditor = null;
			}
			base.Dispose(disposing);
		}
	}
}
