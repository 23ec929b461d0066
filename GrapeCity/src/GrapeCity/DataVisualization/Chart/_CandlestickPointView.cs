/*
 * Lays out, draws and hit-tests one candlestick point of a stock plot: a body between open and
 * close plus an upper wick to high and a lower wick to low. _layoutContent maps the four values
 * through the axis scale models into pixel coordinates, stores the wick endpoints through the
 * setters and the body through _updateRectangle, then calls _refresh. _refresh cuts the
 * candlestick's vertical extent into four padded bands that _contains, _hitTest and the value
 * track lines all read, so it must run again whenever the wicks or body change. Drawing goes
 * through a pipeline whose only displayable is this view, and adorner locations and the outline
 * are built from the same stored points and rectangle.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
#region _CandlestickPointView
public class _CandlestickPointView : _StockPointView, ICandlestickPointView, IHoverView, IAdornerSelectingView, ISelectingView, IIdentityView, IAnimationView, IDisplayable {
	/// <summary>
	/// Upper wick runs from _topStart (high, or the body top when high is missing) down to _topEnd
	/// (body top); null until layout sets it.
	/// </summary>
	private IPoint _topStart;
	private IPoint _topEnd;
	/// <summary>
	/// Lower wick runs from _bottomStart (low, or the body bottom when low is missing) to
	/// _bottomEnd (body bottom).
	/// </summary>
	private IPoint _bottomStart;
	private IPoint _bottomEnd;

	/// <summary>
	/// Always rebuilt by _refresh as zero or four bands, ordered top to bottom: high, upper half of
	/// body, lower half of body, low.
	/// </summary>
	private List<IRectangle> _segmentRectangles;
	/// <summary>
	/// Full vertical extent of the bands, with padding, at the body's x and width; the CrossY
	/// tracker centres on it.
	/// </summary>
	private IRectangle _boundsRectangle;

	/// <summary>
	/// Extra pixels added above the highest and below the lowest wick or body edge, so a thin wick
	/// is still easy to hit; the empty-body band width of 20 is twice this value.
	/// </summary>
	public const double __padding = 10d;

	private readonly DisplayablePipeLine _pipeLine;

	public _CandlestickPointView(ICartesianSeriesView ownerView, ICartesianPointDataModel data, int index, IPointStyleBuilder pointStyleBuilder) : base(ownerView, data, index, pointStyleBuilder) {
		_segmentRectangles = new List<IRectangle>();
		_pipeLine = new DisplayablePipeLine(new IDisplayable[] { this });
	}

	public IPoint _getTopLineStart() {
		return this._topStart;
	}

	public void _setTopLineStart(IPoint value) {
		// Stores value.clone() (null stays null), then calls _afterShapeChanged; the other three
		// setters work the same way.
		this._topStart = value == null ? null : value.clone();
		this._afterShapeChanged();
	}

	public IPoint _getTopLineEnd() {
		return this._topEnd;
	}

	public void _setTopLineEnd(IPoint value) {
		this._topEnd = value == null ? null : value.clone();
		this._afterShapeChanged();
	}

	public IPoint _getBottomLineStart() {
		return this._bottomStart;
	}

	public void _setBottomLineStart(IPoint value) {
		this._bottomStart = value == null ? null : value.clone();
		this._afterShapeChanged();
	}

	public IPoint _getBottomLineEnd() {
		return this._bottomEnd;
	}

	public void _setBottomLineEnd(IPoint value) {
		this._bottomEnd = value == null ? null : value.clone();
		this._afterShapeChanged();
	}

	protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context) {
		// The base layout runs first; the candlestick geometry below is then computed from the
		// data model and the plot's axes.
		base._layoutContent(render, rectangle, context);

		// Calculation of the high, low, open, close values of the point
		var data = this._getStockValuePointDataModel();
		double? high = data._getHigh();
		double? low = data._getLow();
		double? open = data._getOpen();
		double? close = data._getClose();
		IStockPlotView plotView = this._getPlotView() as IStockPlotView;
		var xAxisView = plotView._xAxisView();
		var yAxisView = plotView._yAxisView();

		// Calculation of the rectangle
		double? minDistanceInDimensionValues = plotView._minDistanceInDimensionValues();
		if (minDistanceInDimensionValues.HasValue) {
			minDistanceInDimensionValues = plotView._minDistanceInDimensionValues();
		}
		// Slot width in scale units is the plot's smallest spacing between x values, or 1 when it
		// has none.
		double xScaleValueDistance = minDistanceInDimensionValues.HasValue ? minDistanceInDimensionValues.Value : 1d;
		var xGroup = this._getCartesianGroupView();
		double? xScaleValue = xGroup._getXScaleValue(this);
		if (!xScaleValue.HasValue) {
			return;
		}
		// The body spans barWidth of the slot, centred on the point's x; e.g. x 5, distance 1, bar
		// width 0.6 gives 4.7 to 5.3, which the x scale model then maps to pixels.
		double xRange0 = xScaleValue.Value - 0.5 * xScaleValueDistance * plotView._barWidth();
		double xRange1 = xRange0 + xScaleValueDistance * plotView._barWidth();
		double? x0 = xAxisView._scaleModel._value(xRange0);
		double? x1 = xAxisView._scaleModel._value(xRange1);
		if (!x0.HasValue || !x1.HasValue) {
			return;
		}
		if (Functions.isNaN(x0) || Functions.isNaN(x1)) {
			return;
		}
		double x0Value = x0.Value;
		double x1Value = x1.Value;
		double xValue = (x0Value + x1Value) / 2d;
		double? highValue = yAxisView._scaleModel._value(high);
		double? lowValue = yAxisView._scaleModel._value(low);
		double? openValue = yAxisView._scaleModel._value(open);
		double? closeValue = yAxisView._scaleModel._value(close);
		// A value with no scaled position becomes NaN, so every later check only has to test for
		// NaN.
		double highY = highValue.HasValue ? highValue.Value : double.NaN;
		double lowY = lowValue.HasValue ? lowValue.Value : double.NaN;
		double openY = openValue.HasValue ? openValue.Value : double.NaN;
		double closeY = closeValue.HasValue ? closeValue.Value : double.NaN;
		// Body left edge is the smaller pixel x, so the rectangle width stays positive even when
		// the x scale runs right to left.
		double xBarline = x0Value < x1Value ? x0Value : x1Value;

		List<double> bodyValues = new List<double>() { openY, closeY };
		bodyValues = ArrayExtension.filter(bodyValues, v => !Functions.isNaN(v));
		// Body top is the smaller y of open and close, bottom the larger; with only one of them
		// present, top and bottom are equal.
		double bodyTop = bodyValues.Count > 0 ? Math.min(ArrayExtension.toArray(bodyValues)) : double.NaN;
		double bodyBottom = bodyValues.Count > 0 ? Math.max(ArrayExtension.toArray(bodyValues)) : double.NaN;

		// With neither open nor close, a flat body is placed at the midpoint of high and low, or
		// at whichever of them exists, so the wicks still have an end point.
		if (Functions.isNaN(bodyTop) && Functions.isNaN(bodyBottom)) {
			if (!Functions.isNaN(highY) && !Functions.isNaN(lowY)) {
				bodyTop = bodyBottom = (highY + lowY) / 2d;
			}
			else if (!Functions.isNaN(highY)) {
				bodyTop = bodyBottom = highY;
			}
			else if (!Functions.isNaN(lowY)) {
				bodyTop = bodyBottom = lowY;
			}
		}

		// Prepare the points of the candlestick
		if (!Functions.isNaN(xValue) && !Functions.isNaN(bodyTop)) {
			// Without high the upper wick collapses to a single point at the body top; _draw then
			// renders it as a 1-pixel stub.
			if (Functions.isNaN(highY)) {
				this._setTopLineStart(new Point(xValue, bodyTop));
			} else {
				this._setTopLineStart(new Point(xValue, highY));
			}
			this._setTopLineEnd(new Point(xValue, bodyTop));
		}
		if (!Functions.isNaN(xValue) && !Functions.isNaN(bodyBottom)) {
			if (Functions.isNaN(lowY)) {
				this._setBottomLineStart(new Point(xValue, bodyBottom));
			} else {
				this._setBottomLineStart(new Point(xValue, lowY));
			}
			this._setBottomLineEnd(new Point(xValue, bodyBottom));
		}

		// Both open and close give a body of height |close - open|; only one of them gives a
		// zero-height body at that value, which _draw turns into a horizontal line. With neither,
		// the rectangle is not updated.
		if (!Functions.isNaN(xValue) && !Functions.isNaN(openY) && !Functions.isNaN(closeY) && !Functions.isNaN(x1Value) && !Functions.isNaN(x0Value)) {
			this._updateRectangle(new Rect(xBarline, bodyTop, Math.abs(x1Value - x0Value), Math.abs(closeY - openY)));
		}
		else if (!Functions.isNaN(xValue) && !Functions.isNaN(openY) && !Functions.isNaN(x1Value) && !Functions.isNaN(x0Value)) {
			this._updateRectangle(new Rect(xBarline, openY, Math.abs(x1Value - x0Value), 0d));
		}
		else if (!Functions.isNaN(xValue) && !Functions.isNaN(closeY) && !Functions.isNaN(x1Value) && !Functions.isNaN(x0Value)) {
			this._updateRectangle(new Rect(xBarline, closeY, Math.abs(x1Value - x0Value), 0d));
		}

		// Bands are rebuilt from the new geometry, then the view is added to the plot's
		// _visualViews list.
		this._refresh();
		ArrayExtension.push(plotView._visualViews, new IView[] { this });
	}

	protected override void _drawView(IRender render, IRenderContext context) {
		// Style and the data point's external style are applied inside a transform that is
		// restored after the pipeline has drawn this view.
		render.beginTransform();

		IStyle style = this._calculateStyle(context);
		_StyleUtility._applyStyle(render, style);
		this._applyDataPointExternalStyle(render);

		this._pipeLine._flush(render, context);

		render.restoreTransform();
	}

	public void _draw(IRender render, IRenderContext context) {
		if (this._topStart != null && this._topEnd != null) {
			// A wick whose start and end match is drawn 1 pixel long, unless it sits exactly on
			// the body edge, where the body already covers it.
			if (this._topStart.equalsWith(this._topEnd)) {
				if (this._topStart.y != this._rectangle().top) {
					render.drawLine(this._topStart.x, this._topStart.y, this._topEnd.x, this._topEnd.y + 1d, null, null);
				}
			} else {
				render.drawLine(this._topStart.x, this._topStart.y, this._topEnd.x, this._topEnd.y, null, null);
			}
		}
		if (this._bottomStart != null && this._bottomEnd != null) {
			if (this._bottomStart.equalsWith(this._bottomEnd)) {
				if (this._bottomStart.y != this._rectangle().bottom) {
					render.drawLine(this._bottomStart.x, this._bottomStart.y, this._bottomEnd.x, this._bottomEnd.y + 1d, null, null);
				}
			} else {
				render.drawLine(this._bottomStart.x, this._bottomStart.y, this._bottomEnd.x, this._bottomEnd.y, null, null);
			}
		}

		// A zero-height body would draw an empty rectangle, so a horizontal line across its top is
		// drawn instead.
		if (this._rectangle().height == 0d) {
			render.drawLine(this._rectangle().left, this._rectangle().top, this._rectangle().left + this._rectangle().width, this._rectangle().top, null, null);
		}
		else {
			render.drawRect(this._rectangle().left, this._rectangle().top, this._rectangle().width, this._rectangle().height, null, null);
		}
	}

	public bool _contains(IPoint point) {
		// Hits anywhere in the four padded bands, not just on the drawn body and wicks.
		foreach (IRectangle rect in this._segmentRectangles) {
			if (rect.contains(point)) {
				return true;
			}
		}
		return false;
	}

	public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction) {

		// Only answers at this view's own z-level; other levels return null without checking the
		// base.
		if (currentZLevel != this._zLevel) {
			return null;
		}

		for (int i = 0; i < this._segmentRectangles.Count; i++) {
			IRectangle rect = ArrayExtension.get(this._segmentRectangles, i);
			if (rect != null && rect.contains(point)) {
				string elementName = null;

				var data = this._getStockValuePointDataModel();
				double? open = data._getOpen();
				double? close = data._getClose();
				// Missing open or close counts as 0 here; e.g. open 12 and close 10 give isUp
				// true, so band 1 (upper body half) reports "open" and band 2 reports "close".
				bool isUp = (open.HasValue ? open.Value : 0d) > (close.HasValue ? close.Value : 0d);
				switch (i) {
					case 0:
						elementName = "high";
						break;
					case 1:
						elementName = isUp ? "open" : "close";
						break;
					case 2:
						elementName = isUp ? "close" : "open";
						break;
					case 3:
						elementName = "low";
						break;
					default:
						break;
				}
				HitTestResult res = new HitTestResult(point, this, this, ElementType.DataPoint, elementName);
				if (prediction != null) {
					// A prediction that rejects the result gives null at once; the base hit test
					// is not tried.
					return prediction.predicate(res) ? res : null;
				}

				return res;
			}
		}

		// Only reached when no band contains the point.
		return base._hitTest(point, currentZLevel, prediction);
	}

	public bool _cutOff() {
		return false;
	}

	public override List<ITracker> _tracker() {
		List<ITracker> list = new List<ITracker>();
		// Bands are rebuilt first so tracker lines match the current layout; each tracker option
		// in the plot config adds its lines.
		this._refresh();
		foreach (ITrackerOption t in this._getDefinition()._plotConfigOption.trackers) {
			List<ITracker> res = this._createTrackers(t);
			if (res != null && res.Count > 0) {
				list.AddRange(res);
			}
		}
		return list;
	}

	private List<ITracker> _createTrackers(ITrackerOption option) {
		// Track lines are only made when the x axis view is a line axis; otherwise this option
		// adds nothing.
		if (!((this._getPlotView() as ICartesianPlotView)._xAxisView() is ILineAxisView)) {
			return null;
		}
		// The default tracker type gives the four value lines; CrossY gives one centre line; any
		// other type gives none.
		if (option.type == default(TrackerType)) {
			return this._createValueTrackLines(option as ITrackLineOption);
		}
		if (option.type == TrackerType.CrossY) {
			return this._createCenterTrackLines(option as ITrackLineOption);
		}
		return null;
	}

	private List<ITracker> _createValueTrackLines(ITrackLineOption option) {
		_CartesianTrackLine xLine;
		_CartesianTrackLine xLine2;
		_CartesianTrackLine yLine;
		_CartesianTrackLine yLine2;

		// The four lines sit at high (padding removed again from band 0), low, and the body's
		// upper and lower edges. Without the four bands from _refresh there are no lines. With
		// swapped axes the positions are taken from the horizontal edges instead.
		if (this._segmentRectangles.Count < 4) {
			// An empty list, not null, so _tracker simply adds nothing.
			return new List<ITracker>();
		}
		if (this._swapAxes()) {
			xLine = this._createTrackLine(this._segmentRectangles[0], option, this._segmentRectangles[0].right + __padding);
			xLine2 = this._createTrackLine(this._segmentRectangles[3], option, this._segmentRectangles[3].left - __padding);
			yLine = this._createTrackLine(this._segmentRectangles[1], option, this._segmentRectangles[1].right);
			yLine2 = this._createTrackLine(this._segmentRectangles[2], option, this._segmentRectangles[2].left);
		}
		else {
			// Band 0 top is the highest wick or body y minus __padding, so adding __padding back
			// puts the line at high; band 3 bottom minus __padding is likewise low.
			xLine = this._createTrackLine(this._segmentRectangles[0], option, this._segmentRectangles[0].top + __padding);
			xLine2 = this._createTrackLine(this._segmentRectangles[3], option, this._segmentRectangles[3].bottom - __padding);
			// Band 1 top is the body top and band 2 bottom the body bottom, so these two lines
			// mark the body edges.
			yLine = this._createTrackLine(this._segmentRectangles[1], option, this._segmentRectangles[1].top);
			yLine2 = this._createTrackLine(this._segmentRectangles[2], option, this._segmentRectangles[2].bottom);
		}

		List<ITracker> lines = new List<ITracker>() { xLine, xLine2, yLine, yLine2 };
		// Null lines are removed before the list is returned.
		return ArrayExtension.filter(lines, l => l != null);
	}

	private List<ITracker> _createCenterTrackLines(ITrackLineOption option) {
		// Without the bands from _refresh the bounds are unset or stale, so there is no line.
		if (this._segmentRectangles.Count < 4) {
			return new List<ITracker>();
		}
		IRectangle bounds = this._boundsRectangle;
		ILineAxisView axisView = (this._getPlotView() as ICartesianPlotView)._xAxisView() as ILineAxisView;
		List<ITracker> list = new List<ITracker>();
		Point start;
		Point end;
		if (this._swapAxes()) {
			// Swapped axes give a horizontal line through the bounds centre across the x axis plot
			// rectangle; otherwise a vertical line through the centre from the plot rectangle's
			// top to its bottom.
			double y = bounds.top + bounds.height / 2d;
			start = new Point(axisView._plotRect().left, y);
			end = new Point(axisView._plotRect().right, y);
		}
		else {
			double x = bounds.left + bounds.width / 2d;
			start = new Point(x, axisView._plotRect().top);
			end = new Point(x, axisView._plotRect().bottom);
		}
		ArrayExtension.push(list, new ITracker[] { new _CartesianTrackLine(option, start, end, bounds) });
		return list;
	}

	/// <summary>
	/// Builds one track line at position across the x axis plot rectangle: horizontal normally,
	/// vertical with swapped axes; rectangle is the band it belongs to.
	/// </summary>
	private _CartesianTrackLine _createTrackLine(IRectangle rectangle, ITrackerOption option, double position) {
		ILineAxisView axisView = (this._getPlotView() as ICartesianPlotView)._xAxisView() as ILineAxisView;
		Point start;
		Point end;
		if (this._swapAxes()) {
			start = new Point(position, axisView._plotRect().top);
			end = new Point(position, axisView._plotRect().bottom);
		}
		else {
			start = new Point(axisView._plotRect().left, position);
			end = new Point(axisView._plotRect().right, position);
		}
		return new _CartesianTrackLine(option as ITrackLineOption, start, end, rectangle);
	}

	protected override List<IPoint> _createAdornerLocations() {
		// A null additionalKind asks for every location; "open", "close", "high" or "low" limit
		// the list to that one part.
		string additionalKind = this.additionalKind;
		IRectangle rectangle = this._rectangle();
		List<IPoint> locations = new List<IPoint>();

		if (rectangle != null) {
			double? openValue = this.open;
			// Missing open or close is taken as 0, as in _hitTest.
			double open = openValue.HasValue ? openValue.Value : 0d;
			double? closeValue = this.close;
			double close = closeValue.HasValue ? closeValue.Value : 0d;

			if (additionalKind == null || additionalKind == "open") {
				// When open is greater than close, open's corners are the body's top-left and
				// top-right and close's are bottom-right and bottom-left; otherwise the edges
				// swap. With no kind set, up to six points come back: open's two, close's two,
				// then high and low.
				if (open > close) {
					ArrayExtension.push(locations, new IPoint[] { new Point(rectangle.left, rectangle.top) });
					ArrayExtension.push(locations, new IPoint[] { new Point(rectangle.right, rectangle.top) });
				}
				else {
					ArrayExtension.push(locations, new IPoint[] { new Point(rectangle.right, rectangle.bottom) });
					ArrayExtension.push(locations, new IPoint[] { new Point(rectangle.left, rectangle.bottom) });
				}
			}
			if (additionalKind == null || additionalKind == "close") {
				if (open > close) {
					ArrayExtension.push(locations, new IPoint[] { new Point(rectangle.right, rectangle.bottom) });
					ArrayExtension.push(locations, new IPoint[] { new Point(rectangle.left, rectangle.bottom) });
				}
				else {
					ArrayExtension.push(locations, new IPoint[] { new Point(rectangle.left, rectangle.top) });
					ArrayExtension.push(locations, new IPoint[] { new Point(rectangle.right, rectangle.top) });
				}
			}
		}

		IPoint startLocation = this._getTopLineStart();
		IPoint endLocation = this._getTopLineEnd();
		if (startLocation != null && endLocation != null && (additionalKind == null || additionalKind == "high")) {
			// The high location is a clone of the upper wick's start point, set only once layout
			// has set both wick ends.
			ArrayExtension.push(locations, new IPoint[] { startLocation.clone() });
		}

		IPoint startLine = this._getBottomLineStart();
		IPoint endLine = this._getBottomLineEnd();
		if (startLine != null && endLine != null && (additionalKind == null || additionalKind == "low")) {
			ArrayExtension.push(locations, new IPoint[] { startLine.clone() });
		}

		return locations;
	}

	public override IDataLabelView _createDataLabelView(IPlotConfigTextOption option) {
		// No label content means no label view, and null is returned.
		IDataLabelContent content = this._dataLabel();

		if (!(content == null)) {
			return new _CandlestickDataLabelView(this, content, option);
		}
		else
			return null;
	}

	public void _refresh() {
		// Needs _rectangle() to be non-null; it reads whatever rectangle the view holds, even when
		// layout did not update it. Despite their names, left, center and right hold y values: the
		// body's top, middle and bottom.
		IRectangle rectangle = this._rectangle();
		bool isEmptyRect = false;
		double left = rectangle.top;
		double center = rectangle.top + rectangle.height / 2d;
		double right = rectangle.bottom;
		List<double> points = new List<double>();
		List<double> points2 = new List<double>();

		if (this._topStart != null && this._topEnd != null) {
			ArrayExtension.push(points, new double[] { this._topStart.y, this._topEnd.y });
			ArrayExtension.push(points2, new double[] { this._topStart.y, this._topEnd.y });
		}
		if (this._bottomStart != null && this._bottomEnd != null) {
			ArrayExtension.push(points, new double[] { this._bottomEnd.y, this._bottomStart.y });
			ArrayExtension.push(points2, new double[] { this._bottomEnd.y, this._bottomStart.y });
		}

		// A rectangle with all four fields 0 counts as no body.
		if (rectangle.height == 0d && rectangle.width == 0d && rectangle.top == 0d && rectangle.left == 0d) {
			isEmptyRect = true;
		}

		if (isEmptyRect) {
			// With no body, bands are only built when both wicks exist; otherwise the list is
			// cleared and _boundsRectangle keeps its old value.
			if (this._topStart == null || this._topEnd == null || this._bottomStart == null || this._bottomEnd == null) {
				this._segmentRectangles = new List<IRectangle>();
				return;
			}

			// Bands for a missing body are 20 wide, centred on the wick's x.
			Rect segment = new Rect(this._topStart.x - __padding, 0d, 20d, 0d);

			this._segmentRectangles = new List<IRectangle>() { segment.clone(), segment.clone(), segment.clone(), segment.clone() };

			// All three split lines sit at the middle of the wick extent; e.g. wick ys 40 to 100
			// give 70, so band 0 runs 30 to 70, bands 1 and 2 have zero height and band 3 runs 70
			// to 110.
			double value = Math.min(ArrayExtension.toArray(points)) + Math.abs(Math.max(ArrayExtension.toArray(points2)) - Math.min(ArrayExtension.toArray(points))) / 2d;

			right = value;
			center = value;
			left = value;
		} else {
			// With a body, each band starts as a clone of it, so bands keep the body's x and
			// width; the body edges then join the extent.
			this._segmentRectangles = new List<IRectangle>() { rectangle.clone(), rectangle.clone(), rectangle.clone(), rectangle.clone() };

			ArrayExtension.push(points, new double[] { rectangle.top });
			ArrayExtension.push(points2, new double[] { rectangle.bottom });
		}

		// Example: high at 20, body 50 to 90, low at 120 give top 10 and bottom 130, so the bands
		// are 10–50, 50–70, 70–90 and 90–130.
		double top = Math.min(ArrayExtension.toArray(points)) - __padding;
		double bottom = Math.max(ArrayExtension.toArray(points2)) + __padding;

		this._segmentRectangles[0].top = top;
		this._segmentRectangles[0].height = left - top;
		this._segmentRectangles[1].top = left;
		this._segmentRectangles[1].height = center - left;
		this._segmentRectangles[2].top = center;
		this._segmentRectangles[2].height = right - center;
		this._segmentRectangles[3].top = right;
		this._segmentRectangles[3].height = bottom - right;

		double height = bottom - top;
		// Bounds take x and width from the rectangle even in the empty case, where both are 0.
		this._boundsRectangle = new Rect(rectangle.left, top, rectangle.width, height);
	}

	public override IRectangle _getOutlineRectangle() {
		// Grows the body rectangle to take in both wick ends that are set, giving the full drawn
		// area of the candlestick.
		IRectangle rectangle = this._rectangle();
		double left = rectangle.left;
		double top = rectangle.top;
		double right = rectangle.right;
		double bottom = rectangle.bottom;

		IPoint topLineStart = this._topStart;
		IPoint topLineEnd = this._topEnd;

		if (topLineStart != null && topLineEnd != null) {
			left = Math.min(new double[] { left, topLineStart.x, topLineEnd.x });
			top = Math.min(new double[] { top, topLineStart.y, topLineEnd.y });
			right = Math.max(new double[] { right, topLineStart.x, topLineEnd.x });
			bottom = Math.max(new double[] { bottom, topLineStart.y, topLineEnd.y });
		}

		IPoint bottomLineStart = this._bottomStart;
		IPoint bottomLineEnd = this._bottomEnd;

		if (bottomLineStart != null && bottomLineEnd != null) {
			left = Math.min(new double[] { left, bottomLineStart.x, bottomLineEnd.x });
			top = Math.min(new double[] { top, bottomLineStart.y, bottomLineEnd.y });
			right = Math.max(new double[] { right, bottomLineStart.x, bottomLineEnd.x });
			bottom = Math.max(new double[] { bottom, bottomLineStart.y, bottomLineEnd.y });
		}

		return new Rect(left, top, right - left, bottom - top);
	}

	public override IQueryInterface queryInterface(string name) {
		switch (name) {
			// "IStockValuePointModel" gives this view itself and "IDisplayablePipeLine" gives the
			// drawing pipeline; any other name goes to the base class.
			case "IStockValuePointModel":
				return this;
			case "IDisplayablePipeLine":
				return this._pipeLine;
			default:
				return base.queryInterface(name);
		}
	}
}
#endregion
}
