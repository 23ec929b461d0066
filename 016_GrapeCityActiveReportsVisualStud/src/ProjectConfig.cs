/*
 * Maps data source type keys to external ADO.NET provider factories and registers the matching
 * provider on a project through IPackageService.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using EnvDTE;
using GrapeCity.ActiveReports.Design.ArDesigner;

namespace GrapeCity.ActiveReports.VisualStudio
{
    internal static class ProjectConfig
    {
        private static Dictionary<string, DataProviderInfo> _extenalProviders;
        static ProjectConfig()
        {
            // The first dot-separated part of the executing assembly's full name is used as the
            // Excel provider's assembly prefix; a full name starting "A.B, Version=..." gives "A",
            // so the type names assembly "A.ActiveReports.Core.DataProviders.Excel".
            var asmName = Assembly.GetExecutingAssembly().FullName.Split('.')[0];
            // Keys are upper case and the dictionary uses the default comparer, so a lookup with
            // "PostgreSql" finds nothing.
            _extenalProviders = new Dictionary<string, DataProviderInfo>
            {
                { "POSTGRESQL" , new DataProviderInfo() { DisplayName = "PostgreSQL Provider", Type = "Npgsql.NpgsqlFactory, Npgsql" } },
                { "MYSQL" , new DataProviderInfo() { DisplayName = "MySql Provider", Type = "MySqlConnector.MySqlConnectorFactory, MySqlConnector" } },
                { "SQLITE" , new DataProviderInfo() { DisplayName = "Sqlite Provider", Type = "System.Data.SQLite.SQLiteFactory, System.Data.SQLite" } },
                { "EXCEL", new DataProviderInfo() {DisplayName = "EXCEL Provider" ,Type = $"GrapeCity.ActiveReports.Core.DataProviders.Excel.ExcelDataProviderFactory, {asmName}.ActiveReports.Core.DataProviders.Excel" } }
            };

        }
        public static Dictionary<string, DataProviderInfo> ExtenalProviders => _extenalProviders;

        /// <summary>
        /// A null service does nothing; an empty or unknown type registers with all-null provider
        /// details; a known key registers its key, display name and factory type.
        /// </summary>
        public static void RegisterProvider(Project project, string dataSourceType, IPackageService svc)
        {
            if (svc == null)
                return;

            if (string.IsNullOrEmpty(dataSourceType))
            {
                svc.RegisterDataProvider(project, null, null, null); return;
            }

            if (_extenalProviders.TryGetValue(dataSourceType, out var dp))
            {
                svc.RegisterDataProvider(project, dataSourceType, dp.DisplayName, dp.Type);
            }
            else
                svc.RegisterDataProvider(project, null, null, null);
        }
    }
}
