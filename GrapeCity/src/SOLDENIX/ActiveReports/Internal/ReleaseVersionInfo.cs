namespace GrapeCity.ActiveReports.Internal
{
    // ReSharper disable once InconsistentNaming
    internal static class ReleaseVersionInfo
    {
        // ReSharper disable once InconsistentNaming
        public const string Version = "18.3.0.0";
        // ReSharper disable once InconsistentNaming
        public const string PackageVersion = "18.3.0";
    }
}
