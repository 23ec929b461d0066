/*
 * Reads an optional XML configuration file once, in the constructor, and keeps its outer XML as
 * Content. A missing path, a missing file or unreadable XML leaves Content empty. A relative path
 * resolves against the process's current directory. Flags are read by wrapping this provider in a
 * ReportingConfiguration and parsing the named setting.
 */
using GrapeCity.ActiveReports.Configuration;
using System;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Xml;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal class FileConfigurationProvider : IConfigurationProvider
    {
        private string _content = string.Empty;

        public string Content => _content;

        public FileConfigurationProvider(string customConfigFilePath)
        {
            var filePath = customConfigFilePath;
            if (string.IsNullOrEmpty(filePath))
                return;
            try
            {
                // If resolving the path throws, a warning is traced and Content stays empty.
                if (!Path.IsPathRooted(filePath))
                    filePath = Path.Combine(Directory.GetCurrentDirectory(), filePath);
            }
            catch (Exception)
            {
                Trace.TraceWarning("Unable to find file '" + filePath + "'");
                return;
            }

            _content = LoadContent(filePath);
        }

        private static string LoadContent(string filePath)
        {
            Trace.TraceInformation("Loading configuration file '" + filePath + "'");

            try
            {
                if (!File.Exists(filePath))
                {
                    Trace.TraceWarning("Unable to find file '" + filePath + "'");
                    return string.Empty;
                }

                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit };
                using (var streamReader = XmlReader.Create(filePath, settings))
                {
                    var document = new XmlDocument();
                    document.Load(streamReader);
                    Trace.TraceInformation("Loading complete for configuration file '" + filePath + "'");
                    return document.OuterXml;
                }
            }
            catch (XmlException) { }
            catch (SecurityException) { }

            // Malformed XML, a DTD (prohibited by the reader settings) or a security denial all
            // end here with empty content. Other exceptions propagate to the constructor's caller.
            return string.Empty;
        }

        /// <inheritdoc />
        public bool? GetConfigFlag(string key)
        {
            // A fresh configuration is built on every call. A value of "true" or "false", in any
            // letter case, becomes a flag; any other value yields null.
            var config = new ReportingConfiguration(this);
            if (bool.TryParse(config.Settings[key], out var b))
                return b;
            return null;
        }
    }
}
