/*
 * Parses a path string made of a leading "$" and bracketed subscripts into a list of index, slice
 * and conditional subscript objects, and filters point views with a conditional expression. _build
 * first swaps quoted and ?( ) bracket contents for numbered [#n] placeholders held in a per-call
 * SubExpressionTable, strips whitespace, then walks the brackets left to right, restoring each
 * placeholder before classifying it. Any subscript that fits no form, or any gap between brackets,
 * makes the whole parse return null. PointViewConditionalFilter evaluates its expression against
 * each item and keeps those whose result converts to true.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DataPointPointPathExpressionBuilder : IDataPointPointPathExpressionBuilder
    {
        /// <summary>
        /// A single shared instance works because _build keeps all its parse state in locals and a
        /// fresh SubExpressionTable.
        /// </summary>
        public static readonly _DataPointPointPathExpressionBuilder _defaultBuilder = new _DataPointPointPathExpressionBuilder();

        /// <summary>
        /// Returns null for null or empty input and for any malformed path; "$" alone yields an
        /// empty list.
        /// </summary>
        public List<IDataPointPointPathExpression> _build(string expression)
        {
            var table = new SubExpressionTable();
            if (expression == null || expression == "")
            {
                return null;
            }

            table.subExpressions = new List<string>();
            // Quoted and conditional contents become [#n] placeholders first, so the whitespace
            // stripping and the bracket splitting below cannot alter spaces or brackets inside
            // them.
            var normalized = expression.replace(new RegExp("\\[\\s*(?:('.*?')|\\?\\s*(\\(.*?\\)))\\s*\\]", "g"), new Func<string, string, string, string>(table.ReplaceSubExpression));
            normalized = normalized.replace(new RegExp("(\\s*)", "g"), "");

            // Requires the string to start with "$" and, if anything follows, to end with "]".
            if (!new RegExp("^\\$(\\[.*?\\])?$", "").test(normalized))
            {
                return null;
            }

            var expressions = new List<IDataPointPointPathExpression>();

            var regexp = new RegExp("\\[(.*?)\\]", "g");
            // Position 1 is the first character after the "$".
            double index = 1;
            RegExpArray m;

            while ((m = regexp.exec(normalized)) != null)
            {
                // Each bracket must start exactly where the previous one ended, so any text
                // between or before brackets rejects the path.
                if (m.index != index)
                {
                    return null;
                }

                var list = m[1];
                list = list.replace(new RegExp("#([0-9]+)", "g"), new Func<string, string, string>(table.LookupSubExpression));

                // The index test runs before the slice test because a plain integer such as "3"
                // also satisfies the slice pattern.
                if (this.IsIndex(list))
                {
                    var ds = new RegExp("^((?:-|\\+)?\\d+)$", "").exec(list);

                    if ((ds != null) && (ds[1] != null) && (ds[1] != ""))
                    {
                        expressions.push(new _DataPointPointPathIndexExpression(Functions.parseFloat(ds[1])));
                    }
                }
                else if (this.IsSlice(list))
                {
                    double? start = null;
                    double? end = null;
                    double? step = null;
                    // Start is required and end and step are optional, so "1::" gives start 1 with
                    // end and step left null.
                    var ds2 = new RegExp("^((?:-|\\+)?\\d+)(?:\\:((?:-|\\+)?\\d+)*)?(?:\\:((?:-|\\+)?\\d+)*)?$", "").exec(list);
                    if ((ds2 != null))
                    {
                        if ((ds2[1] != null) && (ds2[1] != ""))
                        {
                            start = Functions.parseFloat(ds2[1]);
                        }

                        if ((ds2[2] != null) && (ds2[2] != ""))
                        {
                            end = Functions.parseFloat(ds2[2]);
                        }

                        if ((ds2[3] != null) && (ds2[3] != ""))
                        {
                            step = Functions.parseFloat(ds2[3]);
                        }

                        expressions.push(new _DataPointPointPathSliceExpression(start, end, step));
                    }
                }
                else if (this.IsConditional(list))
                {
                    var ey = new RegExp("^\\?\\((.*)\\)$", "").exec(list);
                    if ((ey != null))
                    {
                        var fn = ey[1];
                        if ((fn != null) && (fn != ""))
                        {
                            expressions.push(new _DataPointPointPathConditionalExpression(fn));
                        }
                    }
                }
                else
                {
                    // A quoted name restored from the table, such as "'a'", matches none of the
                    // three forms and lands here, so the whole parse returns null.
                    return null;
                }

                index += m[0].Length;
            }

            // Example: "$[0][1:3]" has length 9; the first match at 1 is 3 long, giving 4, and the
            // second at 4 is 5 long, giving 9, which equals the length, so an index 0 and a slice
            // 1..3 are returned.
            if ((index == normalized.Length))
            {
                return expressions;
            }

            return null;
        }

        private bool IsIndex(string a)
        {
            if ((a != null) && (a != ""))
            {
                return new RegExp("^(?:-|\\+)?\\d+$", "").test(a);
            }

            return false;
        }

        private bool IsSlice(string a)
        {
            if ((a != null) && (a != ""))
            {
                return new RegExp("^(?:-|\\+)?\\d+(?:\\:(?:(?:-|\\+)?\\d+)*){0,2}$", "").test(a);
            }

            return false;
        }

        private bool IsConditional(string a)
        {
            if ((a != null) && (a != ""))
            {
                return new RegExp("^\\?\\(.*\\)$", "").test(a);
            }

            return false;
        }

        /// <summary>
        /// Holds the contents pulled out of brackets, in order, so that placeholder #n refers to
        /// entry n.
        /// </summary>
        private sealed class SubExpressionTable
        {
            public List<string> subExpressions;

            public SubExpressionTable()
            {
            }

            internal string ReplaceSubExpression(string match, string quoted, string condition)
            {
                if ((quoted != null) && (quoted != ""))
                {
                    string prefix = "[#";
                    // push returns the new length, so subtracting 1 gives the position of the item
                    // just added.
                    var position = this.subExpressions.push(quoted) - 1;
                    return prefix + position.ToString() + "]";
                }

                {
                    string prefix = "[#";
                    // The "?" is put back in front of the parenthesized condition so that the
                    // restored text is recognized by IsConditional.
                    var position = this.subExpressions.push("?" + condition) - 1;
                    return prefix + position.ToString() + "]";
                }
            }

            internal string LookupSubExpression(string match, string position)
            {
                // The digits captured after "#" are turned back into the table position assigned
                // in ReplaceSubExpression.
                return this.subExpressions.get(Functions.parseFloat(position));
            }
        }
    }

    public class _DataPointPointPathIndexExpression : IDataPointPointPathIndexExpression
    {
        private double indexValue;

        public _DataPointPointPathIndexExpression(double index)
        {
            _index = index;
        }

        public double _index
        {
            get
            {
                return indexValue;
            }

            private set
            {
                indexValue = value;
            }
        }
    }

    /// <summary>
    /// A null start, end or step means that part was left empty in the slice text.
    /// </summary>
    public class _DataPointPointPathSliceExpression : IDataPointPointPathSliceExpression
    {
        private double? startValue;
        private double? endValue;
        private double? stepValue;

        public _DataPointPointPathSliceExpression(double? start, double? end, double? step)
        {
            _start = start;
            _end = end;
            _step = step;
        }

        public double? _start
        {
            get
            {
                return startValue;
            }

            private set
            {
                startValue = value;
            }
        }

        public double? _end
        {
            get
            {
                return endValue;
            }

            private set
            {
                endValue = value;
            }
        }

        public double? _step
        {
            get
            {
                return stepValue;
            }

            private set
            {
                stepValue = value;
            }
        }
    }

    /// <summary>
    /// Keeps the items for which the stored expression evaluates to a truthy value.
    /// </summary>
    public class PointViewConditionalFilter<T> : ConditionalFilter<T>
        where T : IPointView
    {
        private readonly IPointPathExpression expression;

        public PointViewConditionalFilter(string jsExpression)
        {
            expression = new _PointPathExpression(jsExpression);
        }

        public override List<T> _filter(List<T> arr)
        {
            return arr.filter(new Func<T, bool>(this.Matches));
        }

        /// <summary>
        /// Items that are not IPointPathExpressionAdapter cannot be evaluated and are always
        /// filtered out.
        /// </summary>
        private bool Matches(T a)
        {
            if (a is IPointPathExpressionAdapter)
            {
                return _Util.toBoolean(expression._evaluate((IPointPathExpressionAdapter)a));
            }

            return false;
        }
    }

    public abstract class ConditionalFilter<T> : IArrayFilter<T>
    {
        public abstract List<T> _filter(List<T> arr);
    }
}
