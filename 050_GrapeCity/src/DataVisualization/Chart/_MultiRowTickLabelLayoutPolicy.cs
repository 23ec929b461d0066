/*
 * Lays out axis tick labels in several stacked rows when the axis is not single-dimension;
 * otherwise it defers to the base policy. Each of the three overrides deals labels into rows
 * round-robin: label j goes to row j % _row. Each row is then sized with the base single-row
 * measurement. _measure and _layout account for the label rotation angle. _layout also shrinks a
 * working rectangle row by row, so later rows sit beyond earlier ones.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
using System.Linq;
  
namespace GrapeCity.DataVisualization.Chart
{
	public class _MultiRowTickLabelLayoutPolicy : _DefaultTickLabelLayoutPolicy
	{
		/// <summary>
		/// Number of label rows. Zero yields an empty size and no layout.
		/// </summary>
		private readonly int _row;
		public _MultiRowTickLabelLayoutPolicy(int row)
		{
			this._row = row;
		}
		/// <summary>
		/// Width is the widest row, and height is the sum of row heights, because rows stack. For
		/// example, two rows of 30x12 and 50x14 give 50x26.
		/// </summary>
		public override ISize _calculateMaxLabelSize(IAxisView axis, List<IAxisTickLabelView> labels, IAxisLabelLayoutPolicy axisLabelLayoutPolicy, IRender render, ISize suggestedSize)
		{
			if (this._isSingleDimension(axis))
			{
				return base._calculateMaxLabelSize(axis, labels, axisLabelLayoutPolicy, render, suggestedSize);
			}
			if (this._row == 0)
			{
				return new Size(0, 0);
			}
			var rowArray = new _Map<int, List<IAxisTickLabelView>>();
			for (var k = 0; k < this._row; k++)
			{
				rowArray._set(k, new List<IAxisTickLabelView>());
			}
			// With 5 labels and 2 rows, row 0 holds labels 0, 2 and 4, and row 1 holds labels 1
			// and 3.
			for (var j = 0; j < labels.Count; j++)
			{
				rowArray._get(j % this._row).push(labels.get(j));
			}
			var size = new Size(0, 0);
			for (var i = 0; i < this._row; i++)
			{
				var s = base._calculateMaxLabelSize(axis, rowArray._get(i), axisLabelLayoutPolicy, render, suggestedSize);
				if (s.width > size.width)
				{
					size.width = s.width;
				}
				size.height += s.height;
			}
			return size;
		}
		/// <summary>
		/// Like _calculateMaxLabelSize, but each row's size becomes the bounding box of the rotated
		/// row, so rotated labels reserve enough room.
		/// </summary>
		public override ISize _measure(IAxisView axis, List<IAxisTickLabelView> labels, IAxisLabelLayoutPolicy axisLabelLayoutPolicy, IRender render, ISize suggestedSize)
		{
			if (this._isSingleDimension(axis))
			{
				return base._measure(axis, labels, axisLabelLayoutPolicy, render, suggestedSize);
			}
			else if (this._row == 0)
			{
				return new Size(0, 0);
			}
			var definition = axis._getDefinition();
			// The transform brackets the label text style so the style applies only while
			// measuring, and restoreTransform undoes it before returning.
			render.beginTransform();
			_OptionUtility._applyTextStyleOption(render, definition._option.labelStyle);
			var rowArray = new _Map<int, List<IAxisTickLabelView>>();
			for (var k = 0; k < this._row; k++)
			{
				rowArray._set(k, new List<IAxisTickLabelView>());
			}
			for (var j = 0; j < labels.Count; j++)
			{
				rowArray._get(j % this._row).push(labels.get(j));
			}
			var size = new Size(0, 0);
			for (var i = 0; i < this._row; i++)
			{
				var s = base._calculateMaxLabelSize(axis, rowArray._get(i), axisLabelLayoutPolicy, render, suggestedSize);
				// A missing corrected angle is treated as 0, as in _layout.
				var angle = axis._getCorrectAngle() ?? 0.0;
				var angleRad = angle * System.Math.PI / 180.0;
				// These are the rotated bounding-box extents. At 90 degrees, a 40x10 row measures
				// 10 wide and 40 high; at 0 degrees it stays 40x10.
				var offsetWidth = s.width * System.Math.Abs(System.Math.Cos(angleRad))+s.height * System.Math.Abs(System.Math.Sin(angleRad));
				var offsetHeight = s.width * System.Math.Abs(System.Math.Sin(angleRad))+s.height * System.Math.Abs(System.Math.Cos(angleRad));
				size.width = System.Math.Max(size.width, offsetWidth);
				size.height += offsetHeight;
			}
			render.restoreTransform();
			return size;
		}
		/// <summary>
		/// Places each row's labels at their scale positions, then advances the working rectangle
		/// by that row's rotated extent before the next row.
		/// </summary>
		public override void _layout(IAxisView axis, List<IAxisTickLabelView> labels, IAxisLabelLayoutPolicy axisLabelLayoutPolicy, IRender render, IRectangle rectangle, IRenderContext context)
		{
			if (this._isSingleDimension(axis))
			{
				base._layout(axis, labels, axisLabelLayoutPolicy, render, rectangle, context);
				return;
			}
			else if (this._row == 0)
			{
				return;
			}
			render.beginTransform();
			_OptionUtility._applyTextStyleOption(render, axis._getDefinition()._option.textStyle);
			_OptionUtility._applyTextStyleOption(render, axis._getDefinition()._option.labelStyle);
			var rowArray = new _Map<int, List<IAxisTickLabelView>>();
			for (var k = 0; k < this._row; k++)
			{
				rowArray._set(k, new List<IAxisTickLabelView>());
			}
			for (var j = 0; j < labels.Count; j++)
			{
				rowArray._get(j % this._row).push(labels.get(j));
			}
			var angle = axis._getCorrectAngle() ?? 0.0;
			var angleRad = _Util.degree2Rad(angle);
			var padding = this._getPadding(axis);
			var near = this._isNear(axis);
			// The rectangle is cloned because it is moved and shrunk per row, and the caller's
			// rectangle stays untouched.
			var r = rectangle.clone();
			for (var i = 0; i < this._row; i++)
			{
				var rowButtomPoint = rowArray._get(i);
				var maxWidth = 0.0;
				var maxHeight = 0.0;
				foreach (var it in rowButtomPoint)
				{
					if (axis._labels() == AxisPosition.None)
					{
						continue;
					}
					it._setAutoOverflow(axis._autoOverflow);
					// Each label is measured within an overflow-limited size before its measured
					// text size is read.
					var smartSize = this._labelsOverflowSize(axis, axisLabelLayoutPolicy, render, r.size, it,rowButtomPoint.Count, angle);
					it._measure(render, smartSize);
					var bSize = it._textView()._getMeasureInfo()._size;
					// maxWidth collects the largest label height and maxHeight the largest label
					// width, as used in the offset formula below.
					maxWidth = System.Math.Max(bSize.height, maxWidth);
					maxHeight = System.Math.Max(bSize.width, maxHeight);
				}
				// The offset is the space this row takes across the axis. At angle 0 it equals the
				// tallest label height.
				var offset = maxHeight * System.Math.Sin(System.Math.Abs(angleRad)) + maxWidth * System.Math.Cos(System.Math.Abs(angleRad));
				foreach (var it in rowButtomPoint)
				{
					var size = axis._labels() == AxisPosition.None ? new Size(0, 0) : it._textView()._getMeasureInfo()._size;
					var value = axis._scaleModel._value(it.tick);
					// Ticks with no scale value, or a NaN value, are hidden rather than placed.
					if (!value.HasValue || double.IsNaN(value.Value))
					{
						it._visible = false;
						continue;
					}
					var location = new Point(value.Value, 0);
					// Near-side labels hang from the rectangle top plus padding; far-side labels
					// rest on the bottom minus padding.
					switch (near) {
						case true:
							location.y = r.top + padding.top;
							it._setRotatedRectangle(_RectangleShape._fromTopConnectingPoint(location, size, angleRad));
							it._setTextLocation(location);
							it._setTextAngle(angle);
							it._layout(render, _fromTopConnectingPoint(location, size, angle), context);
							break;
						case false:
							location.y = r.bottom - padding.bottom;
							it._setRotatedRectangle(_RectangleShape._fromBottomConnectingPoint(location, size, angleRad));
							it._setTextLocation(location);
							it._setTextAngle(angle);
							it._layout(render, _fromBottomConnectingPoint(location, size, angle), context);
							break;
					}
				}
				// Only near-side rows move the top down; both sides reduce the height by the row
				// offset.
				if (near)
				{
					r.top += offset;
				}
				r.height -= offset;
			}
			render.restoreTransform();
		}
		/// <summary>
		/// Returns true only when some dimension has more than one data field definition; any other
		/// case returns false and uses the multi-row path.
		/// </summary>
		private bool _isSingleDimension(IAxisView a)
		{
			var isSingleDim=false;
			foreach (var d in a._getDimensions())
			{
				if ((d is IMultiDataFieldsDimension)) 
				{ 
					if ((d as IMultiDataFieldsDimension)._getDataFieldDefinitions().Length > 1)
					{
						isSingleDim = true;
						break;
					}
				}
			}
			return isSingleDim;
		}
	}
}
