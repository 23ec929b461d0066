/*
 * Positions a Sankey node's text label in a radial layout. _layout measures the text, then picks
 * an anchor point from the node's polar location: inside (radius minus offset), outside (radius
 * plus offset) or centered at the node's radial midpoint. For inside and outside, the quadrant of
 * the adjusted radian decides which corner of the text box touches the anchor, with opposite
 * corners for the two modes. Center mode also derives a rotation angle when the option gives none.
 */
using System;
using GrapeCity.DataVisualization.Options;
using Math = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyRadialNodeLabelView : _SankeyNodeLabelView<ISankeyRadialNodeView>
    {
        public _SankeyRadialNodeLabelView(ISankeyRadialNodeView nodeView, string text, IPlotConfigTextOption option)
            : base(nodeView, text, option)
        {
        }

        protected override ISankeyRadialNodeView _getNodeView()
        {
            return this._ownerView;
        }

        public override void _layout(IRender render, IRenderContext context)
        {
            // The text is measured against the option's maximum width with unbounded height, so
            // long labels wrap rather than being cut vertically.
            var _textPosition = this._getTextPosition(this._textOption);
            var _maxWidth = this._getMaxWidth(this._textOption);
            var _offset = this._textOption.offset;
            var _textSize = this._measureLabelSize(render, new Size(_maxWidth, double.MaxValue)).Size;
            var _nodeView = this._getNodeView();
            var _coordSystemView = _nodeView._sankeyPlotView()._sankeyCoordinateSystemView();
            var _radian = _coordSystemView._normalizeRadian(_nodeView._getLocation()._radian);
            double? _x = null;
            double? _y = null;
            // Stays null unless the option sets an angle or Center mode computes one below.
            double? _angle = this._getTextAngleFromOption(this._textOption);

            switch (_textPosition)
            {
                case TextPosition.Inside:
                {
                    // The anchor is pulled toward the center by the offset; for a radius of 100
                    // and an offset of 5, it sits at radius 95.
                    IPolarCoordinateValue _polar = new _PolarCoordinateValue(_nodeView._getLocation()._radius - _offset, _radian);
                    var _insideLocation = _coordSystemView._toPoint(_polar);
                    // Quadrants are judged on the adjusted radian from _calculateRadian, not on
                    // the raw normalized node radian from above.
                    double _textRadian = this._calculateRadian(_polar, _coordSystemView);
                    // In the first quadrant the box's bottom-right corner sits on the anchor:
                    // anchor (50, 20) with a 30 by 10 text gives a box at (20, 10).
                    if (_textRadian >= 0 && _textRadian < Math.PI / 2)
                    {
                        _x = _insideLocation.x - _textSize.width;
                        _y = _insideLocation.y - _textSize.height;
                    }
                    else if (_textRadian >= Math.PI / 2 && _textRadian < Math.PI)
                    {
                        _x = _insideLocation.x;
                        _y = _insideLocation.y - _textSize.height;
                    }
                    else if (_textRadian >= Math.PI && _textRadian < 3 * Math.PI / 2)
                    {
                        _x = _insideLocation.x;
                        _y = _insideLocation.y;
                    }
                    else if (_textRadian >= 3 * Math.PI / 2 && _textRadian < 2 * Math.PI)
                    {
                        _x = _insideLocation.x - _textSize.width;
                        _y = _insideLocation.y;
                    }
                    break;
                }
                case TextPosition.Outside:
                {
                    // Mirrors the inside case, with the radius grown by the offset and each
                    // quadrant using the opposite corner of the box.
                    IPolarCoordinateValue _polar = new _PolarCoordinateValue(_nodeView._getLocation()._radius + _offset, _radian);
                    var _outsideLocation = _coordSystemView._toPoint(_polar);
                    double _textRadian = this._calculateRadian(_polar, _coordSystemView);
                    if (_textRadian >= 0 && _textRadian < Math.PI / 2)
                    {
                        _x = _outsideLocation.x;
                        _y = _outsideLocation.y;
                    }
                    else if (_textRadian >= Math.PI / 2 && _textRadian < Math.PI)
                    {
                        _x = _outsideLocation.x - _textSize.width;
                        _y = _outsideLocation.y;
                    }
                    else if (_textRadian >= Math.PI && _textRadian < 3 * Math.PI / 2)
                    {
                        _x = _outsideLocation.x - _textSize.width;
                        _y = _outsideLocation.y - _textSize.height;
                    }
                    else if (_textRadian >= 3 * Math.PI / 2 && _textRadian < 2 * Math.PI)
                    {
                        _x = _outsideLocation.x;
                        _y = _outsideLocation.y - _textSize.height;
                    }
                    break;
                }
                case TextPosition.Center:
                {
                    // Half the node's radial height is subtracted, so a radius of 100 and a height
                    // of 20 center the text at radius 90.
                    IPolarCoordinateValue _centerPolar = new _PolarCoordinateValue(_nodeView._getLocation()._radius - _nodeView._getHeightInRadius() / 2, _radian);
                    var _center = _coordSystemView._toPoint(_centerPolar);
                    _x = _center.x - _textSize.width / 2;
                    _y = _center.y - _textSize.height / 2;
                    if (!_angle.HasValue)
                    {
                        // A computed angle is used only when the option supplies none.
                        _angle = this._calculateTextAngle(_centerPolar, _coordSystemView);
                    }
                    break;
                }
            }
            // If the radian matched no quadrant, or the position is none of the three handled
            // cases, the label gets no layout, location or angle.
            if (_x.HasValue && _y.HasValue)
            {
                this._getTextView()._layout(render, new Rect(_x.Value, _y.Value, _textSize.width, _textSize.height), context);
                // The stored location is the center of the rectangle the text view actually took.
                this._setTextLocation(this._getTextView()._getRectangle().center);
                this._setTextAngle(_angle);
            }
        }

        /// <summary>
        /// Radians in (π/2, 3π/2] are turned half a turn, so π becomes 2π; the result is not
        /// normalized again.
        /// </summary>
        private double _calculateTextAngle(IPolarCoordinateValue polar, ISankeyRadialCoordinateSystemView coordSystemView)
        {
            double _textRadian = this._calculateRadian(polar, coordSystemView);
            if (_textRadian > Math.PI / 2 && _textRadian <= 3 * Math.PI / 2)
            {
                _textRadian += Math.PI;
            }
            return _textRadian;
        }

        /// <summary>
        /// The coordinate system first adjusts the polar value, and only then normalizes its
        /// radian.
        /// </summary>
        private double _calculateRadian(IPolarCoordinateValue polar, ISankeyRadialCoordinateSystemView coordSystemView)
        {
            var _radian = coordSystemView._adjustPolarCoordinateRadian(polar);
            return coordSystemView._normalizeRadian(_radian._radian);
        }
    }
}
