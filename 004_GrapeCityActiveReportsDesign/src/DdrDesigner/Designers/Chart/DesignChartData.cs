/*
 * Keeps a designer-side list of chart series wrappers that mirrors the chart's ChartData
 * collection and exposes it as an IBindingList for data-bound editors. The constructor wraps each
 * existing series through the designer host. Changes made through List reach the real ChartData
 * via the CommitInsert, CommitRemove, CommitSet and CommitAll overrides, each of which first
 * announces the change to the component change service. AddNewChartSeries, RemoveAt and Move also
 * keep the static series of a series grouping aligned with the series by index, and create that
 * grouping when none has static members. Each binding list notification that is not suppressed
 * marks HasPendingChanges.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Win.PropertyGridControls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
    internal sealed partial class DesignChartData : DesignCollection2, IBindingList
    {
        /// <summary>
        /// Wraps the existing series in order, so a wrapper's index here matches its series' index
        /// in ChartData. Adding through InnerList rather than List skips the insert hooks, so
        /// loading raises no ListChanged event and commits nothing back.
        /// </summary>
        public DesignChartData(ChartDesigner designer)
            : base(designer.ReportItem, "ChartData", designer.ReportItem)
        {
            this.designer = designer;

            foreach (var chartSeries in designer.ReportItem.ChartData)
            {
                InnerList.Add(CreateDesignWrapper(chartSeries));
            }

            properties = PropertyItemProvider.Create(designer.ReportItem);

            if (designer.ReportItem.Site != null)
            {
                // Without a Site the service stays null; RaiseOnComponentChanging then catches the
                // resulting exception and returns false, so commits are skipped.
                componentChangeService = designer.ReportItem.Site.GetService(typeof (IComponentChangeService)) as IComponentChangeService;
            }
        }

        public int Add(ChartSeries value)
        {
            return Add(CreateDesignWrapper(value));
        }

        /// <summary>
        /// List.Add runs the collection's insert hooks, which commit the wrapper to ChartData and
        /// raise ItemAdded through OnInsertComplete.
        /// </summary>
        public int Add(DesignChartSeries value)
        {
            return List.Add(value);
        }

        public void Insert(int index, ChartSeries value)
        {
            Insert(index, CreateDesignWrapper(value));
        }

        public void Insert(int index, DesignChartSeries value)
        {
            List.Insert(index, value);
        }

        /// <summary>
        /// Removes through InnerList, so the per-item remove hooks do not run and exactly one
        /// ItemDeleted is raised below. With removeStaticMember set, the static member at the same
        /// index is dropped only if it exists. For example, removing series 2 when the grouping
        /// holds two static members removes none.
        /// </summary>
        public void RemoveAt(int index, bool removeStaticMember)
        {
            BeginUpdate();
            try
            {
                InnerList.RemoveAt(index);
                if (removeStaticMember)
                {
                    // May create and append a new empty grouping; its StaticSeries count is then
                    // 0, so nothing is removed from it.
                    DesignSeriesGrouping seriesGrouping = GetSeriesGroupingWithStaticMembers();
                    seriesGrouping.StaticSeries.BeginUpdate();
                    try
                    {
                        if (index < seriesGrouping.StaticSeries.Count)
                        {
                            seriesGrouping.StaticSeries.RemoveAt(index);
                        }
                    }
                    finally
                    {
                        seriesGrouping.StaticSeries.EndUpdate();
                    }
                }
                OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
            }
            finally
            {
                EndUpdate();
            }
        }

        public DesignChartSeries this[int index] { get { return List[index] as DesignChartSeries; } }
        public int IndexOf(DesignChartSeries value)
        {
            return List.IndexOf(value);
        }

        /// <summary>
        /// Appends a new series wrapper through InnerList, then pads the static series until there
        /// is one member per index up to the new one. Example: a new series at index 3 with one
        /// static member runs the loop three times, growing the count from 1 to 4. Returns the new
        /// index.
        /// </summary>
        public int AddNewChartSeries()
        {
            var newSeries = CreateDesignWrapper(CreateRealChartSeries());
            var index = -1;
            BeginUpdate();
            try
            {
                index = InnerList.Add(newSeries);
                DesignSeriesGrouping seriesGrouping = GetSeriesGroupingWithStaticMembers();
                seriesGrouping.StaticSeries.BeginUpdate();
                try
                {
                    while (index >= seriesGrouping.StaticSeries.Count)
                    {
                        var staticMember = new StaticMember();
                        // Each label is picked against the members already added, so the padded
                        // members get distinct labels.
                        staticMember.Label = GetLabelForNewStaticSeries(seriesGrouping.StaticSeries);
                        seriesGrouping.StaticSeries.Add(staticMember);
                    }
                }
                finally
                {
                    seriesGrouping.StaticSeries.EndUpdate();
                }
                OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
            }
            finally
            {
                EndUpdate();
            }
            return index;
        }

        /// <summary>
        /// Returns without change when both indexes are equal or the item is null. Example: with
        /// Count 4, Move(1, 4) moves the item at 1 to index 3.
        /// </summary>
        public void Move(int currentIndex, int newIndex)
        {
            if (currentIndex == newIndex)
            {
                return;
            }
            if (currentIndex < 0 || currentIndex >= Count)
            {
                throw new ArgumentOutOfRangeException("currentIndex");
            }
            // newIndex may equal Count to mean the end; it then becomes the last index, because the
            // item is removed before it is inserted again.
            if (newIndex < 0 || newIndex > Count)
            {
                throw new ArgumentOutOfRangeException("newIndex");
            }
            if (newIndex == Count)
            {
                newIndex = Count - 1;
            }
            var item = InnerList[currentIndex];
            if (item == null)
            {
                return;
            }

            BeginUpdate();
            // The counter silences the ItemDeleted and ItemAdded events that the remove and insert
            // hooks would raise. Two ItemChanged events for both positions are sent after it is
            // released instead.
            supressBindingListNotifications++;
            try
            {
                List.RemoveAt(currentIndex);
                List.Insert(newIndex, item);
                // The matching static member moves with the same indexes, but only when
                // currentIndex is within the static series.
                MoveSeriesGroupingStaticMember(currentIndex, newIndex);
            }
            finally
            {
                supressBindingListNotifications--;
                EndUpdate();
            }

            OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, currentIndex));
            OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, newIndex));
        }

        /// <summary>
        /// Any exception from OnComponentChanging is swallowed and turned into false, so the
        /// calling commit leaves ChartData untouched.
        /// </summary>
        private bool RaiseOnComponentChanging()
        {
            try
            {
                componentChangeService.OnComponentChanging(designer.ReportItem, PropertyDescriptor);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rebuilds ChartData from scratch in this list's order. The wrapper objects themselves are
        /// stored in ChartData, which is why AssertInSync can check WrappedInstance on its items.
        /// </summary>
        protected override void CommitAll()
        {
            if (!RaiseOnComponentChanging())
            {
                return;
            }
            designer.ReportItem.ChartData.Clear();
            foreach (DesignChartSeries series in this)
            {
                designer.ReportItem.ChartData.Add(series);
            }
            AssertInSync();
        }

        protected override void CommitInsert(int index)
        {
            if (!RaiseOnComponentChanging())
            {
                return;
            }

            // A wrapper with no wrapped series is rejected before it can enter ChartData.
            if (this[index].WrappedInstance == null)
            {
                throw new InvalidOperationException(
                    "ChartSeries has not been initialized properly. Try creating ChartSeries via TaskPane");
            }

            designer.ReportItem.ChartData.Insert(index, this[index]);
            AssertInSync();
        }

        protected override void CommitRemove(object value)
        {
            if (!RaiseOnComponentChanging())
            {
                return;
            }
            // A value that is not a DesignChartSeries is passed on as null.
            designer.ReportItem.ChartData.Remove(value as DesignChartSeries);
            AssertInSync();
        }

        protected override void CommitSet(int index)
        {
            if (!RaiseOnComponentChanging())
            {
                return;
            }

            // An index past the end of ChartData is ignored rather than appended.
            if (designer.ReportItem.ChartData.Count <= index)
            {
                return;
            }

            designer.ReportItem.ChartData[index] = this[index];
            AssertInSync();
        }

        private void AssertInSync()
        {
            // Debug.Assert runs only in debug builds; release builds do not check.
            System.Diagnostics.Debug.Assert(!designer.ReportItem.ChartData.Any(series => series.WrappedInstance == null),
                "Not all series and designer series are in sync");
        }

        /// <summary>
        /// Reports the change with null old and new values, so listeners learn only that ChartData
        /// changed.
        /// </summary>
        protected override void UpdateProperty()
        {
            componentChangeService.OnComponentChanged(designer.ReportItem, PropertyDescriptor, null, null);
        }

        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
        }

        /// <summary>
        /// A replacement is reported as ItemAdded, and only when a different object was set;
        /// setting the same reference raises nothing.
        /// </summary>
        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            base.OnSetComplete(index, oldValue, newValue);
            if (oldValue != newValue)
            {
                OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
            }
        }

        #region IBindingList Members

        /// <summary>
        /// Implemented explicitly and backed by a private delegate, so only IBindingList consumers
        /// can subscribe.
        /// </summary>
        event ListChangedEventHandler IBindingList.ListChanged
        {
            add { _bindingListListChangedStorage += value; }
            remove { _bindingListListChangedStorage -= value; }
        }

        /// <summary>
        /// HasPendingChanges is set even when nobody is subscribed.
        /// </summary>
        private void OnBindingListChanged(ListChangedEventArgs e)
        {
            if (supressBindingListNotifications > 0)
            {
                return;
            }

            HasPendingChanges = true;
            if (_bindingListListChangedStorage != null)
            {
                _bindingListListChangedStorage.Invoke(this, e);
            }
        }

        /// <summary>
        /// Goes through AddNewChartSeries, so a bound grid's new row also gets a matching static
        /// member.
        /// </summary>
        object IBindingList.AddNew()
        {
            var chartSeriesIndex = AddNewChartSeries();
            return this[chartSeriesIndex];
        }

        bool IBindingList.AllowNew { get { return true; } }

        bool IBindingList.AllowEdit { get { return true; } }

        bool IBindingList.AllowRemove { get { return true; } }

        bool IBindingList.SupportsChangeNotification { get { return true; } }

        /// <summary>
        /// Searching and sorting are reported as unsupported, and every member that would perform
        /// them throws NotSupportedException.
        /// </summary>
        bool IBindingList.SupportsSearching { get { return false; } }

        bool IBindingList.SupportsSorting { get { return false; } }

        bool IBindingList.IsSorted { get { return false; } }

        void IBindingList.AddIndex(PropertyDescriptor propertyDescriptor)
        {
            throw new NotSupportedException();
        }

        void IBindingList.ApplySort(PropertyDescriptor propertyDescriptor, ListSortDirection direction)
        {
            throw new NotSupportedException();
        }

        int IBindingList.Find(PropertyDescriptor propertyDescriptor, object key)
        {
            throw new NotSupportedException();
        }

        void IBindingList.RemoveIndex(PropertyDescriptor propertyDescriptor)
        {
            throw new NotSupportedException();
        }

        void IBindingList.RemoveSort()
        {
            throw new NotSupportedException();
        }

        PropertyDescriptor IBindingList.SortProperty { get { throw new NotSupportedException(); } }

        ListSortDirection IBindingList.SortDirection { get { throw new NotSupportedException(); } }

        #endregion

        /// <summary>
        /// Starts at Count + 1 and counts up until "Value" + n matches no existing label, compared
        /// case-insensitively. Example: members labeled Value1, Value4 and value5 give 4 (taken), 5
        /// (matches value5), then Value6. The result is parsed as a value expression.
        /// </summary>
        private ExpressionInfo GetLabelForNewStaticSeries(DesignStaticMemberCollection staticSeries)
        {
            string label;
            bool hasKey;
            var iterator = staticSeries.Count;
            do
            {
                hasKey = false;
                iterator++;
                label = "Value" + iterator;
                foreach (DesignStaticMember staticMember in staticSeries)
                {
                    if (staticMember.Label != null && string.Compare(label, staticMember.Label, true) == 0)
                    {
                        hasKey = true;
                        break;
                    }
                }
            } while (hasKey);
            return ExpressionInfo.Parse(label, ExpressionResultType.Value);
        }

        /// <summary>
        /// Moves nothing when the series at currentIndex has no static member.
        /// </summary>
        private void MoveSeriesGroupingStaticMember(int currentIndex, int newIndex)
        {
            DesignSeriesGrouping seriesGrouping = GetSeriesGroupingWithStaticMembers();
            if (currentIndex < seriesGrouping.StaticSeries.Count)
            {
                seriesGrouping.StaticSeries.Move(currentIndex, newIndex);
            }
        }

        /// <summary>
        /// Returns the first grouping that has any static member. If none has, a new grouping is
        /// created and appended, so calling this can change SeriesGroupings.
        /// </summary>
        private DesignSeriesGrouping GetSeriesGroupingWithStaticMembers()
        {
            DesignSeriesGrouping seriesGrouping = null;
            var seriesGroupings = GetPropertyValue("SeriesGroupings") as DesignSeriesGroupings;
            foreach (DesignSeriesGrouping groupingItem in seriesGroupings)
            {
                if (groupingItem.StaticSeries.Count > 0)
                {
                    seriesGrouping = groupingItem;
                    break;
                }
            }
            if (seriesGrouping == null)
            {
                seriesGrouping = new DesignSeriesGrouping(designer.ReportItem, new SeriesGrouping(), seriesGroupings);
                seriesGroupings.Add(seriesGrouping);
            }
            return seriesGrouping;
        }

        /// <summary>
        /// A new series starts with exactly one data point holding one data value. It takes the
        /// chart's type and subtype and the name of its first value axis, or null when the chart
        /// has no value axes.
        /// </summary>
        private ChartSeries CreateRealChartSeries()
        {
            var series = new ChartSeries();
            series.DataPoints.Clear();
            series.DataPoints.Add(CreateRealDataPoint());
            var chart = designer.DesignTimeChart.ChartDefinition;
            series.ValueAxisName = chart.ChartValueAxes.Select(a => a.Axis.Name).FirstOrDefault();

            series.Type = chart.Type;
            series.Subtype = chart.Subtype;
            return series;
        }

        private DataPoint CreateRealDataPoint()
        {
            var dataPoint = new DataPoint();
            dataPoint.DataValues.Clear();
            dataPoint.DataValues.Add(new DataValue());
            return dataPoint;
        }

        private object GetPropertyValue(string propertyName)
        {
            return properties[propertyName];
        }

        /// <summary>
        /// The host is looked up through the report item's Site on first use and cached in host.
        /// </summary>
        private IDesignerHost DesignerHost
        {
            get
            {
                if (host == null)
                {
                    host = designer.ReportItem.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                }
                return host;
            }
        }

        /// <summary>
        /// The wrapper is created as a component by the designer host, then bound to the report
        /// item, the real series and this collection as its owner.
        /// </summary>
        private DesignChartSeries CreateDesignWrapper(ChartSeries series)
        {
            var result = DesignerHost.CreateComponent(typeof(DesignChartSeries)) as DesignChartSeries;
            result.Initialize(designer.ReportItem, series, this);
            return result;
        }
    }
}
