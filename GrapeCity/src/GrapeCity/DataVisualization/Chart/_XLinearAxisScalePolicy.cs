/*
 * Two linear axis scale policies, one for X axes and one for Y axes. Each builder returns itself
 * only for a Linear scale on its own axis type, and null otherwise. The Y policy also pads its
 * value range toward zero.
 */
namespace GrapeCity.DataVisualization.Chart
{
public class _XLinearAxisScalePolicy : _BaseLinearAxisScalePolicy, IAxisScalePolicyBuilder, IQueryInterface
{
public static readonly _XLinearAxisScalePolicy _xLinearAxisScalePolicy = new _XLinearAxisScalePolicy();

/// <summary>
/// Returns this same object rather than a new policy, so the builder and the policy are one
/// instance.
/// </summary>
public IAxisScalePolicy buildAxisScalePolicy(IAxisModel owner, Options.ValueScaleType scaleType)
{
    if (scaleType != Options.ValueScaleType.Linear)
    {
        return null;
    }

    if (owner.axisType != Options.AxisType.X)
    {
        return null;
    }

    return this;
}

public override IQueryInterface queryInterface(string name)
{
    if (name == nameof(IAxisScalePolicyBuilder))
    {
        return this;
    }

    return base.queryInterface(name);
}
}

public class _YLinearAxisScalePolicy : _BaseLinearAxisScalePolicy, IAxisScalePolicyBuilder, IQueryInterface
{
public static readonly _YLinearAxisScalePolicy _yLinearAxisScalePolicy = new _YLinearAxisScalePolicy();

public override IDataDomain calculateMinMax(double? min, double? max)
{
    if (!min.HasValue && !max.HasValue)
    {
        min = 0;
        max = 0;
    }

    // Equal bounds are stretched to include zero, so 10 and 10 become 0 and 10.
    if (min == max)
    {
        min = GrapeCity.DataVisualization.TypeScript.Math.min(0, min);
        max = GrapeCity.DataVisualization.TypeScript.Math.max(0, max);
    }

    // A missing bound counts as 0 here, so 10 and 25 give a span of 15 / 1.5 = 10.
    var span = ((max.HasValue ? max.Value : 0) - (min.HasValue ? min.Value : 0)) / 1.5;

    // Positive ranges drop by the span but stop at zero: 10 to 25 becomes 0 to 25, while 20 to 35
    // becomes 10 to 35.
    if (min > 0)
    {
        min = min - span;

        if (min < 0)
        {
            min = new double?(0);
        }
    }
    else if (max < 0)
    {
        // Negative ranges are mirrored, rising by the span and capped at zero.
        max = max + span;

        if (max > 0)
        {
            max = new double?(0);
        }
    }

    return new _DataDomain(min, max);
}

public IAxisScalePolicy buildAxisScalePolicy(IAxisModel owner, Options.ValueScaleType scaleType)
{
    if (scaleType != Options.ValueScaleType.Linear)
    {
        return null;
    }

    if (owner.axisType != Options.AxisType.Y)
    {
        return null;
    }

    return this;
}

public override IQueryInterface queryInterface(string name)
{
    if (name == nameof(IAxisScalePolicyBuilder))
    {
        return this;
    }

    return base.queryInterface(name);
}
}
}
