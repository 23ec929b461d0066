/*
 * Maps report items to generated bookmark strings, unwrapping custom report item adapters so an
 * adapter and its original share one entry.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Uses a separate counter to generate unique bookmarks for each report item.
	/// </summary>
	internal sealed class BookmarkTable
	{
		public string GetOrCreateBookmark(object item)
		{
			item = GetBookmarkTarget(item);

			var a = GetBookmark(item);
			if (!string.IsNullOrEmpty(a))
				return a;

			// The counter starts at 1234 and increments before use, so the first bookmark is
			// "__toc-1235".
			_lastId ++;
			a = "__toc-" + _lastId.ToString();
			bookmarkMap.Add(item, a);
			return a;
		}

		public string GetBookmark(object item)
		{
			item = GetBookmarkTarget(item);
			// Returns null when no bookmark exists for the item.
			bookmarkMap.TryGetValue(item, out var bookmark);
			return bookmark;
		}

		private static object GetBookmarkTarget(object item)
		{
			if (!(item is ICustomReportItemAdapter adapter))
				return item;
			return adapter.OriginalReportItem;
		}

		private int _lastId = 1234;
		internal readonly IDictionary<object, string> bookmarkMap = new Dictionary<object, string>();
	}
}
