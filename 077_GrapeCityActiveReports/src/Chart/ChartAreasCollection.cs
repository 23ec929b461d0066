using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Permissions;
using GrapeCity.ActiveReports.Chart.Win;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Represents collection of ChartArea objects.
	/// </summary>
    [
    Serializable,
    TypeConverter(typeof(InternalC.StdCollectionTypeConverter)),
    Editor("GrapeCity.ActiveReports.Chart.Win.Editors.ChartAreasEditor, SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",
		"System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")
    ]
    public sealed class ChartAreasCollection : CollectionBase, IGraphItem, IComponentsList, ICloneable, IDisposable
    {
        [NonSerialized]
        IGraphItem parent = null;
        private bool isAttachable = true;
        private EventHandler changeHandler;
		/// <summary>
		/// Creates new instance of ChartAreasCollection.
		/// </summary>
		public ChartAreasCollection() { }

        /// <summary>
        /// Make a copy of current object.
        /// </summary>
        /// <returns>Returns a copy of current object.</returns>
        public Object Clone()
        {
            ChartAreasCollection result = new ChartAreasCollection();
            foreach (ChartArea ca in this)
                result.Add((ChartArea)ca.Clone());

            return result;
        }

        /// <summary>
        /// Handles "Any Property is Changed" event.
        /// </summary>
        public event EventHandler Change
        {
            add
            {
				// Lock-free combine: the handler is swapped in only if no other thread changed it
				// in the meantime, and the loop retries otherwise.
				EventHandler current = changeHandler;
				EventHandler comparand;
				do
				{
					comparand = current;
					EventHandler newval = (EventHandler) Delegate.Combine( comparand, value );
					current = System.Threading.Interlocked.CompareExchange( ref changeHandler, newval, comparand );
				} while (!Object.ReferenceEquals( current, comparand ));
            }
            remove
            {
				EventHandler current = changeHandler;
				EventHandler comparand;
				do
				{
					comparand = current;
					EventHandler newval = (EventHandler) Delegate.Remove( comparand, value );
					current = System.Threading.Interlocked.CompareExchange( ref changeHandler, newval, comparand );
				} while (!Object.ReferenceEquals( current, comparand ));
            }
        }

        #region IGraphItem Members

        /// <summary>
		/// Determines if the item can be attached to another parent.
		/// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		bool IGraphItem.IsAttachable
		{
			get { return this.isAttachable; }
			set { this.isAttachable = value; }
		}

		/// <summary>
		/// Item's parent
		/// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        IGraphItem IGraphItem.Parent
        {
            get { return this.parent; }
        }

        /// <summary>
        /// Attaches parent to the item.
        /// </summary>
        /// <param name="parent">Parent</param>
        void IGraphItem.AttachParent(IGraphItem parent)
        {
            // A non-attachable collection ignores reparenting and does not raise a change.
            if (!this.isAttachable) return;
            this.parent = parent;
            ((IGraphItem)this).IsDirty = true;
        }

        /// <summary>
        /// Signals if the item has been changed.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		bool IGraphItem.IsDirty
        {
			// Always reads false; setting true only forwards dirtiness to the parent and raises
			// Change, and setting false does nothing.
			get { return false; }
            set
            {
                if (value && null != parent) parent.IsDirty = true;
                if (value && changeHandler != null) changeHandler(this, EventArgs.Empty);
            }
        }

        #endregion

        /// <summary>
		/// Gets of sets areas according to their indexes.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <returns>ChartArea.</returns>
        public ChartArea this[int index]
        {
            get
            {
                return (ChartArea)List[index];
            }
            set
            {
                // The indexer setter attaches the parent itself because CollectionBase's set path
                // does not run OnInsertComplete.
                List[index] = value;
				((IGraphItem)value).AttachParent( this );
            }
        }

        /// <summary>
        /// Gets areas according to their names.
        /// </summary>
        /// <param name="chartAreaName">Area name.</param>
        /// <returns>ChartArea.</returns>
        public ChartArea this[string chartAreaName]
        {
            get
            {
                // Returns the first area with a matching name, or null if none matches; names are
                // not required to be unique.
                foreach (ChartArea item in List)
                    if (item.Name == chartAreaName)
                        return item;
                return null;
            }
        }

        /// <summary>
        /// Adds area at the end of a list.
        /// </summary>
        /// <param name="value">ChartArea.</param>
        /// <returns>ChartArea index.</returns>
		public int Add( ChartArea value )
		{
			return List.Add( value );
		}

		/// <summary>
		/// Adds multiple areas to the end of a list.
		/// </summary>
		/// <param name="areas">Areas to be added</param>
		public void AddRange( ChartArea[] areas )
		{
			if (null == areas)
				return;
			// Design-mode references are fixed once after the whole batch, not once per item.
			if (areas.Length == 0) return;
			foreach (ChartArea area in areas)
				this.Add( area );
			ISharpGraph owner = this.ParentControl;
			if (owner != null && owner.IsDesignMode)
				owner.FixReferences();
		}

        /// <summary>
        /// Determines if the value is within a collection.
        /// </summary>
        /// <param name="value">ChartArea</param>
        /// <returns>True - value is within a collection, false - not.</returns>
		public bool Contains( ChartArea value )
		{
			return List.Contains( value );
		}

        /// <summary>
        /// Copy to array method.
        /// </summary>
        /// <param name="array">Array.</param>
        /// <param name="index">Index.</param>
        public void CopyTo( ChartArea[] array, int index )
		{
			List.CopyTo( array, index );
		}

		/// <summary>
        /// Determines the index of the item.
        /// </summary>
        /// <param name="value">ChartArea.</param>
        /// <returns>Index.</returns>
		public int IndexOf( ChartArea value )
		{
			return List.IndexOf( value );
		}

        /// <summary>
        /// Inserts in colleciton an item with a particular value.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="value">Item value.</param>
		public void Insert(int index, ChartArea value)
		{
			List.Insert( index, value );
		}

		/// <summary>
		/// Removes an item from a collection.
		/// </summary>
		/// <param name="value">Item.</param>
		public void Remove(ChartArea value)
		{
			// Removing an area that is not in the collection does nothing and raises no change.
			if (List.Contains( value ) == true)
			{
				List.Remove( value );
                ((IGraphItem)this).IsDirty = true;
			}
		}

        /// <summary>
        /// Handles the event when item has been inserted in the list.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="value">Value.</param>
		protected override void OnInsertComplete(int index, Object value)
		{
            ((IGraphItem)(ChartArea)value).AttachParent(this);
			ISharpGraph ctlr = this.ParentControl;
			if (ctlr != null)
			{
				// The grid grows by one step per insert, and only when it has fewer cells than
				// areas.
				if ((null != ctlr.GridLayout) && (ctlr.GridLayout.Size < this.Count))
					ctlr.GridLayout.IncreaseSize();
			}
		}

        /// <summary>
        /// Handles event when the list is cleared.
        /// </summary>
		protected override void OnClearComplete()
		{
            ((IGraphItem)this).IsDirty = true;

			base.OnClearComplete();
		}

		/// <summary>
		/// Handles event when item has been removed from the list.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="value">Value.</param>
		protected override void OnRemoveComplete(int index, Object value)
		{
            ((IGraphItem)this).IsDirty = true;			

			// Dirtiness is raised before the grid shrinks and before the removed area's references
			// are cleared.
			TryToDecreaseGridLayout();

            ((ChartArea)value).ClearIngoingReferences();
			
			base.OnRemoveComplete(index, value);
		}

		internal void TryToDecreaseGridLayout()
		{
			ISharpGraph ctlr = this.ParentControl;
			if (ctlr != null)
			{
				// The grid shrinks by one step, and only when it has more cells than areas.
				if ((null != ctlr.GridLayout) && (ctlr.GridLayout.Size > this.Count))
					ctlr.GridLayout.DecreaseSize();
			}
		}

        #region IDisposable Members

        /// <summary>
        /// Detaches and disposes all areas.
        /// </summary>
        public void Dispose()
        {
            foreach (ChartArea ca in this)
            {
                ((IGraphItem)ca).AttachParent(null);
                ca.Dispose();
            }
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
		/// Clear method.
		/// </summary>
		public new void Clear()
		{
            // In design mode incoming references are kept when clearing; otherwise each area's
            // references are cleared before the list is emptied.
            if (null == this.ParentControl || false == this.ParentControl.IsDesignMode)
            {
                foreach (Item x in this) x.ClearIngoingReferences();
            }
			base.Clear();
		}
        
        /// <summary>
        /// Unlike the public Clear, this always clears references, detaches each area and disposes
        /// it before emptying the list.
        /// </summary>
        void IComponentsList.Clear()
		{
			foreach (ChartArea ca in this)
			{
				ca.ClearIngoingReferences();
				((IGraphItem)ca).AttachParent(null);
				ca.Dispose();
			}
			base.Clear();
		}

        #region Branching, Parents, Items

        internal ISharpGraph ParentControl
        {
            get
            {
                // Resolves to a control only when the parent is a SharpGraphPropertyHolder; any
                // other parent, or none, yields null, which turns off grid resizing and
                // design-mode fixes.
                SharpGraphPropertyHolder p = this.parent as SharpGraphPropertyHolder;
                if (null == p) return null;
                return p.control;
            }
        }
        #endregion
    }
}
