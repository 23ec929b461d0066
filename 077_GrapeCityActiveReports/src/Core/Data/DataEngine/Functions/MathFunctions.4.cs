/*
 * Resolves a function name used in an expression to a delegate that takes the whole argument list
 * as a Variant array. It also holds the array-search function, the VB-style constants and a
 * short-integer conversion that some of these names rely on. Matching ignores case, and most
 * functions can be called by a bare name or by a dotted prefix such as "STRINGS." or
 * "SYSTEM.CONVERT.". Names that match nothing give null rather than an error, so callers must
 * check the result before invoking it. The helpers report bad arguments by returning error
 * Variants.
 */
namespace GrapeCity.ActiveReports.Core.Data.DataEngine.Functions
{
    using System;
    using GrapeCity.Enterprise.Data.Expressions.Evaluation;

    internal static partial class MathFunctions
    {
        /// <summary>
        /// Maps a function name to its implementation by way of a method-group conversion to
        /// Func&lt;Variant[], Variant&gt;, so every target here must take a single Variant[] and
        /// return a Variant.
        /// </summary>
        public static Func<Variant[], Variant> FindMultipleArgumentsFunction(string fn)
        {
            // ToUpperInvariant upper-cases without regard to the current culture, so "dateAdd" and
            // "DateAndTime.DateAdd" match the same labels on any machine. A null name throws
            // NullReferenceException here before any case is tried.
            switch (fn.ToUpperInvariant())
            {
                // Stacked labels make each spelling an alias, and all of them return the same
                // delegate, so adding a prefixed form only needs one more label.
                case "INDEXOF":
                case "ARRAY.INDEXOF":
                    return ArrayFunctions.IndexOf;

                // The Convert functions accept three spellings: bare, "CONVERT." and the fully
                // qualified "SYSTEM.CONVERT.". The date, interaction and string groups accept only
                // two.
                case "CHANGETYPE":
                case "CONVERT.CHANGETYPE":
                case "SYSTEM.CONVERT.CHANGETYPE":
                    return ConvertFunctions.ChangeType;

                case "TOBASE64STRING":
                case "CONVERT.TOBASE64STRING":
                case "SYSTEM.CONVERT.TOBASE64STRING":
                    return ConvertFunctions.ToBase64String;

                case "TOBASE64CHARARRAY":
                case "CONVERT.TOBASE64CHARARRAY":
                case "SYSTEM.CONVERT.TOBASE64CHARARRAY":
                    return ConvertFunctions.ToBase64CharArray;

                case "FROMBASE64CHARARRAY":
                case "CONVERT.FROMBASE64CHARARRAY":
                case "SYSTEM.CONVERT.FROMBASE64CHARARRAY":
                    return ConvertFunctions.FromBase64CharArray;

                case "DATESERIAL":
                case "DATEANDTIME.DATESERIAL":
                    return DateTimeFunctions.DateSerial;

                case "DATEADD":
                case "DATEANDTIME.DATEADD":
                    return DateTimeFunctions.DateAdd;

                case "DATEDIFF":
                case "DATEANDTIME.DATEDIFF":
                    return DateTimeFunctions.DateDiff;

                case "DATEPART":
                case "DATEANDTIME.DATEPART":
                    return DateTimeFunctions.DatePart;

                case "WEEKDAYNAME":
                case "DATEANDTIME.WEEKDAYNAME":
                    return DateTimeFunctions.WeekdayName;

                case "TIMESERIAL":
                case "DATEANDTIME.TIMESERIAL":
                    return DateTimeFunctions.TimeSerial;

                case "IIF":
                case "INTERACTION.IIF":
                    return InteractionFunctions.IIf;

                case "PARTITION":
                case "INTERACTION.PARTITION":
                    return InteractionFunctions.Partition;

                case "CHOOSE":
                case "INTERACTION.CHOOSE":
                    return InteractionFunctions.Choose;

                case "SWITCH":
                case "INTERACTION.SWITCH":
                    return InteractionFunctions.Switch;

                case "FILTER":
                case "STRINGS.FILTER":
                    return BasicFunctions.Filter;

                case "INSTR":
                case "STRINGS.INSTR":
                    return BasicFunctions.InStr;

                case "INSTRREV":
                case "STRINGS.INSTRREV":
                    return BasicFunctions.InStrRev;

                case "MID":
                case "STRINGS.MID":
                    return BasicFunctions.Mid;

                case "REPLACE":
                case "STRINGS.REPLACE":
                    return BasicFunctions.Replace;

                case "SPLIT":
                case "STRINGS.SPLIT":
                    return BasicFunctions.Split;

                case "FORMATCURRENCY":
                case "STRINGS.FORMATCURRENCY":
                    return BasicFunctions.FormatCurrency;

                case "FORMATNUMBER":
                case "STRINGS.FORMATNUMBER":
                    return BasicFunctions.FormatNumber;

                case "FORMATPERCENT":
                case "STRINGS.FORMATPERCENT":
                    return BasicFunctions.FormatPercent;

                case "STRCOMP":
                case "STRINGS.STRCOMP":
                    return BasicFunctions.StrComp;

                case "STRCONV":
                case "STRINGS.STRCONV":
                    return BasicFunctions.StrConv;

                case "STRLIKE":
                case "STRINGS.STRLIKE":
                    return BasicFunctions.StrLike;

                // Null means no function with this name is registered here.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Holds the Array.IndexOf entry point exposed through the INDEXOF and ARRAY.INDEXOF names.
        /// </summary>
        private static class ArrayFunctions
        {
            /// <summary>
            /// Expects the array, then the value to find, then an optional start index, then an
            /// optional element count. It returns the Variant form of the int that Array.IndexOf
            /// gives.
            /// </summary>
            public static Variant IndexOf(Variant[] arguments)
            {
                int count = arguments.Length;
                // The two count checks run in order, so an empty list reports the first argument
                // and a one-item list reports the second. Both return an InvalidArgument error
                // Variant instead of throwing.
                if (count < 1)
                {
                    return Variant.CreateError("First argument of the Array.IndexOf function cannot be empty.", GrapeCity.Enterprise.Data.Expressions.Evaluation.ErrorCode.InvalidArgument, null);
                }
                if (count < 2)
                {
                    return Variant.CreateError("Second argument of the Array.IndexOf function cannot be empty.", GrapeCity.Enterprise.Data.Expressions.Evaluation.ErrorCode.InvalidArgument, null);
                }

                // The direct cast throws InvalidCastException if the unwrapped first argument is
                // not an Array, so this case is not turned into an error Variant.
                Array array = (Array)arguments[0].ToObject();
                object value = arguments[1].ToObject();
                // The branch is picked by argument count. Two arguments search the whole array,
                // three search from a start index, and four or more add a count; anything past the
                // fourth argument is ignored. For example, with {5, 7, 9, 7} and the value 7, two
                // arguments give 1 and a start of 2 gives 3.
                switch (count)
                {
                    case 2:
                        return new Variant(Array.IndexOf(array, value));
                    case 3:
                        // Converts with Variant's explicit int conversion. Unlike the
                        // four-argument branch, no error Variant is checked for here.
                        int startIndex = (int)arguments[2];
                        return new Variant(Array.IndexOf(array, value, startIndex));
                    default:
                        // ToIntVariant reports a failed conversion as an error Variant. That error
                        // is returned as the function's result, so a bad start or count is passed
                        // on to the caller and no search runs.
                        Variant start = arguments[2].ToIntVariant();
                        if (start.IsError)
                        {
                            return start;
                        }
                        Variant length = arguments[3].ToIntVariant();
                        if (length.IsError)
                        {
                            return length;
                        }
                        // Searches length elements beginning at start. With {5, 7, 9, 7}, the
                        // value 7, start 2 and length 2, only indices 2 and 3 are examined, which
                        // gives 3. With length 1 only index 2 is examined, and the result is not
                        // found.
                        return new Variant(Array.IndexOf(array, value, (int)start, (int)length));
                }
            }
        }

        /// <summary>
        /// The fields are static and not readonly. Each one is built once, when the class is first
        /// used, and the same instance is shared by every reader, so reassigning a field changes it
        /// for all later uses.
        /// </summary>
        private static class VbConstants
        {
            /// <summary>
            /// String constants wrap control-character strings directly. vbCrLf and vbNewLine both
            /// hold "\r\n".
            /// </summary>
            public static Variant vbBack = new Variant("\b");
            public static Variant vbCr = new Variant("\r");
            public static Variant vbCrLf = new Variant("\r\n");
            /// <summary>
            /// Enum-valued constants wrap VisualBasicReplacement enum members through
            /// Variant.FromObject, so the Variant carries the enum value itself rather than a plain
            /// string.
            /// </summary>
            public static Variant vbBinaryCompare = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod.Binary);
            public static Variant vbFalse = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.TriState.False);
            public static Variant vbFirstJan1 = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.FirstWeekOfYear.Jan1);
            public static Variant vbFirstFourDays = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.FirstWeekOfYear.FirstFourDays);
            public static Variant vbFirstFullWeek = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.FirstWeekOfYear.FirstFullWeek);
            public static Variant vbFriday = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.FirstDayOfWeek.Friday);
            public static Variant vbFormFeed = new Variant("\f");
            public static Variant vbGeneralDate = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.DateFormat.GeneralDate);
            public static Variant vbHiragana = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.VbStrConv.Hiragana);
            public static Variant vbKatakana = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.VbStrConv.Katakana);
            public static Variant vbLf = new Variant("\n");
            public static Variant vbLinguisticCasing = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.VbStrConv.LinguisticCasing);
            public static Variant vbLongDate = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.DateFormat.LongDate);
            public static Variant vbLongTime = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.DateFormat.LongTime);
            public static Variant vbLowerCase = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.VbStrConv.Lowercase);
            public static Variant vbMonday = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.FirstDayOfWeek.Monday);
            public static Variant vbNarrow = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.VbStrConv.Narrow);
            public static Variant vbNewLine = new Variant("\r\n");
            public static Variant vbNullChar = new Variant("\0");
            /// <summary>
            /// The cast picks the string constructor, so this Variant wraps a null string
            /// reference.
            /// </summary>
            public static Variant vbNullString = new Variant((string)null);
            public static Variant vbObjectError = new Variant(-2147221504);
            public static Variant vbProperCase = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.VbStrConv.ProperCase);
            public static Variant vbSaturday = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.FirstDayOfWeek.Saturday);
            public static Variant vbShortDate = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.DateFormat.ShortDate);
            public static Variant vbShortTime = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.DateFormat.ShortTime);
            public static Variant vbSimplifiedChinese = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.VbStrConv.SimplifiedChinese);
            public static Variant vbSunday = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.FirstDayOfWeek.Sunday);
            public static Variant vbTab = new Variant("\t");
            public static Variant vbTextCompare = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod.Text);
            public static Variant vbThursday = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.FirstDayOfWeek.Thursday);
            public static Variant vbTuesday = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.FirstDayOfWeek.Tuesday);
            public static Variant vbTraditionalChinese = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.VbStrConv.TraditionalChinese);
            public static Variant vbTrue = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.TriState.True);
            public static Variant vbUpperCase = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.VbStrConv.Uppercase);
            public static Variant vbUseDefault = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.TriState.UseDefault);
            /// <summary>
            /// vbUseSystem and vbUseSystemDayOfWeek both wrap a member named System, but from
            /// different enums, FirstWeekOfYear and FirstDayOfWeek. They are not interchangeable.
            /// </summary>
            public static Variant vbUseSystem = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.FirstWeekOfYear.System);
            public static Variant vbUseSystemDayOfWeek = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.FirstDayOfWeek.System);
            public static Variant vbVerticalTab = new Variant("\v");
            public static Variant vbWednesday = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.FirstDayOfWeek.Wednesday);
            public static Variant vbWide = Variant.FromObject(GrapeCity.Enterprise.Data.VisualBasicReplacement.VbStrConv.Wide);
        }

        private static partial class ConversionFunctions
        {
            /// <summary>
            /// Returns the short result widened to int, so the Variant carries an int rather than a
            /// short type. Every short value fits, so "123" becomes the int 123.
            /// </summary>
            public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant CShort(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant value)
            {
                GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant result;
                // String inputs go to the string overload of Conversion.CShort, and every other
                // type is unwrapped with ToObject and goes to the object overload.
                if (value.Type == GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.String)
                {
                    // The (string) cast uses Variant's explicit string conversion to get the text
                    // passed to the string overload.
                    result = new Variant((int)GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CShort((string)value));
                }
                else
                {
                    result = new Variant((int)GrapeCity.Enterprise.Data.VisualBasicReplacement.Conversion.CShort(value.ToObject()));
                }
                return result;
            }
        }
    }
}
