/*
 * FixedPage is a data region over a ListDataScope in which each group member becomes a
 * FixedPageSection. Its render components are the visible components of all sections, in order.
 * ProgramImpl precompiles one style program per page and adds those styles' needs to the region's
 * RequiresRenderingServices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Programs;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;

namespace GrapeCity.ActiveReports.Rendering.Components
{
	internal sealed class FixedPage : DataRegion, IFixedPage
	{
		public FixedPage(FixedPage.ProgramImpl program, IDataScopeInternal dataScope, bool lastFplPage = false)
			: base(program, dataScope)
		{
			this.LastFplPage = lastFplPage;
		}

		internal PageReportModel.FixedPage Definition
		{
			get { return (PageReportModel.FixedPage)this.ReportItemDefinition; }
		}

		/// <summary>
		/// Valid indices run from 0 to Pages.Count - 1; with two pages, 0 and 1 work and 2 throws
		/// ArgumentException.
		/// </summary>
		public IStyle GetStyle(int pageIndex)
		{
			if (pageIndex < 0 || pageIndex >= Definition.Pages.Count)
				throw new ArgumentException("pageIndex");

			var style = Definition.Pages[pageIndex].Style;
			return StyleExtensions2.GetStyle(RenderingContext, style, DataScope);
		}

		public override bool NewSection => this.Definition.Grouping.NewSection;

		public IItemCollection<IFixedPageContent> Contents
		{
			get
			{
				// The cast requires the data scope to be a ListDataScope, as GroupCount does too.
				var fixedPageDataScope = (ListDataScope)this.DataScope;

				// With no rows, one section is still produced, built from a member over the first
				// parent's scope values with index 0, so the page renders even for empty data.
				if (fixedPageDataScope.NoRows)
				{
					var content = CreateItem(
						fixedPageDataScope.CreateMember(
							new Enterprise.Data.DataEngine.DataTree<object>.Scope(((IDataScopeInternal)fixedPageDataScope.Parents[0]).Scope.Values, 0),
							null), 0);
					return (new[] { content }).ToItemCollection();
				}

				// Sections are created lazily, and anew on each read of Contents.
				return fixedPageDataScope
					.GetMembers()
					.Select(CreateItem)
					.ToLazyItemCollection();
			}
		}

		public int GroupCount
		{
			get
			{
				var group = (ListDataScope)DataScope;
				// Matches the section count that Contents produces: 1 when there are no rows,
				// otherwise the member count.
				return group.NoRows ? 1 : group.MemberCount;
			}
		}

		private IFixedPageContent CreateItem(IDataScopeInternal dataScope, int index)
		{
			return new FixedPageSection(this, dataScope, index, LastFplPage);
		}

		public override IEnumerable<IRenderComponent> RenderComponents
		{
			get { return this.Contents.Cast<FixedPageSection>().SelectMany(g => g.VisibleRenderComponents, (g, c) => c); }
		}

		/// <summary>
		/// The flag is copied into each section when it is created, so only sections created after
		/// this call see it.
		/// </summary>
		internal void MarkAsLastFplPage()
		{
			LastFplPage = true;
		}

		internal bool LastFplPage { get; private set; }

		public sealed class ProgramImpl : DataRegionProgram<PageReportModel.FixedPage>
		{
			public readonly StyleProgram[] PageStyles;
			private bool _pagesRequireRenderingService;

			public ProgramImpl(IProgramServices services, PageReportModel.FixedPage item, Content dataContent)
				: base(services, item, dataContent)
			{
				// One style program per page, in definition order, so PageStyles[i] belongs to
				// Pages[i]; entries are null-checked below.
				PageStyles = item.Pages.Select(p => MakeStyle(p.Style, dataContent)).ToArray();
				// The scan runs only when the base does not already require rendering services;
				// the override ORs both values, so the result is the same either way.
				if (!RequiresRenderingServices)
				{
					_pagesRequireRenderingService = PageStyles.Any(t => t != null && t.RequiresRenderingServices);
				}
			}

			public override bool RequiresRenderingServices => _pagesRequireRenderingService || base.RequiresRenderingServices;
		}
	}
}
