/*
 * Arranges an itemized legend's visible items into one set of rows when the orientation is
 * horizontal, or one set of columns otherwise, and then positions them. _measure measures each
 * visible item, records them as the laid-out items, and builds the row or column set only if none
 * exists yet, so _init must clear it before a rebuild. When the legend wraps, _enlarge snapshots
 * the current rows or columns into the layout context before changing them, and _restore puts that
 * snapshot back. Both adjust the owning legend view's size by the resulting change.
 * _layoutInnerContent places each item inside its column or row.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public class _DefaultItemizedLegendContentView : _ItemizedLegendContentView
	{
		private LegendItemLayoutColumns _columns;
		private LegendItemLayoutRows _rows;
		/// <summary>
		/// Holds the pre-enlarge snapshot of rows or columns that _restore swaps back in.
		/// </summary>
		private readonly LegendItemLayoutContext _layoutContext;
		private List<ILegendItemView> _layoutedItems;
		public _DefaultItemizedLegendContentView(_ItemizedLegendView itemizedLegendView, IItemizedLegendDataModel data) : base(itemizedLegendView, data, null) 
		{
			_layoutContext = new LegendItemLayoutContext();
		}

		public override List<ILegendItemView> _layoutedLegendItemViews()
			=> _layoutedItems;

		/// <summary>
		/// Clearing the sets and the snapshot makes the next _measure rebuild from the current
		/// items; rect is not used.
		/// </summary>
		public override void _init(ISize rect)
		{
			_columns = null;
			_rows = null;
			var context = _layoutContext;
			context.rows = null;
			context.cols = null;
		}

		private LegendItemLayoutColumns _createColumns(List<ILegendItemView> items)
		{
			// Items keep their full size only when the orientation is not horizontal and labels
			// sit above or below. Otherwise the symbol width is taken out, e.g. item width 120
			// with symbol width 20 gives a 100-wide rect.
			bool keepItemSize = _orientation() != Options.ItemizedLegendOrientation.Horizontal && (_itemizedLegendView()._labelPosition() == Options.Position.Top || _itemizedLegendView()._labelPosition() == Options.Position.Bottom);
			LegendItemLayoutColumns columns = new LegendItemLayoutColumns(keepItemSize, (_itemizedLegendView()._hasTittle()) ? _itemizedLegendView()._titlePosition() : Options.Position.None);

			LegendItemLayoutColumn column = new LegendItemLayoutColumn(columns);
			columns.push(column);
			foreach (var item in items)
			{
				var n = item.itemSize;
				if (!keepItemSize)
				{
					n = new Size(item.itemSize.width - item.symbolSize.width, item.itemSize.height);
				}
				var r = new _LegendItemLayoutRect(n, item);
				column.push(r);
			}

			return columns;
		}

		private LegendItemLayoutRows _createRows(List<ILegendItemView> items)
		{
			// Mirrors _createColumns on the other axis: full size only for horizontal orientation
			// with side labels, otherwise the symbol height is taken out of the item height.
			bool keepItemSize = _orientation() == Options.ItemizedLegendOrientation.Horizontal && (_itemizedLegendView()._labelPosition() == Options.Position.Right || _itemizedLegendView()._labelPosition() == Options.Position.Left);
			LegendItemLayoutRows rows = new LegendItemLayoutRows(keepItemSize, (_itemizedLegendView()._hasTittle()) ? _itemizedLegendView()._titlePosition() : Options.Position.None);

			LegendItemLayoutRow row = new LegendItemLayoutRow(rows);
			rows.push(row);
			foreach (var item in items)
			{
				var n = item.itemSize;
				if (!keepItemSize)
				{
					n = new Size(item.itemSize.width, item.itemSize.height - item.symbolSize.height);
				}
				var r = new _LegendItemLayoutRect(n, item);
				row.push(r);
			}

			return rows;
		}

		/// <summary>
		/// Without wrapping the base behaviour applies. This method relies on _measure having
		/// already built the rows or columns for the current orientation, and returns null when the
		/// orientation does not match the legend's direction.
		/// </summary>
		public override ISize _enlarge()
		{
			if (!_itemizedLegendView()._wrapping())
			{
				return base._enlarge();
			}

			if (!_itemizedLegendView()._isVertical())
			{
				if (_orientation() != Options.ItemizedLegendOrientation.Horizontal)
				{
					return null;
				}

				double height = _rows.height;
				double width = _rows.width;
				// The snapshot is taken before enlarge() changes the rows, so _restore can undo
				// it.
				_layoutContext.rows = _rows.copy(_rows.list);
				_rows.enlarge();
				// Delta is the width given up, e.g. width 300 shrinking to 200 yields 100.
				double delta = width - _rows.width;
				// A top or bottom title sets a floor on the width. With old width 300, title 250
				// and new width 200, only 50 counts as freed.
				if (_rows.width < _itemizedLegendView().titleSize.width && (_itemizedLegendView()._titlePosition() == Options.Position.Top || _itemizedLegendView()._titlePosition() == Options.Position.Bottom))
				{
					delta = width - _itemizedLegendView().titleSize.width;
				}

				// The legend view grows by however much taller the rows became.
				_itemizedLegendView().size.height += _rows.height - height;
				if (delta <= 0)
				{
					return null;
				}

				return new Size(delta, _itemizedLegendView().size.height);
			}

			if (_orientation() == Options.ItemizedLegendOrientation.Horizontal)
			{
				return null;
			}

			// Same steps as the row case with the axes swapped: height is what gets freed and
			// width grows.
			double columnsHeight = _columns.height;
			double columnsWidth = _columns.width;
			_layoutContext.cols = _columns.copy(_columns.list);
			_columns.enlarge();
			double heightDelta = columnsHeight - _columns.height;
			if (_columns.height < _itemizedLegendView().titleSize.height && (_itemizedLegendView()._titlePosition() == Options.Position.Right || _itemizedLegendView()._titlePosition() == Options.Position.Left))
			{
				heightDelta = columnsHeight - _itemizedLegendView().titleSize.height;
			}

			_itemizedLegendView().size.width += _columns.width - columnsWidth;
			if (heightDelta <= 0)
			{
				return null;
			}

			return new Size(_itemizedLegendView().size.width, heightDelta);
		}

		/// <summary>
		/// Only acts if a snapshot exists for the matching direction and orientation. The legend
		/// view's size is corrected by the difference between the current and the restored set.
		/// </summary>
		public override void _restore()
		{
			if (_itemizedLegendView()._isVertical())
			{
				if (_layoutContext.cols != null && _orientation() != Options.ItemizedLegendOrientation.Horizontal)
				{
					double width = _columns.width;
					_columns.list = _layoutContext.cols;
					_columns.onColumChange();
					_itemizedLegendView().size.width += _columns.width - width;
				}
			}
			else
			{
				if (_layoutContext.rows != null && _orientation() == Options.ItemizedLegendOrientation.Horizontal)
				{
					double height = _rows.height;
					_rows.list = _layoutContext.rows;
					_rows.onRowChange();
					_itemizedLegendView().size.height += _rows.height - height;
				}
			}
		}

		public override ISize calcInnerContentSize()
		{
			if (_orientation() == Options.ItemizedLegendOrientation.Horizontal)
			{
				return new Size(_rows.width, _rows.height);
			}

			return new Size(_columns.width, _columns.height);
		}

		public override IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
		{
			// A maximum group width wins and is capped by the suggested width, e.g. max 200 with
			// suggested 150 gives 150. Otherwise the plain group width is used, if one is set.
			double? groupWidth = null;
			if (_itemizedLegendView()._isVertical())
			{
				double? width = _itemizedLegendView()._legendListView()._groupWidth();
				double? maxWidth = _itemizedLegendView()._legendListView()._groupMaxWidth();
				if (maxWidth.HasValue)
				{
					groupWidth = Math.min(maxWidth.Value, suggestedSize.width);
				}
				else if (width.HasValue)
				{
					groupWidth = width;
				}
			}

			ISize contentSize = new Size(0, 0);
			var items = new List<ILegendItemView>();
			foreach (var item in _legendItemViews())
			{
				if (item._isVisible())
				{
					items.push(item);
					// Clipped items are measured with no size limit.
					ISize itemSize = new Size(double.MaxValue, double.MaxValue);
					if (item._textOverflow() != Options.TextOverflow.Clip)
					{
						itemSize = suggestedSize.clone();
						// Non-clipped items are limited in width by the group width, or else by
						// the plot area's width, before the legend view adjusts the size for the
						// overflow mode.
						itemSize.width = groupWidth.HasValue ? groupWidth.Value : _itemizedLegendView()._getPlotAreaView()._getRectangle().width;
						itemSize = _itemizedLegendView()._calculateMeasureSize(render, itemSize, item._textOverflow());
					}

					item._measure(render, itemSize);
				}
			}

			_layoutedItems = items;

			if (_orientation() == Options.ItemizedLegendOrientation.Horizontal)
			{
				// The set is reused across measures until _init clears it.
				if (_rows == null)
				{
					_rows = _createRows(items);
				}

				contentSize.width = _rows.width;
				contentSize.height = _rows.height;
				return new _RectangleViewMetricsResult(contentSize);
			}

			if (_columns == null)
			{
				_columns = _createColumns(items);
			}

			contentSize.width = _columns.width;
			contentSize.height = _columns.height;
			return new _RectangleViewMetricsResult(contentSize);
		}

		protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
		{
			base._layoutInnerContent(render, rectangle, context);
			var left = rectangle.left;
			var top = rectangle.top;

			// Columns stack their items top-down and advance left by each column's width. The
			// column's widest symbol is passed through the context so items in one column can line
			// up.
			if (_orientation() != Options.ItemizedLegendOrientation.Horizontal)
			{
				if (_columns != null)
				{
					foreach (var column in _columns.list)
					{
						context._legendSymbolSize = new Size(column.maxSymbolWidth, 0);
						var cy = top;
						foreach (var item in column.items)
						{
							var m = column.margin(item);
							// Each item fills its column's width minus its left and right margins.
							// The cursor then moves down by the item height plus its vertical
							// margins.
							item.view._layout(render, new Rect(left + m.left, cy + m.top, column._width() - m.left - m.right, item.height), context);
							cy += item.height + m.top + m.bottom;
						}

						left += column._width();
					}
				}
			}
			else
			{
				if (_rows != null)
				{
					foreach (var row in _rows.list)
					{
						context._legendSymbolSize = new Size(0, row.maxSymbolHeight);
						var cx = left;
						foreach (var item in row.items)
						{
							var m = row.margin(item);
							// Each item fills its row's height minus its vertical margins. The
							// cursor then moves right by the item width plus its horizontal
							// margins.
							item.view._layout(render, new Rect(cx + m.left, top + m.top, item.width, row._height() - m.top - m.bottom), context);
							cx += item.width + m.left + m.right;
						}
						top += row._height();
					}
				}
			}
			// The symbol size is reset so it does not carry over into later layout calls that use
			// this context.
			context._legendSymbolSize = null;
		}
	}
}
