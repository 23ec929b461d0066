/*
 * Hosts the general editor for the grouping selected in a category or series grouping list. When
 * the list owner raises SelectedGroupingChanged, UpdateUI rebinds the editor with events
 * suspended: to the selected grouping's wrapper, or to an empty wrapper with the editor disabled.
 * A name edit is checked for uniqueness and any error is shown through the owner's message
 * provider. The name is stored on the grouping even when it is not unique. Other edits go through
 * the owner's UpdateGrouping.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal class ChartGroupsGeneralPage : ChartPageBase
	{
		private ChildPanelHeadingLabel _headingLabel;
		private GeneralGroupsEditor _generalGroupsEditor;
		private bool _suspendEvents;
		private string _currentName;
		private GroupingWrapper _groupingWrapper;
		private ChartGroupingPageBase _listOwner;

		public ChartGroupsGeneralPage(ChartDesigner designer, ChartGroupingPageBase listOwner) : base(designer, "General_Panel")
		{
			_listOwner = listOwner;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			_generalGroupsEditor = new GeneralGroupsEditor(ServiceProvider, CommonSmartPanel.Label);
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				_headingLabel.TabIndex = 0;
				_headingLabel.Text = CommonSmartPanel.General;
				_generalGroupsEditor.GroupingNameChanged += OnGroupingNameChanged;
				_generalGroupsEditor.GroupingChanged += OnGroupingChanged;
				Controls.Add(_headingLabel);
				Controls.Add(_generalGroupsEditor);
				_listOwner.SelectedGroupingChanged += OnSelectedGroupingChanged;
			}
		}

		private void OnGroupingNameChanged(object sender, EventArgs e)
		{
			TypedValueEditor editor = (TypedValueEditor)sender;
			string newName = editor.Value.ToString();
			// Ignores events raised while UpdateUI rebinds the editor, and events that repeat the
			// stored name, for example a second event carrying the same text.
			if (_suspendEvents || _currentName == newName)
			{
				return;
			}
			_currentName = newName;
			// A message of kind None with empty text clears any earlier error on this editor. It
			// is replaced by an error only when the owner reports the name as already used.
			UserMessage message = new UserMessage(MessageKind.None, string.Empty, editor);
			if (!_listOwner.IsUniqueName(_currentName))
			{
				message = new UserMessage(MessageKind.Error, CommonSmartPanel.InvalidTableGroupName, editor);
			}
			_listOwner.UserMessageProvider?.SetMessage(message);
			_listOwner.SetGroupingName(_currentName);
		}

		private void OnGroupingChanged(object sender, EventArgs e)
		{
			if (_suspendEvents)
			{
				return;
			}
			if (_groupingWrapper == null)
			{
				return;
			}
			_listOwner.UpdateGrouping((PageReportModel.Grouping)_groupingWrapper);
		}

		private void OnSelectedGroupingChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		private void UpdateUI()
		{
			_suspendEvents = true;
			try
			{
				var validGrouping = _listOwner.HasActiveGrouping();
				if (validGrouping)
				{
					_groupingWrapper = _listOwner.GetGroupingWrapper();
					_generalGroupsEditor.ResetGrouping(_groupingWrapper);
					_currentName = _groupingWrapper.Name;
				}
				else
				{
					_generalGroupsEditor.ResetGrouping(new GroupingWrapper());
					_currentName = string.Empty;
				}
				_generalGroupsEditor.Enabled = validGrouping;
				// Focus moves to the editor only when a grouping is active, and only after the
				// finally block has cleared the suspension flag.
				if (!validGrouping)
				{
					return;
				}
			}
			finally
			{
				_suspendEvents = false;
			}
			_generalGroupsEditor.Focus();
		}

		public override void ValidatePage(CancelEventArgs e)
		{
			_generalGroupsEditor?.ValidateEditor(e, true);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_generalGroupsEditor != null)
				{
					_generalGroupsEditor.Dispose();
					_generalGroupsEditor = null;
				}
			}
			base.Dispose(disposing);
		}

		public override Guid UserContext
		{
			get
			{
				if (_listOwner is ChartCategoryGroupingListPage)
				{
					return SmartPanelContexts.ChartDataCategoryGroupsSPGeneralContext;
				}
				return SmartPanelContexts.ChartDataSeriesGroupsSPGeneralContext;
			}
		}
	}
}
