/*
 * Copies each source key's value into the target, overwriting matching keys and keeping other
 * target keys. Copying a collection onto itself returns early.
 */
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
	static class NameValueCollectionExtension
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
