/*
 * Wraps a series' data points so indexing is 1-based and each point read or enumerated is handed
 * out as a new DataPointWrapper.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records{
class DataPointCollection:global::System.Collections.IEnumerable
{
DataPointCollectionImpl points;
internal DataPointCollection(DataPointCollectionImpl impl)
{
points=impl;
}
public long Count
{
get
{
return points.Count;
}
}
public DataPointWrapper this[int index]
{
get
{
// Index 1 reads the underlying element 0.
return new DataPointWrapper(points[index-1]);
}
}
public global::System.Collections.IEnumerator GetEnumerator()
{
return new DataPointEnumerator(points.GetEnumerator());
}
class DataPointEnumerator:global::System.Collections.IEnumerator
{
global::System.Collections.IEnumerator inner;
public DataPointEnumerator(global::System.Collections.IEnumerator enumerator)
{
inner=enumerator;
}
public void Reset()
{
inner.Reset();
}
public object Current
{
get
{
// The inner enumerator's items are cast to DataPointImpl before wrapping.
return new DataPointWrapper((DataPointImpl)inner.Current);
}
}
public bool MoveNext()
{
return inner.MoveNext();
}
}
}
}
