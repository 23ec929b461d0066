/*
 * Hosts the category groupings of the currently selected plot and sends the base grouping page's
 * sorting, filter and group requests to whichever grouping is selected. On each selection change
 * the collection editor calls SetSelectedGrouping, which passes the item to the base class.
 * Validation and the user context are forwarded to that editor.
 */
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartCategoryGroupingListPage : ChartGroupingPageBase
    {
        private ChartCategoryGroupingsCollectionEditor _editor;

        public ChartCategoryGroupingListPage(DvChartDesigner chartDesigner)
            : base(chartDesigner, "CategoryGroups_Panel")
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is read through SelectedPlot on every access, so it follows whichever plot is
        /// selected at the time of the call.
        /// </summary>
        public CategoryGroupingDesignersCollection CategoryGroupings => ChartDesigner.SelectedPlot.CategoryGroupings;

        private void InitializeComponent()
        {
            _editor = new ChartCategoryGroupingsCollectionEditor(ServiceProvider, CategoryGroupings, this, ChartDesigner)
            {
                Dock = DockStyle.Fill,
            };

            _editor.Initialize();

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(_editor);
            }
        }

        protected override void Dispose(bool disposing)
        {
            _editor?.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// A name counts as unique when at most one grouping has it, so the grouping being edited
        /// can keep its own name. For example, with names A, B, A and the name A, the count reaches
        /// 2 at the third item and false is returned early.
        /// </summary>
        public override bool IsUniqueName(string name)
        {
            var nameCount = 0;
            foreach (CategoryGroupingDesigner grouping in CategoryGroupings)
            {
                if (grouping.Grouping.Name == name)
                {
                    nameCount++;
                }

                if (nameCount > 1)
                {
                    return false;
                }
            }
            return true;
        }

        public override void ValidatePage(CancelEventArgs e)
        {
            _editor.Validate(e);
        }

        /// <summary>
        /// These casts need SelectedGrouping to be a CategoryGroupingDesigner, and the incoming
        /// list is wrapped in a new SortingCollection.
        /// </summary>
        public override void SetSorting(SortByCollection sorting)
        {
            ((CategoryGroupingDesigner)SelectedGrouping).Sorting = new SortingCollection(sorting);
        }

        protected override GroupDesigner GetGroupDesigner()
        {
            return ((CategoryGroupingDesigner)SelectedGrouping).Grouping;
        }

        public override void SetFilters(IList<Filter> filters)
        {
            ((CategoryGroupingDesigner)SelectedGrouping).Grouping.Filters = new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.FilterCollection(filters);
        }

        public override SortByCollection GetSortByCollection()
        {
            return ((CategoryGroupingDesigner)SelectedGrouping).Component.Sorting;
        }

        public void SetSelectedGrouping(CategoryGroupingDesigner selectedItem)
        {
            OnSelectedGroupingChanged(selectedItem);
        }

        public override Guid UserContext => _editor.UserContext;
    }
}
