/*
 * Presents a grouped fixed-page region, producing one FixedPageContent per member of its
 * GroupScope. A group with no rows still yields a single content built from the parent scope, so
 * GroupCount and Contents always agree on at least one group. Each content receives the
 * LastFplPage flag when it is created, so MarkAsLastFplPage must run before Contents is enumerated
 * to affect it. RenderComponents flattens the report items of every page of every content.
 * ProgramImpl precompiles page styles and records whether any of them needs rendering services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components
{
	internal sealed class FixedPage : DataRegionBase2, IFixedPage
	{
		public FixedPage(FixedPage.ProgramImpl program, IDataScopeInternal dataScope, bool lastFplPage = false)
			: base(program, dataScope)
		{
			this.LastFplPage = lastFplPage;
		}

		internal PageReportModel.FixedPage Definition => (PageReportModel.FixedPage)ReportItemDefinition;

		public IStyle GetStyle(int pageIndex)
		{
			// Valid indexes run from 0 to Pages.Count - 1; anything else throws before the page
			// style is evaluated against this region's data scope.
			if (pageIndex < 0 || pageIndex >= Definition.Pages.Count)
			{
				throw new ArgumentException(nameof(pageIndex));
			}
			PageReportModel.Style style = Definition.Pages[pageIndex].Style;
			return ReportStyleExtensions.GetStyle(RenderingContext, style, DataScope);
		}

		/// <summary>
		/// Indicates whether the fixed page starts a new section.
		/// </summary>
		/// <returns>true, if the fixed page starts a new section; otherwise, false. 
		/// </returns>
		public override bool NewSection => Definition.Grouping.NewSection;

		public IItemCollection<IFixedPageContent> Contents
		{
			get
			{
				GroupScope dataScope = (GroupScope)DataScope;
				// With no rows, a member is built from the first parent's scope values at index 0,
				// giving exactly one content with groupIndex 0, matching GroupCount's value of 1.
				if (dataScope.NoRows)
				{
					IDataScopeInternal dataScopeInternal = (IDataScopeInternal)dataScope.Parents[0];
					return new IFixedPageContent[]
					{
						CreateItem(dataScope.CreateMember(new GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.Scope(dataScopeInternal.Scope.Values, 0), null), 0)
					}.ToItemCollection<IFixedPageContent>();
				}
				// The indexed Select overload passes each member's position as groupIndex, and the
				// lazy collection creates contents only as they are read.
				return dataScope.GetMembers().Select<GroupMemberScope, IFixedPageContent>(new Func<GroupMemberScope, int, IFixedPageContent>(this.CreateItem)).ToLazyItemCollection<IFixedPageContent>();
			}
		}

		public int GroupCount
		{
			get
			{
				GroupScope dataScope = (GroupScope)DataScope;
				if (!dataScope.NoRows)
				{
					return dataScope.MemberCount;
				}
				return 1;
			}
		}

		private IFixedPageContent CreateItem(IDataScopeInternal dataScope, int groupIndex)
		{
			return new FixedPageContent(this, dataScope, groupIndex, this.LastFplPage);
		}

		/// <summary>
		/// The typed range variable casts every content to FixedPageContent, because
		/// ChildRenderComponents exists only on that class.
		/// </summary>
		public override IEnumerable<IRenderComponent> RenderComponents => from FixedPageContent content in Contents
																		  from component in content.ChildRenderComponents
																		  select component;

		internal void MarkAsLastFplPage()
		{
			this.LastFplPage = true;
		}

		/// <summary>
		/// Read by CreateItem, so it applies only to contents created after it is set.
		/// </summary>
		internal bool LastFplPage { get; private set; }

		/// <summary>
		/// Provides information needed to construct <see cref="FixedPage"/>.
		/// </summary>
		public sealed class ProgramImpl : DataRegionProgram<PageReportModel.FixedPage>
		{
			public readonly StyleProgram[] PageStyles;

			private bool _pagesRequireRenderingService;

			public ProgramImpl(IProgramServices services, PageReportModel.FixedPage definition, GrapeCity.Enterprise.Data.DataEngine.Definitions.Content dataContent)
				: base(services, definition, dataContent)
			{
				// The style is compiled once for each page definition, in page order, so
				// PageStyles[i] matches Definition.Pages[i].
				PageStyles = definition.Pages.Select((PageReportModel.Page page) => base.MakeStyle(page.Style, dataContent, false, false)).ToArray();
				// When the base already requires rendering services, the scan is skipped and the
				// flag stays false, which is harmless because the override ORs both values.
				if (!base.RequiresRenderingServices)
				{
					// Null styles count as not requiring services, through the null-conditional
					// comparison with true.
					_pagesRequireRenderingService = PageStyles.Any((StyleProgram style) => style?.RequiresRenderingServices == true);
				}
			}

			public override bool RequiresRenderingServices => _pagesRequireRenderingService || base.RequiresRenderingServices;
		}
	}
}
