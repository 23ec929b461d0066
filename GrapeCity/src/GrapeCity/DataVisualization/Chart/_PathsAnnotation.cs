/*
 * Holds a set of paths drawn as a chart annotation, scaled to the annotation's width and height
 * and drawn under its matrix. _initTransform stretches the anchored transform so that the union of
 * the paths' bounds fills the annotation box. _renderAnnotation then draws every path through that
 * matrix, with the shared fill type, line cap and line join. _containStroke uses the inverse of
 * the same matrix to hit-test against path strokes. The style is built once on first request and
 * then reused.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// interface paths annotation data.
    /// @internal
    /// </summary>
    public class _PathsAnnotation : _PositionRectangleAnnotation
    {

        /// <summary>
        /// Hit-tests a point against the stroke of any path; it needs a matrix from an earlier
        /// transform setup, and without one nothing is hit.
        /// </summary>
        public override bool _containStroke(IPoint p)
        {
            if (_matrix == null)
            {
                return false;
            }

            // Maps the point back into path coordinates so it can be compared with the
            // untransformed path geometry.
            p = _MatrixUtility._transformPoint(_matrix.invert(), p, null);
            var pathUtil = new _PathUtil();
            var strokeWidth = _annotationStyle().strokeWidth;
            // With a zero, negative or missing stroke width there is no stroke to hit, so the
            // result is false.
            if (strokeWidth > 0)
            {
                foreach (var path in this._pathList)
                {
                    if (pathUtil.containStroke(path, strokeWidth.Value, p.x, p.y))
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// path array.
        /// </summary>
        public List<IPath> paths
        {
            // Non-array input is ignored and the previous list is kept; an array is copied with
            // slice, so later changes to the caller's array do not alter the drawn paths.
            set
            {if (!Array.isArray(value)) {return;}_pathList =
                value.slice();
                
                }}

        /// <summary>
        /// join centor.
        /// </summary>
        public IPoint join
        {
            // The setter ignores null and stores a new Point built from x and y, not the caller's
            // object.
            get
            {return this._joinPoint;}set
            {if (value == null) {return;}this._joinPoint =
                new Point(value.
                x,
                value.
                y);
                
                }}
        private List<IPath>
         _pathList;
        private IPoint
         _joinPoint;

        /// <summary>
        /// The default fill type is nonzero, the default cap is butt and the default join is miter;
        /// each setter returns early when the value is unchanged.
        /// </summary>
        private PathFillType
         _fillTypeValue = PathFillType.Nonzero;
        private LineCap
         _lineCapValue = LineCap.Butt;public PathFillType fillType{get{return this.
                _fillTypeValue;}set{if (this.
                _fillTypeValue == value) {return;}this.
                _fillTypeValue = value;
                }}public LineCap lineCap{get{return this.
                _lineCapValue;}set{if (this.
                _lineCapValue == value) {return;}this.
                _lineCapValue = value;
                }}
        private LineJoin
         _lineJoinValue = LineJoin.Miter;

        /// <summary>
        /// join line join  style.
        /// </summary>
        public LineJoin lineJoin
        {
            get
            {return this.
                _lineJoinValue;}set
            {if (this.
                _lineJoinValue == value) {return;}this.
                    
                    
                     _lineJoinValue = value;
                
                }}

        /// <summary>
        /// create paths annotation instance.
        /// </summary>
        public _PathsAnnotation(){}

        private IStyle
         _cachedStyle;
        /// <summary>
        /// After the first call the cached style is returned, so later default or custom style
        /// changes are not merged in again.
        /// </summary>
        public override IStyle _annotationStyle()
        {
            if (this._cachedStyle != null)
            {
                return this._cachedStyle;
            }
            // Falls back to a style built with every value unset when no default style exists.
            IStyle style =
             _defaultStyle() != null ?
             _defaultStyle() :
             _StyleUtility._buildStyle
            (default(double?),
             null,
            default(double?),
             null,
            default(double?),
             null,
            default(bool?));
            // Custom settings are layered over the default, then scalingStroke is forced off so
            // stroke width does not grow with the path scaling.
            _StyleUtility._applyAllStyle(style, _customStyle());
            style.scalingStroke = false;

            this._cachedStyle = style;
            return this._cachedStyle;
        }
        protected override void _initTransform(IRender render)
        {
            // Assumes the transform info is anchored; the cast yields null for any other type.
            var transformInfo =
             this._getMatrixTransformInfo() as _AnchoredTransformInfo;
           transformInfo.width = this.width;
        transformInfo.height = this.height;
         // Without bounds the scale stays as it is.
         var bounds =this._getPathsBounds(this._pathList);
            if (bounds == null)
            {return;}
            // The vertical scale is multiplied by height over bounds height, e.g. height 100 and
            // bounds height 25 give four times the current y scale.
            if (bounds.height > 0)
            {transformInfo.scale.set(1, transformInfo.scale.get(1)
                * this.height / bounds.height);
                }
            // A zero-width bounds, such as a vertical line, leaves the x scale unchanged and
            // avoids a division by zero.
            if (!(bounds.width > 0))
            {return;}transformInfo.scale.set(0, transformInfo.scale.get(0)
                * this.width / bounds.width);
                
            }
        /// <summary>
        /// Returns null for a missing or empty list. Otherwise it returns the union of the bounds
        /// of every path.
        /// </summary>
        private IRectangle _getPathsBounds(List<IPath>  
        pathList)
        {
            IRectangle
             bounds = null;
            if (pathList == null) {return null;}
            foreach (var path in pathList)
            {
                var pathBounds = _PathBoundRectangleBuilder.
                    _defaultPathBoundRectangleBuilder._buildPathBoundRectangle(path);
                if (bounds == null)
                {
                    bounds = pathBounds;
                }
                else
                {
                    bounds = _RectangleUtility._unionOfRectangles(bounds, pathBounds);
                }
            }
            return bounds;
        }

        /// <summary>
        /// transform matrix join.
        /// </summary>
        protected override IPoint _junction(PointAttachInfo info, IMatrix matrix)
        {
            // A set join point takes priority; a clone is transformed, not the stored point.
            if (join != null)
            {
                return _MatrixUtility._transformPoint(matrix, join.clone(), null);
            }
            IRectangle bounds = this._getPathsBounds(this._pathList);
            // With no paths the junction is the fixed point (50, 50) run through the matrix;
            // otherwise it is the center of the combined bounds.
            return bounds == null ? _MatrixUtility._transformPoint(matrix, new Point(50, 50), null) :
                _MatrixUtility._transformPoint(matrix, bounds.center, null);
        }
        /// <summary>
        /// Reports a stroke width of zero for transform and layout purposes, while the annotation
        /// style still controls how strokes are drawn.
        /// </summary>
        protected override double _strokeWidth()
        {
            return 0;
        }
        protected override void _renderAnnotation(IRender render, IRenderContext context)
        {
            // Rendering is skipped for a width or height that is not positive or is NaN, or when
            // no paths were set.
            if (!(this.width > 0))
            {return;}if (!(height > 0))
            {return;}if (_pathList == null)
            {return;}render.beginTransform();
            // Draws the group under the annotation matrix and restores the transform afterwards,
            // so the matrix does not affect later drawing.
            render.drawGroup(null, null,
                this._matrix,_drawPaths);
            render.restoreTransform();
            

        }
        /// <summary>
        /// Draws every path in list order with the shared fill, cap and join settings.
        /// </summary>
        private void _drawPaths(IRender render)
        {
            
            foreach (var path in _pathList)
            {
                render.drawPath(path, fillType, lineCap, lineJoin, null, null);
            }
        }
    }
}
