/*
 * Measures a text string and draws it inside a rounded rectangle whose outline carries a small
 * triangular pointer on one side. _refresh, reached through _renderRefresh while the label is
 * dirty, measures the text with the text style, derives the corner radius, padding and pointer
 * size from the font size, and fixes the box. The pointer setters then grow that box by the
 * pointer depth on one side. Draw applies the background style, builds and draws the outline in
 * _calcClientRect, and places the text in the body rectangle that remains. _junction reports the
 * anchor point, and _contain tests the box first and then asks the base class.
 */
using GrapeCity.DataVisualization.Chart;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Implements ILabelShapePrototype on top of _PathPrototype; the one path handed to the base
    /// class is the outline built during Draw.
    /// </summary>
    public class _BubbleLabel : _PathPrototype, ILabelShapePrototype
    {
        private static IStyle _normalStyle1;
        private static IStyle _textStyleDefault1;

        /// <summary>
        /// Shared background style, created once on first use; the Synchronized getter locks, so
        /// concurrent first calls build it only once. Callers clone it before applying options.
        /// </summary>
        private static IStyle _normalStyle
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                if (_BubbleLabel._normalStyle1 == null)
                {
                    _BubbleLabel._normalStyle1 = _StyleUtility._buildStyle(null, "none", null, "#666", 0, null, null);
                }
                return _BubbleLabel._normalStyle1;
            }
        }

        /// <summary>
        /// Default text style with a gray fill and a 16px font, built once under the same lock.
        /// _getTextStyle works on a clone, so option overrides do not reach this shared instance.
        /// </summary>
        private static IStyle _textStyleDefault
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                if (_BubbleLabel._textStyleDefault1 == null)
                {
                    _BubbleLabel._textStyleDefault1 = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
                    _BubbleLabel._textStyleDefault1.textFill = "#666666";
                    _BubbleLabel._textStyleDefault1.fontSize = "16px";
                }
                return _BubbleLabel._textStyleDefault1;
            }
        }


        private string _text;
        /// <summary>
        /// Outer size of the label: the measured text plus stroke and side padding, plus the
        /// pointer depth once a pointer side is set. It is null until the first _refresh, which
        /// Draw and _junction check for.
        /// </summary>
        private ISize _box;

        /// <summary>
        /// Holds the bare measured text size, both width and height. Draw uses it as the size of
        /// the text rectangle.
        /// </summary>
        ISize width;

        public GrapeCity.DataVisualization.Options.ITextStyleOption textStyle { get; set; }
        public GrapeCity.DataVisualization.Options.IStyleOption backgroundStyle { get; set; }
        /// <summary>
        /// Width is the base of the pointer triangle and height is its depth away from the body.
        /// _refresh derives both from the font size.
        /// </summary>
        public ISize pointerSize { get; set; }

        /// <summary>
        /// Outline built by the last Draw; it is null before the first Draw.
        /// </summary>
        private IPath _path;
        /// <summary>
        /// Side the pointer sits on; it stays Bottom until a setter changes it.
        /// </summary>
        private BubblePointerType _pointerType;
        /// <summary>
        /// Created on first measurement and then reused for every later one.
        /// </summary>
        private _TextMetricsResult _annotationMeasure;

        /// <summary>
        /// Serves as both the corner radius of the outline and the horizontal text padding on each
        /// side.
        /// </summary>
        private double _textHeightEst;
        /// <summary>
        /// Set on creation and by _setText, and cleared after a refresh. Pointer changes do not set
        /// it.
        /// </summary>
        private bool _isDirty;
        /// <summary>
        /// Ensures the default Bottom pointer in _junction grows the box only once per refresh;
        /// _refresh resets it.
        /// </summary>
        private bool _defaultPointerApplied;
        /// <summary>
        /// When set, this supplies the junction point instead of the bottom-centre default.
        /// </summary>
        public IJunctionLayouter junctionLayouter { get; set; }

        public _BubbleLabel(string text)
        {
            this._pointerType = BubblePointerType.Bottom;
            this._annotationMeasure = null;

            _text = text;
            // Starts dirty so the first _renderRefresh measures the text.
            _isDirty = true;
        }
        public string _getText()
        {
            return _text;
        }
        public void _setText(string value)
        {
            // Only a real change marks the label dirty, so assigning the same text does not cause
            // a re-measure.
            if (_text != value)
            {
                _text = value;
                _dirty();
            }
        }
        protected void _dirty()
        {
            _isDirty = true;
        }

        /// <summary>
        /// The entry is whatever outline Draw last built.
        /// </summary>
        protected override System.Collections.Generic.List<IPath> _paths()
        {
            return new System.Collections.Generic.List<IPath>() { _path };
        }
        private IStyle _getTextStyle()
        {
            // Works on a clone so the text style option changes only this copy, not the shared
            // default.
            IStyle render = _StyleCloneMaker._styleCloneMaker._cloneOf(_BubbleLabel._textStyleDefault);
            _OptionUtility._applyTextStyleOption(render, this.textStyle);
            return render;
        }
        private IStyle _getBackgroundStyle()
        {
            // Same cloning as for the text style, with data label style options on top.
            IStyle render = _StyleCloneMaker._styleCloneMaker._cloneOf(_BubbleLabel._normalStyle);
            _OptionUtility._applyDataLabelStyleFromStyleOption(render, this.backgroundStyle);
            return render;
        }
        public override IRectangle Box()
        {
            // Local coordinates with the origin at the top-left. _refresh must have run first,
            // since _box is null before it.
            return new Rect(0, 0, _box.width, _box.height);
        }
        /// <summary>
        /// Grows the box by the pointer depth along the axis of the chosen side and records that
        /// side. pointerSize must be set, which _refresh does. The growth adds up across calls and
        /// only _refresh resets the box. Example: a 67 by 21 box with depth 3.2 and Top becomes 67
        /// by 24.2.
        /// </summary>
        public void _setPointerType(BubblePointerType type)
        {
            double d = this.pointerSize.height;
            switch (type)
            {
                case BubblePointerType.Top:
                    this._box.height += d;
                    this._pointerType = BubblePointerType.Top;
                    break;
                case BubblePointerType.Left:
                    this._box.width += d;
                    this._pointerType = BubblePointerType.Left;
                    break;
                case BubblePointerType.Right:
                    this._box.width += (d);
                    this._pointerType = BubblePointerType.Right;
                    break;
                // Any other value, including Bottom, ends up as Bottom.
                default:
                    this._box.height += (d);
                    this._pointerType = BubblePointerType.Bottom;
                    break;
            }
        }
        /// <summary>
        /// Works like _setPointerType but picks the side from a number: 1 gives Top, 2 Left, 3
        /// Right, and anything else, such as 0 or 7, gives Bottom.
        /// </summary>
        public void _setPointerTypeWithIndex(int index)
        {
            BubblePointerType temp = _transformPointerTypeWithIndex(index);
            double d = pointerSize.height;
            switch (temp)
            {
                case BubblePointerType.Top:
                    this._box.height += (d);
                    this._pointerType = BubblePointerType.Top;
                    break;
                case BubblePointerType.Left:
                    this._box.width += (d);
                    this._pointerType = BubblePointerType.Left;
                    break;
                case BubblePointerType.Right:
                    this._box.width += (d);
                    this._pointerType = BubblePointerType.Right;
                    break;
                default:
                    this._box.height += (d);
                    this._pointerType = BubblePointerType.Bottom;
                    break;
            }
        }
        private BubblePointerType _transformPointerTypeWithIndex(int index)
        {
            switch (index)
            {
                case 1:
                    return BubblePointerType.Top;
                case 2:
                    return BubblePointerType.Left;
                case 3:
                    return BubblePointerType.Right;
                default:
                    return BubblePointerType.Bottom;
            }
        }

        public override IPoint _junction(IMatrix matrix, PointAttachInfo info)
        {
            // No box means no measurement has run yet, so there is no junction to report.
            if (_box == null)
            {
                return null;
            }
            if (this.junctionLayouter == null)
            {
                // With no layouter the pointer is forced to Bottom, which also grows the box once
                // per refresh. The junction is then the bottom centre of the box, mapped through
                // the matrix.
                if (!_defaultPointerApplied)
                {
                    _setPointerType(BubblePointerType.Bottom);
                    _defaultPointerApplied = true;
                }
                IRectangle box = Box();
                // The box height already includes the pointer depth, while the drawn tip sits at
                // target.bottom. The point is therefore half a stroke below the tip.
                return _MatrixUtility._transformPoint(matrix, new Point(box.center.x, box.bottom), null);
            }
            // The layouter alone decides the point, and the box is left unchanged here.
            return this.junctionLayouter._getJunction(matrix, info);
        }
        /// <summary>
        /// Reads the render's current font size, so it must be called after the text style is
        /// applied. Without a size it returns 16, which matches the default text style.
        /// </summary>
        private double _measureHeight(IRender render)
        {
            string fontSize = render.fontSize;
            if (fontSize == null) return 16;
            return GrapeCity.DataVisualization.TypeScript.Functions.parseInt(fontSize, 10);
        }
        private double _measureDistance(IRender render)
        {

            // Half the font size; this is the upper bound for the corner radius and padding.
            return _measureHeight(render) * 0.5;
        }
        private ISize _measureSize(IRender render)
        {
            double a = _measureHeight(render);
            // The pointer base is a quarter of the font size and its depth a fifth, so 16 gives a
            // base of 4 and a depth of 3.2.
            return new Size(a * 0.25, a * 0.2);
        }
        protected IMultiLineStringMetricsResult _measureMultiLineString(IRender render, string s, double width, GrapeCity.DataVisualization.Options.TextOverflow overflow)
        {
            // One metrics object is kept and reused across measurements.
            this._annotationMeasure = this._annotationMeasure ?? new _TextMetricsResult();
            var annotationMeasure = this._annotationMeasure;
            return annotationMeasure.measureMultiLineString(render, s, width, overflow, null);
        }

        public override void _renderRefresh(IRender render)
        {
            if (_isDirty)
            {
                _refresh(render);
            }
            // Cleared even when no refresh ran; _refresh also clears it itself.
            _isDirty = false;
        }
        public override void _refresh(IRender render)
        {
            // Empty text gives zero sizes and skips measuring. pointerSize and _textHeightEst keep
            // their earlier values; an unset pointerSize becomes zero.
            if (_text.Length <= 0)
            {
                width = new Size(0,0);
                _box = new Size(0,0);
                this.pointerSize = this.pointerSize ?? new Size(0, 0);
                _defaultPointerApplied = false;
                return;
            }

            // restoreTransform below undoes the styles applied inside this bracket, so measuring
            // leaves the render's state unchanged for later drawing.
            render.beginTransform();
            _StyleUtility._applyAllStyle(render, _getTextStyle());

            // Passes an unbounded width, so the measured size follows the text itself rather than
            // a layout limit.
            var result = _measureMultiLineString(render, _text, double.MaxValue, GrapeCity.DataVisualization.Options.TextOverflow.Wrap);

            // Two separate clones: width keeps the bare text size for Draw, while _box is padded
            // below.
            width = result.size.clone();
            _box = result.size.clone();
            // The box was just rebuilt without a pointer, so _junction may apply its default
            // pointer again.
            _defaultPointerApplied = false;

            double strokeWidth = (double)_getBackgroundStyle().strokeWidth;
            this.strokeWidth = strokeWidth;

            ISize pointerSize = _measureSize(render);
            double d = _measureDistance(render);
            // Caps d so that 2·d plus the pointer base never exceeds the text height, which leaves
            // room for a side pointer between the corner curves. With font 16 and text height 19:
            // min(9.5 − 2, 8) = 7.5. With text height 30 the cap is 8.
            d = GrapeCity.DataVisualization.TypeScript.Math.Min(_box.height / 2 - pointerSize.width / 2, d);

            // Width gets the stroke on both sides plus padding d on both sides; height gets only
            // the stroke. Example: text 50 by 19, stroke 1 and d 7.5 give a 67 by 21 box.
            _box.width += (strokeWidth * 2 + d * 2);
            _box.height += strokeWidth * 2;
            this.pointerSize = pointerSize;
            // Kept for Draw, which uses it as the corner radius and the text offset.
            _textHeightEst = d;
            render.restoreTransform();
            _isDirty = false;
        }
        public override void Draw(IRender render)
        {
            // There is nothing to draw before the first measurement.
            if (_box == null)
            {
                return;
            }
            render.beginTransform();//保存样式信息
            _StyleUtility._applyAllStyle(render, _getBackgroundStyle());//设置renderer
            
            // Read back from the render after the background style is applied, so the outline and
            // the inset use the same stroke.
            double strokeWidth = (double)render.strokeWidth;
            // Inset by half the stroke on every side, so a stroke centred on the path stays inside
            // the box.
            IRectangle clientTarget = new Rect(strokeWidth / 2, strokeWidth / 2, _box.width - strokeWidth, _box.height - strokeWidth);
            // Draws the outline as a side effect. It returns the body without the pointer strip,
            // and the text goes there.
            clientTarget = this._calcClientRect(render, clientTarget);
            render.restoreTransform();//召回样式信息
            var x = _textHeightEst;
            // The text starts half a stroke plus d in from the body's left edge and half a stroke
            // down from its top. With the bare measured size, this leaves equal gaps of half a
            // stroke plus d on the left and right of the body.
            IRectangle textRect = new Rect(clientTarget.left + strokeWidth / 2+x, clientTarget.top + strokeWidth / 2, this.width.width, this.width.height);
            render.beginTransform();//保存样式信息
            _StyleUtility._applyAllStyle(render, _getTextStyle());//设置renderer
            // Centred within the measured text width, using the same Wrap mode as measuring.
            render.drawMultiLineString(_text, textRect, GrapeCity.DataVisualization.Options.TextOverflow.Wrap, GrapeCity.DataVisualization.Options.HAlign.Center, null, null, null);//绘制
            render.restoreTransform();//召回样式信息
        }

        //获得线画包围矩形框
        private IRectangle _calcClientRect(IRender render, IRectangle target)
        {
            // rect becomes the body, while target keeps the full area for placing the pointer tip.
            IRectangle rect = target.clone();
            ISize size = this.pointerSize;
            // The tip starts at the centre and is moved to the middle of the chosen edge of
            // target.
            IPoint pointer = target.center;
            switch (this._pointerType)
            {
                case BubblePointerType.Top:
                    rect.top += size.height;
                    rect.height -= size.height;
                    pointer.y = target.top;
                    break;
                case BubblePointerType.Left:
                    rect.left += size.height;
                    rect.width -= size.height;
                    pointer.x = target.left;
                    break;
                case BubblePointerType.Right:
                    // Right only shrinks the width: the body keeps its left edge and the strip is
                    // cut from the right.
                    rect.width -= size.height;
                    pointer.x = target.right;
                    break;
                default:
                    rect.height -= size.height;
                    pointer.y = target.bottom;
                    break;
            }

            // The corner radius, which is the same value as the text padding.
            double radius = this._textHeightEst;
            IPoint current = new Point(rect.left, rect.top + radius);
            current.x = rect.left;
            current.y = rect.top + radius;
            // The outline runs clockwise from the left edge just below the top-left corner. Each
            // corner is a quadratic curve with its control point at the rectangle corner. On the
            // pointer's side the straight edge is broken by a triangle whose base of size.width is
            // centred on the tip.
            IPathCommandBuilder builder = _PathCommandBuilder._defaultPathCommandBuilder;
            List<IPathCommand> commands = new System.Collections.Generic.List<IPathCommand>();
            commands.push(new IPathCommand[] { builder._buildMoveToPathCommand(current.x, current.y, false, 0, 0) });
            current.x = rect.left + radius;
            current.y = rect.top;
            commands.push(new IPathCommand[] { builder._buildQuadraticCurveToPathCommand(rect.left, rect.top, current.x, current.y, false, 0, 0) });

            // The top edge runs left to right, so the base goes from tip.x minus half the base to
            // tip.x plus half. The tip at target.top lies above the body.
            if (this._pointerType == BubblePointerType.Top)
            {
                current.x = pointer.x - size.width / 2;
                commands.push(new IPathCommand[] { builder._buildLineToPathCommand(current.x, current.y, false, 0, 0) });
                commands.push(new IPathCommand[] { builder._buildLineToPathCommand(pointer.x, pointer.y, false, 0, 0) });
                current.x += size.width;
                commands.push(new IPathCommand[] { builder._buildLineToPathCommand(current.x, current.y, false, 0, 0) });
            }

            current.x = rect.right - radius;
            commands.push(new IPathCommand[] { builder._buildLineToPathCommand(current.x, current.y, false, 0, 0) });
            current.x = rect.right;
            current.y = rect.top + radius;
            commands.push(new IPathCommand[] { builder._buildQuadraticCurveToPathCommand(rect.right, rect.top, current.x, current.y, false, 0, 0) });

            // The right edge runs downward, so the base goes from the smaller y to the larger.
            if (this._pointerType == BubblePointerType.Right)
            {
                current.y = pointer.y - size.width / 2;
                commands.push(new IPathCommand[] { builder._buildLineToPathCommand(current.x, current.y, false, 0, 0) });
                commands.push(new IPathCommand[] { builder._buildLineToPathCommand(pointer.x, pointer.y, false, 0, 0) });
                current.y += size.width;
                commands.push(new IPathCommand[] { builder._buildLineToPathCommand(current.x, current.y, false, 0, 0) });
            }

            current.y = rect.bottom - radius;
            commands.push(new IPathCommand[] { builder._buildLineToPathCommand(current.x, current.y, false, 0, 0) });
            current.x = rect.right - radius;
            current.y = rect.bottom;
            commands.push(new IPathCommand[] { builder._buildQuadraticCurveToPathCommand(rect.right, rect.bottom, current.x, current.y, false, 0, 0) });

            // The bottom edge runs right to left, so the base is visited from the larger x to the
            // smaller.
            if (this._pointerType == BubblePointerType.Bottom)
            {
                current.x = pointer.x + size.width / 2;
                commands.push(new IPathCommand[] { builder._buildLineToPathCommand(current.x, current.y, false, 0, 0) });
                commands.push(new IPathCommand[] { builder._buildLineToPathCommand(pointer.x, pointer.y, false, 0, 0) });
                current.x -= size.width;
                commands.push(new IPathCommand[] { builder._buildLineToPathCommand(current.x, current.y, false, 0, 0) });
            }

            current.x = rect.left + radius;
            commands.push(new IPathCommand[] { builder._buildLineToPathCommand(current.x, current.y, false, 0, 0) });
            current.x = rect.left;
            current.y = rect.bottom - radius;
            commands.push(new IPathCommand[] { builder._buildQuadraticCurveToPathCommand(rect.left, rect.bottom, current.x, current.y, false, 0, 0) });

            // The left edge runs upward, so the base goes from the larger y to the smaller.
            if (this._pointerType == BubblePointerType.Left)
            {
                current.y = pointer.y + size.width / 2;
                commands.push(new IPathCommand[] { builder._buildLineToPathCommand(current.x, current.y, false, 0, 0) });
                commands.push(new IPathCommand[] { builder._buildLineToPathCommand(pointer.x, pointer.y, false, 0, 0) });
                current.y -= size.width;
                commands.push(new IPathCommand[] { builder._buildLineToPathCommand(current.x, current.y, false, 0, 0) });
            }

            commands.push(new IPathCommand[] { builder._buildClosePathCommand() });
            // Kept in _path for _paths, then drawn with the background style that Draw still has
            // applied.
            _path = _PathBuilder._defaultPathBuilder._buildPath(commands);
            render.drawPath(_path, PathFillType.Nonzero, LineCap.Butt, LineJoin.Miter, null, null);
            // Returns the body rectangle, not the bounds of the outline.
            return rect;
        }
        public override bool _contain(IPoint pt)
        {
            ISize bb = _box;
            // Quick reject in local box coordinates: the left and top edges count as inside, the
            // right and bottom edges do not.
            if (pt.x >= 0 && pt.x < bb.width && pt.y >= 0 && pt.y < bb.height)
            {
                // Inside the box, the base class result decides.
                return base._contain(pt);
            }
            return false;
        }
    }
}
