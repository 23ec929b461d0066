/*
 * Orders compound entries by name length first and then by invariant-culture comparison, so "B"
 * sorts before "AA" because it is shorter.
 */
using System.Collections;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    internal class CompoundEntryComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            CompoundEntry first = (CompoundEntry)x;
            CompoundEntry second = (CompoundEntry)y;
            if (first.Name.Length < second.Name.Length)
                return -1;
            return first.Name.Length > second.Name.Length ? 1 : Comparer.DefaultInvariant.Compare((object)first.Name, (object)second.Name);
        }
    }
}
