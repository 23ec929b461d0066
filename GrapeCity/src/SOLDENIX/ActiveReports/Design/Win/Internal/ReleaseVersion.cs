namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Duplicate of the version constants. A bump must touch every such class, or assemblies will
    /// disagree.
    /// </summary>
    internal static class ReleaseVersion
    {
        // ReSharper disable once InconsistentNaming
        public const string Version = "18.3.0.0";
        // ReSharper disable once InconsistentNaming
        public const string PackageVersion = "18.3.0";
    }
}
