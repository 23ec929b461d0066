/*
 * Fetches a report from a URL given after a "link:" prefix; a malformed URL throws
 * ReportNotFoundException, otherwise the web response stream is returned.
 */
namespace GrapeCity.ActiveReports.Web.Internal
{
	using System;
	using System.IO;
	using System.Net;

	internal class LinkResource : ResourceLocator2
	{
		public override string FileName => Path.GetFileName(CleanPath);

		/// <summary>
		/// Keeps everything before the file name, including the trailing slash.
		/// </summary>
		public override string FolderName => CleanPath.Remove(CleanPath.Length - FileName.Length);

		public LinkResource(string link)
			: base("link:", link)
		{
		}

		public override Stream GetStream()
		{
			if (!Uri.IsWellFormedUriString(CleanPath, UriKind.RelativeOrAbsolute))
			{
				throw new ReportNotFoundException(CleanPath);
			}
			return WebRequest.Create(CleanPath).GetResponse().GetResponseStream();
		}
	}
}
