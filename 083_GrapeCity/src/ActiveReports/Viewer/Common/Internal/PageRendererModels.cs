/*
 * Models a rendered report page as a size, an orientation, a hit tester, a list of data items and
 * two drawing callbacks, one for System.Drawing Graphics and one for GcGraphics. The Render
 * overloads pick a callback by the graphics type passed in. Each data item marks a text or image
 * region by its bounds. A text item's string is either stored at creation or produced by a
 * function each time it is read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using RenderedPage = GrapeCity.ActiveReports.Viewer.Common.Internal.IRenderedPage;
using RenderedItem = GrapeCity.ActiveReports.Viewer.Common.Internal.IPageDataItem;
using GcPage = GrapeCity.ActiveReports.Viewer.Common.Internal.IGcGraphicsPageRenderer;
using GdiPage = GrapeCity.ActiveReports.Viewer.Common.Internal.IGraphicsPageRenderer;
using IPageInteractivity = GrapeCity.ActiveReports.Viewer.Common.Internal.IHitTester;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    using Common.Rdlx;

    /// <summary>
    /// Holds no drawing state of its own: both Render overloads forward to the delegates given at
    /// construction. Neither delegate is null-checked, so a null one throws only when its overload
    /// is called.
    /// </summary>
    internal class ReportPageBody : RenderedPage, GcPage, GdiPage
    {
        private readonly Action<System.Drawing.Graphics, PageReportModel.TargetDeviceKind> _drawGdi;
        private readonly Action<Documents.Drawing.GcGraphics, Rendering.Image.IImageConverterService, PageReportModel.TargetDeviceKind> _drawGc;
        private readonly IReadOnlyList<RenderedItem> _items;

        public IPageInteractivity Interactivity { get; }
        public string BodyBgColor { get; }

        public ReportPageBody(Action<System.Drawing.Graphics, PageReportModel.TargetDeviceKind> drawGdi,
            Action<Documents.Drawing.GcGraphics, Rendering.Image.IImageConverterService, PageReportModel.TargetDeviceKind> drawGc, SizeF size,
            PaperOrientation paperOrientation, IPageInteractivity interactivity, IReadOnlyList<RenderedItem> items, string bodyBgColor = null)
        {
            _drawGdi = drawGdi;
            _drawGc = drawGc;
            Size = size;
            PaperOrientation = paperOrientation;
            Interactivity = interactivity;
            BodyBgColor = bodyBgColor;
            _items = items;
        }

        public PaperOrientation PaperOrientation { get; }
        public SizeF Size { get; }

        public IReadOnlyList<RenderedItem> Items => _items;
        public void Render(System.Drawing.Graphics graphics, PageReportModel.TargetDeviceKind deviceKind)
        {
            _drawGdi.Invoke(graphics, deviceKind);
        }

        public void Render(Documents.Drawing.GcGraphics graphics, Rendering.Image.IImageConverterService imageConverter, PageReportModel.TargetDeviceKind deviceKind)
        {
            _drawGc.Invoke(graphics, imageConverter, deviceKind);
        }
    }

    internal class PageDataItem : RenderedItem
    {
        private string _text;
        private System.Func<string> _getText;

        /// <summary>
        /// The function takes precedence over the stored string. When both are null, as for every
        /// item built by CreateImage, reading the text throws InvalidOperationException.
        /// </summary>
        private string Text => _getText != null ? _getText() : _text ?? throw new System.InvalidOperationException();

        public RectangleF Bounds { get; }
        public Extensibility.Layout.ILayoutArea Area { get; }

        private PageDataItem(PageDataItemTypes type, RectangleF rect, string text, Extensibility.Layout.ILayoutArea area)
        {
            Type = type;
            _text = text;
            Area = area;
            Bounds = rect;
        }

        /// <summary>
        /// Chains to the string constructor with null text, then sets the function, so _text stays
        /// null and Text always calls getText.
        /// </summary>
        private PageDataItem(PageDataItemTypes type, RectangleF rect, System.Func<string> getText, Extensibility.Layout.ILayoutArea area) : this(type, rect, (string)null, area)
        {
            _getText = getText;
        }

        /// <summary>
        /// Function-based text items carry no layout area, and getText runs again on every GetText
        /// call with no caching.
        /// </summary>
        public static RenderedItem CreateText(RectangleF area, System.Func<string> getText) => new PageDataItem(PageDataItemTypes.Text, area, getText, null);
        public static RenderedItem CreateText(RectangleF bounds, string text, Extensibility.Layout.ILayoutArea area) => new PageDataItem(PageDataItemTypes.Text, bounds, text, area);

        /// <summary>
        /// Image items get null text, so nothing could be returned for them even without the type
        /// check in GetText.
        /// </summary>
        public static RenderedItem CreateImage(RectangleF bounds, Extensibility.Layout.ILayoutArea area) =>
            new PageDataItem(PageDataItemTypes.Image, bounds, (string)null, area);

        public PageDataItemTypes Type { get; }

        public string GetText()
        {
            // Only Text items may be read. Image items throw here before Text is evaluated.
            if (Type != PageDataItemTypes.Text) throw new System.InvalidOperationException();
            return Text;
        }
    }
}
