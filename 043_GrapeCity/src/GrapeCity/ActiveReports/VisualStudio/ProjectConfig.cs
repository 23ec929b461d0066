/*
 * Maps a data source type name to a provider display name and factory type, then hands them to a
 * package service so it can register that provider for a project. A static constructor fills the
 * lookup table once, before RegisterProvider first reads it. For any type not in the table, or for
 * no type at all, the service is called with three nulls instead.
 */
using System;
using System.Collections.Generic;
using EnvDTE;
using GrapeCity.ActiveReports.Design.ArDesigner;

namespace GrapeCity.ActiveReports.VisualStudio
{
    internal static class ProjectConfig
    {
        static public void RegisterProvider(Project project, string dataSourceType, IPackageService svc)
        {
            // A missing service makes the call a no-op: nothing is registered or cleared.
            if (svc == null)
                return;

            if (string.IsNullOrEmpty(dataSourceType))
            {
                svc.RegisterDataProvider(project, null, null, null);
                return;
            }

            DataProviderInfo info;
            // Keys are matched with the dictionary's default ordinal, case-sensitive comparer.
            // "POSTGRESQL" is found, but "PostgreSql" falls through to the null registration
            // below.
            if (_extenalProviders.TryGetValue(dataSourceType, out info))
            {
                svc.RegisterDataProvider(project, dataSourceType, info.DisplayName, info.Type);
                return;
            }

            svc.RegisterDataProvider(project, null, null, null);
        }

        private static Dictionary<string, DataProviderInfo> _extenalProviders;

        static ProjectConfig()
        {
            // Takes the text before the first dot of this assembly's full name. For example,
            // "X.Y.Z, Version=..." gives "X", so the Excel entry names an assembly with the same
            // leading segment as the running one.
            string assemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName.Split('.')[0];
            _extenalProviders = new Dictionary<string, DataProviderInfo>
            {
                {
                    "POSTGRESQL", new DataProviderInfo
                    {
                        DisplayName = "PostgreSQL Provider",
                        Type = @"Npgsql.NpgsqlFactory, Npgsql"
                    }
                },
                {
                    "MYSQL", new DataProviderInfo()
                    {
                        DisplayName = "MySql Provider",
                        Type = @"MySqlConnector.MySqlConnectorFactory, MySqlConnector"
                    }
                },
                {
                    "SQLITE", new DataProviderInfo()
                    {
                        DisplayName = "Sqlite Provider",
                        Type = @"System.Data.SQLite.SQLiteFactory, System.Data.SQLite"
                    }
                },
                {
                    "EXCEL", new DataProviderInfo()
                    {
                        DisplayName = "EXCEL Provider",
                        Type = $@"GrapeCity.ActiveReports.Core.DataProviders.Excel.ExcelDataProviderFactory, {assemblyName}.ActiveReports.Core.DataProviders.Excel"
                    }
                },
            };
        }
    }

    /// <summary>
    /// Plain holder. Type holds an assembly-qualified factory type name in "Type, Assembly" form,
    /// as written in the table above.
    /// </summary>
    internal class DataProviderInfo
    {
        public string DisplayName { get; set; }
        public string Type { get; set; }
    }
}
