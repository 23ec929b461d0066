/*
 * Typed list of toolbar items that rejects any other value and reports each insert, removal and
 * clear to its owning toolbar, which then updates item parents, tooltips and layout. ToArray
 * returns a new typed array, which layout sorts without changing the list order.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal sealed class ToolbarExItemCollection : System.Collections.CollectionBase
	{
		private ToolbarEx _owner;

		internal ToolbarExItemCollection(ToolbarEx owner)
		{
			// An owner is required because every change notification is forwarded to it.
			if (owner == null)
				throw new ArgumentNullException("owner");

			_owner = owner;
		}

		public void Insert(int index, ToolbarExItem value)
		{
			List.Insert(index, value);
		}

		public int Add(ToolbarExItem value)
		{
			return List.Add(value);
		}

		public ToolbarExItem this[int index]
		{
			get { return (ToolbarExItem)List[index]; }
		}

		public bool Contains(ToolbarExItem value)
		{
			return List.Contains(value);
		}

		protected override void OnValidate(object value)
		{
			if (value is ToolbarExItem)
				return;

			throw new ArgumentException("Value must be if type '" + typeof(ToolbarExItem).Name + "'.");
		}

		protected override void OnInsertComplete(int index, object value)
		{
			// Runs after the item is stored, so the owner already finds it in the collection.
			_owner.OnItemsInsertItem(index, (ToolbarExItem)value);
			base.OnInsertComplete(index, value);
		}

		protected override void OnClear()
		{
			_owner.OnItemsClearItems();
			base.OnClear();
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			_owner.OnItemsRemoveItem(index, (ToolbarExItem)value);
			base.OnRemoveComplete(index, value);
		}

		public ToolbarExItem[] ToArray()
		{
			return (ToolbarExItem[])InnerList.ToArray(typeof(ToolbarExItem));
		}
	}
}
