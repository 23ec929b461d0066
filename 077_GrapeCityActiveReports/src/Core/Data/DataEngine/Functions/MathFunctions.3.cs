/*
 * Resolves a function name from an expression to a delegate that takes two Variant arguments and
 * returns a Variant, or to null when the name is not known. The lookup is case-insensitive and
 * accepts the bare name or a name qualified with a prefix. Math and Convert names can also carry a
 * "System." prefix. The targets are spread across MathFunctions2, ConvertFunctions,
 * DateTimeFunctions, InteractionFunctions and BasicFunctions, so the caller gets a single entry
 * point for every two-argument built-in.
 */
namespace GrapeCity.ActiveReports.Core.Data.DataEngine.Functions
{
	using GrapeCity.Enterprise.Data.Expressions.Evaluation;
	using System;

	internal static partial class MathFunctions
	{
		/// <summary>
		/// fn must not be null, because it is upper-cased before any check. A null result means no
		/// two-argument function has that name, and the caller decides how to handle it.
		/// </summary>
		public static Func<Variant, Variant, Variant> FindTwoArgumentsFunction(string fn)
		{
			Func<Variant, Variant, Variant> fc2;
			// ToUpperInvariant makes the match independent of the current culture and of the
			// caller's casing. For example, "Math.Pow", "math.pow" and "POW" all reach the Pow
			// case.
			switch (fn.ToUpperInvariant())
			{
			// Math names accept three spellings: the bare name, "MATH." and "SYSTEM.MATH.". For
			// example, "System.Math.BigMul" becomes "SYSTEM.MATH.BIGMUL" and selects
			// MathFunctions2.BigMul.
			case "SYSTEM.MATH.BIGMUL":
			case "MATH.BIGMUL":
			case "BIGMUL":
				fc2 = MathFunctions2.BigMul;
				break;
			case "MATH.IEEEREMAINDER":
			case "SYSTEM.MATH.IEEEREMAINDER":
			case "IEEEREMAINDER":
				fc2 = MathFunctions2.IEEERemainder;
				break;
			case "LOG":
			case "MATH.LOG":
			case "SYSTEM.MATH.LOG":
				fc2 = MathFunctions2.Log;
				break;
			case "MATH.ATAN2":
			case "SYSTEM.MATH.ATAN2":
			case "ATAN2":
				fc2 = MathFunctions2.Atan2;
				break;
			case "POW":
			case "MATH.POW":
			case "SYSTEM.MATH.POW":
				fc2 = MathFunctions2.Pow;
				break;
			case "MIN":
			case "MATH.MIN":
			case "SYSTEM.MATH.MIN":
				fc2 = MathFunctions2.Min;
				break;
			case "ROUND":
			case "MATH.ROUND":
			case "SYSTEM.MATH.ROUND":
				fc2 = MathFunctions2.Round;
				break;
			case "MAX":
			case "MATH.MAX":
			case "SYSTEM.MATH.MAX":
				fc2 = MathFunctions2.Max;
				break;
			// Convert names follow the same three-spelling pattern with "CONVERT." and
			// "SYSTEM.CONVERT." prefixes. Only these conversions are listed here with two
			// arguments.
			case "SYSTEM.CONVERT.CHANGETYPE":
			case "CONVERT.CHANGETYPE":
			case "CHANGETYPE":
				fc2 = ConvertFunctions.ChangeType;
				break;
			case "TOSTRING":
			case "CONVERT.TOSTRING":
			case "SYSTEM.CONVERT.TOSTRING":
				fc2 = ConvertFunctions.ToString;
				break;
			case "TOSBYTE":
			case "CONVERT.TOSBYTE":
			case "SYSTEM.CONVERT.TOSBYTE":
				fc2 = ConvertFunctions.ToSByte;
				break;
			case "TOBYTE":
			case "CONVERT.TOBYTE":
			case "SYSTEM.CONVERT.TOBYTE":
				fc2 = ConvertFunctions.ToByte;
				break;
			case "TOINT16":
			case "CONVERT.TOINT16":
			case "SYSTEM.CONVERT.TOINT16":
				fc2 = ConvertFunctions.ToInt16;
				break;
			case "TOUINT16":
			case "CONVERT.TOUINT16":
			case "SYSTEM.CONVERT.TOUINT16":
				fc2 = ConvertFunctions.ToUInt16;
				break;
			case "TOUINT32":
			case "CONVERT.TOUINT32":
			case "SYSTEM.CONVERT.TOUINT32":
				fc2 = ConvertFunctions.ToUInt32;
				break;
			// Date, interaction and string names accept only the bare name or one namespace
			// prefix. There is no "SYSTEM." form for them, so "System.Strings.Left" falls through
			// to the default case.
			case "DATEPART":
			case "DATEANDTIME.DATEPART":
				fc2 = DateTimeFunctions.DatePart;
				break;
			case "MONTHNAME":
			case "DATEANDTIME.MONTHNAME":
				fc2 = DateTimeFunctions.MonthName;
				break;
			case "WEEKDAY":
			case "DATEANDTIME.WEEKDAY":
				fc2 = DateTimeFunctions.Weekday;
				break;
			case "WEEKDAYNAME":
			case "DATEANDTIME.WEEKDAYNAME":
				fc2 = DateTimeFunctions.WeekdayName;
				break;
			case "CHOOSE":
			case "INTERACTION.CHOOSE":
				fc2 = InteractionFunctions.Choose;
				break;
			case "FILTER":
			case "STRINGS.FILTER":
				fc2 = BasicFunctions.Filter;
				break;
			case "FORMAT":
			case "STRINGS.FORMAT":
				fc2 = BasicFunctions.Format;
				break;
			case "FORMATCURRENCY":
			case "STRINGS.FORMATCURRENCY":
				fc2 = BasicFunctions.FormatCurrency;
				break;
			case "FORMATNUMBER":
			case "STRINGS.FORMATNUMBER":
				fc2 = BasicFunctions.FormatNumber;
				break;
			case "FORMATPERCENT":
			case "STRINGS.FORMATPERCENT":
				fc2 = BasicFunctions.FormatPercent;
				break;
			case "GETCHAR":
			case "STRINGS.GETCHAR":
				fc2 = BasicFunctions.GetChar;
				break;
			case "INSTR":
			case "STRINGS.INSTR":
				fc2 = BasicFunctions.InStr;
				break;
			case "INSTRREV":
			case "STRINGS.INSTRREV":
				fc2 = BasicFunctions.InStrRev;
				break;
			case "LSET":
			case "STRINGS.LSET":
				fc2 = BasicFunctions.LSet;
				break;
			case "LEFT":
			case "STRINGS.LEFT":
				fc2 = BasicFunctions.Left;
				break;
			case "JOIN":
			case "STRINGS.JOIN":
				fc2 = BasicFunctions.Join;
				break;
			case "MID":
			case "STRINGS.MID":
				fc2 = BasicFunctions.Mid;
				break;
			case "RIGHT":
			case "STRINGS.RIGHT":
				fc2 = BasicFunctions.Right;
				break;
			case "RSET":
			case "STRINGS.RSET":
				fc2 = BasicFunctions.RSet;
				break;
			case "SPLIT":
			case "STRINGS.SPLIT":
				fc2 = BasicFunctions.Split;
				break;
			case "STRCOMP":
			case "STRINGS.STRCOMP":
				fc2 = BasicFunctions.StrComp;
				break;
			case "STRDUP":
			case "STRINGS.STRDUP":
				fc2 = BasicFunctions.StrDup;
				break;
			case "STRLIKEBINARY":
			case "STRINGS.STRLIKEBINARY":
				fc2 = BasicFunctions.StrLikeBinary;
				break;
			case "STRLIKETEXT":
			case "STRINGS.STRLIKETEXT":
				fc2 = BasicFunctions.StrLikeText;
				break;
			case "FORMATDATETIME":
			case "STRINGS.FORMATDATETIME":
				fc2 = BasicFunctions.FormatDateTime;
				break;
			case "STRCONV":
			case "STRINGS.STRCONV":
				fc2 = BasicFunctions.StrConv;
				break;
			// Any spelling not listed above, including an empty string, yields null instead of
			// throwing.
			default:
				fc2 = null;
				break;
			}
			return fc2;
		}
	}
}
