/*
 * Converts values held in the evaluation Variant type into other types, with one public static
 * method per conversion and no fields or state shared between calls. Each method reads the
 * Variant's Type, casts the value to the matching CLR type and calls the overload for that type.
 * For types a method does not list, it unwraps the value with ToObject and calls the object
 * overload instead, then wraps the result in a new Variant. ConversionFunctions routes to
 * VisualBasicReplacement.Conversion and ConversionFunctions2 routes to System.Convert. The methods
 * taking a Variant array read positional arguments after checking only the minimum count, so any
 * extra arguments are ignored.
 */
using Enterprise = GrapeCity.Enterprise;
using VisualBasicReplacement = GrapeCity.Enterprise.Data.VisualBasicReplacement;

namespace GrapeCity.Data.DataEngine.Functions2
{
    internal partial class FunctionLookup
    {
        private static partial class ConversionFunctions
        {
            /// <summary>
            /// Int32 and Int64 inputs come back as they are. Double, Float and Decimal each reach
            /// their own typed overload of Conversion.Int. Every other type, String and Bool
            /// included, is unwrapped and handed to the object overload.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Int(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                switch (v0.Type)
                {
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Int32:
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Int64:
                        // Integral values have no fractional part to remove, so nothing is
                        // computed for them.
                        return v0;
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Double:
                        // Double, Float and Decimal each keep a separate case so that the overload
                        // for that exact type is chosen; sending them through ToObject would
                        // select the object overload instead.
                        return new Enterprise.Data.Expressions.Evaluation.Variant(VisualBasicReplacement.Conversion.Int((double)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Float:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(VisualBasicReplacement.Conversion.Int((float)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Decimal:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(VisualBasicReplacement.Conversion.Int((decimal)v0));
                    default:
                        // Unlike the typed cases above, this branch rebuilds the Variant with
                        // FromObject rather than a constructor.
                        return Enterprise.Data.Expressions.Evaluation.Variant.FromObject(VisualBasicReplacement.Conversion.Int(v0.ToObject()));
                }
            }

            /// <summary>
            /// Only the three integer types get typed overloads of Conversion.Oct. Float, Double,
            /// Decimal, String and every other type reach the object overload through the default
            /// branch, whose result is wrapped with the Variant constructor rather than FromObject.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Oct(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                switch (v0.Type)
                {
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Int32:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(VisualBasicReplacement.Conversion.Oct((int)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Int64:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(VisualBasicReplacement.Conversion.Oct((long)v0));
                    // UInt64 keeps its own case so that values above Int64.MaxValue reach the
                    // unsigned overload instead of being read as a signed value.
                    case Enterprise.Data.Expressions.Evaluation.VariantType.UInt64:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(VisualBasicReplacement.Conversion.Oct((ulong)v0));
                    default:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(VisualBasicReplacement.Conversion.Oct(v0.ToObject()));
                }
            }

            /// <summary>
            /// Every input, whatever its Type, is unwrapped with ToObject and passed to the object
            /// overload of Conversion.Str; there is no typed path.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Str(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                return new Enterprise.Data.Expressions.Evaluation.Variant(VisualBasicReplacement.Conversion.Str(v0.ToObject()));
            }

            /// <summary>
            /// Val distinguishes only String from everything else. A String Variant is cast and
            /// passed to the string overload, while any other type, numbers included, goes through
            /// ToObject to the object overload.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Val(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                if (v0.Type == Enterprise.Data.Expressions.Evaluation.VariantType.String)
                {
                    return new Enterprise.Data.Expressions.Evaluation.Variant(VisualBasicReplacement.Conversion.Val((string)v0));
                }
                else
                {
                    return new Enterprise.Data.Expressions.Evaluation.Variant(VisualBasicReplacement.Conversion.Val(v0.ToObject()));
                }
            }
        }

        private static partial class ConversionFunctions2
        {
            /// <summary>
            /// Bool is returned as is. Numeric types follow System.Convert, which gives true for
            /// any nonzero value and false for zero, so Int32 5 gives true and Double 0.0 gives
            /// false. The String case accepts only the words True or False, compared
            /// case-insensitively, and throws FormatException for other text such as 1 or yes.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant ToBoolean(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                switch (v0.Type)
                {
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Bool:
                        return v0;
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Int32:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToBoolean((int)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Int64:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToBoolean((long)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.UInt64:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToBoolean((ulong)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Float:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToBoolean((float)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Double:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToBoolean((double)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Decimal:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToBoolean((decimal)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Date:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToBoolean((System.DateTime)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.String:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToBoolean((string)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Object:
                        // The Object case and the default branch do the same work: System.Convert
                        // dispatches on the runtime type of the unwrapped value through
                        // IConvertible, so a boxed string or number still converts, and a null
                        // value gives false.
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToBoolean(v0.ToObject()));
                    default:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToBoolean(v0.ToObject()));
                }
            }
            /// <summary>
            /// System.Convert.GetTypeCode reports the TypeCode of the unwrapped value. It gives
            /// TypeCode.Empty for null and TypeCode.Object for a value that does not implement
            /// IConvertible. The enum result is wrapped with FromObject.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant GetTypeCode(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                return Enterprise.Data.Expressions.Evaluation.Variant.FromObject(System.Convert.GetTypeCode(v0.ToObject()));
            }

            /// <summary>
            /// The result is true when the unwrapped value is DBNull.Value, or an IConvertible
            /// value reporting TypeCode.DBNull. A plain null reference gives false, so a null and a
            /// database null are told apart here.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant IsDBNull(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.IsDBNull(v0.ToObject()));
            }

            /// <summary>
            /// Fractional inputs are rounded to the nearest integer with ties going to the even
            /// one, not truncated: Double 2.5 gives 2, 3.5 gives 4 and -2.5 gives -2. Values
            /// outside the Int32 range throw OverflowException. String input is parsed as a whole
            /// number using the current culture, so text such as 12.0, or an empty string, throws
            /// FormatException.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant ToInt32(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                switch (v0.Type)
                {
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Bool:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt32((bool)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Int32:
                        return v0;
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Int64:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt32((long)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.UInt64:
                        // An unsigned value above Int32.MaxValue, such as 2147483648, throws
                        // OverflowException rather than wrapping round to a negative number.
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt32((ulong)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Float:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt32((float)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Double:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt32((double)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Decimal:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt32((decimal)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.String:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt32((string)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Date:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt32((System.DateTime)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Object:
                        // As in the other To methods, Object and default both use the object
                        // overload, which dispatches on the runtime type and returns 0 for a null
                        // value.
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt32(v0.ToObject()));
                    default:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt32(v0.ToObject()));
                }
            }

            /// <summary>
            /// Follows the same pattern as ToInt32 but with the 64-bit range. Fractional values
            /// still round to nearest with ties to even, so Decimal 7.5 gives 8 and 6.5 gives 6.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant ToInt64(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                switch (v0.Type)
                {
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Bool:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt64((bool)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Int32:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt64((int)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.UInt64:
                        // UInt64 values above Int64.MaxValue, 9223372036854775807, throw
                        // OverflowException instead of becoming negative.
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt64((ulong)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Int64:
                        return v0;
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Float:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt64((float)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Double:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt64((double)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Decimal:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt64((decimal)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.String:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt64((string)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Date:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt64((System.DateTime)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Object:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt64(v0.ToObject()));
                    default:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt64(v0.ToObject()));
                }
            }

            /// <summary>
            /// Negative inputs throw OverflowException rather than wrapping, so Int32 -1 does not
            /// become 18446744073709551615. Fractional values are rounded before the range check:
            /// Double -0.4 rounds to 0 and converts, while -0.6 rounds to -1 and throws.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant ToUInt64(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                switch (v0.Type)
                {
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Bool:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToUInt64((bool)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Int32:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToUInt64((int)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Int64:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToUInt64((long)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.UInt64:
                        return v0;
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Float:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToUInt64((float)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Double:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToUInt64((double)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Decimal:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToUInt64((decimal)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.String:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToUInt64((string)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Date:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToUInt64((System.DateTime)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Object:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToUInt64(v0.ToObject()));
                    default:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToUInt64(v0.ToObject()));
                }
            }

            /// <summary>
            /// Double, Decimal and the 64-bit integers are narrowed to a 32-bit float and keep only
            /// about seven significant digits, so Int64 123456789 becomes 123456792. Bool gives 1
            /// or 0. String input is parsed with the current culture's number format.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant ToSingle(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                switch (v0.Type)
                {
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Int32:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToSingle((int)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Int64:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToSingle((long)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.UInt64:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToSingle((ulong)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Float:
                        return v0;
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Double:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToSingle((double)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Decimal:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToSingle((decimal)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.String:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToSingle((string)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Bool:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToSingle((bool)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Date:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToSingle((System.DateTime)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Object:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToSingle(v0.ToObject()));
                    default:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToSingle(v0.ToObject()));
                }
            }

            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant ToDouble(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                switch (v0.Type)
                {
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Int32:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDouble((int)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Int64:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDouble((long)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.UInt64:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDouble((ulong)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Float:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDouble((float)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Double:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDouble((double)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Decimal:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDouble((decimal)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.String:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDouble((string)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Bool:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDouble((bool)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Date:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDouble((System.DateTime)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Object:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDouble(v0.ToObject()));
                    default:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDouble(v0.ToObject()));
                }
            }

            /// <summary>
            /// Double and Float inputs are rounded by System.Convert to a limited number of
            /// significant digits, so Double 0.1 gives 0.1m rather than the full expansion of its
            /// binary value. Values beyond the decimal range, as well as NaN and infinities, throw
            /// OverflowException.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant ToDecimal(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                switch (v0.Type)
                {
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Int32:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDecimal((int)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Int64:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDecimal((long)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.UInt64:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDecimal((ulong)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Float:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDecimal((float)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Double:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDecimal((double)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.String:
                        // String input is parsed with the current culture, so which character
                        // counts as the decimal separator depends on the culture the evaluation
                        // runs under.
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDecimal((string)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Decimal:
                        return v0;
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Bool:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDecimal((bool)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Date:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDecimal((System.DateTime)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Object:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDecimal(v0.ToObject()));
                    default:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDecimal(v0.ToObject()));
                }
            }

            /// <summary>
            /// A Date Variant is returned as is. A String is parsed with the current culture's date
            /// formats, so the same text can be read with day and month swapped under a different
            /// culture, and text that is not recognised throws FormatException.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant ToDateTime(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                switch (v0.Type)
                {
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Date:
                        return v0;
                    case Enterprise.Data.Expressions.Evaluation.VariantType.String:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDateTime((string)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Int32:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDateTime((int)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Int64:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDateTime((long)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.UInt64:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDateTime((ulong)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Bool:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDateTime((bool)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Float:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDateTime((float)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Double:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDateTime((double)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Decimal:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDateTime((decimal)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Object:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDateTime(v0.ToObject()));
                    default:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToDateTime(v0.ToObject()));
                }
            }

            /// <summary>
            /// String input is returned as is. Numbers and dates are formatted with the current
            /// culture, so Double 1.5 comes back as 1,5 under a culture that uses a comma
            /// separator. Bool gives True or False.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant ToString(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                switch (v0.Type)
                {
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Bool:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToString((bool)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Int32:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToString((int)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Int64:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToString((long)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.UInt64:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToString((ulong)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Float:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToString((float)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Double:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToString((double)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Decimal:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToString((decimal)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Date:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToString((System.DateTime)v0));
                    case Enterprise.Data.Expressions.Evaluation.VariantType.String:
                        return v0;
                    case Enterprise.Data.Expressions.Evaluation.VariantType.Object:
                        // Through the object overload, a null value gives an empty string, and a
                        // value that implements neither IConvertible nor IFormattable falls back
                        // to its own ToString result.
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToString(v0.ToObject()));
                    default:
                        return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToString(v0.ToObject()));
                }
            }

            /// <summary>
            /// Formats an integer in the base given by the second argument, which System.Convert
            /// accepts only as 2, 8, 10 or 16 and otherwise rejects with ArgumentException. For
            /// example, 255 with 16 gives ff and 5 with 2 gives 101. Outside base 10, negative
            /// values are written in two's complement, so the width depends on the branch taken:
            /// Int32 -1 in base 16 gives ffffffff, while Int64 -1 gives ffffffffffffffff.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant ToString(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1)
            {
                if (v0.Type == Enterprise.Data.Expressions.Evaluation.VariantType.Int32 && v1.Type == Enterprise.Data.Expressions.Evaluation.VariantType.Int32)
                {
                    return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToString((int)v0, (int)v1));
                }
                if (v0.Type == Enterprise.Data.Expressions.Evaluation.VariantType.Int64 && v1.Type == Enterprise.Data.Expressions.Evaluation.VariantType.Int32)
                {
                    return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToString((long)v0, (int)v1));
                }
                // Any other pair of types, such as a Double value or an Int64 base, also takes the
                // long path and relies on the Variant's explicit conversions to long and int for
                // both arguments.
                return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToString((long)v0, (int)v1));
            }

            /// <summary>
            /// The unwrapped value must be a byte array, or the cast throws InvalidCastException.
            /// Every 3 bytes become 4 characters and a partial last group is padded with equals
            /// signs, so 5 bytes give 8 characters.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant ToBase64String(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToBase64String((byte[])v0.ToObject()));
            }

            /// <summary>
            /// Takes the byte array, a start offset and a byte count as its first three arguments.
            /// For a 10-byte array with offset 4 and length 3, only bytes 4 to 6 are encoded,
            /// giving 4 characters. An offset plus length beyond the array's size throws
            /// ArgumentOutOfRangeException from System.Convert.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant ToBase64String(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant[] v)
            {
                if (v.Length < 3) throw new System.ArgumentException("Wrong arguments count");
                // ToObject must yield a byte array; anything else fails this cast before any
                // encoding starts.
                var bytes = (byte[])(v[0].ToObject());
                var offset = (int)(v[1]);
                var length = (int)(v[2]);
                return new Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToBase64String(bytes, offset, length));
            }

            /// <summary>
            /// Encodes length bytes starting at offsetIn and writes the characters into a new array
            /// starting at index offsetOut, then returns that whole array. The framework's count of
            /// characters written is not kept, so slots before offsetOut and after the written text
            /// stay as the null character.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant ToBase64CharArray(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant[] v)
            {
                if (v.Length < 4) throw new System.ArgumentException("Wrong arguments count");
                var bytes = (byte[])(v[0].ToObject());
                var offsetIn = (int)(v[1]);
                var length = (int)(v[2]);
                var offsetOut = (int)(v[3]);
                // The output buffer is sized from offsetOut plus the whole input array, not from the
                // length argument: 1.3333333333333333 times the byte count, truncated to a whole number.
                // For 10 bytes that gives 13, which the next line pads up to 16. The slice written
                // at offsetOut must fit in that buffer, or the system converter throws.
                var outLength = (long)(1.3333333333333333 * (bytes.Length)); // base64 string length
                // Rounds up to the next multiple of 4. For example, 1 byte truncates to 1 and
                // becomes 4, and 2 bytes truncate to 2 and also become 4.
                if (outLength % 4 != 0) outLength += 4 - (outLength % 4); // Add padding (if needed)
                // The array has offsetOut leading slots before the encoded text. With 1 input byte
                // and offsetOut 2 it holds 6 characters, and indexes 2 to 5 receive the encoding.
                var res = new char[outLength + offsetOut];
                System.Convert.ToBase64CharArray(
                    bytes,
                    offsetIn, // Offset
                    length, // Length
                    res, // Result
                    offsetOut // Result offset
                );
                // The char array is wrapped through FromObject, so callers get the full buffer
                // rather than a string.
                return Enterprise.Data.Expressions.Evaluation.Variant.FromObject(res);
            }

            /// <summary>
            /// Decodes the string form of the Variant into a byte array; AQID, for instance, gives
            /// the three bytes 1, 2 and 3. Whitespace is ignored, while a character outside the
            /// base64 alphabet, or a length that is not a multiple of 4 once whitespace is removed,
            /// throws FormatException.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant FromBase64String(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0)
            {
                return Enterprise.Data.Expressions.Evaluation.Variant.FromObject(System.Convert.FromBase64String((string)v0));
            }
            /// <summary>
            /// Reads length characters from the char array starting at offset and decodes only that
            /// slice, which must itself be valid base64, so a 4-character slice yields at most 3
            /// bytes. The first argument must unwrap to a char array, like the one
            /// ToBase64CharArray returns.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant FromBase64CharArray(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant[] v)
            {
                if (v.Length < 3) throw new System.ArgumentException("Wrong arguments count");
                var chars = (char[])(v[0].ToObject());
                var offset = (int)(v[1]);
                var length = (int)(v[2]);
                return Enterprise.Data.Expressions.Evaluation.Variant.FromObject(System.Convert.FromBase64CharArray(chars, offset, length));
            }

            /// <summary>
            /// The second argument must unwrap to a System.Type, which is the target of the
            /// conversion. Otherwise the value needs to implement IConvertible, unless it already
            /// has the target type. A null value converts only to a reference type; a null aimed at
            /// a value type such as Int32 throws InvalidCastException. Parsing and formatting use
            /// the current culture.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant ChangeType(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v0, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant v1)
            {
                return Enterprise.Data.Expressions.Evaluation.Variant.FromObject(System.Convert.ChangeType(v0.ToObject(), (System.Type)v1.ToObject()));
            }

            /// <summary>
            /// This form takes three arguments: the value, the target Type and an IFormatProvider
            /// such as a CultureInfo, which controls how strings are parsed or formatted. With the
            /// invariant culture, the string 1.5 converted to Double gives 1.5 whatever the current
            /// culture is.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant ChangeType(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant[] v)
            {
                if (v.Length < 3) throw new System.ArgumentException("Wrong arguments count");
                var value = v[0].ToObject();
                var conversionType = (System.Type)(v[1].ToObject());
                // A third argument that does not unwrap to an IFormatProvider fails this cast with
                // InvalidCastException before any conversion runs; a null reference passes the
                // cast.
                var provider = (System.IFormatProvider)(v[2].ToObject());
                return Enterprise.Data.Expressions.Evaluation.Variant.FromObject(System.Convert.ChangeType(value, conversionType, provider));
            }
        }
    }
}
