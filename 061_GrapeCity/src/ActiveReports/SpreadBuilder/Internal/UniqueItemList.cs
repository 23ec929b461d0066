namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// An indexed list that holds each value once: AddItem returns the index of an equal item
    /// already in the list, or appends the item and returns its new index.
    /// </summary>
    internal sealed class UniqueItemList<T> : IndexedListBase<T>
    {
        public int AddItem(T item)
        {
            int index = items.IndexOf(item);
            if (index >= 0)
                return index;
            items.Add(item);
            return items.Count - 1;
        }
    }
}
