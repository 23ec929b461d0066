/*
 * Places one data label of a radial bar chart and holds the state that the label placement search
 * works on. _setSmartLabelPosition measures the label and, depending on the requested text
 * position, tries the center, inside and outside of the bar in turn. It accepts the first spot
 * that misses the rectangles of labels already placed, and the outside case also records the bar's
 * angles, radius and offset in _pieLabelInfo. Later passes read that record:
 * _layoutMiddleItemPosition scans outward along the label angle, _getNextLocation walks a polar
 * grid around the start point, and _getLabelPositionEx turns each candidate point into a rectangle
 * and connecting line. Candidates are checked with the intersection, validate and _isInOrder
 * helpers, and _backupLabelInformation and _restoreLabelInfo let a caller try a position and roll
 * it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart {
  /// <summary>
  /// Each instance wraps one _RadialBarDataLabelView; the placement being tried is held in the
  /// rotated rectangle, line points, connection point, offsetRadius and labelAngle, which
  /// _updateLabelInformation sets together.
  /// </summary>
  public class _RadialBarDataLabelViewEx {
    readonly _RadialBarDataLabelView _labelView;
		private LabelPosition _labelPosition;
		/// <summary>
		/// Filled only by _RadialBarDataLabelViewEx_measureLayoutInfo on the outside path of
		/// _setSmartLabelPosition; angle(), startAngle(), endAngle(), offset(), pieRadius() and the
		/// layout methods using them read it, so that path must run first.
		/// </summary>
		private _PieLabelInformation _pieLabelInfo;
		/// <summary>
		/// Read once from the label view in the constructor; a value above zero switches the layout
		/// into connecting-line mode (see needConnectingLines).
		/// </summary>
		private readonly double _connectingLineWidth;
		private _RectangleShape _rotatedRectangle;
		private _RectangleShape _previousRotatedRectangle;
		private double _offsetRadius;
		private double _labelAngle;
		private IPoint _connectionPoint;
		private List<IPoint> _linePoints;
		/// <summary>
		/// Snapshot taken by _backupLabelInformation and reapplied or dropped by _restoreLabelInfo.
		/// </summary>
		private _LabelPositionInformation _backupInformation;
		private _RadialBarDataLabelViewExGroup _group;
		private Dictionary<string, bool> _cacheFailedPoints;
		private bool _skipProcess;
		private IPoint _startPointValue;

		/// <summary>
		/// Radius part of the current placement: the option offset on the outside path, or the scan
		/// radius chosen by _layoutMiddleItemPosition.
		/// </summary>
		public double offsetRadius {
      get { return this._offsetRadius; }
      set { this._offsetRadius = value; }
    }

    public double labelAngle {
      get { return this._labelAngle; }
      set { this._labelAngle = value; }
    }

    public IPoint connectionPoint {
      get { return this._connectionPoint; }
      set { this._connectionPoint = value; }
    }


    public List<IPoint> linePoints {
      get { return this._linePoints; }
      set { this._linePoints = value; }
    }


    public _RadialBarDataLabelViewExGroup group {
      get { return this._group; }
      set { this._group = value; }
    }

    public Dictionary<string, bool> cacheFailedPoints {
      get { return this._cacheFailedPoints; }
      set { this._cacheFailedPoints = value; }
    }

    public bool skipProcess {
      get { return this._skipProcess; }
      set { this._skipProcess = value; }
    }
    /// <summary>
    /// The rotated rectangle starts as a zero-size shape, so _getRotatedRectangle returns a shape
    /// even before placement, and the label position stays NotSet until _setSmartLabelPosition
    /// picks one.
    /// </summary>
    public _RadialBarDataLabelViewEx(_RadialBarDataLabelView dataLabelView) {
      cacheFailedPoints = new Dictionary<string, bool>();
      skipProcess = false;
      _labelPosition = LabelPosition.NotSet;
      _labelView = dataLabelView;
      this._connectingLineWidth = dataLabelView.getConnectingLineWidth();
      this._rotatedRectangle = new _RectangleShape(0, 0, 0, 0, 0);
    }

    /// <summary>
    /// Treats sortedItems as a ring: the first item's previous is the last, so in [A, B, C] A's
    /// previous is C. Returns null when this item is not in the list; in a one-item list the item
    /// is its own neighbour.
    /// </summary>
    public _RadialBarDataLabelViewEx getPrevious(List<_RadialBarDataLabelViewEx> sortedItems) {
      double index = GrapeCity.DataVisualization.TypeScript.ArrayExtension.indexOf(sortedItems, this);
			if (index == -1) {
				return null;
      }
      if (index == 0) {
        return GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(sortedItems, sortedItems.Count - 1);
      } else {
        return GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(sortedItems, index - 1);
      }
    }

    /// <summary>
    /// Ring counterpart of getPrevious: the last item wraps to index 0, so in [A, B, C] C's next is
    /// A; null when this item is absent.
    /// </summary>
    public _RadialBarDataLabelViewEx getNext(List<_RadialBarDataLabelViewEx> sortedItems) {
      double index = GrapeCity.DataVisualization.TypeScript.ArrayExtension.indexOf(sortedItems, this);
			if (index == -1) {
				return null;
      }
      if (index == sortedItems.Count - 1) {
        return GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(sortedItems, 0);
      } else {
				return GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(sortedItems, index + 1);
      }
    }

    public LabelPosition _getLabelPosition() {
      return this._labelPosition;
    }

    public void _setLabelPosition(LabelPosition value) {
      _labelPosition = value;
    }

    public IPoint _startPoint {
      get {
        return this._startPointValue;
      }
      set {
        this._startPointValue = value;
      }
    }

    /// <summary>
    /// Reports whether b overlaps any rectangle in a, stopping at the first hit; an empty list
    /// gives false.
    /// </summary>
    bool _intersect(List<_RectangleShape> a, _RectangleShape b) {
      bool bIntersect = false;
      foreach ( _RectangleShape item in a )
      {
        if ( _ShapeUtil._whetherIntersect( item, b ) )
        {
          bIntersect = true;
          break;
        }
      }
      return bIntersect;
    }

    /// <summary>
    /// Point at distance radius along angle from _startPoint, with each coordinate snapped to the
    /// unit grid, so _startPoint must be set first; snapping lets nearby candidates collapse onto
    /// the same point, which _getNextLocation steps past.
    /// </summary>
    private IPoint _getPointsByAngleEx(double radius, double angle, double normalizeUnit) {
      var point = this._startPoint;
      var x = radius * GrapeCity.DataVisualization.TypeScript.Math.cos(angle);
      var y = radius * GrapeCity.DataVisualization.TypeScript.Math.sin(angle);

      x = _RadialBarDataLabelViewEx._normalize(point.x + x, normalizeUnit);
      y = _RadialBarDataLabelViewEx._normalize(point.y + y, normalizeUnit);
      return new Point(x, y);
    }
    /// <summary>
    /// Rounds v to the nearest multiple of normalUnit, e.g. v 110 with unit 3 gives round(36.67) ·
    /// 3 = 111.
    /// </summary>
    private static double _normalize(double v, double normalUnit)
    {
        return GrapeCity.DataVisualization.TypeScript.Math.round(v / normalUnit) * normalUnit;
    }

    public _RectangleShape _getRotatedRectangle()
    {
        return this._rotatedRectangle;
    }

    public void _setRotatedRectangle(_RectangleShape value)
    {
         this._rotatedRectangle = value;
    }

    public _RectangleShape _getPreviousRotatedRectangle()
    {
        return this._previousRotatedRectangle;
    }

    public void _setPreviousRotatedRectangle(_RectangleShape value)
    {
         this._previousRotatedRectangle = value;
    }

    /// <summary>
    /// Tries Center (also used for Auto), then Inside, then Outside; a center or inside rectangle
    /// is kept only if it misses every rectangle in positionedLabelViews, while the outside
    /// placement is accepted without a check.
    /// </summary>
    public void _setSmartLabelPosition(IRender render, List<_RadialBarDataLabelViewEx> positionedLabelViews)
    {
            var radialBarDataLabelViewEx = this;
            var labelView = radialBarDataLabelViewEx._dataLabelView();
            var pointView = labelView._getPointView() as IBarRadialCartesianPointView;
            // Measured with unlimited space, so size is the label's natural size.
            var size = labelView._measure(render, new Size(Double.MaxValue, Double.MaxValue)).Size;
            double offset = labelView.__option.offset;
            var position = labelView._position();
            var radius = pointView._getRadius();
            double outer = radius;
            var center = pointView._getCenter();
            var sweep = pointView._getSweep();
            var startAng = pointView._getStartAngle();
            // The label is anchored at the middle of the bar's sweep, e.g. start 0.5 and sweep 1.0
            // give 1.0.
            var middleAngle = startAng + sweep / 2;
            var positionedRectangles = GrapeCity.DataVisualization.TypeScript.ArrayExtension.map<_RectangleShape, _RadialBarDataLabelViewEx>(positionedLabelViews, item => item._getRotatedRectangle());
            // The start point lies on the bar's outer radius at the middle angle; it is the origin
            // for _getPointsByAngleEx and the first point of any connecting line.
            var startPoint = pointView._getPointCoordOnDonutShape(middleAngle, outer);
            radialBarDataLabelViewEx._startPoint = startPoint;
            // Clears lines from an earlier layout, so a center or inside result carries no
            // connecting line.
            radialBarDataLabelViewEx.linePoints = null;
            _RectangleShape rect;
            if ( position == GrapeCity.DataVisualization.Options.TextPosition.Center || position == GrapeCity.DataVisualization.Options.TextPosition.Auto )
            {
                rect = labelView.getDefaultLabelRectangle(position, center, middleAngle, outer, size);
                if ( !radialBarDataLabelViewEx._intersect( positionedRectangles, rect ) )
                {
                    radialBarDataLabelViewEx._setLabelPosition( LabelPosition.Center );
                    radialBarDataLabelViewEx._setRotatedRectangle(rect);
                    return;
                }
                // Overlap at the center falls through to the inside attempt instead of returning.
                position = GrapeCity.DataVisualization.Options.TextPosition.Inside;
            }
            if ( position == GrapeCity.DataVisualization.Options.TextPosition.Inside )
            {
                // The inside attempt pulls the anchor radius in by the option offset.
                outer = radius - offset;
                rect = labelView.getDefaultLabelRectangle(position, center, middleAngle, outer, size);
                if ( !radialBarDataLabelViewEx._intersect( positionedRectangles, rect ) )
                {
                    radialBarDataLabelViewEx._setLabelPosition( LabelPosition.Inside );
                    radialBarDataLabelViewEx._setRotatedRectangle(rect);
                    return;
                }
                position = GrapeCity.DataVisualization.Options.TextPosition.Outside;
            }
            // The outside attempt is the last resort; its radius grows by the offset.
            outer = radius + offset;
            rect = labelView.getDefaultLabelRectangle(position, center, middleAngle, outer, size);
            var rotatedAngle = middleAngle % _Utility._PI2;
            var point = startPoint.clone();
            // With no positive offset the connection point stays at the start point on the bar
            // edge.
            if ( offset > 0 )
            {
                point = pointView._getPointCoordOnDonutShape(middleAngle, outer);
            }
            // The raw remainder of the middle angle stored here is replaced by the wrapped angle
            // in _RadialBarDataLabelViewEx_measureLayoutInfo, which runs next.
            radialBarDataLabelViewEx._updateLabelInformation( rect, offset, rotatedAngle, null, point );
            radialBarDataLabelViewEx._setLabelPosition( LabelPosition.Outside );
            radialBarDataLabelViewEx._RadialBarDataLabelViewEx_measureLayoutInfo( radius, startAng, sweep, middleAngle, size, offset );
    }
    /// <summary>
    /// Wraps angle into [0, _Utility._PI2); C# % keeps the sign, hence the correction for
    /// negatives. It then records start, sweep, radius, a clone of the size and the offset as
    /// _pieLabelInfo. The start angle only gets the remainder, so it can stay negative.
    /// </summary>
    void _RadialBarDataLabelViewEx_measureLayoutInfo( double radius, double start, double sweep, double angle, ISize size, double offset )
    {
      angle = angle % _Utility._PI2;
      if ( angle < 0 )
      {
        angle += _Utility._PI2;
      }
      var pie = new _PieLabelInformation();
      pie.startAngle = start % _Utility._PI2;
      pie.sweep = sweep;
      pie.angle = angle;
      pie.radius = radius;
      pie.size = size.clone();
      pie.offset = offset;
      this._pieLabelInfo = pie;
        this.offsetRadius = offset;
        this.labelAngle = angle;
    }
		/// <summary>
		/// Returns a two-item list: the point where the label rectangle is placed, and the
		/// connecting line start point, connection point, p2.
		/// </summary>
		private static List<object> _getConnectedLabelPoints(double width, double rotateAngle, IPoint startPoint, double angle, IPoint connectionPoint, _LabelLayoutInfo layoutOption) {
			var angleDir1 = angle - (GrapeCity.DataVisualization.TypeScript.Math.PI / 2);
			var angleDir2 = angle + (GrapeCity.DataVisualization.TypeScript.Math.PI / 2);
			if (angle < 0) {
				rotateAngle -= GrapeCity.DataVisualization.TypeScript.Math.PI;
			}
			// Half turns are added, or taken off while it is above the range, until the text
			// angle lies within a quarter turn either side of the label angle, so the label never
			// reads upside down along its line. When the angle is negative, a half turn is first
			// taken off so that the search starts on the matching side.
			while (!LayoutHelper.isBetween(rotateAngle, angleDir1, angleDir2)) {
				rotateAngle += rotateAngle > angleDir2 ? -GrapeCity.DataVisualization.TypeScript.Math.PI : GrapeCity.DataVisualization.TypeScript.Math.PI;
			}

      // Both points run from the connection point along the text angle: p2 ends the stub of length
      // horizontalLineWidth, and p1 lies half the label width further on. Example: connection
      // (100, 50), angle 0, unit 10, width 40 give p2 (110, 50) and p1 (130, 50).
      var ex = connectionPoint.x;
			var ey = connectionPoint.y;
			var unit = layoutOption.horizontalLineWidth;
			var length3 = width / 2 + unit;
			var p1 = new Point(ex + (length3 * GrapeCity.DataVisualization.TypeScript.Math.cos(rotateAngle)), ey + (length3 * GrapeCity.DataVisualization.TypeScript.Math.sin(rotateAngle)));

			length3 = unit;
      var p2 = new Point(ex + (length3 * GrapeCity.DataVisualization.TypeScript.Math.cos(rotateAngle)), ey + (length3 * GrapeCity.DataVisualization.TypeScript.Math.sin(rotateAngle)));

      var pp = new List<IPoint> { startPoint, connectionPoint, p2 };
      var tempPoint = p1;
			var result = new List<object> { tempPoint, pp };
			return result;
    }

    /// <summary>
    /// True only for a positive width; this chooses between line-based and plain outside placement
    /// in _getLabelPositionEx, and _layoutMiddleItemPosition does nothing without it.
    /// </summary>
    public bool needConnectingLines() {
      return this._connectingLineWidth > 0;
    }

    public double connectingLineWidth() {
      return this._connectingLineWidth;
    }

    public _RadialBarDataLabelView _dataLabelView() {
      return this._labelView;
    }

    /// <summary>
    /// This and the accessors below read _pieLabelInfo, so they hold only after the outside path of
    /// _setSmartLabelPosition.
    /// </summary>
    public double angle() {
      return this._pieLabelInfo.angle;
    }

    public double startAngle() {
      return this._pieLabelInfo.startAngle;
    }

    public double endAngle() {
      return this._pieLabelInfo.startAngle + this._pieLabelInfo.sweep;
    }

    public double offset() {
      return this._pieLabelInfo.offset;
    }

    public double pieRadius() {
      return this._pieLabelInfo.radius;
    }

    /// <summary>
    /// Tests a rectangle against this label's own rectangle, then against its connecting line drawn
    /// with this label's line width.
    /// </summary>
    public bool _intersectsWithRotatedRectangle(_RectangleShape rotatedRectangle) {
      var checkRectangle = rotatedRectangle;
      if ( _ShapeUtil._whetherIntersect( checkRectangle, this._getRotatedRectangle() ) )
        return true;
      return LayoutHelper._isRectangleShapeIntersectsWithLines(checkRectangle,
        this.linePoints,
        this.connectingLineWidth());
    }
    /// <summary>
    /// Four-way test between this label (its rectangle, line points and width) and a candidate
    /// (checkRectangle, linePoints, lineWidth): rectangle against rectangle, each rectangle against
    /// the other's lines, and line against line. rect2 holds this label's line points.
    /// </summary>
    public bool _intersectsWithRotatedRectangleAndLines(_RectangleShape checkRectangle, List<IPoint> linePoints, double lineWidth ){
      var rect = this._getRotatedRectangle();
      var rect2 = this.linePoints;
      var rect2Width = this.connectingLineWidth();
      
        if (_ShapeUtil._whetherIntersect(rect, checkRectangle)) {
          return true;
        }
        if (LayoutHelper._isRectangleShapeIntersectsWithLines(rect, linePoints, lineWidth)) {
          return true;
        }
        if (LayoutHelper._isRectangleShapeIntersectsWithLines(checkRectangle, rect2, rect2Width)) {
          return true;
        }
        if (LayoutHelper.__isLinesIntersect(linePoints, lineWidth, rect2, rect2Width)) {
          return true;
        }
        return false;      
    }
    /// <summary>
    /// True when any corner of checkRectangle lies outside viewRect, so a rectangle only partly in
    /// view counts as a hit.
    /// </summary>
    public bool _isIntersectWithViewRectangle(_RectangleShape checkRectangle, IRectangle viewRect) {
			// check rectangle with view
			return GrapeCity.DataVisualization.TypeScript.ArrayExtension.some<IPoint>( checkRectangle.points, a => !viewRect.contains( a ) );
    }

		/// <summary>
		/// True when any corner of checkRectangle lies strictly inside the circle of pieRadius() +
		/// offset about pieCenter; only corners are tested. The abs checks reject a corner before
		/// squaring. Example: radius 100, offset 0, corner at dx 60, dy 70 gives 3600 + 4900 = 8500
		/// &lt; 10000, a hit.
		/// </summary>
		public bool _isIntersectWithPiePieces(IPoint pieCenter, _RectangleShape checkRectangle, double offset = 0) {
      var radius = this.pieRadius();
      var radius2 = radius + offset;
      var radiusSquare = radius2 * radius2;
      // check rectangle with pie pieces
      var centerX = pieCenter.x;
      var centerY = pieCenter.y;
      return GrapeCity.DataVisualization.TypeScript.ArrayExtension.some<IPoint>( checkRectangle.points, point => {
        var dx = point.x - centerX;
        if ( GrapeCity.DataVisualization.TypeScript.Math.abs( dx ) >= radius2 ) {
          return false;
        }
        var dy = point.y - centerY;
        if ( GrapeCity.DataVisualization.TypeScript.Math.abs( dy ) >= radius2 ) {
          return false;
        }
        return dx * dx + dy * dy < radiusSquare;
      } );
		}

    /// <summary>
    /// Searches along the label angle for a rectangle in view and clear of the pie circle, whose
    /// center-to-start-point angle lies between angle − π/4 and angle + π/4; the first such radius
    /// is applied. The scan runs from the smaller label side to the larger view side, e.g. a 40×20
    /// label in a 300×200 view tries radii 20 to 299.
    /// </summary>
    public void _layoutMiddleItemPosition( IRectangle viewRect, IPoint pieCenter, _LabelLayoutInfo layoutOption ) {
      if (!this.needConnectingLines()) {
        return;
      }
      var angle = this.angle();
      var size = this._pieLabelInfo.size;
      var width = size.width;
      var height = size.height;
      var startPoint = this._startPoint;
      var maxRadius = GrapeCity.DataVisualization.TypeScript.Math.Max(viewRect.width, viewRect.height);
      var startAngle = angle - GrapeCity.DataVisualization.TypeScript.Math.PI / 4;
      var endAngle = angle + GrapeCity.DataVisualization.TypeScript.Math.PI / 4;
      var minRadius = GrapeCity.DataVisualization.TypeScript.Math.Min(width, height);
      _RectangleShape rectangle = null;
      _LabelPositionInformation outOfAngleInformation = null;
      for (var radius = minRadius; radius < maxRadius; radius++) {
        var currentPositionInformation = _getLabelPositionEx(this._getPointsByAngleEx(radius, angle, layoutOption.pointNormalizeUnit), radius, angle, pieCenter, viewRect, layoutOption);
        rectangle = currentPositionInformation.rotatedRectangle;
        if (this._isIntersectWithPiePieces(pieCenter, rectangle) || this._isIntersectWithViewRectangle(rectangle, viewRect)) {
          continue;
        }
        if (!LayoutHelper.__isFitAngle(LayoutHelper.__getAngleByPoints(currentPositionInformation.rotatedRectangle.center, startPoint), startAngle, endAngle)) {
          // A candidate that passes every test but the angle window becomes the fallback; later
          // ones replace it, so the largest such radius wins.
          outOfAngleInformation = currentPositionInformation;
          continue;
        }
        this._updateLabelInformation(currentPositionInformation.rotatedRectangle, radius, angle, currentPositionInformation.linePoints, currentPositionInformation.connectionPoint);
        return;
      }
      // Radii below minRadius are tried only when the first scan found not even a fallback.
      if (outOfAngleInformation == null) {
        for (int radius = 1; radius < minRadius; radius++) {
          var currentPositionInformation = _getLabelPositionEx(this._getPointsByAngleEx(radius, angle, layoutOption.pointNormalizeUnit), radius, angle, pieCenter, viewRect, layoutOption);
          rectangle = currentPositionInformation.rotatedRectangle;
          if (this._isIntersectWithPiePieces(pieCenter, rectangle) || this._isIntersectWithViewRectangle(rectangle, viewRect)) {
            continue;
          }
          if (!LayoutHelper.__isFitAngle(LayoutHelper.__getAngleByPoints(currentPositionInformation.rotatedRectangle.center, startPoint), startAngle, endAngle)) {
            outOfAngleInformation = currentPositionInformation;
            continue;
          }
          this._updateLabelInformation(currentPositionInformation.rotatedRectangle, radius, angle, currentPositionInformation.linePoints, currentPositionInformation.connectionPoint);
          return;
        }
      }
      // With only fallbacks found, the last one is applied; with no candidate at all the label
      // keeps its current placement.
      if (outOfAngleInformation != null) {
        this._setLabelInfo(outOfAngleInformation);
      }
    }

		/// <summary>
		/// Yields the next candidate on a polar grid around the start point, within middleAngle ±
		/// angleRange / 2. With radiusHighPriority the radius grows every step, and the angle
		/// advances only after a point leaves viewRect, which also resets the radius to the larger
		/// of offset() and radiusStep. Otherwise the angle advances every step and wraps at the
		/// window edge, growing the radius by radiusStep. A point outside the view forces another
		/// step; if the angle then passes the edge, null ends the search.
		/// </summary>
		public _Location _getNextLocation( _LabelLayoutInfo layoutOption, _Location currentLocation, bool radiusHighPriority, bool clockwise, IRectangle viewRect ) {
			double index = clockwise ? 1 : -1;
			bool useRadius = false;
			double radius = currentLocation.radius;
			double angle = currentLocation.angle;
			var middleAngle = this.angle();
			var range = layoutOption.angleRange / 2;
			var radiusStep = layoutOption.radiusStep;
			var angleStep = layoutOption.angleStep;
			var startAngle = middleAngle - range;
			var endAngle = middleAngle + range;
			var radiusThreshold = GrapeCity.DataVisualization.TypeScript.Math.Max( this.offset(), radiusStep );
			// A zero radius marks the first call: the walk starts at the edge it moves away from,
			// the start edge when clockwise and the end edge otherwise.
			if ( radius == 0 ) {
				angle = clockwise ? startAngle : endAngle;
			}

      IPoint point;
      double nextX;
      double nextY;
			do {
				if ( radiusHighPriority ) {
					radius += radiusStep;
				}
				if ( !radiusHighPriority || useRadius ) {
					angle = angle + index * angleStep;
					if ( clockwise ? angle > endAngle : angle < startAngle ) {
						if ( useRadius ) {
							return null;
						}
						angle = clockwise ? startAngle : endAngle;
						if ( !radiusHighPriority ) {
							radius += radiusStep;
						}
					}
					useRadius = false;
				}
				point = this._getPointsByAngleEx(radius, angle, layoutOption.pointNormalizeUnit);
				nextX = point.x;
				nextY = point.y;
				if ( !viewRect.contains( point ) ) {
					if ( radiusHighPriority ) {
						radius = radiusThreshold;
					}
					useRadius = true;
				}
			} while ( useRadius || ( nextX == currentLocation.point.x && nextY == currentLocation.point.y ) );
			var result = new _Location {
				angle = angle,
				radius = radius,
				point = new Point( nextX, nextY )
			};
			return result;
		}

    /// <summary>
    /// Builds a candidate placement without changing state. With connecting lines the rectangle
    /// sits at the point from _getConnectedLabelPoints, rotated by the view's rotate angle. Without
    /// them the view supplies an outside rectangle for the connection point and linePoints stays
    /// null.
    /// </summary>
    public _LabelPositionInformation _getLabelPositionEx(IPoint connectionPoint, double radius, double angle, IPoint pieCenter, IRectangle viewRect, _LabelLayoutInfo layoutOption) {
			var info = _dataLabelView();
			var pieInfo = this._pieLabelInfo;
			var rotateAngle = info._getRotateAngle();
			var startPoint = this._startPoint;
			var width = pieInfo.size.width;
			var height = pieInfo.size.height;
			List<IPoint> linePoints = null;
			_RectangleShape rectangle = null;
			if (needConnectingLines()) {
				var temp = _getConnectedLabelPoints(width, rotateAngle, startPoint, angle, connectionPoint, layoutOption);
				var connectedPoint = (IPoint)GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(temp, 0);
				rectangle = new _RectangleShape(connectedPoint.x, connectedPoint.y, width, height, rotateAngle);
				linePoints = (List<IPoint>)GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(temp, 1);
			} else {
				rectangle = info._getOutsideLabelRectangleByPoint(connectionPoint, pieCenter, pieInfo.size, true);
			}

			var result = new _LabelPositionInformation {
				rotatedRectangle = rectangle,
				linePoints = linePoints,
				connectionPoint = connectionPoint,
				radius = radius,
				angle = angle
			};
			return result;
    }

    /// <summary>
    /// Sets all five parts of the current placement together; _setLabelInfo and _restoreLabelInfo
    /// both go through it.
    /// </summary>
    public void _updateLabelInformation(_RectangleShape rotatedRectangle, double offsetRadius, double labelAngle, List<IPoint> linePoints, IPoint connectionPoint) {
      this._setRotatedRectangle(rotatedRectangle);
      this.linePoints = linePoints;
      this.offsetRadius = offsetRadius;
      this.labelAngle = labelAngle;
      this.connectionPoint = connectionPoint;
    }

    public void _backupLabelInformation() {
      this._backupInformation = this._getCurrentLabelInformation();
    }

    /// <summary>
    /// The snapshot stores offsetRadius as radius and labelAngle as angle, the same fields
    /// _setLabelInfo reads back.
    /// </summary>
    public _LabelPositionInformation _getCurrentLabelInformation() {
      return new _LabelPositionInformation {
        rotatedRectangle = this._getRotatedRectangle(),
        linePoints = this.linePoints,
        radius = this.offsetRadius,
        angle = this.labelAngle,
        connectionPoint = this.connectionPoint
      };
    }
    public void _setLabelInfo(_LabelPositionInformation posInfo) {
      this._updateLabelInformation(posInfo.rotatedRectangle, posInfo.radius, posInfo.angle, posInfo.linePoints, posInfo.connectionPoint);
    }

    /// <summary>
    /// Reapplies the snapshot unless releaseOnly is true or none exists; either way the snapshot is
    /// dropped, so a second restore without a new backup changes nothing.
    /// </summary>
    public void _restoreLabelInfo(bool releaseOnly) {
      if (!releaseOnly && this._backupInformation != null) {
        var temp = this._backupInformation;
        this._updateLabelInformation(temp.rotatedRectangle, temp.radius, temp.angle, temp.linePoints, temp.connectionPoint);
      }
      this._backupInformation = null;
    }

    /// <summary>
    /// True when conditions is null, empty or accepted by every condition; stops at the first
    /// condition that rejects this label.
    /// </summary>
    public bool validate(List<ICondition> conditions, _ValidateInformation validateInformation) {
				if (conditions == null) {
					return true;
				}
				var valid = false;
				foreach ( var condition in conditions ) {
					if ( condition.isValidPosition( this, validateInformation ) ) {
						continue;
					}
					valid = false;
					return valid;
				}
        return true;
    }

    /// <summary>
    /// True if the candidate posInfo overlaps any label in labels by rectangle or line; the
    /// candidate's lines are measured with this label's own line width.
    /// </summary>
    public bool intersectWith(_LabelPositionInformation posInfo, List<_RadialBarDataLabelViewEx> labels) {
			var result = false;
			var otherConnectingLineWidth = this.connectingLineWidth();
			foreach ( var item in labels ) {
				if ( item._intersectsWithRotatedRectangleAndLines( posInfo.rotatedRectangle, posInfo.linePoints, otherConnectingLineWidth ) ) {
					result = true;
					break;
				}
			}
			return result;
    }

    /// <summary>
    /// Angle of this label about the pie center, from the connection point when lines are drawn and
    /// from the rectangle center otherwise.
    /// </summary>
    public double _getAngleForCheckOrder(IPoint pieCenter) {
      if (!this.needConnectingLines()) {
        return LayoutHelper.__getAngleByPoints(this._getRotatedRectangle().center, pieCenter);
      }
      return LayoutHelper.__getAngleByPoints(this.connectionPoint, pieCenter);
    }

    /// <summary>
    /// Checks that the candidate keeps its side against every label: the sine of the angle
    /// difference must be positive for clockwise and negative otherwise. Example: candidate at 1.0
    /// and a label at 0.5 give sin 0.5 ≈ 0.48, accepted only when clockwise is true. A zero sine,
    /// from equal or opposite angles, is accepted.
    /// </summary>
    public bool _isInOrder(_LabelPositionInformation posInfo, List<_RadialBarDataLabelViewEx> labels, IPoint pieCenter, bool clockwise) {
      var angle = 0d;
      IPoint center;
      if (!this.needConnectingLines()) {
        center = posInfo.rotatedRectangle.center;
      } else {
        center = posInfo.connectionPoint;
      }
      angle = LayoutHelper.__getAngleByPoints(center, pieCenter);
      foreach (var item in labels) {
        var cross = GrapeCity.DataVisualization.TypeScript.Math.sin(angle - item._getAngleForCheckOrder(pieCenter));
				if ( clockwise != (cross > 0) && cross != 0) {
					return false;
				}
			}
			return true;
    }
	}
}
