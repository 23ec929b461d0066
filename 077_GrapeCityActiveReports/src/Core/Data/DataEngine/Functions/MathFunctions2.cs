/*
 * Implements Abs, Floor, Sign and Ceiling for Variant values by switching on the Variant type and
 * applying the matching System.Math overload to the unchecked payload. Error Variants pass through
 * unchanged, so an earlier failure reaches the caller intact. Strings are parsed as
 * invariant-culture doubles, and any type without a case becomes an InvalidArgument error Variant.
 * The two private helpers build these error Variants, tagged with the function name as their
 * source.
 */
using System;
using System.Globalization;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.Expressions.Evaluation.Unchecked;

namespace GrapeCity.ActiveReports.Core.Data.DataEngine.Functions
{
    internal static partial class MathFunctions
    {
        private static partial class MathFunctions2
        {
            /// <summary>
            /// CannotConvertMessage serves types with no case in the switch; InvalidFormatMessage
            /// serves strings that fail to parse.
            /// </summary>
            private const string CannotConvertMessage = "Cannot convert argument to a number.";
            private const string InvalidFormatMessage = "Invalid format.";

            private static Variant CreateCannotConvertError(string source)
            {
                return Variant.CreateError(CannotConvertMessage, ErrorCode.InvalidArgument, source);
            }

            private static Variant CreateInvalidFormatError(string source)
            {
                return Variant.CreateError(InvalidFormatMessage, ErrorCode.InvalidFormat, source);
            }

            public static Variant Abs(Variant v0)
            {
                // Example: Int32 -7 gives 7. Math.Abs throws OverflowException for Int32.MinValue
                // and Int64.MinValue, because their positive value does not fit the type.
                switch (v0.Type)
                {
                    case VariantType.Error:
                        return v0;
                    case VariantType.Int32:
                        return new Variant(Math.Abs(v0.GetInt32Unchecked()));
                    case VariantType.Int64:
                        return new Variant(Math.Abs(v0.GetInt64Unchecked()));
                    case VariantType.UInt64:
                        return v0; // UInt64 is always positive number.
                    case VariantType.Float:
                        return new Variant(Math.Abs(v0.GetFloatUnchecked()));
                    case VariantType.Double:
                        return new Variant(Math.Abs(v0.GetDoubleUnchecked()));
                    case VariantType.Decimal:
                        return new Variant(Math.Abs(v0.GetDecimalUnchecked()));
                    case VariantType.Enum:
                        return new Variant(Math.Abs(v0.GetEnumValueUnchecked()));
                    case VariantType.String:
                        double result;
                        // Float plus AllowThousands in the invariant culture accepts a dot decimal
                        // separator and comma group separators, so "-1,234.5" gives 1234.5. Text
                        // that does not parse becomes an InvalidFormat error Variant rather than
                        // an exception.
                        if (double.TryParse(v0.GetStringUnchecked(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
                            return new Variant(Math.Abs(result));
                        return CreateInvalidFormatError("Math.Abs");
                    default:
                        return CreateCannotConvertError("Math.Abs");
                }
            }

            public static Variant Floor(Variant v)
            {
                // Integer types have no fraction, so the same Variant is returned.
                switch (v.Type)
                {
                    case VariantType.Error:
                        return v;
                    case VariantType.Int32:
                    case VariantType.Int64:
                    case VariantType.UInt64:
                        return v;
                    case VariantType.Double:
                        return new Variant(Math.Floor(v.GetDoubleUnchecked()));
                    // Math.Floor has no float overload, so the float widens to double and the
                    // result is a Double Variant, not a Float.
                    case VariantType.Float:
                        return new Variant(Math.Floor(v.GetFloatUnchecked()));
                    case VariantType.Decimal:
                        return new Variant(Math.Floor(v.GetDecimalUnchecked()));
                    // No rounding is needed, but the result is rebuilt from the raw enum value
                    // instead of returning the Enum Variant itself.
                    case VariantType.Enum:
                        return new Variant(v.GetEnumValueUnchecked());
                    case VariantType.String:
                        double result;
                        if (double.TryParse(v.GetStringUnchecked(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
                            return new Variant(Math.Floor(result));
                        return CreateInvalidFormatError("Math.Floor");
                    default:
                        return CreateCannotConvertError("Math.Floor");
                }
            }

            public static Variant Sign(Variant v0)
            {
                switch (v0.Type)
                {
                    case VariantType.Error:
                        return v0;
                    case VariantType.Int32:
                        return new Variant(Math.Sign(v0.GetInt32Unchecked()));
                    case VariantType.Int64:
                        return new Variant(Math.Sign(v0.GetInt64Unchecked()));
                    // An unsigned value is never negative, so this returns 0 for zero and 1
                    // otherwise.
                    case VariantType.UInt64:
                        return new Variant(v0.GetUInt64Unchecked() == 0 ? 0 : 1);
                    case VariantType.Float:
                        return new Variant(Math.Sign(v0.GetFloatUnchecked()));
                    case VariantType.Double:
                        return new Variant(Math.Sign(v0.GetDoubleUnchecked()));
                    case VariantType.Decimal:
                        return new Variant(Math.Sign(v0.GetDecimalUnchecked()));
                    case VariantType.Enum:
                        return new Variant(Math.Sign(v0.GetEnumValueUnchecked()));
                    case VariantType.String:
                        double result;
                        // A parsed string gives -1, 0 or 1. Math.Sign throws ArithmeticException
                        // for NaN, which the invariant culture parses from "NaN".
                        if (double.TryParse(v0.GetStringUnchecked(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
                            return new Variant(Math.Sign(result));
                        return CreateInvalidFormatError("Math.Sign");
                    default:
                        return CreateCannotConvertError("Math.Sign");
                }
            }

            public static Variant Ceiling(Variant v0)
            {
                // Mirrors Floor: errors and integer types come back unchanged, and an Enum is
                // rewrapped from its raw value.
                switch (v0.Type)
                {
                    case VariantType.Error:
                        return v0;
                    case VariantType.Int32:
                    case VariantType.Int64:
                    case VariantType.UInt64:
                        return v0;
                    // As in Floor, the float widens to double for Math.Ceiling, so the result is a
                    // Double Variant; for example, 2.1f gives 3.
                    case VariantType.Float:
                        return new Variant(Math.Ceiling(v0.GetFloatUnchecked()));
                    case VariantType.Double:
                        return new Variant(Math.Ceiling(v0.GetDoubleUnchecked()));
                    case VariantType.Decimal:
                        return new Variant(Math.Ceiling(v0.GetDecimalUnchecked()));
                    case VariantType.Enum:
                        return new Variant(v0.GetEnumValueUnchecked());
                    case VariantType.String:
                        double result;
                        if (double.TryParse(v0.GetStringUnchecked(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
                            return new Variant(Math.Ceiling(result));
                        return CreateInvalidFormatError("Math.Ceiling");
                    default:
                        return CreateCannotConvertError("Math.Ceiling");
                }
            }
        }
    }
}
