/*
 * Models one row of legend items inside a LegendItemLayoutRows parent. Every insert, push or pop
 * that changes the items recomputes the row's width, height and tallest symbol height, then calls
 * the parent's onRowChange. The margins used in those sizes depend on the parent's title position
 * and on where the item sits in the row and the row sits in the parent's list.
 */
#region Using directives
using GrapeCity.DataVisualization.TypeScript;
#endregion

namespace GrapeCity.DataVisualization.Chart
{
	public class LegendItemLayoutRow : LegendItemLayoutBar
	{
		public LegendItemLayoutRows parent
		{
			get;
			private set;
		}
		public double maxSymbolHeight { get; set; }

		public LegendItemLayoutRow(LegendItemLayoutRows parent)
		{
			maxSymbolHeight = 0;
			this.parent = parent;
		}

		/// <summary>
		/// Starts from the item's own margin, or a default when it has none. Adds 10 on the edge
		/// that faces the title for the outermost item or row. It clears the top margin for the
		/// first row and the left margin for the first item unless the title is on that side.
		/// </summary>
		public IMargin margin(_LegendItemLayoutRect element)
		{
			var me = this;
			IMargin result = _itemMargin(element);
			if (result == null)
			{
				result = new _Margin(10, 10, 0, 0);
			}
			var titlePosition = me.parent.titlePosition;
			var list = me.parent.list;
			if (titlePosition == Options.Position.Right &&
				me.items[me.items.Count - 1] == element)
			{
				result.right = 10;
			}
			if (titlePosition == Options.Position.Bottom &&
				list[list.Count - 1] == me)
			{
				result.bottom = 10;
			}
			if (titlePosition == Options.Position.Left &&
				me.items[0] == element)
			{
				result.left = 10;
			}
			if (titlePosition == Options.Position.Top &&
				list[0] == me)
			{
				result.top = 10;
			}
			if (titlePosition != Options.Position.Top &&
				list[0] == me)
			{
				result.top = 0;
			}
			if (titlePosition != Options.Position.Left &&
				me.items[0] == element)
			{
				result.left = 0;
			}
			return result;
		}

		/// <summary>
		/// Returns the tallest item height plus its top and bottom margins, or 0 for an empty row.
		/// </summary>
		private double d()
		{
			double result = 0;
			var me = this;
			double height = 0;
			foreach (var item in me.items)
			{
				var margin = me.margin(item);
				height = item.height + margin.top + margin.bottom;
				if (height > result)
				{
					result = height;
				}
			}
			return result;
		}

		/// <summary>
		/// Sums each item's width and its left and right margins.
		/// </summary>
		private double c()
		{
			double result = 0;
			var me = this;
			foreach (var item in me.items)
			{
				var margin = me.margin(item);
				result += item.width + margin.left + margin.right;
			}
			return result;
		}

		/// <summary>
		/// Returns the largest symbol height, without margins.
		/// </summary>
		private double b()
		{
			double result = 0;
			var me = this;
			double height = 0;
			foreach (var item in me.items)
			{
				var view = item.view;
				height = view.symbolSize.height;
				if (height > result)
				{
					result = height;
				}
			}
			return result;
		}

		/// <summary>
		/// The clone keeps the same parent and takes the stored sizes without recomputing them.
		/// </summary>
		public override object _clone()
		{
			return new LegendItemLayoutRow(parent)
			{
				items = this.items.slice(0),
				width = this.width,
				height = this.height,
				maxSymbolHeight = this.maxSymbolHeight
			};
		}

		private void a()
		{
			var me = this;
			me.width = me.c();
			me.height = me.d();
			me.maxSymbolHeight = me.b();
		}

		public override void insert(_LegendItemLayoutRect rect)
		{
			var me = this;
			me.items.splice(0, 0, rect);
			// Sizes are recomputed before the parent is notified, so the parent sees the new
			// values.
			me.a();
			me.parent.onRowChange();
		}

		public override void push(_LegendItemLayoutRect rect)
		{
			var me = this;
			me.items.push(rect);
			me.a();
			me.parent.onRowChange();
		}

		public override _LegendItemLayoutRect pop()
		{
			var me = this;
			_LegendItemLayoutRect result;
			// Popping an empty row returns null and does not notify the parent.
			if (me.items.Count > 0)
			{
				result = me.items.pop();
				me.a();
				me.parent.onRowChange();
				return result;
			}
			else
			{
				return null;
			}
		}

		public double _height()
		{
			var me = this;
			// The tallest symbol height is added only when the parent marks symbols as contained.
			if (!me.parent.symbolContained)
			{
				return me.height;
			}
			else
			{
				return me.height + me.maxSymbolHeight;
			}

		}
	}
}
