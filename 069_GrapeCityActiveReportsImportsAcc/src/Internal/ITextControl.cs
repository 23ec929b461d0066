/*
 * Font, text color, alignment, orientation and inner margins shared by labels and text boxes;
 * TextControlBase reads each value from the COM object on every access.
 */
namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    internal interface ITextControl : IBackgroundControl
    {
        /// <summary>
        /// TextControlBase converts this value with the invariant culture, while it casts the other
        /// members directly.
        /// </summary>
        int ForeColor { get; }

        short FontWeight { get; }

        bool FontUnderline { get; }

        string FontName { get; }

        short FontSize { get; }

        bool FontItalic { get; }

        byte TextAlign { get; }

        bool Vertical { get; }

        short TopMargin { get; }

        short BottomMargin { get; }
        short LeftMargin { get; }
        short RightMargin { get; }
    }
}
