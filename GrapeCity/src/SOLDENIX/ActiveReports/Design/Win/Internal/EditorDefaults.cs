/*
 * Two internal helpers for a code-editor control. LineState is a reusable record of how one line
 * is drawn or printed: its text, selection flag, style, and character, line, page and gutter-image
 * positions, with -1 meaning unset. EditorDefaults collects shared defaults in one place: option
 * flag combinations, colors, font styles, brace and delimiter characters, link prefixes, print
 * header tags, whitespace glyphs, and sizes and delays. Its public static fields are mutable, so
 * an assignment anywhere changes the value for every later reader in the process. Nothing in this
 * file connects LineState to EditorDefaults.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VelneNo.Common;
using VelneNo.Editor;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  /// <summary>
  /// Holds one line's state in settable properties with no validation. The int and short fields use
  /// -1 for "not set", so readers should test for -1 rather than 0, because 0 is a valid first
  /// index. One instance can be reused for many lines by calling Reset between them.
  /// </summary>
  internal class LineState : EditorLineBase
  {
    private bool selection;
    /// <summary>
    /// This field has no initializer, so a new instance holds the enum's default value; Reset
    /// assigns TextStyle.None explicitly instead.
    /// </summary>
    private VelneNo.Syntax.TextStyle textStyle;
    private string text = string.Empty;
    private short style = -1;
    private int ch = -1;
    private int line = -1;
    private int page = -1;
    private int gutterImage = -1;

    /// <summary>
    /// Restores every field to its declared starting value, so a reused instance looks like a new
    /// one, except that textStyle becomes None. A field added later needs both an initializer and a
    /// line here, or values from the previous line will carry over.
    /// </summary>
    public void Reset()
    {
      text = string.Empty;
      selection = false;
      style = -1;
      textStyle = VelneNo.Syntax.TextStyle.None;
      ch = -1;
      line = -1;
      page = -1;
      gutterImage = -1;
    }

    /// <summary>
    /// The setter accepts null without a check; only Reset brings back the empty string.
    /// </summary>
    public string Text
    {
      get { return text; }
      set { text = value; }
    }

    public bool Selection
    {
      get { return selection; }
      set { selection = value; }
    }

    public short Style
    {
      get { return style; }
      set { style = value; }
    }

    public VelneNo.Syntax.TextStyle TextStyle
    {
      get { return textStyle; }
      set { textStyle = value; }
    }

    /// <summary>
    /// Column index within the line, -1 until assigned.
    /// </summary>
    public int Char
    {
      get { return ch; }
      set { ch = value; }
    }

    public int Line
    {
      get { return line; }
      set { line = value; }
    }

    public int GutterImage
    {
      get { return gutterImage; }
      set { gutterImage = value; }
    }

    public int Page
    {
      get { return page; }
      set { page = value; }
    }
  }


  /// <summary>
  /// Default values
  /// </summary>
  internal class EditorDefaults
  {
    #region Initializers
    /// <summary>
    /// These are const values, so the C# compiler copies them into every assembly that uses them;
    /// changing one requires rebuilding those callers, unlike the static fields below.
    /// </summary>
    public const int DefaultPrintHeaderOffsetX = 24;
    public const int DefaultPrintHeaderOffsetY = 8;
    public const int MinPageIndent = 4;
    public const EditBorderStyle DefaultBorderStyle = EditBorderStyle.Fixed3D;
    /// <summary>
    /// This is the standard Windows mouse-wheel notch size, so dividing a wheel delta by it gives
    /// the number of notches; for example, a MouseEventArgs.Delta of -240 is two notches toward the
    /// user.
    /// </summary>
    public const int WheelDelta = 120;

    /// <summary>
    /// Each default below is a flags value combined with |; a consumer checks a single option with
    /// &amp; against the flag.
    /// </summary>
    public static OutlineOptions DefaultOutlineOptions =
      OutlineOptions.DrawLines |
      OutlineOptions.DrawButtons |
      OutlineOptions.ShowHints;
    public static GutterOptions DefaultGutterOptions =
      GutterOptions.PaintBookMarks |
      GutterOptions.PaintLineModificators;
    public static VelneNo.Editor.CodeCompletion.CodeCompletionFlags DefaultCodeCompletionFlags =
      VelneNo.Editor.CodeCompletion.CodeCompletionFlags.CloseOnEscape |
      VelneNo.Editor.CodeCompletion.CodeCompletionFlags.AcceptOnEnter |
      VelneNo.Editor.CodeCompletion.CodeCompletionFlags.CloseOnMouseLeave |
      VelneNo.Editor.CodeCompletion.CodeCompletionFlags.CloseOnLostFocus |
      VelneNo.Editor.CodeCompletion.CodeCompletionFlags.AcceptOnDblClick |
      VelneNo.Editor.CodeCompletion.CodeCompletionFlags.FeetToScreen |
      VelneNo.Editor.CodeCompletion.CodeCompletionFlags.AcceptOnDelimiter |
      VelneNo.Editor.CodeCompletion.CodeCompletionFlags.AcceptOnTab;
    public static PrintOptions DefaultPrintOptions =
      PrintOptions.LineNumbers |
      PrintOptions.PageNumbers |
      PrintOptions.WordWrap |
      PrintOptions.UseColors |
      PrintOptions.UseSyntax |
      PrintOptions.UseHeader |
      PrintOptions.UseFooter |
      PrintOptions.DisplayProgress;
    public static SelectionOptions DefaultSelectionOptions =
      SelectionOptions.OverwriteBlocks |
      SelectionOptions.SmartFormat |
      SelectionOptions.ClearOnDrag |
      SelectionOptions.CopyLineWhenEmpty;
    public static VelneNo.Editor.TextSource.NavigateOptions DefaultNavigateOptions =
      VelneNo.Editor.TextSource.NavigateOptions.UpAtLineBegin |
      VelneNo.Editor.TextSource.NavigateOptions.DownAtLineEnd;
    public static VelneNo.Editor.TextSource.IndentOptions DefaultIndentOptions =
      VelneNo.Editor.TextSource.IndentOptions.AutoIndent |
      VelneNo.Editor.TextSource.IndentOptions.SmartIndent;
    public static VelneNo.Editor.TextSource.UndoOptions DefaultUndoOptions =
      VelneNo.Editor.TextSource.UndoOptions.AllowUndo |
      VelneNo.Editor.TextSource.UndoOptions.GroupUndo |
      VelneNo.Editor.TextSource.UndoOptions.UndoAfterSave;
    public static VelneNo.Editor.TextSource.SearchOptions DefaultSearchOptions =
      VelneNo.Editor.TextSource.SearchOptions.FindTextAtCursor |
      VelneNo.Editor.TextSource.SearchOptions.FindSelectedText |
      VelneNo.Editor.TextSource.SearchOptions.CycledSearch;
    public static LineStyleOptions DefaultLineStyleOptions =
      LineStyleOptions.InvertColors;
    public static RulerOptions DefaultRulerOptions =
      RulerOptions.Discrete | RulerOptions.AllowDrag | RulerOptions.DisplayDragLine;
    public static AllowedSelectionMode DefaultSelectionMode =
      AllowedSelectionMode.Stream |
      AllowedSelectionMode.Block;
    public static ScrollingOptions DefaultScrollingOptions =
      ScrollingOptions.SmoothScroll |
      ScrollingOptions.UseScrollDelta |
      ScrollingOptions.SystemScrollbars;

    /// <summary>
    /// Brace highlighting uses black bold text on no extra background unless DefaultBracesBackColor
    /// is given a color.
    /// </summary>
    public static Color DefaultBracesForeColor = Color.Black;
    public static Color DefaultBracesBackColor = Color.Empty; // fill the braces background with specified color if set
    public static FontStyle DefaultBracesFontStyle = FontStyle.Bold;

    public static Color DefaultArrowBackColor = Color.Silver;
    public static Color DefaultArrowForeColor = Color.Black;

    public static Color DefaultLineBookmarksColor = Color.Red;

    public static Color DefaultLineNumbersForeColor = Color.Teal;
    /// <summary>
    /// SystemColors entries follow the user's Windows color scheme, while the Color.X and FromArgb
    /// entries stay fixed regardless of theme.
    /// </summary>
    public static Color DefaultLineNumbersBackColor = SystemColors.Window;

    public static Color DefaultLineStyleForeColor = SystemColors.WindowText;
    public static Color DefaultLineStyleBackColor = SystemColors.Window;
    public static Color DefaultPrintHeaderForeColor = Color.Black;

    public static Color DefaultTransparentColor = Color.Fuchsia;
    public static Color DefaultUrlForeColor = Color.Blue;

    public static Color DefaultGutterBackColor = SystemColors.Control;
    public static Color DefaultGutterForeColor = Color.Gray;
    public static Color DefaultDisabledForeColor = SystemColors.GrayText;
    public static Color DefaultInfoBackColor = SystemColors.Info;
    public static Color DefaultLineSeparatorColor = SystemColors.ScrollBar;
    public static Color DefaultLineSeparatorLineColor = SystemColors.ControlText;
    public static Color DefaultContentDividerColor = Color.Gray;
    public static Color DefaultHighlightForeColor = SystemColors.HighlightText;
    public static Color DefaultHighlightBackColor = SystemColors.Highlight;
    public static Color DefaultInactiveHighlightForeColor = SystemColors.InactiveCaptionText;
    public static Color DefaultInactiveHighlightBackColor = SystemColors.InactiveCaption;
    public static Color DefaultSelectionBorderColor = SystemColors.InactiveCaption;
    public static Color DefaultSelectionDragColor = Color.Chocolate;
    public static Color DefaultMarginForeColor = Color.Gray;
    public static Color DefaultMarginColumnForeColor = Color.LightGray;
    public static Color DefaultColumnsIndentForeColor = SystemColors.ControlLight;
    public static Color DefaultOutlineForeColor = Color.DarkGray;
    public static Color DefaultSpellForeColor = Color.Red;
    public static Color DefaultHeaderFontColor = Color.LightGray;
    /// <summary>
    /// The ruler, ruler indent and page background use explicit RGB blues rather than system
    /// colors.
    /// </summary>
    public static Color DefaultRulerBackColor = Color.FromArgb(155, 187, 227);
    public static Color DefaultRulerIndentBackColor = Color.FromArgb(177, 202, 235);
    public static Color DefaultLineModificatorChangedColor = Color.Yellow;
    public static Color DefaultLineModificatorSavedColor = Color.Lime;
    public static Color DefaultHyperTextForeColor = Color.Blue;
    public static Color DefaultWhiteSpaceForeColor = Color.Teal;
    public static Color DefaultSnippetBackColor = Color.LightSteelBlue;
    public static Color DefaultPageBackColor = Color.FromArgb(101, 145, 205);
    public static Color DefaultPageBorderColor = SystemColors.WindowFrame;
    public static Color DefaultUserMarginBackColor = SystemColors.Window;
    public static Color DefaultUserMarginForeColor = SystemColors.ControlText;
    public static FontStyle DefaultHeaderFontStyle = FontStyle.Regular;
    public static FontStyle DefaultUrlFontStyle = FontStyle.Underline;
    public static FontStyle DefaultCommentsFontStyle = FontStyle.Italic;

    /// <summary>
    /// This array and the next are paired by index: '(' at index 0 matches ')' at index 0, and so
    /// on. Keep them the same length and order. Element writes change the pairs for every user.
    /// </summary>
    public static char[] DefaultOpenBraces = { '(', '[', '{' };
    public static char[] DefaultClosingBraces = { ')', ']', '}' };
    public static string DefaultOutlineText = "...";
    public static string ColumnSeparator = "|";
    /// <summary>
    /// Unlike DefaultSpellDelimiters below, this set includes the apostrophe, so a word like
    /// "don't" is split here but not by the spell delimiters.
    /// </summary>
    public static string DefaultDelimiters = ";.,:'\"{}[]()?!@#$%^&*-+=|\\/<>";
    public static string DefaultUrlChars = "_.:/@-?=~&;%+";
    public static string DefaultSpellDelimiters = ";.,:\"{}[]()?!@#$%^&*-+=|\\/<>";
    /// <summary>
    /// Contains space, period, comma, semicolon, colon, carriage return and tab, but not line feed.
    /// </summary>
    public static string DefaultAutoCorrectDelimiters = " .,;:\r\t";

    /// <summary>
    /// Link prefixes are stored in upper case with their trailing separator.
    /// </summary>
    public static string MailTo = "MAILTO:";
    public static string WWW = "WWW.";
    public static string HTTPProtocol = "HTTP://";
    public static string FTPProtocol = "FTP://";
    public static string GopherProtocol = "GOPHER://";
    public static string FileProtocol = "FILE://";
    /// <summary>
    /// The verbatim strings keep the backslash literal, so the tag text is exactly backslash,
    /// bracket, name, bracket. These are placeholders for print header and footer text.
    /// </summary>
    public static string PageTag = @"\[page]";
    public static string PagesTag = @"\[pages]";
    public static string DateTag = @"\[date]";
    public static string TimeTag = @"\[time]";
    public static string UserTag = @"\[username]";
    public static string HeaderFontName = "Times New";

    public static int DefaultPageHorzOffset = 64;
    public static int DefaultPageVertOffset = 24;
    public static int DefaultPageMargin = 100;
    public static int DefaultPageMarginSize = 24;
    /// <summary>
    /// Built from CharsTag followed by the literal word "chars".
    /// </summary>
    public static string DefaultUserMarginText = @"\[chars] chars";
    public static string LineTag = @"\[line]";
    public static string CharsTag = @"\[chars]";

    /// <summary>
    /// These are display glyphs for invisible characters: U+2192 is a rightwards arrow for tabs,
    /// U+00B7 is a middle dot for spaces, U+00B6 is a pilcrow for line ends and U+2026 is an
    /// ellipsis for wrap points. Only the end-of-file marker is a plain ASCII underscore.
    /// </summary>
    public static char TabSymbol = '\u2192';
    public static char SpaceSymbol = '\u00B7';
    public static char LongSpaceSymbol = '\u3000'; //double byte space
    public static char EolSymbol = '\u00B6';
    public static char EofSymbol = '_';
    public static char WordWrapSymbol = '\u2026';

    public static string DottedText = "...";
    public static string DefaultCodeCompletionChars = ".(";
    /// <summary>
    /// This regex matches an identifier: a letter or underscore followed by letters, digits or
    /// underscores. "_x1" matches in full, while "1x" yields only "x".
    /// </summary>
    public static string DefaultSnippetPattern = @"[a-zA-Z_][a-zA-Z0-9_]*";
    public static string DefaultSnippetSelectedPattern = "selected";
    public static string DefaultSnippetEndPattern = "end";

    /// <summary>
    /// The default drop-down count of 8 sits below the maximum of 10; keep it within that maximum
    /// if either value changes.
    /// </summary>
    public static int DefaultDropDownCount = 8;
    public static int MaxDropDownCount = 10;
    public static int DefaultMinListBoxWidth = 50;
    public static int DefaultMinListBoxHeight = 50;
    /// <summary>
    /// The hint delay (500) is shorter than the hide-hint delay (2500), so a hint appears before it
    /// is dismissed.
    /// </summary>
    public static int DefaultHintDelay = 500;
    /// <summary>
    /// Evaluated once during type initialization from the primary screen's current width, so later
    /// resolution changes are not seen. Multiplying before dividing limits integer truncation: 1920
    /// gives 1280, and 1366 gives 910.
    /// </summary>
    public static int MaxHintWindowWidth = Screen.PrimaryScreen.Bounds.Width * 2 / 3;
    public static int MaxHintWindowCount = 20;
    public static int DefaultHintOffsetX = 8;
    public static int DefaultHintOffsetY = 4;
    public static int DefaultSpacesInTab = 4;
    public static float DefaultCodeCompletionFontSize = 8.5f;
    public static string DefaultCodeCompletionFont = "Tahoma";

    public static int DefaultRulerHeight = 28;
    public static int DefaultRulerIndentSize = 2;
    public static int DefaultRulerHitWidth = 4;
    public static int DefaultRulerMinWidth = 40;
    /// <summary>
    /// The ruler measures in inches and is labeled in a 7-point Arial font.
    /// </summary>
    public static RulerUnits DefaultRulerUnits = RulerUnits.Inches;
    public static string DefaultRulerFontName = "Arial";
    public static float DefaultRulerFontSize = 7.0f;
    public static int DefaultCaretWidth = 2;
    public static int DefaultHorzScrollSize = 255;
    public static int DefaultHorzScrollDelta = 5;
    /// <summary>
    /// Smooth scrolling is split into 10 steps, with a delay of 10 between steps and a pause of
    /// 300.
    /// </summary>
    public static int DefaultSmoothScrollSteps = 10;
    public static int DefaultSmoothScrollDelay = 10;
    public static int DefaultSmoothScrollPause = 300;
    public static int DefaultGutterWidth = 16;
    public static int DefaultUserMarginWidth = 80;
    public static int DefaultMarginPosition = 80;
    public static int DefaultColumnMarginPosition = 16;
    public static int DefaultMarginHitWidth = 4;
    public static int DefaultTabStop = 4;
    public static int DefaultParserDelta = 128;
    /// <summary>
    /// Caps the number of characters painted per line at 1024.
    /// </summary>
    public static int MaxPaintChar = 1024;
    public static int DefaultLineModificatorWidth = 4;
    public static int DefaltScrollSplitterSize = 6;
    public static int DefaultScrollDeltaRatio = 5;
    public static int DefaultCompletionStartDelay = 100;
    public static int MaxFontSize = 1024;
    /// <summary>
    /// Delays increase from selection (32) through drag (500), outline (1000) and braces (2000).
    /// </summary>
    public static int DefaultSelDelay = 32;
    public static int DefaultDragDelay = 500;
    public static int DefaultOutlineDelay = 1000;
    public static int DefaultBracesDelay = 2000;
    public static int DefaultHideHintDelay = 2500;
    public static int DefaultWrapDelta = 128;
    public static int DefaultCollasedImageWidth = 8;
    public static int DefaultColumnSeparator = 2;
    public static int DefaultRowSeparator = 2;
    /// <summary>
    /// Line numbering starts at 1 for display, even though LineState.Line uses -1 for unset.
    /// </summary>
    public static int DefaultLineNumbersStart = 1; // Start line for numbering
    public static int DefaultLineNumbersIndent = 2;
    public static int DefaultOutliningIndent = 1;
    /// <summary>
    /// Indexes into a gutter image list, 10 for a bookmark and 13 for a wrapped line.
    /// </summary>
    public static int DefaultBookMarkImageIndex = 10;
    public static int DefaultWrapImageIndex = 13;

    /// <summary>
    /// Keys.Prior and Keys.Next are the Page Up and Page Down keys; Tab is also counted as a
    /// navigation key here.
    /// </summary>
    public static Keys[] NavKeys = new Keys[]
				    { Keys.Left, Keys.Right, Keys.Up, Keys.Down,Keys.Prior, Keys.Next,
				      Keys.End, Keys.Home, Keys.Tab};

    #endregion
  }
}
