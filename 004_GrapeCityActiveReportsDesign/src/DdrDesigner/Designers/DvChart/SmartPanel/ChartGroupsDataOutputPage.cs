/*
 * Shows a Data Output editor for the grouping selected in an owning grouping list page and follows
 * that selection. The page subscribes to the owner's SelectedGroupingChanged while building its
 * controls and unsubscribes on dispose. Each change runs UpdateUI, which rebinds the editor to a
 * wrapper of the selection. When nothing is selected, it binds an empty wrapper and disables the
 * editor. The help context depends on whether the owner is the category grouping list or the
 * series grouping list.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    /// <summary>
    /// Displays chart categories groups properties
    /// </summary>
    internal class ChartGroupsDataOutputPage : ChartPageBase
    {
        ChartGroupingPageBase _listOwner;
        ChildPanelHeadingLabel _headingLabel;
        GroupingDataOutputEditor _dataOutputEditor;
        GroupingWrapper _groupingWrapper;
        public ChartGroupsDataOutputPage(DvChartDesigner designer, ChartGroupingPageBase owningList)
            : base(designer, "DataOutput_Panel")
        {
            _listOwner = owningList;
            InitializeComponent();
        }
        #region methods
        #region initialization
        /// <summary>
        /// The editor starts bound to a fresh, unattached Grouping until the first selection change
        /// arrives.
        /// </summary>
        void InitializeComponent()
        {
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            _dataOutputEditor = new GroupingDataOutputEditor(ServiceProvider, new Grouping());
            using (new Controls.SuspendLayoutTransaction(this))
            {
                Controls.Clear();

                _headingLabel.TabIndex = 0;
                _headingLabel.Text = ChartDataSmartPanel.DataOutput;

                Controls.Add(_headingLabel);
                Controls.Add(_dataOutputEditor);

                //subscribe to events from list owner
                _listOwner.SelectedGroupingChanged += OnSelectedGroupingChanged;
            }
        }
        #endregion
        #region displaying selected groups properties
        void OnSelectedGroupingChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }
        /// <summary>
        /// Called when a user selects a new group on the list of chart groups
        /// </summary>
        void UpdateUI()
        {
            GroupingWrapper groupingWrapper = _listOwner.GetGroupingWrapper();
            bool isListNotEmpty = groupingWrapper != null;
            if (groupingWrapper != null)
            {
                // Only a non-null wrapper is stored, so the field still holds the last selection
                // after the list becomes empty.
                _groupingWrapper = groupingWrapper;
                _dataOutputEditor.RebindComponent(_groupingWrapper);
            }
            else
            {
                _dataOutputEditor.RebindComponent(new GroupingWrapper());
            }

            _dataOutputEditor.Enabled = isListNotEmpty;
        }
        #endregion
        public override Guid UserContext 
        {
            get
            {
                // Any owner other than the category list gets the series groups context.
                if (_listOwner is ChartCategoryGroupingListPage)
                    return Win.Internal.SmartPanelContexts.ChartDataCategoryGroupsSPDataOutputContext;
                
                return Win.Internal.SmartPanelContexts.ChartDataSeriesGroupsSPDataOutputContext;
            }  
        }
        #endregion

        #region disposing
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaching stops the owner from calling UpdateUI on this disposed page and from
                // keeping a reference to it.
                _listOwner.SelectedGroupingChanged -= OnSelectedGroupingChanged;
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
