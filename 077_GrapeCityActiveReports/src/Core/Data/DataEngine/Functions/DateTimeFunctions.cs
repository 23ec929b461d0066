/*
 * Implements the date functions of the expression engine. Each function unpacks its Variant
 * arguments, picks an overload of the DateAndTime helpers and wraps the result back into a
 * Variant. An interval that is an Enum Variant is cast to DateInterval, and the dates are then
 * converted to DateTime; a string interval passes the dates on as plain objects. Week settings
 * that the argument array is too short to supply default to FirstDayOfWeek.Sunday and
 * FirstWeekOfYear.Jan1.
 */
using System;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.VisualBasicReplacement;

namespace GrapeCity.ActiveReports.Core.Data.DataEngine.Functions
{
    internal static partial class MathFunctions
    {
        private static partial class DateTimeFunctions
        {
            /// <summary>
            /// Passes the DateAndTime.Year method group to ExtractDatePart, which is declared
            /// elsewhere in the partial class; v0 itself is not inspected here.
            /// </summary>
            public static Variant Year(Variant v0)
            {
                return ExtractDatePart(v0, DateAndTime.Year);
            }

            public static Variant DateAdd(Variant[] v)
            {
                // Interval, number and date are all required; elements after v[2] are never read.
                if (v.Length < 3)
                {
                    throw new ArgumentException("Wrong arguments count");
                }
                // An Enum interval selects the DateInterval overload and forces v[2] to DateTime;
                // any other type takes the string branch, where v[2] is passed on unconverted as
                // an object.
                if (v[0].Type == VariantType.Enum)
                {
                    var interval = (DateInterval)v[0].ToObject();
                    var number = (double)v[1];
                    var dateValue = (DateTime)v[2];
                    return new Variant(DateAndTime.DateAdd(interval, number, dateValue));
                }
                else
                {
                    var interval = (string)v[0];
                    var number = (double)v[1];
                    var dateValue = v[2].ToObject();
                    return new Variant(DateAndTime.DateAdd(interval, number, dateValue));
                }
            }

            public static Variant DateDiff(Variant[] v)
            {
                // Three arguments are required; v[3] and v[4] are optional week settings, and
                // anything after v[4] is ignored.
                if (v.Length < 3)
                {
                    throw new ArgumentException("Wrong arguments count");
                }
                if (v[0].Type == VariantType.Enum)
                {
                    var interval = (DateInterval)v[0].ToObject();
                    var date1 = (DateTime)v[1];
                    var date2 = (DateTime)v[2];
                    // The array length decides which defaults apply. With 3 elements both week
                    // settings default. With 4, only FirstWeekOfYear stays Jan1. With 5 or more,
                    // v[3] and v[4] are both used.
                    if (v.Length == 3)
                    {
                        return new Variant(DateAndTime.DateDiff(interval, date1, date2, FirstDayOfWeek.Sunday, FirstWeekOfYear.Jan1));
                    }
                    var dayOfWeek = (FirstDayOfWeek)v[3].ToObject();
                    if (v.Length == 4)
                    {
                        return new Variant(DateAndTime.DateDiff(interval, date1, date2, dayOfWeek, FirstWeekOfYear.Jan1));
                    }
                    var weekOfYear = (FirstWeekOfYear)v[4].ToObject();
                    return new Variant(DateAndTime.DateDiff(interval, date1, date2, dayOfWeek, weekOfYear));
                }
                else
                {
                    var interval = (string)v[0];
                    // Unlike the Enum branch, the dates stay as objects here, and their conversion
                    // is left to the string overload of DateDiff.
                    var date1 = v[1].ToObject();
                    var date2 = v[2].ToObject();
                    if (v.Length == 3)
                    {
                        return new Variant(DateAndTime.DateDiff(interval, date1, date2, FirstDayOfWeek.Sunday, FirstWeekOfYear.Jan1));
                    }
                    var dayOfWeek = (FirstDayOfWeek)v[3].ToObject();
                    if (v.Length == 4)
                    {
                        return new Variant(DateAndTime.DateDiff(interval, date1, date2, dayOfWeek, FirstWeekOfYear.Jan1));
                    }
                    var weekOfYear = (FirstWeekOfYear)v[4].ToObject();
                    return new Variant(DateAndTime.DateDiff(interval, date1, date2, dayOfWeek, weekOfYear));
                }
            }

            public static Variant DatePart(Variant v0, Variant v1)
            {
                // Only a String interval takes the string overload; every other type, not just
                // Enum, falls to the else branch and is cast to DateInterval. In this two-argument
                // form both week settings are fixed at Sunday and Jan1.
                if (v0.Type == VariantType.String)
                {
                    return new Variant(DateAndTime.DatePart((string)v0, v1.ToObject(), FirstDayOfWeek.Sunday, FirstWeekOfYear.Jan1));
                }
                else
                {
                    var interval = (DateInterval)v0.ToObject();
                    var dateValue = (DateTime)v1;
                    return new Variant(DateAndTime.DatePart(interval, dateValue, FirstDayOfWeek.Sunday, FirstWeekOfYear.Jan1));
                }
            }

            public static Variant DatePart(Variant[] v)
            {
                // This overload needs the first day of week at v[2], so it requires at least 3
                // elements; an interval and date alone go to the two-argument DatePart.
                if (v.Length < 3)
                {
                    throw new ArgumentException("Wrong arguments count");
                }
                if (v[0].Type == VariantType.String)
                {
                    var interval = (string)v[0];
                    var dateValue = v[1].ToObject();
                    var firstDayOfWeek = (FirstDayOfWeek)v[2].ToObject();
                    // With exactly 3 elements FirstWeekOfYear falls back to Jan1; with 4 or more,
                    // v[3] supplies it and later elements are ignored.
                    if (v.Length == 3)
                    {
                        return new Variant(DateAndTime.DatePart(interval, dateValue, firstDayOfWeek, FirstWeekOfYear.Jan1));
                    }
                    var firstWeekOfYear = (FirstWeekOfYear)v[3].ToObject();
                    return new Variant(DateAndTime.DatePart(interval, dateValue, firstDayOfWeek, firstWeekOfYear));
                }
                else
                {
                    var interval = (DateInterval)v[0].ToObject();
                    var dateValue = (DateTime)v[1];
                    var firstDayOfWeek = (FirstDayOfWeek)v[2].ToObject();
                    if (v.Length == 3)
                    {
                        return new Variant(DateAndTime.DatePart(interval, dateValue, firstDayOfWeek, FirstWeekOfYear.Jan1));
                    }
                    var firstWeekOfYear = (FirstWeekOfYear)v[3].ToObject();
                    return new Variant(DateAndTime.DatePart(interval, dateValue, firstDayOfWeek, firstWeekOfYear));
                }
            }
        }
    }
}
