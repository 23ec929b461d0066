/*
 * Chooses how a report or JSON data source is located and wraps the chosen locator in a
 * ReportResolver or JsonResolver. Prefixed strings go through FindUriResolver, which tests file:,
 * res: and link: in that order, ignoring case, and fails for anything else, including null.
 * Resource lookups use the page's assembly, then the current HTTP handler's, then this library's
 * own.
 */
namespace GrapeCity.ActiveReports.Web.Internal
{
	using System;
	using System.Reflection;
	using System.Web;

	internal static class ResolverFactory
	{
		public static bool TryCreateJsonResolver(WebViewer webViewer, string jsonUri, out JsonResolver resolver)
		{
			resolver = null;
			// Special strings, as UriStringExtensions defines them, go through the prefix dispatch
			// and fail when no known prefix starts them.
			if (UriStringExtensions.IsSpecialUriString(jsonUri))
			{
				Assembly assembly = (webViewer.Page?.GetType().Assembly);
				if (assembly == null)
				{
					assembly = (HttpContext.Current?.Handler?.GetType().Assembly);
				}
				if (FindUriResolver(jsonUri, null, assembly, out var uriResolver))
				{
					resolver = new JsonResolver(uriResolver);
				}
			}
			else
			{
				if (!Uri.IsWellFormedUriString(jsonUri, UriKind.RelativeOrAbsolute))
				{
					return false;
				}
				// An absolute URL becomes a file resource when UriStringExtensions sees a file
				// path, otherwise a link.
				if (Uri.IsWellFormedUriString(jsonUri, UriKind.Absolute))
				{
					ResourceLocator2 uriResolver2 = (UriStringExtensions.IsFilePath(jsonUri) ? ((ResourceLocator2)CreateFileResource(jsonUri)) : ((ResourceLocator2)CreateLinkResource(jsonUri)));
					resolver = new JsonResolver(uriResolver2);
				}
				else
				{
					// A relative string is tried as a file under the application root and falls
					// back to a link when no such file exists.
					FileResource fileResource = CreateFileResource(jsonUri);
					if (fileResource.IsFileExist())
					{
						resolver = new JsonResolver(fileResource);
					}
					else
					{
						ResourceLocator2 uriResolver3 = CreateLinkResource(jsonUri);
						resolver = new JsonResolver(uriResolver3);
					}
				}
			}
			return resolver != null;
		}

		public static bool TryCreateReportResolver(WebViewer webViewer, out ReportResolver resolver)
		{
			resolver = null;
			string reportName = webViewer.ReportName;
			string reportsFolder = webViewer.ReportsFolder;
			Assembly assembly = (webViewer.Page?.GetType().Assembly);
			if (assembly == null)
			{
				assembly = (HttpContext.Current?.Handler?.GetType().Assembly);
			}
			// The reports folder only affects file: names; resource and link names ignore it.
			if (FindUriResolver(reportName, reportsFolder, assembly, out var uriResolver))
			{
				resolver = new ReportResolver(uriResolver);
			}
			return resolver != null;
		}

		private static bool FindUriResolver(string uriString, string reportsFolder, Assembly resolvingAssemblyForResources, out ResourceLocator2 uriResolver)
		{
			if (IsFilePath(uriString))
			{
				uriResolver = new FileResource(uriString, reportsFolder);
				return true;
			}
			if (IsResourcePath(uriString))
			{
				uriResolver = new AssemblyResource(uriString, resolvingAssemblyForResources ?? typeof(ResolverFactory).Assembly);
				return true;
			}
			if (IsLinkPath(uriString))
			{
				uriResolver = new LinkResource(uriString);
				return true;
			}
			uriResolver = null;
			return false;
		}

		private static FileResource CreateFileResource(string jsonUri)
		{
			// Adding the prefix lets CleanPath strip it again, and the null root selects the
			// application root.
			return new FileResource("file:" + jsonUri, null);
		}

		private static LinkResource CreateLinkResource(string jsonUri)
		{
			return new LinkResource("link:" + jsonUri);
		}

		private static bool IsFilePath(string uri)
		{
			return uri?.StartsWith("file:", StringComparison.InvariantCultureIgnoreCase) ?? false;
		}

		private static bool IsResourcePath(string uri)
		{
			return uri?.StartsWith("res:", StringComparison.InvariantCultureIgnoreCase) ?? false;
		}

		private static bool IsLinkPath(string uri)
		{
			return uri?.StartsWith("link:", StringComparison.InvariantCultureIgnoreCase) ?? false;
		}
	}
}
