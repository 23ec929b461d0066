namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows.Forms;
    using ComponentUpdate = Tools.ComponentUpdate;
    using PageReportModel;

    /// <summary>
    /// Represents a collection containing DesignEmbeddedImage objects. 
    /// </summary>
    internal sealed class DesignEmbeddedImageCollection : CollectionBase, IBindingList
    {
        /// <summary>
        /// Gets the name that identifies
        /// the type of the object in the serialized designer. 
        /// </summary>
        public static string MappingName => "DesignEmbeddedImageCollection";

        /// <summary>
        /// The real collection of embeded images.
        /// </summary>
        public EmbeddedImageCollection _realCollection;

        /// <summary>
        /// The parent window.
        /// </summary>
        public IWin32Window _parent;

        /// <summary>
        /// The report this collection is assigned to.
        /// </summary>
        private readonly Report _report;

        /// <summary>
        /// The descriptor used to get the collection.
        /// </summary>
        private readonly PropertyDescriptor _descriptor;

        /// <summary>
        /// Gets the <see cref="Report"/> this collection is assigned to.
        /// </summary>
        public Report Report => _report;

        /// <summary>
        /// Gets the <see cref="PropertyDescriptor"/> used to get the collection.
        /// </summary>
        internal PropertyDescriptor PropertyDescriptor => _descriptor;

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignEmbeddedImageCollection"/> class with the given data.
        /// </summary>
        /// <param name="parent">The parent window.</param>
        /// <param name="report">The report this collection is bound to.</param>
        /// <param name="descriptor">The descriptor used to get the collection.</param>
        /// <param name="embeddedImages">The <see cref="EmbeddedImageCollection"/>.</param>
        /// <param name="masterContentService">The master content service.</param>
        public DesignEmbeddedImageCollection(
            IWin32Window parent,
            Report report,
            PropertyDescriptor descriptor,
            EmbeddedImageCollection embeddedImages,
            IMasterContentService masterContentService)
        {
            // Stored before the checks, so the dialogs shown by the wrappers use this window.
            _parent = parent;
            if (report == null)
            {
                throw new ArgumentNullException("report");
            }

            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            if (masterContentService == null)
            {
                throw new ArgumentNullException(nameof(masterContentService));
            }

            _descriptor = descriptor;
            this._report = report;
            this._realCollection = embeddedImages;
            // A null image collection gives an empty list, but later adds, removes and moves write
            // to the report collection and need it non-null.
            if (embeddedImages != null)
            {
                foreach (EmbeddedImage e in embeddedImages)
                {
                    // Images that come from a master report are read-only, except while the master
                    // itself is being edited.
                    Boolean isReadonly = (masterContentService.GetOwner(e) == ItemOwners.Masters) && !(masterContentService.IsMaster);
                    // Added to InnerList directly so that no OnInsert hooks run and no ListChanged
                    // is raised while loading.
                    InnerList.Add(this.CreateDesignWrapper(e, isReadonly));
                }
            }
        }

        /// <summary>
        /// Updates the real collection with the data from the collection.
        /// </summary>
        private void UpdateRealCollection()
        {
            // Rebuilds the report collection in list order in one update scope; used after a move
            // so the two orders match again.
            using (new ComponentUpdate.ComponentUpdate(_report, _descriptor))
            {
                _realCollection.Clear();
                for (int i = 0; i < List.Count; i++)
                {
                    _realCollection.Add((EmbeddedImage)this[i]);
                }
            }
        }

        /// <summary>
        /// Creates a design wrapper around the given real object.
        /// </summary>
        /// <param name="realObject">Real object.</param>
        /// <param name="isReadonly">Indicates this object is readonly.</param>
        /// <returns>DesignEmbeddedImage object.</returns>
        private DesignEmbeddedImage CreateDesignWrapper(EmbeddedImage realObject, Boolean isReadonly)
        {
            return new DesignEmbeddedImage(_parent, this, realObject, isReadonly);
        }

        /// <summary>
        /// Adds the specified embedded image to the collection.
        /// </summary>
        /// <param name="embeddedImage">Embedded image to add.</param>
        /// <returns>Index of the added embedded image.</returns>
        public int Add(DesignEmbeddedImage embeddedImage)
        {
            using (new ComponentUpdate.ComponentUpdate(_report, _descriptor))
            {
                // The report collection gets the image first, so the List.Add notification arrives
                // after the report already holds it.
                _realCollection.Add((EmbeddedImage)embeddedImage);
            }

            return List.Add(embeddedImage);
        }

        /// <summary>
        /// Removes the specified embedded image from the collection.
        /// </summary>
        /// <param name="embeddedImage">Embedded image to remove.</param>
        public void Remove(DesignEmbeddedImage embeddedImage)
        {
            // Goes through List so OnRemove takes the same index out of the report collection;
            // this relies on both collections having the same order.
            List.Remove(embeddedImage);
        }

        /// <summary>
        /// Moves the given embeddedImage up.
        /// </summary>
        /// <param name="index">embeddedImage's index.</param>
        public void MoveUp(int index)
        {
            // Index 0 has no place above it, so the valid range is 1 to Count - 1.
            if (index <= 0 || index >= Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            object embeddedImage;
            embeddedImage = InnerList[index];
            if (embeddedImage == null)
            {              
                return;
            }

            // The removal and the reinsert both use InnerList, so no ItemDeleted or ItemAdded is
            // raised, and UpdateRealCollection then puts the report collection back in full.
            InnerList.RemoveAt(index);
            InnerList.Insert(index - 1, embeddedImage);

            UpdateRealCollection();
            ListChangedEventHandler handler = _embeddedImageCollectionChanged;
            if (handler != null)
            {
                // Example: moving index 3 up reports new index 2, old index 3.
                handler(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index - 1, index));
            }
        }

        /// <summary>
        /// Moves the given embeddedImage down.
        /// </summary>
        /// <param name="index">embeddedImage's index.</param>
        public void MoveDown(int index)
        {
            // The last item has no place below it, so the valid range is 0 to Count - 2.
            if (index < 0 || index >= Count - 1)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            object embeddedImage;
            embeddedImage = InnerList[index];
            if (embeddedImage == null)
            {                
                return;
            }

            InnerList.RemoveAt(index);
            InnerList.Insert(index + 1, embeddedImage);

            UpdateRealCollection();
            ListChangedEventHandler handler = _embeddedImageCollectionChanged;
            if (handler != null)
            {
                // Example: moving index 1 down reports new index 2, old index 1.
                handler(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index + 1, index));
            }
        }

        /// <summary>
        /// Gets the reference to the DesignEmbeddedImage object 
        /// for the specified index in this collection.
        /// </summary>
        public DesignEmbeddedImage this[int index]
        {
            get
            {
                return List[index] as DesignEmbeddedImage;
            }
        }

        protected override void OnClear()
        {
            // The report collection is cleared before the list, inside one update scope.
            using (new ComponentUpdate.ComponentUpdate(_report, _descriptor))
            {
                _realCollection.Clear();
            }

            base.OnClear();
        }

        protected override void OnRemove(int index, object value)
        {
            // Removes by position, so the report collection must stay in the same order as this
            // list.
            using (new ComponentUpdate.ComponentUpdate(_report, _descriptor))
            {
                _realCollection.RemoveAt(index);
            }

            base.OnRemove(index, value);
        }

        internal void NotifyListItemChanged(DesignEmbeddedImage embeddedImage)
        {
            // A wrapper already removed from the list is ignored, so edits to it raise no
            // notification.
            int index = InnerList.IndexOf(embeddedImage);
            if(index<0)
            {
                return;
            }
            OnListChanged(ListChangedType.ItemChanged, index, -1);
        }

        private void OnListChanged(ListChangedType listChangedType, int newIndex, int oldIndex)
        {
            if (_embeddedImageCollectionChanged != null)
            {
                _embeddedImageCollectionChanged(this, new ListChangedEventArgs(listChangedType, newIndex, oldIndex));
            }
        }

        void IBindingList.AddIndex(PropertyDescriptor property)
        {
            throw new NotSupportedException();
        }

        bool IBindingList.AllowNew
        {
            get { return true; }
        }

        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            throw new NotSupportedException();
        }

        PropertyDescriptor IBindingList.SortProperty
        {
            get { throw new NotSupportedException(); }
        }

        int IBindingList.Find(PropertyDescriptor property, object key)
        {
            throw new NotSupportedException();
        }

        bool IBindingList.SupportsSorting
        {
            get { return false; }
        }

        bool IBindingList.IsSorted
        {
            get { return false; }
        }

        bool IBindingList.AllowRemove
        {
            get { return true; }
        }

        bool IBindingList.SupportsSearching
        {
            get { return false; }
        }

        ListSortDirection IBindingList.SortDirection
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Backing field for ListChanged; every notification in this class reads it.
        /// </summary>
        private ListChangedEventHandler _embeddedImageCollectionChanged;

        public event ListChangedEventHandler ListChanged
        {
            add
            {
                // Lock-free add: keeps retrying the combine until no other thread has swapped the
                // field between read and write.
                ListChangedEventHandler original;
                ListChangedEventHandler oldListChanged = _embeddedImageCollectionChanged;
                do
                {
                    original = oldListChanged;
                    ListChangedEventHandler modified = (ListChangedEventHandler)Delegate.Combine(original, value);
                    oldListChanged = Interlocked.CompareExchange(ref _embeddedImageCollectionChanged, modified, original);
                }
                while (oldListChanged != original);
            }
            remove
            {
                // Same retry loop as add, using Delegate.Remove.
                ListChangedEventHandler original;
                ListChangedEventHandler oldListChanged = _embeddedImageCollectionChanged;
                do
                {
                    original = oldListChanged;
                    ListChangedEventHandler modified = (ListChangedEventHandler)Delegate.Remove(original, value);
                    oldListChanged = Interlocked.CompareExchange(ref _embeddedImageCollectionChanged, modified, original);
                }
                while (oldListChanged != original);
            }
        }

        bool IBindingList.SupportsChangeNotification
        {
            get { return true; }
        }

        void IBindingList.RemoveSort()
        {
            throw new NotSupportedException();
        }

        object IBindingList.AddNew()
        {
            return AddNew();
        }

        public DesignEmbeddedImage AddNew()
        {
            // New rows are always editable; IsNew is true because no image is passed, so
            // cancelling removes the row.
            DesignEmbeddedImage newEmbeddedImage = CreateDesignWrapper(new EmbeddedImage(), false);
            using (new ComponentUpdate.ComponentUpdate(_report, _descriptor))
            {
                // Added to the report right away; an empty row is later removed again by EndEdit
                // or CancelEdit.
                _realCollection.Add((EmbeddedImage)newEmbeddedImage);
            }
            // List.Add raises ItemAdded through OnInsertComplete so the grid shows the new row.
            List.Add(newEmbeddedImage);
            return newEmbeddedImage;
        }

        bool IBindingList.AllowEdit
        {
            get { return true; }
        }

        void IBindingList.RemoveIndex(PropertyDescriptor property)
        {
            throw new NotSupportedException();
        }

        #region CollectionBase Overrides

        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            base.OnSetComplete(index, oldValue, newValue);
            OnListChanged(ListChangedType.ItemChanged, index, -1);
        }

        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            OnListChanged(ListChangedType.ItemAdded, index, -1);
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            OnListChanged(ListChangedType.ItemDeleted, index, -1);
        }

        #endregion
    }
}
