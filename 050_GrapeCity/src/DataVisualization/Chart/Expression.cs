/*
 * Builds formula text as a tree of nodes, then measures and draws it. Each node has its own text,
 * children drawn right after it with no gap, an optional power drawn smaller and raised, and items
 * placed after a spacing gap. The static helpers create signs, numbers, parentheses and names, and
 * join, raise and append assemble the tree. preview must run before box, translate or render,
 * because it lays out the tree, sets every node's bounds and scale, and stores the style that
 * render reuses.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class Expression 
	{
		public static Expression _plus()
		{
			return new Expression("+");
		}

		public static Expression _sub()
		{
			return new Expression("-");
		}

		public static Expression _eq()
		{
			return new Expression("=");
		}

		public static Expression _fx()
		{
			return new Expression("y");
		}

		/// <summary>
		/// Returns an empty node that wraps a sign node whose item is the magnitude, so toString
		/// puts a space after the sign: -2.5 gives "- 2.5". When isCof is set and the magnitude is
		/// 1, the number is dropped and only the sign remains.
		/// </summary>
		public static Expression _addNum(double num, double precision, bool isCof = false)
		{
			Expression re;
			if (num >= 0)
			{
				re = _plus();
			}
			else
			{
				re = _sub();
			}
			re.append(new Expression(isCof && Math.abs(num) == 1 ? "" : DefaultNumberExpressionPolicy._numberToString(Math.abs(num), precision)));
			return (new Expression("")).join(re);
		}

		/// <summary>
		/// A coefficient of 1 gives an empty node and -1 gives just "-". Other negatives join "-"
		/// to the magnitude with no space, so -3 gives "-3".
		/// </summary>
		public static Expression _multiplyNum(double num, double precision, bool isCof = true)
		{
			if (num >= 0)
			{
				if (isCof && num == 1)
				{
					return new Expression("");
				}
				return new Expression(DefaultNumberExpressionPolicy._numberToString(num, precision));
			}
			var re = _sub();
			return re.join(new Expression(isCof && num == -1 ? "" : DefaultNumberExpressionPolicy._numberToString(Math.abs(num), precision)));
		}

		public static Expression _clps(Expression exp)
		{
			return (new Expression("(")).join(exp).join(new Expression(")"));
		}

		public static Expression _var(string str)
		{
			return new Expression(str);
		}

		public static Expression _sin()
		{
			return new Expression("sin");
		}

		public static Expression _cos()
		{
			return new Expression("cos");
		}
		private readonly string text;
		private double scale;
		private readonly List<Expression> children;
		private Expression power;
		private readonly List<Expression> items;
		private IRectangle bounds;
		private IStyle style;
		public Expression(string expr = "")
		{
			this.text = expr;
			this.children = new List<Expression>();
			this.items = new List<Expression>();
		}
		public IRectangle box()
		{
			return this.bounds.clone();
		}
		public Expression join(Expression exp)
		{
			this.children.push(exp);
			return this;
		}

		public Expression raise(Expression pow)
		{
			this.power = pow;
			return this;
		}

		/// <summary>
		/// Returns the appended expression, not this, so chained calls continue on the new item.
		/// </summary>
		public Expression append(Expression expr)
		{
			this.items.push(expr);
			return expr;
		}

		/// <summary>
		/// Children are concatenated directly, a non-empty power is written as ^(...), and each
		/// item follows after one space.
		/// </summary>
		public string toString()
		{
			var re = this.text + this.children.map(a => a.toString()).join("");
			if (this.power != null)
			{
				var pow = this.power.toString();
				if (pow != null && pow != "")
				{
					re += "^(" + this.power.toString() + ")";
				}
			}
			foreach (var v in this.items)
			{
				re += " " + v.toString();
			}
			return re;
		}
		/// <summary>
		/// Lays out the subtree left to right from x, using y as the baseline. It tracks the
		/// running width cp and the height ch, and the final bounds extend upward from y.
		/// </summary>
		private void layout(IRender render, double scale, double x, double y, double superscriptOffset, double spacing)
		{
			var fontSize = render.fontSize;
			// Text is measured at this node's scale, and the font size is then restored so that
			// siblings are not affected.
			render.fontSize = _StyleUtility._scaleVisualValue(fontSize, scale);
			this.scale = scale;
			ISize cd;
			if (this.text.Length > 0)
			{
				cd = render.measureSingleLineString(this.text);
			}
			else
			{
				cd = new Size(0, 0);
			}
			render.fontSize = fontSize;
			var ch = cd.height;
			var cp = cd.width;
			foreach (var v in this.children)
			{
				v.layout(render, scale, x + cp, y, superscriptOffset, spacing);
				var size = v.bounds.size;
				ch = Math.b(ch, size.height);
				cp += size.width;
			}
			if (this.power != null)
			{
				// The exponent is laid out at three-quarters of the scale. Its baseline starts at
				// the top of what comes before it and is moved back down by superscriptOffset, so
				// only the part of the exponent above that offset adds to the height.
				this.power.layout(render, scale * 0.75, x + cp, y - ch + superscriptOffset, superscriptOffset, spacing);
				var size = this.power.bounds.size;
				ch += Math.b(size.height - superscriptOffset, 0);
				cp += size.width;
			}
			foreach (var v in this.items)
			{
				// Unlike children, items are separated by the spacing gap.
				cp += spacing;
				v.layout(render, scale, x + cp, y, superscriptOffset, spacing);
				var size = v.bounds.size;
				ch = Math.b(ch, size.height);
				cp += size.width;
			}
			this.bounds = new Rect(x, y - ch, cp, ch);
		}
		/// <summary>
		/// The offset and spacing come from the styled size of "x". If "x" measures 12 high and 8
		/// wide, the offset is 8 and items are 4 apart.
		/// </summary>
		public void preview(IRender render, IStyle style)
		{
			render.beginTransform();
			_StyleUtility._applyAllStyle(render, style);
			this.style = style;
			var size = render.measureSingleLineString("x");
			var offset = size.height / 1.5;
			var spacing = size.width / 2;
			this.layout(render, 1, 0, 0, offset, spacing);
			render.restoreTransform();
		}
		/// <summary>
		/// Moves the bounds of every node in place, so a tree laid out at the origin can be
		/// positioned. preview must have run first.
		/// </summary>
		public void translate(double dx, double dy)
		{
			Expression expr;
			this.bounds.top += dy;
			this.bounds.left += dx;
			var enumerator = this.children.GetEnumerator();
			while(enumerator.MoveNext()) {
				expr = enumerator.Current;
				expr.translate(dx, dy);
			}
			if (this.power != null)
			{
				this.power.translate(dx, dy);
			}
			var itemEnumerator = this.items.GetEnumerator();
			while(itemEnumerator.MoveNext()) {
				expr = itemEnumerator.Current;
				expr.translate(dx, dy);
			}
		}
		public void render(IRender render)
		{
			// Nothing is drawn until preview has set the bounds.
			if (this.bounds == null)
			{
				return;
			}
			render.beginTransform();
			_StyleUtility._applyAllStyle(render, this.style);
			this.renderParts(render);
			render.restoreTransform();
		}
		private void renderParts(IRender render)
		{
			this.drawText(render);
			Expression v;
			var enumerator = this.children.GetEnumerator();
			while(enumerator.MoveNext()) {
				v = enumerator.Current;
				v.renderParts(render);
			}
			if (this.power != null)
			{
				this.power.renderParts(render);
			}
			var itemEnumerator = this.items.GetEnumerator();
			while(itemEnumerator.MoveNext()) {
				v = itemEnumerator.Current;
				v.renderParts(render);
			}
		}
		/// <summary>
		/// Text is drawn at the bottom-left of the bounds, which layout uses as the baseline, and
		/// at the scale stored during layout.
		/// </summary>
		private void drawText(IRender render)
		{
			var fontSize = render.fontSize;
			render.fontSize = _StyleUtility._scaleVisualValue(fontSize, this.scale);
			render.drawSingleLineString(this.text, this.bounds.left, this.bounds.bottom);
			render.fontSize = fontSize;
		}
    }

}
