/*
 * Converts expression-engine Variant values to other types by switching on the Variant's type tag,
 * unwrapping the value with the matching explicit cast, passing it to the corresponding
 * System.Convert overload and wrapping the result in a new Variant. Almost every method returns an
 * Error-typed argument unchanged before converting, so an error from earlier in an expression
 * carries through instead of being converted. Object and unlisted type tags fall back to the
 * object overloads through ToObject. Methods taking a Variant array check the argument count
 * first, then read their arguments by position. The methods share no state and can be called in
 * any order.
 */
using System;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Data.DataEngine.Functions
{
	internal static partial class MathFunctions
	{
		private static partial class ConvertFunctions
		{
			/// <summary>
			/// Returns a Double Variant; exceptions raised by Convert, such as FormatException for
			/// an unparsable string, are not caught here and leave the method rather than becoming
			/// Error values.
			/// </summary>
			public static Variant ToDouble(Variant v0) {
				Variant result;
				switch (v0.Type)
				{
					// Returning Error as is lets a failure from earlier in the expression carry
					// through instead of being converted.
					case VariantType.Error :
						{
							result = v0;
							return result;
						}
					case VariantType.Int32 :
						{
							result = new Variant(Convert.ToDouble((int)v0));
							return result;
						}
					case VariantType.Int64 :
						{
							result = new Variant(Convert.ToDouble((long)v0));
							return result;
						}
					case VariantType.UInt64 :
						{
							result = new Variant(Convert.ToDouble((ulong)v0));
							return result;
						}
					// Widening float to double keeps the float's binary value, so 0.1f comes out
					// as about 0.100000001490116, not 0.1.
					case VariantType.Float :
						{
							result = new Variant(Convert.ToDouble((float)(float)v0));
							return result;
						}
					case VariantType.Double :
						{
							result = new Variant(Convert.ToDouble((double)(double)v0));
							return result;
						}
					case VariantType.Decimal :
						{
							result = new Variant(Convert.ToDouble((decimal)v0));
							return result;
						}
					case VariantType.String :
						{
							result = new Variant(Convert.ToDouble((string)v0));
							return result;
						}
					case VariantType.Bool :
						{
							result = new Variant(Convert.ToDouble((bool)v0));
							return result;
						}
					case VariantType.Date :
						{
							result = new Variant(Convert.ToDouble((DateTime)v0));
							return result;
						}
					case VariantType.Object :
						{
							result = new Variant(Convert.ToDouble(v0.ToObject()));
							return result;
						}
					default :
						{
							result = new Variant(Convert.ToDouble(v0.ToObject()));
							return result;
						}
				}
			}

			public static Variant ToDecimal(Variant v0) {
				Variant result;
				switch (v0.Type)
				{
					case VariantType.Error :
						{
							result = v0;
							return result;
						}
					case VariantType.Int32 :
						{
							result = new Variant(Convert.ToDecimal((int)v0));
							return result;
						}
					case VariantType.Int64 :
						{
							result = new Variant(Convert.ToDecimal((long)v0));
							return result;
						}
					case VariantType.UInt64 :
						{
							result = new Variant(Convert.ToDecimal((ulong)v0));
							return result;
						}
					case VariantType.Float :
						{
							result = new Variant(Convert.ToDecimal((float)(float)v0));
							return result;
						}
					case VariantType.Double :
						{
							// Convert.ToDecimal(double) keeps at most 15 significant digits, so
							// the double 0.1 becomes exactly 0.1m; values outside decimal's range
							// throw OverflowException.
							result = new Variant(Convert.ToDecimal((double)(double)v0));
							return result;
						}
					case VariantType.String :
						{
							result = new Variant(Convert.ToDecimal((string)v0));
							return result;
						}
					case VariantType.Decimal :
						{
							result = v0;
							return result;
						}
					case VariantType.Bool :
						{
							result = new Variant(Convert.ToDecimal((bool)v0));
							return result;
						}
					case VariantType.Date :
						{
							result = new Variant(Convert.ToDecimal((DateTime)v0));
							return result;
						}
					case VariantType.Object :
						{
							result = new Variant(Convert.ToDecimal(v0.ToObject()));
							return result;
						}
					default :
						{
							result = new Variant(Convert.ToDecimal(v0.ToObject()));
							return result;
						}
				}
			}

			/// <summary>
			/// Produces a Date Variant, and a Date input is returned unchanged.
			/// </summary>
			public static Variant ToDateTime(Variant v0) {
				Variant result;
				switch (v0.Type)
				{
					case VariantType.Error :
						{
							result = v0;
							return result;
						}
					case VariantType.Date :
						{
							result = v0;
							return result;
						}
					// The string is parsed with the current culture, so "01/02/2020" can mean
					// January 2 or February 1 depending on the culture.
					case VariantType.String :
						{
							result = new Variant(Convert.ToDateTime((string)v0));
							return result;
						}
					case VariantType.Int32 :
						{
							result = new Variant(Convert.ToDateTime((int)v0));
							return result;
						}
					case VariantType.Int64 :
						{
							result = new Variant(Convert.ToDateTime((long)v0));
							return result;
						}
					case VariantType.UInt64 :
						{
							result = new Variant(Convert.ToDateTime((ulong)v0));
							return result;
						}
					case VariantType.Bool :
						{
							result = new Variant(Convert.ToDateTime((bool)v0));
							return result;
						}
					case VariantType.Float :
						{
							result = new Variant(Convert.ToDateTime((float)(float)v0));
							return result;
						}
					case VariantType.Double :
						{
							result = new Variant(Convert.ToDateTime((double)(double)v0));
							return result;
						}
					case VariantType.Decimal :
						{
							result = new Variant(Convert.ToDateTime((decimal)v0));
							return result;
						}
					case VariantType.Object :
						{
							result = new Variant(Convert.ToDateTime(v0.ToObject()));
							return result;
						}
					default :
						{
							result = new Variant(Convert.ToDateTime(v0.ToObject()));
							return result;
						}
				}
			}

			/// <summary>
			/// String inputs come back unchanged; the numeric and date overloads format with the
			/// current culture, so 1.5 may become "1,5" under a culture that uses a decimal comma.
			/// </summary>
			public static Variant ToString(Variant v0) {
				Variant result;
				switch (v0.Type)
				{
					case VariantType.Error :
						{
							result = v0;
							return result;
						}
					case VariantType.Bool :
						{
							result = new Variant(Convert.ToString((bool)v0));
							return result;
						}
					case VariantType.Int32 :
						{
							result = new Variant(Convert.ToString((int)v0));
							return result;
						}
					case VariantType.Int64 :
						{
							result = new Variant(Convert.ToString((long)v0));
							return result;
						}
					case VariantType.UInt64 :
						{
							result = new Variant(Convert.ToString((ulong)v0));
							return result;
						}
					case VariantType.Float :
						{
							result = new Variant(Convert.ToString((float)(float)v0));
							return result;
						}
					case VariantType.Double :
						{
							result = new Variant(Convert.ToString((double)(double)v0));
							return result;
						}
					case VariantType.Decimal :
						{
							result = new Variant(Convert.ToString((decimal)v0));
							return result;
						}
					case VariantType.Date :
						{
							result = new Variant(Convert.ToString((DateTime)v0));
							return result;
						}
					case VariantType.String :
						{
							result = v0;
							return result;
						}
					case VariantType.Object :
						{
							result = new Variant(Convert.ToString(v0.ToObject()));
							return result;
						}
					default :
						{
							result = new Variant(Convert.ToString(v0.ToObject()));
							return result;
						}
				}
			}

			/// <summary>
			/// Formats an integer in the base given by the second argument, which Convert accepts
			/// only as 2, 8, 10 or 16. For example, Int32 255 with base 16 yields "ff" and with
			/// base 2 yields "11111111". Negative values come out in two's complement, so Int32 -1
			/// in base 16 is "ffffffff" while Int64 -1 is "ffffffffffffffff".
			/// </summary>
			public static Variant ToString(Variant v0, Variant v1) {
				Variant result;
				if (v0.Type == VariantType.Error || v1.Type == VariantType.Error)
				{
					// When both arguments are errors, the first one is returned.
					result = (v0.Type == VariantType.Error ? v0 : v1);
					return result;
				}
				// An Int64 value is formatted as a 64-bit value. Otherwise, if either argument is
				// Int32, the value is read as int; else it is formatted as a 64-bit value.
				if (v0.Type != VariantType.Int64 && (v0.Type == VariantType.Int32 || v1.Type == VariantType.Int32))
				{
					result = new Variant(Convert.ToString((int)v0, (int)v1));
					return result;
				}
				if (v0.Type == VariantType.Int64)
				{
					result = new Variant(Convert.ToString((long)v0, (int)v1));
					return result;
				}
				result = new Variant(Convert.ToString((long)v0, (int)v1));
				return result;
			}

			/// <summary>
			/// Expects the Variant to hold a byte array and encodes all of it; for example, three
			/// bytes produce four Base64 characters.
			/// </summary>
			public static Variant ToBase64String(Variant v0) {
				Variant result;
				if (v0.Type == VariantType.Error)
				{
					result = v0;
				}
				else
				{
					result = new Variant(Convert.ToBase64String((byte[])v0.ToObject()));
				}
				return result;
			}

			/// <summary>
			/// The arguments are the byte array, the start offset and the number of bytes to
			/// encode; any arguments after the third are ignored.
			/// </summary>
			public static Variant ToBase64String(Variant[] v) {
				byte[] inArray;
				int offset;
				int length;
				// The count check comes before the Error check, so a call with too few arguments
				// throws even when the first argument is an Error.
				if (v.Length < 3)
				{
					throw new ArgumentException("Wrong arguments count");
				}
				if (v[0].Type == VariantType.Error)
				{
					return v[0];
				}
				inArray = (byte[])v[0].ToObject();
				offset = (int)v[1];
				length = (int)v[2];
				return new Variant(Convert.ToBase64String(inArray, offset, length));
			}

			/// <summary>
			/// Encodes a slice of a byte array into a newly allocated char buffer. The arguments
			/// are the byte array, the input offset, the byte count and the output offset, and the
			/// buffer itself is returned.
			/// </summary>
			public static Variant ToBase64CharArray(Variant[] v) {
				if (v.Length < 4)
				{
					throw new ArgumentException("Wrong arguments count");
				}
				if (v[0].Type == VariantType.Error)
				{
					return v[0];
				}
				byte[] inArray = (byte[])v[0].ToObject();
				int offsetIn = (int)v[1];
				int length = (int)v[2];
				int offsetOut = (int)v[3];
				// The buffer size comes from the full input array, not from the count: four
				// characters per three bytes, truncated, then rounded up to a multiple of four.
				// For 10 bytes, 10 × 1.333… truncates to 13, and 13 % 4 = 1 adds 3, giving 16
				// characters, which is exactly the Base64 length of 10 bytes.
				long size = (long)((double)inArray.Length * 1.3333333333333333);
				if (size % 4 != 0)
				{
					size += 4 - size % 4;
				}
				char[] array = new char[size];
				Convert.ToBase64CharArray(inArray, offsetIn, length, array, offsetOut);
				// The whole buffer is returned, so any characters that Convert did not write keep
				// the default value '\0'.
				return Variant.FromObject(array);
			}

			/// <summary>
			/// Decodes a Base64 string into a byte array and wraps it through Variant.FromObject;
			/// invalid Base64 text makes Convert throw FormatException.
			/// </summary>
			public static Variant FromBase64String(Variant v0) {
				Variant result;
				if (v0.Type == VariantType.Error)
				{
					result = v0;
				}
				else
				{
					result = Variant.FromObject(Convert.FromBase64String((string)v0));
				}
				return result;
			}

			/// <summary>
			/// The arguments are the char array, the start offset and the number of characters to
			/// decode; the decoded bytes come back as a byte-array Variant.
			/// </summary>
			public static Variant FromBase64CharArray(Variant[] v) {
				char[] inArray;
				int offset;
				int length;
				if (v.Length < 3)
				{
					throw new ArgumentException("Wrong arguments count");
				}
				if (v[0].Type == VariantType.Error)
				{
					return v[0];
				}
				inArray = (char[])v[0].ToObject();
				offset = (int)v[1];
				length = (int)v[2];
				return Variant.FromObject(Convert.FromBase64CharArray(inArray, offset, length));
			}

			/// <summary>
			/// The first argument is the value and the second must wrap a System.Type. They are
			/// checked for Error in that order, so the value's error is reported before the type's.
			/// </summary>
			public static Variant ChangeType(Variant v0, Variant v1) {
				if (v0.Type == VariantType.Error)
				{
					return v0;
				}
				if (v1.Type == VariantType.Error)
				{
					return v1;
				}
				return Variant.FromObject(Convert.ChangeType(v0.ToObject(), (Type)v1.ToObject()));
			}

			/// <summary>
			/// Takes the value, the target Type and an IFormatProvider by position; the provider
			/// makes culture-sensitive conversions, such as string to double, follow that provider
			/// rather than the current culture.
			/// </summary>
			public static Variant ChangeType(Variant[] v) {
				if (v.Length < 3)
				{
					throw new ArgumentException("Wrong arguments count");
				}
				object value = v[0].ToObject();
				Type type = (Type)v[1].ToObject();
				IFormatProvider provider = (IFormatProvider)v[2].ToObject();
				return Variant.FromObject(Convert.ChangeType(value, type, provider));
			}

			/// <summary>
			/// The integer overloads treat the number as a UTF-16 code unit, so 65 becomes 'A', and
			/// values outside 0..65535 throw OverflowException.
			/// </summary>
			public static Variant ToChar(Variant v0) {
				Variant result;
				switch (v0.Type)
				{
					case VariantType.Error :
						{
							result = v0;
							return result;
						}
					case VariantType.Object :
						{
							result = new Variant(Convert.ToChar(v0.ToObject()));
							return result;
						}
					case VariantType.Bool :
						{
							result = new Variant(Convert.ToChar((bool)v0));
							return result;
						}
					case VariantType.Int32 :
						{
							result = new Variant(Convert.ToChar((int)v0));
							return result;
						}
					case VariantType.Int64 :
						{
							result = new Variant(Convert.ToChar((long)v0));
							return result;
						}
					case VariantType.UInt64 :
						{
							result = new Variant(Convert.ToChar((ulong)v0));
							return result;
						}
					case VariantType.String :
						{
							// Convert.ToChar(string) needs exactly one character: "A" gives 'A',
							// while "" or "AB" throws FormatException.
							result = new Variant(Convert.ToChar((string)v0));
							return result;
						}
					case VariantType.Float :
						{
							result = new Variant(Convert.ToChar((float)(float)v0));
							return result;
						}
					case VariantType.Double :
						{
							result = new Variant(Convert.ToChar((double)(double)v0));
							return result;
						}
					case VariantType.Decimal :
						{
							result = new Variant(Convert.ToChar((decimal)v0));
							return result;
						}
					case VariantType.Date :
						{
							result = new Variant(Convert.ToChar((DateTime)v0));
							return result;
						}
					default :
						{
							result = new Variant(Convert.ToChar(v0.ToObject()));
							return result;
						}
				}
			}

			/// <summary>
			/// Converts to a signed byte and wraps the result through the int constructor, so the
			/// value stays within -128..127. Out-of-range inputs such as 200 throw
			/// OverflowException from Convert.
			/// </summary>
			public static Variant ToSByte(Variant v0) {
				Variant result;
				switch (v0.Type)
				{
					case VariantType.Error :
						{
							result = v0;
							return result;
						}
					case VariantType.Object :
						{
							result = new Variant((int)Convert.ToSByte(v0.ToObject()));
							return result;
						}
					case VariantType.Bool :
						{
							result = new Variant((int)Convert.ToSByte((bool)v0));
							return result;
						}
					case VariantType.Int32 :
						{
							result = new Variant((int)Convert.ToSByte((int)v0));
							return result;
						}
					case VariantType.Int64 :
						{
							result = new Variant((int)Convert.ToSByte((long)v0));
							return result;
						}
					case VariantType.UInt64 :
						{
							result = new Variant((int)Convert.ToSByte((ulong)v0));
							return result;
						}
					case VariantType.Float :
						{
							result = new Variant((int)Convert.ToSByte((float)(float)v0));
							return result;
						}
					case VariantType.Double :
						{
							// Floating values are rounded to the nearest integer, with ties going
							// to the even one, before the range check. So 2.5 gives 2 and 3.5
							// gives 4, while 127.6 rounds to 128 and throws.
							result = new Variant((int)Convert.ToSByte((double)(double)v0));
							return result;
						}
					case VariantType.Decimal :
						{
							result = new Variant((int)Convert.ToSByte((decimal)v0));
							return result;
						}
					case VariantType.String :
						{
							result = new Variant((int)Convert.ToSByte((string)v0));
							return result;
						}
					case VariantType.Date :
						{
							result = new Variant((int)Convert.ToSByte((DateTime)v0));
							return result;
						}
					default :
						{
							result = new Variant((int)Convert.ToSByte(v0.ToObject()));
							return result;
						}
				}
			}

			/// <summary>
			/// Parses a string in the base given by the second argument and reads the bits as two's
			/// complement, so "ff" in base 16 gives -1 and "7f" gives 127.
			/// </summary>
			public static Variant ToSByte(Variant v0, Variant v1) {
				if (v0.Type == VariantType.Error || v1.Type == VariantType.Error)
				{
					// If both arguments are errors, v0 is returned, the same precedence as the
					// other two-argument overloads.
					return (v0.Type != VariantType.Error ? v1 : v0);
				}
				return new Variant((int)Convert.ToSByte((string)v0, (int)v1));
			}

			/// <summary>
			/// Same dispatch as ToSByte but with the range 0..255: -1 or 256 throws
			/// OverflowException, and 255.5 rounds to 256 and throws.
			/// </summary>
			public static Variant ToByte(Variant v0) {
				Variant result;
				switch (v0.Type)
				{
					case VariantType.Error :
						{
							result = v0;
							return result;
						}
					case VariantType.Object :
						{
							result = new Variant((int)Convert.ToByte(v0.ToObject()));
							return result;
						}
					case VariantType.Bool :
						{
							result = new Variant((int)Convert.ToByte((bool)v0));
							return result;
						}
					case VariantType.Int32 :
						{
							result = new Variant((int)Convert.ToByte((int)v0));
							return result;
						}
					case VariantType.Int64 :
						{
							result = new Variant((int)Convert.ToByte((long)v0));
							return result;
						}
					case VariantType.UInt64 :
						{
							result = new Variant((int)Convert.ToByte((ulong)v0));
							return result;
						}
					case VariantType.Float :
						{
							result = new Variant((int)Convert.ToByte((float)(float)v0));
							return result;
						}
					case VariantType.Double :
						{
							result = new Variant((int)Convert.ToByte((double)(double)v0));
							return result;
						}
					case VariantType.Decimal :
						{
							result = new Variant((int)Convert.ToByte((decimal)v0));
							return result;
						}
					case VariantType.String :
						{
							result = new Variant((int)Convert.ToByte((string)v0));
							return result;
						}
					case VariantType.Date :
						{
							result = new Variant((int)Convert.ToByte((DateTime)v0));
							return result;
						}
					default :
						{
							result = new Variant((int)Convert.ToByte(v0.ToObject()));
							return result;
						}
				}
			}

			/// <summary>
			/// The string is parsed in the given base as an unsigned value, so "ff" in base 16
			/// gives 255.
			/// </summary>
			public static Variant ToByte(Variant v0, Variant v1) {
				if (v0.Type == VariantType.Error)
				{
					return v0;
				}
				if (v1.Type == VariantType.Error)
				{
					return v1;
				}
				return new Variant((int)Convert.ToByte((string)v0, (int)v1));
			}

			/// <summary>
			/// Same dispatch as ToSByte but with the range -32768..32767, wrapped through the int
			/// constructor; 40000 throws OverflowException.
			/// </summary>
			public static Variant ToInt16(Variant v0) {
				Variant result;
				switch (v0.Type)
				{
					case VariantType.Error :
						{
							result = v0;
							return result;
						}
					case VariantType.Object :
						{
							result = new Variant((int)Convert.ToInt16(v0.ToObject()));
							return result;
						}
					case VariantType.Bool :
						{
							result = new Variant((int)Convert.ToInt16((bool)v0));
							return result;
						}
					case VariantType.Int32 :
						{
							result = new Variant((int)Convert.ToInt16((int)v0));
							return result;
						}
					case VariantType.Int64 :
						{
							result = new Variant((int)Convert.ToInt16((long)v0));
							return result;
						}
					case VariantType.UInt64 :
						{
							result = new Variant((int)Convert.ToInt16((ulong)v0));
							return result;
						}
					case VariantType.Float :
						{
							result = new Variant((int)Convert.ToInt16((float)(float)v0));
							return result;
						}
					case VariantType.Double :
						{
							result = new Variant((int)Convert.ToInt16((double)(double)v0));
							return result;
						}
					case VariantType.Decimal :
						{
							result = new Variant((int)Convert.ToInt16((decimal)v0));
							return result;
						}
					case VariantType.String :
						{
							result = new Variant((int)Convert.ToInt16((string)v0));
							return result;
						}
					case VariantType.Date :
						{
							result = new Variant((int)Convert.ToInt16((DateTime)v0));
							return result;
						}
					default :
						{
							result = new Variant((int)Convert.ToInt16(v0.ToObject()));
							return result;
						}
				}
			}

			/// <summary>
			/// Parses the string in the given base as 16-bit two's complement, so "ffff" in base 16
			/// gives -1 and "7fff" gives 32767.
			/// </summary>
			public static Variant ToInt16(Variant v0, Variant v1) {
				if (v0.Type == VariantType.Error)
				{
					return v0;
				}
				if (v1.Type == VariantType.Error)
				{
					return v1;
				}
				return new Variant((int)Convert.ToInt16((string)v0, (int)v1));
			}
		}
	}
}
