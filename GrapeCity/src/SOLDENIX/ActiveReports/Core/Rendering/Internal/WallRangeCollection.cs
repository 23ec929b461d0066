/*
 * Holds the wall ranges that ChartWall.DrawWallRanges iterates, as a typed wrapper around
 * CollectionBase's list. Add returns the new index, and Item casts the stored entry back to
 * WallRange2.
 */
using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class WallRangeCollection : System.Collections.CollectionBase
    {
        public int Add(WallRange2 range)
        {
            return this.List.Add(range);
        }

        public void Remove(WallRange2 range)
        {
            this.List.Remove(range);
        }

        public WallRange2 Item(int index)
        {
            return (WallRange2)this.List[index];
        }

        public int IndexOf(WallRange2 range)
        {
            return this.List.IndexOf(range);
        }
    }
}
