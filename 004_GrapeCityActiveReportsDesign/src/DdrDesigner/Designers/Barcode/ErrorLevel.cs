using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode
{
    /// <summary>
    /// Specifies error correction level of QR code.
    /// </summary>
    /// <remarks>See DataMatrixErrorLevel and MicroQRErrorLevel for the barcodes which use different schemes.</remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum ErrorLevel
    {
        /// <summary>L (Low) level: Recovery capacity is about 7%. Amount of data encoded in the version determined by the left column is definitive in this correction level.</summary>
        L = 1,

        /// <summary>M (Medium) level: Recovery capacity is about 15%. A QR code decodable with accuracy even if target area is stainy and is distant. Standard correction level in the Japanese domestic market.</summary>
        M = 0,

        /// <summary>Q (Quality) level: Recovery capacity is about 25%.</summary>
        Q = 3,

        /// <summary>H (High) level: Recovery capacity is about 30%.</summary>
        H = 2
    }
}
