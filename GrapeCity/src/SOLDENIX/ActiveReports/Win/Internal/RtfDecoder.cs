/*
 * Converts RTF text from a string or a seekable stream into calls on an IRtfBuilder target.
 * InternalDecode reads one character at a time: braces push and pop group state on m_stateStack,
 * backslashes go through ecParseRtfKeyword and ecTranslateKeyword, and other characters go to
 * ecParseChar, each routed by the current destination. Font, color and style tables are collected
 * while their group is open and handed to the target by ecEndGroupAction when the group closes.
 * That fills the maps that later \f, \cf and \s keywords look up, so those tables must close
 * before text uses them. Formatting changes only set dirty flags, and ecPrintChar syncs them
 * before the next character.
 */
namespace GrapeCity.ActiveReports.Win.Internal {
  using RTFResCode = RtfDecoder.RTFResCode;
  using SBK = GrapeCity.ActiveReports.Win.DDWord.SBK;
  using PGN = GrapeCity.ActiveReports.Win.DDWord.PGN;
  using RDS = GrapeCity.ActiveReports.Win.DDWord.RDS;
  using KeywordType = GrapeCity.ActiveReports.Win.DDWord.KeywordType;
  using IPROP = GrapeCity.ActiveReports.Win.DDWord.IPROP;
  using RIS = GrapeCity.ActiveReports.Win.DDWord.RIS;
  using Resources = GrapeCity.ActiveReports.Win.DDWord.Resources;
  using BorderLineStyle = GrapeCity.ActiveReports.BorderLineStyle;

  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.IO;
  using System.Drawing;
  using System.Drawing.Imaging;
  using GrapeCity.ActiveReports.Document.Section;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;
  using System.Text;
  using System.Globalization;
  using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;
  using GrapeCity.ActiveReports.Win.DDWord;

  /// <summary>
  /// Keeps all parse state in instance fields, so one instance works through one input at a time;
  /// InitDecode resets most of that state at the start of each Decode call.
  /// </summary>
  internal class RtfDecoder {
    /// <summary>
    /// Section formatting that \pgnx, \pgny, \cols, \sbk and \pgn* write into; it is stored in each
    /// RtfState at '{' and put back at the matching '}'.
    /// </summary>
    SectionFormat m_sep = new SectionFormat();

    // colors for new color table entry
    int m_floatingRed = -1;
    /// <summary>
    /// A -1 red value means no \red keyword was seen for the pending entry, and ecParseChar then
    /// adds black at the ';' terminator; green and blue are read only when red is set.
    /// </summary>
    int m_floatingGreen = -1;
    int m_floatingBlue = -1;
    /// <summary>
    /// Position in m_fontTable of the font most recently defined (\f inside the font table) or
    /// selected (\f, \pnf); it is group-scoped through RtfState.
    /// </summary>
    int m_curFontEntryIndex = -1;

    /// <summary>
    /// Collects the raw text of a field instruction group; ecEndGroupAction reads it when the group
    /// closes to detect a HYPERLINK and then starts a new buffer.
    /// </summary>
    StringBuilder m_fieldInstruction = new StringBuilder();

    // Buffer for holding hex strings
    StringBuilder m_stringBuffer = new StringBuilder();

    // Stack holds saved state for groups
    Stack m_stateStack = new Stack();

    // Flags new row insert into table.
    bool m_bCanAddRow = true;

    /// <summary>
    /// Last border width parameter in twips; each use divides it by 1440 to store inches, so 15
    /// becomes about 0.0104.
    /// </summary>
    int borderWidth = -1;
    /// <summary>
    /// Color resolved by the last border color keyword through GetColorByIndex, then copied to the
    /// active cell or row side.
    /// </summary>
    Color cellBorderColor = Color.Black;
    /// <summary>
    /// Scratch value shared by the table width, spacing and padding cases; \cellx replaces it with
    /// a new instance after each cell so preferred-width values don't carry over.
    /// </summary>
    NumericUnit nVal = new NumericUnit();
    /// <summary>
    /// Pending cell background index; -1 means none, and the \cell handler applies any other value
    /// to the finished cell and then resets it to -1.
    /// </summary>
    int cellBackColorIndex = -1;

    /// <summary>
    /// Snapshot of the group-scoped state, created at each '{' and restored at the matching '}', so
    /// formatting set inside a group ends with it.
    /// </summary>
    internal class RtfState {
      internal SectionFormat m_sep;
      /// <summary>
      /// Destination and internal state are restored on pop, which is how leaving a font table,
      /// picture or skipped group returns the parser to the outer destination.
      /// </summary>
      internal RDS m_destinationState;
      internal RIS m_internalState;
      internal int m_fontIndex;
      internal int m_unicodeSkipCharCount;
      // for PARFORMAT
      internal int m_lang;
      // right to left
      internal bool m_righttoleft;

      /// <summary>
      /// Created empty here because ecPushRtfState fills them with CopyTo, so later edits to the
      /// live properties don't change the saved copy.
      /// </summary>
      internal CharacterProperties m_chp = new CharacterProperties();
      internal ParagraphProperties m_pap = new ParagraphProperties();
    }

    /// <summary>
    /// One stylesheet entry as it is parsed: m_id is the \s number, m_name the text before ';',
    /// m_pap the paragraph and character formatting, and destStyleIndex the index the target
    /// returned when the style was merged.
    /// </summary>
    internal class StyleEntry {
      public int destStyleIndex;
      public int m_id;
      public string m_name;
      public ParagraphProperties m_pap = new ParagraphProperties();
    }

    /// <summary>
    /// Entries in the order their ';' terminators were read; a new list replaces it each time a
    /// stylesheet destination starts.
    /// </summary>
    ArrayList m_styleEntries = new ArrayList();
    /// <summary>
    /// Maps a style id to the target's style index; TransferStyleSheet fills it and the \s keyword
    /// reads it, falling back to 0 for unknown ids.
    /// </summary>
    Hashtable m_styleMap = new Hashtable();

    // Holds raw bytes from rdsFontTable destination.
    // They will be encoded into the proper string when the destination is closed.
    // This addresses multiple issues like:
    //  - actual character set data being available at the end of the destination
    //  - \'xx sequences that don't handle double-byte encodings
    //  - surrogate pairs that were not properly handled by using the unicode text writer
    private readonly List<byte> _fontNameRawBytes = new List<byte>();

    /// <summary>
    /// Raw bytes of numbering text groups, kept as bytes for the same reason as the font-name
    /// buffer and decoded by GetEncodingString when each group closes.
    /// </summary>
    private readonly List<byte> _pnTextbRawBytes = new List<byte>();
    private readonly List<byte> _pnTextaRawBytes = new List<byte>();
    private readonly List<byte> _pnTextRawBytes = new List<byte>();

    // Misc. flags that recall what parsing has been done
    private bool m_bCheckIntegrity = false; // Check the integrity of the RTF as it is being parsed?
    /// <summary>
    /// Set by the first \rtf keyword; a later \rtf makes ecTranslateKeyword return ecEndOfFile,
    /// which ends decoding as if the input had run out.
    /// </summary>
    private bool m_bRTFKeywordParsed = false;
    /// <summary>
    /// While set, InternalDecode neither parses keywords nor passes characters on, which discards
    /// an unknown \* destination; ecPopRtfState clears it at the next '}'.
    /// </summary>
    private bool m_fSkipDestIfUnk = false;

    // Misc. working variables that don't need to be declared on stack
    private ParagraphProperties m_pap;
    /// <summary>
    /// Live character formatting; ecApplyPropChange writes here and ecPrintChar sends it to the
    /// target when m_bChpDirty is set.
    /// </summary>
    private CharacterProperties m_chp;

    // State stack management variables
    private int m_cGroup = 0;

    /// <summary>
    /// Decides where characters and keywords go: text output, a table being collected, picture
    /// data, numbering text, field parts or nowhere (rdsSkip).
    /// </summary>
    private RDS m_destinationState = RDS.rdsNorm;
    /// <summary>
    /// risNorm sends characters through ecParseChar, risHex reads hex digits (in bulk for pictures)
    /// and risBin passes every character to ecParseChar without brace or backslash handling.
    /// </summary>
    private RIS m_ris = RIS.risNorm;

    /// <summary>
    /// Decremented once for each character read in binary state; when it reaches zero or below,
    /// ecParseChar returns to risNorm.
    /// </summary>
    long cbBin;

    // These are used for 2-byte\3-byte character set processing
    private bool m_bLeadByteProcessing = false;
    /// <summary>
    /// First byte of a two-byte character, held after IsLeadByte accepted it until the next \'xx
    /// byte supplies the trail byte.
    /// </summary>
    private byte m_leadByte;

    // These vars need to persist between calls to ecParseRTFKeyword()/ecParseChar()
    private int m_unicodeCP = 0;

    // For RTF Picture parsing
    private PictureHeader m_floatingPict;

    private int m_floatingTabKind;
    private int m_floatingTabLead;
    // Unicode skip chars
    private int m_curUnicodeSkipCount;
    private int m_curUniSkipPos;

    /// <summary>
    /// Font-table entry being filled; set only by \f inside the font table, and also used by
    /// GetEncodingString to decode numbering text.
    /// </summary>
    private FontInfo2 m_curFontEntry;

    /// <summary>
    /// Dirty flags let many formatting keywords in a row cost one sync: ecPrintChar sends the
    /// properties only when a flag is set and then clears it.
    /// </summary>
    private bool m_bPapDirty = false;
    private bool m_bChpDirty = false;

    // Flag indicates whether the next text should be ignored
    // in order to maintain the appropriate number of skip characters.
    private bool m_bSkipAnsi;

    /****************************************************************************/
    // DECL: private void ResetCharacterProperties()

    void ResetCharacterProperties() {
      // \plain clears the character formatting and then reapplies the character part of the
      // current style entry, so the text returns to its style rather than to bare defaults.
      m_chp.Reset();
      // With no stylesheet parsed yet, only the plain reset applies; m_curStyleEntryIndex is valid
      // only after a stylesheet exists.
      if (m_styleEntries != null) {
        if (m_styleEntries.Count != 0) {
          StyleEntry styleEntry = (StyleEntry)m_styleEntries[m_curStyleEntryIndex];
          styleEntry.m_pap.CharacterProps.CopyTo(m_chp);
        }
      }
      // Marks the change so the next printed character carries the reset formatting.
      SetChpDirty();
    }

    /****************************************************************************/
    // DECL: private void ResetParagraphProperties()

    void ResetParagraphProperties() {
      // \pard resets paragraph formatting without reapplying a style, unlike the character reset
      // above.
      m_pap.Reset();
      SetPapDirty();
    }

    /****************************************************************************/
    // DECL: private void ResetSectionProperties()

    static void ResetSectionProperties() {
    }

    /****************************************************************************/
    // DECL: private void SetChpDirty()

    void SetChpDirty() {
      // Cleared again only after ecPrintChar has sent the formatting to the target.
      m_bChpDirty = true;
    }

    /****************************************************************************/
    // DECL: private void SetPapDirty()

    void SetPapDirty() {
      m_bPapDirty = true;
    }

    /****************************************************************************/
    // DECL: private enum RTFResCode : int {}

    internal enum RTFResCode : int {
      /// <summary>
      /// ecOK lets parsing continue; InternalDecode turns any other code into a RenderException
      /// through ThrowRTFException, except ecEndOfFile returned from keyword parsing, which stops
      /// the loop quietly.
      /// </summary>
      ecOK = 0,
      ecStackUnderflow,// Unmatched '}'
      ecStackOverflow,
      ecUnmatchedBrace,// RTF ended during an open group.
      ecInvalidHex,    // invalid hex character found in data
      ecBadTable,      // RTF table (sym or prop) invalid
      ecAssertion,     // Assertion failure
      ecEndOfFile,     // End of file reached while reading RTF

      ecBadFontTableIndex,
      ecOutOfMemory,
      ecMissignFontSelector,
      ecFontNameTooLong,
      ecUnknownFontIndex,
      ecUnknownColorIndex,
      ecBurstReadError,
      ecHexCharError,
      ecFail
    }

    /****************************************************************************/
    // DECL: private enum TopLeftBotRight

    private enum TopLeftBotRight {
      /// <summary>
      /// Selects which side of the current cell (tlbrCell) or row (tlbrRow) the following border
      /// style, width and color keywords apply to.
      /// </summary>
      None = 0,
      Top = 1,
      Left = 2,
      Bottom = 3,
      Right = 4
    }

    /// <summary>
    /// These small values come back from GetCodePageFromCharSet for symbol, OEM and Mac charsets;
    /// ecParseChar and the font-table branch fall back to 1252 if Encoding.GetEncoding throws
    /// ArgumentException, and GetEncodingString maps CP_OEMCP to 1252 first.
    /// </summary>
    private const int CP_ACP = 0; // current ANSI code page
    private const int CP_OEMCP = 1; // current OEM code page
    private const int CP_MACCP = 2; // current Macintosh code page
    private const int CP_THREAD_ACP = 3; // current thread ANSI code page
    private const int CP_SYMBOL = 42; // symbol code page (42)

    // codepages
    private const int ANSI_CHARSET = 0;

    /// <summary>
    /// RTF \fcharset values; DEFAULT_CHARSET and SYMBOL_CHARSET fonts skip code-page conversion of
    /// text bytes, and the font table decodes their names with the \ansicpg code page.
    /// </summary>
    private const int DEFAULT_CHARSET = 1;
    private const int SYMBOL_CHARSET = 2;
    private const int SHIFTJIS_CHARSET = 128;
    private const int HANGUL_CHARSET = 129;
    private const int GB2312_CHARSET = 134;// not define in windows.h
    private const int CHINESEBIG5_CHARSET = 136;
    private const int OEM_CHARSET = 255;
    private const int JOHAB_CHARSET = 130;
    private const int HEBREW_CHARSET = 177;
    private const int ARABIC_CHARSET = 178;
    private const int GREEK_CHARSET = 161;
    private const int TURKISH_CHARSET = 162;
    private const int VIETNAMESE_CHARSET = 163;
    private const int THAI_CHARSET = 222;
    private const int EASTEUROPE_CHARSET = 238;
    private const int RUSSIAN_CHARSET = 204;
    private const int MAC_CHARSET = 77;
    private const int BALTIC_CHARSET = 186;

    /// <summary>
    /// Scratch unit type set by the spacing and padding unit keywords: 3 gives Inches, any other
    /// value gives Auto.
    /// </summary>
    private UnitType valType;

    /// <summary>
    /// Index into m_styleEntries of the style that ResetCharacterProperties reapplies;
    /// TransferStyleSheet points it at the entry with id 0, or at the first entry when none has id
    /// 0.
    /// </summary>
    private int m_curStyleEntryIndex;

    /// <summary>
    /// Entry collecting keywords and name characters until ';' adds it to m_styleEntries and a
    /// fresh one replaces it.
    /// </summary>
    private RtfDecoder.StyleEntry m_floatingStyle;

    /// <summary>
    /// At most one of these is not None: the cell border keyword sets tlbrCell and clears tlbrRow,
    /// and the row border keyword does the reverse.
    /// </summary>
    private TopLeftBotRight tlbrCell = TopLeftBotRight.None;
    private TopLeftBotRight tlbrRow = TopLeftBotRight.None;

    /****************************************************************************/
    // DECL: private void BeforeOutput()

    // Line/paragraph ended, insert para mark
    private void BeforeOutput() {
      // table end check
      if (!m_bInTable) {
        // Text, a picture or a paragraph end arriving while no \intbl is in force closes an open
        // table first; m_bInTable is cleared by \trowd and \row, so text after \row without \intbl
        // ends the table.
        if (m_bTableStarted) {
          m_bTableStarted = false;
          m_target.ExternalTableEnd();
        }
      }

    }

    /****************************************************************************/
    // DECL: private RTFResCode ecPrintChar(char ch)

    private RTFResCode ecPrintChar(char ch) {
      // Order matters: the table is closed first, then paragraph and character formatting are
      // synced, and only then is the character inserted, so it takes the current formatting.
      BeforeOutput();

      if (m_bPapDirty) {
        m_target.SyncParaFormat(m_pap);
        m_bPapDirty = false;
      }

      if (m_bChpDirty) {
        m_target.SyncCharFormat(m_chp);
        m_bChpDirty = false;
      }

      m_target.ExternalInsertChar(ch);

      return RTFResCode.ecOK;
    }

    #region rtfparser

    /// <summary>
    /// Maps an RTF \fcharset number to a Windows code page, e.g. 128 gives 932 and 204 gives 1251;
    /// ANSI, DEFAULT and any unlisted charset fall to 1252.
    /// </summary>
    internal static int GetCodePageFromCharSet(int charSet) {
      switch (charSet) {
      case SYMBOL_CHARSET:
        return CP_SYMBOL;
      case 128:
        return 932; // The SHIFTJIS_CHARSET
      case 129:
        return 949; // The HANGEUL_CHARSET
      case 134:
        return 936; // The GB2312_CHARSET
      case 136:
        return 950; // The CHINESEBIG5_CHARSET
      case OEM_CHARSET:
        return CP_OEMCP;
      case HEBREW_CHARSET:
        return 1255;
      case ARABIC_CHARSET:
        return 1256;
      case GREEK_CHARSET:
        return 1253;
      case TURKISH_CHARSET:
        return 1254;
      case 222:
        return 874; // The THAI_CHARSET
      case EASTEUROPE_CHARSET:
        return 1250;
      case 204:
        return 1251; // The RUSSIAN_CHARSET
      case MAC_CHARSET:
        return CP_MACCP;
      case BALTIC_CHARSET:
        return 1257; // The BALTIC_CHARSET
      default:
        return 1252; // The ANSI_CHARSET
      }
    }

    /****************************************************************************/
    // DECL: private RTFResCode ecParseChar(char ch)

    private RTFResCode ecParseChar(char ch) {
      // The binary countdown runs before routing, so the character that ends binary mode is still
      // handled in the current destination.
      if (m_ris == RIS.risBin) {
        if (--cbBin <= 0) {
          m_ris = RIS.risNorm;
        }
      }

      // Each destination decides what a plain character means; text is output only for rdsNorm and
      // rdsFieldResult.
      switch (m_destinationState) {
      case RDS.rdsSkip:
        // Toss this character
        return RTFResCode.ecOK;
      case RDS.rdsNorm:
      case RDS.rdsFieldResult:
        if (m_bSkipAnsi && m_curUnicodeSkipCount > 0) {
          m_curUniSkipPos++;
          if (m_curUniSkipPos == m_curUnicodeSkipCount) {
            m_bSkipAnsi = false;
          }
          return RTFResCode.ecOK;
        }

        // Converts the byte through the font's charset code page; the lead-byte check keeps a
        // character already decoded from a \'xx pair from being converted a second time.
        if (!m_bLeadByteProcessing && m_chp.iFontIndex < m_fontTable.Count) {
          FontInfo2 fontInfo = (FontInfo2)m_fontTable[m_chp.iFontIndex];
          if (fontInfo.charSet != DEFAULT_CHARSET && fontInfo.charSet != SYMBOL_CHARSET) {
            int codepage = GetCodePageFromCharSet(fontInfo.charSet);
            Encoding encoding;
            try {
              encoding = Encoding.GetEncoding(codepage);
            }
            catch (ArgumentException) {
              encoding = Encoding.GetEncoding(1252);
            }

            bool doubleByteCharacter = false;

            // Decodes the single byte as the font's code page would; for single-byte code pages
            // the result is final.
            char chr = encoding.GetChars(new[] { (byte)ch })[0];

            // For code pages 932 and 936 a lone lead byte decodes to '?', which marks a
            // double-byte character; comparing with ch keeps a literal '?' from matching.
            if ((codepage == 932 || codepage == 936) && chr != ch && chr == '?') {
              doubleByteCharacter = true;
            }

            if (doubleByteCharacter) {
              // The trail byte is read straight from the input, bypassing the main loop, so it is
              // not checked for braces or backslashes.
              char second = getc();
              ch = encoding.GetChars(new[] { (byte)ch, (byte)second })[0];
            }
            else {
              ch = chr;
            }
          }
        }

        // Ends any lead-byte pairing, including the one whose decoded character just reached this
        // branch from ecTranslateKeyword.
        m_bLeadByteProcessing = false;
        return ecPrintChar(ch);
      case RDS.rdsColorTable:
        // We are only supporting the recognition of ';' as a terminator for each
        // RGB color tripple of <red, green, blue> found in the RTF color table
        if (ch == ';') {
          // To append the color if it was not specified
          if (m_floatingRed != -1) {
            // Entries are added in the order of their ';' terminators, so "\red255\green0\blue0;"
            // after a bare ';' becomes index 1, the index \cf1 refers to.
            Color c = Color.FromArgb((int)m_floatingRed, (int)m_floatingGreen, (int)m_floatingBlue);
            m_colorTable.Add(c);
          }
          else {
            // A ';' with no \red before it, as in the usual empty first entry, adds black.
            m_colorTable.Add(Color.Black);
          }
        }
        else {
          // Any other character between entries is ignored.
        }
        return RTFResCode.ecOK;
      case RDS.rdsStyleSheet:
        if (ch == ';') {
          // Characters before ';' form the style name; the ';' stores the entry and starts a new
          // one with id 0 until its \s keyword arrives.
          m_floatingStyle.m_name = m_stringBuffer.ToString().Trim();
          m_styleEntries.Add(m_floatingStyle);
          m_floatingStyle = new StyleEntry();
          m_floatingStyle.m_id = 0;
          m_stringBuffer = new StringBuilder();
        }
        else {
          m_stringBuffer.Append(ch);
        }

        return RTFResCode.ecOK;

      case RDS.rdsFontTable:
        // We are only supporting the recognition of ';' as a terminator for the font
        // table name for the particular font index parsed.
        if (ch == ';') {
          // A ';' closes one font name: the raw bytes are decoded with the code page of the
          // entry's \fcharset, or with the \ansicpg value for default and symbol charsets.
          if (m_curFontEntry == null) {
            // ThrowRTFException throws in every case, so the lines below never run with a null
            // entry.
            ThrowRTFException(RTFResCode.ecMissignFontSelector);
          }

          var charSet = (int)m_curFontEntry.charSet;
          int codepage = charSet == DEFAULT_CHARSET || charSet == SYMBOL_CHARSET ? m_unicodeCP : GetCodePageFromCharSet(charSet);
          Encoding encoding;
          try {
            encoding = Encoding.GetEncoding(codepage);
          }
          catch (ArgumentException) {
            encoding = Encoding.GetEncoding(1252);
          }

          m_curFontEntry.m_faceName = encoding.GetString(_fontNameRawBytes.ToArray());
          // Cleared so the next entry's name starts empty; \f in the font table clears it as well.
          _fontNameRawBytes.Clear();
          break;
        }
        // Every other character, spaces included, becomes a name byte; the char is cut to one
        // byte.
        _fontNameRawBytes.Add((byte)ch);
        break;
      case RDS.rdsPnTxtb:
        _pnTextbRawBytes.Add((byte)ch);
        break;
      case RDS.rdsPnTxta:
        _pnTextaRawBytes.Add((byte)ch);
        break;
      case RDS.rdsPnText:
        _pnTextRawBytes.Add((byte)ch);
        break;
      case RDS.rdsListTable:
      case RDS.rdsListTableList:
        break;
      case RDS.rdsPicture:
        // A picture group without a header and stream here raises a plain Exception, which ends
        // decoding.
        if (m_floatingPict == null || m_floatingPict.m_stream == null) {
          throw new Exception();
        }
        // Only characters routed through ecParseChar land here; hex picture data in the main loop
        // is bulk-decoded by BurstRead into the same stream.
        m_floatingPict.m_stream.WriteByte((byte)ch);
        break;
      case RDS.rdsField:
        break;
      case RDS.rdsFieldIntruction:
        // Instruction text is collected as-is; escaped characters arrive through
        // ecTranslateKeyword the same way.
        m_fieldInstruction.Append(ch);
        break;
      } //switch

      return RTFResCode.ecOK;
    }

    /****************************************************************************/
    // DECL: private RTFResCode ecPushRtfState()

    // Save relevant info on a stack of saved states.
    private RTFResCode ecPushRtfState() {
      // Called for every '{'; copies the live state into a new snapshot on m_stateStack and counts
      // the open group.
      var saveState = new RtfState();

      // CopyTo fills the snapshot's own objects, so later edits to m_chp and m_pap don't reach the
      // saved state.
      m_chp.CopyTo(saveState.m_chp);
      m_pap.CopyTo(saveState.m_pap);
      saveState.m_sep = m_sep;
      saveState.m_destinationState = m_destinationState;
      saveState.m_internalState = m_ris;

      saveState.m_fontIndex = m_curFontEntryIndex;
      saveState.m_unicodeSkipCharCount = m_curUnicodeSkipCount;

      saveState.m_lang = m_currentLang;
      saveState.m_righttoleft = m_curRightToLeft;

      m_stateStack.Push(saveState);

      // m_cGroup counts open groups and is checked only by the integrity test at the end of
      // InternalDecode.
      ++m_cGroup;
      return RTFResCode.ecOK;
    }

    /****************************************************************************/
    // DECL: private RTFResCode ecPopRtfState()

    // If we're ending a destination(color table, font table, stylesheet, or
    // info group), then we need to parse the table.
    private RTFResCode ecPopRtfState() {
      // A '}' with nothing on the stack is ignored, and m_cGroup is not changed.
      if (m_stateStack.Count == 0) {
        return RTFResCode.ecOK;
      }

      var savedState = (RtfState)m_stateStack.Pop();

      // Restoring the saved formatting and marking both dirty makes the target get the outer
      // formatting before the next character, even if nothing inside the group changed it.
      savedState.m_chp.CopyTo(m_chp);
      savedState.m_pap.CopyTo(m_pap);
      m_sep = savedState.m_sep;
      SetChpDirty();
      SetPapDirty();

      // A change of destination means the closing group opened that destination, so its end action
      // runs on the inner state before the outer one returns; in "{\fonttbl{\f0 Arial;}}" only the
      // outer '}' runs TransferFontTable.
      if (m_destinationState != savedState.m_destinationState) {
        RTFResCode eResCode;
        if ((eResCode = ecEndGroupAction(m_destinationState)) != RTFResCode.ecOK) {
          return eResCode;
        }
      }

      m_destinationState = savedState.m_destinationState;
      m_ris = savedState.m_internalState;
      m_curFontEntryIndex = savedState.m_fontIndex;

      m_curUnicodeSkipCount = savedState.m_unicodeSkipCharCount;

      // restore lang info
      m_currentLang = savedState.m_lang;
      m_curRightToLeft = savedState.m_righttoleft;

      // A pending fallback skip does not carry over a group boundary.
      m_bSkipAnsi = false;

      --m_cGroup;
      // Clearing the flag is enough for nested skipped groups: the destination restored for an
      // enclosing skipped group is still rdsSkip, and ecParseChar discards characters there.
      m_fSkipDestIfUnk = false;

      return RTFResCode.ecOK;
    }

    /// <summary>
    /// Throws in every case; ecUnknownFontIndex gets its own message resource, and other codes are
    /// appended to the generic parse-error text.
    /// </summary>
    private void ThrowRTFException(RTFResCode code) {
      if (code == RTFResCode.ecUnknownFontIndex) {
        throw new RenderException(Resources.UnknownRtfFontIndex + code.ToString());
      }
      else {
        throw new RenderException(Resources.RtfParseError + code);
      }
    }

    /****************************************************************************/
    // DECL: private void InitDecode()

    private void InitDecode() {
      // Init all vars here.

      m_bRTFKeywordParsed = false;
      // Called at the start of each decode so flags from an earlier input don't affect this one.
      m_fSkipDestIfUnk = false;
      m_cGroup = 0;
      m_destinationState = RDS.rdsNorm;
      m_ris = RIS.risNorm;
      m_bLeadByteProcessing = false;
      m_unicodeCP = 0;

      m_floatingRed = -1;
      m_floatingGreen = -1;
      m_floatingBlue = -1;

      m_floatingPict = null;

      m_bPapDirty = false;
      m_bChpDirty = false;

      m_bSkipAnsi = false;

      m_bInTable = false;
      m_bTableStarted = false;

      // New maps and tables mean every decode starts with an empty font table, color table and
      // their mappings to the target.
      m_colorMap = new Hashtable();
      m_fontMap = new Hashtable();
      m_ownerFontMap = new Hashtable();

      m_fontTable = new ArrayList();
      m_colorTable = new ArrayList();

      // Replaced before parsing because every formatting keyword writes into these objects.
      m_chp = new CharacterProperties();
      m_pap = new ParagraphProperties();
    }

    /// <summary>
    /// In string mode reads the next char; in stream mode reads one byte and still advances
    /// m_dataStrPos, which EOF compares with the cached stream length.
    /// </summary>
    private char getc() {
      if (m_dataStream == null) {
        return m_dataStr[m_dataStrPos++];
      }

      m_dataStrPos++;
      return (char)m_dataStream.ReadByte();
    }

    /// <summary>
    /// Steps back one character; in stream mode it seeks back one byte, which needs a seekable
    /// stream.
    /// </summary>
    private void ungetc() {
      m_dataStrPos--;
      if (m_dataStream != null) {
        m_dataStream.Seek(-1, SeekOrigin.Current);
      }
    }

    /// <summary>
    /// A null string counts as already at the end, so Decode with a null string produces no output.
    /// </summary>
    private bool EOF() {
      if (m_dataStream == null) {
        return m_dataStr == null || m_dataStrPos >= m_dataStr.Length;
      }
      else {
        // The byte counter, not the stream position, is compared, so BurstRead must add the bytes
        // it consumes to m_dataStrPos.
        return m_dataStrPos >= m_cachedStreamLen;
      }
    }

    /****************************************************************************/
    // DECL: public void Decode(string data, IRtfBuilder target)

    public void Decode(string data, IRtfBuilder target) {
      // Selects string mode: a null m_dataStream makes getc, ungetc and EOF use m_dataStr and
      // m_dataStrPos.
      m_dataStream = null;
      m_dataStr = data;
      m_dataStrPos = 0;
      InternalDecode(target);
    }

    /// <summary>
    /// Selects stream mode; reading starts at the stream's current position and ends after Length
    /// bytes have been counted.
    /// </summary>
    public void Decode(Stream data, IRtfBuilder target) {
      m_dataStream = data;
      // Length is read once here; the stream must support it, as it must support seeking for
      // ungetc.
      m_cachedStreamLen = m_dataStream.Length;
      m_dataStr = null;
      m_dataStrPos = 0;
      InternalDecode(target);
    }
    #endregion

    /****************************************************************************/
    // DECL: private void InternalDecode(IRtfBuilder target)

    private void InternalDecode(IRtfBuilder target) {
      // Digit countdown and accumulated value for hex data outside a picture group; picture hex
      // bypasses them through BurstRead.
      int c = 2; // nibble = 2 char.
      int cc = 0;
      bool endOfRtf = false;

      InitDecode(); // Inits all vars used in the routine
      m_target = target;

      // One character per pass; the binary state bypasses all brace and backslash handling so raw
      // bytes reach ecParseChar unchanged.
      while (!EOF()) {
        char chr = getc();

        // A negative group count is reported on the next character read rather than when it
        // happens.
        if (m_cGroup < 0) {
          ThrowRTFException(RTFResCode.ecStackUnderflow);
        }

        RTFResCode eResCode;

        if (m_ris == RIS.risBin) {
          eResCode = ecParseChar(chr);
          if (eResCode != RTFResCode.ecOK) {
            ThrowRTFException(eResCode);
          }
        }
        else {
          switch (chr) {
          // NUL, CR and LF are not content in RTF; line breaks in the output come only from \par
          // and similar keywords.
          case '\0':
            continue;
          case '\n':
            continue;
          case '\r':
            continue;
          // Every '{' saves the state, even inside skipped groups, so every '}' has a matching
          // entry to pop.
          case '{':
            eResCode = ecPushRtfState();
            if (eResCode != RTFResCode.ecOK) {
              ThrowRTFException(eResCode);
            }
            continue;
          case '}':
            eResCode = ecPopRtfState();
            if (eResCode != RTFResCode.ecOK) {
              ThrowRTFException(eResCode);
            }
            continue;
          case '\\':
            // While an unknown destination is skipped, a backslash is not parsed as a keyword; an
            // escaped brace or backslash after it is consumed so it cannot open or close a group,
            // and any other character is pushed back and discarded on the next pass.
            if (m_fSkipDestIfUnk) {
              if (!EOF()) {
                char c2 = getc();

                // an escaped brace or backslash is dropped with the skipped group
                if (c2 != '{' && c2 != '}' && c2 != '\\') {
                  ungetc(); // push back the non-ctrl char
                }
              }
            }
            else {
              // Reads the keyword after the backslash and applies it; errors other than end of
              // input become exceptions.
              eResCode = ecParseRtfKeyword();
              if (eResCode != RTFResCode.ecOK) {
                // ecEndOfFile comes from a backslash at the very end or from a second \rtf; break
                // only leaves the switch, and the endOfRtf test right after it leaves the loop.
                if (eResCode == RTFResCode.ecEndOfFile) {
                  // Hit EOF of RTF.
                  m_cGroup--;
                  endOfRtf = true;
                  break;
                }
                ThrowRTFException(eResCode);
              }
            }
            continue;
          }

          if (endOfRtf) {
            break;
          }

          // Plain characters are discarded while an unknown destination is being skipped.
          if (!m_fSkipDestIfUnk) {
            if (m_ris == RIS.risNorm) {
              eResCode = ecParseChar(chr);
              if (eResCode != RTFResCode.ecOK) {
                ThrowRTFException(eResCode);
              }
            }
            else {
              // parsing hex data

              if (m_ris != RIS.risHex) {
                ThrowRTFException(RTFResCode.ecInvalidHex); // found unparsed data in RTF
              }

              // Picture hex is decoded in bulk from the current character, so the character just
              // read is pushed back first; BurstRead then advances the read position by what it
              // consumed.
              if (m_destinationState == RDS.rdsPicture) {
                // fast parse Burst data
                ungetc();
                RTFResCode res = BurstRead();
                if (res != RTFResCode.ecOK) {
                  ThrowRTFException(res);
                }
                continue;
              }

              // Builds a byte from hex digits, accepting upper and lower case; any other character
              // raises ecInvalidHex.
              cc <<= 4;

              if (Char.IsDigit(chr)) {
                cc += chr - '0';
              }
              else if (Char.IsLower(chr)) {
                if (chr < 'a' || chr > 'f') {
                  ThrowRTFException(RTFResCode.ecInvalidHex);
                }
                cc += 10 + chr - 'a';
              }
              else {
                if (chr < 'A' || chr > 'F') {
                  ThrowRTFException(RTFResCode.ecInvalidHex);
                }
                cc += 10 + chr - 'A';
              }

              --c;
              if (c != 0) {
                eResCode = ecParseChar((char)cc);
                if (eResCode != RTFResCode.ecOK) {
                  ThrowRTFException(eResCode);
                }
                c = 2;
                cc = 0;
              }
            }
          }
        }
      } // EOF

      // Unbalanced braces are reported only when m_bCheckIntegrity is set; otherwise groups left
      // open at the end are dropped without error.
      if (m_bCheckIntegrity) {
        if (m_cGroup < 0) {
          ThrowRTFException(RTFResCode.ecStackUnderflow);
        }

        if (m_cGroup > 0) {
          ThrowRTFException(RTFResCode.ecUnmatchedBrace);
        }
      }
    }

    /// <summary>
    /// ASCII-only test, so a control word name ends at the first non-ASCII character.
    /// </summary>
    private static bool IsLetter(char ch) {
      return (ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z');
    }

    /// <summary>
    /// ASCII-only digit test used to read keyword parameters.
    /// </summary>
    private static bool IsDigit(char ch) {
      return (ch >= '0' && ch <= '9');
    }

    /// <summary>
    /// Decodes numbering text bytes with the code page of m_curFontEntry, the last entry defined in
    /// the font table: symbol and OEM charsets use 1252 and the default charset uses the \ansicpg
    /// value.
    /// </summary>
    private string GetEncodingString(List<byte> rawBytes) {
      int codepage = 0;
      if (m_curFontEntry.charSet == SYMBOL_CHARSET) {
        codepage = 1252;
      }
      else {
        codepage = m_curFontEntry.charSet == DEFAULT_CHARSET ? m_unicodeCP : GetCodePageFromCharSet(m_curFontEntry.charSet);
        if (codepage == CP_OEMCP) {
          codepage = 1252;
        }
      }

      return Encoding.GetEncoding(codepage).GetString(rawBytes.ToArray());
    }

    /****************************************************************************/
    // DECL: private RTFResCode ecParseRtfKeyword()

    private RTFResCode ecParseRtfKeyword() {
      char chr;
      bool fParam = false;
      bool fNeg = false;
      int param = 0;

      ++m_curKeywordIndex;

      var keywordBuilder = new StringBuilder();
      var paramBuilder = new StringBuilder();

      // A backslash that is the last character of the input ends decoding through ecEndOfFile.
      if (EOF()) {
        return RTFResCode.ecEndOfFile;
      }

      chr = getc(); // char after '\\'

      // control symbols (escape sequences MUST read all chars)
      if (!char.IsLetterOrDigit(chr)) {
        // Control symbols: "\*" followed by a backslash becomes the prefix "*\" of a destination
        // word, so "\*\pnseclvl1" yields keyword "*\pnseclvl" with parameter 1; any other symbol
        // such as \' or \~ is sent on as a one-character keyword.
        bool isDestination = false;
        if (chr == '*') {
          if (getc() != '\\') {
            ungetc();
          }
          else {
            chr = getc();
            keywordBuilder.Append("*\\");
            isDestination = true;
          }
        }

        if (!isDestination) {
          // single char symbol, assume it is a keyword
          return ecTranslateKeyword(chr.ToString(), 0, fParam);
        }
      }

      // control word
      while (!EOF() && IsLetter(chr)) {
        keywordBuilder.Append(chr);
        chr = getc();
      }

      // A minus directly after the word negates the parameter, so "\li-360" gives -360.
      if (chr == '-') {
        fNeg = true;
        if (EOF()) {
          return RTFResCode.ecEndOfFile;
        }
        chr = getc();
      }

      // "\fs24" gives keyword "fs", parameter 24 and fParam true; fParam lets ecTranslateKeyword
      // tell "\b" from "\b0".
      if (IsDigit(chr)) {
        fParam = true; // a digit after the control means we have a parameter

        while (IsDigit(chr)) {
          paramBuilder.Append(chr);
          chr = getc();
        }
        try {
          // Parameters of 16 or more digits become 0; shorter ones that still overflow an int
          // throw OverflowException, which is swallowed and leaves param at 0.
          if (paramBuilder.ToString().Length < 16) {
            param = Convert.ToInt32(paramBuilder.ToString());
            if (fNeg) {
              param = -param;
            }
          }
          else {
            param = 0;
          }
        }
        catch (Exception) {
        }
      }

      // A single space after a control word is its delimiter and is consumed; any other character
      // is pushed back and read again as content.
      if (chr != ' ') {
        ungetc(); // Unget chr 
      }

      return ecTranslateKeyword(keywordBuilder.ToString(), param, fParam);
    }

    /****************************************************************************/
    // DECL: private RTFResCode ecTranslateKeyword(string keyword, int param, bool fParam)

    private RTFResCode ecTranslateKeyword(string keyword, int param, bool fParam) {
      // An empty keyword, such as a backslash followed directly by a digit, is ignored.
      if (keyword.Length == 0) {
        return RTFResCode.ecOK;
      }
      // handle escape seq
      if (keyword[0] == '\'') {
        char ch;

        // "\'e9" reads two hex digits and yields the byte 0xE9; CR and LF between the digits are
        // skipped.
        if (EOF()) return RTFResCode.ecHexCharError;
        char h = getc();
        while ((h == '\r') || (h == '\n')) h = getc();

        if (EOF()) return RTFResCode.ecHexCharError;
        char h2 = getc();
        while ((h2 == '\r') || (h2 == '\n')) h2 = getc();

        // convert 2 digit hex value to char
        string sByte = new string(new[] { h, h2 });

        try {
          // A pair that is not valid hex returns ecHexCharError, which InternalDecode turns into
          // an exception.
          ch = (char)Int16.Parse(sByte, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }
        catch (Exception) {
          return RTFResCode.ecHexCharError;
        }

        bool fCanAdvance = false; //if trail byte of MBCS, dont advance position

        // record this raw character byte for later when we determine the encoding
        if (m_destinationState == RDS.rdsFontTable) {
          _fontNameRawBytes.Add((byte)ch);
          return RTFResCode.ecOK;
        }

        if (m_destinationState == RDS.rdsPnTxtb) {
          _pnTextbRawBytes.Add((byte)ch);
          return RTFResCode.ecOK;
        }

        if (m_destinationState == RDS.rdsPnTxta) {
          _pnTextaRawBytes.Add((byte)ch);
          return RTFResCode.ecOK;
        }

        if (m_destinationState == RDS.rdsPnText) {
          _pnTextRawBytes.Add((byte)ch);
          return RTFResCode.ecOK;
        }

        if (m_bSkipAnsi && m_curUnicodeSkipCount > 0) {
          m_curUniSkipPos++;
          if (m_curUniSkipPos == m_curUnicodeSkipCount) {
            m_bSkipAnsi = false;
          }
          return RTFResCode.ecOK;
        }

        // Second byte of a pair: decoded with the lead byte using the code page IsLeadByte
        // recorded; if that yields exactly one character it is passed on, otherwise the byte
        // continues below on its own.
        if (m_bLeadByteProcessing) {
          byte[] bytes = new byte[3];
          if (m_bLeadByteProcessing) {
            bytes[0] = m_leadByte;
            bytes[1] = (byte)ch;

            char[] chars = Encoding.GetEncoding(_doubleBytesCodePage)
            .GetChars(bytes, 0, 2);

            if (chars.Length == 1) {
              return ecParseChar(chars[0]);
            }
          }
        }
        else if (IsLeadByte(ch)) {
          m_leadByte = (byte)ch;
          m_bLeadByteProcessing = true;
          return RTFResCode.ecOK; //don't print this time
        }

        if (fCanAdvance) {
          return ecPrintChar(ch);
        }
        else {
          // A single-byte \'xx goes through ecParseChar so it is converted with the current font's
          // code page like plain text.
          return ecParseChar(ch);
        }
      }
      else if (keyword[0] == '*' || keyword == "pntxtb" || keyword == "pntxta") {
        // "*\pn" drops its prefix and is looked up as "pn"; every other starred word keeps "*\",
        // so unless the keyword table knows that exact form the unknown-keyword branch below skips
        // its group.
        if (keyword.Length > 2) {
          string str2 = keyword.Substring(2);
          if (str2 == "pn") {
            keyword = str2; //Output new pap style
          }
        }
      }
      else {
        // Model after original sample code,
        // handle a regular token here
        switch (m_destinationState) {
        // In table, picture and numbering destinations keywords go to dedicated parsers; the other
        // destinations fall through to the general keyword lookup below.
        case RDS.rdsColorTable:
          return ecParseColorTableKeyword(keyword, param, fParam);

        case RDS.rdsFontTable:
          {
            // Destination keywords inside the font table still go through ecChangeDest; only plain
            // font keywords go to ecParseFontTableKeyword.
            KeywordTable.KeywordEntry res = new KeywordTable.KeywordEntry();

            if (!KeywordTable.Lookup(keyword, ref res) || res.m_type != KeywordType.kwdDest) {
              return ecParseFontTableKeyword(keyword, param, fParam);
            }
          }
          break;

        case RDS.rdsStyleSheet:
          return ecParseStyleSheetKeyword(keyword, param, fParam);

        case RDS.rdsPicture:
          return ecParsePicture(keyword, param, fParam);

        case RDS.rdsListTable:
        case RDS.rdsListTableList:
          return ecParseListTableKeyword(keyword, param, fParam);

        case RDS.rdsPn:
          return ecParsePnKeyword(keyword, param, fParam);

        case RDS.rdsPnText:
          return ecParsePnTextKeyword(keyword, param, fParam);
        }
      }

      KeywordTable.KeywordEntry entry = new KeywordTable.KeywordEntry();

      // Unknown keywords are ignored, but an unknown starred destination makes the whole group
      // skipped.
      if (!KeywordTable.Lookup(keyword, ref entry)) {
        if (keyword[0] == '*') {
          m_destinationState = RDS.rdsSkip;
          m_fSkipDestIfUnk = true;
        }
        return RTFResCode.ecOK;
      }

      m_fSkipDestIfUnk = false;
      switch (entry.m_type) {
      case KeywordType.kwdProp:
        // With no parameter written, a constant entry's default value is used, so "\b" and "\b0"
        // can differ.
        if (entry.m_bIsConst && !fParam) {
          param = entry.m_paramValue;
        }
        // Table keywords sharing one property id read m_paramValue from this entry to know which
        // side they set.
        m_keyWordItem = entry;
        return ecApplyPropChange(entry.m_id, param);

      case KeywordType.kwdChar:
        // A symbol keyword goes through ecParseChar so the current destination decides what
        // happens to it, while the wide-character kind below is printed directly.
        return ecParseChar(Convert.ToChar(entry.m_paramValue));

      case KeywordType.kwdCharW:
        return ecPrintChar(Convert.ToChar(entry.m_paramValue));

      case KeywordType.kwdDest:
        return ecChangeDest(entry.m_id);

      case KeywordType.kwdSpec:
        return ecParseSpecialKeyword(ref entry);

      case KeywordType.kwdGlobal:
        switch (entry.m_id) {
        // The first \rtf records the version; a second one ends decoding, so text after a second
        // header is not read.
        case IPROP.iGlobalRTFVersion:
          if (m_bRTFKeywordParsed) {
            return RTFResCode.ecEndOfFile; // Second \rtf keyword, oh oh!
          }
          else {
            m_bRTFKeywordParsed = true;
            m_rtfVersion = param;
          }
          break;

        case IPROP.iGlobalCharset0:
        case IPROP.iGlobalCharset1:
        case IPROP.iGlobalCharset2:
        case IPROP.iGlobalCharset3:
          m_characterSet = (int)entry.m_id - 133;
          break;

        case IPROP.iGlobalUnicodeCP:
          // Code page from \ansicpg, used for default-charset fonts and their names.
          m_unicodeCP = param;
          break;

        case IPROP.iGlobalDefaultFont:
          // Stored only; the \deff font is not applied to m_chp in this code.
          m_defaultFontIndex = param;
          break;

        case IPROP.iGlobalDefaultLang:
          m_defaultLanguage = param;
          m_currentLang = param;
          break;

        case IPROP.iGlobalDefaultTabWidth:
          m_defaultTabWidth = param;
          // The default tab width is passed to the target at once rather than kept with the
          // paragraph formatting.
          if (m_target != null) {
            m_target.SetDefaultTabWidth(m_defaultTabWidth);
          }
          break;
        }
        break;

      default:
        return RTFResCode.ecBadTable;
      }

      return RTFResCode.ecOK;
    }

    /****************************************************************************/
    // DECL: private RTFResCode ecChangeDest(IPROP dest)

    private RTFResCode ecChangeDest(IPROP dest) {
      // Once a group is skipped, destination keywords inside it can't switch it back on.
      if (m_destinationState == RDS.rdsSkip) { // if already skipping this group
        return RTFResCode.ecOK; // don't locationize
      }

      // Is the destination is matched then continue
      switch (dest) {
      case IPROP.idestPict:
        // A new header and memory stream take the picture bytes until the group closes and
        // ecEndGroupAction turns them into an image.
        m_destinationState = RDS.rdsPicture;
        m_floatingPict = new PictureHeader();
        if (m_floatingPict == null) {
          return RTFResCode.ecOutOfMemory;
        }
        m_floatingPict.m_stream = new MemoryStream();
        if (m_floatingPict.m_stream == null) {
          return RTFResCode.ecOutOfMemory;
        }
        break;

      case IPROP.idestFontTable:
        m_destinationState = RDS.rdsFontTable;
        break;

      case IPROP.idestColorTable:
        m_destinationState = RDS.rdsColorTable;
        // Only red is reset at the start of the color table; see the ';' handling in ecParseChar.
        m_floatingRed = -1;
        break;

      case IPROP.idestStyleSheet:
        m_destinationState = RDS.rdsStyleSheet;
        // A new stylesheet discards entries from any earlier one and points the current style back
        // at position 0.
        m_curStyleEntryIndex = 0;
        m_styleEntries = new ArrayList();
        m_floatingStyle = new StyleEntry();
        m_floatingStyle.m_id = 0;
        break;

      case IPROP.idestField:
        m_destinationState = RDS.rdsField;
        break;

      case IPROP.idestFieldInstruction:
        m_destinationState = RDS.rdsFieldIntruction;
        break;

      case IPROP.idestFieldResult:
        {
          m_destinationState = RDS.rdsFieldResult;
          break;
        }

      // Skip all these control groups.
      case IPROP.idestListTable:
      // List table groups are skipped entirely, so their keywords and text never reach the output.
      case IPROP.idestListTableList:
      case IPROP.idestListTableLevel:
      case IPROP.idestSkip:
        m_destinationState = RDS.rdsSkip;
        break;

      case IPROP.idestPn:
        // \pn marks the paragraph as numbered before its numbering keywords are parsed.
        m_pap.m_bulletFormat.IsNumbered = true;
        m_destinationState = RDS.rdsPn;
        break;

      case IPROP.idestPnText:
        m_destinationState = RDS.rdsPnText;
        break;

      case IPROP.idestPnTxtb:
        m_destinationState = RDS.rdsPnTxtb;
        break;

      case IPROP.idestPnTxta:
        m_destinationState = RDS.rdsPnTxta;
        break;

      default:
        // Destination ids with no case here are skipped rather than treated as text.
        m_destinationState = RDS.rdsSkip; // when in doubt, skip it...
        break;
      } // switch

      return RTFResCode.ecOK;
    }

    /****************************************************************************/
    // DECL: private RTFResCode ecApplyPropChange(IPROP prop, int val)

    // Set property "prop" to value "val"
    private RTFResCode ecApplyPropChange(IPROP prop, int val) {
      // Applies a property to the live paragraph and character formatting.
      return ecApplyPropChangeEx(m_pap, m_chp, prop, val);
    }

    /// <summary>
    /// Routes a stylesheet property into the style being built, so its formatting becomes part of
    /// the entry instead of the running text.
    /// </summary>
    private RTFResCode ecApplyStylePropChange(IPROP prop, int val) {
      return ecApplyPropChangeEx(m_floatingStyle.m_pap, m_floatingStyle.m_pap.CharacterProps, prop, val);
    }

    // Common to ecApplyPropChange and ecApplyStylePropChange.
    private RTFResCode ecApplyPropChangeEx(ParagraphProperties pap, CharacterProperties chp, IPROP prop, int val) {
      // Properties inside a skipped group have no effect.
      if (m_destinationState == RDS.rdsSkip) {
        // if we're skipping text,
        return RTFResCode.ecOK; // don't do anything
      }

      // do property translation
      switch (prop) {
      // A value of 1 flips bold rather than setting it, so two such keywords in a row cancel out;
      // any other value turns bold off.
      case IPROP.ipropBold:
        if (val == 1) {
          chp.bBold = !chp.bBold;
        }
        else {
          chp.bBold = false;
        }
        SetChpDirty();
        break;

      case IPROP.ipropItalic:
        if (val == 1) {
          chp.bItalic = !chp.bItalic;
        }
        else {
          chp.bItalic = false;
        }
        SetChpDirty();
        break;

      // Index 0 stores 0 directly; any other \cf index is translated through m_colorMap into the
      // target's index, and an index not yet mapped returns ecUnknownColorIndex, which stops
      // decoding.
      case IPROP.ipropTextColor:
        if (val == 0) {
          chp.textColor = 0;
        }
        else if (!m_colorMap.ContainsKey((short)val)) {
          return RTFResCode.ecUnknownColorIndex;
        }
        else {
          chp.textColor = (short)m_colorMap[(short)val];
        }
        SetChpDirty();
        break;

      case IPROP.ipropBackColor:
        if (val == 0) {
          chp.backColor = 0;
        }
        else if (!m_colorMap.ContainsKey((short)val)) {
          return RTFResCode.ecUnknownColorIndex;
        }
        else {
          chp.backColor = (short)m_colorMap[(short)val];
        }
        SetChpDirty();
        break;

      case IPROP.ipropHidden:
        // These flags flip on every occurrence whatever the parameter, so "\v0" also flips hidden
        // text.
        chp.bHidden = !chp.bHidden;
        SetChpDirty();
        break;

      case IPROP.ipropRevDeleted:
        chp.bRMarkDel = !chp.bRMarkDel;
        SetChpDirty();
        break;

      case IPROP.ipropProtect:
        chp.bProtect = !chp.bProtect;
        SetChpDirty();
        break;

      case IPROP.ipropStrike:
        if (val == 1) {
          chp.bStrike = !chp.bStrike;
        }
        else {
          chp.bStrike = false;
        }
        SetChpDirty();
        break;

      case IPROP.ipropSubscript:
        // supersubscript uses 2 for subscript, 1 for superscript and 0 for neither.
        chp.supersubscript = 2;
        SetChpDirty();
        break;

      case IPROP.ipropSuperscript:
        chp.supersubscript = 1;
        SetChpDirty();
        break;

      case IPROP.ipropNosubsuper:
        chp.supersubscript = 0;
        SetChpDirty();
        break;

      case IPROP.ipropVPositionUp:
        chp.vPosition = (int)(val / 2);
        SetChpDirty();
        break;

      case IPROP.ipropVPositionDown:
        chp.vPosition = -val;
        SetChpDirty();
        break;

      case IPROP.ipropDefLangFe:
        m_deflangfe = val;
        break;

      case IPROP.ipropSkipAnsi:
        m_curUnicodeSkipCount = val;
        m_curUniSkipPos = 0;
        break;

      case IPROP.ipropUnicode:
        ushort us = (ushort)(val & 0xffff);

        ecPrintChar(Convert.ToChar(us));

        if (m_curUnicodeSkipCount == 0) {
          char ch = Convert.ToChar(us);

          UnicodeEncoding encoding = new UnicodeEncoding();
          m_curUnicodeSkipCount = encoding.GetByteCount(ch.ToString()) - 1;
        }

        m_curUniSkipPos = 0;
        // Makes ecParseChar and \'xx handling drop the next fallback characters.
        m_bSkipAnsi = true;

        break;

      case IPROP.ipropUnderline:
        chp.underlineStyle = (short)val;
        SetChpDirty();
        break;

      // \fN: m_ownerFontMap gives the entry's position in m_fontTable and m_fontMap gives the
      // target's font index; with \f2 at position 1 merged to target index 6, m_curFontEntryIndex
      // becomes 1 and iFontIndex 6. The font table must have closed first.
      case IPROP.ipropFontSelect:
        // handle unicode font mapping here
        if (!m_ownerFontMap.ContainsKey(val)) {
          return RTFResCode.ecUnknownFontIndex;
        }

        m_curFontEntryIndex = (int)m_ownerFontMap[val];

        if (!m_fontMap.ContainsKey(val.ToString())) {
          return RTFResCode.ecUnknownFontIndex;
        }
        chp.iFontIndex = Convert.ToInt16(m_fontMap[val.ToString()]);
        SetChpDirty();
        break;

      case IPROP.ipropFontSize:
        if (val == 0) {
          Console.WriteLine("");
        }
        // The parameter is stored unchanged, so \fs24 stores 24.
        chp.fontSizeH = (short)val;
        SetChpDirty();

        break;

      case IPROP.ipropCaps:
        // \caps: 2 flips the flag, 0 clears it and any other value sets it.
        if (val == 2) {
          chp.bCaps = !chp.bCaps;
        }
        else if (val == 0) {
          chp.bCaps = false;
        }
        else {
          chp.bCaps = true;
        }
        SetChpDirty();
        break;

      case IPROP.ipropStyleIndex:
        // Unknown style ids fall back to index 0; afterwards the character formatting is replaced
        // with the character part carried by pap.
        if (m_styleMap[val] != null) {
          pap.styleIndex = (int)m_styleMap[val];
        }
        else {
          pap.styleIndex = 0; //base style
        }
        pap.CharacterProps.CopyTo(chp);
        SetChpDirty();
        SetPapDirty();
        break;

      case IPROP.ipropPlain:
        // Reapplies the current style's character formatting after the reset.
        ResetCharacterProperties();
        break;

      case IPROP.ipropPard:
        ResetParagraphProperties();
        break;

      case IPROP.ipropPnLvl:
        // The fixed levels in the next cases match the ones ecParsePnKeyword uses for \pnlvlblt,
        // \pnlvlbody and \pnlvlcont.
        pap.m_bulletFormat.pnlevel = val;
        SetPapDirty();
        break;

      case IPROP.ipropPnLvlblt:
        pap.m_bulletFormat.pnlevel = 11;
        SetPapDirty();
        break;

      case IPROP.ipropPnLvlBody:
        pap.m_bulletFormat.pnlevel = 10;
        SetPapDirty();
        break;

      case IPROP.ipropPnLvlCont:
        pap.m_bulletFormat.pnlevel = 0;
        SetPapDirty();
        break;

      case IPROP.ipropPnIndent:
        pap.m_bulletFormat.pnindent = val;
        SetPapDirty();
        break;

      case IPROP.ipropPnStart:
        pap.m_bulletFormat.pnstart = val;
        SetPapDirty();
        break;

      case IPROP.ipropPnF:
        // Same two-step font lookup as \f, but the result goes to the numbering characters.
        if (!m_ownerFontMap.ContainsKey(val)) {
          return RTFResCode.ecUnknownFontIndex;
        }

        m_curFontEntryIndex = (int)m_ownerFontMap[val];

        if (!m_fontMap.ContainsKey(val.ToString())) {
          return RTFResCode.ecUnknownFontIndex;
        }
        pap.m_bulletFormat.NumberingCharProps.iFontIndex = Convert.ToInt16(m_fontMap[val.ToString()]);
        SetPapDirty();
        break;

      case IPROP.ipropPnFs:
        pap.m_bulletFormat.NumberingCharProps.fontSizeH = (short)val;
        SetPapDirty();
        break;

      case IPROP.ipropLeftInd:
        // Indents are stored in twips as given.
        pap.dxaLeft = val;
        SetPapDirty();
        break;

      case IPROP.ipropRightInd:
        pap.dxaRight = val;
        SetPapDirty();
        break;

      case IPROP.ipropFirstInd:
        pap.dxaFirst = val;
        SetPapDirty();
        break;

      case IPROP.ipropRightToLeft:
        pap.righttoleft = val != 0;
        SetPapDirty();
        break;

      case IPROP.ipropJust:
        // Distributed justification is not supported, fall back to left
        if (val == 6) {
          val = 0;
        }
        pap.Justification = (byte)val;
        SetPapDirty();
        break;

      // A document-level keyword: it turns on widow control in the target instead of changing the
      // paragraph.
      case IPROP.ipropDOPKeepTogether:
        if (m_target != null) {
          m_target.SetWidowCtrl(true);
        }
        break;

      case IPROP.ipropKeepTogether:
        pap.keeptogether = val;
        SetPapDirty();
        break;

      case IPROP.iAutoSpaceAlpha:
        // These flags don't mark the paragraph dirty, so the target receives them with the next
        // sync caused by another change.
        pap.autospacealpha = 1;
        break;

      case IPROP.iAutoSpaceNum:
        pap.autospacenum = 1;
        break;

      case IPROP.ipropOverflowPunc:
        // Stored inverted: a parameter of 0 sets the flag and any other value clears it.
        pap.overflowpunc = (val == 0);
        SetPapDirty();
        break;

      case IPROP.ipropNoCWrap:
        pap.nowordbreak = (val == 0);
        SetPapDirty();
        break;

      case IPROP.ipropNoWWrap:
        pap.nowordwrap = (val == 0);
        SetPapDirty();
        break;

      case IPROP.ipropParFontAlignment:
        pap.parfontAlignment = val;
        break;

      case IPROP.ipropSpaceBefore:
        pap.dyaBefore = val;
        SetPapDirty();
        break;

      case IPROP.ipropSpaceAfter:
        pap.dyaAfter = val;
        SetPapDirty();
        break;

      case IPROP.ipropLineSpacing:
        pap.lineSpacing.dyaLine = val;
        SetPapDirty();
        break;

      case IPROP.ipropLineSpacingMult:
        pap.lineSpacing.fMultLinespace = val != 0;
        SetPapDirty();
        break;

      case IPROP.ipropLang:
        // m_curRightToLeft is group-scoped through RtfState; other languages clear it but leave
        // pap.righttoleft as it was.
        pap.language = val;

        // Hebrew (1037) text is laid out right to left.
        if (pap.language == 1037) {
          m_curRightToLeft = true;
          pap.righttoleft = true;
        }
        else {
          m_curRightToLeft = false;
        }

        SetPapDirty();
        break;

      case IPROP.ipropTabKind:
        // Held until the next tab stop keyword records it.
        m_floatingTabKind = val;
        SetPapDirty();
        break;

      case IPROP.ipropTabLead:
        m_floatingTabLead = val;
        SetPapDirty();
        break;

      case IPROP.ipropTab:
      case IPROP.ipropBarTab:
        // A bar tab forces alignment 4; the position and a descriptor byte with alignment in the
        // low three bits and leader shifted left by 3 are added, so alignment 2 with leader 1
        // gives 10.
        if (prop == IPROP.ipropBarTab) {
          m_floatingTabKind = 4;
        }
        // The tab lists are created on first use and grow with each tab stop in the paragraph.
        if (pap.dxTab == null) {
          pap.dxTab = new List<int>();
        }
        if (pap.tabDesc == null) {
          pap.tabDesc = new List<byte>();
        }
        pap.dxTab.Add(val);
        pap.tabDesc.Add((byte)(m_floatingTabKind | (m_floatingTabLead << 3)));

        // reset
        m_floatingTabKind = 0;
        m_floatingTabLead = 0;

        SetPapDirty();
        break;

      case IPROP.ipropXaLeft:
        // Page margins and paper size go straight to the target and are not group-scoped.
        if (m_target != null) {
          m_target.SetLeftMargin(val);
        }
        break;

      case IPROP.ipropXaRight:
        if (m_target != null) {
          m_target.SetRightMargin(val);
        }
        break;

      case IPROP.ipropXaPage:
        if (m_target != null) {
          m_target.SetPaperWidth(val);
        }
        break;

      case IPROP.ipropYaPage:
        if (m_target != null) {
          m_target.SetPaperHeight(val);
        }
        break;

      case IPROP.ipropPgnX:
        // Section values are written into m_sep in place.
        m_sep.PageXOffset = val;
        break;

      case IPROP.ipropPgnY:
        m_sep.PageYOffset = val;
        break;

      case IPROP.ipropCols:
        m_sep.cCols = val;
        break;

      case IPROP.ipropSbk:
        m_sep.SectionBreak = (SBK)val;
        break;

      case IPROP.ipropPgnFormat:
        m_sep.pgnFormat = (PGN)val;
        break;

      case IPROP.ipropSectd:
        ResetSectionProperties();
        break;

      case IPROP.ipropTRowStart:
        // \trowd starts a table if none is open and ends the in-cell state of the previous row.
        CheckIfTableStarted();

        m_bInTable = false;

        // External table begin
        if (m_bCanAddRow) {
          m_target.ExternalInsertTableRow(m_Row);
          m_bCanAddCell = true;
          m_bCanAddRow = false;
          prevXWidth = 0;
        }
        else if (m_bCanAddCell) {
          m_bCanAddCell = false;
          prevXWidth = 0;

          m_Row = new ReportTableRow();
          m_Cell = new TableCell2();
        }
        // Stays set until \row, so \intbl inside a row definition does not insert extra rows.
        m_bInTrowd = true;
        m_bPrevRowInsert = false;
        break;

      case IPROP.ipropInTable:
        // \intbl outside a row definition inserts a placeholder row with null unless a \cell has
        // just ended, in which case a row is inserted only if \row allowed it.
        CheckIfTableStarted();

        m_bInTable = true;

        if (!m_bInTrowd && m_bInTable && !m_bPrevRowInsert) {
          // External row insert
          m_target.ExternalInsertTableRow(null);
          m_bCanAddRow = false;
        }

        if (!m_bInTrowd && m_bInTable && m_bPrevRowInsert) {
          m_bPrevRowInsert = false;

          if (m_bCanAddRow) {
            // External row insert
            m_target.ExternalInsertTableRow(null);
            m_bCanAddCell = true;
            m_bCanAddRow = false;
            prevXWidth = 0;
          }
        }
        break;

      case IPROP.ipropTRowEnd:
        // \row allows the next row, replaces the row and cell objects, and tells the target the
        // row ended.
        m_bCanAddRow = true;
        m_bInTrowd = false;
        CheckIfTableStarted();

        m_bInTable = false;
        // External table row end
        m_Row = new ReportTableRow();
        m_Cell = new TableCell2();

        m_target.ExternalTableRowEnd();
        break;

      case IPROP.ipropCell:
        // The cell takes the paragraph alignment current at \cell and any pending back color; the
        // target must be a RichTextDocument for the alignment call.
        if (m_Cell != null) {
          m_Cell.TableCellInfo.justification = pap.Justification;

          if (cellBackColorIndex != -1) {
            m_Cell.BackColor = GetColorByIndex(cellBackColorIndex);
            cellBackColorIndex = -1;
          }
          ((RichTextDocument)m_target).UpdateAlignmentForCell(m_Cell, cellIndex);
        }

        // External table cell end
        m_target.ExternalTableCellEnd();

        // cellIndex goes up at each inserted \cellx and down at each \cell, so the alignment call
        // receives the number of defined cells not yet ended.
        cellIndex--;
        m_bPrevRowInsert = true;
        break;

      case IPROP.ipropTableRowAutoFit: {
        // Only 0 and 1 change the autofit flag; other values leave it as it was.
        switch (val) {
        case 0:
          m_Row.TableRowInfo.m_bAutoFit = false;
          break;

        case 1:
          m_Row.TableRowInfo.m_bAutoFit = true;
          break;
        }
        break;
      }

      //
      // 2 parameters - id, type
      // 
      case IPROP.ipropTRowSpacing: {
        if (m_keyWordItem.m_type == KeywordType.kwdProp) {
          nVal = new NumericUnit();
          nVal.Value = val;

          // m_paramValue of the matched keyword picks the side; the twips value is divided by
          // 1440, so 144 becomes 0.1 inch.
          switch (m_keyWordItem.m_paramValue) {
          // Top
          case 0:
            m_Row.CellSpacing.Top.Value = (nVal.Value / (float)1440);
            break;

          // Bottom
          case 1:
            m_Row.CellSpacing.Bottom.Value = (nVal.Value / (float)1440);
            break;

          // Left
          case 2:
            m_Row.CellSpacing.Left.Value = (nVal.Value / (float)1440);
            break;

          // Right
          case 3:
            m_Row.CellSpacing.Right.Value = (nVal.Value / (float)1440);
            break;
          }
        }
        break;
      }

      //
      // 2 parameters - id, type
      // 
      case IPROP.ipropTRowSpacingUnit: {
        if (m_keyWordItem.m_type == KeywordType.kwdProp) {
          // Unit code 3 gives Inches, which fits the inch values stored by the value cases; all
          // other codes give Auto.
          switch (val) {
          case 0:
            valType = UnitType.Auto;
            break;

          case 3:
            valType = UnitType.Inches;
            break;

          default:
            valType = UnitType.Auto;
            break;
          }

          switch (m_keyWordItem.m_paramValue) {
          // Top
          case 0:
            m_Row.CellSpacing.Top.Type = valType;
            break;

          // Bottom
          case 1:
            m_Row.CellSpacing.Bottom.Type = valType;
            break;

          // Left
          case 2:
            m_Row.CellSpacing.Left.Type = valType;
            break;

          // Right
          case 3:
            m_Row.CellSpacing.Right.Type = valType;
            break;
          }
        }
        break;
      }

      //
      // 2 parameters - id, type
      // 
      case IPROP.ipropTCellPadding: {
        if (m_keyWordItem.m_type == KeywordType.kwdProp) {
          nVal = new NumericUnit();
          nVal.Value = val;

          // The side order here follows the inline comments, which differ from the unit case
          // below.
          switch (m_keyWordItem.m_paramValue) {
          // Left
          case 0:
            m_Cell.Attributes.Padding.Left.Value = (nVal.Value / (float)1440);
            break;

          // Bottom
          case 1:
            m_Cell.Attributes.Padding.Bottom.Value = (nVal.Value / (float)1440);
            break;

          // Top
          case 2:
            m_Cell.Attributes.Padding.Top.Value = (nVal.Value / (float)1440);
            break;

          // Right
          case 3:
            m_Cell.Attributes.Padding.Right.Value = (nVal.Value / (float)1440);
            break;
          }
        }
        break;
      }

      //
      // 2 parameters - id, type
      // 
      case IPROP.ipropTCellPaddingUnit: {
        if (m_keyWordItem.m_type == KeywordType.kwdProp) {
          switch (val) {
          case 0:
            valType = UnitType.Auto;
            break;

          case 3:
            valType = UnitType.Inches;
            break;

          default:
            valType = UnitType.Auto;
            break;
          }

          switch (m_keyWordItem.m_paramValue) {
          // Top
          case 0:
            m_Cell.Attributes.Padding.Top.Type = valType;
            break;

          // Bottom
          case 1:
            m_Cell.Attributes.Padding.Bottom.Type = valType;
            break;

          // Left
          case 2:
            m_Cell.Attributes.Padding.Left.Type = valType;
            break;

          // Right
          case 3:
            m_Cell.Attributes.Padding.Right.Type = valType;
            break;
          }
        }
        break;
      }

      //
      // 2 parameters - id, type
      // 
      case IPROP.ipropTRowPadding: {
        if (m_keyWordItem.m_type == KeywordType.kwdProp) {
          nVal = new NumericUnit();
          nVal.Value = val;

          switch (m_keyWordItem.m_paramValue) {
          // Top
          case 0:
            m_Row.CellPadding.Top.Value = (nVal.Value / (float)1440);
            break;

          // Bottom
          case 1:
            m_Row.CellPadding.Bottom.Value = (nVal.Value / (float)1440);
            break;

          // Left
          case 2:
            m_Row.CellPadding.Left.Value = (nVal.Value / (float)1440);
            break;

          // Right
          case 3:
            m_Row.CellPadding.Right.Value = (nVal.Value / (float)1440);
            break;
          }
        }
        break;
      }

      //
      // 2 parameters - id, type
      // 
      case IPROP.ipropTRowPaddingUnit: {
        if (m_keyWordItem.m_type == KeywordType.kwdProp) {
          switch (val) {
          case 0:
            valType = UnitType.Auto;
            break;

          case 3:
            valType = UnitType.Inches;
            break;

          default:
            valType = UnitType.Auto;
            break;
          }

          switch (m_keyWordItem.m_paramValue) {
          // Top
          case 0:
            m_Row.CellPadding.Top.Type = valType;
            break;

          // Bottom
          case 1:
            m_Row.CellPadding.Bottom.Type = valType;
            break;

          // Left
          case 2:
            m_Row.CellPadding.Left.Type = valType;
            break;

          // Right
          case 3:
            m_Row.CellPadding.Right.Type = valType;
            break;
          }
        }
        break;
      }

      case IPROP.ipropTableRowGap:
        // Row gap and left offset are stored in twips as given.
        m_Row.TableRowInfo.m_columnGap = (short)val;
        break;

      case IPROP.ipropTableRowLeftOffset:
        m_Row.TableRowInfo.m_leftOffset = val;
        break;

      case IPROP.ipropCellNoWrap:
        m_Cell.TableCellInfo.bNoWrap = true;
        break;

      case IPROP.ipropCellFitText:
        m_Cell.TableCellInfo.bFitText = true;
        break;

      case IPROP.ipropCellX:
        // Cell x end detection procedure:
        // External cell insert
        CheckIfTableStarted();

        // \cellx gives the cell's right edge; its width is the distance from the previous edge, so
        // \cellx2000 then \cellx5000 give widths 2000 and 3000 twips, with prevXWidth reset to 0
        // at each new row.
        if (m_bCanAddCell) {
          m_Cell.TableCellInfo.xWidth = val;

          nVal.Value = val - prevXWidth;
          nVal.Type = UnitType.Twips;

          prevXWidth = val;

          m_Cell.Attributes.Width.Value = nVal.Value;
          m_Cell.Attributes.Width.Type = UnitType.Twips;

          // Cell keywords written before this \cellx were applied to m_Cell, so the inserted cell
          // carries them.
          m_target.ExternalInsertTableCell(m_Cell);
          cellIndex++;
        }
        // Fresh objects collect the keywords of the next cell.
        nVal = new NumericUnit();
        m_Cell = new TableCell2();
        break;

      //
      // 2 parameters - id, type
      // 
      case IPROP.ipropPrefCellW: {
        // Preferred width value; its unit arrives separately and is applied below.
        nVal.Value = val;
        m_Cell.TableCellInfo.prefWidth.Value = nVal.Value;
        m_Cell.Attributes.Width.Value = nVal.Value;
        break;
      }

      //
      // 2 parameters - id, type
      // 
      case IPROP.ipropPrefCellWUnit: {
        // Unit codes 0 and 1 map to Auto, 2 and 3 to Twips, and the rest to Auto; the cell width
        // and nVal follow the same unit.
        switch (val) {
        case 0:
          m_Cell.TableCellInfo.prefWidth.Type = UnitType.Auto;
          break;
        case 1:
          m_Cell.TableCellInfo.prefWidth.Type = UnitType.Auto;
          break;
        case 2:
          m_Cell.TableCellInfo.prefWidth.Type = UnitType.Twips;
          break;
        case 3:
          m_Cell.TableCellInfo.prefWidth.Type = UnitType.Twips;
          break;
        default:
          m_Cell.TableCellInfo.prefWidth.Type = UnitType.Auto;
          break;
        }

        m_Cell.Attributes.Width.Type = m_Cell.TableCellInfo.prefWidth.Type;
        nVal.Type = m_Cell.TableCellInfo.prefWidth.Type;
        break;
      }

      case IPROP.ipropTableRowHeight:
        m_Row.TableRowInfo.m_height = val;
        break;

      case IPROP.ipropTableRowJustify:
        // Parameter 0 maps to 0, 2 to 1 and 1 to 2; other values leave the justification
        // unchanged.
        switch (val) {
        case 0:
          m_Row.TableRowInfo.m_justify = 0; // full
          break;

        case 2:
          m_Row.TableRowInfo.m_justify = 1; // half
          break;

        case 1:
          m_Row.TableRowInfo.m_justify = 2; // third
          break;
        }

        break;

      case IPROP.ipropTableRowKeepTogether:
        m_Row.TableRowInfo.m_bKeepTogether = true;
        break;

      // 
      // 2 parameters - id, type
      // 
      case IPROP.ipropTCellBorder: {
        // A cell border side keyword ends any row side selection, so the following border keywords
        // go to the cell only.
        tlbrRow = TopLeftBotRight.None;

        switch (val) {
        case 0:
          tlbrCell = TopLeftBotRight.Top;
          break;

        case 1:
          tlbrCell = TopLeftBotRight.Bottom;
          break;

        case 2:
          tlbrCell = TopLeftBotRight.Left;
          break;

        case 3:
          tlbrCell = TopLeftBotRight.Right;
          break;

        default:
          tlbrCell = TopLeftBotRight.None;
          break;
        }
        break;
      }

      //
      // 2 parameters - id, type
      // 
      case IPROP.ipropTableRowBorderLoc: {
        // A row border side keyword ends any cell side selection, so the following border keywords
        // go to the row only.
        tlbrCell = TopLeftBotRight.None;

        switch (val) {
        case 0:
          tlbrRow = TopLeftBotRight.Top;
          break;

        case 1:
          tlbrRow = TopLeftBotRight.Bottom;
          break;

        case 2:
          tlbrRow = TopLeftBotRight.Left;
          break;

        case 3:
          tlbrRow = TopLeftBotRight.Right;
          break;

        default:
          tlbrRow = TopLeftBotRight.None;
          break;
        }
        break;
      }

      case IPROP.ipropBorderStyle:
        // Many styles collapse to Solid; codes with no case, such as 17 or anything above 24, give
        // None.
        switch (val) {
        case 0:	// None
          borderLineStyle = BorderLineStyle.Solid;
          break;
        case 1:	// Single
          borderLineStyle = BorderLineStyle.Solid;
          break;
        case 2:	// Thick
          borderLineStyle = BorderLineStyle.Solid;
          break;
        case 3:	// Double
          borderLineStyle = BorderLineStyle.Double;
          break;
        case 4:	// Dotted
          borderLineStyle = BorderLineStyle.Dot;
          break;
        case 5:	// Dashed
          borderLineStyle = BorderLineStyle.Dash;
          break;
        case 6:	// Hairline
          borderLineStyle = BorderLineStyle.Solid;
          break;
        case 7:   //InsetSingle
          borderLineStyle = BorderLineStyle.Dash;
          break;
        case 8:	  // DashDotStroked
          borderLineStyle = BorderLineStyle.DashDot;
          break;
        case 9:	  // Engraved
          borderLineStyle = BorderLineStyle.DashDotDot;
          break;
        case 10:  // Outset
          borderLineStyle = BorderLineStyle.ExtraThickSolid;
          break;
        case 11:	// Emboss
          borderLineStyle = BorderLineStyle.Solid;
          break;
        case 12:	// Trible
          borderLineStyle = BorderLineStyle.Solid;
          break;
        case 13:	// ThickThinSingle
          borderLineStyle = BorderLineStyle.Solid;
          break;
        case 14:	// ThinThickSingle
          borderLineStyle = BorderLineStyle.Solid;
          break;
        case 15:	// ThickThinThinSingle
          borderLineStyle = BorderLineStyle.Solid;
          break;
        case 16:	// ThinThickThinSingle
          borderLineStyle = BorderLineStyle.Solid;
          break;
        case 18:	// WaveSingle
          borderLineStyle = BorderLineStyle.Solid;
          break;
        case 19:	// DoubleWave
          borderLineStyle = BorderLineStyle.Solid;
          break;
        case 20:	// DashedLarge
          borderLineStyle = BorderLineStyle.Solid;
          break;
        case 21:	// Tripple
          borderLineStyle = BorderLineStyle.Solid;
          break;
        case 22:	// ThinThickLarge
          borderLineStyle = BorderLineStyle.Solid;
          break;
        case 23: // ThickThinLarge
          borderLineStyle = BorderLineStyle.Solid;
          break;
        case 24: //WavyLarge
          borderLineStyle = BorderLineStyle.Solid;
          break;
        default:
          borderLineStyle = BorderLineStyle.None;
          break;
        }

        // The style goes to whichever side is selected; with both selections None it is only
        // remembered in borderLineStyle.
        switch (tlbrCell) {
        case TopLeftBotRight.Top:
          m_Cell.Attributes.Border.TopStyle = borderLineStyle;
          break;

        case TopLeftBotRight.Left:
          m_Cell.Attributes.Border.LeftStyle = borderLineStyle;
          break;

        case TopLeftBotRight.Bottom:
          m_Cell.Attributes.Border.BottomStyle = borderLineStyle;
          break;

        case TopLeftBotRight.Right:
          m_Cell.Attributes.Border.RightStyle = borderLineStyle;
          break;

        case TopLeftBotRight.None:
          break;
        }

        switch (tlbrRow) {
        case TopLeftBotRight.None:
          break;

        case TopLeftBotRight.Top:
          m_Row.Border.TopStyle = borderLineStyle;
          break;

        case TopLeftBotRight.Left:
          m_Row.Border.LeftStyle = borderLineStyle;
          break;

        case TopLeftBotRight.Bottom:
          m_Row.Border.BottomStyle = borderLineStyle;
          break;

        case TopLeftBotRight.Right:
          m_Row.Border.RightStyle = borderLineStyle;
          break;
        }
        break;

      case IPROP.ipropBorderWidth:
        // Width in twips becomes inches, e.g. 15 gives about 0.0104, on the selected cell or row
        // side.
        borderWidth = val;

        switch (tlbrCell) {
        case TopLeftBotRight.Top:
          m_Cell.BorderWidth.Top = borderWidth / (float)1440;
          break;

        case TopLeftBotRight.Left:
          m_Cell.BorderWidth.Left = borderWidth / (float)1440;
          break;

        case TopLeftBotRight.Bottom:
          m_Cell.BorderWidth.Bottom = borderWidth / (float)1440;
          break;

        case TopLeftBotRight.Right:
          m_Cell.BorderWidth.Right = borderWidth / (float)1440;
          break;

        case TopLeftBotRight.None:
          break;
        }

        switch (tlbrRow) {
        case TopLeftBotRight.None:
          break;

        case TopLeftBotRight.Top:
          m_Row.BorderWidth.Top = borderWidth / (float)1440;
          break;

        case TopLeftBotRight.Left:
          m_Row.BorderWidth.Left = borderWidth / (float)1440;
          break;

        case TopLeftBotRight.Bottom:
          m_Row.BorderWidth.Bottom = borderWidth / (float)1440;
          break;

        case TopLeftBotRight.Right:
          m_Row.BorderWidth.Right = borderWidth / (float)1440;
          break;
        }
        break;

      case IPROP.ipropBorderSpace: {
        // These cell keywords check m_Cell for null before writing; most other cell and row cases
        // do not.
        if (m_Cell != null) {
          m_Cell.TableCellInfo.borderSpace = val;
        }
        break;
      }

      case IPROP.ipropTCellMergeF:
        if (m_Cell != null) {
          m_Cell.TableCellInfo.bMergeStart = true;
        }
        break;

      case IPROP.ipropTCellMergeG:
        if (m_Cell != null) {
          m_Cell.TableCellInfo.bMerge = true;
        }
        break;

      case IPROP.ipropTCellVMergeF:
        if (m_Cell != null) {
          m_Cell.TableCellInfo.bVMergeStart = true;
        }
        break;

      case IPROP.ipropTCellVMergeG:
        if (m_Cell != null) {
          m_Cell.TableCellInfo.bVMerge = true;
        }
        break;

      //
      // One parameter - value
      // 
      case IPROP.ipropBorderForeColor: {
        // The index is looked up in m_colorTable directly, not through m_colorMap; an index
        // outside the table gives black.
        cellBorderColor = GetColorByIndex((short)val);

        switch (tlbrCell) {
        case TopLeftBotRight.Top:
          m_Cell.Attributes.Border.TopColor = cellBorderColor;
          break;

        case TopLeftBotRight.Left:
          m_Cell.Attributes.Border.LeftColor = cellBorderColor;
          break;

        case TopLeftBotRight.Bottom:
          m_Cell.Attributes.Border.BottomColor = cellBorderColor;
          break;

        case TopLeftBotRight.Right:
          m_Cell.Attributes.Border.RightColor = cellBorderColor;
          break;

        case TopLeftBotRight.None:
          break;
        }

        switch (tlbrRow) {
        case TopLeftBotRight.None:
          break;

        case TopLeftBotRight.Top:
          m_Row.Border.TopColor = cellBorderColor;
          break;

        case TopLeftBotRight.Left:
          m_Row.Border.LeftColor = cellBorderColor;
          break;

        case TopLeftBotRight.Bottom:
          m_Row.Border.BottomColor = cellBorderColor;
          break;

        case TopLeftBotRight.Right:
          m_Row.Border.RightColor = cellBorderColor;
          break;
        }
        break;
      }

      case IPROP.ipropCellVertAlign:
        if (m_Cell != null) {
          // 0, 1 and 2 map to near, center and far; 3 to 7 map to near and other values leave the
          // alignment unchanged.
          switch (val) {
          case 0:
            m_Cell.Attributes.VAlign = CellAlignmentTypes.Near;
            break;

          case 1:
            m_Cell.Attributes.VAlign = CellAlignmentTypes.Center;
            break;

          case 2:
            m_Cell.Attributes.VAlign = CellAlignmentTypes.Far;
            break;

          // Not supported
          case 3:
            m_Cell.Attributes.VAlign = CellAlignmentTypes.Near;
            break;

          case 4:
            m_Cell.Attributes.VAlign = CellAlignmentTypes.Near;
            break;

          case 5:
            m_Cell.Attributes.VAlign = CellAlignmentTypes.Near;
            break;

          case 6:
            m_Cell.Attributes.VAlign = CellAlignmentTypes.Near;
            break;

          case 7:
            m_Cell.Attributes.VAlign = CellAlignmentTypes.Near;
            break;
          }
        }
        break;

      case IPROP.ipropTableWidthValue:
        // Row width and position values are stored as given, with units in separate fields.
        m_Row.TableRowInfo.realWidth = val;
        break;

      case IPROP.ipropTableRowWidth:
        m_Row.TableRowInfo.m_preferredWidth = val;
        break;

      case IPROP.ipropTableRowWidthUnit:
        m_Row.TableRowInfo.m_preferredWidthUnit = (byte)val;
        break;

      case IPROP.ipropTableRowWidthB:
        m_Row.TableRowInfo.m_preRowWidth = val;
        break;

      case IPROP.ipropTableRowWidthBUnit:
        m_Row.TableRowInfo.m_preRowWidthUnits = (byte)val;
        break;

      case IPROP.ipropTableRowWidthA:
        m_Row.TableRowInfo.m_postRowWidth = val;
        break;

      case IPROP.ipropTableRowWidthAUnit:
        m_Row.TableRowInfo.m_postRowWidthUnits = (byte)val;
        break;

      case IPROP.ipropTablePosY:
        m_Row.TableRowInfo.m_trowY = val;
        break;

      case IPROP.ipropTablePosX:
        m_Row.TableRowInfo.m_trowX = val;
        break;

      case IPROP.ipropTableTextLeft:
        m_Row.TableRowInfo.m_trowTextLeft = val;
        break;

      case IPROP.ipropTableTextRight:
        m_Row.TableRowInfo.m_trowTextRight = val;
        break;

      case IPROP.ipropTableTextTop:
        m_Row.TableRowInfo.m_trowTextTop = val;
        break;

      case IPROP.ipropTableTextBottom:
        m_Row.TableRowInfo.m_trowTextBottom = val;
        break;

      //
      // One parameter - value
      // 
      case IPROP.ipropCellPatternForeColor:
        if (m_Cell != null) {
          // The pattern fore color always replaces the background, while the two cases below fill
          // it only when it is still empty, so the fore color wins whatever the keyword order.
          m_Cell.BackColor = GetColorByIndex(val);
        }
        break;

      case IPROP.ipropCellPatternBackColor:
        if (m_Cell != null) {
          if (m_Cell.BackColor == Color.Empty) {
            m_Cell.BackColor = GetColorByIndex(val);
          }
        }
        break;

      case IPROP.ipropCellBGColor:
        if (m_Cell != null) {
          if (m_Cell.BackColor == Color.Empty) {
            m_Cell.BackColor = GetColorByIndex(val);
          }
        }
        break;

      default:
        break;
      } // switch

      return RTFResCode.ecOK;
    } // ecApplyPropChange


    /// <summary>
    /// Runs when the stylesheet closes: gives duplicate ids new numbers, merges each style into the
    /// target, records id to target index in m_styleMap, then makes the style with id 0 (or the
    /// first one) current and copies its formatting into m_pap and m_chp.
    /// </summary>
    private void TransferStyleSheet() {
      int destStyleIndex;
      StyleEntry styleEntry;
      int i, c = m_styleEntries.Count;
      int massigned = -1;

      // The highest id seen is the base for new ids, so ids 0, 1, 1 become 0, 1, 2.
      for (i = 0; i < c; i++) {
        styleEntry = (StyleEntry)m_styleEntries[i];
        if (styleEntry.m_id > massigned) {
          massigned = styleEntry.m_id;
        }
      }

      for (i = 0; i < c; i++) {
        styleEntry = (StyleEntry)m_styleEntries[i];
        for (int j = 0; j < i; j++) {
          StyleEntry styleCheck = (StyleEntry)m_styleEntries[j];
          if (styleEntry.m_id == styleCheck.m_id) {
            massigned++;
            styleEntry.m_id = massigned;
          }
        }
      }

      for (i = 0; i < c; i++) {
        // Without a target, the entry's own position serves as its index.
        destStyleIndex = i;
        styleEntry = (StyleEntry)m_styleEntries[i];
        if (m_target != null) {
          m_target.ExternalMergeStyle(styleEntry.m_name, styleEntry.m_id, styleEntry.m_pap, out destStyleIndex);
        }
        styleEntry.destStyleIndex = destStyleIndex;
        m_styleMap.Add(styleEntry.m_id, destStyleIndex);
      }
      // Looks for the style with id 0; if none has it, the loop ends at Count and position 0 is
      // used.
      for (i = 0; i < m_styleEntries.Count; i++) {
        if (((StyleEntry)m_styleEntries[i]).m_id == 0) {
          break;
        }
      }
      if (i == m_styleEntries.Count) {
        m_curStyleEntryIndex = 0;
      }
      else {
        m_curStyleEntryIndex = i;
      }
      ((StyleEntry)m_styleEntries[m_curStyleEntryIndex]).m_pap.CopyTo(m_pap);
      ((StyleEntry)m_styleEntries[m_curStyleEntryIndex]).m_pap.CharacterProps.CopyTo(m_chp);
    }

    /// <summary>
    /// Runs when the font table closes: each entry is merged into the target, m_fontMap maps the
    /// font number as a string to the target index and m_ownerFontMap maps it to the entry's
    /// position, so with \f0 and \f2 merged to 5 and 6 the maps hold "0"→"5", "2"→"6" and 0→0, 2→1.
    /// </summary>
    private void TransferFontTable() {
      int i, c = m_fontTable.Count;
      FontInfo2 fontInfo;
      int destFontIndex;

      for (i = 0; i < c; i++) {
        destFontIndex = i;
        fontInfo = (FontInfo2)m_fontTable[i];
        if (m_target != null) {
          m_target.ExternalMergeFont(fontInfo, out destFontIndex);
        }
        // A target answer of -1 falls back to the entry's position.
        if (destFontIndex == -1) {
          destFontIndex = i;
        }
        // Indexer assignment means a repeated font number keeps its last entry.
        m_fontMap[fontInfo.Id.ToString()] = destFontIndex.ToString();
        m_ownerFontMap[fontInfo.Id] = i;
      }
    }

    /// <summary>
    /// Runs when the color table closes: maps each table position to the target's color index,
    /// using the position when the target returns -1.
    /// </summary>
    private void TransferColorTable() {
      int i, c = m_colorTable.Count;

      for (i = 0; i < c; i++) {
        int cDestIndex = i;
        var color = (Color)m_colorTable[i];
        if (m_target != null) {
          m_target.ExternalMergeColor(color, out cDestIndex);
        }
        if (cDestIndex == -1) {
          cDestIndex = i;
        }

        // A position is mapped only once; \cf and \cb then translate through this map.
        if (!m_colorMap.ContainsKey((short)i)) {
          m_colorMap.Add((short)i, (short)cDestIndex);
        }
      }
    }

    /****************************************************************************/
    // DECL: private RTFResCode ecEndGroupAction(RDS destinationState)

    private RTFResCode ecEndGroupAction(RDS destinationState) {
      // Receives the destination being closed, before the outer state is restored.
      switch (destinationState) {
      case RDS.rdsStyleSheet:
        TransferStyleSheet();
        break;

      case RDS.rdsFontTable:
        TransferFontTable();
        break;

      case RDS.rdsColorTable:
        TransferColorTable();
        break;

      case RDS.rdsPicture:
        // The picture is placed in text order, so an open table is closed first and formatting is
        // synced directly with fSpec set to 1 for the insertion, then reset to 0.
        BeforeOutput();

        if (m_target != null) {
          Image img = null;
          img = ConvertPictInfoToImage(m_floatingPict);
          m_chp.fSpec = 1;

          m_target.SyncCharFormat(m_chp);
          m_target.SyncParaFormat(m_pap);
          // The target receives the header as well as the image, which is null for picture types
          // ConvertPictInfoToImage does not handle.
          m_target.InsertPicture(img, m_floatingPict);
          m_floatingPict.m_stream.Dispose();
          if (img != null) {
            m_floatingPict.m_stream = null;
          }
          m_chp.fSpec = 0;
        }

        m_floatingPict = null;
        break;

      case RDS.rdsField:
        // Clears the hyperlink when the whole field closes, so text after the field is not linked.
        m_chp.hrefIndex = -1;
        break;

      case RDS.rdsFieldIntruction:
        if (m_target != null) {
          // The instruction is split at its first space; " HYPERLINK \"page\" " yields the link
          // page after trimming spaces and quotes.
          string[] fieldParams = m_fieldInstruction.ToString().Trim().Split(new[] { ' ' }, 2);
          if (fieldParams.Length == 2 && fieldParams[0] == "HYPERLINK") {
            string link = fieldParams[1].Trim().Trim('"').Trim();
            if (!string.IsNullOrEmpty(link)) {
              // The link index is set on the formatting restored for the enclosing field group, so
              // the result group that follows inherits it until the field closes.
              m_chp.hrefIndex = m_target.AddHyperlink(link);
            }
          }
          m_fieldInstruction = new StringBuilder();
        }
        break;

      case RDS.rdsPnTxtb:
        // Numbering text is decoded only when its group closes and the buffer is cleared for the
        // next paragraph.
        m_pap.m_bulletFormat.NumberingSuffix = GetEncodingString(_pnTextbRawBytes);
        _pnTextbRawBytes.Clear();
        break;

      case RDS.rdsPnTxta:
        m_pap.m_bulletFormat.pntxta = GetEncodingString(_pnTextaRawBytes);
        _pnTextaRawBytes.Clear();
        break;

      case RDS.rdsPnText:
        m_pap.m_bulletFormat.pntext = GetEncodingString(_pnTextRawBytes);
        _pnTextRawBytes.Clear();
        break;

      default:
        break;
      }

      return RTFResCode.ecOK;
    }
    #region pictureparser
    /// <summary>
    /// Rewinds the collected bytes and builds an image for metafile, JPEG, PNG and DIB data; other
    /// types give null.
    /// </summary>
    private static Image ConvertPictInfoToImage(PictureHeader pict) {
      switch (pict.pictType) {
      case PictureHeader.PictureType.EMF:
      case PictureHeader.PictureType.WMETAFILE:
        pict.m_stream.Seek(0, SeekOrigin.Begin);
        return CreateMetafile(pict);

      case PictureHeader.PictureType.JPEG:
        pict.m_stream.Seek(0, SeekOrigin.Begin);
        return Image.FromStream(CreateStreamFromStream(pict.m_stream));

      case PictureHeader.PictureType.PNG:
        pict.m_stream.Seek(0, SeekOrigin.Begin);
        return Image.FromStream(CreateStreamFromStream(pict.m_stream));

      case PictureHeader.PictureType.DIBITMAP:
        pict.m_stream.Seek(0, SeekOrigin.Begin);
        return CreateBitmapFromDib(pict.m_stream);

      default:
        return null;
      }
    }

    /// <summary>
    /// Returns null when GDI+ cannot read the metafile data instead of letting the exception end
    /// decoding.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static Image CreateMetafile(PictureHeader pict) {
      try {
        return new Metafile(pict.m_stream);
      }
      catch (ExternalException) {
        return null;
      }
    }

    /// <summary>
    /// Decodes the source image and returns it re-encoded as PNG in a new memory stream positioned
    /// at 0; the decoded image is disposed, so the result does not depend on the source.
    /// </summary>
    private static Stream CreateStreamFromStream(Stream source) {
      using (var image = Image.FromStream(source))
      {
        Stream result = new MemoryStream();
        image.Save(result, ImageFormat.Png);
        result.Position = 0;
        return result;
      }
    }

    /// <summary>
    /// Size of the BMP file header that CreateBitmapFromDib puts in front of the DIB data.
    /// </summary>
    private const int BitmapFileHeaderSize = 14;

    /// <summary>
    /// Turns a device-independent bitmap into a BMP file in memory; disposing the BinaryReader also
    /// closes dib, the picture's stream.
    /// </summary>
    private static Bitmap CreateBitmapFromDib(Stream dib) {
      using (var reader = new BinaryReader(dib))
      {
        // Rejects data too short for the leading size field or too large for int arithmetic once
        // the header is added.
        if (dib.Length < sizeof(int) || dib.Length > int.MaxValue - BitmapFileHeaderSize) {
          return null;
        }
        // The first Int32 of the DIB header is its size, e.g. 40, and it must fit inside the data.
        int len = reader.ReadInt32();
        if (len < 0 || len > dib.Length) {
          return null;
        }
        // fileLen is the header plus the whole DIB, so a 1000-byte DIB with a 40-byte header gives
        // 1014 and a start address of 54.
        int bitmapDataLen = (int)dib.Length - len;
        // File size.
        int fileLen = BitmapFileHeaderSize + len + bitmapDataLen;

        using (var memoryStream = new MemoryStream(fileLen))
        using (var writer = new BinaryWriter(memoryStream)) {
          writer.Write((byte)'B'); // Signature: 'BM' == 0x4d42
          writer.Write((byte)'M');
          writer.Write(fileLen); // File size
          writer.Write(0); // Reserved fields
          writer.Write(BitmapFileHeaderSize + len); // Start address.
          dib.Position = 0;
          var buffer = new byte[(int)dib.Length];
          dib.Read(buffer, 0, (int)dib.Length);
          writer.Write(buffer, 0, buffer.Length);
          memoryStream.Position = 0;
          // The BMP is passed through CreateStreamFromStream, so the Bitmap is built from a PNG
          // copy.
          return new Bitmap(CreateStreamFromStream(memoryStream));
        }
      }
    }
    #endregion

    /// <summary>
    /// The first table keyword opens the table in the target with fresh row and cell objects and
    /// marks formatting dirty so it is sent again for the first cell's text; BeforeOutput clears
    /// m_bTableStarted when text arrives outside the table.
    /// </summary>
    private void CheckIfTableStarted() {
      if (!m_bTableStarted) {
        m_bTableStarted = true;
        m_Row = new ReportTableRow();
        m_Cell = new TableCell2();

        m_target.ExternalTableStart();

        // Set forecolor, background color
        SetPapDirty();
        SetChpDirty();
      }
    }

    /****************************************************************************/
    // DECL: private RTFResCode ecParseSpecialKeyword(ref KeywordTable.KeywordEntry entry)

    private RTFResCode ecParseSpecialKeyword(ref KeywordTable.KeywordEntry entry) {
      // Inside a skipped group only \bin still switches state, so binary data there is consumed as
      // data rather than parsed.
      if (m_destinationState == RDS.rdsSkip && entry.m_id != IPROP.ipfnBin) {
        return RTFResCode.ecOK;
      }

      switch (entry.m_id) {
      case IPROP.ipfnBin:
        m_ris = RIS.risBin;
        break;

      case IPROP.ipfnSkipDest:
        // Works like an unknown starred keyword: the rest of the group is skipped.
        m_destinationState = RDS.rdsSkip;
        m_fSkipDestIfUnk = true;
        break;

      case IPROP.ipfnHex:
        m_ris = RIS.risHex;
        break;

      case IPROP.ipfnPageBreak:
        // A page break is handled exactly like a paragraph end: formats are synced and the
        // paragraph is closed.
        BeforeOutput();
        if (m_target != null) {
          m_target.SyncCharFormat(m_chp);
          m_target.SyncParaFormat(m_pap);
          m_target.ExternalEndParagraph();
        }
        break;

      case IPROP.ipfnEndOfParagraph:
        BeforeOutput();
        if (m_target != null) {
          m_target.SyncCharFormat(m_chp);
          m_target.SyncParaFormat(m_pap);
          m_target.ExternalEndParagraph();
        }
        break;

      default:
        return RTFResCode.ecBadTable;
      }

      return RTFResCode.ecOK;
    }

    #region colorParser
    /****************************************************************************/
    // DECL: private RTFResCode ecParseColorTableKeyword(string keyword, int param, bool fParam)

    private RTFResCode ecParseColorTableKeyword(string keyword, int param, bool fParam) {
      // \red, \green and \blue fill the pending entry; any other color table keyword is written to
      // the console and ignored.
      switch (keyword) {
      case "red":
        m_floatingRed = param;
        break;
      case "green":
        m_floatingGreen = param;
        break;
      case "blue":
        m_floatingBlue = param;
        break;
      default:
        Console.WriteLine("Unknown color table control word [{0}]", keyword);
        break;
      }
      return RTFResCode.ecOK;
    }
    #endregion

    /****************************************************************************/
    // DECL: private RTFResCode ecParseStyleSheetKeyword(string keyword, int param, bool fParam)

    private RTFResCode ecParseStyleSheetKeyword(string keyword, int param, bool fParam) {
      // \s sets the id of the style being built; other keywords are looked up and applied to that
      // style, not to the running text.
      if (keyword == "s") {
        m_floatingStyle.m_id = param;
        return RTFResCode.ecOK;
      }

      KeywordTable.KeywordEntry prop = new KeywordTable.KeywordEntry();

      if (!KeywordTable.Lookup(keyword, ref prop)) {
        if (keyword[0] == '*') {
          m_destinationState = RDS.rdsSkip;
          m_fSkipDestIfUnk = true;
        }

        return RTFResCode.ecOK;
      }

      m_fSkipDestIfUnk = false;

      switch (prop.m_type) {
      case KeywordType.kwdProp:
        if (prop.m_bIsConst && !fParam) {
          param = prop.m_paramValue;
        }
        return ecApplyStylePropChange(prop.m_id, param);

      case KeywordType.kwdChar:
        return ecParseChar(Convert.ToChar(prop.m_paramValue));

      case KeywordType.kwdCharW:
        return ecPrintChar(Convert.ToChar(prop.m_paramValue));

      case KeywordType.kwdDest:
        return ecChangeDest(prop.m_id);

      case KeywordType.kwdSpec:
        return ecParseSpecialKeyword(ref prop);

      default:
        break;
      }

      return RTFResCode.ecOK;
    }

    /****************************************************************************/
    // DECL: private RTFResCode ecParseFontTableKeyword(string keyword, int param, bool fParam)

    private RTFResCode ecParseFontTableKeyword(string keyword, int param, bool fParam) {
      // \f starts a new entry at the end of m_fontTable and makes it current; the family, charset
      // and pitch keywords after it change that entry, and the charset decides how its name is
      // decoded at ';'.
      switch (keyword) {
      case "f":
        FontInfo2 fontEntry = new FontInfo2();
        fontEntry.Id = param;
        m_curFontEntryIndex = m_fontTable.Count;
        m_fontTable.Add(fontEntry);
        m_curFontEntry = fontEntry;
        _fontNameRawBytes.Clear();
        break;

      case "fnil":
        // Without a preceding \f the code ecMissignFontSelector is returned, which InternalDecode
        // turns into an exception.
        if (m_curFontEntry == null) {
          return RTFResCode.ecMissignFontSelector;
        }
        m_curFontEntry.fontfamily = 0;
        break;

      case "froman":
        if (m_curFontEntry == null) {
          return RTFResCode.ecMissignFontSelector;
        }
        m_curFontEntry.fontfamily = 1;
        break;

      case "fswiss":
        if (m_curFontEntry == null) {
          return RTFResCode.ecMissignFontSelector;
        }
        m_curFontEntry.fontfamily = 2;
        break;

      case "fmodern":
        if (m_curFontEntry == null) {
          return RTFResCode.ecMissignFontSelector;
        }
        m_curFontEntry.fontfamily = 3;
        break;

      case "fscript":
        if (m_curFontEntry == null) {
          return RTFResCode.ecMissignFontSelector;
        }
        m_curFontEntry.fontfamily = 4;
        break;

      case "fdecor":
        if (m_curFontEntry == null) {
          return RTFResCode.ecMissignFontSelector;
        }
        m_curFontEntry.fontfamily = 5;
        break;

      case "ftech":
        if (m_curFontEntry == null) {
          return RTFResCode.ecMissignFontSelector;
        }
        m_curFontEntry.fontfamily = 6;
        break;

      case "fbidi":
        if (m_curFontEntry == null) {
          return RTFResCode.ecMissignFontSelector;
        }
        m_curFontEntry.fontfamily = 7;
        break;

      case "fcharset":
        if (m_curFontEntry == null) {
          return RTFResCode.ecMissignFontSelector;
        }
        m_curFontEntry.charSet = param;
        break;

      case "charset":
        if (m_curFontEntry == null) {
          return RTFResCode.ecMissignFontSelector;
        }
        m_curFontEntry.charSet = param;
        break;

      case "fprq":
        if (m_curFontEntry == null) {
          return RTFResCode.ecMissignFontSelector;
        }
        m_curFontEntry.pitch = param;
        break;

      default:
        Console.WriteLine("Unknown font table control word [{0}]", keyword);
        break;
      }
      return RTFResCode.ecOK;
    }

    /****************************************************************************/
    // DECL: private RTFResCode ecParsePnKeyword(string keyword, int param, bool fParam)

    private RTFResCode ecParsePnKeyword(string keyword, int param, bool fParam) {
      // Numbering keywords inside \pn change the paragraph's bullet format directly.
      switch (keyword) {
      case "pnindent":
        m_pap.m_bulletFormat.pnindent = param;
        SetPapDirty();
        break;
      case "pnfs":
        m_pap.m_bulletFormat.NumberingCharProps.fontSizeH = (Int16)param;
        SetPapDirty();
        break;
      case "pnlvl":
        m_pap.m_bulletFormat.pnlevel = param;
        SetPapDirty();
        break;
      case "pnlvlblt":
        m_pap.m_bulletFormat.pnlevel = 11;
        SetPapDirty();
        break;

      case "pndec":
      case "pnucltr":
      case "pnlcrm":
      case "pnord":
      case "pnordt":
      case "pndbnum":
      case "pndbnumd":
      case "pndbnumk":
      case "pndbnuml":
      case "pndbnumt":
      case "pndecd":
      case "pnzodiac":
      case "pncard":
      case "pnganada":
      case "pnucrm":
      case "pnlcltr":
      case "pnchosung":
      case "pnzodiacd":
      case "pnzodiacl":
      case "pngbnum":
      case "pngbnumd":
      case "pngbnumk":
      case "pngbnuml":
        // All numbering style keywords are passed by name to SetPnNumbering.
        m_pap.m_bulletFormat.SetPnNumbering(keyword);
        SetPapDirty();
        break;

      case "pnf":
        // Same two-step font lookup as \f, applied to the numbering characters.
        if (!m_ownerFontMap.ContainsKey(param)) {
          return RTFResCode.ecUnknownFontIndex;
        }

        m_curFontEntryIndex = (int)m_ownerFontMap[param];

        if (!m_fontMap.ContainsKey(param.ToString())) {
          return RTFResCode.ecUnknownFontIndex;
        }
        m_pap.m_bulletFormat.NumberingCharProps.iFontIndex = Convert.ToInt16(m_fontMap[param.ToString()]);
        SetPapDirty();
        break;

      case "pnlvlbody":
        m_pap.m_bulletFormat.pnlevel = 10;
        SetPapDirty();
        break;
      case "pnlvlcont":
        m_pap.m_bulletFormat.pnlevel = 0;
        SetPapDirty();
        break;

      case "pnstart":
        m_pap.m_bulletFormat.pnstart = param;
        SetPapDirty();
        break;

      default: break;
      }
      return RTFResCode.ecOK;
    }

    /****************************************************************************/
    // DECL: private RTFResCode ecParsePnTextKeyword(string keyword, int param, bool fParam)

    private RTFResCode ecParsePnTextKeyword(string keyword, int param, bool fParam) {
      // Inside numbering text only \f and \fs act, and they set the numbering characters' font and
      // size.
      switch (keyword) {
      case "f":
        if (m_ownerFontMap.ContainsKey(param)) {
          m_curFontEntryIndex = (int)m_ownerFontMap[param];

          if (!m_fontMap.ContainsKey(param.ToString())) {
            return RTFResCode.ecUnknownFontIndex;
          }
          m_pap.m_bulletFormat.NumberingCharProps.iFontIndex = Convert.ToInt16(m_fontMap[param.ToString()]);
          SetPapDirty();
        }
        else {
          return RTFResCode.ecUnknownFontIndex;
        }
        break;

      case "fs":
        m_pap.m_bulletFormat.NumberingCharProps.fontSizeH = (Int16)param;
        SetPapDirty();

        break;
      default:
        break;
      }

      return RTFResCode.ecOK;
    }
    #region picparser
    /// <summary>
    /// Both arrays have this length, and position i in symPict pairs with position i in
    /// symPict_propid.
    /// </summary>
    private const int SYMPICT_KEYWORDCOUNT = 25;

    private static string[] symPict = new string[SYMPICT_KEYWORDCOUNT] {
		"emfblip",		"pngblip",		"jpegblip",
		"macpict",		"pmmetafile", 	"wmetafile",
		"dibitmap",		"wbitmap",		"wbmbitspixel",
		"wbmplanes",	"wbmwidthbytes","picw",
		"pich",			"picwgoal",		"pichgoal",
		"picscalex",	"picscaley",	"picscaled",
		"piccropt",		"piccropb",		"piccropr",
		"piccropl",		"picbmp",		"picbpp", "bin"};

    private static IPROP[] symPict_propid = new IPROP[SYMPICT_KEYWORDCOUNT] {
		IPROP.ipropP_emf,			IPROP.ipropP_png,			IPROP.ipropP_jpeg,
		IPROP.ipropP_macpict,		IPROP.ipropP_pmmetafile,	IPROP.ipropP_wmetafile,
		IPROP.ipropP_dibitmap,		IPROP.ipropP_wbitmap,		IPROP.ipropP_bitspixel,
		IPROP.ipropP_planes,		IPROP.ipropP_widthbytes,  IPROP.ipropP_picw,
		IPROP.ipropP_pich,			IPROP.ipropP_picwgoal,		IPROP.ipropP_pichgoal,
		IPROP.ipropP_picscalex,		IPROP.ipropP_picscaley,		IPROP.ipropP_picscaled,
		IPROP.ipropP_piccropt,		IPROP.ipropP_piccropb,		IPROP.ipropP_piccropr,
		IPROP.ipropP_piccropl,		IPROP.ipropP_picbmp,		IPROP.ipropP_picbpp, IPROP.ipropP_bin};

    /****************************************************************************/
    // DECL: private RTFResCode ecParsePicture(string keyword, int param, bool fParam)

    private RTFResCode ecParsePicture(string keyword, int param, bool fParam) {
      // Linear search of the keyword list; keywords not in it are ignored.
      int i;

      for (i = 0; i < SYMPICT_KEYWORDCOUNT; ++i) {
        if (keyword == symPict[i]) {
          break;
        }
      }

      if (i == SYMPICT_KEYWORDCOUNT) {
        return RTFResCode.ecOK;
      }

      switch (symPict_propid[i]) {
      case IPROP.ipropP_emf:
        m_floatingPict.pictType = PictureHeader.PictureType.EMF;
        m_floatingPict.mapMode = param;
        // A format keyword sets the picture type and switches to hex reading, so the data that
        // follows goes through BurstRead.
        m_ris = RIS.risHex;
        break;
      case IPROP.ipropP_png:
        m_floatingPict.pictType = PictureHeader.PictureType.PNG;
        m_ris = RIS.risHex;
        break;
      case IPROP.ipropP_jpeg:
        m_floatingPict.pictType = PictureHeader.PictureType.JPEG;
        m_ris = RIS.risHex;
        break;
      case IPROP.ipropP_macpict:
        m_floatingPict.pictType = PictureHeader.PictureType.MACPICT;
        m_ris = RIS.risHex;
        break;
      case IPROP.ipropP_pmmetafile:
        m_floatingPict.pictType = PictureHeader.PictureType.PMMETAFILE;
        m_floatingPict.mapMode = param;
        m_ris = RIS.risHex;
        break;
      case IPROP.ipropP_wmetafile:
        m_floatingPict.pictType = PictureHeader.PictureType.WMETAFILE;
        m_floatingPict.mapMode = param;
        m_ris = RIS.risHex;
        break;
      case IPROP.ipropP_dibitmap:
        m_floatingPict.pictType = PictureHeader.PictureType.DIBITMAP;
        m_ris = RIS.risHex;
        break;
      case IPROP.ipropP_wbitmap:
        m_floatingPict.pictType = PictureHeader.PictureType.WBITMAP;
        m_ris = RIS.risHex;
        break;

      case IPROP.ipropP_bitspixel:
        m_floatingPict.bitsperpixel = param;
        break;
      case IPROP.ipropP_planes:
        m_floatingPict.nPlanes = param;
        break;
      case IPROP.ipropP_widthbytes:
        m_floatingPict.widthBytes = param;
        break;

      case IPROP.ipropP_picw:
        m_floatingPict.width = param;
        break;
      case IPROP.ipropP_pich:
        m_floatingPict.height = param;
        break;
      case IPROP.ipropP_picwgoal:
        m_floatingPict.goalWidth = param;
        break;
      case IPROP.ipropP_pichgoal:
        m_floatingPict.goalHeight = param;
        break;
      case IPROP.ipropP_picscalex:
        m_floatingPict.scalex = param;
        break;
      case IPROP.ipropP_picscaley:
        m_floatingPict.scaley = param;
        break;
      case IPROP.ipropP_picscaled:
        m_floatingPict.scaled = param;
        break;

      case IPROP.ipropP_piccropt:
        // Crop amounts are stored in cropRect as given: top in Y, bottom in Height, right in Width
        // and left in X.
        m_floatingPict.cropRect.Y = param;
        break;
      case IPROP.ipropP_piccropb:
        m_floatingPict.cropRect.Height = param;
        break;
      case IPROP.ipropP_piccropr:
        m_floatingPict.cropRect.Width = param;
        break;
      case IPROP.ipropP_piccropl:
        m_floatingPict.cropRect.X = param;
        break;

      case IPROP.ipropP_picbmp:
        m_floatingPict.picBmp = (param != 0);
        break;
      case IPROP.ipropP_picbpp:
        m_floatingPict.bitsperpixelinmeta = (byte)param;
        break;

      // \bin inside a picture switches to hex reading, like the format keywords.
      case IPROP.ipropP_bin:
        m_ris = RIS.risHex;
        break;
      }

      return RTFResCode.ecOK;
    }
    #endregion

    /****************************************************************************/
    // DECL: private RTFResCode ecParseListTableKeyword(string keyword, int param, bool fParam)

    private RTFResCode ecParseListTableKeyword(string keyword, int param, bool fParam) {
      return RTFResCode.ecOK;
    }

    #region picburstread
    /// <summary>
    /// Bulk-decodes picture hex from the current read position into the picture stream and adds the
    /// characters consumed to m_dataStrPos so EOF stays in step; a failed or empty transfer returns
    /// ecBurstReadError.
    /// </summary>
    private RTFResCode BurstRead() {
      if (m_floatingPict.m_stream == null) {
        m_floatingPict.m_stream = new MemoryStream();
      }
      HexTransfer transfer;
      if (m_dataStream != null) {
        transfer = new HexTransfer(m_dataStream, m_floatingPict.m_stream);
      }
      else {
        transfer = new HexTransfer(m_dataStr, m_dataStrPos, m_floatingPict.m_stream);
      }
      if (!transfer.TransferHex(out var count) || count <= 0) {
        return RTFResCode.ecBurstReadError;
      }
      m_dataStrPos += count;
      return RTFResCode.ecOK;
    }

    /// <summary>
    /// Decides whether a \'xx byte starts a two-byte character in the current font's code page and
    /// records that code page for decoding the trail byte; out-of-range fonts, default and symbol
    /// charsets, unknown and single-byte code pages give false.
    /// </summary>
    private bool IsLeadByte(char ch) {
      _doubleBytesCodePage = 0;
      if (m_chp.iFontIndex < 0 || m_chp.iFontIndex >= m_fontTable.Count) {
        return false;
      }
      FontInfo2 fontInfo = (FontInfo2)m_fontTable[m_chp.iFontIndex];
      if (fontInfo.charSet == DEFAULT_CHARSET || fontInfo.charSet == SYMBOL_CHARSET) {
        return false;
      }

      int codepage = GetCodePageFromCharSet(fontInfo.charSet);
      Encoding encoding;
      try {
        encoding = Encoding.GetEncoding(codepage);
      }
      catch (ArgumentException) {
        return false;
      }
      if (encoding.IsSingleByte) {
        return false;
      }

      _doubleBytesCodePage = codepage;

      // For code page 932 only bytes 0x81 to 0x9F and 0xE0 to 0xFC lead, so with charset 128 the
      // byte 0x82 starts a pair and 0x41 does not.
      if (codepage == 932) {
        // double byte char
        if (ch >= 0x81 && ch <= 0x9f) {
          return true;
        }
        if (ch >= 0xe0 && ch <= 0xfc) {
          return true;
        }

        return false;
      }

      // Any other multibyte code page treats every byte as a lead byte.
      return true;
    }
    #endregion

    /****************************************************************************/
    // DECL: private Color GetColorByIndex(int index)

    private Color GetColorByIndex(int index) {
      // Reads m_colorTable by raw position; negative or too-large indexes give black.
      if (index >= m_colorTable.Count || index < 0) {
        return Color.Black;
      }

      return (Color)m_colorTable[index];
    }

    // Copies hex encoded picture data from the RTF source into a binary stream.
    private class HexTransfer {
      /// <summary>
      /// Marks table entries that are not hex digits.
      /// </summary>
      private const byte InvalidHex = 0xFF;

      private Stream m_dest;
      private Stream m_source;
      private string m_sourceStr;
      private int m_sourcePos;

      /// <summary>
      /// The conversion table is shared by all instances and built once under this lock.
      /// </summary>
      private static object convTable_access = new object();
      private static byte[] convTable = null;

      public HexTransfer(Stream source, Stream dest) {
        m_source = source;
        m_sourceStr = null;
        m_dest = dest;
      }

      public HexTransfer(string source, int sourcePos, Stream dest) {
        m_source = null;
        m_sourceStr = source;
        m_sourcePos = sourcePos;
        m_dest = dest;
      }

      /// <summary>
      /// Maps each byte value to its hex digit value, e.g. 'c' and 'C' to 12, and every other byte
      /// to InvalidHex.
      /// </summary>
      private static void InitializeConversionTable() {
        convTable = new byte[256];
        for (int i = 0; i < 256; i++) {
          convTable[i] = InvalidHex;
        }
        for (int i = '0'; i <= '9'; i++) {
          convTable[i] = (byte)(i - '0');
        }
        for (int i = 'a'; i <= 'f'; i++) {
          convTable[i] = (byte)(i - 'a' + 10);
        }
        for (int i = 'A'; i <= 'F'; i++) {
          convTable[i] = (byte)(i - 'A' + 10);
        }
      }

      /// <summary>
      /// Same as the overload below but drops the count.
      /// </summary>
      public bool TransferHex() {
        int count;
        if (m_source == null) {
          return TransferHexString(out count);
        }
        return TransferHexStream(out count);
      }

      /// <summary>
      /// Uses the string or stream source, whichever the constructor set.
      /// </summary>
      public bool TransferHex(out int count) {
        if (m_source == null) {
          return TransferHexString(out count);
        }
        return TransferHexStream(out count);
      }

      /// <summary>
      /// Reads digit pairs from m_sourcePos, skipping whitespace between pairs, and stops before
      /// the first other non-hex character; "4a 0F}" writes 0x4A and 0x0F and reports 5 characters
      /// consumed.
      /// </summary>
      public bool TransferHexString(out int count) {
        lock (convTable_access) {
          if (convTable == null) {
            InitializeConversionTable();
          }
        }

        count = 0;
        int start = m_sourcePos;
        while (m_sourcePos < m_sourceStr.Length) {
          byte ch = (byte)m_sourceStr[m_sourcePos++];
          byte value = convTable[ch];
          if (value == InvalidHex) {
            // skip white space between hex digits
            if (ch == '\t' || ch == '\r' || ch == '\n' || ch == ' ') {
              continue;
            }
            m_sourcePos--;
            break;
          }

          value <<= 4;
          ch = (byte)m_sourceStr[m_sourcePos++];
          int low = convTable[ch];
          // A first digit followed by a non-hex character fails the whole transfer.
          if (low == InvalidHex) {
            return false;
          }
          value += (byte)low;
          m_dest.WriteByte(value);
        }

        count = m_sourcePos - start;
        return true;
      }

      /// <summary>
      /// Stream version: also skips CR and LF between the two digits of a pair and stops before a
      /// '}', stepping back one byte so the main loop reads it.
      /// </summary>
      public bool TransferHexStream(out int count) {
        lock (convTable_access) {
          if (convTable == null) {
            InitializeConversionTable();
          }
        }

        count = 0;
        while (m_source.CanRead) {
          byte ch = (byte)m_source.ReadByte();
          count++;
          byte value = convTable[ch];
          if (value == InvalidHex) {
            // skip white space between hex digits
            if (ch == '\t' || ch == '\r' || ch == '\n' || ch == ' ') {
              continue;
            }
            count--;
            m_source.Seek(-1, SeekOrigin.Current);
            break;
          }

          ch = (byte)m_source.ReadByte();
          while (ch == '\r' || ch == '\n') {
            ch = (byte)m_source.ReadByte();
          }

          // A lone digit before '}' is written as its nibble value, so 'A' gives 0x0A.
          if (ch == '}') {
            m_source.Seek(-1, SeekOrigin.Current);
            m_dest.WriteByte(value);
            return true;
          }

          count++;
          int low = convTable[ch];
          if (low == InvalidHex) {
            count--;
            return false;
          }

          value <<= 4;
          value += (byte)low;
          m_dest.WriteByte(value);
        }

        return true;
      }
    }

    private int m_curKeywordIndex = 0;

    /// <summary>
    /// Set by \intbl and cleared by \trowd and \row; BeforeOutput closes the table when text
    /// arrives while it is clear.
    /// </summary>
    bool m_bInTable;
    /// <summary>
    /// True between ExternalTableStart and ExternalTableEnd.
    /// </summary>
    bool m_bTableStarted;
    /// <summary>
    /// Lets \cellx insert cells; \trowd and \intbl turn it on when they insert a row.
    /// </summary>
    bool m_bCanAddCell;
    /// <summary>
    /// Set by \cell and cleared by \trowd and \intbl, so \intbl can tell a new paragraph in the
    /// same row from the first one.
    /// </summary>
    bool m_bPrevRowInsert;
    /// <summary>
    /// True between \trowd and \row.
    /// </summary>
    bool m_bInTrowd;
    /// <summary>
    /// Row and cell objects that table keywords fill; \row and \cellx replace them with fresh ones.
    /// </summary>
    ReportTableRow m_Row;
    TableCell2 m_Cell;

    /// <summary>
    /// Defined cells minus ended cells in the current row, passed to the target's alignment update.
    /// </summary>
    int cellIndex;
    /// <summary>
    /// Right edge of the previous \cellx in the row, used to turn edges into widths.
    /// </summary>
    int prevXWidth;

    /// <summary>
    /// Last style chosen by a border style keyword.
    /// </summary>
    BorderLineStyle borderLineStyle;

    /// <summary>
    /// Keyword table entry of the last property keyword, read by table cases that need its
    /// m_paramValue.
    /// </summary>
    KeywordTable.KeywordEntry m_keyWordItem;


    #region VIRTUAL_INTERFACE

    /// <summary>
    /// Maps a color table position (short) to the target's color index (short).
    /// </summary>
    private Hashtable m_colorMap;
    private int m_deflangfe;
    /// <summary>
    /// Maps a font number as a string to the target's font index as a string.
    /// </summary>
    private Hashtable m_fontMap;
    /// <summary>
    /// Maps a font number to the entry's position in m_fontTable.
    /// </summary>
    private Hashtable m_ownerFontMap;

    /// <summary>
    /// FontInfo2 entries in the order of their \f keywords in the font table.
    /// </summary>
    private ArrayList m_fontTable;

    /// <summary>
    /// Builder that receives all text, formatting, tables, pictures and hyperlinks; set at the
    /// start of each decode.
    /// </summary>
    private IRtfBuilder m_target;

    #endregion /* VIRTUAL_INTERFACE ENDS */

    #region PRIVATE_MEMBERS

    // Main working variables used in the decode loop
    private Stream m_dataStream;

    private string m_dataStr;

    /// <summary>
    /// Read position in the string, or the count of bytes read in stream mode.
    /// </summary>
    private int m_dataStrPos;
    /// <summary>
    /// Stream length cached by Decode(Stream) for EOF.
    /// </summary>
    private long m_cachedStreamLen;
    /// <summary>
    /// Right-to-left flag set by \lang 1037 and restored at each group end.
    /// </summary>
    private bool m_curRightToLeft;
    /// <summary>
    /// Current language from \deflang or the last saved group state.
    /// </summary>
    private int m_currentLang;

    /// <summary>
    /// Colors in the order of their ';' terminators; border and cell colors index it directly.
    /// </summary>
    private ArrayList m_colorTable;

    // Char Set globals
    private int m_rtfVersion;
    private int m_characterSet;
    private int m_defaultFontIndex;
    private int m_defaultLanguage;
    /// <summary>
    /// Last \deftab value, also sent to the target when read.
    /// </summary>
    private int m_defaultTabWidth;
    private int _doubleBytesCodePage; // double byte code page of the current font, e.g. SJIS
    #endregion /* PRIVATE_MEMBERS ENDS */
  }
}
