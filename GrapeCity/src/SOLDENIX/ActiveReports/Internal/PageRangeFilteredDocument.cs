/*
 * Exposes a subset of another filtered document's pages, chosen by a range string such as 1,3-5.
 * The constructor parses the range once, picks the matching source pages in the string's order,
 * and can fill a map from page number to position in the result. When the range is empty or
 * invalid, the source's pages and count pass through unchanged. Duplicates in the string are kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.ActiveReports.Document.Section.Document.Filters;

namespace GrapeCity.ActiveReports.Internal
{
    internal class PageRangeFilteredDocument : IFilteredDocument
    {
        private readonly int _pagesCount;
        private readonly IEnumerable<IFilteredPage> _pages;

        public PageRangeFilteredDocument(IFilteredDocument document, string range, IDictionary<int, int> pagesMap)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }

            // All selection work happens here, once; Pages and PagesCount only return the stored
            // results.
            _pages = GetFilteredPages(range, document, pagesMap, out _pagesCount);
        }

        private static IEnumerable<IFilteredPage> GetFilteredPages(string range, IFilteredDocument sourceDocument, IDictionary<int, int> pageIndexMap, out int pagesCount)
        {
            int[] pageNumbers;
            // Ranges are clamped to 1..PagesCount, but single numbers are not, which is why the
            // next check skips out-of-range ones.
            if (ParseCommaDelimitedPageList(range, 1, sourceDocument.PagesCount, out pageNumbers))
            {
                var filteredPages = new List<IFilteredPage>(pageNumbers.Length);

                foreach (int pageNumber in pageNumbers)
                {
                    if (pageNumber <= 0 || pageNumber > sourceDocument.PagesCount)
                    {
                        continue;
                    }

                    int index = 0;
                    // The source pages are scanned from the start for each number, finding the nth
                    // page by counting.
                    foreach (IFilteredPage page in sourceDocument.Pages)
                    {
                        if ((pageNumber - 1) == index)
                        {
                            filteredPages.Add(page);

                            // With duplicates such as 2,2 the page is added twice but the map
                            // keeps its first position, since an existing entry is never
                            // overwritten.
                            if (pageIndexMap == null || pageIndexMap.ContainsKey(pageNumber))
                            {
                                break;
                            }

                            pageIndexMap[pageNumber] = (filteredPages.Count - 1);
                            break;
                        }
                        index++;
                    }
                }

                // Example: 3-1,5 on a 4-page source gives pages 1, 2, 3 (the range is ordered and
                // clamped) and skips 5, so the count is 3 and the map is {1:0, 2:1, 3:2}.
                pagesCount = filteredPages.Count;

                return filteredPages.AsReadOnly();
            }

            // A failed parse means no filtering: all pages, with the identity map 1->0, 2->1 and
            // so on.
            pagesCount = sourceDocument.PagesCount;

            if (pageIndexMap != null)
            {
                for (int index = 0; index < pagesCount; index++)
                {
                    pageIndexMap[index + 1] = index;
                }
            }

            return sourceDocument.Pages;
        }

        internal static bool ParseCommaDelimitedPageList(string pageRange, out int[] pages)
        {
            // No page bounds are applied, so ranges are only ordered, not clamped.
            return ParseCommaDelimitedPageList(pageRange, int.MinValue, int.MaxValue, out pages);
        }

        /// <summary>
        /// Returns false with null pages for null, empty or malformed input; otherwise pages holds
        /// every number in the string's order.
        /// </summary>
        private static bool ParseCommaDelimitedPageList(string pageRange, int minPage, int maxPage, out int[] pages)
        {
            if (string.IsNullOrEmpty(pageRange))
            {
                pages = null;
                return false;
            }

            string range = pageRange;

            // Any character other than a space, digit, comma or dash rejects the whole string.
            if (-1 != FindCharPosNotInSet(range, " 0123456789,-"))
            {
                pages = null;
                return false;
            }

            ArrayList numbers = new ArrayList();
            string subRange = null;
            string remainingRange = range;
            int commaPos;
            do
            {
                commaPos = remainingRange.IndexOf(',');
                if (subRange != null)
                {
                    subRange = null;
                }

                // Leading and repeated commas are skipped, and a trailing comma ends the loop.
                if (commaPos != -1)
                {
                    if (commaPos == 0)
                    {
                        remainingRange = remainingRange.Substring(commaPos + 1);
                        continue; // ignore repeated comma
                    }
                    else
                    {
                        subRange = remainingRange.Substring(0, commaPos);
                        remainingRange = remainingRange.Substring(commaPos + 1);
                        if (remainingRange.Length == 0)
                        {
                            remainingRange = null;
                            commaPos = -1;
                        }
                    }
                }
                else
                {
                    subRange = remainingRange;
                }

                // A part is a single number, a range a-b, or is rejected when it starts with a
                // dash, as in -5; a blank part such as " " fails conversion and rejects the whole
                // string.
                int dashPos = subRange.IndexOf('-');
                if (dashPos == -1)
                {
                    int pageNo;
                    try
                    {
                        pageNo = Convert.ToInt32(subRange, CultureInfo.InvariantCulture);
                    }
                    catch (System.FormatException)
                    {
                        pages = null;
                        return false;
                    }
                    catch (System.OverflowException)
                    {
                        pages = null;
                        return false;
                    }

                    numbers.Add(pageNo);
                }
                else if (dashPos != 0)
                {
                    string s1 = subRange.Substring(0, dashPos);
                    string s2 = subRange.Substring(dashPos + 1);
                    int rangeStart;
                    int rangeEnd;
                    try
                    {
                        rangeStart = Convert.ToInt32(s1, CultureInfo.InvariantCulture);
                        rangeEnd = Convert.ToInt32(s2, CultureInfo.InvariantCulture);
                    }
                    catch (System.FormatException)
                    {
                        pages = null;
                        return false;
                    }
                    catch (System.OverflowException)
                    {
                        pages = null;
                        return false;
                    }

                    // Reversed ends are swapped, so 5-3 yields 3, 4, 5.
                    int firstPage = Math.Max(Math.Min(rangeStart, rangeEnd), minPage);
                    int lastPage = Math.Min(Math.Max(rangeStart, rangeEnd), maxPage);
                    for (
                        int pageNo = firstPage;
                        pageNo <= lastPage;
                        pageNo++
                    )
                    {
                        numbers.Add(pageNo);
                        // Stops before pageNo++ would overflow past int.MaxValue and keep the loop
                        // running.
                        if (pageNo == int.MaxValue)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    pages = null;
                    return false;
                }
            } while (commaPos != -1);

            pages = (int[])numbers.ToArray(typeof(int));
            return true;
        }

        private static int FindCharPosNotInSet(string s, string charSet)
        {
            // Returns the index of the first character outside charSet, or -1 when there is none,
            // including for an empty string.
            for (int i = 0; i < s.Length; i++)
            {
                if (charSet.IndexOf(s[i]) == -1)
                {
                    return i;
                }
            }

            return -1;
        }

        public IEnumerable<IFilteredPage> Pages { get { return _pages; } }

        public int PagesCount { get { return _pagesCount; } }
    }
}
