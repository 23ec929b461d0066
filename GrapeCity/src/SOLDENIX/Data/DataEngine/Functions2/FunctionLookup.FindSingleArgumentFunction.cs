/*
 * Maps a function name from an expression to a static delegate that takes one Variant and returns
 * a Variant, or to null when the name is not recognised. The name is upper-cased with the
 * invariant culture and then matched against a fixed set of string case labels, so lookup ignores
 * letter case but not whitespace, punctuation or spelling. Most functions can be reached under
 * several spellings: a bare name, a class-qualified name such as MATH.SQRT, and for some groups a
 * SYSTEM-qualified name too. The method keeps no state, and each successful call builds a fresh
 * delegate over a static method of one of FunctionLookup's nested function groups.
 */
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using System;

#nullable enable
namespace GrapeCity.Data.DataEngine.Functions2
{
  internal partial class FunctionLookup
  {
    /// <summary>
    /// Resolves fn to a one-argument evaluator. fn must not be null, because ToUpperInvariant is
    /// called on it directly and a null reference throws NullReferenceException before any matching
    /// takes place. An empty or unknown string reaches the default branch and yields null. For
    /// example, "math.Sqrt" becomes "MATH.SQRT" and returns a delegate over MathFunctions.Sqrt. By
    /// contrast, " sqrt" and "Sqrt(" return null, because the text is neither trimmed nor parsed.
    /// </summary>
    public static Func<Variant, Variant>? FindSingleArgumentFunction(
      string fn)
    {
      string upperInvariant = fn.ToUpperInvariant();
      // C# rejects duplicate case labels at compile time, so each spelling maps to exactly one
      // target. Adding an alias that already exists elsewhere in this switch fails to build rather
      // than quietly shadowing the earlier entry.
      switch (upperInvariant)
      {
        // Math group: each entry accepts three spellings, the bare name, MATH.name and
        // SYSTEM.MATH.name, and all three lead to the same MathFunctions member. For instance,
        // "System.Math.Acos", "Math.ACOS" and "acos" all normalise to labels in this block.
        case "ACOS":
        case "MATH.ACOS":
        case "SYSTEM.MATH.ACOS":
          // Each return allocates a new delegate. Two lookups of the same name therefore give
          // delegates that are equal under Delegate.Equals, since they wrap the same static method
          // with no target, but they are not the same reference.
          return new Func<Variant, Variant>(FunctionLookup.MathFunctions.Acos);
        case "ASIN":
        case "MATH.ASIN":
        case "SYSTEM.MATH.ASIN":
          return new Func<Variant, Variant>(FunctionLookup.MathFunctions.Asin);
        case "ATAN":
        case "MATH.ATAN":
        case "SYSTEM.MATH.ATAN":
          return new Func<Variant, Variant>(FunctionLookup.MathFunctions.Atan);
        case "COS":
        case "MATH.COS":
        case "SYSTEM.MATH.COS":
          return new Func<Variant, Variant>(FunctionLookup.MathFunctions.Cos);
        case "COSH":
        case "MATH.COSH":
        case "SYSTEM.MATH.COSH":
          return new Func<Variant, Variant>(FunctionLookup.MathFunctions.Cosh);
        case "EXP":
        case "MATH.EXP":
        case "SYSTEM.MATH.EXP":
          return new Func<Variant, Variant>(FunctionLookup.MathFunctions.Exp);
        case "LOG":
        case "MATH.LOG":
        case "SYSTEM.MATH.LOG":
          return new Func<Variant, Variant>(FunctionLookup.MathFunctions.Log);
        case "LOG10":
        case "MATH.LOG10":
        case "SYSTEM.MATH.LOG10":
          return new Func<Variant, Variant>(FunctionLookup.MathFunctions.Log10);
        case "SIN":
        case "MATH.SIN":
        case "SYSTEM.MATH.SIN":
          return new Func<Variant, Variant>(FunctionLookup.MathFunctions.Sin);
        case "SINH":
        case "MATH.SINH":
        case "SYSTEM.MATH.SINH":
          return new Func<Variant, Variant>(FunctionLookup.MathFunctions.Sinh);
        case "SQRT":
        case "MATH.SQRT":
        case "SYSTEM.MATH.SQRT":
          return new Func<Variant, Variant>(FunctionLookup.MathFunctions.Sqrt);
        case "TAN":
        case "MATH.TAN":
        case "SYSTEM.MATH.TAN":
          return new Func<Variant, Variant>(FunctionLookup.MathFunctions.Tan);
        case "TANH":
        case "MATH.TANH":
        case "SYSTEM.MATH.TANH":
          return new Func<Variant, Variant>(FunctionLookup.MathFunctions.Tanh);
        // ROUND, SIGN, TRUNCATE, CEILING, ABS and FLOOR follow the same three-spelling pattern.
        // Because the returned delegate type takes a single Variant, only a one-argument target
        // can be bound here.
        case "ROUND":
        case "MATH.ROUND":
        case "SYSTEM.MATH.ROUND":
          return new Func<Variant, Variant>(FunctionLookup.MathFunctions.Round);
        case "SIGN":
        case "MATH.SIGN":
        case "SYSTEM.MATH.SIGN":
          return new Func<Variant, Variant>(FunctionLookup.MathFunctions.Sign);
        case "TRUNCATE":
        case "MATH.TRUNCATE":
        case "SYSTEM.MATH.TRUNCATE":
          return new Func<Variant, Variant>(FunctionLookup.MathFunctions.Truncate);
        case "CEILING":
        case "MATH.CEILING":
        case "SYSTEM.MATH.CEILING":
          return new Func<Variant, Variant>(FunctionLookup.MathFunctions.Ceiling);
        case "ABS":
        case "MATH.ABS":
        case "SYSTEM.MATH.ABS":
          return new Func<Variant, Variant>(FunctionLookup.MathFunctions.Abs);
        case "FLOOR":
        case "MATH.FLOOR":
        case "SYSTEM.MATH.FLOOR":
          return new Func<Variant, Variant>(FunctionLookup.MathFunctions.Floor);
        // Convert group: each name is accepted bare, with CONVERT. and with SYSTEM.CONVERT., and
        // every spelling maps to ConversionFunctions2. This group is separate from the CONVERSION
        // group further down, so names such as TOINT32 and CINT reach different members.
        case "TOBOOLEAN":
        case "CONVERT.TOBOOLEAN":
        case "SYSTEM.CONVERT.TOBOOLEAN":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.ToBoolean);
        case "TOINT32":
        case "CONVERT.TOINT32":
        case "SYSTEM.CONVERT.TOINT32":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.ToInt32);
        case "TOINT64":
        case "CONVERT.TOINT64":
        case "SYSTEM.CONVERT.TOINT64":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.ToInt64);
        case "TOUINT64":
        case "CONVERT.TOUINT64":
        case "SYSTEM.CONVERT.TOUINT64":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.ToUInt64);
        case "TOSINGLE":
        case "CONVERT.TOSINGLE":
        case "SYSTEM.CONVERT.TOSINGLE":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.ToSingle);
        case "TODOUBLE":
        case "CONVERT.TODOUBLE":
        case "SYSTEM.CONVERT.TODOUBLE":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.ToDouble);
        case "TODECIMAL":
        case "CONVERT.TODECIMAL":
        case "SYSTEM.CONVERT.TODECIMAL":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.ToDecimal);
        case "TODATETIME":
        case "CONVERT.TODATETIME":
        case "SYSTEM.CONVERT.TODATETIME":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.ToDateTime);
        // TOSTRING binds to a static ToString member of ConversionFunctions2 that fits
        // Func<Variant, Variant>, not to the instance ToString inherited from object. A method
        // group reached through a type name can only bind to static members.
        case "TOSTRING":
        case "CONVERT.TOSTRING":
        case "SYSTEM.CONVERT.TOSTRING":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.ToString);
        case "GETTYPECODE":
        case "CONVERT.GETTYPECODE":
        case "SYSTEM.CONVERT.GETTYPECODE":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.GetTypeCode);
        // The bare label ISDBNULL lives here and resolves to ConversionFunctions2.IsDBNull. The
        // InformationFunctions version can only be reached through the INFORMATION.ISDBNULL label
        // further down.
        case "ISDBNULL":
        case "CONVERT.ISDBNULL":
        case "SYSTEM.CONVERT.ISDBNULL":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.IsDBNull);
        // The Base64 names must match in full after the optional prefix, so "Convert.ToBase64"
        // without "String" returns null.
        case "TOBASE64STRING":
        case "CONVERT.TOBASE64STRING":
        case "SYSTEM.CONVERT.TOBASE64STRING":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.ToBase64String);
        case "FROMBASE64STRING":
        case "CONVERT.FROMBASE64STRING":
        case "SYSTEM.CONVERT.FROMBASE64STRING":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.FromBase64String);
        case "TOCHAR":
        case "CONVERT.TOCHAR":
        case "SYSTEM.CONVERT.TOCHAR":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.ToChar);
        case "TOSBYTE":
        case "CONVERT.TOSBYTE":
        case "SYSTEM.CONVERT.TOSBYTE":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.ToSByte);
        case "TOBYTE":
        case "CONVERT.TOBYTE":
        case "SYSTEM.CONVERT.TOBYTE":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.ToByte);
        case "TOINT16":
        case "CONVERT.TOINT16":
        case "SYSTEM.CONVERT.TOINT16":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.ToInt16);
        case "TOUINT16":
        case "CONVERT.TOUINT16":
        case "SYSTEM.CONVERT.TOUINT16":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.ToUInt16);
        case "TOUINT32":
        case "CONVERT.TOUINT32":
        case "SYSTEM.CONVERT.TOUINT32":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.ToUInt32);
        // Parse and Char helpers have no bare spelling: only TYPE.PARSE and SYSTEM.TYPE.PARSE
        // forms match, so "Parse" alone returns null. Every target in this part lives in
        // ConversionFunctions2.StaticMethods.
        case "BOOLEAN.PARSE":
        case "SYSTEM.BOOLEAN.PARSE":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.StaticMethods.BooleanParse);
        case "CHAR.PARSE":
        case "SYSTEM.CHAR.PARSE":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.StaticMethods.CharParse);
        case "DATETIME.PARSE":
        case "SYSTEM.DATETIME.PARSE":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.StaticMethods.DateTimeParse);
        case "DECIMAL.PARSE":
        case "SYSTEM.DECIMAL.PARSE":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.StaticMethods.DecimalParse);
        case "SINGLE.PARSE":
        case "SYSTEM.SINGLE.PARSE":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.StaticMethods.SingleParse);
        case "DOUBLE.PARSE":
        case "SYSTEM.DOUBLE.PARSE":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.StaticMethods.DoubleParse);
        // Int16 also answers to the alias SHORT, so "Short.Parse" and "System.Int16.Parse" reach
        // the same Int16Parse member. INT32 and INT64 below carry the INTEGER and LONG aliases in
        // the same way.
        case "INT16.PARSE":
        case "SYSTEM.INT16.PARSE":
        case "SHORT.PARSE":
        case "SYSTEM.SHORT.PARSE":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.StaticMethods.Int16Parse);
        case "INT32.PARSE":
        case "SYSTEM.INT32.PARSE":
        case "INTEGER.PARSE":
        case "SYSTEM.INTEGER.PARSE":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.StaticMethods.Int32Parse);
        case "INT64.PARSE":
        case "SYSTEM.INT64.PARSE":
        case "LONG.PARSE":
        case "SYSTEM.LONG.PARSE":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.StaticMethods.Int64Parse);
        // The unsigned types parse only under their own type names. Spellings such as USHORT.PARSE
        // or ULONG.PARSE are not listed and fall through to null.
        case "UINT16.PARSE":
        case "SYSTEM.UINT16.PARSE":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.StaticMethods.UInt16Parse);
        case "UINT32.PARSE":
        case "SYSTEM.UINT32.PARSE":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.StaticMethods.UInt32Parse);
        case "UINT64.PARSE":
        case "SYSTEM.UINT64.PARSE":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.StaticMethods.UInt64Parse);
        // Char helpers are reachable only as CHAR.name or SYSTEM.CHAR.name, so bare "ToUpper" or
        // "IsDigit" returns null. UCASE and LCASE in the Strings group are separate labels with
        // separate targets.
        case "CHAR.TOUPPER":
        case "SYSTEM.CHAR.TOUPPER":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.StaticMethods.CharToUpper);
        case "CHAR.TOLOWER":
        case "SYSTEM.CHAR.TOLOWER":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.StaticMethods.CharToLower);
        case "CHAR.ISWHITESPACE":
        case "SYSTEM.CHAR.ISWHITESPACE":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.StaticMethods.CharIsWhiteSpace);
        case "CHAR.ISUPPER":
        case "SYSTEM.CHAR.ISUPPER":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.StaticMethods.CharIsUpper);
        case "CHAR.ISLOWER":
        case "SYSTEM.CHAR.ISLOWER":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.StaticMethods.CharIsLower);
        case "CHAR.ISLETTER":
        case "SYSTEM.CHAR.ISLETTER":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.StaticMethods.CharIsLetter);
        case "CHAR.ISPUNCTUATION":
        case "SYSTEM.CHAR.ISPUNCTUATION":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.StaticMethods.CharIsPunctuation);
        case "CHAR.ISDIGIT":
        case "SYSTEM.CHAR.ISDIGIT":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.StaticMethods.CharIsDigit);
        case "CHAR.ISSEPARATOR":
        case "SYSTEM.CHAR.ISSEPARATOR":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.StaticMethods.CharIsSeparator);
        case "CHAR.ISSURROGATE":
        case "SYSTEM.CHAR.ISSURROGATE":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.StaticMethods.CharIsSurrogate);
        case "CHAR.ISSYMBOL":
        case "SYSTEM.CHAR.ISSYMBOL":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions2.StaticMethods.CharIsSymbol);
        // Conversion group: each name is accepted bare or as CONVERSION.name and maps to
        // ConversionFunctions. No SYSTEM-qualified spelling is accepted here, so
        // "System.Conversion.CInt" returns null.
        case "CBOOL":
        case "CONVERSION.CBOOL":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions.CBool);
        case "CDATE":
        case "CONVERSION.CDATE":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions.CDate);
        case "CDBL":
        case "CONVERSION.CDBL":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions.CDbl);
        case "CDEC":
        case "CONVERSION.CDEC":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions.CDec);
        case "CINT":
        case "CONVERSION.CINT":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions.CInt);
        case "CLNG":
        case "CONVERSION.CLNG":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions.CLng);
        case "COBJ":
        case "CONVERSION.COBJ":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions.CObj);
        case "CSTR":
        case "CONVERSION.CSTR":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions.CStr);
        // FIX and INT are distinct labels. INT matches only the bare word or CONVERSION.INT, so it
        // does not collide with INT16.PARSE, INT32.PARSE or INT64.PARSE, which are different whole
        // strings.
        case "FIX":
        case "CONVERSION.FIX":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions.Fix);
        case "HEX":
        case "CONVERSION.HEX":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions.Hex);
        case "INT":
        case "CONVERSION.INT":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions.Int);
        case "OCT":
        case "CONVERSION.OCT":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions.Oct);
        case "STR":
        case "CONVERSION.STR":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions.Str);
        case "CSHORT":
        case "CONVERSION.CSHORT":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions.CShort);
        case "CCHAR":
        case "CONVERSION.CCHAR":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions.CChar);
        case "CBYTE":
        case "CONVERSION.CBYTE":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions.CByte);
        case "CSNG":
        case "CONVERSION.CSNG":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions.CSng);
        case "VAL":
        case "CONVERSION.VAL":
          return new Func<Variant, Variant>(FunctionLookup.ConversionFunctions.Val);
        // DateAndTime group: each name is accepted bare or as DATEANDTIME.name and maps to
        // DateFunctions. No SYSTEM prefix is accepted, and names such as WEEKDAY or DATEADD are
        // not listed, so they return null.
        case "DATEVALUE":
        case "DATEANDTIME.DATEVALUE":
          return new Func<Variant, Variant>(FunctionLookup.DateFunctions.DateValue);
        case "DAY":
        case "DATEANDTIME.DAY":
          return new Func<Variant, Variant>(FunctionLookup.DateFunctions.Day);
        case "HOUR":
        case "DATEANDTIME.HOUR":
          return new Func<Variant, Variant>(FunctionLookup.DateFunctions.Hour);
        case "MINUTE":
        case "DATEANDTIME.MINUTE":
          return new Func<Variant, Variant>(FunctionLookup.DateFunctions.Minute);
        case "MONTH":
        case "DATEANDTIME.MONTH":
          return new Func<Variant, Variant>(FunctionLookup.DateFunctions.Month);
        case "SECOND":
        case "DATEANDTIME.SECOND":
          return new Func<Variant, Variant>(FunctionLookup.DateFunctions.Second);
        case "TIMEVALUE":
        case "DATEANDTIME.TIMEVALUE":
          return new Func<Variant, Variant>(FunctionLookup.DateFunctions.TimeValue);
        case "YEAR":
        case "DATEANDTIME.YEAR":
          return new Func<Variant, Variant>(FunctionLookup.DateFunctions.Year);
        case "WEEKDAYNAME":
        case "DATEANDTIME.WEEKDAYNAME":
          return new Func<Variant, Variant>(FunctionLookup.DateFunctions.WeekdayName);
        // Information group: each name is accepted bare or as INFORMATION.name and maps to
        // InformationFunctions.
        case "ISARRAY":
        case "INFORMATION.ISARRAY":
          return new Func<Variant, Variant>(FunctionLookup.InformationFunctions.IsArray);
        case "ISDATE":
        case "INFORMATION.ISDATE":
          return new Func<Variant, Variant>(FunctionLookup.InformationFunctions.IsDate);
        case "ISNOTHING":
        case "INFORMATION.ISNOTHING":
          return new Func<Variant, Variant>(FunctionLookup.InformationFunctions.IsNothing);
        case "ISNUMERIC":
        case "INFORMATION.ISNUMERIC":
          return new Func<Variant, Variant>(FunctionLookup.InformationFunctions.IsNumeric);
        case "ISERROR":
        case "INFORMATION.ISERROR":
          return new Func<Variant, Variant>(FunctionLookup.InformationFunctions.IsError);
        // This entry has only the qualified spelling, because the bare label ISDBNULL is already
        // taken by the Convert group above, and a second identical label would not compile.
        case "INFORMATION.ISDBNULL":
          return new Func<Variant, Variant>(FunctionLookup.InformationFunctions.IsDBNull);
        // SWITCH is bound here as a one-argument function, under the bare name or
        // INTERACTION.SWITCH.
        case "SWITCH":
        case "INTERACTION.SWITCH":
          return new Func<Variant, Variant>(FunctionLookup.InteractionFunctions.Switch);
        // Strings group: each name is accepted bare or as STRINGS.name and maps to
        // StringFunctions. Since lookup depends only on the upper-cased text, "Strings.Len", "len"
        // and "LEN" all give delegates over the same member.
        case "ASC":
        case "STRINGS.ASC":
          return new Func<Variant, Variant>(FunctionLookup.StringFunctions.Asc);
        case "ASCW":
        case "STRINGS.ASCW":
          return new Func<Variant, Variant>(FunctionLookup.StringFunctions.AscW);
        case "CHR":
        case "STRINGS.CHR":
          return new Func<Variant, Variant>(FunctionLookup.StringFunctions.Chr);
        case "CHRW":
        case "STRINGS.CHRW":
          return new Func<Variant, Variant>(FunctionLookup.StringFunctions.ChrW);
        // The FORMAT names must match as whole words. "Format" on its own is not a label here and
        // returns null from this method.
        case "FORMATCURRENCY":
        case "STRINGS.FORMATCURRENCY":
          return new Func<Variant, Variant>(FunctionLookup.StringFunctions.FormatCurrency);
        case "FORMATDATETIME":
        case "STRINGS.FORMATDATETIME":
          return new Func<Variant, Variant>(FunctionLookup.StringFunctions.FormatDateTime);
        case "FORMATNUMBER":
        case "STRINGS.FORMATNUMBER":
          return new Func<Variant, Variant>(FunctionLookup.StringFunctions.FormatNumber);
        case "FORMATPERCENT":
        case "STRINGS.FORMATPERCENT":
          return new Func<Variant, Variant>(FunctionLookup.StringFunctions.FormatPercent);
        case "JOIN":
        case "STRINGS.JOIN":
          return new Func<Variant, Variant>(FunctionLookup.StringFunctions.Join);
        case "LCASE":
        case "STRINGS.LCASE":
          return new Func<Variant, Variant>(FunctionLookup.StringFunctions.LCase);
        case "LEN":
        case "STRINGS.LEN":
          return new Func<Variant, Variant>(FunctionLookup.StringFunctions.Len);
        case "LTRIM":
        case "STRINGS.LTRIM":
          return new Func<Variant, Variant>(FunctionLookup.StringFunctions.LTrim);
        case "RTRIM":
        case "STRINGS.RTRIM":
          return new Func<Variant, Variant>(FunctionLookup.StringFunctions.RTrim);
        case "SPACE":
        case "STRINGS.SPACE":
          return new Func<Variant, Variant>(FunctionLookup.StringFunctions.Space);
        case "SPLIT":
        case "STRINGS.SPLIT":
          return new Func<Variant, Variant>(FunctionLookup.StringFunctions.Split);
        case "STRREVERSE":
        case "STRINGS.STRREVERSE":
          return new Func<Variant, Variant>(FunctionLookup.StringFunctions.StrReverse);
        case "TRIM":
        case "STRINGS.TRIM":
          return new Func<Variant, Variant>(FunctionLookup.StringFunctions.Trim);
        case "UCASE":
        case "STRINGS.UCASE":
          return new Func<Variant, Variant>(FunctionLookup.StringFunctions.UCase);
        // RND is accepted bare or as VBMATH.RND and maps to MathFunctions2, a different group from
        // the MathFunctions entries at the top of the switch.
        case "RND":
        case "VBMATH.RND":
          return new Func<Variant, Variant>(FunctionLookup.MathFunctions2.Rnd);
        // Any unlisted name reaches this branch and returns null, including the empty string and
        // names with surrounding spaces or argument text. Callers must check for null before
        // invoking the result.
        default:
          return (Func<Variant, Variant>) null;
      }
    }
  }
}
