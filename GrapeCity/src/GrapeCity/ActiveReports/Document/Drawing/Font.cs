namespace GrapeCity.ActiveReports.Document.Drawing
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using GrapeCity.ActiveReports.Core.Document;
    using GrapeCity.ActiveReports.Document.Drawing.Internal;

    /// <summary>
    /// Describes a font.
    /// </summary>
    [System.Serializable]
    [TypeConverter(typeof(FontConverter))]
    public sealed class Font : ICloneable
    {
        #region Fields

        /// <summary>
        /// Store the font size
        /// </summary>
        private readonly float _fontSize;

        /// <summary>
        /// Store the style
        /// </summary>
        private readonly FontStyle _fontStyle;

        /// <summary>
        /// gdi vertical font
        /// </summary>
        private readonly bool _gdiVerticalFont;

        /// <summary>
        /// OriginalFontName.
        /// </summary>
        private readonly string _originalFontName;

        /// <summary>
        /// Store the unit
        /// </summary>
        private readonly GraphicsUnit _fontUnit = GraphicsUnit.Point;

        /// <summary>
        /// gdi char set
        /// </summary>
        private readonly byte _gdiCharSet = 1;
        #endregion

        #region Ctor

        /// <summary>
        /// Copies name, size and unit from the prototype. Charset and vertical flag take the
        /// defaults of 1 and false, not the prototype's values.
        /// </summary>
        public Font(Font prototype, FontStyle newStyle)
        {
            if (prototype.Size <= 0)
                throw new ArgumentException(Resources.FontSizeExceptionMessage);
            this._originalFontName = prototype.OriginalFontName;
            this._fontSize = prototype.Size;
            this._fontStyle = newStyle;
            this._fontUnit = prototype._fontUnit;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="familyName">Font family</param>
        /// <param name="emSize">Font size</param>
        public Font(string familyName, float emSize)
        {
            // Zero or negative sizes are rejected. Every constructor taking a family name chains
            // here and shares this check.
            if (emSize <= 0)
                throw new ArgumentException(Resources.FontSizeExceptionMessage);
            this._originalFontName = familyName;
            this._fontSize = emSize;
        }

        /// <summary>
        /// Create a font with a specified style and size.
        /// </summary>
        /// <param name="familyName">FontFamily</param>
        /// <param name="emSize">FontSize</param>
        /// <param name="style">FontStyle</param>
        public Font(string familyName, float emSize, FontStyle style)
            : this(familyName, emSize)
        {
            this._fontStyle = style;
        }
       
        /// <summary>
        /// Create a font with a specified name, size and unit from the string.
        /// </summary>
        /// <param name="familyName">FontFamily</param>
        /// <param name="emSize">FontSize</param>
        /// <param name="unit">FontUnit</param>
        public Font(string familyName, float emSize, GraphicsUnit unit)
            : this(familyName, emSize)
        {
            this._fontUnit = unit;
        }

        /// <summary>
        /// Create a font with a specified style, size and unit.
        /// </summary>
        /// <param name="familyName">FontFamily</param>
        /// <param name="emSize">FontSize</param>
        /// <param name="style">FontStyle</param>
        /// <param name="unit">FontUnit</param>
        public Font(string familyName, float emSize, FontStyle style, GraphicsUnit unit)
            : this(familyName, emSize, style)
        {
            this._fontUnit = unit;
        }

        /// <summary>
        /// Create a font with a specified style, size and unit and use a specified language encoding.
        /// </summary>
        /// <param name="gdiCharSet">GDI character set</param>
        /// <param name="familyName">FontFamily</param>
        /// <param name="emSize">FontSize</param>
        /// <param name="style">FontStyle</param>
        /// <param name="unit">FontUnit</param>
        public Font(string familyName, float emSize, FontStyle style, GraphicsUnit unit, byte gdiCharSet)
            : this(familyName, emSize, style, unit)
        {
            this._gdiCharSet = gdiCharSet;
        }

        /// <summary>
        /// Create a font with a specified style and size.
        /// </summary>
        /// <param name="emSize">FontSize</param>
        /// <param name="style">FontStyle</param>
        /// <param name="unit">FontUnit</param>
        /// <param name="familyName">FontFamily</param>
        /// <param name="gdiCharSet">GDI character set</param>
        /// <param name="gdiVerticalFont">verticalfont</param>
        public Font(string familyName, float emSize, FontStyle style, GraphicsUnit unit, byte gdiCharSet, bool gdiVerticalFont)
            : this(familyName, emSize, style, unit)
        {
            this._gdiCharSet = gdiCharSet;
            this._gdiVerticalFont = gdiVerticalFont;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Cloning objects
        /// </summary>
        /// <returns>Cloned object</returns>
        public object Clone()
        {
            // All fields are readonly, so returning the same instance is as good as a copy.
            return this;//due to immutability because class Font it is final.
        }

        /// <summary>
        /// The name comparison is ordinal and case-sensitive, so "Arial" and "arial" are different
        /// fonts.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == this)
                return true;

            if (obj is Font other)
            {
                return (other._originalFontName == this._originalFontName &&
                        other._gdiVerticalFont == this._gdiVerticalFont &&
                        other._gdiCharSet == this._gdiCharSet &&
                        other._fontStyle == this._fontStyle &&
                        other._fontSize == this._fontSize &&
                        other._fontUnit == this._fontUnit);
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Name, charset and vertical flag are left out, so equal fonts still hash alike. Each
            // term rotates left: style by 13 bits, unit by 26, size by 7. A style value of 1
            // becomes 1 << 13 = 8192. Size goes through (int)(uint), which drops the fraction, so
            // 10 and 10.5 hash the same.
            return ((int)this._fontStyle << 13 | (int)((uint)this._fontStyle >> 19))
                ^ ((int)this._fontUnit << 26 | (int)((uint)this._fontUnit >> 6))
                ^ ((int)(uint)this._fontSize << 7 | (int)((uint)this._fontSize >> 25));
        }

        public override string ToString()
        {
            // Invariant culture keeps the size formatted with a dot in every locale. The unit is
            // printed as its number.
            return string.Format(CultureInfo.InvariantCulture, "[Font: Name={0}, Size={1}, Units={2}, GdiCharSet={3}, GdiVerticalFont={4}]",
                                 this._originalFontName,
                                 this._fontSize,
                                 (int)this._fontUnit,
                                 this._gdiCharSet,
                                 this._gdiVerticalFont);
        }
        #endregion Public methods

        #region Properties

        /// <summary>
        /// Determines whether this font is bold.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Bold
        {
            get
            {
                return (this._fontStyle & FontStyle.Bold) != 0;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public byte GdiCharSet
        {
            get
            {
                return this._gdiCharSet;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool GdiVerticalFont
        {
            get
            {
                return this._gdiVerticalFont;
            }
        }

        /// <summary>
        /// Determines whether this font is italic.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Italic
        {
            get
            {
                return (this._fontStyle & FontStyle.Italic) != 0;
            }
        }

        /// <summary>
        /// Name of FontFamily.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [TypeConverter(typeof(FontNameConverter))]
        [Editor("System.Drawing.Design.FontNameEditor, System.Drawing.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
        public string Name
        {
            get
            {
                // Returns the same field as OriginalFontName.
                return this._originalFontName;
            }
        }

        /// <summary>
        /// Original font name.
        /// </summary>
        [Browsable(false)]
        public string OriginalFontName
        {
            get
            {
                return this._originalFontName;
            }
        }

        /// <summary>
        /// Determines whether this font specifies a horizontal line through the font.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Strikeout
        {
            get
            {
                return (this._fontStyle & FontStyle.Strikeout) != 0;
            }
        }

        /// <summary>
        /// Determines whether this font is underlined.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Underline
        {
            get
            {
                return (this._fontStyle & FontStyle.Underline) != 0;
            }
        }

        /// <summary>
        /// Get font Style
        /// </summary>
        [Browsable(false)]
        public FontStyle Style
        {
            get
            {
                return this._fontStyle;
            }
        }

        /// <summary>
        /// Get font Size
        /// </summary>
        public float Size
        {
            get
            {
                return this._fontSize;
            }
        }

        /// <summary>
        /// Get font size in points.
        /// </summary>
        [Browsable(false)]
        public float SizeInPoints
        {
            get
            {
                // Only Point, Pixel, Inch and Millimeter are handled. Any other unit throws
                // NotImplementedException.
                if (_fontUnit == GraphicsUnit.Point)
                {
                    return _fontSize;
                }
                else if (_fontUnit == GraphicsUnit.Pixel)
                {
                    // This assumes 96 pixels per inch, so 16 px gives 12 pt.
                    return _fontSize * 3 / 4;
                }
                else if (_fontUnit == GraphicsUnit.Inch)
                {
                    // 0.5 in gives 36 pt.
                    return _fontSize * 72;
                }
                else if (_fontUnit == GraphicsUnit.Millimeter)
                {
                    // 2.83464 is 72 / 25.4, so 10 mm gives about 28.35 pt.
                    return _fontSize * 2.83464f;
                }
                else
                    throw new NotImplementedException("Font unit is not implemented");
            }
        }

        /// <summary>
        /// /Get font Unit
        /// </summary>
        public GraphicsUnit Unit
        {
            get
            {
                return this._fontUnit;
            }
        }

        #endregion

        /// <summary>
        /// Implicit operator to convert from System.Drawing.Font to GrapeCity.ActiveReports.Document.Drawing.Font
        /// </summary>
        /// <param name="font"></param>
        /// <returns></returns>
        public static implicit operator Font(System.Drawing.Font font)
        {
            // The enum casts rely on style and unit having the same numeric values as their
            // System.Drawing counterparts.
            return new Font(font.Name, font.Size, (FontStyle)font.Style, (GraphicsUnit)font.Unit, font.GdiCharSet, font.GdiVerticalFont);
        }
        /// <summary>
        /// Explicit operator to convert from GrapeCity.ActiveReports.Document.Drawing.Font to System.Drawing.Font
        /// </summary>
        /// <param name="font"></param>
        /// <returns></returns>
        public static explicit operator System.Drawing.Font(Font font)
        {
            // Each call creates a new GDI+ font that the caller owns and must dispose.
            return new System.Drawing.Font(font.Name, font.Size, (System.Drawing.FontStyle)font.Style, (System.Drawing.GraphicsUnit)font.Unit, font.GdiCharSet, font.GdiVerticalFont);
        }
    }    
}
