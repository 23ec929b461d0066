/*
 * Refers to an item of an indexed collection by holding the item itself, so Value reports the
 * item's current Index rather than a stored number. Setting a negative value clears the item, and
 * reading with no item gives -1.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal struct ItemReference
	{
		private IIndexedItem item;
		private IIndexedCollection container;
		public const int InvalidIndex = -1;

		public ItemReference(IIndexedCollection container, IIndexedItem item)
		{
			this.item = item;
			this.container = container;
		}

		public ItemReference(IIndexedCollection container) : this(container, null)
		{
		}

		public int Value
		{
			get
			{
				if (item != null)
				{
					return item.Index;
				}

				return InvalidIndex;
			}
			set
			{
				if (value < 0)
				{
					item = null;

					return;
				}

				item = container[value];
			}
		}
	}
}
