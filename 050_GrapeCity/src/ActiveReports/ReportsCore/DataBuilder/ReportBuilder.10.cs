/*
 * Builds the data-engine form of a report tablix from the page report model. CreateMembersContexts
 * walks the member tree first and gives each member a context derived from its parent's context
 * and its own grouping. Member then looks up that context, turns the member's header into Content
 * of field expressions and nested regions, and recurses into its children. Cell does the same for
 * body cells. A shape extension lists the shape's expression-valued properties.
 */
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Linq;
using TablixMember = GrapeCity.ActiveReports.PageReportModel.TablixMember;
using DataTablixMember = GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixMember;

namespace GrapeCity.ActiveReports.ReportsCore.DataBuilder
{
    public static partial class ReportBuilder
    {
        private static partial class Tablix
        {
            /// <summary>
            /// Returns a context for every member at any depth, keyed by member, so that Member can
            /// look each one up later.
            /// </summary>
            private static Dictionary<TablixMember, Context> CreateMembersContexts(Context ctx, TablixHierarchy tablix)
            {
                var dict = new Dictionary<TablixMember, Context>();
                CreateContexts(ctx, tablix.TablixMembers, dict);
                return dict;
            }

            private static void CreateContexts(Context parentCtx, IEnumerable<TablixMember> tablixMembers, IDictionary<TablixMember, Context> ctxs)
            {
                foreach (var member in tablixMembers)
                {
                    // Each child context comes from its parent's context plus its own grouping, so
                    // nested groups form a chain of contexts that mirrors the hierarchy.
                    var ctx = parentCtx.MakeChildContext(member.Grouping);
                    // Add throws if the same member object appears twice in the tree.
                    ctxs.Add(member, ctx);
                    CreateContexts(ctx, member.TablixMembers, ctxs);
                }
            }

            private static Content Cell(Context ctx, TablixCell cell)
            {
                // When the cell has no report item, CollectItems yields nothing and the cell
                // becomes Content.Empty.
                var items = CollectItems(ctx, cell).ToArray();
                if (cell.CellContents?.ReportItem == null)
                    return Content.Empty;
                var fields = Fields(items, ctx);

                var regions = Regions(ctx, items, false, true).ToArray();
                return new Content(fields, regions);
            }

            private static DataTablixMember Member(TablixMember member, IDictionary<TablixMember, Context> ctxs, bool hasInteractiveFilters)
            {
                var body = member.TablixHeader?.CellContents?.ReportItem;
                // The member must already be in the dictionary built by CreateMembersContexts;
                // otherwise the indexer throws.
                var ctx = ctxs[member];
                var scopeItems = body != null
                    ? GetScopeItems(ctx, body).ToArray()
                    : Array.Empty<ReportItem>();
                var memberCtx = ctx;
                // In the lowest group instance, we have detail row with the lowest group label and will make it
                // overwrite the previously written data fields. So we need to store grouping labels
                // in data of grouping instance (like it's done for other grouping instances)
                if (scopeItems.Any() && member.Grouping != null && !member.TablixMembers.Any()
                    && !(member.IsRecursiveHierarchy() && member.IsSelfToggled()))
                {
                    // This extra child context is used only to build the header regions below;
                    // field collection still uses ctx.
                    memberCtx = ctx.MakeChildContext(string.Empty);
                    var texts = scopeItems.OfType<TextBox>().ToArray();
                    memberCtx.RegisterTablixTextBoxes(texts);
                }

                // The sort fields combine those the context gathers for the grouping with the
                // member's own SortBy expressions.
                var sortFields = ctx.GetAllSortFields(member.Grouping).Concat(GetSortFields(member.Sorting)).ToArray();
                // Uniq drops repeated expressions, such as a group expression that is also a sort
                // expression.
                var headerFields = Concat(
                    GroupFields(member.Grouping),
                    Fields(member.Visibility),
                    scopeItems.SelectMany(t => t.MapOrDefault(reportItem => Fields(reportItem, ctx))),
                    sortFields
                ).Uniq().ToArray();
                // Extra fields are added only when interactive filters exist. A non-empty grouping
                // label wins; otherwise only the first group expression counts. For example, an
                // empty label with two group expressions uses the fields of the first one alone.
                var fields = hasInteractiveFilters
                    ? member.Grouping?.Label != null && !member.Grouping.Label.IsEmptyString
                        ? Fields(member.Grouping.Label).ToArray()
                        : member.Grouping?.GroupExpressions.Any() == true
                            ? Fields(member.Grouping.GroupExpressions[0]).ToArray()
                            : Array.Empty<ExpressionInfo>()
                    : Array.Empty<ExpressionInfo>();

                // The header is Content.Empty only when there are no header fields, no scope items
                // and no filter fields.
                var header = headerFields.Length != 0 || scopeItems.Length != 0 || fields.Length != 0
                    ? new Content(
                        headerFields.Concat(fields),
                        Regions(memberCtx, scopeItems.Where(IsRegion), false, true).ToArray()
                    )
                    : Content.Empty;
                // Children are built by the same recursion and share the same context dictionary
                // and filter flag.
                return new DataTablixMember(
                    Group(member.Grouping),
                    Sort(member.Sorting),
                    header,
                    member.TablixMembers.Select(m => Member(m, ctxs, hasInteractiveFilters))
                );
            }

            private static IEnumerable<ReportItem> CollectItems(Context ctx, TablixCorner corner)
            {
                // Flattens corner rows into their cells and gathers the scope items of each cell's
                // contents.
                if (corner != null)
                    return from c in corner.ConsOrNil()
                           from r in c.TablixCornerRows
                           from cell in r.TablixCornerCell
                           from t in CollectItems(ctx, cell.CellContents)
                           select t;
                return Enumerable.Empty<ReportItem>();
            }

            private static IEnumerable<ReportItem> CollectItems(Context ctx, TablixCell cell)
            {
                if (cell == null)
                    return Enumerable.Empty<ReportItem>();
                return CollectItems(ctx, cell.CellContents);
            }

            /// <summary>
            /// CollectItems returns an empty sequence when contents or its report item is null.
            /// </summary>
            private static IEnumerable<ReportItem> CollectItems(Context ctx, CellContents contents)
            {
                if (contents?.ReportItem == null)
                    return Enumerable.Empty<ReportItem>();
                return GetScopeItems(ctx, contents.ReportItem);
            }

            private static ExpressionInfo[] GetSortFields(IEnumerable<SortBy> sorting)
            {
                // A null sorting list gives an empty array, so callers can concatenate without a
                // null check.
                return sorting == null ? new ExpressionInfo[0] : sorting.Select(sb => sb.SortExpression).ToArray();
            }
        }


        /// <summary>
        /// Holds a start and end value of the same type.
        /// </summary>
        private class Range<T>
        {
            public T Start { get; set; }

            public T End { get; set; }
        }

        /// <summary>
        /// Yields only properties holding expressions, never constant values. Corner radii come
        /// first, in the order bottom-left, bottom-right, top-left, top-right, and the shape style
        /// comes last.
        /// </summary>
        internal static IEnumerable<ExpressionInfo> Expressions(this ShapeBase shape)
        {
            var radius = shape.RoundingRadius;
            if (radius.BottomLeft.IsExpression)
                yield return radius.BottomLeft;
            if (radius.BottomRight.IsExpression)
                yield return radius.BottomRight;
            if (radius.TopLeft.IsExpression)
                yield return radius.TopLeft;
            if (radius.TopRight.IsExpression)
                yield return radius.TopRight;

            if (shape.ShapeStyle.IsExpression)
                yield return shape.ShapeStyle;
        }
    }
}
