namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Provides extended properties for processing radial bar data labels.
    /// </summary>
    public class _RadialBarDataLabelViewEx
    {
        private readonly _RadialBarDataLabelView dataLabelView;
        private LabelPosition labelPosition;
        private _PieLabelInformation pieLabelInformation;
        private readonly double lineWidth;
        private _RectangleShape currentRotatedRectangle;
        private _RectangleShape previousRotatedRectangle;
        private _LabelPositionInformation backupInformation;

        /// <summary>
        /// Gets or sets the offset radius of the label.
        /// </summary>
        public double offsetRadius { get; set; }

        /// <summary>
        /// Gets or sets the angle of the label.
        /// </summary>
        public double labelAngle { get; set; }

        /// <summary>
        /// Gets or sets the connection point of the label.
        /// </summary>
        public IPoint connectionPoint { get; set; }

        /// <summary>
        /// Gets or sets the points of the connecting line.
        /// </summary>
        public System.Collections.Generic.List<IPoint> linePoints { get; set; }

        /// <summary>
        /// Gets or sets the group that contains the label.
        /// </summary>
        public _RadialBarDataLabelViewExGroup group { get; set; }

        /// <summary>
        /// Gets or sets the cache of positions that failed.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, bool> cacheFailedPoints { get; set; }

        /// <summary>
        /// Gets or sets whether the label is skipped in processing.
        /// </summary>
        public bool skipProcess { get; set; }

        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataLabelView">Instance of the class that displays data labels.</param>
        public _RadialBarDataLabelViewEx(_RadialBarDataLabelView dataLabelView)
        {
            this.cacheFailedPoints = new System.Collections.Generic.Dictionary<string, bool>();
            this.skipProcess = false;

            this.labelPosition = LabelPosition.NotSet;
            this.dataLabelView = dataLabelView;
            this.lineWidth = dataLabelView.getConnectingLineWidth();
            this.currentRotatedRectangle = new _RectangleShape(0, 0, 0, 0, 0);
        }

        #endregion

        /// <summary>
        /// Gets label on left side
        /// </summary>
        /// <param name="sortedItems">Sorted labels</param>
        /// <returns>Previous label</returns>
        public _RadialBarDataLabelViewEx getPrevious(System.Collections.Generic.List<_RadialBarDataLabelViewEx> sortedItems)
        {
            // The index is held as a double because the ArrayExtension helpers take and return it
            // that way.
            double idx = GrapeCity.DataVisualization.TypeScript.ArrayExtension.indexOf(sortedItems, this);

            if (idx == -1)
            {
                return null;
            }
            else if (idx == 0)
            {
                // Wraps around, so the first label's previous is the last one. With a single item
                // the label is its own neighbour.
                return GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(sortedItems, sortedItems.Count - 1);
            }

            return GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(sortedItems, idx - 1);
        }

        /// <summary>
        /// Gets label on right side
        /// </summary>
        /// <param name="sortedItems">Sorted labels</param>
        /// <returns>Next label</returns>
        public _RadialBarDataLabelViewEx getNext(System.Collections.Generic.List<_RadialBarDataLabelViewEx> sortedItems)
        {
            double idx = GrapeCity.DataVisualization.TypeScript.ArrayExtension.indexOf(sortedItems, this);

            if (idx == -1)
            {
                return null;
            }
            else if (idx == sortedItems.Count - 1)
            {
                // Wraps around, so the last label's next is the first one.
                return GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(sortedItems, 0);
            }

            return GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(sortedItems, idx + 1);
        }

        #region LabelPosition and RotatedRectangle

        /// <summary>
        /// Gets label posiition code.
        /// </summary>
        /// <returns>Label Position code</returns>
        public LabelPosition _getLabelPosition()
        {
            return this.labelPosition;
        }

        /// <summary>
        /// Sets label posiition code.
        /// </summary>
        /// <param name="value">Label Position code</param>
        public void _setLabelPosition(LabelPosition value)
        {
            this.labelPosition = value;
        }

        /// <summary>
        /// Gets or sets the start point of the label.
        /// </summary>
        public IPoint _startPoint { get; set; }

        /// <summary>
        /// Determines whether the rectangle intersects with any of the specified rectangles.
        /// </summary>
        /// <param name="rectangles">Rectangles to check</param>
        /// <param name="rectangle">Rectangle to check</param>
        /// <returns>True if they intersect, false if not</returns>
        private bool intersectsWithAny(System.Collections.Generic.List<_RectangleShape> rectangles, _RectangleShape rectangle)
        {
            var Flag = false;
            // Loops through every rectangle even after a hit. Only the boolean result matters.
            foreach (var item1 in rectangles)
            {
                if (_ShapeUtil._whetherIntersect(item1, rectangle))
                {
                    Flag = true;
                }
            }
            return Flag;
        }

        /// <summary>
        /// Gets connection point
        /// </summary>
        /// <param name="distance">distance to point from startPoint</param>
        /// <param name="angle">angle between x-axis</param>
        /// <param name="normalizeUnit">tmp normalize unit</param>
        /// <returns>Connection Point</returns>
        private IPoint getConnectionPoint(double distance, double angle, double normalizeUnit)
        {
            IPoint e = this._startPoint;
            // Polar offset from _startPoint, so _startPoint must be set by _setSmartLabelPosition
            // before this is used.
            double d = distance * System.Math.Cos(angle), f = distance * System.Math.Sin(angle);

            // Snaps coordinates to multiples of normalizeUnit so nearby radii give the same point.
            // For example, 12.4 with unit 5 becomes 10. A zero unit divides by zero.
            d = _RadialBarDataLabelViewEx.roundTo(e.x + d, normalizeUnit);
            f = _RadialBarDataLabelViewEx.roundTo(e.y + f, normalizeUnit);

            return new Point(d, f);

        }

        /// <summary>
        /// Gets the rectangle which has rotated angle.
        /// </summary>
        public _RectangleShape _getRotatedRectangle()
        {
            return this.currentRotatedRectangle;
        }

        /// <summary>
        /// Sets the rectangle which has rotated angle.
        /// </summary>
        /// <param name="value">New value</param>
        public void _setRotatedRectangle(_RectangleShape value)
        {
            this.currentRotatedRectangle = value;
        }

        /// <summary>
        /// Gets the rectangle of previous label info which has rotated angle.
        /// </summary>
        /// <returns>Previous label rotated rectangle</returns>
        public _RectangleShape _getPreviousRotatedRectangle()
        {
            return this.previousRotatedRectangle;
        }

        /// <summary>
        /// Sets the rectangle of previous label info which has rotated angle.
        /// </summary>
        /// <param name="value">New value</param>
        public void _setPreviousRotatedRectangle(_RectangleShape value)
        {
            this.previousRotatedRectangle = value;
        }

        #endregion


        #region LabelPosition


        /// <summary>
        /// Computes label position.
        /// </summary>
        /// <param name="render">Instance that provides API</param>
        /// <param name="positionedLabelViews">Labels that are already positioned</param>
        public void _setSmartLabelPosition(IRender render, System.Collections.Generic.List<_RadialBarDataLabelViewEx> positionedLabelViews)
        {
            _RadialBarDataLabelView dataLabelView = this._dataLabelView();
            Chart.IBarRadialCartesianPointView pointView = dataLabelView._getPointView() as IBarRadialCartesianPointView;
            ISize elemSize = dataLabelView._measure(
                render,
                new Size(double.MaxValue, double.MaxValue))._size;
            double offset = dataLabelView.__option.offset;
            GrapeCity.DataVisualization.Options.TextPosition pos = dataLabelView._position();

            double outerRadius = pointView._getRadius();
            double radius = outerRadius;
            IPoint center = pointView._getCenter();
            double sweep = pointView._getSweep();
            double startAngle = pointView._getStartAngle();
            double angle = startAngle + sweep / 2;

            System.Collections.Generic.List<_RectangleShape> tps = GrapeCity.DataVisualization.TypeScript.ArrayExtension.map<_RectangleShape, _RadialBarDataLabelViewEx>(
                  positionedLabelViews,
                  item => item._getRotatedRectangle()
            );
            IPoint point = pointView._getPointCoordOnDonutShape(angle, radius);
            _startPoint = point;
            linePoints = null;

            _RectangleShape rs;

            // Auto behaves like Center for the first try. Each failed try falls through to the
            // next position, so the order is Center, then Inside, then Outside.
            if (pos == GrapeCity.DataVisualization.Options.TextPosition.Center
                || pos == GrapeCity.DataVisualization.Options.TextPosition.Auto)
            {
                rs = dataLabelView.getDefaultLabelRectangle(pos, center,
                    angle, radius, elemSize);

                if (!this.intersectsWithAny(tps, rs))
                {
                    this._setLabelPosition(LabelPosition.Center);
                    this._setRotatedRectangle(rs);
                    return;
                }

                // Inside is tried next at radius outerRadius - offset, because the centre
                // rectangle overlaps a placed label.
                pos = GrapeCity.DataVisualization.Options.TextPosition.Inside;
            }

            if (pos == GrapeCity.DataVisualization.Options.TextPosition.Inside)
            {
                radius = outerRadius - offset;
                rs = dataLabelView.getDefaultLabelRectangle(pos, center,
                    angle, radius, elemSize);

                if (!this.intersectsWithAny(tps, rs))
                {
                    this._setLabelPosition(LabelPosition.Inside);
                    this._setRotatedRectangle(rs);
                    return;
                }

                // Outside is the last resort and is taken without an overlap test, so every label
                // ends with some position.
                pos = GrapeCity.DataVisualization.Options.TextPosition.Outside;
            }

            // Outside sits offset beyond the outer edge. A negative offset would pull it inside
            // the bar.
            radius = outerRadius + offset;
            rs = dataLabelView.getDefaultLabelRectangle(pos, center,
                 angle, radius, elemSize);

            // The remainder keeps the sign of angle, so a negative angle stays negative here.
            // setPieLabelInformation below normalises it into [0, 2π).
            double labelAngle = angle % _Utility._PI2;
            IPoint connectionPoint = point.clone();

            // With no positive offset the connection point stays on the bar edge, as a copy of the
            // start point, so the start point is never aliased.
            if (offset > 0)
            {
                connectionPoint = pointView._getPointCoordOnDonutShape(angle, radius);
            }

            _updateLabelInformation(rs, offset, labelAngle, null, connectionPoint);
            _setLabelPosition(LabelPosition.Outside);
            // Only the Outside path fills pieLabelInformation. angle(), startAngle(), endAngle(),
            // offset(), pieRadius() and the layout methods read it, so they need this path to have
            // run first.
            this.setPieLabelInformation(outerRadius, startAngle, sweep, angle, elemSize, offset);
        }

        private void setPieLabelInformation(double radius, double startAngle, double sweep, double angle, ISize size, double offset)
        {
            double g = _Utility._PI2;
            double labelAngle = angle % g;

            // Brings the angle into [0, 2π). For example, -π/2 becomes 3π/2.
            if (labelAngle < 0)
            {
                labelAngle += g;
            }

            var pieLabelInfo = new _PieLabelInformation();
            pieLabelInfo.startAngle = startAngle % g;
            pieLabelInfo.sweep = sweep;
            pieLabelInfo.angle = labelAngle;
            pieLabelInfo.radius = radius;
            pieLabelInfo.size = size.clone();
            pieLabelInfo.offset = offset;
            this.pieLabelInformation = pieLabelInfo;
            this.offsetRadius = offset;
            this.labelAngle = labelAngle;
        }

        /// <summary>
        /// Get the point with connecting line
        /// </summary>
        /// <param name="width">label width</param>        
        /// <param name="labelAngle">label angle</param>
        /// <param name="startPoint">start point</param>
        /// <param name="angle">point angle</param>
        /// <param name="connectionPoint">connecting point</param>         
        /// <param name="layoutOption">label layout info</param>         
        private static System.Collections.Generic.List<object> getLabelPointAndLines(double width, double labelAngle, IPoint startPoint,
            double angle, IPoint connectionPoint, _LabelLayoutInfo layoutOption)
        {
            // The label direction must lie within a half-turn centred on the point angle, so the
            // text runs away from the centre and not back across the bar.
            double angleMin = angle - System.Math.PI / 2;
            double angleMax = angle + System.Math.PI / 2;

            if (angle < 0)
            {
                labelAngle -= System.Math.PI;
            }

            // Shifts by half-turns until the angle falls in [angleMin, angleMax]. If labelAngle starts
            // far below angleMin this can take several steps. It also relies on isBetween
            // accepting some value in every π-wide window.
            while (!LayoutHelper.isBetween(labelAngle, angleMin, angleMax))
            {
                labelAngle += labelAngle > angleMax ? -System.Math.PI : System.Math.PI;
            }

            double X = connectionPoint.x,
                Y = connectionPoint.y,
                LW = layoutOption.horizontalLineWidth,
                r = width / 2 + LW;
            IPoint pointStart = new Point(
                X + r * System.Math.Cos(labelAngle),
                Y + r * System.Math.Sin(labelAngle)
            );
            r = LW;
            IPoint pointEndOfLine = new Point(
                X + r * System.Math.Cos(labelAngle),
                Y + r * System.Math.Sin(labelAngle)
            );
            // The line runs from the bar edge to the connection point, then along the horizontal
            // segment to where the label begins.
            var pointArr = new System.Collections.Generic.List<IPoint>() { startPoint, connectionPoint, pointEndOfLine };

            return new System.Collections.Generic.List<object>() { pointStart, pointArr };
        }

        /// <summary>
        /// Whether to add the connecting line.
        /// </summary>
        /// <returns>True if the connecting line is needed</returns>
        public bool needConnectingLines()
        {
            return this.lineWidth > 0;
        }

        /// <summary>
        /// Gets the connecting line width.
        /// </summary>
        /// <returns>Width</returns>
        public double connectingLineWidth()
        {
            return this.lineWidth;
        }

        /// <summary>
        /// Gets the DataLabelView instance which contains the specified _RadialBarDataLabelViewEx object.
        /// </summary>
        /// <returns>DataLabelView</returns>
        public _RadialBarDataLabelView _dataLabelView()
        {
            return this.dataLabelView;
        }

        /// <summary>
        /// Angle of the label in [0, 2π). It needs pieLabelInformation, which is set only on the
        /// Outside path.
        /// </summary>
        public double angle()
        {
            return this.pieLabelInformation.angle;
        }


        public double startAngle()
        {
            return this.pieLabelInformation.startAngle;
        }

        /// <summary>
        /// The end angle can go past 2π, because only the start angle was reduced.
        /// </summary>
        public double endAngle()
        {
            return this.pieLabelInformation.startAngle + this.pieLabelInformation.sweep;
        }

        public double offset()
        {
            return this.pieLabelInformation.offset;
        }

        public double pieRadius()
        {
            return this.pieLabelInformation.radius;
        }

        /// <summary>
        /// Determines whether this rotated rectangle and checkRectangle intersect.
        /// </summary>
        /// <param name="rotatedRectangle">Rectangle to check</param>
        /// <returns>True if they intersect, false if not</returns>
        public bool _intersectsWithRotatedRectangle(_RectangleShape rotatedRectangle)
        {
            // When the rectangles are apart, the other rectangle can still cross this label's
            // connecting line. A null linePoints is passed straight on to the helper.
            if (!_ShapeUtil._whetherIntersect(rotatedRectangle, this._getRotatedRectangle()))
            {
                return LayoutHelper._isRectangleShapeIntersectsWithLines(rotatedRectangle,
                    this.linePoints, this.connectingLineWidth());

            }
            return true;
        }

        /// <summary>
        /// Determines whether this rotated rectangle and linePoints with connecting line intersect.
        /// </summary>
        /// <param name="checkRectangle">Rectangle to check</param>
        /// <param name="linePoints">Points of the line to check</param>
        /// <param name="lineWidth">Width of the line to check</param>
        /// <returns>True if they intersect, false if not</returns>
        public bool _intersectsWithRotatedRectangleAndLines(_RectangleShape checkRectangle,
            System.Collections.Generic.List<IPoint> linePoints, double lineWidth)
        {
            _RectangleShape rotatedRectangle = this._getRotatedRectangle();

            System.Collections.Generic.List<IPoint> lLinePoints = this.linePoints;
            double lConnectingLineWidth = this.connectingLineWidth();

            // Apart from overlapping rectangles, three cases count as intersection: either label's
            // rectangle crossing the other's line, or the two lines crossing.
            if (!_ShapeUtil._whetherIntersect(rotatedRectangle, checkRectangle))
            {
                if (LayoutHelper._isRectangleShapeIntersectsWithLines(rotatedRectangle, linePoints, lineWidth))
                {
                    return true;
                }
                if (LayoutHelper._isRectangleShapeIntersectsWithLines(checkRectangle, lLinePoints, lConnectingLineWidth))
                {
                    return true;
                }
                return LayoutHelper.__isLinesIntersect(linePoints, lineWidth, lLinePoints, lConnectingLineWidth);
            }
            return true;

        }

        /// <summary>
        /// Determines whether the specified checkRectangle lies partly outside viewRect.
        /// </summary>
        /// <param name="checkRectangle">Rectangle to check</param>
        /// <param name="viewRect">View rectangle</param>
        /// <returns>True if a corner is outside the view, false if not</returns>
        public bool _isIntersectWithViewRectangle(_RectangleShape checkRectangle, IRectangle viewRect)
        {
            // True if any corner lies outside the view, so a label partly off-screen counts as
            // intersecting.
            return GrapeCity.DataVisualization.TypeScript.ArrayExtension.some<IPoint>(checkRectangle.points, p => !viewRect.contains(p));
        }

        /// <summary>
        /// Intersects with pie pieces.
        /// </summary>
        /// <param name="pieCenter">Center of the pie</param>
        /// <param name="checkRectangle">Rectangle to check</param>
        /// <param name="offset">Offset added to the radius</param>
        /// <returns>True if they intersect, false if not</returns>
        public bool _isIntersectWithPiePieces(IPoint pieCenter, _RectangleShape checkRectangle, double offset = 0)
        {
            double r = this.pieRadius() + offset,
                r2 = r * r;
            double x = pieCenter.x,
                y = pieCenter.y;
            return GrapeCity.DataVisualization.TypeScript.ArrayExtension.some<IPoint>(checkRectangle.points, (p) =>
            {
                double dx = p.x - x;
                // A quick reject on each axis before the squared-distance test. A corner exactly
                // on the radius does not count as inside.
                if (System.Math.Abs(dx) >= r)
                    return false;
                double dy = p.y - y;
                if (System.Math.Abs(dy) >= r)
                    return false;
                return dx * dx + dy * dy < r2;
            });
        }

        #endregion


        #region newMethod


        /// <summary>
        /// Updates the label position by searching radii for a place that intersects neither the pie pieces nor the view border,
        /// favouring places whose angle fits the label angle.
        /// </summary>
        /// <param name="viewRect">View rectangle</param>
        /// <param name="pieCenter">Center of the pie</param>
        /// <param name="layoutOption">Layout options</param>
        public void _layoutMiddleItemPosition(Chart.IRectangle viewRect, IPoint pieCenter, _LabelLayoutInfo layoutOption)
        {
            // Without connecting lines the label stays where _setSmartLabelPosition put it.
            if (!needConnectingLines())
            {
                return;
            }

            double angle = this.angle();
            Chart.ISize elemSize = this.pieLabelInformation.size;
            double elemWidth = elemSize.width;
            double elemHeight = elemSize.height;
            IPoint startPoint = this._startPoint;
            // The search walks outward one unit of radius per step, from minRadius up to this
            // bound, so large views mean many iterations.
            double maxRadiusOfView = GrapeCity.DataVisualization.TypeScript.Math.b(viewRect.width, viewRect.height);
            double angleMin = angle - System.Math.PI / 4;
            double angleMax = angle + System.Math.PI / 4;
            double minRadius = GrapeCity.DataVisualization.TypeScript.Math.a(elemWidth, elemHeight);
            _RectangleShape r = null;
            _LabelPositionInformation favouringPosInfo = null;

            for (double radius = minRadius; radius < maxRadiusOfView; radius++)
            {
                _LabelPositionInformation posInfo = this._getLabelPositionEx(
                    this.getConnectionPoint(radius, angle, layoutOption.pointNormalizeUnit),
                    radius, angle, pieCenter, viewRect, layoutOption);
                r = posInfo.rotatedRectangle;

                // Candidates that touch the bar circle or leave the view are skipped, and are not
                // kept as a fallback.
                if (this._isIntersectWithPiePieces(pieCenter, r)
                    || this._isIntersectWithViewRectangle(r, viewRect))
                {
                    continue;
                }

                // Takes the first candidate whose direction from the start point stays within ±π/4
                // of the label angle.
                if (LayoutHelper.__isFitAngle(LayoutHelper.__getAngleByPoints(posInfo.rotatedRectangle.center, startPoint), angleMin, angleMax))
                {
                    this._updateLabelInformation(posInfo.rotatedRectangle, radius, angle,
                        posInfo.linePoints, posInfo.connectionPoint);
                    return;
                }

                // Remembers the last valid candidate that does not fit, to use if none fits.
                favouringPosInfo = posInfo;
            }

            // The smaller radii below minRadius are tried only when the outward search found no
            // valid place at all.
            if (favouringPosInfo == null)
            {
                for (int index = 1; index < minRadius; index++)
                {
                    _LabelPositionInformation innerPosInfo = this._getLabelPositionEx(
                        this.getConnectionPoint(index, angle, layoutOption.pointNormalizeUnit),
                        index, angle, pieCenter, viewRect, layoutOption);
                    r = innerPosInfo.rotatedRectangle;

                    if (this._isIntersectWithPiePieces(pieCenter, r)
                        || this._isIntersectWithViewRectangle(r, viewRect))
                    {
                        continue;
                    }

                    if (LayoutHelper.__isFitAngle(LayoutHelper.__getAngleByPoints(innerPosInfo.rotatedRectangle.center, startPoint), angleMin, angleMax))
                    {
                        this._updateLabelInformation(innerPosInfo.rotatedRectangle, index, angle,
                            innerPosInfo.linePoints, innerPosInfo.connectionPoint);
                        return;
                    }

                    favouringPosInfo = innerPosInfo;
                }
            }

            // If nothing valid was found, the label keeps its current placement.
            if (favouringPosInfo != null)
            {
                this._setLabelInfo(favouringPosInfo);
            }
        }

        private static double roundTo(double value, double unit)
        {
            return GrapeCity.DataVisualization.TypeScript.Math.round(value / unit) * unit;
        }

        /// <summary>
        /// To look for the next position.
        /// </summary>
        /// <param name="layoutOption">Layout options</param>
        /// <param name="currentLocation">Current location</param>
        /// <param name="radiusHighPriority">Whether the radius changes before the angle</param>
        /// <param name="clockwise">Whether to search clockwise</param>
        /// <param name="viewRect">View rectangle</param>
        /// <returns>Next location, or null if none is found</returns>
        public _Location _getNextLocation(_LabelLayoutInfo layoutOption, _Location currentLocation,
            bool radiusHighPriority, bool clockwise, Chart.IRectangle viewRect)
        {
            double radius = currentLocation.radius;
            double angle = currentLocation.angle;
            double startAngle = this.angle();
            double angleRange = layoutOption.angleRange / 2;
            double radiusStep = layoutOption.radiusStep;
            double angleStep = layoutOption.angleStep;
            double angleMin = startAngle - angleRange;
            double angleMax = startAngle + angleRange;
            // When the search runs off the view, it restarts from this inner radius, at least one
            // radiusStep.
            double innerOffset = GrapeCity.DataVisualization.TypeScript.Math.b(this.offset(), radiusStep);
            double x = 0, y = 0;
            bool littleRadius = false;

            // A zero radius marks a fresh search, so the angle starts at the edge of the allowed
            // range in the search direction.
            if (radius == 0)
            {
                angle = clockwise ? angleMin : angleMax;
            }

            while (true)
            {
                if (radiusHighPriority)
                {
                    radius += radiusStep;
                }

                // In radius-first mode the angle moves only after the radius has gone past the
                // view and wrapped back inside.
                if (!radiusHighPriority || littleRadius)
                {
                    if (clockwise)
                    {
                        angle += angleStep;
                    }
                    else
                    {
                        angle += -angleStep;
                    }

                    if (clockwise && angle > angleMax)
                    {
                        // A second angle wrap straight after leaving the view means the whole
                        // range is used up, so the search ends with null.
                        if (littleRadius)
                        {
                            return null;
                        }
                        angle = angleMin;
                        if (!radiusHighPriority)
                        {
                            radius += radiusStep;
                        }
                    }
                    else if (!clockwise && angle < angleMin)
                    {
                        if (littleRadius)
                        {
                            return null;
                        }
                        angle = angleMax;
                        if (!radiusHighPriority)
                        {
                            radius += radiusStep;
                        }
                    }

                    littleRadius = false;
                }

                IPoint point = this.getConnectionPoint(radius, angle, layoutOption.pointNormalizeUnit);
                x = point.x;
                y = point.y;

                if (viewRect.contains(point))
                {
                    // Because of snapping, several steps can give the same point, and those are
                    // skipped so the caller always gets a new location.
                    if (x != currentLocation.point.x || y != currentLocation.point.y)
                    {
                        return new _Location()
                        {
                            angle = angle,
                            radius = radius,
                            point = new Point(x, y)
                        };
                    }
                }
                else
                {
                    if (radiusHighPriority)
                    {
                        // In angle-first mode the radius is not reset. The next step moves the
                        // angle, and a wrap while littleRadius is set ends the search.
                        radius = innerOffset;
                    }
                    littleRadius = true;
                }
            }
        }


        #endregion

        #region private method 

        /// <summary>
        /// Computes the label position information for the specified connection point.
        /// </summary>
        /// <returns>Label position information</returns>
        public _LabelPositionInformation _getLabelPositionEx(IPoint connectionPoint,
            double radius, double angle, IPoint pieCenter, IRectangle viewRect, _LabelLayoutInfo layoutOption)
        {
            double width, height;
            System.Collections.Generic.List<IPoint> linePoints = null;
            _RadialBarDataLabelView dataLabelView = this._dataLabelView();
            _PieLabelInformation pieLabelInfo = this.pieLabelInformation;
            // The label's own rotation is the starting direction. getLabelPointAndLines flips it
            // by half-turns to face outward.
            double ang = dataLabelView._getRotateAngle();
            IPoint startPoint = this._startPoint;
            _RectangleShape rotatedRectangle = null;

            bool hasLines = needConnectingLines();

            width = pieLabelInfo.size.width;
            height = pieLabelInfo.size.height;

            if (hasLines)
            {
                System.Collections.Generic.List<object> result = _RadialBarDataLabelViewEx.getLabelPointAndLines(width, ang, startPoint,
                                                        angle, connectionPoint,
                                                        layoutOption);
                IPoint offsetLabelPoint = ((IPoint)GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(result, 0));

                rotatedRectangle = new _RectangleShape(
                                            offsetLabelPoint.x,
                                            offsetLabelPoint.y,
                                            width,
                                            height,
                                            ang
                                        );
                linePoints = (System.Collections.Generic.List<IPoint>)GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(result, 1);
            }
            else
            {
                // Without lines the rectangle is placed against the connection point, pointed away
                // from the centre.
                rotatedRectangle = dataLabelView
                                                ._getOutsideLabelRectangleByPoint(
                                                    connectionPoint,
                                                    pieCenter,
                                                    pieLabelInfo.size,
                                                    false);
            }

            return new _LabelPositionInformation()
            {
                rotatedRectangle = rotatedRectangle,
                linePoints = linePoints,
                connectionPoint = connectionPoint,
                radius = radius,
                angle = angle
            };
        }

        /// <summary>
        /// Updates the pie label position information.
        /// </summary>
        /// <param name="rotatedRectangle">The label rectangle that has rotated angle.</param>
        /// <param name="offsetRadius">new offestRadius</param>
        /// <param name="labelAngle">new labelAngle</param>
        /// <param name="linePoints">may be undefined, new linePoints</param>
        /// <param name="connectionPoint">may be undefined, new connectionPoint</param>
        public void _updateLabelInformation(_RectangleShape rotatedRectangle, double offsetRadius,
            double labelAngle, System.Collections.Generic.List<IPoint> linePoints, IPoint connectionPoint)
        {
            this._setRotatedRectangle(rotatedRectangle);
            this.offsetRadius = offsetRadius;
            this.labelAngle = labelAngle;
            this.linePoints = linePoints;
            this.connectionPoint = connectionPoint;
        }

        /// <summary>
        /// Records the info of current label position.
        /// </summary>
        public void _backupLabelInformation()
        {
            // Keeps one snapshot only. A second backup overwrites the first.
            this.backupInformation = this._getCurrentLabelInformation();
        }

        /// <summary>
        /// Gets information of label position.
        /// </summary>
        /// <returns>position informations</returns>
        public _LabelPositionInformation _getCurrentLabelInformation()
        {
            return new _LabelPositionInformation()
            {
                rotatedRectangle = this._getRotatedRectangle(),
                linePoints = this.linePoints,
                radius = this.offsetRadius,
                angle = this.labelAngle,
                connectionPoint = this.connectionPoint
            };
        }

        /// <summary>
        /// Sets the pie label position information.
        /// </summary>
        /// <param name="posInfo">Position information</param>
        public void _setLabelInfo(_LabelPositionInformation posInfo)
        {
            this._updateLabelInformation(posInfo.rotatedRectangle, posInfo.radius, posInfo.angle,
                posInfo.linePoints, posInfo.connectionPoint);
        }

        /// <summary>
        /// Restores the recorded information of label position and releases it. 
        /// </summary>
        /// <param name="releaseOnly">Whether to release the record without restoring it</param>
        public void _restoreLabelInfo(bool releaseOnly)
        {
            // The snapshot is always dropped, so a second restore does nothing.
            if (!releaseOnly && this.backupInformation != null)
            {
                _LabelPositionInformation con1 = this.backupInformation;
                this._updateLabelInformation(con1.rotatedRectangle, con1.radius, con1.angle, con1.linePoints, con1.connectionPoint);
            }
            this.backupInformation = null;
        }

        #endregion

        #region Validate

        /// <summary>
        /// Validates which contains positionControlConditions and set it when valid.
        /// </summary>
        /// <param name="conditions">Conditions to check</param> 
        /// <param name="validateInformation">Validation information</param> 
        /// <returns>True valid, False invalid</returns>
        public bool validate(System.Collections.Generic.List<ICondition> conditions, _ValidateInformation validateInformation)
        {
            // A null condition list counts as valid. The loop stops at the first condition that
            // fails.
            if (conditions != null)
            {
                foreach( var c in conditions)
                {
                    if (!c.isValidPosition(this, validateInformation))
                    {
                        return false;
                    }
                }
                return true;
            }
            return true;
        }

        #endregion

        #region intersectWith

        /// <summary>
        /// Intersects the specified rectangle shape.
        /// </summary>
        /// <param name="posInfo">Position information</param>
        /// <param name="labels">Labels to check</param>
        /// <returns>True intersceted, False inverted</returns>
        public bool intersectWith(_LabelPositionInformation posInfo, System.Collections.Generic.List<_RadialBarDataLabelViewEx> labels)
        {
            bool found = false;
            // This label's own line width is used for the candidate lines it checks against the
            // others.
            double width = this.connectingLineWidth();
            foreach (var label in labels)
            {
                if (label._intersectsWithRotatedRectangleAndLines(posInfo.rotatedRectangle, posInfo.linePoints, width))
                {
                    found = true;
                    break;
                }
            }
            if (found)
            {
                return true;
            }
            return false;
        }

        #endregion


        public double _getAngleForCheckOrder(IPoint pieCenter)
        {
            // With lines the order is judged by the connection point, otherwise by the rectangle
            // centre. This matches _isInOrder.
            var point = this.needConnectingLines() ? this.connectionPoint : this._getRotatedRectangle().center;
            return LayoutHelper.__getAngleByPoints(point, pieCenter);
        }

        public bool _isInOrder(_LabelPositionInformation posInfo,
            System.Collections.Generic.List<_RadialBarDataLabelViewEx> labels,
            IPoint pieCenter, bool clockwise)
        {
            var point = this.needConnectingLines() ? posInfo.connectionPoint : posInfo.rotatedRectangle.center;
            double refAngle = LayoutHelper.__getAngleByPoints(point, pieCenter);

            foreach (var r in labels)
            {
                double dif = refAngle - r._getAngleForCheckOrder(pieCenter);
                var difSin = System.Math.Sin(dif);

                // Labels at the same angle, or directly opposite, give no order and are ignored.
                if (difSin == 0)
                {
                    continue;
                }

                // The sign of the sine of the difference shows which side the candidate lies on.
                // Every other label must be on the side that matches clockwise.
                if (clockwise != difSin > 0)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
