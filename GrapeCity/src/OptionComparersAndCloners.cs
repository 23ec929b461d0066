/*
 * Supplies singleton equality comparers and copy makers for chart fill option objects: gradient
 * positions, color stops, styled paths, CSS colors, linear and radial gradients and patterns. Each
 * comparer checks reference identity and nulls first, then compares fields, handing numbers,
 * strings and styles to shared comparers. Each comparer also exposes an array comparer built from
 * its own instance. Each cloner builds a fresh option object and applies the source's option()
 * result through _setOption. It then copies the typed fields, cloning nested color stops,
 * positions and pattern paths one element at a time through the other cloners here.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

/// <summary>
/// Compares gradient position options.
/// </summary>
internal class GradientPositionComparer : IEqualityComparer<IGradientPositionOption>
{
    public static readonly GradientPositionComparer Instance;
    public static readonly _ArrayEqualityComparer<IGradientPositionOption> GradientPositionArrayComparer;

    static GradientPositionComparer()
    {
        // Instance is assigned before the array comparer is built because that comparer receives
        // it. Swapping the two lines would hand the array comparer null.
        Instance = new GradientPositionComparer();
        GradientPositionArrayComparer = new _ArrayEqualityComparer<IGradientPositionOption>(Instance);
    }

    /// <summary>
    /// The reference check covers both the same object and two nulls at once, so the next check
    /// only sees cases where exactly one side is null. The keyword must match by != before the
    /// offset goes to the shared number comparer.
    /// </summary>
    public bool _equalsWith(IGradientPositionOption left, IGradientPositionOption right)
    {
        if ((object)left == (object)right)
        {
            return true;
        }
        if (left == null || right == null)
        {
            return false;
        }
        if (left.keyword != right.keyword)
        {
            return false;
        }
        return _NumberEqualityComparer._numberEqualityComparer._equalsWith(left.offset, right.offset);
    }
}

/// <summary>
/// Compares color stop options.
/// </summary>
internal class ColorStopComparer : IEqualityComparer<IColorStopOption>
{
    public static readonly ColorStopComparer Instance;
    public static readonly _ArrayEqualityComparer<IColorStopOption> ColorStopArrayComparer;

    static ColorStopComparer()
    {
        // Same ordering rule as the gradient position comparer: the array comparer needs Instance
        // already set.
        Instance = new ColorStopComparer();
        ColorStopArrayComparer = new _ArrayEqualityComparer<IColorStopOption>(Instance);
    }

    /// <summary>
    /// The stop is compared before the color, and both must match. The shared number and string
    /// comparers decide what counts as equal for each field.
    /// </summary>
    public bool _equalsWith(IColorStopOption left, IColorStopOption right)
    {
        if ((object)left == (object)right)
        {
            return true;
        }
        if (left == null || right == null)
        {
            return false;
        }
        if (!_NumberEqualityComparer._numberEqualityComparer._equalsWith(left.stop, right.stop))
        {
            return false;
        }
        return _StringEqualityComparer._stringEqualityComparer._equalsWith(left.color, right.color);
    }
}

/// <summary>
/// Compares path with style options.
/// </summary>
internal class PathWithStyleComparer : IEqualityComparer<IPathWithStyleOption>
{
    public static readonly PathWithStyleComparer Instance;
    public static readonly _ArrayEqualityComparer<IPathWithStyleOption> PathWithStyleArrayComparer;

    static PathWithStyleComparer()
    {
        Instance = new PathWithStyleComparer();
        PathWithStyleArrayComparer = new _ArrayEqualityComparer<IPathWithStyleOption>(Instance);
    }

    /// <summary>
    /// Content is compared with the == operator, while style goes to the default style comparer.
    /// Two paths with equal content but different styles are therefore unequal.
    /// </summary>
    public bool _equalsWith(IPathWithStyleOption left, IPathWithStyleOption right)
    {
        if ((object)left == (object)right)
        {
            return true;
        }
        if (left == null || right == null)
        {
            return false;
        }
        if (!(left.content == right.content))
        {
            return false;
        }
        return _StyleOptionEqualityComparer._defaultEqualityComparer._equalsWith(left.style, right.style);
    }
}

/// <summary>
/// Clones CSS color options.
/// </summary>
internal class CssColorCloner : ICloneMaker<ICssColorOption>
{
    public static readonly CssColorCloner Instance = new CssColorCloner();

    /// <summary>
    /// Unlike the other cloners, this clone is produced by _buildColorOption from the source color,
    /// and the option() result is applied on top afterwards.
    /// </summary>
    public ICssColorOption _cloneOf(ICssColorOption optionInstance)
    {
        _CssColorOption clone = _CssColorOption._buildColorOption(optionInstance.color);
        clone._setOption(optionInstance.option());
        return clone;
    }
}

/// <summary>
/// Clones linear gradient options.
/// </summary>
internal class LinearGradientCloner : ICloneMaker<ILinearGradientOption>
{
    public static readonly LinearGradientCloner Instance = new LinearGradientCloner();

    public ILinearGradientOption _cloneOf(ILinearGradientOption optionInstance)
    {
        // The clone starts from an empty option. Typed fields assigned after _setOption replace
        // anything that call may have set for them.
        _LinearGradientOption clone = new _LinearGradientOption(default(JsonElement?), false);
        clone._setOption(optionInstance.option());
        clone.angle = optionInstance.angle;
        System.Collections.Generic.List<IColorStopOption> colorStops = null;
        // A null source list stays null instead of becoming empty, and null entries are kept in
        // place. For example, [a, null, b] becomes [clone of a, null, clone of b], so indexes
        // still match the source.
        if (optionInstance.colorStops != null)
        {
            colorStops = new System.Collections.Generic.List<IColorStopOption>();
            foreach (IColorStopOption colorStop in optionInstance.colorStops)
            {
                ArrayExtension.push(colorStops, colorStop == null ? null : ColorStopCloner.Instance._cloneOf(colorStop));
            }
        }
        clone.colorStops = colorStops;
        return clone;
    }
}

/// <summary>
/// Clones radial gradient options.
/// </summary>
internal class RadialGradientCloner : ICloneMaker<IRadialGradientOption>
{
    public static readonly RadialGradientCloner Instance = new RadialGradientCloner();

    public IRadialGradientOption _cloneOf(IRadialGradientOption optionInstance)
    {
        // Follows the linear cloner's steps, but extentKeyword is copied directly. Two lists,
        // colorStops and position, are each rebuilt element by element with nulls kept.
        _RadialGradientOption clone = new _RadialGradientOption(default(JsonElement?), false);
        clone._setOption(optionInstance.option());
        clone.extentKeyword = optionInstance.extentKeyword;
        System.Collections.Generic.List<IColorStopOption> colorStops = null;
        if (optionInstance.colorStops != null)
        {
            colorStops = new System.Collections.Generic.List<IColorStopOption>();
            foreach (IColorStopOption colorStop in optionInstance.colorStops)
            {
                ArrayExtension.push(colorStops, colorStop == null ? null : ColorStopCloner.Instance._cloneOf(colorStop));
            }
        }
        clone.colorStops = colorStops;
        // Position entries go through GradientPositionCloner, so each one gets its own
        // _GradientPositionOption.
        System.Collections.Generic.List<IGradientPositionOption> position = null;
        if (optionInstance.position != null)
        {
            position = new System.Collections.Generic.List<IGradientPositionOption>();
            foreach (IGradientPositionOption gradientPosition in optionInstance.position)
            {
                ArrayExtension.push(position, gradientPosition == null ? null : GradientPositionCloner.Instance._cloneOf(gradientPosition));
            }
        }
        clone.position = position;
        return clone;
    }
}

/// <summary>
/// Clones pattern options.
/// </summary>
internal class PatternCloner : ICloneMaker<IPatternOption>
{
    public static readonly PatternCloner Instance = new PatternCloner();

    public IPatternOption _cloneOf(IPatternOption optionInstance)
    {
        _PatternOption clone = new _PatternOption(default(JsonElement?), false);
        clone._setOption(optionInstance.option());
        // A null color stays null; otherwise it is passed to the shared color clone maker.
        clone.color = optionInstance.color == null ? null : _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(optionInstance.color);
        System.Collections.Generic.List<IPathWithStyleOption> pattern = null;
        if (optionInstance.pattern != null)
        {
            pattern = new System.Collections.Generic.List<IPathWithStyleOption>();
            foreach (IPathWithStyleOption component in optionInstance.pattern)
            {
                // Each path component goes through PathWithStyleOptionCloneMaker, with null
                // components kept at their index.
                ArrayExtension.push(pattern, component == null ? null : PathWithStyleOptionCloneMaker.Instance._cloneOf(component));
            }
        }
        clone.pattern = pattern;
        return clone;
    }
}

/// <summary>
/// Clones gradient position options.
/// </summary>
internal class GradientPositionCloner : ICloneMaker<IGradientPositionOption>
{
    public static readonly GradientPositionCloner Instance = new GradientPositionCloner();

    public IGradientPositionOption _cloneOf(IGradientPositionOption optionInstance)
    {
        _GradientPositionOption clone = new _GradientPositionOption(default(JsonElement?), false);
        clone._setOption(optionInstance.option());
        // Keyword and offset are the only typed fields copied here, assigned as-is after the
        // option() result is applied.
        clone.keyword = optionInstance.keyword;
        clone.offset = optionInstance.offset;
        return clone;
    }
}

/// <summary>
/// Clones color stop options.
/// </summary>
internal class ColorStopCloner : ICloneMaker<IColorStopOption>
{
    public static readonly ColorStopCloner Instance = new ColorStopCloner();

    public IColorStopOption _cloneOf(IColorStopOption optionInstance)
    {
        _ColorStopOption clone = new _ColorStopOption(default(JsonElement?), false);
        clone._setOption(optionInstance.option());
        // Color and stop are assigned as-is. This is the cloner both gradient cloners call for
        // each non-null stop.
        clone.color = optionInstance.color;
        clone.stop = optionInstance.stop;
        return clone;
    }
}
