/*
 * Builds a Content-Disposition value with the file name percent-encoded in both parameters, e.g.
 * "a b.pdf" becomes filename="a%20b.pdf" and filename*=UTF-8''a%20b.pdf.
 */
using System;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal class ContentDispositionHelper
    {
        public static string CreateContentDispositionHeader(string fileName, string disposition)
        {
            var encodedFileName = Uri.EscapeDataString(fileName);
            return disposition + "; filename=\"" + encodedFileName + "\";" + "filename*=UTF-8''" + encodedFileName;
        }
    }
}
