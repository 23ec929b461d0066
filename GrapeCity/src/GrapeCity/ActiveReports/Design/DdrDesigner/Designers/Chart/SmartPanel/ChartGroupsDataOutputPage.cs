/*
 * Shows a data-output editor for the grouping currently selected in a category or series grouping
 * list, and writes edits back through that list. The page subscribes to the list owner's
 * SelectedGroupingChanged event. Each time it fires, the editor is rebound to a fresh wrapper of
 * the selected grouping, or to an empty wrapper shown disabled when nothing is selected. Editor
 * changes go through the owner's UpdateGrouping, which sets the Label of the selected dynamic
 * categories or series. That Label is the grouping's label, or its first group expression when the
 * label is empty.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal class ChartGroupsDataOutputPage : ChartPageBase
	{
		private ChildPanelHeadingLabel _headingLabel;

		private GroupingDataOutputEditor _dataOutputEditor;
		private GroupingWrapper _groupingWrapper;
		private readonly ChartGroupingPageBase _listOwner;
		/// <summary>
		/// Set while UpdateUI rebinds the editor, so that change events raised by the rebind itself
		/// are not written back to the grouping as user edits.
		/// </summary>
		private bool _suspendEvents;

		public ChartGroupsDataOutputPage(ChartDesigner designer, ChartGroupingPageBase listOwner) : base(designer, "DataOutput_Panel")
		{
			_listOwner = listOwner;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			_dataOutputEditor = new GroupingDataOutputEditor(ServiceProvider, new Grouping());

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				_headingLabel.TabIndex = 0;
				_headingLabel.Text = ChartDataSmartPanel.DataOutput;
				_dataOutputEditor.GroupingChanged += OnGroupingChanged;
				Controls.Add(_headingLabel);
				Controls.Add(_dataOutputEditor);
				_listOwner.SelectedGroupingChanged += OnSelectedGroupingChanged;
			}
		}

		#region Private Methods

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
			_listOwner.UpdateGrouping((Grouping)_groupingWrapper);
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
				var isValidGrouping = _listOwner.HasActiveGrouping();
				if (isValidGrouping)
				{
					_groupingWrapper = _listOwner.GetGroupingWrapper();
					_dataOutputEditor.RebindComponent(_groupingWrapper);
				}
				else
				{
					_dataOutputEditor.RebindComponent(new GroupingWrapper());
				}
				_dataOutputEditor.Enabled = isValidGrouping;
			}
			finally
			{
				_suspendEvents = false;
			}
		}
		#endregion

		public override Guid UserContext
		{
			get
			{
				if (_listOwner is ChartCategoryGroupingListPage)
				{
					return SmartPanelContexts.ChartDataCategoryGroupsSPDataOutputContext;
				}
				return SmartPanelContexts.ChartDataSeriesGroupsSPDataOutputContext;
			}
		}
	}
}
