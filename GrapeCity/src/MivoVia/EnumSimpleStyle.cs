/*
 * Enumerations for text style settings used by style sheet rules. They cover font style and
 * weight, text decoration, shrink-to-fit, horizontal and vertical alignment, justification, white
 * space, wrapping, the Kinsoku setting and vertical font.
 */
namespace MivoVia
{
    public enum ddFontStyleTypes
    {
        Normal,
        Italic,
        Oblique,
        Inherit
    }
    /// <summary>
    /// The relative names take the implicit values 0 to 4, while the numeric weights carry their
    /// own number, so Normal is 3 and dd400 is 400; the two never compare equal.
    /// </summary>
    public enum ddFontWeightTypes
    {
        Lighter,
        Bolder,
        Bold,
        Normal,
        Inherit,
        dd100 = 100,
        dd200 = 200,
        dd300 = 300,
        dd400 = 400,
        dd500 = 500,
        dd600 = 600,
        dd700 = 700,
        dd800 = 800,
        dd900 = 900,
    }
    /// <summary>
    /// The single decorations are bit values: Underline 1, Overline 2, Linethrough 4, Blink 8,
    /// Inherit 16. Combined names are bitwise ORs of these, for example Blink_Overline_Underline =
    /// 1|2|8 = 11. Blink_Overline_Linethrough and Blink_Linethrough_Overline both equal 14, so
    /// converting 14 to text may give either name.
    /// </summary>
    public enum ddTextDecorationTypes
    {
        None = 0,
        Underline = 1,
        Overline = 2,
        Linethrough = 4,
        Blink = 8,
        Inherit = 0x10,
        Blink_Overline = (2 | Blink),
        Blink_Linethrough = (4 | Blink),
        Blink_Underline = (1 | Blink),
        Blink_Overline_Linethrough = (2 | 4 | Blink),
        Blink_Overline_Underline = (1 | 2 | Blink),
        Blink_Overline_Linethrough_Underline = (1 | 2 | 4 | Blink),
        Blink_Linethrough_Underline = (1 | 4 | Blink),
        Blink_Linethrough_Overline = (2 | 4 | Blink),
        Linethrough_Overline = (2 | 4),
        Linethrough_Underline = (1 | 4),
        Linethrough_Overline_Underline = (1 | 2 | 4),
        Overline_Underline = (1 | 2)
    }
    public enum ddShrinkToFitTypes
    {
        None = 0,
        True = 1
    }
    /// <summary>
    /// Values start at 1, so a default 0 matches none of the named members.
    /// </summary>
    public enum ddTextAlignTypes
    {
        Left = 1,
        Right = 2,
        Center = 3,
        Justify = 4,
        Inherit = 5
    }
    /// <summary>
    /// Inherit is 0, so a default value means Inherit, while the other members run from 10 to 17.
    /// </summary>
    public enum ddVerticalAlignTypes
    {
        BaseLine = 10,
        Sub = 11,
        Super = 12,
        Top = 13,
        TextTop = 14,
        Middle = 15,
        TextBottom = 16,
        Bottom = 17,
        Inherit = 0
    }
    public enum ddTextJustifyTypes
    {
        Auto = 1,
        Inter_word = 2,
        Inter_ideograph = 3,
        Distribute = 4,
        Distribute_all_lines = 5,
        Newspaper = 6
    }
    public enum ddWhiteSpaceTypes
    {
        Normal,
        Pre,
        NoWrap,
        Inherit
    }
    /// <summary>
    /// WordWrap is 0 and is therefore the default.
    /// </summary>
    public enum ddWrapModeTypes
    {
        WordWrap = 0,
        CharWrap = 1,
        NoWrap = 2,
        Inherit = 3
    }
    public enum ddKinsokuTypes
    {
        Auto = 1,
        None = 2,
        True = 3
    }
    public enum ddVerticalFontStyles
    {
        None = 0,
        True = 1,
        False = 2,
        Inherit = 3
    }
}
