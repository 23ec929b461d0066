/*
 * Implements text search and rectangle selection for a paged document whose pages come from
 * subclasses through GetPage. Find lazily walks pages from a start position, forward or backward,
 * then the text items on each page from the start item on, then the regex matches inside each
 * item. It keeps only results that lie strictly beyond the start in the search direction. Search
 * text is escaped into a literal regex, and newlines are stripped before matching, with match
 * ranges mapped back onto the original text. SelectItems replaces or extends CurrentSelection with
 * the items whose bounds intersect a frame.
 */
using GrapeCity.Viewer.Common.Model.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace GrapeCity.Viewer.Common.Model
{
	public abstract class BaseDocumentModelImpl : DocumentModel, IPageDocument
	{
		protected BaseDocumentModelImpl()
		{
		}

		/// <summary>
		/// Every search and selection step reads pages through this method, so pages are requested
		/// only as the lazy search reaches them.
		/// </summary>
		public abstract DocumentModel.IPage GetPage(int pageIndex);

		/// <summary>
		/// The query is built from lazy sequences, so a caller that takes only the first result
		/// stops paging once a match is found.
		/// </summary>
		public sealed override IEnumerable<SearchResult> Find(FindOptions options, SearchResult startFrom)
		{
			// The final where uses a strict comparison, so startFrom itself is excluded; searching
			// again from the last hit therefore moves on to the next one.
			return from pageStartPos in GetPagePositions(startFrom, options.SearchBackward)
				from textItem in GetTextItems(options, pageStartPos)
				from textRange in FindStringMatches(textItem, options)
				select SearchResult.Create(pageStartPos.PageIndex, textItem.ItemIndex, textRange, GetItemText(textItem), textItem.Bounds) into result
				where IsResultNextTo(result, startFrom, options.SearchBackward)
				select result;
		}

		/// <summary>
		/// A search result that points at a non-text item yields an empty string rather than an
		/// exception.
		/// </summary>
		public override string GetItemText(SearchResult result)
		{
			DocumentModel.TextItem textItem = GetPage(result.PageIndex).GetItem(result.ItemIndex) as DocumentModel.TextItem;
			if (textItem == null)
			{
				return string.Empty;
			}
			return GetItemText(textItem);
		}

		/// <summary>
		/// Each character is replaced one for one, so the string keeps its length and match ranges
		/// still line up with it.
		/// </summary>
		private static string GetItemText(DocumentModel.TextItem textItem)
		{
			return textItem.Text.Replace('\n', ' ').Replace('\r', ' ').Replace('\t', ' ');
		}

		public override void SelectItems(int pageIndex, Rect frame, bool append = true)
		{
			IEnumerable<DocumentModel.IPageItem> items = GetPage(pageIndex).GetItems().Where((DocumentModel.IPageItem i) => i.Bounds.IntersectsWith(frame));
			DocumentSelection selection;
			// Items are appended only to a non-empty selection on the same page; anything else
			// replaces the selection, which also avoids Append's exception on an empty selection.
			if (!CurrentSelection.IsEmpty && CurrentSelection.PageIndex == pageIndex && append)
			{
				selection = CurrentSelection.Append(items);
			}
			else
			{
				selection = new DocumentSelection(pageIndex, items);
			}
			CurrentSelection = selection;
		}

		/// <summary>
		/// Items are filtered by their ItemIndex, not their list position. A page-start position
		/// uses item 0 going forward and int.MaxValue going backward, so every text item on that
		/// page passes.
		/// </summary>
		private IEnumerable<DocumentModel.TextItem> GetTextItems(FindOptions options, SearchResult startFrom)
		{
			DocumentModel.IPage iPage = GetPage(startFrom.PageIndex);
			int itemIndex = startFrom.ItemIndex;
			List<DocumentModel.TextItem> canvasItems = iPage.GetItems().OfType<DocumentModel.TextItem>().ToList();
			if (options.SearchBackward)
			{
				// Backward search visits the list from last to first and keeps items at or before
				// the start index.
				return from i in SeqFor(canvasItems.Count - 1, (int i) => i >= 0, (int i) => i - 1)
					where canvasItems[i].ItemIndex <= itemIndex
					select canvasItems[i];
			}
			return from i in SeqFor(0, (int i) => i < canvasItems.Count, (int i) => i + 1)
				where canvasItems[i].ItemIndex >= itemIndex
				select canvasItems[i];
		}

		private static bool IsResultNextTo(IComparable<SearchResult> result, SearchResult position, bool searchBackward)
		{
			// The sign of CompareTo is flipped for a backward search, so "greater" means earlier.
			// For example, a result after the start position (positive) becomes negative and is
			// dropped.
			return result.CompareTo(position) * (searchBackward ? -1 : 1) > 0;
		}

		private IEnumerable<SearchResult> GetPagePositions(SearchResult startFrom, bool backward)
		{
			// Each page index becomes a synthetic position at the page start (item 0, forward) or
			// page end (item int.MaxValue, backward).
			int inverseOrder = backward ? -1 : 1;
			Func<int, SearchResult> toPagePosition = (int pageNumber) =>
			{
				SearchResult pageStart = SearchResult.Create(pageNumber, backward ? int.MaxValue : 0, Range.Empty);
				// If the synthetic position lies behind startFrom in the search direction,
				// startFrom is used instead, so the start page resumes from the exact item rather
				// than its edge.
				if (pageStart.CompareTo(startFrom) * inverseOrder < 0)
				{
					return startFrom;
				}
				return pageStart;
			};
			// A null PageCount counts as zero pages, which gives -1 here, so neither direction
			// yields any page.
			Func<int> getLastPageIndex = () => PageCount.GetValueOrDefault() - 1;
			IEnumerable<int> pageIndices;
			if (backward)
			{
				// PastEnd stands for "after everything", so a backward search from it begins on
				// the last page.
				pageIndices = SeqFor(startFrom == SearchResult.PastEnd ? getLastPageIndex() : startFrom.PageIndex, (int i) => i >= 0, (int i) => i - 1);
			}
			else
			{
				// The bound is evaluated again on each step, so pages counted while enumerating
				// are still visited.
				pageIndices = SeqFor(startFrom == SearchResult.BeforeBegin ? 0 : startFrom.PageIndex, (int i) => i <= getLastPageIndex(), (int i) => i + 1);
			}
			return pageIndices.Select(toPagePosition);
		}

		/// <summary>
		/// A lazy for loop: each value is produced only when the consumer asks for the next one.
		/// </summary>
		private static IEnumerable<T> SeqFor<T>(T start, Func<T, bool> condition, Func<T, T> update)
		{
			for (T current = start; condition(current); current = update(current))
			{
				yield return current;
			}
		}

		private static IEnumerable<Range> FindStringMatches(DocumentModel.TextItem textItem, FindOptions options)
		{
			string text = textItem.Text;
			Func<Range, Range> adjustRange = (Range range) => range;
			// Newlines are removed so that a phrase broken across lines can still match.
			if (text.Contains('\n'))
			{
				text = text.Replace("\n", "");
				adjustRange = (Range range) => AdjustTextRange(range, textItem.Text);
			}
			// Group 1 holds only the search text, so whitespace consumed by the whole-word wrapper
			// is not part of the range.
			IEnumerable<Range> ranges = CreateRegExp(options).Matches(text).Cast<Match>()
				.Select((Match match) => adjustRange(new Range(match.Groups[1].Index, match.Groups[1].Length)));
			if (!options.SearchBackward)
			{
				return ranges;
			}
			// Backward search reverses the matches so that the item's last match comes first.
			return ranges.Reverse();
		}

		/// <summary>
		/// Maps a range in newline-stripped text back to the original text.
		/// </summary>
		private static Range AdjustTextRange(Range range, string originalText)
		{
			int start = range.Start;
			int length = range.Length;
			// The loop bound grows as start or length grows. For "ab\ncd" with a match at (2,2),
			// the newline at index 2 moves start to 3, giving (3,2) = "cd"; a match at (1,2)
			// becomes (1,3) = "b\nc".
			for (int i = 0; i < start + length; i++)
			{
				if (originalText[i] == '\n')
				{
					if (i <= start)
					{
						start++;
					}
					else
					{
						length++;
					}
				}
			}
			if (start < 0 || length <= 0)
			{
				return Range.Empty;
			}
			return new Range(start, length);
		}

		private static Regex CreateRegExp(FindOptions options)
		{
			// Each listed metacharacter is escaped, so "a.b" becomes "(a\.b)" and matches only
			// literally.
			StringBuilder pattern = new StringBuilder("(");
			foreach (char c in options.Text)
			{
				if ("\\|[]()+*.{}$^?".IndexOf(c) >= 0)
				{
					pattern.Append('\\');
				}
				pattern.Append(c);
			}
			pattern.Append(")");
			if (options.WholeWord)
			{
				// Whole-word wraps the group in whitespace-or-anchor groups, e.g.
				// "(?:\s+|^)(a\.b)(?:\s+|$)". Multiline lets ^ and $ match at each line boundary.
				pattern.Insert(0, "(?:\\s+|^)");
				pattern.Append("(?:\\s+|$)");
			}
			RegexOptions regexOptions = RegexOptions.Multiline;
			if (!options.MatchCase)
			{
				regexOptions |= RegexOptions.IgnoreCase;
			}
			return new Regex(pattern.ToString(), regexOptions);
		}
	}
}
