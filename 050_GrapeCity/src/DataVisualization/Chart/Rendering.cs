/*
 * Defines the dimension types a chart uses to hold its data values, plus a tree node that groups
 * dimension values under a key. Ordinal and linear dimensions each wrap one data field definition
 * and keep a value list that callers grow with _addValue and shrink with _removeValue. The linear
 * dimension works out its range from that list unless _setMin or _setMax has fixed a bound. The
 * overlay dimension only carries an optional min and max, and the zero value always reports 0.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

	public partial class _CategoryDataFieldDimension : _OrdinalDataFieldDimension, ICategoryDimension, IOrdinalDimension, IDimension, IMultiDataFieldsDimension
	{ 

		
	private readonly List<IDimensionValueGroup> _dimensionValueGroupList;

		/// <summary>
		/// Returns the stored list itself, not a copy, so changes a caller makes to it show up
		/// here.
		/// </summary>
		public List<IDimensionValueGroup> _dimensionValueGroups()
		{
return this._dimensionValueGroupList;}

		
	private readonly IDataFieldDefinition[] _dataFieldDefinitions;

		public IDataFieldDefinition[] _getDataFieldDefinitions()
		{
return this._dataFieldDefinitions;}
		

	}

	/// <summary>
	/// Ordinal positions start at the index base of 1, and _indexBase returns the same number as a
	/// double.
	/// </summary>
	public class _OrdinalDataFieldDimension : _Dimension, IOrdinalDimension, IDimension, IDataFieldDimension, IValueModifiableDimension
	{ 

		
	public const int __ORDINALDIMENSION_INDEXBASE__ = 1;
		
	private readonly List<IDimensionValueGroup> another;

		
	private readonly IDataFieldDefinition _dataFieldDefinition;
		/// <summary>
		/// Each constructor argument is pushed one at a time, so the values keep the order of the
		/// array passed in.
		/// </summary>
		public _OrdinalDataFieldDimension(IDataFieldDefinition dataFieldDefinition, IDimensionValue[] dimensionValues)
		{
another = new List<IDimensionValueGroup>();
_dataFieldDefinition = dataFieldDefinition;
foreach (var dimensionValue in dimensionValues)
{
ArrayExtension.push(_values, new IDimensionValue[] { dimensionValue });
}}

		public List<IDimensionValueGroup> _dimensionValueGroups1()
		{
return this.another;}

		public double _indexBase()
		{
return 1.0d;}

		/// <summary>
		/// The count is the number of values added, not the largest index; with the base of 1, the
		/// last value sits at position _count().
		/// </summary>
		public double _count()
		{
return this._values.Count;}

		public void _addValue(IDimensionValue value)
		{
ArrayExtension.push(_values, new IDimensionValue[] { value });}

		/// <summary>
		/// Removes a single entry at the index that indexOf finds and returns false without
		/// changing anything if the value is not present.
		/// </summary>
		public bool _removeValue(IDimensionValue dimensionValue)
		{
int index = ArrayExtension.indexOf(_values, dimensionValue);
if (index < 0){
return false;}
ArrayExtension.splice(_values, index, 1, Array.Empty<IDimensionValue>());
return true;}
		public IDataFieldDefinition _getDataFieldDefinition()
		{
return this._dataFieldDefinition;}
	}

	public class _OverlayDimension : _Dimension, IOverlayDimension, IDimension
	{ 

		
	private readonly double? min;
		
	private readonly double? max;

		/// <summary>
		/// Either bound may be null; both are stored as given and never checked against each other.
		/// </summary>
		public _OverlayDimension(double? min, double? max)
		{
this.min = min;
this.max = max;}

		public double? _overlayMin()
		{
return this.min;}

		public double? _overlayMax()
		{
return this.max;}
	}

	public class _EmptyDimension : _Dimension
	{
	}

	/// <summary>
	/// A null bound means "derive from the data"; a non-null bound set through _setMin or _setMax
	/// overrides the data until it is set back to null.
	/// </summary>
	public class _LinearDataFieldDimension : _Dimension, ILinearDimension, IDimension, IDataFieldDimension, IValueModifiableDimension
	{ 

		
	private double? _minValue;
		
	private double? _maxValue;
		
	private readonly IDataFieldDefinition _dataFieldDefinition;
		
	private readonly ValueScaleType _scaleTypeValue;
		public _LinearDataFieldDimension(IDataFieldDefinition dataFieldDefinition, ValueScaleType scaleType)
		{
this._dataFieldDefinition = dataFieldDefinition;
this._scaleTypeValue = scaleType;}

		public void _setMin(double? value)
		{
this._minValue = value;}

		public void _setMax(double? value)
		{
_maxValue = value;}

		public ValueScaleType _scaleType()
		{
return this._scaleTypeValue;}

		/// <summary>
		/// Gathers the non-null values from _dimensionValues and returns null if there are none. On
		/// a logarithmic scale only positive values count: for 3, null, -2 and 5 the result is 3,
		/// while a linear scale gives -2.
		/// </summary>
		public double? _min()
		{
double? value = null;
if (this._minValue != null){
return _minValue;}

var values = new List<double>();
var dimensionValues = _dimensionValues();
for (int i = 0; i < dimensionValues.Length; i++)
{
IDimensionValue dimensionValue = dimensionValues[i];
value = dimensionValue._value();
if (value == null)
continue;
    ArrayExtension.push(values, new double[] { value.Value });
}

if (values.Count <= 0)
    return null;

// Zero and negative numbers have no logarithm, so they are dropped before the minimum is taken.
if (this._scaleTypeValue == ValueScaleType.Logarithmic) {
    return _Utility.min(ArrayExtension.filter(values, v => v > 0));
}
else
{
    return _Utility.min(values);
}}

		/// <summary>
		/// Mirrors _min: an explicit bound wins, then null-valued entries are skipped, and the
		/// logarithmic case keeps only positive values. For 3, null, -2 and 5 the result is 5 on
		/// either scale.
		/// </summary>
		public double? _max()
		{
double? value = null;

if (_maxValue != null){
return _maxValue;}

var values = new List<double>();
var dimensionValues = _dimensionValues();
for (int i = 0; i < dimensionValues.Length; i++)
{
IDimensionValue dimensionValue = dimensionValues[i];
value = dimensionValue._value();
if (value == null)
continue;
    ArrayExtension.push(values, new double[] { value.Value });
}

if (values.Count <= 0)
    return null;

if (this._scaleTypeValue == ValueScaleType.Logarithmic) {
    return _Utility.max(ArrayExtension.filter(values, v => v > 0));
}
else
{
    return _Utility.max(values);
}}

		public void _addValue(IDimensionValue value)
		{
ArrayExtension.push(this._values, new IDimensionValue[] { value });}

		public bool _removeValue(IDimensionValue dimensionValue)
		{
int index = ArrayExtension.indexOf(_values, dimensionValue);
if (index < 0){
return false;}
ArrayExtension.splice(_values, index, 1, Array.Empty<IDimensionValue>());
return true;}


		public IDataFieldDefinition _getDataFieldDefinition()
		{
return this._dataFieldDefinition;}
	}

	public partial class _LinearMultiDataFieldsDimension : _LinearDataFieldDimension, IMultiDataFieldsDimension, IDimension
	{ 

		
	private readonly IDataFieldDefinition[] _dataFieldDefinitions;

		public IDataFieldDefinition[] _getDataFieldDefinitions()
		{
return this._dataFieldDefinitions;}
	}

	/// <summary>
	/// The base is built with a key cast from 0, and _value is overridden to return 0 whatever that
	/// key holds.
	/// </summary>
	public class _ZeroDimensionValue : _DimensionValue
	{ 

		public _ZeroDimensionValue() : base((DataValueType)0d)
		{
}

		public override double? _value()
		{
return 0d;}
	}
}
namespace GrapeCity.DataVisualization.Chart
{
    public class _DimensionValueGroup : _DataModel, IDimensionValueGroup, IGrouping<GrapeCity.DataVisualization.Options.DataValueType>, IDataModel, ITreeNode<IDimensionValueGroup>, IQueryInterface
    {
	
private readonly System.Collections.Generic.List<IDimensionValue> _values;
private System.Collections.Generic.List<IDimensionValueGroup> _children;
private IDimensionValueGroup _parent;
private GrapeCity.DataVisualization.Options.DataValueType _key;
/// <summary>
/// Key, parent and children have private setters, so after construction only the children list's
/// contents can change. A null parent is accepted as given.
/// </summary>
public _DimensionValueGroup(GrapeCity.DataVisualization.Options.DataValueType key, IDataSlices dataSlices, IDimensionValueGroup parent) : base(dataSlices)
	{
this.key = key;
this._values = new System.Collections.Generic.List<IDimensionValue>();
this.parent = parent;
this.children = new System.Collections.Generic.List<IDimensionValueGroup>();
}
public System.Collections.Generic.List<IDimensionValue> _dimensionValues()
	{
return this._values;
}public System.Collections.Generic.List<IDimensionValueGroup> children
	{get{
return this._children;
}
		private set{
this._children = value;
}
}
	
public IDimensionValueGroup parent
	{get{
return this._parent;
}
		private set{
this._parent = value;
}
}
	
public GrapeCity.DataVisualization.Options.DataValueType key
	{get{
return this._key;
}
		private set{
this._key = value;
}
}
	
		/// <summary>
		/// Only the exact, case-sensitive name "IDimensionValueGroup" returns this object; every
		/// other name returns null.
		/// </summary>
		public IQueryInterface queryInterface(string name)
		{
if (name == "IDimensionValueGroup")
	{
return this;}
return null;
	}
}
}
