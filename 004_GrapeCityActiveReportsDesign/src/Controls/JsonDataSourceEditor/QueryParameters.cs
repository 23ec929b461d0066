/*
 * Holds the URI, method, body, inline data and headers of one JSON query. Each constructor chains
 * to the dictionary-based one, which stands in an empty dictionary for null headers.
 */
#nullable disable
using System.Collections.Generic;
using System.Text.Json;

namespace GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor;

internal struct QueryParameters
{
	public string Uri
	{
		get;
	}

	public string Body
	{
		get;
	}

	public string Method
	{
		get;
	}

	public string Data { get;  }
	
	public Dictionary<string, string> Headers
	{
		get;
	}

	/// <summary>
	/// The headers string is a JSON object of names to values, and a null or empty string yields no
	/// headers.
	/// </summary>
	public QueryParameters(string uri, string method = null, string headers = null, string body = null, string data = null) 
		: this(uri, method, string.IsNullOrEmpty(headers) ? new Dictionary<string, string>() : JsonSerializer.Deserialize<Dictionary<string,string>>(headers), body, data)
	{

	}

	/// <summary>
	/// Covers queries over inline data, with no URI and an empty method and body.
	/// </summary>
	public QueryParameters(string data) : this(uri: null, method: string.Empty, headers: new Dictionary<string, string>(), body: string.Empty, data:data)
	{
		Data = data;
	}

	public QueryParameters(string uri, string method = null, Dictionary<string, string> headers = null,  string body = null, string data = null)
	{
		Uri = uri;
		Body = body;
		Method = method;
		Headers =  headers ?? new Dictionary<string, string>();
		Data = data;
	}
}
