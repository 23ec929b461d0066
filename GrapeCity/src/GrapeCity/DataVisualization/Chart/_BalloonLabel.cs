/*
 * Draws a balloon-shaped data label: a fixed vector path fitted into a 25×35 box, with the label
 * text centred near the top of the box. _refresh must run before Draw, Box, _junction or _contain
 * give results, because it measures the text, sets the outer rectangle and builds the path matrix.
 * _renderRefresh runs _refresh only while the dirty flag is set, and _setText sets that flag
 * again. Text and border styles start from shared static defaults, and the user's text and
 * background options are applied to each render's copy.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BalloonLabel : _PathPrototype, ILabelShapePrototype
    {
        /// <summary>
        /// Created on first measurement and reused for every later measurement.
        /// </summary>
        private _TextMetricsResult calResult;

        private string _text;

        /// <summary>
        /// Text size from the last _refresh; Draw uses it to size the text rectangle.
        /// </summary>
        private ISize _measuredSize;

        /// <summary>
        /// Null until _refresh runs, so Box returns null and _contain returns false before the
        /// first refresh.
        /// </summary>
        private IRectangle _outerRectangle;

        private IMatrix _pathMatrix;

        /// <summary>
        /// Inverse of _pathMatrix, used by _contain to map a point back into the path's own
        /// coordinates.
        /// </summary>
        private IMatrix _pathMatrixInverted;

        /// <summary>
        /// Starts true so the first _renderRefresh always measures.
        /// </summary>
        private bool _refreshDirty;

        public _BalloonLabel(string text)
        {
            calResult = null;
            this._text = text;
            _refreshDirty = true;
        }

        private static IStyle _balloonStyle;

        private static IStyle _textStyle;

        private GrapeCity.DataVisualization.Options.ITextStyleOption _textStyleOption;

        public GrapeCity.DataVisualization.Options.ITextStyleOption textStyle 
        {
            get 
            {
                return this._textStyleOption;
            }
            set 
            {
                this._textStyleOption = value;
            }
        }

        private GrapeCity.DataVisualization.Options.IStyleOption _backgroundStyleOption;

        public GrapeCity.DataVisualization.Options.IStyleOption backgroundStyle 
        {
            get 
            {
                return this._backgroundStyleOption;
            }
            set 
            {
                this._backgroundStyleOption = value;
            }
        }

        /// <summary>
        /// Synchronized on a static method locks on the type, so concurrent first calls build one
        /// shared default.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private static IStyle _createBaloonStyle()
        {
            if (_balloonStyle == null)
            {
                _balloonStyle = _StyleUtility._buildStyle(default(double?), "none", default(double?), "#666", 0, default(string), false);
            }

            return _balloonStyle;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private static IStyle _createTextStyle()
        {
            if (_textStyle == null)
            {
                _textStyle = _StyleUtility._buildStyle(default(double?), default(string), default(double?), default(string), default(double?), default(string), default(bool?));
                _textStyle.textFill = "#666666";
                _textStyle.fontSize = "16px";
            }

            return _textStyle;
        }

        public string _getText()
        {
            return _text;
        }

        public void _setText(string value)
        {
            // Only a real change marks the label dirty, so setting the same text again causes no
            // re-measure.
            if (_text != value)
            {
                _text = value;
                _dirty();
            }
        }

        protected void _dirty()
        {
            _refreshDirty = true;
        }

        protected override List<IPath> _paths()
        {
            var path = _PathBuilder._defaultPathBuilder._buildPathFromExpression("M -0.5421 -0.8857 A 0.6 0.6 0 1 1 0.5421 -0.8857 C 0.3878 -0.5605 0 -0.42 0 0 C 0 -0.42 -0.3878 -0.5605 -0.5421 -0.8857 Z");

            return new List<IPath>() { path };
        }

        private IStyle _createMergedTextStyle()
        {
            // Options are applied to the value _cloneOf returns rather than to the shared static
            // default, which every balloon uses.
            var textStyle = _StyleCloneMaker._styleCloneMaker._cloneOf(_createTextStyle());
            _OptionUtility._applyTextStyleOption(textStyle, this.textStyle);

            return textStyle;
        }

        private IStyle _createMergedBorderStyle()
        {
            var balloonStyle = _StyleCloneMaker._styleCloneMaker._cloneOf(_createBaloonStyle());

            _OptionUtility._applyDataLabelStyleFromStyleOption(balloonStyle, this.backgroundStyle);

            return balloonStyle;
        }

        public override IRectangle Box()
        {
            if (_outerRectangle == null)
                return null;
            else
                return _outerRectangle;
        }

        public override IPoint _junction(IMatrix matrix, PointAttachInfo info)
        {
            if (_outerRectangle == null)
                return null;

            // Bottom-centre of the 25×35 box, (12.5, 35), mapped through the caller's matrix.
            return _MatrixUtility._transformPoint(matrix, new Point(this._boxWidth / 2, this._boxHeight), null);
        }

        protected IMultiLineStringMetricsResult _measureMultiLineString(IRender render, string s, double width, GrapeCity.DataVisualization.Options.TextOverflow overflow)
        {
            if (calResult == null)
            {
                calResult = new _TextMetricsResult();
            }

            return calResult.measureMultiLineString(render, s, width, overflow, null);
        }

        public override void _renderRefresh(IRender render)
        {
            if (_refreshDirty)
            {
                _refresh(render);
            }

            _refreshDirty = false;
        }

        public override void _refresh(IRender render)
        {
            // The transform is saved and restored so the text style applied for measuring does not
            // stay on the render.
            render.beginTransform();
            _StyleUtility._applyAllStyle(render, this._createMergedTextStyle());

            // A width of double.MaxValue means only explicit line breaks start new lines.
            var metrics = this._measureMultiLineString(render, this._text, double.MaxValue, GrapeCity.DataVisualization.Options.TextOverflow.Wrap);
            this._measuredSize = metrics.size.clone();

            var outerWidth = this._boxWidth;
            var outerHeight = this._boxHeight;

            var outerRect = new Rect(0, 0, outerWidth, outerHeight);

            // A wider text grows the rectangle evenly on both sides: text 45 wide gives left =
            // -(45-25)/2 = -10 and width 45.
            if (metrics.size.width > outerWidth)
            {
                outerRect.left -= (metrics.size.width - outerWidth) / 2;
                outerRect.width = metrics.size.width;
            }

            if (metrics.size.height > outerHeight)
            {
                outerRect.top -= (metrics.size.height - outerHeight) / 2;
                outerRect.height = metrics.size.height;
            }

            this._outerRectangle = outerRect;

            var bbox = this._originalBBox();
            // These factors fit the path's original bounding box to the 25×35 box, so the path is
            // drawn at that size whatever its source units.
            var scaleX = this._boxWidth / bbox.width;
            var scaleY = this._boxHeight / bbox.height;

            var m = new Matrix(null);
            m.scale(scaleX, scaleY);
            m.translate(-bbox.left, -bbox.top);

            this._pathMatrix = m;
            this._pathMatrixInverted = m.invert();

            render.restoreTransform();
            this._refreshDirty = false;
        }

        private double _boxWidth
        {
            get
            {
                return 25;
            }
        }

        private double _boxHeight
        {
            get
            {
                return 35;
            }
        }

        private IPoint _pathOrigin()
        {
            return new Point(12.5, 12.5);
        }

        private IRectangle _originalBBox()
        {
            var bbox = _OverlayConstants.PathBalloonBBox;
            return new Rect(bbox[0], bbox[1], bbox[2], bbox[3]);
        }

        public override void Draw(IRender render)
        {
            // Nothing is drawn until _refresh has built the path matrix.
            if (this._pathMatrix == null)
                return;

            render.beginTransform();

            _StyleUtility._applyAllStyle(render, this._createMergedBorderStyle());

            // render balloon path
            var path = _PathBuilder._defaultPathBuilder._buildPathFromExpression("M -0.5421 -0.8857 A 0.6 0.6 0 1 1 0.5421 -0.8857 C 0.3878 -0.5605 0 -0.42 0 0 C 0 -0.42 -0.3878 -0.5605 -0.5421 -0.8857 Z");
            render.drawPath(path, GrapeCity.DataVisualization.Options.PathFillType.Nonzero, GrapeCity.DataVisualization.Options.LineCap.Butt, GrapeCity.DataVisualization.Options.LineJoin.Miter, null, this._pathMatrix);

            render.restoreTransform();

            // render text
            var pt = this._pathOrigin();
            // The text rectangle is centred on (12.5, 12.5), the upper part of the box, and keeps
            // its measured size even when it is larger than the balloon.
            var rect = new Rect(pt.x - this._measuredSize.width / 2, pt.y - this._measuredSize.height / 2, this._measuredSize.width, this._measuredSize.height);

            render.beginTransform();

            _StyleUtility._applyAllStyle(render, this._createMergedTextStyle());
            render.drawMultiLineString(this._text, rect, GrapeCity.DataVisualization.Options.TextOverflow.Wrap, GrapeCity.DataVisualization.Options.HAlign.Center, null, null, null);

            render.restoreTransform();
        }

        public override bool _contain(IPoint pt)
        {
            var box = this.Box();

            if (box == null)
                return false;

            // A quick reject against the outer rectangle. Left and top edges count as inside,
            // right and bottom edges do not.
            if (pt.x < box.left
                || pt.x >= box.right
                || pt.y < box.top
                || pt.y >= box.bottom)
            {
                return false;
            }

            // Maps the point into path coordinates, so the base class tests the untransformed path
            // shape.
            pt = _MatrixUtility._transformPoint(this._pathMatrixInverted, pt, null);

            return base._contain(pt);
        }
    }
}
