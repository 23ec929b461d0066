/*
 * Converts Variant arguments into plain CLR values, forwards them to the Interaction, Math,
 * DateAndTime and Information helpers, and wraps each result back into a Variant. The four nested
 * static classes keep no state and have no required call order. Overloads that take a Variant
 * array check a minimum argument count and throw ArgumentException when too few are given.
 * Optional trailing arguments are chosen by array length. The math overloads pick a typed Math
 * overload by switching on VariantType, and fall back to double when no case matches.
 */
using System;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.VisualBasicReplacement;

namespace GrapeCity.Data.DataEngine.Functions2;

internal partial class FunctionLookup
{
    /// <summary>
    /// Argument adapters for the choice-style helpers; each method unwraps its Variants with casts
    /// or ToObject before the call.
    /// </summary>
    private static class InteractionFunctions
    {
        /// <summary>
        /// Two-argument form: the single candidate value is wrapped in a one-element array, so only
        /// one choice can be indexed.
        /// </summary>
        public static Variant Choose(Variant v0, Variant v1)
        {
            return Variant.FromObject(Interaction.Choose((double)v0, new object[] { v1.ToObject() }));
        }

        /// <summary>
        /// The first element is the index and the rest are the choices, so at least one index and
        /// two choices are required.
        /// </summary>
        public static Variant Choose(Variant[] v)
        {
            if (v.Length < 3)
            {
                throw new ArgumentException("Wrong arguments count");
            }
            double Index = (double)v[0];
            // The offset of 1 skips the index slot. For example, with four elements Choice has
            // length 3 and Choice[0] holds v[1].
            int num = 1;
            object[] Choice = new object[v.Length - num];
            for (int i = 0; i < Choice.Length; i++)
            {
                Choice[i] = v[i + num].ToObject();
            }

            return Variant.FromObject(Interaction.Choose(Index, Choice));
        }

        /// <summary>
        /// Both TruePart and FalsePart are converted before the call, so both values are
        /// materialised whichever branch is picked. Elements after the third are ignored.
        /// </summary>
        public static Variant IIf(Variant[] v)
        {
            if (v.Length < 3)
            {
                throw new ArgumentException("Wrong arguments count");
            }
            bool Expression = (bool)v[0];
            object TruePart = v[1].ToObject();
            object FalsePart = v[2].ToObject();
            return Variant.FromObject(Interaction.IIf(Expression, TruePart, FalsePart));
        }

        /// <summary>
        /// The single Variant must unwrap to an object[]; any other underlying object makes the
        /// cast throw InvalidCastException before Switch runs.
        /// </summary>
        public static Variant Switch(Variant v0)
        {
            return Variant.FromObject(Interaction.Switch((object[])v0.ToObject()));
        }

        /// <summary>
        /// All four values are converted to int, and any elements after the fourth are ignored.
        /// </summary>
        public static Variant Partition(Variant[] v)
        {
            if (v.Length < 4)
            {
                throw new ArgumentException("Wrong arguments count");
            }
            int number = (int)v[0];
            int lower = (int)v[1];
            int upper = (int)v[2];
            int interval = (int)v[3];
            return new Variant(Interaction.Partition(number, lower, upper, interval));
        }
    }

    private static partial class MathFunctions
    {
        /// <summary>
        /// UInt64 is returned unchanged because it can never be negative. For Int32 and Int64,
        /// Math.Abs throws OverflowException on the minimum value, since its magnitude cannot be
        /// represented.
        /// </summary>
        public static Variant Abs(Variant v0)
        {
            return v0.Type switch
            {
                VariantType.Int32 => new Variant(Math.Abs((int)v0)),
                VariantType.Int64 => new Variant(Math.Abs((long)v0)),
                VariantType.UInt64 => v0,
                VariantType.Float => new Variant(Math.Abs((float)v0)),
                VariantType.Double => new Variant(Math.Abs((double)v0)),
                VariantType.Decimal => new Variant(Math.Abs((decimal)v0)),
                _ => new Variant(Math.Abs((double)v0)),
            };
        }

        /// <summary>
        /// Integer types are already whole and pass through unchanged. Float is widened and returns
        /// a double Variant. For example, -2.5 yields -3.
        /// </summary>
        public static Variant Floor(Variant v)
        {
            return v.Type switch
            {
                VariantType.Int32 or VariantType.Int64 or VariantType.UInt64 => v,
                VariantType.Float or VariantType.Double => new Variant(Math.Floor((double)v)),
                VariantType.Decimal => new Variant(Math.Floor((decimal)v)),
                _ => new Variant(Math.Floor((double)v)),
            };
        }

        public static Variant Sign(Variant v0)
        {
            // Each numeric type keeps its own Math.Sign overload. UInt64 is never negative, so it
            // yields 0 for zero and 1 otherwise.
            return v0.Type switch
            {
                VariantType.Int32 => new Variant(Math.Sign((int)v0)),
                VariantType.Int64 => new Variant(Math.Sign((long)v0)),
                VariantType.UInt64 => new Variant((ulong)v0 == 0 ? 0 : 1),
                VariantType.Float => new Variant(Math.Sign((float)v0)),
                VariantType.Double => new Variant(Math.Sign((double)v0)),
                VariantType.Decimal => new Variant(Math.Sign((decimal)v0)),
                _ => new Variant(Math.Sign((double)v0)),
            };
        }

        /// <summary>
        /// Unlike Floor, there is no integer pass-through here, so an Int32 5 goes through the
        /// fallback and comes back as a double Variant 5.
        /// </summary>
        public static Variant Ceiling(Variant v0)
        {
            return v0.Type switch
            {
                VariantType.Float or VariantType.Double => new Variant(Math.Ceiling((double)v0)),
                VariantType.Decimal => new Variant(Math.Ceiling((decimal)v0)),
                _ => new Variant(Math.Ceiling((double)v0)),
            };
        }

        /// <summary>
        /// Math.Round without a MidpointRounding argument rounds halves to the nearest even number,
        /// so 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public static Variant Round(Variant v0)
        {
            return v0.Type switch
            {
                VariantType.Float or VariantType.Double => new Variant(Math.Round((double)v0)),
                VariantType.Decimal => new Variant(Math.Round((decimal)v0)),
                _ => new Variant(Math.Round((double)v0)),
            };
        }

        /// <summary>
        /// The typed paths apply only when the digit count is Int32. Any other pairing uses the
        /// double path and converts v1 to int. Math.Round throws ArgumentOutOfRangeException when
        /// the digit count is outside 0 to 15 for double or 0 to 28 for decimal.
        /// </summary>
        public static Variant Round(Variant v0, Variant v1)
        {
            if (v0.Type == VariantType.Double && v1.Type == VariantType.Int32)
            {
                return new Variant(Math.Round((double)v0, (int)v1));
            }

            if (v0.Type == VariantType.Decimal && v1.Type == VariantType.Int32)
            {
                return new Variant(Math.Round((decimal)v0, (int)v1));
            }

            return new Variant(Math.Round((double)v0, (int)v1));
        }

        /// <summary>
        /// The fractional part is dropped toward zero, so -2.7 gives -2, unlike Floor, which gives
        /// -3.
        /// </summary>
        public static Variant Truncate(Variant v0)
        {
            return v0.Type switch
            {
                VariantType.Float or VariantType.Double => new Variant(Math.Truncate((double)v0)),
                VariantType.Decimal => new Variant(Math.Truncate((decimal)v0)),
                _ => new Variant(Math.Truncate((double)v0)),
            };
        }

        /// <summary>
        /// The checks run in a fixed order, and the first type found on either operand decides the
        /// conversion for both. For example, an Int32 paired with a Double takes the int path, and
        /// the Double operand is converted to int before comparing.
        /// </summary>
        public static Variant Max(Variant v0, Variant v1)
        {
            if (v0.Type == VariantType.Int32 || v1.Type == VariantType.Int32)
            {
                return new Variant(Math.Max((int)v0, (int)v1));
            }

            if (v0.Type == VariantType.Int64 || v1.Type == VariantType.Int64)
            {
                return new Variant(Math.Max((long)v0, (long)v1));
            }

            if (v0.Type == VariantType.UInt64 || v1.Type == VariantType.UInt64)
            {
                return new Variant(Math.Max((ulong)v0, (ulong)v1));
            }

            if (v0.Type == VariantType.Float || v1.Type == VariantType.Float)
            {
                return new Variant(Math.Max((float)v0, (float)v1));
            }

            if (v0.Type == VariantType.Double || v1.Type == VariantType.Double)
            {
                return new Variant(Math.Max((double)v0, (double)v1));
            }

            if (v0.Type == VariantType.Decimal || v1.Type == VariantType.Decimal)
            {
                return new Variant(Math.Max((decimal)v0, (decimal)v1));
            }

            return new Variant(Math.Max((double)v0, (double)v1));
        }

        /// <summary>
        /// Min uses the same precedence as Max: Int32, then Int64, UInt64, Float, Double and
        /// Decimal. The first match on either side sets the comparison type.
        /// </summary>
        public static Variant Min(Variant v0, Variant v1)
        {
            if (v0.Type == VariantType.Int32 || v1.Type == VariantType.Int32)
            {
                return new Variant(Math.Min((int)v0, (int)v1));
            }

            if (v0.Type == VariantType.Int64 || v1.Type == VariantType.Int64)
            {
                return new Variant(Math.Min((long)v0, (long)v1));
            }

            if (v0.Type == VariantType.UInt64 || v1.Type == VariantType.UInt64)
            {
                return new Variant(Math.Min((ulong)v0, (ulong)v1));
            }

            if (v0.Type == VariantType.Float || v1.Type == VariantType.Float)
            {
                return new Variant(Math.Min((float)v0, (float)v1));
            }

            if (v0.Type == VariantType.Double || v1.Type == VariantType.Double)
            {
                return new Variant(Math.Min((double)v0, (double)v1));
            }

            if (v0.Type == VariantType.Decimal || v1.Type == VariantType.Decimal)
            {
                return new Variant(Math.Min((decimal)v0, (decimal)v1));
            }

            return new Variant(Math.Min((double)v0, (double)v1));
        }

        /// <summary>
        /// Math.Acos returns NaN for inputs outside the range -1 to 1 rather than throwing. Asin
        /// behaves the same way.
        /// </summary>
        public static Variant Acos(Variant v0)
        {
            return new Variant(Math.Acos((double)v0));
        }

        public static Variant Asin(Variant v0)
        {
            return new Variant(Math.Asin((double)v0));
        }

        public static Variant Atan(Variant v0)
        {
            return new Variant(Math.Atan((double)v0));
        }

        /// <summary>
        /// Atan2 takes y first and x second and returns an angle in radians that uses both signs to
        /// select the quadrant.
        /// </summary>
        public static Variant Atan2(Variant v0, Variant v1)
        {
            return new Variant(Math.Atan2((double)v0, (double)v1));
        }
    }

    private static partial class DateFunctions
    {
        /// <summary>
        /// The second Variant is unwrapped with ToObject and cast to FirstDayOfWeek, so it must
        /// carry a value that unboxes to that enum.
        /// </summary>
        public static Variant Weekday(Variant v0, Variant v1)
        {
            return new Variant(DateAndTime.Weekday((DateTime)v0, (FirstDayOfWeek)v1.ToObject()));
        }

        /// <summary>
        /// The one- and two-argument forms both use FirstDayOfWeek.System. The one-argument form
        /// also fixes Abbreviate to false.
        /// </summary>
        public static Variant WeekdayName(Variant v0)
        {
            return new Variant(DateAndTime.WeekdayName((int)v0, false, FirstDayOfWeek.System));
        }

        public static Variant WeekdayName(Variant v0, Variant v1)
        {
            return new Variant(DateAndTime.WeekdayName((int)v0, (bool)v1, FirstDayOfWeek.System));
        }

        /// <summary>
        /// The three-element form is the only WeekdayName overload that lets the caller choose the
        /// first day of the week.
        /// </summary>
        public static Variant WeekdayName(Variant[] v)
        {
            if (v.Length < 3)
            {
                throw new ArgumentException("Wrong arguments count");
            }
            int Weekday = (int)v[0];
            bool Abbreviate = (bool)v[1];
            FirstDayOfWeek firstDayOfWeek = (FirstDayOfWeek)v[2].ToObject();
            return new Variant(DateAndTime.WeekdayName(Weekday, Abbreviate, firstDayOfWeek));
        }

        public static Variant Year(Variant v0)
        {
            return new Variant(DateAndTime.Year((DateTime)v0));
        }

        /// <summary>
        /// An Enum-typed first argument selects the DateInterval overload, which needs a real
        /// DateTime. Anything else is read as a string interval, and the date is passed as an
        /// untyped object. Extra elements are ignored.
        /// </summary>
        public static Variant DateAdd(Variant[] v)
        {
            if (v.Length < 3)
            {
                throw new ArgumentException("Wrong arguments count");
            }

            if (v[0].Type == VariantType.Enum)
            {
                DateInterval Interval = (DateInterval)v[0].ToObject();
                double Number = (double)v[1];
                DateTime DateValue = (DateTime)v[2];
                return new Variant(DateAndTime.DateAdd(Interval, Number, DateValue));
            }
            string Interval2 = (string)v[0];
            double Number2 = (double)v[1];
            object DateValue2 = v[2].ToObject();
            return new Variant(DateAndTime.DateAdd(Interval2, Number2, DateValue2));
        }

        /// <summary>
        /// Length decides the optional settings. Three elements default to Sunday and Jan1, four
        /// supply the first day, and five or more supply both, with anything past the fifth
        /// ignored.
        /// </summary>
        public static Variant DateDiff(Variant[] v)
        {
            if (v.Length < 3)
            {
                throw new ArgumentException("Wrong arguments count");
            }

            if (v[0].Type == VariantType.Enum)
            {
                DateInterval Interval = (DateInterval)v[0].ToObject();
                DateTime date = (DateTime)v[1];
                DateTime date2 = (DateTime)v[2];
                switch (v.Length)
                {
                    case 3:
                        return new Variant(DateAndTime.DateDiff(Interval, date, date2, FirstDayOfWeek.Sunday, FirstWeekOfYear.Jan1));
                    case 4:
                        {
                            FirstDayOfWeek firstDayOfWeek = (FirstDayOfWeek)v[3].ToObject();
                            return new Variant(DateAndTime.DateDiff(Interval, date, date2, firstDayOfWeek, FirstWeekOfYear.Jan1));
                        }
                    default:
                        {
                            FirstDayOfWeek firstDayOfWeek2 = (FirstDayOfWeek)v[3].ToObject();
                            FirstWeekOfYear firstWeekOfYear = (FirstWeekOfYear)v[4].ToObject();
                            return new Variant(DateAndTime.DateDiff(Interval, date, date2, firstDayOfWeek2, firstWeekOfYear));
                        }
                }
            }
            // The string-interval branch mirrors the enum branch, but it passes both dates as
            // objects instead of casting them to DateTime.
            string Interval2 = (string)v[0];
            object date3 = v[1].ToObject();
            object date4 = v[2].ToObject();
            switch (v.Length)
            {
                case 3:
                    return new Variant(DateAndTime.DateDiff(Interval2, date3, date4, FirstDayOfWeek.Sunday, FirstWeekOfYear.Jan1));
                case 4:
                    {
                        FirstDayOfWeek firstDayOfWeek3 = (FirstDayOfWeek)v[3].ToObject();
                        return new Variant(DateAndTime.DateDiff(Interval2, date3, date4, firstDayOfWeek3, FirstWeekOfYear.Jan1));
                    }
                default:
                    {
                        FirstDayOfWeek firstDayOfWeek4 = (FirstDayOfWeek)v[3].ToObject();
                        FirstWeekOfYear firstWeekOfYear2 = (FirstWeekOfYear)v[4].ToObject();
                        return new Variant(DateAndTime.DateDiff(Interval2, date3, date4, firstDayOfWeek4, firstWeekOfYear2));
                    }
            }
        }

        /// <summary>
        /// Here the branch tests for String, not Enum, so any non-string first argument is cast to
        /// DateInterval. Both paths fix Sunday and Jan1.
        /// </summary>
        public static Variant DatePart(Variant v0, Variant v1)
        {
            if (v0.Type == VariantType.String)
            {
                return new Variant(DateAndTime.DatePart((string)v0, v1.ToObject(), FirstDayOfWeek.Sunday, FirstWeekOfYear.Jan1));
            }
            DateInterval Interval = (DateInterval)v0.ToObject();
            DateTime DateValue = (DateTime)v1;
            return new Variant(DateAndTime.DatePart(Interval, DateValue, FirstDayOfWeek.Sunday, FirstWeekOfYear.Jan1));
        }

        /// <summary>
        /// The first day of the week is required at v[2]. A fourth element optionally sets the
        /// first week of the year, otherwise Jan1 is used, and elements past the fourth are
        /// ignored.
        /// </summary>
        public static Variant DatePart(Variant[] v)
        {
            if (v.Length < 3)
            {
                throw new ArgumentException("Wrong arguments count");
            }

            if (v[0].Type == VariantType.String)
            {
                string Interval = (string)v[0];
                object DateValue = v[1].ToObject();
                FirstDayOfWeek firstDayOfWeek = (FirstDayOfWeek)v[2].ToObject();
                switch (v.Length)
                {
                    case 3:
                        return new Variant(DateAndTime.DatePart(Interval, DateValue, firstDayOfWeek, FirstWeekOfYear.Jan1));
                    default:
                        {
                            FirstWeekOfYear firstWeekOfYear = (FirstWeekOfYear)v[3].ToObject();
                            return new Variant(DateAndTime.DatePart(Interval, DateValue, firstDayOfWeek, firstWeekOfYear));
                        }
                }
            }
            DateInterval Interval2 = (DateInterval)v[0].ToObject();
            DateTime DateValue2 = (DateTime)v[1];
            FirstDayOfWeek firstDayOfWeek2 = (FirstDayOfWeek)v[2].ToObject();
            switch (v.Length)
            {
                case 3:
                    return new Variant(DateAndTime.DatePart(Interval2, DateValue2, firstDayOfWeek2, FirstWeekOfYear.Jan1));
                default:
                    {
                        FirstWeekOfYear firstWeekOfYear2 = (FirstWeekOfYear)v[3].ToObject();
                        return new Variant(DateAndTime.DatePart(Interval2, DateValue2, firstDayOfWeek2, firstWeekOfYear2));
                    }
            }
        }
    }

    /// <summary>
    /// Each predicate unwraps its argument with ToObject, calls the matching Information check, and
    /// returns the bool wrapped in a Variant.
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

        /// <summary>
        /// The check runs on the unwrapped object, so the result depends on what ToObject yields
        /// for the Variant's stored value.
        /// </summary>
        public static Variant IsDBNull(Variant v0)
        {
            return new Variant(Information.IsDBNull(v0.ToObject()));
        }
    }
}
