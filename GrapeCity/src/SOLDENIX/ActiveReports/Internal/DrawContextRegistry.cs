/*
 * Collects section draw contexts by the identifier of their page and returns sorted copies, either
 * all of them or filtered by section type or section identity. Each query sorts a fresh copy.
 * Callers can change the result without affecting the registry, and the stored lists keep their
 * order of addition. Dispose and Clear only empty the dictionary. The section collection is used
 * only to list section identities.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// 各セクションに対するDrawContext(List)を保持するクラスです
	/// </summary>
	internal class DrawContextRegistry: IDisposable
	{
		private readonly SectionCollection _sections;
		private readonly IDictionary<Guid, List<SectionDrawContext>> _drawContexts = new Dictionary<Guid, List<SectionDrawContext>>();

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DrawContextRegistry(SectionCollection sections)
		{
			_sections = sections;
		}

		/// <summary>
		/// セクションのDrawContextを追加します。
		/// </summary>
		public void AddSectionDrawContext(SectionDrawContext dc)
		{
			List<SectionDrawContext> l;
			if (!_drawContexts.TryGetValue(dc.PageIdentifier, out l))
			{
				// The first context for a page creates that page's list.
				l = _drawContexts[dc.PageIdentifier] = new List<SectionDrawContext>();
			}
			l.Add(dc);
		}

		/// <summary>
		/// DrawContextのリストを取得します。
		/// </summary>
		public List<SectionDrawContext> GetDrawContexts(GrapeCity.ActiveReports.Core.Document.Page page)
		{
			List<SectionDrawContext> l;
			if (!_drawContexts.TryGetValue(page.Identifier, out l))
			{
				// Querying a page with no contexts also stores an empty list for it, so reads can
				// add dictionary entries; the result is an empty list.
				l = _drawContexts[page.Identifier] = new List<SectionDrawContext>();
			}
			l = new List<SectionDrawContext>(l);
			// Sorting uses the element type's default comparison, so SectionDrawContext must
			// provide one or List.Sort throws.
			l.Sort();
			return l;
		}

		/// <summary>
		/// 指定したタイプのDrawContextリストを取得します
		/// </summary>
		public List<SectionDrawContext> GetDrawContexts(GrapeCity.ActiveReports.Core.Document.Page page, SectionType st)
		{
			List<SectionDrawContext> l = new List<SectionDrawContext>();
			// Filtering walks the sorted copy, so each filtered result keeps the sorted order.
			foreach (SectionDrawContext cx in GetDrawContexts(page))
			{
				if (cx.SectionType == st)
					l.Add(cx);
			}
			return l;
		}

		/// <summary>
		/// 指定したセクションIDのDrawContextリストを取得します。
		/// </summary>
		public List<SectionDrawContext> GetDrawContexts(GrapeCity.ActiveReports.Core.Document.Page page, int id)
		{
			List<SectionDrawContext> l = new List<SectionDrawContext>();
			foreach (SectionDrawContext cx in GetDrawContexts(page))
			{
				if (cx.SectionIdentity == id)
					l.Add(cx);
			}
			return l;
		}

		/// <summary>
		/// 指定したセクションのDrawContextリストを取得します。
		/// </summary>
		public List<SectionDrawContext> GetDrawContexts(GrapeCity.ActiveReports.Core.Document.Page page, SectionBoundary section)
		{
			return GetDrawContexts(page, section.SectionIdentity);
		}

		/// <summary>
		/// Returns section identities in collection order; for example, sections with identities 5,
		/// 2 and 9 give [5, 2, 9].
		/// </summary>
		public int[] GetSectionsStructure()
		{
			int[] t = new int[_sections.Count];
			for (int i = 0; i < _sections.Count; i++)
			{
				var section = _sections[i];
				t[i] = _sections[i].Identity;
			}
			return t;
		}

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
