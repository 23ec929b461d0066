using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using GrapeCity.ActiveReports.Core.Document;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Contains the Text, Left, Top, Width, and Height of a block of text. The block of text
	/// is created using DrawText CanvasItems. The DrawText CanvasItems are used to create paragraphs
	/// in a report section.
	/// </summary>
	public class DrawText2 : CanvasItem, IBordered
	{
		bool _measureTextHeight;
		float _left;
		float _top;
		float _width;
		float _height;
		short _lineCount;
		short _dataLen;
		string _strText;
		string _strInternalSearchText;
		readonly string _strTextFallback;

		DrawText2() : base( CanvasType.DrawText2 ) { }

		internal DrawText2(string[] textArray, float left, float top, float width, float height, string[] textArrayFallback)
			: base( CanvasType.DrawText2 )
		{
			var sb = new StringBuilder();
			if ( textArray != null )
			{
				var count = textArray.Length;
				for ( var i = 0; i < count; i++ )
				{
					var s = textArray[i];
					// Null entries are skipped. A null last entry leaves a trailing '\n' from the
					// entry before it.
					if ( s == null )
						continue;
					if ( i != count - 1 )
					{
						sb.Append( s );
						sb.Append( "\n" );
					}
					else
					{
						sb.Append( s );
					}
				}
			}
			// The text is interned, so identical strings on many items share one instance.
			_strText = string.Intern( sb.ToString() );
			_strInternalSearchText = _strText;
			this._left = left;
			this._top = top;
			this._width = width;
			this._height = height;

			if ( textArrayFallback != null )
			{
				var s = new StringBuilder();
				for ( int i = 0, cnt = textArrayFallback.Length; i < cnt; ++i )
				{
					if ( i != cnt - 1 )
					{
						s.Append( textArrayFallback[i] );
						s.Append( "\n" );
					}
					else
						s.Append( textArrayFallback[i] );
				}
				_strTextFallback = s.ToString();
			}

		}

		internal DrawText2( string[] textArray, float left, float top, float width, float height )
			: this( textArray, left, top, width, height, null ) { }

		/// <summary>
		/// Clones the CanvasItem.
		/// </summary>
		public override CanvasItem Clone()
		{
			if ( _strTextFallback != null )
				return new DrawText2( new string[] { _strText }, this._left, this._top, this._width, this._height, new string[] { _strTextFallback } );
			return new DrawText2( new string[] { _strText }, this._left, this._top, this._width, this._height );
		}

		/// <summary>
		/// Returns a string representation of the CanvasItem object.
		/// </summary>
		public override string ToString()
		{
			return string.Format( System.Globalization.CultureInfo.InvariantCulture, "DrawText2 Left: {0:0.0000} Top: {1:0.0000} Width: {2:0.0000} Height: {3:0.0000} Text: {4}",
				_left, _top, _width, _height, DrawText.QuoteString( _strText ) );
		}

		internal static DrawText2 CreateRead( BinaryReader reader, short fileVersion )
		{
			DrawText2 drawText = new DrawText2();
			drawText.Read( reader, fileVersion );
			return drawText;
		}

		#region Internal
		internal override void Read( BinaryReader reader, short fileVersion )
		{
			if(fileVersion < 3)
			{
				reader.ReadInt16(); // obsolete m_nStyleID (short)
				_left = Globals.TwipsToInchesX( reader.ReadInt32() ); //(int)
				_top = Globals.TwipsToInchesY( reader.ReadInt32() ); //(int)
				_width = Globals.TwipsToInchesX( reader.ReadInt32() ); //(int)
				_height = Globals.TwipsToInchesY( reader.ReadInt32() ); //(int)
				// Old files carry no measure setting, so height is always measured after loading
				// them.
				_measureTextHeight = true; // always need to measure, no MeasureTextHeight setting made it into the report
				_lineCount = reader.ReadInt16(); //(short)
				_dataLen = reader.ReadInt16(); // (short)
				if ( _lineCount == 0 )
				{
					var text = reader.ReadChars( _dataLen - 1 );
					_strText = new string( text );
				}
				else
				{
					var outtext = new StringBuilder();
					for ( var i = 0; i < _lineCount; i++ )
					{
						var wordLen = reader.ReadInt16();
						var text = reader.ReadChars( wordLen );
						if ( i > 0 )
							outtext.Append( '\n' );
						outtext.AppendFormat( "{0}", new string( text ) );
					}
					_strText = outtext.ToString();
				}
				// Consumes the two-byte terminator written after the text.
				reader.ReadBytes( 2 );//skip end of text
			}
			else // fileVersion>=3
			{
				_left = reader.ReadSingle();
				_top = reader.ReadSingle();
				_width = reader.ReadSingle();
				_height = reader.ReadSingle();
				_strText = reader.ReadString();
			}

			_strInternalSearchText = _strText;
		}


		internal override void Write( BinaryWriter writer, short fileVersion )
		{
			base.Write( writer, fileVersion );

			if ( fileVersion < 3 )
			{
				var nAngle = 0;
				// Without a page, or with no TextAngle before this item, the text is treated as
				// unrotated.
				if ( Page != null && Page.CanvasItems != null )
				{
					// rotated text is implemented with the TextAngle CanvasItem which comes before the DrawText2 CanvasItem
					var nCanvasIndex = Page.CanvasItems.IndexOf( this );
					var ci = Page.CanvasItems[nCanvasIndex];
					// The search walks backward and stops at the nearest control, section or
					// evaluation boundary, so an angle from another control is never picked up.
					while ( !( ci is ControlInfo || ci is ControlInfoEnd || ci is SectionInfo || ci is SectionInfoEnd || ci is EvaluationStart || ci is EvaluationEnd ) )
					{
						if ( ci is TextAngle )
						{
							// The stored angle's sign is flipped before use.
							nAngle = -( (TextAngle)ci ).Angle;
							break;
						}
						--nCanvasIndex;
						if ( nCanvasIndex < 0 )
							break;
						ci = Page.CanvasItems[nCanvasIndex];
					}
				}
				var dummy = (short)0;
				writer.Write( dummy ); // obsolete m_nStyleID (short)
				writer.Write( Globals.InchesToTwipsX( _left ) ); //(int)
				writer.Write( Globals.InchesToTwipsY( _top ) ); //(int)
				writer.Write( Globals.InchesToTwipsX( _width ) ); //(int)
				writer.Write( Globals.InchesToTwipsY( _height ) ); //(int)
				var lines = _strTextFallback != null ? _strTextFallback.Split( '\n' ) : _strText.Split( '\n' );
				// rotated text is written as a single line
				if ( nAngle != 0 )
				{
					// For rotated text the lines are concatenated with no separator, so the line
					// breaks are lost in the old format.
					var sLine = "";
					for ( var i = 0; i < lines.Length; i++ )
						sLine += lines[i];
					lines = new string[] { sLine };
				}
				_lineCount = (short)( lines.Length ); // m_nWordCount
				if ( 1 == _lineCount )
				{
					_lineCount--;
					writer.Write( _lineCount ); // m_nWordCount (short)
					writer.Write( (short)( lines[0].Length + 1 ) ); // m_nDataLen (short) include null char in length
					writer.Write( lines[0].ToCharArray() ); // m_strText
				}
				else
				{
					writer.Write( _lineCount ); // m_nWordCount (short)
					_dataLen = 0;
					// add up the all of the characters on all of the lines, plus one separator per line and the terminator
					for ( var i = 0; i < _lineCount; ++i )
					{
						// Trailing whitespace is trimmed when each line is counted and again when
						// it is written, so the total length and the per-line lengths agree.
						var sLine = lines[i].TrimEnd();
						_dataLen += (short)( sLine.Length );
					}
					// The total adds one per line plus one for the terminator; e.g. "ab " and "c"
					// give 2 + 1 + 3 = 6.
					_dataLen += (short)( _lineCount + 1 );
					writer.Write( _dataLen ); // m_nDataLen (short)
					for ( var i = 0; i < _lineCount; ++i )
					{
						var sLine = lines[i].TrimEnd();
						writer.Write( (short)( sLine.Length ) ); // m_nWordLen (short)
						writer.Write( sLine.ToCharArray() ); // wszWord
					}
				}
				writer.Write( (short)0 ); // m_strText;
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

		internal override void SearchInit( bool reverse )
		{
			// Searches use the copy set at construction or read time, not the Text property.
			_searchText = _strInternalSearchText;
			if ( !reverse )
				_searchOffset = 0;
			else
				_searchOffset = _searchText.Length - 1;

		}
		#endregion
		internal override void Offset( float x, float y )
		{
			_left += x;
			_top += y;
		}
		#region Properties

		/// <summary>
		/// Indicates wether or not the height of the text needs to be determined.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool MeasureTextHeight
		{
			get { return _measureTextHeight; }
			set { _measureTextHeight = value; }
		}

		/// <summary>
		/// Gets the Text of the DrawText CanvasItem.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public string Text
		{
			get { return _strText; }
		}

		/// <summary>
		/// Gets the Left of the DrawText CanvasItem.
		/// </summary>
		public float Left
		{
			get { return _left; }
		}
		/// <summary>
		/// Gets the Top of the DrawText CanvasItem.
		/// </summary>
		public float Top
		{
			get { return _top; }
		}
		/// <summary>
		/// Gets the Width of the DrawText CanvasItem.
		/// </summary>
		public float Width
		{
			get { return _width; }
		}
		/// <summary>
		/// Gets the Height of the DrawText CanvasItem.
		/// </summary>
		public float Height
		{
			get { return _height; }
			set { _height = value; }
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
