/*
 * Adapts date, inspection, choice and math functions to the expression engine's Variant type. Most
 * public static methods unwrap their Variant arguments by cast or ToObject, call a DateAndTime,
 * Information, Interaction or Math routine, and wrap the result back into a Variant. Variant[]
 * overloads throw ArgumentException below a minimum element count. The fixed-position Variant[]
 * overloads fill trailing optional settings with fixed defaults and ignore extra elements. The
 * math functions switch on the Variant's Type tag to pick the numeric overload, so the result type
 * follows the input type. The nested classes share no state.
 */
using System;
using System.Data;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.VisualBasicReplacement;

namespace GrapeCity.Data.DataEngine.Functions
{
    internal partial class ExpressionFunctions
    {
        #region Date and Time Functions
        private static partial class DateFunctions
        {
            /// <summary>
            /// The second argument's boxed value is cast straight to FirstDayOfWeek, so it must
            /// unbox to that enum or an InvalidCastException is thrown. No default start day is
            /// supplied here.
            /// </summary>
            public static Variant Weekday(Variant v0, Variant v1)
            {
                return new Variant(DateAndTime.Weekday((DateTime)v0, (FirstDayOfWeek)v1.ToObject()));
            }
            /// <summary>
            /// The one-argument form always requests the full name (abbreviate false) and uses
            /// FirstDayOfWeek.System as the start day.
            /// </summary>
            public static Variant WeekdayName(Variant v0)
            {
                return new Variant(DateAndTime.WeekdayName((int)v0, false, FirstDayOfWeek.System));
            }
            /// <summary>
            /// The second argument selects abbreviation, but the start day stays
            /// FirstDayOfWeek.System. A caller needing another start day must use the array form.
            /// </summary>
            public static Variant WeekdayName(Variant v0, Variant v1)
            {
                return new Variant(DateAndTime.WeekdayName((int)v0, (bool)v1, FirstDayOfWeek.System));
            }
            public static Variant WeekdayName(Variant[] v)
            {
                // The order is weekday number, abbreviate flag, start day. Fewer than three
                // elements throws, and elements after index 2 are ignored.
                if (v.Length < 3) throw new ArgumentException("Wrong arguments count");
                int weekday = (int)v[0];
                bool abbreviate = (bool)v[1];
                FirstDayOfWeek firstDayOfWeek = (FirstDayOfWeek)v[2].ToObject();
                return new Variant(DateAndTime.WeekdayName(weekday, abbreviate, firstDayOfWeek));
            }
            public static Variant Year(Variant v0)
            {
                return new Variant(DateAndTime.Year((DateTime)v0));
            }
            /// <summary>
            /// The interval may be an enum or a string, and the Variant's Type tag picks the path.
            /// The enum path converts the date to DateTime before the call. The string path passes
            /// the raw boxed object, leaving its conversion to DateAndTime.DateAdd. Only v[0]
            /// through v[2] are read.
            /// </summary>
            public static Variant DateAdd(Variant[] v)
            {
                if (v.Length < 3) throw new ArgumentException("Wrong arguments count");
                if (v[0].Type == VariantType.Enum)
                {
                    DateInterval dateIntervalEnum = (DateInterval)v[0].ToObject();
                    // The amount is always converted to Double, so an integer count such as 3
                    // arrives as 3.0.
                    Double number = (Double)v[1];
                    DateTime dateValue = (DateTime)v[2];
                    return new Variant(DateAndTime.DateAdd(dateIntervalEnum, number, dateValue));
                }

                // Every Type other than Enum is treated as a string interval here.
                string interval = (string)v[0];
                Double numberObj = (Double)v[1];
                object dateValueObj = v[2].ToObject();
                return new Variant(DateAndTime.DateAdd(interval, numberObj, dateValueObj));
            }
            /// <summary>
            /// Takes three to five arguments: interval, two dates, then optional start-of-week and
            /// first-week-of-year settings. Missing settings default to FirstDayOfWeek.Sunday and
            /// FirstWeekOfYear.Jan1. For example, four elements take the start day from v[3] and
            /// use Jan1. Elements past index 4 are ignored.
            /// </summary>
            public static Variant DateDiff(Variant[] v)
            {
                if (v.Length < 3) throw new ArgumentException("Wrong arguments count");
                // The enum and string branches mirror each other. The enum branch casts both dates
                // to DateTime, while the string branch hands the boxed objects through unchanged.
                if (v[0].Type == VariantType.Enum)
                {
                    DateInterval dateIntervalEnum = (DateInterval)v[0].ToObject();
                    DateTime dateVal1 = (DateTime)v[1];
                    DateTime dateVal2 = (DateTime)v[2];
                    if (v.Length == 3)
                        return new Variant(DateAndTime.DateDiff(dateIntervalEnum, dateVal1, dateVal2, FirstDayOfWeek.Sunday, FirstWeekOfYear.Jan1));
                    FirstDayOfWeek firstDOW = (FirstDayOfWeek)v[3].ToObject();
                    if (v.Length == 4)
                        return new Variant(DateAndTime.DateDiff(dateIntervalEnum, dateVal1, dateVal2, firstDOW, FirstWeekOfYear.Jan1));
                    FirstWeekOfYear firstWOY = (FirstWeekOfYear)v[4].ToObject();
                    return new Variant(DateAndTime.DateDiff(dateIntervalEnum, dateVal1, dateVal2, firstDOW, firstWOY));
                }

                string interval = (string)v[0];
                object date1 = v[1].ToObject();
                object date2 = v[2].ToObject();
                if (v.Length == 3)
                    return new Variant(DateAndTime.DateDiff(interval, date1, date2, FirstDayOfWeek.Sunday, FirstWeekOfYear.Jan1));
                FirstDayOfWeek fdow = (FirstDayOfWeek)v[3].ToObject();
                if (v.Length == 4)
                    return new Variant(DateAndTime.DateDiff(interval, date1, date2, fdow, FirstWeekOfYear.Jan1));
                FirstWeekOfYear fwoy = (FirstWeekOfYear)v[4].ToObject();
                return new Variant(DateAndTime.DateDiff(interval, date1, date2, fdow, fwoy));
            }
            /// <summary>
            /// A String-typed first argument selects the string-interval overload. Every other Type
            /// is unboxed as a DateInterval, which throws if the value is not one. Both paths fix
            /// the start day to Sunday and the first week to Jan1.
            /// </summary>
            public static Variant DatePart(Variant v0, Variant v1)
            {
                if (v0.Type == VariantType.String)
                   return new Variant(DateAndTime.DatePart((string)v0,  v1.ToObject(), FirstDayOfWeek.Sunday, FirstWeekOfYear.Jan1));
                
                DateInterval dateIntervalEnum = (DateInterval)v0.ToObject();
                DateTime dateVal = (DateTime)v1;
                return new Variant(DateAndTime.DatePart(dateIntervalEnum, dateVal, FirstDayOfWeek.Sunday, FirstWeekOfYear.Jan1));                
            }
            /// <summary>
            /// Unlike the DateDiff array form, this one requires the start day at index 2, so the
            /// minimum is interval, date and start day. A fourth element sets the first week of
            /// year, otherwise Jan1 is used. Later elements are ignored.
            /// </summary>
            public static Variant DatePart(Variant[] v)
            {
                if (v.Length < 3) throw new ArgumentException("Wrong arguments count");
                if (v[0].Type == VariantType.String) //interval is String type
                {
                    string interval = (string)v[0];
                    object  dateVal = v[1].ToObject();
                    FirstDayOfWeek firstDOW = (FirstDayOfWeek)v[2].ToObject();
                    if (v.Length == 3)
                        return new Variant(DateAndTime.DatePart(interval, dateVal, firstDOW, FirstWeekOfYear.Jan1));
                    FirstWeekOfYear firstWOY = (FirstWeekOfYear)v[3].ToObject();
                    return new Variant(DateAndTime.DatePart(interval, dateVal, firstDOW, firstWOY));
                }
                else
                {
                    DateInterval dateIntervalEnum = (DateInterval)v[0].ToObject();
                    DateTime dateVal = (DateTime)v[1];
                    FirstDayOfWeek firstDOW = (FirstDayOfWeek)v[2].ToObject();
                    if (v.Length == 3)
                        return new Variant(DateAndTime.DatePart(dateIntervalEnum, dateVal, firstDOW, FirstWeekOfYear.Jan1));
                    FirstWeekOfYear firstWOY = (FirstWeekOfYear)v[3].ToObject();
                    return new Variant(DateAndTime.DatePart(dateIntervalEnum, dateVal, firstDOW, firstWOY));                    
                }
            }            
        }
        #endregion
        #region Inspection Functions
        /// <summary>
        /// Each test unwraps its argument with ToObject and wraps the Information result in a new
        /// Variant. No Type switching is done here.
        /// </summary>
        private static class InformationFunctions
        {
            public static Variant IsArray(Variant v0)
            {
                return new Variant(Information.IsArray(v0.ToObject()));
            }
            public static Variant IsDate(Variant v0)
            {
                return new Variant(Information.IsDate(v0.ToObject()));
            }
            public static Variant IsNothing(Variant v0)
            {
                return new Variant(Information.IsNothing(v0.ToObject()));
            }
            public static Variant IsNumeric(Variant v0)
            {
                return new Variant(Information.IsNumeric(v0.ToObject()));
            }
            public static Variant IsError(Variant v0)
            {
                return new Variant(Information.IsError(v0.ToObject()));
            }
            public static Variant IsDBNull(Variant v0)
            {
                return new Variant(Information.IsDBNull(v0.ToObject()));
            }
        }
        #endregion
        #region Interaction Functions
        private static class InteractionFunctions
        {            
            /// <summary>
            /// This form passes a single choice object, and the index is converted to Double before
            /// the call.
            /// </summary>
            public static Variant Choose(Variant v0, Variant v1)
            {
                return Variant.FromObject(Interaction.Choose((Double)v0,v1.ToObject()));
            }
            public static Variant Choose(Variant[] v)
            {
                // Needs an index plus at least two choices.
                if (v.Length < 3) throw new ArgumentException("Wrong arguments count");
                Double index = (Double)v[0];
                // MIN_ARGS skips the index slot. With four elements, ChoiceList gets v[1], v[2]
                // and v[3] at positions 0 to 2, keeping their order.
                int MIN_ARGS = 1;
                object[] ChoiceList = new object[v.Length - MIN_ARGS];
                for (int i = 0; i < ChoiceList.Length; ++i)
                {
                    ChoiceList[i] = v[i + MIN_ARGS].ToObject();
                }
                // FromObject wraps whatever object comes back, so the result's Variant type
                // follows the returned object rather than being fixed.
                return Variant.FromObject(Interaction.Choose(index, ChoiceList));
            }
            public static Variant IIf(Variant[] v)
            {
                // Only v[0] to v[2] are read.
                if (v.Length<3) throw new ArgumentException("Wrong arguments count");
                bool Expression = (bool)v[0];
                // Both parts are unwrapped before the call because they arrive as already-computed
                // Variants. The selection itself is left to Interaction.IIf.
                object TruePart = v[1].ToObject();
                object FalsePart = v[2].ToObject();
                return Variant.FromObject(Interaction.IIf(Expression, TruePart, FalsePart));                                    
            }
            public static Variant Switch(Variant v0)
            {
                // The single argument must hold an object[]; anything else makes this cast throw
                // InvalidCastException.
                return Variant.FromObject(Interaction.Switch((object[])v0.ToObject()));
            }
            public static Variant Partition(Variant[] v)
            {
                // Needs four values in the order number, start, stop, interval, each converted to
                // int. Extra elements are ignored.
                if (v.Length<4) throw new ArgumentException("Wrong arguments count");
                int Number = (int)v[0];
                int start = (int)v[1];
                int stop = (int)v[2];
                int interval = (int)v[3];
                return new Variant(Interaction.Partition(Number, start, stop, interval));                                
            }
        }
        #endregion
        #region Math Functions
        private static partial class MathFunctions
        {
            /// <summary>
            /// Boolean is returned as the same Variant, unchanged, and unlisted types fall through
            /// to Double. Math.Abs throws OverflowException for int.MinValue and long.MinValue,
            /// since their magnitude has no positive counterpart in the same type.
            /// </summary>
            public static Variant Abs(Variant v0)
            {
                switch (v0.Type)
                {
                    case VariantType.Int32: return new Variant(Math.Abs((int)v0));
                    case VariantType.Int64: return new Variant(Math.Abs((long)v0));
                    case VariantType.Boolean: return v0;
                    case VariantType.Single: return new Variant(Math.Abs((float)v0));
                    case VariantType.Double: return new Variant(Math.Abs((Double)v0));
                    case VariantType.Decimal: return new Variant(Math.Abs((decimal)v0));
                    default: return new Variant(Math.Abs((Double)v0));
                }
            }
            /// <summary>
            /// Integral and Boolean values are already whole, so the same Variant comes back.
            /// Single is widened to Double, so Floor of a Single yields a Double-typed result,
            /// while Decimal keeps decimal precision.
            /// </summary>
            public static Variant Floor(Variant v)
            {
                switch (v.Type)
                {
                    case VariantType.Int32:
                    case VariantType.Int64:
                    case VariantType.Boolean:
                        return v;
                    case VariantType.Single: return new Variant(Math.Floor((Double)v));
                    case VariantType.Double: return new Variant(Math.Floor((Double)v));
                    case VariantType.Decimal: return new Variant(Math.Floor((decimal)v));
                    default: return new Variant(Math.Floor((Double)v));
                }
            }
            /// <summary>
            /// Boolean always gives 1, whatever its value. Math.Sign throws ArithmeticException for
            /// NaN in both the float and double overloads.
            /// </summary>
            public static Variant Sign(Variant v0)
            {
                switch (v0.Type)
                {
                    case VariantType.Int32: return new Variant(Math.Sign((int)v0));
                    case VariantType.Int64: return new Variant(Math.Sign((long)v0));
                    case VariantType.Boolean: return new Variant(1);
                    case VariantType.Single: return new Variant(Math.Sign((float)v0));
                    case VariantType.Double: return new Variant(Math.Sign((Double)v0));
                    case VariantType.Decimal: return new Variant(Math.Sign((decimal)v0));
                    default: return new Variant(Math.Sign((Double)v0));
                }
            }
            /// <summary>
            /// There is no integer passthrough here. Int32, Int64 and Boolean take the default path
            /// through Double, so Ceiling of 5 yields a Double 5.0.
            /// </summary>
            public static Variant Ceiling(Variant v0)
            {
                switch (v0.Type)
                {
                    case VariantType.Single:
                    case VariantType.Double:
                        return new Variant(Math.Ceiling((Double)v0));
                    case VariantType.Decimal: return new Variant(Math.Ceiling((decimal)v0));
                    default: return new Variant(Math.Ceiling((Double)v0));
                }
            }
            /// <summary>
            /// Math.Round without a mode rounds midpoints to even, so 2.5 gives 2 and 3.5 gives 4.
            /// Integers go through Double, as in Ceiling.
            /// </summary>
            public static Variant Round(Variant v0)
            {
                switch (v0.Type)
                {
                    case VariantType.Single:
                    case VariantType.Double:
                        return new Variant(Math.Round((Double)v0));
                    case VariantType.Decimal: return new Variant(Math.Round((decimal)v0));
                    default: return new Variant(Math.Round((Double)v0));
                }
            }
            /// <summary>
            /// Only a Double or Decimal value paired with an Int32 digit count keeps its own path.
            /// Any other pair is converted to Double and int, so a Decimal with Int64 digits loses
            /// decimal precision. Math.Round throws ArgumentOutOfRangeException when digits is
            /// outside 0 to 15 for double or 0 to 28 for decimal.
            /// </summary>
            public static Variant Round(Variant v0, Variant v1)
            {
                if (v0.Type == VariantType.Double && v1.Type == VariantType.Int32)
                    return new Variant(Math.Round((Double)v0,(int)v1));

                if (v0.Type == VariantType.Decimal)
                    if (v1.Type == VariantType.Int32)
                        return new Variant(Math.Round((decimal)v0, (int)v1));

                return new Variant(Math.Round((Double)v0, (int)v1));
            }
            /// <summary>
            /// Drops the fractional part toward zero, so -2.7 gives -2. Integers again go through
            /// Double.
            /// </summary>
            public static Variant Truncate(Variant v0)
            {
                switch (v0.Type)
                {
                    case VariantType.Single:
                    case VariantType.Double:
                        return new Variant(Math.Truncate((Double)v0));
                    case VariantType.Decimal: return new Variant(Math.Truncate((decimal)v0));
                    default: return new Variant(Math.Truncate((Double)v0));
                }
            }
            /// <summary>
            /// True for the types that Max and Min must not narrow to int. Boolean and Int32 are
            /// not listed, so Int32 paired with Boolean stays on the int path.
            /// </summary>
            private static bool IsWiderThanInt32(Variant v)
            {
                return v.Type == VariantType.Int64 || v.Type == VariantType.Single || v.Type == VariantType.Double || v.Type == VariantType.Decimal;
            }
            /// <summary>
            /// The checks run in priority order. If either operand is Int32, both are cast to int,
            /// unless the other is Int64, Single, Double or Decimal, which is then compared in its own type.
            /// Int64 comes next, then Boolean, which compares as UInt64, then Single,
            /// Double and Decimal.
            /// </summary>
            public static Variant Max(Variant v0, Variant v1)
            {
                // Int32 with Boolean compares as int, and Int32 with Int64 reaches the Int64
                // branch. Int32 with Double passes the Boolean and Single checks and lands on the
                // Double branch. Boolean with Double hits the UInt64 branch before Single or
                // Double are checked.
                if ((v0.Type == VariantType.Int32 || v1.Type == VariantType.Int32) && !IsWiderThanInt32(v0) && !IsWiderThanInt32(v1))
                    return new Variant(Math.Max((int)v0, (int)v1));
                if (v0.Type == VariantType.Int64 || v1.Type == VariantType.Int64)
                    return new Variant(Math.Max((Int64)v0, (Int64)v1));
                if (v0.Type == VariantType.Boolean || v1.Type == VariantType.Boolean)
                    return new Variant(Math.Max((UInt64)v0, (UInt64)v1));
                if (v0.Type == VariantType.Single || v1.Type == VariantType.Single)
                    return new Variant(Math.Max((Single)v0, (Single)v1));
                // Double is tested before Decimal, so a Double paired with a Decimal is compared
                // as Double.
                if (v0.Type == VariantType.Double || v1.Type == VariantType.Double)
                    return new Variant(Math.Max((Double)v0, (Double)v1));
                // Two operands of none of the listed types, such as two strings, reach the final
                // Double comparison.
                if (v0.Type == VariantType.Decimal || v1.Type == VariantType.Decimal)
                    return new Variant(Math.Max((decimal)v0, (decimal)v1));
                else
                    return new Variant(Math.Max((Double)v0, (Double)v1));
            }
            /// <summary>
            /// Same type priority as Max: an Int32 operand forces both values to int unless the
            /// other operand is Int64, Single, Double or Decimal.
            /// </summary>
            public static Variant Min(Variant v0, Variant v1)
            {
                if ((v0.Type == VariantType.Int32 || v1.Type == VariantType.Int32) && !IsWiderThanInt32(v0) && !IsWiderThanInt32(v1))
                    return new Variant(Math.Min((int)v0, (int)v1));
                // Int64 mixed with Double or Decimal compares as Int64, since this branch is
                // reached first. The result is then an Int64-typed Variant.
                if (v0.Type == VariantType.Int64 || v1.Type == VariantType.Int64)
                    return new Variant(Math.Min((Int64)v0, (Int64)v1));
                if (v0.Type == VariantType.Boolean || v1.Type == VariantType.Boolean)
                    return new Variant(Math.Min((UInt64)v0, (UInt64)v1));
                if (v0.Type == VariantType.Single || v1.Type == VariantType.Single)
                    return new Variant(Math.Min((Single)v0, (Single)v1));
                if (v0.Type == VariantType.Double || v1.Type == VariantType.Double)
                    return new Variant(Math.Min((Double)v0, (Double)v1));
                if (v0.Type == VariantType.Decimal || v1.Type == VariantType.Decimal)
                    return new Variant(Math.Min((decimal)v0, (decimal)v1));
                else
                    return new Variant(Math.Min((Double)v0, (Double)v1));
            }
            /// <summary>
            /// Acos and Asin return NaN for inputs outside -1 to 1. All trigonometric results here
            /// are in radians.
            /// </summary>
            public static Variant Acos(Variant v0)
            {
                return new Variant(Math.Acos((Double)v0));
            }
            public static Variant Asin(Variant v0)
            {
                return new Variant(Math.Asin((Double)v0));
            }
            public static Variant Atan(Variant v0)
            {
                return new Variant(Math.Atan((Double)v0));
            }
            /// <summary>
            /// v0 is the y coordinate and v1 the x coordinate, matching Math.Atan2(y, x). For
            /// example, (1, 1) gives π/4 and (1, -1) gives 3π/4.
            /// </summary>
            public static Variant Atan2(Variant v0, Variant v1)
            {
                return new Variant(Math.Atan2((Double)v0, (Double)v1));
            }
            /// <summary>
            /// The argument is taken as an angle in radians, so Cos of π returns -1.
            /// </summary>
            public static Variant Cos(Variant v0)
            {
                return new Variant(Math.Cos((Double)v0));
            }
        }
        #endregion
    }
}
