/*
 * Places the text label of one node in a radial Sankey chart. Layout measures the label, turns the
 * node's polar location into a point through the plot's coordinate system, and anchors the label
 * rectangle at that point according to the text position and the quadrant of the adjusted angle.
 * It then lays out the inner text view and stores its center and angle. Center places the label
 * partway into the node and may rotate it, while Outside and Inside shift the radius by the
 * option's offset.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyRadialNodeLabelView : _SankeyNodeLabelView<ISankeyRadialNodeView>
    {
        public _SankeyRadialNodeLabelView(ISankeyRadialNodeView nodeView, string text, IPlotConfigTextOption option)
            : base(nodeView, text, option)
        {
        }

        /// <summary>
        /// Hands back the owner view typed as the radial node view this class is specialised for.
        /// </summary>
        protected override ISankeyRadialNodeView _getNodeView()
        {
            return _ownerView;
        }

        public override void _layout(IRender render, IRenderContext context)
        {
            var textPosition = _getTextPosition(_textOption);
            var maxWidth = _getMaxWidth(_textOption);
            var offset = _textOption.offset;
            // Width is capped by the option's maximum width and height is unbounded, so only
            // wrapping width limits the measured size.
            var size = _measureLabelSize(render, new Size(maxWidth, double.MaxValue))._size;
            var nodeView = _getNodeView();
            var polarCoordinateSystemView = nodeView._sankeyPlotView()._sankeyCoordinateSystemView();
            var radian = polarCoordinateSystemView._normalizeRadian(nodeView._getLocation()._radian);

            double? x = null;
            double? y = null;
            double? textAngle = _getTextAngleFromOption(_textOption);

            switch (textPosition)
            {
                case TextPosition.Center:
                    var nodeRadian = radian;
                    // Takes the location radius minus half the node's radial height, e.g. radius
                    // 200 and height 40 give 180.
                    var radius1 = nodeView._getLocation()._radius - nodeView._getHeightInRadius() / 2;
                    var centerPolarCoordinateValue = new _PolarCoordinateValue(radius1, nodeRadian);
                    var locationPoint = polarCoordinateSystemView._toPoint(centerPolarCoordinateValue);
                    // Subtracting half the size centers the label rectangle on the point.
                    x = locationPoint.x - size.width / 2;
                    y = locationPoint.y - size.height / 2;
                    // An angle from the option wins, and the computed angle is used only when the
                    // option gave none.
                    if (!textAngle.HasValue)
                    {
                        textAngle = _getValidTextAngle(centerPolarCoordinateValue, polarCoordinateSystemView);
                    }
                    break;
                case TextPosition.Outside:
                    var radius2 = nodeView._getLocation()._radius + offset;
                    var polarCoordinateValue = new _PolarCoordinateValue(radius2, radian);
                    var oldLocation = polarCoordinateSystemView._toPoint(polarCoordinateValue);
                    // The quadrant comes from the adjusted radian, while the point itself was
                    // built from the normalized unadjusted radian.
                    var oldRadian = _getAdjustedRadian(polarCoordinateValue, polarCoordinateSystemView);

                    // For example, an adjusted radian of 0.3 makes the point the rectangle's x,y
                    // corner, and 2.0 subtracts the width so the point lies on the right edge.
                    if (oldRadian >= 0 && oldRadian < Math.PI / 2)
                    {
                        x = oldLocation.x;
                        y = oldLocation.y;
                    }
                    else if (oldRadian >= Math.PI / 2 && oldRadian < Math.PI)
                    {
                        x = oldLocation.x - size.width;
                        y = oldLocation.y;
                    }
                    else if (oldRadian >= Math.PI && oldRadian < 3 * Math.PI / 2)
                    {
                        x = oldLocation.x - size.width;
                        y = oldLocation.y - size.height;
                    }
                    else if (oldRadian >= 3 * Math.PI / 2 && oldRadian < 2 * Math.PI)
                    {
                        x = oldLocation.x;
                        y = oldLocation.y - size.height;
                    }
                    break;
                // Each Inside quadrant uses the opposite corner of its Outside counterpart, so the
                // label lies on the other side of the point.
                case TextPosition.Inside:
                    var radius3 = nodeView._getLocation()._radius - offset;
                    var oldPolarCoordinateValue = new _PolarCoordinateValue(radius3, radian);
                    var oldLocation1 = polarCoordinateSystemView._toPoint(oldPolarCoordinateValue);
                    var oldRadian1 = _getAdjustedRadian(oldPolarCoordinateValue, polarCoordinateSystemView);

                    if (oldRadian1 >= 0 && oldRadian1 < Math.PI / 2)
                    {
                        x = oldLocation1.x - size.width;
                        y = oldLocation1.y - size.height;
                    }
                    else if (oldRadian1 >= Math.PI / 2 && oldRadian1 < Math.PI)
                    {
                        x = oldLocation1.x;
                        y = oldLocation1.y - size.height;
                    }
                    else if (oldRadian1 >= Math.PI && oldRadian1 < 3 * Math.PI / 2)
                    {
                        x = oldLocation1.x;
                        y = oldLocation1.y;
                    }
                    else if (oldRadian1 >= 3 * Math.PI / 2 && oldRadian1 < 2 * Math.PI)
                    {
                        x = oldLocation1.x - size.width;
                        y = oldLocation1.y;
                    }
                    break;
            }

            // If the adjusted radian lies outside [0, 2π), or the position matches no case, x and
            // y stay null and nothing is laid out.
            if (x.HasValue && y.HasValue)
            {
                _ = _getTextView()._layout(render, new Rect(x.Value, y.Value, size.width, size.height), context);
                // The stored location is the laid-out rectangle's center, not the corner computed
                // above.
                _setTextLocation(_getTextView()._getRectangle().center);
                _setTextAngle(textAngle);
            }
        }

        /// <summary>
        /// Angles in (π/2, 3π/2] get π added, e.g. π becomes 2π while 0.5 stays 0.5, so results can
        /// reach 5π/2.
        /// </summary>
        private double _getValidTextAngle(IPolarCoordinateValue x, ISankeyRadialCoordinateSystemView y)
        {
            var radian = _getAdjustedRadian(x, y);
            if (radian > Math.PI / 2 && radian <= 3 * Math.PI / 2)
            {
                radian += Math.PI;
            }

            return radian;
        }

        /// <summary>
        /// The coordinate system adjusts the polar value first, and the adjusted radian is then
        /// normalized.
        /// </summary>
        private double _getAdjustedRadian(IPolarCoordinateValue a, ISankeyRadialCoordinateSystemView b)
        {
            var polarCoordinateValue = b._adjustPolarCoordinateRadian(a);
            var radian = b._normalizeRadian(polarCoordinateValue._radian);
            return radian;
        }
    }
}
