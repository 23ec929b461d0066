/*
 * Represents one instance of a banded list group, built for a single group member scope. The
 * constructor checks its arguments and creates the group's header and footer bands against that
 * member scope. It then either recurses into the next group level or creates one detail band per
 * child member, giving a tree of groups that ends in detail bands. Break, keep-together and orphan
 * settings are read from the group definition, and data element names fall back to the group name
 * when the grouping leaves them empty.
 */
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.BandedList;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.BandedList;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class RenderedBandedListGroup : RenderComponentBase, IBandedListGroup, ISectionRegion
	{
		private readonly GrapeCity.ActiveReports.Rendering.Components.BandedList.BandedList _owner;

		private readonly DataGrouping _dataGrouping;

		public RenderedBandedListGroup(GrapeCity.ActiveReports.Rendering.Components.BandedList.BandedList list, GrapeCity.ActiveReports.PageReportModel.BandedListGroup definition, TablixMemberScope dataMember, DataGrouping dataGrouping)
		{
			if (list == null)
			{
				throw new System.ArgumentNullException("list");
			}

			if (definition == null)
			{
				throw new System.ArgumentNullException("definition");
			}

			if (dataMember == null)
			{
				throw new System.ArgumentNullException("dataMember");
			}

			if (dataGrouping == null)
			{
				throw new System.ArgumentNullException("dataGrouping");
			}

			_owner = list;
			_dataGrouping = dataGrouping;
			Definition = definition;
			if (definition.Header != null)
			{
				GroupHeader = new HeaderBand(list, definition.Header, dataMember);
				if (GroupHeader.RepeatOnNewPage)
				{
					// Both break locations that include the end are rejected for the header.
					if (GroupHeader?.PageBreak == PageBreakLocation.End || GroupHeader?.PageBreak == PageBreakLocation.StartAndEnd)
					{
						throw new System.InvalidOperationException($"HeaderBand of '{((HeaderBand)GroupHeader).DataScope.Name}' cannot force a page break at end and repeat on each page.");
					}
				}
			}

			if (definition.Footer != null)
			{
				GroupFooter = new FooterBand(list, definition.Footer, dataMember);
				if (GroupFooter.RepeatOnNewPage && (GroupFooter?.PageBreak == PageBreakLocation.Start || GroupFooter?.PageBreak == PageBreakLocation.StartAndEnd))
				{
					throw new System.InvalidOperationException($"FooterBand of '{((FooterBand)GroupFooter).DataScope.Name}' cannot force a page break at start and repeat on each page.");
				}
			}

			// When the member's only child is a collection member, that wrapper is skipped and its
			// members become the children, matching how Band climbs past collection scopes.
			IItemCollection<TablixMemberScope> children = ((dataMember.Members.Count == 1 && dataMember.Members[0].IsCollection) ? dataMember.Members[0].Members : dataMember.Members);
			DataGrouping subGroup = dataGrouping.DataGroupings.FirstOrDefault();
			// Nesting continues only when the first nested data grouping has at least one group
			// expression; the next level then uses the group definition right after this one in
			// the list's group list. Otherwise this is the innermost group and its children become
			// detail bands.
			if (subGroup != null && subGroup.Grouping != null && subGroup.Grouping.GroupExpressions.Any())
			{
				int index = list.Definition.Groups.IndexOf(definition);
				GrapeCity.ActiveReports.PageReportModel.BandedListGroup nextGroup = list.Definition.Groups[index + 1];
				SubGroups = (from o in children
							 select new RenderedBandedListGroup(list, nextGroup, o, subGroup)).Cast<IBandedListGroup>().ToItemCollection();
				Details = ItemCollectionExtensions.Empty<IBand>();
			}
			else
			{
				SubGroups = ItemCollectionExtensions.Empty<IBandedListGroup>();
				Details = (from o in children
						   select new DetailBand(list, o)).Cast<IBand>().ToItemCollection();
			}
		}

		public GrapeCity.ActiveReports.PageReportModel.BandedListGroup Definition { get; private set; }

		public string Name => Definition.Name;

		public IHeaderBand GroupHeader { get; private set; }

		public IFooterBand GroupFooter { get; private set; }

		/// <summary>
		/// True for Start or StartAndEnd; PageBreakAtEnd works the same way for End or StartAndEnd.
		/// </summary>
		public bool PageBreakAtStart
		{
			get
			{
				if (Definition.PageBreak.BreakLocation != BreakLocation.Start)
				{
					return Definition.PageBreak.BreakLocation == BreakLocation.StartAndEnd;
				}

				return true;
			}
		}

		public bool PageBreakAtEnd
		{
			get
			{
				if (Definition.PageBreak.BreakLocation != BreakLocation.End)
				{
					return Definition.PageBreak.BreakLocation == BreakLocation.StartAndEnd;
				}

				return true;
			}
		}

		/// <summary>
		/// Unlike Band.PageBreak, this location is cast directly from the definition, with no
		/// exception for repeating bands.
		/// </summary>
		public PageBreakLocation PageBreak => (PageBreakLocation)Definition.PageBreak.BreakLocation;

		public EndSection EndSection => Definition.PageBreak.NewPage.ToEndSection();

		public bool NewSection => Definition.NewSection;

		/// <summary>
		/// A group always reports itself as visible.
		/// </summary>
		public bool Hidden => false;

		public bool KeepTogether => Definition.KeepTogether;

		public bool PreventOrphanedHeader => Definition.PreventOrphanedHeader;

		public bool PreventOrphanedFooter => Definition.PreventOrphanedFooter;

		public IItemCollection<IBandedListGroup> SubGroups { get; private set; }

		public IItemCollection<IBand> Details { get; private set; }

		/// <summary>
		/// Falls back to the element name plus "_Collection", so a group named Region with no names
		/// set on its grouping gives "Region_Collection".
		/// </summary>
		public string DataCollectionName
		{
			get
			{
				string dataCollectionName = _dataGrouping.Grouping.DataCollectionName;
				if (!string.IsNullOrEmpty(dataCollectionName))
				{
					return dataCollectionName;
				}

				return DataElementName + "_Collection";
			}
		}

		public string DataElementName
		{
			get
			{
				string dataElementName = _dataGrouping.Grouping.DataElementName;
				if (!string.IsNullOrEmpty(dataElementName))
				{
					return dataElementName;
				}

				return Name;
			}
		}

		/// <summary>
		/// Converted from the grouping's setting, with the owning list's report item definition
		/// passed along.
		/// </summary>
		public GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput DataElementOutput => GrapeCity.ActiveReports.Rendering.Components.RenderTools.ConvertRdlDataElementOutput(_dataGrouping.Grouping.DataElementOutput, _owner.ReportItemDefinition);
	}
}
