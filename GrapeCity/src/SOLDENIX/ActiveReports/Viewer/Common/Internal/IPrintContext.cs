/*
 * Bundles the printer, the print options and the document model that printing code reads, each
 * exposed as a read-only property.
 */
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Win.Printing;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
#pragma warning disable SA1129
    internal interface IPrintContext
    {
        Printer Printer { get; }

        PrintOptions PrintOptions { get; }
    
        DocumentModel DocumentModel { get; }
    }
#pragma warning restore SA1129
}
