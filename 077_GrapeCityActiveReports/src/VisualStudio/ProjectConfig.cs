/*
 * Holds a fixed table of external data providers keyed by upper-case names and registers the
 * matching one with a project through IPackageService; an empty or unknown key registers with
 * all-null details.
 */
using GrapeCity.ActiveReports.Design.ArDesigner;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace GrapeCity.ActiveReports.VisualStudio
{
    internal static class ProjectConfig
    {
        static ProjectConfig()
        {
            var prefix = Assembly.GetExecutingAssembly().FullName.Split('.')[0];
            _extenalProviders = new Dictionary<string, DataProviderInfo>
            {
                { "POSTGRESQL",  new DataProviderInfo { DisplayName = "PostgreSQL Provider", Type = "Npgsql.NpgsqlFactory, Npgsql"}},
                { "MYSQL",  new DataProviderInfo { DisplayName = "MySql Provider", Type = "MySqlConnector.MySqlConnectorFactory, MySqlConnector"}},
                { "SQLITE",  new DataProviderInfo { DisplayName = "Sqlite Provider", Type = "System.Data.SQLite.SQLiteFactory, System.Data.SQLite"}},
                { "EXCEL",  new DataProviderInfo { DisplayName = "EXCEL Provider", Type = $"GrapeCity.ActiveReports.Core.DataProviders.Excel.ExcelDataProviderFactory, {prefix}.ActiveReports.Core.DataProviders.Excel"}},
            };
        }

        private static Dictionary<string, DataProviderInfo> _extenalProviders;
        public static Dictionary<string, DataProviderInfo> ExtenalProviders
        {
            get { return _extenalProviders; }
        }

        public static void RegisterProvider(EnvDTE.Project project, string dataSourceType, IPackageService svc)
        {
            if (svc == null)
                return;
            if (string.IsNullOrEmpty(dataSourceType))
            {
                svc.RegisterDataProvider(project, null, null, null);
                return;
            }
            // The lookup uses the default case-sensitive comparer, so "postgresql" does not match
            // and falls through to the null registration.
            if (_extenalProviders.TryGetValue(dataSourceType, out var result))
            {
                svc.RegisterDataProvider(project, dataSourceType, result.DisplayName, result.Type);
                return;
            }
            svc.RegisterDataProvider(project, null, null, null);
        }
    }

    /// <summary>
    /// Pairs a provider's display name with the assembly-qualified name of its factory type.
    /// </summary>
    internal class DataProviderInfo
    {
        public string DisplayName { get; set; }
        public string Type { get; set; }
    }
}
