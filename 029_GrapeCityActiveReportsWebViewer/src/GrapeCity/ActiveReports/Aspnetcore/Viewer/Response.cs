using GrapeCity.ActiveReports.Web.Viewer.Implementation.JsonConverters;
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Web.Viewer;
using GrapeCity.ActiveReports.Web.Viewer.Internal;

namespace GrapeCity.ActiveReports.Aspnetcore.Viewer
{
    /// <summary>
    /// Represents Http response.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class Response
    {
        /// <summary>
        /// Written to the HTTP reply before any body; the subclass decides headers and body.
        /// </summary>
        private readonly int _statusCode;

        private Response(int statusCode)
        {
            _statusCode = statusCode;
        }

        /// <summary>
        /// Http status code Not found.
        /// </summary>
        public static readonly Response NotFound = new Response(404);

        /// <summary>
        /// Http status code Success.
        /// </summary>
        public static readonly Response Success = new Response(200);

        /// <summary>
        /// Creates the Http response with the Http status code OK (200).
        /// </summary>
        /// <param name="result">Response body.</param>
        /// <returns></returns>
        public static Response Ok(object result)
        {
            // Serialized with the shared JSON options only when written, not at creation.
            return new JsonResponse(200, result);
        }

        /// <summary>
        /// Creates the Http response with the Http status code Accepted (202).
        /// </summary>
        /// <param name="result">Response body.</param>
        /// <returns></returns>
        public static Response Accepted(object result)
        {
            return new JsonResponse(202, result);
        }

        /// <summary>
        /// Creates the Http response with the Http status code OK (200).
        /// </summary>
        /// <param name="stream">A stream.</param>
        /// <param name="mimeType"></param>
        /// <param name="resourceName"></param>
        /// <param name="contentInline">A flag indicating whether the response body should be send as a file or not.</param>
        /// <returns></returns>
        public static Response Write(Stream stream, string mimeType, string resourceName, bool contentInline)
        {
            // The stream is copied but not disposed by WriteTo; the caller keeps ownership.
            return new WriteResponse(stream, mimeType, resourceName, contentInline);
        }

        /// <summary>
        /// Creates the Http response with the Http status code OK (200).
        /// </summary>
        /// <param name="data">Raw data.</param>
        /// <param name="mimeType"></param>
        /// <returns></returns>
        public static Response File(byte[] data, string mimeType)
        {
            return new RawDataResponse(data, mimeType);
        }

        /// <summary>
        /// Creates the Http response with the Http status code OK (200).
        /// </summary>
        /// <param name="stream">A stream.</param>
        /// <param name="mimeType"></param>
        /// <returns></returns>
        public static Response FileStream(Stream stream, string mimeType)
        {
            // WriteTo disposes this stream after copying it, so it must not be reused.
            return new FileStreamResponse(stream, mimeType);
        }

        /// <summary>
        /// Creates the Http response with the Http status code OK (200).
        /// </summary>
        /// <param name="deflatedStream">A function that returns deflated stream.</param>
        /// <param name="fallbackStream">A function that returns original stream.</param>
        /// <param name="mimeType"></param>
        /// <returns></returns>
        public static Response FileStream(Func<Stream> deflatedStream, Func<Stream> fallbackStream, string mimeType)
        {
            // Each factory is called at most once per write; the deflated one only when the client
            // accepts deflate.
            return new DeflatedFileStreamResponse(deflatedStream, fallbackStream, mimeType);
        }

        private class FileStreamResponse: Response
        {
            public Stream Stream { get; }
            public string MimeType { get; }

            public FileStreamResponse(Stream stream, string mimeType)
                : base(200)
            {
                Stream = stream;
                MimeType = mimeType;
            }
        }

        private class RawDataResponse : Response
        {
            public byte[] Data { get; }
            public string MimeType { get; }

            public RawDataResponse(byte[] data, string mimeType)
                :base(200)
            {
                Data = data;
                MimeType = mimeType;
            }
        }

        private class DeflatedFileStreamResponse: Response
        {
            private readonly Func<Stream> _deflatedStream;
            private readonly Func<Stream> _fallbackStream;

            /// <summary>
            /// May return null, in which case WriteTo sends 404 instead of a body.
            /// </summary>
            public Stream? GetStream() => _fallbackStream();

            public Stream? GetDeflatedStream() => _deflatedStream();
            
            public string MimeType { get; }

            public DeflatedFileStreamResponse(Func<Stream> deflatedStream, Func<Stream> fallbackStream, string mimeType)
                : base(200)
            {
                this._deflatedStream = deflatedStream;
                this._fallbackStream = fallbackStream;
                MimeType = mimeType;
            }
        }

        private class JsonResponse : Response
        {
            public readonly object Result;
            public JsonResponse(int statusCode, object result)
                :base(statusCode)
            {
                Result = result;
            }
        }

        private class WriteResponse : Response
        {
            public Stream Stream { get; }
            public string MimeType { get; }

            public string ResourceName { get; }
            public bool ContentInline { get; }

            public WriteResponse(Stream stream, string mimeType, string resourceName, bool contentInline)
                : base(200)
            {
                Stream = stream;
                ContentInline = contentInline;
                MimeType = mimeType;
                ResourceName = resourceName;
            }
        }

        /// <summary>
        /// Given the response body, creates the Http response body with status code "Internal Server Error" (500).
        /// </summary>
        /// <param name="data">Response body.</param>
        /// <returns></returns>
        private static Response Error(object data)
        {
            return new JsonResponse(500, data);
        }

        /// <summary>
        /// Given the exception, creates the Http response body with the status code "Internal Server Error" (500).
        /// </summary>
        /// <param name="ex">Exception.</param>
        public static Response Error(Exception ex)
        {
            // Always status 500; the body is the error info derived from the exception.
            return Error(ex.GetErrorInfo());
        }

        /// <summary>
        /// Copies bytes of Http response to the stream.
        /// </summary>
        /// <param name="acceptDeflate"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        public async Task WriteTo(IHttpResponse response, bool acceptDeflate = false)
        {
            // Set first so headers below are added to a reply that already carries the status.
            response.StatusCode = _statusCode;
            switch (this)
            {
                case JsonResponse rsp:
                    response.ContentType = "application/json";
                    await response.WriteAsync(
                        JsonSerializer.Serialize(
                            rsp.Result,
                            JsonOptions.JsonSerializerOptions));
                    break;
                case DeflatedFileStreamResponse rsp:
                    response.ContentType = rsp.MimeType;
                    // Stays null when deflate is not accepted, which forces the fallback stream
                    // below.
                    Stream? stream = null;
                    if (acceptDeflate)
                    {
                        stream = rsp.GetDeflatedStream();
                    }

                    // The header is set only when a deflated stream was actually obtained, so a
                    // null deflated stream falls back to the plain one without a wrong encoding.
                    if (stream != null)
                    {
                        response.Headers["Content-Encoding"] = "deflate";
                    }
                    else
                    {
                        stream = rsp.GetStream();
                    }

                    // Both factories gave null; the status 200 set above is overwritten by the 404
                    // reply.
                    if (stream == null)
                    {
                        await NotFound.WriteTo(response);
                    }
                    else
                    {
                        // This response owns the stream produced by the factory and disposes it
                        // after copying.
                        using (stream)
                        {
                            await stream.CopyToAsync(response.Body);
                        }
                    }

                    break;
                case RawDataResponse rsp:
                    response.ContentType = rsp.MimeType;
                    // The whole array is written in one call; an empty array gives an empty 200
                    // body.
                    await response.Body.WriteAsync(rsp.Data, 0, rsp.Data.Length);
                    break;
                case FileStreamResponse rsp:
                    response.ContentType = rsp.MimeType;
                    await rsp.Stream.CopyToAsync(response.Body);
                    rsp.Stream.Dispose();
                    break;
                case WriteResponse rsp:
                    // "inline" lets the browser show the content; "attachment" asks it to save as
                    // a file named after the resource.
                    var disposition = rsp.ContentInline ? "inline" : "attachment";
                    var resourceName = ContentDispositionHelper.CreateContentDispositionHeader(rsp.ResourceName, disposition);

                    response.Headers.Add("Content-Disposition", new [] {resourceName});
                    response.ContentType = rsp.MimeType;
                    // This stream is not disposed here, unlike FileStreamResponse.
                    await rsp.Stream.CopyToAsync(response.Body);
                    break;
            }
        }

        /// <summary>
        /// Writes the result of the JSON response serialized as JSON.
        /// </summary>
        /// <param name="writer">The writer that receives the serialized result.</param>
        public void WriteTo(TextWriter writer)
        {
            // Only JSON replies have a text form; any other kind writes nothing.
            if (this is JsonResponse rsp)
                writer.Write(JsonSerializer.Serialize(rsp.Result, JsonOptions.JsonSerializerOptions));
        }
    }
}
