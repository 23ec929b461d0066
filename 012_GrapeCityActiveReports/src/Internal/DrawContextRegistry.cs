/*
 * Keeps a list of section draw contexts for each page identifier and hands out sorted copies. The
 * copies can be filtered by section type or by section identity. A page's list is created on its
 * first add or query, so asking about an unknown page registers an empty list and returns nothing.
 * GetSectionsStructure reports the identity of each section in collection order. Dispose only
 * empties the registry.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Section;
using Page = GrapeCity.ActiveReports.Core.Document.Page;

namespace GrapeCity.ActiveReports.Internal
{
	internal class DrawContextRegistry : IDisposable
	{
		private readonly SectionCollection _sections;
		private readonly IDictionary<Guid, List<SectionDrawContext>> _drawContexts = new Dictionary<Guid, List<SectionDrawContext>>();

		public DrawContextRegistry(SectionCollection sections)
		{
			_sections = sections;
		}

		public void AddSectionDrawContext(SectionDrawContext sectionDrawContext)
		{
			List<SectionDrawContext> contexts;
			if (!_drawContexts.TryGetValue(sectionDrawContext.PageIdentifier, out contexts))
			{
				// The chained assignment stores the new list under the page and also keeps it for
				// the add below.
				contexts = _drawContexts[sectionDrawContext.PageIdentifier] = new List<SectionDrawContext>();
			}

			contexts.Add(sectionDrawContext);
		}

		public List<SectionDrawContext> GetDrawContexts(Page page)
		{
			List<SectionDrawContext> contexts;
			if (!_drawContexts.TryGetValue(page.Identifier, out contexts))
			{
				contexts = _drawContexts[page.Identifier] = new List<SectionDrawContext>();
			}
			// Sorting a copy leaves the stored insertion order unchanged, and callers can change
			// the result without affecting the registry. Sort uses the default comparer of
			// SectionDrawContext.
			contexts = new List<SectionDrawContext>(contexts);
			contexts.Sort();
			return contexts;
		}

		public List<SectionDrawContext> GetDrawContexts(Page page, SectionType type)
		{
			List<SectionDrawContext> contextsByType = new List<SectionDrawContext>();
			// The filtered overloads build on the sorted copy, so their results keep that sort
			// order.
			var contexts = GetDrawContexts(page);
			foreach (SectionDrawContext dc in contexts)
			{
				if (dc.SectionType == type)
				{
					contextsByType.Add(dc);
				}
			}
			return contextsByType;
		}

		public List<SectionDrawContext> GetDrawContexts(Page page, int sectionIdentity)
		{
			List<SectionDrawContext> contextsBySection = new List<SectionDrawContext>();
			var contexts = GetDrawContexts(page);
			foreach (SectionDrawContext dc in contexts)
			{
				if (dc.SectionIdentity == sectionIdentity)
				{
					contextsBySection.Add(dc);
				}
			}
			return contextsBySection;
		}

		public List<SectionDrawContext> GetDrawContexts(Page page, SectionBoundary coordinate)
		{
			// A boundary is matched only by its section identity; its other members are ignored.
			return GetDrawContexts(page, coordinate.SectionIdentity);
		}

		public int[] GetSectionsStructure()
		{
			int[] structure = new int[_sections.Count];
			for (int i = 0; i < _sections.Count; i++)
			{
				// Each section's Identity is cast to int, so entry i holds the identity of the
				// i-th section.
				structure[i] = (int)_sections[i].Identity;
			}
			return structure;
		}

		#region IDisposable Members

		/// <summary>
		/// Dispose the instance of the <see cref="DrawContextRegistry"/> class.
		/// </summary>
		public void Dispose()
		{
			Clear();
		}
		#endregion

		public void Clear()
		{
			_drawContexts.Clear();
		}
	}
}
