/*
 * Draws a report Picture control onto a GDI+ Graphics surface in three steps: a background fill,
 * then a border that shrinks the drawing area, then the image placed by its size mode and
 * alignment inside what remains. SVG data is rasterized to PNG before drawing.
 * ReportServiceProvider resolves rendering services by looking up factory delegates in a fixed
 * map. It builds one text layout service on first use and caches it for both text layout and
 * formatting. It also creates a fresh expression evaluator on each request, with page information
 * taken from the base provider or a fallback that reports the report's start page number.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Numerics;

using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.Documents.Common;
using Parameters = GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes.Parameters;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class PictureRenderer
    {
        /// <summary>
        /// The background fills the full bounds first. DrawBorder then returns the area inside the
        /// border, so the image never covers the border strokes.
        /// </summary>
        public static void DrawContent(Graphics graphics, RectangleF bounds, Picture pic)
        {
            // Empty and Transparent back colors skip the fill entirely.
            if (pic.BackColor != Color.Empty && pic.BackColor != Color.Transparent)
            {
                using (SolidBrush brush = new SolidBrush(pic.BackColor))
                    graphics.FillRectangle(brush, bounds);
            }
            bounds = PictureRenderer.DrawBorder(graphics, bounds, pic);
            PictureRenderer.DrawImage(graphics, bounds, pic);
        }

        /// <summary>
        /// Returns the rectangle left inside the drawn border. When there is no visible border
        /// (transparent style, transparent or empty color, or weight of zero or less), the bounds
        /// come back unchanged.
        /// </summary>
        private static RectangleF DrawBorder(Graphics graphics, RectangleF bounds, Picture pic)
        {
            if (pic.LineStyle == LineStyle.Transparent || pic.LineColor == Color.Transparent || pic.LineColor == Color.Empty || pic.LineWeight <= 0.0f)
                return bounds;
            float constant = 1f;
            // Converts the line weight into device pixels for the surface's vertical DPI. For
            // example, a weight of 3 at 96 DPI gives 3 / 144 * 96 = 2 pixels.
            float borderWidth = pic.LineWeight / 144f * graphics.DpiY;
            // Very thin borders are raised to one pixel so they stay visible. A weight of 1 at 96
            // DPI gives about 0.67, which becomes 1.
            if ((double)borderWidth < (double)constant && (double)pic.LineWeight != 0.0)
                borderWidth = constant;
            using (Pen borderPen = new Pen(pic.LineColor, borderWidth))
            {
                // A double border is two solid strokes, each a third of the total width, with a
                // gap between them. For a width of 3 the pen is 1: inset 0.5 and draw the outer
                // stroke, inset 2 and draw the inner one, then inset 0.5. The total inset is 3,
                // the full border width.
                if (pic.LineStyle == LineStyle.Double)
                {
                    borderPen.DashStyle = DashStyle.Solid;
                    borderPen.Width = borderWidth / 3f;
                    bounds.Inflate(-borderPen.Width / 2f, -borderPen.Width / 2f);
                    graphics.DrawRectangle(borderPen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
                    bounds.Inflate(-borderPen.Width * 2f, -borderPen.Width * 2f);
                    graphics.DrawRectangle(borderPen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
                    bounds.Inflate(-borderPen.Width / 2f, -borderPen.Width / 2f);
                }
                else
                {
                    // Insetting by half the pen width keeps the centered stroke inside the
                    // original bounds. The second half-inset after drawing makes the returned area
                    // start just inside the stroke.
                    bounds.Inflate(-borderPen.Width / 2f, -borderPen.Width / 2f);
                    // Relies on each non-double LineStyle value being one greater than its
                    // matching DashStyle value.
                    borderPen.DashStyle = (DashStyle)(pic.LineStyle - 1);
                    graphics.DrawRectangle(borderPen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
                    bounds.Inflate(-borderPen.Width / 2f, -borderPen.Width / 2f);
                }
                return bounds;
            }
        }

        /// <summary>
        /// Non-SVG images are decoded straight from the raw bytes. SVG is rendered to PNG: in Clip
        /// or Stretch mode the SVG is first resized for the target bounds, alignment and DPI
        /// scaling factor, then rendered at those bounds. Otherwise it is rendered at the image's
        /// own size.
        /// </summary>
        private static System.Drawing.Image GetImage(Picture pic, RectangleF imgBounds)
        {
            if (pic.Image.RawFormat.Guid.Equals(ImageFormat.Svg.Guid)) // if Image is Svg
            {
                // SVG Image
                bool isClip = pic.SizeMode == SizeModes.Clip, isStretch = pic.SizeMode == SizeModes.Stretch;
                RectangleF size = RectangleF.Empty;
                MemoryStream stream = null;
                if (isClip || isStretch)
                {
                    stream = SvgImageConverter.ApplyImageSizingToSvg(new MemoryStream(pic.Image.Data), imgBounds, 
                                                pic.PictureAlignment, isClip, isStretch, DpiScaler.ScalingFactor);
                    size = imgBounds;
                }
                // Also used when the SVG resizing step returns no stream, so rendering falls back
                // to the natural size.
                if (stream == null)
                {
                    stream = new MemoryStream(pic.Image.Data);
                    size = new RectangleF(PointF.Empty, pic.Image.Size);
                }
                return System.Drawing.Image.FromStream(SvgImageConverter.ConvertToPng(stream, size));
            }
            else
                return System.Drawing.Image.FromStream(new MemoryStream(pic.Image.Data));
        }

        /// <summary>
        /// Does nothing when there is no image or the area inside the border is empty. The clip is
        /// narrowed to the bounds so an oversized clipped image cannot spill over the border, and
        /// the previous clip is restored afterwards.
        /// </summary>
        private static void DrawImage(Graphics graphics, RectangleF bounds, Picture pic)
        {
            if (pic.Image == null || bounds.Width <= 0.0 || bounds.Height <= 0.0)
                return;
            // A clone is kept because IntersectClip changes the graphics clip, and this copy is
            // what gets restored.
            Region region = graphics.Clip.Clone();
            graphics.IntersectClip(bounds);
            RectangleF imgBounds = bounds;
            using System.Drawing.Image image = PictureRenderer.GetImage(pic, bounds);
            SizeF imgSize = PictureRenderer.GetImageSize(pic, image, graphics);
            switch (pic.SizeMode)
            {
                // A clipped SVG was already cut to the bounds in GetImage, so it is drawn into the
                // full bounds. A raster image keeps its natural size, is placed by alignment, and
                // has its position truncated to whole pixels.
                case SizeModes.Clip:
                    if (!pic.Image.RawFormat.Guid.Equals(ImageFormat.Svg.Guid)) // if Image is Svg will not draw new size 
                    {
                        imgBounds = PictureRenderer.GetClipBounds(bounds, imgSize, pic.PictureAlignment);
                        imgBounds.X = (int)imgBounds.X;
                        imgBounds.Y = (int)imgBounds.Y;
                    }
                    break;
                // Stretch and any other mode leave imgBounds equal to bounds, so the image is
                // scaled to fill the area.
                case SizeModes.Zoom:
                    imgBounds = PictureRenderer.GetZoomBounds(bounds, imgSize, pic.PictureAlignment);
                    break;
            }
            graphics.DrawImage(image, imgBounds);
            graphics.Clip = region;
            region.Dispose();
        }

        /// <summary>
        /// WMF and SVG use the decoded pixel size. EMF and other formats scale pixels by resolution
        /// to the surface DPI. For example, 300 px at 150 dpi drawn on a 96 DPI surface becomes 300
        /// / 150 * 96 = 192.
        /// </summary>
        private static SizeF GetImageSize(Picture pic, System.Drawing.Image image, Graphics graphics)
        {
            if (pic.Image.RawFormat == ImageFormat.Wmf || pic.Image.RawFormat == ImageFormat.Svg)
                return new SizeF(image.Width, image.Height);
            else if (pic.Image.RawFormat == ImageFormat.Emf)
                return new SizeF(image.Width / image.HorizontalResolution * graphics.DpiX, 
                    image.Height / image.VerticalResolution * graphics.DpiY);
            else
                return new SizeF(pic.Image.Width / pic.Image.HorizontalResolution * graphics.DpiX,
                    pic.Image.Height / pic.Image.VerticalResolution * graphics.DpiY);
        }

        /// <summary>
        /// Positions the image at its natural size according to the alignment, and the image may
        /// extend past the bounds. TopLeft and any unlisted alignment fall to the default. For
        /// Center, bounds (0,0,100,50) with a 60x20 image give X = 20 and Y = 15.
        /// </summary>
        public static RectangleF GetClipBounds(RectangleF bounds, SizeF imgSize, PictureAlignment pictureAlignment)
        {
            switch (pictureAlignment)
            {
                case PictureAlignment.TopRight:
                    return new RectangleF(bounds.Right - imgSize.Width, bounds.Top, imgSize.Width, imgSize.Height);
                case PictureAlignment.Center:
                    return new RectangleF(bounds.Left + (bounds.Width - imgSize.Width) / 2f,
                        bounds.Top + (bounds.Height - imgSize.Height) / 2f, imgSize.Width, imgSize.Height);
                case PictureAlignment.BottomLeft:
                    return new RectangleF(bounds.Left, bounds.Bottom - imgSize.Height, imgSize.Width, imgSize.Height);
                case PictureAlignment.BottomRight:
                    return new RectangleF(bounds.Right - imgSize.Width, bounds.Bottom - imgSize.Height, imgSize.Width, imgSize.Height);
                default:
                    return new RectangleF(bounds.Left, bounds.Top, imgSize.Width, imgSize.Height);
            }
        }

        /// <summary>
        /// Scales the image to fit inside the bounds while keeping its aspect ratio, then aligns it
        /// along the axis that has spare room. With bounds of 200x100 and a 50x50 image, 4 &gt; 2,
        /// so the width is 100 / 50 * 50 = 100, and Center shifts X by 50.
        /// </summary>
        public static RectangleF GetZoomBounds(RectangleF bounds, SizeF imgSize, PictureAlignment pictureAlignment)
        {
            RectangleF rectangleF = bounds;
            // A larger width ratio means the height is the limiting side, so the height is kept
            // and the width shrinks.
            if ((double)bounds.Width / (double)imgSize.Width > (double)bounds.Height / (double)imgSize.Height)
            {
                float width = bounds.Height / imgSize.Height * imgSize.Width;
                rectangleF.Width = width;
                if (pictureAlignment == PictureAlignment.Center)
                    rectangleF.X = rectangleF.X + (bounds.Width - width) / 2f;
                else if (pictureAlignment == PictureAlignment.TopRight || pictureAlignment == PictureAlignment.BottomRight)
                    rectangleF.X = rectangleF.X + (bounds.Width - width);
            }
            else
            {
                float height = bounds.Width / imgSize.Width * imgSize.Height;
                rectangleF.Height = height;
                if (pictureAlignment == PictureAlignment.Center)
                    rectangleF.Y = rectangleF.Y + (bounds.Height - height) / 2f;
                else if (pictureAlignment == PictureAlignment.BottomLeft || pictureAlignment == PictureAlignment.BottomRight)
                    rectangleF.Y = rectangleF.Y + (bounds.Height - height);
            }
            return rectangleF;
        }
    }

    internal sealed class ReportServiceProvider : IServiceProvider
    {
        /// <summary>
        /// Never null: a missing base provider is replaced by NullServiceProvider, so the factories
        /// can call it without checks.
        /// </summary>
        private readonly System.IServiceProvider _baseProvider;
        /// <summary>
        /// Only the types registered in the constructor can be resolved. Each lookup runs the
        /// factory, which may return a shared instance or build a new one.
        /// </summary>
        private readonly Dictionary<Type, ServiceFactory> _services = new Dictionary<Type, ServiceFactory>();
        private ITextLayoutService _textLayoutService;

        public ReportServiceProvider(IServiceProvider baseProvider)
        {
            _baseProvider = baseProvider ?? NullServiceProvider.Instance;

            _services.Add(typeof(IGraphicsRenderer), () => GraphicalRenderer.Instance);
            _services.Add(typeof(ITextRenderer), () => TextRenderer.Instance);
            // A new ImageLocatorService is built on each request. It uses the base provider's
            // resource locator, or a DefaultResourceLocator when none is supplied.
            _services.Add(typeof(IImageLocatorService),
                                () => new ImageLocatorService(_baseProvider.GetService<GrapeCity.ActiveReports.ResourceLocator>() ?? new DefaultResourceLocator(),
                                                              GrapeCity.ActiveReports.ReportsCore.Tools.ImageConverterService.Instance, null));

            _services.Add(typeof(IConfigurationManager), () => GrapeCity.ActiveReports.Design.GlobalServices.Instance.EnsureConfigurationManager(null));
            // Both keys share GetTextLayoutService, so text layout and formatting get the same
            // cached instance.
            _services.Add(typeof(ITextLayoutService), GetTextLayoutService);
            _services.Add(typeof(IFormattingService), GetTextLayoutService);
            _services.Add(typeof(IExpressionEvaluatorService), GetExpressionEvaluator);
        }

        /// <summary>
        /// Throws on a null type. Types without a registered factory return null and are not passed
        /// on to the base provider.
        /// </summary>
        public object GetService(Type serviceType)
        {
            if (serviceType == (Type)null)
                throw new ArgumentNullException("serviceType");
            ServiceFactory serviceFactory;
            return this._services.TryGetValue(serviceType, out serviceFactory) ? serviceFactory() : null;
        }

        /// <summary>
        /// The culture is fixed on the first call: the report's culture if a report is available
        /// and has one, otherwise the current culture. Later culture changes have no effect on the
        /// cached service.
        /// </summary>
        private object GetTextLayoutService()
        {
            if (this._textLayoutService == null)
            {
                IReport service = this._baseProvider.GetService(typeof(IReport)) as IReport;
                CultureInfo currentCulture = CultureInfo.CurrentCulture;
                CultureInfo culture = service == null ? currentCulture : ((CultureInfo)(service.Culture ?? currentCulture));
                this._textLayoutService = (ITextLayoutService)new TextLayoutService(culture);
            }
            return this._textLayoutService;
        }


        /// <summary>
        /// Each call builds a new evaluator from report-information and page-information services
        /// and parameters. It passes no items, and the Lazy simply returns parameters that were
        /// already fetched.
        /// </summary>
        private IExpressionEvaluatorService GetExpressionEvaluator()
        {
            IReport report = this._baseProvider.GetService(typeof(IReport)) as IReport;
            IServiceProvider serviceProvider = this.GetExpressionServices(report);
            IReportInformationService service1 = serviceProvider.GetService<IReportInformationService>();
            IPageInformationService service2 = serviceProvider.GetService<IPageInformationService>();
            Parameters parameters = serviceProvider.GetService<Parameters>();
            IReadOnlyDictionary<string, object> items = (IReadOnlyDictionary<string, object>)null;
            Lazy<Parameters> evaluatorParameters = new Lazy<Parameters>((Func<Parameters>)(() => parameters));
            var context = ReportEval.MakeContext(service1, service2, items, evaluatorParameters);
            return ReportEval.MakeEvaluator(context);
        }


        /// <summary>
        /// A page information service from the base provider wins. Otherwise PageInformationService
        /// adds a fallback built from the report.
        /// </summary>
        private IServiceProvider GetExpressionServices(IReport report)
        {
            ExpressionServiceFactory services = new ExpressionServiceFactory();
            IServiceContainer serviceContainer = services.GetExpressionServices(report);

            IPageInformationService pageInfoService =
                this._baseProvider.GetService(typeof(IPageInformationService)) as IPageInformationService
                ?? new PageInformationService(report);

            serviceContainer.AddService(typeof(IPageInformationService), pageInfoService);
            return serviceContainer;
        }

        /// <summary>
        /// Returns the report's start page number as both the page number and the page count, or 1
        /// when there is no report. The section and cumulative variants reuse these values, and
        /// item lookups on the current page return Invalid.
        /// </summary>
        internal sealed class PageInformationService : IPageInformationService
        {
            private readonly int _startPageNumber;

            public PageInformationService(IReport report) => this._startPageNumber = report != null ? report.StartPageNumber : 1;

            public PageInfoResult GetPageNumber() => new PageInfoResult((object)this._startPageNumber, PageInfoStatus.Valid, true);

            public PageInfoResult GetPageCount() => new PageInfoResult((object)this._startPageNumber, PageInfoStatus.Valid, true);

            public PageInfoResult GetReportItemsOnCurrentPage(string itemName)
            {
                return PageInfoResult.Invalid;
            }

            public PageInfoResult GetPageNumberInSection() => this.GetPageNumber();

            public PageInfoResult GetPageCountInSection() => this.GetPageCount();

            public PageInfoResult GetCumulativePageNumber() => this.GetPageNumber();

            public PageInfoResult GetCumulativePageCount() => this.GetPageCount();
        }


        /// <summary>
        /// A provider that returns null for every request, so the factories can query it in the
        /// same way as a real one.
        /// </summary>
        private sealed class NullServiceProvider : System.IServiceProvider
        {
            public static readonly IServiceProvider Instance = new NullServiceProvider();
            private NullServiceProvider() { }
            public object GetService(Type serviceType) => null;
        }

        private delegate object ServiceFactory();
    }
}
