using System;
using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// A collection of objects of type <see cref="IChildDataSet"/>.
    /// </summary>
    [Serializable]
    internal sealed class ChildDataSetCollection : Collection<IChildDataSet>
    {
        /// <summary>
        /// Adds nothing to Collection, so nulls and duplicates are accepted.
        /// </summary>
        public ChildDataSetCollection()
        {

        }
    }
}
