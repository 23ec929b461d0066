/*
 * Describes one generated control as JSON with the keys "type", "description" and "reportItem",
 * and keeps the report item as raw JSON.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.AI.Web.Internals
{
    internal sealed record ControlResponse(
        [property: JsonPropertyName("type")] string Type,
        [property: JsonPropertyName("description")] string Description,
        [property: JsonPropertyName("reportItem")] JsonElement ReportItem);
}
