/*
 * An annotation that draws a list of paths inside its positioned rectangle. It scales the paths so
 * that their combined bounding box fills the annotation's width and height, then renders them
 * through the annotation matrix. It hit-tests strokes by mapping a point back through the inverse
 * of that matrix. It picks a connector junction from an explicit join point, else the paths'
 * bounds centre, else a fixed point. The paths must be set before the transform is initialised or
 * rendering does anything.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using Array = GrapeCity.DataVisualization.TypeScript.Array;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PathsAnnotation : _PositionRectangleAnnotation
    {
        List<IPath> tvs;

        /// <summary>
        /// Returns false until _matrix exists. Otherwise it maps p into path coordinates with the
        /// inverted matrix and tests each path's stroke in order, stopping at the first hit.
        /// </summary>
        public override Boolean _containStroke(IPoint p)
        {
            if (this._matrix == null)
            {
                return false;
            }
            var p1 = _MatrixUtility._transformPoint(this._matrix.invert(), p);
            var paths = new _PathUtil();
            var strokeWidth = this._annotationStyle().strokeWidth;
            double? st = strokeWidth;
            double dt = 0;
            foreach (var path in this.tvs)
            {
                // Comparing a null width with dt gives false, so only a positive stroke width can
                // register a hit. A width of 0 never does.
                if (st > dt && strokeWidth.HasValue &&
                      paths.containStroke(
                          path,
                          (Double)strokeWidth.Value,
                          p1.x,
                          p1.y
                      ))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Write-only: the paths are stored as value.slice() only when Array.isArray accepts the
        /// value. Any other value leaves the previous paths in place.
        /// </summary>
        public List<IPath> paths
        {
            set
            {
                if (Array.isArray(value))
                {
                    this.tvs = value.slice();
                }
            }
        }

        private IPoint b;
        /// <summary>
        /// The setter stores a new Point built from x and y and ignores null, so a join point once
        /// set cannot be cleared through it.
        /// </summary>
        public IPoint join
        {
            get
            {
                return this.b;
            }
            set
            {
                if (value != null)
                {
                    this.b = new Point(value.x, value.y);
                }
            }
        }

        private PathFillType c = PathFillType.Nonzero;
        public PathFillType fillType
        {
            get
            {
                return this.c;
            }
            set
            {
                if (this.c != value)
                {
                    this.c = value;
                }
            }
        }

        private LineCap d = LineCap.Butt;
        public LineCap lineCap
        {
            get
            {
                return this.d;
            }
            set
            {
                if (this.d != value)
                {
                    this.d = value;
                }
            }
        }

        private LineJoin e = LineJoin.Miter;
        public LineJoin lineJoin
        {
            get
            {
                return this.e;
            }
            set
            {
                if (this.e != value)
                {
                    this.e = value;
                }
            }
        }

        private IStyle f;
        /// <summary>
        /// Built on the first call: the default style, or an empty built style when there is none,
        /// with the custom style applied over it and scalingStroke turned off. Nothing shown clears
        /// f, so later calls return that first result.
        /// </summary>
        public override IStyle _annotationStyle()
        {
            if (this.f == null)
            {
                var to = this._defaultStyle();
                if (to == null)
                {
                    to = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
                }
                _StyleUtility._applyAllStyle(to, this._customStyle());
                to.scalingStroke = false;
                this.f = to;
            }
            return this.f;
        }


        /// <summary>
        /// Copies the size into the transform info and multiplies each axis scale by size over path
        /// bounds. For example, bounds 20 wide, width 100 and scale[0] of 1 give scale[0] = 5.
        /// </summary>
        protected override void _initTransform(IRender render)
        {
            var transformInfo = this._getMatrixTransformInfo() as _AnchoredTransformInfo;
            transformInfo.width = this.width;
            transformInfo.height = this.height;
            var rect = this.getBoundRectangle(this.tvs);
            // Zero-size bounds, such as a purely vertical line's width, leave that axis scale
            // unchanged and avoid dividing by zero.
            if (rect != null && rect.width > 0)
            {
                transformInfo.scale[0] = (transformInfo.scale[0]* this.width / rect.width);
            }
            if (rect != null && rect.height > 0)
            {
                transformInfo.scale[1] = (transformInfo.scale[1]* this.height / rect.height);
            }
        }

        /// <summary>
        /// Unions every path's bound rectangle. A null or empty list gives null.
        /// </summary>
        private IRectangle getBoundRectangle(List<IPath> list)
        {
            IRectangle bounds = null;
            if (list == null)
            {
                return null;
            }
            foreach (var path in list)
            {
                var _defaultPathBoundRectangleBuilder = _PathBoundRectangleBuilder._defaultPathBoundRectangleBuilder;
                var rect = _defaultPathBoundRectangleBuilder._buildPathBoundRectangle(path);
                if (bounds != null)
                {
                    bounds = _RectangleUtility._unionOfRectangles(new IRectangle[] { bounds, rect });
                }
                else
                {
                    bounds = rect;
                }
            }
            return bounds;
        }

        protected override IPoint _junction(PointAttachInfo info, IMatrix matrix)
        {
            if (this.join != null)
            {
                // join is cloned before transforming.
                return _MatrixUtility._transformPoint(matrix, join.clone());
            }
            var rect = this.getBoundRectangle(this.tvs);
            if (rect != null)
            {
                return _MatrixUtility._transformPoint(matrix, rect.center);
            }
            // Used only when there are no paths to take bounds from.
            return _MatrixUtility._transformPoint(matrix, new Point(50, 50));
        }

        protected override Double _strokeWidth()
        {
            // Reports zero to the base class, whatever the style's strokeWidth.
            return 0;
        }

        protected override void _renderAnnotation(IRender render, IRenderContext context)
        {
            // Nothing is drawn without paths or with a zero or negative size. The group uses
            // _matrix, and the begin and restore calls bracket it.
            if (this.tvs != null && this.width > 0 && this.height > 0)
            {
                render.beginTransform();
                render.drawGroup(null, null, this._matrix,
                    new CallbackGroupContentDraw((IRender a) =>
                    {
                        foreach (var path in this.tvs)
                        {
                            a.drawPath(path, this.fillType , this.lineCap, this.lineJoin);
                        }
                    })
                );
                render.restoreTransform();
            }
        }

        public _PathsAnnotation()
        {
            fillType = PathFillType.Nonzero;
            lineCap = LineCap.Butt;
            lineJoin = LineJoin.Miter;
        }
    }
    public class _PathAnnotationDefinition : _BaseAnnotationOverlayDefinition<IPathAnnotationOption>
    {
        /// <summary>
        /// Passes the plot definition and option to the base class and adds nothing.
        /// </summary>
        public _PathAnnotationDefinition(IPlotDefinition plotDefinition, IPathAnnotationOption option)
            : base(plotDefinition, option)
        {
        }
    }
}
