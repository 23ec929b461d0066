/*
 * Represents one piece of page content, either text or an image, with its bounds and an optional
 * layout area. Text is either fixed when the item is created or produced on demand by a delegate,
 * which is called again on every read.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Viewer.Common.Rdlx;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal class PageDataItem : IPageDataItem
    {
        private string? _text;
        private Func<string> _getText;
        private Func<float, float, IDisposable> _img;

        /// <summary>
        /// A getter, when present, takes precedence over the stored text. With neither, reading
        /// throws InvalidOperationException, as happens for a text item created with null text.
        /// </summary>
        private string Text =>
            _getText == null
                ? _text ?? throw new InvalidOperationException()
                : _getText();

        public RectangleF Bounds { get; }

        public ILayoutArea Area { get; }

        private PageDataItem(PageDataItemTypes type, RectangleF rect, string text, ILayoutArea area)
        {
            Type = type;
            _text = text;
            Area = area;
            Bounds = rect;
        }

        /// <summary>
        /// Chains to the string constructor with null text, so _text stays null and only the getter
        /// ever supplies text.
        /// </summary>
        private PageDataItem(PageDataItemTypes type, RectangleF rect, Func<string> getText, ILayoutArea area)
            : this(type, rect, text: null, area: area)
        {
            _getText = getText;
        }

        public static IPageDataItem CreateText(RectangleF area, Func<string> getText)
        {
            // Items created through this overload have no layout area, so Area is null.
            return new PageDataItem(PageDataItemTypes.Text, area, getText, null);
        }

        public static IPageDataItem CreateText(RectangleF bounds, string text, ILayoutArea area)
        {
            return new PageDataItem(PageDataItemTypes.Text, bounds, text, area);
        }

        public static IPageDataItem CreateImage(RectangleF bounds, ILayoutArea area)
        {
            // Image items carry no text, and GetText rejects them by type before Text is ever
            // read.
            return new PageDataItem(PageDataItemTypes.Image, bounds, text: null, area: area);
        }

        public PageDataItemTypes Type { get; }

        public string GetText()
        {
            // Only text items expose text; calling this on an image item throws
            // InvalidOperationException.
            if (Type != PageDataItemTypes.Text)
            {
                throw new InvalidOperationException();
            }

            return Text;
        }
    }
}
