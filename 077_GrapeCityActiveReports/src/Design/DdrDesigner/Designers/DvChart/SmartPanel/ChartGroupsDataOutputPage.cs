/*
 * Shows the data output editor for the grouping selected on the owning grouping page and keeps it
 * in step with that selection. It subscribes to the owner's SelectedGroupingChanged during
 * construction, rebinds the editor to the owner's grouping wrapper on each change, and
 * unsubscribes on dispose.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartGroupsDataOutputPage : ChartPageBase
    {
        #region Member

        private ChildPanelHeadingLabel _headingLabel;
        private GroupingDataOutputEditor _dataOutputEditor;
        private GroupingWrapper _groupingWrapper;
        private readonly ChartGroupingPageBase _listOwner;

        #endregion

        #region .ctor

        public ChartGroupsDataOutputPage(DvChartDesigner chartAdorner, ChartGroupingPageBase listOwner)
            : base(chartAdorner, "DataOutput_Panel")
        {
            _listOwner = listOwner;
            InitializeComponent();
        }

        #endregion

        private void InitializeComponent()
        {
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            _dataOutputEditor = new GroupingDataOutputEditor(ServiceProvider, new Grouping());

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _headingLabel.TabIndex = 0;
                _headingLabel.Text = ChartDataSmartPanel.DataOutput;
                Controls.Add(_headingLabel);
                Controls.Add(_dataOutputEditor);
                _listOwner.SelectedGroupingChanged += OnSelectedGroupingChanged;
            }
        }

        #region Event Handle

        private void OnSelectedGroupingChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        #endregion

        #region Method

        /// <summary>
        /// With a selection, the editor is bound to the owner's wrapper and enabled; with none, it
        /// is bound to an empty GroupingWrapper and disabled, so it no longer shows the previous
        /// grouping.
        /// </summary>
        private void UpdateUI()
        {
            var groupingWrpper = _listOwner.GetGroupingWrapper();
            bool isEnable = groupingWrpper != null;
            if (groupingWrpper != null)
            {
                // The last non-null wrapper stays in this field; it is not cleared when the
                // selection goes away.
                _groupingWrapper = groupingWrpper;
                _dataOutputEditor.RebindComponent(_groupingWrapper);
            }
            else
            {
                _dataOutputEditor.RebindComponent(new GroupingWrapper());
            }

            _dataOutputEditor.Enabled = isEnable;
        }

        #endregion Method

        #region Property

        public override Guid UserContext
        {
            get
            {
                // The context depends on which kind of list owns the page: a category grouping
                // list gets the category context, and any other owner gets the series context.
                return _listOwner is ChartCategoryGroupingListPage ?
                    ChartUserContexts.ChartDataCategoryGroupsSPDataOutputContext :
                    ChartUserContexts.ChartDataSeriesGroupsSPDataOutputContext;
            }
        }
        #endregion

        #region override

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaching from the owner's event stops the owner from calling into a disposed
                // page.
                _listOwner.SelectedGroupingChanged -= OnSelectedGroupingChanged;
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
