/*
 * Expression-level type conversions for the data engine: each method takes one Variant, reads its
 * VariantType tag and returns a new Variant holding the converted value. The ConversionFunctions
 * group hands work to VisualBasicReplacement.Conversion, and the ConvertFunctions group hands it
 * to System.Convert. In both groups the switch or if on value.Type picks a typed overload where
 * one exists, and anything unmatched is boxed with ToObject() and sent to the object overload. The
 * methods here read no fields, so each call depends only on its argument. Unlike
 * ConversionFunctions, the ConvertFunctions methods return an Error-tagged input unchanged instead
 * of converting it.
 */
namespace GrapeCity.ActiveReports.Core.Data.DataEngine.Functions
{
	internal static partial class MathFunctions
	{
		private static partial class ConversionFunctions
		{
			/// <summary>
			/// Branches on the tag. A String is unwrapped with the string cast so that the string
			/// overload of Conversion.CChar runs. Every other type, including numbers, dates and
			/// Error, goes through ToObject() and the object overload. CByte, CBool, CDate, CDbl,
			/// CInt, CLng, CSng and Val repeat this two-way split, and none of them checks for
			/// Error first.
			/// </summary>
			public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant CChar(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant value)
			{
				GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant result;
				if (value.Type == GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.String)
				{
					result = new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CChar((string)value));
				}
				else
				{
					result = new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CChar(value.ToObject()));
				}
				return result;
			}

			/// <summary>
			/// Same string/object split as CChar. The byte returned by Conversion.CByte is cast to
			/// int before wrapping, so the Variant is built through the int constructor overload
			/// rather than from a byte.
			/// </summary>
			public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant CByte(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant value)
			{
				GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant result;
				if (value.Type == GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.String)
				{
					result = new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant((int)GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CByte((string)value));
				}
				else
				{
					result = new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant((int)GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CByte(value.ToObject()));
				}
				return result;
			}

			/// <summary>
			/// Unwraps strings for the string overload of Conversion.CBool and boxes everything
			/// else. Whatever that call returns or throws passes straight to the caller.
			/// </summary>
			public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant CBool(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant value)
			{
				GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant result;
				if (value.Type == GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.String)
				{
					result = new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CBool((string)value));
				}
				else
				{
					result = new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CBool(value.ToObject()));
				}
				return result;
			}

			/// <summary>
			/// The string overload of Conversion.CDate gets String inputs, and the object overload
			/// gets all other tags, Date included. A Date input is therefore boxed and converted
			/// again rather than returned as-is.
			/// </summary>
			public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant CDate(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant value)
			{
				GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant result;
				if (value.Type == GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.String)
				{
					result = new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CDate((string)value));
				}
				else
				{
					result = new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CDate(value.ToObject()));
				}
				return result;
			}

			/// <summary>
			/// Two-way split as in CChar. A Double input still goes through ToObject() and the
			/// object overload; it is not returned unchanged.
			/// </summary>
			public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant CDbl(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant value)
			{
				GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant result;
				if (value.Type == GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.String)
				{
					result = new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CDbl((string)value));
				}
				else
				{
					result = new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CDbl(value.ToObject()));
				}
				return result;
			}

			/// <summary>
			/// Unlike the two-way methods, this switch gives Bool its own case. That case calls the
			/// bool overload of Conversion.CDec directly instead of boxing. String uses the string
			/// overload, and every other tag, Decimal included, uses the object overload.
			/// </summary>
			public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant CDec(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant value)
			{
				switch (value.Type)
				{
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Bool:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CDec((bool)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.String:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CDec((string)value));
					default:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CDec(value.ToObject()));
				}
			}

			/// <summary>
			/// String inputs go to the string overload of Conversion.CInt, and all others are
			/// boxed. An Int32 input is converted again through the object path rather than
			/// returned unchanged.
			/// </summary>
			public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant CInt(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant value)
			{
				GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant result;
				if (value.Type == GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.String)
				{
					result = new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CInt((string)value));
				}
				else
				{
					result = new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CInt(value.ToObject()));
				}
				return result;
			}

			/// <summary>
			/// Same pattern as CInt, targeting Conversion.CLng.
			/// </summary>
			public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant CLng(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant value)
			{
				GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant result;
				if (value.Type == GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.String)
				{
					result = new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CLng((string)value));
				}
				else
				{
					result = new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CLng(value.ToObject()));
				}
				return result;
			}

			/// <summary>
			/// Passes the Variant itself, cast to object, to Conversion.CObj rather than its
			/// ToObject() payload. FromObject then rebuilds a Variant from whatever comes back, so
			/// the result's tag is chosen by FromObject and not by a fixed constructor overload.
			/// </summary>
			public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant CObj(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant value)
			{
				return GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CObj((object)value));
			}

			/// <summary>
			/// Two-way split targeting Conversion.CSng. Float inputs are boxed and converted again
			/// like any other non-string type.
			/// </summary>
			public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant CSng(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant value)
			{
				GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant result;
				if (value.Type == GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.String)
				{
					result = new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CSng((string)value));
				}
				else
				{
					result = new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CSng(value.ToObject()));
				}
				return result;
			}

			/// <summary>
			/// Eight tags (Bool, Int32, Int64, UInt64, Float, Double, Date, Decimal) each go to the
			/// matching typed overload of Conversion.CStr, so the value is formatted from its
			/// native type. String, Error, Object and any tag not listed fall to default and are
			/// boxed with ToObject(). A new numeric VariantType added without a case here takes the
			/// object path.
			/// </summary>
			public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant CStr(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant value)
			{
				switch (value.Type)
				{
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Bool:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CStr((bool)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Int32:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CStr((int)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Int64:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CStr((long)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.UInt64:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CStr((ulong)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Float:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CStr((float)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Double:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CStr((double)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Date:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CStr((System.DateTime)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Decimal:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CStr((decimal)value));
					default:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CStr(value.ToObject()));
				}
			}

			/// <summary>
			/// Int32 and Int64 inputs are returned as the same Variant, since they carry no
			/// fractional part. Double, Float and Decimal each call the typed overload and wrap the
			/// result through the constructor. Every other tag, including String and Error, is
			/// boxed, and the result is wrapped with FromObject, so its tag follows the runtime
			/// type that Conversion.Fix(object) returns.
			/// </summary>
			public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Fix(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant value)
			{
				switch (value.Type)
				{
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Int32:
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Int64:
					return value;
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Double:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.Fix((double)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Float:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.Fix((float)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Decimal:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.Fix((decimal)value));
					default:
					return GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.Fix(value.ToObject()));
				}
			}

			/// <summary>
			/// Typed cases exist only for the three integer tags. UInt64 has its own case so that
			/// the ulong overload receives the unsigned value. Float, Double, Decimal, String and
			/// the rest are boxed and handed to the object overload of Conversion.Hex.
			/// </summary>
			public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Hex(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant value)
			{
				switch (value.Type)
				{
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Int32:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.Hex((int)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Int64:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.Hex((long)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.UInt64:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.Hex((ulong)value));
					default:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.Hex(value.ToObject()));
				}
			}

			/// <summary>
			/// Same dispatch as Fix, with Conversion.Int in place of Conversion.Fix. Int32 and
			/// Int64 come back untouched, and the three floating and decimal tags keep typed
			/// overloads. The default case wraps its result with FromObject rather than the
			/// constructor.
			/// </summary>
			public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Int(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant value)
			{
				switch (value.Type)
				{
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Int32:
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Int64:
					return value;
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Double:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.Int((double)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Float:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.Int((float)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Decimal:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.Int((decimal)value));
					default:
					return GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.Int(value.ToObject()));
				}
			}

			/// <summary>
			/// Mirrors Hex: typed overloads for Int32, Int64 and UInt64, and the object overload of
			/// Conversion.Oct for everything else.
			/// </summary>
			public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Oct(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant value)
			{
				switch (value.Type)
				{
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Int32:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.Oct((int)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Int64:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.Oct((long)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.UInt64:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.Oct((ulong)value));
					default:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.Oct(value.ToObject()));
				}
			}

			/// <summary>
			/// Has no type switch at all. Every input, strings included, is boxed with ToObject()
			/// and passed to the object overload of Conversion.Str.
			/// </summary>
			public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Str(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant value)
			{
				return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.Str(value.ToObject()));
			}

			/// <summary>
			/// String inputs reach the string overload of Conversion.Val, and all other tags are
			/// boxed and sent to its object overload.
			/// </summary>
			public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant Val(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant value)
			{
				GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant result;
				if (value.Type == GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.String)
				{
					result = new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.Val((string)value));
				}
				else
				{
					result = new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.Val(value.ToObject()));
				}
				return result;
			}
		}

		private static partial class ConvertFunctions
		{
			/// <summary>
			/// Error and Bool inputs are returned as the same Variant. For Error, this lets an
			/// earlier failure pass through the conversion instead of being turned into a value.
			/// The numeric cases use System.Convert.ToBoolean, which gives true for any nonzero
			/// value: Int32 5 gives true, Double 0.0 gives false and Double -0.5 gives true.
			/// </summary>
			public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant ToBoolean(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant value)
			{
				switch (value.Type)
				{
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Error:
					return value;
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Bool:
					return value;
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Int32:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToBoolean((int)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Int64:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToBoolean((long)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.UInt64:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToBoolean((ulong)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Float:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToBoolean((float)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Double:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToBoolean((double)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Decimal:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToBoolean((decimal)value));
					// Convert.ToBoolean(DateTime) always throws InvalidCastException, so a Date
					// input ends in an exception rather than a Variant.
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Date:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToBoolean((System.DateTime)value));
					// Convert.ToBoolean(string) accepts "True" or "False" in any letter case, with
					// surrounding whitespace ignored. Text such as "yes" or "1" throws
					// FormatException, and a null string gives false.
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.String:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToBoolean((string)value));
					// The Object case and the default case both box with ToObject() and call
					// Convert.ToBoolean(object). That call gives false for null and throws
					// InvalidCastException when the payload does not implement IConvertible.
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Object:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToBoolean(value.ToObject()));
					default:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToBoolean(value.ToObject()));
				}
			}

			/// <summary>
			/// A non-Error payload is boxed and passed to Convert.GetTypeCode. That returns
			/// TypeCode.Empty for null, TypeCode.Object for a value without IConvertible, and
			/// otherwise the value's own type code. The TypeCode enum value is wrapped with
			/// FromObject; an Error input comes back unchanged.
			/// </summary>
			public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant GetTypeCode(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant value)
			{
				if (value.Type != GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Error)
				{
					return GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant.FromObject(System.Convert.GetTypeCode(value.ToObject()));
				}
				return value;
			}

			/// <summary>
			/// Gives a Bool Variant that is true when the boxed payload is DBNull and false for
			/// other values, including a plain null. An Error input is returned instead of being
			/// tested.
			/// </summary>
			public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant IsDBNull(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant value)
			{
				if (value.Type != GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Error)
				{
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.IsDBNull(value.ToObject()));
				}
				return value;
			}

			/// <summary>
			/// Error and Int32 inputs are returned as-is. Every other tag is narrowed or parsed by
			/// System.Convert.ToInt32, which throws on values outside the int range rather than
			/// wrapping around.
			/// </summary>
			public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant ToInt32(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant value)
			{
				switch (value.Type)
				{
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Error:
					return value;
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Bool:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt32((bool)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Int32:
					return value;
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Int64:
					// Convert.ToInt32(long) is checked: Int64 3000000000 throws OverflowException,
					// while 42 converts exactly. The UInt64 case below behaves the same for values
					// above int.MaxValue.
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt32((long)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.UInt64:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt32((ulong)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Float:
					// The floating-point and decimal overloads round to the nearest integer, with
					// ties going to the even one: 2.5 gives 2, 3.5 gives 4 and -2.5 gives -2.
					// Results beyond the int range throw OverflowException.
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt32((float)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Double:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt32((double)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Decimal:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt32((decimal)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.String:
					// The string is parsed as an integer using the current culture, so "2.5" or
					// "abc" throw FormatException, and "  17 " gives 17.
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt32((string)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Date:
					// Convert.ToInt32(DateTime) always throws InvalidCastException, so a Date
					// never produces a number here.
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt32((System.DateTime)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Object:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt32(value.ToObject()));
					default:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt32(value.ToObject()));
				}
			}

			/// <summary>
			/// Error and Int64 inputs pass through unchanged, and Int32 and Bool widen exactly
			/// (true gives 1). UInt64 values above long.MaxValue, such as 9223372036854775808,
			/// throw OverflowException. Float, Double and Decimal round ties to even, so 7.5 gives
			/// 8 and 6.5 gives 6.
			/// </summary>
			public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant ToInt64(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant value)
			{
				switch (value.Type)
				{
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Error:
					return value;
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Bool:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt64((bool)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Int32:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt64((int)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.UInt64:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt64((ulong)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Int64:
					return value;
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Float:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt64((float)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Double:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt64((double)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Decimal:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt64((decimal)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.String:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt64((string)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Date:
					// As with the other integer targets, Convert.ToInt64(DateTime) throws
					// InvalidCastException rather than returning ticks.
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt64((System.DateTime)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Object:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt64(value.ToObject()));
					default:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToInt64(value.ToObject()));
				}
			}

			/// <summary>
			/// Error and UInt64 inputs are returned unchanged. Any negative source throws
			/// OverflowException: Int32 -1, Int64 -5 and Double -3.0 all fail. Positive Float,
			/// Double and Decimal values round ties to even, so 2.5 gives 2.
			/// </summary>
			public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant ToUInt64(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant value)
			{
				switch (value.Type)
				{
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Error:
					return value;
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Bool:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToUInt64((bool)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Int32:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToUInt64((int)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Int64:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToUInt64((long)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.UInt64:
					return value;
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Float:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToUInt64((float)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Double:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToUInt64((double)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Decimal:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToUInt64((decimal)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.String:
					// Parsing uses the current culture and accepts only non-negative integers that
					// fit in a ulong. "-1" throws OverflowException and "1.5" throws
					// FormatException.
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToUInt64((string)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Date:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToUInt64((System.DateTime)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Object:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToUInt64(value.ToObject()));
					default:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToUInt64(value.ToObject()));
				}
			}

			/// <summary>
			/// Error and Float inputs come back unchanged. Other numeric tags are converted to
			/// float with possible precision loss: Int32 16777217 becomes 16777216 because a float
			/// has a 24-bit significand. Bool converts true to 1 and false to 0.
			/// </summary>
			public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant ToSingle(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant value)
			{
				switch (value.Type)
				{
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Error:
					return value;
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Int32:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToSingle((int)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Int64:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToSingle((long)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.UInt64:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToSingle((ulong)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Float:
					return value;
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Double:
					// Convert.ToSingle(double) does not throw on large magnitudes. A Double such
					// as 1e300 becomes positive infinity, and small values can underflow to zero.
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToSingle((double)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Decimal:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToSingle((decimal)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.String:
					// The string is parsed as a floating-point number with the current culture, so
					// the decimal separator depends on that culture; unparsable text throws
					// FormatException.
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToSingle((string)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Bool:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToSingle((bool)value));
					// Convert.ToSingle(DateTime) always throws InvalidCastException. The Object
					// and default cases that follow both box the payload and use
					// Convert.ToSingle(object).
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Date:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToSingle((System.DateTime)value));
					case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Object:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToSingle(value.ToObject()));
					default:
					return new GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant(System.Convert.ToSingle(value.ToObject()));
				}
			}
		}
	}
}
