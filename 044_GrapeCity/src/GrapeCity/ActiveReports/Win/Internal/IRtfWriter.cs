/*
 * Defines the sink an RTF writer exposes: callers push character and paragraph formats,
 * characters, paragraph ends, page settings, tables, pictures and hyperlinks into it. Fonts,
 * styles and colors are merged into the writer's own tables, and the merge methods hand back the
 * resulting position through an out parameter.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Win.Internal
{
    internal interface IRtfWriter
    {
        void SyncCharFormat(CharFormat charFormat);
        void SyncParaFormat(ParaFormat paragraphFormat);
        void ExternalInsertChar(char ch);
        void ExternalEndParagraph();
        /// <summary>
        /// destIndex receives the entry's index in the writer's table, which can differ from its
        /// index in the source.
        /// </summary>
        void ExternalMergeFont(FontEntry fontEntry, out int destIndex);
        void ExternalMergeStyle(string styleName, int styleID, ParaFormat paraFormat, out int destIndex);
        void ExternalMergeColor(Color color, out int destIndex);

        void SetDefaultTabWidth(int val);

        void SetWidowCtrl(bool val);
        void SetLeftMargin(int val);
        void SetRightMargin(int val);
        void SetPaperWidth(int val);
        void SetPaperHeight(int val);

        void ExternalTableStart();

        void ExternalTableStart(TableInfo table);

        void ExternalInsertTableRow(TableRowInfo row);

        void ExternalTableRowEnd();

        void ExternalInsertTableCell(TableCellInfo cell);

        void ExternalTableCellEnd();

        void ExternalTableEnd();

        void InsertPicture(Image image, PictureInfo pictInfo);

        short AddHyperlink(string url);
    }
}
