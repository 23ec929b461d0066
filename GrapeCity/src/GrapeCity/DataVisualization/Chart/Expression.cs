/*
 * Builds a formula as a tree of text nodes, turns it into a plain string, and lays it out and
 * draws it with a chart renderer. Each node has its own text. After that text come joined
 * followers with no gap, then an optional raised exponent, then appended terms separated by
 * spacing. preview must run first: it measures the whole tree and stores a box and a scale in
 * every node. translate then shifts those boxes, and render draws each node at its box.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class Expression
    {
        // the content of expression
        private readonly string _expr;

        /// <summary>
        /// Font scale for this node, set during layout and reused by drawself. Each exponent level
        /// multiplies it by 0.75, so an exponent of an exponent is drawn at 0.5625.
        /// </summary>
        private double _scale;

        /// <summary>
        /// Followers placed directly after the content, left to right, with no gap.
        /// </summary>
        private readonly List<Expression> _postexp;

        // exponent drawn raised after the content
        private Expression _powexp;

        /// <summary>
        /// Terms placed after the content and exponent; layout puts spacing before each one and
        /// toString puts a space before each one.
        /// </summary>
        private readonly List<Expression> _scriptexp;

        /// <summary>
        /// Layout box in renderer coordinates; it stays null until preview runs.
        /// </summary>
        private IRectangle _box;

        /// <summary>
        /// Style captured by preview and applied again by render.
        /// </summary>
        private IStyle _newstyle;

        /*
         * basic expression that will be freq used
         */

        public static Expression Plus()
        {
            return new Expression("+");
        }

        public static Expression Minus()
        {
            return new Expression("-");
        }

        public static Expression Equal()
        {
            return new Expression("=");
        }

        public static Expression Y()
        {
            return new Expression("y");
        }

        /// <summary>
        /// Builds a signed term: a sign node, then the absolute value as an appended term. With
        /// isCof, a magnitude of 1 gives empty text, so a following variable reads as "+ x" rather
        /// than "+ 1x".
        /// </summary>
        public static Expression _addNum(double num, double precision, bool isCof = false)
        {
            var exp = num >= 0 ? Plus() : Minus();
            // append returns its argument, but that return value is unused here; the number stays
            // attached to the sign node as a spaced term.
            exp.append(new Expression(
                isCof && GrapeCity.DataVisualization.TypeScript.Math.abs(num) == 1
                    ? ""
                    : DefaultNumberExpressionPolicy._numberToString(GrapeCity.DataVisualization.TypeScript.Math.abs(num), precision, 6)));
            // The result is an empty-content node whose only follower is the signed term.
            return new Expression("").Join(exp);
        }

        /// <summary>
        /// Builds a coefficient with no space after the sign. For example, -3 gives "-" joined to
        /// "3", and with isCof 1 gives "" and -1 gives "-".
        /// </summary>
        public static Expression _multiplyNum(double num, double precision, bool isCof = true)
        {
            if (num >= 0)
            {
                if (isCof && num == 1)
                {
                    return new Expression("");
                }

                return new Expression(DefaultNumberExpressionPolicy._numberToString(num, precision, 6));
            }

            var exp = Minus();
            string text = isCof && num == -1
                ? ""
                : DefaultNumberExpressionPolicy._numberToString(
                    GrapeCity.DataVisualization.TypeScript.Math.abs(num),
                    precision,
                    6);
            return exp.Join(new Expression(text));
        }

        public static Expression Parenthesized(Expression exp)
        {
            // Join returns this, so all three pieces become followers of the "(" node.
            return new Expression("(").Join(exp).Join(new Expression(")"));
        }

        public static Expression Variable(string str)
        {
            return new Expression(str);
        }

        public static Expression Sine()
        {
            return new Expression("sin");
        }

        public static Expression Cosine()
        {
            return new Expression("cos");
        }

        public Expression(string expr = "")
        {
            _expr = expr;
            this._postexp = new List<Expression>();
            this._scriptexp = new List<Expression>();
        }

        public IRectangle CloneBounds()
        {
            return _box.clone();
        }

        /// <summary>
        /// Returns this so joins can be chained on the same node.
        /// </summary>
        public Expression Join(Expression exp)
        {
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<Expression>(this._postexp, new[] { exp });
            return this;
        }

        public Expression raise(Expression pow)
        {
            this._powexp = pow;
            return this;
        }

        /// <summary>
        /// Returns the appended term rather than this, so a chained call continues on the new term.
        /// </summary>
        public Expression append(Expression expr)
        {
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<Expression>(this._scriptexp, new[] { expr });
            return expr;
        }

        /// <summary>
        /// Example: "x" raised to "2" with "+" appended gives "x^(2) +". An exponent whose string
        /// is empty adds nothing.
        /// </summary>
        public string toString()
        {
            List<string> parts = GrapeCity.DataVisualization.TypeScript.ArrayExtension.map<string, Expression>(
                this._postexp,
                exp => exp.toString());
            string str = this._expr + GrapeCity.DataVisualization.TypeScript.ArrayExtension.join<string>(parts, "");

            if (this._powexp != null)
            {
                string pow = this._powexp.toString();
                if (pow != null && pow != "")
                {
                    str += "^(" + pow + ")";
                }
            }

            foreach (var scriptexp in this._scriptexp)
            {
                str += " " + scriptexp.toString();
            }

            return str;
        }

        /// <summary>
        /// left and bottom mark this node's bottom-left corner, and the height grows upward, so the
        /// box top is bottom minus height. offset sets how far an exponent's bottom sits below the
        /// current top.
        /// </summary>
        private void calcboxandscale(IRender render, double scale, double left, double bottom, double offset, double spacing)
        {
            string fontsize = render.fontSize;
            // Scales the font only for measuring, then restores it so siblings and the caller see
            // the original size.
            render.fontSize = _StyleUtility._scaleVisualValue(fontsize, scale);
            _scale = scale;

            ISize size;
            if (this._expr.Length > 0)
            {
                size = render.measureSingleLineString(_expr);
            }
            else
            {
                size = new Size(0, 0);
            }

            render.fontSize = fontsize;
            double y = size.height;
            double x = size.width;

            foreach (var exp in this._postexp)
            {
                exp.calcboxandscale(render, scale, left + x, bottom, offset, spacing);
                // A child's box exists only after its own calcboxandscale call.
                ISize expSize = exp._box.size;
                y = GrapeCity.DataVisualization.TypeScript.Math.Max(y, expSize.height);
                x += expSize.width;
            }

            if (this._powexp != null)
            {
                this._powexp.calcboxandscale(render, scale * 0.75, left + x, bottom - y + offset, offset, spacing);
                ISize powSize = this._powexp._box.size;
                // Height grows only by the part of the exponent above the offset. For example,
                // base height 12, offset 8 and exponent height 9 give 12 + 1 = 13.
                y += GrapeCity.DataVisualization.TypeScript.Math.Max(powSize.height - offset, 0);
                x += powSize.width;
            }

            foreach (var exp in this._scriptexp)
            {
                x += spacing;
                exp.calcboxandscale(render, scale, left + x, bottom, offset, spacing);
                ISize expSize = exp._box.size;
                y = GrapeCity.DataVisualization.TypeScript.Math.Max(y, expSize.height);
                x += expSize.width;
            }

            this._box = new Rect(left, bottom - y, x, y);
        }

        public void preview(IRender render, IStyle style)
        {
            double y, x;
            render.beginTransform();

            _StyleUtility._applyAllStyle(render, style);
            this._newstyle = style;
            // The size of "x" sets the offset (two thirds of its height) and the spacing (half its
            // width). Layout starts at the origin with scale 1.
            var size = render.measureSingleLineString("x");
            y = size.height / 1.5;
            x = size.width / 2;

            calcboxandscale(render, 1, 0, 0, y, x);
            render.restoreTransform();
        }

        /// <summary>
        /// Moves the whole subtree by the same amount; it needs preview to have created the boxes
        /// first.
        /// </summary>
        public void translate(double dx, double dy)
        {
            this._box.top += dy;
            this._box.left += dx;

            foreach (var exp in this._postexp)
            {
                exp.translate(dx, dy);
            }

            if (_powexp != null)
            {
                this._powexp.translate(dx, dy);
            }

            foreach (var exp in this._scriptexp)
            {
                exp.translate(dx, dy);
            }
        }

        public void render(IRender render)
        {
            // Only the root box is checked; without preview there is nothing to draw.
            if (this._box == null)
            {
                return;
            }

            render.beginTransform();
            _StyleUtility._applyAllStyle(render, this._newstyle);
            drawall(render);
            render.restoreTransform();
        }

        private void drawall(IRender render)
        {
            // Draws in the same order that layout uses: self, followers, exponent, then appended
            // terms.
            this.drawself(render);

            foreach (var exp in this._postexp)
            {
                exp.drawall(render);
            }

            if (this._powexp != null)
            {
                this._powexp.drawall(render);
            }

            foreach (var exp in this._scriptexp)
            {
                exp.drawall(render);
            }
        }

        private void drawself(IRender render)
        {
            string fontsize;
            fontsize = render.fontSize;
            // Applies this node's layout scale for the draw and restores the font size afterwards.
            render.fontSize = _StyleUtility._scaleVisualValue(fontsize, _scale);
            render.drawSingleLineString(
                _expr,
                _box.left,
                _box.bottom,
                null,
                null);
            render.fontSize = fontsize;
        }
    }
}
