/*
 * A data region made of fixed pages, with its own grouping and sorting. Each page added to Pages
 * is given this region as its Parent through the collection's ItemAdded event. Report items, child
 * scopes and components are all built from the pages each time they are read. Validate checks
 * grouping and sorting, then runs base validation with two optional flags set in the context.
 * GetExpressions gathers base, sort and grouping expressions.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    [ToolboxItem(false)] // hide from tool box
    public sealed class FixedPage : DataRegion, IReportComponentContainer
    {

        /// <summary>
        /// The handler is attached right after Pages is created, so every later addition has its
        /// Parent set.
        /// </summary>
        public FixedPage()
        {
            Grouping = new Grouping();
            Sorting = new SortByCollection();
            Pages = new PageCollection();
            Pages.ItemAdded += Pages_ItemAdded;
        }

        void Pages_ItemAdded(object sender, PageCollectionEventArgs e)
        {
            // Parent is set on each added page; no handler is attached for removal.
            e.Value.Parent = this;
        }

        /// <summary>
        /// Contains the GroupItem element information.
        /// </summary>
        public Grouping Grouping { get; set; }

        /// <summary>
        /// Returns a collection containing the ReportItemSortBy elements. 
        /// </summary>
        public SortByCollection Sorting { get; private set; }

        /// <summary>
        /// Collection of Page elements.
        /// </summary>
        public PageCollection Pages { get; private set; }

        /// <inheritdoc />
        public ReportComponentCollection Components
        {
            // Builds a new collection from the current pages on every read, so changes made to it
            // do not reach Pages.
            get { return new ReportComponentCollection(Pages.Cast<IReportComponent>().ToArray()); }
        }

        /// <summary>
        /// Returns all the report items of the <see cref="Pages"/>.
        /// </summary>
        public IEnumerable<ReportItem> ReportItems
        {
            get
            {
                // A deferred query that flattens each page's items in page order. It reflects
                // Pages as they are at the time it is enumerated.
                return
                    from page in Pages
                    from ri in page.ReportItems
                    select ri;
            }
        }

        /// <inheritdoc />
        public override IEnumerable ChildScopes
        {
            // Keeps only in-scope items that define scopes, and copies them into a list when read.
            get { return this.ReportItemsInScope.OfType<IScopeDefinition>().ToList(); }
        }

        /// <inheritdoc />
        public override IEnumerable ReportItemsInScope
        {
            get { return RomUtils.GetReportItemsFromScopeRecursively(this.ReportItems); }
        }

        /// <inheritdoc />
        public override ValidationEntry[] Validate(ValidationContext context)
        {
            // Grouping is validated only when it has at least one group expression; an empty
            // Grouping adds nothing.
            if (context == null) throw new System.ArgumentNullException("context");
            List<ValidationEntry> validationEntries = new List<ValidationEntry>();
            if (this.Grouping.GroupExpressions.Count > 0)
            {
                validationEntries.AddRange(this.Grouping.Validate(context));
            }
            foreach (SortBy sortBy in this.Sorting)
            {
                validationEntries.AddRange(sortBy.Validate(context));
            }
            // Both flags are in the context only while base.Validate runs, and are removed in
            // reverse order afterwards.
            context.ContextualInformation.Add("DataSetIsOptional", true);
            context.ContextualInformation.Add("NameIsOptional", true);
            validationEntries.AddRange(base.Validate(context));
            context.ContextualInformation.Remove("NameIsOptional");
            context.ContextualInformation.Remove("DataSetIsOptional");
            return validationEntries.ToArray();
        }
        /// <inheritdoc />
        public override ExpressionInfo[] GetExpressions()
        {
            // Order is base expressions, then one sort expression per SortBy, then grouping
            // expressions. Null entries from any of these are dropped at the end.
            var sortExpressions = base.GetExpressions().Concat(Sorting.Select(s => s.SortExpression));
            // Include Grouping Level Expression
            var groupingExpressions =
                Grouping == null ? Enumerable.Empty<ExpressionInfo>() : Grouping.GetExpressions();
            return sortExpressions.Concat(groupingExpressions).Where(x => x != null).ToArray();
        }
    }
}
