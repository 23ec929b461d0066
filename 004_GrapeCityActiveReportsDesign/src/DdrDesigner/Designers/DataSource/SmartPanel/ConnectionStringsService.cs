/*
 * Resolves the names of available connection strings and turns a connection string's provider into
 * a short provider key for the data source designer. The mode depends on whether an
 * IPackageService can be found through the given service provider or the global services. With
 * one, names and providers come from its connection string settings. Without one, they come from
 * ConnectionStringNames, and the installed DbProviderFactories are scanned at construction to map
 * invariant names to factory types. GetProviderName uses that map and the reporting
 * configuration's DataProviders, falling back to the fixed table in GetArProvider.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Linq;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.ReportsCore.Data;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal class ConnectionStringsService : IConnectionStringsService
    {
        private IConfigurationManager _reportingConfiguration { get; }
        private IList<ConnectionStringSettings> _connectionStringsSettings { get; }
        private readonly IServiceProvider _serviceProvider;
        // maps the invariant name of the provider to its factory class assembly
        private readonly Dictionary<string, string> _availableProviderFactoriesNames =
            new Dictionary<string, string>();

        /// <summary>
        /// This constructor is private, so instances are made through Instance. The package service
        /// is looked up in the passed provider first and in the global services second. The factory
        /// scan runs only when neither has one.
        /// </summary>
        private ConnectionStringsService(IServiceProvider serviceProvider)
        {
            _reportingConfiguration = GlobalServices.Instance.EnsureConfigurationManager();
            _serviceProvider = serviceProvider;

            var packageService = (serviceProvider.GetService(typeof(IPackageService)) as IPackageService) ?? (GlobalServices.Instance.GetService(typeof(IPackageService)) as IPackageService);
            if (packageService == null)
            {
                // Each installed factory is instantiated to learn its concrete type. If GetFactory
                // throws, that factory is skipped and its invariant name stays out of the map, so
                // GetProviderName later falls back to GetArProvider for it.
                foreach (DataRow providerFactory in DbProviderFactories.GetFactoryClasses().Rows)
                {
                    var invariantName = (string)providerFactory["InvariantName"];
                    try
                    {
                        var factory = DbProviderFactories.GetFactory(invariantName);
                        _availableProviderFactoriesNames[invariantName] = factory.GetType().AssemblyQualifiedName;
                    }
                    catch
                    {
                        // factory can't be initialized
                    }
                }
            }

            // If there is no package service, or it returns null, this becomes an empty list, so
            // later lookups in it find nothing.
            var connectionStringsSettings = packageService != null ? (IList<ConnectionStringSettings>)packageService.GetConnectionStringSettings() : null;
            _connectionStringsSettings = connectionStringsSettings ?? new List<ConnectionStringSettings>();
        }

        /// <summary>
        /// Builds a new service on every call, so each caller gets its own factory scan and
        /// settings snapshot.
        /// </summary>
        public static ConnectionStringsService Instance(IServiceProvider serviceProvider)
        {
            return new ConnectionStringsService(serviceProvider);
        }

        public IEnumerable<string> ConnectionStringsNames
        {
            get
            {
                // The package service is looked up again on each read instead of reusing the one
                // found at construction.
                if (_serviceProvider.GetService(typeof(IPackageService)) != null || GlobalServices.Instance.GetService(typeof(IPackageService)) != null)
                {
                    return _connectionStringsSettings.Select(cs => cs.Name);
                }

                return ConnectionStringNames.AllNames;
            }
        }

        public string GetProviderName(string csName)
        {
            #region Validation

            if (string.IsNullOrEmpty(csName))
            {
                return string.Empty;
            }

            #endregion

            // Uses the same mode test as ConnectionStringsNames. When it is true, the provider
            // comes from the cached settings; otherwise it comes from ConnectionStringNames.
            bool isUcfDesigner = _serviceProvider.GetService(typeof(IPackageService)) != null || GlobalServices.Instance.GetService(typeof(IPackageService)) != null;

            var dataProvider = isUcfDesigner
                ? _connectionStringsSettings.FirstOrDefault(x => x.Name == csName)?.ProviderName
                : ConnectionStringNames.GetProviderName(csName);

            if (string.IsNullOrEmpty(dataProvider))
            {
                return string.Empty;
            }

            if (!isUcfDesigner)
            {
                // A mapped invariant name gives its factory's assembly-qualified name. The
                // configured data provider with that same name supplies the returned invariant
                // name. If no configured provider matches, the method ends with an empty string.
                if (_availableProviderFactoriesNames.TryGetValue(dataProvider, out var assemblyInfo))
                {
                    // getting provider information by assembly name
                    var dataProviderInfo = _reportingConfiguration.DataProviders.FirstOrDefault(
                        dp => dp.AssemblyQualifiedName == assemblyInfo);

                    if (!dataProviderInfo.Equals(default(DataProviderInfo)))
                    {
                        return dataProviderInfo.InvariantName;
                    }
                }
                else
                {
                    // we try match well-known factory names (in case we don't know factory class name for some reason)
                    return GetArProvider(dataProvider) ?? dataProvider;
                }
            }
            else
            {
                return GetArProvider(dataProvider) ?? dataProvider;
            }

            return string.Empty;
        }

        /// <summary>
        /// Maps well-known invariant names to short keys, and several names can share one key; for
        /// example, "Microsoft.Data.SqlClient" gives "SQL". Any other name returns null, and the
        /// callers then return the original name unchanged.
        /// </summary>
        private static string GetArProvider(string providerName)
        {
            switch (providerName)
            {
                case "System.Data.SqlClient":
                case "Microsoft.Data.SqlClient":
                    return "SQL";
                case "System.Data.OleDb":
                    return "OLEDB";
                case "System.Data.Odbc":
                    return "ODBC";
                case "System.Data.OracleClient":
                case "Oracle.DataAccess.Client":
                    return "ORACLE";
                case "MySql.Data.MySqlClient":
                    return "MYSQL";
                case "Npgsql":
                    return "POSTGRESQL";
                case "System.Data.SQLite":
                case "System.Data.SQLite.EF6":
                    return "SQLITE";
            }

            return null;
        }
    }
}
