using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Export.Excel.Section
{

    /// <summary>
    /// Lists functions.
    /// </summary>
    internal sealed class ListTools
    {
        /// <summary>
        /// Copy items from source to target.
        /// </summary>
        internal static void Copy(IList sourceList, IList destList)
        {
            // The exception names the first argument that is null, checking the source before the
            // destination.
            if (sourceList == null || destList == null) throw new ArgumentNullException(sourceList == null ? nameof(sourceList) : nameof(destList));
            // Items are appended after any entries already in destList, in source order.
            foreach (object obj in sourceList)
                destList.Add(obj);
        }
    }
}
