/*
 * Wraps a chart report item's series, data points, data values and data labels in design-time
 * proxies that the designer's property grid and a bound list can edit. DesignChartData mirrors the
 * chart's ChartData as DesignChartSeries components. Each series owns a DesignDataPointCollection,
 * and each point owns a DesignDataValueCollection plus label and marker wrappers. The Commit
 * overrides copy the wrapper lists back into the model; at series level they first raise a
 * component-changing notification and skip the write if that call throws. Adding, removing or
 * moving a series also keeps the static members of one series grouping aligned by index, so series
 * i takes its display label from static member i.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

using IComponentChangeService = System.ComponentModel.Design.IComponentChangeService;
using IDesignerHost = System.ComponentModel.Design.IDesignerHost;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
    /// <summary>
    /// Editable list of series wrappers for one chart; position i here corresponds to ChartData[i]
    /// in the model and to static member i of the grouping returned by
    /// GetSeriesGroupingWithStaticMembers.
    /// </summary>
    sealed internal class DesignChartData : CompositeCollection, IBindingList
    {
        public DesignChartData(ChartDesigner chartDesigner)
            : base(chartDesigner.ReportItem, "ChartData", chartDesigner.ReportItem)
        {
            // The designer must be stored before the loop, because CreateDesignWrapper reads it
            // and resolves the designer host through the report item's Site.
            this.designer = chartDesigner;
            foreach (PageReportModel.ChartSeries chartSeries in chartDesigner.ReportItem.ChartData)
                this.InnerList.Add(CreateDesignWrapper(chartSeries));

            this.properties = PropertyItemProvider.Create(chartDesigner.ReportItem);
            // Without a site the change service stays null; RaiseOnComponentChanging then catches
            // the resulting exception and returns false, so every commit is skipped.
            if (chartDesigner.ReportItem.Site != null)
            {
                this.componentChangeService = chartDesigner.ReportItem.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            }
        }

        /// <summary>
        /// Goes through List rather than InnerList so the OnInsertComplete override runs and raises
        /// ItemAdded.
        /// </summary>
        public int Add(PageReportModel.ChartSeries item)
        {
            return Add(CreateDesignWrapper(item));
        }

        public int Add(DesignChartSeries item)
        {
            return List.Add(item);
        }

        public void Insert(int index, PageReportModel.ChartSeries value)
        {
            Insert(index, CreateDesignWrapper(value));
        }

        public void Insert(int index, DesignChartSeries value)
        {
            List.Insert(index, value);
        }

        /// <summary>
        /// Removes through InnerList, which skips the remove hooks, so ItemDeleted is raised here
        /// instead. With removeStatic the static member at the same index is dropped, but only if
        /// one exists. If no grouping has static members, a new empty grouping is first added to
        /// the chart.
        /// </summary>
        public void RemoveAt(int index, bool removeStatic)
        {
            BeginUpdate();
            try
            {
                InnerList.RemoveAt(index);
                if (removeStatic)
                {
                    DesignSeriesGrouping seriesGrouping = GetSeriesGroupingWithStaticMembers();
                    seriesGrouping.StaticSeries.BeginUpdate();
                    try
                    {
                        // Static members can be fewer than series, e.g. 3 series but 2 members:
                        // removing index 2 leaves the members untouched.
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

        public new DesignChartSeries this[int index]
        {
            get { return List[index] as DesignChartSeries; }
        }

        public int IndexOf(DesignChartSeries value)
        {
            return List.IndexOf(value);
        }

        /// <summary>
        /// Builds a model series holding exactly one data point with one data value and appends its
        /// wrapper. It then pads the static members until one exists at the new index, so
        /// DesignLabel can find a label for it. Returns the new index.
        /// </summary>
        public int AddNewChartSeries()
        {
            DesignChartSeries series = CreateDesignWrapper(CreateRealChartSeries());
            int result = -1;
            BeginUpdate();
            try
            {
                result = InnerList.Add(series);
                DesignSeriesGrouping seriesGrouping = GetSeriesGroupingWithStaticMembers();
                seriesGrouping.StaticSeries.BeginUpdate();
                try
                {
                    // A loop rather than a single add, because the member list may already trail
                    // by more than one. Example: with 2 series and 1 static member the new index
                    // is 2, so two members are added and the count goes from 1 to 3.
                    while (result >= seriesGrouping.StaticSeries.Count)
                    {
                        PageReportModel.StaticMember staticMember = new PageReportModel.StaticMember();
                        staticMember.Label = GetLabelForNewStaticSeries(seriesGrouping.StaticSeries);
                        seriesGrouping.StaticSeries.Add(staticMember);
                    }
                }
                finally
                {
                    seriesGrouping.StaticSeries.EndUpdate();
                }

                // Raised inside BeginUpdate/EndUpdate because InnerList.Add above bypasses the
                // insert hook that would otherwise report it.
                OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, result));
            }
            finally
            {
                EndUpdate();
            }

            return result;
        }

        /// <summary>
        /// Moves a series and its static member together. A newIndex equal to Count is accepted and
        /// clamped to the last slot. Example: with [A,B,C], Move(0,3) becomes Move(0,2); removing A
        /// gives [B,C], and inserting at 2 gives [B,C,A].
        /// </summary>
        public void Move(int currentIndex, int newIndex)
        {
            if (currentIndex == newIndex)
                return;

            if (currentIndex < 0 || currentIndex >= Count)
                throw new ArgumentOutOfRangeException("currentIndex");
            if (newIndex < 0 || newIndex > Count)
                throw new ArgumentOutOfRangeException("newIndex");
            if (newIndex == Count)
                newIndex = Count - 1;

            // A null slot is left where it is and no event is raised.
            object value = InnerList[currentIndex];
            if (value == null)
                return;

            this.BeginUpdate();
            // Suppresses the ItemDeleted/ItemAdded events the List hooks would raise for the
            // remove/insert pair. The move is reported afterwards as two ItemChanged events, at
            // the old and the new index.
            supressBindingListNotifications++;
            try
            {
                List.RemoveAt(currentIndex);
                List.Insert(newIndex, value);
                MoveSeriesGroupingStaticMember(currentIndex, newIndex);
            }
            finally
            {
                supressBindingListNotifications--;
                this.EndUpdate();
            }
            // Raised after the counter is restored, so these events go out and also set
            // HasPendingChanges.
            OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, currentIndex));
            OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, newIndex));
        }

        /// <summary>
        /// Returns false when OnComponentChanging throws for any reason, including a service that
        /// cancels the change by throwing or a null service. Each Commit method then returns
        /// without touching the model.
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
        /// Replaces the model's ChartData with the wrapped series, in the wrapper list's current
        /// order.
        /// </summary>
        protected override void CommitAll()
        {
            if (!RaiseOnComponentChanging())
                return;

            designer.ReportItem.ChartData.Clear();
            foreach (DesignChartSeries designChartSeries in this)
            {
                designer.ReportItem.ChartData.Add((PageReportModel.ChartSeries) designChartSeries);
            }

            AssertInSync();
        }

        protected override void CommitInsert(int index)
        {
            if (!RaiseOnComponentChanging())
                return;

            // A wrapper whose Initialize never ran has no model instance, and inserting it would
            // put nothing into ChartData.
            if (((ICompositeProperty)this[index]).WrappedInstance == null)
            {
                throw new InvalidOperationException(
                    "ChartSeries has not been initialized properly. Try creating ChartSeries via TaskPane");
            }
            designer.ReportItem.ChartData.Insert(index, (PageReportModel.ChartSeries) this[index]);
            AssertInSync();
        }

        protected override void CommitRemove(object value)
        {
            if (!RaiseOnComponentChanging())
                return;

            designer.ReportItem.ChartData.Remove((PageReportModel.ChartSeries)(value as DesignChartSeries));
            AssertInSync();
        }

        /// <summary>
        /// Does nothing when the model list is shorter than index, so it never grows ChartData.
        /// </summary>
        protected override void CommitSet(int index)
        {
            if (!RaiseOnComponentChanging())
                return;

            if (designer.ReportItem.ChartData.Count <= index)
                return;

            designer.ReportItem.ChartData[index] = (PageReportModel.ChartSeries) this[index];
            AssertInSync();
        }

        private void AssertInSync()
        {
        }

        /// <summary>
        /// Raises ComponentChanged with null old and new values, pairing with the
        /// OnComponentChanging raised by the Commit methods.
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

        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            base.OnSetComplete(index, oldValue, newValue);
            // A replaced slot is reported as ItemAdded at that index; assigning the same instance
            // again raises nothing.
            if (oldValue != newValue)
                OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
        }

        #region IBindingList Implementation

            #region Events
            /// <summary>
            /// Backing store for the explicitly implemented ListChanged event, which can only be
            /// subscribed to through an IBindingList reference.
            /// </summary>
            private ListChangedEventHandler _bindingListListChangedStorage;
            event ListChangedEventHandler IBindingList.ListChanged
            {
                add { _bindingListListChangedStorage += value; }
                remove { _bindingListListChangedStorage -= value; }
            }
            #endregion // Events

        /// <summary>
        /// A counter rather than a flag, so nested suppressions work; any value above zero blocks
        /// both the event and HasPendingChanges.
        /// </summary>
        private int supressBindingListNotifications = 0;
        private void OnBindingListChanged(ListChangedEventArgs e)
        {
            if (supressBindingListNotifications > 0)
                return;

            // Set before the handlers run, so a handler already sees pending changes.
            this.HasPendingChanges = true;

            if (_bindingListListChangedStorage != null)
                _bindingListListChangedStorage(this, e);
        }

        /// <summary>
        /// Binding-list "add new" goes through the same path as the task pane, so static members
        /// are padded as well.
        /// </summary>
        object IBindingList.AddNew()
        {
            int index = AddNewChartSeries();
            return this[index];
        }

        /// <summary>
        /// Adding, editing, removing and change events are supported; searching and sorting are
        /// not, so the members below throw NotSupportedException.
        /// </summary>
        bool IBindingList.AllowNew { get { return true; } }
        bool IBindingList.AllowEdit { get { return true; } }
        bool IBindingList.AllowRemove { get { return true; } }
        bool IBindingList.SupportsChangeNotification { get { return true; } }
        bool IBindingList.SupportsSearching { get { return false; } }
        bool IBindingList.SupportsSorting { get { return false; } }
        bool IBindingList.IsSorted { get { return false; } }

        void IBindingList.AddIndex(PropertyDescriptor property) { throw new NotSupportedException(); }
        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction) { throw new NotSupportedException(); }
        int IBindingList.Find(PropertyDescriptor property, object key) { throw new NotSupportedException(); }
        void IBindingList.RemoveIndex(PropertyDescriptor property) { throw new NotSupportedException(); }
        void IBindingList.RemoveSort() { throw new NotSupportedException(); }
        PropertyDescriptor IBindingList.SortProperty { get { throw new NotSupportedException(); } }
        ListSortDirection IBindingList.SortDirection { get { throw new NotSupportedException(); } }
        #endregion //IBindingList Implementation

        /// <summary>
        /// Produces "Value" + n, starting at n = Count + 1 and counting up past any label that
        /// matches case-insensitively (isUnique is true on a clash). Example: Count 2 with labels
        /// "Value1" and "Value3": "Value3" clashes, so the result is "Value4".
        /// </summary>
        private ExpressionInfo GetLabelForNewStaticSeries(DesignStaticMemberCollection col)
        {
            string tempvalue;
            bool isUnique;
            int tempCount = col.Count;

            do
            {
                isUnique = false;
                tempCount++;
                tempvalue = "Value" + tempCount.ToString();
                foreach (DesignStaticMember staticMember in col)
                {
                    if ((staticMember.Label != null) &&
                        (string.Compare(tempvalue, (string)staticMember.Label, true) == 0))
                    {
                        isUnique = true;
                        break;
                    }
                }
            } while (isUnique);

            return ExpressionInfo.Parse(tempvalue, ExpressionResultType.String);
        }

        /// <summary>
        /// newIndex is not checked against the member count here; only currentIndex must fall
        /// within the static members for a move to happen.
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
        /// Returns the first grouping that has at least one static member. If there is none, it
        /// creates a new empty grouping and adds it to SeriesGroupings, so even a lookup can change
        /// the chart.
        /// </summary>
        private DesignSeriesGrouping GetSeriesGroupingWithStaticMembers()
        {
            DesignSeriesGrouping seriesGroupingWithStaticMembers = null;

            DesignSeriesGroupings designGroupings = GetPropertyValue("SeriesGroupings") as DesignSeriesGroupings;
            foreach (DesignSeriesGrouping designGrouping in designGroupings)
            {
                if (designGrouping.StaticSeries.Count > 0)
                {
                    seriesGroupingWithStaticMembers = designGrouping;
                    break;
                }
            }

            if (seriesGroupingWithStaticMembers == null)
            {
                seriesGroupingWithStaticMembers = new DesignSeriesGrouping(designer.ReportItem, new PageReportModel.SeriesGrouping(), designGroupings);
                designGroupings.Add(seriesGroupingWithStaticMembers);
            }

            return seriesGroupingWithStaticMembers;
        }

        /// <summary>
        /// Clears the points before adding one, so the new series holds exactly one point whatever
        /// the constructor created. Type and subtype are copied from the chart. ValueAxisName takes
        /// the first value axis name, or null when the chart has no value axes.
        /// </summary>
        private PageReportModel.ChartSeries CreateRealChartSeries()
        {
            PageReportModel.ChartSeries value = new PageReportModel.ChartSeries();
            value.DataPoints.Clear();
            value.DataPoints.Add(CreateRealDataPoint());
            PageReportModel.Chart chart = designer.DesignTimeChart.ChartDefinition;
            value.ValueAxisName = chart.ChartValueAxes.Select(a => a.Axis.Name).FirstOrDefault();
            value.Type = chart.Type;
            value.Subtype = chart.Subtype;
            return value;
        }

        private PageReportModel.DataPoint CreateRealDataPoint()
        {
            PageReportModel.DataPoint value = new PageReportModel.DataPoint();
            value.DataValues.Clear();
            value.DataValues.Add(new PageReportModel.DataValue());
            return value;
        }

        private object GetPropertyValue(string prop)
        {
            return properties[prop];
        }

        /// <summary>
        /// Resolved lazily once and cached. It requires the report item to have a Site when first
        /// read.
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
        /// Wrappers are created through the designer host so each one is a designer component.
        /// Initialize then binds it to the model series and to this collection as its owner.
        /// </summary>
        private DesignChartSeries CreateDesignWrapper(PageReportModel.ChartSeries chartSeries)
        {
            DesignChartSeries newSeries = DesignerHost.CreateComponent(typeof(DesignChartSeries)) as DesignChartSeries;
            newSeries.Initialize(designer.ReportItem, chartSeries, this);
            return newSeries;
        }

        private ChartDesigner designer;
        private IComponentChangeService componentChangeService;
        private PropertyItemProvider properties;
        private IDesignerHost host;
    }

    /// <summary>
    /// Property-grid proxy for one model series. Each public property is registered with
    /// AddReflectedShadowProperty against a private *Impl member that reads and writes the model
    /// series. Public setters route through SetValue.
    /// </summary>
    sealed internal class DesignChartSeries : CompositeProperty, IReportItemChild
    {
        /// <summary>
        /// Returns the model series stored by Initialize; the result is null before Initialize has
        /// run.
        /// </summary>
        public static explicit operator PageReportModel.ChartSeries(DesignChartSeries fromDesignSeries)
        {
            return fromDesignSeries.series;
        }

        /// <summary>
        /// The base is initialized only on the first call, while the owner, chart, series and a
        /// fresh data point collection are replaced on every call. Action lists exist only when the
        /// chart's Site supplies a DesignerActionService.
        /// </summary>
        public new void Initialize(PageReportModel.Chart chart, PageReportModel.ChartSeries series, DesignChartData owner)
        {
            if (this.WrappedInstance == null)
            {
                base.Initialize(series, "ChartData", owner);
            }

            this.owner = owner;
            this.chart = chart;
            this.series = series;

            this.dataPoints = new DesignDataPointCollection(this, series);

            DesignerActionService daService = chart.Site.GetService(typeof(DesignerActionService)) as DesignerActionService;
            if (daService != null)
            {
                this.actionLists = new DesignerActionListCollection(this, daService);
                this.actionLists.Add(new CompositePropertyActionList(this));
            }

            this.AddReflectedShadowProperty("DataPoints");
            this.AddReflectedShadowProperty("PlotTypeImpl", "PlotType");
            this.AddReflectedShadowProperty("ToolTipImpl", "ToolTip");
            this.AddReflectedShadowProperty("ValueAxisNameImpl", "ValueAxisName");
            this.AddReflectedShadowProperty("ChartTypeImpl", "ChartType");
            this.AddReflectedShadowProperty("ChartSubtypeImpl", "ChartSubtype");
        }

        private DesignChartData Owner
        {
            get { return owner; }
        }

        public DesignDataPointCollection DataPoints
        {
            get { return dataPoints; }
        }

        /// <summary>
        /// Takes this series' position in the owner and returns the label of static member at that
        /// position. It uses the first grouping with enough static members and skips any grouping
        /// with too few. Example: index 2, grouping A with 2 members, grouping B with 3: B's third
        /// label is returned. An empty label shows as "[Value]", and "&lt;No SeriesGrouping&gt;" is
        /// returned when no grouping matches.
        /// </summary>
        public string DesignLabel
        {
            get
            {
                int index = Owner.IndexOf(this);
                PropertyItemProvider prov = PropertyItemProvider.Create(chart);
                if (prov == null)
                {
                    return "";
                }
                DesignSeriesGroupings groupings = prov["SeriesGroupings"] as DesignSeriesGroupings;
                if (groupings == null)
                {
                    return string.Empty;
                }
                foreach (DesignSeriesGrouping seriesGrouping in groupings)
                {
                    if (seriesGrouping.StaticSeries != null && seriesGrouping.StaticSeries.Count > 0)
                    {
                        if (index >= seriesGrouping.StaticSeries.Count)
                            continue;
                        if (seriesGrouping.StaticSeries[index].Label == ExpressionInfo.FromString(string.Empty))
                        {
                            return @"[Value]";
                        }
                        else
                        {
                            return (string)seriesGrouping.StaticSeries[index].Label;
                        }
                    }
                }
                return "<No SeriesGrouping>";
            }
        }

        private PageReportModel.ChartSeriesPlotType PlotTypeImpl
        {
            get { return series.PlotType; }
            set { series.PlotType = value; }
        }

        /// <summary>
        /// Unlike ValueAxisName, ChartType and ChartSubtype, this setter calls SetValue even when
        /// the value is unchanged.
        /// </summary>
        public PageReportModel.ChartSeriesPlotType PlotType
        {
            get { return PlotTypeImpl; }
            set { SetValue("PlotType", value, true); }
        }

        public PageReportModel.ReportItem Parent
        {
            get { return chart; }
        }

        public event EventHandler Disposed;

        public ISite Site
        {
            get { return site; }
            set { site = value; }
        }

        public void Dispose()
        {
        }

        private string ValueAxisNameImpl
        {
           get { return series.ValueAxisName; }
            set { series.ValueAxisName = value; }
        }

        public string ValueAxisName
        {
            get { return ValueAxisNameImpl; }
            set
            {
                if (ValueAxisNameImpl != value)
                    SetValue("ValueAxisName", value, true);
            }
        }

        /// <summary>
        /// Reads the tooltip of the first data point, or an empty expression when there are none.
        /// Writing sets the same tooltip on every point, so a series with 3 points gets all 3
        /// updated.
        /// </summary>
        private ExpressionInfo ToolTipImpl
        {
            get
            {
                if (dataPoints.Count <= 0)
                    return ExpressionInfo.EmptyString;
                else
                    return dataPoints[0].ToolTip;
            }
            set
            {
                foreach (object obj in dataPoints)
                    ((DesignDataPoint)obj).ToolTip = value;
            }
        }

        [TypeConverter(typeof(StringExpressionInfoConverter))]
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public ExpressionInfo ToolTip
        {
            get { return ToolTipImpl; }
            set
            {
                if (ToolTipImpl != value)
                    SetValue("ToolTip", value, true);
            }
        }

        private PageReportModel.ChartType ChartTypeImpl
        {
            get { return series.Type; }
            set { series.Type = value; }
        }

        public PageReportModel.ChartType ChartType
        {
            get { return ChartTypeImpl; }
            set
            {
                if (ChartTypeImpl != value)
                    SetValue("ChartType", value, true);
            }
        }

        private PageReportModel.ChartSubtype ChartSubtypeImpl
        {
            get { return series.Subtype; }
            set { series.Subtype = value; }
        }

        public PageReportModel.ChartSubtype ChartSubtype
        {
            get { return ChartSubtypeImpl; }
            set
            {
                if (ChartSubtypeImpl != value)
                    SetValue("ChartSubtype", value, true);
            }
        }

        PageReportModel.ChartSeries series;
        PageReportModel.Chart chart;

        private DesignerActionListCollection actionLists;
        private DesignChartData owner;

        private DesignDataPointCollection dataPoints;

        private ISite site;

        /// <summary>
        /// Name of the DesignLabel property, for use as the display member of a list showing
        /// series.
        /// </summary>
        public const string DisplayMemberPropertyName = "DesignLabel";
    }

    /// <summary>
    /// Mirrors a model series' DataPoints. Unlike DesignChartData, its commits write straight into
    /// the model without raising component-change notifications.
    /// </summary>
    sealed internal class DesignDataPointCollection : CompositeCollection
    {
        public DesignDataPointCollection(DesignChartSeries series, PageReportModel.ChartSeries chartSeries)
            : base(chartSeries.DataPoints, "DataPoints", series)
        {
            this.series = chartSeries;

            foreach (PageReportModel.DataPoint realPoint in chartSeries.DataPoints)
                this.InnerList.Add(new DesignDataPoint(this, realPoint));
        }

        public new DesignDataPoint this[int index]
        {
            get { return InnerList[index] as DesignDataPoint; }
        }

        readonly PageReportModel.ChartSeries series;

        public int Add(PageReportModel.DataPoint item)
        {
            return Add(new DesignDataPoint(this, item));
        }

        public int Add(DesignDataPoint item)
        {
            return List.Add(item);
        }

        public void Remove(DesignDataPoint item)
        {
            List.Remove(item);
        }

        /// <summary>
        /// Replaces the model's points with the wrapped points in wrapper order.
        /// </summary>
        protected override void CommitAll()
        {
            series.DataPoints.Clear();
            foreach (DesignDataPoint item in this)
            {
                series.DataPoints.Add((PageReportModel.DataPoint)item);
            }
        }

        protected override void CommitInsert(int index)
        {
            series.DataPoints.Insert(index, (PageReportModel.DataPoint)this[index]);
        }

        protected override void CommitRemove(object value)
        {
            series.DataPoints.Remove((PageReportModel.DataPoint)(value as DesignDataPoint));
        }

        /// <summary>
        /// Does nothing when the model list is shorter than index.
        /// </summary>
        protected override void CommitSet(int index)
        {
            if (series.DataPoints.Count <= index)
                return;

            series.DataPoints[index] = (PageReportModel.DataPoint)this[index];
        }
    }

    /// <summary>
    /// Property-grid proxy for one model data point. Action, DataElementName and DataElementOutput
    /// are cached at construction and returned from these fields. Their setters update the model
    /// and the cache together, and only when the model value differs.
    /// </summary>
    sealed internal class DesignDataPoint : CompositeProperty
    {
        public DesignDataPoint(DesignDataPointCollection owner, PageReportModel.DataPoint dataPoint)
            : base(dataPoint, "DataPoint", owner)
        {
            this._realDataPoint = dataPoint;

            this.dataValues = new DesignDataValueCollection(this, dataPoint.DataValues);
                this.marker = new DesignMarker(this, dataPoint.Marker);
            this.action = dataPoint.Action;
            this.dataLabel = new DesignDataLabel(this, dataPoint.DataLabel);
            this.dataElementName = dataPoint.DataElementName;
            this.dataElementOutput = dataPoint.DataElementOutput;

            this.AddReflectedShadowProperty("DataValues");
            this.AddReflectedShadowProperty("Style");
            this.AddReflectedShadowProperty("Marker");
            this.AddReflectedShadowProperty("DataLabel");
            this.AddReflectedShadowProperty("Action");
            this.AddReflectedShadowProperty("DataElementName");
            this.AddReflectedShadowProperty("DataElementOutput");
        }

        /// <summary>
        /// Returns the same model point held in _realDataPoint, or null if the wrapped instance is
        /// not a DataPoint.
        /// </summary>
        public static explicit operator PageReportModel.DataPoint(DesignDataPoint designPoint)
        {
            return designPoint.WrappedInstance as PageReportModel.DataPoint;
        }

        public PageReportModel.Action Action
        {
            get { return action; }
        }

        readonly PageReportModel.Action action;

        public DesignDataLabel DataLabel
        {
            get { return dataLabel; }
        }

        readonly DesignDataLabel dataLabel;

        public DesignMarker Marker
        {
            get { return marker; }
        }

        readonly DesignMarker marker;

        /// <summary>
        /// Read live from the model; it is changed through SetStyle, which also notifies the report
        /// item.
        /// </summary>
        public PageReportModel.Style Style
        {
            get { return _realDataPoint.Style; }
        }

        public string DataElementName
        {
            get { return dataElementName; }
            set
            {
                // Only a real change is written and reported, so setting the current value raises
                // no component change.
                if (this._realDataPoint != null
                    && this._realDataPoint.DataElementName != value)
                {
                    this._realDataPoint.DataElementName = value;
                    this.dataElementName = value;
                    this.NotifyReportItemOfComponentChange();
                }
            }
        }

        string dataElementName;

        public PageReportModel.DataElementOutput DataElementOutput
        {
            get { return dataElementOutput; }
            set
            {
                if (this._realDataPoint != null
                    && this._realDataPoint.DataElementOutput != value)
                {
                    this._realDataPoint.DataElementOutput = value;
                    this.dataElementOutput = value;
                    this.NotifyReportItemOfComponentChange();
                }
            }
        }

        PageReportModel.DataElementOutput dataElementOutput;

        public void SetStyle(PageReportModel.Style value)
        {
            _realDataPoint.Style = value;

            NotifyReportItemOfComponentChange();
        }

        public DesignDataValueCollection DataValues
        {
            get { return dataValues; }
        }

        readonly DesignDataValueCollection dataValues;

        /// <summary>
        /// Writes the model directly with no notification; DesignChartSeries.ToolTip reaches here
        /// through SetValue on the series.
        /// </summary>
        public ExpressionInfo ToolTip
        {
            get { return _realDataPoint.ToolTip; }
            set { _realDataPoint.ToolTip = value; }
        }

        PageReportModel.DataPoint _realDataPoint;
    }

    /// <summary>
    /// Mirrors a data point's DataValues, writing commits straight into the model list in the same
    /// way as the point collection.
    /// </summary>
    sealed internal class DesignDataValueCollection : CompositeCollection
    {
        public DesignDataValueCollection(DesignDataPoint owner, PageReportModel.DataValueCollection values)
            : base(values, "DataValues", owner)
        {
            dataValueCollection = values;

            foreach (PageReportModel.DataValue ddv in values)
                this.InnerList.Add(new DesignDataValue(this, ddv));
        }

        public new DesignDataValue this[int index]
        {
            get { return List[index] as DesignDataValue; }
        }

        readonly PageReportModel.DataValueCollection dataValueCollection;

        public int Add(PageReportModel.DataValue item)
        {
            return Add(new DesignDataValue(this, item));
        }

        public int Add(DesignDataValue item)
        {
            return List.Add(item);
        }

        /// <summary>
        /// Replaces the model's values with the wrapped values in wrapper order.
        /// </summary>
        protected override void CommitAll()
        {
            dataValueCollection.Clear();
            foreach (DesignDataValue item in this)
            {
                dataValueCollection.Add((PageReportModel.DataValue)item);
            }
        }

        protected override void CommitInsert(int index)
        {
            dataValueCollection.Insert(index, (PageReportModel.DataValue)this[index]);
        }

        protected override void CommitRemove(object value)
        {
            dataValueCollection.Remove((PageReportModel.DataValue)(value as DesignDataValue));
        }

        /// <summary>
        /// Does nothing when the model list is shorter than index.
        /// </summary>
        protected override void CommitSet(int index)
        {
            if (dataValueCollection.Count <= index)
                return;

            dataValueCollection[index] = (PageReportModel.DataValue)this[index];
        }
    }

    /// <summary>
    /// Wraps one model data value; its private Value is exposed only through the shadow property
    /// registered in the constructor.
    /// </summary>
    sealed internal class DesignDataValue : CompositeProperty
    {
        public DesignDataValue(DesignDataValueCollection owner, PageReportModel.DataValue element)
            : base(element, "DataValue", owner)
        {
            this.AddReflectedShadowProperty("Value");
        }

        public static explicit operator PageReportModel.DataValue(DesignDataValue designValue)
        {
            return designValue.WrappedInstance as PageReportModel.DataValue;
        }

        /// <summary>
        /// Typed view of the base instance; the cast throws if the wrapped object is not a
        /// DataValue.
        /// </summary>
        private new PageReportModel.DataValue WrappedInstance
        {
            get { return (PageReportModel.DataValue)base.WrappedInstance; }
        }

        private ExpressionInfo Value
        {
            get { return WrappedInstance.Value; }
            set { WrappedInstance.Value = value; }
        }
    }

    /// <summary>
    /// Wraps a data point's label. Each public property pairs with a private *Impl member that
    /// reads or writes the model label, and every public setter calls SetValue even when the value
    /// is unchanged.
    /// </summary>
    sealed internal class DesignDataLabel : CompositeProperty
    {
        public DesignDataLabel(DesignDataPoint owner, PageReportModel.DataLabel element)
            : base(element, "DataLabel", owner)
        {
            AddReflectedShadowProperty("ValueImpl", "Value");
            AddReflectedShadowProperty("VisibleImpl", "Visible");
            AddReflectedShadowProperty("StyleImpl", "Style");
            AddReflectedShadowProperty("PositionImpl", "Position");
            AddReflectedShadowProperty("RotationImpl", "Rotation");
        }

        public static explicit operator PageReportModel.DataLabel(DesignDataLabel designLabel)
        {
            return designLabel.WrappedInstance;
        }

        private new PageReportModel.DataLabel WrappedInstance
        {
            get { return (PageReportModel.DataLabel)base.WrappedInstance; }
        }

        private ExpressionInfo ValueImpl
        {
            get { return WrappedInstance.Value; }
            set { WrappedInstance.Value = value; }
        }

        [TypeConverter(typeof(StringExpressionInfoConverter))]
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public ExpressionInfo Value
        {
            get { return ValueImpl; }
            set { SetValue("Value", value, true); }
        }

        private bool VisibleImpl
        {
            get { return WrappedInstance.Visible; }
            set { WrappedInstance.Visible = value; }
        }

        public bool Visible
        {
            get { return VisibleImpl; }
            set { SetValue("Visible", value, true); }
        }

        private PageReportModel.Style StyleImpl
        {
            get { return WrappedInstance.Style; }
            set { WrappedInstance.Style = value; }
        }

        public PageReportModel.Style Style
        {
            get { return StyleImpl; }
            set { SetValue("Style", value, true); }
        }

        private PageReportModel.Position PositionImpl
        {
            get { return WrappedInstance.Position; }
            set { WrappedInstance.Position = value; }
        }

        public PageReportModel.Position Position
        {
            get { return PositionImpl; }
            set { SetValue("Position", value, true); }
        }

        /// <summary>
        /// A model rotation with no value reads as 0. Writing always stores a value, so after
        /// setting 0 the model holds 0 rather than nothing.
        /// </summary>
        private int RotationImpl
        {
            get { return WrappedInstance.Rotation.GetValueOrDefault(); }
            set { WrappedInstance.Rotation = value; }
        }

        public int Rotation
        {
            get { return RotationImpl; }
            set { SetValue("Rotation", value, true); }
        }
    }
}
