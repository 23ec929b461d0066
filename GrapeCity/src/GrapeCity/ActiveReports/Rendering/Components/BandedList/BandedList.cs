/*
 * Renders a banded list stored as a custom report item: the constructor converts the item into a
 * banded list definition, then builds the band tree over the tablix data scope. Header and footer
 * bands use the whole list scope. The body is either a set of top-level groups or, with no groups
 * defined, one detail band per row member. Layout flags are read straight from the definition.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.BandedList;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components.BandedList
{
	internal sealed class BandedList : ReportItemProgramBase, IBandedList, IOverflowItem, IReportItem, IRenderComponent, IServiceProvider, IDocumentMapItem, ISectionRegion, IPageRegion, IFixedSizeItem
	{
		public PageReportModel.BandedList Definition { get; private set; }

		public IHeaderBand Header { get; private set; }

		public IFooterBand Footer { get; private set; }

		public IItemCollection<IBandedListGroup> Groups { get; private set; }

		public IItemCollection<IBand> Details { get; private set; }

		public bool PreventOrphanedHeader => Definition.PreventOrphanedHeader;

		public bool PreventOrphanedFooter => Definition.PreventOrphanedFooter;

		public bool PageBreakAtStart => Definition.PageBreakAtStart;

		public bool PageBreakAtEnd => Definition.PageBreakAtEnd;

		public EndSection EndSection => Definition.NewPage.ToEndSection();

		public bool NewSection => Definition.NewSection;

		public Length FixedWidth => Definition.FixedWidth;

		public Length FixedHeight => Definition.FixedHeight;

		public string OverflowName => Definition.OverflowName;

		public override bool KeepTogether => Definition.KeepTogether;

		/// <summary>
		/// The report-wide consume-container-whitespace setting wins; otherwise the item's
		/// ConsumeWhiteSpace custom property must equal "True" ignoring case, so "true" gives true,
		/// while "yes" or a missing property gives false.
		/// </summary>
		public bool ConsumeWhiteSpace
		{
			get
			{
				if (!ParentReport.ConsumeContainerWhitespace)
				{
					if (Definition.CustomProperties["ConsumeWhiteSpace"] != null)
					{
						return Definition.CustomProperties["ConsumeWhiteSpace"].Value.ToString().Equals("True", System.StringComparison.InvariantCultureIgnoreCase);
					}

					return false;
				}

				return true;
			}
		}

		public BandedList(IReportItemProgram<PageReportModel.ReportItem> program, IDataScopeInternal data)
			: base(program, data)
		{
			// The program's definition must be a CustomReportItem and the data scope a
			// TablixScope, or these casts throw.
			PageReportModel.CustomReportItem cri = (CustomReportItem)ReportItemDefinition;
			Definition = BandedListLoader.FromCustomReportItem(cri);
			Init(cri, (TablixScope)data);
		}

		private void Init(CustomReportItem cri, TablixScope data)
		{
			if (Definition.Header != null)
			{
				Header = new HeaderBand(this, Definition.Header, data);
			}

			if (Definition.Footer != null)
			{
				Footer = new FooterBand(this, Definition.Footer, data);
			}

			// With no body data both collections are empty, but the header and footer bands
			// created above are kept.
			if (!data.Data.Body.Any())
			{
				Groups = ItemCollectionExtensions.Empty<IBandedListGroup>();
				Details = ItemCollectionExtensions.Empty<IBand>();
				return;
			}

			// Only the first row member is used, and its child members become the group instances
			// or detail rows. Groups start from the first group definition and the first data row
			// grouping, and each group builds its own nested levels.
			TablixMemberScope member = data.RowMembers.First();
			if (Definition.Groups.Any())
			{
				var subGrouping = cri.CustomData.DataRowGroupings[0];
				PageReportModel.BandedListGroup definition = Definition.Groups.First();
				Groups = (from o in member.Members
						  select new RenderedBandedListGroup(this, definition, o, subGrouping)).Cast<IBandedListGroup>().ToItemCollection();
				Details = ItemCollectionExtensions.Empty<IBand>();
			}
			else
			{
				Groups = ItemCollectionExtensions.Empty<IBandedListGroup>();
				Details = (from o in member.Members
						   select new DetailBand(this, o)).Cast<IBand>().ToLazyItemCollection<IBand>();
			}
		}
	}
}
