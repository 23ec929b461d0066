using System;
using System.Collections;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
	/// <summary>
	/// Holds a strongly typed collection of <see cref="DesignerActionItem"/> objects.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class DesignerActionItemCollection : CollectionBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DesignerActionItemCollection" /> class.
		/// </summary>
		public DesignerActionItemCollection()	
		{
		}
		/// <summary>
		/// Adds an item to the <see cref="DesignerActionItemCollection"/>.
		/// </summary>
		/// <param name="value">The item to add to the collection.</param>
		/// <returns>An Integer indicating the position of the <see cref="DesignerActionItem"/> in the collection.</returns>
		public int Add(DesignerActionItem value) 
		{
			// InnerList bypasses the CollectionBase OnInsert and OnValidate hooks, so nothing
			// checks the type or rejects null here.
			return this.InnerList.Add(value);
		}
		/// <summary>
		/// Retrieves the specified item at the given index in the collection.
		/// </summary>
		/// <param name="index">The index position to retrieve an item from the <see cref="DesignerActionItemCollection"/>.</param>
		/// <returns>A <see cref="DesignerActionItem"/> specified by the <paramref name="index"/>.</returns>
		public DesignerActionItem this[int index]
		{
			// The as cast yields null rather than throwing if the slot holds null.
			get { return InnerList[index] as DesignerActionItem; }
			set { InnerList[index] = value; }
		}

		/// <summary>
		/// Determines whether the object is contained within the actions item collection.
		/// </summary>
		/// <param name="value">The value being searched for.</param>
		/// <returns><b>true</b> if the value is found in the collection; otherwise, <b>false</b>.</returns>
		public bool Contains(DesignerActionItem value) 
		{
			// Lookup uses object equality, so two distinct items with the same display name are
			// both kept and found separately.
			return this.InnerList.Contains(value);
		}

		/// <summary>
		/// Removes a <see cref="DesignerActionItem"/> from the <see cref="DesignerActionItemCollection"/>.
		/// </summary>
		/// <param name="item">The <see cref="DesignerActionItem"/> to remove.</param>
		public void Remove(DesignerActionItem item)
		{
			// Removing an item that is not present does nothing and raises no error.
			this.InnerList.Remove(item);
		}
		/// <summary>
		/// Inserts an item to the <see cref="DesignerActionItemCollection"/> at the given position.
		/// </summary>
		/// <param name="index">The zero-based index at which the item should be inserted.</param>
		/// <param name="item">The object to insert into the <see cref="DesignerActionItemCollection"/>.</param>
		public void Insert(int index, DesignerActionItem item)
		{
			this.InnerList.Insert(index, item);
		}

		/// <summary>
		/// Determines the index of a given item in the <see cref="DesignerActionItemCollection"/>.
		/// </summary>
		/// <param name="item">The object to locate in the collection.</param>
		/// <returns>The index of the item; or negative one (-1) if the value is not found in the collection.</returns>
		public int IndexOf(DesignerActionItem item)
		{
			return this.InnerList.IndexOf(item);
		}

		/// <summary>
		/// Copies the elements of the DesignerActionItemCollection to an Array, starting at a particular Array index.
		/// </summary>
		/// <param name="items">The one-dimensional Array that is the destination of the elements copied from <see cref="DesignerActionItemCollection"/>. 
		/// The array must have zero-based indexing.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		public void CopyTo(DesignerActionItem[] items, int index)
		{
			// The destination array must have room for Count items from the given index, or the
			// copy throws.
			this.InnerList.CopyTo(items, index);
		}
	}
}
