/*
 * Keeps a lazily created list of distinct objects that can be counted, enumerated and copied.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System;
    using System.Collections;

    internal class FormulaList : ICloneable, IEnumerable
    {
        private ArrayList userCoordinates;

        public FormulaList()
        {
        }

        /// <summary>
        /// Duplicates are dropped through ArrayList.Contains, which compares with Equals, so the
        /// first occurrences keep their insertion order.
        /// </summary>
        public void Add(object formula)
        {
            if (this.userCoordinates == null)
            {
                this.userCoordinates = new ArrayList();
            }

            if (!this.userCoordinates.Contains(formula))
            {
                this.userCoordinates.Add(formula);
            }
        }

        /// <summary>
        /// Returns zero when nothing was ever added, without creating the list.
        /// </summary>
        public int Count
        {
            get
            {
                if (this.userCoordinates == null)
                {
                    return 0;
                }

                return this.userCoordinates.Count;
            }
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// The copy gets its own list holding the same objects, since ArrayList.Clone is shallow;
        /// an empty source gives a copy with no list yet.
        /// </summary>
        public FormulaList Clone()
        {
            FormulaList a = new FormulaList();

            if (this.userCoordinates != null)
            {
                a.userCoordinates = (ArrayList) this.userCoordinates.Clone();
            }

            return a;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Creates the empty list if needed, so enumerating an unused instance yields nothing
        /// instead of failing.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            if (this.userCoordinates == null)
            {
                this.userCoordinates = new ArrayList();
            }

            return this.userCoordinates.GetEnumerator();
        }
    }
}
