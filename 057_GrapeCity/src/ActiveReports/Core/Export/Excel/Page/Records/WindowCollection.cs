using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    /// <summary>
    ///  Windows collection. Returns all (visible) windows
    /// </summary>
    internal class WindowCollection : IEnumerable
    {
		/// <summary>
		/// The kind of collection, book or sheet, is fixed when this object is constructed.
		/// </summary>
		private WindowCollection.WindowCollectionBase windows;

		internal WindowCollection(object source)
		{
			// Only WorkbookWindows gets the book collection. Anything else is cast to
			// WindowCollection2, which throws InvalidCastException for other types.
			if (source is WorkbookWindows)
			{
				this.windows = new WindowCollection.BookWindowCollection((WorkbookWindows)source);
			}
			else
			{
				this.windows = new WindowCollection.SheetWindowCollection((WindowCollection2)source);
			}
        }

        /// <summary>
        /// Returns window item for the specified index number.
        /// </summary>
        /// <param name="index">Index number</param>
        /// <returns>Window item</returns>
        public WindowView this[int index]
        {
            get
            {
                // The index is one-based: index 1 is passed on as 0.
                return this.windows[index - 1];
            }
        }

        /// <summary>
        /// Returns the number of visible windows supported by the collection
        /// </summary>
        public int Count
        {
            get
            {
                return this.windows.Count;
            }
        }

        /// <summary>
        /// Returns the enumerator object fot the collection
        /// </summary>
        /// <returns>Enumerator</returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return this.windows.GetEnumerator();
        }

        /// <summary>
        /// IsWindows collection. Returns all (visible) windows
        /// </summary>
        private abstract class WindowCollectionBase : IEnumerable
        {
            /// <summary>
            /// Returns the number of visible windows supported by the collection
            /// </summary>
            public abstract int Count { get; }

            /// <summary>
            /// Returns window item for the specified index number.
            /// </summary>
            /// <param name="index">Index number</param>
            /// <returns>Window item</returns>
            public abstract WindowView this[int index] { get; }

            /// <summary>
            /// Returns the enumerator object fot the collection
            /// </summary>
            /// <returns>Enumerator</returns>
            public abstract System.Collections.IEnumerator GetEnumerator();
        }

        /// <summary>
        /// Windows collection. Returns all (visible) windows
        /// </summary>
        private class SheetWindowCollection : WindowCollection.WindowCollectionBase
        {
            private readonly WindowCollection2 impl;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="impl">Implementation object</param>
            public SheetWindowCollection(WindowCollection2 impl)
            {
                this.impl = impl;
            }

            /// <summary>
            /// Returns the number of visible windows supported by the collection
            /// </summary>
            public override int Count
            {
                get
                {
                    return this.impl.Count;
                }
            }

            /// <summary>
            /// Returns window item for the specified index number.
            /// </summary>
            /// <param name="index">Index number</param>
            /// <returns>Window item</returns>
            public override WindowView this[int index]
            {
                get
                {
                    // Each read wraps the window in a new WindowView, and that view picks its kind
                    // from the window's type.
                    return new WindowView(this.impl[index]);
                }
            }

            /// <summary>
            /// Returns the enumerator object fot the collection
            /// </summary>
            /// <returns>Enumerator</returns>
            public override System.Collections.IEnumerator GetEnumerator()
            {
                // Each enumeration starts a new enumerator from the sheet windows.
                return new WindowCollection.SheetWindowCollection.SheetWindowEnumerator(impl);
            }

            /// <summary>
            /// Iterator class
            /// </summary>
            internal class SheetWindowEnumerator : IEnumerator
            {
                private System.Collections.IEnumerator impl;

                /// <summary>
                /// Constructor
                /// </summary>
                /// <param name="windows">Windows object</param>
                public SheetWindowEnumerator(WindowCollection2 windows)
                {
                    this.impl = windows.GetEnumerator();
                }

                /// <summary>
                /// Resets the index
                /// </summary>
                public void Reset()
                {
                    impl.Reset();
                }

                /// <summary>
                /// Returns the current element
                /// </summary>
                public object Current
                {
                    get
                    {
                        // The current item is wrapped in a new WindowView each time it is read.
                        return new WindowView(impl.Current);
                    }
                }

                /// <summary>
                /// Moves the index to the next element in the collection
                /// </summary>
                public bool MoveNext()
                {
                    return impl.MoveNext();
                }
            }
        }

        /// <summary>
        /// Windows collection. Returns all (visible) windows
        /// </summary>
        private class BookWindowCollection : WindowCollection.WindowCollectionBase
        {
            readonly WorkbookWindows impl;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="impl">Implementation object</param>
            public BookWindowCollection(WorkbookWindows impl)
            {
                this.impl = impl;
            }

            /// <summary>
            /// Returns the number of visible windows supported by the collection
            /// </summary>
            public override int Count
            {
                get
                {
                    return this.impl.Count;
                }
            }

            /// <summary>
            /// Returns window item for the specified index number.
            /// </summary>
            /// <param name="index">Index number</param>
            /// <returns>Window item</returns>
            public override WindowView this[int index]
            {
                get
                {
                    // The book windows are also wrapped on every read, so no wrapper is shared
                    // between calls.
                    return new WindowView(this.impl[index]);
                }
            }

            /// <summary>
            /// Returns the enumerator object fot the collection
            /// </summary>
            /// <returns>Enumerator</returns>
            public override System.Collections.IEnumerator GetEnumerator()
            {
                return new WindowCollection.BookWindowCollection.BookWindowEnumerator(this.impl);
            }

            /// <summary>
            /// Iterator class
            /// </summary>
            internal class BookWindowEnumerator : IEnumerator
            {
                private IEnumerator impl;

                /// <summary>
                /// Constructor
                /// </summary>
                /// <param name="windows">Windows object</param>
                public BookWindowEnumerator(WorkbookWindows windows)
                {
                    this.impl = windows.GetEnumerator();
                }

                /// <summary>
                /// Resets the index
                /// </summary>
                public void Reset()
                {
                    this.impl.Reset();
                }

                /// <summary>
                /// Returns the current element
                /// </summary>
                public object Current
                {
                    get
                    {
                        // A WorkbookWindow item gets the book view; any other item is cast to
                        // WindowOptions.
                        return new WindowView(impl.Current);
                    }
                }

                /// <summary>
                /// Moves the index to the next element in the collection
                /// </summary>
                public bool MoveNext()
                {
                    return impl.MoveNext();
                }
            }
        }
    }
}
