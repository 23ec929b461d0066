/*
 * Parses a point-path string such as "$[0][1:4][?(cond)]" into an ordered list of index, slice and
 * conditional expressions, or returns null when the string is null or malformed. Quoted literals
 * and filter conditions are first swapped for numbered placeholders, so whitespace inside them
 * survives the removal of all other whitespace. Each bracket is then matched in turn, its
 * placeholders are restored, and the private tests decide its kind.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DataPointPointPathExpressionBuilder : IDataPointPointPathExpressionBuilder
    {
        public static readonly _DataPointPointPathExpressionBuilder _defaultBuilder = new _DataPointPointPathExpressionBuilder();
        public List<IDataPointPointPathExpression> _build(string expression)
        {
            if (expression == null)
            {
                return null;
            }
            var stringArray = new List<string>();
            // Each quoted literal or "?(...)" filter becomes "[#n]", where n is its position in
            // stringArray; push returns the new length, hence the minus one.
            var expr = expression.replace(new RegExp(@"\[\s*(?:('.*?')|\?\s*(\(.*?\)))\s*\]", "g"),
                (_, str, condition) =>
                {
                    if (str != null && str != "")
                    {
                        var i = stringArray.push(str) - 1;
                        return "[#" + i + "]";
                    }
                    else
                    {
                        var i = stringArray.push("?" + condition) - 1;
                        return "[#" + i + "]";
                    }
                })
                .replace(new RegExp(@"(\s*)", "g"), "");

            // Requires a leading "$" and, if anything follows it, a final "]"; a bare "$" passes
            // and yields an empty list.
            if (!new RegExp(@"^\$(\[.*?\])?$", "").test(expr))
            {
                return null;
            }

            var rlt = new List<IDataPointPointPathExpression>();
            var myRegexp = new RegExp(@"\[(.*?)\]", "g");
            // Position just past the "$"; each bracket must begin exactly here.
            var exprIndex = 1d;
            RegExpArray match;
            while ((match = myRegexp.exec(expr)) != null)
            {
                // Any character before or between brackets, as in "$[0]x[1]", breaks adjacency and
                // rejects the whole path.
                if (match.index != exprIndex)
                {
                    return null;
                }

                // Puts the saved literal or condition back in place of each "#n".
                var exp = match[1].replace(new RegExp("#([0-9]+)", "g"),
                    (_, literalIndex) => stringArray.get(Functions.parseFloat(literalIndex)));

                // Checked before isSlice because the slice pattern also accepts a plain integer
                // such as "-2".
                if (this.isIndex(exp))
                {
                    var index = new RegExp(@"^((?:-|\+)?\d+)$", "").exec(exp);
                    if (index != null && index[1] != null && index[1] != "")
                    {
                        rlt.push(new _DataPointPointPathIndexExpression(Functions.parseFloat(index[1])));
                    }
                }
                else if (this.isSlice(exp))
                {
                    // Start is required; end and step are optional, so "2::-1" gives start 2, end
                    // null, step -1.
                    var arr3 = new RegExp(@"^((?:-|\+)?\d+)(?:\:((?:-|\+)?\d+)*)?(?:\:((?:-|\+)?\d+)*)?$", "").exec(exp);
                    if (arr3 != null)
                    {
                        var start = default(double?);
                        var end = default(double?);
                        var step = default(double?);
                        if (arr3[1] != null && arr3[1] != "")
                        {
                            start = Functions.parseFloat(arr3[1]);
                        }
                        if (arr3[2] != null && arr3[2] != "")
                        {
                            end = Functions.parseFloat(arr3[2]);
                        }
                        if (arr3[3] != null && arr3[3] != "")
                        {
                            step = Functions.parseFloat(arr3[3]);
                        }
                        rlt.push(new _DataPointPointPathSliceExpression(start, end, step));
                    }
                }
                else if (this.isFilter(exp))
                {
                    var conditionMatch = new RegExp(@"^\?\((.*)\)$", "").exec(exp);
                    if (conditionMatch != null)
                    {
                        var conditionExpr = conditionMatch[1];
                        // An empty condition, as in "?()", adds nothing, but parsing continues.
                        if (conditionExpr != null && conditionExpr != "")
                        {
                            rlt.push(new _DataPointPointPathConditionalExpression(conditionExpr));
                        }
                    }
                }
                else
                {
                    return null;
                }

                // Trace for "$[1:3]": the match at 1 is five characters long, so exprIndex becomes
                // 6.
                exprIndex += match[0].Length;
            }

            // 6 equals the length of "$[1:3]", so the list is returned; any trailing text after
            // the last bracket would leave the two unequal.
            if (exprIndex == expr.Length)
            {
                return rlt;
            }
            return null;
        }
        private bool isIndex(string exp)
        {
            if (exp == null || exp == "")
            {
                return false;
            }
            var index = new RegExp(@"^(?:-|\+)?\d+$", "");
            return index.test(exp);
        }
        private bool isSlice(string exp)
        {
            if (exp == null || exp == "")
            {
                return false;
            }
            var slice = new RegExp(@"^(?:-|\+)?\d+(?:\:(?:(?:-|\+)?\d+)*){0,2}$", "");
            return slice.test(exp);
        }
        private bool isFilter(string exp)
        {
            if (exp == null || exp == "")
            {
                return false;
            }
            var filter = new RegExp(@"^\?\(.*\)$", "");
            return filter.test(exp);
        }

    }
}
