/*
 * A chart label that measures its text through the renderer, caches the resulting sizes, and draws
 * a stroked background rectangle with the text inside it. _setText and the constructor mark the
 * label dirty, and _renderRefresh remeasures only while it is dirty. _box, _contain and _draw all
 * read the sizes stored by the last measurement, so a refresh must run before them. Each call
 * builds its styles by cloning a shared static default and then applying the option objects.
 * Junction points come from an assigned layouter, or else from the transformed centre of the box.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization;
    using GrapeCity.DataVisualization.Drawing;
    using GrapeCity.DataVisualization.Chart;
    using GrapeCity.DataVisualization.Chart.Style;
    using GrapeCity.DataVisualization.Chart.Options;

    public class _LabelShape : ILabelShapePrototype, IShapePrototype {

        /// <summary>
        /// Label text; _refresh reads its Length, so it is expected to be non-null.
        /// </summary>
        protected string _text;
        /// <summary>
        /// Outer size: the measured text size plus twice the background stroke width on each axis.
        /// _box and _contain use this value.
        /// </summary>
        protected ISize _size;
        /// <summary>
        /// Measured text size alone, without the stroke padding. _draw uses it for the text box.
        /// </summary>
        protected ISize _textSize;

        private static IStyle _defaultBackgroundStyle;

        private static IStyle _defaultTextStyle;

        public GrapeCity.DataVisualization.Options.ITextStyleOption textStyle {

            get {
                return this._textStyleOption;
            }
            set {
                this._textStyleOption = value;
            }
        }

        public GrapeCity.DataVisualization.Options.IStyleOption backgroundStyle {

            get {
                return this._backgroundStyleOption;
            }
            set {
                this._backgroundStyleOption = value;
            }
        }

        /// <summary>
        /// Created on first use in _measureMultiLineString and reused for every later measurement
        /// of this label.
        /// </summary>
        private _TextMetricsResult _textMetrics;

        /// <summary>
        /// Set by the constructor and by _setText. Cleared by _refresh and by _renderRefresh.
        /// </summary>
        protected bool _isDirty;

        private GrapeCity.DataVisualization.Options.ITextStyleOption _textStyleOption;

        private GrapeCity.DataVisualization.Options.IStyleOption _backgroundStyleOption;

        private IJunctionLayouter _junctionLayouter;

        public IJunctionLayouter junctionLayouter {

            get {
                return this._junctionLayouter;
            }
            set {
                this._junctionLayouter = value;
            }
        }

        public _LabelShape(string text) {
            this._textMetrics = null;
            _text = text;
            _isDirty = true;
        }


        public string _getText() {
            return _text;
        }

        public void _setText(string value) {
            if (_text != value) {
                _text = value;
                _dirty();
            }
        }

        protected void _dirty() {
            _isDirty = true;
        }
        /// <summary>
        /// Synchronized and lazy, so one default background style is built and then shared by every
        /// label. Callers get it only as a clone, through _backgroundStyle.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private static IStyle getDefaultBackgroundStyle() {
            if (_defaultBackgroundStyle == null) {
                _defaultBackgroundStyle = GrapeCity.DataVisualization.Chart._StyleUtility._buildStyle(null, @"none", null, @"#666", 0d, null, null);
            }
            return _defaultBackgroundStyle;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private static IStyle getDefaultTextStyle() {
            if (_defaultTextStyle == null) {
                _defaultTextStyle = GrapeCity.DataVisualization.Chart._StyleUtility._buildStyle(null, null, null, null, null, null, null);
                _defaultTextStyle.textFill = @"#666666";
                _defaultTextStyle.fontSize = @"16px";
            }
            return _defaultTextStyle;
        }

        protected IStyle _textStyle() {
            // The shared default is cloned so that applying this label's options never changes the
            // default seen by other labels.
            IStyle copyTo = GrapeCity.DataVisualization.Chart._StyleCloneMaker._styleCloneMaker._cloneOf(getDefaultTextStyle());
            GrapeCity.DataVisualization.Chart._OptionUtility._applyTextStyleOption(copyTo, this.textStyle);
            return copyTo;
        }

        protected IStyle _backgroundStyle() {
            IStyle copyTo = GrapeCity.DataVisualization.Chart._StyleCloneMaker._styleCloneMaker._cloneOf(getDefaultBackgroundStyle());
            GrapeCity.DataVisualization.Chart._OptionUtility._applyDataLabelStyleFromStyleOption(copyTo, this.backgroundStyle);
            return copyTo;
        }

        public virtual void _refresh(IRender render) {
            // Empty text gives zero sizes and skips the renderer calls. The dirty flag stays set
            // here, but _renderRefresh clears it afterwards.
            if (_text.Length <= 0) {
                _textSize = new Size(0d, 0d);
                _size = new Size(0d, 0d);
                return;
            }
            render.beginTransform();
            GrapeCity.DataVisualization.Chart._StyleUtility._applyAllStyle(render, _textStyle());
            // Measured with unlimited width, so the available space cannot narrow the result.
            GrapeCity.DataVisualization.IMultiLineStringMetricsResult measureResult = _measureMultiLineString(render, _text, double.MaxValue, GrapeCity.DataVisualization.Options.TextOverflow.Clip);
            // For example, text measuring 40x16 with a background stroke of 2 gives _size 44x20
            // and _textSize 40x16.
            double strokeWidth = _backgroundStyle().strokeWidth.Value;
            _textSize = measureResult.size.clone();
            _size = measureResult.size.clone();
            _size.width += strokeWidth * 2d;
            _size.height += strokeWidth * 2d;
            // Restoring the transform undoes the text style applied for measuring, so it does not
            // leak into later rendering.
            render.restoreTransform();
            _isDirty = false;
        }

        protected IMultiLineStringMetricsResult _measureMultiLineString(IRender render, string s, double width, GrapeCity.DataVisualization.Options.TextOverflow overflow) {
            if (this._textMetrics == null) {
                this._textMetrics = new GrapeCity.DataVisualization.Chart._TextMetricsResult();
            }
            return this._textMetrics.measureMultiLineString(render, s, width, overflow, null);
        }

        public void _renderRefresh(IRender render) {
            if (_isDirty) {
                _refresh(render);
            }
            // Cleared even when no refresh ran, which leaves the flag false after every call.
            _isDirty = false;
        }

        public virtual IRectangle _box() {
            return new Rect(0d, 0d, _size.width, _size.height);
        }

        public virtual void _draw(IRender render) {
            if (_text == "") {
                return;
            }
            render.beginTransform();
            GrapeCity.DataVisualization.Chart._StyleUtility._applyAllStyle(render, _backgroundStyle());
            // The stroke width is read back from the renderer after the background style has been
            // applied to it.
            double strokeWidth = render.strokeWidth.Value;
            // The rectangle is inset by half the stroke width because a stroke straddles its path.
            // With stroke 2 and _size 44x20, the rectangle is (1,1,42,18), and the outer stroke
            // edge spans 0 to 44 by 0 to 20.
            GrapeCity.DataVisualization.IRectangle bgRect = new GrapeCity.DataVisualization.Rect(strokeWidth / 2d, strokeWidth / 2d, _size.width - strokeWidth, _size.height - strokeWidth);
            render.drawRect(bgRect.left, bgRect.top, bgRect.width, bgRect.height, null, null);
            render.restoreTransform();
            // The text begins after the full stroke width: (2,2,40,16) in the example above.
            IRectangle tbbx = new Rect(strokeWidth, strokeWidth, _textSize.width, _textSize.height);
            render.beginTransform();
            GrapeCity.DataVisualization.Chart._StyleUtility._applyAllStyle(render, _textStyle());
            render.drawMultiLineString(_text, tbbx, GrapeCity.DataVisualization.Options.TextOverflow.Wrap, GrapeCity.DataVisualization.Options.HAlign.Center, null, null, null);
            render.restoreTransform();
        }

        public virtual bool _contain(IPoint pt) {
            ISize measureSize = _size;
            // Hit test in local coordinates with half-open bounds. A point at x equal to the width
            // lies outside.
            if (pt.x >= 0d && pt.x < measureSize.width && pt.y >= 0d) {
                return pt.y < measureSize.height;
            }
            return false;
        }

        /// <summary>
        /// Hits on the stroke are never reported separately from the box.
        /// </summary>
        public bool _containStroke(IPoint p) {
            return false;
        }

        public IPoint _junction(IMatrix matrix, PointAttachInfo info) {
            // Without a layouter, the junction is the centre of _box mapped through the matrix.
            // With _size 44x20, that maps the point (22,10).
            if (junctionLayouter == null) {
                return _MatrixUtility._transformPoint(matrix, _box().center, null);
            }
            return junctionLayouter._getJunction(matrix, info);
        }
    }
}
