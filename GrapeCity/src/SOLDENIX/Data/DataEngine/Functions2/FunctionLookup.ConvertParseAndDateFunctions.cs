/*
 * Expression-engine functions that convert Variant arguments to .NET primitive types, test and
 * parse one-character strings, parse strings into typed values, and build or take apart dates and
 * times. Each conversion method switches on the argument's variant type, casts it out to the
 * matching CLR type, and hands it to System.Convert, whose range checks and rounding decide the
 * result or the exception. Narrow integer results are widened to int, or to long for UInt32,
 * before they are wrapped. The character and parse helpers cast their argument to string first.
 * The date functions forward to VisualBasicReplacement.DateAndTime, and no method keeps state
 * between calls.
 */
using System;
using GrapeCity.Enterprise.Data;
using VisualBasicReplacement = GrapeCity.Enterprise.Data.VisualBasicReplacement;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.Data.DataEngine.Functions2
{
    partial class FunctionLookup
    {
        static partial class ConversionFunctions2
        {
            /// <summary>
            /// Turns a variant into a single char by picking the Convert.ToChar overload that
            /// matches the unwrapped type, so integer inputs are read as UTF-16 code units.
            /// </summary>
            static public Variant ToChar(Variant v0)
            {
                switch (v0.Type)
                {
                    case VariantType.Object: return new Variant(Convert.ToChar(v0.ToObject()));
                    case VariantType.Bool: return new Variant(Convert.ToChar((bool)v0));
                    // Convert.ToChar(int) accepts only 0 to 65535 and throws OverflowException
                    // outside that range; for example, 65 gives 'A' and -1 throws.
                    case VariantType.Int32: return new Variant(Convert.ToChar((int)v0));
                    case VariantType.Int64: return new Variant(Convert.ToChar((Int64)v0));
                    case VariantType.UInt64: return new Variant(Convert.ToChar((UInt64)v0));
                    // The string must be exactly one character long, so "A" gives 'A', while "AB"
                    // or "" throws FormatException.
                    case VariantType.String: return new Variant(Convert.ToChar((string)v0));
                    // Floating and decimal values go through Convert.ToUInt16 first, which rounds
                    // to the nearest integer with ties to even and range-checks it, so 65.4 gives
                    // 'A' and 65.5 gives 'B' (66).
                    case VariantType.Float: return new Variant(Convert.ToChar(Convert.ToUInt16((float)v0)));
                    case VariantType.Double: return new Variant(Convert.ToChar(Convert.ToUInt16((double)v0)));
                    case VariantType.Decimal: return new Variant(Convert.ToChar(Convert.ToUInt16((decimal)v0)));
                    case VariantType.Date: return new Variant(Convert.ToChar((DateTime)v0));
                    // Types not listed in the switch fall back to the object overload, which
                    // converts through the boxed value's own conversion support.
                    default: return new Variant(Convert.ToChar(v0.ToObject()));
                }
                
            }

            /// <summary>
            /// Converts to a signed byte through the Convert overload for the unwrapped type, then
            /// widens to int for the Variant. Values outside -128 to 127 throw OverflowException.
            /// </summary>
            static public Variant ToSByte(Variant v0)
            {
                switch (v0.Type)
                {
                    case VariantType.Object: return new Variant((int)Convert.ToSByte(v0.ToObject()));
                    case VariantType.Bool: return new Variant((int)Convert.ToSByte((bool)v0));
                    case VariantType.Int32: return new Variant((int)Convert.ToSByte((int)v0));
                    case VariantType.Int64: return new Variant((int)Convert.ToSByte((Int64)v0));
                    case VariantType.UInt64: return new Variant((int)Convert.ToSByte((UInt64)v0));
                    // Fractional inputs round to the nearest integer with ties to even, so 2.5
                    // gives 2 and 3.5 gives 4, and the range check is applied after rounding.
                    case VariantType.Float: return new Variant((int)Convert.ToSByte((float)v0));
                    case VariantType.Double: return new Variant((int)Convert.ToSByte((double)v0));
                    case VariantType.Decimal: return new Variant((int)Convert.ToSByte((decimal)v0));
                    case VariantType.String: return new Variant((int)Convert.ToSByte((string)v0));
                    case VariantType.Date: return new Variant((int)Convert.ToSByte((DateTime)v0));
                    default: return new Variant((int)Convert.ToSByte(v0.ToObject()));
                }

            }

            /// <summary>
            /// Parses v0 as text in the base given by v1, which Convert accepts only as 2, 8, 10 or
            /// 16. Outside base 10 the digits are read as a two's-complement bit pattern, so ("FF",
            /// 16) gives -1, not 255.
            /// </summary>
            static public Variant ToSByte(Variant v0, Variant v1)
            {
                return new Variant((int)Convert.ToSByte((string)v0, (int)v1));

            }

            /// <summary>
            /// Same dispatch as ToSByte, but the range is 0 to 255, so -1 or 256 throws
            /// OverflowException and 255.5 rounds to 256 and also throws.
            /// </summary>
            static public Variant ToByte(Variant v0)
            {
                switch (v0.Type)
                {
                    case VariantType.Object: return new Variant((int)Convert.ToByte(v0.ToObject()));
                    case VariantType.Bool: return new Variant((int)Convert.ToByte((bool)v0));
                    case VariantType.Int32: return new Variant((int)Convert.ToByte((int)v0));
                    case VariantType.Int64: return new Variant((int)Convert.ToByte((Int64)v0));
                    case VariantType.UInt64: return new Variant((int)Convert.ToByte((UInt64)v0));
                    case VariantType.Float: return new Variant((int)Convert.ToByte((float)v0));
                    case VariantType.Double: return new Variant((int)Convert.ToByte((double)v0));
                    case VariantType.Decimal: return new Variant((int)Convert.ToByte((decimal)v0));
                    case VariantType.String: return new Variant((int)Convert.ToByte((string)v0));
                    case VariantType.Date: return new Variant((int)Convert.ToByte((DateTime)v0));
                    default: return new Variant((int)Convert.ToByte(v0.ToObject()));
                }

            }

            /// <summary>
            /// Text in base 2, 8, 10 or 16 is read as an unsigned byte, so ("FF", 16) gives 255 and
            /// ("100", 16) overflows.
            /// </summary>
            static public Variant ToByte(Variant v0, Variant v1)
            {
                return new Variant((int)Convert.ToByte((string)v0, (int)v1));

            }

            /// <summary>
            /// Converts to a 16-bit signed integer (-32768 to 32767) with the same per-type
            /// dispatch and rounding, then widens to int.
            /// </summary>
            static public Variant ToInt16(Variant v0)
            {
                switch (v0.Type)
                {
                    case VariantType.Object: return new Variant((int)Convert.ToInt16(v0.ToObject()));
                    case VariantType.Bool: return new Variant((int)Convert.ToInt16((bool)v0));
                    case VariantType.Int32: return new Variant((int)Convert.ToInt16((int)v0));
                    case VariantType.Int64: return new Variant((int)Convert.ToInt16((Int64)v0));
                    case VariantType.UInt64: return new Variant((int)Convert.ToInt16((UInt64)v0));
                    case VariantType.Float: return new Variant((int)Convert.ToInt16((float)v0));
                    case VariantType.Double: return new Variant((int)Convert.ToInt16((double)v0));
                    case VariantType.Decimal: return new Variant((int)Convert.ToInt16((decimal)v0));
                    case VariantType.String: return new Variant((int)Convert.ToInt16((string)v0));
                    case VariantType.Date: return new Variant((int)Convert.ToInt16((DateTime)v0));
                    default: return new Variant((int)Convert.ToInt16(v0.ToObject()));
                }

            }

            /// <summary>
            /// With a non-decimal base the text is a bit pattern, so ("FFFF", 16) gives -1 and
            /// ("7FFF", 16) gives 32767.
            /// </summary>
            static public Variant ToInt16(Variant v0, Variant v1)
            {
                return new Variant((int)Convert.ToInt16((string)v0, (int)v1));

            }
            /// <summary>
            /// Converts to 0 to 65535 and widens to int, so negative inputs such as -1 throw
            /// OverflowException instead of wrapping around.
            /// </summary>
            static public Variant ToUInt16(Variant v0)
            {
                switch (v0.Type)
                {
                    case VariantType.Object: return new Variant((int)Convert.ToUInt16(v0.ToObject()));
                    case VariantType.Bool: return new Variant((int)Convert.ToUInt16((bool)v0));
                    case VariantType.Int32: return new Variant((int)Convert.ToUInt16((int)v0));
                    case VariantType.Int64: return new Variant((int)Convert.ToUInt16((Int64)v0));
                    case VariantType.UInt64: return new Variant((int)Convert.ToUInt16((UInt64)v0));
                    case VariantType.Float: return new Variant((int)Convert.ToUInt16((float)v0));
                    case VariantType.Double: return new Variant((int)Convert.ToUInt16((double)v0));
                    case VariantType.Decimal: return new Variant((int)Convert.ToUInt16((decimal)v0));
                    case VariantType.String: return new Variant((int)Convert.ToUInt16((string)v0));
                    case VariantType.Date: return new Variant((int)Convert.ToUInt16((DateTime)v0));
                    default: return new Variant((int)Convert.ToUInt16(v0.ToObject()));
                }

            }
            
            /// <summary>
            /// Reads base 2, 8, 10 or 16 text as an unsigned 16-bit value, so ("FFFF", 16) gives
            /// 65535.
            /// </summary>
            static public Variant ToUInt16(Variant v0, Variant v1)
            {
                return new Variant((int)Convert.ToUInt16((string)v0, (int)v1));

            }

            /// <summary>
            /// The UInt32 result is widened to long, not int, because values above 2147483647, up
            /// to 4294967295, would not fit in an int.
            /// </summary>
            static public Variant ToUInt32(Variant v0)
            {
                switch (v0.Type)
                {
                    case VariantType.Object: return new Variant((long)Convert.ToUInt32(v0.ToObject()));
                    case VariantType.Bool: return new Variant((long)Convert.ToUInt32((bool)v0));
                    case VariantType.Int32: return new Variant((long)Convert.ToUInt32((int)v0));
                    case VariantType.Int64: return new Variant((long)Convert.ToUInt32((Int64)v0));
                    case VariantType.UInt64: return new Variant((long)Convert.ToUInt32((UInt64)v0));
                    case VariantType.Float: return new Variant((long)Convert.ToUInt32((float)v0));
                    case VariantType.Double: return new Variant((long)Convert.ToUInt32((double)v0));
                    case VariantType.Decimal: return new Variant((long)Convert.ToUInt32((decimal)v0));
                    case VariantType.String: return new Variant((long)Convert.ToUInt32((string)v0));
                    case VariantType.Date: return new Variant((long)Convert.ToUInt32((DateTime)v0));
                    default: return new Variant((long)Convert.ToUInt32(v0.ToObject()));
                }

            }
            
            /// <summary>
            /// A base-16 string such as "FFFFFFFF" gives 4294967295, which survives only because
            /// the result is stored as long.
            /// </summary>
            static public Variant ToUInt32(Variant v0, Variant v1)
            {
                return new Variant((long)Convert.ToUInt32((string)v0, (int)v1));

            }

            /// <summary>
            /// Character tests and string parsers that each cast the argument to string first. The
            /// char helpers need a one-character string, so "" or "ab" makes char.Parse throw
            /// FormatException.
            /// </summary>
            static public class StaticMethods
            {
                /// <summary>
                /// Upper-casing uses the current culture, so the result for a letter such as 'i'
                /// can differ between cultures.
                /// </summary>
                public static Variant CharToUpper(Variant v0)
                {
                    return new Variant(char.ToUpper(char.Parse((string)v0)));
                }
                public static Variant CharToLower(Variant v0)
                {
                    return new Variant(char.ToLower(char.Parse((string)v0)));
                }

                // char

                public static Variant CharIsWhiteSpace(Variant v0)
                {
                    // Checks the single character parsed from the string, so a multi-character
                    // string such as "  " throws rather than returning true.
                    return new Variant(char.IsWhiteSpace(char.Parse((string)v0)));
                }
                public static Variant CharIsUpper(Variant v0)
                {
                    return new Variant(char.IsUpper(char.Parse((string)v0)));
                }
                public static Variant CharIsLower(Variant v0)
                {
                    return new Variant(char.IsLower(char.Parse((string)v0)));
                }
                public static Variant CharIsDigit(Variant v0)
                {
                    return new Variant(char.IsDigit(char.Parse((string)v0)));
                }
                public static Variant CharIsLetter(Variant v0)
                {
                    return new Variant(char.IsLetter(char.Parse((string)v0)));
                }

                public static Variant CharIsSeparator(Variant v0)
                {
                    return new Variant(char.IsSeparator(char.Parse((string)v0)));
                }
                /// <summary>
                /// A surrogate half can pass char.Parse on its own, because the string then holds
                /// just one UTF-16 unit, but a full surrogate pair is two units and throws.
                /// </summary>
                public static Variant CharIsSurrogate(Variant v0)
                {
                    return new Variant(char.IsSurrogate(char.Parse((string)v0)));
                }
                public static Variant CharIsPunctuation(Variant v0)
                {
                    return new Variant(char.IsPunctuation(char.Parse((string)v0)));
                }


                public static Variant CharIsSymbol(Variant v0)
                {
                    return new Variant(char.IsSymbol(char.Parse((string)v0)));
                }

                // type conversion
                public static Variant BooleanParse(Variant v0)
                {
                    // bool.Parse accepts "True" or "False" in any letter case, with surrounding
                    // white space, while "1" or "yes" throws FormatException.
                    return new Variant(bool.Parse((string)v0));
                }
                public static Variant CharParse(Variant v0)
                {
                    return new Variant(char.Parse((string)v0));
                }
                /// <summary>
                /// Uses the current culture's date formats, so "01/02/2020" can read as January 2
                /// or February 1 depending on the culture.
                /// </summary>
                public static Variant DateTimeParse(Variant v0)
                {
                    return new Variant(DateTime.Parse((string)v0));
                }
                public static Variant DecimalParse(Variant v0)
                {
                    // decimal.Parse, float.Parse and double.Parse below also follow the current
                    // culture's decimal separator, so "1,5" may parse as 1.5 or fail.
                    return new Variant(decimal.Parse((string)v0));
                }
                public static Variant SingleParse(Variant v0)
                {
                    return new Variant(float.Parse((string)v0));
                }
                public static Variant DoubleParse(Variant v0)
                {
                    return new Variant(double.Parse((string)v0));
                }
                /// <summary>
                /// Parses into the 16-bit range (-32768 to 32767), then widens to int for the
                /// Variant.
                /// </summary>
                public static Variant Int16Parse(Variant v0)
                {
                    return new Variant((int)Int16.Parse((string)v0));
                }
                public static Variant Int32Parse(Variant v0)
                {
                    return new Variant(Int32.Parse((string)v0));
                }
                public static Variant Int64Parse(Variant v0)
                {
                    return new Variant(Int64.Parse((string)v0));
                }
                public static Variant UInt16Parse(Variant v0)
                {
                    return new Variant((int)UInt16.Parse((string)v0));
                }
                /// <summary>
                /// Widened to long, like ToUInt32, so the full range up to 4294967295 survives.
                /// </summary>
                public static Variant UInt32Parse(Variant v0)
                {
                    return new Variant((long)UInt32.Parse((string)v0));
                }
                /// <summary>
                /// UInt64 keeps its own type, because no wider signed integer can hold values above
                /// Int64.MaxValue.
                /// </summary>
                public static Variant UInt64Parse(Variant v0)
                {
                    return new Variant(UInt64.Parse((string)v0));
                }

            }
        }
        static partial class DateFunctions
        {

            /// <summary>
            /// Takes the arguments as an array, and needs at least three (year, month, day, in the
            /// order passed to DateSerial). Elements after the third are ignored.
            /// </summary>
            static public Variant DateSerial(Variant[] v)
            {
                if (v.Length < 3)
                {
                    throw new ArgumentException("Wrong arguments count");
                }

                // Each element is cast straight to int, so each must convert through Variant's int
                // cast before DateSerial runs.
                int v0 = (int)v[0];
                int v1 = (int)v[1];
                int v2 = (int)v[2];

                return new Variant(VisualBasicReplacement.DateAndTime.DateSerial(v0, v1, v2));

            }

            static public Variant DateString()
            {
                return new Variant(VisualBasicReplacement.DateAndTime.DateString);
            }

            /// <summary>
            /// The argument is cast to string and parsed by
            /// VisualBasicReplacement.DateAndTime.DateValue, so it must be date text, not a
            /// DateTime.
            /// </summary>
            static public Variant DateValue(Variant v0)
            {
                return new Variant(VisualBasicReplacement.DateAndTime.DateValue((string)v0));
            }

            /// <summary>
            /// Day, Hour, Minute, Month and Second each cast their argument to DateTime and return
            /// one component of it.
            /// </summary>
            static public Variant Day(Variant v0)
            {
                return new Variant(VisualBasicReplacement.DateAndTime.Day((DateTime)v0));
            }

            static public Variant Hour(Variant v0)
            {
                return new Variant(VisualBasicReplacement.DateAndTime.Hour((DateTime)v0));
            }

            static public Variant Minute(Variant v0)
            {
                return new Variant(VisualBasicReplacement.DateAndTime.Minute((DateTime)v0));
            }

            static public Variant Month(Variant v0)
            {
                return new Variant(VisualBasicReplacement.DateAndTime.Month((DateTime)v0));
            }

            /// <summary>
            /// Only an Int32 month number with a Bool second argument is converted. Any other
            /// pairing returns Variant.Null rather than throwing, so an Int64 month such as 3L
            /// gives Null.
            /// </summary>
            static public Variant MonthName(Variant v0, Variant v1)
            {
                if (v0.Type == VariantType.Int32 && v1.Type == VariantType.Bool)
                {
                    return new Variant(VisualBasicReplacement.DateAndTime.MonthName((int)v0, (bool)v1));
                }
                return Variant.Null;
            }

            /// <summary>
            /// Now, TimeOfDay and Timer take no arguments and read the clock on each call, so two
            /// evaluations can return different values.
            /// </summary>
            static public Variant Now()
            {
                return new Variant(VisualBasicReplacement.DateAndTime.Now);
            }

            static public Variant Second(Variant v0)
            {
                return new Variant(VisualBasicReplacement.DateAndTime.Second((DateTime)v0));
            }

            static public Variant TimeOfDay()
            {
                return new Variant(VisualBasicReplacement.DateAndTime.TimeOfDay);
            }

            static public Variant Timer()
            {
                return new Variant(VisualBasicReplacement.DateAndTime.Timer);
            }

            /// <summary>
            /// Same argument rules as DateSerial: at least three elements, each cast to int, passed
            /// in order to TimeSerial, and any extra elements ignored.
            /// </summary>
            static public Variant TimeSerial(Variant[] v)
            {
                if (v.Length < 3)
                {
                    throw new ArgumentException("Wrong arguments count");
                }

                int v0 = (int)v[0];
                int v1 = (int)v[1];
                int v2 = (int)v[2];

                return new Variant(VisualBasicReplacement.DateAndTime.TimeSerial(v0, v1, v2));

            }

            static public Variant TimeString()
            {
                return new Variant(VisualBasicReplacement.DateAndTime.TimeString);
            }

            /// <summary>
            /// Like DateValue, the argument is cast to string and parsed as time text.
            /// </summary>
            static public Variant TimeValue(Variant v0)
            {
                return new Variant(VisualBasicReplacement.DateAndTime.TimeValue((string)v0));
            }

        }

    }
}
