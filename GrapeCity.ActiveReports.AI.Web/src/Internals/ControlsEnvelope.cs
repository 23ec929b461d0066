/*
 * Wraps a sequence of control responses under a single "controls" JSON property.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.AI.Web.Internals
{
    internal sealed record ControlsEnvelope(
        [property: JsonPropertyName("controls")] IEnumerable<ControlResponse> Controls);
}
