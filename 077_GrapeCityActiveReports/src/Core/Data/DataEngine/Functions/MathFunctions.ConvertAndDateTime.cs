/*
 * Provides the conversion and date/time functions that expressions call on `Variant` values. Most
 * take `Variant` arguments and first check for an error-typed argument, returning it unchanged so
 * an error passes along the expression instead of being replaced. Other values are cast to the CLR
 * type the target API needs, handed to `char`, `Convert`, the numeric `Parse` methods or the
 * `DateAndTime` helpers, and the result is wrapped in a new `Variant`. Where the result type has
 * no matching `Variant` kind, it is widened to a larger signed integer first. Date-part readers
 * share one helper that turns the argument into a date before picking a part.
 */
using System;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.Expressions.Evaluation.Unchecked;
using GrapeCity.Enterprise.Data.VisualBasicReplacement;

namespace GrapeCity.ActiveReports.Core.Data.DataEngine.Functions
{
    internal static partial class MathFunctions
    {
        private static partial class ConvertFunctions
        {
            /// <summary>
            /// Parse-style functions: each takes one argument, sends an error-typed input back as
            /// is, and otherwise casts the input to string and parses it. Parse failures are not
            /// turned into error variants, so a `FormatException` or `OverflowException` from the
            /// framework parser reaches the caller.
            /// </summary>
            public static class StaticMethods
            {
                /// <summary>
                /// `char.Parse` accepts only a string of exactly one character, so an input such as
                /// "ab" throws before `char.ToUpper` runs. The same single-character rule applies
                /// to every `Char*` function that follows.
                /// </summary>
                public static Variant CharToUpper(Variant v0)
                {
                    if (v0.Type != VariantType.Error)
                    {
                        return new Variant(char.ToUpper(char.Parse((string)v0)));
                    }
                    return v0;
                }
                public static Variant CharToLower(Variant v0)
                {
                    if (v0.Type != VariantType.Error)
                    {
                        return new Variant(char.ToLower(char.Parse((string)v0)));
                    }
                    return v0;
                }
                public static Variant CharIsWhiteSpace(Variant v0)
                {
                    if (v0.Type != VariantType.Error)
                    {
                        return new Variant(char.IsWhiteSpace(char.Parse((string)v0)));
                    }
                    return v0;
                }
                public static Variant CharIsUpper(Variant v0)
                {
                    if (v0.Type != VariantType.Error)
                    {
                        return new Variant(char.IsUpper(char.Parse((string)v0)));
                    }
                    return v0;
                }
                public static Variant CharIsLower(Variant v0)
                {
                    if (v0.Type != VariantType.Error)
                    {
                        return new Variant(char.IsLower(char.Parse((string)v0)));
                    }
                    return v0;
                }
                public static Variant CharIsLetter(Variant v0)
                {
                    if (v0.Type != VariantType.Error)
                    {
                        return new Variant(char.IsLetter(char.Parse((string)v0)));
                    }
                    return v0;
                }
                public static Variant CharIsPunctuation(Variant v0)
                {
                    if (v0.Type != VariantType.Error)
                    {
                        return new Variant(char.IsPunctuation(char.Parse((string)v0)));
                    }
                    return v0;
                }
                public static Variant CharIsDigit(Variant v0)
                {
                    if (v0.Type != VariantType.Error)
                    {
                        return new Variant(char.IsDigit(char.Parse((string)v0)));
                    }
                    return v0;
                }
                public static Variant CharIsSeparator(Variant v0)
                {
                    if (v0.Type != VariantType.Error)
                    {
                        return new Variant(char.IsSeparator(char.Parse((string)v0)));
                    }
                    return v0;
                }
                /// <summary>
                /// The input is parsed to one char, so this reports whether that single UTF-16 code
                /// unit is a high or low surrogate, not whether the string holds a pair.
                /// </summary>
                public static Variant CharIsSurrogate(Variant v0)
                {
                    if (v0.Type != VariantType.Error)
                    {
                        return new Variant(char.IsSurrogate(char.Parse((string)v0)));
                    }
                    return v0;
                }
                public static Variant CharIsSymbol(Variant v0)
                {
                    if (v0.Type != VariantType.Error)
                    {
                        return new Variant(char.IsSymbol(char.Parse((string)v0)));
                    }
                    return v0;
                }
                /// <summary>
                /// `bool.Parse` accepts "True" or "False" in any letter case, with surrounding
                /// white space allowed; other text throws `FormatException`.
                /// </summary>
                public static Variant BooleanParse(Variant v0)
                {
                    if (v0.Type != VariantType.Error)
                    {
                        return new Variant(bool.Parse((string)v0));
                    }
                    return v0;
                }
                public static Variant CharParse(Variant v0)
                {
                    if (v0.Type != VariantType.Error)
                    {
                        return new Variant(char.Parse((string)v0));
                    }
                    return v0;
                }
                /// <summary>
                /// `DateTime.Parse` without a provider reads the text with the current culture, so
                /// the same string can give different dates on different machines.
                /// </summary>
                public static Variant DateTimeParse(Variant v0)
                {
                    if (v0.Type != VariantType.Error)
                    {
                        return new Variant(DateTime.Parse((string)v0));
                    }
                    return v0;
                }
                /// <summary>
                /// `decimal.Parse`, `float.Parse` and `double.Parse` here use the current culture's
                /// decimal and group separators.
                /// </summary>
                public static Variant DecimalParse(Variant v0)
                {
                    if (v0.Type != VariantType.Error)
                    {
                        return new Variant(decimal.Parse((string)v0));
                    }
                    return v0;
                }
                public static Variant SingleParse(Variant v0)
                {
                    if (v0.Type != VariantType.Error)
                    {
                        return new Variant(float.Parse((string)v0));
                    }
                    return v0;
                }
                public static Variant DoubleParse(Variant v0)
                {
                    if (v0.Type != VariantType.Error)
                    {
                        return new Variant(double.Parse((string)v0));
                    }
                    return v0;
                }
                /// <summary>
                /// The parsed `short` is widened to `int` before wrapping, since the result is
                /// stored as a 32-bit variant; "-32768" yields an Int32 -32768.
                /// </summary>
                public static Variant Int16Parse(Variant v0)
                {
                    if (v0.Type != VariantType.Error)
                    {
                        return new Variant((int)short.Parse((string)v0));
                    }
                    return v0;
                }
                public static Variant Int32Parse(Variant v0)
                {
                    if (v0.Type != VariantType.Error)
                    {
                        return new Variant(int.Parse((string)v0));
                    }
                    return v0;
                }
                public static Variant Int64Parse(Variant v0)
                {
                    if (v0.Type != VariantType.Error)
                    {
                        return new Variant(long.Parse((string)v0));
                    }
                    return v0;
                }
                /// <summary>
                /// A `ushort` always fits in `int`, so "65535" parses and becomes Int32 65535 with
                /// no sign change; "65536" or "-1" throw `OverflowException` from `ushort.Parse`.
                /// </summary>
                public static Variant UInt16Parse(Variant v0)
                {
                    if (v0.Type != VariantType.Error)
                    {
                        return new Variant((int)ushort.Parse((string)v0));
                    }
                    return v0;
                }
                /// <summary>
                /// `uint` values go up to 4294967295, past `int.MaxValue`, so the result is widened
                /// to `long`; "4294967295" becomes Int64 4294967295.
                /// </summary>
                public static Variant UInt32Parse(Variant v0)
                {
                    if (v0.Type != VariantType.Error)
                    {
                        return new Variant((long)uint.Parse((string)v0));
                    }
                    return v0;
                }
                /// <summary>
                /// Unlike the other unsigned parsers, the `ulong` result is not widened and is
                /// wrapped as a `ulong` variant.
                /// </summary>
                public static Variant UInt64Parse(Variant v0)
                {
                    if (v0.Type != VariantType.Error)
                    {
                        return new Variant(ulong.Parse((string)v0));
                    }
                    return v0;
                }
            }
            /// <summary>
            /// Converts one value to `UInt16` through the typed `Convert.ToUInt16` overload that
            /// matches the variant's kind, then widens it to `int`. Values outside 0..65535 throw
            /// `OverflowException` rather than wrapping.
            /// </summary>
            public static Variant ToUInt16(Variant v0)
            {
                switch (v0.Type)
                {
                    case VariantType.Error:
                        return v0;
                    case VariantType.Object:
                        return new Variant((int)Convert.ToUInt16(v0.ToObject()));
                    case VariantType.Bool:
                        return new Variant((int)Convert.ToUInt16((bool)v0));
                    case VariantType.Int32:
                        return new Variant((int)Convert.ToUInt16((int)v0));
                    case VariantType.Int64:
                        return new Variant((int)Convert.ToUInt16((long)v0));
                    case VariantType.UInt64:
                        return new Variant((int)Convert.ToUInt16((ulong)v0));
                    // Floating-point and decimal inputs are rounded to the nearest integer, with
                    // ties going to the even value, before the range check. For example, 2.5 gives
                    // 2, 3.5 gives 4, and -0.4 gives 0.
                    case VariantType.Float:
                        return new Variant((int)Convert.ToUInt16((float)v0));
                    case VariantType.Double:
                        return new Variant((int)Convert.ToUInt16((double)v0));
                    case VariantType.Decimal:
                        return new Variant((int)Convert.ToUInt16((decimal)v0));
                    // The string overload parses decimal digits with the current culture. It does
                    // not truncate, so "12.7" throws `FormatException`.
                    case VariantType.String:
                        return new Variant((int)Convert.ToUInt16((string)v0));
                    case VariantType.Date:
                        return new Variant((int)Convert.ToUInt16((DateTime)v0));
                    // Kinds not listed above fall back to the object overload, which converts
                    // through the boxed value's `IConvertible` implementation.
                    default:
                        return new Variant((int)Convert.ToUInt16(v0.ToObject()));
                }
            }
            /// <summary>
            /// Two-argument form: `v0` is a string and `v1` the numeric base. An error in `v0`
            /// takes priority over one in `v1`.
            /// </summary>
            public static Variant ToUInt16(Variant v0, Variant v1)
            {
                if (v0.Type == VariantType.Error)
                {
                    return v0;
                }
                else if (v1.Type == VariantType.Error)
                {
                    return v1;
                }
                // `Convert.ToUInt16(string, int)` accepts only base 2, 8, 10 or 16. For example,
                // ("FF", 16) gives 255 and ("1010", 2) gives 10, wrapped as Int32.
                return new Variant((int)Convert.ToUInt16((string)v0, (int)v1));
            }
            /// <summary>
            /// Same dispatch as `ToUInt16`, but the `uint` result is widened to `long` so values
            /// above `int.MaxValue` keep their magnitude. For example, 4000000000.0 gives Int64
            /// 4000000000, and 4294967296.0 throws `OverflowException`.
            /// </summary>
            public static Variant ToUInt32(Variant v0)
            {
                switch (v0.Type)
                {
                    case VariantType.Error:
                        return v0;
                    case VariantType.Object:
                        return new Variant((long)Convert.ToUInt32(v0.ToObject()));
                    case VariantType.Bool:
                        return new Variant((long)Convert.ToUInt32((bool)v0));
                    case VariantType.Int32:
                        return new Variant((long)Convert.ToUInt32((int)v0));
                    case VariantType.Int64:
                        return new Variant((long)Convert.ToUInt32((long)v0));
                    case VariantType.UInt64:
                        return new Variant((long)Convert.ToUInt32((ulong)v0));
                    case VariantType.Float:
                        return new Variant((long)Convert.ToUInt32((float)v0));
                    case VariantType.Double:
                        return new Variant((long)Convert.ToUInt32((double)v0));
                    case VariantType.Decimal:
                        return new Variant((long)Convert.ToUInt32((decimal)v0));
                    case VariantType.String:
                        return new Variant((long)Convert.ToUInt32((string)v0));
                    case VariantType.Date:
                        return new Variant((long)Convert.ToUInt32((DateTime)v0));
                    default:
                        return new Variant((long)Convert.ToUInt32(v0.ToObject()));
                }
            }
            /// <summary>
            /// Base-aware string conversion to `UInt32`, widened to `long`. ("FFFFFFFF", 16) gives
            /// 4294967295; bases other than 2, 8, 10 or 16 throw `ArgumentException`.
            /// </summary>
            public static Variant ToUInt32(Variant v0, Variant v1)
            {
                if (v0.Type == VariantType.Error)
                {
                    return v0;
                }
                else if (v1.Type == VariantType.Error)
                {
                    return v1;
                }
                return new Variant((long)Convert.ToUInt32((string)v0, (int)v1));
            }
        }
        private static partial class DateTimeFunctions
        {
            /// <summary>
            /// Takes year, month and day from the first three array entries. Extra entries are
            /// ignored, and each entry is cast straight to `int` with no error check.
            /// </summary>
            public static Variant DateSerial(Variant[] v)
            {
                if (v.Length < 3)
                {
                    // This arity check throws, whereas `TimeSerial` returns an error variant for
                    // the same condition, so callers see different failure paths for the two.
                    throw new ArgumentException("Wrong arguments count");
                }
                return new Variant(DateAndTime.DateSerial((int)v[0], (int)v[1], (int)v[2]));
            }
            public static Variant DateString()
            {
                return new Variant(DateAndTime.DateString);
            }
            /// <summary>
            /// Date and String inputs both take the string cast before `DateValue`, so a Date
            /// argument is turned into text and read back. Every other kind yields an
            /// `InvalidArgument` error variant naming "DateValue".
            /// </summary>
            public static Variant DateValue(Variant v0)
            {
                switch (v0.Type)
                {
                    case VariantType.Error:
                        return v0;
                    case VariantType.Date:
                    case VariantType.String:
                        return new Variant(DateAndTime.DateValue((string)v0));
                    default:
                        return Variant.CreateError("String object expected.", ErrorCode.InvalidArgument, "DateValue");
                }
            }
            /// <summary>
            /// Shared by `Day`, `Hour`, `Minute`, `Month` and `Second`. The value is first turned
            /// into a date variant, and an error from that conversion is returned as is. Otherwise
            /// the selector gets the `DateTime` and its `int` result is wrapped.
            /// </summary>
            private static Variant ExtractDatePart(Variant value, Func<DateTime, int> func)
            {
                var dt = value.ToDateTimeVariant();
                return dt.IsError ? (Variant)dt : new Variant(func((DateTime)dt));
            }
            public static Variant Day(Variant v0)
            {
                return ExtractDatePart(v0, DateAndTime.Day);
            }
            public static Variant Hour(Variant v0)
            {
                return ExtractDatePart(v0, DateAndTime.Hour);
            }
            public static Variant Minute(Variant v0)
            {
                return ExtractDatePart(v0, DateAndTime.Minute);
            }
            public static Variant Month(Variant v0)
            {
                return ExtractDatePart(v0, DateAndTime.Month);
            }
            /// <summary>
            /// The argument is coerced to an integer variant rather than type-checked, so any value
            /// that `ToIntVariant` can convert is accepted. A failed coercion is returned as an
            /// error, and the month name is always the full form, not abbreviated.
            /// </summary>
            public static Variant MonthName(Variant v0)
            {
                Variant intVar = v0.ToIntVariant();
                return intVar.IsError ? (Variant)intVar : new Variant(DateAndTime.MonthName(intVar.GetInt32Unchecked(), false));
            }
            /// <summary>
            /// Errors are checked in argument order. Only an exact Int32 month with a Bool
            /// abbreviation flag reaches `DateAndTime.MonthName`.
            /// </summary>
            public static Variant MonthName(Variant v0, Variant v1)
            {
                if (v0.IsError)
                {
                    return v0;
                }
                else if (v1.IsError)
                {
                    return v1;
                }
                else if (v0.Type == VariantType.Int32 && v1.Type == VariantType.Bool)
				{
					return new Variant(DateAndTime.MonthName((int)v0, (bool)v1));
				}else
				{
					// A type mismatch gives a null variant here, not an error, unlike
					// `WeekdayName(v0, v1)`, which returns `InvalidArgument` for the same case.
					return Variant.Null;
				}
            }
            public static Variant Now()
            {
                return new Variant(DateAndTime.Now);
            }
            public static Variant Second(Variant v0)
            {
                return ExtractDatePart(v0, DateAndTime.Second);
            }
            public static Variant TimeOfDay()
            {
                return new Variant(DateAndTime.TimeOfDay);
            }
            public static Variant Timer()
            {
                return new Variant(DateAndTime.Timer);
            }
            /// <summary>
            /// Reads hour, minute and second from the first three entries, ignoring any extras.
            /// Fewer than three entries give an `InvalidOperation` error variant instead of an
            /// exception.
            /// </summary>
            public static Variant TimeSerial(Variant[] v)
            {
                if (v.Length < 3)
                {
                    return Variant.CreateError("Wrong arguments count", ErrorCode.InvalidOperation, null);
                }
                return new Variant(DateAndTime.TimeSerial((int)v[0], (int)v[1], (int)v[2]));
            }
            public static Variant TimeString()
            {
                return new Variant(DateAndTime.TimeString);
            }
            /// <summary>
            /// An error input is returned first. Any non-string kind, Date included, is rejected
            /// with an `InvalidArgument` error, which differs from `DateValue`, which also accepts
            /// Date.
            /// </summary>
            public static Variant TimeValue(Variant v0)
            {
                if (v0.IsError) return v0;
                else if (v0.Type != VariantType.String) return Variant.CreateError("String object expected.", ErrorCode.InvalidArgument, null);
                return new Variant(DateAndTime.TimeValue((string)v0));
            }
            public static Variant Today()
            {
                return new Variant(DateAndTime.Today);
            }
            /// <summary>
            /// With one argument, the week is counted from Sunday.
            /// </summary>
            public static Variant Weekday(Variant date)
            {
                if (date.IsError) return date;
                switch (date.Type)
                {
                    case VariantType.Date:
                    case VariantType.String:
                        // A String input is accepted by the type switch and passed to the
                        // `DateTime` cast, so whether text works depends on that cast's
                        // conversion.
                        return new Variant(DateAndTime.Weekday((DateTime)date, FirstDayOfWeek.Sunday));
                    default:
                        return Variant.CreateError("DateTime object expected.", ErrorCode.InvalidArgument, null);
                }
            }
            /// <summary>
            /// Errors in either argument are returned before the type check, with `date` checked
            /// first.
            /// </summary>
            public static Variant Weekday(Variant date, Variant firstDayOfWeek)
            {
                if (date.IsError) return date;
                if (firstDayOfWeek.IsError) return firstDayOfWeek;
                switch (date.Type)
                {
                    case VariantType.Date:
                    case VariantType.String:
                        // The second argument is unboxed from `ToObject()` and cast to
                        // `FirstDayOfWeek`. The cast succeeds only if the boxed value is that enum
                        // or its underlying integer type, otherwise an `InvalidCastException` is
                        // thrown.
                        return new Variant(DateAndTime.Weekday((DateTime)date, (FirstDayOfWeek)firstDayOfWeek.ToObject()));
                    default:
                        return Variant.CreateError("DateTime object expected.", ErrorCode.InvalidArgument, null);
                }
            }
            /// <summary>
            /// Only an Int32 day number is accepted. The name is unabbreviated and numbered by the
            /// system's first day of the week.
            /// </summary>
            public static Variant WeekdayName(Variant v0)
            {
                if (v0.IsError) return v0;
                else if (v0.Type != VariantType.Int32) return Variant.CreateError("Integer object expected.", ErrorCode.InvalidArgument, null);
                return new Variant(DateAndTime.WeekdayName((int)v0, false, FirstDayOfWeek.System));
            }
            /// <summary>
            /// Same order as `MonthName(v0, v1)`: errors in `v0`, then `v1`, then an exact Int32
            /// and Bool pair. Any other combination yields an `InvalidArgument` error variant.
            /// </summary>
            public static Variant WeekdayName(Variant v0, Variant v1)
            {
                if (v0.IsError)
                {
                    return v0;
                }
                else if (v1.IsError)
                {
                    return v1;
                }
                else if (v0.Type == VariantType.Int32 && v1.Type == VariantType.Bool)
				{
					return new Variant(DateAndTime.WeekdayName((int)v0, (bool)v1, FirstDayOfWeek.System));
				}else
				{
                    return Variant.CreateError("Invalid argument types.", ErrorCode.InvalidArgument, null);
				}
            }
            /// <summary>
            /// Three-argument array form: the day number, abbreviation flag and first day of week
            /// are cast directly, with no error-variant checks. Fewer than three entries throw
            /// `ArgumentException`, and any entry past the third is ignored.
            /// </summary>
            public static Variant WeekdayName(Variant[] v)
            {
                if (v.Length < 3)
                {
                    throw new ArgumentException("Wrong arguments count");
                }
                return new Variant(DateAndTime.WeekdayName((int)v[0], (bool)v[1], (FirstDayOfWeek)v[2].ToObject()));
            }
        }
    }
}
