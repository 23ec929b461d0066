using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Configuration;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The library's configuration: the ActiveReports.config beside the library, found and read where
    /// DefaultConfigurationProvider looks for it, and its sections read by the section handlers that the
    /// configuration manager registers for them (ReportingConfiguration itself waits on the engine).
    /// </summary>
    public class ConfigTests
    {
        [Fact]
        public void Configuration_FileBesideTheLibrary_GivesItsFontsAndDataProviders()
        {
            var provider = new DefaultConfigurationProvider();
            var config = new XmlDocument();
            config.LoadXml(provider.Content);

            Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ActiveReports.config"), provider.ConfigPath);
            var fonts = (FontsConfiguration)Section("FontSettingsSectionHandler", config.SelectSingleNode("//ActiveReportsConfig/FontSettings"));
            Assert.Equal(new[] { "/usr/share/fonts/truetype/dejavu" }, fonts.Folders);
            Assert.Equal("DejaVu Serif", fonts.Substitutes["Report Font"]);
            var providers = (IList<DataProviderInfo>)Section("DataProvidersSectionHandler2", config.SelectSingleNode("//ActiveReportsConfig/DataProviders"));
            Assert.Equal("Test CSV", providers.Single(p => p.InvariantName == "TESTCSV").HumanReadableName);
            Assert.Contains(providers, p => p.InvariantName == "CSV");
        }

        private static object Section(string handler, XmlNode section)
        {
            var type = typeof(DefaultConfigurationProvider).Assembly.GetType("GrapeCity.ActiveReports.Internal." + handler);
            return ((IConfigurationSectionHandler)Activator.CreateInstance(type)).Create(null, null, section);
        }
    }
}
