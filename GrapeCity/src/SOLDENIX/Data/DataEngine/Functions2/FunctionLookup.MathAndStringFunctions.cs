/*
 * Adapts numeric and text routines to the expression engine's Variant values. Each method converts
 * its Variant arguments to CLR types, calls a static routine from System.Math or from the imported
 * Strings class, and wraps the return in a new Variant, or in Variant.FromObject for Filter.
 * MathFunctions converts every input to double, except BigMul, which converts to int. In
 * StringFunctions, overloads with one or two Variant parameters fill the remaining arguments with
 * fixed values, while the Variant[] overloads read three or more positional arguments. No state is
 * shared, and any exception raised by a cast or by the called routine passes straight to the
 * caller.
 */
using System;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.VisualBasicReplacement;

namespace GrapeCity.Data.DataEngine.Functions2
{
    internal partial class FunctionLookup
    {
        private static partial class MathFunctions
        {
            /// <summary>
            /// Angles are in radians, as Math.Cos expects, so Cos(0) gives 1.0. The argument first
            /// goes through the Variant's explicit double conversion, so this method accepts
            /// whatever that conversion accepts.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Cos(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Math.Cos((double)v0));
            }
            /// <summary>
            /// Math.Cosh works in double, so large inputs such as 1000 give PositiveInfinity rather
            /// than throwing.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Cosh(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Math.Cosh((double)v0));
            }
            /// <summary>
            /// Exp(1) gives about 2.718. Arguments above roughly 709.78 give PositiveInfinity
            /// instead of an exception.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Exp(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Math.Exp((double)v0));
            }
            /// <summary>
            /// Natural logarithm. Math.Log returns NegativeInfinity for 0 and NaN for a negative
            /// input, and these values are wrapped as they are, so callers see no exception.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Log(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Math.Log((double)v0));
            }
            /// <summary>
            /// Math.Log(value, base) computes the logarithm of v0 in base v1, so Log(8, 2) gives 3.
            /// The value comes first and the base second, so swapping the arguments gives log base
            /// 8 of 2 instead.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Log(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Math.Log((double)v0, (double)v1));
            }
            /// <summary>
            /// Log10(1000) gives 3. Zero and negative inputs give NegativeInfinity and NaN, as with
            /// the one-argument Log.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Log10(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Math.Log10((double)v0));
            }
            /// <summary>
            /// Raises v0 to the power v1 in double arithmetic, so Pow(2, 10) gives 1024. Pow(-8,
            /// 1.0/3) gives NaN because Math.Pow does not take fractional powers of negative
            /// numbers.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Pow(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Math.Pow((double)v0, (double)v1));
            }
            /// <summary>
            /// The input is in radians; Sin(0) gives 0.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Sin(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Math.Sin((double)v0));
            }
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Sinh(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Math.Sinh((double)v0));
            }
            /// <summary>
            /// A negative input gives NaN, not an exception; Sqrt(16) gives 4.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Sqrt(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Math.Sqrt((double)v0));
            }
            /// <summary>
            /// The input is in radians; values near odd multiples of pi/2 give very large results
            /// rather than an error.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Tan(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Math.Tan((double)v0));
            }
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Tanh(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Math.Tanh((double)v0));
            }
            /// <summary>
            /// Both operands go through the Variant's int conversion, and Math.BigMul returns their
            /// full 64-bit product. For example, 2,000,000,000 times 3 gives 6,000,000,000 without
            /// the overflow a plain int multiply would hit. The result Variant is built from a
            /// long.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant BigMul(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Math.BigMul((int)v0, (int)v1));
            }
            /// <summary>
            /// Unlike the % operator, Math.IEEERemainder subtracts v1 times the quotient rounded to
            /// the nearest integer. For 10 and 3, the quotient 3.33 rounds to 3, giving 1. For 11
            /// and 3, the quotient 3.67 rounds to 4, giving -1, where 11 % 3 would give 2. A zero
            /// divisor gives NaN.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant IEEERemainder(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Math.IEEERemainder((double)v0, (double)v1));
            }
        }
        private static partial class StringFunctions
        {
            /// <summary>
            /// Asc and AscW differ only in which Strings routine gets the converted string. Both
            /// take one string argument and wrap the routine's result.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Asc(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.Asc((string)v0));
            }
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant AscW(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.AscW((string)v0));
            }
            /// <summary>
            /// Chr and ChrW take the code through the Variant's int conversion, so a code stored as
            /// a double or a string works only if that conversion accepts it.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Chr(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.Chr((int)v0));
            }
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant ChrW(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.ChrW((int)v0));
            }
            /// <summary>
            /// The two-argument form fixes the include flag to true and the comparison to
            /// CompareMethod.Binary, and passes v1 as the match string.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Filter(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1)
            {
                // The raw object is cast straight to object[]. An array with value-type elements,
                // such as int[], throws InvalidCastException here, while a string[] passes because
                // arrays of reference types are covariant.
                var vActual = (object[])v0.ToObject();
                // Getting the string[] view back lets the call bind to the string-array overload
                // of Strings.Filter; any other reference-element array goes to the object[]
                // overload. The result is wrapped with Variant.FromObject instead of the
                // constructor.
                string[] arrString = (vActual as string[]);
                if (arrString != null)
                    return (GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant.FromObject(Strings.Filter(arrString, (string)v1, true, CompareMethod.Binary)));
                else return (GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant.FromObject(Strings.Filter(vActual, (string)v1, true, CompareMethod.Binary)));
            }
            /// <summary>
            /// Arguments are read by position: source array, match string, include flag, and an
            /// optional CompareMethod at index 3. Elements after index 3 are ignored. With exactly
            /// three arguments, the comparison is CompareMethod.Binary.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Filter(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant[] v)
            {
                // Fewer than three arguments cannot supply the include flag, so they are rejected
                // before any element is read.
                if (v.Length < 3)
                    throw new ArgumentException("Wrong arguments count");
                var vActual = (object[])v[0].ToObject();
                string[] arrString = (vActual as string[]);
                if (arrString != null)
                {
                    string match = (string)v[1];
                    bool include = (bool)v[2];
                    if (v.Length == 3)
                        return (GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant.FromObject(Strings.Filter(arrString, match, include, CompareMethod.Binary)));
                    // The CompareMethod is cast from v[3]'s raw object, not through a Variant
                    // conversion. The boxed value must already be castable to CompareMethod, or
                    // the cast throws InvalidCastException.
                    CompareMethod compare = (CompareMethod)(v[3].ToObject());
                    return (GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant.FromObject(Strings.Filter(arrString, match, include, compare)));
                }
                else
                {
                    // This branch matches the string[] branch above and differs only in passing
                    // the object[] to Strings.Filter.
                    string match = (string)v[1];
                    bool include = (bool)v[2];
                    if (v.Length == 3)
                        return (GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant.FromObject(Strings.Filter(vActual, match, include, CompareMethod.Binary)));
                    CompareMethod compare = (CompareMethod)(v[3].ToObject());
                    return (GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant.FromObject(Strings.Filter(vActual, match, include, compare)));
                }
            }
            /// <summary>
            /// The value goes in as its raw object, so the routine sees its original type, while
            /// the format string comes through the Variant's string conversion.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Format(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.Format(v0.ToObject(), (string)v1));
            }
            /// <summary>
            /// Passes -1 for digits and TriState.UseDefault for the leading-digit, parentheses and
            /// grouping options. The one-argument FormatNumber and FormatPercent below pass the
            /// same fixed values.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant FormatCurrency(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.FormatCurrency(v0.ToObject(), -1, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault));
            }
            /// <summary>
            /// Only the digit count comes from the caller, through the int conversion; the three
            /// TriState options stay at UseDefault.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant FormatCurrency(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.FormatCurrency(v0.ToObject(), (int)v1, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault));
            }
            /// <summary>
            /// Arguments are read by position: value, digit count, leading digit, parentheses and
            /// digit grouping. Three, four, or five or more arguments fill more of the options, and
            /// each option not supplied stays TriState.UseDefault. Anything after index 4 is
            /// ignored.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant FormatCurrency(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant[] v)
            {
                // Fewer than three arguments are rejected here, because this form always reads the
                // leading-digit option at index 2.
                if (v.Length < 3)
                    throw new ArgumentException("Wrong arguments count");
                object expression = v[0].ToObject();
                int digits = (int)v[1];
                // TriState values are cast from the raw object, not converted through the Variant.
                // A boxed double, for example, throws InvalidCastException instead of being
                // rounded.
                TriState leadingDigit = (TriState)(v[2].ToObject());
                if (v.Length == 3)
                    return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.FormatCurrency(expression, digits, leadingDigit, TriState.UseDefault, TriState.UseDefault));
                // This runs only after the three-argument return, so v[3] is read only when it
                // exists; the same holds for v[4] below.
                TriState useParens = (TriState)(v[3].ToObject());
                if (v.Length == 4)
                    return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.FormatCurrency(expression, digits, leadingDigit, useParens, TriState.UseDefault));
                TriState groupDigits = (TriState)(v[4].ToObject());
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.FormatCurrency(expression, digits, leadingDigit, useParens, groupDigits));
            }
            /// <summary>
            /// With no format argument, DateFormat.GeneralDate is used. The value must pass the
            /// Variant's DateTime conversion.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant FormatDateTime(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.FormatDateTime((DateTime)v0, DateFormat.GeneralDate));
            }
            /// <summary>
            /// v1's raw object is cast to DateFormat without any Variant conversion. A format name
            /// given as text is not translated, and the cast throws.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant FormatDateTime(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.FormatDateTime((DateTime)v0, (DateFormat)(v1.ToObject())));
            }
            /// <summary>
            /// Uses the same fixed values as the one-argument FormatCurrency: -1 digits and
            /// UseDefault for every TriState option.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant FormatNumber(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.FormatNumber(v0.ToObject(), -1, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault));
            }
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant FormatNumber(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.FormatNumber(v0.ToObject(), (int)v1, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault));
            }
            /// <summary>
            /// Matches the FormatCurrency array overload argument for argument, branching on a
            /// length of three, four, or five or more. The same rule holds: fewer than three
            /// arguments throw.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant FormatNumber(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant[] v)
            {
                if (v.Length < 3)
                    throw new ArgumentException("Wrong arguments count");
                object expression = v[0].ToObject();
                int digits = (int)v[1];
                TriState leadingDigit = (TriState)(v[2].ToObject());
                if (v.Length == 3)
                    return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.FormatNumber(expression, digits, leadingDigit, TriState.UseDefault, TriState.UseDefault));
                TriState useParens = (TriState)(v[3].ToObject());
                if (v.Length == 4)
                    return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.FormatNumber(expression, digits, leadingDigit, useParens, TriState.UseDefault));
                TriState groupDigits = (TriState)(v[4].ToObject());
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.FormatNumber(expression, digits, leadingDigit, useParens, groupDigits));
            }
            /// <summary>
            /// Uses the same fixed values as FormatNumber and FormatCurrency; only the Strings
            /// routine differs.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant FormatPercent(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.FormatPercent(v0.ToObject(), -1, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault));
            }
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant FormatPercent(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.FormatPercent(v0.ToObject(), (int)v1, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault));
            }
            /// <summary>
            /// Follows the same positional layout and length branching as the FormatCurrency and
            /// FormatNumber array overloads.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant FormatPercent(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant[] v)
            {
                if (v.Length < 3)
                    throw new ArgumentException("Wrong arguments count");
                object expression = v[0].ToObject();
                int digits = (int)v[1];
                TriState leadingDigit = (TriState)(v[2].ToObject());
                if (v.Length == 3)
                    return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.FormatPercent(expression, digits, leadingDigit, TriState.UseDefault, TriState.UseDefault));
                TriState useParens = (TriState)(v[3].ToObject());
                if (v.Length == 4)
                    return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.FormatPercent(expression, digits, leadingDigit, useParens, TriState.UseDefault));
                TriState groupDigits = (TriState)(v[4].ToObject());
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.FormatPercent(expression, digits, leadingDigit, useParens, groupDigits));
            }
            /// <summary>
            /// The string and the index are converted separately and passed unchanged. No offset is
            /// applied here, so the index base is whatever Strings.GetChar uses.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant GetChar(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.GetChar((string)v0, (int)v1));
            }
            /// <summary>
            /// Searches v0 for v1 with CompareMethod.Binary and passes no start position.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant InStr(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.InStr((string)v0, (string)v1, CompareMethod.Binary));
            }
            /// <summary>
            /// Three arguments are ambiguous, so the Variant type of the first one decides. An
            /// Int32 first argument is read as start, source, search with Binary comparison;
            /// anything else is read as source, search, compare. For example, (2, "abcabc", "b")
            /// takes the first branch and ("abc", "B", method) takes the second. Four or more
            /// arguments are always start, source, search, compare, and extras are ignored.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant InStr(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant[] v)
            {
                int i = v.Length;
                if (i < 3)
                    throw new ArgumentException("Wrong arguments count");
                if (i == 3)
                {
                    // Only VariantType.Int32 counts as a start position. A start stored as Int64
                    // or Double falls through to the text branch and goes through the string
                    // conversion instead.
                    if (v[0].Type == VariantType.Int32)
                    {
                        int start = (int)v[0];
                        string source = (string)v[1];
                        string search = (string)v[2];
                        return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.InStr(start, source, search, CompareMethod.Binary));
                    }
                    string text = (string)v[0];
                    string searchText = (string)v[1];
                    CompareMethod compareMethod = (CompareMethod)v[2].ToObject();
                    return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.InStr(text, searchText, compareMethod));
                }
                // Here v[0] goes through the int conversion whatever its Variant type, unlike the
                // three-argument check above.
                int startPosition = (int)v[0];
                string sourceText = (string)v[1];
                string searchFor = (string)v[2];
                CompareMethod compare = (CompareMethod)v[3].ToObject();
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.InStr(startPosition, sourceText, searchFor, compare));
            }
            /// <summary>
            /// Passes -1 as the start argument and uses Binary comparison. Callers who want a
            /// different start must use the array form.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant InStrRev(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.InStrRev((string)v0, (string)v1, -1, CompareMethod.Binary));
            }
            /// <summary>
            /// The argument order differs from InStr: source and search come first and the start
            /// position third, followed by an optional CompareMethod. For example, (source, search,
            /// 5) searches with Binary comparison, and a fourth element replaces Binary.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant InStrRev(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant[] v)
            {
                if (v.Length < 3)
                    throw new ArgumentException("Wrong arguments count");
                string source = (string)v[0];
                string search = (string)v[1];
                int start = (int)v[2];
                if (v.Length == 3)
                    return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.InStrRev(source, search, start, CompareMethod.Binary));
                CompareMethod compare = (CompareMethod)v[3].ToObject();
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.InStrRev(source, search, start, compare));
            }
            /// <summary>
            /// Joins with a single space as the delimiter.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Join(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                // The cast to object[] runs before the type check. A Variant whose object is not
                // an array of reference-type elements throws InvalidCastException before the check
                // is reached.
                object[] v0Actual = (object[])v0.ToObject();
                // The string[] overload of Strings.Join is used only when the Variant reports
                // Array and the array's runtime type is string[]; otherwise the elements go to the
                // object[] overload.
                if (v0.Type == VariantType.Array)
                {
                    if (v0Actual is string[] strArr)
                    {
                        return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.Join(strArr, " "));
                    }
                }
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.Join(v0Actual, " "));
            }
            /// <summary>
            /// Follows the same dispatch as the one-argument Join, with one more condition: v1 must
            /// be typed String for the string[] path. A delimiter of another type still reaches the
            /// object[] overload after its string conversion.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Join(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1)
            {
                object[] v0Actual = (object[])v0.ToObject();
                if (v0.Type == VariantType.Array)
                {
                    if (v1.Type == VariantType.String)
                    {
                        if (v0Actual is string[] strArr)
                        {
                            return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.Join(strArr, (string)v1));
                        }
                    }

                }
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.Join(v0Actual, (string)v1));
            }
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant LCase(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.LCase((string)v0));
            }
            /// <summary>
            /// The count comes from the int conversion of v1 and is passed to Strings.Left
            /// unchanged.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Left(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.Left((string)v0, (int)v1));
            }
            /// <summary>
            /// Switches on the Variant's type tag so each listed primitive reaches the Strings.Len
            /// overload for its own CLR type instead of the object overload. For example, an Int64
            /// Variant calls Len(long), and a Float Variant calls the float overload rather than
            /// the double one.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Len(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                switch(v0.Type)
                {
                    case VariantType.Bool :
                        return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.Len((bool)v0));
                    case VariantType.Int32 :
                        return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.Len((int)v0));
                    case VariantType.Int64 :
                        return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.Len((long)v0));
                    case VariantType.UInt64 :
                        return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.Len((ulong)v0));
                    case VariantType.Decimal :
                        return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.Len((decimal)v0));
                    case VariantType.Float :
                        return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.Len((float)v0));
                    case VariantType.Double :
                        return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.Len((double)v0));
                    case VariantType.Date :
                        return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.Len((DateTime)v0));
                    case VariantType.String :
                        return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.Len((string)v0));
                    // Every type not listed above, including Array, arrives here as its raw object
                    // and takes the object overload.
                    default :
                        return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.Len(v0.ToObject()));
                }
            }
            /// <summary>
            /// The width comes from the int conversion of v1 and is passed to Strings.LSet
            /// unchanged.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant LSet(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.LSet((string)v0, (int)v1));
            }
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant LTrim(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.LTrim((string)v0));
            }
            /// <summary>
            /// This form supplies a start position but no length, so the two-parameter Strings.Mid
            /// overload is called.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Mid(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1)
            {
                return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(Strings.Mid((string)v0, (int)v1));
            }
        }
    }
}
