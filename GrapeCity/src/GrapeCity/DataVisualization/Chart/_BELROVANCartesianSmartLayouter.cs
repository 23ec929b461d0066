/*
 * Moves a Cartesian chart's data labels so they stop overlapping the axes, the axis labels, the
 * symbol points and each other, and then calls draw. Initialize must run first: it stores the
 * labels, a snapshot of their positions and the plot-area bounds. _layout first pushes labels off
 * the axes. It then splits them into free and conflicting labels, and slides each conflicting
 * label's cloned box in 10-unit steps both ways along one axis, keeping the nearer free spot. Each
 * finished label becomes an obstacle for the labels after it, and labels that moved can get a
 * connecting line.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _BELROVANCartesianSmartLayouter : IGCESLineSmartLayouter
    {
        private readonly IPlotView _plotView;

        private List<_BELROVANDataLabelFrame> _labels;

        /// <summary>
        /// Positions taken at Initialize; _processConnectingLine matches them to labels by index,
        /// so the label list must keep its order between Initialize and _layout.
        /// </summary>
        private List<IPoint> _initPositions;

        private readonly IGCESDataLabelOption _option;

        /// <summary>
        /// Bounds taken from the render context at Initialize; _layout uses them, not the current
        /// plot rectangle, as the limit a sliding label may not pass.
        /// </summary>
        private IRectangle _oldPlotAreaRect;

        /// <summary>
        /// Plot rectangle of the last full layout; it is null until then, so the first _layout call
        /// always does the full work.
        /// </summary>
        private IRectangle _newPlotAreaRect;

        public _BELROVANCartesianSmartLayouter(ICartesianPlotView plotView, IGCESDataLabelOption option)
        {
            this._plotView = plotView;
            this._option = option;
        }

        public void Initialize(List<_BELROVANDataLabelFrame> labels, IRenderContext context)
        {
            this._labels = labels;
            this._initPositions = this._labels.map(a => a.position);
            this._oldPlotAreaRect = context._innerPlotAreaRect;
        }

        public void _layout(ICallback draw, IRenderContext context)
        {
            ICartesianPlotView plotView = this._plotView as ICartesianPlotView;
            IRectangle plotAreaRect = this._oldPlotAreaRect;
            //the plot area is not changed, no need to layout again
            if (this._newPlotAreaRect != null && this._newPlotAreaRect.equalsWith(plotView._rectangle()))
            {
                draw();
                return;
            }

            // Recorded before the work, so a later call with the same plot rectangle only redraws.
            this._newPlotAreaRect = plotView._rectangle();
            List<_BELROVANDataLabelFrame> labels = this._labels;
            // The axis push changes the real frames before cloning, so the boxes cloned below
            // already sit clear of the axes and act as each label's starting point.
            this._processLabelPosition(plotView, labels);
            List<IRectangle> pointRects = this._getallaxes(plotView);
            List<_RectangleShape> allFramesShape = new List<_RectangleShape>();
            // Axis label shapes are fixed obstacles; a null list simply means there are none.
            List<_RectangleShape> axisLabels = context._axisLabels;
            if (axisLabels != null)
            {
                foreach (_RectangleShape axisLabel in axisLabels)
                {
                    ArrayExtension.push<_RectangleShape>(allFramesShape, new _RectangleShape[] { axisLabel });
                }
            }

            // Index lists hold doubles; entry 0 lists conflicting labels, entry 1 lists free
            // labels, and a label with no shape is in neither, so it is never moved or checked
            // against.
            List<List<double>> peripheralOffsets = this._getPeripheralShapesAndAltasOffsets(labels, allFramesShape, pointRects);
            List<double> adjustIndexes = ArrayExtension.get<List<double>>(peripheralOffsets, 0);
            List<double> remain = ArrayExtension.get<List<double>>(peripheralOffsets, 1);
            bool swapaxes = plotView._swapAxes();
            // The search moves only these clones; the frames themselves move once, after every
            // label has been placed.
            List<IRectangle> labelFramesBox = ArrayExtension.map<IRectangle, _BELROVANDataLabelFrame>(labels, a => a.CloneRectangle());
            // Unmoved copies mark where each search starts and ends; null entries stay, so indexes
            // line up with labels.
            List<IRectangle> originalBoxes = ArrayExtension.map<IRectangle, IRectangle>(labelFramesBox, a => a == null ? null : a.clone());

            foreach (double index in adjustIndexes)
            {
                _BELROVANDataLabelFrame frame = ArrayExtension.get<_BELROVANDataLabelFrame>(labels, index);
                IRectangle labelRectangle = ArrayExtension.get<IRectangle>(labelFramesBox, index);
                if (labelRectangle == null)
                {
                    continue;
                }

                IPointView pv = frame._pointView();
                // The label slides along the vertical axis, or the horizontal one when the axes
                // are swapped, and starts in the opposite way when yAxisFarDirection is negative.
                Vector direction = Vector.vertical();
                if (swapaxes)
                {
                    direction = Vector.horizon();
                }

                if (BELROVANLabelUtil.yAxisFarDirection(pv) < 0d)
                {
                    direction = direction.reverse();
                }

                // Moves add up on the same box, so the nth pass puts it 10·n from its start.
                double step = 10d;
                bool reversed = false;
                IPoint centerold = null;
                IPoint centernew = null;
                while (true)
                {
                    this._translate(labelRectangle, direction.X * step, direction.Y * step);
                    // Only the movement axis is tested, so the box may still stick out along the
                    // other axis.
                    if (this._dislabelbox(labelRectangle, plotAreaRect, swapaxes))
                    {
                        //out of the plot area, move it back and try the other direction
                        IRectangle originalBox = ArrayExtension.get<IRectangle>(originalBoxes, index);
                        // Back to the starting center; a second exit ends the search with whatever
                        // free centers were found.
                        this._translate(labelRectangle, originalBox.center.x - labelRectangle.center.x, originalBox.center.y - labelRectangle.center.y);
                        if (reversed)
                        {
                            break;
                        }

                        reversed = true;
                        direction = direction.reverse();
                    }

                    // Obstacles are checked in order: labels already settled, then axis label
                    // shapes, then symbol point rectangles unless the label is fixed.
                    bool haveintersect = false;
                    foreach (double j in remain)
                    {
                        if (ArrayExtension.get<IRectangle>(labelFramesBox, j).intersectsWith(labelRectangle))
                        {
                            haveintersect = true;
                            break;
                        }
                    }

                    if (!haveintersect)
                    {
                        _RectangleShape labelShape = _ShapeBuilder._defaultShapeBuilder._BuildRectangleShapeFromRect(labelRectangle);
                        foreach (_RectangleShape shape in allFramesShape)
                        {
                            if (_ShapeUtil._whetherIntersect(shape, labelShape))
                            {
                                haveintersect = true;
                                break;
                            }
                        }

                        if (pointRects != null && !haveintersect && !this._isFixedLabel(frame))
                        {
                            foreach (IRectangle pointRect in pointRects)
                            {
                                if (labelRectangle.intersectsWith(pointRect))
                                {
                                    haveintersect = true;
                                    break;
                                }
                            }
                        }

                        // A hit may be cleared by pushing the box off an axis; the push is kept
                        // only if no axis label shape is hit after it, and settled labels and
                        // points are not checked again.
                        if (haveintersect)
                        {
                            List<double> offsets = this._getOffsets(plotView, labelRectangle);
                            if (offsets != null)
                            {
                                this._translate(labelRectangle, ArrayExtension.get<double>(offsets, 0), ArrayExtension.get<double>(offsets, 1));
                                _RectangleShape movedShape = _ShapeBuilder._defaultShapeBuilder._BuildRectangleShapeFromRect(labelRectangle);
                                haveintersect = ArrayExtension.some<_RectangleShape>(allFramesShape, shape => _ShapeUtil._whetherIntersect(shape, movedShape));
                                if (haveintersect)
                                {
                                    this._translate(labelRectangle, -ArrayExtension.get<double>(offsets, 0), -ArrayExtension.get<double>(offsets, 1));
                                }
                            }
                        }
                    }

                    // Still blocked, so the next pass steps 10 further in the same direction.
                    if (haveintersect)
                    {
                        continue;
                    }

                    // A free spot is found; its center is stored and the box goes back to its
                    // start, so the other direction starts from there too.
                    IPoint center = labelRectangle.center;
                    IRectangle initBox = ArrayExtension.get<IRectangle>(originalBoxes, index);
                    this._translate(labelRectangle, initBox.center.x - center.x, initBox.center.y - center.y);
                    if (reversed)
                    {
                        centernew = center;
                        break;
                    }

                    centerold = center;
                    reversed = true;
                    direction = direction.reverse();
                }

                // The label blocks later labels whether it moved or not.
                ArrayExtension.push<double>(remain, new double[] { index });
                // No free spot either way, so the box stays at its start and the label does not
                // move.
                if (centerold == null && centernew == null)
                {
                    continue;
                }

                bool useOld;
                if (centerold == null || centernew == null)
                {
                    useOld = centerold != null;
                }
                else
                {
                    IPoint initCenter = ArrayExtension.get<IRectangle>(originalBoxes, index).center;
                    // Squared distances decide, and a tie picks the first direction; with start
                    // (100,50), an old center of (100,80) gives 900 and a new one of (100,30)
                    // gives 400, so the new one wins.
                    useOld = _ShapeUtil.DisPointToPointSquare(centerold, initCenter) <= _ShapeUtil.DisPointToPointSquare(centernew, initCenter);
                }

                //move the label to the nearest free position
                if (useOld)
                {
                    this._translate(labelRectangle, centerold.x - labelRectangle.center.x, centerold.y - labelRectangle.center.y);
                }
                else
                {
                    this._translate(labelRectangle, centernew.x - labelRectangle.center.x, centernew.y - labelRectangle.center.y);
                }
            }

            // Each frame moves by its box's net shift; a box of (100,50)→(100,30) moves its label
            // by (0,-20).
            for (int i = 0; i < labels.Count; i++)
            {
                IRectangle newBox = labelFramesBox[i];
                IRectangle oldBox = originalBoxes[i];
                if (newBox == null)
                {
                    continue;
                }

                labels[i]._translate(newBox.center.x - oldBox.center.x, newBox.center.y - oldBox.center.y);
            }

            // Runs after the frames move, because it compares their final positions.
            this._processConnectingLine(labels);
            draw();
        }

        // Using this method to translate the label's position temporally.
        private void _translate(IRectangle rect, double dx, double dy)
        {
            rect.left += dx;
            rect.top += dy;
        }

        /// <summary>
        /// True when box a sticks out of b along the movement axis: left/right when flag is set,
        /// top/bottom otherwise.
        /// </summary>
        private bool _dislabelbox(IRectangle a, IRectangle b, bool flag)
        {
            if (flag)
            {
                if (a.left < b.left)
                {
                    return true;
                }

                return a.right > b.right;
            }
            else
            {
                if (a.top < b.top)
                {
                    return true;
                }

                return a.bottom > b.bottom;
            }
        }

        /// <summary>
        /// Gathers the rectangles of visible point views that are both cartesian and symbol point
        /// views; these are obstacles only for labels that are not fixed.
        /// </summary>
        private List<IRectangle> _getallaxes(ICartesianPlotView plotView)
        {
            List<IRectangle> axeLabels = new List<IRectangle>();
            ((IPlotView)plotView)._traversePointView<ITraverseContext>((pointView, context) =>
            {
                if (!pointView._isVisible())
                {
                    return;
                }

                if (pointView is ICartesianPointView && pointView is ISymbolCartesianPointView)
                {
                    ArrayExtension.push<IRectangle>(axeLabels, new IRectangle[] { pointView._rectangle() });
                }
            }, null);
            return axeLabels;
        }

        /// <summary>
        /// Only for Auto connecting lines: each label gets a line just when its position differs
        /// from the Initialize snapshot, even if only the axis push moved it.
        /// </summary>
        private void _processConnectingLine(List<_BELROVANDataLabelFrame> labels)
        {
            if (this._option.connectingLineType != ConnectingLineType.Auto)
            {
                return;
            }

            for (int i = 0; i < labels.Count; i++)
            {
                labels[i].showConnectingLine = false;
                IPoint position = labels[i].position;
                // A label with no position keeps the flag that was cleared just above.
                if (position == null)
                {
                    continue;
                }

                if (!position.equalsWith(ArrayExtension.get<IPoint>(this._initPositions, i)))
                {
                    labels[i].showConnectingLine = true;
                }
            }
        }

        /// <summary>
        /// Inside labels are fixed, and so is any label whose x and y placements are both Center;
        /// fixed labels may overlap symbol points.
        /// </summary>
        private bool _isFixedLabel(_BELROVANDataLabelFrame a)
        {
            if (a.option.position == BELROVANPosition.Inside)
            {
                return true;
            }

            if (a.option.xPlacement != DataLabelAxisPlacement.Center)
            {
                return false;
            }

            return a.option.yPlacement == DataLabelAxisPlacement.Center;
        }

        /// <summary>
        /// Pushes the real frames off any axis they overlap, using a clone to measure; labels with
        /// no overlap are left alone.
        /// </summary>
        private void _processLabelPosition(ICartesianPlotView plotView, List<_BELROVANDataLabelFrame> labels)
        {
            foreach (_BELROVANDataLabelFrame label in labels)
            {
                IRectangle box = label.CloneRectangle();
                List<double> offsets = this._getOffsets(plotView, box);
                if (offsets == null)
                {
                    continue;
                }

                label._translate(ArrayExtension.get<double>(offsets, 0), ArrayExtension.get<double>(offsets, 1));
            }
        }

        /// <summary>
        /// Returns the [dx, dy] shift that moves box a just off one axis: the horizontal axis when
        /// the axes are swapped, otherwise the vertical axis. It returns null when a is null, there
        /// is no overlap, or the shift is zero.
        /// </summary>
        private List<double> _getOffsets(ICartesianPlotView plotView, IRectangle a)
        {
            var horizontalAxis = plotView._horizontalAxisView()._rectangle();
            var verticalAxis = plotView._verticalAxisView()._rectangle();
            var plotArea = plotView._rectangle();
            var swapAxes = plotView._swapAxes();
            if (a == null)
            {
                return null;
            }

            var xOffset = 0d;
            var yOffset = 0d;
            // Edges are compared with this comparer rather than ==.
            var comparer = _NumberPixelRoundEqualityComparer._numberPixelRoundEqualityComparer;
            if (swapAxes)
            {
                var horizontalAxisPositionIsFar = plotView._horizontalAxisView().position == AxisPosition.Far;
                if (a.intersectsWith(horizontalAxis))
                {
                    bool below;
                    // When the axis sits flush on a plot edge, the label goes to the plot side;
                    // otherwise its center picks the side, with a tie going above.
                    if (horizontalAxisPositionIsFar && comparer._equalsWith(horizontalAxis.bottom, plotArea.top))
                    {
                        below = true;
                    }
                    else if (!horizontalAxisPositionIsFar && comparer._equalsWith(horizontalAxis.top, plotArea.bottom))
                    {
                        below = false;
                    }
                    else
                    {
                        below = a.center.y > (horizontalAxisPositionIsFar ? horizontalAxis.bottom : horizontalAxis.top);
                    }

                    // Example: with the axis at top 300 and bottom 320, flush at the plot bottom
                    // 300 and not Far, a label spanning 310–330 gets 300−330 = −30, so its bottom
                    // lands on the axis top.
                    yOffset = below ? horizontalAxis.bottom - a.top : horizontalAxis.top - a.bottom;
                }
            }
            else
            {
                var verticalAxisPositionIsFar = plotView._verticalAxisView().position == AxisPosition.Far;
                if (a.intersectsWith(verticalAxis))
                {
                    bool right;
                    if (verticalAxisPositionIsFar && comparer._equalsWith(verticalAxis.left, plotArea.right))
                    {
                        right = false;
                    }
                    else if (!verticalAxisPositionIsFar && comparer._equalsWith(verticalAxis.right, plotArea.left))
                    {
                        right = true;
                    }
                    else
                    {
                        // A tie on the axis edge sends the label to the right.
                        right = a.center.x >= (verticalAxisPositionIsFar ? verticalAxis.left : verticalAxis.right);
                    }

                    // Right puts the label's left edge on the axis's right edge; left puts its
                    // right edge on the axis's left edge.
                    xOffset = right ? verticalAxis.right - a.left : verticalAxis.left - a.right;
                }
            }

            if (xOffset == 0d && yOffset == 0d)
            {
                return null;
            }

            return new List<double>(){xOffset, yOffset};
        }

        /// <summary>
        /// Splits label indexes, in list order, into conflicting and free: a label conflicts if it
        /// overlaps an earlier free label, any given shape, or, when not fixed, any rectangle in
        /// atlasB. So of two overlapping labels the earlier stays and the later is moved.
        /// </summary>
        private List<List<double>> _getPeripheralShapesAndAltasOffsets(List<_BELROVANDataLabelFrame> initLabels, List<_RectangleShape> shapes, List<IRectangle> atlasB)
        {
            var offsetX = new List<double>();
            var offsetY = new List<double>();
            for (int j = 0; j < initLabels.Count; j++)
            {
                var intersect = false;
                var labelShape = initLabels[j]._rectangleShape();
                // A label with no shape is left out of both lists.
                if (labelShape == null)
                {
                    continue;
                }

                var labelBox = initLabels[j].CloneRectangle();
                // Only earlier labels already judged free are compared, so index 0 is checked only
                // against shapes and atlasB.
                foreach (double remainIndex in offsetY)
                {
                    if (_ShapeUtil._whetherIntersect(ArrayExtension.get<_BELROVANDataLabelFrame>(initLabels, remainIndex)._rectangleShape(), labelShape))
                    {
                        intersect = true;
                        break;
                    }
                }

                if (shapes != null)
                {
                    foreach (var shape in shapes)
                    {
                        if (_ShapeUtil._whetherIntersect(shape, labelShape))
                        {
                            intersect = true;
                            break;
                        }
                    }
                }

                if (!intersect && atlasB != null && !this._isFixedLabel(initLabels[j]))
                {
                    foreach (var item in atlasB)
                    {
                        if (labelBox.intersectsWith(item))
                        {
                            intersect = true;
                            break;
                        }
                    }
                }

                if (intersect)
                {
                    ArrayExtension.push<double>(offsetX, new double[]{j});
                }
                else
                {
                    ArrayExtension.push<double>(offsetY, new double[]{j});
                }
            }

            // The first list holds the conflicting indexes and the second the free ones, despite
            // the offsetX and offsetY names.
            return new List<List<double>>(){offsetX, offsetY};
        }
    }
}
