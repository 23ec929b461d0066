/*
 * Presents page breaks across one or more worksheets as PageBreak2 wrappers over a
 * PageBreakCollection2. The single-worksheet constructor builds a one-element list, so both
 * constructors feed the collection the same kind of input. Count, the one-based indexer, Add and
 * enumeration all go through that collection, and each element handed out is a new wrapper.
 */
using System.Collections.Generic;
using System.Collections;
using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records 
{
    internal sealed class PageBreaks : System.Collections.IEnumerable
    {
        private PageBreakCollection2 _pageBreaks;

        internal PageBreaks(Worksheet4 sheet)
        {
            List<Worksheet3> sheets = new List<Worksheet3> ();
            // Casts the worksheet to Worksheet3 because the collection is built from a list of
            // that type.
            sheets.Add((Worksheet3)sheet);
            _pageBreaks = new PageBreakCollection2(sheets);
        }

        internal PageBreaks(IList<Worksheet3>pageArrayList)
        {
            _pageBreaks = new PageBreakCollection2(pageArrayList);
        }


        public int Count
        {
            get
            {
                 
                return _pageBreaks.Count;
            }
        }

        public PageBreak2 this[int index]
        {
            get
            {
                 // One-based: this[1] wraps entry 0.
                 return new PageBreak2(_pageBreaks[index - 1]);
                
            }
        }

        public PageBreak2 Add(CellRange3 before)
        {

            // Passes the range's underlying Range to the collection and wraps the adapter it
            // returns.
            return new PageBreak2(_pageBreaks.Add (before.range ));
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new PageBreakEnumerator(_pageBreaks.GetEnumerator());
        }

        private class PageBreakEnumerator : System.Collections.IEnumerator
        {
            System.Collections.IEnumerator p;

            public PageBreakEnumerator(IEnumerator parent)
            {
                p = parent;
            }


            /// <summary>
            /// <para>Sets the enumerator to its initial position.</para>
            /// </summary>
            public void Reset()
            {
                p.Reset();
            }


            /// <summary>
            /// <para>Returns the current element in the collection.</para>
            /// </summary>
            public object Current
            {
                get
                {
                    return new PageBreak2((PageBreakAdapter)p.Current);
                }
            }


            /// <summary>
            /// <para>Advances the enumerator to the next element of the collection.</para>
            /// </summary>
            public bool MoveNext()
            {
                return p.MoveNext();
            }
   
        }


    }


}
