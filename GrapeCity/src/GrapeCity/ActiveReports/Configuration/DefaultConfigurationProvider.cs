/*
 * Finds the ActiveReports configuration file once per application domain and exposes its XML text
 * through Content. The static constructor searches several folders for ActiveReports.config and,
 * when that file is not found, for GrapeCity.ActiveReports.config. The search order is a folder
 * obtained from HttpContext.Current.Server.MapPath, then the folders of the entry, calling and
 * executing assemblies, then an install folder read from the registry. Each instance then loads
 * the remembered path and stores the document's XML, or an empty string when no file was found or
 * it could not be read or parsed.
 */
using System;
using System.Xml;
using System.Security;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Permissions;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Configuration
{
    /// <summary>
    /// Represents an internal configuration provider that reads settings from the ActiveReports.config file.
    /// </summary>
    public class DefaultConfigurationProvider : IConfigurationProvider
    {
        private const string ConfigFileName = "ActiveReports.config";
        private const string ConfigFileNameFallBack = "GrapeCity.ActiveReports.config";
        /// <summary>
        /// Loaded assemblies' full names are compared against this after their spaces are removed,
        /// ignoring case.
        /// </summary>
        internal const string SystemWebFullName = "System.Web,Version=4.0.0.0,Culture=neutral,PublicKeyToken=b03f5f7f11d50a3a";
        /// <summary>
        /// Set once by the static constructor and shared by all instances; when it is empty, every
        /// instance keeps empty content.
        /// </summary>
        private static string _configFilePath;

        static DefaultConfigurationProvider()
        {
            _configFilePath = string.Empty;

            AssertionHelper.ExecuteWithMemberAccessAssert(delegate(bool asserted)
            {
                _configFilePath = GetConfigFilePath(ConfigFileName);
                // The fallback name is searched only when the first name's path does not exist,
                // and that fallback search may itself yield an empty string.
                _configFilePath = !System.IO.File.Exists(_configFilePath) ? GetConfigFilePath(ConfigFileNameFallBack) : _configFilePath;
            });
        }
        private string _reportingConfigurationXml = string.Empty;

        /// <summary>
        /// Creates an instance of the base configuration provider and initializes it with
        /// the content of the configuration file, if one was found.
        /// </summary>
        public DefaultConfigurationProvider()
        {
            if(string.IsNullOrEmpty(_configFilePath)) return;
            var fname = _configFilePath;
            try
            {
                // A relative path is resolved against the current directory at the time an
                // instance is constructed; any failure here leaves Content empty.
                if (!System.IO.Path.IsPathRooted(fname))
                {
                    fname = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), _configFilePath);
                }
            }
            catch (System.Exception)
            {
                return;
            }
            // The file is read under a read permission assert that covers only this one file.
            AssertionHelper.ExecuteWithAssert(new FileIOPermission(FileIOPermissionAccess.Read, AccessControlActions.View, fname),
                delegate(bool asserted)
                {
                    _reportingConfigurationXml = LoadConfigFile(fname);
                });
        }

        private static string LoadConfigFile(string fileName)
        {
            try
            {
                // If the file has been removed since the search, the result is empty content
                // rather than an exception.
                if (!System.IO.File.Exists(fileName))
                {
                    return string.Empty;
                }

                var doc = new XmlDocument();
                doc.Load(fileName);
                // Content is the document as re-serialized by XmlDocument, not the raw file text;
                // whitespace-only nodes are dropped because PreserveWhitespace is left false.
                return doc.OuterXml;
            }
            catch (XmlException)
            {
            }
            catch (SecurityException)
            {
            }
            // Malformed XML and security denials both yield empty content; other exceptions, such
            // as I/O errors, are not caught here.
            return string.Empty;
        }

        private static string GetConfigFilePath(string fileName)
        {
            try
            {
                // Each later step runs only if the previous candidate is null or names no existing
                // file, so the first existing file wins.
                var filePath = GetConfigPath(GetMapPath(), fileName);
                if (filePath == null || !System.IO.File.Exists(filePath))
                {
                    filePath = GetConfigPath(Assembly.GetEntryAssembly(), fileName);
                }
                if (filePath == null || !System.IO.File.Exists(filePath))
                {
                    filePath = GetConfigPath(Assembly.GetCallingAssembly(), fileName);
                }
                if (filePath == null || !System.IO.File.Exists(filePath))
                {
                    filePath = GetConfigPath(Assembly.GetExecutingAssembly(), fileName);
                }
                if(filePath == null || !System.IO.File.Exists(filePath))
                {
                    filePath = GetInstallDirConfig(fileName);
                }


                return filePath == null || !System.IO.File.Exists(filePath) 
                    ? string.Empty 
                    : filePath;
            }
            catch (ArgumentException)
            {
                // An ArgumentException or SecurityException raised by any step ends the whole
                // search with an empty string, so later locations are not tried.
                return string.Empty;
            }
            catch (SecurityException)
            {
                return string.Empty;
            }
        }

        private static string GetConfigPath(Assembly assembly, string fileName)
        {
            if (assembly == null)
            {
                // GetEntryAssembly can return null, for example when the process was not started
                // from a managed executable, and that location is then skipped.
                return null;
            }

            return GetConfigPath(System.IO.Path.GetDirectoryName(assembly.Location), fileName);
        }

        private static string GetInstallDirConfig(string fileName)
        {
            return GetConfigPath(GetArDir("InstallDir"), fileName);
        }

        private static string GetArDir(string item)
        {
            Microsoft.Win32.RegistryKey subkey = null;
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                // The Wow6432Node key is tried only when the key directly under SOFTWARE is
                // missing.
                subkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\" + ProductInfo.ActiveReportsKey)
                         ?? Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\" + ProductInfo.ActiveReportsKey);
            }
            // Null when the platform is not Windows NT, when neither key exists, or when the
            // InstallDir value is missing or is not a string.
            return subkey?.GetValue(item) as string;
        }

        private static string GetConfigPath(string directory, string fileName)
        {
            if (directory == null)
            {
                return null;
            }

            // Example: directory C:\App and file ActiveReports.config give
            // C:\App\ActiveReports.config.
            return System.IO.Path.Combine(directory, fileName);
        }

        private static string GetMapPath()
        {
            Assembly asm = null;
            try
            {
                var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                for (int i = 0; i < assemblies.Length; i++)
                {
                    var assembly = assemblies[i];
                    if (assembly != null && assembly.FullName != null && 
                        SystemWebFullName.Equals(assembly.FullName.Replace(" ", string.Empty), StringComparison.InvariantCultureIgnoreCase))
                    {
                        asm = assembly;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
            if (asm == null)
            {
                return null;
            }
            var httpContextType = asm.GetType("System.Web.HttpContext");
            if (httpContextType == null)
            {
                return null;
            }
            try
            {
                var currentValue = httpContextType.GetProperty("Current").GetValue(null, null);
                // With no current HTTP context, such as outside a request, this location is
                // skipped.
                if (currentValue == null)
                {
                    return null;
                }
                var server = currentValue.GetType().GetProperty("Server").GetValue(currentValue, null);
                if (server == null)
                {
                    return null;
                }

                // MapPath is invoked with a null argument, and the string it returns is used as
                // the folder to search.
                return server.GetType().InvokeMember("MapPath", BindingFlags.InvokeMethod, null, server, new object[] { null }) as string;
            }
            catch (SecurityException)
            {
                // Only SecurityException is caught here; other reflection failures propagate to
                // the caller.
                return null;
            }
        }

        /// <summary>
        /// Gets the content of the configuration file, or an empty string if no configuration file was loaded.
        /// </summary>
        public string Content
        {
            get { return _reportingConfigurationXml; }
        }
    }
}
