/*
 * Mutable holder for a QR symbol's data capacity and its column, row, module and error correction
 * counts, read and copied by QrCodeSettings.
 */
using GrapeCity.ActiveReports.BarCodes;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class QrSymbolInfo
    {
        private int _dataCapacity;
        private int _columnCount;
        private int _rowCount;
        private int _moduleCount;
        private int _eccCount;
        /// <summary>
        /// There are no range checks, and every count starts at 0, which QrCodeSettings.IsDefault
        /// treats as unset.
        /// </summary>
        internal int DataCapacity { get { return _dataCapacity; } set { _dataCapacity = value; } }
        internal int ColumnCount { get { return _columnCount; } set { _columnCount = value; } }
        internal int RowCount { get { return _rowCount; } set { _rowCount = value; } }
        internal int ModuleCount { get { return _moduleCount; } set { _moduleCount = value; } }
        internal int EccCount { get { return _eccCount; } set { _eccCount = value; } }
    }
}
