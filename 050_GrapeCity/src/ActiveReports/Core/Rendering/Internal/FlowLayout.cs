/*
 * Lays out a block's content in flow: it hands out line boxes one at a time, places left and right
 * floats around them, and records positioned boxes for sizing. A caller requests a line with
 * RequestLineBox, may replace it with ResizeLineBox when the line must change, and finishes it
 * with CommitLineBox, which reorders boxes by nesting level and appends the line to Lines; the
 * next request starts below the last committed line. Floats placed with EstablishFloatBox narrow
 * later lines through GetLineStart and GetLineEnd, which also consult the floats of enclosing
 * ILineLayout ancestors. The pending line rectangle is shared state that float placement and the
 * offset helpers read, so the order of calls matters. CalcSize then combines lines, floats and
 * positioned boxes into the outer size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.FormattedText.Layout;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Contains information about location and size of layout <see cref="LineBox"/>, float <see cref="LayoutBox2"/>, and positioned <see cref="LayoutBox2"/>.
    /// Also provides methods to manage layout.
    /// </summary>
    internal class FlowLayout
    {
        #region Constant Values
        /// <summary>
        /// Sentinel -1 that means "not given" for CalcSize's content width and height, and "no run
        /// yet" for the run start in ArrangeBoxLevels.
        /// </summary>
        private const int NotSet = -1;
        #endregion

        #region Fields
        private readonly RenderContext _context;
        /// <summary>
        /// Committed lines in commit order; CalculateLocationY starts each new line at the bottom
        /// of the last line in this list.
        /// </summary>
        private IList<LineBox> _lines = new List<LineBox>();
        /// <summary>
        /// Float boxes placed by EstablishFloatBox, in this layout's coordinates; they are shifted
        /// vertically when a line above them changes height.
        /// </summary>
        private IList<LayoutBox2> _floats = new List<LayoutBox2>();
        /// <summary>
        /// These boxes are only stored; they count in CalcSize but never narrow lines.
        /// </summary>
        private IList<LayoutBox2> _positionedBoxes = new List<LayoutBox2>();
        /// <summary>
        /// This layout's own size cap; MaxSize combines it with the parent's cap.
        /// </summary>
        private SizeF _maxSize;
        /// <summary>
        /// The width is the left edge of the line area and the height is the top of the first line;
        /// both also serve as floor values in the offset helpers.
        /// </summary>
        private SizeF _leftTopOffset;
        /// <summary>
        /// The width is subtracted from the right edge of the line area; both parts are added to
        /// CalcSize's result.
        /// </summary>
        private SizeF _rightBottomOffset;
        /// <summary>
        /// Rectangle of the most recently requested line, kept apart from the line box itself;
        /// float placement, clearance and the offset helpers all read it, and ResizeLineBox may
        /// change its width.
        /// </summary>
        private RectangleF _lineLocationSize;
        private ILayoutBox _parent;
        /// <summary>
        /// Current line that has not been committed yet; EstablishFloatBox narrows it when a right
        /// float lands on it.
        /// </summary>
        private LineBox _lineBox;
        /// <summary>
        /// Box types whose own height may raise the line height even when the block's CSS height is
        /// a fixed length.
        /// </summary>
        private static Type[] _ignoreFixedSizeBox = { typeof(TableBox), typeof(FlowBox) };
        #endregion

        #region Constructors
        /// <summary>
        /// Creates an empty layout; no line exists until RequestLineBox runs, so _lineLocationSize
        /// starts empty and the offsets fall back to the top offset.
        /// </summary>
        public FlowLayout(ILayoutBox parent, SizeF maxSize, SizeF leftTopOffset, SizeF rightBottomOffset, RenderContext context)
        {
            _parent = parent;
            _maxSize = maxSize;
            _leftTopOffset = leftTopOffset;
            _rightBottomOffset = rightBottomOffset;
            _context = context;
        }
        #endregion

        #region internal methods

        /// <summary>
        /// Replaces both offsets; lines and floats already placed keep their positions, and only
        /// later placement and CalcSize see the new values.
        /// </summary>
        internal void SetOffsets(SizeF leftTopOffset, SizeF rightBottomOffset)
        {
            this._leftTopOffset = leftTopOffset;
            this._rightBottomOffset = rightBottomOffset;
        }
        #endregion

        #region public methods
        /// <summary>
        /// Returns a new <see cref="LineBox"/>, which will be added to <see cref="FlowLayout"/>.
        /// </summary>
        /// <param name="box"><see cref="LayoutBox2"/> which will be wrapped in the new <see cref="LineBox"/>.</param>
        /// <param name="indent">Additional left space, which should be taken into account.</param>
        /// <returns>New <see cref="LineBox"/>, which wrapped box.</returns>
        public LineBox RequestLineBox(LayoutBox2 box, float indent)
        {
            // Starts from the line height given by the style, then may raise it to the box's own
            // height.
            float height = LineBox.DetermineLineHeight(box.ComputedStyle(), box.Content?.Element, box.PseudoState);
            var heightStyle = box.ComputedStyle().GetPropertyCssValue("height");
            // The box's own height counts for non-block boxes, for blocks whose CSS height is a
            // percentage or auto, and for table and flow boxes; any other block keeps the style's
            // line height. The cast requires the computed height to be a primitive CSS value.
            if (box.DisplayType != BoxType.Block || ((CssPrimitiveValue)heightStyle).PrimitiveType == CssPrimitiveType.Percentage ||
                "auto".Equals(heightStyle.CssText, StringComparison.InvariantCultureIgnoreCase) || _ignoreFixedSizeBox.Contains(box.GetType()))
            {
                if (box.Size.Height > height)
                    height = box.Size.Height;
            }

            // The vertical position must leave room for the box's minimum width plus the indent,
            // as checked in CalculateLocationY.
            var y = CalculateLocationY(box.MinimumWidth + indent, height, box.ClearSide, box);
            // A parent that is missing or is not a LayoutBox2 selects the first branch; otherwise
            // the parent's IsVisible decides.
            var rtl = true;
            if (Parent != null && Parent is LayoutBox2)
                rtl = ((LayoutBox2)Parent).IsVisible;
            if (rtl)
            {
                // Here the indent moves the line start to the right: with line start 10, line end
                // 200 and indent 15, the line gets X 25 and width 175.
                var location = new PointF(GetLineStart(y, y + height, box) + indent, y);
                var size = new SizeF(GetLineEnd(y, y + height, box) - location.X, height);
                // When the indent leaves no room, the line is retried without it and uses the full
                // span between start and end.
                if (size.Width <= 0 && indent > 0)
                {
                    location = new PointF(GetLineStart(y, y + height, box), y);
                    size = new SizeF(GetLineEnd(y, y + height, box) - location.X, height);
                }
                _lineLocationSize = new RectangleF(location, size);
                _lineBox = new LineBox(new RectangleF(location, size), Parent, box, _context);
            }
            else
            {
                // Here the indent is taken off the right end instead: with start 10, end 200 and
                // indent 15, the line gets X 10 and width 175.
                var location = new PointF(GetLineStart(y, y + height, box), y);
                var size = new SizeF(GetLineEnd(y, y + height, box) - indent - location.X, height);
                if (size.Width <= 0 && indent > 0)
                {
                    location = new PointF(GetLineStart(y, y + height, box), y);
                    size = new SizeF(GetLineEnd(y, y + height, box) - location.X, height);
                }
                _lineLocationSize = new RectangleF(location, size);
                _lineBox = new LineBox(new RectangleF(location, size), Parent, box, _context);
            }
            // The indent is kept on the line so that ResizeLineBox can request the replacement
            // line with the same indent.
            _lineBox.ExtraSpacing = indent;
            return _lineBox;
        }

        /// <summary>
        /// Returns true when floats on the cleared side or sides reach below the top of the current
        /// line. Left checks only left floats, Right checks only right floats, and any other value
        /// checks both. Floats that start at or below the current line's bottom count with their
        /// top, and the others count with their bottom; with no floats the value is the top offset.
        /// </summary>
        public bool RequestFloatClearance(Clearance clearance)
        {
            var lineFloatLeftMax = GetLeftFloatOffset();
            var lineFloatRightMax = GetRightFloatOffset();
            float v = 0;
            if (clearance != Clearance.Left)
                v = lineFloatRightMax;
            if (clearance != Clearance.Right)
                v = Math.Max(v, lineFloatLeftMax);
            return v > _lineLocationSize.Top;
        }

        /// <summary>
        /// Establishes new size for given <see cref="LineBox"/> and returns new wrapping <see cref="LineBox"/>.
        /// </summary>
        /// <param name="lineBox"><see cref="LineBox"/> which will be updated to have new height.</param>
        /// <param name="box">Next <see cref="LayoutBox2"/> which is forced to wrap <see cref="LineBox"/>, which will be returned.</param>
        /// <param name="size">New size to the <see cref="LineBox"/> <paramref name="lineBox"/>.</param>
        /// <returns>New <see cref="LineBox"/> to wrap the <paramref name="box"/>.</returns>
        public LineBox ResizeLineBox(LineBox lineBox, LayoutBox2 box, SizeF size)
        {
            // The replacement line is requested for the next box, which reruns the height and
            // position calculation, and the old line's boxes are then added to it in their order.
            var prevSize = lineBox.Size;
            _lineBox = RequestLineBox(box, lineBox.ExtraSpacing);
            _lineBox.PseudoState = lineBox.PseudoState;
            foreach (var placedBox in lineBox.Boxes)
            {
                _lineBox.AddBox(placedBox);
            }
            // Floats at or below the old bottom edge (the new top plus the old height) move by the
            // height change; for example, an old height of 20 and a new height of 28 move them 8
            // down, and a smaller new height moves them up.
            var diff = _lineLocationSize.Height - prevSize.Height;
            var curPos = _lineLocationSize.Y + prevSize.Height;
            foreach (var floatBox in _floats)
            {
                if (floatBox.Location.Y >= curPos)
                {
                    floatBox.Location = new PointF(floatBox.Location.X, floatBox.Location.Y + diff);
                }
            }
            // Only the width of size is applied, because the height comes from RequestLineBox;
            // both the line box and the shared rectangle receive it, so later float placement sees
            // the same width.
            if (size.Width != _lineLocationSize.Width)
            {
                _lineBox.SetAreaWidth(size.Width);
                _lineLocationSize.Width = size.Width;
            } 
            return _lineBox;
        }

        /// <summary>
        /// Commit <see cref="LineBox"/> taking all values acceptable and store it.
        /// </summary>
        /// <param name="lineBox"><see cref="LineBox"/> to commit.</param>
        public void CommitLineBox(LineBox lineBox)
        {
            // If the committed line's bottom differs from the requested rectangle's bottom, floats
            // that start at or below the old bottom are shifted by the difference so they keep
            // their distance from the line.
            if (lineBox.Location.Y + lineBox.Size.Height != _lineLocationSize.Bottom)
            {
                var diff = (lineBox.Location.Y + lineBox.Size.Height) - _lineLocationSize.Bottom;
                foreach (var floatBox in _floats)
                {
                    if (floatBox.Location.Y >= _lineLocationSize.Bottom)
                    {
                        floatBox.Location = new PointF(floatBox.Location.X, floatBox.Location.Y + diff);
                    }
                }
            }

            // Boxes are reordered by nesting level before the line is stored, so the line in Lines
            // already has its final order and X positions.
            var depth = GetMaxFloatLevel(lineBox);
            ArrangeBoxLevels(lineBox, depth);
            Lines.Add(lineBox);
        }

        /// <summary>
        /// Returns the highest ChildIndex on the line, or 0 for an empty line or a line whose boxes
        /// all have ChildIndex 0 or less.
        /// </summary>
        internal static int GetMaxFloatLevel(LineBox line)
        {
            var result = 0;
            foreach (var box in line.Boxes)
            {
                if (box.ChildIndex > result)
                    result = box.ChildIndex;
            }

            return result;
        }

        /// <summary>
        /// Works from depth down to 1: at each level, every maximal run of adjacent boxes whose
        /// ChildIndex is at least that level is reversed. Example with indexes A0, B1, C1, D2: at
        /// level 2 only D forms a run, so the order stays; at level 1 the run B, C, D becomes D, C,
        /// B. A depth of 0 or less does nothing.
        /// </summary>
        internal static void ArrangeBoxLevels(LineBox line, int depth)
        {
            if (depth <= 0)
                return;
            var start = NotSet;
            var length = 0;
            for (var i = 0; line.Boxes.Count > i; i++)
            {
                // A box at or above the level extends the current run, and start records the index
                // where the run began.
                if (line.Boxes[i].ChildIndex >= depth)
                {
                    if (length == 0)
                        start = i;
                    length++;
                    continue;
                }

                // A lower box ends the run, which is reversed before scanning continues.
                if (length > 0)
                {
                    Reverse(line, start, length);
                    start = NotSet;
                    length = 0;
                }
            }
            // A run that reaches the end of the line is reversed here, because no lower box closed
            // it.
            if (length > 0)
            {
                Reverse(line, start, length);
            }
            ArrangeBoxLevels(line, depth - 1);
        }

        /// <summary>
        /// Reverses boxes start to start+length-1 in place by moving the last box of the range to
        /// position i on each pass; for example, a, b, c becomes c, a, b and then c, b, a. Moved
        /// boxes are laid out left to right from the first box's old X, each at the previous box's
        /// right edge, and their IsVisible flag is flipped. The method returns as soon as the box
        /// to move is a block, leaving the rest of the range as it is.
        /// </summary>
        private static void Reverse(LineBox line, int start, int length)
        {
            var posX = line.Boxes[start].Location.X;

            for (var i = start; i < start + length; i++)
            {
                var box = line.Boxes[start + length - 1];
                if(box.DisplayType == BoxType.Block)
                    return;
                box.IsVisible = !box.IsVisible;
                line.Boxes.RemoveAt(start + length - 1);
                line.Boxes.Insert(i, box);
                box.Location = new PointF(posX, box.Location.Y);
                posX += box.Size.Width;
            }
        }

        /// <summary>
        /// Establish <see cref="LayoutBox2"/> float layout, shifting other boxes if necessary. 
        /// </summary>
        /// <param name="box">Float <see cref="LayoutBox2"/>, to add to layout.</param>
        public void EstablishFloatBox(LayoutBox2 box)
        {
            // The float starts at (0,0) with its own size; a box whose FloatSide is neither Left
            // nor Right keeps that location but is still added to the floats.
            var rect = RectangleF.Empty;
            rect.Size = box.Size;
            switch (box.FloatSide)
            {
                case FloatLocation.Left:
                {
                    // Candidate tops are tried in this order: the left start offset, the left end
                    // offset, the right start offset at the line top, the right start offset after
                    // the line, and the right end offset. The first candidate where the float's
                    // right edge stays within the line end is used, and the last one is used
                    // without a check.
                    rect.Y = GetLeftStartOffset();
                    rect.X = GetLineStart(rect.Y, rect.Bottom, box);
                    if (GetLineEnd(rect.Y, rect.Bottom, box) < rect.Right)
                    {
                        rect.Y = GetLeftEndOffset();
                        rect.X = GetLineStart(rect.Y, rect.Bottom, box);
                        if (GetLineEnd(rect.Y, rect.Bottom, box) < rect.Right)
                        {
                            rect.Y = GetRightStartOffset(false);
                            rect.X = GetLineStart(rect.Y, rect.Bottom, box);
                            if (GetLineEnd(rect.Y, rect.Bottom, box) < rect.Right)
                            {
                                rect.Y = GetRightStartOffset(true);
                                rect.X = GetLineStart(rect.Y, rect.Bottom, box);
                                if (GetLineEnd(rect.Y, rect.Bottom, box) < rect.Right)
                                {
                                    rect.Y = GetRightEndOffset();
                                    rect.X = GetLineStart(rect.Y, rect.Bottom, box);
                                }
                            }
                        }
                    }
                    break;
                }
                case FloatLocation.Right:
                {
                    var lineEnd = 0f;
                    // Placement begins at the current line's top, clear of right floats above it,
                    // with the float's right edge at the line end.
                    rect.Y = GetRightStartOffset(false);
                    rect.X = GetLineEnd(rect.Y, rect.Bottom, box) - rect.Width;
                    lineEnd = GetLineStart(rect.Y, rect.Bottom, box);
                    // When a pending line overlaps the float, the line's measured content decides:
                    // if the content reaches past the float's left edge, the float moves down;
                    // otherwise the line is narrowed.
                    if (_lineBox != null)
                    {
                        if (!RectangleF.Intersect(_lineLocationSize, rect).IsEmpty)
                        {
                            var sizeLeft = _lineBox.Measure(MaxSize);
                            if (_lineBox.Location.X + sizeLeft.Width > rect.X)
                            {
                                // Tries below the current line, then below all right floats, then
                                // below all left floats, moving on while the line start lies to
                                // the right of the float's left edge.
                                rect.Y = GetRightStartOffset(true);
                                rect.X = GetLineEnd(rect.Y, rect.Bottom, box) - rect.Width;
                                lineEnd = GetLineStart(rect.Y, rect.Bottom, box);
                                if (lineEnd > rect.Left)
                                {
                                    rect.Y = GetRightEndOffset();
                                    rect.X = GetLineEnd(rect.Y, rect.Bottom, box) - rect.Width;
                                    lineEnd = GetLineStart(rect.Y, rect.Bottom, box);
                                    if (lineEnd > rect.Left)
                                    {
                                        rect.Y = GetLeftEndOffset();
                                        rect.X = GetLineEnd(rect.Y, rect.Bottom, box) - rect.Width;
                                    }
                                }
                            }
                            else
                            {
                                // Cuts the line so it ends at the float's left edge: a line at X
                                // 10 with width 190 and a float at X 150 gets width 190 - (200 -
                                // 150) = 140.
                                _lineBox.SetAreaWidth(_lineBox.Size.Width - ((_lineBox.Location.X + _lineBox.Size.Width) - rect.X));
                            }
                        }
                    }
                    else if (lineEnd > rect.Left)
                    {
                        rect.Y = GetRightEndOffset();
                        rect.X = GetLineEnd(rect.Y, rect.Bottom, box) - rect.Width;
                        lineEnd = GetLineStart(rect.Y, rect.Bottom, box);
                        if (lineEnd > rect.Left)
                        {
                            rect.Y = GetLeftStartOffset();
                            rect.X = GetLineEnd(rect.Y, rect.Bottom, box) - rect.Width;
                            lineEnd = GetLineStart(rect.Y, rect.Bottom, box);
                            if (lineEnd > rect.Left)
                            {
                                rect.Y = GetLeftEndOffset();
                                rect.X = GetLineEnd(rect.Y, rect.Bottom, box) - rect.Width;
                            }
                        }
                    }
                    break;
                }
            }
            // The float's location is in this layout's coordinates; later GetLineStart and
            // GetLineEnd calls read it from the floats list.
            box.Location = rect.Location;
            _floats.Add(box);
        }
        /// <summary>
        /// Establish <see cref="LayoutBox2"/> relative layout.
        /// </summary>
        /// <param name="box">Relative <see cref="LayoutBox2"/>, to add to layout.</param>
        public void EstablishPositionedBox(LayoutBox2 box)
        {
            // The box's location is left unchanged; within this class it only affects CalcSize.
            _positionedBoxes.Add(box);
        }

        /// <summary>
        /// Gets positioned boxes of the layout.
        /// </summary>
        public IList<LayoutBox2> PositionedBoxes => _positionedBoxes;

        /// <summary>
        /// Gets or sets max <see cref="SizeF"/> allowed for establishment.
        /// </summary>
        public SizeF MaxSize
        {
            // SizeF.IsEmpty is true only when both width and height are zero, so an own size with
            // one zero side still counts. Only widths are compared, and the parent's whole size is
            // returned when its width is smaller.
            get
            {
                if (!_maxSize.IsEmpty)
                {
                    if (Parent.MaxSize.Width < _maxSize.Width)
                    {
                        return Parent.MaxSize;
                    }
                    return _maxSize;
                }
                return Parent.MaxSize;
            }
            set
            {
                // A value wider than the parent's MaxSize is dropped without error, and the
                // previous size is kept.
                if (Parent.MaxSize.Width < value.Width)
                {
                    return;
                }
                _maxSize = value;
            }
        }

        /// <summary>
        /// Calculate resulting layout size. This size includes left top and right bottom offsets.
        /// </summary>
        /// <param name="contentWidth">Width of the content, or -1 if it is not set.</param>
        /// <param name="contentHeight">Height of the content, or -1 if it is not set.</param>
        /// <returns>Resulting layout size.</returns>
        public SizeF CalcSize(float contentWidth, float contentHeight)
        {
            // The height begins with the top and bottom offsets and adds each line's height; the
            // width is the furthest right edge of any box on a line.
            var calcHeight = _leftTopOffset.Height + _rightBottomOffset.Height;
            float calcWidth = 0;
            foreach (var line in Lines)
            {
                var lineHeight = line.Size.Height;
                foreach (var box in line.Boxes)
                {
                    calcWidth = Math.Max(box.Location.X + box.Size.Width, calcWidth);
                    // Without a content height, a box taller than its line raises that line's
                    // share of the height.
                    if (contentHeight == NotSet)
                        lineHeight = Math.Max(box.Size.Height, lineHeight);
                }
                calcHeight += lineHeight;
            }
            // Floats and positioned boxes can only enlarge the size; left floats never widen it,
            // while right floats and positioned boxes can.
            foreach (var box in Floats)
            {
                calcHeight = Math.Max(calcHeight, box.Location.Y + box.Size.Height);
                if (box.FloatSide == FloatLocation.Right)
                    calcWidth = Math.Max(box.Location.X + box.Size.Width, calcWidth);
            }

            foreach (var box in PositionedBoxes)
            {
                calcHeight = Math.Max(calcHeight, box.Location.Y + box.Size.Height);
                calcWidth = Math.Max(box.Location.X + box.Size.Width, calcWidth);
            }

            if (contentWidth != NotSet)
                calcWidth = _leftTopOffset.Width + contentWidth;
            if (contentHeight != NotSet)
                calcHeight = Math.Max(calcHeight, _leftTopOffset.Height + contentHeight + _rightBottomOffset.Height);

            // The right offset is added whether or not a content width was given.
            calcWidth += _rightBottomOffset.Width;

            return new SizeF(calcWidth, calcHeight);
        }

        /// <summary>
        /// Gets parent of <see cref="FlowLayout"/>.
        /// </summary>
        public ILayoutBox Parent => _parent;

        /// <summary>
        /// Returns the top for a new line: the bottom of the last committed line, or the top offset
        /// if there is none, pushed down by the clearance. If the needed width does not fit there,
        /// the left and right end offsets are tried, and the smaller one that fits is preferred;
        /// when neither fits, the start found so far is returned.
        /// </summary>
        private float CalculateLocationY(float lineMaxWidthNeeded, float lineHeightNeeded, Clearance propertyClear, LayoutBox2 box)
        {
            var start = this._leftTopOffset.Height;
            foreach (var line in this.Lines)
            {
                start = line.Location.Y + line.Size.Height;
            }

            // Left waits for left floats, Right for right floats, and any value other than None
            // for both; these end offsets also include the pending line's bottom.
            switch (propertyClear)
            {
                case Clearance.None:
                    break;
                case Clearance.Left:
                    start = Math.Max(start, GetLeftEndOffset());
                    break;
                case Clearance.Right:
                    start = Math.Max(start, GetRightEndOffset());
                    break;
                default:
                    start = Math.Max(start, GetRightEndOffset());
                    start = Math.Max(start, GetLeftEndOffset());
                    break;
            }
            // Example: start 0, left floats ending at 40 and right floats ending at 60, with the
            // line not fitting at 0 but fitting at both offsets: 40 is returned, because 60 is not
            // below 40.
            if (GetLineEnd(start, start + lineHeightNeeded, box) < GetLineStart(start, start + lineHeightNeeded, box) + lineMaxWidthNeeded)
            {
                var endOffset = GetLeftEndOffset();
                var startOffset = GetRightEndOffset();
                if (GetLineEnd(endOffset, endOffset + lineHeightNeeded, box) > GetLineStart(endOffset, endOffset + lineHeightNeeded, box) + lineMaxWidthNeeded)
                {
                    if (startOffset < endOffset && GetLineEnd(startOffset, startOffset + lineHeightNeeded, box) > GetLineStart(startOffset, startOffset + lineHeightNeeded, box) + lineMaxWidthNeeded)
                    {
                        return startOffset;
                    }
                  
                    return endOffset;
                }
                if (GetLineEnd(startOffset, startOffset + lineHeightNeeded, box) > GetLineStart(startOffset, startOffset + lineHeightNeeded, box) + lineMaxWidthNeeded)
                {
                    if (startOffset > endOffset && GetLineEnd(endOffset, endOffset + lineHeightNeeded, box) > GetLineStart(endOffset, endOffset + lineHeightNeeded, box) + lineMaxWidthNeeded)
                    {
                        return endOffset;                        
                    }

                    return startOffset;
                }
            }
            return start;
        }

        /// <summary>
        /// Returns the lowest bottom of all left floats, but never less than the top offset or the
        /// pending line's bottom.
        /// </summary>
        private float GetLeftEndOffset()
        {
            var result = this._leftTopOffset.Height;
            if (_lineLocationSize.Bottom > result)
                result = _lineLocationSize.Bottom;
            foreach (var item in _floats)
            {
                if (item.FloatSide == FloatLocation.Left)
                {
                    result = Math.Max(result, item.Location.Y + item.Size.Height);
                }
            }

            return result;
        }

        /// <summary>
        /// Same as GetLeftEndOffset, applied to right floats.
        /// </summary>
        private float GetRightEndOffset()
        {
            var result = this._leftTopOffset.Height;
            if (_lineLocationSize.Bottom > result)
                result = _lineLocationSize.Bottom;
            foreach (var item in _floats)
            {
                if (item.FloatSide == FloatLocation.Right)
                {
                    result = Math.Max(result, item.Location.Y + item.Size.Height);
                }
            }
            return result;
        }

        /// <summary>
        /// Like GetLeftEndOffset, except that a left float starting at or below the pending line's
        /// bottom counts only with its top, so the result can be where such a float begins.
        /// </summary>
        private float GetLeftStartOffset()
        {
            var result = this._leftTopOffset.Height;
            if (_lineLocationSize.Bottom > result)
                result = _lineLocationSize.Bottom;
            foreach (var item in _floats)
            {
                if (item.FloatSide == FloatLocation.Left)
                {
                    if (item.Location.Y < _lineLocationSize.Bottom)
                    {
                        result = Math.Max(result, item.Location.Y + item.Size.Height);
                    }
                    else
                    {
                        result = Math.Max(result, item.Location.Y);
                    }

                }
            }
            return result;
        }
        /// <summary>
        /// Like GetLeftStartOffset but without the pending line's bottom as a floor, so the result
        /// reflects only the floats; RequestFloatClearance compares it with the line top.
        /// </summary>
        private float GetLeftFloatOffset()
        {
            var result = this._leftTopOffset.Height;
            foreach (var item in _floats)
            {
                if (item.FloatSide == FloatLocation.Left)
                {
                    if (item.Location.Y < _lineLocationSize.Bottom)
                    {
                        result = Math.Max(result, item.Location.Y + item.Size.Height);
                    }
                    else
                    {
                        result = Math.Max(result, item.Location.Y);
                    }

                }
            }
            return result;
        }
        /// <summary>
        /// Right-float counterpart of GetLeftFloatOffset.
        /// </summary>
        private float GetRightFloatOffset()
        {
            var result = this._leftTopOffset.Height;
            foreach (var item in _floats)
            {
                if (item.FloatSide == FloatLocation.Right)
                {
                    if (item.Location.Y < _lineLocationSize.Bottom)
                    {
                        result = Math.Max(result, item.Location.Y + item.Size.Height);
                    }
                    else
                    {
                        result = Math.Max(result, item.Location.Y);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// The floor is the pending line's top, or its bottom when afterLine is true; right floats
        /// starting above that floor count with their bottom, and the others count with their top.
        /// </summary>
        private float GetRightStartOffset(bool afterLine)
        {
            var result = this._leftTopOffset.Height;
            if (!afterLine)
                result = Math.Max(result, _lineLocationSize.Top);
            else
                result = Math.Max(result, _lineLocationSize.Bottom);
            foreach (var item in _floats)
            {
                if (item.FloatSide == FloatLocation.Right)
                {
                    if (!afterLine)
                    {
                        if (item.Location.Y < _lineLocationSize.Top)
                        {
                            result = Math.Max(result, item.Location.Y + item.Size.Height);
                        }
                        else
                        {
                            result = Math.Max(result, item.Location.Y);
                        }
                    }
                    else
                    {
                        if (item.Location.Y < _lineLocationSize.Bottom)
                        {
                            result = Math.Max(result, item.Location.Y + item.Size.Height);
                        }
                        else
                        {
                            result = Math.Max(result, item.Location.Y);
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Gets the end point of the line area. 
        /// </summary>
        /// <param name="start">Start point of line.</param>
        /// <param name="end">End point of line.</param>
        /// <param name="parentBox">Currently processed box. It is used to get more detailed information about absolute positioning.</param>
        /// <returns>Resulting float point. </returns>
        private float GetLineEnd(float start, float end, LayoutBox2 parentBox)
        {
            // Starts from the layout's right edge; a non-floating block whose container is this
            // layout's parent returns that edge at once, ignoring floats.
            var isBlock = parentBox.DisplayType == BoxType.Block;
            var result = this.MaxSize.Width - _rightBottomOffset.Width;
            var tmpParent = _parent as ILineLayout;
            if (isBlock && parentBox.FloatSide == FloatLocation.None)
            {
                if (parentBox.Container == tmpParent)
                    return result;
            }

            // Walks up through ILineLayout ancestors so that floats of enclosing layouts also
            // limit the line; positionOffset maps their coordinates into the current frame.
            var positionOffset = PointF.Empty;
            while (tmpParent != null && tmpParent.Floats != null)
            {
                foreach (LayoutBox2 item in tmpParent.Floats)
                {
                    if (item.FloatSide == FloatLocation.Right)
                    {
                        // A right float limits the line when it spans start (its top is not
                        // greater than start and its bottom is above it, using FloatComparer) or
                        // reaches end (its top is above end and its bottom is at or past it); the
                        // line then ends at the float's left edge.
                        if (!FloatComparer.IsGreater(item.Location.Y - positionOffset.Y, start) && FloatComparer.IsGreater(item.Location.Y - positionOffset.Y + item.Size.Height, start))
                        {
                            result = Math.Min(item.Location.X - positionOffset.X, result);
                        }
                        else if (item.Location.Y - positionOffset.Y < end && item.Location.Y - positionOffset.Y + item.Size.Height >= end)
                        {
                            result = Math.Min(item.Location.X - positionOffset.X, result);
                        }
                    }
                }

                // start and end move into the ancestor's frame by adding its Y; the cast requires
                // every ILineLayout ancestor reached here to be a LayoutBox2.
                start += ((LayoutBox2)tmpParent).Location.Y;
                end += ((LayoutBox2)tmpParent).Location.Y;
                parentBox = parentBox.Container as LayoutBox2;
                // Climbing stops at a missing or floating container, and also after one pass when
                // the original box was a block.
                if (parentBox == null || parentBox.FloatSide != FloatLocation.None)
                    isBlock = true;
                if (isBlock)
                    tmpParent = null;
                else
                    tmpParent = tmpParent.Parent as ILineLayout;
                // When the box's container is not the next ancestor, that ancestor's top-left
                // offset is subtracted from float positions; otherwise the previous offset is
                // kept.
                if (tmpParent != null && parentBox.Container != tmpParent)
                {
                    positionOffset = tmpParent.TopLeftOffset.ToPointF();
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the start point of the line area. 
        /// </summary>
        /// <param name="start">Start point of line.</param>
        /// <param name="end">End point of line.</param>
        /// <param name="parentBox">Currently processed box. It is used to get more detailed information about absolute positioning.</param>
        /// <returns>Resulting float point. </returns>
        private float GetLineStart(float start, float end, LayoutBox2 parentBox)
        {
            // Mirrors GetLineEnd for left floats: the result starts at the left offset and grows
            // to the right edge of any left float that covers start or end. Example: with a left
            // offset below 50, a left float at X 0 with width 50 spanning Y 0 to 30 gives 50 for a
            // line from 10 to 25, and gives the left offset for a line starting at 35.
            var isBlock = parentBox.DisplayType == BoxType.Block;

            var result = this._leftTopOffset.Width;
            var tmpParent = _parent as ILineLayout;
            if (isBlock && parentBox.FloatSide == FloatLocation.None)
            {
                if (parentBox.Container == tmpParent)
                    return result;
            }

            var positionOffset = PointF.Empty;
            while (tmpParent != null && tmpParent.Floats != null)
            {
                foreach (LayoutBox2 item in tmpParent.Floats)
                {
                    if (item.FloatSide == FloatLocation.Left)
                    {
                        if (item.Location.Y - positionOffset.Y < start && FloatComparer.IsGreater(item.Location.Y - positionOffset.Y + item.Size.Height, start))
                        {
                            result = Math.Max(item.Location.X - positionOffset.X + item.Size.Width, result);
                        }
                        else if (item.Location.Y - positionOffset.Y < end && item.Location.Y - positionOffset.Y + item.Size.Height >= end)
                        {
                            result = Math.Max(item.Location.X - positionOffset.X + item.Size.Width, result);
                        }
                    }
                }

                start += ((LayoutBox2)tmpParent).Location.Y;
                end += ((LayoutBox2)tmpParent).Location.Y;
                parentBox = parentBox.Container as LayoutBox2;
                if (parentBox == null || parentBox.FloatSide != FloatLocation.None)
                    isBlock = true;
                if (isBlock)
                    tmpParent = null;
                else
                    tmpParent = tmpParent.Parent as ILineLayout;
                // Unlike GetLineEnd, the offset is reset to empty when the container is the next
                // ancestor.
                if (tmpParent != null)
                    if (parentBox.Container != tmpParent)
                    {
                        positionOffset = tmpParent.TopLeftOffset.ToPointF();
                    }
                    else
                    {
                        positionOffset = PointF.Empty;
                    }
            }

            return result;
        }

        /// <summary>
        /// Gets the committed lines of the layout.
        /// </summary>
        public IList<LineBox> Lines => _lines;

        /// <summary>
        /// Gets the float boxes of the layout.
        /// </summary>
        public IList<LayoutBox2> Floats => _floats;

        /// <summary>
        /// Clears all placed content, so the layout can be filled again with the same parent,
        /// offsets and size cap.
        /// </summary>
        public void Reset()
        {
            ResetLines();
            Floats.Clear();
            PositionedBoxes.Clear();
        }

        /// <summary>
        /// Clears committed lines and the pending line; floats and positioned boxes stay, and with
        /// the pending rectangle empty the offset helpers fall back to the top offset and the float
        /// edges.
        /// </summary>
        public void ResetLines()
        {
            Lines.Clear();
            _lineBox = null;
            _lineLocationSize = RectangleF.Empty;
        }

        #endregion
    }
}
