using System.Collections.Generic;

namespace GrapeCity.Data.DataEngine.Functions2
{
    /// <summary>
    /// Keeps the members that pass a region's or group's filters. Written from its callers.
    /// </summary>
    public delegate IEnumerable<T> RowFilterFn<T>(IEnumerable<T> members);
}
