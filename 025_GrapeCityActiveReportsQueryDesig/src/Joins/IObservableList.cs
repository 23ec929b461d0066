using System.Collections.Generic;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
    /// <summary>
    /// A list that reports each change through CollectionChanged, so that ObserveList can keep one
    /// subscription per item. Written from its callers.
    /// </summary>
    internal interface IObservableList<T> : IList<T>, ICollectionNotifier
    {
    }
}
