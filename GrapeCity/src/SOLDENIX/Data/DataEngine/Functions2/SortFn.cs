using System.Collections.Generic;

namespace GrapeCity.Data.DataEngine.Functions2
{
    /// <summary>
    /// Puts members in the order of a region's or group's sorts. Written from its callers.
    /// </summary>
    public delegate IEnumerable<T> SortFn<T>(IEnumerable<T> members);
}
