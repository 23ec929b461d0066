/*
 * Holds one designer paper size: its name, width, height and PaperKind, set once by the
 * constructor and read-only afterwards, with the values stored as given.
 */
using GrapeCity.ActiveReports.Printing;

namespace GrapeCity.ActiveReports.Design
{
    internal class DesignPaperSizeDescriptor
    {
        public DesignPaperSizeDescriptor(string paperName, decimal width, decimal height, PaperKind paperKind)
        {
            PaperName = paperName;
            Width = width;
            Height = height;
            PaperKind = paperKind;
        }

        public string PaperName { get; }

        public decimal Width { get; }

        public decimal Height { get; }

        public PaperKind PaperKind { get; }
    }
}
