using System.Collections.Generic;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation
{
    /// <summary>
    /// Read-only collection that the designer's schema, data and view models hand out: items in
    /// order, their count, and access by index below Count. Written from its callers.
    /// </summary>
    public interface IItemCollection<T> : IEnumerable<T>
    {
        int Count { get; }

        T this[int index] { get; }
    }
}
