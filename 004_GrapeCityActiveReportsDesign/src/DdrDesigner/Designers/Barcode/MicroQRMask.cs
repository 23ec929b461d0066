using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode
{
    /// <summary>
    /// Defines data mask for MicroQR barcodes of M3 and M4 versions.
    /// </summary>
    /// <remarks>
    /// Since there is data abnormality when a QR code is soiled or scratchy, trouble is easily caused at the time of cutting out
    /// large dark area and reading XOR data which is a mask. SymbolQR has mask data to equalize XOR black and white data it encodes. Eight masks are predefined in the standard.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum MicroQRMask
    {
        /// <summary>Specifies that library should automatically determine optimal mask for provided data.</summary>
        Auto = -1,
        /// <summary>The cell is inverted when row * column is horizontal. ((row * column) % 2 == 0)</summary>
        Mask00 = 0,
        /// <summary>The cell is inverted according to every other row. ((row % 2) == 0)</summary>
        Mask01 = 1,
        /// <summary>This is same as checkered pattern. ((column % 2) == 0)</summary>
        Mask10 = 2,
        /// <summary>The cell is inverted according to every three column. ((row % 3) == 0).</summary>
        Mask11 = 3
    }
}
