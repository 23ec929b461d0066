/*
 * Typed CollectionBase wrapper for LegendItem2 entries. Add returns the new index and Item casts
 * by position. Remove ignores a missing item, and IndexOf returns -1 for one, as the underlying
 * list does.
 */
using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    /// <summary>
    /// A strong-typed collection of <see cref="LegendItem2"/> objects.
    /// </summary>
    internal class LegendItemCollection : CollectionBase
    {
        public int Add(LegendItem2  anObject)
        {
            return List.Add(anObject);
        }

        public void Remove(LegendItem2 anObject)
        {
            List.Remove( anObject );
        }

        public LegendItem2 Item(int index)
        {
            return (LegendItem2)List[index];
        }

        public int IndexOf(LegendItem2 value)
        {
            return List.IndexOf(value);
        }
    }
}
