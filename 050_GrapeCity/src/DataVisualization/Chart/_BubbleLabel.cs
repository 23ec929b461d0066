/*
 * Draws a text label inside a rounded speech bubble whose triangular pointer sticks out from one
 * side. _refresh measures the text with the current font and sets the bubble size, pointer size
 * and corner radius. A pointer setter or _junction then adds the pointer depth to one dimension.
 * _draw builds the outline path, fills and strokes it, and writes the text inside. _setText marks
 * the label dirty, and _renderRefresh re-measures only when it is dirty.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using MethodImpl = System.Runtime.CompilerServices.MethodImplAttribute;
using MethodImplOptions = System.Runtime.CompilerServices.MethodImplOptions;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BubbleLabel : _PathPrototype, ILabelShapePrototype
    {
        /// <summary>
        /// Lazily built and shared by every label. Callers always clone them before applying
        /// per-label options, so one label's options never leak into another's.
        /// </summary>
        private static IStyle _defaultBackgroundStyle;
        private static IStyle _defaultTextStyle;
        
        private string _text;
        private ISize _bubbleSize;
        
        private ISize _textSize;
        private IPath _bubblePath;
        /// <summary>
        /// Bottom until a setter changes it; drawBackground uses it to choose the edge that carries
        /// the pointer.
        /// </summary>
        private BubblePointerType _pointerType = BubblePointerType.Bottom;
        /// <summary>
        /// Set by _refresh; its height is how far the pointer sticks out from the bubble and its
        /// width is the pointer's base.
        /// </summary>
        private ISize _pointerSize;
        /// <summary>
        /// Also used as the corner radius in drawBackground and as the horizontal text padding in
        /// _draw.
        /// </summary>
        private double _minTipOffset;
        private _TextMetricsResult _textMetrics = null;
        private bool _isDirty;
        /// <summary>
        /// Makes sure _junction adds the default pointer depth only once per refresh; _refresh
        /// clears it each time it recomputes the size.
        /// </summary>
        private bool _defaultPointerApplied;
        private ITextStyleOption _textStyle;
        private IStyleOption _backgroundStyle;
        private IJunctionLayouter _junctionLayouter;
        
        public ISize pointerSize { get => this._pointerSize; set => this._pointerSize = value; }
        
        public ITextStyleOption textStyle { get => this._textStyle; set => this._textStyle = value; }
        
        public IStyleOption backgroundStyle { get => this._backgroundStyle; set => this._backgroundStyle = value; }
        public IJunctionLayouter junctionLayouter { get => this._junctionLayouter; set => this._junctionLayouter = value; }
        
        public _BubbleLabel(string text)
        {
            _text = text;
            // Starts dirty so the first _renderRefresh measures the text.
            this._isDirty = true;
        }
        /// <summary>
        /// On a static method, Synchronized locks on the type, so two threads cannot both build the
        /// shared default.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private static IStyle getDefaultBackgroundStyle()
        {
            if (_defaultBackgroundStyle == null)
                _defaultBackgroundStyle = _StyleUtility._buildStyle(null, "none", null, "#666", 0, null, null);
            return _defaultBackgroundStyle;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private static IStyle getDefaultTextStyle()
        {
            if (_defaultTextStyle == null)
            {
                _defaultTextStyle = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
                _defaultTextStyle.textFill = "#666666";
                _defaultTextStyle.fontSize = "16px";
            }
            return _defaultTextStyle;
        }

        public string _getText() { return this._text; }
        /// <summary>
        /// Setting the same text again does not dirty the label, which avoids a needless
        /// re-measure.
        /// </summary>
        public void _setText(string value) { if (this._text == value) return; this._text = value; this._dirty(); }
        protected void _dirty() { this._isDirty = true; }
        /// <summary>
        /// _bubblePath is null until drawBackground has run, so before the first draw the list
        /// holds a single null.
        /// </summary>
        protected override List<IPath> _paths() { return new List<IPath>() { this._bubblePath }; }

        private IStyle buildTextStyle()
        {
            // Cloning keeps the shared default unchanged when this label's textStyle option is
            // applied.
            var style = _StyleCloneMaker._styleCloneMaker._cloneOf(_BubbleLabel.getDefaultTextStyle());
            _OptionUtility._applyTextStyleOption(style, this.textStyle);
            return style;
        }
        private IStyle buildBackgroundStyle()
        {
            var style = _StyleCloneMaker._styleCloneMaker._cloneOf(_BubbleLabel.getDefaultBackgroundStyle());
            _OptionUtility._applyDataLabelStyleFromStyleOption(style, this.backgroundStyle);
            return style;
        }

        /// <summary>
        /// The box is in local coordinates with its origin at the top-left corner, and it includes
        /// any pointer depth already added.
        /// </summary>
        public override IRectangle _box() { return new Rect(0, 0, this._bubbleSize.width, this._bubbleSize.height); }
        public void _setPointerType(BubblePointerType type)
        { var height = this.pointerSize.height; switch (type) { case BubblePointerType.Top: this._bubbleSize.height += height; this._pointerType = BubblePointerType.Top; break; case BubblePointerType.Left: this._bubbleSize.width += height; this._pointerType = BubblePointerType.Left; break; case BubblePointerType.Right: this._bubbleSize.width += height; this._pointerType = BubblePointerType.Right; break; default: this._bubbleSize.height += height; this._pointerType = BubblePointerType.Bottom; break; } }
        public void _setPointerTypeWithIndex(int index)
        { var type = this.getPointerTypeByIndex(index); var height = this.pointerSize.height; switch (type) { case BubblePointerType.Top: this._bubbleSize.height += height; this._pointerType = BubblePointerType.Top; break; case BubblePointerType.Left: this._bubbleSize.width += height; this._pointerType = BubblePointerType.Left; break; case BubblePointerType.Right: this._bubbleSize.width += height; this._pointerType = BubblePointerType.Right; break; default: this._bubbleSize.height += height; this._pointerType = BubblePointerType.Bottom; break; } }
        
        private BubblePointerType getPointerTypeByIndex(int index)
        {
            // 1 gives Top, 2 gives Left and 3 gives Right; 0, negative and any other index fall
            // through to Bottom.
            switch (index)
            {
                case 1:
                    return BubblePointerType.Top;
                case 2:
                    return BubblePointerType.Left;
                case 3:
                    return BubblePointerType.Right;
            }

            return BubblePointerType.Bottom;
        }
        public override IPoint _junction(IMatrix matrix, PointAttachInfo info)
        {
            // Returns null when no size has been measured yet.
            if (this._bubbleSize == null)
                return null;

            // A layouter, when present, decides the junction point completely, and the bubble size
            // is left unchanged here.
            if (this.junctionLayouter != null)
                return this.junctionLayouter._getJunction(matrix, info);

            // Without a layouter the pointer is forced to the bottom and the junction is the
            // bottom centre of the box. The pointer height is added to the bubble size only once
            // per refresh, so repeated calls report the same point.
            if (!this._defaultPointerApplied)
            {
                this._setPointerType(BubblePointerType.Bottom);
                this._defaultPointerApplied = true;
            }

            var box = this._box();

            // The bottom centre of the local box is mapped through matrix into the caller's
            // coordinates.
            return _MatrixUtility._transformPoint(matrix, new Point(box.center.x, box.bottom), null);
        }
        private double getFontSize(IRender render)
        {
            // A missing font size falls back to 16. Otherwise parseInt reads the leading digits,
            // so "16px" gives 16.
            var fontSize = render.fontSize;
            if (fontSize == null)
                return 16;

            return TypeScript.Functions.parseInt(fontSize, 10);
        }

        private double getMinTipOffset(IRender render)
        {
            // For a 16px font this is 8.
            return getFontSize(render) * 0.5;
        }
        private ISize getPointerSize(IRender render)
        {
            var fontSize = getFontSize(render);

            // For a 16px font the pointer is 4 wide at its base and sticks out by 3.2.
            return new Size(fontSize * 0.25, fontSize * 0.2);
        }

        protected IMultiLineStringMetricsResult _measureMultiLineString(IRender render, string s, double width, TextOverflow overflow)
        {
            // One metrics object is created on first use and reused for every later measurement.
            if (this._textMetrics == null)
                this._textMetrics = new _TextMetricsResult();

            return this._textMetrics.measureMultiLineString(render, s, width, overflow, null);
        }

        public override void _renderRefresh(IRender render)
        {
            if (this._isDirty)
                this._refresh(render);

            // Cleared even after the empty-text early return in _refresh, which does not clear the
            // flag itself.
            this._isDirty = false;
        }

        public override void _refresh(IRender render)
        {
            // Empty text gives a zero-sized bubble. pointerSize and _minTipOffset keep their
            // earlier values.
            if (this._text.Length == 0)
            {
                this._textSize = new Size(0, 0);
                this._bubbleSize = new Size(0, 0);
                this._defaultPointerApplied = false;
                return;
            }

            // Style changes made for measuring are bracketed by beginTransform and
            // restoreTransform, so the caller's render state comes back afterwards.
            render.beginTransform();

            _StyleUtility._applyAllStyle(render, this.buildTextStyle());

            // Passing double.MaxValue as the width means no finite width is imposed on the
            // measurement.
            var metrics = this._measureMultiLineString(render, this._text, double.MaxValue, TextOverflow.Wrap);
            // Separate clones keep the text size unchanged while the bubble size is grown below.
            this._textSize = metrics.size.clone();
            this._bubbleSize = metrics.size.clone();
            this._defaultPointerApplied = false;

            var strokeWidth = this.buildBackgroundStyle().strokeWidth;
            var strokeWidth_ = (double)strokeWidth;
            this.strokeWidth = strokeWidth_;

            var pointerSize = this.getPointerSize(render);
            var minTipOffset = this.getMinTipOffset(render);
            // Math.a combines half the text height minus half the pointer base with the font-based
            // offset.
            minTipOffset = TypeScript.Math.a(this._bubbleSize.height / 2 - pointerSize.width / 2, minTipOffset);

            // Example: text measuring 100x20 with stroke 1 and a 16px font. The pointer is 4x3.2
            // and both offset candidates are 8 (20/2 - 4/2 and 16*0.5). The bubble is then
            // 100+2+16 = 118 wide and 20+2 = 22 high, before any pointer depth is added.
            this._bubbleSize.width += strokeWidth_ * 2 + minTipOffset * 2;
            this._bubbleSize.height += strokeWidth_ * 2;

            this.pointerSize = pointerSize;
            this._minTipOffset = minTipOffset;

            render.restoreTransform();

            this._isDirty = false;
        }

        public override void _draw(IRender render)
        {
            if (this._bubbleSize == null)
                return;

            render.beginTransform();

            _StyleUtility._applyAllStyle(render, this.buildBackgroundStyle());

            // Reads the stroke width the render now holds after the background style is applied.
            var width = (double)render.strokeWidth;

            // Insetting by half the stroke keeps the stroked outline inside the box. In the
            // 118x25.2 example with a bottom pointer, this gives a rect of (0.5, 0.5, 117, 24.2).
            IRectangle rect = new Rect(width / 2, width / 2, this._bubbleSize.width - width, this._bubbleSize.height - width);
            rect = this.drawBackground(render, rect);

            render.restoreTransform();

            var minTipOffset = this._minTipOffset;
            // The text starts at the pointer-free bubble rect, shifted by half the stroke and the
            // tip offset. In the example, the 21-high bubble rect places the 100x20 text at (9,
            // 1).
            rect = new Rect(rect.left + width / 2 + minTipOffset, rect.top + width / 2, this._textSize.width, this._textSize.height);

            render.beginTransform();

            _StyleUtility._applyAllStyle(render, this.buildTextStyle());

            render.drawMultiLineString(this._text, rect, TextOverflow.Wrap, HAlign.Center);

            render.restoreTransform();
        }

        private IRectangle drawBackground(IRender render, IRectangle rect)
        {
            // bubbleRect gives up the pointer depth on the pointer's side, while tip is moved to
            // the outer edge of the full rect on that side. The tip stays centred along the other
            // axis.
            var bubbleRect = rect.clone();
            var pointerSize = this.pointerSize;
            var tip = rect.center;

            switch (this._pointerType)
            {
                case BubblePointerType.Top:
                    bubbleRect.top += pointerSize.height;
                    bubbleRect.height -= pointerSize.height;
                    tip.y = rect.top;
                    break;
                case BubblePointerType.Left:
                    bubbleRect.left += pointerSize.height;
                    bubbleRect.width -= pointerSize.height;
                    tip.x = rect.left;
                    break;
                case BubblePointerType.Right:
                    // For Right only the width shrinks, so the free strip lies on the right-hand
                    // side.
                    bubbleRect.width -= pointerSize.height;
                    tip.x = rect.right;
                    break;
                default:
                    bubbleRect.height -= pointerSize.height;
                    tip.y = rect.bottom;
                    break;
            }

            // Corners are quadratic curves with their control point at each corner of bubbleRect,
            // using the tip offset as the radius.
            var radius = this._minTipOffset;
            // The outline starts on the left edge just below the top-left corner and runs
            // clockwise: top, right, bottom, then left.
            IPoint point = new Point(bubbleRect.left, bubbleRect.top + radius);

            var builder = _PathCommandBuilder._defaultPathCommandBuilder;
            var commands = new List<IPathCommand>();
            commands.push(builder._buildMoveToPathCommand(point.x, point.y));
            point.x = bubbleRect.left + radius;
            point.y = bubbleRect.top;
            commands.push(builder._buildQuadraticCurveToPathCommand(bubbleRect.left, bubbleRect.top, point.x, point.y));

            if (this._pointerType == BubblePointerType.Top)
            {
                // On the top edge the pointer base is centred on tip.x, and the path runs to the
                // apex and back to the base's far end.
                point.x = tip.x - pointerSize.width / 2;
                commands.push(builder._buildLineToPathCommand(point.x, point.y));

                commands.push(builder._buildLineToPathCommand(tip.x, tip.y));

                point.x = point.x + pointerSize.width;
                commands.push(builder._buildLineToPathCommand(point.x, point.y));
            }

            point.x = bubbleRect.right - radius;
            commands.push(builder._buildLineToPathCommand(point.x, point.y));
            point.x = bubbleRect.right;
            point.y = bubbleRect.top + radius;
            commands.push(builder._buildQuadraticCurveToPathCommand(bubbleRect.right, bubbleRect.top, point.x, point.y));

            if (this._pointerType == BubblePointerType.Right)
            {
                point.y = tip.y - pointerSize.width / 2;
                commands.push(builder._buildLineToPathCommand(point.x, point.y));

                commands.push(builder._buildLineToPathCommand(tip.x, tip.y));

                point.y = point.y + pointerSize.width;
                commands.push(builder._buildLineToPathCommand(point.x, point.y));
            }

            point.y = bubbleRect.bottom - radius;
            commands.push(builder._buildLineToPathCommand(point.x, point.y));
            point.x = bubbleRect.right - radius;
            point.y = bubbleRect.bottom;
            commands.push(builder._buildQuadraticCurveToPathCommand(bubbleRect.right, bubbleRect.bottom, point.x, point.y));

            if (this._pointerType == BubblePointerType.Bottom)
            {
                // The bottom edge runs right to left, so the base starts on the right side of
                // tip.x and the path steps back by the base width.
                point.x = tip.x + pointerSize.width / 2;
                commands.push(builder._buildLineToPathCommand(point.x, point.y));

                commands.push(builder._buildLineToPathCommand(tip.x, tip.y));

                point.x = point.x - pointerSize.width;
                commands.push(builder._buildLineToPathCommand(point.x, point.y));
            }

            point.x = bubbleRect.left + radius;
            commands.push(builder._buildLineToPathCommand(point.x, point.y));
            point.x = bubbleRect.left;
            point.y = bubbleRect.bottom - radius;
            commands.push(builder._buildQuadraticCurveToPathCommand(bubbleRect.left, bubbleRect.bottom, point.x, point.y));

            if (this._pointerType == BubblePointerType.Left)
            {
                // The left edge runs upward, so the base starts below tip.y.
                point.y = tip.y + pointerSize.width / 2;
                commands.push(builder._buildLineToPathCommand(point.x, point.y));

                commands.push(builder._buildLineToPathCommand(tip.x, tip.y));

                point.y = point.y - pointerSize.width;
                commands.push(builder._buildLineToPathCommand(point.x, point.y));
            }

            commands.push(builder._buildClosePathCommand());

            // The built path is kept in _bubblePath and returned by _paths.
            this._bubblePath = _PathBuilder._defaultPathBuilder._buildPath(commands);
            render.drawPath(this._bubblePath, PathFillType.Nonzero, LineCap.Butt, LineJoin.Miter, null, null);

            // The pointer-free rect is returned so _draw can place the text inside the body of the
            // bubble.
            return bubbleRect;
        }

        public override bool _contain(IPoint pt)
        {
            var size = this._bubbleSize;

            // pt is in local coordinates. Points outside the box are rejected before the base
            // class is asked.
            if (pt.x >= 0)
                if (pt.x < size.width)
                    if (pt.y >= 0)
                        if (pt.y < size.height)
                            return base._contain(pt);

            return false;
        }
    }
}
