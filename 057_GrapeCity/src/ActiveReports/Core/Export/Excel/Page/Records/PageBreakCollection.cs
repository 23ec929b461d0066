using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    /// <summary>
    /// Represents the the manual page breaks on the worksheet.
    /// </summary>
    internal sealed class PageBreakCollection : IEnumerable
    {
		/// <summary>
		/// The breaks can cover one sheet or a list of sheets, depending on which constructor was
		/// used.
		/// </summary>
		private VerticalPageBreakCollection pageBreaks;

		internal PageBreakCollection(Worksheet4 sheet)
		{
			// A single sheet is wrapped in a one-item list so that both constructors share one
			// path. The Worksheet4 is cast to Worksheet3, which throws if it is not one.
			this.pageBreaks = new VerticalPageBreakCollection(new System.Collections.Generic.List<Worksheet3>() { (Worksheet3)sheet });
        }

        internal PageBreakCollection(IList<Worksheet3> sheets)
        {
            this.pageBreaks = new VerticalPageBreakCollection(sheets);
        }

        /// <summary>
        /// This is an explicit interface member, so items can only be enumerated through
        /// IEnumerable.
        /// </summary>
        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return new PageBreakEnumerator(this.pageBreaks.GetEnumerator());
        }

        /// <summary>
        /// Returns the number of objects in the collection.
        /// </summary>
        public int Count
        {
            get
            {
                return pageBreaks.Count;
            }
        }

        /// <summary>
        /// Returns an object from a collection by an integer index.
        /// </summary>
        public PageBreakItem this[int index]
        {
            get
            {
                // The index is one-based: index 1 reads the first break.
                return new PageBreakItem(pageBreaks[index - 1]);
            }
        }

        /// <summary>
        /// Adds a new page break and inserts it into the source collection.
        /// </summary>
        public PageBreakItem Add(CellRange3 before)
        {
            // The break is added before the given range, using its internal range field.
            return new PageBreakItem(pageBreaks.Add(before.range));
        }

        /// <summary>
        /// Enumerator class
        /// </summary>
        private class PageBreakEnumerator : IEnumerator
        {
            private System.Collections.IEnumerator inner;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="parent">Enumerator</param>
            public PageBreakEnumerator(System.Collections.IEnumerator parent)
            {
                this.inner = parent;
            }

            /// <summary>
            /// Resets the index
            /// </summary>
            public void Reset()
            {
                this.inner.Reset();
            }

            /// <summary>
            /// Returns the current element
            /// </summary>
            public object Current
            {
                get
                {
                    // Each item is cast to VerticalPageBreak and wrapped in a new PageBreakItem.
                    return new PageBreakItem((VerticalPageBreak)this.inner.Current);
                }
            }

            /// <summary>
            /// Moves the index to the next element in the collection
            /// </summary>
            public bool MoveNext()
            {
                return this.inner.MoveNext();
            }
        }
    }
}
