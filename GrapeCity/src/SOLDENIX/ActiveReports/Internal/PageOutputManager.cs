/*
 * Holds finished pages until their pending fix-ups are cleared and adds them to the page
 * collection in the order they were output. OutputPage records identifiers in arrival order, and
 * _outputIndex marks the first recorded page not yet added. AddFixUp and RemoveFixUp count
 * outstanding fix-ups per page. Clearing the last fix-up releases that page and the ready pages
 * after it. Flush adds every page still held, ready or not, raising PageAdded before each add.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Section;
using Page = GrapeCity.ActiveReports.Document.Section.Page;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// 出力するページの順序を保証するために使用するクラスです。
	/// </summary>
	internal class PageOutputManager : IDisposable
	{
		public delegate void PageAddedHandler(Page a);
		private int _outputIndex = 0;
		private readonly GrapeCity.ActiveReports.Core.Document.IPagesCollection<Page> _pages;
		private List<Guid> _pageList = new List<Guid>();
		private Dictionary<Guid, int> _pageFixUpCounts = new Dictionary<Guid, int>();
		public event PageAddedHandler PageAdded;

		public PageOutputManager(IPagesCollection<Page> a)
		{
			_pages = a;
			_pageList = new List<Guid>();
			_pageFixUpCounts = new Dictionary<Guid, int>();
			_outputIndex = 0;
		}

		public void OutputPage(Page a)
		{
			_pageList.Add(a.Identifier);

			// A page arriving while an earlier one is still held is only queued. For example, with
			// A blocked at position 0, B lands at position 1 and waits.
			if (_outputIndex != _pageList.IndexOf(a.Identifier))
			{
				return;
			}

			if (ReadyToOutput(a))
			{
				AddPageToDocument(a);
			}
		}

		public void AddFixUp(Page a)
		{
			if (a == null)
			{
				return;
			}

			// The count starts at 1 and rises with each AddFixUp for the same page.
			_pageFixUpCounts[a.Identifier] = _pageFixUpCounts.ContainsKey(a.Identifier) ? _pageFixUpCounts[a.Identifier] + 1 : 1;
		}

		public void RemoveFixUp(Page a)
		{
			if (a == null)
			{
				return;
			}

			// Requires an earlier AddFixUp for this page, since the dictionary indexer throws for
			// a missing key.
			if (_pageFixUpCounts[a.Identifier] == 1)
			{
				if (!_pageList.Contains(a.Identifier))
				{
					return;
				}

				// A page never output, or queued behind the next page due, keeps its final count
				// and stays blocked.
				if (_pageList.IndexOf(a.Identifier) > _outputIndex)
				{
					return;
				}

				_pageFixUpCounts.Remove(a.Identifier);
				var start = _pageList.IndexOf(a.Identifier);
				if (start >= _outputIndex)
				{
					// Adds pages forward from the released one until a page still has fix-ups.
					// With [A, B, C], A released and B blocked, only A is added.
					for (var ptr = start; ptr < _pageList.Count; ptr++)
					{
						var page = _pages.GetPageByIdentifier(_pageList[ptr]);
						if (!ReadyToOutput(page))
						{
							return;
						}
						AddPageToDocument(page);
					}
				}
			}
			else
			{
				_pageFixUpCounts[a.Identifier]--;
			}
		}

		public void Flush()
		{
			for (var i = _outputIndex; i < _pageList.Count; i++)
			{
				var page = _pages.GetPageByIdentifier(_pageList[i]);

				PageAdded?.Invoke(page);

				_pages.Add(page);
			}
		}

		private void AddPageToDocument(Page a)
		{
			PageAdded?.Invoke(a);

			_pages.Add(a);
			++_outputIndex;
		}

		private bool ReadyToOutput(Page a)
		{
			// A page is ready only when it has no entry, and entries are removed only when the
			// last fix-up clears.
			return !_pageFixUpCounts.ContainsKey(a.Identifier);
		}

		internal int PageCount => _pageList.Count;

		public void Dispose()
		{
			if(_pageList != null)
			{
				_pageList.Clear();
				_pageList = null;
			}
			if(_pageFixUpCounts != null)
			{
				_pageFixUpCounts.Clear();
				if(_pageFixUpCounts is IDisposable)
					((IDisposable)_pageFixUpCounts).Dispose();
				_pageFixUpCounts = null;
			}
		}
	}
}
