namespace GrapeCity.Enterprise.Data.VisualBasicReplacement
{
	/// <summary>
	/// The named constants of Visual Basic (vbCrLf, vbTextCompare, vbMonday ...) that expressions
	/// read by name; the function lookup takes every constant field of this class. Written from
	/// its callers.
	/// </summary>
	public static class Constants
	{
		public const string vbBack = "\b";
		public const string vbCr = "\r";
		public const string vbCrLf = "\r\n";
		public const string vbFormFeed = "\f";
		public const string vbLf = "\n";
		public const string vbNewLine = "\r\n";
		public const string vbNullChar = "\0";
		public const string vbNullString = null;
		public const string vbTab = "\t";
		public const string vbVerticalTab = "\v";
		public const int vbObjectError = -2147221504;

		public const CompareMethod vbBinaryCompare = CompareMethod.Binary;
		public const CompareMethod vbTextCompare = CompareMethod.Text;

		public const TriState vbFalse = TriState.False;
		public const TriState vbTrue = TriState.True;
		public const TriState vbUseDefault = TriState.UseDefault;

		public const FirstWeekOfYear vbFirstJan1 = FirstWeekOfYear.Jan1;
		public const FirstWeekOfYear vbFirstFourDays = FirstWeekOfYear.FirstFourDays;
		public const FirstWeekOfYear vbFirstFullWeek = FirstWeekOfYear.FirstFullWeek;
		public const FirstWeekOfYear vbUseSystem = FirstWeekOfYear.System;

		public const FirstDayOfWeek vbUseSystemDayOfWeek = FirstDayOfWeek.System;
		public const FirstDayOfWeek vbSunday = FirstDayOfWeek.Sunday;
		public const FirstDayOfWeek vbMonday = FirstDayOfWeek.Monday;
		public const FirstDayOfWeek vbTuesday = FirstDayOfWeek.Tuesday;
		public const FirstDayOfWeek vbWednesday = FirstDayOfWeek.Wednesday;
		public const FirstDayOfWeek vbThursday = FirstDayOfWeek.Thursday;
		public const FirstDayOfWeek vbFriday = FirstDayOfWeek.Friday;
		public const FirstDayOfWeek vbSaturday = FirstDayOfWeek.Saturday;

		public const DateFormat vbGeneralDate = DateFormat.GeneralDate;
		public const DateFormat vbLongDate = DateFormat.LongDate;
		public const DateFormat vbShortDate = DateFormat.ShortDate;
		public const DateFormat vbLongTime = DateFormat.LongTime;
		public const DateFormat vbShortTime = DateFormat.ShortTime;

		public const VbStrConv vbUpperCase = VbStrConv.Uppercase;
		public const VbStrConv vbLowerCase = VbStrConv.Lowercase;
		public const VbStrConv vbProperCase = VbStrConv.ProperCase;
		public const VbStrConv vbWide = VbStrConv.Wide;
		public const VbStrConv vbNarrow = VbStrConv.Narrow;
		public const VbStrConv vbKatakana = VbStrConv.Katakana;
		public const VbStrConv vbHiragana = VbStrConv.Hiragana;
		public const VbStrConv vbSimplifiedChinese = VbStrConv.SimplifiedChinese;
		public const VbStrConv vbTraditionalChinese = VbStrConv.TraditionalChinese;
		public const VbStrConv vbLinguisticCasing = VbStrConv.LinguisticCasing;
	}
}
