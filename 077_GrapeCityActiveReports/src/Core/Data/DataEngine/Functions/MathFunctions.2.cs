/*
 * Maps a function name from a report expression to a delegate that takes one Variant and returns
 * one Variant. The delegates cover math, Convert, type Parse, Char, VB-style conversion,
 * date-and-time, information, string and random-number helpers, so one evaluator can call all of
 * them the same way. The name is upper-cased with the invariant culture and then matched exactly
 * against the case labels. Most helpers accept several spellings: a fully qualified form, a
 * shorter qualified form and often a bare name. The method keeps no state and does not call the
 * delegate it returns. Any name that matches no label gives null.
 */
using System;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Data.DataEngine.Functions
{
    /// <summary>
    /// defaualt static functions(For example: Sin, Cos, Val)
    /// </summary>
    static internal partial class MathFunctions
    {
        //--------------------------------------------------------------------------------
        //                           single argument Functions
        //--------------------------------------------------------------------------------


        public static Func<Variant, Variant> FindSingleArgumentFunction(string fn)
        {
            // Upper-casing with the invariant culture makes the lookup ignore case and the current
            // culture, so "sqrt", "Math.Sqrt" and "System.Math.Sqrt" all reach the same case.
            // Nothing is trimmed, so " Sqrt" with a leading space matches no label and the method
            // returns null. A null name throws NullReferenceException here, before any lookup.
            switch (fn.ToUpperInvariant())
            {
                //--------------------------------------------------------------------------------
                // Math
                //--------------------------------------------------------------------------------

                case "SYSTEM.MATH.ACOS":
                // Each Math helper accepts three spellings: the full System.Math path, the Math
                // path and the bare name. For example, "Math.Acos" becomes "MATH.ACOS" and returns
                // the Acos member of MathFunctions2 without calling it.
                case "MATH.ACOS":
                case "ACOS":
                    return MathFunctions2.Acos;

                case "SYSTEM.MATH.ASIN":
                case "MATH.ASIN":
                case "ASIN":
                    return MathFunctions2.Asin;

                case "SYSTEM.MATH.ATAN":
                case "MATH.ATAN":
                case "ATAN":
                    return MathFunctions2.Atan;

                case "SYSTEM.MATH.COS":
                case "MATH.COS":
                case "COS":
                    return MathFunctions2.Cos;

                case "SYSTEM.MATH.COSH":
                case "MATH.COSH":
                case "COSH":
                    return MathFunctions2.Cosh;

                case "SYSTEM.MATH.EXP":
                case "MATH.EXP":
                case "EXP":
                    return MathFunctions2.Exp;

                case "SYSTEM.MATH.LOG":
                case "MATH.LOG":
                case "LOG":
                    // The lookup uses only the name and never the number of arguments, so LOG
                    // returns this same one-argument delegate however many arguments the
                    // expression wrote.
                    return MathFunctions2.Log;

                case "SYSTEM.MATH.LOG10":
                case "MATH.LOG10":
                case "LOG10":
                    return MathFunctions2.Log10;

                case "SYSTEM.MATH.SIN":
                case "MATH.SIN":
                case "SIN":
                    return MathFunctions2.Sin;

                case "SYSTEM.MATH.SINH":
                case "MATH.SINH":
                case "SINH":
                    return MathFunctions2.Sinh;

                case "SYSTEM.MATH.SQRT":
                case "MATH.SQRT":
                case "SQRT":
                    return MathFunctions2.Sqrt;

                case "SYSTEM.MATH.TAN":
                case "MATH.TAN":
                case "TAN":
                    return MathFunctions2.Tan;

                case "SYSTEM.MATH.TANH":
                case "MATH.TANH":
                case "TANH":
                    return MathFunctions2.Tanh;

                case "SYSTEM.MATH.ROUND":
                case "MATH.ROUND":
                case "ROUND":
                    // ROUND also resolves to a one-argument delegate, and this signature has no
                    // place for a separate digits argument.
                    return MathFunctions2.Round;

              

                case "SYSTEM.MATH.SIGN":
                case "MATH.SIGN":
                case "SIGN":
                    return MathFunctions2.Sign;

                case "SYSTEM.MATH.TRUNCATE":
                case "MATH.TRUNCATE":
                case "TRUNCATE":
                    // TRUNCATE resolves to MathFunctions2. The VB-style FIX and INT further down
                    // resolve to ConversionFunctions, so names that look related can still lead to
                    // different classes.
                    return MathFunctions2.Truncate;

               

                case "SYSTEM.MATH.CEILING":
                case "MATH.CEILING":
                case "CEILING":
                    return MathFunctions2.Ceiling;

                case "SYSTEM.MATH.ABS":
                case "MATH.ABS":
                case "ABS":
                    return MathFunctions2.Abs;

                case "SYSTEM.MATH.FLOOR":
                case "MATH.FLOOR":
                case "FLOOR":
                    return MathFunctions2.Floor;

                //--------------------------------------------------------------------------------
                // Convert
                //--------------------------------------------------------------------------------

                case "SYSTEM.CONVERT.TOBOOLEAN":
                // The Convert helpers use the same three spellings as the Math helpers:
                // System.Convert, Convert and the bare method name, all resolving to
                // ConvertFunctions.
                case "CONVERT.TOBOOLEAN":
                case "TOBOOLEAN":
                    return ConvertFunctions.ToBoolean;

                case "SYSTEM.CONVERT.TOINT32":
                case "CONVERT.TOINT32":
                case "TOINT32":

                    return ConvertFunctions.ToInt32;

                case "SYSTEM.CONVERT.TOINT64":
                case "CONVERT.TOINT64":
                case "TOINT64":
                    return ConvertFunctions.ToInt64;

                case "SYSTEM.CONVERT.TOUINT64":
                case "CONVERT.TOUINT64":
                // ToUInt64 is the only unsigned conversion in this first Convert block; ToUInt16
                // and ToUInt32 are in the later Convert.To* block.
                case "TOUINT64":
                    return ConvertFunctions.ToUInt64;

                case "SYSTEM.CONVERT.TOSINGLE":
                case "CONVERT.TOSINGLE":
                case "TOSINGLE":
                    return ConvertFunctions.ToSingle;

                case "SYSTEM.CONVERT.TODOUBLE":
                case "CONVERT.TODOUBLE":
                case "TODOUBLE":
                    return ConvertFunctions.ToDouble;

                case "SYSTEM.CONVERT.TODECIMAL":
                case "CONVERT.TODECIMAL":
                case "TODECIMAL":
                    return ConvertFunctions.ToDecimal;

                case "SYSTEM.CONVERT.TODATETIME":
                case "CONVERT.TODATETIME":
                case "TODATETIME":
                    return ConvertFunctions.ToDateTime;

                case "SYSTEM.CONVERT.TOSTRING":
                case "CONVERT.TOSTRING":
                case "TOSTRING":
                    // The bare name "ToString" belongs to the Convert table, so an expression that
                    // writes ToString(x) gets ConvertFunctions.ToString.
                    return ConvertFunctions.ToString;

                case "SYSTEM.CONVERT.GETTYPECODE":
                case "CONVERT.GETTYPECODE":
                case "GETTYPECODE":
                    return ConvertFunctions.GetTypeCode;

                case "SYSTEM.CONVERT.ISDBNULL":
                case "CONVERT.ISDBNULL":
                case "ISDBNULL":
                    // Case labels in a switch must be distinct, so the bare "IsDBNull" can belong
                    // to only one group. It is listed here and resolves to
                    // ConvertFunctions.IsDBNull. The Information version further down can be
                    // reached only through "Information.IsDBNull".
                    return ConvertFunctions.IsDBNull;

                case "SYSTEM.CONVERT.TOBASE64STRING":
                case "CONVERT.TOBASE64STRING":
                case "TOBASE64STRING":
                    return ConvertFunctions.ToBase64String;

                case "SYSTEM.CONVERT.FROMBASE64STRING":
                case "CONVERT.FROMBASE64STRING":
                case "FROMBASE64STRING":
                    return ConvertFunctions.FromBase64String;

                //--------------------------------------------------------------------------------
                // Convert.To*
                //--------------------------------------------------------------------------------

                case "SYSTEM.CONVERT.TOCHAR":
                case "CONVERT.TOCHAR":
                case "TOCHAR":
                    // These smaller integer and character conversions sit apart from the earlier
                    // Convert entries but use the same three spellings and the same target class.
                    return ConvertFunctions.ToChar;

                case "SYSTEM.CONVERT.TOSBYTE":
                case "CONVERT.TOSBYTE":
                case "TOSBYTE":
                    return ConvertFunctions.ToSByte;

                case "SYSTEM.CONVERT.TOBYTE":
                case "CONVERT.TOBYTE":
                case "TOBYTE":
                    return ConvertFunctions.ToByte;

                case "SYSTEM.CONVERT.TOINT16":
                case "CONVERT.TOINT16":
                case "TOINT16":
                    return ConvertFunctions.ToInt16;

                case "SYSTEM.CONVERT.TOUINT16":
                case "CONVERT.TOUINT16":
                case "TOUINT16":
                    return ConvertFunctions.ToUInt16;

                case "SYSTEM.CONVERT.TOUINT32":
                case "CONVERT.TOUINT32":
                case "TOUINT32":
                    return ConvertFunctions.ToUInt32;

                //--------------------------------------------------------------------------------
                // System.Boolean
                //--------------------------------------------------------------------------------
                case "SYSTEM.BOOLEAN.PARSE":
                // The type Parse helpers accept only the qualified spellings System.T.Parse and
                // T.Parse. No bare "PARSE" label exists, so "Parse" on its own returns null
                // instead of choosing a type. These delegates come from the nested StaticMethods
                // class of ConvertFunctions.
                case "BOOLEAN.PARSE":
                    return ConvertFunctions.StaticMethods.BooleanParse;

                //--------------------------------------------------------------------------------
                // System.Char
                //--------------------------------------------------------------------------------
                case "SYSTEM.CHAR.PARSE":
                case "CHAR.PARSE":
                    return ConvertFunctions.StaticMethods.CharParse;

                //--------------------------------------------------------------------------------
                // System.DateTime
                //--------------------------------------------------------------------------------
                case "SYSTEM.DATETIME.PARSE":
                case "DATETIME.PARSE":
                    return ConvertFunctions.StaticMethods.DateTimeParse;

                //--------------------------------------------------------------------------------
                // System.Decimal
                //--------------------------------------------------------------------------------
                case "SYSTEM.DECIMAL.PARSE":
                case "DECIMAL.PARSE":
                    return ConvertFunctions.StaticMethods.DecimalParse;

                //--------------------------------------------------------------------------------
                // System.Single
                //--------------------------------------------------------------------------------
                case "SYSTEM.SINGLE.PARSE":
                case "SINGLE.PARSE":
                    return ConvertFunctions.StaticMethods.SingleParse;

                //--------------------------------------------------------------------------------
                // System.Double
                //--------------------------------------------------------------------------------
                case "SYSTEM.DOUBLE.PARSE":
                case "DOUBLE.PARSE":
                    return ConvertFunctions.StaticMethods.DoubleParse;

                //--------------------------------------------------------------------------------
                // System.Int16
                //--------------------------------------------------------------------------------
                case "SYSTEM.INT16.PARSE":
                case "INT16.PARSE":
                // Int16 parsing also accepts the Short alias in both qualified forms, so
                // "Short.Parse" and "System.Int16.Parse" give the same delegate.
                case "SYSTEM.SHORT.PARSE":
                case "SHORT.PARSE":
                    return ConvertFunctions.StaticMethods.Int16Parse;

                //--------------------------------------------------------------------------------
                // System.Int32
                //--------------------------------------------------------------------------------
                case "SYSTEM.INT32.PARSE":
                case "INT32.PARSE":
                // Int32 parsing also accepts Integer. For example, "Integer.Parse" becomes
                // "INTEGER.PARSE" and returns Int32Parse.
                case "SYSTEM.INTEGER.PARSE":
                case "INTEGER.PARSE":
                    return ConvertFunctions.StaticMethods.Int32Parse;

                //--------------------------------------------------------------------------------
                // System.Int64
                //--------------------------------------------------------------------------------
                case "SYSTEM.INT64.PARSE":
                case "INT64.PARSE":
                // Int64 parsing also accepts Long. The unsigned types below have no such alias, so
                // "UShort.Parse" and "ULong.Parse" match no label and return null.
                case "SYSTEM.LONG.PARSE":
                case "LONG.PARSE":
                    return ConvertFunctions.StaticMethods.Int64Parse;

                //--------------------------------------------------------------------------------
                // System.UInt16
                //--------------------------------------------------------------------------------
                case "SYSTEM.UINT16.PARSE":
                case "UINT16.PARSE":
                    return ConvertFunctions.StaticMethods.UInt16Parse;

                //--------------------------------------------------------------------------------
                // System.UInt32
                //--------------------------------------------------------------------------------
                case "SYSTEM.UINT32.PARSE":
                case "UINT32.PARSE":
                    return ConvertFunctions.StaticMethods.UInt32Parse;

                //--------------------------------------------------------------------------------
                // System.UInt64
                //--------------------------------------------------------------------------------
                case "SYSTEM.UINT64.PARSE":
                case "UINT64.PARSE":
                    return ConvertFunctions.StaticMethods.UInt64Parse;

                //--------------------------------------------------------------------------------
                // System.Char
                //--------------------------------------------------------------------------------

                case "SYSTEM.CHAR.TOUPPER":
                // The Char helpers have only qualified spellings. A bare "ToUpper" or "IsDigit"
                // matches nothing here and returns null.
                case "CHAR.TOUPPER":
                    return ConvertFunctions.StaticMethods.CharToUpper;

                case "SYSTEM.CHAR.TOLOWER":
                case "CHAR.TOLOWER":
                    return ConvertFunctions.StaticMethods.CharToLower;

                case "SYSTEM.CHAR.ISWHITESPACE":
                case "CHAR.ISWHITESPACE":
                    return ConvertFunctions.StaticMethods.CharIsWhiteSpace;

                case "SYSTEM.CHAR.ISUPPER":
                case "CHAR.ISUPPER":
                    return ConvertFunctions.StaticMethods.CharIsUpper;

                case "SYSTEM.CHAR.ISLOWER":
                case "CHAR.ISLOWER":
                    return ConvertFunctions.StaticMethods.CharIsLower;

                case "SYSTEM.CHAR.ISLETTER":
                case "CHAR.ISLETTER":
                    return ConvertFunctions.StaticMethods.CharIsLetter;

                case "SYSTEM.CHAR.ISPUNCTUATION":
                case "CHAR.ISPUNCTUATION":
                    return ConvertFunctions.StaticMethods.CharIsPunctuation;

                case "SYSTEM.CHAR.ISDIGIT":
                case "CHAR.ISDIGIT":
                    return ConvertFunctions.StaticMethods.CharIsDigit;

                case "SYSTEM.CHAR.ISSEPARATOR":
                case "CHAR.ISSEPARATOR":
                    return ConvertFunctions.StaticMethods.CharIsSeparator;

                case "SYSTEM.CHAR.ISSURROGATE":
                case "CHAR.ISSURROGATE":
                    return ConvertFunctions.StaticMethods.CharIsSurrogate;

                case "SYSTEM.CHAR.ISSYMBOL":
                case "CHAR.ISSYMBOL":
                    return ConvertFunctions.StaticMethods.CharIsSymbol;


                //--------------------------------------------------------------------------------
                // Conversion
                //--------------------------------------------------------------------------------

                case "CONVERSION.CBOOL":
                // The VB-style conversion functions accept "Conversion." plus the name, or the
                // bare name, but not a System prefix. So "System.Conversion.CBool" returns null.
                case "CBOOL":
                    return ConversionFunctions.CBool;
                case "CONVERSION.CDATE":
                case "CDATE":
                    return ConversionFunctions.CDate;
                case "CONVERSION.CDBL":
                case "CDBL":
                    return ConversionFunctions.CDbl;
                case "CONVERSION.CDEC":
                case "CDEC":
                    return ConversionFunctions.CDec;
                case "CONVERSION.CINT":
                case "CINT":
                    return ConversionFunctions.CInt;
                case "CONVERSION.CLNG":
                case "CLNG":
                    return ConversionFunctions.CLng;
                case "CONVERSION.COBJ":
                case "COBJ":
                    return ConversionFunctions.CObj;
                case "CONVERSION.CSTR":
                case "CSTR":
                    return ConversionFunctions.CStr;
                case "CONVERSION.FIX":
                case "FIX":
                    // FIX and INT resolve to ConversionFunctions, separate from the Math TRUNCATE
                    // and FLOOR entries above, so each spelling keeps its own delegate.
                    return ConversionFunctions.Fix;
                case "CONVERSION.HEX":
                case "HEX":
                    return ConversionFunctions.Hex;
                case "CONVERSION.INT":
                case "INT":
                    return ConversionFunctions.Int;
                case "CONVERSION.OCT":
                case "OCT":
                    return ConversionFunctions.Oct;
                case "CONVERSION.STR":
                case "STR":
                    return ConversionFunctions.Str;

                //--------------------------------------------------------------------------------
                // Conversion.Convert
                //--------------------------------------------------------------------------------
                case "STRINGS.ASC":
                // Asc and AscW use the Strings prefix but are listed with the conversion entries.
                // They resolve to BasicFunctions, the same class that serves the Strings names
                // further down.
                case "ASC":
                    return BasicFunctions.Asc;
                case "STRINGS.ASCW":
                case "ASCW":
                    return BasicFunctions.AscW;
                case "CONVERSION.CSHORT":
                case "CSHORT":
                    return ConversionFunctions.CShort;
                case "CONVERSION.CCHAR":
                case "CCHAR":
                    return ConversionFunctions.CChar;
                case "CONVERSION.CBYTE":
                case "CBYTE":
                    return ConversionFunctions.CByte;
                case "CONVERSION.CSNG":
                case "CSNG" :
                    return ConversionFunctions.CSng;
                case "CONVERSION.VAL":
                case "VAL" :
                    return ConversionFunctions.Val;

                //--------------------------------------------------------------------------------
                // DateAndTime
                //--------------------------------------------------------------------------------

                case "DATEANDTIME.DATEVALUE":
                // The date-and-time parts accept "DateAndTime." plus the name, or the bare name,
                // so the bare names DAY, YEAR, MONTH and SECOND belong to this table.
                case "DATEVALUE":
                    return DateTimeFunctions.DateValue;

                case "DATEANDTIME.DAY":
                case "DAY":
                    return DateTimeFunctions.Day;

                case "DATEANDTIME.HOUR":
                case "HOUR":
                    return DateTimeFunctions.Hour;

                case "DATEANDTIME.MINUTE":
                case "MINUTE":
                    return DateTimeFunctions.Minute;

                case "DATEANDTIME.MONTH":
                case "MONTH":
                    return DateTimeFunctions.Month;

                case "DATEANDTIME.MONTHNAME":
                case "MONTHNAME":
                    // MonthName and WeekdayName resolve to the same one-argument delegate shape as
                    // every other entry, so the returned delegate has no slot for a second
                    // argument.
                    return DateTimeFunctions.MonthName;

                case "DATEANDTIME.SECOND":
                case "SECOND":
                    return DateTimeFunctions.Second;

                case "DATEANDTIME.TIMEVALUE":
                case "TIMEVALUE":
                    return DateTimeFunctions.TimeValue;

                case "DATEANDTIME.YEAR":
                case "YEAR":
                    return DateTimeFunctions.Year;

                case "DATEANDTIME.WEEKDAY":
                case "WEEKDAY":
                    return DateTimeFunctions.Weekday;

                case "DATEANDTIME.WEEKDAYNAME":
                case "WEEKDAYNAME":
                    return DateTimeFunctions.WeekdayName;

                //--------------------------------------------------------------------------------
                // Information
                //--------------------------------------------------------------------------------
                case "INFORMATION.ISARRAY":
                // The Information predicates accept "Information." or the bare name. The exception
                // is IsDBNull, whose bare spelling already belongs to the Convert group.
                case "ISARRAY":
                    return InformationFunctions.IsArray;
                case "INFORMATION.ISDATE":
                case "ISDATE":
                    return InformationFunctions.IsDate;
                case "INFORMATION.ISNOTHING":
                case "ISNOTHING":
                    return InformationFunctions.IsNothing;
                case "INFORMATION.ISNUMERIC":
                case "ISNUMERIC":
                    return InformationFunctions.IsNumeric;
                case "INFORMATION.ISERROR":
                case "ISERROR":
                    return InformationFunctions.IsError;
                case "INFORMATION.ISDBNULL":
                    return InformationFunctions.IsDBNull;
                //--------------------------------------------------------------------------------
                // Strings
                //--------------------------------------------------------------------------------

                case "STRINGS.CHR":
                // The string helpers accept "Strings." or the bare name. Chr and ChrW are listed
                // here while Asc and AscW sit in the conversion section, but all four resolve to
                // BasicFunctions.
                case "CHR":
                    return BasicFunctions.Chr;
                case "STRINGS.CHRW":
                case "CHRW":
                    return BasicFunctions.ChrW;
                case "STRINGS.FORMATCURRENCY":
                case "FORMATCURRENCY":
                    return BasicFunctions.FormatCurrency;
                case "STRINGS.FORMATDATETIME":
                case "FORMATDATETIME":
                    return BasicFunctions.FormatDateTime;
                case "STRINGS.FORMATNUMBER":
                case "FORMATNUMBER":
                    return BasicFunctions.FormatNumber;
                case "STRINGS.FORMATPERCENT":
                case "FORMATPERCENT":
                    return BasicFunctions.FormatPercent;
                case "STRINGS.JOIN":
                case "JOIN":
                    // The JOIN and SPLIT delegates, like the rest, take a single Variant, so no
                    // separate delimiter argument passes through them.
                    return BasicFunctions.Join;

                case "STRINGS.LCASE":
                case "LCASE":
                    return BasicFunctions.LCase;

                case "STRINGS.LEN":
                case "LEN":
                    return BasicFunctions.Len;

                case "STRINGS.LTRIM":
                case "LTRIM":
                    return BasicFunctions.LTrim;

                case "STRINGS.RTRIM":
                case "RTRIM":
                    return BasicFunctions.RTrim;

                case "STRINGS.SPACE":
                case "SPACE":
                    return BasicFunctions.Space;

                case "STRINGS.SPLIT":
                case "SPLIT":
                    return BasicFunctions.Split;

                case "STRINGS.STRREVERSE":
                case "STRREVERSE":
                    return BasicFunctions.StrReverse;

                case "STRINGS.TRIM":
                case "TRIM":
                    return BasicFunctions.Trim;

                case "STRINGS.UCASE":
                case "UCASE":
                    return BasicFunctions.UCase;

                //--------------------------------------------------------------------------------
                // VBMATH
                //--------------------------------------------------------------------------------
                case "VBMATH.RND":
                // Rnd is the only entry that resolves to MathFunctions3 and the only one under the
                // VBMath prefix.
                case "RND":
                    return MathFunctions3.Rnd;
            }
            // This line is reached when no case matched, including qualified spellings that no
            // label lists, such as "System.Conversion.CInt" or a bare Char method name. The method
            // returns null instead of throwing, so callers must check for null before calling the
            // result.
            return null;
        }
    }
}
