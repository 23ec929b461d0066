/*
 * Declares one line of lexed text: text styles set, cleared and read at positions p and n, plus
 * the text, short-array data, item state and current and previous lex states.
 */
using VelneNo.Syntax;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    interface ILexLine
    {
        void SetTextStyle(int p, int n, TextStyle textStyle);
        void ClearTextStyle(int p, int n, TextStyle textStyle);
        TextStyle TextStyleAt(int p);
        string String { get; set; }
        short[] TextData { get; set; }
        ItemState State { get; set; }
        int LexState { get; set; }
        int PrevLexState { get; set; }
    }
}
