namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Version strings that are inlined into callers. Keep Version and PackageVersion in step with
    /// the other version classes.
    /// </summary>
    internal static class ProductVersion2
    {
        // ReSharper disable once InconsistentNaming
        public const string Version = "18.3.0.0";
        // ReSharper disable once InconsistentNaming
        public const string PackageVersion = "18.3.0";
    }
}
