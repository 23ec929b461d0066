/*
 * A typed CollectionBase list of SeriesView objects. SeriesView does not override Equals, so
 * Remove and IndexOf match by reference, not by the wrapped source.
 */
using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal class SeriesViewCollection : CollectionBase
    {
        public int Add(SeriesView anObject)
        {
            return List.Add(anObject);
        }

        public void Remove(SeriesView view)
        {
            List.Remove(view);
        }

        public SeriesView this[int index]
        {
            get
            {
                return (SeriesView)List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        public int IndexOf(SeriesView view)
        {
            return List.IndexOf(view);
        }
    }
}
