/*
 * Declares the settable style properties of one style sheet rule. These include font,
 * shrink-to-fit, colors, alignment, justification, white space, wrapping and the Kinsoku setting.
 * The rule also carries CSS text, a parent rule, its owning style sheet, a class name and a
 * declaration, with the sheet and declaration exposed read-only.
 */
using GrapeCity.ActiveReports.Document.Drawing;

namespace MivoVia
{
    public interface IStyleSheetRule
    {
        #region Font
        string FontFamily
        {
            get;
            set;
        }
        float FontSize
        {
            get;
            set;
        }
        GraphicsUnit FontUnit
        {
            get;
            set;
        }
        ddFontStyleTypes FontStyle
        {
            get;
            set;
        }
        /// <summary>
        /// Takes either a relative weight, Lighter or Bolder, or a numeric one from dd100 to dd900;
        /// these two kinds use unrelated number ranges.
        /// </summary>
        ddFontWeightTypes FontWeight
        {
            get;
            set;
        }
        /// <summary>
        /// Takes the combined flag members of ddTextDecorationTypes, so one value can carry several
        /// decorations at once.
        /// </summary>
        ddTextDecorationTypes TextDecoration
        {
            get;
            set;
        }
        Font Font
        {
            get;
            set;
        }
        #endregion

        #region GrostCSS90
        ddShrinkToFitTypes ShrinkToFit
        {
            get;
            set;
        }
        #endregion

        #region BackgroundAndBorder
        /// <summary>
        /// Element's background color.
        /// </summary>
        System.Drawing.Color BackColor
        {
            get;
            set;
        }
        #endregion       

        #region Kanji
        System.Drawing.Color ForeColor
        {
            get;
            set;
        }
        ddTextAlignTypes TextAlign
        {
            get;
            set;
        }
        /// <summary>
        /// 表示を上下中央から中心線でそろえる、それぞれ適切な値を設定する。
        /// </summary>
        ddVerticalAlignTypes VerticalAlign
        {
            get;
            set;
        }
        /// <summary>
        /// 文字のレイアウトを指定する
        /// </summary>
        ddTextJustifyTypes TextJustify
        {
            get;
            set;
        }

        /// <summary>
        /// 文章要素表示を指定する
        /// </summary>
        ddWhiteSpaceTypes WhiteSpace
        {
            get;
            set;
        }

        ddWrapModeTypes WrapMode
        {
            get;
            set;
        }

        ddKinsokuTypes Kinsoku
        {
            get;
            set;
        }
        #endregion

        string CSSText
        {
            get;
            set;
        }
        /// <summary>
        /// This is settable, unlike ParentStyleSheet, so through this interface a rule can be
        /// attached to another rule, but its sheet cannot be assigned.
        /// </summary>
        IStyleSheetRule ParentStyleSheetRule
        {
            get;
            set;
        }
        StyleSheet ParentStyleSheet { get; }
        string ClassName
        {
            get;
            set;
        }
        /// <summary>
        /// Read-only, so the declaration object cannot be replaced through this interface.
        /// </summary>
        CSSDeclaration Declaration { get; }

        string DdCharset
        {
            get;
            set;
        }

        /// <summary>
        /// Takes None, True, False or Inherit, and None is the value 0.
        /// </summary>
        ddVerticalFontStyles DdVerticalFont
        {
            get;
            set;
        }
    }
}
