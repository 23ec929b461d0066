/*
 * Registers a database provider with a project through IPackageService, mapping a data source key
 * to a display name and an assembly-qualified factory type name.
 */
using EnvDTE;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.Data;
using GrapeCity.ActiveReports.Design.ArDesigner.DataProvider;
using GrapeCity.ActiveReports.Design.ArDesigner.Extensions;
using GrapeCity.ActiveReports.Design.ArDesigner.LayoutConverter;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.CommonStyle;
using GrapeCity.ActiveReports.Design.DocumentOutline;
using GrapeCity.ActiveReports.Design.GenericComponents;
using GrapeCity.ActiveReports.VisualStudio.DI;
using Microsoft.VisualStudio.Threading;
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.VisualStudio
{
    internal static class ProjectConfig
    {
      
        /// <summary>
        /// Does nothing for a null or empty key or a null service. Keys match exactly and
        /// case-sensitively, so any other value, such as "postgresql", registers nothing.
        /// </summary>
        public static void RegisterProvider(EnvDTE.Project project, string dataSourceType, IPackageService svc)
        {
            if (string.IsNullOrEmpty(dataSourceType) || svc is null)
                return;

            // Takes the executing assembly's full name up to its first dot; for example, "Abc.Def,
            // Version=..." gives "Abc". Only the EXCEL case uses it.
            var currentAssembly = Assembly.GetExecutingAssembly().FullName.Split('.')[0];
            switch (dataSourceType)
            {
                case "POSTGRESQL":
                    svc.RegisterDataProvider(project, "POSTGRESQL", "PostgreSQL Provider",
                        "Npgsql.NpgsqlFactory, Npgsql");
                    break;
                case "MYSQL":
                    svc.RegisterDataProvider(project, "MYSQL", "MySql Provider", 
                        "MySqlConnector.MySqlConnectorFactory, MySqlConnector");
                    break;
                case "SQLITE":
                    svc.RegisterDataProvider(project, "SQLITE", "Sqlite Provider", 
                        "System.Data.SQLite.SQLiteFactory, System.Data.SQLite");
                    break;
                case "EXCEL":
                    // Builds the assembly name "{prefix}.ActiveReports.Core.DataProviders.Excel",
                    // so the Excel factory is looked up in an assembly that shares this assembly's
                    // leading name segment.
                    svc.RegisterDataProvider(project, "EXCEL", "EXCEL Provider", 
                        $"GrapeCity.ActiveReports.Core.DataProviders.Excel.ExcelDataProviderFactory, {currentAssembly}.ActiveReports.Core.DataProviders.Excel");
                    break;
            }
        }
    }
}
