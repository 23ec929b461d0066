/*
 * Builds query parameters from a URI, method, headers, body and data. Headers may be a JSON object
 * string or a dictionary, and Headers is never left null.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor
{
	internal partial struct QueryParameters
	{
		public Dictionary<string, string> Headers { get; }

		public QueryParameters(
			string uri,
			string method = null,
			string jsonHeaders = null,
			string body = null,
			string data = null)
			: this(uri, method,
				  string.IsNullOrEmpty(jsonHeaders) ? new Dictionary<string, string>() :
				  JsonSerializer.Deserialize<Dictionary<string, string>>(jsonHeaders), body, data)
		{
		}

		/// <summary>
		/// Builds data-only parameters: URI null, method and body empty, no headers.
		/// </summary>
		public QueryParameters(string data)
			: this(null, string.Empty, new Dictionary<string, string>(), string.Empty, data)
		{
			Data = data;
		}

		public QueryParameters(
			string uri,
			string method = null,
			Dictionary<string, string> headers = null,
			string body = null,
			string data = null)
		{
			Uri = uri;
			Body = body;
			Method = method;
			Headers = headers ?? new Dictionary<string, string>();
			Data = data;
		}
	}
}
