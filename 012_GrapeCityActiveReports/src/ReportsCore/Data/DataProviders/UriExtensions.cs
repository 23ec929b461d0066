/*
 * Gives an absolute URI's local path, or null for a relative URI.
 */
using System;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
  internal static class UriExtensions
  {
    public static string GetLocalPath(this Uri uri)
    {
      if (!uri.IsAbsoluteUri)
        return null;
      return uri.LocalPath;
    }
  }
}
