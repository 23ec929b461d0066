namespace GrapeCity.CompoundDocument.Managed
{
    /// <summary>
    /// Special values in the sector allocation table; every smaller value is a real sector number.
    /// </summary>
    enum Sector : uint
    {
        /// <summary>
        /// End of a sector chain.
        /// </summary>
        Last = 0xFFFFFFFE,
        /// <summary>
        /// Unallocated sector.
        /// </summary>
        Empty = 0xFFFFFFFF,
        Fat = 0xFFFFFFFD,
        Difat = 0xFFFFFFFC,
        // all other FAT table indexes are valid sector numbers
    }
}
