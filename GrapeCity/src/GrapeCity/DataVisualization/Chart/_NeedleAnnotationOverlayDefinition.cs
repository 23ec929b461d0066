/*
 * Draws a gauge needle as a filled shape from a line annotation's start toward its end, and lets
 * the plot create needle overlays and their legend entries. _NeedleAnnotationOverlayDefinition is
 * the entry point: it builds a _NeedleCartesianLineCoordinateAnnotationOverlayView only when the
 * option type is "Needle" and the plot view is cartesian but not text-cartesian. Through
 * queryInterface it hands out the legend builder, which asks annotation overlay views for their
 * items. _LineGaugeAnnotation uses the start and end from _getLineTransformInfo twice: once to
 * draw the needle path and once to compute its bounding rectangle.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LineGaugeAnnotation : _LineAnnotation
    {
        /// <summary>
        /// Null until a valid width is set, so the getter falls back to 10.
        /// </summary>
        private double? _width;

        public double width
        {
            get => _width ?? 10;
            set
            {
                // Zero, negative or NaN values are ignored and the previous width stays; for
                // example, setting -5 on a new instance still reads back 10.
                if (value > 0 && !Functions.isNaN(value))
                {
                    _width = value;
                }
            }
        }

        /// <summary>
        /// Distance of the needle tip back from the line end; null and 0 are both treated as 10
        /// when drawing and measuring.
        /// </summary>
        private double? _endOffset;

        public double? endOffset
        {
            get { return _endOffset; }
            set { _endOffset = value; }
        }

        public _LineGaugeAnnotation(double? width = null, double? endOffset = null)
        {
            // Only a supplied width goes through the validating setter; omitting it keeps the
            // default of 10.
            if (width.HasValue)
            {
                this.width = width.Value;
            }
            this.endOffset = endOffset;
        }

        /// <summary>
        /// Returns null when start equals end, because the direction vector is then zero and no
        /// shape can be oriented.
        /// </summary>
        private IPath _buildPathOfArrowhead(IPoint start, IPoint end, double? offset)
        {
            Vector _direction = new Vector(end.x - start.x, end.y - start.y);
            if (offset == null || offset == 0)
            {
                offset = 10;
            }
            if (start.equalsWith(end))
            {
                return null;
            }
            // Rotating (dx, dy) a quarter turn to (dy, -dx) gives the sideways direction used for
            // the needle's base width.
            Vector _orthogonalDirection = new Vector(_direction.Y, -_direction.X);
            double _actualWidth = width;
            // Tip point, pulled back from the end by the offset.
            IPoint _pT = Vector.endPoint(end, _direction.reverse(), offset.Value);
            IPoint _pA = Vector.endPoint(start, _orthogonalDirection, _actualWidth);
            // Control point for the rounded base: the side point moved back by the width, behind
            // the start.
            IPoint _pA1 = Vector.endPoint(_pA, _direction.reverse(), _actualWidth);
            IPoint _pB = Vector.endPoint(start, _direction.reverse(), _actualWidth);
            IPoint _pB1 = Vector.endPoint(start, _orthogonalDirection.reverse(), _actualWidth);
            List<IPathCommand> _commands = new List<IPathCommand>();
            IPathCommandBuilder _builder = _PathCommandBuilder._defaultPathCommandBuilder;
            _commands.push(_builder._buildMoveToPathCommand(_pT.x, _pT.y, false, 0, 0));
            _commands.push(_builder._buildLineToPathCommand(_pA.x, _pA.y, false, 0, 0));
            var _command2 = _builder._buildQuadraticCurveToPathCommand(_pA1.x, _pA1.y, _pB.x, _pB.y, false, 0, 0);
            _commands.push(_command2);
            // The smooth curve mirrors the previous control point, so the base is rounded
            // symmetrically to the opposite side point _pB1.
            _commands.push(_builder._buildSmoothQuadraticCurveToPathCommand(_pB1.x, _pB1.y, _command2, _PathCommandUtility._getPathCommandsCurrentX(_commands), _PathCommandUtility._getPathCommandsCurrentY(_commands), false));
            _commands.push(_builder._buildClosePathCommand());
            return _PathBuilder._defaultPathBuilder._buildPath(_commands);
        }

        /// <summary>
        /// Draws nothing when the line has no transform info, is missing an endpoint, or has
        /// coincident endpoints.
        /// </summary>
        protected override void _renderAnnotation(IRender render, IRenderContext context)
        {
            var lineInfo = _getLineTransformInfo();
            if (lineInfo == null)
            {
                return;
            }
            IPoint _start = lineInfo._getStart();
            IPoint _end = lineInfo._getEnd();
            if (_start == null || _end == null)
            {
                return;
            }
            IPath _path2 = _buildPathOfArrowhead(_start, _end, this.endOffset);
            if (_path2 == null)
            {
                return;
            }
            render.drawPath(_path2, PathFillType.Nonzero, LineCap.Butt, LineJoin.Miter, null, null);
        }

        /// <summary>
        /// Bounding box of the needle, built from the same tip, side and back points as the drawn
        /// path, using the same default offset of 10 and the same width.
        /// </summary>
        public override IRectangle CloneRectangle()
        {
            var lineInfo = _getLineTransformInfo();
            if (lineInfo == null)
            {
                return null;
            }
            IPoint _start = lineInfo._getStart();
            IPoint _end = lineInfo._getEnd();
            if (_start == null || _end == null)
            {
                return null;
            }
            Vector _direction = new Vector(_end.x - _start.x, _end.y - _start.y);
            double? _offset = endOffset;
            // Mirrors the default in _buildPathOfArrowhead so the box matches the drawn shape.
            double _actualOffset = (_offset == null || _offset == 0) ? 10 : _offset.Value;
            if (_start.equalsWith(_end))
            {
                return null;
            }
            Vector _orthogonalDirection = new Vector(_direction.Y, -_direction.X);
            double _actualWidth = width;
            // The quadratic control point _pA1 is not included; only the four points the path
            // passes through are.
            List<IPoint> _points = new List<IPoint>
            {
                Vector.endPoint(_end, _direction.reverse(), _actualOffset),
                Vector.endPoint(_start, _orthogonalDirection, _actualWidth),
                Vector.endPoint(_start, _direction.reverse(), _actualWidth),
                Vector.endPoint(_start, _orthogonalDirection.reverse(), _actualWidth)
            };
            // If the x values are 90, 0, -10 and 0, x becomes -10 and the width becomes 100.
            List<double> _xCoordinates = _points.map(point => point.x);
            List<double> _yCoordinates = _points.map(point => point.y);
            double _x = TypeScript.Math.min(_xCoordinates.toArray());
            double _y = TypeScript.Math.min(_yCoordinates.toArray());
            double _width = TypeScript.Math.max(_xCoordinates.toArray()) - _x;
            double _height = TypeScript.Math.max(_yCoordinates.toArray()) - _y;
            return new Rect(_x, _y, _width, _height);
        }
    }

    public class _NeedleAnnotationOverlayLegendItemsBuilder : _OverlayLegendItemsBuilder
    {
        public _NeedleAnnotationOverlayLegendItemsBuilder(_NeedleAnnotationOverlayDefinition definition) : base(definition) { }

        public override List<_ItemizedLegendItemDataModel> buildLegendItemDataModels(_OverlayItemizedLegendDataModel legend, IOverlayView overlayView)
        {
            // Views that are not annotation views get an empty list rather than null.
            if (overlayView is IAnnotationOverlayView)
            {
                return (overlayView as IAnnotationOverlayView)._generateLegendItems(legend);
            }
            else
            {
                return new List<_ItemizedLegendItemDataModel>();
            }
        }
    }

    public class _NeedleAnnotationOverlayDefinition : _LineAnnotationDefinition
    {
        public _NeedleAnnotationOverlayDefinition(IPlotDefinition plotDefinition, INeedleOverlayOption option) : base(plotDefinition, option) { }

        public INeedleOverlayOption _needleOverlayOption()
        {
            return _option as INeedleOverlayOption;
        }

        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            // Only options whose type is exactly "Needle" produce a view; any other type yields
            // none.
            if (_needleOverlayOption().type != "Needle")
            {
                return null;
            }
            // Text-cartesian views are rejected first, so they get no overlay even if they also
            // implement ICartesianPlotView.
            if (plotView is ITextCartesianPlotView)
            {
                return null;
            }
            if (plotView is ICartesianPlotView)
            {
                return new _NeedleCartesianLineCoordinateAnnotationOverlayView(plotView as ICartesianPlotView, this);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Only the legend-builder interface is served, as a new builder on each call; every other
        /// name returns null.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IOverlayLegendItemsBuilder")
            {
                return new _NeedleAnnotationOverlayLegendItemsBuilder(this);
            }

            return null;
        }
    }
}
