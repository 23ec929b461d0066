namespace GrapeCity.ActiveReports.Internal
{
    // ReSharper disable once InconsistentNaming
    internal static class ProductVersionInfo
    {
        // ReSharper disable once InconsistentNaming
        public const string Version = "18.3.0.0";
        // ReSharper disable once InconsistentNaming
        public const string PackageVersion = "18.3.0";
    }
}
