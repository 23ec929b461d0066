/*
 * Represents one group instance of a fixed page: it picks which of the parent's page definitions
 * apply to this group and wraps each one in a RenderedPage bound to the group's data scope. When
 * the parent has several groups, a page containing a table of contents is emitted in only one
 * group, so that it is not repeated for every group. Which group gets it depends on the group
 * index, the parent's group count and the lastFplPage flag. Equality and hashing use only the data
 * scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class FixedPageContent : IFixedPageContent, IDocumentMapItem, ISectionRegion
	{
		private readonly IDataScopeInternal _dataScope;

		private readonly int _groupIndex;

		private readonly bool _lastFplPage;

		private GrapeCity.ActiveReports.Rendering.Components.FixedPage _parent;

		internal FixedPageContent(GrapeCity.ActiveReports.Rendering.Components.FixedPage parent, IDataScopeInternal dataScope, int groupIndex, bool lastFplPage)
		{
			// groupIndex is not range-checked here; GetGroupPageDefinitions compares it with the
			// parent's GroupCount.
			if (parent == null)
			{
				throw new ArgumentNullException("parent");
			}
			if (dataScope == null)
			{
				throw new ArgumentNullException("dataScope");
			}
			this.Parent = parent;
			this._dataScope = dataScope;
			this._groupIndex = groupIndex;
			this._lastFplPage = lastFplPage;
		}

		public GrapeCity.ActiveReports.Rendering.Components.FixedPage Parent
		{
			get
			{
				return this._parent;
			}
			private set
			{
				this._parent = value;
			}
		}

		public IEnumerable<global::GrapeCity.ActiveReports.Extensibility.Rendering.Components.IPage> Pages => from page in this.GetPageDefinitions()
																											  select this.CreatePage(page);

		/// <summary>
		/// Evaluates the grouping Label expression in this group's scope; a null result becomes an
		/// empty string.
		/// </summary>
		public string Label => EvalServiceExtension.Evaluate<string>((IExpressionEvaluatorService)this._dataScope, this.Parent.Definition.Grouping.Label) ?? string.Empty;

		/// <summary>
		/// Pages is a deferred query, so each enumeration constructs new RenderedPage objects.
		/// </summary>
		internal IEnumerable<IRenderComponent> ChildRenderComponents => from page in this.Pages
																		from component in page.ReportItems.Cast<IRenderComponent>()
																		select component;

		private global::GrapeCity.ActiveReports.Extensibility.Rendering.Components.IPage CreatePage(PageReportModel.Page pageDefinition)
		{
			return new RenderedPage(this.Parent.RenderingContext, pageDefinition, this._dataScope);
		}

		private IEnumerable<PageReportModel.Page> GetPageDefinitions()
		{
			PageReportModel.PageCollection pages = this.Parent.Definition.Pages;
			// With zero or one group, every page is returned, including table-of-contents pages.
			if (this.Parent.GroupCount > 1)
			{
				return this.GetGroupPageDefinitions();
			}
			return pages;
		}

		private IEnumerable<PageReportModel.Page> GetGroupPageDefinitions()
		{
			PageReportModel.PageCollection pages = this.Parent.Definition.Pages;
			bool isFirstGroup = this._groupIndex == 0;
			bool isLastGroup = this._groupIndex == this.Parent.GroupCount - 1;
			// A single TOC page goes only to the last group when lastFplPage is set, and otherwise
			// only to the first; with 3 groups and the flag unset, only groupIndex 0 yields it.
			if (pages.Count == 1)
			{
				PageReportModel.Page page = pages[0];
				if (page.HasToc())
				{
					if (this._lastFplPage)
					{
						if (!isLastGroup)
						{
							yield break;
						}
					}
					else if (!isFirstGroup)
					{
						yield break;
					}
				}
				yield return page;
				yield break;
			}
			// With several pages, a TOC page in the last position appears only in the last group,
			// and other TOC pages only in the first; lastFplPage is not consulted. For pages [TOC,
			// A, TOC] across 3 groups: group 0 gives TOC, A; group 1 gives A; group 2 gives A,
			// TOC.
			for (int i = 0; i < pages.Count; i++)
			{
				PageReportModel.Page page = pages[i];
				if (page.HasToc())
				{
					bool isLastPage = i == pages.Count - 1;
					if (isLastPage ? !isLastGroup : !isFirstGroup)
					{
						continue;
					}
				}
				yield return page;
			}
		}

		public bool NewSection => this.Parent.NewSection;

		/// <summary>
		/// Two contents with equal data scopes are equal even if their parent or group index
		/// differ, keeping hashing consistent with Equals.
		/// </summary>
		public override int GetHashCode()
		{
			return this._dataScope.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			FixedPageContent other = obj as FixedPageContent;
			if (other == null)
			{
				return false;
			}
			return object.Equals(other._dataScope, this._dataScope);
		}
	}
}
