using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using EditorAttribute = System.ComponentModel.EditorAttribute;
using TypeConverterAttribute = System.ComponentModel.TypeConverterAttribute;

using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart
{
    /// <summary>
    ///    Represents a collection of <see cref="Series"/> objects.
    /// </summary>
    [TypeConverterAttribute(typeof(GrapeCity.ActiveReports.Chart.InternalC.StdCollectionTypeConverter))]
    [Serializable]
    [EditorAttribute(
        "GrapeCity.ActiveReports.Chart.Win.Editors.ComponentlessCollectionEditor, SOLDENIX.ActiveReports.Chart.Win, Version=18.0.5.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",
        "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"
    )]
    public sealed class SeriesCollection : System.Collections.CollectionBase, IGraphItem, ICloneable
    {
        [NonSerialized]
        private IGraphItem _parent;
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event XYValueChangedEventHandler SeriesCollectionChangedHandler;

        private const int MAX_NAME_COUNT = 1000;

        bool _isAttachable = true;
        /// <summary>
        /// Creates a new instance of the <see cref="SeriesCollection"/> class.
        /// </summary>
        public SeriesCollection()
            : base()
        {
        }

        /// <summary>
        /// Gets a copy of the current SeriesCollection.
        /// </summary>
        /// <returns>A copy of the current SeriesCollection.</returns>
        public object Clone()
        {
            SeriesCollection newColl = new SeriesCollection();
            foreach (Series item in this)
            {
                newColl.Add((Series)item.Clone());
            }
            return newColl;
        }

        /// <summary>
        /// Represents a method that will handle the changing of Series.
        /// </summary>
        internal event System.EventHandler Changed;

        /// <summary>
        /// Indicates wether the object is attached or not.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        bool IGraphItem.IsAttachable
        {
            get { return _isAttachable; }
            set { _isAttachable = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        IGraphItem IGraphItem.Parent
        {
            get { return this._parent; }
        }

        /// <summary>
        /// A collection whose IsAttachable is false keeps its current parent and raises no change.
        /// </summary>
        void IGraphItem.AttachParent(IGraphItem parent)
        {
            if (!this._isAttachable)
                return;
            this._parent = parent;
            ((IGraphItem)this).IsDirty = true;
        }

        /// <summary>
        /// The getter always reports dirty. Setting true bubbles the flag to the parent and raises
        /// Changed, while setting false does nothing.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        bool IGraphItem.IsDirty
        {
            get { return true; }
            set
            {
                if (value)
                {
                    if (this._parent != null)
                        this._parent.IsDirty = true;
                    if (this.Changed != null)
                        this.Changed((object)this, System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        ///    Sets or retrieves the <see cref="Series"/> at the specified Index.
        /// </summary>
        public Series this[int index]
        {
            get { return (Series)this.List[index]; }
            set { this.List[index] = value; }
        }

        /// <summary>
        /// Runs after an indexer assignment replaces an item. The new series is named and attached
        /// like an inserted one, but it is not tied to a chart area or legend and its ValueChanged
        /// event is not hooked.
        /// </summary>
        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            checkReferences((Series)newValue);
            ((IGraphItem)newValue).AttachParent((IGraphItem)this);
        }

        /// <summary>
        /// Gives a series with a null, empty or whitespace-only name the first free name built from
        /// a resource prefix plus an index from 1 to 999, so every series in the collection has a
        /// non-blank name. Throws ArgumentException when all 999 candidates are taken.
        /// </summary>
        private void checkReferences(Series series)
        {
            // A null name enters the loop body directly, and the body always returns or throws, so
            // Trim is never called on a null name.
            for (string s1 = series.Name; s1 == null || series.Name.Trim().Length == 0; s1 = series.Name.Trim())
            {
                for (int index = 1; index < SeriesCollection.MAX_NAME_COUNT; ++index)
                {
                    string str = ResourceStringTable.GetResourceString(22823) + index.ToString();
                    // The free-name test uses the string indexer, which compares names exactly, so
                    // a candidate is taken only when no series already carries it.
                    if (this[str] == null)
                    {
                        series.Name = str;
                        return;
                    }
                }
                throw new ArgumentException(ResourceStringTable.GetResourceString(22844), ResourceStringTable.GetResourceString(22726));
            }
        }

        /// <summary>
        ///    Retrieves the Series with the specified Name. If the specified
        ///    Series name cannot be found, this method returns a null reference.
        /// </summary>
        public Series this[string seriesName]
        {
            get
            {
                foreach (Series series in List)
                {
                    if (series.Name == seriesName)
                        return series;
                }
                return null;
            }
        }

        /// <summary>
        ///    Adds a <see cref="Series"/> to the end of the 
        ///    <see cref="SeriesCollection"/>.
        /// </summary>
        public int Add(Series value)
        {
            return this.List.Add((object)value);
        }

        /// <summary>
        /// Adds an array to the end of the <see cref="SeriesCollection"/>.
        /// </summary>
        public void AddRange(Series[] value)
        {
            if (value != null)
            {
                if (value.Length > 0)
                {
                    foreach (Series i in value)
                    {
                        this.Add(i);
                    }
                }
            }

            var graph = this.HostGraph;
            if (graph != null)
            {
                if (graph.IsDesignMode)
                {
                    (graph).FixReferences();
                }
            }
        }

        /// <summary>
        ///    Determines whether a specified <see cref="Series"/> is in 
        ///    the <see cref="SeriesCollection"/>.
        /// </summary>
        public bool Contains(Series value)
        {
            return this.List.Contains((object)value);
        }

        /// <summary>
        ///   Copies the elements of the <see cref="SeriesCollection"/> to the 
        ///   specified one-dimensional array, starting at the specified 
        ///   index.
        /// </summary>
        public void CopyTo(Series[] array, int index)
        {
            this.List.CopyTo((Array)array, index);
        }

        /// <summary>
        ///    Gets the index in the SeriesCollection of the specified Series.
        /// </summary>
        public int IndexOf(Series value)
        {
            return this.List.IndexOf((object)value);
        }

        /// <summary>
        ///    Inserts an element into the <see cref="SeriesCollection"/> 
        ///    at the specified index.
        /// </summary>
        public void Insert(int index, Series value)
        {
            this.List.Insert(index, (object)value);
        }

        /// <summary>
        ///    Removes a Series from the <see cref="SeriesCollection"/>.
        /// </summary>
        public void Remove(Series value)
        {
            if (!this.List.Contains((object)value))
                return;
            this.List.Remove((object)value);
            ((IGraphItem)this).IsDirty = true;
        }

        /// <summary>
        /// Each series added through Add, Insert or AddRange gets a name if it has none, is
        /// attached to this collection and takes the host chart's first area and first legend
        /// unless they were set on it explicitly. Its ValueChanged events are forwarded through
        /// SeriesCollectionChangedHandler.
        /// </summary>
        protected override void OnInsertComplete(int index, object value)
        {
            var series = (Series)value;
            this.checkReferences(series);
            ((IGraphItem)series).AttachParent((IGraphItem)this);

            ISharpGraph graph = this.HostGraph;
            if (graph != null)
            {
                // Only index 0 is used, and with no areas or legends the series keeps its current
                // area or legend.
                ChartArea chartArea = graph.ChartAreas.Count > 0 ? graph.ChartAreas[0] : null;
                Legend legend = graph.Legends.Count > 0 ? graph.Legends[0] : null;

                if (!series.chartAreaSetExplicitly && chartArea != null)
                    series.ChartArea = chartArea;

                if (!series.legendSetExplicitly)
                {
                    if (legend != null)
                    {
                        series.Legend = legend;
                    }
                }
            }

            if (series != null)
                series.ValueChanged += new XYValueChangedEventHandler(OnSeriesValueChanged);
        }

        private void OnSeriesValueChanged(object sender, XYVAlueChangedEventArgs e)
        {
            if (this.SeriesCollectionChangedHandler != null)
                this.SeriesCollectionChangedHandler(sender, e);
        }

        private IList deleteList;

        /// <summary>
        /// The removed items are snapshotted before the base class empties the inner list. The
        /// snapshot is dropped again once the clear completes.
        /// </summary>
        protected override void OnClear()
        {
            this.deleteList = (IList)InnerList.Clone();
            base.OnClear();
        }

        protected override void OnClearComplete()
        {
            if (this.deleteList != null)
            {
                foreach (Series s in this.deleteList)
                    s.ValueChanged -= new XYValueChangedEventHandler(OnSeriesValueChanged);
            }
            this.deleteList = null;
            ((IGraphItem)this).IsDirty = true;
            base.OnClearComplete();
        }

        /// <summary>
        /// After a removal the remaining names must still be unique. If the check fails, the exception
        /// is rethrown and the base class puts the series back at its old index, which restores the
        /// earlier contents for the caller.
        /// </summary>
        protected override void OnRemoveComplete(int index, object value)
        {
            try
            {
                this.ValidateSeriesNames();
                ((IGraphItem)this).IsDirty = true;
                base.OnRemoveComplete(index, value);
                Series s = (Series)value;
                if (s != null)
                    s.ValueChanged -= new XYValueChangedEventHandler(OnSeriesValueChanged);
            }
            catch (ArgumentException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Releases resources.
        /// </summary>
        public void Dispose()
        {
            foreach (Series ser in this)
            {
                ((IGraphItem)ser).AttachParent(null);
                ser.Dispose();
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Rebinds every other series whose ItemsTimeInterval contains the given series.
        /// </summary>
        internal void RefreshReferencesTo(Series series)
        {
            foreach (Series var in this)
            {
                if (var != series && var.ItemsTimeInterval.Contains(series))
                {
                    var.UpdateBindGeneration(false);
                }
            }
        }

        /// <summary>
        /// Throws ArgumentException on the first duplicate name, with null counted as a name. It
        /// then walks up the parent chain to the root, and if that root is a property holder with a
        /// control, each of that control's series rechecks its own properties.
        /// </summary>
        internal void ValidateSeriesNames()
        {
            HashSet<string> set = new HashSet<string>();
            foreach (var item in this)
            {
                var name = ((Series)item).Name;
                if (set.Contains(name))
                    throw new System.ArgumentException(string.Format(GrapeCity.ActiveReports.Chart.Globalization.strings.boee, ResourceStringTable.GetResourceString(22747), name), ResourceStringTable.GetResourceString(22738));
                set.Add(name);
            }

            var parent = this as IGraphItem;
            while (parent.Parent != null)
                parent = parent.Parent;

            var ptp = parent as SharpGraphPropertyHolder;
            if (ptp?.control != null)
            {
                foreach (Series series in ptp.control.Series)
                {
                    series.CheckPropertiesValidity();
                }
            }
        }

        /// <summary>
        /// Null unless the direct parent is a SharpGraphPropertyHolder, so a collection that is not
        /// attached to a chart skips the area, legend and reference fix-ups.
        /// </summary>
        internal ISharpGraph HostGraph => this._parent is SharpGraphPropertyHolder holder ? holder.control : null;

        /// <summary>
        /// Two collections are equal when they have the same count and pairwise equal series in the
        /// same order.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is SeriesCollection eq)
            {
                SeriesCollection other = (SeriesCollection)obj;
                if (Count != other.Count)
                    return false;
                for (int i = 0; i < Count; i++)
                {
                    if (!this[i].Equals(other[i]))
                        return false;
                }
                return true;
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// A constant hash keeps equal collections hashing alike even though their contents can
        /// change, at the cost of every collection sharing one bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return 1;
        }
    }
}
