/*
 * Turns a list of point path expressions into a chain of array filters, then applies them in order
 * to a list, each filter getting the previous one's output. Subclasses choose the concrete filter
 * made for index, slice and conditional expressions.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Chart
{
	public abstract class PointPathBuilder<T>
	{
		public PointPathBuilder(List<IDataPointPointPathExpression> expression)
		{
			_expression = expression;
		}

		readonly List<IDataPointPointPathExpression> _expression;

		public List<T> _build(List<T> arr)
		{
			var result = arr;
			// The filters are rebuilt from the stored expressions on every call.
			foreach (var f in _createFilters(_expression))
			{
				// Once a filter returns null, later filters are skipped and null is returned. A
				// null arr also yields null, and an empty expression list returns arr unchanged.
				if (result != null)
				{
					result = f._filter(result);
				}
			}
			return result;
		}

		protected List<IArrayFilter<T>> _createFilters(List<IDataPointPointPathExpression> pointPathExpressions)
		{
			var filters = new List<IArrayFilter<T>>();
			foreach (var i in pointPathExpressions)
			{
				// Any expression that is none of these three kinds adds no filter. Filter order
				// follows expression order.
				if (i is IDataPointPointPathIndexExpression)
				{
					var v = (IDataPointPointPathIndexExpression)i;
					filters.push(_getIndexFilter(v._index));
				}
				else if (i is IDataPointPointPathSliceExpression)
				{
					var v = (IDataPointPointPathSliceExpression)i;
					filters.push(_getSliceFilter(v._start, v.End, v.Step));
				}
				else if (i is IDataPointPointPathConditionalExpression)
				{
					var v = (IDataPointPointPathConditionalExpression)i;
					filters.push(_getConditionalFilter(v._condition));
				}
			}
			return filters;
		}

		protected abstract _IndexFilter<T> _getIndexFilter(double index);

		protected abstract _SliceFilter<T> _getSliceFilter(double? start, double? end = null, double? step = null);

		protected abstract ConditionalFilter<T> _getConditionalFilter(string condition);
	}
}
