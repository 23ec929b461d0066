using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using AiServer;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.OpenAI;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The chart definition model (Core.ReportItems.Chart.Definition) as the designer's "create a data region" command
    /// fills it: the data regions orchestrator asks the AI service (the stand-in in stubs/AiServer) for a chart over a
    /// data set's fields, sanitizes the answer and turns it into a chart through 020's chart builders, handed on as the
    /// report's chart item (the DV chart) as the report writer saves a definition chart.
    /// </summary>
    public class ChartdefTests : System.IDisposable
    {
        private static readonly SchemaField[] Fields =
        {
            new SchemaField("Amount", typeof(decimal)), new SchemaField("Region", typeof(string)), new SchemaField("Product", typeof(string))
        };

        private readonly AiStandIn _server = new AiStandIn();
        public void Dispose() => _server.Dispose();

        private Task<BaseResult> BuildChart() =>
            new DataRegionsOrchestrator().BuildAsync(
                new OpenAIDataRegionsBuilderFactory().Create(new NameValueCollection { { "Model", "model-1" }, { "ApiKey", "key-1" }, { "Endpoint", _server.Url + "v1/" } }),
                new DataRegionsBuilderSettings(new BuildSettings(DataRegionBuilderType.Chart, Fields), new ConverterSettings(Fields, "Sales")));

        [Fact]
        public async Task CreatesAChartFromAPromptOverADataSet()
        {
            var result = await BuildChart();

            Assert.True(result.ResultType == ResultType.Success, result.Message);
            var prompt = (string)System.Text.Json.Nodes.JsonNode.Parse(_server.Requests[0])["messages"][0]["content"];
            Assert.Contains("\"Region\" with data type \"String\"", prompt);
            // The stand-in answers the schema's first kind (Column) with Amount as the value and Region as the category:
            // the definition model's clustered bar plot, the DV chart's bar plot, not stacked, axes not swapped.
            var chart = Assert.IsType<Chart>(Assert.Single(result.ReportItems).ReportItem);
            Assert.Equal("Sales", chart.DataSetName);
            Assert.Equal("Sales", chart.Header.Title.ToString());
            var plot = Assert.Single(chart.Plots);
            Assert.Equal(PlotChartType.Bar, plot.PlotChartType);
            Assert.NotEqual(PlotChartSubtype.Stacked, plot.PlotChartSubtype);
            Assert.False(plot.Config.SwapAxes);
            var value = Assert.Single(Assert.Single(plot.Encodings.Values).GetFieldItems());
            Assert.Equal("=Fields!Amount.Value", value.Value.ToString());
            Assert.Equal("Caption 1", value.Caption);
            Assert.Equal("=Fields!Region.Value", Assert.Single(plot.Encodings.Category.GetFieldItems()).Value.ToString());
            Assert.Equal(new[] { "X:Region", "Y:Caption 1" }, chart.PlotArea.Axes.Select(axis => axis.Type + ":" + axis.Title));
            Assert.All(chart.PlotArea.Axes, axis => Assert.Equal(new[] { plot.Name }, axis.Plots));
        }

        [Fact]
        public async Task ARejectedChartAddsNothing()
        {
            // A value on a field the data set lacks: the sanitizer drops the chart.
            _server.Rewrite = a => a.Replace("\"Amount\"", "\"Discount\"");
            var result = await BuildChart();
            Assert.Equal(ResultType.Success, result.ResultType);
            Assert.Empty(result.ReportItems);

            // No chart at all: the builder's own check fails and the orchestrator gives its error.
            _server.Rewrite = a => "{\"Charts\":[]}";
            result = await BuildChart();
            Assert.Equal(ResultType.Error, result.ResultType);
            Assert.Equal("result", result.Message);
            Assert.Empty(result.ReportItems);
        }
    }
}
