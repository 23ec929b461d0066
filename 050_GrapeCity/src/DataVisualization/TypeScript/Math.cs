/*
 * Exposes math functions and constants as lowercase static members that delegate to System.Math.
 * Most functions take a nullable double and treat a missing value as 0.0 before computing. The int
 * overloads convert to double first. The inverse hyperbolic functions are computed from logarithm
 * formulas rather than delegated. The static constructor sets the constants and creates the single
 * Random that random() draws from.
 */
using System;
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.TypeScript;
public static class Math
{
    /// <summary>
    /// Created once in the static constructor and shared by every random() call, so values come
    /// from one continuing sequence.
    /// </summary>
    private static readonly  Random generator;
    /// <summary>
    /// This and the other constants below are readonly, so they are assigned only in the static
    /// constructor and cannot change afterwards.
    /// </summary>
    public static readonly  double E;
    public static readonly  double PI;
    public static readonly  double LN2;
    public static readonly  double LN10;
    public static readonly  double LOG2E;
    public static readonly  double LOG10E;
    public static readonly  double SQRT1_2;
    public static readonly  double SQRT2;
    public static  double abs(int v)
    {
        return (double) System.Math.Abs(v);
    }
    public static  double abs(double? v)
    {
        // A null argument is replaced by 0.0, so abs(null) returns 0; the nullable overloads below
        // repeat this rule.
        if (!v.HasValue)
            v = (double) 0.0;
        return System.Math.Abs(v.Value);
    }
    public static  double acos(int v)
    {
        return System.Math.Acos((double) v);
    }
    public static  double acos(double? v)
    {
        if (!v.HasValue)
            v = (double) 0.0;
        return System.Math.Acos(v.Value);
    }
    public static  double acosh(int v)
    {
        var x = (double) v;
        // Uses acosh(x) = ln(x + sqrt(x*x - 1)); x = 1 gives ln(1) = 0, and any x below 1, such as
        // 0, takes the square root of a negative number and yields NaN.
        return System.Math.Log(x + System.Math.Sqrt(x * x - 1.0));
    }
    public static  double acosh(double? v)
    {
        // Because null becomes 0.0, acosh(null) falls below the domain and returns NaN.
        if (!v.HasValue)
            v = (double) 0.0;
        var x = v.Value;
        return System.Math.Log(x + System.Math.Sqrt(x * x - 1.0));
    }
    public static  double asin(int v)
    {
        return System.Math.Asin((double) v);
    }
    public static  double asin(double? v)
    {
        if (!v.HasValue)
            v = (double) 0.0;
        return System.Math.Asin(v.Value);
    }
    public static  double asinh(int v)
    {
        var x = (double) v;
        // Uses asinh(x) = ln(x + sqrt(x*x + 1)), which is defined for every x; x = 0 gives ln(1) =
        // 0.
        return System.Math.Log(x + System.Math.Sqrt(x * x + 1.0));
    }
    public static  double asinh(double? v)
    {
        if (!v.HasValue)
            v = (double) 0.0;
        var x = v.Value;
        return System.Math.Log(x + System.Math.Sqrt(x * x + 1.0));
    }
    public static  double atan(int v)
    {
        return System.Math.Atan((double) v);
    }
    public static  double atan(double? v)
    {
        if (!v.HasValue)
            v = (double) 0.0;
        return System.Math.Atan(v.Value);
    }
    public static  double atanh(int v)
    {
        var x = (double) v;
        // Uses atanh(x) = 0.5 * ln((1 + x) / (1 - x)) in double arithmetic, so x = 1 divides by
        // zero to +Infinity instead of throwing, x = -1 gives ln(0) = -Infinity, and |x| > 1
        // yields NaN.
        return 0.5 * System.Math.Log((1.0 + x) / (1.0 - x));
    }
    public static  double atanh(double? v)
    {
        if (!v.HasValue)
            v = (double) 0.0;
        var x = v.Value;
        return 0.5 * System.Math.Log((1.0 + x) / (1.0 - x));
    }
    public static  double atan2(double? y, double? x)
    {
        if (!y.HasValue)
            y = (double) 0.0;
        if (!x.HasValue)
            x = (double) 0.0;
        // With both arguments null this is Atan2(0, 0), which returns 0.
        return System.Math.Atan2(y.Value, x.Value);
    }
    public static  double ceil(double? v)
    {
        if (!v.HasValue)
            v = (double) 0.0;
        return System.Math.Ceiling(v.Value);
    }
    /// <summary>
    /// An int is already whole, so ceil and floor return it unchanged.
    /// </summary>
    public static  int ceil(int v)
    {
        return v;
    }
    public static  double cos(int v)
    {
        return System.Math.Cos((double) v);
    }
    public static  double cos(double v)
    {
        return System.Math.Cos(v);
    }
    public static  double cos(double? v)
    {
        if (!v.HasValue)
            v = (double) 0.0;
        return System.Math.Cos(v.Value);
    }
    public static  double cosh(double? v)
    {
        if (!v.HasValue)
            v = (double) 0.0;
        return System.Math.Cosh(v.Value);
    }
    public static  double exp(double? v)
    {
        if (!v.HasValue)
            v = (double) 0.0;
        return System.Math.Exp(v.Value);
    }
    public static  double floor(double? v)
    {
        if (!v.HasValue)
            v = (double) 0.0;
        return System.Math.Floor(v.Value);
    }
    public static  int floor(int v)
    {
        return v;
    }
    public static  double log(double? v)
    {
        if (!v.HasValue)
            v = (double) 0.0;
        // log(null) becomes Log(0) and returns -Infinity.
        return System.Math.Log(v.Value);
    }
    public static  double log10(double? v)
    {
        if (!v.HasValue)
            v = (double) 0.0;
        return System.Math.Log10(v.Value);
    }
    public static  double max(params double?[] values)
    {
        // Starting at -Infinity makes an empty call return -Infinity, and null entries count as 0,
        // so max(null, -3) returns 0.
        var result = (double) double.NegativeInfinity;
        foreach (var v in values)
        {
            var value = v.HasValue ? v.Value : 0.0;
            // The first NaN ends the scan and makes the whole result NaN, whatever values come
            // after it.
            if (double.IsNaN(value))
                return double.NaN;
            else
            {
                if (value > result)
                    result = value;
            }
        }
        return result;
    }
    public static  double max(params double[] values)
    {
        // The same scan as above, but without null entries to map; an empty array returns
        // -Infinity.
        var result = (double) double.NegativeInfinity;
        foreach (var v in values)
            if (double.IsNaN(v))
                return double.NaN;
            else
            {
                if (v > result)
                    result = v;
            }
        return result;
    }
    public static  double max(List<double> values)
    {
        // The List overload scans the same way, so an empty list also returns -Infinity.
        var result = (double) double.NegativeInfinity;
        foreach (var value in values)
            if (double.IsNaN(value))
                return double.NaN;
            else
            {
                if (value > result)
                    result = value;
            }
        return result;
    }
    internal static  double MaxOf(double a, double b)
    {
        return System.Math.Max(a, b);
    }
    internal static  double MaxOf(double a, double b, double c, double d)
    {
        // Reduces four values in pairs, Max(Max(a, b), Max(c, d)); System.Math.Max returns NaN if
        // either argument is NaN.
        var num = System.Math.Max(a, b);
        return System.Math.Max(num, System.Math.Max(c, d));
    }
    public static  double min(params double?[] values)
    {
        // Starting at +Infinity makes an empty call return +Infinity, and nulls count as 0, so
        // min(null, 5) returns 0.
        var result = (double) double.PositiveInfinity;
        foreach (var v in values)
        {
            var value = v.HasValue ? v.Value : 0.0;
            if (double.IsNaN(value))
                return double.NaN;
            else
            {
                if (value < result)
                    result = value;
            }
        }
        return result;
    }
    public static  double min(params double[] values)
    {
        // Same NaN rule as max: the first NaN is returned at once.
        var result = (double) double.PositiveInfinity;
        foreach (var v in values)
            if (double.IsNaN(v))
                return double.NaN;
            else
            {
                if (v < result)
                    result = v;
            }
        return result;
    }
    public static  double min(List<double> values)
    {
        var result = (double) double.PositiveInfinity;
        foreach (var value in values)
            if (double.IsNaN(value))
                return double.NaN;
            else
            {
                if (value < result)
                    result = value;
            }
        return result;
    }
    internal static  double MinOf(int a, int b)
    {
        // The minimum is taken in int arithmetic and only then widened to double.
        return System.Math.Min(a, b);
    }
    internal static  double MinOf(double a, double b)
    {
        return System.Math.Min(a, b);
    }
    internal static  double MinOf(double a, double b, double c, double d)
    {
        var num = System.Math.Min(a, b);
        // Takes the smaller value of each pair, then the smaller of the two results.
        return System.Math.Min(num, System.Math.Min(c, d));
    }
    public static  double pow(double? x, double? y)
    {
        if (!x.HasValue)
            x = (double) 0.0;
        if (!y.HasValue)
            y = (double) 0.0;
        // Both nulls map to 0, so pow(null, null) is Pow(0, 0), which returns 1.
        return System.Math.Pow(x.Value, y.Value);
    }
    public static  double random()
    {
        // NextDouble returns a value from 0 inclusive up to but not including 1.
        return generator.NextDouble();
    }
    public static  double round(double? v)
    {
        if (!v.HasValue)
            v = (double) 0.0;
        // AwayFromZero sends ties outward, so 2.5 becomes 3 and -2.5 becomes -3.
        return System.Math.Round(v.Value, MidpointRounding.AwayFromZero);
    }
    public static  double sign(double? v)
    {
        if (!v.HasValue)
            v = (double) 0.0;
        // System.Math.Sign returns -1, 0 or 1 as an int, widened here to double; a NaN input makes
        // it throw ArithmeticException.
        return System.Math.Sign(v.Value);
    }
    public static  double sin(double? v)
    {
        if (!v.HasValue)
            v = (double) 0.0;
        return System.Math.Sin(v.Value);
    }
    public static  double sinh(double? v)
    {
        if (!v.HasValue)
            v = (double) 0.0;
        return System.Math.Sinh(v.Value);
    }
    public static  double sqrt(int v)
    {
        return System.Math.Sqrt((double) v);
    }
    public static  double sqrt(double? v)
    {
        if (!v.HasValue)
            v = (double) 0.0;
        return System.Math.Sqrt(v.Value);
    }
    public static  double tan(double? v)
    {
        if (!v.HasValue)
            v = (double) 0.0;
        return System.Math.Tan(v.Value);
    }
    public static  double tanh(double? v)
    {
        if (!v.HasValue)
            v = (double) 0.0;
        return System.Math.Tanh(v.Value);
    }
    public static  double trunc(double? v)
    {
        if (!v.HasValue)
            v = (double) 0.0;
        // Truncate drops the fraction toward zero, so -2.7 becomes -2 and 2.7 becomes 2.
        return System.Math.Truncate(v.Value);
    }
    static Math()
    {
        // Runs once, before the class is first used, so the generator and constants are set before
        // any member reads them.
        generator = new Random();
        E = 2.718281828459045;
        PI = 3.141592653589793;
        LN2 = 0.6931471805599453;
        LN10 = 2.302585092994046;
        LOG2E = 1.4426950408889634;
        LOG10E = 0.4342944819032518;
        SQRT1_2 = 0.7071067811865476;
        SQRT2 = 1.4142135623730951;
    }
}
