using System;
using System.IO;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Rdl.Json;
using GrapeCity.ActiveReports.Rdl.Persistence;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The page report area: the web preview's report template (ReportJsonTemplateBuilder), which
    /// takes the report's theme through Theme.Create and the report's resource locator.
    /// </summary>
    public class PagedocTests
    {
        private static string DataFile(string name) =>
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);

        private static DefaultResourceLocator Locator() =>
            new DefaultResourceLocator(new Uri(Path.GetDirectoryName(DataFile("cars.rdlx")) + Path.DirectorySeparatorChar));

        [Fact]
        public void ReportTemplateCarriesTheReportsTheme()
        {
            var file = DataFile("cars.rdlx");
            var report = new PersistenceFilter(ReportComponentFactory.Instance, null, Locator()).DeserializeRoot(new FileInfo(file));
            report.ThemeUri = "blue.rdlx-theme";

            var template = ReportJsonTemplateBuilder.BuildReportTemplate(report, Locator());

            Assert.Same(report, template.Definition);
            var theme = template.Resources.Themes["blue.rdlx-theme"];
            Assert.Equal("#4F81BD", theme.Colors.Accent1);
            Assert.Equal("#800080", theme.Colors[11]);
            Assert.Equal(new byte[] { 0, 1, 2 }, theme.Images["Logo"].ImageData);
            Assert.False(theme.IsEmpty);
        }
    }
}
