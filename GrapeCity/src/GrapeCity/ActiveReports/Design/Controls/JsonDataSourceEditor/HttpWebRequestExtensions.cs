using System;
using System.Globalization;
using System.Net;

namespace GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor
{
	/// <summary>
	/// Sets a request header the user typed in the JSON connection editor. Headers that HttpWebRequest keeps as
	/// properties (and refuses in its Headers collection) go to those properties. Written from its callers (the JSON
	/// validator's test request); declared in no file of the tree.
	/// </summary>
	internal static class HttpWebRequestExtensions
	{
		internal static void SetHeader(this HttpWebRequest request, string name, string value)
		{
			switch (name?.Trim().ToLowerInvariant())
			{
				case "accept":
					request.Accept = value;
					break;
				case "content-type":
					request.ContentType = value;
					break;
				case "user-agent":
					request.UserAgent = value;
					break;
				case "referer":
					request.Referer = value;
					break;
				case "expect":
					request.Expect = value;
					break;
				case "host":
					request.Host = value;
					break;
				case "date":
					request.Date = DateTime.Parse(value, CultureInfo.InvariantCulture);
					break;
				case "if-modified-since":
					request.IfModifiedSince = DateTime.Parse(value, CultureInfo.InvariantCulture);
					break;
				case "content-length":
					request.ContentLength = long.Parse(value, CultureInfo.InvariantCulture);
					break;
				default:
					request.Headers[name] = value;
					break;
			}
		}
	}
}
