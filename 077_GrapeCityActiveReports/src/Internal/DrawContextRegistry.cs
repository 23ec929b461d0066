/*
 * Collects the draw contexts produced while sections are fitted, grouped by the identifier of the
 * page they belong to. AddSectionDrawContext appends to a page's list in arrival order. Every read
 * goes through GetDrawContexts(page), which returns a sorted copy that the section-type and
 * section-identity overloads then filter.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Section;
using Page = GrapeCity.ActiveReports.Core.Document.Page;

namespace GrapeCity.ActiveReports.Internal
{
    // 各セクションのFit-UP時に作成される描画情報を管理するクラス
    // ページ毎に分類して管理する
    internal class DrawContextRegistry : IDisposable
    {
        private readonly SectionCollection _sections;
        /// <summary>
        /// Keyed by page identifier; each list keeps insertion order, and sorting happens only on
        /// read.
        /// </summary>
        private readonly IDictionary<Guid, List<SectionDrawContext>> _drawContexts = new Dictionary<Guid, List<SectionDrawContext>>();

        public DrawContextRegistry(SectionCollection sections)
        {
            _sections = sections;
        }

        public void AddSectionDrawContext(SectionDrawContext context)
        {
            List<SectionDrawContext> l;
            if (!_drawContexts.TryGetValue(context.PageIdentifier, out l))
            {
                l = _drawContexts[context.PageIdentifier] = new List<SectionDrawContext>();
            }
            l.Add(context);
        }

        public List<SectionDrawContext> GetDrawContexts(Page page)
        {
            List<SectionDrawContext> list;
            // Reading an unknown page stores an empty list for it, so this lookup also creates an
            // entry.
            if (!_drawContexts.TryGetValue(page.Identifier, out list))
            {
                list = _drawContexts[page.Identifier] = new List<SectionDrawContext>();
            }
            // The list is sorted as a copy, so the stored order stays untouched and callers can
            // change the result freely; the order comes from SectionDrawContext's own comparison.
            list = new List<SectionDrawContext>(list);
            list.Sort();
            return list;
        }

        public List<SectionDrawContext> GetDrawContexts(Page page, SectionType section)
        {
            // The filter keeps the sorted order of the full page list.
            var result = new List<SectionDrawContext>();
            foreach (var context in GetDrawContexts(page))
            {
                if (context.SectionType == section)
                {
                    result.Add(context);
                }
            }
            return result;
        }

        public List<SectionDrawContext> GetDrawContexts(Page page, int sectionId)
        {
            var result = new List<SectionDrawContext>();
            foreach (var context in GetDrawContexts(page))
            {
                if (context.SectionIdentity == sectionId)
                {
                    result.Add(context);
                }
            }
            return result;
        }

        public List<SectionDrawContext> GetDrawContexts(Page page, CrossSectionBoundary formattingInstance)
        {
            return GetDrawContexts(page, formattingInstance.SectionIdentity);
        }

        public int[] GetSectionsStructure()
        {
            // One entry per section, holding its Identity in collection order; an empty collection
            // gives an empty array.
            int[] sectionsStructure = new int[_sections.Count];  // 返却用
            for (int cnt = 0; cnt < _sections.Count; cnt++)
            {
                var section = _sections[cnt];
                sectionsStructure[cnt] = _sections[cnt].Identity;
            }
            return sectionsStructure;
        }

        /// <summary>
        /// Disposing only empties the dictionary, so the registry can still be filled again
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            Clear();
        }

        public void Clear()
        {
            _drawContexts.Clear();
        }
    }
}
