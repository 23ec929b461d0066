using System.Diagnostics;
using GrapeCity.ActiveReports.Document.Drawing;

namespace GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender
{
    /// <summary>
    /// Describes a document's font.
    /// </summary>
    [DebuggerDisplay("{FaceName},{Style}")]
    internal struct FontDesc
    {
        /// <summary>
        /// The default struct has a null face name, which FaceName reports as empty, so
        /// Empty.IsEmpty is true.
        /// </summary>
        public static readonly FontDesc Empty = new FontDesc();

        /// <summary>
        /// The font face name
        /// </summary>
        private readonly string _faceName;

        /// <summary>
        /// Check if the description is for end-user-defined characters.
        /// </summary>
        private bool _edcFont;

        /// <summary>
        /// The font style
        /// </summary>
        public readonly FontStyle Style;

        /// <summary>
        /// Gets a flag indicating that the font is for end-user-defined characters.
        /// </summary>
        public bool Eudc
        {
            get { return _edcFont; }
        }

        /// <summary>
        /// Gets a font face name.
        /// </summary>
        public string FaceName
        {
            // A null name is exposed as an empty string so that Equals and GetHashCode never
            // dereference null.
            get { return _faceName ?? string.Empty; }
        }

        /// <summary>
        /// Initializes the new instance
        /// </summary>
        /// <param name="faceName">The font face name</param>
        /// <param name="style">The font style</param>
        /// <param name="edcFont">Check if the font is for end-user-defined characters.</param>
        public FontDesc(string faceName, FontStyle style, bool edcFont = false)
        {
            _faceName = faceName;
            Style = style;
            _edcFont = edcFont;            
        }

        /// <summary>
        /// Checks if the descriptor is empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(FaceName); }
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if(!(obj is FontDesc)) return false;
            var other = (FontDesc) obj;
            // Face names are compared with case-sensitive ordinal equality, so "Arial" and "arial"
            // are different descriptors.
            return FaceName.Equals(other.FaceName) && Style.Equals(other.Style) && _edcFont == other._edcFont;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The EUDC flag is left out of the hash; this stays consistent with Equals because
            // equal values still hash alike.
            return FaceName.GetHashCode() ^ Style.GetHashCode();
        }
    }
}
