using System.Collections;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    /// <summary>
    /// The worksheets in a workbook.
    /// </summary>
    internal sealed class SheetCollection2 : IEnumerable
    {
        /// <summary>
        /// The sheet count and every sheet read go to this workbook each time; nothing is copied.
        /// </summary>
        private Workbook3 workbook;

        internal SheetCollection2(Workbook3 workbook)
        {
            this.workbook = workbook;
        }

        /// <summary>
        /// Gets the number of sheets in the workbook
        /// </summary>
        public int Count
        {
            get
            {
                return this.workbook.Sheets.Count;
            }
        }

        /// <summary>
        /// Gets the collection of horizontal PageBreaks
        /// </summary>
        public PageBreaks HPageBreaks
        {
            get
            {
                // This passes the whole sheet list of the workbook, not one sheet, and builds a
                // new object on every read.
                return new PageBreaks(workbook.Sheets);
            }
        }

        /// <summary>
        /// Gets a worksheet in the workbook by index.
        /// </summary>
        public Sheet this[int index]
        {
            get
            {
				// Unlike the other collections in this file set, the index goes to the workbook
				// unchanged, with no shift by one.
				return new Sheet(this.workbook.Sheets[index]);
            }
        }

        /// <summary>
        /// Gets a worksheet in the workbook by name.
        /// </summary>
        public Sheet this[string name]
        {
            get
            {
                // The name lookup is left to the workbook; this wrapper adds no check for a
                // missing name.
                return new Sheet(this.workbook.GetSheetByNames(name));
            }
        }

        /// <summary>
        /// Gets the collection of vertical PageBreaks
        /// </summary>
        public PageBreakCollection VPageBreaks
        {
            get
            {
                // This builds a new collection over all workbook sheets on each read, so there is
                // no single sheet scope.
                return new PageBreakCollection(workbook.Sheets);
            }
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            // This is an explicit interface member, so foreach works but the class shows no public
            // GetEnumerator.
            return new SheetEnumerator(this.workbook.Sheets.GetEnumerator());
        }

        private class SheetEnumerator : IEnumerator
        {
            private readonly IEnumerator inner;

            public SheetEnumerator(IEnumerator parent)
            {
                this.inner = parent;
            }

            public void Reset()
            {
                this.inner.Reset();
            }

            public object Current
            {
                get
                {
                    // Each item is cast to Worksheet3 and wrapped in a new Sheet.
                    return new Sheet((Worksheet3)this.inner.Current);
                }
            }

            public bool MoveNext()
            {
                return this.inner.MoveNext();
            }
        }
    }
}
