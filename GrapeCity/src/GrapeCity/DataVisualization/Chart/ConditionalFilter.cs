/*
 * Keeps only the list items that are IPointPathExpressionAdapter instances and for which one
 * point-path expression, parsed in the constructor and reused on every call, evaluates to a truthy
 * value. The abstract base only fixes the _filter signature of IArrayFilter.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class PointViewConditionalFilter<T> : ConditionalFilter<T> where T : IPointView
    {
        private readonly IPointPathExpression _expression;

        public PointViewConditionalFilter(string jsExpression)
        {
            this._expression = new _PointPathExpression(jsExpression);
        }

        public override List<T> _filter(List<T> arr)
        {
            return arr.filter(a =>
            {
                if (a is IPointPathExpressionAdapter)
                {
                    return _Util.toBoolean(this._expression._evaluate((IPointPathExpressionAdapter)a));
                }

                // Items that are not adapters are always dropped.
                return false;
            });
        }
    }

    public abstract class ConditionalFilter<T> : IArrayFilter<T>
    {
        public abstract List<T> _filter(List<T> arr);
    }
}
