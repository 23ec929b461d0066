/*
 * Represents a report measurement as a number plus one of five units, parsed from text such as
 * "2.5in" and kept in its original unit so it prints back the same way. Conversions, ordering and
 * mixed-unit arithmetic go through twips (1/1440 inch). Same-unit arithmetic and equality work on
 * the stored number rounded to six decimals. A small index field tells valid, undefined and
 * unparseable values apart. Unparseable text is kept in a per-thread table so it can still be
 * compared and shown. Point strings from 0pt to 1000pt are cached when the type is initialized.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Report Length Type.
	///
	/// The following units are valid: in, cm, mm, pt, pc
	///
	/// Example:
	/// <code>
	///     <Height>4.3in</Height>
	/// </code>
	/// </summary>
	[Serializable]
    public struct Length : IComparable
	{
		/// <summary>
		/// Current supported length units.
		/// </summary>
		public enum Unit { Inches, Centimeters, Millimeters, Points, Picas, Unknown };

		/// <summary>
		/// Matches a two-character unit suffix without regard to case; Parse passes exactly the
		/// last two characters, so both indexes exist.
		/// </summary>
		private static class ValidUnits
		{
			public static bool TryGetValue( ReadOnlySpan<char> unitStr, out Unit unit )
			{
				switch ( unitStr[0] )
				{
					case 'I' when unitStr[1] == 'n' || unitStr[1] == 'N':
					case 'i' when unitStr[1] == 'n' || unitStr[1] == 'N':
						unit =  Unit.Inches;
						return true;
					case 'C' when unitStr[1] == 'm' || unitStr[1] == 'M':
					case 'c' when unitStr[1] == 'm' || unitStr[1] == 'M':
						unit =  Unit.Centimeters;
						return true;
					case 'M' when unitStr[1] == 'm' || unitStr[1] == 'M':
					case 'm' when unitStr[1] == 'm' || unitStr[1] == 'M':
						unit =  Unit.Millimeters;
						return true;
					// A leading p has two possible units, so the second letter picks points (t) or
					// picas (c); any other letter falls through to Unknown.
					case 'P':
					case 'p':
						if ( unitStr[1] == 't' || unitStr[1] == 'T' )
						{
							unit =  Unit.Points;
							return true;
						}
						if ( unitStr[1] == 'c' || unitStr[1] == 'C' )
						{
							unit =  Unit.Picas;
							return true;
						}
						break;
				}

				unit = Unit.Unknown;
				return false;
			}
		}

		private readonly double _length;
		/// <summary>
		/// 0 means undefined, 1 means valid, and any larger value indexes _invalidLengths, where
		/// the raw text of the unparseable input is stored.
		/// </summary>
		private readonly int _invalidIdx;
		// used to round to maintain identical behavior system under x64 and x86
		const int originalLengthPricision = 6;

		public Unit OriginalUnit { get; }

		/// <summary>
		/// Invalid and undefined lengths count as 0 twips, and that is the value the ordering
		/// operators and mixed-unit arithmetic see.
		/// </summary>
		private float Twips => IsValid ? ConvertToTwips( _length, OriginalUnit ) : 0;

	    private double OriginalLength => IsValid ? _length : 0;

	    private string OriginalString => IsValid ? ToString() : InvalidString;

	    /// <summary>
	    /// Returns empty when the current thread has no table yet or the index is past its end; the
	    /// tables are per thread, so the index is looked up in the table of whichever thread reads
	    /// it.
	    /// </summary>
	    private string InvalidString => ( _invalidLengths != null && _invalidIdx < _invalidLengths.Count ) ?
	        _invalidLengths[_invalidIdx] : string.Empty;

	    public bool IsValid => _invalidIdx == 1;
	    public bool IsUndefined => _invalidIdx == 0;

	    public int CompareTo( object obj )
	    {
	        if( !( obj is Length ) )
	        {
	            return 1;
	        }

	        if( IsValid && ( (Length) obj ).IsValid )
	        {
	            return Twips.CompareTo( ( (Length) obj ).Twips );
	        }

	        // When either side is not valid, compares formatted text instead; ToString prints an
	        // invalid or undefined value as "0in", because its unit is Unknown and its stored
	        // number is 0.
	        return string.Compare( ToString(), ((Length)obj).ToString( CultureInfo.InvariantCulture ),
	            StringComparison.InvariantCultureIgnoreCase );
	    }
        /// <summary>
        /// Created on first use by the string constructor; maps raw invalid text to its index, so a
        /// repeated string reuses one slot.
        /// </summary>
        [ThreadStatic]
	    private static IDictionary<string, int> _invalidMap;
        /// <summary>
        /// Slots 0 and 1 hold empty strings, so the reserved undefined and valid indexes never
        /// point at real text; new invalid strings are appended from index 2.
        /// </summary>
        [ThreadStatic]
	    private static List<string> _invalidLengths;

		#region Constructors/Factory methods
		/// <summary>
		/// Static constructor
		/// </summary>
		static Length()
		{
			// default(Length) has index 0, so Empty is undefined and equals any other undefined
			// length.
			Empty = new Length();
			Zero = new Length( 0, Unit.Inches );
		    // The Points field initializer runs before this body, so the array already exists
		    // here; for example, entry 12 becomes "12pt".
		    for ( var idx = Points.Length - 1; idx >= 0; idx-- )
		    {
                // force setting of the 0-1000 points
		        Points[idx] = idx + "pt";
		    }
		}

		/// <summary>
		/// Constructor.  Measure should be like: "2.5in", "2.5pt", "16.2mm", "3cm"
		/// </summary>
		/// <param name="length">Length encoded as a string</param>
		public Length( string length )
		{
			if ( string.IsNullOrEmpty( length ) ) 
			{
				_invalidIdx = 0;
				_length = 0;
				OriginalUnit = Unit.Unknown;
				return;
			}

			// Input made only of whitespace is treated as undefined, like null or empty input, and
			// not as invalid.
			ReadOnlySpan<char> value = length.AsSpan().Trim();
			if ( value.Length == 0 )
			{
				_invalidIdx = 0;
				_length = 0;
				OriginalUnit = Unit.Unknown;
				return;
			}
			// Set to valid before parsing; a failed parse below replaces it with the index of the
			// stored text.
			_invalidIdx = 1;
			if ( !Length.Parse( value, out _length, out var unit ) )
			{
				_length = 0;
				OriginalUnit = Unit.Unknown;
			    if ( _invalidLengths == null )
			    {
			        _invalidMap = new Dictionary<string, int>( StringComparer.InvariantCulture ) {{string.Empty, 0}};
			        _invalidLengths = new List<string>() {string.Empty, string.Empty};
			    }
			    // Keyed by the untrimmed input, so "2xx" and " 2xx" get separate slots.
			    if ( !_invalidMap.TryGetValue( length, out _invalidIdx ) )
			    {
			        _invalidIdx = _invalidLengths.Count;
			        _invalidMap.Add( length, _invalidIdx );
			        _invalidLengths.Add( length );
			    }
			}
			else
			{
				OriginalUnit = unit;
			}
		}

	    /// <summary>
	    /// Constructor. There is no check.  Use at own risk.
	    /// </summary>
	    /// <param name="originalLength"></param>
        /// <param name="originalUnit"></param>
        public Length( double originalLength, Unit originalUnit )
	    {
	        // No range or unit check is done; a value built with Unit.Unknown still counts as
	        // valid but converts to 0 twips.
	        _length = originalLength;
	        OriginalUnit = originalUnit;
            _invalidIdx = 1;
	    }

		/// <summary>
		/// Create a report length from a string.  Returns true if value was successfully converted, false otherwise.
		/// </summary>
		/// <param name="value">Input string</param>
		/// <param name="result">If this method returns true, value containing the newly converted report length.  
		/// If this method returns false, value is undefined.</param>
		/// <returns>True if string was successfully converted, false otherwise.</returns>
		public static bool TryParse( string value, out Length result )
		{
            result = default;
		    var length = new Length( value );
			// Whitespace-only and unparseable input both return false, with result left as
			// default, which is undefined.
			if ( length.IsValid && !length.IsUndefined )
			{
				result = length;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Twips to target unit conversion. Target unit can be: in, cm, mm, pt, pc. Unknown is treated as inches.
		/// </summary>
		/// <param name="twips">Input twips</param>
		/// <param name="target">Target unit. Values can be in, cm, mm, pt, pc.</param>
		/// <returns>Length in the target unit.</returns>
		public static Length FromTwips( float twips, Unit target )
	    {
	        // Divides the twips by the target unit's factor and narrows the result to float; for
	        // example, 2160 twips in Inches gives 1.5in.
	        switch (target)
	        {
	            case Unit.Inches:
	            case Unit.Unknown:
	                // Unknown is mapped to Inches so the result carries a real unit.
	                return new Length((float) (twips / TWIPSPERINCH), Unit.Inches);
                case Unit.Centimeters:
	                return new Length((float) (twips / TWIPSPERCENTIMETER), target);
                case Unit.Millimeters:
	                return new Length((float) (twips / TWIPSPERMILLIMETER), target);
                case Unit.Picas:
	                return new Length((float) (twips / TWIPSPERPICA), target);
                case Unit.Points:
	                return new Length((float) (twips / TWIPSPERPOINT), target);
	        }
	        return new Length(TwipsToString(twips, target));
	    }

		/// <summary>
		/// Converts twips to string representation with specified unit of measure
		/// </summary>
		/// <param name="twips">Inupt value</param>
		/// <param name="target">Unit of measure</param>
		/// <returns>String representing converted value</returns>
		public static string TwipsToString( float twips, Unit target )
		{
			// For example, 720 twips in Inches gives "0.5in", and 200 twips in Points gives the
			// cached "10pt".
			double length;
			string unitStr;
			switch ( target )
			{
                case Unit.Inches:
				case Unit.Unknown:
					length = twips/TWIPSPERINCH;
					unitStr = "in";
					break;
				case Unit.Centimeters:
					length = twips/TWIPSPERCENTIMETER;
					unitStr = "cm";
					break;
				case Unit.Millimeters:
					length = twips/TWIPSPERMILLIMETER;
					unitStr = "mm";
					break;
				case Unit.Picas:
					length = twips/TWIPSPERPICA;
					unitStr = "pc";
					break;
                case Unit.Points:
		            length = twips / TWIPSPERPOINT;
		            // Whole point values from 0 to 1000 reuse a cached string; 250 twips gives
		            // 12.5, which fails the whole-number check and is formatted instead.
		            var ipoint = ( int ) length;
                    if ( ipoint == length && ipoint >= 0 && ipoint < Points.Length )
                    {
                        return Points[ipoint];
                    }
		            unitStr = "pt";
                    break;
                default:
					length = twips;
					unitStr = "";
					break;
			}
			// Invariant culture keeps the decimal separator a dot, so the text parses back through
			// the string constructor.
			return length.ToString( CultureInfo.InvariantCulture ) + unitStr;
		}


		#endregion Constructors


		#region Conversion

		// Conversion constants
		private const float TWIPSPERPOINT = 20f;
		/// <summary>
		/// 1440 twips per inch divided by 2.54 cm per inch; the millimeter factor is one tenth of
		/// this.
		/// </summary>
		private const float TWIPSPERCENTIMETER = 566.92914f;
		private const float TWIPSPERMILLIMETER = 56.692913f;
		private const float TWIPSPERINCH = 1440f;
		private const float TWIPSPERPICA = 240f;

		/// <summary>
		/// Convert specified value from specified values to twips.
		/// </summary>
		/// <returns>Converted value in twips</returns>
		private static float ConvertToTwips(double value, Unit unit)
		{   
			switch ( unit )
			{
				case Unit.Centimeters:
					return (float)(value * 566.9291381835938);
				case Unit.Inches:
					return (float)(value * 1440);
				case Unit.Millimeters:
					return (float)(value * 56.69291305541992);
				case Unit.Picas:
					return (float)(value * 240);
				case Unit.Points:
					return (float)(value * 20);
			}
			// Unknown has no factor, so it converts to 0 twips.
			return 0.0f;
		}

		#endregion


		#region Instance Methods

		/// <summary>
		/// Only a decimal point, an exponent and a leading sign are allowed, so thousands
		/// separators make parsing fail; "1e2pt" parses as 100 points.
		/// </summary>
		private const NumberStyles NUMBERSTYLE = NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent | NumberStyles.AllowLeadingSign;

		private static readonly char[] CharsToTrim = { ' ', '_'};
        /// <summary>
        /// Expects trimmed input: the last two characters must name a unit and everything before
        /// them must be a number. On any failure it returns false with value 0 and unit Unknown.
        /// </summary>
        private static bool Parse( ReadOnlySpan<char> s, out double value, out Unit unit )
        {
            value = 0;
            unit = Unit.Unknown;
            // The shortest accepted form is one digit plus a unit, such as "5in".
            if ( s.Length < 3 )
			{
                return false;
            }
            if ( s[0] == '+' || s[0] == '-')
            {
                if ( s[1] == ' ')
                {
                    // Joins the sign to the number when spaces separate them, so "- 2.5cm" becomes
                    // "-2.5cm"; the length is checked again because trimming can shorten the text.
                    s = (s.Slice(0, 1).ToString() + s.Slice( 2 ).Trim().ToString() ).AsSpan();
                    if ( s.Length < 3 )
                    {
                        return false;
                    }
                }
            }
		    if ( !Length.ValidUnits.TryGetValue( s.Slice( s.Length - 2, 2 ), out unit))
		    {
		        return false;
		    }
			// With exactly three characters the number is a single character, which must be a
			// digit: "5cm" gives 5, and "-cm" fails.
			if ( s.Length == 3 )
			{
				char ch = s[0];
				if ( ch >= '0' && ch <= '9' )
				{
					value = ch - '0';
					return true;
		        }
		        return false;
		    }
            // Spaces and underscores between the number and the unit are dropped, so "2.5 in" and
            // "2.5_in" both give 2.5.
            var subvalue = s.Slice( 0, s.Length - 2 ).Trim( CharsToTrim );

            return double.TryParse(subvalue.ToString(), NUMBERSTYLE, CultureInfo.InvariantCulture, out value );
        }

		#endregion Instance Methods

		#region Operators

		/// <summary>
		/// Returns true if there is no mesure or if the measure has no value specified (all 0's or 
		/// spaces).
		/// </summary>
		public bool IsZero => IsValid && Math.Abs( _length ) < double.Epsilon;

	    #region CompareTo
		/// <summary>
		/// When both are valid they are compared by twips, so 1in and 72pt rank equal. Otherwise
		/// OriginalString is compared, which is the raw text for unparseable input and empty for
		/// undefined input.
		/// </summary>
		public int CompareTo( Length other )
		{
		    if ( IsValid && other.IsValid )
		    {
		        return Twips.CompareTo( other.Twips );
		    }
		    return string.Compare( OriginalString, other.OriginalString, StringComparison.InvariantCultureIgnoreCase );
		}

		public bool Equals( Length other )
        {
            if ( IsValid && other.IsValid )
            {
                if ( OriginalUnit == other.OriginalUnit && OriginalUnit != Unit.Unknown )
                {
                    // With the same known unit, the stored numbers are compared after rounding to
                    // six decimals, so 1.0000001in equals 1in.
                    return Math.Round(OriginalLength, originalLengthPricision) == Math.Round(other.OriginalLength, originalLengthPricision);
                }
                // With different units, the float twips are compared exactly: 1in and 72pt are
                // both 1440 twips, so they are equal.
                return Twips == other.Twips;
            }
            // A valid length never equals one that is not valid; two undefined lengths are equal
            // because both have an empty OriginalString.
            return IsValid == other.IsValid && string.Equals( OriginalString, other.OriginalString, StringComparison.InvariantCultureIgnoreCase );
        }

	    #endregion CompareTo

        public override bool Equals( object obj )
        {
            return obj is Length && Equals((Length) obj);
        }

        public override int GetHashCode()
        {
            // Uses truncated twips, so lengths that are equal across units, such as 1in and 72pt,
            // get the same hash.
            return (int) Twips;
        }

        #region Cast Operators
        /// <summary>
        /// Runs the parsing constructor, so assigning unparseable text records that text in the
        /// current thread's table.
        /// </summary>
        public static implicit operator Length( string length ) 
		{
			return new Length( length );
		}
		public static explicit operator string( Length unit ) 
		{
			return unit.ToString( CultureInfo.InvariantCulture );
		}

        #endregion

		#region ToString
		public override string ToString()
		{
			// Prints up to nine decimals with a minus sign for negatives; the third section prints
			// any value that rounds to zero as plain 0.
			return ToString( "0.#########;-0.#########;0", CultureInfo.InvariantCulture );
		}
        public string ToString( IFormatProvider provider )
        {
            return ToString( "0.#########;-0.#########;0", provider );
        }
        
        /// <summary>
        /// Converts the value of this <see cref="Length"/> to its equivalent string representation.
        /// The numberFormat and provider can be used to affect formatting of the number portion of the string.
        /// </summary>
        /// <param name="numberFormat">
        /// A standard or custom numeric format string to use when converting any numeric values 
        /// that are members of the <see cref="Length"/> struct.
        /// </param>
        /// <param name="provider">
        /// An <see cref="IFormatProvider"/> that supplies culture-specific formatting information used  
        /// when converting any numeric values that are members of the <see cref="Length"/> struct.
        /// </param>
        private string ToString( string numberFormat, IFormatProvider provider )
		{
			switch ( OriginalUnit )
			{
				// Covers Inches and Unknown. An invalid or undefined value has the Unknown unit
				// and stored number 0, so it prints as "0in".
				default: // "in"
                    return ToInches().ToString( numberFormat, provider ) + "in";
				case Unit.Centimeters:
                    return ToCentimeters().ToString( numberFormat, provider ) + "cm";
				case Unit.Millimeters:
                    return ToMillimeters().ToString( numberFormat, provider ) + "mm";
				case Unit.Picas:
                    var picas = ToPica().ToString( numberFormat, provider );
                    return picas + "pc";
                case Unit.Points:
			        // Points are recomputed from twips and not taken from the stored number; whole
			        // values from 0 to 1000 then reuse the cached strings.
			        var fpoint = Twips / TWIPSPERPOINT;
			        var ipoint = ( int ) fpoint;
			        if ( ipoint == fpoint && ipoint >= 0 && ipoint < Points.Length )
			        {
                        return Points[ipoint];
                    }
			        return fpoint.ToString( numberFormat, provider ) + "pt";
			}
		}
		#endregion ToString

	    #region One-liners
		/// <summary>
		/// Each of these To methods returns the stored number as it is when it is already in the
		/// requested unit, which skips the float round trip through twips. Otherwise the method
		/// divides twips by the unit factor; for example, 2.54cm is 1440 twips, which gives 1in.
		/// </summary>
		public float ToMillimeters()
		{
			if ( OriginalUnit == Unit.Millimeters )
				return (float)OriginalLength;
			return Twips/TWIPSPERMILLIMETER;
		}
		public float ToInches()
		{
			if ( OriginalUnit == Unit.Inches )
				return (float)OriginalLength;
			return Twips/TWIPSPERINCH;
		}
		public float ToCentimeters()
		{
			if ( OriginalUnit == Unit.Centimeters )
				return (float)OriginalLength;
			return Twips/TWIPSPERCENTIMETER;
		}
        
        /// <summary>
        /// Convert this Length to points.
        /// </summary>
        /// <returns>Number of points</returns>
        public float ToPoints()
        {
	        if ( OriginalUnit == Unit.Points )
		        return (float) OriginalLength;
	        return Twips / TWIPSPERPOINT;
        }
        
		public float ToTwips()
		{
			return Twips;
		}
		public float ToPica()
		{
			if ( OriginalUnit == Unit.Picas )
				return (float)OriginalLength;
			return Twips/TWIPSPERPICA;
		}
        #endregion One-liners

	    #region Comparison Operators

        /// <summary>
        /// The ordering operators compare twips only, so invalid and undefined values rank as 0.
        /// </summary>
        public static bool operator >( Length unit1, Length unit2 )
		{
			return unit1.Twips > unit2.Twips;
		}
		public static bool operator >=( Length unit1, Length unit2 )
		{
			return unit1.Twips >= unit2.Twips;
		}
		public static bool operator <( Length unit1, Length unit2 )
		{
			return unit1.Twips < unit2.Twips;
		}
		public static bool operator <=( Length unit1, Length unit2 )
		{
			return unit1.Twips <= unit2.Twips;
		}
		public static bool operator ==( Length unit1, Length unit2 )
		{
            return unit1.Equals( unit2 );
		}
		/// <summary>
		/// A valid length and one that is not valid are always unequal. Valid pairs are compared by
		/// twips only, without the six-decimal rounding that Equals applies to same-unit values.
		/// </summary>
		public static bool operator !=( Length unit1, Length unit2 )
		{
            if ( unit1.IsValid != unit2.IsValid )
            {
                return true;
            }
            if ( unit1.IsValid )
            {
                return unit1.Twips != unit2.Twips;
            }
            return !string.Equals( unit1.OriginalString, unit2.OriginalString, StringComparison.InvariantCultureIgnoreCase );
        }

        #endregion

        #region Math

        public static Length operator +( Length unit1, Length unit2 )
        {
            return Add( unit1, unit2 );
        }
        
	    /// <summary>
	    /// The shortcut checks use ==, which calls Equals. Any undefined value matches Empty, and
	    /// any valid value of 0 twips, such as 0cm, matches Zero, so the other operand is returned
	    /// in its own unit.
	    /// </summary>
	    public static Length Add( Length unit1, Length unit2 )
		{
			if (unit1 == Length.Empty) return unit2;
			if (unit2 == Length.Empty) return unit1;
			if (unit1 == Length.Zero) return unit2;
			if (unit2 == Length.Zero) return unit1;
		    // With the same known unit, the rounded stored numbers are added and the unit is kept;
		    // for example, 1.5in + 2in = 3.5in.
		    if (unit1.OriginalUnit == unit2.OriginalUnit && unit1.OriginalUnit != Unit.Unknown && !unit1.IsUndefined &&
                !unit2.IsUndefined )
		    {
		        //Don't convert units
                return new Length( Math.Round(unit1.OriginalLength, originalLengthPricision) + 
                    Math.Round(unit2.OriginalLength, originalLengthPricision), unit1.OriginalUnit );
		    }
		    // With mixed units, twips are summed and converted to unit1's unit, or to unit2's unit
		    // if unit1 is undefined: 1in + 72pt = 2880 twips = 2in. An unparseable operand adds 0
		    // twips.
		    return Length.FromTwips( unit1.Twips + unit2.Twips, unit1.IsUndefined? unit2.OriginalUnit : unit1.OriginalUnit );
		}

        public static Length Multiply( Length unit, float scale )
        {
            // An Unknown-unit or undefined input has 0 twips, so the result is 0in.
            if ( unit.OriginalUnit == Unit.Unknown || unit.IsUndefined )
            {
                return Length.FromTwips(unit.Twips * scale, Unit.Unknown );
            }
            // A known unit is kept, so 2cm * 1.5 gives 3cm, rounded to six decimals.
            return new Length( Math.Round(unit.OriginalLength * scale, originalLengthPricision), unit.OriginalUnit ); 
        }

        public static Length operator -( Length l )
	    {
	        // Uses the stored number directly, so negating an invalid or undefined length gives a
	        // valid 0 with the Unknown unit.
	        return new Length( -l.OriginalLength, l.OriginalUnit );
	    }
        
        public static Length operator -( Length unit1, Length unit2 )
        {
            return Subtract(unit1, unit2);
        }
        
		public static Length Subtract( Length unit1, Length unit2 )
		{	
			// Only the right operand is checked against Empty and Zero; a left operand of zero
			// still goes through the subtraction.
			if (unit2 == Length.Empty) return unit1;
			if (unit2 == Length.Zero) return unit1;
		    if (unit1.OriginalUnit == unit2.OriginalUnit && unit1.OriginalUnit != Unit.Unknown && !unit1.IsUndefined &&
                !unit2.IsUndefined )
		    {
		        //Don't convert units
                return new Length( Math.Round(unit1.OriginalLength - unit2.OriginalLength, originalLengthPricision), unit1.OriginalUnit );
		    }
		    // For example, 1in - 36pt: 1440 - 720 = 720 twips, returned in inches as 0.5in.
		    return Length.FromTwips( unit1.Twips - unit2.Twips, unit1.IsUndefined ? unit2.OriginalUnit : unit1.OriginalUnit );
		}

        /// <summary>
        /// Returns a ratio with no unit, rounded to six decimals.
        /// </summary>
        public static double Divide( Length unit1, Length unit2 )
        {
            // Because the check uses equality with Zero, any valid divisor of 0 twips throws,
            // including 0cm.
            if ( unit2 == Length.Empty || unit2 == Length.Zero)
            {
                throw new DivideByZeroException();
            }
            if ( unit1.OriginalUnit == unit2.OriginalUnit && unit1.OriginalUnit != Unit.Unknown && !unit1.IsUndefined &&
                !unit2.IsUndefined )
            {
                // For example, 3in / 1.5in = 2.
                return Math.Round(unit1.OriginalLength / unit2.OriginalLength, originalLengthPricision);
            }
            // For example, 1in / 36pt = 1440 / 720 = 2.
            return Math.Round(unit1.Twips / unit2.Twips, originalLengthPricision);
        }
        
        /// <summary>
        /// List.Validate uses this to split a list's width or height by RowsOrColumnsCount.
        /// </summary>
        public static Length DivideBy(Length unit, float divisor)
        {
            if (divisor == 0) throw new DivideByZeroException();
            if (unit.IsUndefined)
            {
                // An undefined length gives Zero (0in) and not an undefined result.
                return Zero;
            }
            // For example, 6in / 4 = 2160 twips, converted back to 1.5in; an Unknown unit comes
            // back as inches.
            return Length.FromTwips( ( float ) Math.Round( unit.Twips / divisor, originalLengthPricision ),
                unit.OriginalUnit == Unit.Unknown ? Unit.Inches : unit.OriginalUnit);
        }

        #endregion

        #endregion Operators

        #region Constants

        /// <summary>
        /// An undefined length without a value.
        /// </summary>
        public static readonly Length Empty;

        /// <summary>
        /// 0 inches.
        /// </summary>
        public static readonly Length Zero;

        #endregion Constants

        // we are using this strings first 1000. 
        private static readonly string[] Points = new string[1001];
    }
}
