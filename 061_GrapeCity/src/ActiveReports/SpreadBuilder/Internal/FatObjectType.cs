namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// Object type of a compound file directory entry, as the byte written in the entry.
    /// </summary>
    internal enum FatObjectType : byte
    {
        UnknownOrUnallocated = 0,
        StorageObject = 1,
        StreamObject = 2,
        RootStorageObject = 5
    }
}
