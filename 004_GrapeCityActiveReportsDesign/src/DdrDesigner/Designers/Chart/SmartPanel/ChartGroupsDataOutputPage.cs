/*
 * Shows the data output editor for the category or series grouping selected in the owner list page
 * and writes the editor's edits back through that owner. The owner's selection event runs
 * UpdateUI, which fetches the grouping wrapper, rebinds the editor and enables it only for an
 * active grouping. Editor edits go to the owner's UpdateGrouping with the cached wrapper.
 */
using System;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	/// <summary>
	/// A panel for configuring setting in chart data category groups only or chart series groups only smart panel.
	/// DataOutput smart panel page.
	/// </summary>
	internal class ChartGroupsDataOutputPage : ChartPageBase
	{
		private ChildPanelHeadingLabel _headingLabel;
		private GroupingDataOutputEditor _dataOutputEditor;
		private GroupingWrapper _groupingWrapper;
		/// <summary>
		/// True only while UpdateUI runs, so GroupingChanged events raised by rebinding are not
		/// sent back to the owner.
		/// </summary>
		private bool _suspendEvents;
		private readonly ChartGroupingPageBase _listOwner; // category or series 

		/// <summary>
		/// Initializes a new instance of the page.
		/// </summary>
		public ChartGroupsDataOutputPage(ChartDesigner chartDesigner, ChartGroupingPageBase listOwner)
			: base(chartDesigner, "DataOutput_Panel")
		{
			_listOwner = listOwner;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			_dataOutputEditor = new GroupingDataOutputEditor(ServiceProvider, new Grouping());

			using (new Controls.SuspendLayoutTransaction(this))
			{
				Controls.Clear();

				// headingLabel
				_headingLabel.TabIndex = 0;
				_headingLabel.Text = Resources.SmartPanels.ChartData.DataOutput;

				// dataOutputEditor
				_dataOutputEditor.GroupingChanged += OnGroupingChanged;

				// panel
				Controls.Add(_headingLabel);
				Controls.Add(_dataOutputEditor);
				_listOwner.SelectedGroupingChanged += OnSelectedGroupingChanged;
			}
		}

		private void OnGroupingChanged(object sender, EventArgs e)
		{
			if (_suspendEvents)
			{
				return;
			}

			// Null until an active grouping has been selected once, so there is no wrapper to hand
			// to the owner.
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
					_dataOutputEditor.RebindComponent(_groupingWrapper);
				}
				else
				{
					_dataOutputEditor.RebindComponent(new GroupingWrapper());
				}
				_dataOutputEditor.Enabled = hasActiveGrouping;
			}
			finally
			{
				_suspendEvents = false;
			}
		}

		/// <inheritdoc />
		public override Guid UserContext => _listOwner is ChartCategoryGroupingListPage
			? Win.Internal.SmartPanelContexts.ChartDataCategoryGroupsSPDataOutputContext
			: Win.Internal.SmartPanelContexts.ChartDataSeriesGroupsSPDataOutputContext;
	}
}
