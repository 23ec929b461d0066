/*
 * Freezes a text adapter's bounds and string into a page text item at construction, so later
 * changes to the adapter's canvas item are not seen.
 */
using System;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model.DocumentModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal sealed class PageTextItem : TextItem
    {
        private readonly string _text;

        public PageTextItem(int itemIndex, ITextLinkItem textItemAdapter)
            : base(itemIndex, GetBounds(textItemAdapter))
        {
            _text = textItemAdapter.Text;
        }

        private static Rect GetBounds(ITextLinkItem textItemAdapter)
        {
            // The base constructor call runs before the body, so the null check sits here and
            // fires before Text is read.
            if (textItemAdapter == null)
                throw new ArgumentNullException("textItemAdapter");
            return textItemAdapter.Bounds;
        }

        public override string Text
        {
            get { return _text; }
        }
    }
}
