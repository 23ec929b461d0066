/*
 * Builds the render-time tree for one group instance of a banded list. The constructor receives
 * the group definition, the data member holding this instance's rows and the matching grouping
 * level. It creates optional header and footer bands. If the grouping nests further, it
 * recursively creates child groups from the next group definition; otherwise it turns each row
 * member into a detail band. The remaining properties forward page-break, layout and data-export
 * settings from the definition and grouping.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.BandedList;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.BandedList;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using GrapeCity.ActiveReports.Rendering.Data;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class RenderedBandedListGroup : RenderComponent, IBandedListGroup, ISectionRegion
    {
        /// <summary>
        /// Used only to supply the report item definition when DataElementOutput is converted.
        /// </summary>
        private readonly GrapeCity.ActiveReports.Rendering.Components.BandedList.BandedList _parent;
        /// <summary>
        /// The grouping level this instance represents: its Grouping supplies export names and
        /// output mode, and its first nested grouping decides whether child groups or detail bands
        /// are built.
        /// </summary>
        private readonly DataGrouping _dataGrouping;
        private PageReportModel.BandedListGroup _definition;
        private IHeaderBand _groupHeader;
        private IFooterBand _groupFooter;
        private IItemCollection<IBandedListGroup> _subGroups;
        private IItemCollection<IBand> _details;

        /// <summary>
        /// All four arguments are required; a null argument throws ArgumentNullException before any
        /// band or child is built.
        /// </summary>
        public RenderedBandedListGroup(GrapeCity.ActiveReports.Rendering.Components.BandedList.BandedList list, PageReportModel.BandedListGroup definition, TablixDataMember dataMember, DataGrouping dataGrouping)
        {
            if (list == null)
                throw new ArgumentNullException(nameof(list));
            if (definition == null)
                throw new ArgumentNullException(nameof(definition));
            if (dataMember == null)
                throw new ArgumentNullException(nameof(dataMember));
            if (dataGrouping == null)
                throw new ArgumentNullException(nameof(dataGrouping));

            _parent = list;
            _dataGrouping = dataGrouping;
            Definition = definition;

            if (definition.Header != null)
            {
                // The header and footer share this instance's data member as their scope, so their
                // expressions are evaluated against this group's rows.
                GroupHeader = new HeaderBand(list, definition.Header, dataMember);
                if (GroupHeader.RepeatOnNewPage)
                {
                    if (GroupHeader?.PageBreak == PageBreakLocation.End || GroupFooter?.PageBreak == PageBreakLocation.StartAndEnd)
                    {
                        throw new InvalidOperationException(string.Format(
                            "HeaderBand of '{0}' cannot force a page break at end and repeat on each page.",
                            ((HeaderBand)GroupHeader).DataScope.Name));
                    }
                }
            }

            if (definition.Footer != null)
            {
                GroupFooter = new FooterBand(list, definition.Footer, dataMember);
                if (GroupFooter.RepeatOnNewPage)
                {
                    if (GroupFooter?.PageBreak == PageBreakLocation.Start || GroupFooter?.PageBreak == PageBreakLocation.StartAndEnd)
                    {
                        throw new InvalidOperationException(string.Format(
                            "FooterBand of '{0}' cannot force a page break at start and repeat on each page.",
                            ((FooterBand)GroupFooter).DataScope.Name));
                    }
                }
            }

            // When the data member has exactly one child and that child is a collection, that
            // child's members are the real instances and the wrapper level is skipped. For
            // example, one collection child with three members yields three members; two ordinary
            // children yield those two.
            var members = dataMember.Members.Count == 1 && dataMember.Members[0].IsCollection
                ? dataMember.Members[0].Members
                : dataMember.Members;

            // Only the first nested grouping is checked, and it counts as a real subgroup only if
            // it has a Grouping with at least one group expression.
            var subGroup = dataGrouping.DataGroupings.FirstOrDefault();
            if (subGroup?.Grouping != null && subGroup.Grouping.GroupExpressions.Any())
            {
                // The child definition is the entry right after this one in the list's Groups, so
                // nesting depth in the data must line up with the order of the group definitions.
                var index = list.Definition.Groups.IndexOf(definition);
                var nextGroup = list.Definition.Groups[index + 1];
                SubGroups = members.Select(m => new RenderedBandedListGroup(list, nextGroup, m, subGroup))
                                   .Cast<IBandedListGroup>()
                                   .ToItemCollection();
                // A group holds either child groups or detail bands, never both; returning here
                // keeps the detail branch from running.
                Details = ItemCollectionExtensions.Empty<IBand>();
                return;
            }

            SubGroups = ItemCollectionExtensions.Empty<IBandedListGroup>();
            Details = members.Select(m => new DetailBand(list, m))
                             .Cast<IBand>()
                             .ToItemCollection();
        }

        public PageReportModel.BandedListGroup Definition
        {
            get => _definition;
            private set => _definition = value;
        }
        public string Name => Definition.Name;
        public IHeaderBand GroupHeader
        {
            get => _groupHeader;
            private set => _groupHeader = value;
        }
        public IFooterBand GroupFooter
        {
            get => _groupFooter;
            private set => _groupFooter = value;
        }
        /// <summary>
        /// True for Start and StartAndEnd; PageBreakAtEnd below is true for End and StartAndEnd.
        /// </summary>
        public bool PageBreakAtStart => Definition.PageBreak.BreakLocation == BreakLocation.Start ||
                                        Definition.PageBreak.BreakLocation == BreakLocation.StartAndEnd;
        public bool PageBreakAtEnd => Definition.PageBreak.BreakLocation == BreakLocation.End ||
                                      Definition.PageBreak.BreakLocation == BreakLocation.StartAndEnd;

        public PageBreakLocation PageBreak => Definition.PageBreak.BreakLocation;
        public EndSection EndSection => Definition.PageBreak.NewPage.ToEndSection();
        public bool NewSection => Definition.NewSection;

        /// <summary>
        /// A group never reports itself hidden; visibility is evaluated on each band through
        /// Band.Hidden.
        /// </summary>
        public bool Hidden => false;
        public bool KeepTogether => Definition.KeepTogether;
        public bool PreventOrphanedHeader => Definition.PreventOrphanedHeader;
        public bool PreventOrphanedFooter => Definition.PreventOrphanedFooter;

        public IItemCollection<IBandedListGroup> SubGroups
        {
            get => _subGroups;
            private set => _subGroups = value;
        }

        public IItemCollection<IBand> Details
        {
            get => _details;
            private set => _details = value;
        }

        public string DataCollectionName
        {
            get
            {
                // An empty collection name falls back to the element name plus "_Collection", so
                // with element name "Region" this returns "Region_Collection".
                string collection = _dataGrouping.Grouping.DataCollectionName;
                return string.IsNullOrEmpty(collection)
                           ? DataElementName + "_Collection"
                           : collection;
            }
        }

        public string DataElementName
        {
            get
            {
                // An empty element name falls back to the group definition's Name.
                string name = _dataGrouping.Grouping.DataElementName;
                return string.IsNullOrEmpty(name)
                           ? Name
                           : name;
            }
        }

        /// <summary>
        /// The RDL output setting of the grouping is converted with the parent list's report item
        /// definition passed along.
        /// </summary>
        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput DataElementOutput => RenderTools.ConvertRdlDataElementOutput(_dataGrouping.Grouping.DataElementOutput, _parent.ReportItemDefinition);
    }
}
