using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using System.Reflection;

namespace GrapeCity.ActiveReports.ReportsCore.Data
{
    /// <summary>
    /// Utility class for retrieving connection strings by their name.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ConnectionStringNames
    {
        /// <summary>
        /// Guards the manual collection and the lazy one-time load of web connection strings.
        /// </summary>
        private static readonly object _mutex = new object();
        private static readonly ConnectionStringSettingsCollection _projectConnectionStrings = new ConnectionStringSettingsCollection();
        private static ConnectionStringSettingsCollection _webConnectionStrings;

        /// <summary>
        /// Method clears _projectConnectionStrings.
        /// </summary>
        internal static void Clear()
        {
            lock (_mutex)
            {
                _projectConnectionStrings.Clear();
            }
        }

        /// <summary>
        /// Method adds proviced connection string in manual connection strings.
        /// </summary>
        internal static void AddConnectionString(ConnectionStringSettings connectionStringSetting)
        {
            lock (_mutex)
            {
                //Code is in lock because there is not important to do second chack for sure, it is needed only to avoid ArgumentException.
                if (_projectConnectionStrings[connectionStringSetting.Name] == null)
                {
                    _projectConnectionStrings.Add(connectionStringSetting);
                }
            }
        }

        /// <summary>
        /// Gets the connection string from which additional provider-specific connection
        /// string information has been removed.
        /// </summary>
        /// <param name="name">The name of a connection string as it appears either in
        ///  the configuration file or inside report private data.</param>
        /// <returns>The connection string from which additional provider-specific connection
        ///  string information has been removed, or <c>null</c>
        ///  if didn't find connection string with specified name.</returns>
        public static string GetConnectionString(string name)
        {
            // Lookup order is application configuration, then manually added strings, then web
            // configuration; an empty value at one level falls through to the next.
            try
            {
                string connectionString = ConfigurationManager.ConnectionStrings[name]?.ConnectionString;

                if (string.IsNullOrEmpty(connectionString))
                {
                    // Read without the lock, so it can run alongside Add or Clear on another
                    // thread.
                    connectionString = _projectConnectionStrings[name]?.ConnectionString;
                }

                // Double-checked lazy load; once loaded, the web collection is never reloaded for
                // the life of the process.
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
                {
                    // Returns null when the name is not found anywhere.
                    return _webConnectionStrings[name]?.ConnectionString;
                }

                return connectionString;
            }
            catch (Exception)
            {
                //No needs to do anything with exceptions.
            }

            // Reached only when an exception was thrown, so callers see an empty string for a
            // failure and null for a missing name.
            return string.Empty;
        }

        /// <summary>
        /// Gets the name of the provider for the specified connection string.
        /// </summary>
        /// <param name="name">The name of a connection string as it appears in the configuration file.</param>
        /// <returns>The name of a provider.</returns>
        public static string GetProviderName(string name)
        {
            try
            {
                string result = ConfigurationManager.ConnectionStrings[name]?.ProviderName;

                if (string.IsNullOrEmpty(result))
                {
                    result = _projectConnectionStrings[name]?.ProviderName;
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

                if (string.IsNullOrEmpty(result))
                {
                    return _webConnectionStrings[name]?.ProviderName;
                }

                return result;
            }
            catch (Exception)
            {
                //No needs to do anything with exceptions.
            }

            return string.Empty;
        }

        /// <summary>
        /// Provides a collection of names of all 'user' connection strings from config file and inside report 'private data' (includes
        /// connection strings from current web config in web application)
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IEnumerable<string> AllNames
        {
            get
            {
                try
                {
                    // LocalSqlServer is left out of the names listed from application
                    // configuration.
                    var result = ConfigurationManager.ConnectionStrings.Cast<ConnectionStringSettings>()
                        .Where(cs => cs.Name != "LocalSqlServer")
                        .ToList();

                    // Duplicate names keep the first source seen, matching the lookup order of
                    // GetConnectionString.
                    foreach (ConnectionStringSettings pcs in _projectConnectionStrings)
                    {
                        if (!result.Any(cs => cs.Name == pcs.Name))
                        {
                            result.Add(pcs);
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
                        if (!result.Any(cs => cs.Name == wcs.Name))
                        {
                            result.Add(wcs);
                        }
                    }

                    // Any exception is caught here, so a failure yields an empty sequence and not
                    // an exception.
                    return result.Select(cs => cs.Name);
                }
                catch (Exception)
                {
                    //No needs to do anything with exceptions
                }

                return Enumerable.Empty<string>();
            }
        }

        /// <summary>
        /// Reads WebConfigurationManager.ConnectionStrings through reflection so there is no
        /// compile-time dependency on System.Web; returns an empty collection when that assembly is
        /// not loaded.
        /// </summary>
        private static ConnectionStringSettingsCollection GetWebConnectionStrings()
        {
            Assembly webAssembly = null;

            try
            {
                // try get 'System.Web' assembly from current app domain
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    // Spaces are removed from the full name before comparing, so only this exact
                    // version and key match, ignoring case.
                    if (assembly != null && assembly.FullName != null &&
                        "System.Web,Version=4.0.0.0,Culture=neutral,PublicKeyToken=b03f5f7f11d50a3a"
                            .Equals(assembly.FullName.Replace(" ", string.Empty),
                                StringComparison.InvariantCultureIgnoreCase))
                    {
                        webAssembly = assembly;
                        break;
                    }
                }

                if (webAssembly == null)
                {
                    return new ConnectionStringSettingsCollection();
                }

                var webConfigurationManagerType = webAssembly.GetType("System.Web.Configuration.WebConfigurationManager");

                if (webConfigurationManagerType == null)
                {
                    return new ConnectionStringSettingsCollection();
                }

                var propInfo = webConfigurationManagerType.GetProperty("ConnectionStrings");

                if (!(propInfo.GetValue(null, null) is ConnectionStringSettingsCollection result))
                {
                    return new ConnectionStringSettingsCollection();
                }

                return result;
            }
            catch (Exception)
            {
                //No needs to do anything with exceptions
            }

            return new ConnectionStringSettingsCollection();
        }
    }
}
