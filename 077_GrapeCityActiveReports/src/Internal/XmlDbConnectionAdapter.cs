/*
 * XML connection adapter that, unlike its base, accepts connection strings. When the report's
 * resource locator has an absolute base URI, it resolves the data and XSLT paths against that
 * location before storing the string on the connection. UriExtensions supplies the local-path
 * lookup this needs.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Data.Common;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.BI.Data.DataProviders.Xml;

namespace GrapeCity.ActiveReports.Internal
{
	internal sealed class XmlDbConnectionAdapter : DefaultDbConnectionAdapter
	{
		public static readonly XmlDbConnectionAdapter Instance = new XmlDbConnectionAdapter();

		private XmlDbConnectionAdapter()
		{
		}

		/// <inheritdoc />
		public override bool IsSetConnectionStringSupported => true;

		/// <inheritdoc />
		[SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "We supposed that Tenant will dispose them.")]
		public override void SetConnectionString(DbConnection connection, string connectionString, Core.Rendering.Data.DbConnectionAdapterContext context)
		{
			// Gives null when there is no locator, no base URI, or a relative base URI; each of
			// these skips path resolution.
			var basePath = context.ResourceLocator?.BaseUri?.GetLocalPath();

			if (!string.IsNullOrEmpty(basePath))
			{
				var xmlConnectionString = XmlConnectionString.FromString(connectionString);

				// Each path is replaced only when validation succeeds; on any other result the
				// path stays as written.
				if (PathValidator.ValidatePath(basePath, xmlConnectionString.Uri, out var uri) == PathValidator.ValidationResult.Success)
					xmlConnectionString.Uri = uri;

				if (PathValidator.ValidatePath(basePath, xmlConnectionString.XsltUri, out var xsltUri) == PathValidator.ValidationResult.Success)
					xmlConnectionString.XsltUri = xsltUri;

				connectionString = xmlConnectionString.ToString();
			}

			// Without a usable base path, the incoming string is stored unchanged.
			connection.ConnectionString = connectionString;
		}
	}

	internal static class UriExtensions
	{
		public static string GetLocalPath(this Uri uri)
		{
			// Returns null for relative URIs because Uri.LocalPath throws on them.
			if (!uri.IsAbsoluteUri)
				return null;

			return uri.LocalPath;
		}
	}
}
