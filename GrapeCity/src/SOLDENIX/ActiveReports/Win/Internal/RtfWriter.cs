/*
 * Serializes a RichTextDocument into RTF text, either returned as a string or written to a stream
 * as one byte per character. Both Encode overloads reset the shared StringBuilder and then run the
 * same sequence. They open the {\rtf1 group, write the font and color tables, the style sheet and
 * every paragraph, and close the group. All text reaches the buffer through the Output helpers,
 * which also count characters on the current line, while the pretty-printing helpers add optional
 * tabs and line breaks. Paragraph text carries control characters that mark where a table, row or
 * cell starts and ends, and WriteContent turns them into RTF table markup using a per-table merge
 * grid and counters held across paragraphs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;

namespace GrapeCity.ActiveReports.Win.Internal
{
	/// <summary>
	/// Keeps all per-encode state in instance fields (buffer, document, table position, tab
	/// memory), so two Encode calls on one instance must not overlap.
	/// </summary>
	internal sealed class RtfWriter
	{
		#region Private data members

		/// <summary>
		/// Document being encoded; set at the start of each Encode call and read by every writer
		/// method.
		/// </summary>
		private RichTextDocument	m_doc;
		/// <summary>
		/// Accumulates the whole RTF text; each Encode call replaces it with a new builder.
		/// </summary>
		private StringBuilder	m_output;
		/// <summary>
		/// Characters written since the last pretty line break; Output adds to it and PrettyLine
		/// resets it to zero.
		/// </summary>
		private int				m_charsOnLine;
		/// <summary>
		/// When true, PrettyTab and PrettyLine emit tabs and CRLF for readability; when false both
		/// return at once and add nothing.
		/// </summary>
		private bool			m_bOutputFormatted;

		// Used during table inner content writing
		private bool m_inTable;

		// From word sdk
		/*
		* Twips : abbreviation of 'twentieths of a point' (each point is 12700 EMUs), and is a typographical point size unit.
		* There are 20 twips in a point and 1440 twips in an inch. The DXA is the unit of measurement for twips.
		* Common applications dealing with twips include Microsoft Word and Microsoft Windows.
		*/
		private const float TWIPS_PER_INCH = 1440f;
		private const int TWIPS_PER_POINT = 20;

		/// <summary>
		/// Row height threshold in twips (288 / 1440 = 0.2 inch); WriteRow emits \trrh only for
		/// rows taller than this.
		/// </summary>
		private const int DEFAULT_ROW_H = 288;

		/// <summary>
		/// Fallback cell padding in twips, used by WriteRow and WriteCell when a converted padding
		/// value is zero or negative.
		/// </summary>
		private const int DEFAULT_CELLMARGINS_TL = 0;	// top & left
		private const int DEFAULT_CELLMARGINS_R = 115;	// right

		/// <summary>
		/// Right edge written in \cellx for the cell being defined; for HTML tables it accumulates
		/// across a row's cells, and InitializeRowDefaults resets it to zero after each row.
		/// </summary>
		private int _cellx;
		/// <summary>
		/// Row height in twips from the most recent WriteRow call.
		/// </summary>
		private int _rowH;
		/// <summary>
		/// Half the sum of the left and right padding, computed in WriteRow.
		/// </summary>
		private int _trgapH;
		/// <summary>
		/// Per-table grid indexed [row, column] and built by InitializeRowColumnCount: MERGECELL
		/// marks the top cell of a vertical span, FAKECELL the cells it covers, and NORMALCELL (the
		/// default zero) every other entry.
		/// </summary>
		private int[,] _rowColspans;

		private const int FAKECELL = -1;
		private const int MERGECELL = 1;
		private const int NORMALCELL = 0;
		/// <summary>
		/// Used in the stream overload as an eight-bit mask on each character.
		/// </summary>
		private const int MaxRtfLineLength = 255;

		#endregion

		#region Private methods
		/// <summary>
		/// Appends text to the RTF buffer and advances the line count by its length; all text
		/// except pretty-printing whitespace reaches m_output through these two overloads.
		/// </summary>
		private void Output(string a)
		{
			m_output.Append(a);
			m_charsOnLine += a.Length;
		}

		private void Output(char a)
		{
			m_output.Append(a);
			m_charsOnLine++;
		}

		/// <summary>
		/// Writes a tabs of indentation only in formatted mode, counting each tab as one character
		/// on the line.
		/// </summary>
		private void PrettyTab(int a)
		{
			if(!m_bOutputFormatted)
				return;
			for(int b=0;b<a;b++)
				m_output.Append("\t");
			m_charsOnLine+=a;
		}

		/// <summary>
		/// Ends the output line with CRLF in formatted mode and restarts the line count; RTF
		/// readers ignore bare CR and LF, so the document content is unchanged.
		/// </summary>
		private void PrettyLine()
		{
			if(!m_bOutputFormatted)
				return;
			m_output.Append(new char[2]{(char)'\r', (char)'\n'});
			m_charsOnLine = 0;
		}
        #endregion

        /// <summary>
        /// Encode an RTF document from a given <see cref="RichTextDocument"/> object.
        /// </summary>
        /// <param name="output">The encoded document as a string.</param>
        /// <param name="doc">The document itself.</param>
        public void Encode   (out string output, RichTextDocument doc)
        {
              // Resets the document, buffer and line count before writing so the instance can
              // encode again; the four writer calls must stay in this order because each appends
              // to the shared buffer and the final brace closes the group opened by
              // WriteRTFHeader.
              m_doc = doc;
             m_output = new StringBuilder ();
		m_charsOnLine = 0;
            WriteRTFHeader ();
            WriteRTFTables ();
            CloseRTFHeader ();
		output = m_output.ToString ();
            
        }

        /// <summary>
        /// Encode an RTF document from a given <see cref="RichTextDocument"/> object.
        /// </summary>
        /// <param name="stream">The stream to write the encoded document to.</param>
        /// <param name="doc">The document itself.</param>
        public void Encode   (Stream stream, RichTextDocument doc)
        {
              // Builds exactly the same RTF text as the string overload before converting it to
              // bytes.
              m_doc = doc;
             m_output = new StringBuilder ();
		m_charsOnLine = 0;
            WriteRTFHeader ();
            WriteRTFTables ();
            CloseRTFHeader ();
		string body = m_output.ToString ();
                       // One byte per character: 'A' (65) becomes byte 65, while a character above
                       // 255 keeps only its low eight bits, e.g. U+0141 (321) becomes 65.
                       byte[] temp = new byte[body.Length];
               for(int i=0;i<body.Length;i++)
                        temp[i] = (byte)(body[i] & MaxRtfLineLength);
		// Writes the whole buffer in one call; the stream is neither flushed nor closed here.
		stream.Write (temp, 0, temp.Length);
            
        }
		/// <summary>
		/// Writes the font table and the color table, then hands off to the style sheet and
		/// paragraph content. The loop index written as \fN is the same number that styles and runs
		/// later refer to through iFontIndex.
		/// </summary>
		private void WriteRTFTables()
		{
			Output("{\\fonttbl");
            PrettyLine();
			FontInfo2 f;
			int nFonts = m_doc.FontCount;
			// With no fonts, a single Arial entry numbered 0 is written so \f0 references still
			// resolve; the color table is written only in the else branch, so such a document gets
			// none.
			if(nFonts == 0)
			{
				PrettyTab(1);
				Output("{\\f"+String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", 0));
				Output("\\froman Arial;}");
				Output("}");
				PrettyLine();
			}
			else
			{
				for( int c=0 ; c<nFonts; c++ )
				{
					f = m_doc.GetFont(c);

					PrettyTab(1);
					Output("{\\f"+String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", c));
                    
                    string fFamily = null;

					// Maps the numeric family code to an RTF family keyword; code 4 is written as
					// \fswiss like code 2, and an unknown code writes no family keyword at all.
					switch( f.fontfamily )
					{
						case 0://FONT_FAMILY_NIL:
							fFamily = "\\fnil";
							break;
						case 1://FONT_FAMILY_ROMAN:
							fFamily = "\\froman";
							break;
						case 2://FONT_FAMILY_SWISS:
							fFamily = "\\fswiss";
							break;
						case 3://FONT_FAMILY_MODERN:
							fFamily = "\\fmodern";
							break;
						case 4://FONT_FAMILY_SCRIPT:
							fFamily = "\\fswiss";
							break;
						case 5://FONT_FAMILY_DECORATIVE:
							fFamily = "\\fdecor"; 
							break;
                        case 6://FONT_FAMILY_TECH
                            fFamily = "\\ftech";
                            break;
                        case 7://FONT_FAMILY_BIDI
                            fFamily = "\\fbidi";
                            break;
						default:
							break;
					}

		
					if( fFamily != null)
						Output(fFamily);

					// The charset number is written as stored, and the following space ends that
					// control word before the face name starts.
					Output("\\fcharset"+f.charSet.ToString(System.Globalization.CultureInfo.InvariantCulture));
					Output(" ");
					if(f.charSet == 128)
					{
						int nChars = f.m_faceName.Length;
						for(int j=0;j<nChars;j++)
						{
							char ch = f.m_faceName[j];

							OutputString(ch, 932);
						}
					}
					else
						Output(f.m_faceName);
					Output(";}");

					PrettyLine();
				}


				Output("}"); // fonttbl close
                PrettyLine();

                // generate color table
                nFonts = m_doc.ColorCount;
                if (nFonts != 0)
                {
                    Output("{\\colortbl");
                    PrettyLine();
                    for (int c = 0; c < nFonts; c++)
                    {
                        PrettyTab(1);
                        Color clr = m_doc.GetColor(c);
                        // A stored color equal to Color.FromArgb(1,1,1) is written as black
                        // (0,0,0); every color is written by its red, green and blue components
                        // only, dropping alpha.
                        if (clr == Color.FromArgb(1,1,1))
                        {
                            clr = Color.Black;
                        }
                        // A color's position in this list is its RTF color index, which
                        // GetColorIndex later searches to produce \clcbpat and \brdrcf numbers.
                        Output("\\red" + clr.R.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        Output("\\green" + clr.G.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        Output("\\blue" + clr.B.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        Output(";");
                        PrettyLine();
                    }

                    Output("}");
                    PrettyLine();
                }
			}

			// The style sheet and content come after the tables because their \f, \cf and \cb
			// numbers refer to entries written above.
			WriteStyleSheet();
			WriteContent();
		}


		/// <summary>
		/// Writes one entry per style definition inside {\stylesheet}, giving each style's full
		/// paragraph and character properties rather than differences. The local bSpaceNeeded flag
		/// decides, at the end of each entry, whether a space is written before the style name to
		/// separate it from the last control word.
		/// </summary>
		private void WriteStyleSheet()
		{
			Output("{\\stylesheet");
            PrettyLine();
            int i;
            StyleSheet2 array = this.m_doc.StyleSheet;
			for(i=0;i<this.m_doc.StyleSheet.Count;i++)
			{
				bool bSpaceNeeded = true;

				StyleDefinition e = array[i];

				PrettyTab(1);
				Output("{");

				// The first style (index 0) is written without a \s number; every later style
				// writes its Id.
				if(i!=0)
					Output("\\s"+e.Id.ToString(System.Globalization.CultureInfo.InvariantCulture));
			
				ParagraphProperties ppf = e.ParagraphFormat; 

				// Alignment values other than the five listed write no alignment keyword.
				switch( ppf.Justification )
				{
					case (byte)ParagraphAlignment.Left:
						Output("\\ql");
						break;
					case (byte)ParagraphAlignment.Center:
						Output("\\qc");
						break;
					case (byte)ParagraphAlignment.Right:
						Output("\\qr");
						break;
					case (byte)ParagraphAlignment.Justified:
						Output("\\qj");
						break;
					case (byte)ParagraphAlignment.Distributed:
						Output("\\qd");
						break;
					default:
						break;
				}
				bSpaceNeeded = true;
				if( ppf.autospacealpha != 0 )
				{
					Output("\\aspalpha");
					bSpaceNeeded = true;
				}
				if( ppf.autospacenum != 0 )
				{
					Output("\\aspnum");
					bSpaceNeeded = true;
				}
				// First-line indent is written only when nonzero, while left and right indents are
				// always written, even when zero.
				if( ppf.dxaFirst != 0 )
				{
					Output("\\fi");
					Output(ppf.dxaFirst.ToString(System.Globalization.CultureInfo.InvariantCulture));
					bSpaceNeeded = false;
				}
				Output("\\li");		
				Output(ppf.dxaLeft.ToString(System.Globalization.CultureInfo.InvariantCulture));
				bSpaceNeeded = false;
				Output("\\ri");
				Output(ppf.dxaRight.ToString(System.Globalization.CultureInfo.InvariantCulture));
				bSpaceNeeded = false;

				// Tab stops are read in parallel: tabDesc[j] gives the kind and dxTab[j] the
				// position, cast to short; a kind outside the five mapped values writes nothing
				// for that stop.
				if (ppf.dxTab != null && ppf.dxTab.Count > 0)
				{
					for(int j=0;j<ppf.dxTab.Count;j++)
					{
						byte iTabKind = ppf.tabDesc[j];
						short posTwips = (short)ppf.dxTab[j];

						switch(iTabKind)
						{
							case (byte)TabAlignment.Center:
								Output("\\tqc\\tx" + posTwips.ToString(System.Globalization.CultureInfo.InvariantCulture));
								break;
							case (byte)TabAlignment.Right:
								Output("\\tqr\\tx" + posTwips.ToString(System.Globalization.CultureInfo.InvariantCulture));
								break;
							case (byte)TabAlignment.Decimals:
								Output("\\tqdec\\tx" + posTwips.ToString(System.Globalization.CultureInfo.InvariantCulture));
								break;
							case (byte)TabAlignment.Bar:
								Output("\\tb" + posTwips.ToString(System.Globalization.CultureInfo.InvariantCulture));
								break;
							case (byte)TabAlignment.Left:
								Output("\\tx" + posTwips.ToString(System.Globalization.CultureInfo.InvariantCulture));
								break;
							default:
								break;
						}
					}
					bSpaceNeeded = false;
				}
				// Space after and space before are written only when nonzero.
				if( ppf.dyaAfter != 0 )
				{
					Output("\\sa");
					Output(ppf.dyaAfter.ToString(System.Globalization.CultureInfo.InvariantCulture));
				}
				if( ppf.dyaBefore != 0 )
				{
					Output("\\sb");
					Output(ppf.dyaBefore.ToString(System.Globalization.CultureInfo.InvariantCulture));
				}
				// keeptogether 1 writes \widctlpar, 0 writes \nowidctlpar, and any other value
				// writes neither.
				if( ppf.keeptogether == 1 )
				{
					Output("\\widctlpar");
					bSpaceNeeded = true;
				}
				else if( ppf.keeptogether == 0 )
				{
					Output("\\nowidctlpar");
					bSpaceNeeded = true;
				}
				if( ppf.language != 0 )
				{
					Output("\\lang");
					Output(ppf.language.ToString(System.Globalization.CultureInfo.InvariantCulture));
					bSpaceNeeded = false;
				}
				// Line spacing is written only when dyaLine is nonzero, and \slmult follows it
				// only when the multiple-spacing flag is set.
				if( ppf.lineSpacing.dyaLine != 0 )
				{
					Output("\\sl");
					Output(ppf.lineSpacing.dyaLine.ToString(System.Globalization.CultureInfo.InvariantCulture));
					bSpaceNeeded = false;
					if( ppf.lineSpacing.fMultLinespace )
					{
						Output("\\slmult");
						bSpaceNeeded = true;
					}
				}
				if( ppf.nowordbreak )
				{
					Output("\\nocwrap");
					bSpaceNeeded = true;
				}
				if( ppf.nowordwrap )
				{
					Output("\\nowwrap");
					bSpaceNeeded = true;
				}
				if( ppf.overflowpunc )
				{
					Output("\\nooverflow");
					bSpaceNeeded = true;
				}
				
				// The alignment is copied into an int local, which is later reused to hold the
				// negated vertical offset for \dn.
				int parfontAlignment = ppf.parfontAlignment;
				switch( parfontAlignment )
				{
					case (byte)ParaFontAlignVals.Auto:
						Output("\\faauto");
						break;
					case (byte)ParaFontAlignVals.Hanging:
						Output("\\fahang");
						break;
					case (byte)ParaFontAlignVals.Center:
						Output("\\facenter");
						break;
					case (byte)ParaFontAlignVals.Roman:
						Output("\\faroman");
						break;
					case (byte)ParaFontAlignVals.Vertical:
						Output("\\favar");
						break;
					case (byte)ParaFontAlignVals.Bottom:
						Output("\\fafixed");
						break;
					default:
						break;
				}
				bSpaceNeeded = true;
				// Paragraph direction is written only when it differs from the document-wide
				// RightToLeft value.
				if( ppf.righttoleft != m_doc.RightToLeft )
				{
					if( ppf.righttoleft == true )
						Output("\\rtlpar");
					else
						Output("\\ltrpar");
					bSpaceNeeded = true;
				}
				// The style's character properties follow its paragraph properties inside the same
				// entry.
				CharacterProperties cf = ppf.CharacterProps;
				if( cf.backColor != 0 )
				{
					Output("\\cb");
					Output(cf.backColor.ToString(System.Globalization.CultureInfo.InvariantCulture));
					bSpaceNeeded = false;
				}
				if( cf.bBold )
				{
					Output("\\b");
					bSpaceNeeded = true;
				}
				if( cf.bCaps )
				{
					Output("\\caps");
					bSpaceNeeded = true;
				}
				if( cf.bHidden )
				{
					Output("\\v");
					bSpaceNeeded = true;
				}
				if( cf.bItalic )
				{
					Output("\\i");
					bSpaceNeeded = true;
				}				
				if( cf.bProtect )
				{
					Output("\\protect");
					bSpaceNeeded = true;
				}
				if( cf.bStrike )
				{
					Output("\\strike");
					bSpaceNeeded = true;
				}

				// This is mandatory
				Output("\\fs"+cf.fontSizeH.ToString(System.Globalization.CultureInfo.InvariantCulture));
				bSpaceNeeded = false;
				Output("\\f"+cf.iFontIndex.ToString(System.Globalization.CultureInfo.InvariantCulture));
				bSpaceNeeded = false;

				if( cf.supersubscript != 0 )
				{
					if( cf.supersubscript == 1 )
						Output("\\super");
					else if( cf.supersubscript == 2 )
						Output("\\sub");
					bSpaceNeeded = true;
				}

				if( cf.textColor != 0 )
				{
					Output("\\cf");
					Output(cf.textColor.ToString(System.Globalization.CultureInfo.InvariantCulture));
					bSpaceNeeded = false;
				}
				// Underline style 8 and values above 11 match no case and write nothing.
				if( cf.underlineStyle != 0 )
				{
					switch( cf.underlineStyle )
					{
						case 0:
							Output("\\ulnone");
							break;
						case 1:
							Output("\\ul");
							break;
						case 2:
							Output("\\ulw");
							break;
						case 3:
							Output("\\uldb");
							break;
						case 4:
							Output("\\uld");
							break;
						case 5:
							Output("\\ulhair");
							break;
						case 6:
							Output("\\ulth");
							break;
						case 7:
							Output("\\uldash");
							break;
						case 9:
							Output("\\uldashd");
							break;
						case 10:
							Output("\\uldashdd");
							break;
						case 11:
							Output("\\ulwave");
							break;
						default:
							break;
					}
					bSpaceNeeded = true;
				}
				if( cf.vPosition != 0 )
				{
					if(cf.vPosition>0)
					{
						Output("\\up");
						Output(cf.vPosition.ToString(System.Globalization.CultureInfo.InvariantCulture));
					}
					else
					{
						Output("\\dn");
						parfontAlignment = -cf.vPosition;
						Output(parfontAlignment.ToString(System.Globalization.CultureInfo.InvariantCulture));
					}
				}
				// A style with a parent writes \sbasedon with the parent's id, then \snext0 and a
				// separating space.
				if( e.HasParent() )
				{
					Output("\\sbasedon");
					Output(e.m_baseID.ToString(System.Globalization.CultureInfo.InvariantCulture));
					Output(" \\snext0");
					bSpaceNeeded = false;
				}
				if( !bSpaceNeeded )
					Output(" ");
				Output(e.m_name);
				Output(";}");

				PrettyLine();
			}
			Output("}"); // stylesheet close
			PrettyLine();
		}

		private void WriteContent()
		{
			ReportTable currentTable = null;
			ReportTableRow currentRow = null;
			TableCell2 currentCell = null;
			// The counters live outside the paragraph loop so one table can span many paragraphs;
			// iRow returns to 0 at table end, and iCol at each row end.
			int iRow = 0;
			int iCol = 0;
			int pcount = m_doc.ParagraphCount;
			// Clears the remembered tab stop so a tab in this call never reuses one from an
			// earlier Encode.
			_lastTabKind = null;
			_lastTabPosition = null;
			for(int p=0;p<pcount;p++)
			{
				// false means a control word was just written, so a space must come before the
				// next literal character; true means text can follow directly.
				bool bSpaceNeeded = true;

				RichTextDocument.ParagraphFormatDiff pf = m_doc.GetParagraphFormatDiff(p);
				RichTextDocument.TextRunDiff run = m_doc.GetTextRunDiff(p);

				// When GetTextRunDiff returns null, the paragraph writes only \pard, its numbering
				// and \par, and the last paragraph writes nothing, so the document does not end
				// with an extra empty paragraph.
				if (run == null)
				{
					// Just write out the paragraph mark if this is not the last paragraph
					if (p < pcount - 1)
					{
						Output("\\pard");
						WriteBullet(pf);

						// Write paragraph formatting for numbered paragraphs.
						if (pf.ParaFormat.m_bulletFormat.IsNumbered)
						{
							// Only numbered empty paragraphs get their paragraph properties; other
							// empty paragraphs keep the \pard defaults.
							WriteParagraphDiff(pf, ref bSpaceNeeded);
						}
						Output("\\par");
					}

					continue;
				}

				// \pard resets the paragraph formatting to the default status and
				// also resets the paragraph style to the default.
				// \plain resets the character formatting of text to the default status
				Output("\\pard\\plain");
				
				WriteBullet(pf);

				// Inside a table every paragraph is marked \intbl so it stays in the current cell.
				if (this.m_inTable)
					Output("\\intbl");

                PrettyLine();
				// These must follow \pard\plain, because \pard and \plain clear any paragraph and
				// character formatting written before them.
				WriteParagraphDiff(pf, ref bSpaceNeeded);
                
				// also repeat the paragraph style (for word, wordpad etc)
				WriteParagraphStyleForOldReaders(pf, ref bSpaceNeeded);

				// output the character runs, one at a time
				for( int rc=0; rc<run.Count; rc++ )
				{
					string pszParaChars = run.GetText(rc);

					// A brace is opened only for non-empty text, matching the closing brace
					// written only for non-empty text.
					if (!string.IsNullOrEmpty(pszParaChars))
					{
						Output("{");
						bSpaceNeeded = true;
					}
        
                    PrettyLine();

					RichTextDocument.CharFormatOverride diff = run.GetFormatDiff(rc);

					// The run's font index selects the code page used to encode characters at or
					// above 256 in this run and in its hyperlink target.
					int cp = m_doc.GetCodePage(diff.CharFormat.iFontIndex);

					// A run with a hyperlink opens a field: the target goes into the \fldinst
					// group, and the \fldrslt group stays open so the run's text becomes the
					// visible result; the two braces written after the run close \fldrslt and the
					// field.
					if (diff.CharFormat.hrefIndex >= 0)
					{
                        Output("{\\field{\\*\\fldinst HYPERLINK \"");
                        foreach (char c in m_doc.GetHyperlink(diff.CharFormat.hrefIndex) ?? string.Empty)
                            OutputString(c, cp);
                        Output("\"}{\\fldrslt");
					}

					WriteCharFormatDiff(diff, ref bSpaceNeeded);
					PrettyLine();
					// A null text gives a length of zero, so the character loop is skipped and
					// only the format and field markup are written.
					int tb = pszParaChars == null ? 0 : pszParaChars.Length;
					for (int k=0;k<tb;k++)
					{
						char cChar = pszParaChars[k];
						// Inside this switch, continue moves on to the next character, so a
						// control character that finds no table, row or cell writes nothing.
						switch(cChar)
						{
							case '\u0001': // table start
							{
								// Two markers are pushed on table start; see the paragraph-end
								// handling below for how they are consumed.
								this.m_inTable = true;
                                this.tblStack.Push("true");
								this.tblStack.Push("true");

								// The table is fetched by the paragraph index p; when one is found
								// its merge grid is rebuilt before any row is written.
								currentTable = run.GetTable(p);

								if(currentTable == null)
									continue;
								else
									InitializeRowColumnCount(currentTable);
							}
								break;
							case '\u0002': // table row
							{
								// Row start picks the row by iRow, writes its \trowd definition,
								// then opens an \intbl group for the row's cells that the row-end
								// character closes.
								if ((currentTable != null) && (iRow >= 0) && (iRow < currentTable.Rows.Count))
									currentRow = (ReportTableRow)currentTable.Rows[iRow];
								else
									continue;

								if(currentRow == null)
									continue;
                                
								else
								{
									string strTRInfo = InitializeRowDefaults(currentTable, currentRow, iRow);                                   
                                    Output(strTRInfo);

                                    // The first cell's paragraph starts fresh with \intbl\pard,
                                    // and any numbering of the paragraph is repeated here.
                                    Output("\\intbl\\pard");
                                    WriteBullet(pf);
                                    Output("{");
										bSpaceNeeded = true;
								}
							}
								break;
							case '\u0003': // table cell
							{
								// The cell is chosen by iCol, which only the cell-end character
								// advances; a cell start just reapplies the run's character
								// overrides.
								if ((currentRow != null) && (iCol >= 0) && (iCol < currentRow.Cells.Count))
									currentCell = (TableCell2)currentRow.Cells[iCol];
								else
									continue;
								
								if(currentCell == null)
									continue;
								else
								{
									WriteCharFormatDiff(diff, ref bSpaceNeeded);
								}
							}
								break;
							case '\u0004': // table cell data end
							{
								if(currentCell == null)
									continue;
								else
								{
									// Cell alignment is written just before \cell; justified and
									// any other value write no alignment keyword.
									if(   currentCell.TableCellInfo.justification == (byte)ParagraphAlignment.Center)
									{
										Output("\\qc");
									}
									else if(currentCell.TableCellInfo.justification == (byte)ParagraphAlignment.Right)
									{
										Output("\\qr");
									}
									else if(currentCell.TableCellInfo.justification == (byte)ParagraphAlignment.Left)
									{
										Output("\\ql");
									}

									EndTableCell();

									iCol++;
								}
							}
								break;
							// Row end closes the group opened at row start, then writes the row
							// definition again inside a new \intbl group, followed by \row.
							case '\u0005': // table row end
							{
								if ((currentTable != null) && (iRow >= 0) && (iRow < currentTable.Rows.Count))
									currentRow = (ReportTableRow)currentTable.Rows[iRow];
								else
									continue;

								if(currentRow == null)
									continue;

								Output("}");
                                
                                Output("\\intbl\\pard");
                                WriteBullet(pf);
                                Output("{");

                                 string strTRInfo = InitializeRowDefaults(currentTable, currentRow, iRow);
                                
                                    Output(strTRInfo);

                                EndTableRow();

                                Output("}");

								// The next row's cells start again at column 0.
								iRow++;
								iCol = 0;
							}
								break;
							case '\u0006': // table end
                                // Only a stack of exactly two markers is popped here; a separate
                                // empty paragraph group follows the table, and iRow is reset so
                                // the next table starts at its first row.
                                if (tblStack.Count == 2)
                                    tblStack.Pop();
                                Output("{\\pard\\par}");
                                m_inTable = false;
                                iRow = 0;
								break;
							// Outside a table the picture comes from the run; inside a table the
							// picture table is searched first by the cell's CurrentPosition plus
							// the character offset k, falling back to the run's picture when that
							// lookup returns -1.
							case '\0': // picture
							{
								Size szChar;
								RichTextDocument.PictureTable.PictureEntry p2;

								if(this.m_inTable == false)
								{
									p2 = run.GetPictureItem(rc, out szChar);
									if(p2 == null)
										continue;
									WritePicture(p2);
								}
								else
								{
									if(currentCell == null)
										continue;

									int nIndex = m_doc.Pictures.GetPictureIndex(currentCell.CurrentPosition + k);
									if(nIndex == -1)
									{
										p2 = run.GetPictureItem(rc,out szChar);
									}
									else
									{
										p2 = m_doc.Pictures.GetItem(nIndex);
									}
									if(p2 == null)
										continue;
									WritePicture(p2);
								}
							}
								break;
							// A newline becomes a \line break within the paragraph rather than a
							// new paragraph.
							case '\n': // line break
							{
								Output("\\line");
								bSpaceNeeded = false;
							}
								break;
							case '\t': // tab
							{
								// When the paragraph sets no tab stops of its own, the last stop
								// written by WriteParagraphDiff in this call is written again
								// before \tab. Example: after a paragraph with a center stop at
								// 2880, a tab in a later paragraph without stops writes
								// \tqc\tx2880\tab.
								if (!pf.OverridesTabs() || pf.ParaFormat.dxTab == null || pf.ParaFormat.dxTab.Count == 0)
								{
									if (_lastTabKind.HasValue && _lastTabPosition.HasValue)
									{
										byte kind = _lastTabKind.Value;
										short pos = _lastTabPosition.Value;
										switch (kind)
										{
											case (byte)TabAlignment.Center:
												Output("\\tqc\\tx" + pos.ToString(System.Globalization.CultureInfo.InvariantCulture));
												break;
											case (byte)TabAlignment.Right:
												Output("\\tqr\\tx" + pos.ToString(System.Globalization.CultureInfo.InvariantCulture));
												break;
											case (byte)TabAlignment.Decimals:
												Output("\\tqdec\\tx" + pos.ToString(System.Globalization.CultureInfo.InvariantCulture));
												break;
											case (byte)TabAlignment.Bar:
												Output("\\tb" + pos.ToString(System.Globalization.CultureInfo.InvariantCulture));
												break;
											case (byte)TabAlignment.Left:
												Output("\\tx" + pos.ToString(System.Globalization.CultureInfo.InvariantCulture));
												break;
											default:
												break;
										}
									}
								}
								Output("\\tab");
								bSpaceNeeded = false;
							}
								break;
							// The middle dot is written as the hex escape \'B7 instead of the
							// literal character.
							case '\u00B7': // bullet character
							{
								Output("\\'B7");
								bSpaceNeeded = false;
							}
								break;
							// Characters 7 and 8 take the same escaping path as ordinary text.
							case '\u0007':
							case '\u0008':
							{
								if (!bSpaceNeeded)
									Output(" ");
								OutputString(cChar, cp);
								bSpaceNeeded = true;
							}
								break;
							case '\u2014':
							{
								// emdash needs special treatment
								Output("\\emdash");
								bSpaceNeeded = false;
							}
								break;
							// A space is written first if a control word was just emitted, then
							// OutputString escapes braces and backslashes or encodes characters at
							// or above 256.
							default:
							{
								if (!bSpaceNeeded)
									Output(" ");
								OutputString(cChar, cp);
								bSpaceNeeded = true;
							}
								break;
						}
					}

					// close any hyperlink fields in this char run
					if (diff.CharFormat.hrefIndex >= 0)
					{
						Output("}}");
					}

					// write character run paragraph mark
					if (!string.IsNullOrEmpty(pszParaChars))
					{
						// Only the last run writes the paragraph mark. With no table markers it
						// writes \par; while a table is open (two markers) it also writes \par.
						// After table end leaves one marker, that marker is popped here instead of
						// writing \par. Trace: 0 markers, start gives 2, end gives 1, and the next
						// finished paragraph writes no \par and returns to 0.
						if (rc == (run.Count - 1))
						{
							// Write paragraph mark for the last char run. No need for intermediate
							// paragraph marks - we generate new paragraphs as needed elsewhere.
							
							if (this.tblStack.Count != 1)
								Output("\\par");    // RTF paragraph end
							else if (tblStack.Count == 1)
                                tblStack.Pop();
                               
                        }
						// Closes the run group, which was opened only for nonempty text.
						Output("}");
                    }
				}

				PrettyLine();
			}
		}

        /// <summary>
        /// Writes numbering only for numbered paragraphs; other paragraphs get nothing. A {\pntext}
        /// group holds the literal bullet or number text followed by a tab, and a {\*\pn} group
        /// describes level, font, size, indent, start and surrounding text. A numbering font index
        /// of 0 falls back to the paragraph's own font in both groups.
        /// </summary>
        internal void WriteBullet(RichTextDocument.ParagraphFormatDiff ppf)
        {
            var usCulture = System.Globalization.CultureInfo.InvariantCulture;

            var paraFormat = ppf.ParaFormat;
            var bulletFormat = ppf.ParaFormat.m_bulletFormat;
            if (bulletFormat.IsNumbered)
            {
                /////////  write out bullet TEXT below  ///////////
                Output("{");

                // write \pntext keyword
                Output("\\pntext");

                // write bullet font info
                if (bulletFormat.NumberingCharProps.iFontIndex == 0)
                {
                    Output("\\f" + paraFormat.CharacterProps.iFontIndex.ToString(usCulture));
                }
                else
                {
                    Output("\\f" + bulletFormat.NumberingCharProps.iFontIndex.ToString(usCulture));
                }

                // write bullet text string ... if no string, use bullet symbol 0xB7
                if (bulletFormat.pntext.Length == 0)
                {
                    Output("\\'B7");
                }
                else
                {
                    int nCodePage = m_doc.GetCodePage(bulletFormat.NumberingCharProps.iFontIndex);
                    WriteString(bulletFormat.pntext, nCodePage);
                }

                // write tab - must use tabs for numbering
                Output("\\tab");

                Output("}");  // done writing bullet TEXT


                /////////  write out \pn group info below   ///////////
                Output("{");  // open \pn group
                Output("\\*\\pn");

                // write \pnlvl keyword
                int pnlevel = bulletFormat.pnlevel;
                if (pnlevel == 0)
                {
                    Output("\\pnlvlcont");
                }
                else if (pnlevel >= 1 && pnlevel <= 9)
                {
                    Output("\\pnlvl" + pnlevel.ToString(usCulture));
                }
                else if (pnlevel == 10)
                {
                    Output("\\pnlvlbody");
                    Output("\\" + bulletFormat.GetPnNumberingString());
                }
                else
                {
                    Output("\\pnlvlblt");
                }

                // write \pnf group ( for font used in numbering )
                if (bulletFormat.NumberingCharProps.iFontIndex == 0)
                {
                    Output("\\pnf" + paraFormat.CharacterProps.iFontIndex.ToString(usCulture));
                }
                else
                {
                    Output("\\pnf" + bulletFormat.NumberingCharProps.iFontIndex.ToString(usCulture));
                }

                // write \pnf font size info ( in points )
                if (bulletFormat.NumberingCharProps.fontSizeH != 0)
                {
                    Output("\\pnfs" + bulletFormat.NumberingCharProps.fontSizeH.ToString(usCulture));
                }

                // write out indent twips info (must follow pnf keyword)
                Output("\\pnindent" + bulletFormat.pnindent.ToString(usCulture));

                // write out pnstart ... only output if overrides pnstart 
                if (ppf.OverridePnStart())
                {
                    Output("\\pnstart" + bulletFormat.pnstart.ToString(usCulture));
                }

                if (ppf.OverridePnTxtb())
                {
                    Output("{\\pntxtb");
                    if (bulletFormat.NumberingSuffix.Length == 0)
                    {
                        Output("\\'B7");
                    }
                    else
                    {
                        int nCodePage = m_doc.GetCodePage(bulletFormat.NumberingCharProps.iFontIndex);
                        WriteString(bulletFormat.NumberingSuffix, nCodePage);
                    }
                    Output("}");  // end of pntxtb group
                }

                if (ppf.OverridePnTxta())
                {
                    Output("{\\pntxta");
                    if (bulletFormat.pntxta.Length == 0)
                    {
                        Output(".");
                    }
                    else
                    {
                        int nCodePage = m_doc.GetCodePage(bulletFormat.NumberingCharProps.iFontIndex);
                        WriteString(bulletFormat.pntxta, nCodePage);
                    }
                    Output("}");  // end of pntxta group
                }

                Output("}");  // end of \pn group
            }
        }

        /// <summary>
        /// Writes a leading space to end the preceding control word, then every character as a \'hh
        /// hex escape. Characters below 256 use their own value, e.g. 'A' becomes \'41; higher ones
        /// are encoded with the given code page, and each resulting byte is escaped.
        /// </summary>
        private void WriteString(string s, int codepage)
        {
            // Write a leading blank characters
            Output(" ");
            // write out the text
            var chArray = s.ToCharArray();

            foreach (var ch in chArray)
            {
                int n = ch;
                if (n < 256)
                {
                    this.Output(String.Format("\\'{0:x2}", n));
                }
                else if (n >= 256)
                {
                    var encoding = System.Text.Encoding.GetEncoding(codepage);
                    var bts = encoding.GetBytes(new char[] { ch });
                    foreach (System.Byte b in bts)
                    {
                        this.Output(String.Format("\\'{0:x2}", b));
                    }
                }
            }
        }

        /// <summary>
        /// Writes the style's character properties as explicit control words after the paragraph
        /// properties. Unlike WriteCharFormatDiff it only turns flags on, never writing \b0 or \i0.
        /// It always ends with \f and \fs, leaving bSpaceNeeded false.
        /// </summary>
        private void WriteParagraphStyleForOldReaders(RichTextDocument.ParagraphFormatDiff ppf, ref bool bSpaceNeeded)
		{
			CharacterProperties cf = ppf.ParaFormat.CharacterProps;

			if( cf.bBold )		Output("\\b");
			if( cf.bItalic )	Output("\\i");
			if( cf.backColor != 0 )
			{
				Output("\\cb");
				Output(cf.backColor.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
			if( cf.bCaps )		Output("\\caps");
			if( cf.bHidden )	Output("\\v");
			if( cf.bProtect )	Output("\\protect");
			if( cf.bRMarkDel )	Output("\\deleted");
			if( cf.bStrike )	Output("\\strike");
			if( cf.supersubscript != 0 )
			{
				if( cf.supersubscript == 1 )
					Output("\\super");
				
				else if( cf.supersubscript == 2 )
					Output("\\sub");
			}
			
			if( cf.textColor != 0 )
				Output("\\cf" + cf.textColor.ToString(System.Globalization.CultureInfo.InvariantCulture));

			if( cf.underlineStyle != 0 )
			{
				switch( cf.underlineStyle )
				{
					case 1:
						Output("\\ul");
						break;
					case 2:
						Output("\\ulw");
						break;
					case 3:
						Output("\\uldb");
						break;
					case 4:
						Output("\\uld");
						break;
					case 5:
						Output("\\ulhair");
						break;
					case 6:
						Output("\\ulth");
						break;
					case 7:
						Output("\\uldash");
						break;
					case 9:
						Output("\\uldashd");
						break;
					case 10:
						Output("\\uldashdd");
						break;
					case 11:
						Output("\\ulwave");
						break;
					default:
						break;
				}
			}

			// Negative offsets write their magnitude with \dn, e.g. -4 gives \dn4.
			if( cf.vPosition != 0 )
			{
				if(cf.vPosition>=0)
					Output("\\up" + cf.vPosition.ToString(System.Globalization.CultureInfo.InvariantCulture));
				else
					Output("\\dn" + (-cf.vPosition).ToString(System.Globalization.CultureInfo.InvariantCulture));
			}

			Output("\\f" + cf.iFontIndex.ToString(System.Globalization.CultureInfo.InvariantCulture));
			Output("\\fs" + cf.fontSizeH.ToString(System.Globalization.CultureInfo.InvariantCulture));

			bSpaceNeeded = false;
		}

		/// <summary>
		/// Writes only the character properties a run overrides relative to its paragraph. Bold,
		/// italic and strike overrides write an off form (\b0, \i0, \strike0) when the property is
		/// cleared, and a sub/superscript override with neither value writes \nosupersub. Caps,
		/// hidden, protect and deleted are written only in their on form. The font index is written
		/// for every run regardless of overrides, so bSpaceNeeded always ends false.
		/// </summary>
		private void WriteCharFormatDiff(RichTextDocument.CharFormatOverride diff, ref bool bSpaceNeeded)
		{
			CharacterProperties cf = diff.CharFormat;

			if( diff.OverridesBackColor()       )	
			{
				Output("\\cb" + cf.backColor.ToString(System.Globalization.CultureInfo.InvariantCulture));
				bSpaceNeeded = false;
			}
			if( diff.OverridesBold()            )
			{
				if (	cf.bBold ) 
				{
					Output("\\b");    
					bSpaceNeeded = true;
				}
				else				
				{
					Output("\\b0");	    
					bSpaceNeeded = false;
				}
			}
			if( diff.OverridesCaps()            )   
			{
				Output("\\caps");           
				bSpaceNeeded = true;
			}
			if( diff.OverridesHidden()          )   
			{
				Output("\\v");              
				bSpaceNeeded = true;
			}
			if( diff.OverridesItalic()          )  
			{ 
				if (	cf.bItalic	) 	Output("\\i");		
				else					Output("\\i0");		
				bSpaceNeeded = true;
			}
			if( diff.OverridesProtected()       )   
			{
				Output("\\protect");        
				bSpaceNeeded = true;
			}
			if( diff.OverridesRevisionMarkDel() )   
			{
				Output("\\deleted");        
				bSpaceNeeded = true;
			}

			if( diff.OverridesStrike()          ) 
			{ 
				if (	cf.bStrike )	Output("\\strike");	 
				else					Output("\\strike0");
				bSpaceNeeded = true;
			}
			if( diff.OverridesFontSize()        )
			{
				Output("\\fs" + cf.fontSizeH.ToString(System.Globalization.CultureInfo.InvariantCulture));		
				bSpaceNeeded = false;
			}

			if( diff.OverridesSuperSubScript()  ) 
			{ 
				if(cf.supersubscript == 1)		Output("\\super");	
				else if(cf.supersubscript == 2)	Output("\\sub");	
				else							Output("\\nosupersub");	
				bSpaceNeeded = true; 
			}
			if( diff.OverridesTextColor()       )
			{				
				Output("\\cf"+cf.textColor.ToString(System.Globalization.CultureInfo.InvariantCulture));		
				bSpaceNeeded = false;
			}
			if( diff.OverridesUnderline()       ) 
			{
				switch( cf.underlineStyle )
				{
					case 0:
						Output("\\ulnone");
						break;
					case 1:
						Output("\\ul");
						break;
					case 2:
						Output("\\ulw");
						break;
					case 3:
						Output("\\uldb");
						break;
					case 4:
						Output("\\uld");
						break;
					case 5:
						Output("\\ulhair");
						break;
					case 6:
						Output("\\ulth");
						break;
					case 7:
						Output("\\uldash");
						break;
					case 9:
						Output("\\uldashd");
						break;
					case 10:
						Output("\\uldashdd");
						break;
					case 11:
						Output("\\ulwave");
						break;
					default:
						break;
				}
				bSpaceNeeded = true;
			}
			if( diff.OverridesVPosition()       ) 
			{ 
				if(cf.vPosition >= 0)
				{
					Output("\\up");	Output(cf.vPosition.ToString(System.Globalization.CultureInfo.InvariantCulture));
				}
				else
				{
					Output("\\dn");   Output((-cf.vPosition).ToString(System.Globalization.CultureInfo.InvariantCulture));
				}
			}
			Output("\\f"+cf.iFontIndex.ToString(System.Globalization.CultureInfo.InvariantCulture));
			bSpaceNeeded = false;
		}

		/// <summary>
		/// Writes the paragraph's style number and properties. Indents, spacing, alignment, widow
		/// control, language, line spacing and font alignment come from the paragraph format
		/// whenever set. Tab stops, word break, word wrap, punctuation overflow and direction are
		/// written only when the paragraph overrides them. Each tab stop written is also recorded
		/// in _lastTabKind and _lastTabPosition, so the last stop in the list is the one a later
		/// paragraph without stops reuses.
		/// </summary>
		private void WriteParagraphDiff(RichTextDocument.ParagraphFormatDiff diff, ref bool bSpaceNeeded)
		{
			ParagraphProperties style = diff.ParaFormat;

            // The \s number is the Id of the style found at styleIndex, not the index itself.
            Output("\\s" + m_doc.StyleSheet[diff.ParaFormat.styleIndex].Id.ToString(System.Globalization.CultureInfo.InvariantCulture));
            bSpaceNeeded = false;
            if (style.autospacealpha != 0)					
            {
                Output("\\aspalpha");				
                bSpaceNeeded = true;
            }
            if (style.autospacenum != 0)					
            {
                Output("\\aspnum");				
                bSpaceNeeded = true;
            }
            if (style.dxaFirst != 0)							
            {
                Output("\\fi" + style.dxaFirst.ToString(System.Globalization.CultureInfo.InvariantCulture));
                bSpaceNeeded = false;
            }
            Output("\\li" + style.dxaLeft.ToString(System.Globalization.CultureInfo.InvariantCulture));				
            bSpaceNeeded = false;
            Output("\\ri" + style.dxaRight.ToString(System.Globalization.CultureInfo.InvariantCulture));				
            bSpaceNeeded = false;

            if (diff.OverridesTabs() && style.dxTab != null && style.dxTab.Count > 0)
            {
                for (int i = 0; i < style.dxTab.Count; i++)
                {
                    byte tabkind = style.tabDesc[i];
                    short posTwips = (short)style.dxTab[i];

                    _lastTabKind = tabkind;
                    _lastTabPosition = posTwips;

                    switch (tabkind)
                    {
                        case (byte)TabAlignment.Center:
                            Output("\\tqc\\tx" + posTwips.ToString(System.Globalization.CultureInfo.InvariantCulture));
                            break;
                        case (byte)TabAlignment.Right:
                            Output("\\tqr\\tx" + posTwips.ToString(System.Globalization.CultureInfo.InvariantCulture));
                            break;
                        case (byte)TabAlignment.Decimals:
                            Output("\\tqdec\\tx" + posTwips.ToString(System.Globalization.CultureInfo.InvariantCulture));
                            break;
                        case (byte)TabAlignment.Bar:
                            Output("\\tb" + posTwips.ToString(System.Globalization.CultureInfo.InvariantCulture));
                            break;
                        case (byte)TabAlignment.Left:
                            Output("\\tx" + posTwips.ToString(System.Globalization.CultureInfo.InvariantCulture));
                            break;
                        default:
                            break;
                    }
                }

                bSpaceNeeded = false;
            }
            if (style.dyaAfter != 0)							
                Output("\\sa" + style.dyaAfter.ToString(System.Globalization.CultureInfo.InvariantCulture));

            if (style.dyaBefore != 0)							
                Output("\\sb" + style.dyaBefore.ToString(System.Globalization.CultureInfo.InvariantCulture));

            // Left alignment is checked last here, but each value writes the same keyword as in
            // WriteStyleSheet.
            switch (style.Justification)
            {
                case ((byte)ParagraphAlignment.Center):
                    Output("\\qc");
                    break;
                case ((byte)ParagraphAlignment.Right):
                    Output("\\qr");
                    break;
                case ((byte)ParagraphAlignment.Justified):
                    Output("\\qj");
                    break;
                case ((byte)ParagraphAlignment.Distributed):
                    Output("\\qd");
                    break;
                case ((byte)ParagraphAlignment.Left):
                    Output("\\ql");
                    break;
            }
            bSpaceNeeded = true;

            if (style.keeptogether == 1)					
            { Output("\\widctlpar");			bSpaceNeeded = true; }
            else if (style.keeptogether == 0)				
            { Output("\\nowidctlpar");			bSpaceNeeded = true; }
            if (style.language != 0)							
            {
                Output("\\lang" + style.language.ToString(System.Globalization.CultureInfo.InvariantCulture));
                bSpaceNeeded = false;
            }
            if (style.lineSpacing.dyaLine != 0)				
            {
                Output("\\sl" + style.lineSpacing.dyaLine.ToString(System.Globalization.CultureInfo.InvariantCulture));
                bSpaceNeeded = false;
                if (style.lineSpacing.fMultLinespace)			
                {
                    Output("\\slmult");		bSpaceNeeded = true;
                }
            }
            if (diff.OverridesWordBreak())					
            {
                Output("\\nocwrap");				
                bSpaceNeeded = true;
            }
            if (diff.OverridesWordWrap())						
            {
                Output("\\nowwrap");				
                bSpaceNeeded = true;
            }
            if (diff.OverridesOverflowPunc())				
            {
                Output("\\nooverflow");				
                bSpaceNeeded = true;
            }

            switch (style.parfontAlignment)
            {
                case (byte)ParaFontAlignVals.Auto:		
                    Output("\\faauto");					
                    break;
                case (byte)ParaFontAlignVals.Hanging:	
                    Output("\\fahang");					
                    break;
                case (byte)ParaFontAlignVals.Center:		
                    Output("\\facenter");					
                    break;
                case (byte)ParaFontAlignVals.Roman:		
                    Output("\\faroman");					
                    break;
                case (byte)ParaFontAlignVals.Vertical:	
                    Output("\\favar");					
                    break;
                case (byte)ParaFontAlignVals.Bottom:		
                    Output("\\fafixed");					
                    break;
            }

            bSpaceNeeded = true;

            if (diff.OverridesRightToLeft())					
            {
                if (style.righttoleft)				
                    Output("\\rtlpar");
                else												
                    Output("\\ltrpar");

                bSpaceNeeded = true;
            }
		}

		/// <summary>
		/// Opens the outer RTF group that CloseRTFHeader ends.
		/// </summary>
		private void WriteRTFHeader()
		{
			Output("{\\rtf1");
			PrettyLine();
		}


		/// <summary>
		/// Writes the brace matching WriteRTFHeader after an optional line break.
		/// </summary>
		private void CloseRTFHeader()
		{
			PrettyLine();
			Output("}");
		}

		/// <summary>
		/// A null entry writes nothing; otherwise its image and header go to WriteMetafileInfo.
		/// </summary>
		private void WritePicture(RichTextDocument.PictureTable.PictureEntry p)
		{
			if(p == null)
				return;

			WriteMetafileInfo(p.Image, p.Info);
		}

		/// <summary>
		/// Converts the image to metafile bytes and writes a {\pict} group: scaling, source size,
		/// goal size and mapping mode from the header, a CRLF, then the bytes as hex. A null image
		/// writes nothing; a failed conversion throws ApplicationException before any output, so no
		/// partial group is left.
		/// </summary>
		private void WriteMetafileInfo(Image metaImage, PictureHeader pi)
		{
			if(metaImage == null)
				return;

			byte[] rgbData = WmfConverter.UnmanagedWmfFromImage(metaImage, 8);

			if(rgbData == null)
				throw new System.ApplicationException("Error getting metafile image to bytes.");
           
			Output("{\\pict");
                
			Output("\\picscalex" + pi.scalex);
			Output("\\picscaley" + pi.scaley);
			Output("\\picw" + pi.width);
			Output("\\pich" + pi.height);
			Output("\\picwgoal" + pi.goalWidth);					
			Output("\\pichgoal" + pi.goalHeight);
			Output("\\wmetafile" + pi.mapMode);
			Output("\r\n");
			GenMetafileData(rgbData);
			Output("}");

		}

		/// <summary>
		/// Writes the bytes as uppercase hex, two digits per byte, in chunks of 64 bytes with no
		/// separator between chunks. Example: 130 bytes give chunks of 64, 64 and 2 bytes, 260 hex
		/// digits in all. Null or empty input throws.
		/// </summary>
		private void GenMetafileData(byte[] metafile)
        {
			if( metafile == null )
				throw new System.ArgumentNullException("data");

			if( metafile.Length == 0 )
				throw new System.ArgumentException("data length is <= 0");

			StringBuilder sb = new System.Text.StringBuilder(1 + 64*4);

			int remainder = metafile.Length;
			int metafileCount=0;
			int n=0;
			while( n < remainder )
			{
				// n steps by 64 per chunk while metafileCount indexes every byte, so the bound
				// n+q<remainder stops the last, shorter chunk.
				for ( int q=0; q<64 && n+q<remainder; q++ )
				{
					sb.AppendFormat("{0:X2}", metafile[metafileCount]);
					metafileCount ++;
				}
				Output(sb.ToString());
				sb.Length = 0;
				n+=64;
			}
		}

		/// <summary>
		/// Builds the complete row definition: \trowd and row properties from WriteRow, then one
		/// cell definition per cell. A hidden row returns a single space and defines nothing else.
		/// A hidden cell counts as covered by a vertical merge: its definition comes from the
		/// nearest row above whose grid entry in that column is MERGECELL and is written with
		/// \clvmrg. If no such row exists, the loop stops and the remaining cells get no
		/// definition.
		/// </summary>
		private string InitializeRowDefaults(ReportTable table, ReportTableRow currentRow, int iRow)
		{
            
            // if the row isn't visible return
            if(!currentRow.Visible)
                  return " ";

            StringBuilder strRTFCell = new StringBuilder();
              
            strRTFCell.Append(this.WriteRow(table, currentRow));
            int tc = currentRow.Cells.Count;
            for(int cc=0; cc<tc;cc++)
			{
				var currentCell = (TableCell2)currentRow.Cells[cc];
				bool fake = !((GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.ITableCell)currentCell).Visible;

				if(fake)
				{
                    int index = this.GetMergeCellRowIndex(iRow, cc);
                    if (index == -1) { break; }
                   
                    GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.ITableCell rtfCell = table.Rows[index].Cells[cc];
                    if (rtfCell == null) { break; }

                    // The covering cell's attributes are written, but with the current row and
                    // column indices.
                    strRTFCell.Append(this.WriteCell(table, rtfCell, iRow, cc, fake));
                    rtfCell = null;
				}
				else
				{
                    strRTFCell.Append(this.WriteCell(table, currentCell, iRow, cc, fake));
				}
            }
            // Resets the running cell edge so the next row starts from zero.
            _cellx = 0;

            return strRTFCell.ToString();
		}

		/// <summary>
		/// Converts row padding from inches to twips, e.g. 0.05 inch becomes 72. Top and left
		/// values of zero or less become 0 and right becomes 115, while bottom is written only when
		/// positive. Width and padding units are written with the code 3 throughout.
		/// </summary>
		private string WriteRow(ReportTable table, ReportTableRow row)
		{
            StringBuilder b = new StringBuilder();
            b.Append("\\trowd");
			int ptop = (int)(row.CellPadding.Top.Value * TWIPS_PER_INCH);
			if( ptop <= 0 )
				ptop = DEFAULT_CELLMARGINS_TL;
			int pleft = (int)(row.CellPadding.Left.Value * TWIPS_PER_INCH);
			if( pleft <= 0 )
				pleft = DEFAULT_CELLMARGINS_TL;
			int pright = (int)(row.CellPadding.Right.Value * TWIPS_PER_INCH);
			if( pright <= 0 )
				pright = DEFAULT_CELLMARGINS_R;

            int pbottom = (int)(row.CellPadding.Bottom.Value * TWIPS_PER_INCH);

			_trgapH = (pleft + pright) / 2;
            b.Append("\\trgaph"+row.TableRowInfo.m_columnGap);
            b.Append("\\trkeep");

			// Height converts the same way: 0.25 inch gives 360 twips and writes \trrh360, while
			// 0.2 inch gives 288 and writes no height.
			_rowH = (int)(row.Height * TWIPS_PER_INCH);
			if( _rowH > DEFAULT_ROW_H )
                b.Append("\\trrh" + _rowH);

			b.Append("\\trftsWidth" + 3);
			b.Append("\\tableWidthUnit" + 3);
            b.Append("\\tableWidthValue" + (int)(table.RealWidth.Value * TWIPS_PER_INCH));

			// force the table borders
			b.Append(this.GetBorderInfo(BorderSide.Top, row.Border,false));
			b.Append(this.GetBorderInfo(BorderSide.Left, row.Border,false));
			b.Append(this.GetBorderInfo(BorderSide.Bottom, row.Border,false));
			b.Append(this.GetBorderInfo(BorderSide.Right, row.Border,false));
			b.Append("\\trpaddl" + pleft);
			b.Append("\\trpaddt" + ptop);
			if (pbottom > 0)
				b.Append("\\trpaddb" + pbottom);
			b.Append("\\trpaddr" + pright);
			b.Append("\\trpaddfl" + 3);
			b.Append("\\trpaddft" + 3);
			if (pbottom > 0)
				b.Append("\\trpaddfb" + 3);
			b.Append("\\trpaddfr" + 3);

			// Cell spacing for each side is written only when the table's CellSpacing is nonzero,
			// though the values come from the row.
			if (table.Attributes.CellSpacing.Value != 0)
			{
				b.Append("\\trspdt" + (int)(row.CellSpacing.Top.Value * TWIPS_PER_INCH));
				b.Append("\\trspdl" + (int)(row.CellSpacing.Left.Value * TWIPS_PER_INCH));
				b.Append("\\trspdb" + (int)(row.CellSpacing.Bottom.Value * TWIPS_PER_INCH));
				b.Append("\\trspdr" + (int)(row.CellSpacing.Right.Value * TWIPS_PER_INCH));

				b.Append("\\trspdft" + 3);
				b.Append("\\trspdfl" + 3);
				b.Append("\\trspdfb" + 3);
				b.Append("\\trspdfr" + 3);
			}

            return b.ToString();
		}

		/// <summary>
		/// Returns the definition of one cell: merge flag, vertical alignment, borders, padding,
		/// background and right edge. A real cell whose grid entry is MERGECELL writes \clvmgf to
		/// start a vertical merge, and a call with fake true writes \clvmrg to continue one.
		/// </summary>
		private string WriteCell(ReportTable table, GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.ITableCell currentCell, int iRow, int iCol, bool fake)
		{
            StringBuilder b = new StringBuilder();
			if( _rowColspans[iRow, iCol] == MERGECELL && !fake)
			{
				b.Append("\\clvmgf");
			}
			if( fake )
                b.Append("\\clvmrg");
            
			b.Append("\\clvertal");
            // Near, Center and Far map to top, center and bottom, and any other value falls back
            // to top.
            switch (currentCell.Attributes.VAlign)
			{
				case GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.CellAlignmentTypes.Near:
                    b.Append("t");
					break;
				case GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.CellAlignmentTypes.Center:
                    b.Append("c");
					break;
				case GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.CellAlignmentTypes.Far:
                    b.Append("b");
					break;
				default:
                    b.Append("t");
					break;
			}

			b.Append("\\cltxlrtb");
			b.Append(this.GetBorderInfo(BorderSide.Top, currentCell.Attributes.Border,true));
			b.Append(this.GetBorderInfo(BorderSide.Left, currentCell.Attributes.Border,true));
			b.Append(this.GetBorderInfo(BorderSide.Bottom, currentCell.Attributes.Border,true));
			b.Append(this.GetBorderInfo(BorderSide.Right, currentCell.Attributes.Border,true));

			int ptop = (int)(currentCell.Attributes.Padding.Top.Value * TWIPS_PER_INCH);
			if( ptop <= 0 )
				ptop = DEFAULT_CELLMARGINS_TL;
			int pleft = (int)(currentCell.Attributes.Padding.Left.Value * TWIPS_PER_INCH);
			if( pleft <= 0 )
				pleft = DEFAULT_CELLMARGINS_TL;
			int pright = (int)(currentCell.Attributes.Padding.Right.Value * TWIPS_PER_INCH);
			if( pright <= 0 )
				pright = DEFAULT_CELLMARGINS_R;

			int pbottom = (int)(currentCell.Attributes.Padding.Bottom.Value * TWIPS_PER_INCH);
			// Word reads \clpadl as the top padding and \clpadt as the left padding
			b.Append("\\clpadl" + ptop);
			b.Append("\\clpadt" + pleft);
			if (pbottom > 0)
				b.Append("\\clpadb" + (int)(currentCell.Attributes.Padding.Bottom.Value * TWIPS_PER_INCH));
			b.Append("\\clpadr" + pright);

			b.Append("\\clpadfl" + 3);
			b.Append("\\clpadft" + 3);
			if (pbottom > 0)
				b.Append("\\clpadfb" + 3);
			b.Append("\\clpadfr" + 3);

            // The background is written as an index into the color table; a color not found there
            // gives -1 and no \clcbpat.
            if (((TableCell2)currentCell).BackColor != Color.Transparent || ((TableCell2)currentCell).BackColor != Color.Empty)
            {
                int cIndex = this.GetColorIndex(((TableCell2)currentCell).BackColor);
                if (cIndex != -1)
                    b.Append("\\clcbpat" + cIndex);
              
            }

		    // For HTML tables the right edge grows by each cell's width plus its left and right
		    // border widths, times 1440; a zero width uses MinWidth instead. Example: widths 1.0
		    // and 1.5 with no borders give \cellx1440 then \cellx3600. Other tables, and cells
		    // with empty bounds, take xWidth directly as the edge.
		    if (currentCell.Bounds != RectangleF.Empty)
            {
                if (table.IsHTMLTable)
                {
                    // Getting the width of the currentCell borders
                    var cellWidth = ((TableCell2)currentCell).BorderWidth.Left + ((TableCell2)currentCell).BorderWidth.Right;
                    if (cellWidth <= 0)
                        cellWidth = 0;
                    // Multiplying by 1440 to get the value in Twips
                    if (currentCell.Bounds.Width != 0)
                    _cellx += (int)((cellWidth + currentCell.Bounds.Width) * TWIPS_PER_INCH);
                    else _cellx += (int)((cellWidth + ((GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.IInternalTableCell)currentCell).MinWidth) * TWIPS_PER_INCH);

                }
                else
                {
                    _cellx = ((TableCell2)currentCell).TableCellInfo.xWidth;
                }
            }
		    else
                _cellx = ((TableCell2)currentCell).TableCellInfo.xWidth;

			b.Append("\\cellx"+_cellx);
            return b.ToString();
        }

		/// <summary>
		/// \row ends the row; WriteContent writes it after the repeated row definition at the
		/// row-end character.
		/// </summary>
		private void EndTableRow()
		{
			Output("\\row");
		}

		/// <summary>
		/// The trailing space delimits the \cell control word from whatever text follows.
		/// </summary>
		private void EndTableCell()
		{
			Output("\\cell ");
		}

		/// <summary>
		/// Builds one border for a row side (\trbrdr) or cell side (\clbrdr), followed by the side
		/// letter t, l, b or r. A side with style None writes only \brdrtbl and returns. Any other
		/// style adds the width from GetRtfBorderWidth, then \brdrcf with the color's index when it
		/// is in the color table, then a space.
		/// </summary>
		private string GetBorderInfo(BorderSide a, GrapeCity.ActiveReports.Border b, bool isCell)
		{
            StringBuilder builder=new StringBuilder();
			if(isCell)
                builder.Append("\\clbrdr");
			else
                builder.Append("\\trbrdr");

            int bw = 0;
			GrapeCity.ActiveReports.BorderLineStyle border = GrapeCity.ActiveReports.BorderLineStyle.None;
			Color color = Color.Black;
		
                       GrapeCity.ActiveReports.Border.BorderMargins ep = b.MarginsInPoints(1f, 96f, 96f);
			switch(a)
			{
				case BorderSide.Top:
					builder.Append("t");
                    border = b.TopStyle;
                    color = b.TopColor;
                    // The side's margin is multiplied by 20 twips per point and halved before
                    // mapping: a margin of 4 gives 40, which GetRtfBorderWidth turns into 45.
                    bw = GetRtfBorderWidth(ep.Top * TWIPS_PER_POINT / 2);
					break;
				case BorderSide.Left:
                    builder.Append("l");
                    border = b.LeftStyle;
                    color = b.LeftColor;
                    bw = GetRtfBorderWidth(ep.Left * TWIPS_PER_POINT / 2);
					break;
				case BorderSide.Bottom:
                    builder.Append("b");
                    border = b.BottomStyle;
                    color = b.BottomColor;
                    bw = GetRtfBorderWidth(ep.Bottom * TWIPS_PER_POINT / 2);
					break;
				case BorderSide.Right:
                    builder.Append("r");
                    border = b.RightStyle;
                    color = b.RightColor;
                    bw = GetRtfBorderWidth(ep.Right * TWIPS_PER_POINT / 2);
					break;				
				default:
					break;
			}

			if((byte)border == (byte)GrapeCity.ActiveReports.BorderLineStyle.None)
			{
                builder.Append(GetBorderStyle(border));
                return builder.ToString();
			}

            builder.Append(GetBorderStyle(border));
            builder.Append("\\brdrw" + bw);
        
            int cIndex = this.GetColorIndex(color);
            if (cIndex != -1)
                builder.Append("\\brdrcf" + cIndex);

			builder.Append(" ");

            return builder.ToString();
		}

		/// <summary>
		/// Only 10, 30 and 40 are treated as distinct widths (40 maps to 45); every other value,
		/// including 20, becomes 10.
		/// </summary>
		private int GetRtfBorderWidth(int border)
		{
			switch (border)
			{
				case 10:
					return 10;
				case 30:
					return 30;
				case 40:
					return 45;
				default:
					return 10;
			}
		}

		/// <summary>
		/// Maps each border style to an RTF border keyword. None gives \brdrtbl, and several thick,
		/// dash-dot and dot variants fall back to a single solid line, \brdrs.
		/// </summary>
		private static string GetBorderStyle(GrapeCity.ActiveReports.BorderLineStyle style)
		{
            switch (style)
			{
				case GrapeCity.ActiveReports.BorderLineStyle.None:					
                    return "\\brdrtbl";			
                case GrapeCity.ActiveReports.BorderLineStyle.Solid:					
                    return "\\brdrs" ;		
                case GrapeCity.ActiveReports.BorderLineStyle.ThickSolid:				
                    return "\\brdrs" ;		
                case GrapeCity.ActiveReports.BorderLineStyle.ExtraThickSolid:			
                    return "\\brdrs" ;	
                case GrapeCity.ActiveReports.BorderLineStyle.Dash:					
                    return "\\brdrdashsm" ;		
                case GrapeCity.ActiveReports.BorderLineStyle.DashDot:				
                    return "\\brdrdashd" ;		
                case GrapeCity.ActiveReports.BorderLineStyle.DashDotDot:				
                    return "\\brdrdashdd" ;	
                case GrapeCity.ActiveReports.BorderLineStyle.ThickDash:				
                    return "\\brdrdash" ;	
                case GrapeCity.ActiveReports.BorderLineStyle.ThickDashDot:			
                    return "\\brdrs" ;
                case GrapeCity.ActiveReports.BorderLineStyle.ThickDashDotDot:			
                    return "\\brdrs" ;	
                case GrapeCity.ActiveReports.BorderLineStyle.Dot:					
                    return "\\brdrdot" ;	
                case GrapeCity.ActiveReports.BorderLineStyle.ThickDot:				
                    return "\\brdrs" ;
                case GrapeCity.ActiveReports.BorderLineStyle.Double:					
                    return "\\brdrdb" ;	
                case GrapeCity.ActiveReports.BorderLineStyle.ThickDouble:			
                    return "\\brdrth" ;
				default:										
                    return "\\brdrs" ;
			}
		}

		/// <summary>
		/// Rebuilds the merge grid for a table, sized to the row count by the largest cell count of
		/// any row, and computes row spans first when the table reports them as not yet computed.
		/// Each cell with RowSpan above 1 marks its own entry MERGECELL and the entries below it
		/// FAKECELL, stopping at the last row. Example: a cell at row 0, column 2 with RowSpan 3
		/// sets [0,2] to MERGECELL and [1,2] and [2,2] to FAKECELL. A table with no rows returns
		/// before the grid is replaced.
		/// </summary>
		private void InitializeRowColumnCount(ReportTable table)
		{
			int rows = table.Rows.Count;

			if(rows <= 0)
				return;

            // Generate in case table rows weren't modified after creating the RTF Table
            if (!table.m_bRowColSpanComputed)
                table.ComputeRowColSpans();

			// Find the max column count
			int cols = 0;
			for(int r=0;r<rows;r++)
				if( cols < table.Rows[r].Cells.Count )
					cols = table.Rows[r].Cells.Count;
			

			// Create & size the array
			_rowColspans = new int[rows, cols];

			// for each table row, for each table cell, if it's rowspan > 1, update entries to MERGECELL
			// for the real cell and FAKECELL for the fake ones.
			rows = table.Rows.Count;
			for(int rs=0;rs<rows;rs++)
			{
				var r = (GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.Row)table.Rows[rs];
				int tCount = r.Cells.Count;
				for(int cs=0; cs<tCount; cs++)
				{
					GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.ITableCell c = r.Cells[cs];
					if( c.Attributes.RowSpan > 1 )
					{
						// update the mergecell array for fake cells
						for(int i=1; i<c.Attributes.RowSpan; i++)
						{
							if((rs+i) < _rowColspans.GetLength(0))
							{
								this._rowColspans.SetValue(MERGECELL, rs, cs);
								this._rowColspans.SetValue(FAKECELL, i+rs, cs);
							}
						}
					}
				}
			}
        }

        /// <summary>
        /// Returns the position of the first color entry with the same ARGB value, or -1; it
        /// matches the index WriteRTFTables wrote, since both read the document's colors in the
        /// same order.
        /// </summary>
        private int GetColorIndex(Color clr)
        {
            int nColors = m_doc.ColorCount;
            for (int c = 0; c < nColors; c++)
            {
                if (m_doc.GetColor(c).ToArgb() == clr.ToArgb())
                    return c;
            }

            return -1;
        }

        /// <summary>
        /// Searches upward from the row above rowIndex for the nearest MERGECELL in the column and
        /// returns that row, or -1 when there is none, as always for row 0.
        /// </summary>
        private int GetMergeCellRowIndex(int rowIndex, int columnIndex)
        {
            for (int r = rowIndex - 1; r >= 0; r--)
            {
                if (this._rowColspans[r, columnIndex] == MERGECELL)
                    return r;
            }

            return -1;
        }

		/// <summary>
		/// Characters below 256 are written literally, with a backslash added before {, } and \ so
		/// they are not read as RTF syntax; characters at 256 or above go to OutputNonAscChar.
		/// </summary>
		private void OutputString(char c, int cp)
		{
			int n = c;
			if( n < 256 )
			{
				if(n=='{' || n=='}' || n=='\\')
					Output('\\');
				Output(c);
				return;
			}
			if( n >= 256)
				OutputNonAscChar(c, cp);
		}
		
		private void OutputNonAscChar(char ch, int cp)
		{
			System.Text.Encoding enc = System.Text.Encoding.GetEncoding(cp);
			if( !enc.IsSingleByte )
			{
				byte[] bytes = enc.GetBytes(new char[1]{ch});
				if (bytes.Length >= 1 && bytes[0] != '?')
				{
					foreach(System.Byte b in bytes)
					{
						Output(String.Format("\\'{0:x2}",b));
					}
				}
				else
				{
					int x = ch;
					// use the RTF unicode escape
					Output(String.Concat("\\u", x.ToString(), "?"));
				}
			}
			else
			{
				// use the RTF unicode escape
				int x = ch;
				Output(String.Concat("\\u", x.ToString(), "?"));
			}
		}

		#region Private variables
		/// <summary>
		/// Markers that decide whether a finished paragraph writes \par; WriteContent pushes two at
		/// table start, removes one at table end and one at the next paragraph end.
		/// </summary>
		private readonly Stack tblStack = new Stack();
		#endregion

        /// <summary>
        /// Selects which side of a Border GetBorderInfo reads and which side letter it writes.
        /// </summary>
        private enum BorderSide
        {
            Top = 0,
            Left = 1,
            Bottom = 2,
            Right = 3
        }
        /// <summary>
        /// Kind and position of the last tab stop WriteParagraphDiff wrote; WriteContent clears
        /// them at its start and writes them again for tabs in paragraphs without their own stops.
        /// </summary>
        private byte? _lastTabKind;
        private short? _lastTabPosition;
    }
}
