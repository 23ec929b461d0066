/*
 * Two public enums for PDF export metadata, extra namespaces hidden from editor browsing and
 * relationship kinds, each member given an explicit value starting at zero.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Settings
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum AdditionalMetadataNamespace
    {
        PurlOrg = 0,
        NsAdobeComXap = 1,
        NsAdobeComPdf = 2,
        NsAdobeComPdfx = 3,
    }

    public enum Relationship
    {
        None = 0,
        Source = 1,
        Data = 2,
        Alternative = 3,
        Supplement = 4,
        EncryptedPayload = 5,
        FormData = 6,
        Schema = 7,
        Unspecified = 8,
    }
}
