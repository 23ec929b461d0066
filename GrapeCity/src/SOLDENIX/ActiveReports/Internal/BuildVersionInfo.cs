namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// One more copy of the version constants. It must match the others and the Version inside
    /// DesignAssemblyConstants names.
    /// </summary>
    internal static class BuildVersionInfo
    {
        // ReSharper disable once InconsistentNaming
        public const string Version = "18.3.0.0";
        // ReSharper disable once InconsistentNaming
        public const string PackageVersion = "18.3.0";
    }
}
