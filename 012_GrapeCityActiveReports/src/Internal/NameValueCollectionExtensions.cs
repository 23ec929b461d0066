/*
 * Copies every key of source into target, replacing existing values and keeping target's other
 * keys; passing the same collection does nothing.
 */
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Internal
{
  internal static class NameValueCollectionExtensions
  {
    public static void SetFrom(this NameValueCollection target, NameValueCollection source)
    {
      if (target == source)
      {
        return;
      }
      foreach (string key in source.Keys)
      {
        target[key] = source[key];
      }
    }
  }
}
