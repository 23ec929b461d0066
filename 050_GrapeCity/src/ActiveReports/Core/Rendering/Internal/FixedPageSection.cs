/*
 * Represents one group instance of a fixed page: the parent's page definitions are wrapped as
 * rendered pages that evaluate against this section's data scope. When the parent has several
 * groups, pages holding a table of contents are kept only in the first or last section, so the
 * table is not repeated per group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using PaperOrientation = GrapeCity.ActiveReports.Extensibility.Rendering.Components.PaperOrientation;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using FixedPage = GrapeCity.ActiveReports.Rendering.Components.FixedPage;
	internal sealed class FixedPageSection : IFixedPageContent
	{
		private readonly IDataScopeInternal _dataScope;
		/// <summary>
		/// Zero-based position among the parent's groups, compared with GroupCount - 1 to detect
		/// the last section.
		/// </summary>
		private readonly int _index;
		private readonly bool _useReportItemContainer;
		private FixedPage _parent;

		internal FixedPageSection(FixedPage parent, IDataScopeInternal dataScope, int idx, bool useReportItemContainer)
		{
			if (parent == null)
				throw new ArgumentNullException(nameof(parent));

			if (dataScope == null)
				throw new ArgumentNullException(nameof(dataScope));

			Parent = parent;
			_dataScope = dataScope;
			_index = idx;
			_useReportItemContainer = useReportItemContainer;
		}

		public FixedPage Parent
		{
			get
			{
				return _parent;
			}

			private set
			{
				_parent = value;
			}
		}

		public IEnumerable<IPage> Pages
		{
			// Lazy, so each enumeration builds new RenderedPage2 instances.
			get { return GetPageDefinitions().Select(CreatePage); }
		}

		/// <summary>
		/// Gets group label
		/// </summary>
		public string Label
		{
			// A null label result becomes an empty string.
			get { return ((IExpressionEvaluatorService)_dataScope).Evaluate<string>(Parent.Definition.Grouping.Label) ?? string.Empty; }
		}

		/// <summary>
		/// Gets the render components of the visible pages.
		/// </summary>
		internal IEnumerable<IRenderComponent> VisibleRenderComponents
		{
			get { return Pages.Where(p => !p.Hidden).SelectMany(t => t.ReportItems.Cast<IRenderComponent>(), (p, cc) => cc); }
		}

		private IPage CreatePage(Page page)
		{
			return new RenderedPage2(Parent.RenderingContext, page, _dataScope);
		}

		private IEnumerable<Page> GetPageDefinitions()
		{
			var currentPages = Parent.Definition.Pages;

			// With one group or none, every page is returned, table-of-contents pages included.
			if (Parent.GroupCount > 1)
				return GetGroupPages();

			return currentPages;
		}

		private IEnumerable<Page> GetGroupPages()
		{
			var currentPages = Parent.Definition.Pages;
			var first = _index == 0;
			var last = _index == Parent.GroupCount - 1;

			if (currentPages.Count == 1)
			{
				var singlePage = currentPages[0];
				// A lone table-of-contents page appears once: in the last section if
				// _useReportItemContainer is set, otherwise in the first. For example, with 3
				// groups and the flag false, only index 0 yields it.
				if (!singlePage.HasToc() || (_useReportItemContainer ? last : first))
					yield return singlePage;

				yield break;
			}

			for (int i = 0; i < currentPages.Count; i++)
			{
				var page = currentPages[i];

				var isLastPage = i == currentPages.Count - 1;

				// A table-of-contents page that ends the definition goes to the last section and
				// any earlier one to the first.
				if (!page.HasToc() || (isLastPage ? last : first))
					yield return page;
			}
		}

		public bool NewSection => Parent.NewSection;
		/// <summary>
		/// Hashing and equality use only the data scope, ignoring _index, so both must stay
		/// consistent.
		/// </summary>
		public override int GetHashCode()
		{
			return _dataScope.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			var other = obj as FixedPageSection;
			if (other == null)
				return false;

			return Equals(other._dataScope, _dataScope);
		}
	}
}
