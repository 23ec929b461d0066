namespace GrapeCity.ActiveReports.Serializer.Internal
{
    /// <summary>
    /// Serializer copy of the version constants. Keep it equal to the rest.
    /// </summary>
    internal static class SerializerVersion
    {
        // ReSharper disable once InconsistentNaming
        public const string Version = "18.3.0.0";
        // ReSharper disable once InconsistentNaming
        public const string PackageVersion = "18.3.0";
    }
}
