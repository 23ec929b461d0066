using System.IO;
using GrapeCity.ActiveReports.Core.Document;

namespace GrapeCity.ActiveReports.Document.Section
{
    /// <summary>
    /// Represents a document bookmark.
    /// </summary>
    public sealed class Bookmark
    {
        private string _label;
        private float  _pageOffset;
        private int    _pageNumber;

        /// <summary>
        /// Creates a new instance of the <see cref="Bookmark"/> class.
        /// </summary>
        public Bookmark() : this( string.Empty, 0 )
        {
        }
        /// <summary>
        /// Creates a new instance of the <see cref="Bookmark"/> class.
        /// </summary>
        /// <param name="label">The bookmark label.</param>
        /// <param name="offset">The bookmark offset.</param>
        internal Bookmark( string label, float offset )
        {
            _label = label;
            _pageOffset = offset;
        }
        /// <summary>
        /// Gets or sets the bookmark label.
        /// </summary>
        public string Label
        {
            get
            {
                return _label;
            }
            set
            {
                _label = value;
            }
        }

        /// <summary>
        /// Gets or sets the page number to which this bookmark corresponds.
        /// </summary>
        public int PageNumber
        {
            get
            {
                return _pageNumber;
            }
            set
            {
                _pageNumber = value;
            }
        }

        /// <summary>
        /// Gets or sets the bookmark's offset.
        /// </summary>
        public float Offset
        {
            get
            {
                return _pageOffset;
            }
            set
            {
                _pageOffset = value;
            }
        }
        /// <summary>
        /// Files before version 161 store the label as a byte count of UTF-16 text plus a
        /// terminator, a zero-based page index and an offset in twips; later versions use a
        /// length-prefixed string, a one-based page number and a float offset in inches.
        /// </summary>
        internal bool Load( BinaryReader reader, short version )
        {
            if( version < 161 )
            {
                ushort length = reader.ReadUInt16();
                // The stored length counts bytes including the terminating character, so halving
                // and subtracting one gives the character count; for example 12 becomes 5
                // characters.
                length = (ushort)( ( length >> 1 ) - 1 );
                char[] lab = reader.ReadChars( length );
                _label = new string( lab );
                // Consumes the terminator character that follows the label.
                reader.ReadChar();
                // The old format stores a zero-based page index, while the in-memory page number
                // is one-based.
                _pageNumber = reader.ReadInt32() + 1;
                _pageOffset = Globals.TwipsToInchesY( reader.ReadInt16() );
            }
            else
            {
                _label = reader.ReadString();
                _pageNumber = reader.ReadInt32();
                _pageOffset = reader.ReadSingle();
            }
            return true;
        }
        internal bool Save( BinaryWriter writer, short version )
        {
            bool result = true;
            if( version < 161 )
            {
                // Mirrors the reader: a 5-character label is written as (5 + 1) * 2 = 12.
                ushort length = (ushort)( ( _label.Length + 1 ) << 1 );
                writer.Write( length );
                writer.Write( _label.ToCharArray() );
                length = 0;
                // Writes a two-byte zero as the label terminator that the reader skips.
                writer.Write( length );
                // Converts the one-based page number back to the zero-based index of the old
                // format.
                writer.Write( _pageNumber - 1 );
                // Truncates the offset to a whole number without converting inches back to twips,
                // so this value does not round-trip through Load.
                length = (ushort)_pageOffset;
                writer.Write( length );
                return result;
            }
            writer.Write( _label );
            writer.Write( _pageNumber );
            writer.Write( _pageOffset );
            return result;
        }
    }
}
