/*
 * Passes pages to the collection in the order they were given, holding back each one until all of
 * its pending fix-ups are released. OutputPage records the order and sends a page at once only if
 * it is next in line and has no open fix-ups. AddFixUp and RemoveFixUp keep a count for each page;
 * releasing the last fix-up of the page at the output position sends it and the ready pages after
 * it. Flush sends every remaining page whatever its count. PageAdded fires just before each page
 * is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using Page = GrapeCity.ActiveReports.Document.Section.Page;

namespace GrapeCity.ActiveReports.Internal
{
	internal class PageOutputManager : IDisposable
	{
		private int _outputIndex;
		private readonly IPagesCollection<Page> _pages;
		private List<Guid> _pageList;
		private Dictionary<Guid, int> _pageFixUpCounts;

		public delegate void PageAddedHandler(Page page);

		public event PageAddedHandler PageAdded;

		public PageOutputManager(IPagesCollection<Page> pages)
		{
			_pages = pages;
			_pageList = new List<Guid>();
			_pageFixUpCounts = new Dictionary<Guid, int>();
			_outputIndex = 0;
		}

		public void OutputPage(Page page)
		{
			_pageList.Add(page.Identifier);
			// Example: page A is output while it still has a fix-up, so _outputIndex stays 0. Page
			// B then lands at index 1, which is not 0, so B waits behind A.
			if (_outputIndex == _pageList.IndexOf(page.Identifier))
			{
				if (ReadyToOutput(page))
				{
					AddPageToDocument(page);
				}
			}
		}

		public void AddFixUp(Page page)
		{
			if (page == null)
			{
				return;
			}
			// Counts nest: two AddFixUp calls require two RemoveFixUp calls before the page counts
			// as ready.
			_pageFixUpCounts[page.Identifier] = _pageFixUpCounts.ContainsKey(page.Identifier) ? _pageFixUpCounts[page.Identifier] + 1 : 1;
		}

		public void RemoveFixUp(Page page)
		{
			if (page == null)
			{
				return;
			}
			// The indexer throws if the page never had a fix-up, so each RemoveFixUp must follow a
			// matching AddFixUp.
			if (_pageFixUpCounts[page.Identifier] == 1)
			{
				if (_pageList.Contains(page.Identifier) == false)
				{
					return;
				}
				// Pages not yet passed to OutputPage, and pages queued after the output position,
				// return here and keep a count of one.
				if (_pageList.IndexOf(page.Identifier) > _outputIndex)
				{
					return;
				}
				_pageFixUpCounts.Remove(page.Identifier);
				int index = _pageList.IndexOf(page.Identifier);
				// Below _outputIndex means the page was already sent, so only its entry is
				// removed.
				if (index < _outputIndex)
				{
					return;
				}
				// Example: the list is [A,B,C] with _outputIndex 0; A's last fix-up is released, B
				// has none and C has one. A and B are sent, the loop stops at C, and _outputIndex
				// ends at 2.
				for (int i = index; i < _pageList.Count; i++)
				{
					Page nextPage = _pages.GetPageByIdentifier(_pageList[i]);
					if (!ReadyToOutput(nextPage))
					{
						break;
					}
					AddPageToDocument(nextPage);
				}
			}
			else
			{
				_pageFixUpCounts[page.Identifier] = _pageFixUpCounts[page.Identifier] - 1;
			}
		}

		public void Flush()
		{
			// Flush ignores fix-up counts and does not advance _outputIndex or clear any entries.
			for (int i = _outputIndex; i < _pageList.Count; i++)
			{
				Page page = _pages.GetPageByIdentifier(_pageList[i]);
				if (PageAdded != null)
				{
					PageAdded(page);
				}
				_pages.Add(page);
			}
		}

		private void AddPageToDocument(Page page)
		{
			if (PageAdded != null)
			{
				PageAdded(page);
			}
			_pages.Add(page);
			// _outputIndex is both the count of pages sent through this method and the position in
			// _pageList of the next page to send.
			_outputIndex++;
		}

		private bool ReadyToOutput(Page page)
		{
			return _pageFixUpCounts.ContainsKey(page.Identifier) == false;
		}
		/// <summary>
		/// This counts every page passed to OutputPage, whether sent yet or not.
		/// </summary>
		internal int PageCount => _pageList.Count;
		#region IDisposable Members

		/// <summary>
		/// Dispose the instance of the <see cref="PageOutputManager"/> class.
		/// </summary>
		public void Dispose()
		{
			// After Dispose both fields are null, so any later call that uses them throws
			// NullReferenceException.
			if (_pageList != null)
			{
				_pageList.Clear();
				_pageList = null;
			}
			if (_pageFixUpCounts != null)
			{
				_pageFixUpCounts.Clear();
				if (_pageFixUpCounts is IDisposable)
				{
					((IDisposable)_pageFixUpCounts).Dispose();
				}
				_pageFixUpCounts = null;
			}
		}
		#endregion IDisposable Members
	}
}
