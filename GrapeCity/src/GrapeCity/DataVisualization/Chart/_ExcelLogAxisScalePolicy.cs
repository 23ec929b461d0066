/*
 * Works out the value range and the major and minor tick positions for a logarithmic axis, and
 * serves itself as the scale policy when a logarithmic scale is requested. calculateMinMax widens
 * the range to take in 1. The tick generators step geometrically from min up to max.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{

public class _ExcelLogAxisScalePolicy : _BaseLogAxisScalePolicy, IAxisScalePolicyBuilder, IQueryInterface{
public static readonly _ExcelLogAxisScalePolicy _excelLogAxisScalePolicy = new _ExcelLogAxisScalePolicy();
public override IDataDomain calculateMinMax (double? min, double? max)
{
if (!min.HasValue && !max.HasValue)
{
min = max = 1;
}
// A single value, such as 5 and 5, widens to 1 through 5.
if (min == max)
{
min = Math.min(1, min);
max = Math.max(1, max);
}
if (min > 1)
{
min = 1;
}
else if (!max.HasValue || max < 1)
{
max = 1;
}
        return new _DataDomain(min, max);
}

public override List<double> generateMajorTicks (double min, double max, double logBase, double majorUnit)
{
var ticks = new List<double>();
var major = logBase;
// The step factor is logBase unless a usable majorUnit at least that large is given; 1 to 100 in
// base 10 gives 1, 10 and 100. A factor of exactly 1 gives no ticks.
if (!Functions.isNaN(majorUnit) && majorUnit > 0 && majorUnit != 1 && majorUnit >= logBase)
{
major = majorUnit;
}
if (major > 1)
{
var value = min;
while (value <= max)
{
ticks.push(value);
value *= major;
}
}
else if (major < 1)
{
var value0 = min;
while (value0 <= max)
{
ticks.push(value0);
value0 /= major;
}
ticks.reverse();
}

return ticks;

}

public override List<double> generateMinorTicks (double min, double max, double logBase, double minorUnit)
{
var ticks = new List<double>();
var major = logBase;
if (!Functions.isNaN(minorUnit) && minorUnit > 0 && minorUnit != 1 && minorUnit >= logBase)
{
major = minorUnit;
}
if (logBase > 1)
{
var majorPowerMin = Math.pow(logBase, 2);
// The step shrinks to at most logBase squared; each pass then adds the in-range multiples 1 to
// logBase-1 of the current power.
while (major > majorPowerMin)
{
major /= logBase;
}
var power = min / logBase * major;
while (power <= max)
{
for (var i = 1; i < logBase; i++)
{
var value = i * power;
if (value >= min && value <= max)
{
ticks.push(i * power);
}
}
power *= major;
}
}
return ticks;
}

        public  IAxisScalePolicy buildAxisScalePolicy (IAxisModel owner, ValueScaleType scaleType)
{
if (scaleType == ValueScaleType.Logarithmic)
{
return this;
}

return null;
}
public override IQueryInterface queryInterface (string name)
{
if (name == "IAxisScalePolicyBuilder")
{
return this;
}

return base.queryInterface(name);
}
}


}
