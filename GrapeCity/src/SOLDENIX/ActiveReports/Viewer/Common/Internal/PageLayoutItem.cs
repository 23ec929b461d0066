/*
 * Immutable record of one page placed in a layout: its source page index, target rectangle, page
 * size and rotation in quarter turns. RotateBy and SetRect return new copies through the full
 * constructor, so the rotation always stays in the range 0 to 3.
 */
using System;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal struct PageLayoutItem
    {
        public readonly int PageIndex;
        public readonly Rect Rect;
        public readonly Size PageSize;
        public readonly int Rotate;

        public PageLayoutItem(int pageIndex, Size pageSize, Rect rc, int rotate)
        {
            PageIndex = pageIndex;
            Rect = rc;
            PageSize = pageSize;
            // The C# remainder keeps the sign of its operand, so -1 stays -1 and then gains 4 to
            // become 3, while 5 becomes 1.
            rotate %= 4;
            if (rotate < 0)
                rotate += 4;
            Rotate = rotate;
        }

        public PageLayoutItem(int pageIndex, Rect rc)
        {
            PageIndex = pageIndex;
            Rect = rc;
            PageSize = Size.Empty;
            Rotate = 0;
        }

        public PageLayoutItem(int pageIndex, Size pageSize)
        {
            PageIndex = pageIndex;
            Rect = Rect.Empty;
            PageSize = pageSize;
            Rotate = 0;
        }

        public PageLayoutItem RotateBy(int rotate)
        {
            // A zero rotation returns the item unchanged. Otherwise the sum is normalized again,
            // so 3 plus 2 gives 1.
            if (rotate == 0)
                return this;
            return new PageLayoutItem(PageIndex, PageSize, Rect, Rotate + rotate);
        }

        public PageLayoutItem SetRect(Rect rect)
        {
            return new PageLayoutItem(PageIndex, PageSize, rect, Rotate);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is PageLayoutItem))
                return false;
            var item = (PageLayoutItem)obj;
            return PageIndex == item.PageIndex && PageSize.Equals(item.PageSize) && Rect.Equals(item.Rect) && Rotate.Equals(item.Rotate);
        }

        public override int GetHashCode()
        {
            // Only the index is hashed. Items that Equals treats as equal always share an index,
            // so the hash stays consistent with Equals.
            return PageIndex;
        }

        public override string ToString()
        {
            return string.Format("i = {0}, Size = {1}, Rect = {2}, rot = {3}", PageIndex, PageSize, Rect, Rotate);
        }
    }
}
