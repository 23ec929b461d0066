/*
 * Base class for the chart smart-panel grouping pages. It works on category grouping or series
 * grouping depending on whether the running instance is a ChartCategoryGroupingListPage or a
 * ChartSeriesGroupingListPage. The two Get...ListControl methods cast this page to the matching
 * subtype and return null otherwise, and the Selected... properties and most operations go through
 * them. Label and sorting changes are written through the grouping's ShadowProperties descriptors
 * rather than assigned directly. Becoming active raises SelectedGroupingChanged so that listeners
 * can reload the current grouping.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UndoEngine;
using GrapeCity.ActiveReports.Design.DdrDesigner.Utilities;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal class ChartGroupingPageBase : ChartPageBase
    {
        private Services.UI.DesignerActionUI.Controls.IUserMessageProvider _userMessageProvider;

        public ChartGroupingPageBase(ChartDesigner chartDesigner, string panel = "")
          : base(chartDesigner, panel)
        {
            // The "as" cast yields null when the service is not registered, so UserMessageProvider
            // can be null.
            _userMessageProvider = ServiceProvider.GetService(typeof(Services.UI.DesignerActionUI.Controls.IUserMessageProvider)) as Services.UI.DesignerActionUI.Controls.IUserMessageProvider;
        }

        public IServiceProvider ServiceProvider => base.ServiceProvider;

        public Services.UI.DesignerActionUI.Controls.IUserMessageProvider UserMessageProvider => _userMessageProvider;

        public event EventHandler SelectedGroupingChanged;

        public System.ComponentModel.Container GetComponentsToDispose()
        {
            return ComponentsToDispose;
        }

        /// <summary>
        /// Delegates to the list page of the active kind; on a page of neither subtype, the series
        /// branch is taken and its list control is null.
        /// </summary>
        public bool IsUniqueName(string name)
        {
            return IsCategoryGrouping
              ? GetCategoryGroupingListControl().CheckForUniqueGroupingName(name)
              : GetSeriesGroupingListControl().CheckForUniqueGroupingName(name);
        }

        /// <summary>
        /// The null checks make each refresh apply only to the subtype this page actually is; on
        /// any other page this does nothing.
        /// </summary>
        public void UpdateGroupingName()
        {
            if (GetCategoryGroupingListControl() != null)
                GetCategoryGroupingListControl().RefreshGroupingName();
            if (GetSeriesGroupingListControl() == null)
                return;
            GetSeriesGroupingListControl().RefreshGroupingName();
        }

        protected virtual void OnSelectedGroupingChanged()
        {
            if (SelectedGroupingChanged == null)
                return;
            SelectedGroupingChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns early when no grouping is selected; otherwise it sets the Label shadow property
        /// of the active kind, so the label is written through the descriptor rather than directly.
        /// </summary>
        public void UpdateGrouping(Grouping grouping)
        {
            if (SelectedCategoryGrouping == null && SelectedSeriesGrouping == null)
                return;
            if (IsCategoryGrouping)
                SelectedCategoryGrouping.DynamicCategories.ShadowProperties["Label"].SetValue(SelectedCategoryGrouping.DynamicCategories, GetGroupingLabel(grouping));
            else
                SelectedSeriesGrouping.DynamicSeries.ShadowProperties["Label"].SetValue(SelectedSeriesGrouping.DynamicSeries, GetGroupingLabel(grouping));
        }

        /// <summary>
        /// Falls back to the first group expression when the label is empty. Example: if Label is
        /// empty and GroupExpressions holds one expression, that expression becomes the label; with
        /// no expressions, the empty label is returned unchanged.
        /// </summary>
        private Enterprise.Data.Expressions.ExpressionInfo GetGroupingLabel(Grouping grouping)
        {
            if (ReportHelper.IsEmptyExpression(grouping.Label) && grouping.GroupExpressions.Count > 0)
                return grouping.GroupExpressions[0];
            return grouping.Label;
        }

        /// <summary>
        /// Wraps the collection in a SortByPropertyValue named "Sorting", bound to the owning
        /// dynamic categories or series, and assigns it through the shadow descriptor. A grouping
        /// of the active kind must already be selected.
        /// </summary>
        public void SynchronizeSorting(SortByCollection sorting)
        {
            if (IsCategoryGrouping)
            {
                PropertyDescriptor shadowProperty = SelectedCategoryGrouping.DynamicCategories.ShadowProperties["Sorting"];
                SortByPropertyValue sortByValue = new SortByPropertyValue(sorting, "Sorting", SelectedCategoryGrouping.DynamicCategories);
                shadowProperty.SetValue(SelectedCategoryGrouping.DynamicCategories, sortByValue);
            }
            else
            {
                PropertyDescriptor shadowProperty = SelectedSeriesGrouping.DynamicSeries.ShadowProperties["Sorting"];
                SortByPropertyValue sortByValue = new SortByPropertyValue(sorting, "Sorting", SelectedSeriesGrouping.DynamicSeries);
                shadowProperty.SetValue(SelectedSeriesGrouping.DynamicSeries, sortByValue);
            }
        }

        /// <summary>
        /// GetGroupingWrapper, GetSortByCollection and SetGroupingName dereference the selected
        /// grouping, so this is the check callers can make first.
        /// </summary>
        public bool HasActiveGrouping()
        {
            return IsCategoryGrouping ? SelectedCategoryGrouping != null : SelectedSeriesGrouping != null;
        }

        public GroupingWrapper GetGroupingWrapper()
        {
            return IsCategoryGrouping
              ? new GroupingWrapper(SelectedCategoryGrouping.DynamicCategories.Grouping, this.Chart)
              : new GroupingWrapper(SelectedSeriesGrouping.DynamicSeries.Grouping, this.Chart);
        }

        public SortByCollection GetSortByCollection()
        {
            return IsCategoryGrouping
              ? (SortByCollection)SelectedCategoryGrouping.DynamicCategories.Sorting
              : (SortByCollection)SelectedSeriesGrouping.DynamicSeries.Sorting;
        }

        /// <summary>
        /// Only the series branch calls SetInitialValues after the rename; the category branch just
        /// assigns the name.
        /// </summary>
        public void SetGroupingName(string name)
        {
            if (IsCategoryGrouping)
            {
                SelectedCategoryGrouping.Name = name;
            }
            else
            {
                SelectedSeriesGrouping.Name = name;
                GetSeriesGroupingListControl().SetInitialValues();
            }
        }

        /// <summary>
        /// The kind is decided by the runtime type alone, so it never changes for a given instance.
        /// </summary>
        public bool IsCategoryGrouping => this is ChartCategoryGroupingListPage;

        public DesignCategoryGrouping SelectedCategoryGrouping
        {
            get
            {
                return GetCategoryGroupingListControl() != null ? GetCategoryGroupingListControl().CategoryGrouping : (DesignCategoryGrouping)null;
            }
        }

        public DesignSeriesGrouping SelectedSeriesGrouping
        {
            get
            {
                return GetSeriesGroupingListControl() != null ? GetSeriesGroupingListControl().SeriesGrouping : (DesignSeriesGrouping)null;
            }
        }

        /// <summary>
        /// The event is raised only when the page becomes active, not when it is deactivated.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (!this.IsActive)
                return;
            OnSelectedGroupingChanged();
        }

        /// <summary>
        /// Returns this page cast to the category subtype, or null on any other page;
        /// GetSeriesGroupingListControl follows the same pattern for series.
        /// </summary>
        public ChartCategoryGroupingListPage GetCategoryGroupingListControl()
        {
            ChartCategoryGroupingListPage controlListControl = (ChartCategoryGroupingListPage)null;
            if (this is ChartCategoryGroupingListPage)
                controlListControl = (ChartCategoryGroupingListPage)this;
            return controlListControl;
        }

        public ChartSeriesGroupingListPage GetSeriesGroupingListControl()
        {
            ChartSeriesGroupingListPage controlListControl = (ChartSeriesGroupingListPage)null;
            if (this is ChartSeriesGroupingListPage)
                controlListControl = (ChartSeriesGroupingListPage)this;
            return controlListControl;
        }
    }
}
