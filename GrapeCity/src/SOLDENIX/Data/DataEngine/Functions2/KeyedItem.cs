namespace GrapeCity.Data.DataEngine.Functions2
{
	/// <summary>
	/// An item and the group key computed from it, as GroupFactory groups them. Written from its
	/// callers, under the name they use.
	/// </summary>
	internal struct KeyedItem<TItem, TKey>
	{
		public readonly TItem item;

		public readonly TKey key;

		public KeyedItem(TItem item, TKey key)
		{
			this.item = item;
			this.key = key;
		}

		public TItem GetItem() => item;
	}
}
