/*
 * A data region whose content is a list of pages, with its own grouping and sorting. The ItemAdded
 * handler wired in the constructor sets this region as the parent of each page added to the
 * collection. Report items are gathered from all pages in page order, and scopes are found among
 * them recursively. Validate checks grouping and sorting first. It then runs the base data region
 * validation with flags that make the data set and the name optional, and removes the flags
 * afterward.
 */
namespace GrapeCity.ActiveReports.PageReportModel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using GrapeCity.ActiveReports.Rdl.Validation;
    using GrapeCity.Enterprise.Data.Expressions;

    [ToolboxItem(false)]
    public sealed class FixedPage : DataRegion, IReportComponentContainer
    {
        public FixedPage()
        {
            Grouping = new Grouping();
            Sorting = new SortByCollection();
            Pages = new PageCollection();
            // Pages has a private setter, so the one collection this handler watches cannot be
            // swapped out from outside.
            Pages.ItemAdded += OnItemAdded;
        }

        private void OnItemAdded(object sender, PageCollectionEventArgs e)
        {
            e.Value.Parent = this;
        }

        public Grouping Grouping { get; set; }

        public SortByCollection Sorting { get; private set; }
       
        public PageCollection Pages { get; private set; }

        /// <summary>
        /// Builds a new collection from the current pages on every read.
        /// </summary>
        public ReportComponentCollection Components => new ReportComponentCollection(Pages.Cast<IReportComponent>().ToArray());

        public IEnumerable<ReportItem> ReportItems => Pages.SelectMany(page => page.ReportItems, (page, it) => it);

        public override IEnumerable ChildScopes => ReportItemsInScope.OfType<IScopeDefinition>().ToList();

        public override IEnumerable ReportItemsInScope => RomUtils.GetReportItemsFromScopeRecursively(ReportItems);

        public override ValidationEntry[] Validate(ValidationContext context)
		{
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            var result = new List<ValidationEntry>();

            // Grouping is checked only when it has at least one group expression.
            if (Grouping.GroupExpressions.Count > 0)
                result.AddRange(Grouping.Validate(context));

            foreach (var item in this.Sorting)
            {
                result.AddRange(item.Validate(context));
            }

            // The flags exist only while the base validation runs. They are removed in reverse
            // order right after it returns.
            context.ContextualInformation.Add("DataSetIsOptional", true);
            context.ContextualInformation.Add("NameIsOptional", true);

            result.AddRange(base.Validate(context));

            context.ContextualInformation.Remove("NameIsOptional");
            context.ContextualInformation.Remove("DataSetIsOptional");

            return result.ToArray();
        }

        public override ExpressionInfo[] GetExpressions()
		{
            // Grouping has a public setter and may be null. In that case only the base and sort
            // expressions are returned. Null expressions are dropped from the result.
            var result = base.GetExpressions()
                .Concat(Sorting.Select(s => s.SortExpression))
                .Concat(Grouping == null ? Enumerable.Empty<ExpressionInfo>() : Grouping.GetExpressions())
                .Where(x => x != null).ToArray();

            return result;
        }
    }
}
