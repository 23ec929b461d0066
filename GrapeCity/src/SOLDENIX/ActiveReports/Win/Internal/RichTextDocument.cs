/*
 * Holds a rich-text document as one character buffer plus parallel position-keyed structures: a
 * paragraph list, text runs of character-format modifiers, a picture table, font and color tables,
 * hyperlinks, tables and "[!name]" field references. The RTF and HTML decoders and the Text setter
 * fill it through the External* builder methods. Those methods insert at the current position
 * (m_curPos) and shift every position-keyed structure by the same count, so all of them stay
 * aligned with the text. Formatting is stored as modifier buffers that hold only the differences
 * from the paragraph style's properties. Layout is built lazily by a TextFlowLayout, and an RTF
 * string is cached and re-encoded after ResetCachedData clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Text;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;
using SectionApis = GrapeCity.ActiveReports.Document.Drawing;
using SectionRichTextBox = GrapeCity.ActiveReports.SectionReportModel.RichTextBox;
using Section = GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Win.Internal
{
	/// <summary>
	/// Acts as the builder target for the decoders, as the IRichText model that callers query and
	/// edit by character position, and as the renderer. Any edit through the External* methods sets
	/// m_bNeedFormatting, so the next measure or render lays the document out again.
	/// </summary>
	internal class RichTextDocument : IRtfBuilder, GrapeCity.ActiveReports.IRichText, IDisposable, GrapeCity.ActiveReports.Win.IRichTextRenderer
	{
		#region PictureTable
		/// <summary>
		/// Keeps picture entries in ascending CharPos order, one entry per picture placeholder
		/// character in the text. InsertItem keeps that order, GetPictureIndex depends on it to
		/// stop early, and InsertData and DeleteData keep positions aligned with text edits.
		/// </summary>
		internal sealed class PictureTable : ICloneable
		{
			/// <summary>
			/// Fallback dots per inch used when an image reports a resolution of zero, so the
			/// pixel-to-inch division never divides by zero.
			/// </summary>
			private const float DefaultResolution = 96.0f;

			/// <summary>
			/// Owned list; Cleanup and DeleteData dispose the images of the entries they remove.
			/// </summary>
			private readonly IList<PictureEntry> _pictures;

			internal sealed class PictureEntry : ICloneable
			{
				private readonly Image _image;
				private readonly PictureHeader _info;
				private int _charPos;
				/// <summary>
				/// Inch size cached on the first DrawingSize read and never recomputed afterwards,
				/// even if CharPos changes.
				/// </summary>
				private SizeF? _drawingSize;

				public PictureEntry( int charPos, Image image, PictureHeader info )
				{
					_charPos = charPos;
					_image = image;
					_info = info;
				}

				public int CharPos
				{
					get { return _charPos; }
					set { _charPos = value; }
				}

				public Image Image
				{
					get { return _image; }
				}

				public PictureHeader Info
				{
					get { return _info; }
				}

				/// <summary>
				/// Returns inches. Without a goal size: pixels / resolution, so 192 x 96 pixels at
				/// 96 dpi gives 2 x 1 inches. With a goal size: twips / 1440 times the scale
				/// percentage, so goalWidth 2880 with scalex 50 gives 2 * 0.5 = 1 inch.
				/// </summary>
				public SizeF DrawingSize
				{
					get
					{
						if( _drawingSize == null )
						{
							// A value of -1 in either goal dimension means no explicit size was
							// given, so the image's own pixel size and resolution decide.
							if( _info.goalWidth == -1 || _info.goalHeight == -1 )
							{
								float hResolution = Image.HorizontalResolution == 0 ? DefaultResolution : Image.HorizontalResolution;
								float vResolution = Image.VerticalResolution == 0 ? DefaultResolution : Image.VerticalResolution;
								_drawingSize = new SizeF( Image.Width / hResolution, Image.Height / vResolution );
							}
							else
							{
								_drawingSize = new SizeF( _info.goalWidth / 1440f * _info.scalex / 100.0f,
														 _info.goalHeight / 1440f * _info.scaley / 100.0f );
							}
						}

						return _drawingSize.Value;
					}
				}

				#region ICloneable

				/// <summary>
				/// The image is cloned through Image.Clone so that disposing one table leaves the
				/// other usable; the cached drawing size is not carried over and is recomputed on
				/// first use.
				/// </summary>
				public object Clone()
				{
					var charPos = _charPos;
					var image = _image != null ? (Image)_image.Clone() : null;
					var info = _info;
					return new PictureEntry( charPos, image, info );
				}
				#endregion
			}

			public PictureTable() : this( new List<PictureEntry>() ) { }

			private PictureTable( IList<PictureEntry> pictures )
			{
				if( pictures == null ) throw new ArgumentNullException( "pictures" );

				_pictures = pictures;
			}

			/// <summary>
			/// Disposes every entry's image and then empties the list; a reset table can be
			/// refilled with InsertItem.
			/// </summary>
			public void Cleanup()
			{
				foreach( PictureEntry picture in _pictures )
				{
					if( picture != null )
					{
						if( picture.Image != null )
							picture.Image.Dispose();
					}
				}

				_pictures.Clear();
			}

			internal PictureEntry GetItem( int i )
			{
				return _pictures[i];
			}

			/// <summary>
			/// Linear scan that relies on ascending CharPos: with pictures at 3 and 7, cp 5 reaches
			/// 7 &gt; 5 and returns -1 without scanning further.
			/// </summary>
			public int GetPictureIndex( int cp )
			{
				for( int i = 0; i < _pictures.Count; i++ )
				{
					PictureEntry item = _pictures[i];
					if( item.CharPos > cp )
						return -1;
					if( item.CharPos == cp )
						return i;
				}

				return -1;
			}

			/// <summary>
			/// Combines the index lookup with GetItem; returns null when no picture sits exactly at
			/// cp.
			/// </summary>
			internal PictureEntry GetItemAtCharPos( int cp )
			{
				int index = GetPictureIndex( cp );
				if( index == -1 )
					return null;
				else
					return GetItem( index );
			}

			/// <summary>
			/// This function returns the size of the picture contained at char position cp in document coordinates
			/// </summary>
			public SizeF GetPictureSize( int cp )
			{
				// Returns 0 x 0 inches when there is no picture at cp or the entry has no image.
				var item = GetItemAtCharPos( cp );

				if( item != null )
				{
					SizeF size = new SizeF( 0, 0 );
					// Metafiles start from pixel size / resolution, take the goal twips / 1440
					// when both goals are set, and then apply scalex/scaley percentages. For
					// example, EMF goal 1440 x 720 with scale 200 / 100 gives 2 x 0.5 inches.
					// Raster types use only the goal size, stay 0 x 0 without one, and are never
					// scaled here.
					switch( item.Info.pictType )
					{
						case PictureHeader.PictureType.EMF:
						case PictureHeader.PictureType.WMETAFILE:
							{
								if( item.Image == null )
									return size;
								var ImageSize = item.Image.Size;

								float hResolution = item.Image.HorizontalResolution == 0 ? DefaultResolution : item.Image.HorizontalResolution;
								float vResolution = item.Image.VerticalResolution == 0 ? DefaultResolution : item.Image.VerticalResolution;

								size.Width = ImageSize.Width / hResolution;
								size.Height = ImageSize.Height / vResolution;

								if( item.Info.goalWidth != -1 && item.Info.goalHeight != -1 )
								{
									size.Width = item.Info.goalWidth / 1440f;
									size.Height = item.Info.goalHeight / 1440f;
								}

								if( item.Info.scalex != 100 || item.Info.scaley != 100 )
								{
									size.Width *= item.Info.scalex / 100.0f;
									size.Height *= item.Info.scaley / 100.0f;
								}

								break;
							}

						case PictureHeader.PictureType.None:
						case PictureHeader.PictureType.PNG:
						case PictureHeader.PictureType.JPEG:
						case PictureHeader.PictureType.DIBITMAP:
							{
								if( item.Image == null )
									return size;

								if( item.Info.goalWidth != -1 && item.Info.goalHeight != -1 )
								{
									size.Width = ( item.Info.goalWidth / 1440f );
									size.Height = ( item.Info.goalHeight / 1440f );
									break;
								}

								break;
							}
					}

					return size;
				}

				return new SizeF( 0, 0 );
			}

			/// <summary>
			/// The value passed as cp is handed to GetItem, which indexes the list. With a goal
			/// size, DrawingSize inches are multiplied by the device dpi: 1.5 inches at 96 dpi
			/// draws 144 pixels wide. Otherwise the image is drawn at its natural size at truncated
			/// integer coordinates.
			/// </summary>
			public void Render( Graphics g, int cp, float x, float y )
			{
				PictureEntry picture = GetItem( cp );
				if( picture.Info.goalWidth != -1 && picture.Info.goalHeight != -1 )
				{
					g.DrawImage( picture.Image, (int)x, (int)y, (int)( picture.DrawingSize.Width * g.DpiX ), (int)( picture.DrawingSize.Height * g.DpiY ) );
				}
				else
				{
					if( picture.Image != null )
						g.DrawImage( picture.Image, (int)x, (int)y );
				}
			}

			/// <summary>
			/// Converts the GDI image for the page canvas and draws it at its DrawingSize in
			/// inches, passing empty strings for the three trailing arguments; entries without an
			/// image draw nothing.
			/// </summary>
			public void RenderToPage( GrapeCity.ActiveReports.Document.Section.DrawCanvas g, int cp, float x, float y )
			{
				PictureEntry picture = GetItem( cp );
				if( picture.Image != null )
				{
					g.DrawImage( GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Utility.ImageUtils.ToSection( picture.Image ), x, y, picture.DrawingSize.Width, picture.DrawingSize.Height, "", "", "" );
				}
			}

			/// <summary>
			/// This function tries to get the first item whose char position is greater or equal to 'cp'
			/// </summary>
			/// <param name="cp">position</param>
			/// <param name="index">The index of the first item whose char position is greater or equal to 'cp'
			/// </param>
			/// <returns>True if such an item exists, false otherwise.</returns>
			private bool TryGetIndexWithGreaterCharPos( int cp, out int index )
			{
				index = 0;

				// Linear scan; index ends at _pictures.Count when every entry lies before cp.
				while( index < _pictures.Count )
				{
					if( cp <= GetItem( index ).CharPos )
					{
						return true;
					}

					index = index + 1;
				}

				return false;

			}

			/// <summary>
			/// Shifts every entry at or after cp, including one exactly at cp, so pictures move
			/// with the text inserted before them: inserting 2 chars at 5 moves a picture at 5 to
			/// 7. Negative arguments throw before anything changes.
			/// </summary>
			public void InsertData( int cp, int chars )
			{
				if( cp < 0 )
				{
					throw new ArgumentOutOfRangeException( "cp" );
				}

				if( chars < 0 )
				{
					throw new ArgumentOutOfRangeException( "chars" );
				}

				int index;

				// No entry at or after cp means nothing needs to move.
				if( !TryGetIndexWithGreaterCharPos( cp, out index ) )
					return;


				while( index < _pictures.Count )
				{
					GetItem( index ).CharPos += chars;
					index++;
				}
			}

			/// <summary>
			/// Removes and disposes entries whose CharPos lies in [cp, cp + chars), then moves the
			/// later ones back by chars. For pictures at 2, 5 and 9 with cp 4 and chars 3: index
			/// starts at 1, picture 5 is removed, 9 &gt;= 7 stops the loop, and 9 becomes 6.
			/// </summary>
			public void DeleteData( int cp, int chars )
			{
				if( cp < 0 )
				{
					throw new ArgumentOutOfRangeException( "cp" );
				}

				if( chars < 0 )
				{
					throw new ArgumentOutOfRangeException( "chars" );
				}

				int index;

				if( !TryGetIndexWithGreaterCharPos( cp, out index ) )
					return;


				int i;
				for( i = index; i < _pictures.Count; i++ )
				{
					PictureEntry picture = GetItem( i );

					if( picture != null )
					{
						// Sorted order means the first entry at or past the deleted range ends the
						// removal.
						if( picture.CharPos >= cp + chars )
							break;

						if( picture.Image != null )
							picture.Image.Dispose();

						_pictures.RemoveAt( i );
						// RemoveAt moves the next entry into slot i, so i is stepped back to
						// examine that slot again.
						i--;
					}
				}

				// After removal, slot index holds the first survivor, and every survivor from
				// there on lies past the deleted range.
				for( int j = index; j < _pictures.Count; j++ )
				{
					GetItem( j ).CharPos -= chars;
				}
			}

			/// <summary>
			/// Inserts the new entry before the first one whose CharPos is at or after cp, or
			/// appends it, which keeps the list sorted. Other entries are not shifted here;
			/// InsertPicture calls InsertData first.
			/// </summary>
			public void InsertItem( int cp, Image image, PictureHeader info )
			{
				if( cp < 0 )
				{
					throw new ArgumentOutOfRangeException( "cp" );
				}

				int index;

				if( !TryGetIndexWithGreaterCharPos( cp, out index ) )
					index = _pictures.Count;

				_pictures.Insert( index, new PictureEntry( cp, image, info ) );
			}

			public IList<PictureEntry> Pictures
			{
				get { return _pictures; }
			}

			#region ICloneable

			/// <summary>
			/// Drops null entries and deep-clones each remaining entry, including its image, into a
			/// new list.
			/// </summary>
			public object Clone()
			{
				return new PictureTable(
					_pictures
						.Where( item => item != null )
						.Select( item => (PictureEntry)item.Clone() )
						.ToList()
				);
			}

			#endregion
			/// <summary>
			/// Subtracts the picture's height in inches from the top plus margin; pictureIndex is a
			/// list index, not a character position.
			/// </summary>
			internal float CalculateImageYOffset( int pictureIndex, float rtbDrawLocationTop, float imageMargin )
			{
				return rtbDrawLocationTop + imageMargin - GetItem( pictureIndex ).DrawingSize.Height;
			}
		}
		#endregion

		#region RRFormatter

		/// <summary>
		/// Pairs a fully resolved character format with the bit flags from a run's modifier buffer.
		/// Each Overrides* method tests one bit, telling the layout which properties the run set
		/// explicitly rather than inheriting them from the style.
		/// </summary>
		internal sealed class CharFormatOverride
		{
			public CharacterProperties CharFormat;
			public SprmBuffer.OverrideFlag OverrideFlags;
			public SprmBuffer.FormatOverrideFlag FormatOverrideFlags;

			public bool OverridesBold()
			{
				return ( OverrideFlags & SprmBuffer.OverrideFlag.Bold ) != 0;
			}

			public bool OverridesItalic()
			{
				return ( OverrideFlags & SprmBuffer.OverrideFlag.Italic ) != 0;
			}

			public bool OverridesCaps()
			{
				return ( OverrideFlags & SprmBuffer.OverrideFlag.Caps ) != 0;
			}

			public bool OverridesTextColor()
			{
				return ( OverrideFlags & SprmBuffer.OverrideFlag.TextColor ) != 0;
			}

			public bool OverridesBackColor()
			{
				return ( OverrideFlags & SprmBuffer.OverrideFlag.BackColor ) != 0;
			}

			public bool OverridesHidden()
			{
				return ( OverrideFlags & SprmBuffer.OverrideFlag.Hidden ) != 0;
			}

			public bool OverridesRevisionMarkDel()
			{
				return ( OverrideFlags & SprmBuffer.OverrideFlag.RevisionMarkDel ) != 0;
			}

			public bool OverridesProtected()
			{
				return ( OverrideFlags & SprmBuffer.OverrideFlag.Protected ) != 0;
			}

			public bool OverridesStrike()
			{
				return ( OverrideFlags & SprmBuffer.OverrideFlag.Strike ) != 0;
			}

			public bool OverridesSuperSubScript()
			{
				return ( OverrideFlags & SprmBuffer.OverrideFlag.SuperSubScript ) != 0;
			}

			public bool OverridesVPosition()
			{
				return ( OverrideFlags & SprmBuffer.OverrideFlag.VPosition ) != 0;
			}

			public bool OverridesUnderline()
			{
				return ( OverrideFlags & SprmBuffer.OverrideFlag.Underline ) != 0;
			}

			public bool OverridesFontSize()
			{
				return ( OverrideFlags & SprmBuffer.OverrideFlag.FontSize ) != 0;
			}

			public bool OverridesFontIndex()
			{
				return ( OverrideFlags & SprmBuffer.OverrideFlag.FontIndex ) != 0;
			}

			/// <summary>
			/// FSpec is the only flag kept in the second flag set.
			/// </summary>
			public bool OverridesFSpec()
			{
				return ( FormatOverrideFlags & SprmBuffer.FormatOverrideFlag.FSpec ) != 0;
			}
		}


		/// <summary>
		/// Describes one paragraph as parallel arrays of equal length (Count): each slot holds a
		/// resolved format, a start position in the text buffer and a length. GetTextRunDiff builds
		/// it.
		/// </summary>
		internal sealed class TextRunDiff
		{
			public CharFormatOverride[] m_charFormatDiff;
			public RichTextDocument m_doc;
			public int[] m_length;
			public int[] m_startPos;

			public int Count
			{
				get { return m_charFormatDiff.Length; }
			}

			public CharFormatOverride GetFormatDiff( int index )
			{
				return m_charFormatDiff[index];
			}

			public string GetText( int index )
			{
				// Reads the document's live text buffer, so the result reflects edits made after
				// the diff was built.
				return m_doc.m_text.GetChars( m_startPos[index], m_length[index] );
			}

			/// <summary>
			/// Returns null when index is past the arrays or no picture sits at that slot's start.
			/// Otherwise textSize receives the picture size in twips: 1.5 x 0.5 inches becomes 2160
			/// x 720.
			/// </summary>
			public PictureTable.PictureEntry GetPictureItem( int index, out Size textSize )
			{
				textSize = Size.Empty;

				if( m_startPos.Length <= index ) return null;

				int cp = m_startPos[index];

				int pictureIndex = m_doc.m_pictureTable.GetPictureIndex( cp );
				if( pictureIndex == -1 ) return null;

				SizeF size = m_doc.m_pictureTable.GetPictureSize( cp );
				textSize.Height = (int)( size.Height * 1440f );
				textSize.Width = (int)( size.Width * 1440f );

				return m_doc.m_pictureTable.GetItem( pictureIndex );
			}

			/// <summary>
			/// Looks up the table through the slot-0 start position, returning null when that
			/// position is -1.
			/// </summary>
			public ReportTable GetTable( int index )
			{
				int cp = m_startPos[0];

				if( cp == -1 )
					return null;

				return m_doc.m_TableList.GetTableAtPos( cp );
			}
		}
		#endregion

		internal PictureTable Pictures { get { return m_pictureTable; } }
		/// <summary>
		/// Field references found by PrepareFields; stays null until it runs with EnableFields on,
		/// and SyncFields keeps the positions current during edits.
		/// </summary>
		private IList<FieldReference> m_fields;
		public GrapeCity.ActiveReports.ResourceLocator ResourceLocator { get; set; }
		#region fields


		/// <summary> Wrap text or not </summary>
		private bool m_bMultiline = true;

		/// <summary>
		/// HTML source from the last HTML load; assigning RTF or Text clears it, so Html then
		/// returns "".
		/// </summary>
		private string m_htmlText;

		/// <summary>
		/// Null until the first font is merged; FontCount, GetFontName and GetCodePage check for
		/// null before use.
		/// </summary>
		private List<FontInfo2> m_fontTable;
		/// <summary>
		/// ARGB values; character formats refer to colors by index into this list.
		/// </summary>
		private IList<int> m_colors;
		
		/// <summary>
		/// Created once and reused by InitializeDocumentProperties, which disposes its images
		/// rather than replacing it.
		/// </summary>
		private PictureTable m_pictureTable;

		/// <summary>
		/// Hyperlink URLs addressed by the hrefIndex stored in character formats; AddHyperlink
		/// keeps them unique.
		/// </summary>
		private IList<string> m_hyperlinks;

		private TextBuffer m_text;
		private StyleSheet2 m_styleSheet;
		/// <summary>
		/// Every table in the document, passed to the layout and kept positionally in step by
		/// ReplaceField.
		/// </summary>
		private TableList m_TableList = new TableList();
		/// <summary>
		/// The table currently being built by the ExternalTable* calls; null outside table
		/// building.
		/// </summary>
		private ReportTable m_Table;

		/// <summary>
		/// Builder cursors for the current table: row and cell indexes start at -1 before the first
		/// row, and cellStartPos / prevCellEndPos are text positions just after the structural
		/// marker characters.
		/// </summary>
		private int curRowIndex = -1;
		private int curCellIndex = -1;
		private int cellStartPos = -1;
		private int prevCellEndPos = -1;

		/// <summary>
		/// Width of the last layout; ReformatOnDemand lays the document out again when a different
		/// width is requested.
		/// </summary>
		private float m_prevFormatWidth;
		/// <summary>
		/// Set by every text edit and by ResetCachedData; cleared only after a layout.
		/// </summary>
		private bool m_bNeedFormatting;

		private TextFlowLayout m_formatter;

		/// <summary>
		/// Page settings in twips; the Set* methods below write to it without clearing the cached
		/// RTF or layout.
		/// </summary>
		private PageSettings2 m_dop;

		/// <summary>
		/// Upper bound in inches, shared by SetIndent and SetCharOffset; 20 * 1440 = 28800 twips
		/// still fits in a short.
		/// </summary>
		private const float RIGHTINDENT_LIMIT = 20f;


		#region current formatting properties

		/// <summary>
		/// True while m_selMod holds format differences that must be applied to the next inserted
		/// text; every insert path clears it after applying them.
		/// </summary>
		private bool m_bCharFormatPending;
		/// <summary>
		/// Current insertion format; SyncCharFormat compares incoming formats against it and
		/// CreateOptimizedModList diffs it against the paragraph style.
		/// </summary>
		private CharacterProperties m_selCharFormat; // for speed

		/// <summary>
		/// Pending character modifiers for the next insertion; emptied after each use.
		/// </summary>
		private SprmBuffer m_selMod; // char mod

		#endregion

		#region permanant runs

		/// <summary>
		/// Position ranges, each with an optional modifier buffer relative to its paragraph style's
		/// character properties.
		/// </summary>
		private TextRunList m_textRuns;
		/// <summary>
		/// One entry per paragraph mark, keyed by the mark's character position, with a style index
		/// and an optional paragraph modifier.
		/// </summary>
		private ParagraphPropertyList m_papList;
		/// <summary>
		/// Set to true by Render and false by RenderToPage, then handed to the table list on the
		/// next layout.
		/// </summary>
		private bool m_isDesignTime;
		#endregion

		/// <summary>Prepare fields for replacement or not.</summary>
		public bool EnableFields { get; set; }

		/// <summary>
		/// Makes UpdateRtfFields run only once; InitializeDocumentProperties resets it.
		/// </summary>
		private bool _fieldsUpdated;
		#endregion


		/// <summary>
		/// Insertion cursor: the no-position External* methods and InsertPicture insert here and
		/// advance it by the number of characters inserted.
		/// </summary>
		private int m_curPos; // where inserts/deletes happen at...

		/// <summary>
		/// Values are twips; 720 is half an inch.
		/// </summary>
		public void SetDefaultTabWidth( int twips ) { m_dop.defaultTabWidth = twips; }

		public void SetWidowCtrl( bool on ) { m_dop.bWidowCtrl = on; }

		public void SetLeftMargin( int m ) { m_dop.dxLeft = m; }

		public void SetRightMargin( int m ) { m_dop.dxRight = m; }

		public void SetPaperWidth( int m ) { m_dop.dxPage = m; }

		public void SetPaperHeight( int m ) { m_dop.dyPage = m; }


		// inits rtb to some default single page state
		public RichTextDocument()
		{
			// A null cache makes the first RTF read encode the content.
			m_cachedRTF = null;

			m_styleSheet = new StyleSheet2();
			m_styleSheet.BuildStandardStyleTable();

			InitializeDocumentProperties();
			EnableFields = false;
		}

		/// <summary>
		/// Width used when decoding and formatting HTML content.
		/// </summary>
		public float RTBWidth { get; set; }

		// brings rtb back to some default single page state
		private void InitializeDocumentProperties()
		{
			// Default page in twips: 12240 x 15840 is 8.5 x 11 inches, with 1800-twip (1.25 in)
			// side margins, 1440-twip (1 in) top and bottom margins and 720-twip (0.5 in) tabs.
			m_dop = new PageSettings2();
			m_dop.dxPage = 12240;
			m_dop.dyPage = 15840;
			m_dop.dxLeft = 1800;
			m_dop.dxRight = 1800;
			m_dop.dyTop = 1440;
			m_dop.dyBottom = 1440;
			m_dop.defaultTabWidth = 720;
			m_dop.bShowHiddenText = false;
			m_dop.bWidowCtrl = false;
			m_dop.pgnStart = 0;

			m_textRuns = new TextRunList();
			m_papList = new ParagraphPropertyList();
			m_styleSheet = new StyleSheet2();
			m_text = new TextBuffer();
			m_selMod = new SprmBuffer();

			// Reusing the table disposes the old images on a reset; only the first call creates
			// one.
			if( m_pictureTable != null )
			{
				m_pictureTable.Cleanup();
			}
			else
			{
				m_pictureTable = new PictureTable();
			}

			m_styleSheet.BuildStandardStyleTable();

			// The insertion format starts as style 0's character properties, so the first diffs
			// are measured against the normal style.
			m_selCharFormat = new CharacterProperties();
			m_styleSheet[0].m_pap.CharacterProps.CopyTo( m_selCharFormat );
			// Font and color tables start empty; Text and SetFont add entries as they need them.
			m_fontTable = null;
			m_colors = new List<int>();


			m_curPos = 0;

			m_bCharFormatPending = false;

			m_prevFormatWidth = 0;
			// Dropping the formatter makes ReformatOnDemand build a new one.
			m_formatter = null;

			m_Table = null;

			// The field initializer already created a list, so it is normally cleared rather than
			// recreated.
			if( m_TableList != null )
			{
				m_TableList.Clear();
			}
			else
			{
				m_TableList = new TableList();
			}

			// add first para
			m_papList.InsertParagraph( 0, 0, null );

			// Fields may be replaced again after a reset.
			_fieldsUpdated = false;

			// A fresh list, so hyperlink indexes restart at 0.
			m_hyperlinks = new List<string>();

		}

		/// <summary>
		/// Returns 0 when PrepareFields has not run or EnableFields was off.
		/// </summary>
		public int GetFieldsCount() { return m_fields != null ? m_fields.Count : 0; }

		public void Clear()
		{
			// Resets every structure and then marks both layout and RTF as stale.
			InitializeDocumentProperties();
			ResetCachedData();
		}



		/// <summary>
		/// Loads the richtextbox from an rtf stream.
		/// </summary>
		/// <param name="stream">rtf stream</param>
		public void LoadFile( Stream stream )
		{
			// The decoder drives the IRtfBuilder methods on this document. Fields are then
			// scanned, the caches reset, and the RTF is re-encoded at once from the decoded
			// content.
			RtfDecoder decoder = new RtfDecoder();

			decoder.Decode( stream, this );
			PrepareFields();
			ResetCachedData();
			EnsureRtfIsCached();
		}

		public void LoadHtmlStream( Stream stream, Encoding encoding )
		{
			// Decoding uses RTBWidth, so that value should be set before loading.
			using( HtmlDecoder htmlDecoder = new HtmlDecoder( stream, encoding ) )
			{
				htmlDecoder.Decode( this, RTBWidth );
				m_htmlText = htmlDecoder.HtmlText;
			}

			// Layout happens here at RTBWidth, but the ResetCachedData call below sets
			// m_bNeedFormatting again, so the next measure or render lays the document out once
			// more.
			ReformatOnDemand( RTBWidth );
			PrepareFields();
			ResetCachedData();
			EnsureRtfIsCached();
		}

		/// <summary>
		/// m_cachedRTF == null means that the content (rtf or text) has been changed.
		/// </summary>
		private void EnsureRtfIsCached()
		{
			// Encodes only when the cache was cleared and the text is non-empty; an empty document
			// leaves the cache null, and the RTF getter returns "".
			if( m_cachedRTF == null)
			{
				if( m_text.Length > 0 )
				{
					RtfWriter writer = new RtfWriter();
					writer.Encode( out m_cachedRTF, this );
					if( m_cachedRTF != null )
					{
						// Every NUL character in the output becomes a space, and one fixed escaped
						// sequence is removed; the RTF setter applies the same two rewrites.
						m_cachedRTF = m_cachedRTF.Replace( '\0', ' ' );
						m_cachedRTF = m_cachedRTF.Replace( " \\\\t \"_blank\"", "" );
					}
				}
			}
		}

		private void ResetCachedData()
		{
			m_bNeedFormatting = true;
			m_cachedRTF = null;
		}

		private string m_cachedRTF;

		/// <summary>
		/// The getter re-encodes after any ResetCachedData. The setter stores the given string as
		/// the cache before decoding it, so the getter returns that string until something clears
		/// the cache.
		/// </summary>
		public string RTF
		{
			get
			{
				EnsureRtfIsCached();

				return m_cachedRTF ?? "";
			}
			set
			{
				m_htmlText = null;
				m_cachedRTF = value;
				if( m_cachedRTF != null )
				{
					m_cachedRTF = m_cachedRTF.Replace( '\0', ' ' );
					m_cachedRTF = m_cachedRTF.Replace( " \\\\t \"_blank\"", "" );
				}

				// The original value is decoded, not the rewritten cached copy.
				RtfDecoder decoder = new RtfDecoder();
				decoder.Decode( value, this );
				PrepareFields();
			}
		}

		public string Html
		{
			get
			{
				if( m_htmlText != null )
				{
					// Returns the stored HTML unchanged; no conversion from RTF happens.
					return m_htmlText;
				}
				return "";
			}

			set
			{

				using( HtmlDecoder htmlDecoder = new HtmlDecoder( value ) )
				{
					// Only this setter path gives the decoder the resource locator; LoadHtmlStream
					// does not.
					htmlDecoder.ResourceLocator = ResourceLocator;
					htmlDecoder.Decode( this, RTBWidth );
					m_htmlText = htmlDecoder.HtmlText;
				}

				// Layout and cache are reset in the same order as in LoadHtmlStream, and fields
				// are scanned last.
				ReformatOnDemand( RTBWidth );
				ResetCachedData();
				PrepareFields();
			}
		}

		/// <summary>
		/// Builds m_selMod property by property as the difference between format and the current
		/// insertion format. For example, turning only bold on leaves just Bold in the buffer. When
		/// at least one property differs, the flag is set and format becomes the new insertion
		/// format. An equal format returns early and leaves any earlier pending modifiers
		/// untouched.
		/// </summary>
		public void SyncCharFormat( CharacterProperties format )
		{
			// Compare format with current character formatting
			if( format.Compare( m_selCharFormat ) == 0 )
				return;

			// Starts the diff from empty so that stale modifiers from an earlier sync are not
			// applied.
			m_selMod.Clear(); // Clears out all Mods to blank

			if( format.backColor != m_selCharFormat.backColor )
				m_selMod.SetBackColor( format.backColor );
			if( format.bBold != m_selCharFormat.bBold )
				m_selMod.SetBold( format.bBold );
			if( format.bCaps != m_selCharFormat.bCaps )
				m_selMod.SetCaps( format.bCaps );
			if( format.bHidden != m_selCharFormat.bHidden )
				m_selMod.SetHidden( format.bHidden );
			if( format.bItalic != m_selCharFormat.bItalic )
				m_selMod.SetItalic( format.bItalic );
			if( format.bProtect != m_selCharFormat.bProtect )
				m_selMod.SetProtect( format.bProtect );
			if( format.bRMarkDel != m_selCharFormat.bRMarkDel )
				m_selMod.SetRevDeleted( format.bRMarkDel );
			if( format.bStrike != m_selCharFormat.bStrike )
				m_selMod.SetStrike( format.bStrike );
			if( format.fontSizeH != m_selCharFormat.fontSizeH )
				m_selMod.SetFontSize( format.fontSizeH );
			// The modifier buffer keeps only whether fSpec is non-zero.
			if( format.fSpec != m_selCharFormat.fSpec )
				m_selMod.SetFSpec( format.fSpec != 0 );
			if( format.iFontIndex != m_selCharFormat.iFontIndex )
				m_selMod.SetFontIndex( format.iFontIndex );
			if( format.supersubscript != m_selCharFormat.supersubscript )
				m_selMod.SetSupersubscript( (byte)format.supersubscript );
			if( format.textColor != m_selCharFormat.textColor )
				m_selMod.SetTextColor( format.textColor );
			if( format.underlineStyle != m_selCharFormat.underlineStyle )
				m_selMod.SetUnderlineStyle( (byte)format.underlineStyle );
			if( format.vPosition != m_selCharFormat.vPosition )
				m_selMod.SetVPosition( (short)format.vPosition );
			if( format.hrefIndex != m_selCharFormat.hrefIndex )
				m_selMod.SetHyperlink( format.hrefIndex );
			// Pending only when something was recorded; an insert then applies and clears
			// m_selMod.
			m_bCharFormatPending = m_selMod.Length != 0;

			if( m_bCharFormatPending )
				format.CopyTo( m_selCharFormat );

		}

		/// <summary>
		/// Assigns format's style to the paragraph at m_curPos, then records as that single
		/// paragraph's modifier each property that differs from the style itself, not from the
		/// paragraph's previous state. Tab stops are compared separately and written through
		/// SetTabChange.
		/// </summary>
		public void SyncParaFormat( ParagraphProperties format )
		{
			// Put the new format into the current paragraph.
			ParagraphPropertyList.ParagraphEntry paragraph = m_papList.GetPap( m_curPos );
			ParagraphProperties styleFormat;
			// The style index is written before the comparison, so the diff is always taken
			// against the new style.
			paragraph.m_styleIndex = format.styleIndex;

			styleFormat = m_styleSheet[paragraph.m_styleIndex].m_pap;
			SprmBuffer mods = new SprmBuffer();
			bool changed = false;

			if( format.dxaLeft != styleFormat.dxaLeft )
			{
				mods.SetIndent( (short)format.dxaLeft );
				changed = true;
			}
			if( format.dxaRight != styleFormat.dxaRight )
			{
				mods.SetRightIndent( (short)format.dxaRight );
				changed = true;
			}
			if( format.dxaFirst != styleFormat.dxaFirst )
			{
				mods.SetHangIndent( (short)format.dxaFirst );
				changed = true;
			}
			if( format.dyaAfter != styleFormat.dyaAfter )
			{
				mods.SetParaSpaceAfter( (ushort)format.dyaAfter );
				changed = true;
			}
			if( format.dyaBefore != styleFormat.dyaBefore )
			{
				mods.SetParaSpaceBefore( (ushort)format.dyaBefore );
				changed = true;
			}
			if( format.Justification != styleFormat.Justification )
			{
				mods.SetJustify( format.Justification );
				changed = true;
			}
			if( format.nowordbreak != styleFormat.nowordbreak )
			{
				// The buffer stores the positive sense, so the no-break and no-wrap flags are
				// inverted.
				mods.SetWordBreak( !format.nowordbreak );
				changed = true;
			}
			if( format.nowordwrap != styleFormat.nowordwrap )
			{
				mods.SetWordWrap( !format.nowordwrap );
				changed = true;
			}
			if( format.overflowpunc != styleFormat.overflowpunc )
			{
				mods.SetOverflowPunc( format.overflowpunc );
				changed = true;
			}
			if( format.lineSpacing != styleFormat.lineSpacing )
			{
				mods.SetLineSpace( format.lineSpacing );
				changed = true;
			}
			if( format.righttoleft != styleFormat.righttoleft )
			{
				mods.SetRightToLeft( format.righttoleft );
				changed = true;
			}
			if( format.language != styleFormat.language )
			{
				mods.SetLanguage( (short)format.language );
				changed = true;
			}


			// Numbering differences join the same modifier buffer and the same changed flag.
			SyncBulletFormat( format.m_bulletFormat, styleFormat.m_bulletFormat, mods, ref changed );

			if( changed )
			{
				// Skipping the call when nothing differs leaves the paragraph without a modifier.
				m_papList.SetFormat( m_curPos, 1 /*num paragraphs, always 1.*/, mods );
			}

			// Handle tab and dxaTab changes
			bool tabDescChanged = false;
			// Compares tab lists entry by entry: both null means no change; one null, a different
			// count or any differing entry triggers SetTabChange.
			if( (format.tabDesc != null || styleFormat.tabDesc != null) )
			{
				if( format.tabDesc == null || styleFormat.tabDesc == null || format.tabDesc.Count != styleFormat.tabDesc.Count )
				{
					tabDescChanged = true;
				}
				else
				{
					for( int ij = 0; ij < format.tabDesc.Count; ij++ )
					{
						if( styleFormat.tabDesc[ij] != format.tabDesc[ij] )
						{
							tabDescChanged = true;
							break;
						}
					}
				}
			}
			if( tabDescChanged )
				m_papList.SetTabChange( styleFormat, m_curPos, format.dxTab, format.tabDesc );
		}

		/// <summary>
		/// Appends the numbering properties that differ from the style's numbering to the caller's
		/// buffer and sets changed; it never clears changed.
		/// </summary>
		internal void SyncBulletFormat( ParagraphNumbering numbering, ParagraphNumbering styleNumbering, SprmBuffer mods, ref bool changed )
		{
			if( numbering.IsNumbered != styleNumbering.IsNumbered )
			{
				mods.SetPnStatus( numbering.IsNumbered );
				changed = true;
			}

			if( numbering.pnlevel != styleNumbering.pnlevel )
			{
				mods.SetPnLevel( (short)numbering.pnlevel );
				changed = true;
			}
			if( numbering.pnnumbering != styleNumbering.pnnumbering )
			{
				mods.SetPnNumberingStyle( (short)numbering.pnnumbering );
				changed = true;
			}
			if( numbering.NumberingCharProps.iFontIndex != styleNumbering.NumberingCharProps.iFontIndex )
			{
				mods.SetPnFontIndex( numbering.NumberingCharProps.iFontIndex );
				changed = true;
			}
			if( numbering.NumberingCharProps.fontSizeH != styleNumbering.NumberingCharProps.fontSizeH )
			{
				mods.SetPnFontSize( numbering.NumberingCharProps.fontSizeH );
				changed = true;
			}
			if( numbering.pnindent != styleNumbering.pnindent )
			{
				mods.SetPnIndent( (short)numbering.pnindent );
				changed = true;
			}

			if( numbering.pnstart != styleNumbering.pnstart )
			{
				mods.SetPnStart( (short)numbering.pnstart );
				changed = true;
			}

			if( numbering.NumberingSuffix != styleNumbering.NumberingSuffix )
			{
				// Text values are stored length-prefixed: byte 0 holds the UTF-16 byte count,
				// followed by the bytes. A suffix "." becomes {2, 0x2E, 0x00}.
				byte[] suffixBytes = Encoding.Unicode.GetBytes( numbering.NumberingSuffix );
				byte[] suffixBuffer = new byte[suffixBytes.Length + 1];
				suffixBuffer[0] = (byte)suffixBytes.Length;
				suffixBytes.CopyTo( suffixBuffer, 1 );
				mods.SetPnTextb( suffixBuffer );
				changed = true;
			}

			if( numbering.pntxta != styleNumbering.pntxta )
			{
				byte[] prefixBytes = Encoding.Unicode.GetBytes( numbering.pntxta );
				byte[] prefixBuffer = new byte[prefixBytes.Length + 1];
				prefixBuffer[0] = (byte)prefixBytes.Length;
				prefixBytes.CopyTo( prefixBuffer, 1 );
				mods.SetPnTexta( prefixBuffer );
				changed = true;
			}

			if( numbering.pntext != styleNumbering.pntext )
			{
				byte[] textBytes = Encoding.Unicode.GetBytes( numbering.pntext );
				byte[] textBuffer = new byte[textBytes.Length + 1];
				textBuffer[0] = (byte)textBytes.Length;
				textBytes.CopyTo( textBuffer, 1 );
				mods.SetPnText( textBuffer );
				changed = true;
			}

		}// SyncBulletFormat

		/// <summary>
		/// Fills cpList with the differences between the character format of the paragraph style at cp
		/// and the current selection character format.
		/// </summary>
		private void CreateOptimizedModList( int cp, SprmBuffer cpList )
		{
			// The passed buffer is emptied first, so the result depends only on the style at cp
			// and m_selCharFormat.
			cpList.Clear();

			// Choose a list to create our deltas from			
			CharacterProperties choosenCHPsource = m_styleSheet[m_papList.GetPap( cp ).m_styleIndex].m_pap.CharacterProps;

			if( choosenCHPsource.backColor != m_selCharFormat.backColor )
				cpList.SetBackColor( m_selCharFormat.backColor );
			if( choosenCHPsource.bBold != m_selCharFormat.bBold )
				cpList.SetBold( m_selCharFormat.bBold );
			if( choosenCHPsource.bCaps != m_selCharFormat.bCaps )
				cpList.SetCaps( m_selCharFormat.bCaps );
			if( choosenCHPsource.bHidden != m_selCharFormat.bHidden )
				cpList.SetHidden( m_selCharFormat.bHidden );
			if( choosenCHPsource.bItalic != m_selCharFormat.bItalic )
				cpList.SetItalic( m_selCharFormat.bItalic );
			if( choosenCHPsource.bProtect != m_selCharFormat.bProtect )
				cpList.SetProtect( m_selCharFormat.bProtect );
			if( choosenCHPsource.bRMarkDel != m_selCharFormat.bRMarkDel )
				cpList.SetRevDeleted( m_selCharFormat.bRMarkDel );
			if( choosenCHPsource.bStrike != m_selCharFormat.bStrike )
				cpList.SetStrike( m_selCharFormat.bStrike );
			if( choosenCHPsource.fontSizeH != m_selCharFormat.fontSizeH )
				cpList.SetFontSize( m_selCharFormat.fontSizeH );
			if( choosenCHPsource.fSpec != m_selCharFormat.fSpec )
				cpList.SetFSpec( m_selCharFormat.fSpec != 0 );
			if( choosenCHPsource.iFontIndex != m_selCharFormat.iFontIndex )
				cpList.SetFontIndex( m_selCharFormat.iFontIndex );
			if( choosenCHPsource.supersubscript != m_selCharFormat.supersubscript )
				cpList.SetSupersubscript( (byte)m_selCharFormat.supersubscript );
			if( choosenCHPsource.textColor != m_selCharFormat.textColor )
				cpList.SetTextColor( m_selCharFormat.textColor );
			if( choosenCHPsource.underlineStyle != m_selCharFormat.underlineStyle )
				cpList.SetUnderlineStyle( (byte)m_selCharFormat.underlineStyle );
			if( choosenCHPsource.vPosition != m_selCharFormat.vPosition )
				cpList.SetVPosition( (short)m_selCharFormat.vPosition );
			if( choosenCHPsource.hrefIndex != m_selCharFormat.hrefIndex )
				cpList.SetHyperlink( m_selCharFormat.hrefIndex );
		}

		/// <summary>
		/// The getter returns the whole buffer, markers and placeholder characters included.
		/// </summary>
		public string Text
		{
			get
			{
				// An empty buffer returns "" without calling GetChars.
				if( m_text.Length == 0 )
					return "";
				return m_text.GetChars( 0, (int)m_text.Length );
			}

			set
			{
				m_htmlText = null;
				ResetCachedData();

				/* Clear doc */
				Clear();

				// Rebuilds the style table, discarding any styles loaded from RTF.
				m_styleSheet.Clear();
				m_styleSheet.BuildStandardStyleTable();

				int fontIndex;
				// Adds an Arial entry, which lands at index 0 because Clear emptied the font
				// table.
				FontInfo2 fontInfo = new FontInfo2();
				fontInfo.m_faceName = "Arial";
				fontInfo.charSet = 0; //ANSI _charset
				fontInfo.fontfamily = 0;
				fontInfo.Id = 0;
				fontInfo.pitch = 0;
				ExternalMergeFont( fontInfo, out fontIndex );

				// Syncs the paragraph and insertion formats to style 0, so plain text inherits
				// only the normal style.
				SyncParaFormat( m_styleSheet[0].m_pap );
				SyncCharFormat( m_styleSheet[0].m_pap.CharacterProps );

				// Each "\r\n", "\r" or "\n" becomes one paragraph end; '\n' is looked for only
				// when no '\r' remains. "a\r\nb" gives "a", a paragraph end, then "b".
				string remaining = value;

				// find first '\r' or '\n'
				int pos = remaining.IndexOf( '\r' );
				if( pos == -1 )
					pos = remaining.IndexOf( '\n' );

				while( pos != -1 )
				{
					// crBreak records whether the break was '\r', so that a following '\n' is
					// consumed as part of the same line end.
					bool crBreak = remaining[pos] == '\r';
					ExternalInsertString( remaining.Substring( 0, pos ) );

					// skip past eol
					remaining = remaining.Substring( pos + 1 );

					ExternalEndParagraph();

					// a '\n' right after a '\r' belongs to the same eol
					if( crBreak && remaining.Length > 0 && remaining[0] == '\n' )
					{
						remaining = remaining.Substring( 1 );
					}

					// find next eol
					pos = remaining.IndexOf( '\r' );
					if( pos == -1 )
						pos = remaining.IndexOf( '\n' );
				}

				// Text after the last line end becomes a paragraph without a closing mark.
				if( remaining.Length > 0 )
					ExternalInsertString( remaining );

			}
		}

		/// <summary>
		/// Inserts at the cursor and then advances it by one.
		/// </summary>
		public void ExternalInsertChar( char ch )
		{
			ExternalInsertChar( m_curPos, ch );

			m_curPos++;
		}

		/// <summary>
		/// This overload leaves m_curPos unchanged. The buffer, paragraph positions, pictures and
		/// fields shift first, then the character joins a text run.
		/// </summary>
		public void ExternalInsertChar( int pos, char ch )
		{
			m_bNeedFormatting = true;

			m_text.InsChar( pos, ch );
			m_papList.InsertData( pos, 1 );
			m_pictureTable.InsertData( pos, 1 );
			if( EnableFields )
			{
				SyncFields( pos, 1 );
			}

			// The run covering the character before the insertion point is the one that grows; the
			// value is clamped to 0 at the start of the text.
			int prevPos = pos - 1 < 0 ? 0 : pos - 1;
			// A new run is needed when formatting is pending or when no run exists yet.
			if( m_bCharFormatPending || m_textRuns.Count == 0 )
			{
				// pos equal to Length - 1 means the character was just appended at the end, so a
				// new run is added at the end of the run list.
				if( pos == m_text.Length - 1 )
				{
					if( m_selMod.Length != 0 )
					{
						CreateOptimizedModList( pos, m_selMod );
						m_textRuns.FormatEx( pos, 1, m_selMod, m_textRuns.Count );
					}
					else if( m_textRuns.Count == 0 )
					{
						// The first character of an empty document gets an empty-modifier run, so
						// a run list always exists after the first insert.
						m_textRuns.FormatEx( pos, 1, new SprmBuffer(), 0 );
					}
				}
				else
				{
					// For mid-text insertion the neighbouring run grows first, then Format tries
					// to fit m_selMod into an existing run; when it fails, a style-relative diff
					// run is created at the returned index.
					m_textRuns.InsertData( prevPos, 1 );

					int foundIndexout;
					if( !m_textRuns.Format( pos, 1, m_selMod, out foundIndexout ) )
					{
						CreateOptimizedModList( pos, m_selMod );
						m_textRuns.FormatEx( pos, 1, m_selMod, foundIndexout );
					}
				}
				m_selMod.Clear();
				m_bCharFormatPending = false;
			}
			else
			{
				// With nothing pending, only the run list's total length grows by one.
				m_textRuns.AppendData( 1 );
			}
		}

		/// <summary>
		/// Deletes at most up to the end of the text and reduces count to the number actually
		/// removed: with length 10, pos 8 and count 5, only 2 characters go, and all other
		/// structures shift by 2.
		/// </summary>
		public void ExternalDeleteChars( int pos, int count )
		{
			m_bNeedFormatting = true;

			int i;
			long textLength = m_text.Length;

			for( i = 0; i < count; i++ )
			{
				// Always deleting at pos works because each removal pulls the next character down
				// into pos.
				if( pos + i >= textLength )
					break;

				m_text.DelChar( pos );
			}

			count = i;


			// The other structures shift by the reduced count, so they stay aligned with the text.
			m_papList.DeleteData( pos, count );
			m_pictureTable.DeleteData( pos, count );

			m_textRuns.DeleteData( pos, count );
			if( EnableFields )
			{
				SyncFields( pos, -count );
			}
			// update the current position
			if( m_curPos >= pos && m_curPos <= ( pos + count ) )
			{
				m_curPos = pos;
			}
			else if( m_curPos >= pos )
			{
				m_curPos -= count;
				if( m_curPos < 0 )
				{
					m_curPos = 0;
				}
			}
		}

		/// <summary>
		/// The cursor advances by the full string length.
		/// </summary>
		public void ExternalInsertString( string text )
		{
			ExternalInsertString( m_curPos, text );
			m_curPos += text.Length;
		}

		/// <summary>
		/// Follows the same order as single-character insertion, but always grows the run before cp
		/// and, when formatting is pending, formats the whole inserted range.
		/// </summary>
		private void ExternalInsertString( int cp, string strToInsert )
		{
			int len = strToInsert.Length;
			m_bNeedFormatting = true;

			m_text.InsString( cp, strToInsert );
			m_papList.InsertData( cp, len );
			m_pictureTable.InsertData( cp, len );

			if( EnableFields )
			{
				SyncFields( cp, len );
			}

			// The run holding the character before cp absorbs the new text, clamped to 0 at the
			// start.
			int ccpFirstForInsRun = cp - 1 < 0 ? 0 : cp - 1;

			m_textRuns.InsertData( ccpFirstForInsRun, len );

			if( m_bCharFormatPending )
			{
				int iTextRun;
				if( !m_textRuns.Format( cp, len, m_selMod, out iTextRun ) )
				{
					CreateOptimizedModList( cp, m_selMod );
					m_textRuns.FormatEx( cp, len, m_selMod, iTextRun );
				}
				m_selMod.Clear();
				m_bCharFormatPending = false;
			}
		}

		/// <summary>
		/// Inserts a '\r' mark at the cursor and adds a paragraph entry at that position. The entry
		/// copies the style and modifier of the paragraph found at the cursor, so the new paragraph
		/// inherits its formatting.
		/// </summary>
		public void ExternalEndParagraph()
		{
			m_bNeedFormatting = true;
			m_text.InsChar( m_curPos, '\r' );

			m_papList.InsertData( m_curPos, 1 );
			m_pictureTable.InsertData( m_curPos, 1 );

			if( EnableFields )
			{
				SyncFields( m_curPos, 1 );
			}

			int ccpFirstInsertedRun = m_curPos - 1 < 0 ? 0 : m_curPos - 1;
			m_textRuns.InsertData( ccpFirstInsertedRun, 1 );
			// This lookup happens after the paragraph positions were shifted, so it returns the
			// paragraph the mark was typed into.
			ParagraphPropertyList.ParagraphEntry paragraph = m_papList.GetPap( m_curPos );
			m_papList.InsertParagraph( m_curPos, paragraph.m_styleIndex, paragraph.m_papmod );

			// Format of paragraph marker is font according to WORD
			if( m_bCharFormatPending )
			{
				int iTextRun;
				if( !m_textRuns.Format( m_curPos, 1, m_selMod, out iTextRun ) )
				{
					CreateOptimizedModList( m_curPos, m_selMod );
					m_textRuns.FormatEx( m_curPos, 1, m_selMod, iTextRun );
				}
				m_selMod.Clear();
				m_bCharFormatPending = false;
			}
			// The cursor moves past the mark into the new paragraph.
			m_curPos++;
		}

		#region fonts, styles

		internal int FontCount
		{
			get { return m_fontTable != null ? m_fontTable.Count : 0; }
		}

		internal int ColorCount
		{
			get { return m_colors != null ? m_colors.Count : 0; }
		}

		/// <summary>
		/// Converts the stored ARGB value; an index outside the list throws.
		/// </summary>
		internal Color GetColor( int index )
		{
			return Color.FromArgb( m_colors[index] );
		}

		/// <summary>
		/// This method is used by formatter, to get the font corresponding to a font entry.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		internal FontInfo2 GetFont( int index )
		{
			return m_fontTable[index];
		}

		internal IList<FontInfo2> GetFontTable()
		{
			return m_fontTable;
		}

		/// <summary>
		/// Adds a font to the font table and returns its index.
		/// </summary>
		/// <param name="font">font entry</param>
		/// <param name="index">index of the added entry</param>
		public void ExternalMergeFont( FontInfo2 font, out int index )
		{
			// The table is created lazily; each call appends without checking for duplicates and
			// reports the new last index.
			if( m_fontTable == null )
			{
				m_fontTable = new List<FontInfo2>();
			}

			m_fontTable.Add( font );
			index = m_fontTable.Count - 1;

		}

		/// <summary>
		/// Looks the style up by name or creates it, then replaces its properties with the given
		/// object, not a copy.
		/// </summary>
		public void ExternalMergeStyle( string name, int styleNumber, ParagraphProperties paraFormat, out int index )
		{
			int stIndex = m_styleSheet.FindStyle( name );
			if( stIndex == -1 )
				stIndex = m_styleSheet.CreateStyle( name, styleNumber );
			m_styleSheet[stIndex].m_pap = paraFormat;
			index = stIndex;

			// Maintain the parent style as the font, we always something to compare because of
			// styles that don't define everything.
			if( stIndex == 0 )
				m_styleSheet[0].m_pap.CharacterProps.CopyTo( m_selCharFormat );
		}

		/// <summary>
		/// Colors are matched by ARGB value, so merging the same color twice returns the same
		/// index.
		/// </summary>
		public void ExternalMergeColor( Color color, out int index )
		{
			// first look for match
			int colorIndex = m_colors.IndexOf( color.ToArgb() );
			if( colorIndex != -1 )
			{
				index = colorIndex;
				return;
			}

			// second add 
			m_colors.Add( color.ToArgb() );
			index = m_colors.Count - 1;
		}

		#endregion

		/// <summary>
		/// Always left-to-right.
		/// </summary>
		internal bool RightToLeft
		{
			get { return false; }
		}

		/// <summary>
		/// Inserts a picture into the RichTextBox control at the current insertion point.
		/// </summary>
		/// <param name="image">image</param>
		/// <param name="header">image info</param>
		public void InsertPicture( Image image, PictureHeader header )
		{
			// sync text and formatting
			m_text.InsChar( m_curPos, (char)0 );
			// A picture occupies one NUL character. Text, runs, paragraphs and existing picture
			// positions shift first; the new entry is added afterwards, so InsertData does not
			// move it.
			int iPrev = m_curPos - 1 < 0 ? 0 : m_curPos - 1;
			m_textRuns.InsertData( iPrev, 1 );
			m_papList.InsertData( m_curPos, 1 );

			m_pictureTable.InsertData( m_curPos, 1 );

			int iTextRun;

			// m_selMod is applied whether or not formatting was pending, and then cleared.
			if( !m_textRuns.Format( m_curPos, 1, m_selMod, out iTextRun ) )
			{
				m_textRuns.FormatEx( m_curPos, 1, m_selMod, iTextRun );
			}
			m_selMod.Clear();
			m_bCharFormatPending = false;

			// add picture into picture table
			m_pictureTable.InsertItem( m_curPos, image, header );

			// Move the cursor accordingly.
			m_curPos++;
		}

		/// <summary>
		/// Keeps URLs unique and returns the existing index for a known URL, cast to short.
		/// </summary>
		public short AddHyperlink( string url )
		{
			if( !m_hyperlinks.Contains( url ) )
			{
				m_hyperlinks.Add( url );
			}

			return (short)( m_hyperlinks.IndexOf( url ) );
		}

		/// <summary>
		/// Returns null for an index at or past the end of the list.
		/// </summary>
		public string GetHyperlink( int hrefIndex )
		{
			if( hrefIndex >= m_hyperlinks.Count )
				return null;

			return m_hyperlinks[hrefIndex];
		}

		public int ParagraphCount
		{
			get
			{
				if( m_papList == null || m_papList.GetParaCount() == 0 )
				{
					return 0;
				}

				return m_papList.GetParaCount();
			}
		}

		/// <summary>
		/// This method returns the total length of the text stored in the richtextbox
		/// </summary>
		/// <returns></returns>
		public int GetTextLength()
		{
			return (int)m_text.Length;
		}

		/// <summary>
		/// This method returns 'length' characters of text starting at char position 'start'
		/// </summary>
		/// <param name="start"></param>
		/// <param name="length"></param>
		/// <returns></returns>
		public string GetText( int start, int length )
		{
			// Clamps the request to the end of the text: start 8 and length 5 on a 10-character
			// buffer return 2 characters; a start past the end returns "".
			if( start > m_text.Length )
				return string.Empty;

			if( start + length > m_text.Length )
				length = (int)( m_text.Length - start );
			if( length == 0 )
				return string.Empty;
			return m_text.GetChars( start, length );
		}

		/// <summary>
		/// Moves the insertion cursor used by the External* methods and InsertPicture.
		/// </summary>
		public void SetPosition( int pos )
		{
			m_curPos = pos;
		}

		/// <summary>
		/// One "[!name]" placeholder: CharPosition is its start, len covers the brackets (or the
		/// replacement value once replaced), and Parent is the owning document.
		/// </summary>
		internal sealed class FieldReference : ICloneable
		{
			internal bool alreadyReplaced;
			public long CharPosition;
			public int len;
			public readonly string Name;
			internal readonly object Parent;
			internal string replaceValue;

			internal FieldReference( string name, long cp, int len, object parent )
			{
				Name = name;
				CharPosition = cp;
				this.len = len;
				Parent = parent;
			}

			#region ICloneable

			/// <summary>
			/// Only the name, position, length and parent are copied; the replaced state and value
			/// start empty in the copy.
			/// </summary>
			public object Clone()
			{
				return new FieldReference( Name, CharPosition, len, Parent );
			}

			#endregion
		}

		/// <summary>
		/// A paragraph covers the text from one past the previous paragraph's mark up to its own
		/// mark, with the mark excluded. With the previous mark at 9 and this one at 20, fcFirst is
		/// 10 and cpDiff is 10, covering 10..19. A first pass counts runs and a second fills the
		/// arrays.
		/// </summary>
		internal TextRunDiff GetTextRunDiff( int index )
		{
			ParagraphPropertyList.ParagraphEntry paragraph = m_papList.GetParagraphEntry( index );
			int fcFirst = 0;
			if( index != 0 )
			{
				fcFirst = m_papList.GetParagraphEntry( index - 1 ).CharPosition + 1;
			}
			int cpDiff = paragraph.CharPosition - fcFirst;
			// An empty paragraph yields null instead of a diff with no slots.
			if( cpDiff == 0 )
			{
				return null;
			}

			// The lookup position for the next run is Start + Len + 1; the fill loop below uses
			// the same step, so both passes visit the same runs.
			TextRun2 firstRun = m_textRuns.FindTextRun( fcFirst );
			TextRun2 run = firstRun;
			int numTextRuns = 0;
			if( firstRun == null )
			{
				// With no run at the paragraph start, a single slot with the style's format spans
				// the whole paragraph.
				numTextRuns = 1;
			}
			else
			{
				// Start + Len - 1 is a run's last character; each run that ends before fcFirst +
				// cpDiff counts as one slot.
				while( run != null && ( run.Start + run.Len - 1 < fcFirst + cpDiff ) )
				{
					numTextRuns++;
					run = m_textRuns.FindTextRun( run.Start + run.Len + 1 );
				}
				// A final run that reaches into the paragraph's end takes one more slot.
				if( run != null && ( run.Start + run.Len - 1 <= fcFirst + cpDiff || run.Start < fcFirst + cpDiff ) )
					numTextRuns++;
			}

			TextRunDiff diff = new TextRunDiff();

			diff.m_doc = this;

			diff.m_charFormatDiff = new CharFormatOverride[numTextRuns];
			diff.m_startPos = new int[numTextRuns];
			diff.m_length = new int[numTextRuns];
			run = firstRun;
			long ccpStart = fcFirst;
			int runIndex = 0;
			if( firstRun == null )
			{
				// if no chps exist make one for insert color at start of empty file.
				diff.m_charFormatDiff[0] = new CharFormatOverride();
				diff.m_charFormatDiff[0].CharFormat = m_styleSheet[paragraph.m_styleIndex].m_pap.CharacterProps;
				diff.m_charFormatDiff[0].OverrideFlags = 0;
				diff.m_charFormatDiff[0].FormatOverrideFlags = 0;
				diff.m_startPos[0] = (int)ccpStart;
				diff.m_length[0] = cpDiff;
			}
			else
			{
				while( run != null && ( run.Start + run.Len - 1 < fcFirst + cpDiff ) )
				{
					diff.m_charFormatDiff[runIndex] = new CharFormatOverride();
					if( run.m_mods == null )
					{
						diff.m_charFormatDiff[runIndex].OverrideFlags = 0;
						diff.m_charFormatDiff[runIndex].FormatOverrideFlags = 0;
						diff.m_charFormatDiff[runIndex].CharFormat = m_styleSheet[paragraph.m_styleIndex].m_pap.CharacterProps;
					}
					else
					{
						// The resolved format is a copy of the style's properties with the run's
						// modifiers applied; the flags record which properties those modifiers
						// set.
						run.m_mods.GetOverrideFlags( ref diff.m_charFormatDiff[runIndex].OverrideFlags, ref diff.m_charFormatDiff[runIndex].FormatOverrideFlags );
						CharacterProperties charFormat = new CharacterProperties();
						diff.m_charFormatDiff[runIndex].CharFormat = charFormat;
						m_styleSheet[paragraph.m_styleIndex].m_pap.CharacterProps.CopyTo( charFormat );
						run.m_mods.ApplyCharFormat( charFormat );
					}

					diff.m_startPos[runIndex] = (int)ccpStart;
					// Lengths are measured from ccpStart and clipped at the paragraph end.
					if( run.Start + run.Len > fcFirst + cpDiff )
						diff.m_length[runIndex] = (int)( (fcFirst + cpDiff) - ccpStart );
					else
						diff.m_length[runIndex] = (int)( (run.Start + run.Len) - ccpStart );
					ccpStart = run.Start + run.Len;

					runIndex++;
					run = m_textRuns.FindTextRun( run.Start + run.Len + 1 );
				}
				// Same test as in the counting pass, so runIndex stays within the array.
				if( run != null && ( run.Start + run.Len - 1 <= fcFirst + cpDiff || run.Start < fcFirst + cpDiff ) )
				{
					diff.m_charFormatDiff[runIndex] = new CharFormatOverride();
					if( run.m_mods == null )
					{
						diff.m_charFormatDiff[runIndex].OverrideFlags = 0;
						diff.m_charFormatDiff[runIndex].FormatOverrideFlags = 0;
						diff.m_charFormatDiff[runIndex].CharFormat = m_styleSheet[paragraph.m_styleIndex].m_pap.CharacterProps;
					}
					else
					{
						run.m_mods.GetOverrideFlags( ref diff.m_charFormatDiff[runIndex].OverrideFlags, ref diff.m_charFormatDiff[runIndex].FormatOverrideFlags );
						CharacterProperties charFormat = new CharacterProperties();
						diff.m_charFormatDiff[runIndex].CharFormat = charFormat;
						m_styleSheet[paragraph.m_styleIndex].m_pap.CharacterProps.CopyTo( charFormat );
						run.m_mods.ApplyCharFormat( charFormat );
					}

					diff.m_startPos[runIndex] = (int)ccpStart;
					// The last slot always extends to the paragraph end.
					diff.m_length[runIndex] = (int)( (fcFirst + cpDiff) - ccpStart );
					// no need for cpstart reassignment here
				}
			}
			return diff;
		}

		/// <summary>
		/// Resolves a paragraph's properties as a copy of its style's properties with the paragraph
		/// modifier applied, and keeps the modifier's flags so the Override* methods can tell set
		/// values from inherited ones.
		/// </summary>
		internal sealed class ParagraphFormatDiff
		{
			private readonly SprmBuffer.OverrideFlag overrideFlags1;
			private readonly SprmBuffer.FormatOverrideFlag overrideFlags2;

			public readonly ParagraphProperties ParaFormat;

			public ParagraphFormatDiff( RichTextDocument rtb, int styleIndex, SprmBuffer papModIfAny )
			{
				ParaFormat = new ParagraphProperties();
				rtb.m_styleSheet[styleIndex].m_pap.CopyTo( ParaFormat );

				// Without a modifier both flag sets stay zero and every Override* returns false.
				if( papModIfAny != null )
				{
					papModIfAny.ApplyParaFormat( ParaFormat );
					papModIfAny.GetOverrideFlags( ref overrideFlags1, ref overrideFlags2 );
				}
				else
				{
					overrideFlags1 = 0;
				}

				// The copied properties carry the paragraph's style index.
				ParaFormat.styleIndex = styleIndex;
			}

			public bool OverridesLeftIndent() { return ( overrideFlags2 & SprmBuffer.FormatOverrideFlag.LeftIndent ) != 0; }
			public bool OverridesRightIndent() { return ( overrideFlags2 & SprmBuffer.FormatOverrideFlag.RightIndent ) != 0; }
			public bool OverrideHangingIndent() { return ( overrideFlags2 & SprmBuffer.FormatOverrideFlag.HangIndent ) != 0; }
			public bool OverridesJustify() { return ( overrideFlags2 & SprmBuffer.FormatOverrideFlag.Justify ) != 0; }
			public bool OverridesSpaceBefore() { return ( overrideFlags2 & SprmBuffer.FormatOverrideFlag.SpaceBefore ) != 0; }
			public bool OverridesSpaceAfter() { return ( overrideFlags2 & SprmBuffer.FormatOverrideFlag.SpaceAfter ) != 0; }
			public bool OverridesLineSpacing() { return ( overrideFlags2 & SprmBuffer.FormatOverrideFlag.LineSpacing ) != 0; }
			public bool OverridesOverflowPunc() { return ( overrideFlags2 & SprmBuffer.FormatOverrideFlag.Overflow ) != 0; }
			public bool OverridesRightToLeft() { return ( overrideFlags2 & SprmBuffer.FormatOverrideFlag.RightToLeft ) != 0; }
			public bool OverridesTabs() { return ( overrideFlags2 & SprmBuffer.FormatOverrideFlag.Tabs ) != 0; }
			/// <summary>
			/// These overrides are reported as false whatever the modifier holds.
			/// </summary>
			public bool OverridesParaFontAlignment() { return false; }
			public bool OverridesLanguage() { return false; }
			public bool OverridesKeepTogether() { return false; }
			public bool OverridesAutoSpaceAlpha() { return false; }
			public bool OverridesAutoSpaceNum() { return false; }
			public bool OverridesWordBreak() { return false; }
			public bool OverridesWordWrap() { return false; }
			public bool OverridePnTxta() { return ( overrideFlags1 & SprmBuffer.OverrideFlag.PnTxta ) != 0; }
			public bool OverridePnTxtb() { return ( overrideFlags1 & SprmBuffer.OverrideFlag.PnTxtb ) != 0; }
			public bool OverridePnText() { return ( overrideFlags1 & SprmBuffer.OverrideFlag.PnText ) != 0; }
			public bool OverridePnStart() { return ( overrideFlags1 & SprmBuffer.OverrideFlag.PnStart ) != 0; }
		}

		/// <summary>
		/// Builds the diff from the paragraph entry at index.
		/// </summary>
		internal ParagraphFormatDiff GetParagraphFormatDiff( int index )
		{
			ParagraphPropertyList.ParagraphEntry paragraph = m_papList.GetParagraphEntry( index );
			int styleIndex = paragraph.m_styleIndex;
			SprmBuffer papMod = paragraph.m_papmod;
			return new ParagraphFormatDiff( this, styleIndex, papMod );
		}

		/// <summary>
		/// Returns a string with text.
		/// </summary>
		/// <returns></returns>
		public string GetRawData()
		{
			// Returns the whole buffer, including table markers and picture placeholders.
			return m_text.GetChars( 0, (int)m_text.Length );
		}


		/// <summary>
		/// Returns the StyleSheet object which holds the paragraph formatting attributes
		/// </summary>
		internal StyleSheet2 StyleSheet
		{
			get { return m_styleSheet; }
		}

		/// <summary>
		/// This property specifices if the text is to be wrapped or not.
		/// </summary>
		public bool Multiline
		{
			// The value is passed to the formatter as the wrap flag on each layout.
			get
			{
				return m_bMultiline;
			}
			set
			{
				// Only a real change resets the caches.
				if( m_bMultiline != value )
				{
					m_bMultiline = value;

					// prompts flag for reformatting next time viewed
					ResetCachedData();
				}
			}
		}

		/// <summary>
		/// Formats the text
		/// </summary>
		/// <param name="device"></param>
		/// <param name="width"></param>
		private void ReFormatDocument( GrapeCity.ActiveReports.Core.Document.DeviceInfo device, float width )
		{
			// re-decompose using the formatter
			m_prevFormatWidth = width;
			// The previous layout is disposed before it is replaced.
			if( m_formatter != null ) m_formatter.Dispose();

			// Tables are laid out at the width before the text flow, which then reads their sizes.
			m_TableList.IsDesignTime = m_isDesignTime;
			m_TableList.LayoutTables( width );
			m_formatter = new TextFlowLayout( device, m_styleSheet, m_fontTable, m_papList, m_textRuns, m_text, m_pictureTable, m_colors, m_TableList, m_hyperlinks );
			m_formatter.Format( width, Multiline );

			// When VerifyTableWidths returns true, tables are laid out again and the text flow is
			// rebuilt with a new formatter.
			if( m_TableList.VerifyTableWidths( width ) )
			{
				m_TableList.ReLayoutTables( width );
				m_formatter = new TextFlowLayout( device, m_styleSheet, m_fontTable, m_papList, m_textRuns, m_text, m_pictureTable, m_colors, m_TableList, m_hyperlinks );
				m_formatter.Format( width, Multiline );
			}
		}

		#region IRichTextRenderer Members

		/// <summary>
		/// This method is overridden design time only to provide rtf expression builder support
		/// </summary>
		/// <param name="g">graphics object</param>
		/// <param name="topLeft">drawing location</param>
		/// <param name="width">width</param>
		/// <param name="leftOffset">left offset</param>
		/// <param name="rightOffset">right offset</param>
		public void Render( Graphics g, PointF topLeft, float width, float leftOffset, float rightOffset )
		{
			// Marks design-time layout, then lays out only when needed.
			m_isDesignTime = true;
			ReformatOnDemand( width );
			// The clip is always 100 units high, starting at topLeft.
			RectangleF clip = new RectangleF( topLeft.X, topLeft.Y, width, 100 );
			m_formatter.Render( g, clip, leftOffset, rightOffset );
		}

		/// <summary>
		/// This method reformats the text if needed
		/// </summary>
		/// <param name="maxWidth"></param>
		private void ReformatOnDemand( float maxWidth )
		{
			// Lays out again after any edit, a width change, or when no layout exists yet, always
			// with the default device.
			if( m_bNeedFormatting || m_prevFormatWidth != maxWidth || m_formatter == null )
			{
				ReFormatDocument( GrapeCity.ActiveReports.Core.Document.DeviceInfo.Default, maxWidth );
				m_bNeedFormatting = false;
			}
		}

		/// <summary>
		/// This method returns the height of the text formatted with 'maxWidth'
		/// </summary>
		/// <param name="maxWidth"></param>
		/// <returns></returns>
		public float GetFormattedHeight( float maxWidth )
		{
			// Uses the layout for maxWidth, re-laying out first when the width differs.
			ReformatOnDemand( maxWidth );
			return m_formatter.DocumentHeight;
		}

		/// <summary>
		/// This method finds the line that needs to be cutted despite KeepTogether is true
		/// </summary>
		/// <param name="width"></param>
		/// <param name="maxY"></param>
		/// <returns></returns>
		public float CalcCut( float width, float maxY )
		{
			ReformatOnDemand( width );
			// Returns the formatter's line position at or below maxY for the given width.
			return m_formatter.FindLinePositionLessEqual( maxY );
		}

		/// <summary>
		/// This method should be used to draw text (RichTextBox.Text) instead of the other RenderToPage methods
		/// </summary>
		/// <param name="g"></param>
		/// <param name="topLeft"></param>
		/// <param name="width"></param>
		/// <param name="leftOffset"></param>
		/// <param name="rightOffset"></param>
		public void RenderToPage( Section.DrawCanvas g, PointF topLeft, float width, float leftOffset, float rightOffset )
		{
			// Marks runtime layout before laying out, so the tables see IsDesignTime false.
			m_isDesignTime = false;
			ReformatOnDemand( width );
			m_formatter.RenderToPage( g, topLeft, width, leftOffset, rightOffset );
		}

		#endregion

		#region Tables

		public void ExternalTableStart()
		{
			m_Table = new ReportTable();
			m_Table.SuspendLayout();
			m_Table.ContentPosition = m_curPos;
			m_TableList.Add( m_Table );

			curRowIndex = -1;
			curCellIndex = -1;

			ExternalInsertChar( '\u0001' );
		}

		/// <summary>
		/// Same as the other overload, but adopts the given table.
		/// </summary>
		public void ExternalTableStart( ReportTable htmlTable )
		{
			htmlTable.SuspendLayout();
			htmlTable.ContentPosition = m_curPos;
			m_TableList.Add( htmlTable );
			m_Table = m_TableList[m_TableList.Count - 1];


			curRowIndex = -1;
			curCellIndex = -1;

			ExternalInsertChar( '\u0001' );
		}

		/// <summary>
		/// Ignored when no table is open. For non-HTML tables a row is added, then the row marker
		/// and a first cell-start marker are inserted, and cellStartPos records where that cell's
		/// text begins. curCellIndex is set from the cell count of the row fetched when row is
		/// null.
		/// </summary>
		public void ExternalInsertTableRow( ReportTableRow row )
		{
			if( m_Table == null ) return;
			if( !m_Table.IsHTMLTable )
			{
				if( row == null )
				{
					row = new ReportTableRow();
					if( curRowIndex == -1 )
					{
						row = new ReportTableRow();
					}
					else
					{
						row = m_Table.GetRowAt( curRowIndex );
					}

					curCellIndex = row.Cells.Count - 1;

					curRowIndex = m_Table.Rows.Add( row );
				}
				else
				{
					curRowIndex = m_Table.Rows.Add( row );
				}

				ExternalInsertChar( '\u0002' );
				ExternalInsertChar( '\u0003' );
				cellStartPos = m_curPos;
			}
			else
			{
				// HTML rows insert only the row marker; cells add their own start markers.
				curRowIndex = m_Table.Rows.Add( row );
				ExternalInsertChar( '\u0002' );
			}
		}

		public void ExternalTableRowEnd()
		{
			ExternalInsertChar( '\u0005' );
		}

		/// <summary>
		/// Ignored until a row exists. Non-HTML cells start at cellStartPos when it is set, join
		/// the current row, and a cell that starts a vertical merge is recorded in CellPositions.
		/// HTML cells insert their start marker after being added and take the position just after
		/// it.
		/// </summary>
		public void ExternalInsertTableCell( TableCell2 cell )
		{
			if( m_Table == null || curRowIndex < 0 ) return;
			if( !m_Table.IsHTMLTable )
			{
				cell.Parent = this;
				if( cellStartPos != -1 )
					cell.CurrentPosition = (int)cellStartPos;

				cell.ParentRow = (ReportTableRow)m_Table.Rows[curRowIndex];
				curCellIndex = m_Table.Rows[curRowIndex].Cells.Add( cell );
				if( cell.TableCellInfo.bVMergeStart )
				{
					m_Table.CellPositions.Add( new ReportTable.CellPosition( curRowIndex, curCellIndex ) );
				}
			}
			else
			{
				cell.Parent = this;
				cell.ParentRow = (ReportTableRow)m_Table.Rows[curRowIndex];
				m_Table.Rows[curRowIndex].Cells.Add( cell );
				ExternalInsertChar( '\u0003' );
				cellStartPos = m_curPos;
				cell.CurrentPosition = m_curPos;
			}
		}

		public void ExternalTableCellEnd()
		{
			if( m_Table == null || curRowIndex < 0 ) return;
			if( !m_Table.IsHTMLTable )
			{
				int index = m_Table.Rows[curRowIndex].Cells.Count;
				int tempIndex = curCellIndex;
				if( tempIndex < 0 ) tempIndex = 0;
				index = index - tempIndex - 1;
				if( index > 0 )
				{
					prevCellEndPos = ( (TableCell2)m_Table.Rows[curRowIndex].Cells[index - 1] ).EndPosition;
					prevCellEndPos = prevCellEndPos + 1;
					prevCellEndPos = prevCellEndPos + 1;
				}
				else
				{
					prevCellEndPos = cellStartPos;
				}

				// Returns before any change when the index falls outside the row.
				if( index < 0 || index > m_Table.Rows[curRowIndex].Cells.Count ) return;
				TableCell2 tc = (TableCell2)m_Table.Rows[curRowIndex].Cells[index];
				tc.CurrentPosition = prevCellEndPos;
				tc.EndPosition = m_curPos;
				// Another cell-start marker is inserted only while cells remain to be closed.
				curCellIndex--;
				ExternalInsertChar( '\u0004' );

				if( curCellIndex >= 0 )
				{
					ExternalInsertChar( '\u0003' );
				}
			}
			else
			{
				// HTML tables close the row's last added cell at the cursor.
				int index = m_Table.Rows[curRowIndex].Cells.Count;
				((TableCell2)m_Table.Rows[curRowIndex].Cells[index - 1]).EndPosition = m_curPos;
				ExternalInsertChar( '\u0004' );
			}
		}

		public void ExternalTableEnd()
		{
			if( m_Table == null ) return;
			m_Table.endPos = m_curPos;
			ExternalInsertChar( '\u0006' );
			ExternalEndParagraph();
			m_Table.ResumeLayout();
		}

		/// <summary>
		/// Finds the cell with the same remaining-count formula as ExternalTableCellEnd and copies
		/// the justification, mapping 0, 1 and 2 to Near, Center and Far, with any other value
		/// mapped to Near. Exceptions are swallowed.
		/// </summary>
		internal void UpdateAlignmentForCell( TableCell2 cellToCopy, int rowIndex )
		{
			if( cellToCopy == null || curRowIndex < 0 )
				return;

			int count = m_Table.Rows[curRowIndex].Cells.Count;
			int tempIndex = curCellIndex;
			if( tempIndex < 0 ) tempIndex = 0;
			/* index = total num of cells - left over cell count - 1;
			 * this gives us the index of the last cell whose alignment is to be updated
			 */
			int index = count - tempIndex - 1;
			if( index > count ) return;

			try
			{
				((TableCell2)m_Table.Rows[curRowIndex].Cells[index]).TableCellInfo.justification = cellToCopy.TableCellInfo.justification;

				CellAlignmentTypes cellAlignType = CellAlignmentTypes.Near;
				switch( cellToCopy.TableCellInfo.justification )
				{
					case 0:
						cellAlignType = CellAlignmentTypes.Near;
						break;
					case 1:
						cellAlignType = CellAlignmentTypes.Center;
						break;
					case 2:
						cellAlignType = CellAlignmentTypes.Far;
						break;
					default:
						cellAlignType = CellAlignmentTypes.Near;
						break;
				}
				((TableCell2)m_Table.Rows[curRowIndex].Cells[index]).Attributes.Align = cellAlignType;
			}
			catch( System.Exception )
			{ 
			}
		}

		#endregion

		#region REFIELD

		/// <summary>
		/// Scans for "[!name]" and records each field's start, name and total length. In
		/// "ab[!Qty]c" the field starts at 2, the ']' is at 7, the name is "Qty" and the length is
		/// 6. A '[' without a closing ']' records nothing.
		/// </summary>
		public void PrepareFields()
		{
			if( !EnableFields ) return;
			m_fields = new List<FieldReference>();

			long cch = m_text.Length;
			int i = 0;
			// Stops one character before the end, because a field needs '[' followed by '!'.
			while( i < cch - 1 )
			{
				int ichFoundStart = m_text.FindNext( '[', i );
				if( ichFoundStart == -1 || ichFoundStart >= cch - 1 )
				{
					break;
				}
				i = ichFoundStart;
				if( ( m_text.GetChar( i ) == '[' ) && ( m_text.GetChar( i + 1 ) == '!' ) )
				{
					int ichFoundEnd = i + 2;
					for( ; ichFoundEnd < cch; ichFoundEnd++ )
					{
						if( m_text.GetChar( ichFoundEnd ) == ']' )
						{
							break;
						}
					}
					// ichFoundEnd equal to cch means no ']' was found.
					if( ichFoundEnd != cch )
					{
						FieldReference field = new FieldReference( m_text.GetChars( i + 2, ichFoundEnd - i - 2 ), i, ichFoundEnd - i + 1, this );
						m_fields.Add( field );
					}
				}
				i++;
			}
		}

		/// <summary>
		/// Replaces each field whose name exists in the data source, using a single space when the
		/// value is null or empty, and runs only once per document. A data source that is not a
		/// FieldCollection leaves fields null, so each lookup fails inside the try and is skipped.
		/// </summary>
		public void UpdateRtfFields( object dataSource )
		{
			if( m_fields == null )
				return;

			if( _fieldsUpdated )
				return;

			GrapeCity.ActiveReports.Data.FieldCollection fields = dataSource as GrapeCity.ActiveReports.Data.FieldCollection;

			foreach( FieldReference field in m_fields )
			{
				try
				{
					GrapeCity.ActiveReports.Data.Field dataField = fields[field.Name];
					if( dataField != null )
					{
						if( dataField.Value != null )
						{
							string text = dataField.Value.ToString();
							field.replaceValue = !string.IsNullOrEmpty( text ) ? text : " ";
						}
						else
						{
							field.replaceValue = " ";
						}
						ReplaceField( field.Name, field.replaceValue );
					}
				}
				catch( Exception )
				{

				}
			}
			// Set even when some fields failed, so later calls do nothing.
			_fieldsUpdated = true;
		}


		/// <summary>
		/// Shifts fields that start strictly after pos by delta; fields ending before pos and a
		/// field starting exactly at pos keep their positions.
		/// </summary>
		private void SyncFields( int pos, int delta )
		{
			if( m_fields == null )
			{
				return;
			}
			foreach( FieldReference field in m_fields )
			{
				if( field.CharPosition + field.len < pos )
				{
					continue;
				}
				if( field.CharPosition > pos )
				{
					field.CharPosition += delta;
				}
			}
		}

		/// <summary>
		/// Replace a field with values that got from database.
		/// </summary>
		/// <param name="name">field name</param>
		/// <param name="value">field value</param>
		public void ReplaceField( string name, string value )
		{
			// Every field whose name matches, ignoring case, is resized to the value's length and
			// then overwritten. "[!Qty]" (length 6) with "12" deletes 4 characters; with "1234567"
			// it inserts 1 space.
			if( !EnableFields || m_fields == null )
				return;
			foreach( FieldReference field in m_fields )
			{
				// ignore the case while comparing
				if( string.Equals( name, field.Name, StringComparison.InvariantCultureIgnoreCase ) )
				{
					int len = value.Length;
					int diff = len - field.len;
					int cp = (int)field.CharPosition;

					// Spaces are inserted at cp + 1 so the new characters take the format of the
					// field's first character.
					if( diff > 0 )
					{
						// insert after the first char so the CharFormat of [! is kept
						ExternalInsertString( cp + 1, new string( ' ', diff ) );
					}
					else if( diff < 0 )
					{
						ExternalDeleteChars( cp, -diff );
					}
					// The resized range now matches value's length exactly, so the characters can
					// be overwritten in place.
					m_text.SetChars( cp, value );
					field.len = len;
					field.alreadyReplaced = true;
					// Tables after the field move by the same length difference.
					m_TableList.UpdateTablePositions( cp, diff );
				}
			}
			ResetCachedData();
		}

		#endregion

		#region Find - Replace

		/// <summary>
		/// Returns the earliest position of any of the characters from the start of the text, or -1
		/// when none is found.
		/// </summary>
		public int Find( char[] charArray )
		{
			return Find( charArray, 0 );
		}

		internal int Find( char[] charArray, int startIndex )
		{
			int min = -1;

			int count = charArray.Length;
			for( int i = 0; i < count; i++ )
			{
				int found = m_text.FindNext( charArray[i], startIndex );
				// min takes the first result that is not -1 and then only smaller ones: with 'a'
				// at 7 and 'b' at 3, the result is 3.
				if( min == -1 )
				{
					min = found;
				}
				else if( found != -1 && found < min )
				{
					min = found;
				}
			}

			return min;
		}

		/// <summary>
		/// Delegates the substring search to the text buffer.
		/// </summary>
		public int Find( string text, int startIndex )
		{
			return m_text.FindNext( text, startIndex );
		}

		public int Find( string text, int startIndex, SectionRichTextBox.FindOptions options )
		{
			return m_text.FindNext( text, startIndex, options );
		}
		#endregion Find - Replace

		/// <summary>
		/// Given a position in the string, find the start position of the current paragraph. (All end of line characters are considered paragraph tags
		/// according to the RichTextBox.)
		/// </summary>
		/// <param name="cpBegin">The text postion where a paragraph is to be located.</param>
		/// <returns>The start position of the paragraph.</returns>
		public int GetParagraphStartPosition( int cpBegin )
		{
			// The value is a paragraph index; a paragraph starts one past the previous paragraph's
			// mark, and the first one starts at 0.
			int styleIndex = m_papList.GetPapIndex( cpBegin );
			if( styleIndex == 0 )
				return 0;
			else
				return m_papList.GetParagraphEntry( styleIndex - 1 ).CharPosition + 1;
		}

		/// <summary>
		/// This method finds first font entry whose face name is fontname and char set is charset.
		/// </summary>
		/// <param name="fontname">string to match the font name</param>
		/// <param name="charset">value of the charset datamember</param>
		/// <returns>int value of the index in the font table corresponding to the match if found else -1 if no match found or if the font table holds no entries.</returns>
		private int FindFontEntry( string fontname, int charset )
		{
			// Matches the exact, case-sensitive face name and the charset; returns the first
			// match.
			if( m_fontTable != null )
			{
				for( int i = m_fontTable.Count, j = 0; j < i; j++ )
				{
					FontInfo2 fontInfo = m_fontTable[j];
					if( fontInfo.charSet == charset && fontInfo.m_faceName == fontname )
					{
						return j;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Resolves the character format at cp: a copy of the paragraph style's properties when no
		/// run covers cp, otherwise the run list's cached resolved format.
		/// </summary>
		private void GetCharFormatAndTextRun( int cp, int length, out TextRun2 textRun, out CharacterProperties charFormat )
		{
			textRun = m_textRuns.FindTextRun( cp );
			ParagraphPropertyList.ParagraphEntry pap = m_papList.GetPap( cp );
			CharacterProperties defChp = m_styleSheet[pap.m_styleIndex].m_pap.CharacterProps;

			// FindTextRun may return a run that starts after cp, which is then treated as
			// uncovered.
			if( textRun == null || cp < textRun.Start )
			{
				charFormat = new CharacterProperties();
				defChp.CopyTo( charFormat );
			}
			else
			{
				charFormat = m_textRuns.GetCachedChp( defChp, textRun );
			}
		}

		/// <summary>
		/// Resolves the paragraph format at cp as a copy of the style's properties, with the
		/// covering run's modifiers applied when that run starts at or before cp.
		/// </summary>
		private void GetParaFormatAndTextRun( int cp, out TextRun2 textRun, out ParagraphProperties paraFormat )
		{
			textRun = m_textRuns.FindTextRun( cp );
			ParagraphPropertyList.ParagraphEntry pap = m_papList.GetPap( cp );
			ParagraphProperties stylePaf = m_styleSheet[pap.m_styleIndex].m_pap;
			paraFormat = new ParagraphProperties();
			stylePaf.CopyTo( paraFormat );

			// Applies the run's modifiers only when a run covers cp and has modifiers.
			if( textRun != null && textRun.m_mods != null && cp >= textRun.Start )
				textRun.m_mods.ApplyParaFormat( paraFormat );
		}

		#region Properties

		#region CHAR

		/// <summary>
		/// Builds the font from the resolved format: fontSizeH is in half-points, so 24 gives 12
		/// pt. Bold, italic, any underline and strike become style bits. Returns null when the font
		/// index is outside the table.
		/// </summary>
		public SectionApis.Font GetFont( int cp, int length )
		{
			TextRun2 textRun;
			CharacterProperties charFormat;
			GetCharFormatAndTextRun( cp, length, out textRun, out charFormat );
			if( charFormat.iFontIndex < 0 || m_fontTable == null || charFormat.iFontIndex >= m_fontTable.Count )
				return null;
			FontInfo2 fontInfo = m_fontTable[charFormat.iFontIndex];
			FontStyle style = FontStyle.Regular;
			if( charFormat.bBold ) style |= FontStyle.Bold;
			if( charFormat.bItalic ) style |= FontStyle.Italic;
			if( charFormat.underlineStyle != 0 ) style |= FontStyle.Underline;
			if( charFormat.bStrike ) style |= FontStyle.Strikeout;
			Font result = new Font( fontInfo.m_faceName, charFormat.fontSizeH / 2f, style );
			return ToSection( result );
		}
		/// <summary>
		/// Copies name, size, style, unit, charset and vertical flag into the section font type.
		/// </summary>
		private SectionApis.Font ToSection( Font font )
		{
			return new SectionApis.Font( font.Name, font.Size, (SectionApis.FontStyle)font.Style, (SectionApis.GraphicsUnit)font.Unit, font.GdiCharSet, font.GdiVerticalFont );
		}

		/// <summary>
		/// Reuses or adds a font table entry for the font's name and charset, then builds modifiers
		/// for font index, size in half-points (10.5 pt becomes 21), bold, italic, strike and
		/// underline. These are applied to the range [cp, cp + length).
		/// </summary>
		public void SetFont( int cp, int length, SectionApis.Font font )
		{
			// create a font and a charformat modifier

			Font gdiFont = new Font( new FontFamily( font.Name ), font.Size, (FontStyle)font.Style, (GraphicsUnit)font.Unit, font.GdiCharSet, font.GdiVerticalFont );

			int iTextRun;
			SprmBuffer mods = new SprmBuffer();

			int fontIndex = FindFontEntry( gdiFont.Name, gdiFont.GdiCharSet );
			if( fontIndex == -1 )
			{
				FontInfo2 fontInfo = new FontInfo2();
				fontInfo.charSet = gdiFont.GdiCharSet;
				fontInfo.fontfamily = 0;
				fontInfo.m_faceName = gdiFont.Name;
				fontInfo.pitch = 0;

				ExternalMergeFont( fontInfo, out fontIndex );
			}

			mods.SetFontIndex( (short)fontIndex );
			mods.SetFontSize( (short)( gdiFont.SizeInPoints * 2 ) );
			mods.SetBold( gdiFont.Bold );
			mods.SetItalic( gdiFont.Italic );
			mods.SetStrike( gdiFont.Strikeout );
			mods.SetUnderlineStyle( (byte)( gdiFont.Underline ? 1 : 0 ) );

			// When Format cannot place the modifiers, a style-relative run is created at the index
			// it reports.
			if( !m_textRuns.Format( cp, length, mods, out iTextRun ) )
			{
				CreateOptimizedModList( cp, mods );
				m_textRuns.FormatEx( cp, length, mods, iTextRun );
			}

			ResetCachedData();
		}


		// IRichText hands the colours on as object (RichTextBox reads a Color or an ARGB int).
		object GrapeCity.ActiveReports.IRichText.GetTextColor( int cp, int length ) { return GetTextColor( cp, length ); }

		/// <summary>
		/// The explicit IRichText members return the Color values boxed as object.
		/// </summary>
		object GrapeCity.ActiveReports.IRichText.GetTextBackColor( int cp, int length ) { return GetTextBackColor( cp, length ); }

		/// <summary>
		/// Maps the format's color index into the color table; a negative or out-of-range index
		/// gives Color.Empty.
		/// </summary>
		public Color GetTextColor( int cp, int length )
		{
			TextRun2 textRun;
			CharacterProperties charFormat;
			GetCharFormatAndTextRun( cp, length, out textRun, out charFormat );
			short textColor = charFormat.textColor;
			if( textColor >= 0 )
			{
				if( textColor < m_colors.Count )
				{
					return Color.FromArgb( m_colors[textColor] );
				}
			}
			return Color.Empty;
		}

		/// <summary>
		/// An empty color table first receives black at index 0. The requested color then reuses
		/// its existing index or is appended, and that index goes into a text-color modifier for
		/// the range.
		/// </summary>
		public void SetTextColor( int cp, int length, Color color )
		{
			// create a charformat diff of this new color
			int iTextRun;
			SprmBuffer mods = new SprmBuffer();
			int iColorCode;

			// if no color exists yet, black becomes the first entry
			if( m_colors.Count == 0 )
			{
				ExternalMergeColor( System.Drawing.Color.Black, out iColorCode );
			}

			// correct color
			ExternalMergeColor( color, out iColorCode );

			// The index is narrowed to short to fit the modifier.
			mods.SetTextColor( (short)iColorCode );

			// Give new color to the characters in the area
			if( !m_textRuns.Format( cp, length, mods, out iTextRun ) )
			{
				CreateOptimizedModList( cp, mods );
				m_textRuns.FormatEx( cp, length, mods, iTextRun );
			}

			ResetCachedData();
		}

		/// <summary>
		/// Clamps the offset to [-20, 20] and stores it multiplied by 72: 0.5 becomes 36, and
		/// GetCharOffset divides by 72 to return 0.5.
		/// </summary>
		public void SetCharOffset( int cp, int length, float fofChange )
		{
			if( fofChange < -20 ) fofChange = -20;
			if( fofChange > RIGHTINDENT_LIMIT ) fofChange = RIGHTINDENT_LIMIT;

			SprmBuffer mods = new SprmBuffer();
			mods.SetVPosition( (short)( fofChange * 72 ) );
			int iTextRun;

			if( !m_textRuns.Format( cp, length, mods, out iTextRun ) )
			{
				CreateOptimizedModList( cp, mods );
				m_textRuns.FormatEx( cp, length, mods, iTextRun );
			}

			ResetCachedData();
		}
		public float GetCharOffset( int cp, int length )
		{
			TextRun2 textRun;
			CharacterProperties charFormat;
			GetCharFormatAndTextRun( cp, length, out textRun, out charFormat );
			// The stored value divided by 72 gives back the value that SetCharOffset was passed.
			return charFormat.vPosition / 72.0f;
		}

		/// <summary>
		/// Applies a protect modifier to the range; the RTF cache is left unchanged.
		/// </summary>
		public void SetProtected( int cp, int length, bool bisProtected )
		{
			SprmBuffer mods = new SprmBuffer();
			mods.SetProtect( bisProtected );
			int iTextRun;

			if( !m_textRuns.Format( cp, length, mods, out iTextRun ) )
			{
				CreateOptimizedModList( cp, mods );
				m_textRuns.FormatEx( cp, length, mods, iTextRun );
			}
		}
		/// <summary>
		/// Reads the protect flag from the format resolved at cp.
		/// </summary>
		public bool GetProtected( int cp, int length )
		{
			TextRun2 textRun;
			CharacterProperties charFormat;
			GetCharFormatAndTextRun( cp, length, out textRun, out charFormat );
			return charFormat.bProtect;
		}

		/// <summary>
		/// Same index mapping as GetTextColor, applied to the back color.
		/// </summary>
		public Color GetTextBackColor( int cp, int length )
		{
			TextRun2 textRun;
			CharacterProperties charFormat;
			GetCharFormatAndTextRun( cp, length, out textRun, out charFormat );
			short backColor = charFormat.backColor;
			if( backColor >= 0 )
			{
				if( backColor < m_colors.Count )
				{
					return Color.FromArgb( m_colors[backColor] );
				}
			}
			return Color.Empty;
		}
		/// <summary>
		/// Builds a back-color modifier for the range the same way as SetTextColor, after the black
		/// substitution described below.
		/// </summary>
		public void SetTextBackColor( int cp, int length, Color color )
		{
			// create a charformat diff of this new color
			int iTextRun;
			SprmBuffer mods = new SprmBuffer();
			int iColorCode;

			// if no color exists yet, black becomes the first entry
			if( m_colors.Count == 0 )
			{
				ExternalMergeColor( System.Drawing.Color.Black, out iColorCode );
			}


			// Special case, 0 is always the "highlite black" since it is the black one that we want to support automatically.
			// if user really wants to support 1 of black, use a white highlite to fix.
			if( color == Color.Black )
				color = Color.FromArgb( 1, 1, 1 );

			// correct color
			ExternalMergeColor( color, out iColorCode );

			mods.SetBackColor( (short)iColorCode );

			// Give new color to the characters in the area
			if( !m_textRuns.Format( cp, length, mods, out iTextRun ) )
			{
				CreateOptimizedModList( cp, mods );
				m_textRuns.FormatEx( cp, length, mods, iTextRun );
			}

			ResetCachedData();
		}

		/// <summary>
		/// Returns the face name from the font table, or null when the format's font index is
		/// outside it.
		/// </summary>
		public string GetFontName( int cp, int length )
		{
			TextRun2 textRun;
			CharacterProperties charFormat;
			GetCharFormatAndTextRun( cp, length, out textRun, out charFormat );
			if( charFormat.iFontIndex < 0 || m_fontTable == null || charFormat.iFontIndex >= m_fontTable.Count ) return null;
			return m_fontTable[charFormat.iFontIndex].m_faceName;
		}

		/// <summary>
		/// Resolves the format at cp, gives it the font entry for face "Symbol" with charset 2
		/// (adding that entry when missing), makes it the insertion format through SyncCharFormat,
		/// and applies m_selMod to the one character at cp.
		/// </summary>
		public void SetFontName( int cp, int length, string strng )
		{
			// create a charformat that is the active charformat for this location.
			TextRun2 textRun = m_textRuns.FindTextRun( cp );
			ParagraphPropertyList.ParagraphEntry pap = m_papList.GetPap( cp );
			CharacterProperties defChp = m_styleSheet[pap.m_styleIndex].m_pap.CharacterProps;
			CharacterProperties cData;

			if( textRun == null || cp < textRun.Start )
			{
				cData = new CharacterProperties();
				defChp.CopyTo( cData );
			}
			else
			{
				cData = m_textRuns.GetCachedChp( defChp, textRun );
			}


			int iFontIndex = FindFontEntry( "Symbol", 2 );
			if( iFontIndex == -1 )
			{
				FontInfo2 fontInfo = new FontInfo2();
				fontInfo.charSet = 2;
				fontInfo.fontfamily = 0;
				fontInfo.m_faceName = "Symbol";
				fontInfo.pitch = 0;
				ExternalMergeFont( fontInfo, out iFontIndex );

			}

			cData.iFontIndex = (short)iFontIndex;

			// SyncCharFormat fills m_selMod only with properties that differ from the current
			// insertion format.
			SyncCharFormat( cData );

			int iTextRun;
			if( !m_textRuns.Format( cp, 1, m_selMod, out iTextRun ) )
			{
				CreateOptimizedModList( cp, m_selMod );
				m_textRuns.FormatEx( cp, 1, m_selMod, iTextRun );
			}

			ResetCachedData();
		}

		#endregion

		#region Paragraphs and lines

		/// <summary>
		/// Converts the resolved paragraph's indent from twips to inches: 720 becomes 0.5. Types
		/// that are not handled return 0.
		/// </summary>
		public float GetIndent( GrapeCity.ActiveReports.IndentType type, int cp )
		{
			TextRun2 textRun;
			ParagraphProperties paraFormat;
			GetParaFormatAndTextRun( cp, out textRun, out paraFormat );

			// Left, right and hanging map to dxaLeft, dxaRight and dxaFirst.
			switch( type )
			{
				case GrapeCity.ActiveReports.IndentType.Left:
					return paraFormat.dxaLeft / 1440f;
				case GrapeCity.ActiveReports.IndentType.Right:
					return paraFormat.dxaRight / 1440f;
				case GrapeCity.ActiveReports.IndentType.Hanging:
					return paraFormat.dxaFirst / 1440f;
				default:
					return 0;
			}
		}

		/// <summary>
		/// This method sets the indentation of the document, dependant on the IndentType given
		/// </summary>
		/// <param name="type">type of indentation to set</param>
		/// <param name="cp">position</param>
		/// <param name="length">length</param>
		/// <param name="value">value associated with indent type</param>
		public void SetIndent( GrapeCity.ActiveReports.IndentType type, int cp, int length, float value )
		{
			// Only the upper bound is clamped, keeping value * 1440 within a short.
			if( value >= RIGHTINDENT_LIMIT )
				value = RIGHTINDENT_LIMIT;

			// Inches become twips: 1.5 becomes 2160.
			short sValue = (short)( value * 1440 );
			SprmBuffer mods = new SprmBuffer();
			switch( type )
			{
				case GrapeCity.ActiveReports.IndentType.Left:
					mods.SetIndent( sValue );
					break;
				case GrapeCity.ActiveReports.IndentType.Right:
					mods.SetRightIndent( sValue );
					break;
				case GrapeCity.ActiveReports.IndentType.Hanging:
					mods.SetHangIndent( sValue );
					break;
			}
			// The modifier is merged into every paragraph touching [cp, cp + length).
			m_papList.MergeFormat( cp, length, mods );

			ResetCachedData();
		}

		/// <summary>
		/// Merges the justification value as given into the paragraphs covering the range.
		/// </summary>
		public void SetJustify( int cp, int length, byte madeForIntuitive )
		{
			SprmBuffer mods = new SprmBuffer();
			mods.SetJustify( madeForIntuitive );
			m_papList.MergeFormat( cp, length, mods );

			ResetCachedData();
		}
		#endregion

		#endregion

		/// <summary>
		/// Test function that returns the count of text runs.
		/// </summary>
		/// <returns></returns>
		internal int T_GetTextRunCount()
		{
			// The T_ members expose internals and run a layout at a chosen width without checking
			// whether one is needed.
			return m_textRuns.Count;
		}


		/// <summary>
		/// Test function that returns the lines formatted.
		/// </summary>
		/// <returns></returns>
		internal System.Collections.ArrayList T_GetLines()
		{
			// Returns a copy of the formatter's lines, or null before any layout.
			if( m_formatter != null )
				return new System.Collections.ArrayList( m_formatter.Lines );
			else
				return null;
		}

		/// <summary>
		/// Test function that formats a document.
		/// </summary>
		/// <param name="width"></param>
		internal void T_Format( float width )
		{
			// Always lays out, regardless of m_bNeedFormatting.
			ReFormatDocument( GrapeCity.ActiveReports.Core.Document.DeviceInfo.Default, width );
		}

		internal TableList T_GetTableList()
		{
			return m_TableList;
		}

		internal SprmBuffer T_GetTextRunModifierList( int index )
		{
			// Returns the run's modifier buffer itself, not a copy.
			return m_textRuns[index].m_mods;
		}

		internal string T_GetTextRunText( int index )
		{
			// Returns the run's text, clamped by GetText.
			TextRun2 run = m_textRuns[index];
			return GetText( (int)run.Start, (int)run.Len );
		}

		#region Clone
		/// <summary>
		/// Deep-copies each structure into a newly constructed document. Fields that are not
		/// listed, such as the cached RTF, HTML, Multiline and ResourceLocator, keep the
		/// constructor's values. A null cache makes the clone re-encode its RTF on first read, and
		/// the cloned formatter is reused until an edit or a width change.
		/// </summary>
		public GrapeCity.ActiveReports.IRichText Clone()
		{
			// Object initializers run after the constructor, so these values replace the defaults
			// it created.
			return new RichTextDocument
			{
				m_dop = (PageSettings2)m_dop.Clone(),
				m_textRuns = (TextRunList)m_textRuns.Clone(),
				m_papList = (ParagraphPropertyList)m_papList.Clone(),
				m_styleSheet = (StyleSheet2)m_styleSheet.Clone(),
				m_text = (TextBuffer)m_text.Clone(),
				m_selMod = (SprmBuffer)m_selMod.Clone(),
				m_pictureTable = (PictureTable)m_pictureTable.Clone(),
				m_selCharFormat = (CharacterProperties)m_selCharFormat.Clone(),
				m_colors = new List<int>( m_colors ),
				m_curPos = m_curPos,
				m_bCharFormatPending = m_bCharFormatPending,
				m_fontTable = CloneList( m_fontTable ),
				m_Table = m_Table != null ? (ReportTable)m_Table.Clone() : null,
				m_TableList = m_TableList != null ? (TableList)m_TableList.Clone() : null,
				_fieldsUpdated = _fieldsUpdated,
				EnableFields = EnableFields,
				m_prevFormatWidth = m_prevFormatWidth,
				m_formatter = m_formatter != null ? (TextFlowLayout)m_formatter.Clone() : null,
				m_fields = CloneList( m_fields ),
				m_hyperlinks = new List<string>( m_hyperlinks )
			};
		}

		/// <summary>
		/// Null stays null; otherwise each element is cloned into a new list of the same size.
		/// </summary>
		private static List<T> CloneList<T>( IList<T> src ) where T : ICloneable
		{
			if( src == null )
			{
				return null;
			}

			var list = new List<T>( src.Count );

			foreach( var item in src )
			{
				list.Add( (T)item.Clone() );
			}

			return list;
		}
		#endregion

		/// <summary>
		/// Falls back to code page 932 when there is no font table, when the index is past its end,
		/// or when the charset is 1 or the symbol charset. Any other charset is converted by the
		/// decoder.
		/// </summary>
		internal int GetCodePage( int fontIndex )
		{
			if( m_fontTable == null )
			{
				return 932;
			}
			else if( m_fontTable.Count == 0 || fontIndex >= m_fontTable.Count )
			{
				return 932;
			}

			FontInfo2 fontInfo = m_fontTable[fontIndex];

			// Charset 1 and the symbol charset are not passed to the converter.
			if( fontInfo.charSet != 1 && fontInfo.charSet != SYMBOL_CHARSET )
			{
				return RtfDecoder.GetCodePageFromCharSet( fontInfo.charSet );

			}

			return 932;
		}

		/// <summary>
		/// Charset value used for the "Symbol" entry in SetFontName and excluded in GetCodePage.
		/// </summary>
		private const int SYMBOL_CHARSET = 2;

		/// <summary>
		/// Disposes the picture images and empties the table list; the document can be refilled
		/// afterwards only through Clear, which recreates the other structures.
		/// </summary>
		public void Dispose()
		{
			if( m_pictureTable != null )
			{
				m_pictureTable.Cleanup();
			}

			if( m_TableList != null )
			{
				m_TableList.Clear();
			}
		}

	}//end of class RichTextDocument
}
