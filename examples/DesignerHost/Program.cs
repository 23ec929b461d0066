// The host page of the report designer's Blazor component (014): GET / renders DesignerPage, a page holding
// ReportDesigner, as static server-side HTML. The designer's script and styles (designerWrapper.js, web-designer.css
// under _content/GrapeCity.ActiveReports.Blazor.Designer) are not in the tree.
using DesignerHost;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.Extensions.DependencyInjection;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddRazorComponents();

var app = builder.Build();
app.MapGet("/", () => new RazorComponentResult<DesignerPage>());
app.Run();
