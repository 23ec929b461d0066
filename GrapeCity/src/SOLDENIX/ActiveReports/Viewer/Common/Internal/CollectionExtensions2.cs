/*
 * Extension helpers that reshape a ParameterValueCollection. One picks between two transformation
 * delegates based on a condition. The other two sort the values ascending or descending by either
 * a label key or a value key, so calls can be chained fluently.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.PageReportModel;
using ParameterValue = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue;
using ParameterValueCollection = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValueCollection;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal static class CollectionExtensions2
    {
        /// <summary>
        /// Evaluates condition exactly once, passes the same collection to one of the two delegates
        /// and returns that delegate's result; the other delegate is never invoked.
        /// </summary>
        public static ParameterValueCollection IfThenElse(this ParameterValueCollection elements,
            Func<bool> condition,
            Func<ParameterValueCollection, ParameterValueCollection> thenPath,
            Func<ParameterValueCollection, ParameterValueCollection> elsePath)
        {
            return !condition() ? elsePath(elements) : thenPath(elements);
        }

        public static ParameterValueCollection OrderBy(this ParameterValueCollection elements,
            OrderByCondition condition,
            Func<ParameterValue, object> label,
            Func<ParameterValue, object> value)
        {
            // None returns the input instance itself rather than a copy, so a caller may get back
            // the very collection it passed in.
            if (condition == OrderByCondition.None)
            {
                return elements;
            }

            ParameterValueCollection result = new ParameterValueCollection();
            // Any condition other than Label falls through to the value key. LINQ's OrderBy is
            // stable, so for items X(key 2), Y(key 1) and Z(key 1) the result is Y, Z, X.
            var sortedElements = condition == OrderByCondition.Label
                ? elements.Cast<ParameterValue>().OrderBy(label)
                : elements.Cast<ParameterValue>().OrderBy(value);
            // ToArray materializes the sort before AddRange, so the result is a new collection and
            // the input keeps its order.
            result.AddRange(sortedElements.ToArray());
            return result;
        }

        public static ParameterValueCollection OrderByDescending(this ParameterValueCollection elements,
            OrderByCondition condition,
            Func<ParameterValue, object> label,
            Func<ParameterValue, object> value)
        {
            // As in OrderBy, None returns the input instance unsorted.
            if (condition == OrderByCondition.None)
            {
                return elements;
            }

            ParameterValueCollection result = new ParameterValueCollection();
            // The descending sort is still stable, so X(key 2), Y(key 1) and Z(key 1) come out as
            // X, Y, Z.
            var sortedElements = condition == OrderByCondition.Label
                ? elements.Cast<ParameterValue>().OrderByDescending(label)
                : elements.Cast<ParameterValue>().OrderByDescending(value);
            result.AddRange(sortedElements.ToArray());
            return result;
        }
    }
}
