using System.ComponentModel;

namespace GrapeCity.ActiveReports.Rendering.Components.Barcode
{
    /// <summary>
    /// Specifies the various styles of barcode symbology.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum Symbology
    {
        /// <summary>
        /// Ansi39 barcode symbology.
        /// </summary>
        Ansi39 = 1,
        /// <summary>
        /// Ansi39x barcode symbology.
        /// </summary>
        Ansi39x = 2,
        /// <summary>
        /// Code2of5 barcode symbology.
        /// </summary>
        Code2of5 = 3,
        /// <summary>
        /// Code2of5Interleaved barcode symbology.
        /// </summary>
        Code2of5Interleaved = 4,
        /// <summary>
        /// Matrix2of5 barcode symbology.
        /// </summary>
        Matrix2of5 = 5,
        /// <summary>
        /// Code39 barcode symbology.
        /// </summary>
        Code39 = 6,
        /// <summary>
        /// Code39Extended barcode symbology.
        /// </summary>
        Code39Extended = 7,
        /// <summary>
        /// Code128A barcode symbology.
        /// </summary>
        Code128A = 8,
        /// <summary>
        /// Code128B barcode symbology.
        /// </summary>
        Code128B = 9,
        /// <summary>
        /// Code128C barcode symbology.
        /// </summary>
        Code128C = 10,
        /// <summary>
        /// Code128Auto barcode symbology.
        /// </summary>
        Code128Auto = 11,
        /// <summary>
        /// Code93 barcode symbology.
        /// </summary>
        Code93 = 12,
        /// <summary>
        /// Code93Extended barcode symbology.
        /// </summary>
        Code93Extended = 13,
        /// <summary>
        /// MsiPlessey barcode symbology.
        /// </summary>
        MsiPlessey = 14,
        /// <summary>
        /// Postnet barcode symbology.
        /// </summary>
        Postnet = 15,
        /// <summary>
        /// Codabar barcode symbology.
        /// </summary>
        Codabar = 16,
        /// <summary>
        /// Ean8 barcode symbology.
        /// </summary>
        Ean8 = 17,
        /// <summary>
        /// Ean13 barcode symbology.
        /// </summary>
        Ean13 = 18,
        /// <summary>
        /// UpcA barcode symbology.
        /// </summary>
        UpcA = 19,
        /// <summary>
        /// UpcE barcode symbology.
        /// </summary>
        UpcE = 20,
        /// <summary>
        /// UpcE1 barcode symbology.
        /// </summary>
        UPC_E1 = 21,
        /// <summary>
        /// RoyalMail4Scc barcode symbology.
        /// </summary>
        RoyalMail4Scc = 22,
        /// <summary>
        /// UccEan128 barcode symbology.
        /// </summary>
        UccEan128 = 23,
        /// <summary>
        /// QrCode barcode symbology.
        /// </summary>
        QRCode = 24,
        /// <summary>
        /// Code49 barcode symbology.
        /// </summary>
        Code49 = 25,
        /// <summary>
        /// JapanesePostal barcode symbology.
        /// </summary>
        JapanesePostal = 26,
        /// <summary>
        /// PDF417 barcode symbology.
        /// </summary>
        PDF417 = 27,
        /// <summary>
        /// Ean128Fnc1 barcode symbology.
        /// </summary>
        Ean128Fnc1 = 28,
        /// <summary>
        /// RSS14 barcode symbology.
        /// </summary>
        RSS14 = 29,
        /// <summary>
        /// RSS14Truncated barcode symbology.
        /// </summary>
        RSS14Truncated = 30,
        /// <summary>
        /// RSS14Stacked barcode symbology.
        /// </summary>
        RSS14Stacked = 31,
        /// <summary>
        /// RSS14Stacked barcode symbology.
        /// </summary>
        RSS14StackedOmnidirectional = 32,
        /// <summary>
        /// RSSExpanded barcode symbology.
        /// </summary>
        RSSExpanded = 33,
        /// <summary>
        /// RSSExpandedStacked barcode symbology.
        /// </summary>
        RSSExpandedStacked = 34,
        /// <summary>
        /// RSSLimited barcode symbology.
        /// </summary>
        RSSLimited = 35,
        /// <summary>
        /// DataMatrix barcode symbology.
        /// </summary>
        DataMatrix = 36,
        /// <summary>
        /// MicroPDF417 barcode symbology.
        /// </summary>
        MicroPDF417 = 37,
        /// <summary>
        /// MicroQRCode barcode symbology.
        /// </summary>
        MicroQRCode = 38,
        /// <summary>
        /// MaxiCode barcode symbology.
        /// </summary>
        MaxiCode = 39,
        /// <summary>
        /// IntelligentMail barcode symbology.
        /// </summary>
        IntelligentMail = 64,
        /// <summary>
        /// ITF14 barcode symbology.
        /// </summary>
        ITF14 = 65,
        /// <summary>
        /// Code11 barcode symbology.
        /// </summary>
        Code11 = 66,
        /// <summary>
        /// SSCC18 barcode symbology.
        /// </summary>
        SSCC18 = 67,
        /// <summary>
        /// Telepen barcode symbology.
        /// </summary>
        Telepen = 68,
        /// <summary>
        /// Pharmacode barcode symbology.
        /// </summary>
        Pharmacode = 69,
        /// <summary>
        /// PZN barcode symbology.
        /// </summary>
        PZN = 70,
        /// <summary>
        /// HIBCCode128 barcode symbology.
        /// </summary>
        HIBCCode128 = 71,
        /// <summary>
        /// HIBCCode39 barcode symbology.
        /// </summary>
        HIBCCode39 = 72,
        /// <summary>
        /// ISBN barcode symbology.
        /// </summary>
        ISBN = 73,
        /// <summary>
        /// ISSN barcode symbology.
        /// </summary>
        ISSN = 74,
        /// <summary>
        /// ISMN barcode symbology.
        /// </summary>
        ISMN = 75,
        /// <summary>
        /// IATA2of5 barcode symbology.
        /// </summary>
        IATA2of5 = 76,
        /// <summary>
        /// BC412 barcode symbology.
        /// </summary>
        BC412 = 77,
        /// <summary>
        /// Plessey barcode symbology.
        /// </summary>
        Plessey = 78,
        /// <summary>
        /// IntelligentMailPackage barcode symbology.
        /// </summary>
        IntelligentMailPackage = 79
    }
}
