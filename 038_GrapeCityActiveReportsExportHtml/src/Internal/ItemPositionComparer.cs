/*
 * Orders PositionedItem objects by ascending Position for non-generic sorts. The shared Instance
 * is the only object created, since the constructor is private.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Export.Html.Internal
{
    /// <summary>
    /// Compares positioned items by their position.
    /// </summary>
    internal class ItemPositionComparer : IComparer
    {
        public static readonly IComparer Instance = new ItemPositionComparer();


        private ItemPositionComparer() { }
       

        #region IComparer Members
        
        public int Compare(object x, object y)
        {
            // Any argument that is not a PositionedItem, null included, throws ArgumentException.
            if (!(x is PositionedItem))
                throw new ArgumentException("x");

            if (!(y is PositionedItem))
                throw new ArgumentException("y");

            var l = (PositionedItem)x;
            var r = (PositionedItem)y;

            // Reduces the difference to its sign, so 2.5 against 1.0 gives 1.
            var diff = l.Position - r.Position;
            return diff < 0 ? -1 : diff > 0 ? 1 : 0;
        }
        
        #endregion
    }
}
