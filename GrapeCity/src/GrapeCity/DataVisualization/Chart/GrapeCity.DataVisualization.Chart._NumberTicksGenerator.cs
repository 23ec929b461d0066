/*
 * Produces evenly spaced numeric axis ticks that cover a range. The constructor rejects maximum <
 * minimum and count <= 0. _ticks computes the list on its first call and caches it, so a unit set
 * later with _setUnit has no effect on that list. With no unit set, the step is range/count
 * snapped to 1, 2, 5 or 10 times a power of ten. Tick values pass through toFixed/parseFloat to
 * remove floating-point drift.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Chart
{
public class _NumberTicksGenerator
{
/// <summary>
/// √2, √10 and √50 are the geometric midpoints between 1, 2, 5 and 10, so _calculateStepFor picks
/// the nearest step on a log scale; set once in the static constructor.
/// </summary>
static double _sqrt50;
static double _sqrt10;
static double _sqrt2;
double _minimum_dataMember;
double _maximum_dataMember;
double _count_dataMember;
Nullable<double> _unit_dataMember;
List<double> _ticks_dataMember;
public Nullable<double> _getUnit(){return _unit_dataMember;}

public void _setUnit(Nullable<double> value){_unit_dataMember = value;}

public List<double> _ticks()
{if (_ticks_dataMember == null)
{this._ticks_dataMember = this._calculateTicks(this._minimum(),this._maximum());}

return this._ticks_dataMember;}

protected double _minimum(){return _minimum_dataMember;}

protected double _maximum(){return _maximum_dataMember;}

protected double _count(){return _count_dataMember;}

public _NumberTicksGenerator(double minimum,double maximum,double count)
{if (maximum < minimum)
{throw new AssertError(ErrorCode.LowerThanOrEqualToNumberValueRequired , new object[] {maximum,minimum});}
if (count <= 0)
{throw new AssertError(ErrorCode.PositiveIntegerExpected , new object[] {count});}
_minimum_dataMember = minimum;
this._maximum_dataMember = maximum;
this._count_dataMember = count;}

/// <summary>
/// Counts how many times a must be multiplied by 10 to leave (-1, 1), e.g. 0.05 gives 2 and any
/// value of 1 or more gives 0; 0 returns 0 to avoid looping forever.
/// </summary>
double _calculatePrecision(double a)
{if (a == 0)
{return 0;}
int prc = 0;
while (-1 < a && a < 1)
{a *= 10;
prc++;}
return prc;}

protected List<double> _calculateTicks(double minimum,double maximum)
{var ticks = new List<double>();
// An empty range (minimum == maximum) yields that single value as the only tick.
if (minimum == maximum)
{ticks.push(minimum);}
else
{Nullable<double> unit = this._getUnit();
if (unit == null)
{unit = this._calculateStepFor(minimum,maximum,this._count());}
double pr = this._calculatePrecision(unit.Value);
// A unit set through _setUnit keeps its decimal places, up to the 15 that toFixed can round to.
while (this._getUnit() != null && pr < 15 && this._adjustPrecision(unit.Value,pr) != unit.Value)
{pr++;}
unit = this._adjustPrecision(unit.Value,pr);
// The range is widened outward to multiples of the unit, e.g. 3..97 with unit 20 becomes 0..100,
// giving ticks 0, 20, 40, 60, 80, 100.
double minn = GrapeCity.DataVisualization.TypeScript.Math.floor(minimum / unit.Value) * unit.Value;
double max = GrapeCity.DataVisualization.TypeScript.Math.ceil(maximum / unit.Value) * unit.Value;
double t = this._adjustPrecision(minn,pr);
// Both sides are rounded to pr places, so accumulated error in t cannot drop the last tick at max.
while (t <= this._adjustPrecision(max,pr))
{ticks.push(t);
t = this._adjustPrecision(t + unit.Value,pr);}
}
return ticks;}

double _adjustPrecision(double a,double b)
{return Functions.parseFloat(NumberExtension.toFixed(a,b));}

/// <summary>
/// Step is the raw spacing err scaled by its power of ten. For 0..100 with count 5: err = 20, unit
/// = 10, ret = 2. Since √2 ≤ 2 &lt; √10, the step becomes 20.
/// </summary>
double _calculateStepFor(double min,double max,double count)
{if (max < min)
{throw new AssertError(ErrorCode.LowerThanOrEqualToNumberValueRequired , new object[] {max,min});}
if (count <= 0)
{throw new AssertError(ErrorCode.PositiveIntegerExpected , new object[] {count});}
double err = (max - min) / count;
double unit = GrapeCity.DataVisualization.TypeScript.Math.pow(10,GrapeCity.DataVisualization.TypeScript.Math.floor(GrapeCity.DataVisualization.TypeScript.Math.log(err)/GrapeCity.DataVisualization.TypeScript.Math.LN10));
double ret = err / unit;
if (ret >= _sqrt50)
{unit *= 10;}
else if (ret >= _sqrt10)
{unit *= 5;}
else if (ret >= _sqrt2)
{unit *= 2;}
return unit;}

static _NumberTicksGenerator()
{_sqrt50 = GrapeCity.DataVisualization.TypeScript.Math.sqrt(50);
_NumberTicksGenerator._sqrt10 = GrapeCity.DataVisualization.TypeScript.Math.sqrt(10);
_NumberTicksGenerator._sqrt2 = GrapeCity.DataVisualization.TypeScript.Math.sqrt(2);
}

}

}
