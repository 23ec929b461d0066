/*
 * Exposes VB-style string functions (Replace, Split, StrComp, StrConv, StrDup, the Like matchers,
 * trimming and casing) and Rnd to the expression evaluator. Most methods cast their Variant
 * arguments to CLR types, forward them to the VisualBasicReplacement Strings or VBMath helpers,
 * and wrap the result back in a Variant. The array-taking overloads check the argument count, then
 * read optional arguments one at a time, filling omitted ones with defaults: start 1, count or
 * limit -1, binary comparison. Array results go through Variant.FromObject rather than the
 * constructor. The only shared state is a cached error Variant created once for the class.
 */
using System;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Data.DataEngine.Functions
{
	static partial class MathFunctions
	{
		private static partial class BasicFunctions
		{
			// Function Replace(Expression, Find, Replacement) As String
			// Function Replace(Expression, Find, Replacement, Start) As String
			// Function Replace(Expression, Find, Replacement, Start, Count) As String
			// Function Replace(Expression, Find, Replacement, Start, Count, Compare) As String
			public static Variant Replace(Variant[] v)
			{
				// Expression, Find and Replacement are required, so fewer than three elements is
				// rejected before any index is read.
				if (v.Length < 3)
				{
					throw new ArgumentException("Wrong arguments count");
				}
				string expression = (string)v[0];
				string find = (string)v[1];
				string replacement = (string)v[2];
				// With exactly three arguments, the call uses start 1, count -1 and binary
				// comparison; for example ("a-b-c", "-", "+") reaches the helper as ("a-b-c", "-",
				// "+", 1, -1, Binary).
				if (v.Length == 3)
				{
					return new Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.Replace(expression, find, replacement, 1, -1, GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod.Binary));
				}
				// Each optional element is read only after the previous length check has passed,
				// so v[3], v[4] and v[5] are never indexed beyond the array's length.
				int start = (int)v[3];
				if (v.Length == 4)
				{
					return new Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.Replace(expression, find, replacement, start, -1, GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod.Binary));
				}
				int count = (int)v[4];
				if (v.Length == 5)
				{
					return new Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.Replace(expression, find, replacement, start, count, GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod.Binary));
				}
				// The compare mode comes through ToObject and an enum cast instead of the Variant
				// int conversion used for Start and Count.
				GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod compare = (GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod)v[5].ToObject();
				return new Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.Replace(expression, find, replacement, start, count, compare));
			}

			// Function Right(String, Length) As String
			public static Variant Right(Variant v0, Variant v1)
			{
				// Both arguments are converted before the call, so the string and length reach
				// Strings.Right exactly as the expression supplied them.
				return new Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.Right((string)v0, (int)v1));
			}

			// Function RSet(Source, Length) As String
			public static Variant RSet(Variant v0, Variant v1)
			{
				return new Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.RSet((string)v0, (int)v1));
			}

			// Function RTrim(String) As String
			public static Variant RTrim(Variant v0)
			{
				return new Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.RTrim((string)v0));
			}

			// Function Space(Number) As String
			public static Variant Space(Variant v0)
			{
				// Only the count is passed; the helper builds the resulting string from it.
				return new Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.Space((int)v0));
			}

			// Function Split(Expression) As String()
			public static Variant Split(Variant v0)
			{
				// The one-argument form splits on a single space with limit -1 and binary
				// comparison; for example "a b" reaches the helper as ("a b", " ", -1, Binary).
				return Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.Split((string)v0, " ", -1, GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod.Binary));
			}

			// Function Split(Expression, Delimiter) As String()
			public static Variant Split(Variant v0, Variant v1)
			{
				// Only the delimiter is taken from the caller; the limit stays -1 and the
				// comparison stays binary.
				return Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.Split((string)v0, (string)v1, -1, GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod.Binary));
			}

			// Function Split(Expression, Delimiter, Limit) As String()
			// Function Split(Expression, Delimiter, Limit, Compare) As String()
			public static Variant Split(Variant[] v)
			{
				// Delimiter and Limit are required here because the one- and two-argument forms
				// have their own overloads.
				if (v.Length < 3)
				{
					throw new ArgumentException("Wrong arguments count");
				}
				string expression = (string)v[0];
				string delimiter = (string)v[1];
				int limit = (int)v[2];
				if (v.Length == 3)
				{
					return Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.Split(expression, delimiter, limit, GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod.Binary));
				}
				// A fourth element selects the compare mode; any elements beyond it are not read.
				GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod compare = (GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod)v[3].ToObject();
				return Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.Split(expression, delimiter, limit, compare));
			}

			// Function StrComp(String1, String2) As Integer
			public static Variant StrComp(Variant v0, Variant v1)
			{
				// Without an Options argument the comparison is binary.
				return new Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrComp((string)v0, (string)v1, GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod.Binary));
			}

			// Function StrComp(String1, String2, Options) As Integer
			public static Variant StrComp(Variant[] v)
			{
				// Options is required in this form, so the comparison mode always comes from the
				// third element.
				if (v.Length < 3)
				{
					throw new ArgumentException("Wrong arguments count");
				}
				string string1 = (string)v[0];
				string string2 = (string)v[1];
				GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod options = (GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod)v[2].ToObject();
				return new Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrComp(string1, string2, options));
			}

			// Function StrConv(String, Conversion) As String
			public static Variant StrConv(Variant v0, Variant v1)
			{
				// The two-argument form passes 0 as the locale ID to the helper.
				return new Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrConv((string)v0, (GrapeCity.Enterprise.Data.VisualBasicReplacement.VbStrConv)v1.ToObject(), 0));
			}

			// Function StrConv(String, Conversion, LocaleID) As String
			public static Variant StrConv(Variant[] v)
			{
				if (v.Length < 3)
				{
					throw new ArgumentException("Wrong arguments count");
				}
				string String = (string)v[0];
				GrapeCity.Enterprise.Data.VisualBasicReplacement.VbStrConv conversion = (GrapeCity.Enterprise.Data.VisualBasicReplacement.VbStrConv)v[1].ToObject();
				// LocaleID is converted to int and passed unchanged to the helper.
				int LocaleID = (int)v[2];
				return new Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrConv(String, conversion, LocaleID));
			}

			// Function StrDup(Number, Character) As String
			// Function StrDup(Number, Character) As Object
			public static Variant StrDup(Variant v0, Variant v1)
			{
				// Only an Int32 count combined with a String character takes the string overload
				// and returns a string Variant; for example (3, "a") goes here, while a count of
				// another type such as a double, or a non-string character, falls through.
				if (v0.Type == VariantType.Int32)
				{
					if (v1.Type == VariantType.String)
					{
						return new Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrDup((int)v0, (string)v1));
					}
				}
				// The fallback still converts the count with the int conversion, but passes the
				// character as a raw object to the object overload and wraps whatever it returns
				// with FromObject.
				return Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrDup((int)v0, v1.ToObject()));
			}

			// Function StrReverse(Expression) As String
			public static Variant StrReverse(Variant v0)
			{
				return new Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrReverse((string)v0));
			}

			// Function Trim(String) As String
			public static Variant Trim(Variant v0)
			{
				return new Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.Trim((string)v0));
			}

			// Function UCase(String) As String
			public static Variant UCase(Variant v0)
			{
				return new Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.UCase((string)v0));
			}

			// Function Like(String, Pattern, Compare) As Boolean
			public static Variant StrLike(Variant[] v)
			{
				// Unlike Like_Binary and Like_Text, this form takes the compare mode from the
				// third argument instead of fixing it.
				if (v.Length < 3)
				{
					throw new ArgumentException("Wrong arguments count");
				}
				string source = (string)v[0];
				string pattern = (string)v[1];
				GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod compare = (GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod)v[2].ToObject();
				return new Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrLike(source, pattern, compare));
			}

			// Function Like_Binary(String, Pattern) As Boolean
			public static Variant StrLikeBinary(Variant v0, Variant v1)
			{
				// The matching is fixed to the binary variant here, so no compare argument is
				// taken.
				return new Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrLikeBinary((string)v0, (string)v1));
			}

			// Function Like_Text(String, Pattern) As Boolean
			public static Variant StrLikeText(Variant v0, Variant v1)
			{
				// The matching is fixed to the text variant here, so no compare argument is taken.
				return new Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrLikeText((string)v0, (string)v1));
			}

			/// <summary>
			/// A single error Variant with code InvalidArgument, tagged with "Join", is built when
			/// the class is initialized and shared from then on instead of being created per call.
			/// </summary>
			private static Variant JoinArgumentNullError = Variant.CreateError("Value cannot be null.", ErrorCode.InvalidArgument, "Join");
		}

		/// <summary>
		/// Wraps VBMath.Rnd so that its single-precision result is returned to the evaluator as a
		/// Variant.
		/// </summary>
		private static class MathFunctions3
		{
			// Function Rnd() As Single
			// Function Rnd(Number) As Single
			public static Variant Rnd()
			{
				return new Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.VBMath.Rnd());
			}

			public static Variant Rnd(Variant v)
			{
				// The argument is narrowed to float before it is forwarded, which matches the
				// Single parameter of the VB signature.
				return new Variant(GrapeCity.Enterprise.Data.VisualBasicReplacement.VBMath.Rnd((float)v));
			}
		}
	}
}
