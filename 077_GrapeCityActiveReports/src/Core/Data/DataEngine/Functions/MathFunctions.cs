/*
 * Resolves identifiers in expressions to built-in values. GetConst turns a constant name into a
 * fixed Variant, while GetProperty turns a property name into a delegate that produces a Variant
 * each time it is called. Both upper-case the name with invariant rules and match it against a
 * bare form and one or more qualified forms, so "pi", "Math.PI" and "System.Math.Pi" all reach the
 * same case. An unmatched name yields Variant.Null from GetConst and null from GetProperty. The
 * values themselves come from MathFunctions2, MathFunctions3, VbConstants and DateTimeFunctions.
 */
using System;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Data.DataEngine.Functions
{
    internal static partial class MathFunctions
    {
        /// <summary>
        /// Returns the Variant for a named constant. The name must not be null, since
        /// ToUpperInvariant is called on it directly.
        /// </summary>
        public static Variant GetConst(string name)
        {
            // Invariant upper-casing keeps the match independent of culture: under a Turkish
            // culture, ToUpper would turn the "i" of "pi" into a dotted capital and miss the "PI"
            // case. For example, "Math.Pi" becomes "MATH.PI" and hits the second label below.
            switch (name.ToUpperInvariant()) {
                // Stacked labels share one result, so each constant is reachable under every
                // listed spelling. Adding an alias only needs another case label.
                case "PI":
                case "MATH.PI":
                case "SYSTEM.MATH.PI":
                    return MathFunctions2.PI;

                // E takes the same three spellings as PI: bare, with the MATH. prefix, or with the
                // SYSTEM.MATH. prefix.
                case "E":
                case "MATH.E":
                case "SYSTEM.MATH.E":
                    return MathFunctions2.EulerNumber;

                // The VB constants accept only the bare name and the CONSTANTS. prefix. There is
                // no further qualified form as there is for PI and E, so a name such as
                // "X.Constants.vbTab" falls through to Variant.Null.
                case "VBBACK":
                case "CONSTANTS.VBBACK":
                    return VbConstants.vbBack;

                case "VBCR":
                case "CONSTANTS.VBCR":
                    return VbConstants.vbCr;

                case "VBCRLF":
                case "CONSTANTS.VBCRLF":
                    return VbConstants.vbCrLf;

                case "VBBINARYCOMPARE":
                case "CONSTANTS.VBBINARYCOMPARE":
                    return VbConstants.vbBinaryCompare;

                case "VBFALSE":
                case "CONSTANTS.VBFALSE":
                    return VbConstants.vbFalse;

                case "VBFIRSTJAN1":
                case "CONSTANTS.VBFIRSTJAN1":
                    return VbConstants.vbFirstJan1;

                case "VBFIRSTFOURDAYS":
                case "CONSTANTS.VBFIRSTFOURDAYS":
                    return VbConstants.vbFirstFourDays;

                case "VBFIRSTFULLWEEK":
                case "CONSTANTS.VBFIRSTFULLWEEK":
                    return VbConstants.vbFirstFullWeek;

                case "VBFRIDAY":
                case "CONSTANTS.VBFRIDAY":
                    return VbConstants.vbFriday;

                case "VBFORMFEED":
                case "CONSTANTS.VBFORMFEED":
                    return VbConstants.vbFormFeed;

                case "VBGENERALDATE":
                case "CONSTANTS.VBGENERALDATE":
                    return VbConstants.vbGeneralDate;

                case "VBHIRAGANA":
                case "CONSTANTS.VBHIRAGANA":
                    return VbConstants.vbHiragana;

                case "VBKATAKANA":
                case "CONSTANTS.VBKATAKANA":
                    return VbConstants.vbKatakana;

                case "VBLF":
                case "CONSTANTS.VBLF":
                    return VbConstants.vbLf;

                case "VBLINGUISTICCASING":
                case "CONSTANTS.VBLINGUISTICCASING":
                    return VbConstants.vbLinguisticCasing;

                case "VBLONGDATE":
                case "CONSTANTS.VBLONGDATE":
                    return VbConstants.vbLongDate;

                case "VBLONGTIME":
                case "CONSTANTS.VBLONGTIME":
                    return VbConstants.vbLongTime;

                case "VBLOWERCASE":
                case "CONSTANTS.VBLOWERCASE":
                    return VbConstants.vbLowerCase;

                case "VBMONDAY":
                case "CONSTANTS.VBMONDAY":
                    return VbConstants.vbMonday;

                case "VBNARROW":
                case "CONSTANTS.VBNARROW":
                    return VbConstants.vbNarrow;

                case "VBNEWLINE":
                case "CONSTANTS.VBNEWLINE":
                    return VbConstants.vbNewLine;

                case "VBNULLCHAR":
                case "CONSTANTS.VBNULLCHAR":
                    return VbConstants.vbNullChar;

                case "VBNULLSTRING":
                case "CONSTANTS.VBNULLSTRING":
                    return VbConstants.vbNullString;

                case "VBOBJECTERROR":
                case "CONSTANTS.VBOBJECTERROR":
                    return VbConstants.vbObjectError;

                case "VBPROPERCASE":
                case "CONSTANTS.VBPROPERCASE":
                    return VbConstants.vbProperCase;

                case "VBSATURDAY":
                case "CONSTANTS.VBSATURDAY":
                    return VbConstants.vbSaturday;

                case "VBSHORTDATE":
                case "CONSTANTS.VBSHORTDATE":
                    return VbConstants.vbShortDate;

                case "VBSHORTTIME":
                case "CONSTANTS.VBSHORTTIME":
                    return VbConstants.vbShortTime;

                case "VBSIMPLIFIEDCHINESE":
                case "CONSTANTS.VBSIMPLIFIEDCHINESE":
                    return VbConstants.vbSimplifiedChinese;

                case "VBSUNDAY":
                case "CONSTANTS.VBSUNDAY":
                    return VbConstants.vbSunday;

                case "VBTAB":
                case "CONSTANTS.VBTAB":
                    return VbConstants.vbTab;

                case "VBTEXTCOMPARE":
                case "CONSTANTS.VBTEXTCOMPARE":
                    return VbConstants.vbTextCompare;

                case "VBTHURSDAY":
                case "CONSTANTS.VBTHURSDAY":
                    return VbConstants.vbThursday;

                case "VBTUESDAY":
                case "CONSTANTS.VBTUESDAY":
                    return VbConstants.vbTuesday;

                case "VBTRADITIONALCHINESE":
                case "CONSTANTS.VBTRADITIONALCHINESE":
                    return VbConstants.vbTraditionalChinese;

                case "VBTRUE":
                case "CONSTANTS.VBTRUE":
                    return VbConstants.vbTrue;

                case "VBUPPERCASE":
                case "CONSTANTS.VBUPPERCASE":
                    return VbConstants.vbUpperCase;

                case "VBUSEDEFAULT":
                case "CONSTANTS.VBUSEDEFAULT":
                    return VbConstants.vbUseDefault;

                case "VBUSESYSTEM":
                case "CONSTANTS.VBUSESYSTEM":
                    return VbConstants.vbUseSystem;

                case "VBUSESYSTEMDAYOFWEEK":
                case "CONSTANTS.VBUSESYSTEMDAYOFWEEK":
                    return VbConstants.vbUseSystemDayOfWeek;

                case "VBVERTICALTAB":
                case "CONSTANTS.VBVERTICALTAB":
                    return VbConstants.vbVerticalTab;

                case "VBWEDNESDAY":
                case "CONSTANTS.VBWEDNESDAY":
                    return VbConstants.vbWednesday;

                case "VBWIDE":
                case "CONSTANTS.VBWIDE":
                    return VbConstants.vbWide;

            }

            // Reached for any name not listed above, including an empty string.
            return Variant.Null;
        }

        /// <summary>
        /// Each return converts a method group to a Func&lt;Variant&gt; instead of calling it. The
        /// value is computed only when the caller invokes the delegate, and it is computed again on
        /// every invocation, so the result is not fixed at lookup time.
        /// </summary>
        public static Func<Variant> GetProperty(string name)
        {
            // Uses the same invariant upper-casing as GetConst. The qualified forms use the
            // DATEANDTIME. prefix for the date-time members and the VBMATH. prefix for RND.
            switch (name.ToUpperInvariant())
            {
                // Only a delegate to a parameterless DateTimeFunctions method is created here;
                // that method does not run during the lookup.
                case "DATESTRING":
                case "DATEANDTIME.DATESTRING":
                    return DateTimeFunctions.DateString;

                case "NOW":
                case "DATEANDTIME.NOW":
                    return DateTimeFunctions.Now;

                case "TODAY":
                case "DATEANDTIME.TODAY":
                    return DateTimeFunctions.Today;

                case "TIMER":
                case "DATEANDTIME.TIMER":
                    return DateTimeFunctions.Timer;

                case "TIMEOFDAY":
                case "DATEANDTIME.TIMEOFDAY":
                    return DateTimeFunctions.TimeOfDay;

                case "TIMESTRING":
                case "DATEANDTIME.TIMESTRING":
                    return DateTimeFunctions.TimeString;

                // RND is resolved here rather than through GetConst, so each invocation of the
                // returned delegate calls MathFunctions3.Rnd again instead of reusing one stored
                // value.
                case "RND":
                case "VBMATH.RND":
                    return MathFunctions3.Rnd;
            }

            // Null, not Variant.Null, marks an unknown property name. A caller must check the
            // delegate before invoking it, or it will get a NullReferenceException.
            return null;
        }
    }
}
