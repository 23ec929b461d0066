/*
 * Implements the expression-language Round, Truncate and Max functions over Variant values by
 * switching on each operand's VariantType and calling the matching System.Math overload. Round and
 * Truncate return integer types unchanged and parse strings with the invariant culture. Max first
 * brings both operands to a shared numeric type and then compares them. Bad input comes back as an
 * error Variant from CreateCannotConvertError or CreateInvalidFormatError, not as a thrown
 * exception.
 */
#pragma warning disable 1591		// disable warning for missing comment

using System;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.Expressions.Evaluation.Unchecked;
using System.Globalization;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Data.DataEngine.Functions
{
	internal static partial class MathFunctions
	{
		private static partial class MathFunctions2
		{
			/// <summary>
			/// Rounds to a whole number with System.Math.Round's default midpoint rule, which
			/// rounds halves to the even neighbour: 2.5 gives 2 and 3.5 gives 4. Types the switch
			/// does not handle, such as Boolean, DateTime or Empty, end at the cannot-convert error
			/// below.
			/// </summary>
			public static Variant Round(Variant v0)
			{
				switch (v0.Type)
				{
					case VariantType.Error:
						return v0;
					// Integer values are already whole, so they come back unchanged and keep their
					// original type.
					case VariantType.Int32:
					case VariantType.Int64:
					case VariantType.UInt64:
						return v0;
					// A float is widened to double before rounding, so it is rounded with double
					// arithmetic.
					case VariantType.Float:
						return new Variant(System.Math.Round((double)v0.GetFloatUnchecked()));
					case VariantType.Double:
						return new Variant(System.Math.Round(v0.GetDoubleUnchecked()));
					case VariantType.Decimal:
						return new Variant(System.Math.Round(v0.GetDecimalUnchecked()));
					// An enum is returned as its underlying value, with no rounding.
					case VariantType.Enum:
						return new Variant(v0.GetEnumValueUnchecked());
					// The text is parsed with the invariant culture, so '.' is the decimal point
					// and ',' a thousands separator: " 1,234.5 " parses to 1234.5 and rounds to
					// 1234. Text that fails to parse gives an invalid-format error rather than
					// cannot-convert.
					case VariantType.String:
						return double.TryParse(v0.GetStringUnchecked(), NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out var d0) ? new Variant(System.Math.Round(d0)) : CreateInvalidFormatError("Math.Round");
				}
				return CreateCannotConvertError("Math.Round");
			}

			/// <summary>
			/// Rounds v0 to v1 fractional digits. Boolean, DateTime and Empty are rejected up front
			/// in either position, so they never reach the general conversions further down.
			/// </summary>
			public static Variant Round(Variant v0, Variant v1)
			{
				switch (v0.Type)
				{
					case VariantType.Boolean:
					case VariantType.DateTime:
					case VariantType.Empty:
						return CreateCannotConvertError("Math.Round");
				}
				switch (v1.Type)
				{
					case VariantType.Boolean:
					case VariantType.DateTime:
					case VariantType.Empty:
						return CreateCannotConvertError("Math.Round");
				}
				// Only these two pairings are handled directly. The decimal pairing keeps decimal
				// precision, and every other pairing falls through to double arithmetic.
				if (v0.Type == VariantType.Double && v1.Type == VariantType.Int32)
				{
					try
					{
						return new Variant(System.Math.Round(v0.GetDoubleUnchecked(), v1.GetInt32Unchecked()));
					}
					catch (ArgumentOutOfRangeException)
					{
						return CreateCannotConvertError("Math.Round");
					}
				}
				else if (v0.Type == VariantType.Decimal && v1.Type == VariantType.Int32)
				{
					try
					{
						return new Variant(System.Math.Round(v0.GetDecimalUnchecked(), v1.GetInt32Unchecked()));
					}
					catch (ArgumentOutOfRangeException)
					{
						return CreateCannotConvertError("Math.Round");
					}
				}
				// Every other pairing, for example a decimal value with an Int64 digit count, is
				// converted to double and int. The value is converted first, so a bad value is
				// reported before a bad digit count, and either conversion error is returned as
				// is.
				var _v0_1 = v0.ToDoubleVariant();
				if (_v0_1.IsError)
					return _v0_1;
				var _v1_1 = v1.ToIntVariant();
				if (_v1_1.IsError)
					return _v1_1;
				// System.Math.Round throws when the digit count is outside 0 to 15 for double (0
				// to 28 for decimal); here that exception is turned into a cannot-convert error.
				try
				{
					return new Variant(System.Math.Round(_v0_1.GetDoubleUnchecked(), _v1_1.GetInt32Unchecked()));
				}
				catch (ArgumentOutOfRangeException)
				{
					return CreateCannotConvertError("Math.Round");
				}
			}

			/// <summary>
			/// Drops the fractional part toward zero, so 2.7 gives 2 and -2.7 gives -2. Otherwise
			/// it handles each type the same way as the one-argument Round, including passing
			/// integers and errors through unchanged.
			/// </summary>
			public static Variant Truncate(Variant v0)
			{
				switch (v0.Type)
				{
					case VariantType.Error:
						return v0;
					case VariantType.Int32:
					case VariantType.Int64:
					case VariantType.UInt64:
						return v0;
					case VariantType.Float:
						return new Variant(System.Math.Truncate((double)v0.GetFloatUnchecked()));
					case VariantType.Double:
						return new Variant(System.Math.Truncate(v0.GetDoubleUnchecked()));
					case VariantType.Decimal:
						return new Variant(System.Math.Truncate(v0.GetDecimalUnchecked()));
					case VariantType.Enum:
						return new Variant(v0.GetEnumValueUnchecked());
					case VariantType.String:
						// Uses the same parsing rules as Round: "-3.9e0" parses to -3.9 and
						// truncates to -3.
						return double.TryParse(v0.GetStringUnchecked(), NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out var d0) ? new Variant(System.Math.Truncate(d0)) : CreateInvalidFormatError("Math.Truncate");
				}
				return CreateCannotConvertError("Math.Truncate");
			}

			/// <summary>
			/// Returns the larger of two numbers after converting both to a common type chosen for
			/// each pair. Decimal wins over every other type, then double, then float, and mixed
			/// integer pairs compare as long. Unlike Round and Truncate, an Error operand is not
			/// passed through; it ends at the cannot-convert error like any other non-numeric type.
			/// </summary>
			public static Variant Max(Variant v0, Variant v1)
			{
				switch (v0.Type)
				{
					case VariantType.Decimal:
						switch (v1.Type)
						{
							case VariantType.Int32:
								return new Variant(System.Math.Max(v0.GetDecimalUnchecked(), (decimal)v1.GetInt32Unchecked()));
							case VariantType.Int64:
								return new Variant(System.Math.Max(v0.GetDecimalUnchecked(), (decimal)v1.GetInt64Unchecked()));
							case VariantType.UInt64:
								return new Variant(System.Math.Max(v0.GetDecimalUnchecked(), (decimal)v1.GetUInt64Unchecked()));
							// Converting a float or double to decimal throws OverflowException
							// when the value is outside decimal's range or is NaN or infinity, for
							// example 1e30. That exception is reported as a cannot-convert error.
							case VariantType.Float:
								try
								{
									return new Variant(System.Math.Max(v0.GetDecimalUnchecked(), (decimal)v1.GetFloatUnchecked()));
								}
								catch (OverflowException)
								{
									return CreateCannotConvertError("Math.Max");
								}
							case VariantType.Double:
								try
								{
									return new Variant(System.Math.Max(v0.GetDecimalUnchecked(), (decimal)v1.GetDoubleUnchecked()));
								}
								catch (OverflowException)
								{
									return CreateCannotConvertError("Math.Max");
								}
							case VariantType.Decimal:
								return new Variant(System.Math.Max(v0.GetDecimalUnchecked(), v1.GetDecimalUnchecked()));
							default:
								return CreateCannotConvertError("Math.Max");
						}
					case VariantType.Int32:
						switch (v1.Type)
						{
							case VariantType.Int32:
								return new Variant(System.Math.Max(v0.GetInt32Unchecked(), v1.GetInt32Unchecked()));
							case VariantType.Int64:
								return new Variant(System.Math.Max((long)v0.GetInt32Unchecked(), v1.GetInt64Unchecked()));
							case VariantType.UInt64:
								return new Variant(System.Math.Max((long)v0.GetInt32Unchecked(), (long)v1.GetUInt64Unchecked()));
							case VariantType.Float:
								// An integer paired with a float is compared as a float, so large
								// integers lose precision: 16777217 becomes 16777216f.
								return new Variant(System.Math.Max((float)v0.GetInt32Unchecked(), v1.GetFloatUnchecked()));
							case VariantType.Double:
								return new Variant(System.Math.Max((double)v0.GetInt32Unchecked(), v1.GetDoubleUnchecked()));
							case VariantType.Decimal:
								return new Variant(System.Math.Max((decimal)v0.GetInt32Unchecked(), v1.GetDecimalUnchecked()));
							default:
								return CreateCannotConvertError("Math.Max");
						}
					case VariantType.Int64:
						switch (v1.Type)
						{
							case VariantType.Int32:
								return new Variant(System.Math.Max(v0.GetInt64Unchecked(), (long)v1.GetInt32Unchecked()));
							case VariantType.Int64:
								return new Variant(System.Math.Max(v0.GetInt64Unchecked(), v1.GetInt64Unchecked()));
							case VariantType.UInt64:
								return new Variant(System.Math.Max(v0.GetInt64Unchecked(), (long)v1.GetUInt64Unchecked()));
							case VariantType.Float:
								return new Variant(System.Math.Max((float)v0.GetInt64Unchecked(), v1.GetFloatUnchecked()));
							case VariantType.Double:
								return new Variant(System.Math.Max((double)v0.GetInt64Unchecked(), v1.GetDoubleUnchecked()));
							case VariantType.Decimal:
								return new Variant(System.Math.Max((decimal)v0.GetInt64Unchecked(), v1.GetDecimalUnchecked()));
							default:
								return CreateCannotConvertError("Math.Max");
						}
					case VariantType.UInt64:
						switch (v1.Type)
						{
							case VariantType.Int32:
								return new Variant(System.Math.Max((long)v0.GetUInt64Unchecked(), (long)v1.GetInt32Unchecked()));
							case VariantType.Int64:
								return new Variant(System.Math.Max((long)v0.GetUInt64Unchecked(), v1.GetInt64Unchecked()));
							case VariantType.UInt64:
								// Two UInt64 values stay unsigned, so they are compared across the
								// full unsigned range.
								return new Variant(System.Math.Max(v0.GetUInt64Unchecked(), v1.GetUInt64Unchecked()));
							case VariantType.Float:
								return new Variant(System.Math.Max((float)v0.GetUInt64Unchecked(), v1.GetFloatUnchecked()));
							case VariantType.Double:
								return new Variant(System.Math.Max((double)v0.GetUInt64Unchecked(), v1.GetDoubleUnchecked()));
							case VariantType.Decimal:
								return new Variant(System.Math.Max((decimal)v0.GetUInt64Unchecked(), v1.GetDecimalUnchecked()));
							default:
								return CreateCannotConvertError("Math.Max");
						}
					case VariantType.Float:
						switch (v1.Type)
						{
							case VariantType.Int32:
								return new Variant(System.Math.Max(v0.GetFloatUnchecked(), (float)v1.GetInt32Unchecked()));
							case VariantType.Int64:
								return new Variant(System.Math.Max(v0.GetFloatUnchecked(), (float)v1.GetInt64Unchecked()));
							case VariantType.UInt64:
								return new Variant(System.Math.Max(v0.GetFloatUnchecked(), (float)v1.GetUInt64Unchecked()));
							case VariantType.Float:
								return new Variant(System.Math.Max(v0.GetFloatUnchecked(), v1.GetFloatUnchecked()));
							case VariantType.Double:
								return new Variant(System.Math.Max((double)v0.GetFloatUnchecked(), v1.GetDoubleUnchecked()));
							case VariantType.Decimal:
								try
								{
									return new Variant(System.Math.Max((decimal)v0.GetFloatUnchecked(), v1.GetDecimalUnchecked()));
								}
								catch (OverflowException)
								{
									return CreateCannotConvertError("Math.Max");
								}
							default:
								return CreateCannotConvertError("Math.Max");
						}
					case VariantType.Double:
						switch (v1.Type)
						{
							case VariantType.Int32:
								return new Variant(System.Math.Max(v0.GetDoubleUnchecked(), (double)v1.GetInt32Unchecked()));
							case VariantType.Int64:
								return new Variant(System.Math.Max(v0.GetDoubleUnchecked(), (double)v1.GetInt64Unchecked()));
							case VariantType.UInt64:
								return new Variant(System.Math.Max(v0.GetDoubleUnchecked(), (double)v1.GetUInt64Unchecked()));
							case VariantType.Float:
								return new Variant(System.Math.Max(v0.GetDoubleUnchecked(), (double)v1.GetFloatUnchecked()));
							case VariantType.Double:
								return new Variant(System.Math.Max(v0.GetDoubleUnchecked(), v1.GetDoubleUnchecked()));
							case VariantType.Decimal:
								try
								{
									return new Variant(System.Math.Max((decimal)v0.GetDoubleUnchecked(), v1.GetDecimalUnchecked()));
								}
								catch (OverflowException)
								{
									return CreateCannotConvertError("Math.Max");
								}
							default:
								return CreateCannotConvertError("Math.Max");
						}
				}
				// Reached when v0 is not one of the six numeric types handled above.
				return CreateCannotConvertError("Math.Max");
			}
		}
	}
}
