namespace GARRITO
{
    /// <summary>
    /// The static serial key kind.
    /// </summary>
    internal enum SerialKeyKind : int
    {
        /// <summary>
        /// The normal key.
        /// </summary>
        NormalKey = 0,
        /// <summary>
        /// The version up key.
        /// </summary>
        VersionUpKey = 1,
        /// <summary>
        /// The local key.
        /// </summary>
        LocalKey = 2,
        /// <summary>
        /// The error.
        /// </summary>
        Error = -1
    }
}
