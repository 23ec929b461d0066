using System;
using System.Collections;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Chart
{
    /// <summary>
    /// Represents the class in the ActiveReports Chart control that stores a collection of Legend objects.
    /// </summary> 
    [Serializable]
    [TypeConverter(typeof(GrapeCity.ActiveReports.Chart.InternalC.StdCollectionTypeConverter))]
    [Editor("GrapeCity.ActiveReports.Chart.Win.Editors.LegendsEditor, SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public sealed class LegendsCollection : CollectionBase, IGraphItem, ICloneable
    {
        [NonSerialized]
        private IGraphItem parent;
        private bool isAttachable = true;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public LegendsCollection()
        {
        }

        /// <summary>
        /// Performs deep cloning of collection.
        /// </summary>
        public object Clone()
        {
            LegendsCollection res = new LegendsCollection();
            // Deep copy: each legend is cloned, and Add attaches each clone to the new collection.
            // The parent and Change handlers are not copied.
            foreach (Legend o in this)
                res.Add((Legend)o.Clone());
            return res;
        }

        /// <summary>
        /// Occurs when the collection changes.
        /// </summary>
        public event EventHandler Change;

        /// <summary>
        /// Indicates if object may acquire references to other objects and
        /// contains references to this object. This property is used to detect
        /// cyclic references.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        bool IGraphItem.IsAttachable
        {
            get
            {
                return this.isAttachable;
            }
            set
            {
                this.isAttachable = value;
            }
        }

        /// <summary>
        /// Gets a reference to the parent object
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        IGraphItem IGraphItem.Parent
        {
            get
            {
                return parent;
            }
        }

        /// <summary>
        /// Sets a reference to the parent object
        /// </summary>
        void IGraphItem.AttachParent(IGraphItem parent)
        {
            // When the collection is not attachable, the parent stays unchanged and no dirty
            // notification is raised.
            if (!this.isAttachable)
                return;
            this.parent = parent;
            ((IGraphItem)this).IsDirty = true;
        }

        /// <summary>
        /// Indicates whether a chart should be redrawn.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        bool IGraphItem.IsDirty
        {
            get
            {
                // Always reports dirty; the setter only passes a true value up to the parent and
                // to Change subscribers.
                return true;
            }
            set
            {
                if (value && parent != null)
                    parent.IsDirty = true;
                if (value && this.Change != null)
                    this.Change(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the Legend instance by its index.
        /// </summary>
        public Legend this[int index]
        {
            get
            {
                return (Legend)List[index];
            }
            set
            {
                // The list assignment already attaches the new legend through the CollectionBase
                // hooks; attaching again here repeats it.
                List[index] = value;
                ((IGraphItem)value).AttachParent(this);
            }
        }

        /// <summary>
        /// Gets the Legend instance by its name.
        /// </summary>
        public Legend this[string legendName]
        {
            get
            {
                // Linear search returning the first legend with that name, or null if there is
                // none; duplicate names hide later entries.
                foreach (Legend l in List)
                    if (l.Name == legendName) return l;
                return null;
            }
        }

        /// <summary>
        /// Adds the Legend instance to the collection.
        /// </summary>
        public int Add(Legend value)
        {
            return List.Add(value);
        }

        /// <summary>
        /// Adds the specified Legend instances to the collection.
        /// </summary>
        public void AddRange(Legend[] range)
        {
            // Null or empty input returns early without fixing references.
            if (range == null)
                return;
            if (range.Length == 0)
                return;

            foreach (Legend l in range)
                Add(l);

            // Cross-object references are fixed once after the whole range is added, and only in
            // design mode.
            ISharpGraph control = ParentControl;
            if (control != null)
                if (control.IsDesignMode)
                    control.FixReferences();
        }

        /// <summary>
        /// Indicates whether the specified object is in the collection. 
        /// </summary>
        public bool Contains(Legend value)
        {
            return List.Contains(value);
        }

        /// <summary>
        /// Copies items in the collection to the specified array. 
        /// </summary>
        public void CopyTo(Legend[] array, int index)
        {
            List.CopyTo(array, index);
        }

        /// <summary>
        /// Gets an integer value that represents the position of the specified instance in the collection.
        /// </summary>
        public int IndexOf(Legend value)
        {
            return List.IndexOf(value);
        }

        /// <summary>
        /// Inserts an object to the specified location in the collection.
        /// </summary>
        public void Insert(int index, Legend value)
        {
            List.Insert(index, value);
        }

        /// <summary>
        /// Removes the specified object from the collection.
        /// </summary>
        public void Remove(Legend value)
        {
            // Removing a legend that is not in the collection does nothing.
            if (List.Contains(value))
            {
                List.Remove(value);
                ((IGraphItem)this).IsDirty = true;
            }
        }

        /// <summary>
        /// Every insert path (Add, Insert, indexer) runs through here, attaching the legend and, if
        /// its DockArea was never set, docking it to the first chart area of the parent control.
        /// </summary>
        protected override void OnInsertComplete(int index, object value)
        {
            Legend legend = (Legend)value;
            ((IGraphItem)legend).AttachParent(this);

            ISharpGraph control = ParentControl;
            if (control != null)
            {
                if (!legend.dockAreaSetExplicitly)
                {
                    ChartArea defaultArea = control.ChartAreas.Count > 0 ? control.ChartAreas[0] : null;
                    if (defaultArea != null)
                        legend.DockArea = defaultArea;
                }
            }
        }

        protected override void OnClear()
        {
            // Outside design mode, or with no parent control, references that point to each legend
            // are cleared before the list empties.
            if (ParentControl == null || !ParentControl.IsDesignMode)
                foreach (Item o in this)
                    o.ClearIngoingReferences();
            base.OnClear();
        }

        protected override void OnClearComplete()
        {
            ((IGraphItem)this).IsDirty = true;
            base.OnClearComplete();
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            ((IGraphItem)this).IsDirty = true;
            ((Legend)value).ClearIngoingReferences();
            base.OnRemoveComplete(index, value);
        }

        internal ISharpGraph ParentControl
        {
            get
            {
                // A parent control exists only when the parent is a SharpGraphPropertyHolder;
                // otherwise this is null and the design-time steps are skipped.
                SharpGraphPropertyHolder holder = parent as SharpGraphPropertyHolder;
                return holder != null ? holder.control : null;
            }
        }

        /// <summary>
        /// Returns a value indicating whether this instance is equal to a specified object.
        /// </summary>
        /// <param name="obj">A reference to a LegendsCollection object.</param>
        /// <returns>True if the arguments are equal; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            if (obj is LegendsCollection)
            {
                LegendsCollection second = (LegendsCollection)obj;
                if (this.Count != second.Count) return false;
                // Equal means the same count and pairwise Equals in the same order.
                for (int i = 0; i < this.Count; i++)
                    if (!this[i].Equals(second[i])) return false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>Returns the hash code for this instance.</returns>
        public override int GetHashCode()
        {
            // A constant hash keeps equal collections with equal hashes.
            return 0;
        }

    }
}
