// Stand-in for the AI services that the designer's AI connectors call; not the real services. It listens on a free
// 127.0.0.1 port and speaks the wire format each served client sends: OpenAI chat completions (POST .../chat/completions),
// Azure OpenAI's (with its api-key header), Ollama chat (POST /api/chat) and Gemini (POST .../models/{model}:generateContent). It answers from the request: the
// answer is an instance of the JSON schema that the request carries (response_format, format or responseSchema), each
// enum value (the data set's field names among them) taken in turn within the answer, every array given one item.
// It also speaks Azure Document Intelligence's layout analysis (POST .../documentModels/{model}:analyze, then GET the
// Operation-Location): it reads no text, but finds the ruled tables of the image it is sent (rows and columns of dark
// lines) and answers with the page's size and those tables' cells. A request without the client's key header is
// refused with 401.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace AiServer
{
    public sealed class AiStandIn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public AiStandIn()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port { get; }

        public string Url => $"http://127.0.0.1:{Port}/";

        /// <summary>Set by a test only: rewrites the answer's JSON text before it is sent.</summary>
        public Func<string, string> Rewrite { get; set; }

        private readonly Dictionary<string, JsonObject> _analyses = new Dictionary<string, JsonObject>();

        /// <summary>The bodies of the requests received, in order.</summary>
        public List<string> Requests { get; } = new List<string>();

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (Exception e) { Send(context, 500, new JsonObject { ["error"] = e.Message }.ToJsonString()); }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            lock (Requests) Requests.Add(body);
            var json = body.Length == 0 ? new JsonObject() : JsonNode.Parse(body).AsObject();
            var path = request.Url.AbsolutePath;
            var headers = request.Headers;

            if (path.EndsWith("/chat/completions"))
            {
                if (headers["Authorization"]?.StartsWith("Bearer ") != true && string.IsNullOrEmpty(headers["api-key"])) { Send(context, 401, "{}"); return; }
                var answer = Answer(json["response_format"]?["json_schema"]?["schema"]);
                Send(context, 200, new JsonObject
                {
                    ["id"] = "chatcmpl-" + Requests.Count,
                    ["object"] = "chat.completion",
                    ["created"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                    ["model"] = (string)json["model"],
                    ["choices"] = new JsonArray(new JsonObject
                    {
                        ["index"] = 0,
                        ["message"] = new JsonObject { ["role"] = "assistant", ["content"] = answer },
                        ["finish_reason"] = "stop"
                    }),
                    ["usage"] = new JsonObject { ["prompt_tokens"] = 0, ["completion_tokens"] = 0, ["total_tokens"] = 0 }
                }.ToJsonString());
            }
            else if (path == "/api/chat")
            {
                var answer = Answer(json["format"]);
                Send(context, 200, new JsonObject
                {
                    ["model"] = (string)json["model"],
                    ["created_at"] = DateTime.UtcNow.ToString("o"),
                    ["message"] = new JsonObject { ["role"] = "assistant", ["content"] = answer },
                    ["done"] = true,
                    ["done_reason"] = "stop"
                }.ToJsonString() + "\n");
            }
            else if (path.EndsWith(":generateContent"))
            {
                if (string.IsNullOrEmpty(headers["x-goog-api-key"])) { Send(context, 401, "{}"); return; }
                var answer = Answer(json["generationConfig"]?["responseSchema"]);
                Send(context, 200, new JsonObject
                {
                    ["candidates"] = new JsonArray(new JsonObject
                    {
                        ["content"] = new JsonObject { ["role"] = "model", ["parts"] = new JsonArray(new JsonObject { ["text"] = answer }) },
                        ["finishReason"] = "STOP",
                        ["index"] = 0
                    })
                }.ToJsonString());
            }
            else if (path.Contains("/documentintelligence/documentModels/"))
            {
                if (string.IsNullOrEmpty(headers["Ocp-Apim-Subscription-Key"])) { Send(context, 401, "{}"); return; }
                if (request.HttpMethod == "POST" && path.EndsWith(":analyze"))
                {
                    var id = Guid.NewGuid().ToString("N");
                    lock (_analyses) _analyses[id] = Layout(Convert.FromBase64String((string)json["base64Source"]));
                    context.Response.Headers["Operation-Location"] = $"{Url}documentintelligence/documentModels/{path.Split('/').Last().Split(':')[0]}/analyzeResults/{id}{request.Url.Query}";
                    Send(context, 202, "");
                    return;
                }
                JsonObject result;
                lock (_analyses) _analyses.TryGetValue(path.Split('/').Last(), out result);
                if (result == null) { Send(context, 404, "{}"); return; }
                Send(context, 200, new JsonObject { ["status"] = "succeeded", ["analyzeResult"] = result.DeepClone() }.ToJsonString());
            }
            else
            {
                Send(context, 404, "{}");
            }
        }

        /// <summary>The page and its ruled tables: lines are runs of dark pixels at least a quarter of the image long.</summary>
        private static JsonObject Layout(byte[] image)
        {
            using var bitmap = new Bitmap(new MemoryStream(image));
            bool Dark(int x, int y) => bitmap.GetPixel(x, y).GetBrightness() < 0.5f;
            List<int> Lines(int length, int across, Func<int, int, bool> dark)
            {
                var found = new List<int>();
                var last = -2;
                for (var i = 0; i < across; i++)
                {
                    int run = 0, longest = 0;
                    for (var j = 0; j < length; j++)
                        longest = Math.Max(longest, run = dark(j, i) ? run + 1 : 0);
                    if (longest < length / 4)
                        continue;
                    if (i != last + 1)
                        found.Add(i);
                    last = i;
                }
                return found;
            }
            var rows = Lines(bitmap.Width, bitmap.Height, (x, y) => Dark(x, y));
            var columns = Lines(bitmap.Height, bitmap.Width, (y, x) => Dark(x, y));
            JsonArray Box(float x0, float y0, float x1, float y1) => new JsonArray(x0, y0, x1, y0, x1, y1, x0, y1);
            var tables = new JsonArray();
            if (rows.Count >= 2 && columns.Count >= 2)
            {
                var cells = new JsonArray();
                for (var r = 0; r + 1 < rows.Count; r++)
                    for (var c = 0; c + 1 < columns.Count; c++)
                        cells.Add(new JsonObject
                        {
                            ["kind"] = r == 0 ? "columnHeader" : "content",
                            ["rowIndex"] = r,
                            ["columnIndex"] = c,
                            ["content"] = "",
                            ["boundingRegions"] = new JsonArray(new JsonObject { ["pageNumber"] = 1, ["polygon"] = Box(columns[c], rows[r], columns[c + 1], rows[r + 1]) })
                        });
                tables.Add(new JsonObject
                {
                    ["rowCount"] = rows.Count - 1,
                    ["columnCount"] = columns.Count - 1,
                    ["cells"] = cells,
                    ["boundingRegions"] = new JsonArray(new JsonObject { ["pageNumber"] = 1, ["polygon"] = Box(columns[0], rows[0], columns[columns.Count - 1], rows[rows.Count - 1]) })
                });
            }
            return new JsonObject
            {
                ["apiVersion"] = "2024-11-30",
                ["modelId"] = "prebuilt-layout",
                ["content"] = "",
                ["pages"] = new JsonArray(new JsonObject { ["pageNumber"] = 1, ["width"] = bitmap.Width, ["height"] = bitmap.Height, ["unit"] = "pixel", ["lines"] = new JsonArray() }),
                ["tables"] = tables
            };
        }

        private string Answer(JsonNode schema)
        {
            var text = schema == null ? "{}" : Instance(schema, null, new Dictionary<string, int>()).ToJsonString();
            return Rewrite == null ? text : Rewrite(text);
        }

        private JsonNode Instance(JsonNode schema, string name, Dictionary<string, int> turns)
        {
            if (schema["enum"] is JsonArray values && values.Count > 0)
            {
                var key = values.ToJsonString();
                turns.TryGetValue(key, out var turn);
                turns[key] = turn + 1;
                return values[turn % values.Count].DeepClone();
            }
            var type = schema["type"] is JsonArray types ? (string)types.First(t => (string)t != "null") : (string)schema["type"];
            switch (type?.ToLowerInvariant())
            {
                case "object":
                    var result = new JsonObject();
                    if (schema["properties"] is JsonObject properties)
                        foreach (var property in properties)
                            result[property.Key] = Instance(property.Value, property.Key, turns);
                    return result;
                case "array":
                    return new JsonArray(Instance(schema["items"], name, turns));
                case "boolean":
                    return true;
                case "integer":
                case "number":
                    return 1;
                default:
                    return (name ?? "Text") + " " + Requests.Count;
            }
        }

        private static void Send(HttpListenerContext context, int status, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
