namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// BIFF8 DIMENSIONS record: first row, one past the last row, first column, one past the last
    /// column.
    /// </summary>
    internal sealed class DimensionsRecord
    {
        public uint firstRow;
        public uint lastRow;
        public ushort firstColumn;
        public ushort lastColumn;
        public ushort reserved;
    }
}
