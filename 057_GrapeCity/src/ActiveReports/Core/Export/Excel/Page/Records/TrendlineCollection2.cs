using System.Collections;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    /// <summary>
    /// Trendlines Collection
    /// </summary>
    internal class TrendlineCollection2 : IEnumerable
    {
        /// <summary>
        /// Count, Add, indexing and enumeration all go to this collection.
        /// </summary>
        private TrendlineCollection trendlines;

        internal TrendlineCollection2(TrendlineCollection trendlines)
        {
            this.trendlines = trendlines;
        }

        /// <summary>
        /// Returns the number of objects in the collection
        /// </summary>
        public long Count
        {
            get
            {
                // The count is widened to long.
                return trendlines.Count;
            }
        }

        /// <summary>
        /// To create the trendline as supplied
        /// </summary>
        /// <param name="type">The type of regression analysis</param>
        /// <param name="order">order for polynomial regression</param>
        /// <param name="period">period for moving average</param>
        /// <param name="forward">forward period</param>
        /// <param name="backward">backward period</param>
        /// <param name="intercept">intercept</param>
        /// <param name="displayEquation">display equation?</param>
        /// <param name="displayRSquared">display R squared value?</param>
        /// <param name="name">name of the trendline</param>
        /// <returns>Newely created trendline</returns>
        public Trendline2 Add(GrapeCity.SharpCells.TrendlineType type, long order, long period, long forward, long backward, double intercept, bool displayEquation, bool displayRSquared, string name)
        {
            // All arguments go to the collection unchanged, and the new trendline comes back in a
            // new wrapper.
            return new Trendline2(trendlines.Add(type, order, period, forward, backward, intercept, displayEquation, displayRSquared, name));
        }

        /// <summary>
        /// Accessor for the collection. This will return the trendline at the given index
        /// </summary>
        public Trendline2 this[int index]
        {
            get
            {
                // The index is one-based: index 1 reads the first trendline.
                return new Trendline2(trendlines[index - 1]);
            }
        }

        /// <summary>
        /// Returns the enumerator
        /// </summary>
        /// <returns>Enumerator</returns>
        public IEnumerator GetEnumerator()
        {
            // The inner enumerator is wrapped so that each item comes back as a Trendline2.
            return new TrendlineEnumerator(trendlines.GetEnumerator());
        }

        /// <summary>
        /// Enumerator class
        /// </summary>
        private class TrendlineEnumerator : IEnumerator
        {
            private IEnumerator inner;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="enumerator">Enumerator</param>
            public TrendlineEnumerator(IEnumerator enumerator)
            {
                this.inner = enumerator;
            }

            /// <summary>
            /// Resets the index
            /// </summary>
            public void Reset()
            {
                inner.Reset();
            }

            /// <summary>
            /// Returns the current element
            /// </summary>
            public object Current
            {
                get
                {
                    // Each item is cast to Trendline; any other type throws InvalidCastException.
                    return new Trendline2((Trendline)inner.Current);
                }
            }

            /// <summary>
            /// Moves the index to the next element in the collection
            /// </summary>
            public bool MoveNext()
            {
                return inner.MoveNext();
            }
        }
    }
}
