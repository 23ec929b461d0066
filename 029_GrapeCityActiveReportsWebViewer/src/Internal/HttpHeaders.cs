namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
  using System;

  internal class HttpHeaders
  {
    /// <summary>
    /// https://tools.ietf.org/html/rfc5987
    /// filename = RFC8187_encoding
    /// Characters without explicit definition are to be percent-encoded
    /// </summary>
    public static string CreateContentDispositionHeader(string fileName, string disposition)
    {
      // The same percent-encoded name fills both parameters, so "a b.pdf" becomes "a%20b.pdf".
      string encodedFileName = Uri.EscapeDataString(fileName);
      return $"{disposition}; filename=\"{encodedFileName}\";filename*=UTF-8''{encodedFileName}";
    }
  }
}
