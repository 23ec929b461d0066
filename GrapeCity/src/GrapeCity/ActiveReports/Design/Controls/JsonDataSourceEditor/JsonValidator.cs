/*
 * Checks whether a JSON data source is usable and reports the outcome through callbacks. Inline
 * data is parsed directly. Otherwise the Uri is classified: a file or relative path is read
 * through the optional resource locator or the file system, an http or https address is requested
 * over the network, and any other scheme is rejected. The synchronous entry point can defer the
 * web check through a shared LazyAction or block until it completes. The asynchronous entry point
 * also returns the result as a bool.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Threading;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Win.Tools;

namespace GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor
{
    /// <summary>
    /// Provides assistance in validating the json data source.
    /// </summary>
    internal static class JsonValidator
    {
        /// <summary>
        /// Value in milliseconds (30 seconds). It is used both as the request's own timeout and as
        /// the delay that the response task is raced against.
        /// </summary>
        private const int Timeout = 30000;

        /// <summary>
        /// Validates the query for a json data source. 
        /// </summary>
        /// <param name="parameters">The data structure for sending parameters to the server.</param>
        /// <param name="onError">The action executed if validation fails.</param>
        /// <param name="onSuccess">The action executed if validation is success.</param>
        /// <param name="resourceLocator">The resource locator.</param>
        /// <param name="runAsync">Create thread or not.</param>
        public static void ValidateQuery(QueryParameters parameters, Action<string> onError, Action onSuccess = null, ResourceLocator resourceLocator = null, bool runAsync = true)
        {
            // Inline Data takes precedence, so Uri, Method, Headers and Body are ignored whenever
            // Data is non-empty.
            if (!string.IsNullOrEmpty(parameters.Data))
            {
                if (ValidateData(parameters.Data))
                    onSuccess?.Invoke();
                else
                    onError(DataSourceSmartPanel.InvalidJson);
                return;
            }

            if (!Uri.TryCreate(parameters.Uri, UriKind.Absolute, out Uri uri) || uri.IsFile)
            {
                if (ValidateResource(resourceLocator, uri == null ? parameters.Uri : uri.LocalPath, out string message))
                    onSuccess?.Invoke();
                else
                    onError(message);
            }
            else if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
            {
                // The dispatcher is captured on the calling thread so that callbacks raised later
                // from a pool thread are marshalled back to it.
                var dispatcher = Dispatcher.CurrentDispatcher;
                // With runAsync false, no dispatcher is passed, so callbacks run on the Task.Run
                // thread while the caller blocks on Wait.
                if (runAsync)
                    _uriValidator.Execute(() => ValidateWebQueryAsync(uri, parameters, dispatcher, onError, onSuccess));
                else
                    Task.Run(() => ValidateWebQueryAsync(uri, parameters, null, onError, onSuccess)).Wait();
            }
            else
                onError(CommonResources.JsonDataPathInvalid);
        }

        /// <summary>
        /// Async validation of the query for a json data source. 
        /// </summary>
        /// <param name="parameters">The data structure for sending parameters to the server.</param>
        /// <param name="onError">The action executed if validation fails.</param>
        /// <param name="onSuccess">The action executed if validation is success.</param>
        /// <param name="resourceLocator">The resource locator.</param>
        public static async Task<bool> ValidateQueryAsync(QueryParameters parameters, Action<string> onError, Action onSuccess = null, ResourceLocator resourceLocator = null)
        {
            if (!string.IsNullOrEmpty(parameters.Data))
            {
                if (ValidateData(parameters.Data))
                {
                    onSuccess?.Invoke();
                    return true;
                }
                else
                {
                    onError(DataSourceSmartPanel.InvalidJson);
                }
            }
            else if (Uri.TryCreate(parameters.Uri, UriKind.Absolute, out Uri uri) && !uri.IsFile)
            {
                if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                {
                    // This is awaited directly rather than deferred, so the result can be returned
                    // to the caller.
                    return await ValidateWebQueryAsync(uri, parameters, Dispatcher.CurrentDispatcher, onError, onSuccess);
                }
                else
                {
                    onError(CommonResources.JsonDataPathInvalid);
                }
            }
            else
            {
                if (ValidateResource(resourceLocator, uri == null ? parameters.Uri : uri.LocalPath, out string message))
                {
                    onSuccess?.Invoke();
                    return true;
                }
                else
                {
                    onError(message);
                }
            }

            // Reached after every path that called onError.
            return false;
        }

        /// <summary>
        /// Success means only that a response arrived within the timeout. The response body is
        /// disposed unread and is not parsed as JSON. Every callback goes through the dispatcher
        /// when one is given.
        /// </summary>
        private static async Task<bool> ValidateWebQueryAsync(Uri url, QueryParameters parameters, Dispatcher dispatcher, Action<string> onError, Action onSuccess = null)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = Timeout;
                // The request's default method is kept when Method is null or empty.
                if (!string.IsNullOrEmpty(parameters.Method))
                    request.Method = parameters.Method;
                foreach (var header in parameters.Headers)
                    request.SetHeader(header.Key, header.Value);
                // A body is sent only for POST, compared case-insensitively, and only when it is
                // non-empty. It is encoded as UTF-8.
                if ((string.Equals(request.Method, "POST", StringComparison.InvariantCultureIgnoreCase)) && !string.IsNullOrEmpty(parameters.Body))
                {
                    var bytes = Encoding.UTF8.GetBytes(parameters.Body);
                    using (var stream = request.GetRequestStream())
                        await stream.WriteAsync(bytes, 0, bytes.Length);
                }
                var responseTask = GetResponseAsync(request);
                // ConfigureAwait(false) lets the continuation run off the UI thread, which is why
                // the callbacks below are marshalled through the dispatcher.
                var finishedTask = await Task.WhenAny(responseTask, Task.Delay(Timeout)).ConfigureAwait(false);
                // If the delay wins the race, a timeout is reported and the response task is left
                // running.
                if (!ReferenceEquals(finishedTask, responseTask))
                {
                    if (dispatcher != null)
                        dispatcher.Invoke(() => onError(CommonResources.RequestTimedOut));
                    else
                        onError(CommonResources.RequestTimedOut);
                    return false;
                }
                // WhenAny does not throw when the response task faults, so the failure is detected
                // through Exception. Every such failure is reported with the same invalid-path
                // message.
                if (responseTask.Exception != null)
                {
                    if (dispatcher != null)
                        dispatcher.Invoke(() => onError(CommonResources.JsonDataPathInvalid));
                    else
                        onError(CommonResources.JsonDataPathInvalid);
                    return false;
                }
                if (onSuccess != null)
                {
                    if (dispatcher != null)
                        dispatcher.Invoke(onSuccess);
                    else
                        onSuccess();
                }
                return true;
            }
            catch (Exception e)
            {
                // The exception message is shown with the inner exception's message appended on a
                // new line, when there is one.
                var message = e.InnerException == null ? e.Message : e.Message + Environment.NewLine + e.InnerException.Message;
                if (dispatcher != null)
                    dispatcher.Invoke(() => onError(message));
                else
                    onError(message);
                return false;
            }
        }

        /// <summary>
        /// Awaits the response only to confirm that one arrives, then disposes it immediately.
        /// </summary>
        private static async Task GetResponseAsync(HttpWebRequest request)
        {
            using (await request.GetResponseAsync())
            { }
        }

        /// <summary>
        /// Reports failures through message. A missing path or resource gives the invalid-path
        /// message, and content that does not parse gives the invalid-JSON message. Without a
        /// locator, the path is read from the file system instead.
        /// </summary>
        private static bool ValidateResource(ResourceLocator resourceLocator, string path, out string message)
        {
            message = null;
            if (string.IsNullOrWhiteSpace(path))
            {
                message = CommonResources.JsonDataPathInvalid;
                return false;
            }
            if (resourceLocator != null)
            {
                // The resource is requested as a data file, and the stream it returns is disposed
                // at the end of the method.
                using var resource = resourceLocator.GetResource(new ResourceInfo(path, ResourceType.DataFile)).Value;
                if (resource == null)
                {
                    message = CommonResources.JsonDataPathInvalid;
                    return false;
                }
                if (ValidateStream(resource))
                    return true;
            }
            else
            {
                return ValidateFile(path, out message);
            }

            message = DataSourceSmartPanel.InvalidJson;
            return false;
        }

        private static bool ValidateFile(string path, out string message)
        {
            message = null;
            var file = new FileInfo(path);
            // A missing file is reported as an invalid path rather than invalid JSON.
            if (!file.Exists)
            {
                message = CommonResources.JsonDataPathInvalid;
                return false;
            }

            using (var stream = file.OpenRead())
            {
                if (ValidateStream(stream))
                    return true;
            }

            message = DataSourceSmartPanel.InvalidJson;
            return false;
        }

        /// <summary>
        /// Any exception thrown while parsing the stream counts as invalid JSON.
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
        /// Same rule as ValidateStream, applied to inline text.
        /// </summary>
        private static bool ValidateData(string data)
        {
            try
            {
                JsonDocument.Parse(data);
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Shared across every call to ValidateQuery. Its Execute method receives the web check
        /// whenever runAsync is true.
        /// </summary>
        private static LazyAction _uriValidator = new LazyAction();
    }
}
