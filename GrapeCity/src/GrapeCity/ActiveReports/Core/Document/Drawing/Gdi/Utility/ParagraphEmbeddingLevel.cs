/*
 * Paragraph text direction as a level: -1 unknown, 0 left-to-right, 1 right-to-left.
 */
namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Utility
{
	internal enum ParagraphEmbeddingLevel
	{
		Unknown = -1,
		LeftToRight = 0,
		RightToLeft = 1
	}
}
