/*
 * Wraps a writable stream-buffer entry in an HtmlStream whose Uri is the entry name, taken as
 * relative or absolute.
 */
using GrapeCity.ActiveReports.Core.Export.Html.Page;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
using System;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	internal static class StreamExtensions
	{
		public static HtmlStream GetStream(this IStreamBuffer buffer, string name)
		{
			var uri = new Uri(name, UriKind.RelativeOrAbsolute);
			return new HtmlStream(buffer.OpenWrite(name), uri);
		}
	}
}
