/*
 * Builds and draws chart marker symbols from images and paths. The two definition classes turn a
 * target rectangle, a style, an optional angle in degrees and a layout into an ISymbol. When the
 * layout is null or Zoom, both first fit the source shape's aspect ratio inside the rectangle.
 * PathSymbol and PlusSymbol draw between a beginTransform and restoreTransform pair, letting the
 * base Symbol render run before drawing their own geometry with the stored matrix. PathSymbol also
 * maps a hit-test point back into path coordinates before testing the fill and then the stroke.
 */
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Creates image symbols whose size and aspect ratio come from the image it was built with.
    /// </summary>
    public class _ImageSymbolDefinition : ISymbolDefinition
    {
        private readonly IImageInfo _image;
        private string _type;
        public _ImageSymbolDefinition(string type, IImageInfo image)
        {
            this.type = type;
            _image = image;
        }
        public string type
        {
            get { return _type; }
            private set { _type = value; }
        }
        public ISymbol createSymbol(IRectangle rectangle, IStyle style, double? angle = null, SymbolLayout? symbolLayout = null)
        {
            IRectangle imageRectangle = new Rect(0, 0, 0, 0);
            IMatrix matrix = null;
            // The symbol's style starts from _buildStyle's defaults, and the caller's style is
            // then applied on top of it.
            IStyle symbolStyle = _StyleUtility._buildStyle(null, null, null, null, 1);
            _StyleUtility._applyAllStyle(symbolStyle, style);

            var imageWidth = _NativeExtension._toNonNullNumber(_image.width, 0);
            var imageHeight = _NativeExtension._toNonNullNumber(_image.height, 0);
            // A missing or non-positive image size yields no symbol at all, which also keeps the
            // ratio in calcZoomRectangle from dividing by zero.
            if (imageWidth <= 0 || imageHeight <= 0)
            {
                return null;
            }

            imageRectangle = new Rect(0, 0, imageWidth, imageHeight);

            // Any other layout keeps the caller's rectangle as given, so the image is stretched to
            // fill it.
            if (symbolLayout == null || symbolLayout == SymbolLayout.Zoom)
            {
                rectangle = calcZoomRectangle(rectangle, imageRectangle);
            }

            if (angle != null)
            {
                // The matrix is created only when an angle is given and stays null otherwise;
                // degrees are turned into radians, so 90 becomes PI/2, and the rotation pivots on
                // the fitted rectangle's center.
                matrix = new Matrix();
                matrix.rotate(angle.Value * TypeScript.Math.PI / 180, rectangle.center);
            }

            return new _ImageSymbol(_image, symbolStyle, matrix, rectangle);
        }

        /// <summary>
        /// Fits the largest rectangle with the image's ratio inside the target and centers it. For
        /// a 100x100 target and a 200x100 image, the ratio is 2 and the full-height width of 200 is
        /// too wide, so width becomes 100 and height 50, and the leftover 50 moves top down by 25.
        /// </summary>
        private IRectangle calcZoomRectangle(IRectangle rectangle, IRectangle imageRectangle)
        {

            double width, height, left, top;

            var ratio = imageRectangle.width / imageRectangle.height;
            width = rectangle.height * ratio;
            left = rectangle.left;
            top = rectangle.top;
            if (width <= rectangle.width)
            {
                height = rectangle.height;
            }
            else
            {
                width = rectangle.width;
                height = width / ratio;
            }
            var xOffset = rectangle.width - width;
            var yOffset = rectangle.height - height;
            if (xOffset > 0)
            {
                left += xOffset / 2;
            }
            if (yOffset > 0)
            {
                top += yOffset / 2;
            }
            return new Rect(left, top, width, height);
        }
    }
    /// <summary>
    /// Stands for a kind of symbol which is made up of a path.
    /// </summary>
    public class PathSymbol : Symbol, IPathSymbol, ISymbol
    {
        private IPath _path;
        private Options.PathFillType _fillType;
        public IPath path
        {
            get { return _path; }
            private set { _path = value; }
        }

        public Options.PathFillType fillType
        {
            get { return _fillType; }
            private set { _fillType = value; }
        }

        public PathSymbol(IPath path, IStyle style, IMatrix matrix, IRectangle rectangle, Options.PathFillType fillType = Options.PathFillType.Nonzero)
        : base(style, matrix, rectangle)
        {
            this.path = path;
            this.fillType = fillType;
        }
        /// <summary>
        /// Render this symbol
        /// </summary>
        /// <param name="render">The render created by <see cref="IRenderFactory"/></param>
        /// <param name="context">The render context created by <see cref="IRenderFactory"/></param>
        public override void render(IRender render, IRenderContext context)
        {
            // Drawing happens inside beginTransform/restoreTransform, so transform changes made
            // here or by base.render stay within this symbol.
            render.beginTransform();
            base.render(render, context);
            render.drawPath(this.path, this.fillType, Options.LineCap.Butt, Options.LineJoin.Miter, null, matrix);
            render.restoreTransform();
        }

        /// <summary>
        /// Hit testing passes only if the base check accepts the point; the point is then made
        /// relative to the rectangle and mapped back to path space.
        /// </summary>
        public override bool contains(IPoint point)
        {
            if (!base.contains(point))
            {
                return false;
            }
            var localPoint = new Point(point.x - _rectangle.left, point.y - _rectangle.top);
            // A missing stroke width is treated as 1 for the stroke hit test.
            double strokeWidth = 1;
            if (style != null && style.strokeWidth != null)
            {
                strokeWidth = (double)style.strokeWidth;
            }
            var pathRect = _PathBoundRectangleBuilder._defaultPathBoundRectangleBuilder._buildPathBoundRectangle(this.path);
            var m = matrix.values;
            // Only the matrix entries m[0] and m[3] are used to undo the scale, and the path
            // bound's origin is added back, so the point lands in the path's own coordinates.
            var revPoint = new Point(localPoint.x / m[0] + pathRect.left, localPoint.y / m[3] + pathRect.top);
            var pathUtil = new _PathUtil();
            // An inside-fill hit returns at once, and only a miss falls through to the stroke
            // test.
            if (pathUtil.contain(path, revPoint.x, revPoint.y))
            {
                return true;
            }
            return pathUtil.containStroke(path, strokeWidth, revPoint.x, revPoint.y);
        }
    }
    /// <summary>
    /// It stands for drawing a plus symbol.
    /// </summary>
    public class PlusSymbol : Symbol, IPlusSymbol, ISymbol
    {
        /// <summary>
        /// The two strokes of the plus, each drawn from its first two points.
        /// </summary>
        private IPolylineShape _plusLine1;
        private IPolylineShape _plusLine2;
        /// <summary>
        /// The first line of a plus symbol.
        /// </summary>
        public IPolylineShape plusLine1
        {
            get { return _plusLine1; }
            private set { _plusLine1 = value; }
        }
        /// <summary>
        /// The second line of a plus symbol.
        /// </summary>
        public IPolylineShape plusLine2
        {
            get { return _plusLine2; }
            private set { _plusLine2 = value; }
        }

        public PlusSymbol(IPolylineShape line1, IPolylineShape line2, IStyle style, IMatrix matrix, IRectangle rectangle)
        : base(style, matrix, rectangle)
        {
            plusLine1 = line1;
            plusLine2 = line2;
        }
        /// <summary>
        /// Render this symbol
        /// </summary>
        /// <param name="render">The render created by <see cref="IRenderFactory"/></param>
        /// <param name="context">The render context created by <see cref="IRenderFactory"/></param>
        public override void render(IRender render, IRenderContext context)
        {
            render.beginTransform();
            base.render(render, context);
            //a line is drawn only when it has at least two points.
            if (plusLine1.points.Count >= 2)
            {
                // Only the first two points are used, so any extra points on the polyline are
                // ignored.
                var points = plusLine1.points;
                var head = points[0];
                var tail = points[1];
                render.drawLine(head.x, head.y, tail.x, tail.y, null, matrix);
            }
            if (plusLine2.points.Count >= 2)
            {
                var points = plusLine2.points;
                var head = points[0];
                var tail = points[1];
                render.drawLine(head.x, head.y, tail.x, tail.y, null, matrix);
            }
            render.restoreTransform();
        }
    }
    /// <summary>
    /// definition for path symbol
    /// </summary>
    public class PathSymbolDefinition : ISymbolDefinition
    {

        private readonly IPath _path;
        private string _type;
        public string type
        {
            get { return _type; }
            private set { _type = value; }
        }

        public PathSymbolDefinition(string type, IPath path)
        {
            this.type = type;

            // A null path is replaced by whatever _buildPath returns for null, so _path is never
            // null here.
            this._path = path == null ? _PathBuilder._defaultPathBuilder._buildPath(null) : path;
        }

        public ISymbol createSymbol(IRectangle rectangle, IStyle style, double? angle = null, SymbolLayout? symbolLayout = null)
        {
            //create style
            var symbolStyle = _StyleUtility._buildStyle(null, null, null, null, 1, null, false);
            // The caller's style is layered over the defaults, as in the image definition.
            _StyleUtility._applyAllStyle(symbolStyle, style);

            //calc base rect of path;
            var baseRect = _PathBoundRectangleBuilder._defaultPathBoundRectangleBuilder._buildPathBoundRectangle(_path);

            //calc symbol rect
            if (symbolLayout == null || symbolLayout == SymbolLayout.Zoom)
            {
                // Zoom keeps the path's bound ratio and centers it in the caller's rectangle.
                rectangle = calcZoomRectangle(rectangle, baseRect);
            }

            // The matrix maps the path's own bounds onto the final rectangle.
            IMatrix matrix = calcMatrix(baseRect, rectangle, angle);

            return new PathSymbol(_path, symbolStyle, matrix, rectangle);
        }

        private IMatrix calcMatrix(IRectangle baseRect, IRectangle rectangle, double? angle)
        {
            // Scale factors map the path bounds onto the target; a path bound of zero width or
            // height takes the scale of the other axis, or 1 when both are zero.
            var scaleX = baseRect.width != 0 ? (rectangle.width / baseRect.width) : (baseRect.height != 0 ? rectangle.height / baseRect.height : 1);
            // Example: with a base of width 10 and height 0 and a target 20 wide, scaleX is 2 and
            // scaleY reuses it, giving 2.
            var scaleY = baseRect.height != 0 ? (rectangle.height / baseRect.height) : scaleX;


            IMatrix matrix = new Matrix();
            // The translation moves the base center onto the target center. For base 0,0,10,10
            // with center (5,5) and target 20,20,40,40 with center (40,40), it shifts by (35,35).
            matrix.translate(rectangle.center.x - baseRect.center.x, rectangle.center.y - baseRect.center.y);

            if (angle != null)
            {
                // Rotation and the later scaling both pivot on the base center, so together with
                // the translation the path ends up centered on the target; in the example above
                // the scale is 4 on both axes.
                matrix.rotate(angle.Value * TypeScript.Math.PI / 180, baseRect.center);
            }

            _MatrixUtility._scaleAt(matrix, scaleX, scaleY, baseRect.center);

            return matrix;
        }

        /// <summary>
        /// Uses the same fit-and-center rule as the image definition, with the path's bound
        /// rectangle taking the place of the image size.
        /// </summary>
        private IRectangle calcZoomRectangle(IRectangle rectangle, IRectangle imageRectangle)
        {

            double width, height, left, top;

            var ratio = imageRectangle.width / imageRectangle.height;
            width = rectangle.height * ratio;
            left = rectangle.left;
            top = rectangle.top;
            if (width <= rectangle.width)
            {
                height = rectangle.height;
            }
            else
            {
                width = rectangle.width;
                height = width / ratio;
            }
            var xOffset = rectangle.width - width;
            var yOffset = rectangle.height - height;
            if (xOffset > 0)
            {
                left += xOffset / 2;
            }
            if (yOffset > 0)
            {
                top += yOffset / 2;
            }
            return new Rect(left, top, width, height);
        }
    }
}
