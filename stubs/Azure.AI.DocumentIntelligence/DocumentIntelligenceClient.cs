// Stand-in for the Azure AI Document Intelligence client library (not served): only what 039 calls. The client posts
// the document (base64) to {endpoint}/documentintelligence/documentModels/{model}:analyze with the key header, follows
// the Operation-Location it is given until the analysis has succeeded or failed, and reads the analysis result's
// pages, lines, barcodes, selection marks, styles, figures, tables and warnings. Requests go through Azure.Core's
// pipeline, so the options' transport and retry policy apply.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Azure.Core;
using Azure.Core.Pipeline;

[assembly: System.Reflection.AssemblyInformationalVersion("1.0.0")]

namespace Azure.AI.DocumentIntelligence
{
    public class DocumentIntelligenceClientOptions : ClientOptions
    {
        public enum ServiceVersion { V2024_11_30 = 1 }

        public DocumentIntelligenceClientOptions(ServiceVersion version = ServiceVersion.V2024_11_30)
        {
            Version = "2024-11-30";
        }

        internal string Version { get; }
    }

    public class DocumentIntelligenceClient
    {
        private readonly Uri _endpoint;
        private readonly HttpPipeline _pipeline;
        private readonly string _version;

        public DocumentIntelligenceClient(Uri endpoint, AzureKeyCredential credential, DocumentIntelligenceClientOptions options = null)
        {
            options ??= new DocumentIntelligenceClientOptions();
            _endpoint = endpoint;
            _version = options.Version;
            _pipeline = HttpPipelineBuilder.Build(options, new KeyPolicy(credential));
        }

        public virtual async Task<Operation<AnalyzeResult>> AnalyzeDocumentAsync(WaitUntil waitUntil, AnalyzeDocumentOptions options, CancellationToken cancellationToken = default)
        {
            var message = _pipeline.CreateMessage();
            var request = message.Request;
            request.Method = RequestMethod.Post;
            var features = options.Features.Count == 0 ? "" : "&features=" + string.Join(",", options.Features);
            request.Uri.Reset(new Uri(_endpoint, $"documentintelligence/documentModels/{options.ModelId}:analyze?api-version={_version}{features}"));
            request.Headers.Add("Content-Type", "application/json");
            request.Content = RequestContent.Create(JsonSerializer.SerializeToUtf8Bytes(new Dictionary<string, string> { ["base64Source"] = Convert.ToBase64String(options.BytesSource.ToArray()) }));
            await _pipeline.SendAsync(message, cancellationToken).ConfigureAwait(false);
            var response = message.Response;
            if (response.Status != 202 || !response.Headers.TryGetValue("Operation-Location", out var location))
                throw new RequestFailedException(response);

            for (var attempt = 0; ; attempt++)
            {
                var poll = _pipeline.CreateMessage();
                poll.Request.Method = RequestMethod.Get;
                poll.Request.Uri.Reset(new Uri(location));
                await _pipeline.SendAsync(poll, cancellationToken).ConfigureAwait(false);
                if (poll.Response.Status != 200)
                    throw new RequestFailedException(poll.Response);
                var root = JsonDocument.Parse(poll.Response.Content.ToMemory()).RootElement;
                var status = root.GetProperty("status").GetString();
                if (status == "succeeded")
                    return new AnalyzeOperation(new AnalyzeResult(root.GetProperty("analyzeResult")), poll.Response);
                if (status == "failed" || attempt == 600)
                    throw new RequestFailedException(poll.Response);
                await Task.Delay(100, cancellationToken).ConfigureAwait(false);
            }
        }

        private sealed class KeyPolicy : HttpPipelineSynchronousPolicy
        {
            private readonly AzureKeyCredential _credential;

            public KeyPolicy(AzureKeyCredential credential) => _credential = credential;

            public override void OnSendingRequest(HttpMessage message) => message.Request.Headers.SetValue("Ocp-Apim-Subscription-Key", _credential.Key);
        }

        private sealed class AnalyzeOperation : Operation<AnalyzeResult>
        {
            private readonly Response _response;

            public AnalyzeOperation(AnalyzeResult value, Response response)
            {
                Value = value;
                _response = response;
            }

            public override string Id => "analyze";
            public override AnalyzeResult Value { get; }
            public override bool HasValue => true;
            public override bool HasCompleted => true;
            public override Response GetRawResponse() => _response;
            public override Response UpdateStatus(CancellationToken cancellationToken = default) => _response;
            public override ValueTask<Response> UpdateStatusAsync(CancellationToken cancellationToken = default) => new ValueTask<Response>(_response);
        }
    }

    public class AnalyzeDocumentOptions
    {
        public AnalyzeDocumentOptions(string modelId, BinaryData bytesSource)
        {
            ModelId = modelId;
            BytesSource = bytesSource;
        }

        public string ModelId { get; }
        public BinaryData BytesSource { get; }
        public IList<DocumentAnalysisFeature> Features { get; } = new List<DocumentAnalysisFeature>();
    }

    public readonly struct DocumentAnalysisFeature
    {
        private readonly string _value;
        private DocumentAnalysisFeature(string value) => _value = value;
        public static DocumentAnalysisFeature Barcodes { get; } = new DocumentAnalysisFeature("barcodes");
        public static DocumentAnalysisFeature FontStyling { get; } = new DocumentAnalysisFeature("styleFont");
        public override string ToString() => _value;
    }
}
