/*
 * Rewrites outgoing JSON request bodies on their way to the Ollama endpoint so that each one
 * carries a "format" JSON schema. The schema is built per request from the BuildSettings returned
 * by the delegate. That delegate reads whatever settings the current build call stored, so the
 * schema matches the data region being built. Requests without JSON content pass through
 * unchanged.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Ollama.Internal
{
	internal class FormatSchemaHandler : DelegatingHandler
	{
		private readonly Func<BuildSettings> _getBuildSettingsFunc;

		internal FormatSchemaHandler(Func<BuildSettings> getBuildSettingsFunc)
		{
			this._getBuildSettingsFunc = getBuildSettingsFunc;
		}

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			// format schema injection
			if (request.Content is not null && request.Content.Headers.ContentType?.MediaType == "application/json")
			{
				// Read original body
				var body = await request.Content.ReadAsStringAsync();
				// The body must be a JSON object; JsonNode.Parse or AsObject throws if it is not.
				var json = JsonNode.Parse(body)!.AsObject();

				// Inject the format schema only if the request does not already provide one
				if (!json.ContainsKey("format"))
				{
					// The schema is rebuilt on every request, so a change of region type or fields
					// between builds takes effect without recreating the client.
					json["format"] = BuildFormatSchema();
				}

				// Rebuild content
				request.Content = new StringContent(json.ToJsonString(), Encoding.UTF8, "application/json");
			}

			return await base.SendAsync(request, cancellationToken);
		}

		private JsonObject BuildFormatSchema()
		{
			// The settings are read lazily here, at send time, not when the handler is
			// constructed, so they reflect the build call in progress.
			var formatString = JsonSchemaFactory.CreateJsonSchema(this._getBuildSettingsFunc?.Invoke()!);

			var parsedFormat = JsonNode.Parse(formatString);
			var formatObject = parsedFormat!.AsObject();

			return formatObject;
		}
	}
}
