/*
 * Lets the XML provider accept a connection string. When the resource locator has an absolute base
 * URI, the data and stylesheet URIs in the string are checked by PathValidator against that base
 * path and swapped only on success. The single shared instance is created through a private
 * constructor.
 */
using System.Data.Common;
using GrapeCity.ActiveReports.Internal;
using DataProvider = GrapeCity.BI.Data.DataProviders;
using DocumentModel = GrapeCity.ActiveReports.Core.Rendering.Data;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
    /// <summary>
    /// IDbConnectionAdapter for XML data provider.
    /// </summary>
    internal sealed class XmlDbConnectionAdapter : TextDbConnectionAdapter
    {
        /// <summary>
        /// Singleton-like static instance of the XmlDbConnectionAdapter object.
        /// </summary>
        public static readonly XmlDbConnectionAdapter Instance = new XmlDbConnectionAdapter();

        private XmlDbConnectionAdapter()
        { }

        /// <inheritdoc />
        public override bool IsSetConnectionStringSupported { get; } = true;

        /// <inheritdoc />
        public override void SetConnectionString(DbConnection connection, string connectionString, DocumentModel.DbConnectionAdapterContext context)
        {
            // A missing or relative base URI yields null here, since GetLocalPath only returns a
            // path for absolute URIs, so the string is then assigned unchanged.
            var baseLocalPath = context.ResourceLocator?.BaseUri?.GetLocalPath();
            if (!string.IsNullOrEmpty(baseLocalPath))
            {
                var connSettings = DataProvider.Xml.XmlConnectionString.FromString(connectionString);

                // Any result other than Ok leaves the original Uri in place.
                if (PathValidator.ValidatePath(baseLocalPath, connSettings.Uri, out string validatedUri) == PathValidator.ValidationResult.Ok)
                    connSettings.Uri = validatedUri;

                if (PathValidator.ValidatePath(baseLocalPath, connSettings.XsltUri, out string styleSheetUri) == PathValidator.ValidationResult.Ok)
                    connSettings.XsltUri = styleSheetUri;

                // The changes are made on connSettings alone, so the string is rebuilt from it
                // before being assigned.
                connectionString = connSettings.ToString();
            }
            connection.ConnectionString = connectionString;
        }
    }
}
