using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
    internal sealed class DesignChartData : CompositeCollectionBase, IBindingList
    {
        private readonly ChartDesigner designer;
        private readonly System.ComponentModel.Design.IComponentChangeService componentChangeService;
        private readonly PropertyItemProvider properties;

        public DesignChartData(ChartDesigner designer)
            : base(designer.ReportItem, "ChartData", designer.ReportItem)
        {
            this.designer = designer;
            foreach (ChartSeries rsc in designer.ReportItem.ChartData)
            {
                InnerList.Add(CreateDesignWrapper(rsc));
            }
            properties = PropertyItemProvider.Create(designer.ReportItem);
            if (designer.ReportItem.Site != null)
            {
                componentChangeService = designer.ReportItem.Site.GetService(typeof(System.ComponentModel.Design.IComponentChangeService)) as System.ComponentModel.Design.IComponentChangeService;
            }
        }

        public int Add(ChartSeries value)
        {
            return Add(CreateDesignWrapper(value));
        }

        public int Add(DesignChartSeries rscd)
        {
            return List.Add(rscd);
        }

        public void Insert(int index, ChartSeries rsc)
        {
            Insert(index, CreateDesignWrapper(rsc));
        }

        public void Insert(int index, DesignChartSeries rscd)
        {
            List.Insert(index, rscd);
        }

        public void RemoveAt(int index, bool removeStaticSeries)
        {
            BeginUpdate();
            try
            {
                InnerList.RemoveAt(index);
                if (removeStaticSeries)
                {
                    DesignSeriesGrouping sg = GetSeriesGroupingWithStaticMembers();
                    sg.StaticSeries.BeginUpdate();
                    try
                    {
                        if (index < sg.StaticSeries.Count)
                        {
                            sg.StaticSeries.RemoveAt(index);
                        }
                    }
                    finally
                    {
                        sg.StaticSeries.EndUpdate();
                    }
                }
                OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
            }
            finally
            {
                EndUpdate();
            }
        }

        new public DesignChartSeries this[int index] => List[index] as DesignChartSeries;

        public int IndexOf(DesignChartSeries rscd)
        {
            return List.IndexOf(rscd);
        }

        public int AddNewChartSeries()
        {
            DesignChartSeries entry = CreateDesignWrapper(CreateRealChartSeries());
            int newIndex = -1;
            BeginUpdate();
            try
            {
                newIndex = InnerList.Add(entry);

                DesignSeriesGrouping sg = GetSeriesGroupingWithStaticMembers();
                sg.StaticSeries.BeginUpdate();
                try
                {
                    while (newIndex >= sg.StaticSeries.Count)
                    {
                        StaticMember ssm = new StaticMember();
                        ssm.Label = GetLabelForNewStaticSeries(sg.StaticSeries);
                        sg.StaticSeries.Add(ssm);
                    }
                }
                finally
                {
                    sg.StaticSeries.EndUpdate();
                }

                OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, newIndex));
            }
            finally
            {
                EndUpdate();
            }
            return newIndex;
        }

        public void Move(int currentIndex, int newIndex)
        {
            if (currentIndex == newIndex) return;
            if (currentIndex < 0 || currentIndex >= Count)
            {
                throw new ArgumentOutOfRangeException("currentIndex");
            }
            if (newIndex < 0 || newIndex > Count)
            {
                throw new ArgumentOutOfRangeException("newIndex");
            }
            if (newIndex == Count)
            {
                newIndex = Count - 1;
            }
            object item = InnerList[currentIndex];
            if (item == null) return;

            BeginUpdate();
            supressBindingListNotifications++;
            try
            {
                List.RemoveAt(currentIndex);
                List.Insert(newIndex, item);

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

        protected override void CommitAll()
        {
            if (RaiseOnComponentChanging())
            {
                designer.ReportItem.ChartData.Clear();
                foreach (DesignChartSeries rscd in this)
                {
                    designer.ReportItem.ChartData.Add(rscd);
                }
                AssertInSync();
            }
        }

        protected override void CommitInsert(int index)
        {
            if (RaiseOnComponentChanging())
            {
                DesignChartSeries item = this[index];
                if (((IWrappedComponent)item).WrappedInstance == null)
                {
                    throw new InvalidOperationException("ChartSeries has not been initialized properly. Try creating ChartSeries via TaskPane");
                }
                designer.ReportItem.ChartData.Insert(index, this[index]);
                AssertInSync();

            }
        }

        protected override void CommitRemove(object obj)
        {
            if (RaiseOnComponentChanging())
            {
                designer.ReportItem.ChartData.Remove(obj as DesignChartSeries);
                AssertInSync();
            }
        }

        protected override void CommitSet(int index)
        {
            if (RaiseOnComponentChanging())
            {
                if (designer.ReportItem.ChartData.Count > index)
                {
                    designer.ReportItem.ChartData[index] = this[index];
                    AssertInSync();
                }
            }
        }

        private void AssertInSync()
        {
#if DEBUG
            Debug.Assert(designer.ReportItem.ChartData.Count == Count, "list counts should match");
#endif
        }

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
            if (oldValue != newValue)
                OnBindingListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
        }

        #region IBindingList Interface

        event ListChangedEventHandler IBindingList.ListChanged
        {
            add { _bindingListListChangedStorage += value; }
            remove { _bindingListListChangedStorage -= value; }
        }

        private void OnBindingListChanged(ListChangedEventArgs e)
        {
            if (supressBindingListNotifications > 0)
                return;

            HasPendingChanges = true;
            if (_bindingListListChangedStorage != null)
            {
                _bindingListListChangedStorage(this, e);
            }
        }

        private ListChangedEventHandler _bindingListListChangedStorage;
        private int supressBindingListNotifications;

        object IBindingList.AddNew()
        {
            int idx = AddNewChartSeries();
            return this[idx];
        }

        bool IBindingList.AllowNew => true;

        bool IBindingList.AllowEdit => true;

        bool IBindingList.AllowRemove => true;

        bool IBindingList.SupportsChangeNotification => true;

        bool IBindingList.SupportsSearching => false;

        bool IBindingList.SupportsSorting => false;

        bool IBindingList.IsSorted => false;

        void IBindingList.AddIndex(PropertyDescriptor property)
        {
            throw new NotSupportedException();
        }

        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            throw new NotSupportedException();
        }

        int IBindingList.Find(PropertyDescriptor property, object key)
        {
            throw new NotSupportedException();
        }

        void IBindingList.RemoveIndex(PropertyDescriptor property)
        {
            throw new NotSupportedException();
        }

        void IBindingList.RemoveSort()
        {
            throw new NotSupportedException();
        }

        PropertyDescriptor IBindingList.SortProperty => throw new NotSupportedException();

        ListSortDirection IBindingList.SortDirection => throw new NotSupportedException();

        #endregion

        #region Private "Helper" functions.

        private ExpressionInfo GetLabelForNewStaticSeries(DesignStaticMemberCollection staticSeries)
        {
            int labelIndex = staticSeries.Count;
            bool tryExistingLabel;
            string baseLabel;
            do
            {
                tryExistingLabel = false;
                labelIndex++;
                baseLabel = "Value" + labelIndex.ToString();
                foreach (DesignStaticMember member in staticSeries)
                {

                    if (member.Label != null && string.Compare(baseLabel, (string)member.Label, true) == 0)
                    {
                        tryExistingLabel = true;
                        break;
                    }
                }
            }
            while (tryExistingLabel);

            return ExpressionInfo.Parse(baseLabel, ExpressionResultType.String);
        }

        private void MoveSeriesGroupingStaticMember(int currentIndex, int newIndex)
        {
            // Reorder seriesgrouping
            DesignSeriesGrouping sg = GetSeriesGroupingWithStaticMembers();
            if (currentIndex < sg.StaticSeries.Count)
            {
                sg.StaticSeries.Move(currentIndex, newIndex);
            }
        }

        private DesignSeriesGrouping GetSeriesGroupingWithStaticMembers()
        {
            DesignSeriesGrouping sg = null;
            DesignSeriesGroupings sgc = GetPropertyValue("SeriesGroupings") as DesignSeriesGroupings;
            foreach (DesignSeriesGrouping tmp in sgc)
            {
                if (tmp.StaticSeries.Count > 0)
                {
                    sg = tmp;
                    break;
                }
            }
            // If not found, create a new SeriesGrouping element.
            if (sg == null)
            {
                sg = new DesignSeriesGrouping(designer.ReportItem, new SeriesGrouping(), sgc);
                sgc.Add(sg);
            }
            return sg;
        }

        private ChartSeries CreateRealChartSeries()
        {
            ChartSeries newChartSeries = new ChartSeries();
            newChartSeries.DataPoints.Clear();
            newChartSeries.DataPoints.Add(CreateRealDataPoint());
            PageReportModel.Chart chart = designer.DesignTimeChart.ChartDefinition;
            newChartSeries.ValueAxisName = chart.ChartValueAxes.Select(a => a.Axis.Name).FirstOrDefault();
            newChartSeries.Type = chart.Type;
            newChartSeries.Subtype = chart.Subtype;
            return newChartSeries;
        }

        private DataPoint CreateRealDataPoint()
        {
            DataPoint dp = new DataPoint();
            dp.DataValues.Clear();
            dp.DataValues.Add(new GrapeCity.ActiveReports.PageReportModel.DataValue());
            return dp;

        }

        private object GetPropertyValue(string name)
        {
            return properties[name];
        }

        private System.ComponentModel.Design.IDesignerHost host;
        private System.ComponentModel.Design.IDesignerHost DesignerHost
        {
            get
            {
                if (host == null)
                {
                    host = designer.ReportItem.Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
                }
                return host;
            }
        }

        private DesignChartSeries CreateDesignWrapper(ChartSeries target)
        {
            DesignChartSeries designWrapper = DesignerHost.CreateComponent(typeof(DesignChartSeries)) as DesignChartSeries;
            designWrapper.Initialize(designer.ReportItem, target, this);
            return designWrapper;
        }

        #endregion
    }
}
