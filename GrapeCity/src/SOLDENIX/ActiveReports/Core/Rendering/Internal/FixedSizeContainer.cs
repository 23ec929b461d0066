/*
 * Acts as a layout root with a fixed size: it has no parent, no children and a zero offset, and it
 * reports the constructor's size as both MaxSize and ChildSize, so a context that uses it as
 * parent is capped at that size.
 */
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class FixedSizeContainer : ILayoutBox
    {
        private readonly SizeF _maxSize;

        public FixedSizeContainer(SizeF maxSize)
        {
            _maxSize = maxSize;
        }
        public SizeF ChildSize
        {
            get { return MaxSize; }
        }

        public SizeF MaxSize { get { return _maxSize; } }

        // Returns null for this implementation
        public ILayoutBox Parent { get { return null; } }

        // Returns null for this implementation
        public IList<LayoutBox2> Children { get { return null; } }

        // Returns empty for this implementation
        public PointF CurrentOffset { get { return PointF.Empty; } }
    }
}
