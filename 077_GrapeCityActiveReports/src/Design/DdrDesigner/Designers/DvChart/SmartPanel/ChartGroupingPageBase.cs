/*
 * Abstract base for chart grouping pages; it tracks the currently selected grouping designer and
 * notifies listeners when that selection changes. Subclasses report a new selection through
 * OnSelectedGroupingChanged and supply the group designer, the name check, and the sorting and
 * filter operations. GetGroupingWrapper and SetGroupingName act on whatever group designer the
 * subclass returns.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal abstract class ChartGroupingPageBase : ChartPageBase
    {
        #region Member

        /// <summary>
        /// Looked up once in the constructor; the as cast leaves it null when the service provider
        /// has no IUserMessageProvider.
        /// </summary>
        private readonly IUserMessageProvider _userMessageProvider;
        private ItemDesignerBase _selectedGroupingDesigner;

        #endregion

        #region Event and Delegate

        public event EventHandler SelectedGroupingChanged;

        #endregion

        #region .ctor

        public ChartGroupingPageBase(DvChartDesigner chartAdorner, string pageContext = "") : base(chartAdorner, pageContext)
        {
            _userMessageProvider = ServiceProvider.GetService(typeof (IUserMessageProvider)) as IUserMessageProvider;
        }

        #endregion

        #region Property

        public IUserMessageProvider UserMessageProvider
        {
            get { return _userMessageProvider; }
        }

        #endregion Property

        #region Method

        /// <summary>
        /// The selection is stored before the event is raised, so handlers that call
        /// GetGroupingWrapper see the new value.
        /// </summary>
        protected void OnSelectedGroupingChanged(ItemDesignerBase selectedParameter)
        {
            _selectedGroupingDesigner = selectedParameter;
            if (SelectedGroupingChanged != null)
            {
                SelectedGroupingChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns null while nothing is selected; otherwise it wraps the component of the
        /// subclass's group designer together with this chart.
        /// </summary>
        public GroupingWrapper GetGroupingWrapper()
        {
            return SelectedGrouping != null ? 
                new GroupingWrapper(this.GetGroupDesigner().Component, this.Chart) : 
                null;
        }

        /// <summary>
        /// No selection check is made here, so this relies on GetGroupDesigner returning a
        /// designer.
        /// </summary>
        public void SetGroupingName(string text)
        {
            this.GetGroupDesigner().Name = text;
        }

        public ItemDesignerBase SelectedGrouping
        {
            get { return _selectedGroupingDesigner; }
        }

        public abstract bool IsUniqueName(string newName);
        public abstract void SetSorting(SortByCollection sorting);
        protected abstract GroupDesigner GetGroupDesigner();
        public abstract SortByCollection GetSortByCollection();
        public abstract void SetFilters(IList<Filter> filters);

        #endregion
    }
}
