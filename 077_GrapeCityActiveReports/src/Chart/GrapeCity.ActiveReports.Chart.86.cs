using System;
using System.Collections;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Chart
{
    /// <summary>
    /// Collection of <see cref="Title"/> objects. May be attached to the <see cref="SharpGraph"/>.
    /// </summary>
    [TypeConverter(typeof(GrapeCity.ActiveReports.Chart.InternalC.StdCollectionTypeConverter))]
    [Serializable]
    [Editor("GrapeCity.ActiveReports.Chart.Win.Editors.ComponentlessCollectionEditor, SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public sealed class TitlesCollection : CollectionBase, IGraphItem, ICloneable
    {
        # region Attaching/detaching logics
        
        /// <summary>
        /// Not serialized, so a deserialized collection has no parent until AttachParent runs
        /// again.
        /// </summary>
        [NonSerialized()]
        private IGraphItem parent;
        
        private EventHandler Change_Fld;
        
        /// <summary>
        /// Max count of "number" part in default name, i.e. names are never longer,
        /// don't use "if (this[...] != null)" count more than this count.
        /// </summary>
        private const int MAX_NAME_COUNT = 1000;
        
        private bool isAttachable = true;
        
        /// <summary>
        /// Initializes new instance of the TitlesCollection class.
        /// </summary>
        public TitlesCollection()
        {
        }
        
        /// <summary>
        /// Returns a copy of this <see cref="TitlesCollection"/>.
        /// </summary>
        public object Clone()
        {
            TitlesCollection tc = new TitlesCollection();
            foreach (Title t in this)
            {
                tc.Add((Title)t.Clone());
            }
            return tc;
        }

        /// <summary>
        /// Occurs when some titles are added or removed from this collection.
        /// </summary>
        internal event EventHandler Change
        {
            add
            {
                EventHandler curMethod;
                // Lock-free subscribe: the delegate is combined and swapped in with
                // CompareExchange, and the loop repeats if another thread changed the field in
                // between.
                System.Threading.Thread.MemoryBarrier();
                
                // method is being replaced until success
                // if some other thread succeded, repeat the same
                do
                {
                    curMethod = this.Change_Fld;
                    System.Threading.Thread.MemoryBarrier();
                }
                while (System.Threading.Interlocked.CompareExchange(ref this.Change_Fld, ((EventHandler)(System.Delegate.Combine(this.Change_Fld, value))), curMethod) != curMethod);
            }

            remove
            {
                EventHandler curMethod;
                System.Threading.Thread.MemoryBarrier();
                
                // method is being replaced until success
                // if some other thread succeded, repeat the same
                do
                {
                    curMethod = this.Change_Fld;
                    System.Threading.Thread.MemoryBarrier();
                }
                while (System.Threading.Interlocked.CompareExchange(ref this.Change_Fld, ((EventHandler)(System.Delegate.Remove(this.Change_Fld, value))), curMethod) != curMethod);
            }
        }

        /// <summary>
        /// Sets a value indicating whether this object or its descendants can be attached to parent objects or not.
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
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        IGraphItem IGraphItem.Parent
        {
            get
            {
                return this.parent;
            }
        }
        
        void IGraphItem.AttachParent(IGraphItem parent)
        {
            // When attaching is turned off, the parent stays as it was and no dirty notification
            // is raised.
            if (!this.isAttachable)
            {
                return;
            }
            this.parent = parent;
            ((IGraphItem)this).IsDirty = true;
        }

        /// <summary>
        /// Sets and returns a value indicating whether this item should be refreshed or not.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        bool IGraphItem.IsDirty
        {
            get
            {
                // Always reports dirty, so any owner that checks this always rebuilds the titles.
                return true;
            }
            set
            {
                // Setting true passes the dirty state up to the parent and raises Change. Setting
                // false does nothing.
                if (value && this.parent != null)
                {
                    this.parent.IsDirty = true;
                }

                if (value && this.Change_Fld != null)
                {
                    this.Change_Fld(this, EventArgs.Empty);
                }
            }
        }
        #endregion
        
        /// <summary>
        /// Gets or sets Title at some index.
        /// </summary>
        public Title this[int index]
        {
            get
            {
                return ((Title)(this.List[index]));
            }
            set
            {
                // The list setter runs OnSetComplete, which already names and attaches the title,
                // so this attach happens a second time.
                this.List[index] = value;
                ((IGraphItem)value).AttachParent(this);
            }
        }
        
        /// <summary>
        /// Gets or sets Title with specified name.
        /// </summary>
        public Title this[string titleName]
        {
            get
            {
                foreach (var t in this.List)
                {
                    // Returns the first match by exact, case-sensitive name, or null. Read-only:
                    // there is no setter despite the summary.
                    if (((Title)t).Name == titleName)
                    {
                        return (Title)t;
                    }
                }

                return null;
            }
        }
        
        /// <summary>
        /// Adds title to the collection.
        /// </summary>
        /// <param name="value">Title to add.</param>
        /// <returns>Position where Title has been added.</returns>
        public int Add(Title value)
        {
            // Naming, attaching and docking happen in OnInsertComplete, which the list runs for
            // Add and Insert.
            return ((int)(this.List.Add(value)));
        }
        
        public void AddRange(Title[] value)
        {
            // A null or empty array adds nothing.
            if (value != null)
            {
                if (value.Length != 0)
                {
                    foreach (var t in value)
                    {
                        this.Add(t);
                    }
                }
            }
        }
        
        public bool Contains(Title value)
        {
            return this.List.Contains(value);
        }
        
        public void CopyTo(Title[] array, int index)
        {
            this.List.CopyTo(array, index);
        }
        
        public int IndexOf(Title value)
        {
            return this.List.IndexOf(value);
        }
        
        public void Insert(int index, Title value)
        {
            this.List.Insert(index, value);
        }
        
        public void Remove(Title value)
        {
            // Removing a title that is not in the list is ignored. When it is there,
            // OnRemoveComplete already marks the collection dirty, so the change is signalled
            // twice.
            if (this.List.Contains(value))
            {
                this.List.Remove(value);
                ((IGraphItem)this).IsDirty = true;
            }
        }
        
        /// <summary>
        /// Processes title which has just been inserted.
        /// </summary>
        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            var t = (Title)newValue;
            // The name is fixed before attaching. Setting it while still detached skips Title's
            // uniqueness check against the collection.
            this.CheckName(t);
            ((IGraphItem)t).AttachParent(this);
        }

        /// <summary>
        /// Processes title which has just been inserted.
        /// </summary>
        protected override void OnInsertComplete(int index, object value)
        {
            var t = (Title)value;
            this.CheckName(t);
            ((IGraphItem)t).AttachParent(this);

            // Docking only happens when the collection belongs to a chart control through a
            // SharpGraphPropertyHolder.
            var ctrl = this.ParentControl;
            if (ctrl != null)
            {
                // Dock to the first ChartArea if existing (if not specified xml/serialized explicitly).
                if (!t.dockAreaSetExplicitly)
                {
                    // With no chart areas the title is left undocked.
                    var ca = ctrl.ChartAreas.Count > 0 ? ctrl.ChartAreas[0] : null;
                    if (ca != null)
                    {
                        t.DockArea = ca;
                        return;
                    }
                }
                else if (ctrl.IsDesignMode && t.DockArea != null && !ctrl.ChartAreas.Contains(t.DockArea))
                {
                    t.DockArea = ctrl.ChartAreas[t.DockArea.Name];
                }
            }
        }

        private void CheckName(Title t)
        {
            // Only empty or whitespace names get a default. A given name is not checked for
            // duplicates here.
            if (t.Name == null || t.Name.Trim().Length == 0)
            {
                for (int i = 1; i < MAX_NAME_COUNT; ++i)
                {
                    var name = "Title" + i;
                    // Finds the lowest free number. With Title1 and Title3 taken, the new title
                    // gets Title2.
                    if (this[name] == null)
                    {
                        t.Name = name;
                        return;
                    }
                }

                throw new ArgumentException("Name should be unique", "Name");
            }
        }
        
        /// <summary>
        /// Processes removing of some title from parent.
        /// </summary>
        protected override void OnClearComplete()
        {
            ((IGraphItem)this).IsDirty = true;
            base.OnClearComplete();
        }

        /// <summary>
        /// Processes removing of some title from parent.
        /// </summary>
        protected override void OnRemoveComplete(int index, object value)
        {
            ((IGraphItem)this).IsDirty = true;
            base.OnRemoveComplete(index, value);
        }
        
        internal void CheckValidity()
        {
            // Linear search on every call, so the check is quadratic in the number of titles. Two
            // null names also count as a duplicate.
            System.Collections.ArrayList names = new System.Collections.ArrayList();
            foreach (object i in this)
            {
                string nm = ((Title)i).Name;
                if (names.Contains(nm))
                {
                    throw new ArgumentException(
                        string.Format(GrapeCity.ActiveReports.Chart.Globalization.strings.ExceptionNonUniqueName, "Title", nm),
                        "Name");
                }

                names.Add(nm);
            }
        }

        internal ISharpGraph ParentControl
        {
            get
            {
                // Any other kind of parent, or none, gives null, and OnInsertComplete then skips
                // docking.
                SharpGraphPropertyHolder pholder = this.parent as SharpGraphPropertyHolder;
                if (pholder != null)
                {
                    return pholder.control;
                }
                return null;
            }
        }
    }
}
