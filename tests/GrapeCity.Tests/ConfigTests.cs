using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Xml;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Document.Section.Adapter;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FontResolver;
using Xunit;
using Page = GrapeCity.ActiveReports.Document.Section.Page;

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

        /// <summary>
        /// RdfCanvas, through which the section report's rich text draws on a page: in the cross-platform mode a
        /// filled path goes to the page as inline SVG (twips to 96-dpi pixels), in the GDI mode as a rasterized image.
        /// </summary>
        [Fact]
        public void RdfCanvas_DrawsAPathAsSvgOrAsAnImageByItsCompatibilityMode()
        {
            var fonts = new CustomDocumentFontsFactory(new GrapeCity.ActiveReports.Drawing.Core.FontsFactory());
            var page = new Page { Units = Units.Inches, Width = 8.5f, Height = 11f };
            var canvas = new DrawCanvas(DeviceInfo.Default, new GcTextLayoutService(DeviceInfo.Default, fonts), new GcImageConverterService(fonts), page);
            var path = new PathEx();
            path.AddPolygon(new[] { new Vector2(1440, 1440), new Vector2(2880, 1440), new Vector2(2880, 2160) });

            IDrawingCanvas rdfx = new RdfCanvas(canvas, CompatibilityModes.CrossPlatform);
            rdfx.DrawAndFillPath(null, rdfx.CreateSolidBrush(System.Drawing.Color.Red), path);
            var svg = page.CanvasItems.OfType<SVG>().Single().ToString();
            Assert.Contains("d='M0,0 L96,0 L96,48 z'", svg);
            Assert.Contains("fill='#FF0000'", svg);

            IDrawingCanvas rdf = new RdfCanvas(canvas, CompatibilityModes.GDI);
            rdf.DrawAndFillPath(null, rdf.CreateSolidBrush(System.Drawing.Color.Red), path);
            Assert.Single(page.CanvasItems.OfType<SVG>());
            Assert.Contains(page.CanvasItems, i => i is ResourcedCanvasItem);
        }

        [Fact]
        public void DataProviders_RemoveNamesABuiltInProviderInAnyCase()
        {
            var config = new XmlDocument();
            config.LoadXml("<DataProviders><remove name=\"csv\" /></DataProviders>");

            var providers = (IList<DataProviderInfo>)Section("DataProvidersSectionHandler2", config.DocumentElement);

            Assert.DoesNotContain(providers, p => p.InvariantName == "CSV");
        }

        /// <summary>
        /// The report wizard's data source types section read again (a configuration read anew) starts from the
        /// default types: the clear and adds of an earlier read reach neither the later read nor leave the earlier result.
        /// </summary>
        [Theory]
        [InlineData("GrapeCity.ActiveReports.Design.Configuration.NewDataSourceTypesConfigurationHandler")]
        [InlineData("GrapeCity.ActiveReports.Design.Win.Internal.ReportWizardDataSourceTypesSectionHandler")]
        public void ReportWizardDataSourceTypes_ReadAgainStartsFromTheDefaultTypes(string handler)
        {
            var type = typeof(GrapeCity.ActiveReports.Design.Configuration.DataSourceType).Assembly.GetType(handler, true);
            var first = new XmlDocument();
            first.LoadXml("<ReportWizardDataSourceTypes><clear /><add name=\"File\" /><add name=\"DataBase\" /></ReportWizardDataSourceTypes>");
            var second = new XmlDocument();
            second.LoadXml("<ReportWizardDataSourceTypes><remove name=\"WebAPI\" /></ReportWizardDataSourceTypes>");

            var firstTypes = (GrapeCity.ActiveReports.Design.Configuration.ReportWizardDataSourceTypesConfiguration)((IConfigurationSectionHandler)Activator.CreateInstance(type)).Create(null, null, first.DocumentElement);
            var secondTypes = (GrapeCity.ActiveReports.Design.Configuration.ReportWizardDataSourceTypesConfiguration)((IConfigurationSectionHandler)Activator.CreateInstance(type)).Create(null, null, second.DocumentElement);

            Assert.Equal(new[] { "File", "DataBase" }, firstTypes.DataSourceTypes.Select(t => t.ToString()));
            Assert.Equal(new[] { "DataBase", "File", "Programmatic" }, secondTypes.DataSourceTypes.Select(t => t.ToString()));
        }

        private static object Section(string handler, XmlNode section)
        {
            var type = typeof(DefaultConfigurationProvider).Assembly.GetType("GrapeCity.ActiveReports.Internal." + handler);
            return ((IConfigurationSectionHandler)Activator.CreateInstance(type)).Create(null, null, section);
        }
    }
}
