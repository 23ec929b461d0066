using System;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.PageReportModel;
using ParameterValue = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue;
using ParameterValueCollection = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValueCollection;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    /// <summary>
    /// Extension helpers over ParameterValueCollection that return a collection, so calls can be
    /// chained.
    /// </summary>
    internal static class ParameterValueExtensions
    {
        /// <summary>
        /// Only one branch runs, and the condition is evaluated at call time, not when the
        /// collection is built.
        /// </summary>
        public static ParameterValueCollection IfThenElse(this ParameterValueCollection elements, Func<bool> condition, Func<ParameterValueCollection, ParameterValueCollection> thenPath, Func<ParameterValueCollection, ParameterValueCollection> elsePath) =>
            condition() ? thenPath(elements) : elsePath(elements);

        /// <summary>
        /// Purpose: Gets the ParameterValueCollection ordered in an ascending manner.
        /// </summary>
        /// <param name="elements">The value collection of the parameter to be ordered.</param>
        /// <param name="condition">The condition that selects whether the label or the value is used as the sort key.</param>
        /// <param name="label">The label of parameters in the collection to used as a key for sorting.</param>
        /// <param name="value">The value of parameters in the collection to used as a key for sorting.</param>
        /// <returns>The ParameterValueCollection ordered in an ascending manner (importantly, not OrderedParameterValueCollection).</returns>
        public static ParameterValueCollection OrderBy(this ParameterValueCollection elements,
            OrderByCondition condition, Func<ParameterValue, object> label, Func<ParameterValue, object> value)
        {
            // With no sort key the same instance comes back, not a copy, so changes to the result
            // reach the caller's collection.
            if (condition == OrderByCondition.None) return elements;

            ParameterValueCollection result = new ParameterValueCollection();
            // LINQ OrderBy is stable, so values with equal keys keep their original relative
            // order.
            var ordered = condition == OrderByCondition.Label ? elements.Cast<ParameterValue>().OrderBy(label) : elements.Cast<ParameterValue>().OrderBy(value);
            // The result is a plain ParameterValueCollection filled in sorted order, never an
            // OrderedParameterValueCollection.
            result.AddRange(ordered.ToArray());

            return result;
        }

        /// <summary>
        /// Mirror of OrderBy with descending keys; None likewise returns the input instance
        /// unchanged.
        /// </summary>
        public static ParameterValueCollection OrderByDescending(this ParameterValueCollection elements, OrderByCondition condition, Func<ParameterValue, object> label, Func<ParameterValue, object> value)
        {
            if (condition == OrderByCondition.None) return elements;

            ParameterValueCollection result = new ParameterValueCollection();
            var ordered = condition == OrderByCondition.Label
                ? elements.Cast<ParameterValue>().OrderByDescending(label)
                : elements.Cast<ParameterValue>().OrderByDescending(value);
            result.AddRange(ordered.ToArray());

            return result;
        }
    }
}
