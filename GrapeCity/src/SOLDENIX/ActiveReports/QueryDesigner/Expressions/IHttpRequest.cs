/*
 * Extends the shared message shape with request-only data: the method, URL, query string, content
 * type and an input stream.
 */
using System;
using System.Collections.Specialized;
using System.IO;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal interface IHttpRequest : IHttpMessage
	{
        string HttpMethod { get; }
        Uri Url { get; }
		NameValueCollection QueryString { get; }
		string ContentType { get; }
		Stream InputStream { get; }
	}
}
