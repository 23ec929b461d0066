/*
 * Extension helpers for composing ParameterValueCollection transformations, such as choosing one
 * of two pipelines and sorting values by label or by value.
 */
namespace GrapeCity.ActiveReports.Viewer.Common.Rdlx
{
    using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
    using GrapeCity.ActiveReports.PageReportModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal static class ParameterValueCollectionExtention
    {
        public static ParameterValueCollection IfThenElse(this ParameterValueCollection elements, Func<bool> condition, Func<ParameterValueCollection, ParameterValueCollection> thenPath, Func<ParameterValueCollection, ParameterValueCollection> elsePath)
        {
            // The condition is evaluated once, at call time, and only the chosen branch runs.
            return (condition()) ? thenPath(elements) : elsePath(elements);
        }

        public static ParameterValueCollection OrderBy(this ParameterValueCollection elements, OrderByCondition condition, Func<ParameterValue, object> label, Func<ParameterValue, object> value)
        {
            // None returns the same collection instance rather than a copy, so later changes to
            // the result also affect the input.
            if (condition == OrderByCondition.None)
            {
                return elements;
            }

            ParameterValueCollection result = new ParameterValueCollection();
            // Label uses the label selector and any other non-None condition uses the value
            // selector. The sort is stable, so labels b, a, c come out as a, b, c and equal keys
            // keep their input order.
            var tmp = (condition == OrderByCondition.Label)
                ? elements.Cast<ParameterValue>().OrderBy(label)
                : elements.Cast<ParameterValue>().OrderBy(value);
            result.AddRange(tmp.ToArray());
            return result;
        }

        public static ParameterValueCollection OrderByDescending(this ParameterValueCollection elements, OrderByCondition condition, Func<ParameterValue, object> label, Func<ParameterValue, object> value)
        {
            if (condition == OrderByCondition.None)
            {
                return elements;
            }

            ParameterValueCollection result = new ParameterValueCollection();
            // The selector is chosen as in OrderBy but the order is reversed, so values 1, 3, 2
            // come out as 3, 2, 1.
            IOrderedEnumerable<ParameterValue> tmp = (condition == OrderByCondition.Label)
                ? elements.Cast<ParameterValue>().OrderByDescending(label)
                : elements.Cast<ParameterValue>().OrderByDescending(value);
            result.AddRange(tmp.ToArray());
            return result;
        }
    }
}
