using System.Collections.Generic;

namespace GrapeCity.SpreadBuilder
{
    /// <summary>
    /// The manual page breaks of one direction of a sheet. Each break is placed before a row (or
    /// column) and covers a range of columns (or rows); the writers sort them by position.
    /// </summary>
    public class PageBreaks
    {
        private readonly List<PageBreak> items = new List<PageBreak>();

        public int Count
        {
            get { return items.Count; }
        }

        public PageBreak this[int index]
        {
            get { return items[index]; }
        }

        public List<PageBreak> Items
        {
            get { return items; }
        }

        public void AddPageBreak(ushort position, ushort start, ushort end)
        {
            items.Add(new PageBreak { priority = position, secStart = start, secEnd = end });
        }

        public void Clear()
        {
            items.Clear();
        }

        public void Sort()
        {
            items.Sort((a, b) => a.priority.CompareTo(b.priority));
        }

        /// <summary>
        /// One break: the row or column it comes before, and the first and last cell it covers.
        /// </summary>
        public class PageBreak
        {
            public ushort priority;
            public ushort secStart;
            public ushort secEnd;
        }
    }
}
