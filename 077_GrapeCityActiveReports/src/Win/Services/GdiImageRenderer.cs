using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;

namespace GrapeCity.ActiveReports.Win.Services
{
#if !DEBUG    // hide in release version
    using System.ComponentModel;
    [EditorBrowsable(EditorBrowsableState.Never)]
#endif
    public sealed class GdiImageRenderer : Extensibility.Rendering.IImageRenderer
    {
        //constants
        private const int PixelsPerInch = 96;
        private readonly Extensibility.Rendering.IRenderersFactory _renderersFactory;
        private readonly IFontsFactory _fonts;
        private readonly Extensibility.Rendering.IImageRenderer _svgRenderer;

        [System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "GetEnhMetaFileBits")]
        private static extern int GetEnhMetaFileBits(int hemf, int cbBuffer, byte[] lpbBuffer);

        [System.Runtime.InteropServices.DllImport("gdi32", EntryPoint = "DeleteEnhMetaFile")]
        private static extern bool DeleteEnhMetaFile(int hemf);

        public GdiImageRenderer(Extensibility.Rendering.IRenderersFactory renderersFactory, IFontsFactory fonts, Extensibility.Rendering.IImageRenderer svgRenderer)
        {
            //Loading the assemblies at an early stage (BEFORE using "ImageRendererFactory.CreateRenderer(mimeType)" in an external assembly module and AFTER giving the library to the developer)
            //Assists to avoid performance issues when using dynamic load assembly (
            var tMetafile = typeof(Metafile).AssemblyQualifiedName;
            var tImageRenderer = typeof(Drawing.Gdi.GraphicsCanvasFactory)
                .AssemblyQualifiedName;

            _renderersFactory = renderersFactory;
            _fonts = fonts;
            _svgRenderer = svgRenderer;
        }

        /// <summary>
        /// Renders layout's content to image.
        /// </summary>
        /// <param name="mimeType">Mime type of image. See <see cref="GrapeCity.ActiveReports.Extensibility.Rendering.KnownImageTypes"/></param>
        /// <param name="dpi">DPI for area size converting.</param>
        /// <returns>Image stream and mime type.</returns>
        public Extensibility.Rendering.ImageInfo Render(Extensibility.Layout.ILayoutArea layoutArea, string mimeType, SizeF dpi)
        {
            if (mimeType == "image/svg+xml" && _svgRenderer != null)
            {
                return _svgRenderer.Render(layoutArea, mimeType, dpi);
            }
            return RenderInternal(layoutArea, mimeType, dpi);
        }
        /// <summary>
        /// Renders layout's background to image.
        /// </summary>
        /// <param name="mimeType">Mime type of image. See <see cref="GrapeCity.ActiveReports.Extensibility.Rendering.KnownImageTypes"/></param>
        /// <param name="dpi">DPI for area size converting.</param>
        /// <returns>Image stream and mime type.</returns>
        public Extensibility.Rendering.ImageInfo RenderBackground(Extensibility.Layout.ILayoutArea layoutArea, string mimeType, SizeF dpi)
        {
            if (mimeType == "image/svg+xml" && _svgRenderer != null)
            {
                return _svgRenderer.RenderBackground(layoutArea, mimeType, dpi);
            }
            return RenderInternal(layoutArea, mimeType, dpi, false);
        }

        // Do not inline this method because of Metafile !!!
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Extensibility.Rendering.ImageInfo RenderInternal(Extensibility.Layout.ILayoutArea layoutArea, string mimeType, SizeF dpi, bool doContent = true, bool doBackground = true, bool doBorders = false)
        {
            float dpiX = dpi.Width;
            float dpiY = dpi.Height;
            if (dpiX <= 0f)
                dpiX = PixelsPerInch;
            if (dpiY <= 0f)
                dpiY = PixelsPerInch;
            dpi = new SizeF(dpiX, dpiY);

            // layout area is measured in twips
            var imageSize = new System.Drawing.Size((int)(layoutArea.Width * dpi.Width / 1440f), (int)(layoutArea.Height * dpi.Height / 1440f));
            if (imageSize.Width < 1 || imageSize.Height < 1)
                return new Extensibility.Rendering.ImageInfo();

            System.Drawing.Image image = null;
            if (mimeType == "image/emf" || mimeType == "image/x-emf")
            {
                try
                {
                    image = CreateMetafile(imageSize);
                }
                catch (Exception)
                {
                    mimeType = "image/png";
                }
            }
            if (image == null)
            {
                var bitmap = new System.Drawing.Bitmap(imageSize.Width, imageSize.Height);
                bitmap.SetResolution(dpi.Width, dpi.Height);
                image = bitmap;
            }

            var output = new MemoryStream();
            using (image)
            {
                using (var graphics = System.Drawing.Graphics.FromImage(image))
                {
                    graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                    graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bicubic;
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
                    graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                    graphics.Clear(System.Drawing.Color.Transparent);

                    var lineBreaking = GrapeCity.ActiveReports.Configuration.SettingsExtensions.GetLineBreaking(layoutArea);
                    var fontHinting = GrapeCity.ActiveReports.Configuration.SettingsExtensions.IsTrueTypeFontHinting(layoutArea)
                        ? Drawing.Gdi.FontHinting.TrueType
                        : Drawing.Gdi.FontHinting.None;
                    var canvas = Drawing.Gdi.GraphicsCanvasFactory.Create(graphics, _fonts ?? GlobalFonts.Fonts, new Drawing.Gdi.GraphicsCanvasFactory.CanvasSettings
                    {
                        ImageConverterService = ReportsCore.Tools.ImageConverterService.InstanceViewer,
                        GraphicsUnit = System.Drawing.GraphicsUnit.Point,
                        LineBreaking = lineBreaking,
                        FontHinting = fontHinting
                    });
                    var metricsProvider = new TextMetricsProvider(_fonts ?? GlobalFonts.Fonts, new TextMetricsProvider.TextSettings { LineBreaking = lineBreaking });
                    canvas.Transform = MatrixEx.Translate(canvas.Transform, -layoutArea.Left, -layoutArea.Top, MatrixOrderEx.Prepend);
                    GrapeCity.ActiveReports.Rendering.GraphicalRenderer.Instance.Render(CreateRenderContext(canvas, metricsProvider, _renderersFactory, doContent, doBackground, doBorders), layoutArea);
                    (canvas as IDisposable)?.Dispose();
                }

                if (mimeType == "image/emf" || mimeType == "image/x-emf")
                {
                    try
                    {
                        return SaveMetafile(mimeType, image, output);
                    }
                    catch (Exception)
                    {
                    }
                }
                image.Save(output, System.Drawing.Imaging.ImageFormat.Png);
                output.Position = 0;
                return new Extensibility.Rendering.ImageInfo(output, "image/png");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static System.Drawing.Image CreateMetafile(System.Drawing.Size imageSize)
        {
            using (var bitmap = new System.Drawing.Bitmap(1, 1))
            using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
            {
                var hdc = graphics.GetHdc();
                var frame = new System.Drawing.Rectangle(0, 0, imageSize.Width, imageSize.Height);
                var metafile = new Metafile(hdc, frame, MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
                graphics.ReleaseHdc(hdc);
                return metafile;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Extensibility.Rendering.ImageInfo SaveMetafile(string mimeType, System.Drawing.Image nonScaledImage, MemoryStream output)
        {
            var handle = ((Metafile)nonScaledImage).GetHenhmetafile().ToInt32();
            try
            {
                var size = GetEnhMetaFileBits(handle, 0, null);
                var buffer = new byte[size];
                if (GetEnhMetaFileBits(handle, size, buffer) > 0)
                {
                    output.Write(buffer, 0, size);
                    output.Flush();
                }
            }
            finally
            {
                DeleteEnhMetaFile(handle);
            }
            output.Position = 0;
            return new Extensibility.Rendering.ImageInfo(output, mimeType);
        }

        private static GraphicsRenderContext CreateRenderContext(IDrawingCanvas canvas, Drawing.ITextMetricsProvider metricsProvider, Extensibility.Rendering.IRenderersFactory renderersFactory, bool doContent = true, bool doBackground = true, bool doBorders = false)
        {
            return new GraphicsRenderContext(new TargetDevice(), canvas, metricsProvider, renderersFactory, null, null, doContent, doBackground, doBorders);
        }

        private class TargetDevice : Extensibility.Layout.ITargetDevice
        {
            public Extensibility.Layout.DeviceCapabilities this[Extensibility.Layout.Features feature]
            {
                get
                {
                    if (feature != Extensibility.Layout.Features.TargetDevice)
                        return new Extensibility.Layout.DeviceCapabilities(false, null);
                    return new Extensibility.Layout.DeviceCapabilities(true, PageReportModel.TargetDeviceKind.All);
                }
            }
        }
    }
}
