using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode
{
    /// <summary>
    /// Defines MicroQR version, i.e. size of barcode.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum MicroQRVersion
    {
        /// <summary>Automatic version detection depending on QRText length.</summary>
        Auto = -1,
        /// <summary>Version M1.</summary>
        M1 = 1,
        /// <summary>Version M2.</summary>
        M2,
        /// <summary>Version M3.</summary>
        M3,
        /// <summary>Version M4.</summary>
        M4
    }
}
