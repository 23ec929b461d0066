/*
 * Resolves a function name from an expression to a static two-argument function that takes two
 * Variant values and returns a Variant, or to null when the name is not known. Matching ignores
 * case. A name can be given bare, with its class prefix, or, for the Math and Convert groups, also
 * with a leading System prefix. Each match returns a delegate built from a static method on one of
 * the function classes.
 */
namespace GrapeCity.Data.DataEngine.Functions2
{
	using System;
	using System.Linq.Expressions;

	internal partial class FunctionLookup
	{
		/// <summary>
		/// Callers must check for null, because any name not listed falls through to the default
		/// case. A null fn throws on the ToUpperInvariant call.
		/// </summary>
		public static Func<GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant> FindTwoArgumentsFunction(string fn)
		{
			// Uppercasing with the invariant culture lets the case labels match any casing without
			// depending on the current culture. For example, "Math.Pow" becomes "MATH.POW", which
			// returns MathFunctions.Pow.
			string upperCaseFN = fn.ToUpperInvariant();

			// Each return turns a method group into the Func delegate type. This compiles only if
			// the target method takes two Variant arguments and returns a Variant.
			switch (upperCaseFN)
			{
				case "BIGMUL":
				case "MATH.BIGMUL":
				case "SYSTEM.MATH.BIGMUL":
					return MathFunctions.BigMul;

				case "IEEEREMAINDER":
				case "MATH.IEEEREMAINDER":
				case "SYSTEM.MATH.IEEEREMAINDER":
					return MathFunctions.IEEERemainder;

				case "LOG":
				case "MATH.LOG":
				case "SYSTEM.MATH.LOG":
					return MathFunctions.Log;

				case "ATAN2":
				case "MATH.ATAN2":
				case "SYSTEM.MATH.ATAN2":
					return MathFunctions.Atan2;

				case "POW":
				case "MATH.POW":
				case "SYSTEM.MATH.POW":
					return MathFunctions.Pow;

				// Min has no bare "MIN" label, so only the prefixed names "MATH.MIN" and
				// "SYSTEM.MATH.MIN" resolve here.
				case "MATH.MIN":
				case "SYSTEM.MATH.MIN":
					return MathFunctions.Min;

				case "ROUND":
				case "MATH.ROUND":
				case "SYSTEM.MATH.ROUND":
					return MathFunctions.Round;

				// Like Min, Max resolves only from a prefixed name.
				case "MATH.MAX":
				case "SYSTEM.MATH.MAX":
					return MathFunctions.Max;

				// The Convert functions accept the bare name, "CONVERT." and "SYSTEM.CONVERT."
				// forms, the same as the Math group.
				case "CHANGETYPE":
				case "CONVERT.CHANGETYPE":
				case "SYSTEM.CONVERT.CHANGETYPE":
					return ConversionFunctions2.ChangeType;

				case "TOSTRING":
				case "CONVERT.TOSTRING":
				case "SYSTEM.CONVERT.TOSTRING":
					return ConversionFunctions2.ToString;

				case "TOSBYTE":
				case "CONVERT.TOSBYTE":
				case "SYSTEM.CONVERT.TOSBYTE":
					return ConversionFunctions2.ToSByte;

				case "TOBYTE":
				case "CONVERT.TOBYTE":
				case "SYSTEM.CONVERT.TOBYTE":
					return ConversionFunctions2.ToByte;

				case "TOINT16":
				case "CONVERT.TOINT16":
				case "SYSTEM.CONVERT.TOINT16":
					return ConversionFunctions2.ToInt16;

				case "TOUINT16":
				case "CONVERT.TOUINT16":
				case "SYSTEM.CONVERT.TOUINT16":
					return ConversionFunctions2.ToUInt16;

				case "TOUINT32":
				case "CONVERT.TOUINT32":
				case "SYSTEM.CONVERT.TOUINT32":
					return ConversionFunctions2.ToUInt32;

				// From here on, names accept only the bare form or a single prefix such as
				// "DATEANDTIME.", "INTERACTION." or "STRINGS.". A "SYSTEM." prefix falls through
				// to null.
				case "DATEPART":
				case "DATEANDTIME.DATEPART":
					return DateFunctions.DatePart;

				case "MONTHNAME":
				case "DATEANDTIME.MONTHNAME":
					return DateFunctions.MonthName;

				case "WEEKDAY":
				case "DATEANDTIME.WEEKDAY":
					return DateFunctions.Weekday;

				case "WEEKDAYNAME":
				case "DATEANDTIME.WEEKDAYNAME":
					return DateFunctions.WeekdayName;

				case "CHOOSE":
				case "INTERACTION.CHOOSE":
					return InteractionFunctions.Choose;

				case "FILTER":
				case "STRINGS.FILTER":
					return StringFunctions.Filter;

				case "FORMAT":
				case "STRINGS.FORMAT":
					return StringFunctions.Format;

				case "FORMATCURRENCY":
				case "STRINGS.FORMATCURRENCY":
					return StringFunctions.FormatCurrency;

				case "FORMATNUMBER":
				case "STRINGS.FORMATNUMBER":
					return StringFunctions.FormatNumber;

				case "FORMATPERCENT":
				case "STRINGS.FORMATPERCENT":
					return StringFunctions.FormatPercent;

				case "GETCHAR":
				case "STRINGS.GETCHAR":
					return StringFunctions.GetChar;

				case "INSTR":
				case "STRINGS.INSTR":
					return StringFunctions.InStr;

				case "INSTRREV":
				case "STRINGS.INSTRREV":
					return StringFunctions.InStrRev;

				case "LSET":
				case "STRINGS.LSET":
					return StringFunctions.LSet;

				case "LEFT":
				case "STRINGS.LEFT":
					return StringFunctions.Left;

				case "JOIN":
				case "STRINGS.JOIN":
					return StringFunctions.Join;

				case "MID":
				case "STRINGS.MID":
					return StringFunctions.Mid;

				case "RIGHT":
				case "STRINGS.RIGHT":
					return StringFunctions.Right;

				case "RSET":
				case "STRINGS.RSET":
					return StringFunctions.RSet;

				case "SPLIT":
				case "STRINGS.SPLIT":
					return StringFunctions.Split;

				case "STRCOMP":
				case "STRINGS.STRCOMP":
					return StringFunctions.StrComp;

				case "STRDUP":
				case "STRINGS.STRDUP":
					return StringFunctions.StrDup;

				case "STRLIKEBINARY":
				case "STRINGS.STRLIKEBINARY":
					return StringFunctions.StrLikeBinary;

				case "STRLIKETEXT":
				case "STRINGS.STRLIKETEXT":
					return StringFunctions.StrLikeText;

				case "FORMATDATETIME":
				case "STRINGS.FORMATDATETIME":
					return StringFunctions.FormatDateTime;

				case "STRCONV":
				case "STRINGS.STRCONV":
					return StringFunctions.StrConv;

				// Names that are not listed return null instead of throwing, so the caller decides
				// how to report an unknown function.
				default:
					return null;
			}
		}
	}
}
