using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Chart.InternalC;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Class that manages the collection of ChartArea objects.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(StdCollectionTypeConverter))]
	[Editor("GrapeCity.ActiveReports.Chart.Win.Editors.ChartAreasEditor, SOLDENIX.ActiveReports.Chart.Win, Version=18.0.5.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]

	public sealed class ChartAreasCollection : CollectionBase, IGraphItem, ICloneable, IDisposable, IComponentsList
	{
		#region Private/Internal Fields

		//parent
		[NonSerialized]
		private IGraphItem parent;
		private EventHandler change;

		private bool isAttachable = true;
		#endregion

		/// <summary>
		/// Creates a new ChartAreasCollection object.
		/// </summary>
		public ChartAreasCollection()
		{
		}

		/// <summary>
		/// Returns copy of this ChartAreasCollection.
		/// </summary>
		/// <returns>Returns a copy of this ChartAreasCollection.</returns>
		public object Clone()
		{
			// Deep copy: each area is cloned. The clone starts with no parent and no Change
			// subscribers, and adding areas attaches them to the clone through OnInsertComplete.
			ChartAreasCollection clone = new ChartAreasCollection();
			foreach (ChartArea area in this)
			{
				clone.Add( (ChartArea)area.Clone() );
			}
			return clone;
		}

		/// <summary>
		/// Occurs when the collection changes.
		/// </summary>
		public event EventHandler Change
		{
			add
			{
				EventHandler handler1 = this.change;
				EventHandler handler2;
				do
				{
					handler2 = handler1;
					EventHandler handler3 = (EventHandler) System.Delegate.Combine(handler2, value);
					// Lock-free subscribe: CompareExchange stores the combined delegate only if no
					// other thread changed the field since it was read; otherwise the loop retries
					// with the newer value, so concurrent subscriptions are not lost.
					handler1 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.change, handler3, handler2);
				}
				while (handler1 != handler2);
			}
			remove
			{
				EventHandler handler1 = this.change;
				EventHandler handler2;
				do
				{
					handler2 = handler1;
					EventHandler handler3 = (EventHandler) System.Delegate.Remove(handler2, value);
					// Same retry loop as add, so a concurrent add or remove is never overwritten.
					handler1 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.change, handler3, handler2);
				}
				while (handler1 != handler2);
			}
		}

		#region IGraphItem Members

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

		/// <summary>
		/// Attaches the object to its parent.
		/// </summary>
		/// <param name="parent">The parent object.</param>
		void IGraphItem.AttachParent(IGraphItem parent)
		{
			// When attaching is switched off, the existing parent link is kept and no change is
			// signalled.
			if (!this.isAttachable)
				return;
			this.parent = parent;
			((IGraphItem)this).IsDirty = true;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		bool IGraphItem.IsDirty
		{
			get
			{
				// The getter always returns false. Setting true only forwards to the parent and
				// raises Change, and setting false does nothing.
				return false;
			}
			set
			{
				if (value)
				{
					if (this.parent != null)
					{
						this.parent.IsDirty = true;
					}
					if (this.change != null)
					{
						this.change(this, EventArgs.Empty);
					}
				}
			}
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the ChartArea associated with the specified index.
		/// </summary>
		public ChartArea this[ int index ]
		{
			get
			{
				return (ChartArea) List[index];
			}
			set
			{
				// Replacing keeps Count the same, so the grid layout is not resized; only the new
				// area is attached.
				List[index] = value;
				((IGraphItem)value).AttachParent(this);
			}
		}

		/// <summary>
		/// Gets the ChartArea associated with the specified name.
		/// </summary>
		public ChartArea this[ string chartAreaName ]
		{
			get 
			{
				// String equality is ordinal and case-sensitive; the first match wins, so a later
				// area with a duplicate name is unreachable here. Returns null if nothing matches.
				foreach (ChartArea ca in List)
				{
					if (ca.Name == chartAreaName)
					{
						return ca;
					}
				}
				return null;
			}
		}
		#endregion
		
		#region Collection wrappers

		/// <summary>
		/// Adds a ChartArea to this ChartAreasCollection.
		/// </summary>
		/// <param name="value">The ChartArea to add.</param>
		/// <returns>The index into the ChartAreasCollection at which the new ChartArea was inserted.</returns>
		public int Add( ChartArea value )
		{
			return List.Add(value);
		}

		/// <summary>
		/// Adds an array of ChartArea objects to this ChartAreasCollection.
		/// </summary>
		/// <param name="areas">An array of ChartArea objects to add.</param>
		public void AddRange(ChartArea[] areas)
		{
			if (areas != null)
			{
				foreach (ChartArea area in areas)
				{
					this.Add(area);
				}
				// References are fixed once after the whole batch, and only in design mode.
				ISharpGraph sg = this.SharpGraph;
				if (sg != null && sg.IsDesignMode)
				{
					sg.FixReferences();
				}
			}
		}

		/// <summary>
		/// Determines whether the ChartAreasCollection contains the specified ChartArea.
		/// </summary>
		/// <param name="value">The ChartArea to locate in the ChartAreasCollection.</param>
		/// <returns>true if the ChartArea is found in the ChartAreasCollection; otherwise, false.</returns>
		public bool Contains( ChartArea value )
		{
			return List.Contains(value);
		}

		/// <summary>
		/// Copies the collection to the array, starting at the specified index.
		/// </summary>
		/// <param name="array">The one-dimensional System.Array that is the destination of the elements copied from ChartAreasCollection. The System.Array must have zero-based indexing.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		public void CopyTo( ChartArea[] array, int index )
		{
			List.CopyTo(array, index);
		}

		/// <summary>
		/// Returns the zero-based index of the first occurrence of the specified object within ChartAreasCollection.
		/// </summary>
		/// <param name="value">The ChartArea to locate in the ChartAreasCollection.</param>
		/// <returns>The zero-based index of the first occurrence of value within the ChartAreasCollection, if found; otherwise, -1.</returns>
		public int IndexOf( ChartArea value )
		{
			return List.IndexOf(value);
		}

		/// <summary>
		/// Inserts a ChartArea object into this ChartAreasCollection at the specified position.
		/// </summary>
		/// <param name="index">The zero-based index of the location where the ChartArea is to be inserted.</param>
		/// <param name="value">A ChartArea object to add to this ChartAreasCollection.</param>
		public void Insert( int index, ChartArea value )
		{
			List.Insert( index, value );
		}

		/// <summary>
		/// Removes a ChartArea from the ChartAreasCollection.
		/// </summary>
		/// <param name="value">The ChartArea to remove.</param>
		public void Remove( ChartArea value )
		{
			// CollectionBase throws ArgumentException when removing an absent item; the check
			// makes removing an unknown area a no-op.
			if( List.Contains( value ) )
			{
				List.Remove( value );
				((IGraphItem)this).IsDirty = true;
			}
		}

		/// <summary>
		/// Called on insert completion.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		protected override void OnInsertComplete(int index, object value)
		{
			// If this cast or anything later throws, CollectionBase takes the item back out before
			// rethrowing.
			ChartArea newNode = (ChartArea)value;
			((IGraphItem)newNode).AttachParent(this);
			ISharpGraph sg = SharpGraph;
			// At most one IncreaseSize per insert, and only while the grid is smaller than Count.
			// For example, with size 2 the third area triggers one step.
			if (sg != null 
				&& sg.GridLayout != null 
				&& sg.GridLayout.Size < this.Count
				)
			{
				sg.GridLayout.IncreaseSize();
			}
		}

		/// <summary>
		/// Called on collection clear complete.
		/// </summary>
		protected override void OnClearComplete()
		{
			((IGraphItem)this).IsDirty = true;
			base.OnClearComplete();
		}

		/// <summary>
		/// Called when element removed from collection.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		protected override void OnRemoveComplete(int index, object value)
		{
			((IGraphItem)this).IsDirty = true;
			TryToDecreaseGridLayout();
			((ChartArea)value).ClearIngoingReferences();
			base.OnRemoveComplete (index, value);
		}

		internal void TryToDecreaseGridLayout()
		{
			ISharpGraph sg = SharpGraph;
			// Mirror of the insert rule: one DecreaseSize per removal, only while the grid is
			// larger than Count.
			if (sg != null 
				&& sg.GridLayout != null 
				&& sg.GridLayout.Size > this.Count)
			{
				sg.GridLayout.DecreaseSize();
			}
		}

		#endregion
		#region IDisposable Members

		/// <summary>
		/// Disposes this ChartAreasCollection and its members.
		/// </summary>
		public void Dispose()
		{
			// Children are detached and disposed but stay in the list.
			foreach (ChartArea child in this)
			{
				((IGraphItem)child).AttachParent(null);
				child.Dispose();
			}
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Removes all objects from the collection.
		/// </summary>
		public void Clear()
		{
			// Ingoing references are cleared only outside design mode or when no chart is
			// reachable. base.Clear fires OnClearComplete, not OnRemoveComplete, so the grid
			// layout is not shrunk here.
			if (this.SharpGraph == null || !this.SharpGraph.IsDesignMode)
			{
				foreach (object o in this)
				{
					((Item)o).ClearIngoingReferences();
				}
			}
			base.Clear();
		}
		#endregion

		/// <summary>
		/// Unlike the public Clear, this always clears references and also detaches and disposes
		/// every area before emptying the list.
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
		#region properties

		internal ISharpGraph SharpGraph
		{
			get
			{
				// The chart is reachable only through a SharpGraphPropertyHolder parent; otherwise
				// all grid and reference upkeep is skipped.
				SharpGraphPropertyHolder parent = this.parent as SharpGraphPropertyHolder;
				if (parent != null)
				{
					return parent.control;
				}
				return null;
			}
		}
		#endregion
	}
}
