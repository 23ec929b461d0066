using System.Drawing;

namespace GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender
{
    /// <summary>
    /// Holds metrics information for outline fonts
    /// </summary>
    internal abstract class OutlineMetricBase
    {
        #region Private Members

        /// <summary>
        /// Derived classes set these values through protected setters; consumers only read them.
        /// </summary>
        private bool _valid;
        private int _firstChar, _lastChar;
        private bool _fixedPitch;
        private bool _romanFontFamily;
        private bool _scriptFontFamily;
        private int _italicAngle;
        private int _capHeight;
        private int _lineGap;
        private int _ascent;
        private int _descent;
        private int _descentOrg;
        private bool _usesSymbolCharSet;
        private int _emSquare;
        private int _underscorePosition;
        private int _underscoreSize;
        private int _strikeOutPosition;
        private int _strikeOutSize;
        private int _textMetricAscent;
        private Rectangle _fontBBox;

        #endregion
        
        #region Public Members
        /// <summary>
        /// Gets a flag indicating if the outline metrics is valid and initialized.
        /// </summary>
        public bool Valid
        {
            get { return _valid; }
            protected set { _valid = value; }
        }

        /// <summary>
        /// Gets the ordinal position of the first character of the font that is defined in the font.
        /// </summary>
        public int FirstChar
        {
            get { return _firstChar; }
            protected set { _firstChar = value; }
        }

        /// <summary>
        /// Gets the ordinal position of the last character of the font that is defined in the font.
        /// </summary>
        public int LastChar
        {
            get { return _lastChar; }
            protected set { _lastChar = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the font is monospaced; 
        /// <c>true</c> indicates that the font is monospaced.
        /// </summary>
        public bool FixedPitch
        {
            get { return _fixedPitch; }
            protected set { _fixedPitch = value; }
        }
        
        /// <summary>
        /// Gets a value indicating that the font is a roman font with serifs; <c>true</c> indicates that the font is a roman font with serifs.
        /// </summary>
        public bool RomanFontFamily
        {
            get { return _romanFontFamily; }
            protected set { _romanFontFamily = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the font is script font; 
        /// <c>true</c> indicates that the font is a script like hand-written.
        /// </summary>
        public bool ScriptFontFamily
        {
            get { return _scriptFontFamily; }
            protected set { _scriptFontFamily = value; }
        }
        #endregion
        #region From TrueType Font
        /// <summary>
        /// Gets the font bounding box in PDF units <see cref="Rectangle"/>
        /// </summary>
        public Rectangle FontBBox
        {
            // Stored in 1000-unit PDF glyph space rather than font design units.
            get { return _fontBBox; }
            protected set { _fontBBox = value; }
        }

        /// <summary>
        /// Gets italic angle of the font in degrees counter clockwise from vertical.
        /// </summary>
        public int ItalicAngle
        {
            // Whole degrees, rounded; negative values lean to the right.
            get { return _italicAngle; }
            protected set { _italicAngle = value; }
        }

        /// <summary>
        /// Gets the top coordinate of the upper case letters in the font.
        /// </summary>
        /// <value></value>
        public int CapHeight
        {
            // Scaled to 1000 units per em, or 700 when the font does not supply a value.
            get { return _capHeight; }
            protected set { _capHeight = value; }
        }

        /// <summary>
        /// Gets the distance by which 2 lines of the text should be separated if the line ascent and line descent are the same
        /// </summary>
        public int LineGap
        {
            get { return _lineGap; }
            protected set { _lineGap = value; }
        }
        /// <summary>
        /// Gets the maximum distance above the baseline for the highest ascending character
        /// </summary>
        public int Ascent
        {
            // Scaled to 1000 units per em; the same applies to Descent, DescentOrg and LineGap.
            get { return _ascent; }
            protected set { _ascent = value; }
        }
        /// <summary>
        /// Gets the maximum distance below the baseline of the lowest descending character in the font.
        /// Positive.
        /// </summary>
        public int Descent
        {
            // Always the absolute value of DescentOrg.
            get { return _descent; }
            protected set { _descent = value; }
        }
        /// <summary>
        /// Gets the maximum distance below the baseline of the lowest descending character in the font.
        /// Negative
        /// </summary>
        public int DescentOrg
        {
            // Keeps the sign as read from the font, which is normally negative.
            get { return _descentOrg; }
            protected set { _descentOrg = value; }
        }

        /// <summary>
        /// Gets a value indicates whether the font has a symbol Char Set as defined by the font's manufacturer; 
        /// <c>true</c> indicates that the font uses a symbol character set. 
        /// </summary>
        public bool UsesSymbolCharSet
        {
            get { return _usesSymbolCharSet; }
            protected set { _usesSymbolCharSet = value; }
        }
        
        /// <summary>
        /// Gets the number of font design units per em square.
        /// </summary>
        public int EMSquare
        {
            get { return _emSquare; }
            protected set { _emSquare = value; }
        }

        /// <summary>
        /// Gets the position of the underscore character.
        /// </summary>
        public int UnderscorePosition
        {
            // Unlike the other metrics, this is kept in raw font design units, not scaled to 1000.
            get { return _underscorePosition; }
            protected set { _underscorePosition = value; }
        }

        /// <summary>
        /// Gets the thickness of the baseline of the underscore character.
        /// </summary>
        public int UnderscoreSize
        {
            get { return _underscoreSize; }
            protected set { _underscoreSize = value; }
        }
       
        /// <summary>
        /// Gets the distance from the baseline to the centerline of the strikeout line.
        /// </summary>
        public int StrikeOutPosition
        {
            get { return _strikeOutPosition; }
            protected set { _strikeOutPosition = value; }
        }

        /// <summary>
        /// Gets the thickness of strikeout line.
        /// </summary>
        public int StrikeOutSize
        {
            // Kept in raw font design units, as are StrikeOutPosition and UnderscoreSize.
            get { return _strikeOutSize; }
            protected set { _strikeOutSize = value; }
        }

        /// <summary>
        /// Gets the typographic Ascent value from the OS2 table of truetype font files.
        /// </summary>
        public int TextMetricAscent
        {
            get { return _textMetricAscent; }
            protected set { _textMetricAscent = value; }
        }

        #endregion
    }
}
