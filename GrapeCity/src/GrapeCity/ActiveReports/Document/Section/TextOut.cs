using System.ComponentModel;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Core.Document;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Contains the string, style, and position for a line of text. The line of text
	/// is created using TextOut CanvasItems. The TextOut CanvasItems are used when
	/// no wrapping is required and can provide better alignment and performance
	/// than using the DrawText CanvasItems to create the same type of text.
	/// </summary>
	public class TextOut : CanvasItem
	{
		float m_fX;
		float m_fY;
		short m_nTextLen;
		string _strText;

		/// <summary>
		/// This parameterless constructor is used only by CreateRead, which fills the fields from
		/// the stream.
		/// </summary>
		TextOut() : base( CanvasType.TextOut ) { }

		internal TextOut( string strText, float left, float top )
			: base( CanvasType.TextOut )
		{
			m_fX = left;
			m_fY = top;
			this._strText = strText;
		}

		/// <summary>
		/// Clones the CanvasItem.
		/// </summary>
		public override CanvasItem Clone()
		{
			return new TextOut( this._strText, this.m_fX, this.m_fY );
		}

		/// <summary>
		/// Returns a string representation of the CanvasItem object.
		/// </summary>
		public override string ToString()
		{
			return string.Format( System.Globalization.CultureInfo.InvariantCulture, "TextOut X: {0:0.0000} Y: {1:0.0000} Text: {2}", m_fX, m_fY, DrawText.QuoteString( _strText ) );
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		public static TextOut CreateRead( BinaryReader reader, short fileVersion )
		{
			TextOut tout = new TextOut();
			tout.Read( reader, fileVersion );
			return tout;
		}

		#region Binary I/O
		internal override void Read(BinaryReader reader, short fileVersion)
		{
			if ( fileVersion < 3 )
			{
				// Skips the obsolete style id; the Int16 after the length is the obsolete delta.
				reader.ReadInt16();
				m_fX = Globals.TwipsToInchesX( reader.ReadInt32() );
				m_fY = Globals.TwipsToInchesY( reader.ReadInt32() );
				m_nTextLen = reader.ReadInt16();
				reader.ReadInt16();
				// The stored length includes the terminator, which is eaten by the next call.
				var text = reader.ReadChars( m_nTextLen - 1 );
				reader.ReadChar(); // eat trailing '\0'
				_strText = new string( text );
			}
			else
			{
				m_fX = reader.ReadSingle();
				m_fY = reader.ReadSingle();
				_strText = reader.ReadString();
			}
		}

		internal override void Write( BinaryWriter writer, short fileVersion )
		{
			base.Write( writer, fileVersion );

			if ( fileVersion < 3 )
			{
				var dummy = (short)0;
				writer.Write( dummy ); // obsolete m_nStyleID (short)
				writer.Write( Globals.InchesToTwipsX( m_fX ) );
				writer.Write( Globals.InchesToTwipsY( m_fY ) );
				// The length includes the null, and the cast wraps if the text exceeds the short
				// range.
				var len = (short)( _strText.Length + 1 ); // include null char in len
				writer.Write( len ); // m_nDataLen
				writer.Write( dummy ); // obsolete m_nSaveDeltaMinus
				writer.Write( _strText.ToCharArray() );
				// A two-byte zero forms the end-of-string marker.
				writer.Write( dummy ); // write an eos character
			}
			else
			{
				writer.Write( m_fX );
				writer.Write( m_fY );
				writer.Write( _strText );
			}

		}
		#endregion

		public override float PageOffset()
		{
			return m_fY;
		}

		#region Searching
		internal override bool IsTextSearchable
		{
			get
			{
				return true;
			}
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
		/// Returns the Text of the TextOut CanvasItem.
		/// </summary>
		[EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		public string Text
		{
			get { return _strText; }
		}

		[EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		public PointF Location
		{
			get { return new PointF( m_fX, m_fY ); }
		}

		/// <summary>
		/// Returns the X location of the TextOut CanvasItem.
		/// </summary>
		[EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		public float X
		{
			get { return m_fX; }
		}

		/// <summary>
		/// Returns the Y location of the TextOut CanvasItem.
		/// </summary>
		[EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		public float Y
		{
			get { return m_fY; }
		}
		#endregion
	}
}
