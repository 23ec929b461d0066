/*
 * Two data-label pieces live here: an abstract label frame that takes its id, parent, default
 * stroke color and visibility from the point view it belongs to, and a balloon-shaped label. The
 * balloon measures its text, builds a box and a path-scaling matrix on refresh, draws the path and
 * then centered text, and hit-tests against the box and then the path. Refresh must run before
 * drawing, junction lookup or hit testing do anything. Until then those calls return early, null
 * or false. The constructor and text changes set the dirty flag that makes _renderRefresh
 * re-measure.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _PointDataLabelFrame<T> : _BaseDataLabelFrame<T>,IPointDataLabelFrame where T:ILabelShapePrototype
    {
        /// <summary>
        /// The id is built once and cached. It joins the point view's id with a fixed hash, so for
        /// example a point id "p3" yields "p3-" followed by that hash.
        /// </summary>
        public string _id() {
          if (this.___idContent == null) {
            this.___idContent = this._pointView()._id() + "-" + this._createIdentityContent();
          }
          return this.___idContent;
        }

        /// <summary>
        /// The result depends only on a constant string, so it is the same for every frame.
        /// Uniqueness comes from the point view's id prefix.
        /// </summary>
        protected string _createIdentityContent() {
          var content = _Util.HashCode("data-label");
          return content;
        }

        private string ___idContent;

        public IPointView _pointView() {
            return this.___pointView;
        }

        /// <summary>
        /// The owning point view is the parent, which places the label directly under its point in
        /// the view-model tree.
        /// </summary>
        public override GrapeCity.DataVisualization.Chart.IViewModel parent {
          get {
            return this.___pointView;
            }
        }

        protected IPointView ___pointView;

        /// <summary>
        /// With no explicit stroke, the label outline takes its point's color.
        /// </summary>
        protected override IColor _defaultStrokeColor() {
          return ___pointView._getPointColor();
        }

        /// <summary>
        /// A hidden point hides its label even when the label's own _visible flag is true.
        /// </summary>
        public override bool _isVisible() {
          if (!_pointView()._isVisible()) {
            return false;
          }
          return this._visible;
        }

    }

    public class _BalloonLabel : _PathPrototype,ILabelShapePrototype
    {
        /// <summary>
        /// Starting dirty makes the first _renderRefresh measure the text and build the box and
        /// matrix.
        /// </summary>
        public _BalloonLabel(string text) {
            this.___textMetricsResult = null;
            this.___text = text;
            this.__isDirty = true;
        }

        private string ___text;

        public ITextStyleOption textStyle {
          get {
            return this.___textStyle;
            }
          set {
            this.___textStyle = value;
            }
        }

        public IStyleOption backgroundStyle {
          get {
            return this.___backgroundStyle;
            }
          set {
            this.___backgroundStyle = value;
            }
        }

        public string _getText() {
          return this.___text;
        }

        /// <summary>
        /// The label is marked dirty only on an actual change, so setting the same text again
        /// causes no re-measure.
        /// </summary>
        public void _setText(string value) {
          if (this.___text != value) {
            this.___text = value;
            this._dirty();
          }
        }

        /// <summary>
        /// The shared default is built lazily under a type-level lock, so concurrent first calls
        /// build it once. Callers clone it before applying options, which leaves it unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private static IStyle ___getDefaultTextStyle() {
          if (_BalloonLabel.___defaultTextStyle == null) {
            _BalloonLabel.___defaultTextStyle = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
            _BalloonLabel.___defaultTextStyle.textFill = "#666666";
            _BalloonLabel.___defaultTextStyle.fontSize = "16px";
          }
          return _BalloonLabel.___defaultTextStyle;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private static IStyle ___getDefaultBackgroundOptionStyle() {
          if (_BalloonLabel.___defaultBackgroundOptionStyle == null) {
            _BalloonLabel.___defaultBackgroundOptionStyle = _StyleUtility._buildStyle(null, "none", null, "#666", 0, null, false);
          }
          return _BalloonLabel.___defaultBackgroundOptionStyle;
        }

        protected void _dirty() {
          this.__isDirty = true;
        }

        private static IStyle ___defaultTextStyle;

        private static IStyle ___defaultBackgroundOptionStyle;

        /// <summary>
        /// The path is in small unit coordinates with a round head above the origin and its tip at
        /// (0, 0). _refresh's matrix scales it to the 25 by 35 frame.
        /// </summary>
        protected override List<IPath> _paths() {
            var path =_PathBuilder._defaultPathBuilder._buildPathFromExpression("M -0.5421 -0.8857 A 0.6 0.6 0 1 1 0.5421 -0.8857 C 0.3878 -0.5605 0 -0.42 0 0 C 0 -0.42 -0.3878 -0.5605 -0.5421 -0.8857 Z");
            return new List<IPath>()
            {
                path
            };
        }
    
        /// <summary>
        /// The default is cloned before user text options are applied, so one label's options never
        /// leak into the shared default.
        /// </summary>
        private IStyle ___getTextStyleOption() {
            var cloneStyle = _StyleCloneMaker._styleCloneMaker._cloneOf(_BalloonLabel.___getDefaultTextStyle());
            _OptionUtility._applyTextStyleOption(cloneStyle, textStyle);
            return cloneStyle;
        }

        public override IRectangle _box() {
          return this.___box;
        }

        /// <summary>
        /// Returns null before the first refresh. Otherwise it returns the frame's bottom center,
        /// (12.5, 35), which is the balloon tip, mapped through the given matrix.
        /// </summary>
        public override IPoint _junction(IMatrix matrix, PointAttachInfo info) {
          if (this.___box == null) {
            return null;
          }
          return _MatrixUtility._transformPoint(matrix, new Point(this._width() / 2, this._height()), null);
        }

        /// <summary>
        /// One metrics object is created lazily and reused for every measurement of this label.
        /// </summary>
        protected IMultiLineStringMetricsResult _measureMultiLineString(IRender render, string s, double width, TextOverflow overflow) {
          if (this.___textMetricsResult == null) {
            this.___textMetricsResult = new _TextMetricsResult();
          }
          var result = this.___textMetricsResult.measureMultiLineString(render, s, width, overflow);
          return result;
        }

        private _TextMetricsResult ___textMetricsResult;

        /// <summary>
        /// Measuring is skipped when nothing changed since the last refresh.
        /// </summary>
        public override void _renderRefresh(IRender render) {
          if (this.__isDirty) {
            this._refresh(render);
          }
          this.__isDirty = false;
        }

        /// <summary>
        /// The text is measured with unlimited width, so width never forces wrapping. The box
        /// starts as the 25 by 35 frame and grows evenly around it when the text is larger. For
        /// example, a text height of 45 gives top = -(45 - 35) / 2 = -5 and height 45.
        /// </summary>
        public override void _refresh(IRender render) {
          render.beginTransform();
          var styleOption = this.___getTextStyleOption();
          _StyleUtility._applyAllStyle(render, styleOption);
          var result = this._measureMultiLineString(render, this.___text, double.MaxValue, TextOverflow.Wrap);
          this.___textSize = result.size.clone();
          var width = this._width();
          var height = this._height();
          IRectangle textBox = new Rect(0, 0, width, height);
          if (result.size.height > height) {
            textBox.top -= (result.size.height - height) / 2;
            textBox.height = result.size.height;
          }

          if (result.size.width > width) {
            textBox.left -= (result.size.width - width) / 2;
            textBox.width = result.size.width;
          }
          this.___box = textBox;

          // The scale factors fit the path's bounding box to the frame. For example, a box 1.2
          // wide gives sx = 25 / 1.2. The inverse matrix is kept so _contain can map points back
          // into path coordinates.
          var shapePathBBox = this._shapePathBBox();
          var sx = this._width() / shapePathBBox.width;
          var sy = this._height() / shapePathBBox.height;
          var matrix = new Matrix(null);
          matrix.scale(sx, sy);
          matrix.translate(-shapePathBBox.left, -shapePathBBox.top);
          this.___matrix = matrix;
          this.___matrixInvert = matrix.invert();
          render.restoreTransform();
          this.__isDirty = false;
        }

        private double _width() {
          return 25;
        }
        
        private double _height() {
          return 35;
        }
        
        /// <summary>
        /// The point (12.5, 12.5) is the horizontal middle of the 25-wide frame, in its upper part
        /// over the balloon head.
        /// </summary>
        private IPoint _textCenter() {
            return new Point(12.5, 12.5);
        }
        
        /// <summary>
        /// The four constant values are passed to Rect in the order left, top, width and height, as
        /// in the Rect(0, 0, width, height) call in _refresh.
        /// </summary>
        private IRectangle _shapePathBBox() {
            var value = _OverlayConstants.PathBalloonBBox;
            return new Rect(value.@get(0), value.@get(1), value.@get(2), value.@get(3));
        }

        private ITextStyleOption ___textStyle;

        private IStyleOption ___backgroundStyle;

        private IStyle ___getShapeStyle()
        {
          var cloneStyle = _StyleCloneMaker._styleCloneMaker._cloneOf(_BalloonLabel.___getDefaultBackgroundOptionStyle());
          _OptionUtility._applyDataLabelStyleFromStyleOption(cloneStyle, this.backgroundStyle);
          return cloneStyle;
        }

        /// <summary>
        /// Nothing is drawn until _refresh has set the matrix. The shape and the text each get
        /// their own transform scope, so their styles stay separate.
        /// </summary>
        public override void _draw(IRender render)
        {
          if (this.___matrix == null) {
            return ;
          }

          render.beginTransform();
          var styleOption = this.___getShapeStyle();
          _StyleUtility._applyAllStyle(render, styleOption);
          var path = _PathBuilder._defaultPathBuilder._buildPathFromExpression("M -0.5421 -0.8857 A 0.6 0.6 0 1 1 0.5421 -0.8857 C 0.3878 -0.5605 0 -0.42 0 0 C 0 -0.42 -0.3878 -0.5605 -0.5421 -0.8857 Z");
          render.drawPath(path, PathFillType.Nonzero, LineCap.Butt, LineJoin.Miter, null, this.___matrix);
          render.restoreTransform();

          var center = this._textCenter();
          // The measured text size is centered on _textCenter. For example, a size of 20 by 10
          // gives the rectangle (2.5, 7.5, 20, 10).
          var rect = new Rect(center.x - this.___textSize.width / 2, center.y - this.___textSize.height / 2, this.___textSize.width, this.___textSize.height);
          
          render.beginTransform();
          var style = this.___getTextStyleOption();
          _StyleUtility._applyAllStyle(render, style);
          render.drawMultiLineString(this.___text, rect,
            TextOverflow.Wrap, HAlign.Center, null, null, null);
          render.restoreTransform();
        }

        /// <summary>
        /// A cheap box test runs first. Its left and top edges count as inside and its right and
        /// bottom edges do not. Only points that pass are mapped back through the inverse matrix
        /// and tested against the balloon path by the base class.
        /// </summary>
        public override bool _contain(IPoint pt) {
          var box = this._box();
          if (box == null) {
            return false;
          }
          if (pt.y < box.top) {
            return false;
          }
          if (pt.y >= box.bottom) {
            return false;
          }
          if (pt.x < box.left) {
            return false;
          }
          if (pt.x >= box.right) {
            return false;
          }
          pt = _MatrixUtility._transformPoint(this.___matrixInvert, pt, null);
          return base._contain(pt);
        }

        private IRectangle ___box;

        private IMatrix ___matrix;

        private IMatrix ___matrixInvert;

        private ISize ___textSize;

        /// <summary>
        /// Set by the constructor and by _setText, and cleared after each refresh.
        /// </summary>
        private bool __isDirty;

    }
}
