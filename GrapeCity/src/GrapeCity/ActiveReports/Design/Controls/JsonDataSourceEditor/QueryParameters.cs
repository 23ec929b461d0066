using System.Collections.Generic;
using System.Text.Json;

namespace GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor
{
    /// <summary>
    /// Represents a data structure for sending parameters to the server.
    /// </summary>
    internal struct QueryParameters
    {
        /// <summary>
        /// Headers is a JSON object of string values, e.g. {"Accept":"application/json"}. Null or
        /// empty gives no headers; malformed JSON makes the constructor throw.
        /// </summary>
        public QueryParameters(string uri, string method = null, string headers = null, string body = null, string data = null) :
          this(
            uri,
            method,
            string.IsNullOrEmpty(headers) ? new Dictionary<string, string>() : JsonSerializer.Deserialize<Dictionary<string, string>>(headers), body, data)
        { }

        /// <summary>
        /// Used for inline JSON. Uri stays null, so validation uses Data only.
        /// </summary>
        public QueryParameters(string data)
            : this(null, string.Empty, new Dictionary<string, string>(), string.Empty, data)
        {
            Data = data;
        }

        public QueryParameters(string uri, string method = null, Dictionary<string, string> headers = null, string body = null, string data = null)
        {
            Uri = uri;
            Body = body;
            Method = method;
            // Headers is never null, so callers can enumerate it without a check.
            Headers = headers ?? new Dictionary<string, string>();
            Data = data;
        }

        /// <summary>
        /// Gets the uri of the json data source.
        /// </summary>
        public string Uri { get; }

        public string Body { get; }

        public string Method { get; }

        public string Data { get; }

        /// <summary>
        /// Gets the http headers of the json data source.
        /// </summary>
        public Dictionary<string, string> Headers { get; }
    }
}
