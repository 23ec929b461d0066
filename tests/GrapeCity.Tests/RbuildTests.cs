using System;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.ReportsCore.DataBuilder;
using Xunit;
using Definitions = GrapeCity.Enterprise.Data.DataEngine.Definitions;

namespace GrapeCity.Tests
{
    public class RbuildTests
    {
        [Fact]
        public void ReportBuilderGivesTheDataSetsQuery()
        {
            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            var locator = new DefaultResourceLocator(new Uri(folder + Path.DirectorySeparatorChar));
            var report = new PersistenceFilter(ReportComponentFactory.Instance, null, locator).DeserializeRoot(new FileInfo(Path.Combine(folder, "datasets.rdlx")));
            var query = ReportBuilder.Build(new ReportBuilder.Context(report, locator, new ReportStore(report, locator)), report, true);
            var names = query.Content.Regions.OfType<Definitions.DataSet>().Select(d => d.Name).ToArray();
            Assert.Equal(new[] { "FromCsv", "FromJson", "FromTable", "Cycle" }, names);
        }

        [Fact]
        public void FixedPageWithoutGroupExpressionsKeepsItsFilters()
        {
            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            var locator = new DefaultResourceLocator(new Uri(folder + Path.DirectorySeparatorChar));
            var report = new PersistenceFilter(ReportComponentFactory.Instance, null, locator).DeserializeRoot(new FileInfo(Path.Combine(folder, "datasets.rdlx")));
            var fixedPage = new FixedPage { Name = "Cars", DataSetName = "FromCsv" };
            fixedPage.Pages.Add(new Page());
            var filter = new Filter { FilterExpression = "=Fields!Kind.Value", Operator = FilterOperator.Equal };
            filter.FilterValues.Add("Sedan");
            fixedPage.Filters.Add(filter);
            report.Body.ReportItems.Add(fixedPage);

            var query = ReportBuilder.Build(new ReportBuilder.Context(report, locator, new ReportStore(report, locator)), report, true);

            var list = query.Content.Regions.OfType<Definitions.DataSet>().Single(d => d.Name == "FromCsv").Content.Regions.OfType<Definitions.List>().Single();
            Assert.Equal("=Fields!Kind.Value", Assert.Single(list.Filters).Expression.ToString());
        }
    }
}
