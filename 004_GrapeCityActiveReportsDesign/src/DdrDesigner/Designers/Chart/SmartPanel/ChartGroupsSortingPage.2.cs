/*
 * Shows the sorting of the grouping selected in the owning grouping list page. Each sorting editor
 * is built around a SortingPropertyProvider that gets the owner's SynchronizeSorting method, Chart
 * as owner and a sort collection. On the owner's SelectedGroupingChanged, UpdateUi builds a new
 * editor around the owner's SortByCollection when a grouping is active. Otherwise it builds one
 * around an empty collection and disables it. In both cases the new editor replaces the page's
 * controls. Nothing is rebound: the editor object is replaced on every selection change.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal partial class ChartGroupsSortingPage : ChartPageBase
    {
        public ChartGroupsSortingPage(ChartDesigner designer, ChartGroupingPageBase owner)
            : base(designer, "Sorting_Panel")
        {
            _listOwner = owner;
            InitializeComponent();
        }

        #region [Initialization]

        /// <summary>
        /// Starts with an empty collection because no grouping has been selected yet.
        /// </summary>
        private void InitializeComponent()
        {
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            _sortingEditor = new ChartSortingEditor(ServiceProvider, new SortingPropertyProvider(_listOwner.SynchronizeSorting)
            {
#pragma warning disable CS0618 // Type or member is obsolete
                Owner = Chart,
#pragma warning restore CS0618 // Type or member is obsolete
                Sorting = new SortByCollection()
#pragma warning restore CS0618 // Type or member is obsolete
            });
            using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                // _headingLabel
                _headingLabel.Dock = System.Windows.Forms.DockStyle.Top;
                _headingLabel.TabIndex = 0;
                _headingLabel.Text = Resources.CommonSmartPanel.Sorting;
                Controls.Add(_sortingEditor);
                Controls.Add(_headingLabel);
                _listOwner.SelectedGroupingChanged += OnSelectedGroupingChanged;
            }
        }

        #endregion [/Initialization]

#region [Event Handling]

        private void OnSelectedGroupingChanged(object? sender, EventArgs e)
        {
            UpdateUi();
        }

#endregion [/Event Handling]

#region [UI]

        private void UpdateUi()
        {
            var groupingActive = _listOwner.HasActiveGrouping();
            if (groupingActive)
            {
                // Kept in _sorting and passed as the provider's Sorting for the active grouping.
                _sorting = _listOwner.GetSortByCollection();
                _sortingEditor = new ChartSortingEditor(ServiceProvider, new SortingPropertyProvider(_listOwner.SynchronizeSorting)
                {
#pragma warning disable CS0618 // Type or member is obsolete
                    Owner = Chart,
#pragma warning restore CS0618 // Type or member is obsolete
                    Sorting = _sorting
#pragma warning disable CS0618 // Type or member is obsolete
                });
            }
            else
            {
                // With no active grouping, the editor gets an empty collection and is disabled
                // below.
                _sortingEditor = new ChartSortingEditor(ServiceProvider, new SortingPropertyProvider(_listOwner.SynchronizeSorting)
                {
#pragma warning disable CS0618 // Type or member is obsolete
                    Owner = Chart,
#pragma warning restore CS0618 // Type or member is obsolete
                    Sorting = new SortByCollection()
                });
#pragma warning restore CS0618 // Type or member is obsolete
            }
            _sortingEditor.Enabled = groupingActive;
            // Clearing removes the previous editor and the label. Re-adding them in the same order
            // as InitializeComponent keeps the Top-docked label in the same place relative to the
            // editor.
            Controls.Clear();
            Controls.Add(_sortingEditor);
            Controls.Add(_headingLabel);
        }

#endregion [/UI]

        public override Guid UserContext
        {
            get
            {
                // The owner's type picks the category-groups or series-groups sorting context.
                return _listOwner is ChartCategoryGroupingListPage
                    ? Design.Win.Internal.SmartPanelContexts.ChartDataCategoryGroupsSPSortingContext
                    : Design.Win.Internal.SmartPanelContexts.ChartDataSeriesGroupsSPSortingContext;
            }
        }
    }
}
