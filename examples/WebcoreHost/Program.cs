// The host of the report library's ASP.NET Core middleware: the AI reporting endpoints (072) build data regions through
// the OpenAI connector, whose endpoint, model and key are the "AI" settings; the report viewer (009) serves the reports
// of the Reports folder beside the host.
using System.Collections.Specialized;
using GrapeCity.ActiveReports.AI.Web.Extensions;
using GrapeCity.ActiveReports.Aspnetcore.Viewer;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.OpenAI;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

var builder = WebApplication.CreateBuilder(args);
var ai = builder.Configuration.GetSection("AI");
builder.Services.AddSingleton<IDataRegionsBuilder>(_ => new OpenAIDataRegionsBuilderFactory().Create(
    new NameValueCollection { { "Endpoint", ai["Endpoint"] }, { "Model", ai["Model"] }, { "ApiKey", ai["ApiKey"] } }));

builder.Services.AddReportViewer();

var app = builder.Build();
app.UseAIReporting();
app.UseReportViewer(config => config.UseFileStore(new System.IO.DirectoryInfo(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Reports"))));
app.Run();
