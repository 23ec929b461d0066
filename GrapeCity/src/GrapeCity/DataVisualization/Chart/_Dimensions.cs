/*
 * Defines the chart dimension types that hold data-field values. Ordinal dimensions keep their
 * values in the inherited _values list in insertion order and count positions from 1. Linear
 * dimensions derive min and max from their values unless a bound has been set, and leave out
 * non-positive values on a logarithmic scale. The multi-field variants pass their first field
 * definition to the single-field base, or null when the array is empty, and keep the full array
 * for _getDataFieldDefinitions. Overlay dimensions hold optional bounds, and the zero value always
 * reports 0.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart{
public partial class _CategoryDataFieldDimension:_OrdinalDataFieldDimension,ICategoryDimension,IMultiDataFieldsDimension {
/// <summary>
/// Category tree for this dimension, stored as given; it is separate from the always-empty group
/// list created by the ordinal base constructor.
/// </summary>
private readonly List<IDimensionValueGroup> dimensionValueGroups;
/// <summary>
/// All fields of the dimension; the first one is also what _getDataFieldDefinition returns.
/// </summary>
private readonly IDataFieldDefinition[] dataFieldDefinitions;
/// <summary>
/// A category dimension over several data fields: the first field stands for the dimension, the
/// groups hold the category tree and the values are its ordinal leaves.
/// </summary>
public _CategoryDataFieldDimension(IDataFieldDefinition[] dataFieldDefinitions, List<IDimensionValueGroup> dimensionValueGroups, IDimensionValue[] dimensionValues):base(dataFieldDefinitions.Length > 0 ? dataFieldDefinitions[0] : null, dimensionValues){ this.dataFieldDefinitions = dataFieldDefinitions; this.dimensionValueGroups = dimensionValueGroups;}
public List<IDimensionValueGroup> _dimensionValueGroups(){ return dimensionValueGroups;}
public IDataFieldDefinition[] _getDataFieldDefinitions(){ return dataFieldDefinitions;}
}
}
namespace GrapeCity.DataVisualization.Chart{
public class _OrdinalDataFieldDimension:_Dimension,IOrdinalDimension,IDataFieldDimension,IValueModifiableDimension {
public const int __ORDINALDIMENSION_INDEXBASE__ = 1;
/// <summary>
/// Appends each given value in array order, so an ordinal position follows the order of the input
/// array.
/// </summary>
public _OrdinalDataFieldDimension(IDataFieldDefinition dataFieldDefinition, IDimensionValue[] dimensionValues){ _dimensionValueGroups = new List<IDimensionValueGroup>(); _dataFieldDefinition = dataFieldDefinition; foreach(var dimensionValue in dimensionValues){ ArrayExtension.push(_values,new[]{dimensionValue});}}
private readonly List<IDimensionValueGroup> _dimensionValueGroups;
private readonly IDataFieldDefinition _dataFieldDefinition;
public List<IDimensionValueGroup> _dimensionValueGroups1(){ return _dimensionValueGroups;}
/// <summary>
/// Positions start at 1, the same value as the constant above.
/// </summary>
public double _indexBase(){ return 1d;}
public double _count(){ return _values.Count;}
public void _addValue(IDimensionValue value){ ArrayExtension.push(_values,new[]{value});}
/// <summary>
/// Removes only the first match found by indexOf. If the value is absent, it returns false and
/// leaves the list unchanged.
/// </summary>
public bool _removeValue(IDimensionValue dimensionValue){ int index=ArrayExtension.indexOf(_values,dimensionValue); if(index<0){return false;} ArrayExtension.splice(_values,index,1);return true;}
public IDataFieldDefinition _getDataFieldDefinition(){ return _dataFieldDefinition;}
}
}
namespace GrapeCity.DataVisualization.Chart{
public class _OverlayDimension:_Dimension,IOverlayDimension {
/// <summary>
/// Both bounds are kept as given: null means that side is unset, and the code does not check that
/// min is at most max.
/// </summary>
public _OverlayDimension(double? min, double? max){ overlayMin=min; overlayMax=max;}
private readonly double? overlayMin;
public double? _overlayMin(){ return overlayMin;}
private readonly double? overlayMax;
public double? _overlayMax(){ return overlayMax;}
}
}
namespace GrapeCity.DataVisualization.Chart{
/// <summary>
/// Adds no state or behaviour beyond the base dimension.
/// </summary>
public class _EmptyDimension:_Dimension {
public _EmptyDimension(){ }
}
}
namespace GrapeCity.DataVisualization.Chart{
public class _LinearDataFieldDimension:_Dimension,ILinearDimension,IDataFieldDimension,IValueModifiableDimension {
private double? min;
private double? max;
private readonly IDataFieldDefinition dataFieldDefinition;
private readonly ValueScaleType scaleType;
public _LinearDataFieldDimension(IDataFieldDefinition dataFieldDefinition, ValueScaleType scaleType){ this.dataFieldDefinition = dataFieldDefinition; this.scaleType = scaleType;}
/// <summary>
/// Passing null clears an explicit bound, so _min goes back to computing it from the values.
/// </summary>
public void _setMin(double? value){ min=value;}
public void _setMax(double? value){ max=value;}
public ValueScaleType _scaleType(){ return scaleType;}
/// <summary>
/// An explicit min wins. Otherwise null values are skipped; for values 5, null, -2 and 0.5 the
/// result is -2 on a linear scale, and 0.5 on a logarithmic scale because only positive values are
/// kept. With no non-null values the result is null.
/// </summary>
public double? _min(){ if(min!=null){return min;} var values=new List<double>(); IDimensionValue[] _arr=_dimensionValues(); for(int _i=0;_i<_arr.Length;_i++){IDimensionValue item=_arr[_i]; double? _obj=item._value(); if(_obj!=null){ArrayExtension.push(values,new[]{_obj.Value});}} if(values.Count>0){ if(scaleType==ValueScaleType.Logarithmic){return new double?(_Utility.min(ArrayExtension.filter(values,a=>0<a)));} return new double?(_Utility.min(values));} return null;}
/// <summary>
/// Mirrors _min: for values 5, -2 and 0.5 the result is 5 on both scales, since the largest value
/// is positive.
/// </summary>
public double? _max(){ if(max!=null){return max;} var values=new List<double>(); IDimensionValue[] _arr=_dimensionValues(); for(int _i=0;_i<_arr.Length;_i++){IDimensionValue item=_arr[_i]; double? _obj=item._value(); if(_obj!=null){ArrayExtension.push(values,new[]{_obj.Value});}} if(values.Count>0){ if(scaleType==ValueScaleType.Logarithmic){return new double?(_Utility.max(ArrayExtension.filter(values,a=>0<a)));} return new double?(_Utility.max(values));} return null;}
public void _addValue(IDimensionValue value){ ArrayExtension.push(_values,new[]{value});}
public bool _removeValue(IDimensionValue dimensionValue){ int index=ArrayExtension.indexOf(_values,dimensionValue); if(index<0){return false;} ArrayExtension.splice(_values,index,1); return true;}
public IDataFieldDefinition _getDataFieldDefinition(){ return dataFieldDefinition;}
}
}
namespace GrapeCity.DataVisualization.Chart{
public partial class _LinearMultiDataFieldsDimension:_LinearDataFieldDimension,IMultiDataFieldsDimension {
public IDataFieldDefinition[] _getDataFieldDefinitions(){ return dataFieldDefinitions;}
private readonly IDataFieldDefinition[] dataFieldDefinitions;
/// <summary>
/// A linear dimension over several data fields; the first field stands for the dimension.
/// </summary>
public _LinearMultiDataFieldsDimension(IDataFieldDefinition[] dataFieldDefinitions, ValueScaleType scaleType):base(dataFieldDefinitions.Length > 0 ? dataFieldDefinitions[0] : null, scaleType){ this.dataFieldDefinitions = dataFieldDefinitions;}
}
}
namespace GrapeCity.DataVisualization.Chart{
public class _ZeroDimensionValue:_DimensionValue {
public _ZeroDimensionValue():base(0d){}
/// <summary>
/// Always returns 0, whatever value the base holds.
/// </summary>
public override double? _value(){ return 0d;}
}
}
