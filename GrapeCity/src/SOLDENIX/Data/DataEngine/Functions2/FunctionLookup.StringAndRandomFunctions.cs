/*
 * Bridges expression-engine calls to the string and random-number helpers of the
 * VisualBasicReplacement library. Each argument arrives as a Variant and is cast to the expected
 * string, int or float, or unboxed through ToObject for enum values; each result is wrapped back
 * into a Variant. Fixed-arity overloads cover the short forms. The Variant[] overloads take
 * optional trailing arguments: each checks for its required count, throws ArgumentException when
 * short, and fills any omitted values with defaults. Neither nested class keeps state, so every
 * call is independent.
 */
using System;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.VisualBasicReplacement;

namespace GrapeCity.Data.DataEngine.Functions2
{
    internal partial class FunctionLookup
    {
        private static partial class StringFunctions
        {
            /// <summary>
            /// Needs the string, start and length in that order; any elements after the third are
            /// ignored.
            /// </summary>
            public static Variant Mid(Variant[] v)
            {
                if (v.Length < 3)
                {
                    throw new ArgumentException("Wrong arguments count");
                }

                string s = (string)v[0];
                int startIndex = (int)v[1];
                int length = (int)v[2];
                return new Variant(Strings.Mid(s, startIndex, length));
            }

            public static Variant Replace(Variant[] v)
            {
                if (v.Length < 3)
                {
                    throw new ArgumentException("Wrong arguments count");
                }

                string expression = (string)v[0];
                string find = (string)v[1];
                string replaceWith = (string)v[2];
                // The array length decides how many optional values are read. Three elements start
                // at 1 with count -1 and binary comparison. Four elements add the start and five
                // add the count. Six or more also read the comparison from v[5], and later
                // elements are ignored. For example, ("aXbX", "X", "-", 1, 1) has five elements,
                // so it passes start 1 and count 1.
                if (v.Length == 3)
                {
                    return new Variant(Strings.Replace(expression, find, replaceWith, 1, -1, CompareMethod.Binary));
                }

                int start = (int)v[3];
                if (v.Length == 4)
                {
                    return new Variant(Strings.Replace(expression, find, replaceWith, start, -1, CompareMethod.Binary));
                }

                int count = (int)v[4];
                if (v.Length == 5)
                {
                    return new Variant(Strings.Replace(expression, find, replaceWith, start, count, CompareMethod.Binary));
                }

                // ToObject returns a boxed value. Under C# unboxing rules, the cast to
                // CompareMethod succeeds only if that box holds the enum itself or its underlying
                // int type.
                CompareMethod compareMethod = (CompareMethod)v[5].ToObject();
                return new Variant(Strings.Replace(expression, find, replaceWith, start, count, compareMethod));
            }

            public static Variant Right(Variant v0, Variant v1)
            {
                return new Variant(Strings.Right((string)v0, (int)v1));
            }

            public static Variant RSet(Variant v0, Variant v1)
            {
                return new Variant(Strings.RSet((string)v0, (int)v1));
            }

            public static Variant RTrim(Variant v0)
            {
                return new Variant(Strings.RTrim((string)v0));
            }

            public static Variant Space(Variant v0)
            {
                return new Variant(Strings.Space((int)v0));
            }

            /// <summary>
            /// With only the expression given, it splits on a single space with limit -1 and binary
            /// comparison.
            /// </summary>
            public static Variant Split(Variant v0)
            {
                return Variant.FromObject(Strings.Split((string)v0, " ", -1, CompareMethod.Binary));
            }

            public static Variant Split(Variant v0, Variant v1)
            {
                return Variant.FromObject(Strings.Split((string)v0, (string)v1, -1, CompareMethod.Binary));
            }

            /// <summary>
            /// The expression, delimiter and count are all required here. Only the comparison
            /// method in v[3] is optional.
            /// </summary>
            public static Variant Split(Variant[] v)
            {
                if (v.Length < 3)
                {
                    throw new ArgumentException("Wrong arguments count");
                }

                string expression = (string)v[0];
                string delimiter = (string)v[1];
                int count = (int)v[2];
                if (v.Length == 3)
                {
                    // Split results are wrapped with Variant.FromObject rather than the Variant
                    // constructor used for scalar results.
                    return Variant.FromObject(Strings.Split(expression, delimiter, count, CompareMethod.Binary));
                }

                CompareMethod compareMethod = (CompareMethod)v[3].ToObject();
                return Variant.FromObject(Strings.Split(expression, delimiter, count, compareMethod));
            }

            /// <summary>
            /// The two-argument form always compares in binary mode.
            /// </summary>
            public static Variant StrComp(Variant v0, Variant v1)
            {
                return new Variant(Strings.StrComp((string)v0, (string)v1, CompareMethod.Binary));
            }

            /// <summary>
            /// Unlike the two-argument overload, this form requires the comparison method as its
            /// third element.
            /// </summary>
            public static Variant StrComp(Variant[] v)
            {
                if (v.Length < 3)
                {
                    throw new ArgumentException("Wrong arguments count");
                }

                string str1 = (string)v[0];
                string str2 = (string)v[1];
                CompareMethod compare = (CompareMethod)v[2].ToObject();
                return new Variant(Strings.StrComp(str1, str2, compare));
            }

            public static Variant StrConv(Variant v0, Variant v1)
            {
                // The conversion kind is unboxed from v1, and locale 0 is passed because no locale
                // ID was supplied.
                return new Variant(Strings.StrConv((string)v0, (VbStrConv)v1.ToObject(), 0));
            }

            /// <summary>
            /// Requires string, conversion kind and locale ID. The locale ID is cast to int.
            /// </summary>
            public static Variant StrConv(Variant[] v)
            {
                if (v.Length < 3)
                {
                    throw new ArgumentException("Wrong arguments count");
                }

                string str = (string)v[0];
                VbStrConv conversion = (VbStrConv)v[1].ToObject();
                int localeID = (int)v[2];
                return new Variant(Strings.StrConv(str, conversion, localeID));
            }

            public static Variant StrDup(Variant v0, Variant v1)
            {
                // An Int32 count paired with a String argument takes the string overload, and its
                // result is wrapped directly.
                if (v0.Type == VariantType.Int32 && v1.Type == VariantType.String)
                {
                    return new Variant(Strings.StrDup((int)v0, (string)v1));
                }

                // Any other pairing passes v1 as a raw object, and the result is wrapped with
                // FromObject. The count is still cast to int in both branches.
                return Variant.FromObject(Strings.StrDup((int)v0, v1.ToObject()));
            }

            public static Variant StrReverse(Variant v0)
            {
                return new Variant(Strings.StrReverse((string)v0));
            }

            public static Variant Trim(Variant v0)
            {
                return new Variant(Strings.Trim((string)v0));
            }

            public static Variant UCase(Variant v0)
            {
                return new Variant(Strings.UCase((string)v0));
            }

            /// <summary>
            /// The comparison method in the third element is required. StrLikeBinary and
            /// StrLikeText below fix the mode instead.
            /// </summary>
            public static Variant StrLike(Variant[] v)
            {
                if (v.Length < 3)
                {
                    throw new ArgumentException("Wrong arguments count");
                }

                string str = (string)v[0];
                string pattern = (string)v[1];
                CompareMethod compare = (CompareMethod)v[2].ToObject();
                return new Variant(Strings.StrLike(str, pattern, compare));
            }

            public static Variant StrLikeBinary(Variant v0, Variant v1)
            {
                return new Variant(Strings.StrLikeBinary((string)v0, (string)v1));
            }

            public static Variant StrLikeText(Variant v0, Variant v1)
            {
                return new Variant(Strings.StrLikeText((string)v0, (string)v1));
            }
        }

        /// <summary>
        /// Exposes the parameterless Rnd and the one-argument Rnd to the engine, wrapping each
        /// float result in a Variant.
        /// </summary>
        private static class MathFunctions2
        {
            public static Variant Rnd()
            {
                return new Variant(VBMath.Rnd());
            }

            public static Variant Rnd(Variant v)
            {
                // The Variant is cast to float before it reaches VBMath.Rnd, because that is the
                // argument type this overload passes.
                return new Variant(VBMath.Rnd((float)v));
            }
        }
    }
}
