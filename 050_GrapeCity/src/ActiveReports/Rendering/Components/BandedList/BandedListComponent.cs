/*
 * Defines the render-time banded list and its bands. Band is the shared base for header, footer
 * and detail bands: each one binds a band definition to a data scope through a program from the
 * rendering context, and evaluates style, visibility, actions and page breaks against that scope.
 * BandedList converts its custom report item definition, then builds list-level header and footer
 * bands over the whole list data. It then creates either top-level group instances, which nest
 * further on their own, or one detail band per row. The list can be empty of rows and still have a
 * header and footer.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.BandedList;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Rendering.Components.BandedList
{
    internal abstract class Band : ReportItem, IBand
    {
        private readonly BandedList _owner;
        private readonly IDataScopeInternal _data;

        /// <summary>
        /// The base program comes from the rendering context for this definition and scope, so
        /// Hidden and Action evaluate the band's own expressions against its rows.
        /// </summary>
        protected Band(BandedList owner, PageReportModel.Band definition, IDataScopeInternal data) : base(owner.RenderingContext.GetProgram(definition, data), data)
        {
            _owner = owner;
            Definition = definition;
            _data = data;
        }

        internal PageReportModel.Band Definition { get; private set; }

        public bool CanGrow => Definition.CanGrow;
        public bool CanShrink => Definition.CanShrink;
        public override bool KeepTogether => ((PageReportModel.ReportItem)Definition).KeepTogether;

        public bool PageBreakAtStart => Definition.PageBreak.BreakLocation == BreakLocation.Start ||
                                           Definition.PageBreak.BreakLocation == BreakLocation.StartAndEnd;

        public bool PageBreakAtEnd
        {
            get
            {
                // A header or footer that repeats on each new page never reports an end break;
                // PageBreak below likewise returns None for it, whatever the definition says.
                if (this is HeaderBand { RepeatOnNewPage: true } or FooterBand { RepeatOnNewPage: true })
                    return false;
                return Definition.PageBreak.BreakLocation == BreakLocation.End ||
                       Definition.PageBreak.BreakLocation == BreakLocation.StartAndEnd;
            }
        }

        public PageBreakLocation PageBreak
        {
            get
            {
                if (this is HeaderBand { RepeatOnNewPage: true } or FooterBand { RepeatOnNewPage: true })
                {
                    return PageBreakLocation.None;
                }

                return Definition.PageBreak.BreakLocation;
            }
        }
        public EndSection EndSection => Definition.PageBreak.NewPage.ToEndSection();
        /// <summary>
        /// Each access asks the rendering context to create the child items again from the
        /// definition and the band's data.
        /// </summary>
        public IEnumerable<IReportItem> ReportItems => _owner.RenderingContext.CreateReportItems(Definition.ReportItems, _data);
        /// <summary>
        /// The data scope is cast to IExpressionEvaluatorService, so a scope that does not
        /// implement it throws InvalidCastException here.
        /// </summary>
        public override IStyle Style => _owner.RenderingContext.CreateStyle(Definition.Style, (GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService)_data);

        public override bool Hidden
        {
            get
            {
                // No Visibility means the band is shown.
                var visibility = ReportItemDefinition.Visibility;
                if (visibility == null)
                    return false;

                // With a toggle item set, a changed toggle state inverts the evaluated result: if
                // the hidden expression gives true and the toggle has changed, the band is shown.
                if (!string.IsNullOrEmpty(visibility.ToggleItem))
                    return IsToggleStateChanged(DataScope, ReportItemDefinition, visibility.ToggleItem)
                        ? !Program.Hidden(DataScope)
                        : Program.Hidden(DataScope);

                return Program.Hidden(DataScope);
            }
        }

        public override IAction Action
        {
            get
            {
                return Program.Action?.Create(DataScope, null) ?? NullAction.Instance;
            }
        }

        /// <summary>
        /// Looks up how many scope levels separate the item from its toggle item, climbs that many
        /// parents and asks the interactivity state whether the toggle keyed by that ancestor's Id,
        /// the toggle item name and the report's internal name has changed. Items with no ToggleMap
        /// entry report false.
        /// </summary>
        private bool IsToggleStateChanged(IDataScopeInternal dataScope, object itemDef, string toggleItem)
        {
            var ctx = _owner.RenderingContext;
            if (!ctx.ReportStore.ToggleMap.TryGetValue(itemDef, out var sequenceLength))
                return false;

            // The post-decrement makes the loop run exactly sequenceLength times; with 2 it climbs
            // two levels. Running out of parents leaves dataScope null and the result false.
            while (dataScope != null && sequenceLength-- > 0)
            {
                dataScope = dataScope.Parents.FirstOrDefault() as IDataScopeInternal;
                // A collection member is only a wrapper, so the climb takes one extra hop past it
                // without spending a level.
                if (dataScope is TablixDataMember { IsCollection: true })
                {
                    dataScope = dataScope.Parents.FirstOrDefault() as IDataScopeInternal;
                }
            }

            return (dataScope != null && ctx.Interactivity.ToggleStates.IsToggleStateChanged(new ReportItemKey(dataScope.Id, toggleItem, ctx.ReportInternalName)));
        }
    }

    internal sealed class HeaderBand : Band, IHeaderBand
    {
        internal HeaderBand(BandedList owner, PageReportModel.Band definition, IDataScopeInternal data) : base(owner, definition, data)
        {
        }
        public bool RepeatOnNewPage => Definition.RepeatOnNewPage;
        /// <summary>
        /// Equality requires the other object to be an IHeaderBand and then defers to the base
        /// comparison; GetHashCode stays with the base so equal bands hash alike.
        /// </summary>
        public override bool Equals(object obj)
        {
            var obj1 = obj as IHeaderBand;
            return obj1 != null && base.Equals(obj1);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
    internal sealed class FooterBand : Band, IFooterBand
    {
        internal FooterBand(BandedList owner, PageReportModel.Band definition, IDataScopeInternal data) : base(owner, definition, data)
        {
        }
        public bool RepeatOnNewPage => Definition.RepeatOnNewPage;
        public bool PrintAtBottom => Definition.PrintAtBottom;
        public override bool Equals(object obj)
        {
            var obj1 = obj as IFooterBand;
            return obj1 != null && base.Equals(obj1);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    internal sealed class DetailBand : Band
    {
        /// <summary>
        /// Every detail band uses the list's single Details definition and differs only in the row
        /// scope it is given.
        /// </summary>
        internal DetailBand(BandedList owner, IDataScopeInternal data) : base(owner, owner.Definition.Details, data)
        {
        }
    }

    internal sealed class BandedList : ReportItem, IBandedList, IOverflowItem, ISectionRegion, IPageRegion, IFixedSizeItem
    {
        /// <summary>
        /// The item definition must be a CustomReportItem and the scope a TablixData; otherwise the
        /// casts throw InvalidCastException. Definition is set before Init because Init reads it.
        /// </summary>
        public BandedList(IReportItemProgram<PageReportModel.ReportItem> program, IDataScopeInternal dataScope) : base(program, dataScope)
        {
            var item = (CustomReportItem)ReportItemDefinition;
            Definition = BandedListLoader.FromCustomReportItem(item);
            Init(item, (TablixData)dataScope);
        }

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
        public override bool KeepTogether => ((PageReportModel.ReportItem)Definition).KeepTogether;

        /// <summary>
        /// True when the report consumes container whitespace, or when the custom property
        /// "ConsumeWhiteSpace" exists and equals "True" ignoring case, so "true" counts but "yes"
        /// does not.
        /// </summary>
        public bool ConsumeWhiteSpace => ParentReport.ConsumeContainerWhitespace ||
                                         (((PageReportModel.ReportItem)Definition).CustomProperties["ConsumeWhiteSpace"] != null && ((PageReportModel.ReportItem)Definition).CustomProperties["ConsumeWhiteSpace"].Value.ToString().Equals("True", System.StringComparison.InvariantCultureIgnoreCase));

        private void Init(PageReportModel.CustomReportItem item, TablixData data)
        {
            // List-level header and footer are bound to the whole list data, not to a row or
            // group.
            if (Definition.Header != null)
            {
                Header = new HeaderBand(this, Definition.Header, data);
            }
            if (Definition.Footer != null)
            {
                Footer = new FooterBand(this, Definition.Footer, data);
            }

            // With an empty data body, the list still keeps any header and footer, but gets empty
            // groups and details.
            if (!data.Data.Body.Any())
            {
                Groups = ItemCollectionExtensions.Empty<IBandedListGroup>();
                Details = ItemCollectionExtensions.Empty<IBand>();
                return;
            }

            // The first row member is the root, and its members are either top-level group
            // instances or individual detail rows.
            var dataMember = data.RowMembers.First();
            if (Definition.Groups.Any())
            {
                // The first row grouping pairs with the first group definition; deeper levels are
                // paired inside RenderedBandedListGroup.
                var group = item.CustomData.DataRowGroupings[0];
                var groupDef = Definition.Groups.First();
                Groups = dataMember.Members
                                   .Select(m => new RenderedBandedListGroup(this, groupDef, m, group))
                                   .Cast<IBandedListGroup>()
                                   .ToItemCollection();
                Details = ItemCollectionExtensions.Empty<IBand>();
                return;
            }

            // Without group definitions, each root member becomes one detail band.
            Groups = ItemCollectionExtensions.Empty<IBandedListGroup>();
            Details = dataMember.Members.Select(m => new DetailBand(this, m))
                                .Cast<IBand>()
                                .ToLazyItemCollection();
        }
    }
}
