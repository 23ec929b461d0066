/*
 * Holds one rich-text document in memory: the characters in a CharBuffer, plus parallel structures
 * indexed by character position (paragraph list, text runs carrying formatting modifiers,
 * pictures, tables, fields), and font, color and hyperlink tables that those modifiers point into
 * by index. RTF and HTML decoders fill it through the External* methods. These insert at the
 * cursor m_curPos and shift every parallel structure so positions stay aligned. A character format
 * staged by SyncCharFormat is applied to the next inserted text. Output is produced lazily: RTF is
 * encoded on first request and cached, and layout is rebuilt by a RichTextFormatter only when
 * content or width changed. Every mutation must therefore go through ResetCachedData or set
 * m_bNeedFormatting.
 */
using System.Collections.Generic;
using System.Drawing;
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Utility;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.SectionReportModel.RichTextBox;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Win.Internal
{
    internal class RichTextDocument : IRichTextTarget, IRichText, IDisposable, IRichTextRenderer
    {
        /// <summary>
        /// Defaults to true; changing it through Multiline forces a reformat, and its value is
        /// passed to the formatter as the multiline switch.
        /// </summary>
        private bool m_bMultiline = true;

        // fields support
        private IList<FieldEntry> m_fields;
        /// <summary>
        /// Handed to the HTML decoder in the Html setter only; LoadHtmlStream does not pass it on.
        /// </summary>
        public ResourceLocator ResourceLocator { get; set; }

        // for html rendering
        private string m_htmlText;

        /// <summary>
        /// Null until the first ExternalMergeFont call creates it, so readers of the font table
        /// must handle null; character formats refer to entries by position.
        /// </summary>
        private List<FontInfo2> m_fontTable;
        /// <summary>
        /// Colors stored as ARGB integers; character formats hold an index into this list, and
        /// ExternalMergeColor keeps entries unique.
        /// </summary>
        private IList<int> m_colors;
        /// <summary>
        /// Created once and then reused: reinitialising cleans it up, disposing its images, rather
        /// than replacing it.
        /// </summary>
        private PictureTable m_pictureTable;
        /// <summary>
        /// Hyperlink targets; AddHyperlink deduplicates them and character formats refer to them by
        /// index.
        /// </summary>
        private IList<string> m_hyperlinks;
        /// <summary>
        /// The raw characters, including marker characters for paragraph ends, pictures and table
        /// structure.
        /// </summary>
        private CharBuffer m_text;
        private StyleSheet2 m_styleSheet;
        /// <summary>
        /// Width used for the last layout; ReformatOnDemand compares against it to decide whether
        /// the cached layout still fits.
        /// </summary>
        private float m_prevFormatWidth;
        /// <summary>
        /// Set by every content change; cleared only after ReformatOnDemand has rebuilt the layout.
        /// </summary>
        private bool m_bNeedFormatting = false;
        /// <summary>
        /// Tables in the document; they are laid out before text formatting and shifted by
        /// ReplaceField.
        /// </summary>
        private TableList m_TableList = new TableList();

        /// <summary>
        /// Layout built from the current content; it is replaced on each reformat and is null until
        /// the first one.
        /// </summary>
        private RichTextFormatter m_formatter;
        /// <summary>
        /// Width used when HTML is decoded and laid out right after loading.
        /// </summary>
        public float RTBWidth { get; set; }

        /// <summary>
        /// True when SyncCharFormat has staged modifiers in m_selMod that the next insertion must
        /// apply; each insert path clears it after applying them.
        /// </summary>
        private bool m_bCharFormatPending;
        /// <summary>
        /// Character-set value used for the Symbol font entry; GetCodePage also matches it.
        /// </summary>
        private const int SYMBOL_CHARSET = 2;
        /// <summary>
        /// Character format currently in effect at the cursor; SyncCharFormat diffs new formats
        /// against it.
        /// </summary>
        private CharacterProperties m_selCharFormat;
        /// <summary>
        /// Modifiers staged for the next insertion; insert methods clear it once they have been
        /// applied to the text runs.
        /// </summary>
        private SprmBuffer m_selMod;

        // used to store all the text runs, containing all the formatting information
        private TextRunList m_textRuns;
        /// <summary>
        /// Paragraph entries; each records its end character position, style index and paragraph
        /// modifiers.
        /// </summary>
        private ParagraphPropertyList m_papList;

        /// <summary>
        /// Set by Render and cleared by RenderToPage; it is copied into the table list only at the
        /// next reformat.
        /// </summary>
        private bool m_isDesignTime = false;
        /// <summary>
        /// Makes UpdateRtfFields run its substitution only once per loaded document.
        /// </summary>
        private bool _fieldsUpdated = false;

        /// <summary>
        /// Insertion cursor used by the parameterless External* methods; each insert advances it
        /// past what it wrote.
        /// </summary>
        private int m_curPos;

        /// <summary>
        /// Encoded RTF, or null when it must be re-encoded; the RTF setter stores the incoming
        /// string here directly.
        /// </summary>
        private string m_cachedRTF;
        /// <summary>
        /// Page size, margins and tab width in twips, later read by the RTF encoder.
        /// </summary>
        private DocumentProperties m_dop;

        public bool EnableFields { get; set; }

        /// <summary>
        /// The style table built here is replaced when InitializeDocumentProperties creates a new
        /// StyleSheet2, which is then built again. Fields are disabled until a caller sets
        /// EnableFields.
        /// </summary>
        public RichTextDocument()
        {
            m_cachedRTF = null;
            m_styleSheet = new StyleSheet2();
            m_styleSheet.BuildStandardStyleTable();
            InitializeDocumentProperties();
            EnableFields = false;
        }

        /// <summary>
        /// Resets the document to one empty paragraph. The defaults are in twips (1440 per inch):
        /// 12240 x 15840 is an 8.5 x 11 inch page, 1800 is a 1.25 inch side margin, 1440 is a 1
        /// inch top or bottom margin, and 720 is a 0.5 inch default tab. The field list is not
        /// touched here.
        /// </summary>
        private void InitializeDocumentProperties()
        {
            m_dop = new DocumentProperties();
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
            m_text = new CharBuffer();
            m_selMod = new SprmBuffer();
            // Cleanup disposes the images of the existing pictures, so pictures shared with a
            // clone must not be cleaned twice.
            if (m_pictureTable != null)
                m_pictureTable.Cleanup();
            else
                m_pictureTable = new PictureTable();
            m_styleSheet.BuildStandardStyleTable();
            m_selCharFormat = new CharacterProperties();
            // The selection format starts as the character format of style 0, so the first
            // insertion with no SyncCharFormat call has nothing pending.
            m_styleSheet[0].m_pap.m_chp.CopyTo(m_selCharFormat);
            m_fontTable = null;
            m_colors = new List<int>();
            m_curPos = 0;
            m_bCharFormatPending = false;
            m_prevFormatWidth = 0;
            m_formatter = null;
            m_Table = null;
            // The table list is cleared in place rather than recreated, so any reference to it
            // held elsewhere stays valid.
            if(m_TableList != null)
                m_TableList.Clear();
            else
                m_TableList = new TableList();
            // Creates the single initial paragraph with style 0 and no modifiers, so paragraph
            // lookups always find an entry.
            m_papList.InsertParagraph(0, 0, null);
            _fieldsUpdated = false;
            m_hyperlinks = new List<string>();
        }

        public int GetFieldsCount()
        {
            // Returns 0 when PrepareFields has not run, or returned early because fields were
            // disabled.
            return m_fields?.Count ?? 0;
        }

        public void Clear()
        {
            // Resets content first; ResetCachedData then drops the cached RTF and marks the layout
            // as stale.
            InitializeDocumentProperties();
            ResetCachedData();
        }

        public void LoadFile(Stream s)
        {
            // The decoder drives this object through IRichTextTarget. Fields are then scanned on
            // the final text, and the RTF cache is rebuilt eagerly from the decoded content rather
            // than kept as the input bytes.
            RtfDecoder reader = new RtfDecoder();
            reader.Decode(s, (IRichTextTarget)this);
            PrepareFields();
            ResetCachedData();
            EnsureRtfIsCached();
        }

        public void LoadHtmlStream(Stream s, System.Text.Encoding encoding)
        {
            // The decoder is disposed before layout. Its HtmlText is kept so the Html getter can
            // return the source markup.
            using (HtmlDecoder htmlReader = new HtmlDecoder(s, encoding))
            {
                htmlReader.Decode(this, RTBWidth);
                m_htmlText = htmlReader.HtmlText;
            }
            // Lays the content out at RTBWidth right after decoding. ResetCachedData below marks
            // it stale again, so the next render formats once more.
            ReformatOnDemand(RTBWidth);
            PrepareFields();
            ResetCachedData();
            EnsureRtfIsCached();
        }

        /// <summary>
        /// Encodes only when no cache exists and there is text. An empty document therefore leaves
        /// the cache null, and RTF returns "".
        /// </summary>
        private void EnsureRtfIsCached()
        {
            if (m_cachedRTF == null)
            {
                if (m_text.Length > 0)
                {
                    RtfEncoder rtfWriter = new RtfEncoder();
                    rtfWriter.Encode(out m_cachedRTF, this);
                    if(m_cachedRTF != null)
                    {
                        // Picture placeholders are stored as '\0' in the text, so nulls are turned
                        // into spaces in the encoded string, and the literal sequence ` \\t
                        // "_blank"` is removed.
                        m_cachedRTF = m_cachedRTF.Replace('\0', ' ');
                        m_cachedRTF = m_cachedRTF.Replace(" \\\\t \"_blank\"", "");
                    }
                }
            }
        }

        private void ResetCachedData()
        {
            m_bNeedFormatting = true;
            m_cachedRTF = null;
        }

        /// <summary>
        /// The getter encodes on demand. The setter keeps the given string, with the same '\0' and
        /// ` \\t "_blank"` substitutions, as the cache instead of re-encoding, then decodes it into
        /// this document and rescans fields.
        /// </summary>
        public string RTF
        {
            get
            {
                EnsureRtfIsCached();
                return m_cachedRTF ?? "";
            } // get

            set
            { 
                m_htmlText = null;
                m_cachedRTF = value;
                if(m_cachedRTF != null)
                {
                    m_cachedRTF = m_cachedRTF.Replace('\0', ' ');
                    m_cachedRTF = m_cachedRTF.Replace(" \\\\t \"_blank\"", "");
                }
                
                RtfDecoder reader = new RtfDecoder();
                reader.Decode(value, (IRichTextTarget)this);
                PrepareFields();
            } // set
        } // prop RTF 

        /// <summary>
        /// Returns the markup from the last HTML load, or "" after content was set as RTF or plain
        /// text, which clear it.
        /// </summary>
        public string Html
        {
            get
            {
                if (m_htmlText != null)
                    return m_htmlText;
                return "";
            } // get

            set
            {
                // Unlike LoadHtmlStream, this path passes ResourceLocator to the decoder before
                // decoding.
                using (HtmlDecoder htmlReader = new HtmlDecoder(value))
                {
                    htmlReader.ResourceLocator = ResourceLocator;
                    htmlReader.Decode(this, RTBWidth);
                    m_htmlText = htmlReader.HtmlText;
                }
                ReformatOnDemand(RTBWidth);
                ResetCachedData();
                PrepareFields();
            } // set
        } // prop Html

        /// <summary>
        /// Stages a character format for the next insertion. Only properties that differ from
        /// m_selCharFormat are written to m_selMod, and if any differ, cf becomes the new selection
        /// format. Equal formats return early and leave any earlier pending state untouched.
        /// m_selMod is cleared first, so only the differences from this call remain staged.
        /// </summary>
        public void SyncCharFormat(CharacterProperties cf)
        {
            if (cf.Compare(m_selCharFormat) == 0)
                return;

            m_selMod.Clear();

            if (cf.backColor != m_selCharFormat.backColor)
                m_selMod.SetBackColor(cf.backColor);

            if (cf.bBold != m_selCharFormat.bBold)
                m_selMod.SetBold(cf.bBold);

            if (cf.bCaps != m_selCharFormat.bCaps)
                m_selMod.SetCaps(cf.bCaps);

            if (cf.bHidden != m_selCharFormat.bHidden)
                m_selMod.SetHidden(cf.bHidden);

            if (cf.bItalic != m_selCharFormat.bItalic)
                m_selMod.SetItalic(cf.bItalic);

            if (cf.bProtect != m_selCharFormat.bProtect)
                m_selMod.SetProtect(cf.bProtect);

            if (cf.bRMarkDel != m_selCharFormat.bRMarkDel)
                m_selMod.SetRevDeleted(cf.bRMarkDel);

            if (cf.bStrike != m_selCharFormat.bStrike)
                m_selMod.SetStrike(cf.bStrike);

            if (cf.fontSizeH != m_selCharFormat.fontSizeH)
                m_selMod.SetFontSize(cf.fontSizeH);

            // fSpec is numeric here but is stored in the modifier as a flag; any non-zero value
            // becomes true.
            if (cf.fSpec != m_selCharFormat.fSpec)
                m_selMod.SetFSpec(cf.fSpec != 0);

            if (cf.iFontIndex != m_selCharFormat.iFontIndex)
                m_selMod.SetFontIndex(cf.iFontIndex);

            if (cf.supersubscript != m_selCharFormat.supersubscript)
                m_selMod.SetSupersubscript((byte)cf.supersubscript);

            if (cf.textColor != m_selCharFormat.textColor)
                m_selMod.SetTextColor(cf.textColor);

            if (cf.underlineStyle != m_selCharFormat.underlineStyle)
                m_selMod.SetUnderlineStyle((byte)cf.underlineStyle);

            if (cf.vPosition != m_selCharFormat.vPosition)
                m_selMod.SetVPosition((short)cf.vPosition);

            if (cf.hrefIndex != m_selCharFormat.hrefIndex)
                m_selMod.SetHyperlink(cf.hrefIndex);

            // Pending only when at least one property differed, which keeps unchanged formats from
            // splitting text runs.
            m_bCharFormatPending = (m_selMod.Length != 0);

            if (m_bCharFormatPending)
                cf.CopyTo(m_selCharFormat);
        }

        /// <summary>
        /// Assigns pf's style to the paragraph at the cursor, then stores as paragraph modifiers
        /// only the properties where pf differs from that style. Tabs are compared separately and
        /// go through SetTabChange.
        /// </summary>
        public void SyncParaFormat(ParagraphProperties pf)
        {
            ParagraphPropertyList.ParagraphEntry pap = m_papList.GetPap(m_curPos);
            pap.m_styleIndex = pf.styleIndex;

            // The comparison baseline is the style's paragraph format, not the paragraph's current
            // modifiers, so the stored modifiers describe pf relative to its style.
            ParagraphProperties oldParaFormat = m_styleSheet[pap.m_styleIndex].m_pap;

            SprmBuffer papMod = new SprmBuffer();
            bool diffFormat = false;

            if (pf.dxaLeft != oldParaFormat.dxaLeft)
            {
                papMod.SetIndent((short)pf.dxaLeft);
                diffFormat = true;
            }
            if (pf.dxaRight != oldParaFormat.dxaRight)
            {
                papMod.SetRightIndent((short)pf.dxaRight);
                diffFormat = true;
            }
            if (pf.dxaFirst != oldParaFormat.dxaFirst)
            {
                papMod.SetHangIndent((short)pf.dxaFirst);
                diffFormat = true;
            }
            if (pf.dyaAfter != oldParaFormat.dyaAfter)
            {
                papMod.SetParaSpaceAfter((ushort)pf.dyaAfter);
                diffFormat = true;
            }
            if (pf.dyaBefore != oldParaFormat.dyaBefore)
            {
                papMod.SetParaSpaceBefore((ushort)pf.dyaBefore);
                diffFormat = true;
            }
            if (pf.jc != oldParaFormat.jc)
            {
                papMod.SetJustify(pf.jc);
                diffFormat = true;
            }
            if (pf.nowordbreak != oldParaFormat.nowordbreak)
            {
                papMod.SetWordBreak(!pf.nowordbreak);
                diffFormat = true;
            }
            if (pf.nowordwrap != oldParaFormat.nowordwrap)
            {
                papMod.SetWordWrap(!pf.nowordwrap);
                diffFormat = true;
            }
            if (pf.overflowpunc != oldParaFormat.overflowpunc)
            {
                papMod.SetOverflowPunc(pf.overflowpunc);
                diffFormat = true;
            }
            // Line spacing is compared by reference, so an equal but distinct object still counts
            // as a change and is written.
            if (!ReferenceEquals(pf.lineSpacing, oldParaFormat.lineSpacing))
            {
                papMod.SetLineSpace(pf.lineSpacing);
                diffFormat = true;
            }
            if (pf.righttoleft != oldParaFormat.righttoleft)
            {
                papMod.SetRightToLeft(pf.righttoleft);
                diffFormat = true;
            }
            if (pf.language != oldParaFormat.language)
            {
                papMod.SetLanguage((short)pf.language);
                diffFormat = true;
            }

            SyncBulletFormat(pf.m_bulletFormat, oldParaFormat.m_bulletFormat, papMod, ref diffFormat);

            if (diffFormat)
                m_papList.SetFormat(m_curPos, 1, papMod);

            bool tabChange = false;

            // Tabs count as changed when exactly one side is null, when the counts differ, or at
            // the first stop that differs, compared in order.
            if (pf.tabDesc != null || oldParaFormat.tabDesc != null)
            {
                if (pf.tabDesc == null || oldParaFormat.tabDesc == null ||
                    pf.tabDesc.Count != oldParaFormat.tabDesc.Count)
                    tabChange = true;
                else
                {
                    for (int i = 0; i < pf.tabDesc.Count; i++)
                    {
                        if (oldParaFormat.tabDesc[i] != pf.tabDesc[i])
                        {
                            tabChange = true;
                            break;
                        }
                    }
                }
            }

            if (tabChange)
                m_papList.SetTabChange(oldParaFormat, m_curPos, pf.dxTab, pf.tabDesc);
        }

        /// <summary>
        /// Adds numbering and bullet differences between pfribullet and oldbullet to pap, and
        /// raises diffFormat when anything was added. The caller then writes all paragraph
        /// modifiers in a single SetFormat call.
        /// </summary>
        internal void SyncBulletFormat(ParagraphNumbering pfribullet, ParagraphNumbering oldbullet, SprmBuffer pap, ref bool diffFormat)
        {
            if (pfribullet.pn != oldbullet.pn)
            {
                pap.SetPnStatus(pfribullet.pn);
                diffFormat = true;
            }
            if (pfribullet.pnlevel != oldbullet.pnlevel)
            {
                pap.SetPnLevel((short)pfribullet.pnlevel);
                diffFormat = true;
            }
            if (pfribullet.pnnumbering != oldbullet.pnnumbering)
            {
                pap.SetPnNumberingStyle((short)pfribullet.pnnumbering);
                diffFormat = true;
            }
            if (pfribullet.m_pn_chp.iFontIndex != oldbullet.m_pn_chp.iFontIndex)
            {
                pap.SetPnFontIndex(pfribullet.m_pn_chp.iFontIndex);
                diffFormat = true;
            }
            if (pfribullet.m_pn_chp.fontSizeH != oldbullet.m_pn_chp.fontSizeH)
            {
                pap.SetPnFontSize(pfribullet.m_pn_chp.fontSizeH);
                diffFormat = true;
            }
            if (pfribullet.pnindent != oldbullet.pnindent)
            {
                pap.SetPnIndent((short)pfribullet.pnindent);
                diffFormat = true;
            }
            if (pfribullet.pnstart != oldbullet.pnstart)
            {
                pap.SetPnStart((short)pfribullet.pnstart);
                diffFormat = true;
            }
            if (pfribullet.pntxtb != oldbullet.pntxtb)
            {
                // Numbering text is stored as UTF-16 bytes behind one length byte that holds the
                // byte count. For example "1." becomes 4 bytes plus the prefix 4. Strings longer
                // than 127 characters exceed what the byte can count.
                byte[] pnTextb = Encoding.Unicode.GetBytes(pfribullet.pntxtb);
                byte[] pnTextbWlen = new byte[pnTextb.Length + 1];
                pnTextbWlen[0] = (byte)pnTextb.Length;
                pnTextb.CopyTo(pnTextbWlen, 1);
                pap.SetPnTextb(pnTextbWlen);
                diffFormat = true;
            }
            if (pfribullet.pntxta != oldbullet.pntxta)
            {
                byte[] pnTexta = Encoding.Unicode.GetBytes(pfribullet.pntxta);
                byte[] pnTextaWlen = new byte[pnTexta.Length + 1];
                pnTextaWlen[0] = (byte)pnTexta.Length;
                pnTexta.CopyTo(pnTextaWlen, 1);
                pap.SetPnTexta(pnTextaWlen);
                diffFormat = true;
            }
            if (pfribullet.pntext != oldbullet.pntext)
            {
                byte[] pnText = Encoding.Unicode.GetBytes(pfribullet.pntext);
                byte[] pnTextWlen = new byte[pnText.Length + 1];
                pnTextWlen[0] = (byte)pnText.Length;
                pnText.CopyTo(pnTextWlen, 1);
                pap.SetPnText(pnTextWlen);
                diffFormat = true;
            }
        }

        /// <summary>
        /// Rebuilds mods as the full difference between the selection format and the character
        /// format of the paragraph style at cp. The resulting run overrides everything that differs
        /// from the style, not just what differs from its neighbour. Insert paths use it when
        /// TextRunList.Format returns false and FormatEx must create the run.
        /// </summary>
        private void CreateOptimizedModList(int cp, SprmBuffer mods)
        {
            mods.Clear();
            ParagraphPropertyList.ParagraphEntry papFormat = m_papList.GetPap(cp);
            CharacterProperties parentChp = m_styleSheet[papFormat.m_styleIndex].m_pap.m_chp;

            if (parentChp.backColor != m_selCharFormat.backColor)
                mods.SetBackColor(m_selCharFormat.backColor);

            if (parentChp.bBold != m_selCharFormat.bBold)
                mods.SetBold(m_selCharFormat.bBold);

            if (parentChp.bCaps != m_selCharFormat.bCaps)
                mods.SetCaps(m_selCharFormat.bCaps);

            if (parentChp.bHidden != m_selCharFormat.bHidden)
                mods.SetHidden(m_selCharFormat.bHidden);

            if (parentChp.bItalic != m_selCharFormat.bItalic)
                mods.SetItalic(m_selCharFormat.bItalic);

            if (parentChp.bProtect != m_selCharFormat.bProtect)
                mods.SetProtect(m_selCharFormat.bProtect);

            if (parentChp.bRMarkDel != m_selCharFormat.bRMarkDel)
                mods.SetRevDeleted(m_selCharFormat.bRMarkDel);

            if (parentChp.bStrike != m_selCharFormat.bStrike)
                mods.SetStrike(m_selCharFormat.bStrike);

            if (parentChp.fontSizeH != m_selCharFormat.fontSizeH)
                mods.SetFontSize(m_selCharFormat.fontSizeH);

            if (parentChp.fSpec != m_selCharFormat.fSpec)
                mods.SetFSpec(m_selCharFormat.fSpec != 0);

            if (parentChp.iFontIndex != m_selCharFormat.iFontIndex)
                mods.SetFontIndex(m_selCharFormat.iFontIndex);

            if (parentChp.supersubscript != m_selCharFormat.supersubscript)
                mods.SetSupersubscript((byte)m_selCharFormat.supersubscript);

            if (parentChp.textColor != m_selCharFormat.textColor)
                mods.SetTextColor(m_selCharFormat.textColor);

            if (parentChp.underlineStyle != m_selCharFormat.underlineStyle)
                mods.SetUnderlineStyle((byte)m_selCharFormat.underlineStyle);

            if (parentChp.vPosition != m_selCharFormat.vPosition)
                mods.SetVPosition((short)m_selCharFormat.vPosition);

            if (parentChp.hrefIndex != m_selCharFormat.hrefIndex)
                mods.SetHyperlink(m_selCharFormat.hrefIndex);
        }

        /// <summary>
        /// The getter returns all characters, including paragraph marks and marker characters. The
        /// setter replaces the whole document with one Arial font and style 0, then splits the
        /// string into paragraphs.
        /// </summary>
        public string Text
        {
            get
            {
                if (m_text.Length == 0)
                    return "";
                return m_text.GetChars(0, (int)m_text.Length);
            } // get

            set
            {
                m_htmlText = null;
                ResetCachedData();
                // Clear rebuilds the style sheet itself; it is then cleared and built once more
                // before the default font is merged as index 0.
                Clear();
                m_styleSheet.Clear();
                m_styleSheet.BuildStandardStyleTable();

                int fontindex;
                FontInfo2 FontEntry = new FontInfo2();
                FontEntry.m_faceName = "Arial";
                FontEntry.charSet = 0;
                FontEntry.fontfamily = 0;
                FontEntry.m_id = 0;
                FontEntry.pitch = 0;
                ExternalMergeFont(FontEntry, out fontindex);

                // Aligns the paragraph and character formats with style 0, so nothing is pending
                // when the first string is inserted.
                SyncParaFormat(m_styleSheet[0].m_pap);
                SyncCharFormat(m_styleSheet[0].m_pap.m_chp);
                string s = value;
                // A line break is the first '\r' or, if there is none, the first '\n'. A '\n'
                // directly after a '\r' is consumed with it. For example, "a\r\nb" inserts "a",
                // ends the paragraph, drops the '\n' and inserts "b". A trailing break still ends
                // a paragraph, but no empty text follows it.
                int i = s.IndexOf('\r');
                if (i == -1) i = s.IndexOf('\n');

                if (i != -1)
                {
                    while (s.Length > 0)
                    {
                        if (i == -1)
                        {
                            ExternalInsertString(s);
                            break;
                        }
                        bool crBreak = s[i] == '\r';
                        ExternalInsertString(s.Substring(0, i));
                        s = s.Substring(i + 1);
                        ExternalEndParagraph();
                        if (s.Length == 0)
                            break;
                        if (crBreak && s[0] == '\n')
                        {
                            s = s.Substring(1);
                        }
                        i = s.IndexOf('\r');
                        if (i == -1) i = s.IndexOf('\n');
                    }
                }
                else
                    ExternalInsertString(s);
            } // set
        } // prop Text

        /// <summary>
        /// Inserts at the cursor and then advances it by one.
        /// </summary>
        public void ExternalInsertChar(char ch)
        {
            ExternalInsertChar(m_curPos, ch);
            m_curPos++;
        }

        /// <summary>
        /// Inserts one character at cp without moving the cursor. Paragraphs, pictures and fields
        /// after cp are shifted, then the character is attached to a text run. Any staged format is
        /// applied to just that character.
        /// </summary>
        public void ExternalInsertChar(int cp, char ch)
        {
            m_bNeedFormatting = true;
            m_text.InsChar(cp, ch);
            m_papList.InsertData(cp, 1);
            m_pictureTable.InsertData(cp, 1);
            if(EnableFields)
                SyncFields(cp, 1);

            // The run containing the previous character grows to absorb the insertion; at cp 0
            // this is clamped to 0.
            int cpStart = (cp - 1 < 0) ? 0 : cp - 1;
            if (m_bCharFormatPending || m_textRuns.Count == 0)
            {
                // Appending at the very end: staged modifiers open a new run at index Count, and
                // an empty document gets its first, unmodified run. Otherwise the last run covers
                // the character.
                if (cp == (m_text.Length - 1))
                {
                    if (m_selMod.Length != 0)
                    {
                        CreateOptimizedModList(cp, m_selMod);
                        m_textRuns.FormatEx(cp, 1, m_selMod, m_textRuns.Count);
                    }
                    else if (m_textRuns.Count == 0)
                        m_textRuns.FormatEx(cp, 1, new SprmBuffer(), 0);
                }
                else
                {
                    // Insertion inside the text: the run before cp grows, then the staged
                    // modifiers are applied to the one character. FormatEx creates a run at index
                    // i when Format returns false.
                    m_textRuns.InsertData(cpStart, 1);
                    int i;
                    if (!m_textRuns.Format(cp, 1, m_selMod, out i))
                    {
                        CreateOptimizedModList(cp, m_selMod);
                        m_textRuns.FormatEx(cp, 1, m_selMod, i);
                    }
                }
                m_selMod.Clear();
                m_bCharFormatPending = false;
            }
            else
            {
                // With nothing pending and runs present, the run list only grows by one character
                // through AppendData.
                m_textRuns.AppendData(1);
            }
        }

        /// <summary>
        /// Deletes up to cch characters at cp, clamped to the end of the text, and shrinks every
        /// parallel structure by the count actually removed. Pictures in the range are disposed by
        /// the picture table.
        /// </summary>
        public void ExternalDeleteChars(int cp, int cch)
        {
            m_bNeedFormatting = true;
            int i;
            long lens = m_text.Length;
            for (i = 0; i < cch; i++)
            {
                if ((cp + i) >= lens)
                    break;
                // Deletes at the same cp each time because every deletion shifts the following
                // characters down.
                m_text.DelChar(cp);
            }		// Delete the individual chars

            cch = i;
            m_papList.DeleteData(cp, cch);
            m_pictureTable.DeleteData(cp, cch);
            m_textRuns.DeleteData(cp, cch);

            if(EnableFields)
                SyncFields(cp, -cch);

            // A cursor inside the deleted range moves to cp, and one after it moves back by the
            // count. For example, with cp=5 and cch=3, a cursor at 6 becomes 5 and one at 10
            // becomes 7.
            if (m_curPos >= cp && m_curPos <= cp + cch)
            {
                m_curPos = cp;
            }
            else if (m_curPos >= cp)
            {
                m_curPos -= cch;
                if (m_curPos < 0)
                    m_curPos = 0;
            }
        }

        /// <summary>
        /// Inserts at the cursor and advances it by the string length; an empty string leaves
        /// everything in place.
        /// </summary>
        public void ExternalInsertString(string s)
        {
            ExternalInsertString(m_curPos, s);
            m_curPos += s.Length;
        }

        /// <summary>
        /// Does not move the cursor, which lets ReplaceField widen a field's text in place. The run
        /// before cp grows over the new characters, and a staged format is applied to the whole
        /// string.
        /// </summary>
        private void ExternalInsertString(int cp, string s)
        {
            int cch = s.Length;
            m_bNeedFormatting = true;
            m_text.InsString(cp, s);
            m_papList.InsertData(cp, cch);
            m_pictureTable.InsertData(cp, cch);
            if(EnableFields)
                SyncFields(cp, cch);

            int cpStart = (cp - 1 < 0) ? 0 : cp - 1;
            m_textRuns.InsertData(cpStart, cch);
            if (m_bCharFormatPending)
            {    
                int i;
                if (!m_textRuns.Format(cp, cch, m_selMod, out i))
                {
                    CreateOptimizedModList(cp, m_selMod);
                    m_textRuns.FormatEx(cp, cch, m_selMod, i);
                }
                m_selMod.Clear();
                m_bCharFormatPending = false;
            }
        }

        /// <summary>
        /// Inserts a '\r' at the cursor and splits the paragraph there. The new entry copies the
        /// current paragraph's style and modifiers, so the next paragraph inherits its formatting.
        /// </summary>
        public void ExternalEndParagraph()
        {
            m_bNeedFormatting = true;
            m_text.InsChar(m_curPos, '\r');
            m_papList.InsertData(m_curPos, 1);
            m_pictureTable.InsertData(m_curPos, 1);
            if(EnableFields)
                SyncFields(m_curPos, 1);

            int cpStart = (m_curPos - 1 < 0) ? 0 : m_curPos - 1;
            m_textRuns.InsertData(cpStart, 1);
            // Read after InsertData so the entry found is the paragraph that now contains the
            // inserted mark.
            ParagraphPropertyList.ParagraphEntry pap = m_papList.GetPap(m_curPos);
            m_papList.InsertParagraph(m_curPos, pap.m_styleIndex, pap.m_papmod);
            if (m_bCharFormatPending)
            {
                int i;
                if (!m_textRuns.Format(m_curPos, 1, m_selMod, out i))
                {
                    CreateOptimizedModList(m_curPos, m_selMod);
                    m_textRuns.FormatEx(m_curPos, 1, m_selMod, i);
                }
                m_selMod.Clear();
                m_bCharFormatPending = false;
            }
            m_curPos++;
        }


        //*************************************************
        // FONT TABLE

        internal int FontCount
        {
            // Zero while the font table has not been created.
            get
            {
                if (m_fontTable == null)
                    return 0;
                return m_fontTable.Count;
            }
        }

        internal int ColorCount
        {
            get
            {
                if (m_colors == null)
                    return 0;
                return m_colors.Count;
            }
        }

        /// <summary>
        /// Indexes the color list directly; an out-of-range index throws.
        /// </summary>
        internal Color GetColor(int i)
        {
            return Color.FromArgb(m_colors[i]);
        }

        internal FontInfo2 GetFont(int i)
        {
            return m_fontTable[i];
        }

        internal IList<FontInfo2> GetFontTable()
        {
            return m_fontTable;
        }

        /// <summary>
        /// Always appends, with no duplicate check. The index returned is the new last position,
        /// which character formats store in iFontIndex.
        /// </summary>
        public void ExternalMergeFont(FontInfo2 fontInfo, out int fontindex)
        {
            if (m_fontTable == null)
                m_fontTable = new List<FontInfo2>();
            m_fontTable.Add(fontInfo);
            fontindex = m_fontTable.Count - 1;
        }

        /// <summary>
        /// Replaces the paragraph properties of the named style, creating the style first when it
        /// is missing. When the style is 0, the selection format is re-read from it so later
        /// insertions compare against the new defaults.
        /// </summary>
        public void ExternalMergeStyle(string name, int sti, ParagraphProperties paragraphProps, out int ord)
        {
            int stc = m_styleSheet.FindStyle(name);

            // style does not exist, so add it
            if (stc == -1)
                stc = m_styleSheet.CreateStyle(name, sti);

            m_styleSheet[stc].m_pap = paragraphProps;
            ord = stc;

            if (stc == 0)
                m_styleSheet[0].m_pap.m_chp.CopyTo(m_selCharFormat);
        }

        /// <summary> creates a new entry for the color </summary>
        public void ExternalMergeColor(Color color, out int cvindex)
        {
            // Colors are matched by exact ARGB value, so two colors that differ only in alpha get
            // separate entries.
            int i = m_colors.IndexOf(color.ToArgb());
            if (i != -1)
            {
                cvindex = i;
                return;
            }
            // color not found, add it
            m_colors.Add(color.ToArgb());
            cvindex = m_colors.Count - 1;
        }
        
        internal bool RightToLeft
        {
            // Always false; right-to-left is tracked per paragraph through the paragraph format
            // instead.
            get { return false; }
        }

        internal PictureTable Pictures
        {
            get { return m_pictureTable; }
        }

        //*************************************************
        // Document properties
        public void SetDefaultTabWidth(int twips)
        {
            m_dop.defaultTabWidth = twips;
        }

        /// <summary>
        /// Despite the parameter name, the value is a flag stored as the widow control setting.
        /// </summary>
        public void SetWidowCtrl(bool twips)
        {
            m_dop.bWidowCtrl = twips;
        }

        public void SetLeftMargin(int twips)
        {
            m_dop.dxLeft = twips;
        }

        public void SetRightMargin(int twips)
        {
            m_dop.dxRight = twips;
        }

        public void SetPaperWidth(int twips)
        {
            m_dop.dxPage = twips;
        }

        public void SetPaperHeight(int twips)
        {
            m_dop.dyPage = twips;
        }

        /// <summary>
        /// Inserts a '\0' placeholder at the cursor, applies any staged format to it, and registers
        /// the image at that position. The picture table is shifted before InsertItem, so the new
        /// entry lands in order ahead of pictures that were pushed past it.
        /// </summary>
        public void InsertPicture(Image img, PictureInfo gdPictProps)
        {
            int idxpict = 0;
            m_text.InsChar(m_curPos, '\0');
            int cpStart = (m_curPos - 1 < 0) ? 0 : m_curPos - 1;
            m_textRuns.InsertData(cpStart, 1);
            m_papList.InsertData(m_curPos, 1);
            m_pictureTable.InsertData(m_curPos, 1);
            if (!m_textRuns.Format(m_curPos, 1, m_selMod, out idxpict))
                m_textRuns.FormatEx(m_curPos, 1, m_selMod, idxpict);
            m_selMod.Clear();
            m_bCharFormatPending = false;
            m_pictureTable.InsertItem(m_curPos, img, gdPictProps);
            m_curPos++;
        }

        /// <summary>
        /// Returns the index of an existing equal target instead of adding a duplicate; the index
        /// is narrowed to short for the character format.
        /// </summary>
        public short AddHyperlink(string href)
        {
            if (!m_hyperlinks.Contains(href))
                m_hyperlinks.Add(href);
            return (short)m_hyperlinks.IndexOf(href);
        }

        public string GetHyperlink(int index)
        {
            // Indexes at or past the end give null; character formats use this to resolve their
            // hyperlink index.
            if (index >= m_hyperlinks.Count)
                return null;
            return m_hyperlinks[index];
        }

        public int ParagraphCount
        {
            get
            {
                if (m_papList != null && m_papList.GetParaCount() != 0)
                    return m_papList.GetParaCount();
                else
                    return 0;
            }
        }

        public int GetTextLength()
        {
            return (int)(m_text.Length);
        }

        /// <summary>
        /// Clamps the request to the text. For example, with length 10, GetText(8, 5) returns 2
        /// characters, and cp equal to the length returns empty.
        /// </summary>
        public string GetText(int cp, int cChars)
        {
            if (cp > m_text.Length)
                return string.Empty;
            if ((cp + cChars) > m_text.Length)
                cChars = (int)(m_text.Length - cp);

            if (cChars == 0)
                return string.Empty;

            return m_text.GetChars(cp, cChars);
        }

        public void SetPosition(int cp)
        {
            m_curPos = cp;
        }

        /// <summary>
        /// Splits paragraph number cpPara into segments, one per text run it overlaps, each with
        /// its fully resolved character format. A first pass counts the segments to size the arrays
        /// and a second fills them. Both walk the runs with the same conditions, so any change to
        /// one loop must be mirrored in the other, or the arrays are overrun or left with empty
        /// slots.
        /// </summary>
        internal TextRunDiff GetTextRunDiff(int cpPara)
        {
            ParagraphPropertyList.ParagraphEntry pap = m_papList.GetParagraphEntry(cpPara);
            int cpStart = 0;
            // A paragraph starts one past the previous paragraph's end position. Its length runs
            // up to its own end position, so the paragraph mark itself is not part of any segment.
            if (cpPara != 0)
                cpStart = m_papList.GetParagraphEntry(cpPara - 1).CharPosition + 1;
            int cchPara = pap.CharPosition - cpStart;

            // Returns null for an empty paragraph, for example one holding only its mark.
            if (cchPara == 0)
                return null;

            TextRun txtRun = null;
            txtRun = m_textRuns.FindTextRun(cpStart);
            TextRun runPtr = txtRun;

            int cDiff = 0;
            // No run at the start means the text is unformatted, so one segment carries the whole
            // paragraph in the style's format.
            if (txtRun == null)
                cDiff = 1;
            else
            {
                while ((runPtr.Start + runPtr.Len - 1) < (cpStart + cchPara))
                {
                    cDiff++;
                    // Runs are visited by looking up the position one past the current run's end.
                    runPtr = m_textRuns.FindTextRun(runPtr.Start + runPtr.Len + 1);
                    if (runPtr == null)
                        break;
                }
            }
            // Counts the run that reaches or crosses the paragraph end, if the loop stopped on one
            // that still overlaps.
            if (runPtr != null)
            {
                if ((runPtr.Start + runPtr.Len - 1) <= (cpStart + cchPara) || runPtr.Start < (cpStart + cchPara))
                    cDiff++;
            }

            // if the textRun is null, then there is no formatting
            // to calculate, so use the paragraph style
            TextRunDiff charFormatDiff = new TextRunDiff();
            charFormatDiff.m_doc = this;
            charFormatDiff.m_charFormatDiff = new CharFormatDiff[cDiff];
            charFormatDiff.m_startPos = new int[cDiff];
            charFormatDiff.m_length = new int[cDiff];

            runPtr = txtRun;
            int cpStartPara = cpStart;
            int i = 0;
            if (txtRun == null)
            {
                charFormatDiff.m_charFormatDiff[0] = new CharFormatDiff();
                charFormatDiff.m_charFormatDiff[0].CharFormat = m_styleSheet[pap.m_styleIndex].m_pap.m_chp;
                charFormatDiff.m_charFormatDiff[0].OverrideFlags = 0;
                charFormatDiff.m_charFormatDiff[0].FormatOverrideFlags = 0;
                charFormatDiff.m_startPos[0] = cpStartPara;
                charFormatDiff.m_length[0] = cchPara;
            }
            else
            {
                while ((runPtr.Start + runPtr.Len - 1) < (cpStart + cchPara))
                {
                    charFormatDiff.m_charFormatDiff[i] = new CharFormatDiff();

                    // A run without modifiers uses the style format itself with no override flags.
                    // Otherwise the style format is copied and the run's modifiers are applied to
                    // the copy, so the style is never mutated.
                    if (runPtr.m_mods == null)
                    {
                        charFormatDiff.m_charFormatDiff[i].OverrideFlags = 0;
                        charFormatDiff.m_charFormatDiff[i].FormatOverrideFlags = 0;
                        charFormatDiff.m_charFormatDiff[i].CharFormat = m_styleSheet[pap.m_styleIndex].m_pap.m_chp;
                    }
                    else
                    {
                        runPtr.m_mods.GetOverrideFlags(ref charFormatDiff.m_charFormatDiff[i].OverrideFlags, ref charFormatDiff.m_charFormatDiff[i].FormatOverrideFlags);
                        CharacterProperties charFormat = new CharacterProperties();
                        charFormatDiff.m_charFormatDiff[i].CharFormat = charFormat;
                        m_styleSheet[pap.m_styleIndex].m_pap.m_chp.CopyTo(charFormat);
                        runPtr.m_mods.ApplyCharFormat(charFormat);
                    }
                    charFormatDiff.m_startPos[i] = cpStartPara;
                    // Segments are clipped at the paragraph end; each new segment starts where the
                    // previous run ended.
                    if ((runPtr.Start + runPtr.Len) > (cpStart + cchPara))
                        charFormatDiff.m_length[i] = ((cpStart + cchPara) - cpStartPara);
                    else
                        charFormatDiff.m_length[i] = (runPtr.Start + runPtr.Len) - cpStartPara;

                    cpStartPara = runPtr.Start + runPtr.Len;
                    i++;
                    runPtr = m_textRuns.FindTextRun(runPtr.Start + runPtr.Len + 1);
                    if (runPtr == null)
                        break;
                }
            }
            if (runPtr != null)
            {
                if ((runPtr.Start + runPtr.Len - 1) <= (cpStart + cchPara) || runPtr.Start < (cpStart + cchPara))
                {
                    charFormatDiff.m_charFormatDiff[i] = new CharFormatDiff();
                    if (runPtr.m_mods == null)
                    {
                        charFormatDiff.m_charFormatDiff[i].OverrideFlags = 0;
                        charFormatDiff.m_charFormatDiff[i].FormatOverrideFlags = 0;
                        charFormatDiff.m_charFormatDiff[i].CharFormat = m_styleSheet[pap.m_styleIndex].m_pap.m_chp;
                    }
                    else
                    {
                        runPtr.m_mods.GetOverrideFlags(ref charFormatDiff.m_charFormatDiff[i].OverrideFlags, ref charFormatDiff.m_charFormatDiff[i].FormatOverrideFlags);
                        CharacterProperties charFormat = new CharacterProperties();
                        charFormatDiff.m_charFormatDiff[i].CharFormat = charFormat;
                        m_styleSheet[pap.m_styleIndex].m_pap.m_chp.CopyTo(charFormat);
                        runPtr.m_mods.ApplyCharFormat(charFormat);
                    }
                    charFormatDiff.m_startPos[i] = cpStartPara;
                    // The last overlapping run always extends the segment to the paragraph end.
                    charFormatDiff.m_length[i] = ((cpStart + cchPara) - cpStartPara);
                }
            }
            return charFormatDiff;
        }

        /// <summary>
        /// Resolves paragraph number cpPara into its style's format with the paragraph's stored
        /// modifiers applied.
        /// </summary>
        internal ParagraphFormatDiff GetParagraphFormatDiff(int cpPara)
        {
            int styleIndex;
            SprmBuffer paraModFromMemory;
            ParagraphPropertyList.ParagraphEntry pap = m_papList.GetParagraphEntry(cpPara);

            styleIndex = pap.m_styleIndex;

            paraModFromMemory = pap.m_papmod;
            ParagraphFormatDiff paraFormatDiff = new ParagraphFormatDiff(this, styleIndex, paraModFromMemory);
            return paraFormatDiff;
        }

        /// <summary>
        /// Same content as the Text getter, but an empty buffer is passed straight to GetChars
        /// rather than returning "".
        /// </summary>
        public string GetRawData()
        {
            return (m_text.GetChars(0, (int)m_text.Length));
        }

        internal StyleSheet2 StyleSheet
        {
            get { return m_styleSheet; }
        }

        public bool Multiline
        {
            get { return m_bMultiline; }
            set
            {
                if (m_bMultiline != value)
                {
                    m_bMultiline = value;
                    ResetCachedData();
                }
            }
        }

        // actually performs formatting
        private void ReFormatDocument(DeviceInfo di, float width)
        {
            m_prevFormatWidth = width;
            if (m_formatter != null)
                m_formatter.Dispose();

            // The design-time flag set by Render or RenderToPage takes effect here, at layout
            // time.
            m_TableList.IsDesignTime = m_isDesignTime;
            m_TableList.LayoutTables(width);

            m_formatter = new RichTextFormatter(di, this.m_styleSheet, m_fontTable, m_papList, m_textRuns, m_text, m_pictureTable, m_colors, m_TableList, m_hyperlinks);
            m_formatter.Format(width, Multiline);

            // Special case: If the table widths are now larger than the page width,
            // try once more with the adjusted values.
            if (m_TableList.VerifyTableWidths(width))
            {
                m_TableList.ReLayoutTables(width);

                m_formatter = new RichTextFormatter(di, this.m_styleSheet, m_fontTable, m_papList, m_textRuns, m_text, m_pictureTable, m_colors, m_TableList, m_hyperlinks);
                m_formatter.Format(width, Multiline);
            }
        }

        /// <summary>
        /// Renders the RichTextBox control with a custom width
        /// </summary>
        public void Render(Graphics g, System.Drawing.PointF topLeft, float width, float topLRS, float bottomLRS)
        {
            m_isDesignTime = true;
            ReformatOnDemand(width);
            RectangleF rect = new RectangleF(topLeft.X, topLeft.Y, width, 100.0f);
            m_formatter.Render(g, rect, topLRS, bottomLRS);
        }

        /// <summary>
        /// Rebuilds only when content changed, the width differs from the last layout, or no layout
        /// exists yet. Repeated renders at one width reuse the same formatter.
        /// </summary>
        private void ReformatOnDemand(float width)
        {
            if (m_bNeedFormatting || m_prevFormatWidth != width || m_formatter == null)
            {
                ReFormatDocument(DeviceInfo.Default, width);
                m_bNeedFormatting = false;
            }
        }

        public float GetFormattedHeight(float width)
        {
            // Note that ReformatOnDemand will perform initial formatting
            ReformatOnDemand(width);
            return m_formatter.DocumentHeight;
        }

        /// <summary>
        /// Returns the position of the last line boundary at or above FormattedHeightAbove in the
        /// layout for TotalWidth; the formatter does the search.
        /// </summary>
        public float CalcCut(float TotalWidth, float FormattedHeightAbove)
        {
            ReformatOnDemand(TotalWidth);
            return m_formatter.FindLinePositionLessEqual(FormattedHeightAbove);
        }

        /// <summary>
        /// Renders the RichTextBox control to the DrawCanvas
        /// </summary>
        public void RenderToPage(DrawCanvas canvas, PointF topLeft, float width, float topLRS, float bottomLRS)
        {
            m_isDesignTime = false;
            ReformatOnDemand(width);
            m_formatter.RenderToPage(canvas, topLeft, width, topLRS, bottomLRS);
        }

        /// <summary>
        /// Table being built by the decoder; it stays set after ExternalTableEnd until the next
        /// table starts.
        /// </summary>
        ReportTable m_Table;
        /// <summary>
        /// Current row index, and a cell counter. For non-HTML tables the counter counts down the
        /// cells still to close in the row.
        /// </summary>
        int curRowIndex = -1, curCellIndex = -1;
        /// <summary>
        /// Start of the current cell's content and the computed start of the cell being closed, as
        /// character positions.
        /// </summary>
        int cellStartPos = -1, prevCellEndPos = -1;

        /// <summary>
        /// Starts a new table at the cursor with layout suspended until ExternalTableEnd, and
        /// writes the '\x01' table-start marker.
        /// </summary>
        public void ExternalTableStart()
        {
            m_Table = new ReportTable();
            m_Table.SuspendLayout();
            m_Table.CharPosition = m_curPos;
            m_TableList.Add(m_Table);
            curRowIndex = -1;
            curCellIndex = -1;
            ExternalInsertChar('\x01');
        }

        /// <summary>
        /// Same as the parameterless overload, but registers a table built by the caller.
        /// </summary>
        public void ExternalTableStart(ReportTable newTableObj)
        {
            newTableObj.SuspendLayout();
            newTableObj.CharPosition = m_curPos;
            m_TableList.Add(newTableObj);
            m_Table = m_TableList[m_TableList.Count - 1];
            curRowIndex = -1;
            curCellIndex = -1;
            ExternalInsertChar('\x01');
        }

        /// <summary>
        /// Adds a row and writes row markers. Non-HTML tables write the row-start '\x02' and the
        /// first cell-start '\x03' here, then record where the cell's content begins. HTML tables
        /// write only '\x02', and each cell writes its own '\x03'.
        /// </summary>
        public void ExternalInsertTableRow(TableRow2 tblRow)
        {
            if (m_Table == null)
                return;
            if (!m_Table.IsHTMLTable)
            {
                if (tblRow == null)
                {
                    // With no row given, the first row is a new TableRow2 and later rows reuse the
                    // row at curRowIndex. curCellIndex is set to that row's last cell index, so
                    // cell ends count down from there.
                    tblRow = new TableRow2();
                    if (curRowIndex == -1)
                        tblRow = new TableRow2();
                    else
                        tblRow = m_Table.GetRowAt(curRowIndex);
                    curCellIndex = tblRow.Cells.Count - 1;
                    curRowIndex = m_Table.Rows.Add(tblRow);
                }
                else
                {
                    curRowIndex = m_Table.Rows.Add(tblRow);
                }
                // Each marker goes through ExternalInsertChar, so it advances the cursor and
                // shifts the parallel structures like ordinary text.
                ExternalInsertChar('\x02');
                ExternalInsertChar('\x03');
                cellStartPos = m_curPos;
            }
            else
            {
                curRowIndex = m_Table.Rows.Add(tblRow);
                ExternalInsertChar('\x02');
            }
        }

        public void ExternalTableRowEnd()
        {
            ExternalInsertChar('\x05');
        }

        /// <summary>
        /// For non-HTML tables this only registers cell definitions and writes no markers; content
        /// is tied to cells later by ExternalTableCellEnd. HTML cells write '\x03' and start their
        /// content at the cursor.
        /// </summary>
        public void ExternalInsertTableCell(TableCell2 tbl_cell)
        {
            if (m_Table == null || curRowIndex < 0)
                return;
            if (!m_Table.IsHTMLTable)
            {
                tbl_cell.Parent = this;
                if (cellStartPos != -1)
                    tbl_cell.CurrentPosition = cellStartPos;
                tbl_cell.ParentRow = (TableRow2)m_Table.Rows[curRowIndex];
                curCellIndex = m_Table.Rows[curRowIndex].Cells.Add(tbl_cell);
                // The cell's row and column are recorded as the start of a vertical merge.
                if (tbl_cell.TableCellInfo.bVMergeStart)
                {
                    m_Table.MergedRowColumns.Add(new ReportTable.CellPosition(curRowIndex, curCellIndex));
                }
            }
            else
            {
                tbl_cell.Parent = this;
                tbl_cell.ParentRow = (TableRow2)m_Table.Rows[curRowIndex];
                m_Table.Rows[curRowIndex].Cells.Add(tbl_cell);
                ExternalInsertChar('\x03');
                cellStartPos = m_curPos;
                tbl_cell.CurrentPosition = m_curPos;
            }
        }

        /// <summary>
        /// Closes the current cell and writes '\x04'. Non-HTML tables map the countdown to a cell
        /// index: with 3 cells and curCellIndex going 2, 1, 0, the closed cells are 0, 1 and 2. A
        /// further '\x03' is written only while cells remain.
        /// </summary>
        public void ExternalTableCellEnd()
        {
            if (m_Table == null || curRowIndex < 0)
                return;
            if (!m_Table.IsHTMLTable)
            {
                int i = m_Table.Rows[curRowIndex].Cells.Count;
                int tempCellIndex = curCellIndex;
                if (tempCellIndex < 0)
                    tempCellIndex = 0;
                i = i - tempCellIndex - 1;
                if (i > 0)
                {
                    // The next cell's content starts two characters after the previous cell's end,
                    // past that cell's '\x04' and the following '\x03'.
                    prevCellEndPos = ((TableCell2)m_Table.Rows[curRowIndex].Cells[i - 1]).EndPosition;
                    ++prevCellEndPos;
                    ++prevCellEndPos;
                }
                else
                    prevCellEndPos = cellStartPos;
                if (i < 0 || i > m_Table.Rows[curRowIndex].Cells.Count)
                    return;
                TableCell2 tempCell = ((TableCell2)m_Table.Rows[curRowIndex].Cells[i]);
                tempCell.CurrentPosition = prevCellEndPos;

                tempCell.EndPosition = m_curPos;
                --curCellIndex;
                ExternalInsertChar('\x04');
                if (curCellIndex >= 0)
                    ExternalInsertChar('\x03');
            }
            else
            {
                // HTML tables always close the most recently added cell of the current row.
                int index = m_Table.Rows[curRowIndex].Cells.Count;
                TableCell2 tempCell = (TableCell2)m_Table.Rows[curRowIndex].Cells[index - 1];
                tempCell.EndPosition = m_curPos;
                ExternalInsertChar('\x04');
            }
        }

        /// <summary>
        /// Records the table end, writes '\x06' and a paragraph mark, then resumes the layout
        /// suspended at table start.
        /// </summary>
        public void ExternalTableEnd()
        {
            if (m_Table == null)
                return;
            m_Table.endPos = m_curPos;
            ExternalInsertChar('\x06');
            ExternalEndParagraph();
            m_Table.ResumeLayout();
        }

        /// <summary>
        /// Copies temp_cell's alignment code onto the cell currently being filled, found with the
        /// same countdown mapping as ExternalTableCellEnd. Codes 0, 1 and 2 become Near, Center and
        /// Far; any other code becomes Near. Exceptions from the lookup are swallowed.
        /// </summary>
        internal void UpdateAlignmentForCell(TableCell2 temp_cell, int num_cp)
        {
            if (temp_cell == null || curRowIndex < 0)
                return;
            int i = m_Table.Rows[curRowIndex].Cells.Count;
            int tempCellIndex = curCellIndex;
            if (tempCellIndex < 0)
                tempCellIndex = 0;
            tempCellIndex = i - tempCellIndex - 1;
            if (tempCellIndex > i)
                return;
            try
            {
                ((TableCell2)m_Table.Rows[curRowIndex].Cells[tempCellIndex]).TableCellInfo.jc = temp_cell.TableCellInfo.jc;

                GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.CellAlignmentTypes al = GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.CellAlignmentTypes.Near;
                switch (temp_cell.TableCellInfo.jc)
                {
                    case 0:
                        al = GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.CellAlignmentTypes.Near;
                        break;
                    case 1:
                        al = GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.CellAlignmentTypes.Center;
                        break;
                    case 2:
                        al = GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.CellAlignmentTypes.Far;
                        break;
                    default:
                        al = GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.CellAlignmentTypes.Near;
                        break;
                }
                ((TableCell2)m_Table.Rows[curRowIndex].Cells[tempCellIndex]).Attributes.Align = al;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rebuilds the field list from text of the form "[!name]". For example, "[!Total]" at 10
        /// gives name "Total", position 10 and length 8, brackets included. A "[!" with no later
        /// ']' is not recorded. Does nothing while fields are disabled.
        /// </summary>
        public void PrepareFields()
        {
            if (!EnableFields)
                return;
            m_fields = new List<FieldEntry>();
            long len = m_text.Length;
            int i = 0;
            while (i < len - 1)
            {
                // Scanning stops when no '[' remains or the last '[' is the final character, since
                // no '!' can follow it.
                int cp = m_text.FindNext('[', i);
                if (cp == -1 || cp >= len - 1)
                    break;
                i = cp;
                if (m_text.GetChar(i) == '[' && m_text.GetChar(i + 1) == '!')
                {
                    int cp1 = i + 2;
                    for (; cp1 < len; cp1++)
                        if (m_text.GetChar(cp1) == ']')
                            break;
                    if (cp1 != len)
                    {
                        FieldEntry field = new FieldEntry(m_text.GetChars(i + 2, cp1 - i - 2), i, cp1 - i + 1, this);
                        m_fields.Add(field);
                    }
                }
                i++;
            }
        }

        /// <summary>
        /// Substitutes each field once with the value of the same-named entry in parent. A null or
        /// empty value becomes a single space, so the field never shrinks to nothing. Errors for a
        /// single field are swallowed so the remaining fields are still processed, and the whole
        /// pass is then marked done.
        /// </summary>
        public void UpdateRtfFields(object parent)
        {
            if (m_fields == null)
                return;
            if (_fieldsUpdated)
                return;
            var fieldsCollection = parent as FieldCollection;
            foreach (var field in m_fields)
            {
                try
                {
                    var fld = fieldsCollection[field.Name];
                    if (fld != null)
                    {
                        if (fld.Value != null)
                        {
                            var temp = fld.Value.ToString();
                            field.replaceValue = !string.IsNullOrEmpty(temp) ? temp : " ";
                        }
                        else
                            field.replaceValue = " ";
                        this.ReplaceField(field.Name, field.replaceValue);
                    }
                }
                catch (Exception)
                {
                }
            }
            _fieldsUpdated = true;
        }

        /// <summary>
        /// Shifts fields by offset when they start strictly after cp; fields ending before cp are
        /// skipped. A field starting exactly at cp keeps its position.
        /// </summary>
        private void SyncFields(int cp, int offset)
        {
            if (m_fields == null)
                return;
            foreach (var field in m_fields)
            {
                if (field.CharPosition + field.len < cp)
                    continue;
                if (field.CharPosition > cp)
                    field.CharPosition += offset;
            }
        }

        /// <summary>
        /// Replaces every field whose name matches case-insensitively. The text is resized first
        /// and then overwritten, and tables are shifted by the length change. For example, a field
        /// of length 8 replaced by "Bob" deletes 5 characters at its start and writes the 3 letters
        /// over the rest.
        /// </summary>
        public void ReplaceField(string name, string value)
        {
            if (!EnableFields || m_fields == null)
                return;
            foreach (FieldEntry field in m_fields)
            {
                if (string.Equals(name, field.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    int newFieldLen = value.Length;
                    int offset = (newFieldLen - field.len);
                    int cp = (int)field.CharPosition;
                    if (offset > 0)
                    {
                        // Growth is inserted one character into the field, so the field's own
                        // start, and formatting taken from the run before that point, stay in
                        // place.
                        ExternalInsertString(cp + 1, new string(' ', offset));
                    }
                    else if (offset < 0)
                    {
                        ExternalDeleteChars(cp, -offset);
                    }
                    m_text.SetChars(cp, value);
                    field.len = newFieldLen;
                    field.alreadyReplaced = true;
                    m_TableList.UpdateTablePositions(cp, offset);
                }
            }
            ResetCachedData();
        }

        /// <summary>
        /// Returns the earliest position at or after pos of any character in ss, or -1 when none
        /// occurs. For example, searching "ab" in "xxbxa" from 0 gives 2.
        /// </summary>
        public int Find(char[] ss)
        {
            return Find(ss, 0);
        }

        internal int Find(char[] ss, int pos)
        {
            int ch = -1;
            for (int i = 0, numChars = ss.Length; i < numChars; i++)
            {
                int nextCh = m_text.FindNext(ss[i], pos);
                if (ch == -1)
                    ch = nextCh;
                else if (nextCh != -1 && nextCh < ch)
                    ch = nextCh;
            }
            return ch;
        }

        public int Find(string str, int pos)
        {
            return m_text.FindNext(str, pos);
        }

        public int Find(string str, int pos, FindOptions options)
        {
            return m_text.FindNext(str, pos, options);
        }

        /// <summary>
        /// Finds the paragraph that contains cp, and returns one past the previous paragraph's end,
        /// or 0 for the first paragraph.
        /// </summary>
        public int GetParagraphStartPosition(int cp)
        {
            int n = m_papList.GetPapIndex(cp);
            if (n == 0)
                return 0;
            return m_papList.GetParagraphEntry(n - 1).CharPosition + 1;
        }

        /// <summary>
        /// Matches both the character set and the face name exactly (case-sensitive); returns -1
        /// when absent or when no table exists.
        /// </summary>
        private int FindFontEntry(string strFontName, int charset)
        {
            if (m_fontTable != null)
            {
                int cFonts = m_fontTable.Count;
                for (int i = 0; i < cFonts; i++)
                {
                    FontInfo2 font = m_fontTable[i];
                    if (font.charSet == charset && font.m_faceName == strFontName)
                        return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Resolves the character format at cp. Before the first run, or with no run at all, this
        /// is a private copy of the style's format. Otherwise it comes from the run list's cache,
        /// so callers must not modify it.
        /// </summary>
        private void GetCharFormatAndTextRun(int cp, int cch, out TextRun textRun, out CharacterProperties charFormat)
        {
            textRun = m_textRuns.FindTextRun(cp);

            ParagraphPropertyList.ParagraphEntry pap = m_papList.GetPap(cp);
            CharacterProperties charFormatFromStyle = m_styleSheet[pap.m_styleIndex].m_pap.m_chp;

            if (textRun == null || cp < textRun.Start)
            {
                charFormat = new CharacterProperties();
                charFormatFromStyle.CopyTo(charFormat);
            }
            else
                charFormat = m_textRuns.GetCachedChp(charFormatFromStyle, textRun);
        }

        /// <summary>
        /// Returns a private copy of the style's paragraph format with the paragraph parts of the
        /// run's modifiers applied when cp lies inside a run.
        /// </summary>
        private void GetParaFormatAndTextRun(int cp, out TextRun textRun, out ParagraphProperties paraFormat)
        {
            textRun = m_textRuns.FindTextRun(cp);

            ParagraphPropertyList.ParagraphEntry pap = m_papList.GetPap(cp);
            ParagraphProperties formatParaStyle = m_styleSheet[pap.m_styleIndex].m_pap;
            paraFormat = new ParagraphProperties();
            formatParaStyle.CopyTo(paraFormat);

            if (textRun != null && textRun.m_mods != null && cp >= textRun.Start)
                textRun.m_mods.ApplyParaFormat(paraFormat);
        }

        /// <summary>
        /// Builds a font from the format at cp. Sizes are stored in half-points, so 24 gives 12 pt.
        /// Underline is set for any non-zero underline style. Returns null when the font index is
        /// not in the table.
        /// </summary>
        public GrapeCity.ActiveReports.Document.Drawing.Font GetFont(int cp, int cch)
        {
            TextRun textRun;
            CharacterProperties charFormat;
            GetCharFormatAndTextRun(cp, cch, out textRun, out charFormat);
            if (charFormat.iFontIndex < 0 || m_fontTable == null || charFormat.iFontIndex >= m_fontTable.Count)
                return null;

            var font = m_fontTable[charFormat.iFontIndex];
            System.Drawing.FontStyle fontStyle = FontStyle.Regular;
            if (charFormat.bBold)
                fontStyle |= FontStyle.Bold;
            if (charFormat.bItalic)
                fontStyle |= FontStyle.Italic;
            if (charFormat.underlineStyle != 0)
                fontStyle |= FontStyle.Underline;
            if (charFormat.bStrike)
                fontStyle |= FontStyle.Strikeout;
            var gf = new System.Drawing.Font(font.m_faceName, charFormat.fontSizeH / 2.0f, fontStyle);
            return ToSection(gf);
        }

        /// <summary>
        /// Casts the style and unit enums numerically, so both enum pairs must keep the same
        /// underlying values.
        /// </summary>
        private GrapeCity.ActiveReports.Document.Drawing.Font ToSection(System.Drawing.Font gf)
        {
            return new GrapeCity.ActiveReports.Document.Drawing.Font(
                gf.Name,
                gf.Size,
                (GrapeCity.ActiveReports.Document.Drawing.FontStyle)gf.Style,
                (GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit)gf.Unit,
                gf.GdiCharSet,
                gf.GdiVerticalFont
            );
        }

        /// <summary>
        /// Applies face, size, bold, italic, strike and underline at once to cch characters from
        /// cp. The face is added to the font table when missing, and the size is written in
        /// half-points, so 10.5 pt becomes 21.
        /// </summary>
        public void SetFont(int cp, int cch, GrapeCity.ActiveReports.Document.Drawing.Font font)
        {
            var fnt = new System.Drawing.Font(
                new FontFamily(font.Name), 
                font.Size, 
                (System.Drawing.FontStyle)font.Style, 
                (GraphicsUnit)font.Unit, 
                font.GdiCharSet, 
                font.GdiVerticalFont
            );
            int i;
            SprmBuffer papmod = new SprmBuffer();

            // set font entry
            int fe = FindFontEntry(fnt.Name, fnt.GdiCharSet);
            if (fe == -1)
            {
                FontInfo2 fmtentry = new FontInfo2();
                fmtentry.charSet = fnt.GdiCharSet;
                fmtentry.fontfamily = 0;
                fmtentry.m_faceName = fnt.Name;
                fmtentry.pitch = 0;
                ExternalMergeFont(fmtentry, out fe);
            }
            papmod.SetFontIndex((short)fe);
            papmod.SetFontSize((short)(fnt.SizeInPoints * 2));
            papmod.SetBold(fnt.Bold);
            papmod.SetItalic(fnt.Italic);
            papmod.SetStrike(fnt.Strikeout);
            papmod.SetUnderlineStyle((byte)(fnt.Underline ? 1 : 0));
            if (!m_textRuns.Format(cp, cch, papmod, out i))
            {
                CreateOptimizedModList(cp, papmod);
                m_textRuns.FormatEx(cp, cch, papmod, i);
            }
            ResetCachedData();
        }

        /// <summary>
        /// Converts the resolved paragraph indent from twips to inches; for example 720 gives 0.5.
        /// Unknown types give 0.
        /// </summary>
        public float GetIndent(IndentType type, int cp)
        {
            TextRun textRun;
            ParagraphProperties paraFormat;
            GetParaFormatAndTextRun(cp, out textRun, out paraFormat);
            switch (type)
            {
                case IndentType.Left:
                    return paraFormat.dxaLeft / 1440f;
                case IndentType.Right:
                    return paraFormat.dxaRight / 1440f;
                case IndentType.Hanging:
                    return paraFormat.dxaFirst / 1440f;
                default:
                    return 0f;
            }
        }

        const float RIGHTINDENT_LIMIT = 20.0F;

        /// <summary>
        /// Caps the indent at 20 inches so the twip value, at most 28800, fits in a short. It is
        /// then merged into the paragraphs covering the range.
        /// </summary>
        public void SetIndent(IndentType type, int cp, int cch, float indentInInches)
        {
            if (indentInInches >= RIGHTINDENT_LIMIT)
                indentInInches = RIGHTINDENT_LIMIT;

            var mod = new SprmBuffer();
            var indentInTwips = (short)(indentInInches * 1440);
            switch (type)
            {
                case IndentType.Left:
                    mod.SetIndent(indentInTwips);
                    break;
                case IndentType.Right:
                    mod.SetRightIndent(indentInTwips);
                    break;
                case IndentType.Hanging:
                    mod.SetHangIndent(indentInTwips);
                    break;
            }

            m_papList.MergeFormat(cp, cch, mod);
            ResetCachedData();
        }

        public void SetJustify(int cp, int cch, byte justify)
        {
            var mod = new SprmBuffer();
            mod.SetJustify(justify);
            m_papList.MergeFormat(cp, cch, mod);
            ResetCachedData();
        }

        /// <summary>
        /// Returns Color.Empty when the format's color index is negative or beyond the color table.
        /// </summary>
        public Color GetTextColor(int cp, int cch)
        {
            TextRun textRun;
            CharacterProperties charFormat;
            GetCharFormatAndTextRun(cp, cch, out textRun, out charFormat);
            short icvText = charFormat.textColor;
            if (icvText >= 0)
            {
                if (icvText < m_colors.Count)
                    return Color.FromArgb(m_colors[icvText]);
            }
            return Color.Empty;
        }

        /// <summary>
        /// Adds black first when the color table is empty, so index 0 is black before the requested
        /// color is merged.
        /// </summary>
        public void SetTextColor(int cp, int cch, Color color)
        {
            int i;
            SprmBuffer papmod = new SprmBuffer();
            int icv;
            if (m_colors.Count == 0)
                ExternalMergeColor(Color.Black, out icv);
            ExternalMergeColor(color, out icv);
            papmod.SetTextColor((short)icv);
            if (!m_textRuns.Format(cp, cch, papmod, out i))
            {
                CreateOptimizedModList(cp, papmod);
                m_textRuns.FormatEx(cp, cch, papmod, i);
            }
            ResetCachedData();
        }

        /// <summary>
        /// Clamps the offset to ±20 inches and stores it in points (72 per inch); for example 0.5
        /// inch becomes 36.
        /// </summary>
        public void SetCharOffset(int cp, int cch, float cpOffsetInInches)
        {
            int i;
            SprmBuffer papmod = new SprmBuffer();
            if (cpOffsetInInches < -RIGHTINDENT_LIMIT)
                cpOffsetInInches = -RIGHTINDENT_LIMIT;
            if (cpOffsetInInches > RIGHTINDENT_LIMIT)
                cpOffsetInInches = RIGHTINDENT_LIMIT;
            papmod.SetVPosition((short)(cpOffsetInInches * 72));
            if (!m_textRuns.Format(cp, cch, papmod, out i))
            {
                CreateOptimizedModList(cp, papmod);
                m_textRuns.FormatEx(cp, cch, papmod, i);
            }
            ResetCachedData();
        }

        /// <summary>
        /// Converts the stored offset in points back to inches, so 36 gives 0.5.
        /// </summary>
        public float GetCharOffset(int cp, int cch)
        {
            TextRun textRun;
            CharacterProperties charFormat;
            GetCharFormatAndTextRun(cp, cch, out textRun, out charFormat);
            return charFormat.vPosition / 72f;
        }

        public void SetProtected(int cp, int cch, bool flag)
        {
            int i;
            SprmBuffer papmod = new SprmBuffer();
            papmod.SetProtect(flag);
            if (!m_textRuns.Format(cp, cch, papmod, out i))
            {
                CreateOptimizedModList(cp, papmod);
                m_textRuns.FormatEx(cp, cch, papmod, i);
            }
        }

        public bool GetProtected(int cp, int cch)
        {
            TextRun textRun;
            CharacterProperties charFormat;
            GetCharFormatAndTextRun(cp, cch, out textRun, out charFormat);
            return charFormat.bProtect;
        }

        /// <summary> Retrieves the background color of text </summary>
        public Color GetTextBackColor(int cp, int cch)
        {
            TextRun textRun;
            CharacterProperties charFormat;
            GetCharFormatAndTextRun(cp, cch, out textRun, out charFormat);
            var icvBack = charFormat.backColor;
            if (icvBack >= 0)
            {
                if (icvBack < m_colors.Count)
                    return Color.FromArgb(m_colors[icvBack]);
            }
            return Color.Empty;
        }

        /// <summary> Sets the background color of the text</summary>
        public void SetTextBackColor(int cp, int cch, Color color)
        {
            int i;
            SprmBuffer papmod = new SprmBuffer();
            int icv;
            if (m_colors.Count == 0)
                ExternalMergeColor(Color.Black, out icv);
            if (color == Color.Black)
                color = Color.FromArgb(1, 1, 1);
            ExternalMergeColor(color, out icv);
            papmod.SetBackColor((short)icv);
            if (!m_textRuns.Format(cp, cch, papmod, out i))
            {
                CreateOptimizedModList(cp, papmod);
                m_textRuns.FormatEx(cp, cch, papmod, i);
            }
            ResetCachedData();
        }

        /// <summary> Gets the name of the font assigned to the text </summary>
        public string GetFontName(int cp, int cch)
        {
            TextRun textRun;
            CharacterProperties charFormat;
            GetCharFormatAndTextRun(cp, cch, out textRun, out charFormat);
            if (charFormat.iFontIndex < 0 || m_fontTable == null || charFormat.iFontIndex >= m_fontTable.Count)
                return null;
            var font = m_fontTable[charFormat.iFontIndex];
            return font.m_faceName;
        }

        /// <summary> Sets the font name of the text </summary>
        public void SetFontName(int cp, int cch, string fontName)
        {
            TextRun textRun = m_textRuns.FindTextRun(cp);
            ParagraphPropertyList.ParagraphEntry pap = m_papList.GetPap(cp);
            CharacterProperties charFormatFromStyle = m_styleSheet[pap.m_styleIndex].m_pap.m_chp;
            CharacterProperties charFormat;

            if (textRun == null || cp < textRun.Start)
            {
                charFormat = new CharacterProperties();
                charFormatFromStyle.CopyTo(charFormat);
            }
            else
                charFormat = m_textRuns.GetCachedChp(charFormatFromStyle, textRun);

            // set font entry
            int fe = FindFontEntry("Symbol", SYMBOL_CHARSET);
            if (fe == -1)
            {
                FontInfo2 font = new FontInfo2();
                font.charSet = SYMBOL_CHARSET;
                font.fontfamily = 0;
                font.m_faceName = "Symbol";
                font.pitch = 0;
                // Added through ExternalMergeFont, which creates the table when it does not exist.
                ExternalMergeFont(font, out fe);
            }
            charFormat.iFontIndex = (short)fe;

            SyncCharFormat(charFormat);

            int i;
            if (!m_textRuns.Format(cp, 1, m_selMod, out i))
            {
                CreateOptimizedModList(cp, m_selMod);
                m_textRuns.FormatEx(cp, 1, m_selMod, i);
            }
            ResetCachedData();
        }

        // following methods are used for testing only

        /// <summary> returns cCtn (count of text runs) </summary>
        internal int T_GetTextRunCount()
        {
            return m_textRuns.Count;
        }

        /// <summary>
        /// Copies the formatter's lines so callers cannot alter the layout; null before any
        /// formatting.
        /// </summary>
        internal ArrayList T_GetLines()
        {
            if (m_formatter != null)
                return new ArrayList(m_formatter.Lines);
            else
                return null;
        }

        internal void T_Format(float width)
        {
            ReFormatDocument(DeviceInfo.Default, width);
        }
        internal TableList T_GetTableList()
        {
            return m_TableList;
        }
        internal SprmBuffer T_GetTextRunModifierList(int n)
        {
            return m_textRuns[n].m_mods;
        }
        internal string T_GetTextRunText(int n)
        {
            TextRun txtRun = m_textRuns[n];
            return GetText(txtRun.Start, txtRun.Len);
        }

        /// <summary>
        /// List of pictures kept sorted by character position, so scans can stop early and inserts
        /// keep the order. Each entry owns its image, which is disposed on Cleanup or when its
        /// character is deleted.
        /// </summary>
        sealed internal class PictureTable : ICloneable
        {
            private const float DefaultResolution = 96.0f;
            private readonly IList<PictureEntry> _pictures;

            public PictureTable() : this(new List<PictureEntry>())
            { }

            private PictureTable(IList<PictureEntry> pictures)
            {
                if (pictures == null) throw new ArgumentNullException("pictures");

                _pictures = pictures;
            }

            public void Cleanup()
            {
                foreach (var pict in _pictures)
                {
                    if (pict == null) continue;
                    if (pict.Image == null) continue;
                    pict.Image.Dispose();
                }
                _pictures.Clear();
            }

            internal PictureEntry GetItem(int n)
            {
                return _pictures[n];
            } // method GetItem 

            /// <summary> Gets the picture corrsponding to the character at cp </summary>
            /// <param name="cp">The character position where the desired object can be found. This must be the 
            /// position of the object in the text, not the position of the formatted display location.</param>
            /// <returns>Picture index within the picture table, -1 if not found.</returns>
            public int GetPictureIndex(int cp)
            {
                // The scan stops at the first entry past cp, which relies on the list being
                // sorted.
                for (int i = 0; i < _pictures.Count; i++)
                {
                    PictureEntry entry = _pictures[i];
                    if (entry.CharPos > cp)
                        return -1;
                    if (entry.CharPos == cp)
                        return i;
                }
                return -1;
            }  // method GetPictureIndex 

            /// <summary> Returns the picture value for character at cp </summary>
            internal PictureEntry GetItemAtCharPos(int cp)
            {
                int idxPict = GetPictureIndex(cp);
                if (idxPict == -1)
                    return null;
                return GetItem(idxPict);
            } // method GetItemAtCharPos 

            /// <summary> Gets the desired picture size in inches </summary>
            /// <remarks> Returns size of image/picture corresponding to cp in the original document. Results of this 
            /// method are independent of the scaling of image in the document.</remarks>
            public SizeF GetPictureSize(int cp)
            {
                var pictItem = GetItemAtCharPos(cp);
                if (pictItem != null)
                {
                    var szImage = new SizeF(0.0f, 0.0f);
                    switch (pictItem.Info.pictType)
                    {
                        case (PictureInfo.PictureType.EMF):
                        case (PictureInfo.PictureType.WMETAFILE):
                            {
                                if (pictItem.Image == null) return szImage;
                                Size sizeInPixels = pictItem.Image.Size;
                                float horzRes = pictItem.Image.HorizontalResolution == 0.0f ? 
                                    DefaultResolution : pictItem.Image.HorizontalResolution;
                                float vertRes = pictItem.Image.VerticalResolution == 0.0f ? 
                                    DefaultResolution : pictItem.Image.VerticalResolution;
                                szImage.Width = sizeInPixels.Width / horzRes;
                                szImage.Height = sizeInPixels.Height / vertRes;

                                if (pictItem.Info.goalWidth != -1 && pictItem.Info.goalHeight != -1)
                                {
                                    szImage.Width = pictItem.Info.goalWidth / 1440f;
                                    szImage.Height = pictItem.Info.goalHeight / 1440f;
                                }
                                if (pictItem.Info.scalex != 100 || pictItem.Info.scaley != 100)
                                {
                                    szImage.Width *= pictItem.Info.scalex / 100f;
                                    szImage.Height *= pictItem.Info.scaley / 100f;
                                }
                                return szImage;
                            }
                        case (PictureInfo.PictureType.None):
                        case (PictureInfo.PictureType.PNG):
                        case (PictureInfo.PictureType.JPEG):
                        case (PictureInfo.PictureType.DIBITMAP):
                            {
                                if (pictItem.Image == null) return szImage;
                                if (pictItem.Info.goalWidth != -1 && pictItem.Info.goalHeight != -1)
                                {
                                    szImage.Width = (float)(pictItem.Info.goalWidth / 1440f);
                                    szImage.Height = (float)(pictItem.Info.goalHeight / 1440f);
                                    return szImage;
                                }
                            }
                            break;
                    }

                }
                return new SizeF(0.0f, 0.0f);
            } // method GetPictureSize 

            /// <summary> This is the method that RTBox should call to render a picture at point p </summary>
            public void Render(System.Drawing.Graphics g, int cp, float px, float py)
            {
                PictureEntry pictItem = GetItem(cp);
                if (pictItem.Info.goalWidth != -1 && pictItem.Info.goalHeight != -1)
                {
                    g.DrawImage(pictItem.Image, (int)px, (int)py, (int)(pictItem.DrawingSize.Width * g.DpiX), (int)(pictItem.DrawingSize.Height * g.DpiY));
                }
                else if (pictItem.Image != null)
                    g.DrawImage(pictItem.Image, (int)px, (int)py);
            } // method Render 

            /// <summary> This is the method that RTBox should call to render a picture at point p </summary>
            public void RenderToPage(DrawCanvas canvas, int cp, float px, float py)
            {
                PictureEntry pictItem = GetItem(cp);
                if (pictItem.Image != null)
                    canvas.DrawImage(ImageUtils.ToSection(pictItem.Image), px, py, pictItem.DrawingSize.Width, pictItem.DrawingSize.Height);
            } // method RenderToPage 

            /// <summary>
            /// Finds the first entry whose position is at or after cp, and returns false when every
            /// entry lies before cp.
            /// </summary>
            private bool TryGetIndexWithGreaterCharPos(int cp, out int index)
            {
                index = 0;
                while (index < _pictures.Count)
                {
                    if (cp <= GetItem(index).CharPos) return true;
                    index++;
                }
                return false;
            }

            /// <summary> This method is used to update the 'pictposition' property of a PictureTableItem. </summary>
            /// <param name="cp">Char position</param>
            /// <param name="chars">Count of chars inserted</param>
            /// <remarks> All pictures with CharPos > cp are updated with += chars.</remarks>
            public void InsertData(int cp, int chars)
            {
                if (cp < 0)
                    throw new ArgumentOutOfRangeException("cp");
                if (chars < 0)
                    throw new ArgumentOutOfRangeException("chars");
                int j;
                if (!TryGetIndexWithGreaterCharPos(cp, out j)) return;
                for (int i = j; i < _pictures.Count; i++)
                    GetItem(i).CharPos += chars;
            }  // method InsertData 

            /// <summary> This method is used to update the 'pictcp position' property of RTFPictureTable </summary>
            /// <param name="cp">Char position</param>
            /// <param name="chars">Count of chars deleted</param>
            /// <remarks> Pictures within the deleted range are removed; the following ones are updated with -= chars.</remarks>
            public void DeleteData(int cp, int chars)
            {
                if (cp < 0)
                    throw new ArgumentOutOfRangeException("cp");
                if (chars < 0)
                    throw new ArgumentOutOfRangeException("chars");
                int indexOnFrom = 0;
                if (!TryGetIndexWithGreaterCharPos(cp, out indexOnFrom)) return;
                for (int i = indexOnFrom; i < _pictures.Count; i++)
                {
                    PictureEntry item = GetItem(i);
                    if (item == null) continue;
                    if (item.CharPos >= cp + chars) break;
                    if (item.Image != null)
                        item.Image.Dispose();
                    _pictures.RemoveAt(i);
                    i--; // because Remove() also shifts the indices
                }
                for (int i = indexOnFrom; i < _pictures.Count; i++)
                    GetItem(i).CharPos -= chars;
            } // method DeleteData 

            /// <summary> This method is used to insert a new item into RTFPictureTable </summary>
            /// <param name="cp">Index where image is inserted</param>
            /// <param name="img">Image</param>
            public void InsertItem(int cp, System.Drawing.Image img, PictureInfo gdPictProps)
            {
                if (cp < 0)
                    throw new ArgumentOutOfRangeException("cp");
                int index;
                if (!TryGetIndexWithGreaterCharPos(cp, out index))
                    index = _pictures.Count;
                _pictures.Insert(index, new PictureEntry(cp, img, gdPictProps));
            }  // method InsertItem 

            public IList<PictureEntry> Pictures
            {
                get { return _pictures; }
            }

            /// <summary>
            /// Deep copy: null entries are dropped and each remaining image is cloned, so disposing
            /// one table leaves the other's images intact.
            /// </summary>
            public object Clone()
            {
                return new PictureTable(_pictures
                    .Where(a => a != null)
                    .Select(a => (PictureEntry)a.Clone()).ToList());
            } // method Clone 

            /// <summary> Gets the imags's offset </summary>
            internal float CalculateImageYOffset(int cp, float textPosY, float lineheight)
            {
                return textPosY + lineheight - this.GetItem(cp).DrawingSize.Height;
            } // method CalculateImageYOffset 

            internal sealed class PictureEntry : ICloneable
            {
                private readonly System.Drawing.Image _image;
                private readonly PictureInfo _info;
                private int _charPos;
                private SizeF? _drawingSize = null;

                public PictureEntry(int cp, System.Drawing.Image img, PictureInfo info)
                {
                    _charPos = cp;
                    _image = img;
                    _info = info;
                }

                public int CharPos
                {
                    get
                    {
                        return _charPos; 
                    } // get 
                    set { _charPos = value; } // set 
                } // prop charPos 

                public System.Drawing.Image Image
                {
                    get { return _image; }
                } // prop Image


                public PictureInfo Info
                {
                    get { return _info; }
                } // prop Info 

                /// <summary> Gets the desired image size in inches </summary>
                public SizeF DrawingSize
                {
                    get
                    {
                        if (_drawingSize == null)
                        {
                            // Calculate the size of the created bitmap;
                            // Using the base resolution 1440, while the bitmap size could be altered.

                            if (_info.goalWidth == -1 || _info.goalHeight == -1)
                            {
                                var measuredhorzres = Image.HorizontalResolution == 0.0f ? DefaultResolution : Image.HorizontalResolution;
                                var measuredvertres = Image.VerticalResolution == 0.0f ? DefaultResolution : Image.VerticalResolution;

                                _drawingSize = new SizeF(Image.Width / measuredhorzres, Image.Height / measuredvertres);
                            }
                            else
                                _drawingSize = new SizeF(
                                    (float)(_info.goalWidth / 1440f * _info.scalex / 100f),
                                    (float)(_info.goalHeight / 1440f * _info.scaley / 100f)
                                );
                        }
                        return _drawingSize.Value;
                    } // get
                } // prop DrawingSize 

                public object Clone()
                {
                    var charPos = _charPos;
                    var image = _image != null ? (Image)_image.Clone() : null;
                    var info = this._info;
                    return new PictureEntry(charPos, image, info);
                } // method Clone  
            }
        }

        /// <summary>
        /// A paragraph's resolved format plus flags telling which properties its modifiers set
        /// explicitly. Several override queries always return false.
        /// </summary>
        sealed internal class ParagraphFormatDiff // used by renderer to determine raw modifications
        {
            private readonly SprmBuffer.OverrideFlag overrideFlags1;
            private readonly SprmBuffer.FormatOverrideFlag overrideFlags2;
            public readonly ParagraphProperties ParaFormat;

            /// <summary>
            /// Applies the modifiers to a copy of the style's format. With no modifiers both flag
            /// sets stay zero. styleIndex is written last, so it reports the given style whatever
            /// the modifiers set.
            /// </summary>
            public ParagraphFormatDiff(RichTextDocument doc, int styleIndex, SprmBuffer paraFormatModifier)
            {
                ParaFormat = new ParagraphProperties();
                doc.m_styleSheet[styleIndex].m_pap.CopyTo(ParaFormat);

                if (paraFormatModifier != null)
                {
                    paraFormatModifier.ApplyParaFormat(ParaFormat);
                    paraFormatModifier.GetOverrideFlags(ref overrideFlags1, ref overrideFlags2);
                }
                else
                    overrideFlags1 = 0;

                ParaFormat.styleIndex = styleIndex;
            }

            public bool OverridesLeftIndent()
            {
                return ((overrideFlags2 & SprmBuffer.FormatOverrideFlag.LeftIndent) != 0);
            }

            public bool OverridesRightIndent()
            {
                return ((overrideFlags2 & SprmBuffer.FormatOverrideFlag.RightIndent) != 0);
            }

            public bool OverrideHangingIndent()
            {
                return ((overrideFlags2 & SprmBuffer.FormatOverrideFlag.HangIndent) != 0);
            }

            public bool OverridesJustify()
            {
                return ((overrideFlags2 & SprmBuffer.FormatOverrideFlag.Justify) != 0);
            }

            public bool OverridesSpaceBefore()
            {
                return ((overrideFlags2 & SprmBuffer.FormatOverrideFlag.SpaceBefore) != 0);
            }

            public bool OverridesSpaceAfter()
            {
                return ((overrideFlags2 & SprmBuffer.FormatOverrideFlag.SpaceAfter) != 0);
            }

            public bool OverridesLineSpacing()
            {
                return ((overrideFlags2 & SprmBuffer.FormatOverrideFlag.LineSpacing) != 0);
            }

            public bool OverridesOverflowPunc()
            {
                return ((overrideFlags2 & SprmBuffer.FormatOverrideFlag.Overflow) != 0);
            }

            public bool OverridesRightToLeft()
            {
                return ((overrideFlags2 & SprmBuffer.FormatOverrideFlag.RightToLeft) != 0);
            }

            public bool OverridesTabs()
            {
                return ((overrideFlags2 & SprmBuffer.FormatOverrideFlag.Tabs) != 0);
            }

            public bool OverridesParaFontAlignment()
            {
                return false;
            }

            public bool OverridesLanguage()
            {
                return false;
            }

            public bool OverridesKeepTogether()
            {
                return false;
            }

            public bool OverridesAutoSpaceAlpha()
            {
                return false;
            }

            public bool OverridesAutoSpaceNum()
            {
                return false;
            }

            public bool OverridesWordBreak()
            {
                return false;
            }

            public bool OverridesWordWrap()
            {
                return false;
            }

            public bool OverridePnTxta()
            {
                return ((overrideFlags1 & SprmBuffer.OverrideFlag.PnTxta) != 0);
            }

            public bool OverridePnTxtb()
            {
                return ((overrideFlags1 & SprmBuffer.OverrideFlag.PnTxtb) != 0);
            }

            public bool OverridePnText()
            {
                return ((overrideFlags1 & SprmBuffer.OverrideFlag.PnText) != 0);
            }

            public bool OverridePnStart()
            {
                return ((overrideFlags1 & SprmBuffer.OverrideFlag.PnStart) != 0);
            }
        }

        /// <summary>
        /// Resolved character format of one segment, with the flags recording which properties the
        /// run's modifiers set.
        /// </summary>
        sealed internal class CharFormatDiff // used by renderer to determine raw modifications
        {
            public CharacterProperties CharFormat;
            public SprmBuffer.OverrideFlag OverrideFlags;
            public SprmBuffer.FormatOverrideFlag FormatOverrideFlags; 
            public bool OverridesBold() { return (OverrideFlags & SprmBuffer.OverrideFlag.Bold) != 0; }
            public bool OverridesItalic() { return (OverrideFlags & SprmBuffer.OverrideFlag.Italic) != 0; }
            public bool OverridesCaps() { return (OverrideFlags & SprmBuffer.OverrideFlag.Caps) != 0; }
            public bool OverridesTextColor() { return (OverrideFlags & SprmBuffer.OverrideFlag.TextColor) != 0; }
            public bool OverridesBackColor() { return (OverrideFlags & SprmBuffer.OverrideFlag.BackColor) != 0; }
            public bool OverridesHidden() { return (OverrideFlags & SprmBuffer.OverrideFlag.Hidden) != 0; }
            public bool OverridesRevisionMarkDel() { return (OverrideFlags & SprmBuffer.OverrideFlag.RevisionMarkDel) != 0; }
            public bool OverridesProtected() { return (OverrideFlags & SprmBuffer.OverrideFlag.Protected) != 0; }
            public bool OverridesStrike() { return (OverrideFlags & SprmBuffer.OverrideFlag.Strike) != 0; }
            public bool OverridesSuperSubScript() { return (OverrideFlags & SprmBuffer.OverrideFlag.SuperSubScript) != 0; }
            public bool OverridesVPosition() { return (OverrideFlags & SprmBuffer.OverrideFlag.VPosition) != 0; }
            public bool OverridesUnderline() { return (OverrideFlags & SprmBuffer.OverrideFlag.Underline) != 0; }
            public bool OverridesFontSize() { return (OverrideFlags & SprmBuffer.OverrideFlag.FontSize) != 0; }
            public bool OverridesFontIndex() { return (OverrideFlags & SprmBuffer.OverrideFlag.FontIndex) != 0; }
            public bool OverridesFSpec() { return  (this.FormatOverrideFlags & SprmBuffer.FormatOverrideFlag.FSpec) != 0; }
        }

        /// <summary>
        /// Result of GetTextRunDiff: parallel arrays giving, for each segment, its format, start
        /// position and length in the document text.
        /// </summary>
        sealed internal class TextRunDiff // used by renderer to write raw data
        {
            /// <summary> Gets the number of differences </summary>
            public int Count { get { return m_charFormatDiff.Length; } }

            /// <summary> Gets the CharFormatDiff list - contains at least one CharFormatDiff</summary>
            public CharFormatDiff GetFormatDiff(int i)
            {
                return m_charFormatDiff[i];
            }

            /// <summary> Gets the text corresponding to this difference </summary>
            public string GetText(int i)
            {
                return m_doc.m_text.GetChars(m_startPos[i], m_length[i]);
            }

            /// <summary> Retrieves the picture table data that might exist in this paragraph </summary>
            public PictureTable.PictureEntry GetPictureItem(int i, out Size sizeTwips)
            {
                sizeTwips = Size.Empty;
                if (m_startPos.Length <= i)
                    return null;
                int cp = m_startPos[i];
                int n = m_doc.m_pictureTable.GetPictureIndex(cp);
                if (n == -1)
                    return null;
                SizeF sizeInInches = m_doc.m_pictureTable.GetPictureSize(cp);
                sizeTwips.Height = (int)(sizeInInches.Height * 1440);
                sizeTwips.Width = (int)(sizeInInches.Width * 1440);

                return m_doc.m_pictureTable.GetItem(n);
            }

            /// <summary> Retrieves the table data that might exist in this paragraph </summary>
            public ReportTable GetTable(int i)
            {
                // Looks up by the first segment's start, so every i gives the same table.
                int cpStart = m_startPos[0];
                if (cpStart == -1)
                    return null;
                return m_doc.m_TableList.GetTableAtPos(cpStart);
            }


            public CharFormatDiff[] m_charFormatDiff;
            public RichTextDocument m_doc;
            public int[] m_length;
            public int[] m_startPos;
			
        }

        /// <summary>
        /// One "[!name]" occurrence: its start in the text and its current length. After
        /// replacement the length is that of the substituted value.
        /// </summary>
        sealed internal class FieldEntry : ICloneable
        {
            internal FieldEntry(string name, long cp, int len, object parent)
            {
                this.Name = name;
                this.CharPosition = cp;
                this.len = len;
                this.Parent = parent;
            }
            public object Clone()
            {
                return new FieldEntry(Name, CharPosition, len, Parent);
            }
            internal readonly object Parent;
            internal bool alreadyReplaced = false;
            internal string replaceValue = null;
            public long CharPosition;
            public int len;
            public readonly string Name;
        }

        /// <summary>
        /// The initializer runs after the constructor, so fields it does not list keep constructor
        /// defaults. That covers HTML text, cached RTF, ResourceLocator, RTBWidth, Multiline and
        /// the table build cursors, and m_bNeedFormatting stays false, so a cloned formatter is
        /// reused at the same width. Picture images, tables and fields are copied, not shared.
        /// </summary>
        public IRichText Clone()
        {
            return new RichTextDocument()
            {
                m_dop = (DocumentProperties)m_dop.Clone(),
                m_textRuns = (TextRunList)m_textRuns.Clone(),
                m_papList = (ParagraphPropertyList)m_papList.Clone(),
                m_styleSheet = (StyleSheet2)m_styleSheet.Clone(),
                m_text = (CharBuffer)m_text.Clone(),
                m_selMod = (SprmBuffer)m_selMod.Clone(),
                m_pictureTable = (PictureTable)m_pictureTable.Clone(),
                m_selCharFormat = (CharacterProperties)m_selCharFormat.Clone(),
                m_colors = new List<int>(m_colors),
                m_curPos = m_curPos,
                m_bCharFormatPending = m_bCharFormatPending,
                m_fontTable = CloneList(m_fontTable),
                m_Table = m_Table != null
                    ? (ReportTable)m_Table.Clone()
                    : null,
                m_TableList = m_TableList != null
                    ? (TableList)m_TableList.Clone()
                    : null,
                _fieldsUpdated = _fieldsUpdated,
                EnableFields = EnableFields,
                m_prevFormatWidth = m_prevFormatWidth,
                m_formatter = m_formatter != null
                    ? (RichTextFormatter)m_formatter.Clone()
                    : null,
                m_fields = CloneList(m_fields),
                m_hyperlinks = new List<string>(m_hyperlinks),
            };
        }

        /// <summary>
        /// Returns null for null input; otherwise clones each element into a new list.
        /// </summary>
        private static List<T> CloneList<T>(IList<T> source) where T : ICloneable
        {
            if (source == null) return null;
            var results = new List<T>(source.Count);
            foreach (var item in source)
                results.Add((T)item.Clone());
            return results;
        }

        /// <summary>
        /// Falls back to code page 932 when there is no font table, the index is past its end, or
        /// the font's character set is 1 or the symbol set. Other character sets are mapped by the
        /// RTF decoder.
        /// </summary>
        internal int GetCodePage(int fontIndex)
        {
            if (m_fontTable == null)
                return 932;
            if (m_fontTable.Count == 0 || fontIndex >= m_fontTable.Count)
                return 932;
            var font = m_fontTable[fontIndex];
            switch (font.charSet)
            {
                case 1:
                case SYMBOL_CHARSET:
                    return 932;
                default:
                    return RtfDecoder.GetCodePageFromCharSet(font.charSet);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Releases picture images and clears the tables; the document can be refilled afterwards
        /// because Clear recreates what it needs.
        /// </summary>
        public void Dispose()
        {
            if (m_pictureTable != null)
                m_pictureTable.Cleanup();
            if (m_TableList != null)
                m_TableList.Clear();
        }

        #endregion
    }
}
