using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Rdl.Validation;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Length wrapper for report element dimension.
    /// </summary>
    [Serializable]
    public struct Length : IComparable
    {
        /// <summary>
        /// General dictionary for marking all invalid lengths. Key is string for length, value is number of length.
        /// </summary>
        [ThreadStatic] private static IDictionary<string, int> _invalidMap;

        /// <summary>
        /// General collection for storing all invalid lengths.
        /// </summary>
        [ThreadStatic] private static List<string> _invalidLengths;

        /// <summary>
        /// Unit of the length.
        /// </summary>
        private readonly double _length;

        /// <summary>
        /// Represents validity of length: invalid lengths output as is like string.
        /// </summary>
        private readonly int _invalidIdx;

        /// <param name="length">Length of the unit.</param>
        public static implicit operator Length(string length)
        {
            // Parses the text: blank text gives an undefined length, and text that does not parse
            // becomes an invalid length that keeps its text for output.
            return new Length(length);
        }

        /// <param name="unit">Unit of the length.</param>
        public static explicit operator string(Length unit)
        {
            return unit.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Default initialization, when no length is provided.
        /// </summary>
        public static readonly Length Empty;

        /// <summary>
        /// Zero length instance.
        /// </summary>
        public static readonly Length Zero = new Length("0in");

        /// <summary>
        /// Represents supported units of measurements.
        /// </summary>
        public enum Unit
        {
            /// <summary>
            /// Unit of measurement in inches.
            /// </summary>
            Inches,
            /// <summary>
            /// Unit of measurement in centimeters.
            /// </summary>
            Centimeters,
            /// <summary>
            /// Unit of measurement in millimeters.
            /// </summary>
            Millimeters,
            /// <summary>
            /// Unit of measurement in points.
            /// </summary>
            Points,
            /// <summary>
            /// Unit of measurements in picas.
            /// </summary>
            Picas,
            /// <summary>
            /// Unknown unit of measurement.
            /// </summary>
            Unknown
        }

        /// <summary>
        /// Twips are the shared base unit for every conversion: 1 in = 1440 twips, 1 pt = 20, 1 pc
        /// = 240 (12 pt), 1 cm = 1440 / 2.54.
        /// </summary>
        private const float TWIPSPERPOINT = 20.000f;
        private const float TWIPSPERCENTIMETER = 566.92914f;
        private const float TWIPSPERMILLIMETER = 56.692913f;
        private const float TWIPSPERINCH = 1440.000f;
        private const float TWIPSPERPICA = 240.000f;

        private const NumberStyles NUMBERSTYLE = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent;

        /// <summary>
        /// The static fields are set here because a static constructor runs after the field
        /// initializers, so Zero is built before Points is filled. Nothing in the constructor path
        /// reads Points, so that is harmless.
        /// </summary>
        static Length()
        {
            _originalLengthPricision = 6;
            Empty = new Length();
            // Caches "0pt" to "1000pt" so whole point values up to 1000 reuse one string instead
            // of formatting a new one.
            for (var i = Points.Length - 1; i >= 0; i--)
                Points[i] = i.ToString() + "pt";
        }

        /// <summary>
        /// Initializes length unit.
        /// </summary>
        /// <param name="length">Length of the unit.</param>
        public Length(string length)
        {
            // Null, empty or blank text gives an undefined length, index 0, which is also the
            // state of default(Length) and Empty.
            if (string.IsNullOrEmpty(length) || (length = length.Trim()).Length == 0)
            {
                _invalidIdx = NonValidIndex;
                _length = 0;
                OriginalUnit = Unit.Unknown;
                return;
            }

            _invalidIdx = ValidIndex;

            Unit unit;
            if (!Parse(length, out _length, out unit))
            {
                _length = 0;
                OriginalUnit = Unit.Unknown;
                // The invalid-text tables are per thread and built lazily. Slots 0 and 1 hold
                // placeholders so that indexes 0 (undefined) and 1 (valid) are never handed to a
                // stored text; the first unparsed text gets index 2.
                if (_invalidLengths == null)
                {
                    _invalidMap = new Dictionary<string, int>(StringComparer.InvariantCulture)
                    {
                        { string.Empty, NonValidIndex }
                    };
                    _invalidLengths = new List<string>
                    {
                        string.Empty, string.Empty
                    };
                }
                // The same text always maps to the same index, so equal invalid texts compare
                // equal. The tables only grow and are never cleared.
                if (!_invalidMap.TryGetValue(length, out _invalidIdx))
                {
                    // The index is only meaningful on the thread that created it, because the
                    // tables are thread-static. On another thread, InvalidString may return a
                    // different text or an empty string.
                    _invalidIdx = _invalidLengths.Count;
                    _invalidMap.Add(length, _invalidIdx);
                    _invalidLengths.Add(length);
                }
                return;
            }

            OriginalUnit = unit;
        }

        /// <summary>
        /// Initializes length unit.
        /// </summary>
        /// <param name="originalLength">Length of the unit.</param>
        /// <param name="originalUnit">Unit of measurement for the unit.</param>
        public Length(double originalLength, Unit originalUnit)
        {
            _length = originalLength;
            OriginalUnit = originalUnit;
            _invalidIdx = ValidIndex;
        }

        /// <summary>
        /// Trys to parse string to length.
        /// </summary>
        /// <param name="value">String length.</param>
        /// <param name="result">Parse result.</param>
        /// <returns>Returns true, if parsed length is valid or defined.</returns>
        public static bool TryParse(string value, out Length result)
        {
            // Returns false both for unparsable text and for blank text, and result is then
            // default (undefined).
            result = new Length();
            var len = new Length(value);
            if (len.IsValid && !len.IsUndefined)
            {
                result = len;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converts value in twips to other Unit.
        /// </summary>
        /// <param name="twips">Value to convert from.</param>
        /// <param name="target">Unit to convert to (inches when not given, as the importers call it).</param>
        public static Length FromTwips(float twips, Unit target = Unit.Inches)
        {
            // Unknown is treated as inches, so every enum value returns from the switch. The final
            // line is reached only for a value cast outside the enum.
            switch (target)
            {
                case Unit.Inches:
                case Unit.Unknown:
                    return new Length(twips / TWIPSPERINCH, Unit.Inches);

                case Unit.Centimeters:
                    return new Length(twips / TWIPSPERCENTIMETER, target);

                case Unit.Millimeters:
                    return new Length(twips / TWIPSPERMILLIMETER, target);

                case Unit.Picas:
                    return new Length(twips / TWIPSPERPICA, target);

                case Unit.Points:
                    return new Length(twips / TWIPSPERPOINT, target);
            }
            return new Length(TwipsToString(twips, target));
        }

        /// <summary>
        /// Converts twips length to string of Unit.
        /// </summary>
        /// <param name="twips">Length.</param>
        /// <param name="target">Unit of measurement.</param>
        /// <returns>Converted length to Unit.</returns>
        public static string TwipsToString(float twips, Unit target)
        {
            double value;
            string unit;
            switch (target)
            {
                case Unit.Inches:
                case Unit.Unknown:
                    value = twips / TWIPSPERINCH;
                    unit = "in";
                    break;
                case Unit.Centimeters:
                    value = twips / TWIPSPERCENTIMETER;
                    unit = "cm";
                    break;
                case Unit.Millimeters:
                    value = twips / TWIPSPERMILLIMETER;
                    unit = "mm";
                    break;
                case Unit.Picas:
                    value = twips / TWIPSPERPICA;
                    unit = "pc";
                    break;
                case Unit.Points:
                    value = twips / TWIPSPERPOINT;
                    var tpi = (int)value;
                    // Reuses a cached string only for whole points from 0 to 1000. For example,
                    // 200 twips gives 10 and returns "10pt", while 210 twips gives 10.5 and is
                    // formatted.
                    if (tpi == value && tpi >= 0 && tpi < Points.Length)
                        return Points[tpi];
                    unit = "pt";
                    break;
                default:
                    value = twips;
                    unit = "";
                    break;
            }
            return value.ToString(CultureInfo.InvariantCulture) + unit;
        }

        private static float ConvertToTwips(double value, Unit unit)
        {
            switch (unit)
            {
                case Unit.Centimeters:
                    return (float)(value * TWIPSPERCENTIMETER);
                case Unit.Inches:
                    return (float)(value * TWIPSPERINCH);
                case Unit.Millimeters:
                    return (float)(value * TWIPSPERMILLIMETER);
                case Unit.Picas:
                    return (float)(value * TWIPSPERPICA);
                case Unit.Points:
                    return (float)(value * TWIPSPERPOINT);
            }

            // Unknown or an undefined unit converts to 0 twips.
            return 0;
        }

        private static bool Parse(string s, out double value, out Unit unit)
        {
            s = s.Trim();
            value = 0;
            unit = Unit.Unknown;

            // Needs at least one character before the two-letter unit, for example "1in".
            if (s.Length < 3)
                return false;

            // Lets a sign be separated from the number by one space, so "- 2in" is read as "-2in".
            if ((s[0] == '+' || s[0] == '-') && s[1] == ' ')
                s = s.Substring(0, 1) + s.Substring(2).Trim();

            // The unit is always the last two characters, matched case-insensitively, so "2IN" is
            // accepted. Spaces and underscores between the number and the unit are then trimmed.
            var us = s.Substring(s.Length - 2, 2);
            if (!ValidUnits.Map.TryGetValue(us, out unit))
                return false;

            var str = s.Substring(0, s.Length - 2).Trim(' ', '_');
            return double.TryParse(str, NUMBERSTYLE, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// Original measurement unit of the length.
        /// </summary>
        public Unit OriginalUnit { get; }

        /// <summary>
        /// Invalid and undefined lengths count as 0 twips. Because of this, the comparison
        /// operators treat them as zero.
        /// </summary>
        private float Twips => !IsValid ? 0 : ConvertToTwips(_length, OriginalUnit);

        private double OriginalLength => !IsValid ? 0d : _length;

        private string OriginalString => !IsValid ? InvalidString : ToString();

        private string InvalidString
        {
            get
            {
                // Guards against a default or undefined length, and against a lookup made on a
                // thread whose tables are shorter or missing.
                if (_invalidLengths != null && _invalidIdx < _invalidLengths.Count)
                    return _invalidLengths[_invalidIdx];
                return string.Empty;
            }
        }

        /// <summary>
        /// Indicates whether length is valid and can be evaluated.
        /// </summary>
        public bool IsValid => _invalidIdx == ValidIndex;

        /// <summary>
        /// Indicates whether length is defined.
        /// </summary>
        public bool IsUndefined => _invalidIdx == NonValidIndex;

        /// <summary>
        /// Compares two Lengths.
        /// </summary>
        /// <param name="obj">Length to compare with.</param>
        /// <returns>1, if obj is null or type is incompatible.</returns>
        public int CompareTo(object obj)
        {
            if (obj is Length)
            {
                // A valid length and an invalid one are compared by their text, not by size.
                if (IsValid && ((Length)obj).IsValid)
                    return Twips.CompareTo(((Length)obj).Twips);
                return string.Compare(ToString(), ((Length)obj).ToString(CultureInfo.InvariantCulture), StringComparison.InvariantCultureIgnoreCase);
            }
            return 1;
        }

        /// <summary>
        /// Gets Length in millimeters.
        /// </summary>
        /// <returns>Value in millimeters.</returns>
        public float ToMillimeters()
        {
            // When the length is already in the requested unit, it returns the stored value
            // directly. This avoids the float round trip through twips.
            if (OriginalUnit == Unit.Millimeters)
                return (float)OriginalLength;
            return Twips / TWIPSPERMILLIMETER;
        }

        /// <summary>
        /// Gets Length in inches.
        /// </summary>
        /// <returns>Value in inches.</returns>
        public float ToInches()
        {
            if (OriginalUnit == Unit.Inches)
                return (float)OriginalLength;
            return Twips / TWIPSPERINCH;
        }


        /// <summary>
        /// Gets Length in centimeters.
        /// </summary>
        /// <returns>Value in centimeters.</returns>
        public float ToCentimeters()
        {
            if (OriginalUnit == Unit.Centimeters)
                return (float)OriginalLength;
            return Twips / TWIPSPERCENTIMETER;
        }

        /// <summary>
        /// Gets Length in points.
        /// </summary>
        /// <returns>Value in points.</returns>
        public float ToPoints()
        {
            if (OriginalUnit == Unit.Points)
                return (float)OriginalLength;
            return Twips / TWIPSPERPOINT;
        }

        /// <summary>
        /// Gets Length in twips.
        /// </summary>
        /// <returns>Value in twips.</returns>
        public float ToTwips()
        {
            return Twips;
        }

        /// <summary>
        /// Gets Length in Picas.
        /// </summary>
        /// <returns>Value in Picas.</returns>
        public float ToPica()
        {
            if (OriginalUnit == Unit.Picas)
                return (float)OriginalLength;
            return Twips / TWIPSPERPICA;
        }

        /// <summary>
        /// Determines whether the first specified Length is greater than the second specified Length.
        /// </summary>
        /// <param name="unit1"></param>
        /// <param name="unit2"></param>
        /// <returns>true if unit1 is greater than unit2; otherwise, false.</returns>
        public static bool operator >(Length unit1, Length unit2)
        {
            return unit1.Twips > unit2.Twips;
        }

        /// <summary>
        /// Determines whether the first specified Length is greater than or equal to the second specified Length.
        /// </summary>
        /// <param name="unit1"></param>
        /// <param name="unit2"></param>
        /// <returns>true if unit1 is greater than or equal to unit2; otherwise, false.</returns>
        public static bool operator >=(Length unit1, Length unit2)
        {
            return unit1.Twips >= unit2.Twips;
        }

        /// <summary>
        /// Determines whether the first specified Length is less than the second specified Length.
        /// </summary>
        /// <param name="unit1"></param>
        /// <param name="unit2"></param>
        /// <returns>true if unit1 is less than unit2; otherwise, false.</returns>
        public static bool operator <(Length unit1, Length unit2)
        {
            return unit1.Twips < unit2.Twips;
        }

        /// <summary>
        /// Determines whether the first specified Length is less than or equal to the second specified Length.
        /// </summary>
        /// <param name="unit1"></param>
        /// <param name="unit2"></param>
        /// <returns>true if unit1 is less than or equal to unit2; otherwise, false.</returns>
        public static bool operator <=(Length unit1, Length unit2)
        {
            return unit1.Twips <= unit2.Twips;
        }

        /// <summary>
        /// Determines whether two specified instances of Point are equal.
        /// </summary>
        /// <param name="unit1"></param>
        /// <param name="unit2"></param>
        /// <returns>true if unit1 and any unit are equal; otherwise, false.</returns>
        public static bool operator ==(Length unit1, Length unit2)
        {
            return unit1.Equals(unit2);
        }

        /// <summary>
        /// Determines whether two specified instances of Point are not equal.
        /// </summary>
        /// <param name="unit1"></param>
        /// <param name="unit2"></param>
        /// <returns>true if unit1 and any unit are not equal; otherwise, false.</returns>
        public static bool operator !=(Length unit1, Length unit2)
        {
            // This mirrors Equals except for lengths in the same unit: those are compared in twips
            // here, but by rounded value in Equals. So == and != can disagree on tiny differences.
            if (unit1.IsValid != unit2.IsValid)
                return true;
            return unit1.IsValid
                ? unit1.Twips != unit2.Twips
                : !string.Equals(unit1.OriginalString, unit2.OriginalString, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Checks whether the given Length is equal to the current Length.
        /// </summary>
        /// <param name="obj">Object.</param>
        /// <returns>Returs true if length is valid and obj is also valid and have same value.</returns>
        public override bool Equals(object obj)
        {
            return obj is Length && Equals((Length)obj);
        }

        /// <summary>
        /// Compares two Lengths.
        /// </summary>
        /// <param name="other">Specified Length.</param>
        /// <returns>1, if other is null or type is incompatible.</returns>
        public int CompareTo(Length other)
        {
            if (IsValid && other.IsValid)
                return Twips.CompareTo(other.Twips);
            return string.Compare(OriginalString, other.OriginalString, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Checks whether the given Length is equal to the current Length.
        /// </summary>
        /// <param name="other">Specified Length.</param>
        /// <returns>Returs true if length is valid and other length is also valid and have same value.</returns>
        public bool Equals(Length other)
        {
            if (IsValid && other.IsValid)
            {
                // Same-unit values are compared after rounding to 6 decimals, so float noise from
                // arithmetic does not break equality.
                if (OriginalUnit == other.OriginalUnit && OriginalUnit != Unit.Unknown)
                    return Math.Round(OriginalLength, _originalLengthPricision)
                           == Math.Round(other.OriginalLength, _originalLengthPricision);
                return Twips == other.Twips;
            }
            // Two invalid lengths are equal when their texts match ignoring case, and two
            // undefined lengths are always equal.
            return IsValid == other.IsValid && string.Equals(OriginalString, other.OriginalString, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Returns a hash code.
        /// </summary>
        /// <returns>32-bit signed integer hash code.</returns>
        public override int GetHashCode()
        {
            // Truncates the twips, so lengths that differ by less than one twip share a hash code.
            return (int)Twips;
        }

        /// <summary>
        /// Formats the length.
        /// </summary>
        /// <returns>String representation of the length.</returns>
        public override string ToString()
        {
            return ToString("0.#########;-0.#########;0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        ///  Formats the length.
        /// </summary>
        /// <param name="provider">An System.IFormatProvider</param>
        /// <returns>String representation of the length.</returns>
        public string ToString(IFormatProvider provider)
        {
            return ToString("0.#########;-0.#########;0", provider);
        }

        private string ToString(string numberFormat, IFormatProvider provider)
        {
            switch (OriginalUnit)
            {
                case Unit.Centimeters:
                    return ToCentimeters().ToString(numberFormat, provider) + "cm";
                case Unit.Millimeters:
                    return ToMillimeters().ToString(numberFormat, provider) + "mm";
                case Unit.Picas:
                    return ToPica().ToString(numberFormat, provider) + "pc";
                case Unit.Points:
                    // Point output goes through twips, so a point value stored with more precision
                    // is rounded to float precision here.
                    var tw = Twips / TWIPSPERPOINT;
                    var tpt = (int)tw;
                    if (tpt == tw && tpt >= 0 && tpt < Points.Length)
                        return Points[tpt];
                    return tw.ToString(numberFormat, provider) + "pt";
                case Unit.Inches:
                default:
                    return ToInches().ToString(numberFormat, provider) + "in";
            }
        }

        /// <summary>
        /// Adds Length1 to Length2
        /// </summary>
        /// <param name="unit1"></param>
        /// <param name="unit2"></param>
        /// <returns>Result of "unit1 + unit2"</returns>
        public static Length operator +(Length unit1, Length unit2)
        {
            return Add(unit1, unit2);
        }

        /// <summary>
        /// Adds Length1 to Length2
        /// </summary>
        /// <param name="unit1"></param>
        /// <param name="unit2"></param>
        /// <returns>Result of "unit1 + unit2"</returns>
        public static Length Add(Length unit1, Length unit2)
        {
            // Empty acts as the identity for addition, so adding an undefined length returns the
            // other operand unchanged.
            if (unit1 == Empty) return unit2;
            if (unit2 == Empty) return unit1;
            if (unit1 == Zero) return unit2;
            if (unit2 == Zero) return unit1;

            // Same-unit sums keep the original unit and avoid twips rounding. For example, 1.5cm +
            // 2cm gives 3.5cm exactly.
            if (unit1.OriginalUnit == unit2.OriginalUnit
                && unit1.OriginalUnit != Unit.Unknown
                && !unit1.IsUndefined
                && !unit2.IsUndefined)
            {
                return new Length(Math.Round(unit1.OriginalLength, _originalLengthPricision)
                                  + Math.Round(unit2.OriginalLength, _originalLengthPricision),
                                  unit1.OriginalUnit);
            }

            // Mixed units are added in twips, and the result takes the first operand's unit. For
            // example, 1in + 72pt is 2880 twips, giving 2in.
            return FromTwips(unit1.Twips + unit2.Twips, unit1.IsUndefined ? unit2.OriginalUnit : unit1.OriginalUnit);
        }

        /// <summary>
        /// Scale length by
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="scale"></param>
        public static Length Multiply(Length unit, float scale)
        {
            // An unknown unit goes through twips and comes back as inches, because FromTwips maps
            // Unknown to inches.
            if (unit.OriginalUnit == Unit.Unknown || unit.IsUndefined)
                return FromTwips(unit.Twips * scale, Unit.Unknown);

            return new Length(Math.Round(unit.OriginalLength * scale, _originalLengthPricision), unit.OriginalUnit);
        }

        /// <summary>
        /// Unary negation
        /// </summary>
        /// <param name="l">Length to negate</param>
        /// <returns>Length with negated value</returns>
        public static Length operator -(Length l)
        {
            return new Length(-l.OriginalLength, l.OriginalUnit);
        }

        /// <summary>
        /// Subtracts Length2 from Length1.
        /// </summary>
        /// <param name="unit1"></param>
        /// <param name="unit2"></param>
        public static Length operator -(Length unit1, Length unit2)
        {
            return Subtract(unit1, unit2);
        }

        /// <summary>
        /// Subtracts Length2 from Length1.
        /// </summary>
        /// <param name="unit1"></param>
        /// <param name="unit2"></param>
        public static Length Subtract(Length unit1, Length unit2)
        {
            if (unit2 == Empty) return unit1;
            if (unit2 == Zero) return unit1;
            if (unit1.OriginalUnit == unit2.OriginalUnit
                && unit1.OriginalUnit != Unit.Unknown
                && !unit1.IsUndefined
                && !unit2.IsUndefined)
            {
                return new Length(Math.Round(unit1.OriginalLength - unit2.OriginalLength, _originalLengthPricision),
                                  unit1.OriginalUnit);
            }

            return FromTwips(unit1.Twips - unit2.Twips, unit1.IsUndefined ? unit2.OriginalUnit : unit1.OriginalUnit);
        }


        /// <summary>
        /// Divides Length by Length.
        /// </summary>
        /// <param name="unit1"></param>
        /// <param name="unit2"></param>
        public static double Divide(Length unit1, Length unit2)
        {
            // Zero and Empty both throw, but other invalid lengths have 0 twips and divide to
            // infinity or NaN instead.
            if (unit2 == Empty || unit2 == Zero) throw new DivideByZeroException();
            if (unit1.OriginalUnit == unit2.OriginalUnit
                && unit1.OriginalUnit != Unit.Unknown
                && !unit1.IsUndefined
                && !unit2.IsUndefined)
            {
                return Math.Round(unit1.OriginalLength / unit2.OriginalLength, _originalLengthPricision);
            }

            return Math.Round(unit1.Twips / unit2.Twips, _originalLengthPricision);
        }

        /// <summary>
        /// Divides Length by float.
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="divisor"></param>
        public static Length DivideBy(Length unit, float divisor)
        {
            if (divisor == 0) throw new DivideByZeroException();
            // Dividing an undefined length gives Zero, which is 0in, rather than Empty.
            if (unit.IsUndefined) return Zero;
            return FromTwips((float)Math.Round(unit.Twips / divisor, _originalLengthPricision),
                unit.OriginalUnit == Unit.Unknown ? Unit.Inches : unit.OriginalUnit);
        }

        /// <summary>
        /// Gets a value indicating whether this Length is zero.
        /// </summary>
        /// <value><c>true</c> if this instance is zero; otherwise, <c>false</c>.</value>
        public bool IsZero => IsValid && Math.Abs(_length) < double.Epsilon;

        private const int NonValidIndex = 0;
        private const int ValidIndex = 1;

        /// <summary>
        /// Holds the 6-decimal rounding precision used by Equals and the arithmetic operators.
        /// </summary>
        private static readonly int _originalLengthPricision;

        private static readonly string[] Points = new string[1001];

        private static class ValidUnits
        {
            public static readonly IDictionary<string, Unit> Map = new Dictionary<string, Unit>(StringComparer.OrdinalIgnoreCase)
            {
                {"in", Unit.Inches},
                {"cm", Unit.Centimeters},
                {"mm", Unit.Millimeters},
                {"pt", Unit.Points},
                {"pc", Unit.Picas}
            };
        }
    }
}
