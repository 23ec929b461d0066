/*
 * Edits the general settings, including the name, of the grouping selected in the owner list page.
 * Selection changes run UpdateUI, which rebinds the editor to the grouping's wrapper and records
 * its name. UpdateUI enables the editor only for an active grouping and then focuses it. Name
 * edits are checked for uniqueness through the owner, reported on its message provider and passed
 * on by SetGroupingName. Other edits go to UpdateGrouping, and both handlers do nothing while
 * UpdateUI rebinds.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Localization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	/// <summary>
	/// A panel for configuring setting in chart data category groups only or chart series groups only smart panel.
	/// General smart panel page.
	/// </summary>
	internal class ChartGroupsGeneralPage : ChartPageBase
	{
		private ChildPanelHeadingLabel _headingLabel;
		private GeneralGroupsEditor _generalGroupsEditor;
		private bool _suspendEvents;
		/// <summary>
		/// Holds the last name seen. An event that carries the same name is ignored, so the message
		/// and the name are set once per distinct value.
		/// </summary>
		private string _currentName;
		private GroupingWrapper _groupingWrapper;
		private readonly ChartGroupingPageBase _listOwner; // category or series 

		/// <summary>
		/// Initializes a new instance of the page.
		/// </summary>
		public ChartGroupsGeneralPage(ChartDesigner chartDesigner, ChartGroupingPageBase listOwner)
			: base(chartDesigner, "General_Panel")
		{
			_listOwner = listOwner;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			_generalGroupsEditor = new GeneralGroupsEditor(ServiceProvider, new GroupingWrapper(Chart));

			using (new Controls.SuspendLayoutTransaction(this))
			{
				Controls.Clear();

				// headingLabel
				_headingLabel.TabIndex = 0;
				_headingLabel.Text = Resources.SmartPanels.Common.General;

				// generalGroupsEditor
				_generalGroupsEditor.GroupingNameChanged += OnGroupingNameChanged;
				_generalGroupsEditor.GroupingChanged += OnGroupingChanged;

				// panel
				Controls.Add(_headingLabel);
				Controls.Add(_generalGroupsEditor);
				_listOwner.SelectedGroupingChanged += OnSelectedGroupingChanged;
			}
		}

		private void OnGroupingNameChanged(object sender, EventArgs e)
		{
			var editor = (TypedValueEditor)sender;
			var name = editor.Value.ToString();
			if (_suspendEvents || _currentName == name)
			{
				return;
			}

			_currentName = name;

			// A message of kind None is set when the name is unique, which replaces an earlier
			// duplicate-name error for this editor. The name is passed to the owner whether or not
			// it is unique.
			var defMessage = new UserMessage(MessageKind.None, string.Empty, editor);
			if (!_listOwner.IsUniqueName(_currentName))
			{
				defMessage = new UserMessage(MessageKind.Error, string.Format(Resources.SmartPanels.Common.InvalidGeneralGroupName, _currentName), editor);
			}
			_listOwner.UserMessageProvider.SetMessage(defMessage);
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

			_listOwner.UpdateGrouping(_groupingWrapper);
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
				var hasActiveGrouping = _listOwner.HasActiveGrouping();
				if (hasActiveGrouping)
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
				_generalGroupsEditor.Enabled = hasActiveGrouping;
				// Returning inside try still runs the finally that clears the flag. It skips
				// Focus, so the disabled editor is not focused.
				if (!hasActiveGrouping)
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

		/// <inheritdoc />
		public override void ValidatePage(CancelEventArgs e)
		{
			// The null check covers calls after Dispose, which clears the field.
			_generalGroupsEditor?.ValidateEditor(e, true);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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

		/// <inheritdoc />
		public override Guid UserContext => _listOwner is ChartCategoryGroupingListPage
			? Win.Internal.SmartPanelContexts.ChartDataCategoryGroupsSPGeneralContext
			: Win.Internal.SmartPanelContexts.ChartDataSeriesGroupsSPGeneralContext;
	}
}
