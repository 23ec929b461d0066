namespace GrapeCity.CompoundDocument
{
    /// <summary>
    /// Kind of compound storage a writer asks for: a workbook file stream at the root, a root
    /// storage, or the storage of an encrypted package.
    /// </summary>
    public enum StorageType
    {
        RootFileStream,
        RootStorage,
        EncryptionOnly
    }
}
