/*
 * Lays out the lines, floats and positioned boxes of one block container and reports the space
 * they take. A caller asks RequestLineBox for a line rectangle. That rectangle sits below the
 * committed lines and is narrowed by the floats of this context and of enclosing ones. The caller
 * may grow the line with ResizeLineBox, then hands it to CommitLineBox, which shifts later floats
 * by any change in height and reorders boxes by layer before storing the line. EstablishFloatBox
 * places each float against the open line and earlier floats, and CalcSize folds lines, floats and
 * positioned boxes into one content size. The open line, its reserved rectangle and the three
 * lists are shared state that Reset or ResetLines clear before reuse.
 */
using GrapeCity.ActiveReports.FormattedText.Layout;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class BlockLayoutContext
    {
        /// <summary>
        /// Sentinel meaning "auto" for CalcSize's width and height arguments, and "no open run"
        /// inside ReorderBoxesByLevel.
        /// </summary>
        private const int NotSet = -1;

        /// <summary>
        /// _minSize acts as the inset where content starts (Width is the left edge, Height the
        /// top), while _borderSize is taken off the right boundary and added to the far edges in
        /// CalcSize.
        /// </summary>
        private SizeF _minSize;
        private SizeF _maxSize;
        private SizeF _borderSize;
        /// <summary>
        /// Reserved area of the line most recently requested; float placement and the max-Y helpers
        /// measure against it until the next request or ResetLines.
        /// </summary>
        private RectangleF _currentLineRectangle;
        /// <summary>
        /// When the parent is an ILineLayoutContext, its floats are the ones GetLeftOffset and
        /// GetRightOffset avoid; its MaxSize also caps this context's MaxSize.
        /// </summary>
        private ILayoutBox _parent;
        private LineBox _lineBox;
        private readonly RenderContext _context;
        private IList<LineBox> _lineList = new List<LineBox>();
        private IList<LayoutBox2> _floatList = new List<LayoutBox2>();
        private IList<LayoutBox2> _positionedBoxList = new List<LayoutBox2>();

        public BlockLayoutContext(ILayoutBox parent, SizeF maxSize, SizeF minSize, SizeF borderSize, RenderContext context)
        {
            _parent = parent;
            _minSize = minSize;
            _maxSize = maxSize;
            _borderSize = borderSize;
            _context = context;
        }

        /// <summary>
        /// Replaces the insets without moving lines or floats already placed, so only later offsets
        /// use the new values.
        /// </summary>
        internal void SetPadding(SizeF minSize, SizeF borderSize)
        {
            _minSize = minSize;
            _borderSize = borderSize;
        }

        // Gets a line box that will fit in float regions
        public LineBox RequestLineBox(LayoutBox2 childBox, float leftOffset)
        {
            // Height starts from the style's line height truncated to a whole number, so 14.7
            // becomes 14.
            float height = (int)LineBox.DetermineLineHeight(childBox.ComputedStyle(),childBox.Content?.Element,childBox.PseudoContext);
            var requestedHeight = childBox.ComputedStyle().GetPropertyCssValue("height");
            // A taller child height wins unless the child is an inline with a fixed,
            // non-percentage height; TableBox and BlockBox children always use their own height.
            if (childBox.BoxType != BoxType.Inline ||
                ((CssNumericValue)requestedHeight).PrimitiveType == CssPrimitiveType.Percentage ||
                "auto".Equals(requestedHeight.CssText, StringComparison.InvariantCultureIgnoreCase) ||
                _ignoreFixedSizeBox.Contains(childBox.GetType()))
            {
                if (childBox.Size.Height > height)
                {
                    height = childBox.Size.Height;
                }
            }
            // The vertical search asks for the child's minimum width plus leftOffset, so the line
            // drops below floats until that much width is free.
            var top = GetTopOffset(childBox.MinimumWidth + leftOffset, height, childBox.Clearance, childBox);
            var isBlock = true;
            // isBlock here holds the parent's visibility, not a box type; a parent that is not a
            // LayoutBox2 counts as visible.
            if (Parent != null && Parent is LayoutBox2)
                isBlock = ((LayoutBox2)Parent).IsVisible;
            if (isBlock)
            {
                // For a visible parent, leftOffset moves the line start right: a free band from 20
                // to 300 with leftOffset 10 gives X 30 and width 270.
                var rect = new PointF(GetLeftOffset(top, top + height, childBox) + leftOffset, top);
                var size = new SizeF(GetRightOffset(top, top + height, childBox) - rect.X, height);

                // If the indent leaves no width, the line is computed again without it.
                if (size.Width <= 0 && leftOffset > 0)
                {
                    rect = new PointF(GetLeftOffset(top, top + height, childBox), top);
                    size = new SizeF(GetRightOffset(top, top + height, childBox) - rect.X, height);
                }

                _currentLineRectangle = new RectangleF(rect, size);
                _lineBox = new LineBox(new RectangleF(rect, size), Parent, childBox, _context);
            }
            else
            {
                // For a hidden parent, the line starts at the band's left edge and leftOffset
                // comes off the right end instead: band 20 to 300 with offset 10 gives X 20 and
                // width 270.
                var rect = new PointF(GetLeftOffset(top, top + height, childBox), top);
                var size = new SizeF(GetRightOffset(top, top + height, childBox) - leftOffset - rect.X, height);

                if (size.Width <= 0 && leftOffset > 0)
                {
                    rect = new PointF(GetLeftOffset(top, top + height, childBox), top);
                    size = new SizeF(GetRightOffset(top, top + height, childBox) - rect.X, height);
                }

                _currentLineRectangle = new RectangleF(rect, size);
                _lineBox = new LineBox(new RectangleF(rect, size), Parent, childBox, _context);
            }

            // Keeping leftOffset on the line lets ResizeLineBox request the same indent again.
            _lineBox.ExtraLeading = leftOffset;

            return _lineBox;
        }

        // Attempts to find a place for a line box considering floats
        public bool RequestFloatClearance(Clearance clear)
        {
            // For left floats, a float that begins above the open line's bottom counts by its
            // bottom and any other by its top; the right-side value follows the same rule for
            // right floats.
            float maxYLeft = GetMaxYOfLine();
            float maxYRight = GetMaxYOfLineRight();

            float newTop = 0;

            // Clearance.Left ignores the right floats and Clearance.Right ignores the left ones;
            // any other value takes the larger of the two.
            if (clear != Clearance.Left)
            {
                newTop = maxYRight;
            }

            if (clear != Clearance.Right)
            {
                newTop = Math.Max(newTop, maxYLeft);
            }

            // True means clearing would push the line below its current top; for example, a left
            // float ending at 80 against a line top of 50 gives true for Clearance.Left.
            return newTop > _currentLineRectangle.Top;
        }

        // Resize Line Box
        public LineBox ResizeLineBox(LineBox lineBox, LayoutBox2 childBox, SizeF newLineSize)
        {
            // The old size is read first because RequestLineBox replaces the reserved rectangle.
            SizeF lineSize = lineBox.Size;
            // A fresh line is requested at the place RequestLineBox finds now, and the old line's
            // boxes are carried over in the same order.
            _lineBox = RequestLineBox(childBox, lineBox.ExtraLeading);
            _lineBox.PseudoContext = lineBox.PseudoContext;
            foreach (var box in lineBox.Boxes)
            {
                _lineBox.AddBox(box);
            }

            // Floats starting at or below the old line's bottom move down by the growth in height;
            // an old height of 14 and a new one of 20 move them by 6.
            var heightDiff = _currentLineRectangle.Height - lineSize.Height;
            var lineBottom = _currentLineRectangle.Y + lineSize.Height;

            foreach (var floatBox in _floatList)
            {
                if (floatBox.Location.Y >= lineBottom)
                    floatBox.Location = new PointF(floatBox.Location.X, floatBox.Location.Y + heightDiff);
            }

            // A requested width that differs from the line area overrides both the line box and
            // the reserved rectangle.
            if (newLineSize.Width != _currentLineRectangle.Width)
            {
                _lineBox.SetWidth(newLineSize.Width);
                _currentLineRectangle = new RectangleF(_currentLineRectangle.X,
                    _currentLineRectangle.Y,
                    newLineSize.Width,
                    _currentLineRectangle.Height);
            }

            return _lineBox;
        }

        // Commit the _lineBox
        public void CommitLineBox(LineBox lineBox)
        {
            // The committed line can end at a different height than its reserved area, so floats
            // at or below the reserved bottom follow the real bottom; a reserved bottom of 40 and
            // a line bottom of 46 move floats at Y 40 or more down by 6.
            if (lineBox.Location.Y + lineBox.Size.Height != _currentLineRectangle.Bottom)
            {
                // need to shift the float boxes down
                var delta = lineBox.Location.Y + lineBox.Size.Height - _currentLineRectangle.Bottom;

                foreach (LayoutBox2 floatBox in _floatList)
                {
                    if (floatBox.Location.Y >= _currentLineRectangle.Bottom)
                        floatBox.Location = new PointF(floatBox.Location.X, floatBox.Location.Y + delta);
                }
            }

            // Boxes are reordered by layer before the line is stored, so CalcSize and later
            // readers see the final order.
            var depth = GetMaxBoxLevel(lineBox);
            ReorderBoxesByLevel(lineBox, depth);
            _lineList.Add(lineBox);
        }
        /// <summary>
        /// Returns the highest Layer among the line's boxes, or 0 when the line is empty or all its
        /// layers are 0 or below.
        /// </summary>
        internal static int GetMaxBoxLevel(LineBox lineBox)
        {
            var depth = 0;
            foreach (LayoutBox2 box in lineBox.Boxes)
            {
                if (box.Layer > depth)
                {
                    depth = box.Layer;
                }
            }

            return depth;
        }
        /// <summary>
        /// Works from the deepest layer down to 1. At each depth, every maximal run of boxes whose
        /// Layer is at least that depth goes to OrderRange, and then the next lower depth is
        /// processed. For example, with no inline boxes, layers [0,2,2,1] first reverse positions
        /// 1–2, and then depth 1 reverses positions 1–3. A depth of 0 or less ends the recursion.
        /// </summary>
        internal static void ReorderBoxesByLevel(LineBox lineBox, int currentDepth)
        {
            if (currentDepth <= 0)
            {
                return;
            }

            var start = NotSet;
            var count = 0;

            for (var i = 0; lineBox.Boxes.Count > i; i++)
            {
                if (lineBox.Boxes[i].Layer >= currentDepth)
                {
                    if (count == 0)
                    {
                        start = i;
                    }

                    count++;
                }
                else if (count > 0)
                {
                    // A run closes at the first lower-layer box; a run that reaches the end of the
                    // line is handled after the loop.
                    OrderRange(lineBox, start, count);

                    start = NotSet;
                    count = 0;
                }
            }

            if (count > 0)
            {
                OrderRange(lineBox, start, count);
            }

            ReorderBoxesByLevel(lineBox, currentDepth - 1);
        }

        /// <summary>
        /// Reverses the run in place by moving its last box to position i for each i, and lays the
        /// boxes out side by side from the X of the run's first box. When the box about to be moved
        /// is inline, the method returns, and boxes already moved keep their new order.
        /// </summary>
        private static void OrderRange(LineBox lineBox, int start, int count)
        {
            var location = lineBox.Boxes[start].Location.X;
            LayoutBox2 box;

            for (var i = start; i < start + count; i++)
            {
                box = lineBox.Boxes[start + count - 1];
                //Inlines or text boxes can not be moved yet (couldn't get it to work properly then)
                if (box.BoxType == BoxType.Inline)
                {
                    return;
                }
                box.IsVisible = !box.IsVisible;
                lineBox.Boxes.RemoveAt(start + count - 1);
                lineBox.Boxes.Insert(i, box);

                // Each moved box takes the running X, which then advances by its width, so the
                // reversed run covers the same span.
                box.Location = new PointF(location, box.Location.Y);
                location += box.Size.Width;
            }
        }

        // Establishes a float box
        public void EstablishFloatBox(LayoutBox2 floatBox)
        {
            // The float's size is fixed; only its position is searched.
            RectangleF r = RectangleF.Empty;
            r.Size = floatBox.Size;

            switch (floatBox.FloatLocation)
            {
                // A left float tries lower Y candidates in turn and keeps the first where the
                // right boundary does not cut its right edge. The order is: below the open line
                // and left floats, below left-float bottoms, below right floats measured from the
                // line's top, then from its bottom. The last candidate, the lowest right-float
                // bottom, is taken without a check.
                case FloatLocation.Left:
                    r.Y = GetMaxYOfBothFloat();
                    r.X = GetLeftOffset(r.Y, r.Bottom, floatBox);

                    if (GetRightOffset(r.Y, r.Bottom, floatBox) < r.Right)
                    {
                        r.Y = GetMaxYOfLeftFloat();
                        r.X = GetLeftOffset(r.Y, r.Bottom, floatBox);

                        if (GetRightOffset(r.Y, r.Bottom, floatBox) < r.Right)
                        {
                            r.Y = GetMaxYOfRightFloat(false);
                            r.X = GetLeftOffset(r.Y, r.Bottom, floatBox);

                            if (GetRightOffset(r.Y, r.Bottom, floatBox) < r.Right)
                            {
                                r.Y = GetMaxYOfRightFloat(true);
                                r.X = GetLeftOffset(r.Y, r.Bottom, floatBox);

                                if (GetRightOffset(r.Y, r.Bottom, floatBox) < r.Right)
                                {
                                    r.Y = GetMaxYOfRightFloat();
                                    r.X = GetLeftOffset(r.Y, r.Bottom, floatBox);
                                }
                            }
                        }
                    }
                    break;

                // A right float starts level with the open line's top, with its right edge on the
                // right boundary.
                case FloatLocation.Right:
                    float left = 0;
                    r.Y = GetMaxYOfRightFloat(false);
                    r.X = GetRightOffset(r.Y, r.Bottom, floatBox) - r.Width;
                    left = GetLeftOffset(r.Y, r.Bottom, floatBox);

                    if (_lineBox != null)
                    {
                        // When a line is open and overlaps this spot, the line's measured content
                        // decides: if it reaches past the float's left edge the float moves down;
                        // otherwise the line is narrowed to end at the float.
                        if (!RectangleF.Intersect(_currentLineRectangle, r).IsEmpty)
                        {
                            //line was placed under the new inset. there is no need to shift line area to a lower point because
                            //line area was measured at full width
                            var lbSize = _lineBox.Measure(MaxSize);
                            if (_lineBox.Location.X + lbSize.Width > r.X)
                            {
                                r.Y = GetMaxYOfRightFloat(true);
                                r.X = GetRightOffset(r.Y, r.Bottom, floatBox) - r.Width;
                                left = GetLeftOffset(r.Y, r.Bottom, floatBox);

                                if (left > r.Left)
                                {
                                    r.Y = GetMaxYOfRightFloat();
                                    r.X = GetRightOffset(r.Y, r.Bottom, floatBox) - r.Width;
                                    left = GetLeftOffset(r.Y, r.Bottom, floatBox);

                                    if (left > r.Left)
                                    {
                                        r.Y = GetMaxYOfLeftFloat();
                                        r.X = GetRightOffset(r.Y, r.Bottom, floatBox) - r.Width;
                                    }
                                }
                            }
                            else
                            {
                                // Example: a line at X 10 with width 300 and a float at X 250
                                // gives a new width of 300 − (310 − 250) = 240, so the line ends
                                // at 250.
                                _lineBox.SetWidth(_lineBox.Size.Width - (_lineBox.Location.X + _lineBox.Size.Width - r.X));
                            }
                        }
                    }
                    else if (left > r.Left)
                    {
                        // With no open line, a float that the left boundary crowds tries lower
                        // candidates in turn: the lowest right float, below left floats and the
                        // line, then the lowest left float.
                        r.Y = GetMaxYOfRightFloat();
                        r.X = GetRightOffset(r.Y, r.Bottom, floatBox) - r.Width;
                        left = GetLeftOffset(r.Y, r.Bottom, floatBox);

                        if (left > r.Left)
                        {
                            r.Y = GetMaxYOfBothFloat();
                            r.X = GetRightOffset(r.Y, r.Bottom, floatBox) - r.Width;
                            left = GetLeftOffset(r.Y, r.Bottom, floatBox);

                            if (left > r.Left)
                            {
                                r.Y = GetMaxYOfLeftFloat();
                                r.X = GetRightOffset(r.Y, r.Bottom, floatBox) - r.Width;
                            }
                        }
                    }
                    break;
            }

            // The X chosen here is final; later commits and resizes shift floats only vertically.
            floatBox.Location = r.Location;
            _floatList.Add(floatBox);
        }

        // Establishes a positioned box
        public void EstablishPositionedBox(LayoutBox2 positionedBox)
        {
            // Positioned boxes take no part in line or float placement; they only extend the size
            // reported by CalcSize.
            _positionedBoxList.Add(positionedBox);
        }

        // The list of positioned boxes set during the layout phase.
        public IList<LayoutBox2> PositionedBoxes { get { return _positionedBoxList; } }

        // Sets/Gets the max size of this container
        public SizeF MaxSize
        {
            // Uses this context's own maximum unless it is empty or wider than the parent's, in
            // which case the parent's whole MaxSize is returned; an own width of 400 under a
            // parent of 300 yields the parent's size.
            get
            {
                if (_maxSize.IsEmpty == false)
                {
                    if (Parent.MaxSize.Width < _maxSize.Width)
                    {
                        return Parent.MaxSize;
                    }

                    return _maxSize;
                }

                return Parent.MaxSize;
            }
            // A value wider than the parent's maximum is ignored and the previous value stays.
            set
            {
                if (Parent.MaxSize.Width < value.Width)
                {
                    return;
                }

                _maxSize = value;
            }
        }

        /// Calculates the content size of the containing box.
        public SizeF CalcSize(float width, float height)
        {
            // Height starts at the top inset plus the bottom border. Each line then adds its own
            // height, or, when the height is auto (−1), the tallest of its own height and its
            // boxes' heights.
            float maxXOffset = 0;
            var maxYOffset = _minSize.Height + _borderSize.Height;
            var heightAuto = height == NotSet;

            foreach (var line in _lineList)
            {
                var size = line.Size;
                var lineMaxHeight = size.Height;
                foreach (var box in line.Boxes)
                {
                    var location = box.Location.X;
                    size = box.Size;
                    // Width is the furthest right edge of any box on any line.
                    maxXOffset = Math.Max((location + size.Width), maxXOffset);
                    if (heightAuto)
                    {
                        size = box.Size;
                        lineMaxHeight = Math.Max(size.Height, lineMaxHeight);
                    }
                }

                maxYOffset += lineMaxHeight;
            }

            // Floats and positioned boxes can only extend the result: their bottoms raise the
            // height, and right floats and positioned boxes raise the width, while left floats
            // never affect the width.
            foreach (var f in _floatList)
            {
                maxYOffset = Math.Max(maxYOffset, f.Location.Y + f.Size.Height);

                if (f.FloatLocation == FloatLocation.Right)
                {
                    maxXOffset = Math.Max(f.Location.X + f.Size.Width, maxXOffset);
                }
            }

            foreach (var positioned in PositionedBoxes)
            {
                maxYOffset = Math.Max(maxYOffset, positioned.Location.Y + positioned.Size.Height);
                maxXOffset = Math.Max(positioned.Location.X + positioned.Size.Width, maxXOffset);
            }

            // An explicit width replaces the measured one; an inset of 5, width 200 and border 4
            // give 209.
            if (width != NotSet)
            {
                maxXOffset = _minSize.Width + width;
            }

            if (height != NotSet)
            {
                // An explicit height is only a floor, so taller content still wins.
                maxYOffset = Math.Max(maxYOffset, _minSize.Height + height + _borderSize.Height);
            }

            maxXOffset += _borderSize.Width;

            return new SizeF(maxXOffset, maxYOffset);
        }

        // Gets the container containing this one
        public ILayoutBox Parent { get { return _parent; } }

        // Gets the y offset for line height of inline boxes and float boxes
        private float GetTopOffset(float leftOffset, float minHeight, Clearance clear, LayoutBox2 currentBox)
        {
            // The start is the bottom of the last committed line, or the top inset when there are
            // no lines.
            var top = _minSize.Height;
            foreach (LineBox lb in _lineList)
            {
                top = lb.Location.Y + lb.Size.Height;
            }

            // Clearance pushes the top below the floats on the chosen side; values other than
            // None, Left and Right clear both sides.
            switch(clear)
            {
                case Clearance.None:
                    break;
                case Clearance.Left:
                    top = Math.Max(top, GetMaxYOfLeftFloat());
                    break;
                case Clearance.Right:
                    top = Math.Max(top, GetMaxYOfRightFloat());
                    break;
                default:
                    top = Math.Max(top, GetMaxYOfRightFloat());
                    top = Math.Max(top, GetMaxYOfLeftFloat());
                    break;
            }

            // leftOffset here is the width the caller needs. If the band at top is narrower, the
            // method returns the lower of the left-float and right-float bottoms that leaves
            // enough room, or the one that does. For example, if left floats end at 100, right
            // floats at 60, and the band at 60 fits, it returns 60. When neither fits, top is
            // kept.
            if (GetRightOffset(top, top + minHeight, currentBox) < GetLeftOffset(top, top + minHeight, currentBox) + leftOffset)
            {
                var maxYLeft = GetMaxYOfLeftFloat();
                var maxYRight = GetMaxYOfRightFloat();

                if (GetRightOffset(maxYLeft, maxYLeft + minHeight, currentBox) > GetLeftOffset(maxYLeft, maxYLeft + minHeight, currentBox) + leftOffset)
                {
                    if (maxYRight < maxYLeft && GetRightOffset(maxYRight, maxYRight + minHeight, currentBox) > GetLeftOffset(maxYRight, maxYRight + minHeight, currentBox) + leftOffset)
                    {
                        return maxYRight;
                    }
                    else
                    {
                        return maxYLeft;
                    }
                }
                else if (GetRightOffset(maxYRight, maxYRight + minHeight, currentBox) > GetLeftOffset(maxYRight, maxYRight + minHeight, currentBox) + leftOffset)
                {
                    if (maxYRight > maxYLeft && GetRightOffset(maxYLeft, maxYLeft + minHeight, currentBox) > GetLeftOffset(maxYLeft, maxYLeft + minHeight, currentBox) + leftOffset)
                    {
                        return maxYLeft;
                    }
                    else
                    {
                        return maxYRight;
                    }
                }
            }
            return top;
        }

        /// <summary>
        /// Lowest point among the top inset, the open line's bottom and every left float's bottom;
        /// the parameterless GetMaxYOfRightFloat does the same for right floats.
        /// </summary>
        private float GetMaxYOfLeftFloat()
        {
            var top = _minSize.Height;
            if (_currentLineRectangle.Bottom > top)
                top = _currentLineRectangle.Bottom;

            foreach (LayoutBox2 floatBox in _floatList)
            {
                if (floatBox.FloatLocation == FloatLocation.Left)
                    top = Math.Max(top,
                        floatBox.Location.Y + floatBox.Size.Height);
            }

            return top;
        }

        private float GetMaxYOfRightFloat()
        {
            var top = _minSize.Height;

            if (_currentLineRectangle.Bottom > top) top = _currentLineRectangle.Bottom;

            foreach (var floatBox in _floatList)
            {
                if (floatBox.FloatLocation == FloatLocation.Right)
                    top = Math.Max(top,
                        floatBox.Location.Y + floatBox.Size.Height);
            }

            return top;
        }

        /// <summary>
        /// Besides the inset and the open line's bottom, only left floats count: a float beginning
        /// above the line's bottom counts by its bottom, and one beginning at or below it counts by
        /// its top.
        /// </summary>
        private float GetMaxYOfBothFloat()
        {
            var top = _minSize.Height;

            if (_currentLineRectangle.Bottom > top) top = _currentLineRectangle.Bottom;

            foreach (var floatBox in _floatList)
            {
                if (floatBox.FloatLocation == FloatLocation.Left)
                {
                    if (floatBox.Location.Y < _currentLineRectangle.Bottom)
                    {
                        top = Math.Max(top,
                            floatBox.Location.Y + floatBox.Size.Height);
                    }
                    else
                    {
                        top = Math.Max(top,
                            floatBox.Location.Y);
                    }
                }
            }

            return top;
        }

        /// <summary>
        /// Same rule as GetMaxYOfBothFloat but without the open line as a floor, so the result can
        /// lie above that line; GetMaxYOfLineRight applies it to right floats.
        /// </summary>
        private float GetMaxYOfLine()
        {
            var top = _minSize.Height;

            foreach (var floatBox in _floatList)
            {
                if (floatBox.FloatLocation == FloatLocation.Left)
                {
                    if (floatBox.Location.Y < _currentLineRectangle.Bottom)
                    {
                        top = Math.Max(top,
                            floatBox.Location.Y + floatBox.Size.Height);
                    }
                    else
                    {
                        top = Math.Max(top,
                            floatBox.Location.Y);
                    }
                }
            }

            return top;
        }

        private float GetMaxYOfLineRight()
        {
            var top = _minSize.Height;

            foreach (var floatBox in _floatList)
            {
                if (floatBox.FloatLocation == FloatLocation.Right)
                {
                    if (floatBox.Location.Y < _currentLineRectangle.Bottom)
                    {
                        top = Math.Max(top,
                            floatBox.Location.Y + floatBox.Size.Height);
                    }
                    else
                    {
                        top = Math.Max(top,
                            floatBox.Location.Y);
                    }
                }
            }

            return top;
        }

        /// <summary>
        /// fromBottom picks which edge of the open line serves as reference, its top or its bottom.
        /// Right floats starting above that edge count by their bottom and the rest by their top,
        /// and the edge itself is the lower bound.
        /// </summary>
        private float GetMaxYOfRightFloat(bool fromBottom)
        {
            var top = _minSize.Height;

            if (!fromBottom)
                top = Math.Max(top, _currentLineRectangle.Y);
            else
                top = Math.Max(top, _currentLineRectangle.Bottom);

            foreach (var floatBox in _floatList)
            {
                if (floatBox.FloatLocation == FloatLocation.Right)
                {
                    if (!fromBottom)
                    {
                        if (floatBox.Location.Y < _currentLineRectangle.Y)
                        {
                            top = Math.Max(top,
                                floatBox.Location.Y + floatBox.Size.Height);
                        }
                        else
                        {
                            top = Math.Max(top,
                                floatBox.Location.Y);
                        }
                    }
                    else
                    {
                        if (floatBox.Location.Y < _currentLineRectangle.Bottom)
                        {
                            top = Math.Max(top,
                                floatBox.Location.Y + floatBox.Size.Height);
                        }
                        else
                        {
                            top = Math.Max(top,
                                floatBox.Location.Y);
                        }
                    }
                }
            }

            return top;
        }

        //Gets the x coordinate tha shows the maximum right margin for a box.  
        private float GetRightOffset(float top, float bottom, LayoutBox2 childBox)
        {
            // The right boundary starts at the maximum width minus the border.
            bool isBlock = childBox.BoxType == BoxType.Block;
            var right = MaxSize.Width - _borderSize.Width;
            var parentBox = _parent as ILineLayoutContext;

            //color box isBlock type has MaxSize Width as right boundary unless there is a floatBox.
            if (isBlock && childBox.FloatLocation == FloatLocation.None && childBox.Container == parentBox)
            {
                return right;
            }

            //shim to account for relative layout.
            var shim = PointF.Empty;

            // Otherwise the walk moves outward through enclosing ILineLayoutContext parents while
            // they have a float list. At each level, right floats that cover top, or that reach
            // down to bottom, pull the boundary left to their X, shifted by shim into this
            // context's coordinates.
            while (parentBox != null && parentBox.Floats != null)
            {
                foreach (var floatBox in parentBox.Floats)
                {
                    if (floatBox.FloatLocation == FloatLocation.Right)
                    {
                        if (FloatComparer.IsLess(floatBox.Location.Y - shim.Y, top))
                        {
                            if (FloatComparer.IsGreater(floatBox.Location.Y - shim.Y + floatBox.Size.Height, top))
                            {
                                right = Math.Min(floatBox.Location.X - shim.X, right);
                                continue;
                            }
                        }

                        if (floatBox.Location.Y - shim.Y < bottom)
                        {
                            if (floatBox.Location.Y - shim.Y + floatBox.Size.Height >= bottom)
                            {
                                right = Math.Min(floatBox.Location.X - shim.X, right);
                            }
                        }
                    }
                }

                // top and bottom move into the next level's coordinates by adding this level's Y.
                top += ((LayoutBox2)parentBox).Location.Y;
                bottom += ((LayoutBox2)parentBox).Location.Y;

                childBox = ((LayoutBox2)parentBox).Container as LayoutBox2;

                // The walk stops after this level when the next container is missing or floated,
                // or when the starting box was a block.
                if (childBox == null || childBox.FloatLocation != FloatLocation.None)
                {
                    isBlock = true;
                }

                parentBox = isBlock ? null : parentBox.Parent as ILineLayoutContext;

                //dont set shim if outermost box is the starting line box
                // since we alway need to calculate for parent
                if (parentBox != null && childBox.Container != parentBox)
                {
                    shim = parentBox.TopLeftOffset.ToPointF();
                }
            }

            return right;
        }

        //Gets the x coordinate tha shows the maximum left margin for a box.  
        private float GetLeftOffset(float top, float bottom, LayoutBox2 childBox)
        {
            // Mirrors GetRightOffset: it starts at the left inset and pushes right past left
            // floats. Unlike there, shim is cleared when the next container is the parent itself.
            bool isBlock = childBox.BoxType == BoxType.Block;
            var left = _minSize.Width;
            var parentBox = _parent as ILineLayoutContext;

            //color box isBlock type has _minSize.Width width as left boundary unless there is a floatBox.
            if (isBlock && childBox.FloatLocation == FloatLocation.None && childBox.Container == parentBox)
            {
                return left;
            }

            //shim to account for relative layout.
            var shim = PointF.Empty;

            while (parentBox != null && parentBox.Floats != null)
            { 
                foreach (var floatBox in parentBox.Floats)
                {
                    if (floatBox.FloatLocation == FloatLocation.Left)
                    {
                        if (floatBox.Location.Y - shim.Y < top)
                        {
                            if (FloatComparer.IsGreater((floatBox.Location.Y - shim.Y) + floatBox.Size.Height, top))
                            {
                                left = Math.Max((floatBox.Location.X - shim.X) + floatBox.Size.Width, left);
                                continue;
                            }
                        }
                        if (floatBox.Location.Y - shim.Y < bottom)
                        {
                            if (floatBox.Location.Y - shim.Y + floatBox.Size.Height >= bottom)
                            {
                                left = Math.Max((floatBox.Location.X - shim.X) + floatBox.Size.Width, left);
                            }
                        }


                    }
                }

                top += ((LayoutBox2)parentBox).Location.Y;
                bottom += ((LayoutBox2)parentBox).Location.Y;

                childBox = ((LayoutBox2)parentBox).Container as LayoutBox2;

                if (childBox == null || childBox.FloatLocation != FloatLocation.None)
                {
                    isBlock = true;
                }

                parentBox = isBlock ? null : parentBox.Parent as ILineLayoutContext;

                if (parentBox != null)
                {
                    //dont set shim if outermost box is the starting line box
                    // since we alway need to calculate for parent
                    if (childBox.Container != parentBox)
                        shim = parentBox.TopLeftOffset.ToPointF();
                    else
                        shim = PointF.Empty;
                }
            }

            return left;
        }

        // Gets  lines during the layout phase
        public IList<LineBox> Lines { get { return _lineList; } }
        // Gets floats during the layout phase
        public IList<LayoutBox2> Floats { get { return _floatList; } }

        // Resets this LineContainer for reuse (the breaking machine reuses this container after first break)
        public void Reset()
        {
            // Clears everything a new layout pass fills again; ResetLines alone keeps floats and
            // positioned boxes.
            ResetLines();
            Floats.Clear();
            PositionedBoxes.Clear();
        }

        //Called when rendering a new column to ensure that we only have the current line in our list.
        public void ResetLines()
        {
            // With no lines and an empty reserved rectangle, the next request starts again at the
            // top inset, and the max-Y helpers lose the line's bottom as a floor.
            Lines.Clear();
            _lineBox = null;
            _currentLineRectangle = RectangleF.Empty;
        }

        /// <summary>
        /// Child types whose measured height always counts in RequestLineBox, even when they are
        /// inline boxes with a fixed height.
        /// </summary>
        private static Type[] _ignoreFixedSizeBox = new[] {typeof(TableBox),typeof(BlockBox)};
    }
}
