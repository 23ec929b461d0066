/*
 * Holds constant version strings for the SQLite, Postgre and MySql data providers, fixed at
 * compile time.
 */
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.VisualStudio
{
    internal class DataProviderVersions
    {
        public const string SQLiteVersion = "1.0.118";
        public const string PostgreVersion = "6.0.10";
        public const string MySqlVersion = "2.2.7";

    }
}
