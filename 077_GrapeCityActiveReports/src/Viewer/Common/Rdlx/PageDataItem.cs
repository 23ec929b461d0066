/*
 * Describes a text or image region on a rendered page, with its text held either as a fixed string
 * or as a callback evaluated on each read. Instances are created only through the static Create
 * methods.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Graphics.Table;
using GrapeCity.ActiveReports.Graphics.Text;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Viewer.Common.Rdlx
{
    internal class PageDataItem : IPageDataItem
    {
        public RectangleF Bounds { get; }
        public ILayoutArea Area { get; }

        private string _text;
        private Func<string> _getText;

        private string Text
        {
            // This parses as callback ? callback() : (_text ?? throw). A callback that returns
            // null gives null back unchanged, while a fixed-text item built with null text throws
            // here.
            get => _getText != null ? _getText() : _text ?? throw new InvalidOperationException();
        }

        private Func<float, float, IDisposable> _img;

        private PageDataItem(PageDataItemTypes type, RectangleF rect, string text, ILayoutArea area)
        {
            Type = type;
            _text = text;
            Area = area;
            Bounds = rect;
        }

        private PageDataItem(PageDataItemTypes type, RectangleF rect, Func<string> getText, ILayoutArea area) : this(type, rect, (string)null, area)
        {
            _getText = getText;
        }

        /// <summary>
        /// The rectangle becomes Bounds and Area stays null, and the text is fetched anew each time
        /// GetText is called.
        /// </summary>
        public static IPageDataItem CreateText(RectangleF area, Func<string> getText)
        {
            return new PageDataItem(PageDataItemTypes.Text, area, getText, null);
        }

        public static IPageDataItem CreateText(RectangleF bounds, string text, ILayoutArea area)
        {
            return new PageDataItem(PageDataItemTypes.Text, bounds, text, area);
        }

        public static IPageDataItem CreateImage(RectangleF bounds, ILayoutArea area)
        {
            return new PageDataItem(PageDataItemTypes.Image, bounds, (string)null, area);
        }

        public PageDataItemTypes Type { get; }

        public string GetText()
        {
            // Image items always throw here because they carry no text.
            if (Type != PageDataItemTypes.Text)
                throw new InvalidOperationException();

            return Text;
        }
    }
}
