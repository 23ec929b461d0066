namespace GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender
{
    /// <summary>
    /// Defines an offset table of a true type font.
    /// </summary>
    /// <remarks>
    /// Offset 	4 	
    ///     numTables	uint16	Number of tables.
    /// Offset 	6 	
    ///     searchRange	uint16	(Maximum power of 2 &lt;= numTables) x 16.
    /// Offset 	8 	
    ///     entrySelector	uint16	Log2(maximum power of 2 &lt;= numTables).
    /// Offset 10	
    ///     rangeShift	uint16	NumTables x 16-searchRange.
    /// </remarks>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "uint")]
    internal sealed class OffsetTable
    {
        /// <summary>
        /// The fixed size of the offset table.
        /// </summary>
        public const int FixedSize = 12;

        /// <summary>
        /// Start offset for a table entries.
        /// </summary>
        public const int NumberOfTablesOffset = 4;

        /// <summary>
        /// Log2(maximum power of 2 &lt;= numTables).
        /// </summary>
        public readonly ushort EntrySelector;

        /// <summary>
        /// NumTables x 16-searchRange.
        /// </summary>
        public readonly ushort RangeShift;

        /// <summary>
        /// (Maximum power of 2 &lt;= numTables) x 16.
        /// </summary>
        public readonly ushort SearchRange;

        /// <summary>
        /// 	numTables	uint16	Number of tables.
        /// </summary>
        public readonly ushort TableCount;

        /// <summary>
        /// 0x00010000 	sfnt version	uint32	0x00010000 or 0x74727565 ('true').
        /// </summary>
        public readonly uint Version = 0x00010000;

        /// <summary>
        /// Initializes the new instance.
        /// </summary>
        /// <param name="tableCount">The number of the TTF tables.</param>
        public OffsetTable(int tableCount)
        {
            // Counts above 65535 are truncated by the cast.
            TableCount = (ushort) tableCount;
            EntrySelector = 0;
            var maxPower = 1;
            // Finds the smallest power of two above tableCount and counts the doublings. For
            // example, 12 tables stop at 16 with EntrySelector 4, which then becomes 3.
            for (var i = 0; i < 32;i++)
            {
                if(maxPower > tableCount)
                    break;
                maxPower *= 2;
                EntrySelector++;
            }
            // A tableCount of 0 leaves EntrySelector at 0, and this decrement wraps it to 65535.
            EntrySelector--;
            // Takes the largest power of two not above the count, times 16. For example, 12 tables
            // give 8 * 16 = 128, and RangeShift is then 12 * 16 - 128 = 64.
            SearchRange = (ushort)(maxPower / 2 * 16);
            RangeShift = (ushort)(tableCount * 16 - SearchRange);
        }

        /// <summary>
        /// Initializes the new instance.
        /// </summary>
        /// <param name="data">Data array. Can't be null.</param>
        /// <param name="offset">Start offset of an the offset table in the array. Shouldn't be negative.</param>
        public OffsetTable(byte[] data, int offset)
        {
            // The constructor is assumed to receive at least FixedSize bytes from offset; no
            // length check is made.
            Version = (uint) Mot.GetLONG(data, offset);
            TableCount = Mot.GetUSHORT(data, offset + NumberOfTablesOffset);
            SearchRange = Mot.GetUSHORT(data, offset + 6);
            EntrySelector = Mot.GetUSHORT(data, offset + 8);
            RangeShift = Mot.GetUSHORT(data, offset + 10);
        }

        /// <summary>
        /// Serializes the instance data to the stream.
        /// </summary>
        /// <param name="stm">The stream. Can't be null.</param>
        public void Write(System.IO.Stream stm)
        {
            // sfnt version
            stm.WriteByte((byte)(Version >> 24 & 255));
            stm.WriteByte((byte)(Version >> 16 & 255));
            stm.WriteByte((byte)(Version >> 8 & 255));
            stm.WriteByte((byte)(Version & 255));
            // number of tables
            stm.WriteByte((byte)(TableCount >> 8 & 255));
            stm.WriteByte((byte)(TableCount & 255));
            // search range
            stm.WriteByte((byte)(SearchRange >> 8 & 255));
            stm.WriteByte((byte)(SearchRange & 255));
            // entry selector
            stm.WriteByte((byte)(EntrySelector >> 8 & 255));
            stm.WriteByte((byte)(EntrySelector & 255));
            // range shift
            stm.WriteByte((byte)(RangeShift >> 8 & 255));
            stm.WriteByte((byte)(RangeShift & 255));
        }
    }
}
