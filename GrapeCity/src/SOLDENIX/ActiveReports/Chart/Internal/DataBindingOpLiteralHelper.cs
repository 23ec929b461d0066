/*
 * Each class here supplies chart values through a Count and an indexer: one fixed value, an
 * arithmetic range, the values of a single point, or values read across a series' BoundData array.
 * Point sources read from the PointData set by SetPointData, so it must be called before indexing.
 */
namespace GrapeCity.ActiveReports.Chart.Internal;

using System;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.Chart;

internal sealed class SingleValueSource : IItemCollection2 {
private SingleValueSource() {
}

public SingleValueSource(object value) {
	this.value = value;
}

private object value;

public int Count => 1;
/// <summary>
/// Any index returns the same stored value.
/// </summary>
public object this[int index] => this.value;
}

internal sealed class ValueRangeSource : IItemCollection2 {
private ValueRangeSource() { }
public ValueRangeSource(double start, double end, double step) {
	// A zero step would make Count divide by zero.
	if (step == 0) {
		throw new ArgumentException(ResourceStringTable.GetResourceString(21938), ResourceStringTable.GetResourceString(21852));
	}
	this.start = start;
	this.end = end;
	this.step = step;
}

private double start;
private double end;
private double step;

/// <summary>
/// The division is truncated. For example, start 0, end 9, step 2.5 gives 9 / 2.5 = 3.6, which
/// truncates to 3, so Count is 4 and the values are 0, 2.5, 5 and 7.5.
/// </summary>
public int Count => 1 + (int)((this.end - this.start) / this.step);

public object this[int index] => this.start + this.step * index;
}

internal abstract class PointDataSource : IItemCollection2 {
internal PointData pointData;

internal virtual void SetPointData(PointData data) {
	this.pointData = data;
}
public virtual int Count =>1;

public abstract object this[int index] {
	get;
}
}

internal sealed class XValueSource : PointDataSource {
/// <summary>
/// Until SetPointData supplies a point, this source reports no items.
/// </summary>
public override int Count => this.pointData == null ? 0 : base.Count;

public override object this[int index] => this.pointData.XValue;
}

internal sealed class YValueSource : PointDataSource {
private YValueSource() { }
public YValueSource(int valueIndex) {
	this.valueIndex = valueIndex;
}

private int valueIndex;

/// <summary>
/// The value index chosen at construction selects which Y value is returned.
/// </summary>
public override object this[int index] => this.pointData.YValues[this.valueIndex];
}

internal abstract class SeriesDataSource : IItemCollection2 {
private Series series;

public SeriesDataSource(Series series) {
	this.series = series;
}

public abstract int Count {
	get;
}

public abstract object this[int index] {
	get;
}

public Series Series => this.series;
}

internal sealed class SeriesXValueSource : SeriesDataSource {
public SeriesXValueSource(Series series) : base(series) { }

/// <summary>
/// The count is read from BoundData on every call, so it follows the series' current data.
/// </summary>
public override int Count => this.Series.BoundData.Length;
public override object this[int index] => this.Series.BoundData[index].XValue;
}

internal sealed class SeriesYValueSource : SeriesDataSource {
private int valueIndex;

public SeriesYValueSource(Series series, int valueIndex) : base(series) {
	this.valueIndex = valueIndex;
}

public override int Count => this.Series.BoundData.Length;

public override object this[int index] => this.Series.BoundData[index].YValues[this.valueIndex];
}
