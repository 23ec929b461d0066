namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
    internal static class GcDocLicense
    {
        /// <summary>
        /// Const values are compiled into each caller, so callers must be rebuilt after a change.
        /// </summary>
        internal const string LicenseKey = "YOUR-LICENSE-KEY";
    }
}
