using System.Text;

namespace GrapeCity.ActiveReports.Rendering.Components.Barcode
{
    /// <summary>
    /// Represents the Aztec error correction setting.
    /// </summary>
    public enum ErrorCorrectionLevel
    {
        
        /// <summary>
        /// Error correction is equal to zero.
        /// </summary>
        Level0 = 0,

        /// <summary>
        /// Error correction is equal to one.
        /// </summary>
        Level1 = 1,

        /// <summary>
        /// Error correction is equal to two.
        /// </summary>
        Level2 = 2,

        /// <summary>
        /// Error correction is equal to three.
        /// </summary>
        Level3 = 3,

        /// <summary>
        /// Error correction is equal to four.
        /// </summary>
        Level4 = 4,

        /// <summary>
        /// Error correction is equal to five.
        /// </summary>
        Level5 = 5,

        /// <summary>
        /// Error correction is equal to six.
        /// </summary>
        Level6 = 6,

        /// <summary>
        /// Error correction is equal to seven.
        /// </summary>
        Level7 = 7,

        /// <summary>
        /// Error correction is equal to eight.
        /// </summary>
        Level8 = 8
    }

    /// <summary>
    /// Represents the interface for Aztec specific properties
    /// </summary>
    public interface IAztecBarcode
    {
        /// <summary>
        /// Gets the Aztec error correction setting.
        /// </summary>
        int AztecErrorCorrection { get; }

        /// <summary>
        /// Gets the number of Aztec layers setting.
        /// </summary>
        int AztecLayers { get; }

        /// <summary>
        /// Gets the encoding that will be used when encoding using Aztec format.
        /// </summary>
        Encoding AztecEncoding { get; }
    }
}
