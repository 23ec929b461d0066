using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode
{
    /// <summary>
    /// Specifies error correction level of MicroQR code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum MicroQRErrorLevel
    {
        /// <summary>Automatic level.</summary>
        None = (int)ErrorLevel.M - 1,

        /// <summary>L (Low) level: Recovery capacity is about 7%. Amount of data encoded in the version determined by the left column is definitive in this correction level.</summary>
        L = (int)ErrorLevel.L,

        /// <summary>M (Medium) level: Recovery capacity is about 15%. A QR code decodable with accuracy even if target area is stainy and is distant. Standard correction level in the Japanese domestic market.</summary>
        M = (int)ErrorLevel.M,

        /// <summary>Q (Quality) level: Recovery capacity is about 25%.</summary>
        Q = (int)ErrorLevel.Q
    }
}
