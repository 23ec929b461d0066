using System;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// A collection of <see cref="ColumnGrouping"/> instances.
    /// </summary>
    [Serializable]
    public sealed class ColumnGroupingCollection : ItemCollection<ColumnGrouping>
    {
        /// <summary>
        /// Internal, so instances are created only inside this assembly.
        /// </summary>
        internal ColumnGroupingCollection() { }
    }
}
