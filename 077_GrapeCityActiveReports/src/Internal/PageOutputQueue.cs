/*
 * Holds pages coming from layout and adds them to the target document strictly in arrival order,
 * letting a page out only when it has no outstanding fix-ups. AddFixUp and RemoveFixUp count
 * pending fix-ups per page. Releasing the last one on the page at the output position drains that
 * page and the ready pages after it. _outputIndex marks the next entry of _pageList to add, Flush
 * pushes everything from there on, and PageAdded fires just before each page is added.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Section;
using Page = GrapeCity.ActiveReports.Document.Section.Page;

namespace GrapeCity.ActiveReports.Internal
{
    internal class PageOutputQueue : IDisposable
    {
        // 文書に加える／加えた最後のページのインデックス
        private int _outputIndex;

        // 追加先の文書
        private readonly IPagesCollection<Page> _pages;

        // Fit-Upされるページのインデックスのリスト
        private List<Guid> _pageList;

        // 各ページのFit-Up回数
        // 文書内の物理的位置が前のページをFit-Upせずにページを処理し追加すると
        // 各ページ位置関係が数学的フォーマットフェーズの動作に影響を与え
        // 正しくフォーマットできない
        // このような状態を回避するためデキュー対象となったページをカウントする
        // 回数が０に戻らないとデキューは実行されない
        private Dictionary<Guid, int> _pageFixUpCounts;

        /// <summary>
        /// ページが追加された時に発火するイベント
        /// </summary>
        public event PageAddedHandler PageAdded;

        /// <summary>
        /// ページが追加された時に発火するイベントのデリゲート
        /// </summary>
        /// <param name="page">追加されたページ</param>
        public delegate void PageAddedHandler(Page page);

        public PageOutputQueue(IPagesCollection<Page> pages)
        {
            _pages = pages;
            _pageList = new List<Guid>();
            _pageFixUpCounts = new Dictionary<Guid, int>();
            _outputIndex = 0;
        }

        // レイアウトフェーズから呼ばれ、対応するページを受け入れる
        public void OutputPage(Page page)
        {
            _pageList.Add(page.Identifier);

            // A new page goes straight out only if it is next in line and has no pending fix-ups;
            // otherwise it waits for RemoveFixUp or Flush. Example: after AddFixUp(A),
            // OutputPage(A) and OutputPage(B) both wait, and RemoveFixUp(A) then adds A and B,
            // moving _outputIndex from 0 to 2.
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
            if (page == null) { return; }

            // The first fix-up for a page creates a count of 1; each later call adds one.
            _pageFixUpCounts[page.Identifier] =
                _pageFixUpCounts.ContainsKey(page.Identifier) ? _pageFixUpCounts[page.Identifier] + 1 : 1;
        }

        public void RemoveFixUp(Page page)
        {
            if (page == null) { return; }

            // Must follow a matching AddFixUp, since the indexer throws KeyNotFoundException for a
            // page with no count. A count above 1 is only decremented.
            if (_pageFixUpCounts[page.Identifier] == 1)
            {
                if (!_pageList.Contains(page.Identifier)) { return; }
                if (_pageList.IndexOf(page.Identifier) > _outputIndex) { return; }
                _pageFixUpCounts.Remove(page.Identifier);

                var documentIndex = _pageList.IndexOf(page.Identifier);
                // Draining starts only when the released page is the next one to output. i and
                // _outputIndex then advance together, stopping at the first page still waiting.
                if (documentIndex >= _outputIndex)
                {
                    for (int i = documentIndex; i < _pageList.Count; i++)
                    {
                        var nextPage = _pages.GetPageByIdentifier(_pageList[i]);
                        if (ReadyToOutput(nextPage))
                        {
                            AddPageToDocument(nextPage);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                _pageFixUpCounts[page.Identifier]--;
            }
        }

        public void Flush()
        {
            // Adds every remaining page without checking fix-ups and without moving _outputIndex.
            for (int i = _outputIndex; i < _pageList.Count; i++)
            {
                var page = _pages.GetPageByIdentifier(_pageList[i]);
                PageAdded?.Invoke(page);
                _pages.Add(page);
            }
        }

        private void AddPageToDocument(Page page)
        {
            // The event is raised before the page enters the document.
            PageAdded?.Invoke(page);
			_pages.Add(page);
            _outputIndex++;
        }

        private bool ReadyToOutput(Page page)
        {
            // A page is ready exactly when it has no entry in the count dictionary; entries are
            // removed, never left at zero.
            return !_pageFixUpCounts.ContainsKey(page.Identifier);
        }

        // 文書に追加したページ数
        internal int PageCount
        {
            // Counts every received page, including those still waiting in the queue.
            get { return _pageList.Count; }
        }

        public void Dispose()
        {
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
    }
}
