using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode
{
    /// <summary>
    /// Specifies compaction mode of barcode's data.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum SymbolCompactionMode
    {
        /// <summary>Automatic compaction mode.</summary>
        Auto,
        /// <summary>Text compaction mode.</summary>
        TextCompactionMode,
        /// <summary>Numeric compaction mode.</summary>
        NumericCompactionMode,
        /// <summary>Byte compaction mode.</summary>
        ByteCompactionMode
    }
}
