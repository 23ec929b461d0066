/*
 * Receives formatted document content for RTF output. Character and paragraph formats are synced
 * first, then text arrives one character at a time. Fonts, styles and colors are merged into
 * tables, and each merge returns its index through an out parameter. Tables are written through
 * paired start and end calls for the table, rows and cells. Pictures and hyperlinks are inserted
 * directly.
 */
using VelneNo.Editor;
using System.Drawing;

#nullable disable
namespace GrapeCity.ActiveReports.Win.Internal
{
  internal interface IRtfBuilder
  {
    void SyncCharFormat(CharacterProperties format);

    void SyncParaFormat(ParagraphProperties format);

    void ExternalInsertChar(char ch);

    void ExternalEndParagraph();

    void ExternalMergeFont(FontInfo2 font, out int index);

    void ExternalMergeStyle(string name, int basedOn, ParagraphProperties paragraph, out int index);

    void ExternalMergeColor(Color color, out int index);

    void SetDefaultTabWidth(int width);

    void SetWidowCtrl(bool enabled);

    void SetLeftMargin(int margin);

    void SetRightMargin(int margin);

    void SetPaperWidth(int width);

    void SetPaperHeight(int height);

    void ExternalTableStart();

    void ExternalTableStart(ReportTable table);

    void ExternalInsertTableRow(ReportTableRow row);

    void ExternalTableRowEnd();

    void ExternalInsertTableCell(TableCell2 cell);

    void ExternalTableCellEnd();

    void ExternalTableEnd();

    void InsertPicture(Image image, PictureHeader header);

    /// <summary>
    /// Returns a short index assigned to the added URL.
    /// </summary>
    short AddHyperlink(string url);
  }
}
