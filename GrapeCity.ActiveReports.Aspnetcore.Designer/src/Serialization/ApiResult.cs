/*
 * Represents a designer API response as a status code plus an optional body, and writes it either
 * to an HTTP host or to a text writer. Three bodiless singletons cover 204, 404 and 400. Factory
 * methods return private subclasses for a serialized JSON object, a byte array or a stream, each
 * with status 200. Both WriteTo methods pick their behaviour with a type switch on the runtime
 * subclass, so a new result kind needs a case in each of them.
 */
using System;
using System.IO;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;
using System.Text;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal class ApiResult
    {
        /// <summary>
        /// These shared instances carry no body; the async WriteTo's default case sends only their
        /// status, with a null content type.
        /// </summary>
        public static readonly ApiResult NoContent = new ApiResult(HttpStatusCode.NoContent);

        public static readonly ApiResult NotFound = new ApiResult(HttpStatusCode.NotFound);

        public static readonly ApiResult BadRequest = new ApiResult(HttpStatusCode.BadRequest);

        private readonly HttpStatusCode _statusCode;

        private ApiResult(HttpStatusCode statusCode)
        {
            _statusCode = statusCode;
        }

        public static ApiResult Json(object result) =>
            new JsonResult(HttpStatusCode.OK, result);

        public static ApiResult File(byte[] bytes, string mimeType) =>
            new FileBytesResult(bytes, mimeType);

        /// <summary>
        /// The MIME type defaults to application/json when none is given.
        /// </summary>
        public static ApiResult FileStream(Stream result, string mimeType = "application/json") =>
            new FileStreamResult(result, mimeType);

        /// <summary>
        /// Writes the result through a host's response (049's HttpResponse, the OWIN designer's IOwinResponse: their
        /// WriteTo extensions): head is given the status and the content type (null for a bodiless result) before any
        /// body write, because headers are sent once the body starts.
        /// </summary>
        internal async Task WriteTo(Action<int, string> head, Stream body)
        {
            switch (this)
            {
                case JsonResult jsonResult:
                    head((int) _statusCode, "application/json");
                    // The whole object is serialized with the designer's shared options into one
                    // UTF-8 byte array, then written in a single call.
                    var json = Encoding.UTF8.GetBytes(
                        JsonSerializer.Serialize(jsonResult.Result, DesignerBackend.JsonSerializerOptions));
                    await body.WriteAsync(json, 0, json.Length);
                    break;
                case FileBytesResult rawResult:
                    head((int) _statusCode, rawResult.MimeType);
                    using (var stream = new MemoryStream(rawResult.Bytes))
                        await stream.CopyToAsync(body);
                    break;
                case FileStreamResult streamResult:
                    head((int) _statusCode, streamResult.MimeType);
                    await streamResult.Stream.CopyToAsync(body);
                    // The result owns its stream and disposes it after copying, so a
                    // FileStreamResult can be written only once.
                    streamResult.Stream.Dispose();
                    break;
                default:
                    head((int) _statusCode, null);
                    break;
            }
        }

        /// <summary>
        /// Produces a text form of the result: a ContentType line, followed by either the JSON text
        /// or, for bytes, only their count (for example "RawData: 1024 bytes"). Stream results and
        /// bodiless results write nothing.
        /// </summary>
        public void WriteTo(TextWriter writer)
        {
            switch (this)
            {
                case JsonResult jsonResult:
                    writer.WriteLine("ContentType=application/json");
                    writer.Write(JsonSerializer.Serialize(jsonResult.Result, DesignerBackend.JsonSerializerOptions));
                    break;
                case FileBytesResult rawResult:
                    writer.WriteLine("ContentType=" + rawResult.MimeType);
                    writer.Write($"RawData: {rawResult.Bytes.Length} bytes");
                    break;
            }
        }

        /// <summary>
        /// Keeps the object as given; it is serialized only when one of the WriteTo methods runs.
        /// </summary>
        private class JsonResult : ApiResult
        {
            public readonly object Result;

            public JsonResult(HttpStatusCode statusCode, object result) : base(statusCode)
            {
                Result = result;
            }
        }

        private class FileBytesResult : ApiResult
        {
            private readonly byte[] _bytes;
            private readonly string _mimeType;

            public byte[] Bytes => _bytes;
            public string MimeType => _mimeType;

            public FileBytesResult(byte[] bytes, string mimeType) : base(HttpStatusCode.OK)
            {
                _bytes = bytes;
                _mimeType = mimeType;
            }
        }

        private class FileStreamResult : ApiResult
        {
            private readonly Stream _stream;
            private readonly string _mimeType;

            public Stream Stream => _stream;
            public string MimeType => _mimeType;

            public FileStreamResult(Stream stream, string mimeType) : base(HttpStatusCode.OK)
            {
                _stream = stream;
                _mimeType = mimeType;
            }
        }
    }
}
