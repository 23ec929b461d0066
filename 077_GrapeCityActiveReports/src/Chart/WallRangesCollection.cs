/*
 * Holds WallRange items in a CollectionBase list and ties them into the chart's item tree. Each
 * inserted or assigned item is attached to this collection as its parent. Adding, removing or
 * clearing items raises a dirty flag that is passed on to the collection's own parent. Clone
 * builds an unattached copy from cloned items, and getCoreWallsRangeCollection turns the items
 * into an internal AxisRangeCollection for a given generation.
 */
using System;

using _3g = GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// WallRangesCollection.
	/// </summary>
	[
	Serializable,
	System.ComponentModel.TypeConverter( typeof( GrapeCity.ActiveReports.Chart.InternalC.StdCollectionTypeConverter ) ),
	System.ComponentModel.Editor( "GrapeCity.ActiveReports.Chart.Win.Editors.ComponentlessCollectionEditor, SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a" )
	]
	public sealed class WallRangesCollection : System.Collections.CollectionBase, IGraphItem, ICloneable
	{
		/// <summary>
		/// Not serialized, so after deserialization this stays null until AttachParent runs, and
		/// dirty marks stop here.
		/// </summary>
		[NonSerialized]
		internal IGraphItem parent;
		/// <summary>
		/// The copy starts with no parent; each cloned item is attached to the copy through
		/// OnInsert when Add runs.
		/// </summary>
		public object Clone( )
		{
			WallRangesCollection collection = new WallRangesCollection();
			foreach( WallRange wallRange in this )
				collection.Add( (WallRange)wallRange.Clone() );
			return collection;
		}

		#region IGraphItem Members
		/// <summary>
		/// When false, AttachParent leaves the current parent unchanged.
		/// </summary>
		private bool isAttachable = true;
		bool IGraphItem.IsAttachable
		{
			get
			{
				return isAttachable;
			}
			set
			{
				isAttachable = value;
			}
		}
		IGraphItem IGraphItem.Parent { get { return parent; } }
		void IGraphItem.AttachParent( IGraphItem parent )
		{
			if( isAttachable )
			{
				this.parent = parent;
				((IGraphItem)this).IsDirty = true;
			}
		}
		/// <summary>
		/// The getter always reports dirty; the setter forwards only true to the parent and ignores
		/// false.
		/// </summary>
		bool IGraphItem.IsDirty
		{
			get
			{
				return true;
			}
			set
			{
				if( value )
				{
					if( parent != null )
						parent.IsDirty = true;
				}
			}
		}
		#endregion

		internal WallRangesCollection()
		{
		}


		[System.ComponentModel.Browsable( false )]
		public int Count
		{
			get { return base.Count; }
		}

		[System.ComponentModel.Browsable( false )]
		public int Capacity
		{
			set { base.Capacity = value; }
			get { return base.Capacity; }
		}

		/// <summary>
		/// CollectionBase routes indexer assignment through OnSet rather than OnInsert, so the new
		/// item is attached here explicitly.
		/// </summary>
		public WallRange this[int index]
		{
			get
			{
				return (WallRange)List[index];
			}
			set
			{
				List[index] = value;
				((IGraphItem)value).AttachParent( this );
			}
		}

		/// <summary>
		/// Linear scan that returns the first item whose Name matches, or null when none does.
		/// </summary>
		public WallRange this[string wallRangeName]
		{
			get
			{
				foreach( WallRange item in List )
				{
					if( item.Name == wallRangeName ) return item;
				}
				return null;
			}
		}

		public int Add( WallRange value )
		{
			return List.Add( value );
		}

		/// <summary>
		/// A null or empty array adds nothing.
		/// </summary>
		public void AddRange( WallRange[] value )
		{
			if( value != null && value.Length > 0 )
			{
				foreach( WallRange item in value )
				{
					Add( item );
				}
			}
		}

		public bool Contains( WallRange value )
		{
			return List.Contains(value);
		}

		public void CopyTo( WallRange[] array, int index )
		{
			List.CopyTo(array, index);
		}

		public int IndexOf( WallRange value )
		{
			return List.IndexOf(value);
		}

		public void Insert( int index, WallRange value )
		{
			List.Insert(index, value);
		}

		public void Remove( WallRange value )
		{
			List.Remove(value);
			((IGraphItem)this).IsDirty = true;
		}

		protected override void OnInsert( int index, object value )
		{
			if (value is WallRange wr)
				((IGraphItem)wr).AttachParent(this);
			base.OnInsert(index, value);
		}

		protected override void OnClearComplete( )
		{
			((IGraphItem) this).IsDirty = true;
			base.OnClearComplete( );
		}

		protected override void OnRemoveComplete( int index, object value )
		{
			((IGraphItem) this).IsDirty = true;
			base.OnRemoveComplete( index, value );
		}

		/// <summary>
		/// Items whose core object is null are skipped, so three walls with one null result give a
		/// collection of two.
		/// </summary>
		internal _3g.AxisRangeCollection getCoreWallsRangeCollection( int generation )
		{
			_3g.AxisRangeCollection coreOuter = new _3g.AxisRangeCollection();
			foreach( WallRange item in this )
			{
				_3g.AxisRange coreItem = (_3g.AxisRange)item.GetCoreObject( generation );
				if( coreItem != null ) coreOuter.Add( coreItem );
			}
			return coreOuter;
		}
	} // class
} // namespace
