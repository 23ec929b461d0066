using GrapeCity.ActiveReports.Internal;
using System;
using System.Drawing;
using System.Text;
namespace MivoVia
{
    /// <summary>
    /// Described a CSS value
    /// </summary>
    public struct CSSValue
    {
        /// <summary>
        /// The unit kind comes from the enum's integer value, so each kind occupies a fixed range.
        /// A member outside every range passes none of the kind checks. Every unit at or above
        /// MinFloatUnit stores its number as a float, including lengths, angles, frequencies and
        /// times.
        /// </summary>
        private const int MinStringUnit = 10;
        private const int MaxStringUnit = 14;
        private const int MinIntUnit = 50;
        private const int MaxIntUnit = 51;
        private const int MinColorUnit = 80;
        private const int MaxColorUnit = 83;
        private const int MinNumberUnit = 90;
        private const int MinFloatUnit = 91;
        private const int MinLengthUnit = 100;
        /// <summary>
        /// Lengths from 100 to 401 are fixed and lengths from 800 to 900 are relative. A unit from
        /// 402 to 799 passes IsLengthUnit but neither of the narrower checks.
        /// </summary>
        private const int MaxFixedLengthUnit = 401;
        private const int MinRelativeLengthUnit = 800;
        private const int MaxLengthUnit = 900;
        private const int MinAngularUnit = 1000;
        private const int MaxAngularUnit = 1002;
        private const int MinFrequencyUnit = 2000;
        private const int MaxFrequencyUnit = 2001;
        private const int MinTimeUnit = 3000;
        private const int MaxTimeUnit = 3001;

        /// <summary>
        /// The CSS unit
        /// </summary>
        internal eCSSUnit m_unit;
        #region description of value

        /// <summary>
        /// The CSS value
        /// </summary>
        private ei m_value;
        #endregion

        /// <summary>
        /// Constructor for unit with no value
        /// </summary>
        public CSSValue(eCSSUnit aUnit)
        {
            m_unit = aUnit;
            m_value = default(ei);
        }

        /// <summary>
        /// Overloaded constructor that sets the value to the specified integer value and unit combination.
        /// </summary>
        /// <param name="aValue">integer value</param>
        /// <param name="aUnit">Unit for value</param>
        public CSSValue(int aValue, eCSSUnit aUnit)
        {
            m_unit = aUnit;
            m_value = default(ei);
            // Only Integer and Enumerated keep the number. Any other unit turns the value into
            // Null with zero instead of storing an int under a mismatched unit.
            if ((eCSSUnit.Integer == aUnit) || (eCSSUnit.Enumerated == aUnit))
            {
                m_value.IntValue = (int)aValue;
            }
            else
            {
                m_unit = eCSSUnit.Null;
                m_value.IntValue = 0;
            }
        }

        /// <summary>
        /// Overloaded constructor that sets the value to the specified float value.
        /// </summary>
        /// <param name="aValue">number value</param>
        /// <param name="aUnit">Unit for value</param>
        public CSSValue(float aValue, eCSSUnit aUnit)
        {
            m_unit = aUnit;
            m_value = default(ei);
            // Any unit at or above MinNumberUnit accepts the float. Lower units become Null with
            // zero.
            if (MinNumberUnit <= (int)aUnit)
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
        /// Overloaded constructor that sets the value with the specified unit and string.
        /// </summary>
        /// <param name="aValue">string for value</param>
        /// <param name="aUnit">Unit for value</param>
        public CSSValue(string aValue, eCSSUnit aUnit)
        {
            m_unit = aUnit;
            m_value = default(ei);
            if ((MinStringUnit <= (int)aUnit) && ((int)aUnit <= MaxStringUnit))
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
        /// The colour and the text it was written as are both kept. GetStringValue returns that
        /// text for colour units.
        /// </summary>
        public CSSValue(eCSSUnit eColorUnit, Color aValue, string sOriginalSyntax)
        {
            m_unit = eColorUnit;
            m_value = default(ei);
            m_value.ColorValue = aValue;
            m_value.StringValue = sOriginalSyntax;
        }

        /// <summary>
        /// Manage the unit withe the specified value.
        /// </summary>
        /// <value>The unit.</value>
        public eCSSUnit Unit
        {
            get
            {
                return m_unit;
            }
            // Changing only the unit keeps the stored value, so the getters then read it as the
            // new unit's kind.
            set
            {
                m_unit = value;
            }
        }

        /// <summary>
        /// Is the value a color value
        /// </summary>
        public bool IsColorUnit()
        {
            return (MinColorUnit <= (int)m_unit) && ((int)m_unit <= MaxColorUnit);
        }

        /// <summary>
        /// Does the value specify a length
        /// </summary>
        public bool IsLengthUnit()
        {
            return (MinLengthUnit <= (int)m_unit) && ((int)m_unit <= MaxLengthUnit);
        }

        /// <summary>
        /// Does the value specify a fixed length
        /// </summary>
        public bool IsFixedLengthUnit()
        {
            return (MinLengthUnit <= (int)m_unit) && ((int)m_unit <= MaxFixedLengthUnit);
        }

        /// <summary>
        /// Does the value specify a relative length
        /// </summary>
        public bool IsRelativeLengthUnit()
        {
            return (MinRelativeLengthUnit <= (int)m_unit) && ((int)m_unit <= MaxLengthUnit);
        }

        /// <summary>
        /// Does the value specify a angle
        /// </summary>
        public bool IsAngularUnit()
        {
            return (MinAngularUnit <= (int)m_unit) && ((int)m_unit <= MaxAngularUnit);
        }

        /// <summary>
        /// Does the value specify a frequency
        /// </summary>
        public bool IsFrequencyUnit()
        {
            return (MinFrequencyUnit <= (int)m_unit) && ((int)m_unit <= MaxFrequencyUnit);
        }

        /// <summary>
        /// Does the value specify a time
        /// </summary>
        public bool IsTimeUnit()
        {
            return (MinTimeUnit <= (int)m_unit) && ((int)m_unit <= MaxTimeUnit);
        }

        /// <summary>
        /// Return integer value or "0" (zero) if not integer or enumerated value.
        /// </summary>
        public int GetIntValue()
        {
            if ((eCSSUnit.Integer == m_unit) || (eCSSUnit.Enumerated == m_unit))
            {
                return m_value.IntValue;
            }
            else
                return 0;
        }

        /// <summary>
        /// Return percentage value "0" (zero) if not percentage. 
        /// </summary>
        public float GetPercentValue()
        {
            if (eCSSUnit.Percent == m_unit)
            {
                return m_value.FloatValue;
            }
            return 0.0f;
        }

        /// <summary>
        /// Return float value or zero if not a float value.
        /// </summary>
        public float GetFloatValue()
        {
            if (MinFloatUnit <= (int)m_unit)
            {
                return m_value.FloatValue;
            }
            else
                return 0.0f;
        }

        /// <summary>
        /// Return string value or Empty string if not a string value.
        /// </summary>
        public string GetStringValue()
        {
            // Colour units share the string slot, which holds the original colour syntax.
            if (((MinStringUnit <= (int)m_unit) && ((int)m_unit <= MaxStringUnit)) || IsColorUnit())
            {
                return m_value.StringValue;
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Return color value or Color.Empty if not a color value.
        /// </summary>
        public Color GetColorValue()
        {
            return m_value.ColorValue;
        }

        /// <summary>
        /// Return absolute length in twips for specified length unit or zero if not an absolute length unit
        /// </summary>
        public float GetLengthTwips(float aTwipsPerPixel)
        {
            // Relative units and any length not listed in the switch fall through and yield zero.
            // Pixel is the only case that uses aTwipsPerPixel. For example, 2 in is 2880 twips, at
            // 1440 twips per inch.
            if (IsLengthUnit())
            {
                switch (m_unit)
                {
                    case eCSSUnit.Inch:
                        return em.InchesToTwips(m_value.FloatValue);
                    case eCSSUnit.Foot:
                        return em.FeetToTwips(m_value.FloatValue);
                    case eCSSUnit.Mile:
                        return em.MilesToTwips(m_value.FloatValue);
                    case eCSSUnit.Millimeter:
                        return em.MillimetersToTwips(m_value.FloatValue);
                    case eCSSUnit.Centimeter:
                        return em.CentimetersToTwips(m_value.FloatValue);
                    case eCSSUnit.Meter:
                        return em.MetersToTwips(m_value.FloatValue);
                    case eCSSUnit.Kilometer:
                        return em.KilometersToTwips(m_value.FloatValue);
                    case eCSSUnit.Point:
                        return em.FloatPointsToTwips(m_value.FloatValue);
                    case eCSSUnit.Pica:
                        return em.PicasToTwips(m_value.FloatValue);
                    case eCSSUnit.Didot:
                        return em.DidotsToTwips(m_value.FloatValue);
                    case eCSSUnit.Cicero:
                        return em.CicerosToTwips(m_value.FloatValue);
                    case eCSSUnit.Pixel:
                        return em.PixelsToTwips(m_value.FloatValue, aTwipsPerPixel);
                }
            }
            return 0.0f;
        }

        /// <summary>
        /// Return absolute length in pixels for specified length unit or zero if not an absolute length unit
        /// </summary>
        public float GetLengthPixels(float aPixelsPerTwip)
        {
            // This stays zero for a unit that is not a length.
            var fTwips = 0.0f;
            if (IsLengthUnit())
            {
                switch (m_unit)
                {
                    case eCSSUnit.Inch:
                        fTwips = em.InchesToTwips(m_value.FloatValue);
                        break;
                    case eCSSUnit.Foot:
                        fTwips = em.FeetToTwips(m_value.FloatValue);
                        break;
                    case eCSSUnit.Mile:
                        fTwips = em.MilesToTwips(m_value.FloatValue);
                        break;
                    case eCSSUnit.Millimeter:
                        fTwips = em.MillimetersToTwips(m_value.FloatValue);
                        break;
                    case eCSSUnit.Centimeter:
                        fTwips = em.CentimetersToTwips(m_value.FloatValue);
                        break;
                    case eCSSUnit.Meter:
                        fTwips = em.MetersToTwips(m_value.FloatValue);
                        break;
                    case eCSSUnit.Kilometer:
                        fTwips = em.KilometersToTwips(m_value.FloatValue);
                        break;
                    case eCSSUnit.Point:
                        fTwips = em.FloatPointsToTwips(m_value.FloatValue);
                        break;
                    case eCSSUnit.Pica:
                        fTwips = em.PicasToTwips(m_value.FloatValue);
                        break;
                    case eCSSUnit.Didot:
                        fTwips = em.DidotsToTwips(m_value.FloatValue);
                        break;
                    case eCSSUnit.Cicero:
                        fTwips = em.CicerosToTwips(m_value.FloatValue);
                        break;
                    // Pixel values are already in pixels and skip the trip through twips, so
                    // aPixelsPerTwip has no effect on them.
                    case eCSSUnit.Pixel:
                        return m_value.FloatValue;
                    case eCSSUnit.EM:
                    case eCSSUnit.EN:
                    case eCSSUnit.XHeight:
                    case eCSSUnit.CapHeight:
                    case eCSSUnit.Char:
                        return 0.0f;
                    default:
                        return 0.0f;
                }
                // Only the fixed units that broke out of the switch with a twips figure reach this
                // line; every other case has already returned. With a twip at 1/1440 inch, 0.5 in
                // is 720 twips before it is converted.
                fTwips = em.TwipsToPixels(fTwips, aPixelsPerTwip);
            }
            return fTwips;
        }

        /// <summary>
        /// Sets the integer value with the specified integer and unit combination.
        /// </summary>
        /// <param name="aValue">integer value</param>
        /// <param name="aUnit">unit for integer value</param>
        public void SetIntValue(int aValue, eCSSUnit aUnit)
        {
            // Reset runs first, so a rejected unit leaves the value Null and empty instead of
            // keeping the previous contents.
            Reset();
            if ((eCSSUnit.Integer == aUnit) || (eCSSUnit.Enumerated == aUnit))
            {
                m_unit = aUnit;
                m_value.IntValue = aValue;
            }
        }

        /// <summary>
        /// Sets the value with the specified percent value.
        /// </summary>
        /// <param name="aValue">percent value</param>
        public void SetPercentValue(float aValue)
        {
            // There is no range check, so any float, including a negative value or one over 100,
            // is stored as a percent.
            Reset();
            m_unit = eCSSUnit.Percent;
            m_value.FloatValue = aValue;
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public void Reset()
        {
            m_unit = eCSSUnit.Null;
            m_value = default(ei);
        }

        /// <summary>
        /// Sets the value with the specified float and unit combination.
        /// </summary>
        /// <param name="aValue">its a float value</param>
        /// <param name="aUnit">unit for float value</param>
        public void SetFloatValue(float aValue, eCSSUnit aUnit)
        {
            Reset();
            // A unit below MinFloatUnit is rejected and leaves the value Null after the reset.
            if (MinFloatUnit <= (int)aUnit)
            {
                m_unit = aUnit;
                m_value.FloatValue = aValue;
            }
        }

        /// <summary>
        /// Sets the value with the specified string and unit combination.
        /// </summary>
        /// <param name="aValue">string value</param>
        /// <param name="aUnit">unit for string</param>
        public void SetStringValue(string aValue, eCSSUnit aUnit)
        {
            Reset();
            if ((MinStringUnit <= (int)aUnit) && ((int)aUnit <= MaxStringUnit))
            {
                m_unit = aUnit;
                m_value.StringValue = aValue;
            }
        }

        /// <summary>
        /// Sets the value with the specified color and unit combination.
        /// </summary>
        /// <param name="eColorUnit">unit for color</param>
        /// <param name="aValue">color value</param>
        /// <param name="sOriginalSyntax">original text of the color</param>
        public void SetColorValue(eCSSUnit eColorUnit, Color aValue, string sOriginalSyntax)
        {
            Reset();
            m_unit = eColorUnit;
            m_value.ColorValue = aValue;
            m_value.StringValue = sOriginalSyntax;
        }

        /// <summary>
        /// Sets the value of the auto unit
        /// </summary>
        public void SetAutoValue()
        {
            // Keyword units carry no value, so Reset leaves the value at its default.
            Reset();
            m_unit = eCSSUnit.Auto;
        }

        /// <summary>
        /// Sets the value of the inherit unit.
        /// </summary>
        public void SetInheritValue()
        {
            Reset();
            m_unit = eCSSUnit.Inherit;
        }

        /// <summary>
        /// Sets the value of none unit.
        /// </summary>
        public void SetNoneValue()
        {
            Reset();
            m_unit = eCSSUnit.None;
        }

        /// <summary>
        /// Sets the value of normal unit.
        /// </summary>
        public void SetNormalValue()
        {
            Reset();
            m_unit = eCSSUnit.Normal;
        }

        /// <summary>
        /// Returns a debug <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>A debug <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public string ToDebugString()
        {
            var text = new StringBuilder();
            text.Append("Unit=[");
            text.Append(m_unit.ToString());
            text.Append("] Value=[");
            text.Append(m_value.ToString());
            text.Append("]");
            return text.ToString();
        }

        /// <summary>
        /// This method returns the value as string regardless - if you need unit use GetStringValue() function
        /// </summary>
        public override string ToString()
        {
            // Only the stored value is formatted and the unit is left out. ToDebugString includes
            // both.
            return m_value.ToString();
        }

        /// <summary>
        /// copy the source to local.
        /// </summary>
        public void CopyFrom(CSSValue aSource)
        {
            // Dispatch follows the source unit's range in the same order as Equals: string, then
            // int, then colour, then float for everything else. Each setter resets again and
            // checks the unit itself, so the copy keeps the source unit only when that setter
            // accepts it.
            Reset();
            if ((MinStringUnit <= (int)aSource.Unit) && ((int)aSource.Unit <= MaxStringUnit))
            {
                SetStringValue(aSource.GetStringValue(), aSource.Unit);
            }
            else if ((MinIntUnit <= (int)aSource.Unit) && ((int)aSource.Unit <= MaxIntUnit))
            {
                SetIntValue(aSource.GetIntValue(), aSource.Unit);
            }
            else if (aSource.IsColorUnit())
            {
                // A colour copy also carries the original syntax text, which GetStringValue
                // returns for colour units.
                SetColorValue(aSource.Unit, aSource.GetColorValue(), aSource.GetStringValue());

            }
            else
            {
                // Every unit that is not a string, int or colour unit lands here. GetFloatValue
                // gives zero below MinFloatUnit, and SetFloatValue keeps the unit only at or above
                // MinFloatUnit.
                if (eCSSUnit.Percent == aSource.Unit)
                    SetPercentValue(aSource.GetPercentValue());
                else
                    SetFloatValue(aSource.GetFloatValue(), aSource.Unit);

            }
        }

        /// <summary>
        /// Two values are equal when their units match and the part of the value that belongs to
        /// that unit's kind matches. For colour units only the Color is compared, not the original
        /// syntax text.
        /// </summary>
        public override bool Equals(object obj)
        {
            try
            {
                if (obj == null) return false;
                CSSValue other;
                try
                {
                    // Unboxing anything other than a boxed CSSValue throws InvalidCastException,
                    // which is turned into false.
                    other = (CSSValue)obj;
                }
                catch (Exception)
                {
                    return false;
                };
                if (other.Unit != this.Unit)
                {
                    return false;
                }
                if ((MinStringUnit <= (int)this.Unit) && ((int)this.Unit <= MaxStringUnit))
                {
                    if (this.GetStringValue() != other.GetStringValue())
                    {
                        return false;
                    }
                }
                else if ((MinIntUnit <= (int)this.Unit) && ((int)this.Unit <= MaxIntUnit))
                {
                    if (this.GetIntValue() != other.GetIntValue())
                    {
                        return false;
                    }
                }
                else if (this.IsColorUnit())
                {
                    if (this.GetColorValue() != other.GetColorValue())
                    {
                        return false;
                    }

                }
                else if ((this.GetFloatValue() != other.GetFloatValue()) || (this.GetPercentValue() != other.GetPercentValue()))
                {
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Both operators pass the right operand to Equals(object), which boxes it.
        /// </summary>
        public static bool operator ==(CSSValue valA, CSSValue valB)
        {
            return valA.Equals(valB);
        }

        public static bool operator !=(CSSValue valA, CSSValue valB)
        {
            return !valA.Equals(valB);
        }
        public override int GetHashCode()
        {
            return m_unit.GetHashCode() ^ m_value.GetHashCode();
        }
    }
}
