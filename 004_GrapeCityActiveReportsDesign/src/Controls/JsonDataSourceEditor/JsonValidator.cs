/*
 * Checks that a JSON data source entered by the user can be reached and parsed, and reports the
 * result through error and success callbacks. Inline data is parsed directly. A non-absolute or
 * file URI is read through a resource locator when one is given, or from disk otherwise, and then
 * parsed. An http or https URL is requested with the configured method, headers and body, and only
 * the arrival of a response is checked, not its content. The nested schema validator reuses the
 * same resource and data checks but maps failures to schema-specific messages.
 */
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor
{
    internal static class JsonValidator
    {
        /// <summary>
        /// One shared instance that every deferred web check from ValidateQuery is handed to.
        /// </summary>
        private static GrapeCity.ActiveReports.Win.Tools.LazyAction _uriValidator = new GrapeCity.ActiveReports.Win.Tools.LazyAction();

        /// <summary>
        /// In milliseconds (30 seconds). Used both as the request's own timeout and as the length
        /// of the Task.Delay that races the response.
        /// </summary>
        private const int Timeout = 30000;

        private enum ResultType
        {
            InvalidPath,
            InvalidContent,
            NoError
        }

        /// <summary>
        /// Pairs the kind of failure with validity; the two resolvers map ResultType to a
        /// user-facing message.
        /// </summary>
        private record ValidationDescriptor(ResultType ResultType, bool IsValid);

        /// <summary>
        /// Reports only through the callbacks. Non-empty Data takes precedence over Uri. In the
        /// deferred web case the method returns before the check finishes.
        /// </summary>
        public static void ValidateQuery(
            QueryParameters parameters, Action<string> onError, Action? onSuccess = null, ResourceLocator? resourceLocator = null, bool deferred = true, bool checkRemoteData = true)
        {
            if (!string.IsNullOrEmpty(parameters.Data))
            {
                if (ValidateSourceData(parameters.Data, out string message))
                {
                    onSuccess?.Invoke();
                }
                else
                {
                    onError(message);
                }
            }
            else if (!Uri.TryCreate(parameters.Uri, UriKind.Absolute, out var uri) || uri.IsFile)
            {
                if (ValidateSourceFile(resourceLocator, uri?.LocalPath ?? parameters.Uri, out string message))
                {
                    onSuccess?.Invoke();
                }
                else
                {
                    onError(message);
                }
            }
            else if (uri.Scheme == Uri.UriSchemeHttp ||
                     uri.Scheme == Uri.UriSchemeHttps)
            {
                // With remote checking off, any http or https URL is accepted without sending a
                // request.
                if (!checkRemoteData)
                {
                    onSuccess?.Invoke();
                    return;
                }

                // Captured on the calling thread so the background check can marshal its callbacks
                // back onto it.
                var dispatcher = Dispatcher.CurrentDispatcher;
                if (deferred)
                {
                    _uriValidator.Execute(() => ValidateWebQueryAsync(uri, parameters, dispatcher, onError, onSuccess));
                }
                else
                {
                    // Blocks the caller until the request completes or times out. No dispatcher is
                    // passed because a dispatcher.Invoke targeting this thread would wait on the
                    // very thread that is blocked in Wait.
                    Task.Run(() => ValidateWebQueryAsync(uri, parameters, null, onError, onSuccess)).Wait();
                }
            }
            else
            {
                // Any other absolute scheme, for example ftp, is rejected.
                onError(CommonResources.JsonDataPathInvalid);
            }
        }

        /// <summary>
        /// Awaitable variant with the same source precedence that also returns the outcome. It has
        /// no deferral and no remote-check switch, so http and https URLs are always requested.
        /// </summary>
        public static async Task<bool> ValidateQueryAsync(QueryParameters parameters, Action<string> onError, Action? onSuccess = null, ResourceLocator? resourceLocator = null)
        {
            if (!string.IsNullOrEmpty(parameters.Data))
            {
                if (ValidateSourceData(parameters.Data, out string message))
                {
                    onSuccess?.Invoke();
                    return true;
                }
                else
                {
                    onError(message);
                    return false;
                }
            }
            else if (!Uri.TryCreate(parameters.Uri, UriKind.Absolute, out var uri) || uri.IsFile)
            {
                if (ValidateSourceFile(resourceLocator, uri?.LocalPath ?? parameters.Uri, out string message))
                {
                    onSuccess?.Invoke();
                    return true;
                }
                else
                {
                    onError(message);
                    return false;
                }
            }
            else if (uri.Scheme == Uri.UriSchemeHttp ||
                     uri.Scheme == Uri.UriSchemeHttps)
            {
                // The continuations inside use ConfigureAwait(false), so the callbacks are routed
                // through this dispatcher rather than run on whatever thread resumes.
                return await ValidateWebQueryAsync(uri, parameters, Dispatcher.CurrentDispatcher, onError, onSuccess);
            }
            else
            {
                onError(CommonResources.JsonDataPathInvalid);
                return false;
            }
        }

        /// <summary>
        /// Returns true only when a response arrives without a fault; the response body is never
        /// parsed. When a dispatcher is given, every callback is invoked synchronously on it.
        /// </summary>
        private static async Task<bool> ValidateWebQueryAsync(
            Uri url, QueryParameters parameters, Dispatcher? dispatcher, Action<string> onError, Action? onSuccess = null)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                // This timeout covers the synchronous GetRequestStream call. The asynchronous
                // response wait is bounded separately by the Task.Delay race below.
                request.Timeout = Timeout;
                if (!string.IsNullOrEmpty(parameters.Method))
                {
                    request.Method = parameters.Method;
                }

                // Headers are applied before the request stream is opened, because HttpWebRequest
                // headers cannot be changed once writing has started.
                foreach (var (key, value) in parameters.Headers)
                {
                    request.SetHeader(key, value);
                }

                // A body is sent only for POST, compared case-insensitively; with any other method
                // a supplied body is ignored.
                if (string.Equals(request.Method, "POST", StringComparison.InvariantCultureIgnoreCase) && !string.IsNullOrEmpty(parameters.Body))
                {
                    var body = Encoding.UTF8.GetBytes(parameters.Body!);
                    // Disposing this stream at the end of the block finishes the upload before the
                    // response is requested.
                    using var requestStream = request.GetRequestStream();
                    await requestStream.WriteAsync(body, 0, body.Length);
                }

                var requestTask = GetResponseAsync(request);
                // If the delay wins, a timeout is reported and the request task is left to finish
                // on its own.
                if (await Task.WhenAny(requestTask, Task.Delay(Timeout)).ConfigureAwait(false) != requestTask)
                {
                    if (dispatcher != null)
                    {
                        dispatcher.Invoke(() => onError(CommonResources.RequestTimedOut));
                    }
                    else
                    {
                        onError(CommonResources.RequestTimedOut);
                    }

                    return false;
                }

                // Here requestTask has completed, and a non-null Exception means it faulted, for
                // example a WebException for a 404. The specific error is replaced by the generic
                // path message.
                if (requestTask.Exception != null)
                {
                    if (dispatcher != null)
                    {
                        dispatcher.Invoke(() => onError(CommonResources.JsonDataPathInvalid));
                    }
                    else
                    {
                        onError(CommonResources.JsonDataPathInvalid);
                    }

                    return false;
                }

                if (onSuccess != null)
                {
                    if (dispatcher != null)
                    {
                        dispatcher.Invoke(onSuccess);
                    }
                    else
                    {
                        onSuccess();
                    }
                }
            }
            catch (Exception e)
            {
                // Covers failures before the race, such as an unsupported scheme, an invalid
                // method or a failed connection while writing the body. An outer "A" with inner
                // "B" is reported as "A", newline, "B".
                var message = e.InnerException == null ?
                    e.Message :
                    e.Message + Environment.NewLine + e.InnerException.Message;
                if (dispatcher != null)
                {
                    dispatcher.Invoke(() => onError(message));
                }
                else
                {
                    onError(message);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Awaits the response only to learn whether it arrives, and disposes it straight away so
        /// the connection is released.
        /// </summary>
        private static async Task GetResponseAsync(HttpWebRequest request)
        {
            using var _ = await request.GetResponseAsync().ConfigureAwait(false);
        }

        private static bool ValidateSourceFile(ResourceLocator? resourceLocator, string resourceName, out string errorMessage)
        {
            var validator = ValidateResource(resourceLocator, resourceName);
            // For example, a missing file yields InvalidPath, which becomes JsonDataPathInvalid.
            errorMessage = ResolveSourceErrorMessage(validator.ResultType);

            return validator.IsValid;
        }

        /// <summary>
        /// A blank name is InvalidPath. With a locator, a null stream is InvalidPath and an
        /// unparsable one falls through to InvalidContent. Without a locator the name is treated as
        /// a file path.
        /// </summary>
        private static ValidationDescriptor ValidateResource(ResourceLocator? resourceLocator, string resourceName)
        {
            if (string.IsNullOrWhiteSpace(resourceName))
            {
                return new ValidationDescriptor(ResultType.InvalidPath, false);
            }

            if (resourceLocator != null)
            {
                using var stream = resourceLocator.GetResource(new ResourceInfo(resourceName, ResourceType.Other)).Value;
                if (stream is null)
                {
                    return new ValidationDescriptor(ResultType.InvalidPath, false);
                }

                if (ValidateStream(stream))
                {
                    return new ValidationDescriptor(ResultType.NoError, true);
                }
            }
            else
            {
                return ValidateFile(resourceName);
            }

            return new ValidationDescriptor(ResultType.InvalidContent, false);
        }

        private static ValidationDescriptor ValidateFile(string path)
        {
            // A relative path resolves against the process's current directory.
            var fi = new FileInfo(path);
            if (!fi.Exists)
            {
                return new ValidationDescriptor(ResultType.InvalidPath, false);
            }

            using var stream = fi.OpenRead();
            if (ValidateStream(stream))
            {
                return new ValidationDescriptor(ResultType.NoError, true);
            }

            return new ValidationDescriptor(ResultType.InvalidContent, false);
        }

        /// <summary>
        /// Any exception during parsing, including read errors, counts as invalid content. Parsing
        /// consumes the stream.
        /// </summary>
        private static bool ValidateStream(Stream stream)
        {
            try
            {
                JsonDocument.Parse(stream);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// An empty string fails to parse, so it yields InvalidContent.
        /// </summary>
        private static ValidationDescriptor ValidateData(string data)
        {
            try
            {
                JsonDocument.Parse(data);
            }
            catch
            {
                return new ValidationDescriptor(ResultType.InvalidContent, false);
            }

            return new ValidationDescriptor(ResultType.NoError, true);
        }

        private static bool ValidateSourceData(string data, out string errorMessage)
        {
            // Starts empty so a successful check leaves no message.
            errorMessage = string.Empty;
            var descriptor = ValidateData(data);
            if (!descriptor.IsValid)
            {
                errorMessage = ResolveSourceErrorMessage(descriptor.ResultType);
                return false;
            }

            return true;
        }

        /// <summary>
        /// NoError maps to an empty string.
        /// </summary>
        private static string ResolveSourceErrorMessage(ResultType resultType)
        {
            switch (resultType)
            {
                case ResultType.InvalidContent:
                    return DataSource.InvalidJson;
                case ResultType.InvalidPath:
                    return CommonResources.JsonDataPathInvalid;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Accepts only inline data, locator resources or files, never URLs. Failures map to
        /// schema-specific messages.
        /// </summary>
        internal static class SchemaValidator
        {
            internal static bool ValidateSchemaResourceFile(ResourceLocator? resourceLocator, string resourceName, out string errorMessage)
            {
                var validator = ValidateResource(resourceLocator, resourceName);
                errorMessage = ResolveSchemaErrorMessage(validator.ResultType);

                return validator.IsValid;
            }

            /// <summary>
            /// For example, "{" fails to parse, giving InvalidContent and so
            /// InvalidJsonSchemaErrorMessage.
            /// </summary>
            internal static bool ValidateSchemaData(string data, out string errorMessage)
            {
                errorMessage = string.Empty;
                var descriptor = ValidateData(data);
                if (!descriptor.IsValid)
                {
                    errorMessage = ResolveSchemaErrorMessage(descriptor.ResultType);
                    return false;
                }

                return true;
            }

            private static string ResolveSchemaErrorMessage(ResultType resultType)
            {
                switch (resultType)
                {
                    case ResultType.InvalidContent:
                        return DataSource.InvalidJsonSchemaErrorMessage;
                    case ResultType.InvalidPath:
                        return DataSource.InvalidJsonSchemaPath;
                    default:
                        return string.Empty;
                }
            }
        }
    }
}
