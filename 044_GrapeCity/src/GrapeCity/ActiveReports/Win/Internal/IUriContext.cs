using System;
using System.IO;
using System.Text;

namespace GrapeCity.ActiveReports.Win.Internal
{
    internal interface IContentProvider
    {
        /// <summary>
        /// Check Redirect on the response before opening it; a non-null value names the Uri to load
        /// instead.
        /// </summary>
        IContentResponse GetContent(Uri uri);
    }

    internal interface IContentResponse
    {
        Stream Open();

        Encoding Encoding { get; }

        string MimeType { get; }

        /// <summary>
        /// Provide generic way to notify loader to redirect. If NULL then no redirect (default)
        /// </summary>
        Uri Redirect { get; }
    }
}
