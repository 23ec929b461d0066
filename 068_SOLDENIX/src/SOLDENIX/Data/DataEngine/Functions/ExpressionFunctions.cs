/*
 * Makes .NET math routines and Visual Basic style string routines callable from expressions, by
 * wrapping each one in a method that takes and returns Variant values. Each method unpacks its
 * arguments with Variant's explicit casts or ToObject, calls System.Math or the Strings helper,
 * and wraps the result in a new Variant, or uses Variant.FromObject when the result is an array.
 * Overloads that share a name cover different argument counts. The Variant[] overloads handle
 * three or more arguments, reject fewer than three, and read later positions only when they are
 * present. No state is kept between calls.
 */
using GrapeCity.Enterprise.Data.Expressions.Common;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.VisualBasicReplacement;
using System;

namespace GrapeCity.Data.DataEngine.Functions
{
    internal partial class ExpressionFunctions
    {
        private static partial class MathFunctions
        {
            /// <summary>
            /// Converts the argument to double and returns the hyperbolic cosine. Large inputs
            /// overflow to positive infinity instead of throwing, because System.Math works in IEEE
            /// doubles.
            /// </summary>
            public static Variant Cosh(Variant v0)
            {
                return new Variant(Math.Cosh((Double)v0));
            }

            public static Variant Exp(Variant v0)
            {
                return new Variant(Math.Exp((Double)v0));
            }

            /// <summary>
            /// Natural logarithm of the argument as a double: 0 yields negative infinity and a
            /// negative input yields NaN, with no exception.
            /// </summary>
            public static Variant Log(Variant v0)
            {
                return new Variant(Math.Log((Double)v0));
            }

            /// <summary>
            /// The second argument is the base, not the value, so Log(8, 2) gives 3.
            /// </summary>
            public static Variant Log(Variant v0, Variant v1)
            {
                return new Variant(Math.Log((Double)v0, (Double)v1));
            }

            public static Variant Log10(Variant v0)
            {
                return new Variant(Math.Log10((Double)v0));
            }

            /// <summary>
            /// Both arguments pass through double, so integer powers come back as doubles: Pow(2,
            /// 10) gives 1024.0.
            /// </summary>
            public static Variant Pow(Variant v0, Variant v1)
            {
                return new Variant(Math.Pow((Double)v0, (Double)v1));
            }

            public static Variant Sin(Variant v0)
            {
                return new Variant(Math.Sin((Double)v0));
            }

            public static Variant Sinh(Variant v0)
            {
                return new Variant(Math.Sinh((Double)v0));
            }

            /// <summary>
            /// Square root as a double; a negative argument yields NaN rather than an error.
            /// </summary>
            public static Variant Sqrt(Variant v0)
            {
                return new Variant(Math.Sqrt((Double)v0));
            }

            /// <summary>
            /// The argument is taken in radians, as for Sin.
            /// </summary>
            public static Variant Tan(Variant v0)
            {
                return new Variant(Math.Tan((Double)v0));
            }

            public static Variant Tanh(Variant v0)
            {
                return new Variant(Math.Tanh((Double)v0));
            }

            /// <summary>
            /// Both arguments are cast to int and multiplied as a long, so the product cannot
            /// overflow: 2147483647 * 2 gives 4294967294.
            /// </summary>
            public static Variant BigMul(Variant v0, Variant v1)
            {
                return new Variant(Math.BigMul((int)v0, (int)v1));
            }

            /// <summary>
            /// This differs from the % operator because it rounds the quotient to the nearest
            /// integer instead of truncating it. IEEERemainder(11, 3) computes 11 - 3 * round(3.67)
            /// = 11 - 12 = -1, where 11 % 3 gives 2.
            /// </summary>
            public static Variant IEEERemainder(Variant v0, Variant v1)
            {
                return new Variant(Math.IEEERemainder((Double)v0, (Double)v1));
            }
        }

        private static partial class StringFunctions
        {
            /// <summary>
            /// Casts the argument to string and returns the character code produced by Strings.Asc.
            /// AscW, Chr and ChrW below follow the same cast, call and wrap pattern.
            /// </summary>
            public static Variant Asc(Variant v0)
            {
                return new Variant(Strings.Asc((string)v0));
            }

            public static Variant AscW(Variant v0)
            {
                return new Variant(Strings.AscW((string)v0));
            }

            public static Variant Chr(Variant v0)
            {
                return new Variant(Strings.Chr((int)v0));
            }

            public static Variant ChrW(Variant v0)
            {
                return new Variant(Strings.ChrW((int)v0));
            }

            /// <summary>
            /// Two-argument form: keeps matching items, since Include is true, and uses binary
            /// comparison. A string[] source goes to the string overload. Any other source is cast
            /// to object[], and that cast throws InvalidCastException if the object is neither null
            /// nor a reference-type array.
            /// </summary>
            public static Variant Filter(Variant v0, Variant v1)
            {
                string[] source = v0.ToObject() as string[];
                if (source != null)
                    return Variant.FromObject(Strings.Filter(source, (string)v1, true, CompareMethod.Binary));
                return Variant.FromObject(Strings.Filter((object[])v0.ToObject(), (string)v1, true, CompareMethod.Binary));
            }

            /// <summary>
            /// Argument layout: source, match, include flag, then an optional compare method.
            /// Arguments after the fourth are ignored.
            /// </summary>
            public static Variant Filter(Variant[] v)
            {
                if (v.Length < 3)
                    throw new ArgumentException("Wrong arguments count");
                string[] source = v[0].ToObject() as string[];
                if (source != null)
                {
                    string str = (string)v[1];
                    // The include flag goes through a 0/1 int and is turned back into a bool at
                    // the call.
                    int num1 = (bool)v[2] ? 1 : 0;
                    if (v.Length == 3)
                        return Variant.FromObject(Strings.Filter(source, str, num1 != 0, GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod.Binary));
                    // The compare method is unpacked as an int and then cast to the enum, so the
                    // numeric value given in the expression selects the mode.
                    CompareMethod idx = (CompareMethod)(int)v[3].ToObject();
                    return Variant.FromObject(Strings.Filter(source, str, num1 != 0, idx));
                }
                // A source that is not a string[] takes this path and repeats the same argument
                // handling with the object[] overload.
                object[] objArray = (object[])v[0].ToObject();
                string str1 = (string)v[1];
                int num2 = (bool)v[2] ? 1 : 0;
                if (v.Length == 3)
                    return Variant.FromObject(Strings.Filter(objArray, str1, num2 != 0, CompareMethod.Binary));
                CompareMethod idx1 = (CompareMethod)(int)v[3].ToObject();
                return Variant.FromObject(Strings.Filter(objArray, str1, num2 != 0, idx1));
            }

            public static Variant Format(Variant v0, Variant v1)
            {
                return new Variant(Strings.Format(v0.ToObject(), (string)v1));
            }

            /// <summary>
            /// With one argument, the digit count is filled in as -1 and all three TriState flags
            /// as UseDefault, so the output depends on how Strings.FormatCurrency treats those
            /// values.
            /// </summary>
            public static Variant FormatCurrency(Variant v0)
            {
                object Expression = v0.ToObject();
                int NumDigitsAfterDecimal = -1;
                return new Variant(Strings.FormatCurrency(Expression, NumDigitsAfterDecimal, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault));
            }

            /// <summary>
            /// Same as the one-argument form, except that the caller sets the digit count.
            /// FormatCurrency(1234.5, 2) passes 2 digits and leaves every flag at UseDefault.
            /// </summary>
            public static Variant FormatCurrency(Variant v0, Variant v1)
            {
                object Expression = v0.ToObject();
                int NumDigitsAfterDecimal = (int)v1;
                return new Variant(Strings.FormatCurrency(Expression, NumDigitsAfterDecimal, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault));
            }

            /// <summary>
            /// Positions are: value, digits, first TriState, second TriState, parentheses flag.
            /// Each length check, 3 then 4, fills the flags that were not supplied with UseDefault.
            /// Five or more arguments use all five, and anything past the fifth is ignored.
            /// </summary>
            public static Variant FormatCurrency(Variant[] v)
            {
                if (v.Length < 3)
                    throw new ArgumentException("Wrong arguments count");
                object Expression = v[0].ToObject();
                int NumDigitsAfterDecimal = (int)v[1];
                // The TriState is unboxed from ToObject, so the Variant must hold a value that can
                // be unboxed as TriState.
                TriState include1 = (TriState)v[2].ToObject();
                if (v.Length == 3)
                    return new Variant(Strings.FormatCurrency(Expression, NumDigitsAfterDecimal, include1, TriState.UseDefault, TriState.UseDefault));
                TriState include2 = (TriState)v[3].ToObject();
                if (v.Length == 4)
                    return new Variant(Strings.FormatCurrency(Expression, NumDigitsAfterDecimal, include1, include2, TriState.UseDefault));
                TriState useParensForNegativeNumbers = (TriState)v[4].ToObject();
                return new Variant(Strings.FormatCurrency(Expression, NumDigitsAfterDecimal, include1, include2, useParensForNegativeNumbers));
            }

            /// <summary>
            /// With one argument the date is formatted as GeneralDate. The two-argument overload
            /// takes the DateFormat from the second Variant instead.
            /// </summary>
            public static Variant FormatDateTime(Variant v0)
            {
                return new Variant(Strings.FormatDateTime((DateTime)v0, DateFormat.GeneralDate));
            }

            public static Variant FormatDateTime(Variant v0, Variant v1)
            {
                return new Variant(Strings.FormatDateTime((DateTime)v0, (DateFormat)v1.ToObject()));
            }

            /// <summary>
            /// FormatNumber overloads mirror the FormatCurrency ones: -1 digits and UseDefault
            /// flags when arguments are left out.
            /// </summary>
            public static Variant FormatNumber(Variant v0)
            {
                object Expression = v0.ToObject();
                int NumDigitsAfterDecimal = -1;
                return new Variant(Strings.FormatNumber(Expression, NumDigitsAfterDecimal, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault));
            }

            public static Variant FormatNumber(Variant v0, Variant v1)
            {
                object Expression = v0.ToObject();
                int NumDigitsAfterDecimal = (int)v1;
                return new Variant(Strings.FormatNumber(Expression, NumDigitsAfterDecimal, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault));
            }

            /// <summary>
            /// Same positional layout and length checks as the Variant[] FormatCurrency overload.
            /// </summary>
            public static Variant FormatNumber(Variant[] v)
            {
                if (v.Length < 3)
                    throw new ArgumentException("Wrong arguments count");
                object Expression = v[0].ToObject();
                int NumDigitsAfterDecimal = (int)v[1];
                TriState include1 = (TriState)v[2].ToObject();
                if (v.Length == 3)
                    return new Variant(Strings.FormatNumber(Expression, NumDigitsAfterDecimal, include1, TriState.UseDefault, TriState.UseDefault));
                TriState include2 = (TriState)v[3].ToObject();
                if (v.Length == 4)
                    return new Variant(Strings.FormatNumber(Expression, NumDigitsAfterDecimal, include1, include2, TriState.UseDefault));
                TriState useParensForNegativeNumbers = (TriState)v[4].ToObject();
                return new Variant(Strings.FormatNumber(Expression, NumDigitsAfterDecimal, include1, include2, useParensForNegativeNumbers));
            }

            /// <summary>
            /// FormatPercent overloads follow the same defaults as FormatNumber and FormatCurrency.
            /// </summary>
            public static Variant FormatPercent(Variant v0)
            {
                object Expression = v0.ToObject();
                int NumDigitsAfterDecimal = -1;
                return new Variant(Strings.FormatPercent(Expression, NumDigitsAfterDecimal, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault));
            }

            public static Variant FormatPercent(Variant v0, Variant v1)
            {
                object Expression = v0.ToObject();
                int NumDigitsAfterDecimal = (int)v1;
                return new Variant(Strings.FormatPercent(Expression, NumDigitsAfterDecimal, TriState.UseDefault, TriState.UseDefault, TriState.UseDefault));
            }

            /// <summary>
            /// Same positional layout and length checks as the other Variant[] format overloads.
            /// </summary>
            public static Variant FormatPercent(Variant[] v)
            {
                if (v.Length < 3)
                    throw new ArgumentException("Wrong arguments count");
                object Expression = v[0].ToObject();
                int NumDigitsAfterDecimal = (int)v[1];
                TriState include1 = (TriState)v[2].ToObject();
                if (v.Length == 3)
                    return new Variant(Strings.FormatPercent(Expression, NumDigitsAfterDecimal, include1, TriState.UseDefault, TriState.UseDefault));
                TriState include2 = (TriState)v[3].ToObject();
                if (v.Length == 4)
                    return new Variant(Strings.FormatPercent(Expression, NumDigitsAfterDecimal, include1, include2, TriState.UseDefault));
                TriState useParensForNegativeNumbers = (TriState)v[4].ToObject();
                return new Variant(Strings.FormatPercent(Expression, NumDigitsAfterDecimal, include1, include2, useParensForNegativeNumbers));
            }

            /// <summary>
            /// The index is passed on unchanged, so whether it counts from 0 or 1 is decided by
            /// Strings.GetChar.
            /// </summary>
            public static Variant GetChar(Variant v0, Variant v1)
            {
                return new Variant(Strings.GetChar((string)v0, (int)v1));
            }

            /// <summary>
            /// With two arguments the search is always binary, and no start position is passed to
            /// Strings.InStr.
            /// </summary>
            public static Variant InStr(Variant v0, Variant v1)
            {
                return new Variant(Strings.InStr((string)v0, (string)v1, CompareMethod.Binary));
            }

            /// <summary>
            /// Accepts (text, search, compare), (start, text, search) or (start, text, search,
            /// compare). Arguments past the fourth are ignored.
            /// </summary>
            public static Variant InStr(Variant[] v)
            {
                if (v.Length < 3)
                    throw new ArgumentException("Wrong arguments count");
                switch (v.Length)
                {
                    case 3:
                        // With three arguments, the type of the first one decides the form. Only a
                        // Variant typed Integer counts as a start position. InStr(2, "abc", "c")
                        // takes the start form with binary comparison, while InStr("abc", "C", 1)
                        // takes the compare form.
                        if (v[0].Type != VariantType.Integer)
                        {
                            string left = (string)v[0];
                            string right = (string)v[1];
                            CompareMethod compare = (CompareMethod)v[2].ToObject();
                            return new Variant(Strings.InStr(left, right, compare));
                        }
                        int start = (int)v[0];
                        string str1 = (string)v[1];
                        string str2 = (string)v[2];
                        return new Variant(Strings.InStr(start, str1, str2, CompareMethod.Binary));
                    // Four or more arguments always use the start, text, search, compare layout.
                    default:
                        int start2 = (int)v[0];
                        string str3 = (string)v[1];
                        string str4 = (string)v[2];
                        CompareMethod compare1 = (CompareMethod)v[3].ToObject();
                        return new Variant(Strings.InStr(start2, str3, str4, compare1));
                }
            }

            /// <summary>
            /// Passes -1 as the start position and uses binary comparison.
            /// </summary>
            public static Variant InStrRev(Variant v0, Variant v1)
            {
                return new Variant(Strings.InStrRev((string)v0, (string)v1, -1, CompareMethod.Binary));
            }

            /// <summary>
            /// Layout: text to check, search string, start position, optional compare method.
            /// Anything past the fourth argument is ignored.
            /// </summary>
            public static Variant InStrRev(Variant[] v)
            {
                if (v.Length < 3)
                    throw new ArgumentException("Wrong arguments count");
                string stringCheck = (string)v[0];
                string str = (string)v[1];
                int num = (int)v[2];
                if (v.Length == 3)
                    return new Variant(Strings.InStrRev(stringCheck, str, num, CompareMethod.Binary));
                CompareMethod idx = (CompareMethod)v[3].ToObject();
                return new Variant(Strings.InStrRev(stringCheck, str, num, idx));
            }

            /// <summary>
            /// Joins with a single space as the separator. The typed string[] overload is used only
            /// when the Variant is typed Array and the array really is a string[]. Every other
            /// source goes through the object[] overload.
            /// </summary>
            public static Variant Join(Variant v0)
            {
                object[] Source = (object[])v0.ToObject();
                if (v0.Type == VariantType.Array && (Source is string[]))
                    return new Variant(Strings.Join((string[])Source, " "));
                return new Variant(Strings.Join(Source, " "));
            }

            /// <summary>
            /// The string[] overload also requires the separator Variant to be typed String.
            /// Otherwise the separator is still cast to string and the object[] overload is used.
            /// </summary>
            public static Variant Join(Variant v0, Variant v1)
            {
                object[] Source = (object[])v0.ToObject();
                if (v0.Type == VariantType.Array && v1.Type == VariantType.String && (Source is string[]))
                    return new Variant(Strings.Join((string[])Source, (string)v1));
                return new Variant(Strings.Join(Source, (string)v1));
            }

            public static Variant LCase(Variant v0)
            {
                return new Variant(Strings.LCase((string)v0));
            }

            public static Variant Left(Variant v0, Variant v1)
            {
                return new Variant(Strings.Left((string)v0, (int)v1));
            }

            /// <summary>
            /// Switches on the stored Variant type so that Strings.Len receives the native value
            /// and can choose its matching typed overload. A Long, for example, reaches the long
            /// overload instead of being boxed. Types not listed fall back to the object overload
            /// through ToObject.
            /// </summary>
            public static Variant Len(Variant v0)
            {
                switch (v0.Type)
                {
                    case VariantType.Boolean:
                        return new Variant(Strings.Len((bool)v0));
                    case VariantType.Integer:
                        return new Variant(Strings.Len((int)v0));
                    case VariantType.Long:
                        return new Variant(Strings.Len((long)v0));
                    case VariantType.ULong:
                        return new Variant(Strings.Len((ulong)v0));
                    case VariantType.Decimal:
                        return new Variant(Strings.Len((decimal)v0));
                    case VariantType.Single:
                        return new Variant(Strings.Len((float)v0));
                    case VariantType.Double:
                        return new Variant(Strings.Len((double)v0));
                    case VariantType.DateTime:
                        return new Variant(Strings.Len((DateTime)v0));
                    case VariantType.String:
                        return new Variant(Strings.Len((string)v0));
                    default:
                        return new Variant(Strings.Len(v0.ToObject()));
                }
            }

            /// <summary>
            /// Casts the text to string and the length to int, then returns the result of
            /// Strings.LSet.
            /// </summary>
            public static Variant LSet(Variant v0, Variant v1)
            {
                return new Variant(Strings.LSet((string)v0, (int)v1));
            }

            public static Variant LTrim(Variant v0)
            {
                return new Variant(Strings.LTrim((string)v0));
            }

            /// <summary>
            /// Only a start position is given, so Strings.Mid decides how much of the string is
            /// returned from that point.
            /// </summary>
            public static Variant Mid(Variant v0, Variant v1)
            {
                return new Variant(Strings.Mid((string)v0, (int)v1));
            }
        }
    }
}
