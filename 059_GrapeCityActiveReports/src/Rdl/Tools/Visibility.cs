/*
 * Extension helpers over the report model: one decides whether an Action has any target, and the
 * rest sum Length values, add a sequence to a collection and run a delegate over a sequence.
 */
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Rdl.Tools
{
    public static class ActionExtensions
    {
        /// <summary>
        /// An action counts as empty when it is null, or when it has no bookmark link, no
        /// hyperlink, no drillthrough report name, no slicers and no apply-parameters; any one of
        /// these makes it non-empty.
        /// </summary>
        public static bool IsEmpty(this GrapeCity.ActiveReports.PageReportModel.Action action)
        {
            if (action == null)
            {
                return true;
            }

            if (action.BookmarkLink.IsNullOrEmpty() && action.Hyperlink.IsNullOrEmpty() &&
                (action.Drillthrough == null || action.Drillthrough.ReportName.IsNullOrEmpty()) &&
                (action.Slice == null || action.Slice.Slicers.Count == 0) &&
                (action.ApplyParameters == null || action.ApplyParameters.Parameters.Count == 0))
            {
                return true;
            }
            
            return false;
        }
    }

    public static class CollectionExtensions
    {
        /// <summary>
        /// Starts from Length.Zero, so an empty sequence sums to zero.
        /// </summary>
        public static PageReportModel.Length Sum(this System.Collections.Generic.IEnumerable<PageReportModel.Length> seq)
            => seq.Aggregate(PageReportModel.Length.Zero, (a, b) => a + b);

        /// <summary>
        /// Returns the same collection so calls can be chained; a null items sequence adds nothing.
        /// </summary>
        public static TCollection AddRange<TCollection, TItem>(this TCollection collection, System.Collections.Generic.IEnumerable<TItem> items) where TCollection : System.Collections.Generic.ICollection<TItem>
        {
            if (items == null)
                return collection;
            foreach (var item in items)
                collection.Add(item);
            return collection;
        }
        
        /// <summary>
        /// Performs the specified action for each element of the <see cref="IEnumerable{T}"/>.
        /// </summary>
        /// <typeparam name="T">The type of the elements of <paramref name="enumerable"/>.</typeparam>
        /// <param name="enumerable">The enumerable to iterate over.</param>
        /// <param name="action">The action to perform on each element.</param>
        internal static void ForEach<T>(this System.Collections.Generic.IEnumerable<T> enumerable, System.Action<T> action)
        {
            // Runs eagerly, unlike deferred LINQ operators, so the sequence is enumerated during
            // this call.
            foreach (var item in enumerable)
            {
                action(item);
            }
        }
    }
}
