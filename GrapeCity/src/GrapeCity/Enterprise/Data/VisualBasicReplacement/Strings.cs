using System;
using VB = Microsoft.VisualBasic;

namespace GrapeCity.Enterprise.Data.VisualBasicReplacement
{
    /// <summary>
    /// The string functions of Visual Basic (Asc ... UCase, Format*, Like) as expressions call
    /// them, with the rules of the Visual Basic runtime, to which each one hands on. Written from
    /// its callers.
    /// </summary>
    public static class Strings
    {
        public static int Asc(string String) => VB.Strings.Asc(String);

        public static int AscW(string String) => VB.Strings.AscW(String);

        public static char Chr(int CharCode) => VB.Strings.Chr(CharCode);

        public static char ChrW(int CharCode) => VB.Strings.ChrW(CharCode);

        public static string[] Filter(object[] Source, string Match, bool Include = true, CompareMethod Compare = CompareMethod.Binary)
            => VB.Strings.Filter(Source, Match, Include, (VB.CompareMethod)Compare);

        public static string[] Filter(string[] Source, string Match, bool Include = true, CompareMethod Compare = CompareMethod.Binary)
            => VB.Strings.Filter(Source, Match, Include, (VB.CompareMethod)Compare);

        public static string Format(object Expression, string Style = "") => VB.Strings.Format(Expression, Style);

        public static string FormatCurrency(object Expression, int NumDigitsAfterDecimal = -1, TriState IncludeLeadingDigit = TriState.UseDefault, TriState UseParensForNegativeNumbers = TriState.UseDefault, TriState GroupDigits = TriState.UseDefault)
            => VB.Strings.FormatCurrency(Expression, NumDigitsAfterDecimal, (VB.TriState)IncludeLeadingDigit, (VB.TriState)UseParensForNegativeNumbers, (VB.TriState)GroupDigits);

        public static string FormatDateTime(DateTime Expression, DateFormat NamedFormat = DateFormat.GeneralDate)
            => VB.Strings.FormatDateTime(Expression, (VB.DateFormat)NamedFormat);

        public static string FormatNumber(object Expression, int NumDigitsAfterDecimal = -1, TriState IncludeLeadingDigit = TriState.UseDefault, TriState UseParensForNegativeNumbers = TriState.UseDefault, TriState GroupDigits = TriState.UseDefault)
            => VB.Strings.FormatNumber(Expression, NumDigitsAfterDecimal, (VB.TriState)IncludeLeadingDigit, (VB.TriState)UseParensForNegativeNumbers, (VB.TriState)GroupDigits);

        public static string FormatPercent(object Expression, int NumDigitsAfterDecimal = -1, TriState IncludeLeadingDigit = TriState.UseDefault, TriState UseParensForNegativeNumbers = TriState.UseDefault, TriState GroupDigits = TriState.UseDefault)
            => VB.Strings.FormatPercent(Expression, NumDigitsAfterDecimal, (VB.TriState)IncludeLeadingDigit, (VB.TriState)UseParensForNegativeNumbers, (VB.TriState)GroupDigits);

        public static char GetChar(string str, int Index) => VB.Strings.GetChar(str, Index);

        public static int InStr(string String1, string String2, CompareMethod Compare = CompareMethod.Binary)
            => VB.Strings.InStr(String1, String2, (VB.CompareMethod)Compare);

        public static int InStr(int Start, string String1, string String2, CompareMethod Compare = CompareMethod.Binary)
            => VB.Strings.InStr(Start, String1, String2, (VB.CompareMethod)Compare);

        public static int InStrRev(string StringCheck, string StringMatch, int Start = -1, CompareMethod Compare = CompareMethod.Binary)
            => VB.Strings.InStrRev(StringCheck, StringMatch, Start, (VB.CompareMethod)Compare);

        public static string Join(object[] SourceArray, string Delimiter = " ") => VB.Strings.Join(SourceArray, Delimiter);

        public static string Join(string[] SourceArray, string Delimiter = " ") => VB.Strings.Join(SourceArray, Delimiter);

        public static string LCase(string Value) => VB.Strings.LCase(Value);

        public static string Left(string str, int Length) => VB.Strings.Left(str, Length);

        public static int Len(bool Expression) => VB.Strings.Len(Expression);

        public static int Len(int Expression) => VB.Strings.Len(Expression);

        public static int Len(long Expression) => VB.Strings.Len(Expression);

        public static int Len(ulong Expression) => VB.Strings.Len(Expression);

        public static int Len(decimal Expression) => VB.Strings.Len(Expression);

        public static int Len(float Expression) => VB.Strings.Len(Expression);

        public static int Len(double Expression) => VB.Strings.Len(Expression);

        public static int Len(DateTime Expression) => VB.Strings.Len(Expression);

        public static int Len(string Expression) => VB.Strings.Len(Expression);

        public static int Len(object Expression) => VB.Strings.Len(Expression);

        public static string LSet(string Source, int Length) => VB.Strings.LSet(Source, Length);

        public static string LTrim(string str) => VB.Strings.LTrim(str);

        public static string Mid(string str, int Start) => VB.Strings.Mid(str, Start);

        public static string Mid(string str, int Start, int Length) => VB.Strings.Mid(str, Start, Length);

        public static string Replace(string Expression, string Find, string Replacement, int Start = 1, int Count = -1, CompareMethod Compare = CompareMethod.Binary)
            => VB.Strings.Replace(Expression, Find, Replacement, Start, Count, (VB.CompareMethod)Compare);

        public static string Right(string str, int Length) => VB.Strings.Right(str, Length);

        public static string RSet(string Source, int Length) => VB.Strings.RSet(Source, Length);

        public static string RTrim(string str) => VB.Strings.RTrim(str);

        public static string Space(int Number) => VB.Strings.Space(Number);

        public static string[] Split(string Expression, string Delimiter = " ", int Limit = -1, CompareMethod Compare = CompareMethod.Binary)
            => VB.Strings.Split(Expression, Delimiter, Limit, (VB.CompareMethod)Compare);

        public static int StrComp(string String1, string String2, CompareMethod Compare = CompareMethod.Binary)
            => VB.Strings.StrComp(String1, String2, (VB.CompareMethod)Compare);

        public static string StrConv(string str, VbStrConv Conversion, int LocaleID = 0)
            => VB.Strings.StrConv(str, (VB.VbStrConv)Conversion, LocaleID);

        public static string StrDup(int Number, string Character) => VB.Strings.StrDup(Number, Character);

        public static object StrDup(int Number, object Character) => VB.Strings.StrDup(Number, Character);

        public static bool StrLike(string Source, string Pattern, CompareMethod CompareOption) => StringType.StrLike(Source, Pattern, CompareOption);

        public static bool StrLikeBinary(string Source, string Pattern) => StringType.StrLikeBinary(Source, Pattern);

        public static bool StrLikeText(string Source, string Pattern) => StringType.StrLikeText(Source, Pattern);

        public static string StrReverse(string Expression) => VB.Strings.StrReverse(Expression);

        public static string Trim(string str) => VB.Strings.Trim(str);

        public static string UCase(string Value) => VB.Strings.UCase(Value);
    }
}
