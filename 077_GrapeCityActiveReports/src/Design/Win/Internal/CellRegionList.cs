namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using System.Collections.Generic;

    /// <summary>
    /// Encapsulates collection of placements supporting contract for list iteration and
    /// access to the items within the range.
    /// </summary>
    internal abstract class CellRegionList : List<CellRegion>
    {
        /// <summary>
        /// Default ctor.
        /// </summary>
        protected CellRegionList()
        {
        }
    }
}
