/*
 * Paragraph direction: 0 left-to-right, 1 right-to-left, and -1 when not known.
 */
namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Utility
{
  internal enum ParagraphEmbeddingLevel
  {
    Unknown = -1,
    LeftToRight = 0,
    RightToLeft = 1,
  }
}
