// Stand-in for the enumerations of GrapeCity.Documents.Text (the maker's document library is not served): the
// values the report library names.
namespace GrapeCity.Documents.Text
{
    public enum FontFallbackScope { FontCollection, Considerable, GlobalFonts, Local, SVG, FontCollectionOnly, CurrentAndFallbackFonts, None, Default, Limited, OnlyLoadedFallback, All, Document, First, Global, CurrentOnly, AllText, SystemDefined, CurrentAndScopes, TextLayout = FontCollection, Off = None }
    public enum TextAlignment { Leading, Trailing, Center, Justified, Distributed }
    public enum ParagraphAlignment { Near, Far, Center, Justified, Distributed }
    public enum WrapMode { NoWrap, CharWrap, WordWrap }
    public enum TrimmingGranularity { None, Character, Word }
    public enum FlowDirection { LeftToRight, RightToLeft, TopToBottom, BottomToTop, VerticalRightToLeft, VerticalLeftToRight, LeftToRight_TopToBottom = LeftToRight, LeftToRight_VerticalTopToBottom = VerticalLeftToRight }
    public enum LineBreakingRules { Unicode, Legacy, Simplified }
    public enum TabStopAlignment { Leading, Center, Trailing, Separator, Left = Leading, Right = Trailing }
    public enum GlyphWidths { Default, HalfWidths, ThirdWidths, QuarterWidths }
    [System.Flags]
    public enum TextDecorations { None = 0, Underline = 1, Strikethrough = 2, DoubleUnderline = 4 }
}
namespace GrapeCity.Documents.Text
{
    /// <summary>Whether bold and italic that a font face lacks are imitated.</summary>
    public enum EmulateFontStyle { Always, Enabled = Always, Never, Disabled = Never, None = Never, SynthesisOnly }
}
namespace GrapeCity.Documents.Text
{
    [System.Flags]
    public enum FontStyle { Regular = 0, Bold = 1, Italic = 2, BoldItalic = 3, Underline = 4, Strikeout = 8 }

    /// <summary>Named only in a using alias of the report library; it has no values it reads.</summary>
    public enum StyleVariation { }

    /// <summary>Named only in a using alias of the report library; it has no members it calls.</summary>
    public sealed class ScriptObject { private ScriptObject() { } }
}
