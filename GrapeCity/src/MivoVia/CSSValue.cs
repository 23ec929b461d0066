/*
 * Holds one CSS property value as a unit tag (eCSSUnit) plus a ValueUnion payload whose int,
 * float, string or colour slot is read according to that tag. Constructors and Set methods check
 * the unit against ranges of eCSSUnit, so they rely on its declaration order, and they fall back
 * to the Null unit with an empty union when the check fails. Getters return the payload only when
 * the unit fits their category and otherwise give 0 or an empty string. Lengths convert to twips
 * or pixels through UnitConverter. CopyFrom and Equals both branch on the same four categories:
 * string, integer, colour, then float.
 */
using System;
using System.Drawing;
using System.Text;

namespace MivoVia
{
	/// <summary>
	/// A mutable value type: assigning or passing a CSSValue copies the unit and the union, so Set
	/// methods and CopyFrom change only the variable they are called on.
	/// </summary>
	public struct CSSValue
	{
		/// <summary>
		/// The Value Unit
		/// </summary>
		internal eCSSUnit m_unit;
		/// <summary>
		/// Payload read according to m_unit; a Null unit comes with a fresh union, as Reset and the
		/// rejecting constructor branches leave it.
		/// </summary>
		private GrapeCity.ActiveReports.Internal.ValueUnion m_value;

		/// <summary>
		/// Class Constructor taking no values.
		/// </summary>
		public CSSValue(eCSSUnit aUnit)
		{
			m_unit = aUnit;
            // An empty union means only the unit carries meaning, as for keyword units.
            m_value = new GrapeCity.ActiveReports.Internal.ValueUnion();
        }

		/// <summary>
		/// Class Constructor taking an int value.
		/// </summary>
		public CSSValue(int aValue, eCSSUnit aUnit)
		{
			m_unit = aUnit;
            m_value = new GrapeCity.ActiveReports.Internal.ValueUnion();

            // Example: new CSSValue(5, eCSSUnit.Percent) fails this test and ends with unit Null
            // and IntValue 0, not a percentage.
            if ((eCSSUnit.Integer == aUnit) || (eCSSUnit.Enumerated == aUnit) )
			{
				m_value.IntValue = aValue;
			}
			else
			{
				m_unit = eCSSUnit.Null;
				m_value.IntValue = 0;
			}
		}

		/// <summary>
		/// Class Constructor taking a float value.
		/// </summary>
		public CSSValue(float aValue, eCSSUnit aUnit)
		{
			m_unit = aUnit;
            m_value = new GrapeCity.ActiveReports.Internal.ValueUnion();

            // Accepts Percent and every unit declared after it in eCSSUnit, so the test depends on
            // the enum's order.
            if (eCSSUnit.Percent <= aUnit)
			{
				m_value.FloatValue = aValue;
			}
			else
			{
				m_unit = eCSSUnit.Null;
				m_value.IntValue = 0;
			}
		}

		/// <summary>
		/// Class Constructor taking a string refernce value.
		/// </summary>
		public CSSValue(string aValue, eCSSUnit aUnit)
		{
			m_unit = aUnit;
            m_value = new GrapeCity.ActiveReports.Internal.ValueUnion();

            // Ident through URL, inclusive, are the string units; GetStringValue, SetStringValue,
            // CopyFrom and Equals test the same range.
            if (((eCSSUnit.Ident <= aUnit) && (aUnit <= eCSSUnit.URL)))
			{
				m_value.StringValue = aValue;
			}
			else
			{
				m_unit = eCSSUnit.Null;
				m_value.IntValue = 0;
			}
		}

        /// <summary>
        /// Stores the unit as given, with no range check. StringValue is set after ColorValue, so
        /// the union's ToString returns the original syntax text.
        /// </summary>
        public CSSValue(eCSSUnit eColorUnit, Color aValue, string sOriginalSyntax)
        {
            m_unit = eColorUnit;
            m_value = new GrapeCity.ActiveReports.Internal.ValueUnion();

            m_value.ColorValue = aValue;
            m_value.StringValue = sOriginalSyntax;
        }



        /// <summary>
        /// Read/Write Property allowing the setting of the Value Unit.
        /// </summary>
        public eCSSUnit Unit
		{
			get
			{
				return m_unit;
			}
			set
			{
				// Changes only the tag; the union keeps its data, and getters then read it under
				// the new unit's rules.
				m_unit = value;
			}
		}

		public bool IsColorUnit()
		{
			// GetStringValue, CopyFrom, Equals and GetHashCode all use this RGB to ColorHWB range.
			return (eCSSUnit.RGB <= m_unit) && (m_unit <= eCSSUnit.ColorHWB);
		}

		public bool IsLengthUnit()
		{
			return (eCSSUnit.Inch <= m_unit) && (m_unit <= eCSSUnit.Char);
		}

		public bool IsFixedLengthUnit()
		{
			return (eCSSUnit.Inch <= m_unit) && (m_unit <= eCSSUnit.Cicero);
		}

		public bool IsRelativeLengthUnit()
		{
			return (eCSSUnit.EM <= m_unit) && (m_unit <= eCSSUnit.Char);
		}

		public bool IsAngularUnit()
		{
			return (eCSSUnit.Deg <= m_unit) && (m_unit <= eCSSUnit.Grad);
		}

		public bool IsFrequencyUnit()
		{
			return (eCSSUnit.Hertz <= m_unit) && (m_unit <= eCSSUnit.KHertz);
		}

		public bool IsTimeUnit()
		{
			return (eCSSUnit.Seconds <= m_unit) && (m_unit <= eCSSUnit.MilliSeconds);
		}

		/**
		* GetIntValue - helper to get an integer value.
		* @return - integer
		**/
		public int GetIntValue()
		{
			// A wrong unit also yields 0, so 0 alone cannot tell a stored zero from a mismatch.
			int value = 0;

			if (((m_unit == eCSSUnit.Integer) || (m_unit == eCSSUnit.Enumerated)))
			{
				value = m_value.IntValue;
			}

			return value;
		}

		public float GetPercentValue()
		{
			float value = 0;

			if ((m_unit == eCSSUnit.Percent))
			{
				value = m_value.FloatValue;
			}

			return value;
		}

		public float GetFloatValue()
		{
			float value = 0;

			// Any unit at or after Number in eCSSUnit reads the float slot; lower units give 0.
			if ((eCSSUnit.Number <= m_unit))
			{
				value = m_value.FloatValue;
			}

			return value;
		}

		public string GetStringValue()
		{
			string sTemp = string.Empty;

			// For colour units this returns the original syntax stored with the colour.
			if (((eCSSUnit.Ident <= m_unit) && (m_unit <= eCSSUnit.URL)) || IsColorUnit())
			{
				sTemp = m_value.StringValue;
			}

			return sTemp;
		}

        public Color GetColorValue()
        {
            // No unit check: for a non-colour value this is whatever the colour slot holds, the
            // default Color unless a colour was stored.
            return m_value.ColorValue;
        }

		public float GetLengthTwips(float aTwipsPerPixel)
		{
			float twips = 0;

			// Relative units (EM to Char) pass this check but match no case, so they give 0, as do
			// non-length units.
			if (IsLengthUnit())
			{
				switch (m_unit)
				{
				case eCSSUnit.Inch:
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.InchesToTwips(m_value.FloatValue);
					break;
				case eCSSUnit.Foot:
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.FeetToTwips(m_value.FloatValue);
					break;
				case eCSSUnit.Mile:
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.MilesToTwips(m_value.FloatValue);
					break;
				case eCSSUnit.Millimeter:
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.MillimetersToTwips(m_value.FloatValue);
					break;
				case eCSSUnit.Centimeter:
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.CentimetersToTwips(m_value.FloatValue);
					break;
				case eCSSUnit.Meter:
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.MetersToTwips(m_value.FloatValue);
					break;
				case eCSSUnit.Kilometer:
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.KilometersToTwips(m_value.FloatValue);
					break;
				case eCSSUnit.Point:
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.FloatPointsToTwips(m_value.FloatValue);
					break;
				case eCSSUnit.Pica:
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.PicasToTwips(m_value.FloatValue);
					break;
				case eCSSUnit.Didot:
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.DidotsToTwips(m_value.FloatValue);
					break;
				case eCSSUnit.Cicero:
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.CicerosToTwips(m_value.FloatValue);
					break;
				case eCSSUnit.Pixel:
					// Only pixels need the device ratio; every other case uses a fixed
					// UnitConverter helper.
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.PixelsToTwips(m_value.FloatValue, aTwipsPerPixel);
					break;
				}
			}

			return twips;
		}

		public float GetLengthPixels(float aPixelsPerTwip)
		{
			float twips = 0;

			if (IsLengthUnit())
			{
				switch (m_unit)
				{
				case eCSSUnit.Inch:
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.InchesToTwips(m_value.FloatValue);
					// Each fixed unit goes to twips and then to pixels, so the variable named
					// twips holds pixels by the end of the case.
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.TwipsToPixels(twips, aPixelsPerTwip);
					break;
				case eCSSUnit.Foot:
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.FeetToTwips(m_value.FloatValue);
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.TwipsToPixels(twips, aPixelsPerTwip);
					break;
				case eCSSUnit.Mile:
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.MilesToTwips(m_value.FloatValue);
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.TwipsToPixels(twips, aPixelsPerTwip);
					break;
				case eCSSUnit.Millimeter:
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.MillimetersToTwips(m_value.FloatValue);
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.TwipsToPixels(twips, aPixelsPerTwip);
					break;
				case eCSSUnit.Centimeter:
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.CentimetersToTwips(m_value.FloatValue);
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.TwipsToPixels(twips, aPixelsPerTwip);
					break;
				case eCSSUnit.Meter:
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.MetersToTwips(m_value.FloatValue);
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.TwipsToPixels(twips, aPixelsPerTwip);
					break;
				case eCSSUnit.Kilometer:
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.KilometersToTwips(m_value.FloatValue);
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.TwipsToPixels(twips, aPixelsPerTwip);
					break;
				case eCSSUnit.Point:
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.FloatPointsToTwips(m_value.FloatValue);
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.TwipsToPixels(twips, aPixelsPerTwip);
					break;
				case eCSSUnit.Pica:
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.PicasToTwips(m_value.FloatValue);
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.TwipsToPixels(twips, aPixelsPerTwip);
					break;
				case eCSSUnit.Didot:
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.DidotsToTwips(m_value.FloatValue);
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.TwipsToPixels(twips, aPixelsPerTwip);
					break;
				case eCSSUnit.Cicero:
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.CicerosToTwips(m_value.FloatValue);
					twips = GrapeCity.ActiveReports.Internal.UnitConverter.TwipsToPixels(twips, aPixelsPerTwip);
					break;
				case eCSSUnit.Pixel:
					// Pixel values return unchanged, without using aPixelsPerTwip.
					return m_value.FloatValue;
				case eCSSUnit.EM:
				case eCSSUnit.EN:
				case eCSSUnit.XHeight:
				case eCSSUnit.CapHeight:
				case eCSSUnit.Char:
					// Font-relative lengths need a font size, which this struct does not hold, so
					// they return 0.
					return 0;
				default:
					return 0;
				}
			}
			else
				return 0;

			return twips;
		}

		public void SetIntValue(int aValue, eCSSUnit aUnit)
		{
			// Resetting first means a rejected unit leaves the value Null and empty;
			// SetIntValue(7, eCSSUnit.Percent) clears the old contents and stores nothing.
			Reset();

			if ((eCSSUnit.Integer == aUnit) || (eCSSUnit.Enumerated == aUnit))
			{
				m_unit = aUnit;
				m_value.IntValue = aValue;
			}
		}

		public void SetPercentValue(float aValue)
		{
			Reset();

            // No unit check here: any float becomes a Percent.
            m_unit = eCSSUnit.Percent;
			m_value.FloatValue = aValue;
		}

		public void Reset()
		{
			m_unit = eCSSUnit.Null;
			m_value = new GrapeCity.ActiveReports.Internal.ValueUnion();
		}


		public void SetFloatValue(float aValue, eCSSUnit aUnit)
		{
			Reset();

			if ((eCSSUnit.Number <= aUnit))
			{
				m_unit = aUnit;
				m_value.FloatValue = aValue;
			}
		}

		public void SetStringValue(string aValue, eCSSUnit aUnit)
		{
			Reset();

			if (((eCSSUnit.Ident <= aUnit) && (aUnit <= eCSSUnit.URL)))
			{
				m_unit = aUnit;
				m_value.StringValue = aValue;
			}
		}

        public void SetColorValue(eCSSUnit eColorUnit, Color aValue, string sOriginalSyntax)
        {
            // Like the colour constructor, this takes the unit without a range check.
            Reset();

            m_unit = eColorUnit;

            m_value.ColorValue = aValue;
            m_value.StringValue = sOriginalSyntax;
        }

		/// <summary>
		/// sets the unit to auto, and keeps newly initialized raw data flushed.
		/// </summary>
		public void SetAutoValue()
		{
			// Reset clears the payload, so the keyword unit carries no leftover data.
			Reset();

			m_unit = eCSSUnit.Auto;
		}

		/// <summary>
		/// sets the unit to inherit, and keeps newly initialized raw data flushed.
		/// </summary>
		public void SetInheritValue()
		{
			Reset();

			m_unit = eCSSUnit.Inherit;
		}

		/// <summary>
		/// sets the unit to none, and keeps newly initialized raw data flushed.
		/// </summary>
		public void SetNoneValue()
		{
			Reset();

			m_unit = eCSSUnit.None;
		}

		/// <summary>
		/// sets the unit to normal, and keeps newly initialized raw data flushed.
		/// </summary>
		public void SetNormalValue()
		{
			Reset();

			m_unit = eCSSUnit.Normal;
		}

		public string ToDebugString()
		{
			StringBuilder msResult = new StringBuilder();

			msResult.Append("Unit=[");
			msResult.Append(m_unit.ToString());
			msResult.Append("] Value=[");
			// Example: an Integer value of 3 prints as Unit=[Integer] Value=[3].
			msResult.Append(m_value.ToString());
			msResult.Append("]");

			return msResult.ToString();
		}

		/// <summary>
		/// Not much need for this... probably still handy for debugging though.
		/// </summary>
		public override string ToString()
		{
			// For colour units this is the original syntax text, not the colour.
			return m_value.ToString();
		}

        /// <summary>
        /// Implement a Copy on the CSSValue type
        /// </summary>
        public void CopyFrom(CSSValue aSource)
		{
			Reset();

			// Each branch goes through a Set method, which applies that method's unit check again
			// to the source unit.
			if (((eCSSUnit.Ident <= aSource.Unit) && (aSource.Unit <= eCSSUnit.URL)))
			{
				SetStringValue(aSource.GetStringValue(), aSource.Unit);
			}
			else if (((eCSSUnit.Integer == aSource.Unit) || (eCSSUnit.Enumerated == aSource.Unit)))
			{
				SetIntValue(aSource.GetIntValue(), aSource.Unit);
			}
            else if (aSource.IsColorUnit())
            {
                // Passes the colour and its original syntax text, so both are copied.
                SetColorValue(aSource.Unit, aSource.GetColorValue(), aSource.GetStringValue());
            }
			else
			{
				// A source unit below Number reads as 0 and is then rejected by SetFloatValue, so
				// the copy ends as Null.
				SetFloatValue(aSource.GetFloatValue(), aSource.Unit);
			}
		}

		/// <summary>
		/// An overloaded Equals method that supports CSSValue types.
		/// </summary>
		public override bool Equals(object obj)
		{
			try
			{
				if(obj == null)
					return false;

				try
				{
					// Make sure we use CSSValue Type
					CSSValue valObj = (CSSValue)obj;

					// Compare the Unit Types
					if (valObj.Unit == this.Unit)
					{
						if (((eCSSUnit.Ident <= this.Unit) && (this.Unit <= eCSSUnit.URL)))
						{
							if (this.GetStringValue() == valObj.GetStringValue())
                                return true;
						}
						else if (((eCSSUnit.Integer == this.Unit) || (eCSSUnit.Enumerated == this.Unit)))
						{
							if (this.GetIntValue() == valObj.GetIntValue())
                                return true;
						}
                        else if( this.IsColorUnit() )
                        {
                            // Only the Color is compared, so colours written with different
                            // original syntax still count as equal.
                            if( this.GetColorValue() == valObj.GetColorValue() )
                                return true;
                        }
						else
						{
							// Plain float equality, so a NaN payload never equals itself.
							if (this.GetFloatValue() == valObj.GetFloatValue())
                                return true;
						}
					}
				}
				catch (Exception)
				{
					return false;
				}
			}
			catch (Exception)
			{
                return false;
            }

            return false;
        }

		/// <summary>
		/// An overloaded == operator that supports the CSSValue type.
		/// Assumes that objects can be NULL.
		/// </summary>
		public static bool operator==(CSSValue valA, CSSValue valB)
		{
			if ((object)valA == null)
			{
				if ((object)valB == null)
					return true;

				return false;
			}
			else
			{
				// Delegates to Equals, so == applies the same per-unit comparison.
				return valA.Equals(valB);
			}
		}

		/// <summary>
		/// An overloaded != operator that supports the CSSValue type.
		/// Assumes that objects can be NULL.
		/// </summary>
		public static bool operator!=(CSSValue valA, CSSValue valB)
		{
            return !(valA == valB);
		}

		/// <summary>
		/// We overrode the Equals and GetHashCode members because we also overrode the == operator.
		/// </summary>
		public override int GetHashCode()
		{
			// Colour units hash only the unit and the colour, as Equals compares. Other units feed
			// the unit and the whole union into the hash.
			if (IsColorUnit())
				return m_unit.GetHashCode() ^ m_value.ColorValue.GetHashCode();
			return m_unit.GetHashCode() ^ m_value.GetHashCode();
		}
	}
}
