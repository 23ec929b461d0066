/*
 * Wraps the chart's series collection so indexing is 1-based and every series handed out, whether
 * by index, NewSeries or enumeration, comes as a new ChartSeries2 wrapper.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records{
class ChartSeriesCollection:global::System.Collections.IEnumerable
{
ChartSeriesCollectionImpl collection;
internal ChartSeriesCollection(ChartSeriesCollectionImpl impl)
{
collection=impl;
}
public long Count
{
get
{
return collection.Count;
}
}
public void Add(object source,global::GrapeCity.SharpCells.RowCol rowCol,object seriesLabels,object categoryLabels,object replace)
{
// All five arguments pass through unchanged to the underlying Add.
collection.Add(source,rowCol,seriesLabels,categoryLabels,replace);
}
public ChartSeries2 this[int index]
{
get
{
// Index 1 reads the underlying element 0.
return new ChartSeries2(collection[index-1]);
}
}
public ChartSeries2 NewSeries()
{
return new ChartSeries2(collection.NewSeries());
}
public global::System.Collections.IEnumerator GetEnumerator()
{
return new ChartSeriesEnumerator(collection.GetEnumerator());
}
class ChartSeriesEnumerator:global::System.Collections.IEnumerator
{
global::System.Collections.IEnumerator inner;
public ChartSeriesEnumerator(global::System.Collections.IEnumerator enumerator)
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
// Each item from the inner enumerator is cast to ChartSeries before wrapping.
return new ChartSeries2((ChartSeries)inner.Current);
}
}
public bool MoveNext()
{
return inner.MoveNext();
}
}
}
}
