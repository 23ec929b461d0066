using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode
{
    /// <summary>
    /// Defines symbol version, i.e. size of barcode.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum SymbolVersion
    {
        /// <summary>Automatic column prior barcode size detection depending on QRText length.</summary>
        ColumnPriorAuto,
        /// <summary>Automatic row prior barcode size detection depending on QRText length.</summary>
        RowPriorAuto,
        /// <summary>Column count equals 1, row count equals 11.</summary>
        Version1X11,
        /// <summary>Column count equals 1, row count equals 14.</summary>
        Version1X14,
        /// <summary>Column count equals 1, row count equals 17.</summary>
        Version1X17,
        /// <summary>Column count equals 1, row count equals 20.</summary>
        Version1X20,
        /// <summary>Column count equals 1, row count equals 24.</summary>
        Version1X24,
        /// <summary>Column count equals 1, row count equals 28.</summary>
        Version1X28,
        /// <summary>Column count equals 2, row count equals 8.</summary>
        Version2X8,
        /// <summary>Column count equals 2, row count equals 11.</summary>
        Version2X11,
        /// <summary>Column count equals 2, row count equals 14.</summary>
        Version2X14,
        /// <summary>Column count equals 2, row count equals 17.</summary>
        Version2X17,
        /// <summary>Column count equals 2, row count equals 20.</summary>
        Version2X20,
        /// <summary>Column count equals 2, row count equals 23.</summary>
        Version2X23,
        /// <summary>Column count equals 2, row count equals 26.</summary>
        Version2X26,
        /// <summary>Column count equals 3, row count equals 6.</summary>
        Version3X6,
        /// <summary>Column count equals 3, row count equals 8.</summary>
        Version3X8,
        /// <summary>Column count equals 3, row count equals 10.</summary>
        Version3X10,
        /// <summary>Column count equals 3, row count equals 12.</summary>
        Version3X12,
        /// <summary>Column count equals 3, row count equals 15.</summary>
        Version3X15,
        /// <summary>Column count equals 3, row count equals 20.</summary>
        Version3X20,
        /// <summary>Column count equals 3, row count equals 26.</summary>
        Version3X26,
        /// <summary>Column count equals 3, row count equals 32.</summary>
        Version3X32,
        /// <summary>Column count equals 3, row count equals 38.</summary>
        Version3X38,
        /// <summary>Column count equals 3, row count equals 44.</summary>
        Version3X44,
        /// <summary>Column count equals 4, row count equals 4.</summary>
        Version4X4,
        /// <summary>Column count equals 4, row count equals 6.</summary>
        Version4X6,
        /// <summary>Column count equals 4, row count equals 8.</summary>
        Version4X8,
        /// <summary>Column count equals 4, row count equals 10.</summary>
        Version4X10,
        /// <summary>Column count equals 4, row count equals 12.</summary>
        Version4X12,
        /// <summary>Column count equals 4, row count equals 15.</summary>
        Version4X15,
        /// <summary>Column count equals 4, row count equals 20.</summary>
        Version4X20,
        /// <summary>Column count equals 4, row count equals 26.</summary>
        Version4X26,
        /// <summary>Column count equals 4, row count equals 32.</summary>
        Version4X32,
        /// <summary>Column count equals 4, row count equals 38.</summary>
        Version4X38,
        /// <summary>Column count equals 4, row count equals 44.</summary>
        Version4X44,
    }
}
