/*
 * Kinds of structure tag; taggers pass a member's name through ToString as the PDF element type,
 * so renaming a member changes the emitted tag.
 */
namespace GrapeCity.ActiveReports.Core.Export.Pdf.GcPdf.Tags
{
    enum TagType
    {
        Sect = 0,
        TOC = 1,
        TOCI = 2,
        Table = 3,
        P = 4,
        H1 = 5,
        H2 = 6,
        H3 = 7,
        H4 = 8,
        H5 = 9,
        H6 = 10,
        TH = 11,
        TD = 12,
        TR = 13,
        Div = 14,
        Figure = 15,
        Link = 16,
        Form = 17,
        L = 18,
        LI = 19,
        LBody = 20,
        Lbl = 21,
    }
}
