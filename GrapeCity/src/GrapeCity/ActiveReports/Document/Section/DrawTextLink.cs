/*
 * Holds a block of text, its bounding rectangle in inches and a link target, and reads and writes
 * them in two layouts chosen by file version. Below 3 the layout uses twip integers and
 * length-prefixed character runs closed by a 0. From 3 on it uses four floats and two
 * length-prefixed strings. Constructors join line arrays with '\n', and an optional fallback text
 * replaces the main text only in old-format writes. Title copies the joined text at construction,
 * and Link is post-processed on every read.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using GrapeCity.ActiveReports.Core.Document;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Used when exporting to print destinations.
	/// </summary>
	public sealed class DrawTextLink : CanvasItem, ILinkItem, IBordered
	{
		/// <summary>
		/// Both counters are set only by old-format Read or Write and are printed by ToString;
		/// after an old-format Read, m_nTextLen holds the link length read last.
		/// </summary>
		short _lineCount;
		short m_nTextLen;
		string _strText;
		readonly string _strTextFallback;
		RectangleF _bounds;
		string _title;
		string _link;

		DrawTextLink() : base( CanvasType.DrawTextLink ) { }
		internal DrawTextLink( string[] astrText, RectangleF bounds, string link, string[] astrTextFallback )
			: base( CanvasType.DrawTextLink )
		{
			this._bounds = bounds;
			// One element is kept as is; otherwise elements are joined with one '\n' between them
			// and none at the end, so {"ab","cd"} becomes "ab\ncd".
			if ( astrText.Length == 1 )
				this._strText = astrText[0];
			else
			{
				StringBuilder s = new StringBuilder();
				for ( int i = 0; i < astrText.Length; ++i )
				{
					if ( i != astrText.Length - 1 )
						s.AppendFormat( "{0}\n", astrText[i] );
					else
						s.AppendFormat( "{0}", astrText[i] );
				}
				this._strText = s.ToString();
			}

			this._title = this._strText;
			this._link = link;

			if ( astrTextFallback != null )
			{
				StringBuilder s = new StringBuilder();
				for ( int i = 0; i < astrTextFallback.Length; ++i )
				{
					if ( i != astrTextFallback.Length - 1 )
						s.AppendFormat( "{0}\n", astrTextFallback[i] );
					else
						s.AppendFormat( "{0}", astrTextFallback[i] );
				}
				this._strTextFallback = s.ToString();
			}
		}

		internal DrawTextLink(string[] astrText, RectangleF bounds, string link)
			: this( astrText, bounds, link, null ) { }

		/// <summary>
		/// Clones the CanvasItem.
		/// </summary>
		public override CanvasItem Clone()
		{
			// Passing one-element arrays makes the constructor keep the text and fallback
			// unchanged and set the title from the text again.
			if ( _strTextFallback != null )
				return new DrawTextLink( new string[] { _strText }, this._bounds, this._link, new string[] { _strTextFallback } );
			return new DrawTextLink( new string[] { _strText }, this._bounds, this._link );
		}

		/// <summary>
		/// Returns a string representation of the CanvasItem object.
		/// </summary>
		public override string ToString()
		{
			return string.Format( "DrawTextLink LineCount: {0} TextLen: {1} Text: {2}", _lineCount, m_nTextLen, DrawText.QuoteString( _strText ) );
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		public static DrawTextLink CreateRead( BinaryReader reader, short fileVersion )
		{
			DrawTextLink drawTextLink = new DrawTextLink();
			drawTextLink.Read( reader, fileVersion );
			return drawTextLink;
		}

		#region Binary I/O
		internal override void Read( BinaryReader reader, short fileVersion )
		{
			if ( fileVersion < 3 )
			{
				// Old layout: a skipped 16-bit slot, four 32-bit twip values turned into inches,
				// then the line count and the text length.
				reader.ReadUInt16();
				float left = Globals.TwipsToInchesX( reader.ReadInt32() );
				float top = Globals.TwipsToInchesY( reader.ReadInt32() );
				float width = Globals.TwipsToInchesX( reader.ReadInt32() );
				float height = Globals.TwipsToInchesY( reader.ReadInt32() );
				_bounds = new RectangleF( left, top, width, height );
				_lineCount = reader.ReadInt16();
				m_nTextLen = reader.ReadInt16();
				// A count of 0 means one run of m_nTextLen - 1 characters, the length including
				// the terminator; otherwise each line has its own 16-bit length, lines are joined
				// with '\n', and the stored total goes unused.
				if ( _lineCount == 0 )
				{
					char[] x = reader.ReadChars( m_nTextLen - 1 );
					_strText = new string( x );
				}
				else
				{
					StringBuilder outtext = new StringBuilder();
					for ( int i = 0; i < _lineCount; ++i )
					{
						short nWordLen = reader.ReadInt16();
						char[] text = reader.ReadChars( nWordLen );
						if ( i == 0 )
							outtext.AppendFormat( "{0}", new string( text ) );
						else
							outtext.AppendFormat( "\n{0}", new string( text ) );
					}
					_strText = outtext.ToString();
				}
				reader.ReadChar(); // eat trailing '\0'
				// The link length read here includes its terminator, which is read separately
				// and not kept in the link text.
				m_nTextLen = reader.ReadInt16();
				char[] y = reader.ReadChars( (int)m_nTextLen - 1 );
				_link = new string( y );
				reader.ReadChar(); // eat trailing '\0'
			}
			else
			{
				float ptLeft = reader.ReadSingle();
				float ptTop = reader.ReadSingle();
				float width = reader.ReadSingle();
				float height = reader.ReadSingle();
				_strText = reader.ReadString();
				_link = reader.ReadString();
				_bounds = new RectangleF( ptLeft, ptTop, width, height );
			}
		}

		internal override void Write( BinaryWriter writer, short fileVersion )
		{
			base.Write( writer, fileVersion );

			if ( fileVersion < 3 )
			{
				writer.Write( (short)0 );
				writer.Write( Globals.InchesToTwipsX( _bounds.X ) );
				writer.Write( Globals.InchesToTwipsY( _bounds.Y ) );
				writer.Write( Globals.InchesToTwipsX( _bounds.Width ) );
				writer.Write( Globals.InchesToTwipsY( _bounds.Height ) );
				var lines = _strTextFallback != null ? _strTextFallback.Split( '\n' ) : _strText.Split( '\n' );
				_lineCount = (short)( lines.Length );
				// A single line is written with count 0 and length plus one, matching Read's
				// single-run branch; an empty text also lands here because splitting it yields one
				// empty line.
				if ( 1 == _lineCount )
				{
					_lineCount--;
					writer.Write( _lineCount );
					writer.Write( (short)( lines[0].Length + 1 ) );
					writer.Write( lines[0].ToCharArray() );
					writer.Write( (short)0 );
				}
				else
				{
					writer.Write( _lineCount );
					m_nTextLen = 0;
					for ( int i = 0; i < _lineCount; ++i )
						m_nTextLen += (short)( lines[i].Length );

					// The total adds one per line plus one for the terminator: lines "ab" and
					// "cde" give 5 + 2 + 1 = 8.
					m_nTextLen += (short)( _lineCount + 1 );
					writer.Write( m_nTextLen );
					for ( int i = 0; i < _lineCount; ++i )
					{
						writer.Write( (short)( lines[i].Length ) );
						writer.Write( lines[i].ToCharArray() );
					}
					writer.Write( (short)0 );
				}
				// Length plus one and a closing 0 match old-format Read, which takes length - 1
				// characters and then one more char.
				writer.Write( (short)( _link.Length + 1 ) );
				writer.Write( _link.ToCharArray() );
				writer.Write( (short)0 );
			}
			else
			{
				writer.Write( _bounds.X );
				writer.Write( _bounds.Y );
				writer.Write( _bounds.Width );
				writer.Write( _bounds.Height );
				writer.Write( _strText );
				writer.Write( _link );
			}
		}
		#endregion

		public override float PageOffset()
		{
			return _bounds.Top;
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
			// Forward search starts at index 0, reverse at the last character; an empty text gives
			// -1.
			if ( !reverse )
				_searchOffset = 0;
			else
				_searchOffset = _searchText.Length - 1;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets the Text of the DrawText CanvasItem.
		/// </summary>
		[EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		public string Text
		{
			get { return _strText; }
		}

		/// <summary>
		/// Gets the Bounds of the DrawText CanvasItem.
		/// </summary>
		public RectangleF Bounds
		{
			get { return _bounds; }
		}

		/// <summary>
		/// Gets the URL of the DrawText CanvasItem.
		/// </summary>
		public string Link
		{
			get
			{
				// Each get runs the stored link through ProcessLink, while Write stores the
				// unprocessed value.
				return GrapeCity.ActiveReports.Core.Document.Support.LinkProcessor.ProcessLink( _link );
			}
		}

		/// <summary>
		/// Gets the title of the DrawText CanvasItem.
		/// </summary>
		public string Title
		{
			get { return _title; }
		}

		#endregion
	}
}
