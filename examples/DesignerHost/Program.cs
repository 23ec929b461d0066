// The host page of the report designer's Blazor component (014): GET / renders DesignerPage, a page holding
// ReportDesigner, as static server-side HTML. The designer's script and styles (designerWrapper.js, web-designer.css
// under _content/GrapeCity.ActiveReports.Blazor.Designer) are not in the tree.
// The designer's services (049's middleware, with the viewer it registers) under /api, on the reports of the folder that
// the "Reports" setting names (default: Reports beside the host). Their licence gate answers every request that reaches
// it, so they stand in a branch for the /api paths and the page stays served.
using System;
using System.IO;
using DesignerHost;
using GrapeCity.ActiveReports.Aspnetcore.Designer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.Extensions.DependencyInjection;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddRazorComponents();
builder.Services.AddReportDesigner();

var app = builder.Build();
var reports = new DirectoryInfo(builder.Configuration["Reports"] ?? Path.Combine(AppContext.BaseDirectory, "Reports"));
app.UseWhen(context => context.Request.Path.StartsWithSegments("/api"),
    api => api.UseReportDesigner(config => config.UseFileStore(reports)));
app.MapGet("/", () => new RazorComponentResult<DesignerPage>());
app.Run();
