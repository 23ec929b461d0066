/*
 * Lays out, draws and hit-tests one candlestick of a stock chart: a body between open and close,
 * plus wicks out to high and low. _layoutContent maps the point's four values through the axis
 * scale models into a body rectangle and two wick segments. It then calls _refresh, which cuts the
 * candle into four stacked hit bands and an outline rectangle. _hitTest, _contains, the tracker
 * builders and _createAdornerLocations read those bands or wick points, so they match the geometry
 * only as of the last layout or refresh. Drawing goes through a pipeline that holds only this
 * view, and _draw renders the wicks and body.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using GrapeCity.DataVisualization.Chart.CartesianChart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using TS=GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _CandlestickPointView: _StockPointView, ICandlestickPointView
	{
		/// <summary>
		/// Four bands ordered top to bottom: 0 covers the high wick, 1 the upper half of the body,
		/// 2 the lower half, 3 the low wick. _hitTest maps this index to a value name and
		/// _createBandTrackers reads the bands by position, so the order must not change.
		/// </summary>
		private List<IRectangle> _hitRectangles;
		/// <summary>
		/// Candle's full vertical extent with padding at both ends, rebuilt by _refresh and read by
		/// _createCenterTracker.
		/// </summary>
		private IRectangle _outlineRect;
		/// <summary>
		/// A wick's start is its far end at the high or low value; its end is where it meets the
		/// body.
		/// </summary>
		private IPoint _topLineStart;
		private IPoint _topLineEnd;
		private IPoint _bottomLineStart;
		private IPoint _bottomLineEnd;
		/// <summary>
		/// Extra distance added above the highest and below the lowest point of the hit bands, so a
		/// wick end can be hit slightly outside it.
		/// </summary>
		public const double __padding = 10.0;
		/// <summary>
		/// Pipeline whose only displayable is this view; _drawView flushes it and queryInterface
		/// hands it out.
		/// </summary>
		private readonly DisplayablePipeLine _pipeLine;
		
		public _CandlestickPointView(ICartesianSeriesView ownerView, ICartesianPointDataModel data, int index, IPointStyleBuilder pointStyleBuilder) : base(ownerView, data, index, pointStyleBuilder)
		{
			_hitRectangles = new List<IRectangle>();
			_pipeLine = new DisplayablePipeLine(new IDisplayable[] {this});
		}

		public IPoint _getTopLineStart()
		{
			return this._topLineStart;
		}
		
		/// <summary>
		/// Stores a copy from clone() rather than the caller's instance, and null removes the wick;
		/// each of the four wick setters then calls _afterShapeChanged.
		/// </summary>
		public void _setTopLineStart(IPoint value)
		{
			if (value == null)
			{
				this._topLineStart = null;
			}
			else
			{
				this._topLineStart = value.clone();
			}
			_afterShapeChanged();
		}
		
		public IPoint _getTopLineEnd()
		{
			return this._topLineEnd;
		}
		
		public void _setTopLineEnd(IPoint value)
		{
			if (value == null)
			{
				this._topLineEnd = null;
			}
			else
			{
				this._topLineEnd = value.clone();
			}
			_afterShapeChanged();
		}
		
		public IPoint _getBottomLineStart()
		{
			return this._bottomLineStart;
		}
		
		public void _setBottomLineStart(IPoint value)
		{
			if (value == null)
			{
				this._bottomLineStart = null;
			}
			else
			{
				this._bottomLineStart = value.clone();
			}
			_afterShapeChanged();
		}
		
		public IPoint _getBottomLineEnd()
		{
			return this._bottomLineEnd;
		}
		
		public void _setBottomLineEnd(IPoint value)
		{
			if (value == null)
			{
				this._bottomLineEnd = null;
			}
			else
			{
				this._bottomLineEnd = value.clone();
			}
			_afterShapeChanged();
		}

		/// <summary>
		/// Computes the body and wicks in pixels from the data values, then rebuilds the hit bands
		/// and registers the view with the plot. If the x position cannot be scaled, it returns
		/// before touching any geometry or registering.
		/// </summary>
		protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
		{
			base._layoutContent(render, rectangle, context);
			IStockValuePointDataModel stockValuePointDataModel = _getStockValuePointDataModel();
			double? high = stockValuePointDataModel._getHigh();
			double? low = stockValuePointDataModel._getLow();
			double? @open = stockValuePointDataModel._getOpen();
			double? close = stockValuePointDataModel._getClose();
			IStockPlotView stockPlotView = (_getPlotView() as IStockPlotView);
			IAxisView xAxisView = stockPlotView._xAxisView();
			IAxisView yAxisView = stockPlotView._yAxisView();
			// Gap between neighbouring x values in data units; with no gap known, one unit is
			// assumed.
			double? minimum = stockPlotView._minDistanceInDimensionValues();
			double distance;
			if (minimum != null)
			{
				minimum = stockPlotView._minDistanceInDimensionValues();
				distance = minimum.Value;
			}
			else
			{
				distance = 1.0;
			}

			double? scaleValue = this._getCartesianGroupView()._getXScaleValue(this);
			if (scaleValue == null)
			{
				return;
			}

			// The candle spans distance × barWidth around the x value. For example, x 5, distance
			// 1 and bar width 0.6 give 4.7 to 5.3 in data units before scaling.
			double left = scaleValue.Value - 0.5 * distance * stockPlotView._barWidth();
			double right = left + distance * stockPlotView._barWidth();
			double? scaledLeft = xAxisView._scaleModel._value(new double?(left));
			double? scaledRight = xAxisView._scaleModel._value(new double?(right));
			if (scaledLeft == null || scaledRight == null || TS.Functions.isNaN(scaledLeft) || TS.Functions.isNaN(scaledRight))
			{
				return;
			}

			left = scaledLeft.Value;
			right = scaledRight.Value;
			double center = (left + right) / 2.0;
			double? scaledHigh = yAxisView._scaleModel._value(high);
			double? scaledLow = yAxisView._scaleModel._value(low);
			double? scaledOpen = yAxisView._scaleModel._value(@open);
			double? scaledClose = yAxisView._scaleModel._value(close);
			double highValue = scaledHigh != null ? scaledHigh.Value : double.NaN;
			double lowValue = scaledLow != null ? scaledLow.Value : double.NaN;
			double openValue = scaledOpen != null ? scaledOpen.Value : double.NaN;
			double closeValue = scaledClose != null ? scaledClose.Value : double.NaN;
			// After scaling, left can exceed right (for example on a reversed axis), so the body
			// starts at the smaller one.
			double bodyLeft = left < right ? left : right;
			List<double> list = new List<double>
			{
				openValue,
				closeValue
			};
			// Missing open or close values became NaN above and are dropped, so the body spans
			// only the values present.
			list = TS.ArrayExtension.filter<double>(list, n => !TS.Functions.isNaN(n));
			double bodyTop = list.Count > 0 ? TS.Math.min(TS.ArrayExtension.toArray<double>(list)) : double.NaN;
			double bodyBottom = list.Count > 0 ? TS.Math.max(TS.ArrayExtension.toArray<double>(list)) : double.NaN;
			// With no open or close, the body collapses to a point: the midpoint of high and low,
			// or whichever of the two exists.
			if (TS.Functions.isNaN(bodyTop) && TS.Functions.isNaN(bodyBottom))
			{
				if (!TS.Functions.isNaN(highValue) && !TS.Functions.isNaN(lowValue))
				{
					bodyTop = bodyBottom = (highValue + lowValue) / 2.0;
				}
				else if (!TS.Functions.isNaN(highValue))
				{
					bodyTop = bodyBottom = highValue;
				}
				else if (!TS.Functions.isNaN(lowValue))
				{
					bodyTop = bodyBottom = lowValue;
				}
			}

			if (!TS.Functions.isNaN(center) && !TS.Functions.isNaN(bodyTop))
			{
				// Without a high value, the wick starts at the body top and has zero length. _draw
				// then skips it when it sits on the rectangle's top.
				this._setTopLineStart(new Point(center, TS.Functions.isNaN(highValue) ? bodyTop : highValue));
				this._setTopLineEnd(new Point(center, bodyTop));
			}
			if (!TS.Functions.isNaN(center) && !TS.Functions.isNaN(bodyBottom))
			{
				this._setBottomLineStart(new Point(center, TS.Functions.isNaN(lowValue) ? bodyBottom : lowValue));
				this._setBottomLineEnd(new Point(center, bodyBottom));
			}

			// A full body needs both open and close. With only one of them, the body is a
			// zero-height rectangle at that value, which _draw renders as a line.
			if (!TS.Functions.isNaN(center) && !TS.Functions.isNaN(openValue) && !TS.Functions.isNaN(closeValue) && !TS.Functions.isNaN(right) && !TS.Functions.isNaN(left))
			{
				_updateRectangle(new Rect(bodyLeft, bodyTop, TS.Math.abs(new double?(right - left)), TS.Math.abs(new double?(closeValue - openValue))));
			}
			else if (!TS.Functions.isNaN(center) && !TS.Functions.isNaN(openValue) && !TS.Functions.isNaN(right) && !TS.Functions.isNaN(left))
			{
				_updateRectangle(new Rect(bodyLeft, openValue, TS.Math.abs(new double?(right - left)), 0.0));
			}
			else if (!TS.Functions.isNaN(center) && !TS.Functions.isNaN(closeValue) && !TS.Functions.isNaN(right) && !TS.Functions.isNaN(left))
			{
				_updateRectangle(new Rect(bodyLeft, closeValue, TS.Math.abs(new double?(right - left)), 0.0));
			}
			// The hit bands depend on the rectangle and wicks just set, so they are rebuilt here.
			this._refresh();
			TS.ArrayExtension.push<IView>(stockPlotView._visualViews, new IView[] { this });
		}
		
		/// <summary>
		/// Applies the computed style and any external per-point style inside a transform scope,
		/// then draws through the pipeline; restoreTransform keeps these styles from leaking to
		/// later views.
		/// </summary>
		protected override void _drawView(IRender render, IRenderContext context)
		{
			render.beginTransform();
			IStyle style = _calculateStyle(context);
			_StyleUtility._applyStyle(render, style);
			_applyDataPointExternalStyle(render);
			this._pipeLine._flush(render, context);
			render.restoreTransform();
		}

		/// <summary>
		/// Renders both wicks and then the body.
		/// </summary>
		public void _draw(IRender render, IRenderContext context)
		{
			if (this._topLineStart != null && this._topLineEnd != null)
			{
				// A wick whose two ends are equal is drawn as a 1-unit stub so it stays visible,
				// unless it lies on the body edge, where it would add nothing.
				if (!this._topLineStart.equalsWith(this._topLineEnd))
				{
					render.drawLine(this._topLineStart.x, this._topLineStart.y, this._topLineEnd.x, this._topLineEnd.y, null, null);
				}
				else if (this._topLineStart.y != this._rectangle().top)
				{
					render.drawLine(this._topLineStart.x, this._topLineStart.y, this._topLineEnd.x, this._topLineEnd.y + 1.0, null, null);
				}
			}
			if (this._bottomLineStart != null && this._bottomLineEnd != null)
			{
				if (!this._bottomLineStart.equalsWith(this._bottomLineEnd))
				{
					render.drawLine(this._bottomLineStart.x, this._bottomLineStart.y, this._bottomLineEnd.x, this._bottomLineEnd.y, null, null);
				}
				else if (this._bottomLineStart.y != this._rectangle().bottom)
				{
					render.drawLine(this._bottomLineStart.x, this._bottomLineStart.y, this._bottomLineEnd.x, this._bottomLineEnd.y + 1.0, null, null);
				}
			}
			// A zero-height body, as when open equals close, is drawn as a horizontal line across
			// its width, because a rectangle of height 0 would not show.
			if (this._rectangle().height == 0.0)
			{
				render.drawLine(this._rectangle().left, this._rectangle().top, this._rectangle().left + this._rectangle().width, this._rectangle().top, null, null);
				return;
			}
			render.drawRect(this._rectangle().left, this._rectangle().top, this._rectangle().width, this._rectangle().height, null, null);
		}
		
		/// <summary>
		/// True when the point lies in any hit band. The wicks count as well as the body, because
		/// the bands span the whole candle.
		/// </summary>
		public bool _contains(IPoint point)
		{
			foreach (IRectangle rectangle in this._hitRectangles)
			{
				if (rectangle.contains(point))
				{
					return true;
				}
			}
			return false;
		}
		
		public bool _cutOff()
		{
			return false;
		}

		/// <summary>
		/// Returns a result only for this view's z level. The first band containing the point
		/// decides the reported value name. If the prediction rejects that result, null is returned
		/// without trying other bands or the base class.
		/// </summary>
		public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
		{
			if (this._zLevel != currentZLevel)
			{
				return null;
			}
			for (int index = 0; index < this._hitRectangles.Count; index++)
			{
				IRectangle rectangle = TS.ArrayExtension.@get<IRectangle>(this._hitRectangles, index);
				if (rectangle == null || !rectangle.contains(point))
				{
					continue;
				}
				IStockValuePointDataModel stockValuePointDataModel = this._getStockValuePointDataModel();
				double? open = stockValuePointDataModel._getOpen();
				double? close = stockValuePointDataModel._getClose();
				double openValue = open.HasValue ? open.Value : 0.0;
				// Missing open or close counts as 0. For example, open 12 and close 10 give
				// falling = true, so band 1 reports "open" and band 2 "close"; a rising candle
				// reports the reverse.
				bool falling = openValue > (close.HasValue ? close.Value : 0.0);
				string kind = null;
				switch (index)
				{
				case 0:
					kind = "high";
					break;
				case 1:
					kind = falling ? "open" : "close";
					break;
				case 2:
					kind = falling ? "close" : "open";
					break;
				case 3:
					kind = "low";
					break;
				}
				HitTestResult hitTestResult = new HitTestResult(point, this, this, ElementType.DataPoint, kind);
				if (prediction == null || prediction.predicate(hitTestResult))
				{
					return hitTestResult;
				}
				return null;
			}
			return base._hitTest(point, currentZLevel, prediction);
		}

		/// <summary>
		/// Refreshes the hit bands first so the trackers use current geometry, then gathers the
		/// trackers for every tracker option of the plot.
		/// </summary>
		public override List<ITracker> _tracker()
		{
			List<ITracker> result = new List<ITracker>();
			this._refresh();
			foreach (ITrackerOption option in this._getDefinition()._plotConfigOption.trackers)
			{
				List<ITracker> list = this._getTrackers(option);
				if (list != null && list.Count > 0)
				{
					TS.ArrayExtension.forEach<ITracker>(list, tracker => TS.ArrayExtension.push<ITracker>(result, new ITracker[] { tracker }));
				}
			}
			return result;
		}
		
		/// <summary>
		/// Trackers are built only when the x axis is a line axis. Horizontal options give the band
		/// lines and CrossY gives a single center line; any other type gives none.
		/// </summary>
		private List<ITracker> _getTrackers(ITrackerOption option)
		{
			if (!((this._getPlotView() as ICartesianPlotView)._xAxisView() is ILineAxisView))
			{
				return null;
			}
			if (option.type == TrackerType.Horizontal)
			{
				return this._createBandTrackers(option as ITrackLineOption);
			}
			if (option.type == TrackerType.CrossY)
			{
				return this._createCenterTracker(option as ITrackLineOption);
			}
			return null;
		}
		
		/// <summary>
		/// This reads all four hit bands, so no trackers are made unless _refresh produced four of
		/// them; after a refresh with no wicks and an empty rectangle the list is empty. With
		/// swapped axes, left and right take the place of top and bottom.
		/// </summary>
		private List<ITracker> _createBandTrackers(ITrackLineOption option)
		{
			_CartesianTrackLine highLine;
			_CartesianTrackLine lowLine;
			_CartesianTrackLine upperBodyLine;
			_CartesianTrackLine lowerBodyLine;
			if (this._hitRectangles.Count < 4)
			{
				return new List<ITracker>();
			}
			if (this._swapAxes())
			{
				// The high and low bands were widened by __padding in _refresh. Undoing that here
				// puts those lines at the wick ends, while the body lines sit on the body edges at
				// the band boundaries.
				highLine = this._createTrackLine(this._hitRectangles[0], option, this._hitRectangles[0].right + __padding);
				lowLine = this._createTrackLine(this._hitRectangles[3], option, this._hitRectangles[3].left - __padding);
				upperBodyLine = this._createTrackLine(this._hitRectangles[1], option, this._hitRectangles[1].right);
				lowerBodyLine = this._createTrackLine(this._hitRectangles[2], option, this._hitRectangles[2].left);
			}
			else
			{
				highLine = this._createTrackLine(this._hitRectangles[0], option, this._hitRectangles[0].top + __padding);
				lowLine = this._createTrackLine(this._hitRectangles[3], option, this._hitRectangles[3].bottom - __padding);
				upperBodyLine = this._createTrackLine(this._hitRectangles[1], option, this._hitRectangles[1].top);
				lowerBodyLine = this._createTrackLine(this._hitRectangles[2], option, this._hitRectangles[2].bottom);
			}
			List<ITracker> list = new List<ITracker>();
			list.Add(highLine);
			list.Add(lowLine);
			list.Add(upperBodyLine);
			list.Add(lowerBodyLine);
			return TS.ArrayExtension.filter<ITracker>(list, tracker => tracker != null);
		}
		
		/// <summary>
		/// Draws one line through the middle of _outlineRect across the whole plot area: vertical
		/// normally, horizontal with swapped axes. It relies on _outlineRect from the most recent
		/// _refresh.
		/// </summary>
		private List<ITracker> _createCenterTracker(ITrackLineOption option)
		{
			IRectangle rectangle = this._outlineRect;
			ILineAxisView lineAxisView = (this._getPlotView() as ICartesianPlotView)._xAxisView() as ILineAxisView;
			List<ITracker> list = new List<ITracker>();
			Point start = new Point(0.0, 0.0);
			Point end = new Point(0.0, 0.0);
			if (this._swapAxes())
			{
				double y = rectangle.top + rectangle.height / 2.0;
				start = new Point(lineAxisView._plotRect().left, y);
				end = new Point(lineAxisView._plotRect().right, y);
			}
			else
			{
				double x = rectangle.left + rectangle.width / 2.0;
				start = new Point(x, lineAxisView._plotRect().top);
				end = new Point(x, lineAxisView._plotRect().bottom);
			}
			TS.ArrayExtension.push<ITracker>(list, new ITracker[] { new _CartesianTrackLine(option, start, end, rectangle) });
			return list;
		}
		
		/// <summary>
		/// Builds a track line across the whole plot area at the given coordinate: horizontal
		/// normally, vertical with swapped axes. The band rectangle is passed along with it.
		/// </summary>
		private _CartesianTrackLine _createTrackLine(IRectangle rectangle, ITrackerOption option, double position)
		{
			ILineAxisView lineAxisView = (this._getPlotView() as ICartesianPlotView)._xAxisView() as ILineAxisView;
			Point start = new Point(0.0, 0.0);
			Point end = new Point(0.0, 0.0);
			if (this._swapAxes())
			{
				start = new Point(position, lineAxisView._plotRect().top);
				end = new Point(position, lineAxisView._plotRect().bottom);
			}
			else
			{
				start = new Point(lineAxisView._plotRect().left, position);
				end = new Point(lineAxisView._plotRect().right, position);
			}
			return new _CartesianTrackLine(option as ITrackLineOption, start, end, rectangle);
		}
		
		/// <summary>
		/// Returns corner and wick points for adorners, limited to one value when additionalKind is
		/// set; null includes all of them. For a falling candle (open &gt; close), open takes the
		/// top corners and close the bottom corners; a rising candle swaps them.
		/// </summary>
		protected override List<IPoint> _createAdornerLocations()
		{
			string kind = this.additionalKind;
			IRectangle rectangle = this._rectangle();
			List<IPoint> list = new List<IPoint>();
			if (rectangle != null)
			{
				// A missing open or close counts as 0, the same as in _hitTest.
				double openValue = open.HasValue ? open.Value : 0.0;
				double closeValue = close.HasValue ? close.Value : 0.0;
				if (kind == null || kind == "open")
				{
					if (openValue > closeValue)
					{
						TS.ArrayExtension.push<IPoint>(list, new IPoint[] { new Point(rectangle.left, rectangle.top) });
						TS.ArrayExtension.push<IPoint>(list, new IPoint[] { new Point(rectangle.right, rectangle.top) });
					}
					else
					{
						TS.ArrayExtension.push<IPoint>(list, new IPoint[] { new Point(rectangle.right, rectangle.bottom) });
						TS.ArrayExtension.push<IPoint>(list, new IPoint[] { new Point(rectangle.left, rectangle.bottom) });
					}
				}
				if (kind == null || kind == "close")
				{
					if (openValue > closeValue)
					{
						TS.ArrayExtension.push<IPoint>(list, new IPoint[] { new Point(rectangle.right, rectangle.bottom) });
						TS.ArrayExtension.push<IPoint>(list, new IPoint[] { new Point(rectangle.left, rectangle.bottom) });
					}
					else
					{
						TS.ArrayExtension.push<IPoint>(list, new IPoint[] { new Point(rectangle.left, rectangle.top) });
						TS.ArrayExtension.push<IPoint>(list, new IPoint[] { new Point(rectangle.right, rectangle.top) });
					}
				}
			}
			IPoint topLineStart = this._getTopLineStart();
			IPoint topLineEnd = this._getTopLineEnd();
			// High and low are marked at the far ends of their wicks, as copies, so callers cannot
			// move the stored points.
			if (topLineStart != null && topLineEnd != null && (kind == null || kind == "high"))
			{
				TS.ArrayExtension.push<IPoint>(list, new IPoint[] { topLineStart.clone() });
			}
			IPoint bottomLineStart = this._getBottomLineStart();
			IPoint bottomLineEnd = this._getBottomLineEnd();
			if (bottomLineStart != null && bottomLineEnd != null && (kind == null || kind == "low"))
			{
				TS.ArrayExtension.push<IPoint>(list, new IPoint[] { bottomLineStart.clone() });
			}
			return list;
		}
		
		/// <summary>
		/// With no data label content, no label view is created and null is returned.
		/// </summary>
		public override IDataLabelView _createDataLabelView(IPlotConfigTextOption option)
		{
			IDataLabelContent dataLabel = this._dataLabel();
			if (dataLabel != null)
			{
				return new _CandlestickDataLabelView(this, dataLabel, option);
			}
			return null;
		}

		/// <summary>
		/// Rebuilds the four hit bands and _outlineRect from the current rectangle and wicks.
		/// Example: body from 100 to 140, top wick 80–100 and bottom wick 140–160 give top 70 and
		/// bottom 170, so the bands are 70–100, 100–120, 120–140 and 140–170.
		/// </summary>
		public void _refresh()
		{
			IRectangle rectangle = this._rectangle();
			double top = rectangle.top;
			double bottom = rectangle.bottom;
			double bodyTop = top;
			double bodyMiddle = rectangle.top + rectangle.height / 2.0;
			double bodyBottom = rectangle.bottom;
			List<double> topValues = new List<double>();
			List<double> bottomValues = new List<double>();
			if (this._topLineStart != null && this._topLineEnd != null)
			{
				TS.ArrayExtension.push<double>(topValues, new double[] { this._topLineStart.y, this._topLineEnd.y });
				TS.ArrayExtension.push<double>(bottomValues, new double[] { this._topLineStart.y, this._topLineEnd.y });
			}
			if (this._bottomLineStart != null && this._bottomLineEnd != null)
			{
				TS.ArrayExtension.push<double>(topValues, new double[] { this._bottomLineEnd.y, this._bottomLineStart.y });
				TS.ArrayExtension.push<double>(bottomValues, new double[] { this._bottomLineEnd.y, this._bottomLineStart.y });
			}
			// An all-zero rectangle means no body was laid out. Bands then need both wicks; if
			// either is missing, the list is emptied and _outlineRect is left as it was.
			if (rectangle.height == 0.0 && rectangle.width == 0.0 && rectangle.top == 0.0 && rectangle.left == 0.0)
			{
				if (this._topLineStart == null || this._topLineEnd == null || this._bottomLineStart == null || this._bottomLineEnd == null)
				{
					this._hitRectangles = new List<IRectangle>();
					return;
				}
				// Fallback band 20 wide, twice the padding, centered on the wick's x.
				Rect rect = new Rect(this._topLineStart.x - __padding, 0.0, 20.0, 0.0);
				this._hitRectangles = new List<IRectangle>
				{
					rect.clone(),
					rect.clone(),
					rect.clone(),
					rect.clone()
				};
				// Body collapses to the midpoint of the wicks' span. Example: high 40 and low 80
				// give 60, so the bands are 30–60, two empty ones at 60, and 60–90.
				double middle = TS.Math.min(TS.ArrayExtension.toArray<double>(topValues)) + TS.Math.abs(new double?(TS.Math.max(TS.ArrayExtension.toArray<double>(bottomValues)) - TS.Math.min(TS.ArrayExtension.toArray<double>(topValues)))) / 2.0;
				bodyBottom = middle;
				bodyMiddle = middle;
				bodyTop = middle;
			}
			else
			{
				this._hitRectangles = new List<IRectangle>
				{
					rectangle.clone(),
					rectangle.clone(),
					rectangle.clone(),
					rectangle.clone()
				};
				// Adding the body edges keeps the bands from starting below the body top or ending
				// above its bottom when a wick is missing.
				TS.ArrayExtension.push<double>(topValues, new double[] { rectangle.top });
				TS.ArrayExtension.push<double>(bottomValues, new double[] { rectangle.bottom });
			}
			top = TS.Math.min(TS.ArrayExtension.toArray<double>(topValues)) - __padding;
			bottom = TS.Math.max(TS.ArrayExtension.toArray<double>(bottomValues)) + __padding;
			this._hitRectangles[0].top = top;
			this._hitRectangles[0].height = bodyTop - top;
			this._hitRectangles[1].top = bodyTop;
			this._hitRectangles[1].height = bodyMiddle - bodyTop;
			this._hitRectangles[2].top = bodyMiddle;
			this._hitRectangles[2].height = bodyBottom - bodyMiddle;
			this._hitRectangles[3].top = bodyBottom;
			this._hitRectangles[3].height = bottom - bodyBottom;
			double height = bottom - top;
			this._outlineRect = new Rect(rectangle.left, top, rectangle.width, height);
		}
		
		/// <summary>
		/// Smallest rectangle that holds the body and both wicks; a missing wick adds nothing.
		/// </summary>
		public override IRectangle _getOutlineRectangle()
		{
			IRectangle rectangle = this._rectangle();
			double left = rectangle.left;
			double top = rectangle.top;
			double right = rectangle.right;
			double bottom = rectangle.bottom;
			IPoint lineStart = this._topLineStart;
			IPoint lineEnd = this._topLineEnd;
			if (lineStart != null && lineEnd != null)
			{
				left = TS.Math.min(new double[] { left, lineStart.x, lineEnd.x });
				top = TS.Math.min(new double[] { top, lineStart.y, lineEnd.y });
				right = TS.Math.max(new double[] { right, lineStart.x, lineEnd.x });
				bottom = TS.Math.max(new double[] { bottom, lineStart.y, lineEnd.y });
			}
			lineStart = this._bottomLineStart;
			lineEnd = this._bottomLineEnd;
			if (lineStart != null && lineEnd != null)
			{
				left = TS.Math.min(new double[] { left, lineStart.x, lineEnd.x });
				top = TS.Math.min(new double[] { top, lineStart.y, lineEnd.y });
				right = TS.Math.max(new double[] { right, lineStart.x, lineEnd.x });
				bottom = TS.Math.max(new double[] { bottom, lineStart.y, lineEnd.y });
			}
			return new Rect(left, top, right - left, bottom - top);
		}
		
		/// <summary>
		/// Looks up capabilities by string name: this view serves as the stock value point model,
		/// and the pipeline is returned for "IDisplayablePipeLine"; any other name goes to the base
		/// class.
		/// </summary>
		public override IQueryInterface queryInterface(string name)
		{
			if (name == "IStockValuePointModel")
			{
				return this;
			}
			if (name == "IDisplayablePipeLine")
			{
				return this._pipeLine;
			}
			return base.queryInterface(name);
		}
	}
}
