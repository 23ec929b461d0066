/*
 * Resolves named connection strings from three sources in a fixed order. First comes the
 * application's ConfigurationManager, then a process-wide collection filled through
 * AddConnectionString, and finally, when System.Web is loaded, the web configuration read through
 * reflection. The web collection is fetched lazily on first use by any lookup and then kept for
 * the life of the process, guarded by double-checked locking on _mutex. Lookups swallow exceptions
 * and return an empty string, while a name found in no source returns null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Linq;

namespace GrapeCity.ActiveReports.ReportsCore.Data
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ConnectionStringNames
    {
        private static readonly object _mutex = new object();
        private static readonly ConnectionStringSettingsCollection _projectConnectionStrings = new ConnectionStringSettingsCollection();
        /// <summary>
        /// Stays null until first read; afterwards it holds either the web connection strings or an
        /// empty collection.
        /// </summary>
        private static ConnectionStringSettingsCollection _webConnectionStrings = null;

        /// <summary>
        /// Only the project collection is cleared; the cached web collection is kept.
        /// </summary>
        internal static void Clear()
        {
            lock (_mutex)
            {
                _projectConnectionStrings.Clear();
            }
        }

        internal static void AddConnectionString(ConnectionStringSettings connectionStringSettings)
        {
            lock (_mutex)
            {
                // A name that is already present keeps its first settings, and later additions
                // with the same name are ignored.
                if (_projectConnectionStrings[connectionStringSettings.Name] == null)
                {
                    _projectConnectionStrings.Add(connectionStringSettings);
                }
            }
        }

        public static string GetConnectionString(string name)
        {
            try
            {
                string str;
                // The pattern match yields null both when the name is absent and when the entry is
                // not a ConnectionStringSettings.
                switch (ConfigurationManager.ConnectionStrings[name])
                {
                    case ConnectionStringSettings cs: str = cs.ConnectionString; break;
                    default: str = null; break;
                }
                string connectionString = str;
                // An empty string from the application config counts as missing and falls through
                // to the next source.
                if (string.IsNullOrEmpty(connectionString))
                {
                    connectionString = _projectConnectionStrings[name]?.ConnectionString;
                }
                // The field is checked once without the lock and again inside it, so the
                // reflection lookup runs at most once even when several threads arrive together.
                if (_webConnectionStrings == null)
                {
                    lock (_mutex)
                    {
                        if (_webConnectionStrings == null)
                        {
                            _webConnectionStrings = GetWebConnectionStrings();
                        }
                    }
                }
                if (string.IsNullOrEmpty(connectionString))
                    connectionString = _webConnectionStrings[name]?.ConnectionString;
                // For example, a name defined only in web.config misses the first two sources and
                // is returned from the third, while a name defined nowhere returns null.
                return connectionString;
            }
            catch (Exception)
            {
                // Any exception, including a configuration error, becomes an empty string.
                return string.Empty;
            }
        }

        /// <summary>
        /// Runs the same three-source search as GetConnectionString, applied to the provider name.
        /// Because the fallback works per field, the provider name can come from a different source
        /// than the connection string.
        /// </summary>
        public static string GetProviderName(string name)
        {
            try
            {
                string str;
                switch (ConfigurationManager.ConnectionStrings[name])
                {
                    case ConnectionStringSettings cs: str = cs.ProviderName; break;
                    default: str = null; break;
                }
                string providerName = str;
                if (string.IsNullOrEmpty(providerName))
                {
                    providerName = _projectConnectionStrings[name]?.ProviderName;
                }
                if (_webConnectionStrings == null)
                {
                    lock (_mutex)
                    {
                        if (_webConnectionStrings == null)
                        {
                            _webConnectionStrings = GetWebConnectionStrings();
                        }
                    }
                }
                if (string.IsNullOrEmpty(providerName))
                    providerName = _webConnectionStrings[name]?.ProviderName;
                return providerName;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }


        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IEnumerable<string> AllNames
        {
            get
            {
                try
                {
                    // The "LocalSqlServer" entry is left out of the listing.
                    var connectionStrings = ConfigurationManager.ConnectionStrings
                        .Cast<ConnectionStringSettings>()
                        .Where(a => a.Name != "LocalSqlServer")
                        .ToList();
                    foreach (ConnectionStringSettings pcs in _projectConnectionStrings)
                    {
                        // Names are de-duplicated with application config entries first, then
                        // project entries, then web entries, matching the lookup order.
                        if (!connectionStrings.Any(a => a.Name == pcs.Name))
                        {
                            connectionStrings.Add(pcs);
                        }
                    }
                    if (_webConnectionStrings == null)
                    {
                        lock (_mutex)
                        {
                            if (_webConnectionStrings == null)
                            {
                                _webConnectionStrings = GetWebConnectionStrings();
                            }
                        }
                    }
                    foreach (ConnectionStringSettings wcs in _webConnectionStrings)
                    {
                        if (!connectionStrings.Any(a => a.Name == wcs.Name))
                        {
                            connectionStrings.Add(wcs);
                        }
                    }
                    // Any exception while building the list gives an empty sequence instead.
                    return connectionStrings.Select(a => a.Name);
                }
                catch (Exception)
                {
                }
                return Enumerable.Empty<string>();
            }
        }

        /// <summary>
        /// Looks only among already loaded assemblies for System.Web 4.0, comparing full names with
        /// spaces removed and ignoring case, so System.Web is never loaded here.
        /// </summary>
        private static ConnectionStringSettingsCollection GetWebConnectionStrings()
        {
            System.Reflection.Assembly systemWebAssembly = null;
            try
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if((assembly != null) && (assembly.FullName != null) && "System.Web,Version=4.0.0.0,Culture=neutral,PublicKeyToken=b03f5f7f11d50a3a".Equals(assembly.FullName.Replace(" ", string.Empty), StringComparison.InvariantCultureIgnoreCase))
                    {
                        systemWebAssembly = assembly;
                        break;
                    }
                }

                // A missing step returns an empty collection: no assembly, no
                // WebConfigurationManager type, or no collection from its ConnectionStrings
                // property. Callers cache that empty result, so a System.Web loaded later is not
                // seen.
                if (systemWebAssembly == null)
                    return new ConnectionStringSettingsCollection();
                var systemWeb_WebConfigurationManager = systemWebAssembly.GetType("System.Web.Configuration.WebConfigurationManager");
                if (systemWeb_WebConfigurationManager == null)
                    return new ConnectionStringSettingsCollection();
                if (!(systemWeb_WebConfigurationManager.GetProperty("ConnectionStrings").GetValue(null, null) is ConnectionStringSettingsCollection connectionStringSettings))
                    return new ConnectionStringSettingsCollection();
                return connectionStringSettings;
            }
            catch (Exception) { }
            // Exceptions during the search also produce an empty collection.
            return new ConnectionStringSettingsCollection();
        }
    }
}
