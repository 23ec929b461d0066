/*
 * Loads an XML configuration file and keeps its text in Content, or an empty string if nothing
 * could be loaded. The static constructor computes the default and fallback paths once per
 * process, under the web application root or else the entry assembly's folder. The instance
 * constructor takes a custom path, or the default path when none is given, roots relative paths
 * against the current directory and reads the file. The file is parsed as XML and its OuterXml is
 * kept. GetConfigFlag reads single boolean settings back through ReportingConfiguration built over
 * this provider.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Web.Hosting;
using System.Xml;
using GrapeCity.ActiveReports.Configuration;
using System.Diagnostics;
using System.Reflection;

namespace GrapeCity.ActiveReports.Aspnet.Designer.Support
{
    internal class ConfigurationFileProvider : IConfigurationProvider
    {
        /// <summary>
        /// Stays empty when the path cannot be formed, the file is missing or the XML cannot be
        /// read.
        /// </summary>
        private string _content;
        private const string DefaultConfigFileName = @"ActiveReports.config";
        private const string FallBackConfigFileName = @"GrapeCity.ActiveReports.config";

        private static string _defaultConfigFilePath = string.Empty;
        private static string _fallbackConfigFilePath = string.Empty;

        static ConfigurationFileProvider()
        {
            AssertionHelper.ExecuteWithMemberAccessAssert(_ => _defaultConfigFilePath = FormConfigsFilePath(DefaultConfigFileName));
            AssertionHelper.ExecuteWithMemberAccessAssert(_ => _fallbackConfigFilePath = FormConfigsFilePath(FallBackConfigFileName));
        }

        public ConfigurationFileProvider(string customConfigFilePath)
        {
            _content = string.Empty;
            var configFilePath = customConfigFilePath;

            // A null or empty custom path selects the default computed by the static constructor.
            if (string.IsNullOrEmpty(configFilePath))
            {
                configFilePath = _defaultConfigFilePath;
            }
            // The default is empty when FormConfigsFilePath caught an exception, so Content stays
            // empty.
            if (string.IsNullOrEmpty(configFilePath))
            {
                return;
            }
            try
            {
                // A relative path, such as a bare file name when no root could be found, is
                // resolved against the process's current directory.
                if (!Path.IsPathRooted(configFilePath))
                {
                    configFilePath = Path.Combine(Directory.GetCurrentDirectory(), configFilePath);
                }
            }
            catch (Exception)
            {
                Trace.TraceWarning($"Unable to find file '{configFilePath}'");
                return;
            }


            AssertionHelper.ExecuteWithAssert(new FileIOPermission(FileIOPermissionAccess.Read, AccessControlActions.View, configFilePath),
                _ =>
                {
                    // The fallback applies only while the path still equals the stored default; a
                    // missing custom file just yields empty content. Example: with no custom path
                    // and root C:\app lacking ActiveReports.config,
                    // C:\app\GrapeCity.ActiveReports.config is loaded instead.
                    if (configFilePath == _defaultConfigFilePath
                        && !File.Exists(configFilePath))
                    {
                        configFilePath = _fallbackConfigFilePath;
                    }
                    _content = LoadConfigurationFile(configFilePath);
                }
            );
        }

        private static string LoadConfigurationFile(string configFilePath)
        {
            Trace.TraceInformation("Loading configuration file '" + configFilePath + "'");
            try
            {
                if (!File.Exists(configFilePath))
                {
                    Trace.TraceWarning("Unable to find file '" + configFilePath + "'");
                    return string.Empty;
                }
                // With DTD processing prohibited, a file containing a DOCTYPE raises XmlException,
                // which is caught below and yields an empty string.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit };
                using (var reader = XmlReader.Create(configFilePath, settings))
                {
                    var document = new XmlDocument();
                    document.Load(reader);
                    Trace.TraceInformation("Loading complete for configuration file '" + configFilePath + "'");
                    // The text is re-serialized from the parsed document, so the file is not
                    // returned as written.
                    return document.OuterXml;
                }
            }
            catch (XmlException)
            {
            }
            catch (System.Security.SecurityException)
            {
            }

            return string.Empty;
        }

        private static string FormConfigsFilePath(string baseFileName)
        {
            var root = string.Empty;
            try
            {
                // MapPath gives the web application's physical root when hosted; a null or empty
                // result falls through to the entry assembly's directory.
                root = HostingEnvironment.MapPath("/");

                if (string.IsNullOrEmpty(root))
                {
                    var entryAssembly = Assembly.GetEntryAssembly();
                    if (entryAssembly != null)
                    {
                        root = Path.GetDirectoryName(entryAssembly.Location);
                    }
                }

                // With neither source available the root is empty, and the result is just the bare
                // file name.
                root = root ?? string.Empty;
            }
            catch (ArgumentException)
            {
                return string.Empty;
            }
            catch (System.Security.SecurityException)
            {
                return string.Empty;
            }
            return Path.Combine(root, baseFileName);
        }

        public string Content => _content;

        public bool? GetConfigFlag(string key)
        {
            // A new ReportingConfiguration is built from this provider on every call. The result
            // is null when the key is missing or its value is not "true" or "false", with case
            // ignored.
            var prop = new ReportingConfiguration(this).Settings[key];
            if (bool.TryParse(prop, out var result))
            {
                return result;
            }
            return null;
        }
    }
}
