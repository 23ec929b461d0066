using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Core.Document;

// ReSharper disable once CheckNamespace
namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Contains the Text, Left, Top, Width, and Height of a block of text. The block of text
	/// is created using DrawText CanvasItems. The DrawText CanvasItems are used to create paragraphs
	/// in a report section.
	/// </summary>
	public class DrawText : CanvasItem, IBordered
	{
		float _left;
		float _top;
		float _width;
		float _height;
		short _dataLen;
		string _strText;

		DrawText() : base( CanvasType.DrawText ) { }

		internal DrawText( string text, float left, float top, float width, float height )
			: base( CanvasType.DrawText )
		{
			this._strText = text;
			this._left = left;
			this._top = top;
			this._width = width;
			this._height = height;
		}

		/// <summary>
		/// Clones the CanvasItem.
		/// </summary>
		public override CanvasItem Clone()
		{
			return new DrawText( this._strText, this._left, this._top, this._width, this._height );
		}

		/// <summary>
		/// Returns a string representation of the CanvasItem object.
		/// </summary>
		public override string ToString()
		{
			return string.Format( System.Globalization.CultureInfo.InvariantCulture, "DrawText Left: {0:0.0000} Top: {1:0.0000} Width: {2:0.0000} Height: {3:0.0000} Text: {4}",
				_left, _top, _width, _height, QuoteString( _strText ) );
		}

		/// <summary>
		/// Replaces carriage return and newline characters with printable characters.
		/// </summary>
		internal static string QuoteString( string inputString )
		{
			// Null and empty input are returned unchanged rather than converted.
			if ( inputString == null || inputString.Length == 0 )
				return inputString;

			// \r and \n become visible escape sequences and quotes get a backslash, so ToString
			// output stays on one line.
			return inputString.Replace( "\r", @"\r" ).Replace( "\n", @"\n" ).Replace( "\"", @"\""" );
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		public static DrawText CreateRead( BinaryReader reader, short fileVersion )
		{
			DrawText drawText = new DrawText();
			drawText.Read( reader, fileVersion );
			return drawText;
		}

		#region Binary I/O
		internal override void Read(BinaryReader reader, short fileVersion)
		{
			if ( fileVersion < 3 )
			{
				// Skips the obsolete style id; the Int16 after the data length is the obsolete y
				// delta.
				reader.ReadInt16();
				_left = Globals.TwipsToInchesX( reader.ReadInt32() );
				_top = Globals.TwipsToInchesY( reader.ReadInt32() );
				_width = Globals.TwipsToInchesX( reader.ReadInt32() );
				_height = Globals.TwipsToInchesY( reader.ReadInt32() );
				_dataLen = reader.ReadInt16();
				reader.ReadInt16();
				// The stored length includes the null terminator, which is read separately below;
				// e.g. length 4 means 3 characters.
				var text = reader.ReadChars( _dataLen - 1 );
				_strText = new string( text );
				reader.ReadChar(); // eat trailing '\0'
			}
			else
			{
				_left = reader.ReadSingle();
				_top = reader.ReadSingle();
				_width = reader.ReadSingle();
				_height = reader.ReadSingle();
				_strText = reader.ReadString();
			}
		}

		internal override void Write( BinaryWriter writer, short fileVersion )
		{
			base.Write( writer, fileVersion );

			if ( fileVersion < 3 )
			{
				var dummy = (short)0;
				writer.Write( dummy ); // obsolete m_nStyleID
				writer.Write( Globals.InchesToTwipsX( _left ) );
				writer.Write( Globals.InchesToTwipsY( _top ) );
				writer.Write( Globals.InchesToTwipsX( _width ) );
				writer.Write( Globals.InchesToTwipsY( _height ) );
				// The text length must fit in a short, or this cast wraps and the old format is
				// corrupted.
				var len = (short)( _strText.Length + 1 ); // include null char in len
				writer.Write( len ); // m_nDataLen
				writer.Write( dummy ); // obsolete m_nSaveTextYDelta
				writer.Write( _strText.ToCharArray() );
				// A two-byte zero forms the terminator that Read consumes as a single char.
				writer.Write( dummy ); // write an eos character
			}
			else
			{
				writer.Write( _left );
				writer.Write( _top );
				writer.Write( _width );
				writer.Write( _height );
				writer.Write( _strText );
			}
		}
		#endregion

		public override float PageOffset()
		{
			return _top;
		}

		#region Searching
		internal override bool IsTextSearchable
		{
			get
			{
				return true;
			}
		}

		internal override void Offset( float x, float y )
		{
			_left += x;
			_top += y;
		}

		internal override void SearchInit( bool reverse )
		{
			_searchText = _strText;
			if ( !reverse )
				_searchOffset = 0;
			else
				_searchOffset = _strText.Length - 1;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the Text of the DrawText CanvasItem.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public string Text
		{
			get { return _strText; }
		}

		/// <summary>
		/// Gets the Bounds of the DrawText CanvasItem.
		/// </summary>
		public RectangleF Bounds
		{
			get { return new RectangleF( _left, _top, _width, _height ); }
		}

		#endregion
	}
}
