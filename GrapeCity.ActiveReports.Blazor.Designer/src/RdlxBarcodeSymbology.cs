using System.Text.Json.Serialization;
using GrapeCity.ActiveReports.Blazor.Designer.I;

namespace GrapeCity.ActiveReports.Blazor.Designer
{
  /// <summary>
  /// Specifies barcode symbology for RDLX reports.
  /// </summary>
  [JsonConverter(typeof(JsonStringEnumConverter))]
  public enum RdlxBarcodeSymbology
  {
    /// <summary>
    /// Ansi39
    /// </summary>
    Ansi39,
    /// <summary>
    /// Ansi39x
    /// </summary>
    Ansi39x,
    /// <summary>
    /// Aztec
    /// </summary>
    Aztec,
    /// <summary>
    /// BC412
    /// </summary>
    BC412,
    /// <summary>
    /// Codabar
    /// </summary>
    Codabar,
    /// <summary>
    /// Code11
    /// </summary>
    Code_11,
    /// <summary>
    /// Code128A
    /// </summary>
    Code_128_A,
    /// <summary>
    /// Code128B
    /// </summary>
    Code_128_B,
    /// <summary>
    /// Code128C
    /// </summary>
    Code_128_C,
    /// <summary>
    /// Auto Code128
    /// </summary>
    Code_128auto,
    /// <summary>
    /// Code2of5
    /// </summary>
    Code_2_of_5,
    /// <summary>
    /// Code93
    /// </summary>
    Code_93,
    /// <summary>
    /// Code25intlv
    /// </summary>
    Code25intlv,
    /// <summary>
    /// Code39
    /// </summary>
    Code39,
    /// <summary>
    /// Code39x
    /// </summary>
    Code39x,
    /// <summary>
    /// Code49
    /// </summary>
    Code49,
    /// <summary>
    /// Code93x
    /// </summary>
    Code93x,
    /// <summary>
    /// DataMatrix
    /// </summary>
    DataMatrix,
    /// <summary>
    /// EAN13
    /// </summary>
    EAN_13,
    /// <summary>
    /// EAN8
    /// </summary>
    EAN_8,
    /// <summary>
    /// EAN128FNC1
    /// </summary>
    EAN128FNC1,
    /// <summary>
    /// GS1QRCode
    /// </summary>
    GS1QRCode,
    /// <summary>
    /// HIBCCode128
    /// </summary>
    HIBCCode128,
    /// <summary>
    /// HIBCCode39
    /// </summary>
    HIBCCode39,
    /// <summary>
    /// IATA2of5
    /// </summary>
    IATA_2_of_5,
    /// <summary>
    /// IntelligentMail
    /// </summary>
    IntelligentMail,
    /// <summary>
    /// IntelligentMailPackage
    /// </summary>
    IntelligentMailPackage,
    /// <summary>
    /// ISBN
    /// </summary>
    ISBN,
    /// <summary>
    /// ISMN
    /// </summary>
    ISMN,
    /// <summary>
    /// ISSN
    /// </summary>
    ISSN,
    /// <summary>
    /// ITF14
    /// </summary>
    ITF14,
    /// <summary>
    /// JapanesePostal
    /// </summary>
    JapanesePostal,
    /// <summary>
    /// Matrix2of5
    /// </summary>
    Matrix_2_of_5,
    /// <summary>
    /// MaxiCode
    /// </summary>
    MaxiCode,
    /// <summary>
    /// MicroPDF417
    /// </summary>
    MicroPDF417,
    /// <summary>
    /// MicroQRCode
    /// </summary>
    MicroQRCode,
    /// <summary>
    /// MSI
    /// </summary>
    MSI,
    /// <summary>
    /// Pdf417
    /// </summary>
    Pdf417,
    /// <summary>
    /// Pharmacode
    /// </summary>
    Pharmacode,
    /// <summary>
    /// Plessey
    /// </summary>
    Plessey,
    /// <summary>
    /// PostNet
    /// </summary>
    PostNet,
    /// <summary>
    /// PZN
    /// </summary>
    PZN,
    /// <summary>
    /// QRCode
    /// </summary>
    QRCode,
    /// <summary>
    /// RM4SCC
    /// </summary>
    RM4SCC,
    /// <summary>
    /// RSS14
    /// </summary>
    RSS14,
    /// <summary>
    /// RSS14Stacked
    /// </summary>
    RSS14Stacked,
    /// <summary>
    /// RSS14StackedOmnidirectional
    /// </summary>
    RSS14StackedOmnidirectional,
    /// <summary>
    /// RSS14Truncated
    /// </summary>
    RSS14Truncated,
    /// <summary>
    /// RSSExpanded
    /// </summary>
    RSSExpanded,
    /// <summary>
    /// RSSExpandedStacked
    /// </summary>
    RSSExpandedStacked,
    /// <summary>
    /// RSSLimited
    /// </summary>
    RSSLimited,
    /// <summary>
    /// SSCC18
    /// </summary>
    SSCC_18,
    /// <summary>
    /// Telepen
    /// </summary>
    Telepen,
    /// <summary>
    /// UCCEAN128
    /// </summary>
    UCCEAN128,
    /// <summary>
    /// UPCA
    /// </summary>
    UPC_A,
    /// <summary>
    /// UPCE0
    /// </summary>
    UPC_E0,
    /// <summary>
    /// UPCE1
    /// </summary>
    UPC_E1
  }
}
