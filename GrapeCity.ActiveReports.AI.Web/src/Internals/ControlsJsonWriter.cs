/*
 * Serializes a sequence of control responses to the caller's stream as JSON by wrapping them in a
 * ControlsEnvelope, and passes the cancellation token through to the serializer.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.AI.Web.Internals
{
    internal static class ControlsJsonWriter
    {
        public static Task WriteAsync(
            IEnumerable<ControlResponse> controls,
            Stream stream,
            CancellationToken cancellationToken = default) =>
            JsonSerializer.SerializeAsync(stream, new ControlsEnvelope(controls), cancellationToken: cancellationToken);
    }
}
