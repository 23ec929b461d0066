/*
 * Draws a single layout area into a PNG or SVG image. Render draws content and background, and
 * RenderBackground draws only the background. Both go through RenderImpl, which sizes the target
 * from the area's twip dimensions and the DPI, creates a bitmap or SVG graphics surface, and wraps
 * it in a drawing canvas. It then hands the canvas to the shared graphical renderer with a context
 * from CreateRenderContext. The image comes back in a rewound memory stream that the caller owns.
 */
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Svg;

namespace GrapeCity.ActiveReports.ReportsCore.Rendering
{
  internal class ImageRenderer : IImageRenderer
  {
    /// <summary>
    /// Fallback resolution for a zero or negative DPI on either axis.
    /// </summary>
    private const int PixelsPerInch = 96;
    private const string LicenseKey = "YOUR_LICENSE_KEY";
    private readonly IRenderersFactory _renderersFactory;
    private readonly IFontsFactory _fonts;

    public ImageRenderer(IRenderersFactory renderersFactory, IFontsFactory fonts)
    {
      _renderersFactory = renderersFactory;
      // Without a fonts factory, the process-wide font collection is used.
      _fonts = fonts ?? GlobalFonts.Fonts;
    }

    public ImageInfo Render(ILayoutArea layoutArea, string mimeType, SizeF dpi)
    {
      return RenderImpl(layoutArea, mimeType, dpi, true, true, false);
    }

    public ImageInfo RenderBackground(ILayoutArea layoutArea, string mimeType, SizeF dpi)
    {
      // Only doContent is turned off here. The defaults keep background on and borders off.
      return RenderImpl(layoutArea, mimeType, dpi, false); 
    }
    
    private ImageInfo RenderImpl(ILayoutArea layoutArea, string mimeType, SizeF dpi, bool doContent = true, bool doBackground = true, bool doBorders = false)
    {
      var dpix = dpi.Width;
      var dpiy = dpi.Height;
      if (dpix <= 0)
        dpix = PixelsPerInch;
      if (dpiy <= 0)
        dpiy = PixelsPerInch;
      
      dpi = new SizeF(dpix, dpiy);

      // Area sizes are in twips, and a twip is 1/1440 inch. At 96 DPI, an area 2880 twips wide
      // becomes 2880*96/1440 = 192 pixels, truncated toward zero.
      var pixSize = new Size((int) (layoutArea.Width * dpi.Width / Measurement.TwipsPerInch),
        (int) (layoutArea.Height * dpi.Height / Measurement.TwipsPerInch));
      
      // An area under one pixel on either axis yields an empty ImageInfo instead of a zero-sized
      // surface.
      if (pixSize.Width < 1 || pixSize.Height < 1)
        return new ImageInfo();
      
      // Any MIME type other than exactly image/svg+xml produces PNG.
      bool svg = mimeType == "image/svg+xml";
      
      var imgBmp = svg
        ? null
        : new GcBitmap(pixSize.Width,
          pixSize.Height,
          false,
          dpi.Width,
          dpi.Height);

      // In the SVG case imgBmp is null. A using block on null is allowed and disposes nothing.
      using (imgBmp)
      {
        GcGraphics gcGraphics;
        
        if (svg)
        {
          gcGraphics = new GcSvgGraphics(pixSize.Width,pixSize.Height);
          ((GcSvgGraphics)gcGraphics).ApplyLicenseKey(LicenseKey);
        }
        else
        {
          imgBmp.ApplyLicenseKey(LicenseKey);
          gcGraphics = imgBmp.CreateGraphics(System.Drawing.Color.Transparent);
        }

        using (gcGraphics)
        {
          var lineBreaking = layoutArea.GetLineBreaking();
          using (var imageManager = new ImageManager(ImageConverterService.InstanceExport))
          using (var canvas = new GraphicsCanvas(gcGraphics, _fonts, new GraphicsCanvas.CanvasSettings
            {
              LineBreaking = lineBreaking,
              ImageManager = imageManager
            }))
          {
            var metricsProvider = new TextMetricsProvider(_fonts, new TextMetricsProvider.TextSettings
            {
              LineBreaking = lineBreaking
            });
            IDrawingCanvas drawingCanvas = canvas;
            using (var brushEx = drawingCanvas.CreateSolidBrush(System.Drawing.Color.Transparent))
            {
              // The canvas is cleared to transparent in area coordinates before the transform is
              // changed.
              drawingCanvas.FillRectangle(brushEx, new RectangleF(0f, 0f, layoutArea.Width, layoutArea.Height));

              // Shifting by the area's left and top puts the area's corner at the image origin, so
              // items positioned relative to the page land inside the image.
              drawingCanvas.Transform = MatrixEx.Translate(drawingCanvas.Transform, -layoutArea.Left, -layoutArea.Top);
              GraphicalRenderer.Instance.Render(CreateRenderContext(drawingCanvas,
                metricsProvider,
                _renderersFactory, doContent, doBackground, doBorders),
                layoutArea);
            }
            
            // The SVG document is saved while its graphics object is still alive. Returning here
            // also skips the PNG branch, which works on the bitmap that is null for SVG.
            if (svg)
            {
              var svgStream = new MemoryStream();
              ((GcSvgGraphics)gcGraphics).ToSvgDocument().Save(svgStream);
              svgStream.Position = 0;
              return new ImageInfo(svgStream, "image/svg+xml");
            }
          }
        }
        
        var pngStream = new MemoryStream();
        imgBmp.SaveAsPng(pngStream);
        // Both streams are rewound to zero so readers start at the image's first byte.
        pngStream.Position = 0;
        return new ImageInfo(pngStream, "image/png");
      }
    }

    private static GraphicsRenderContext CreateRenderContext(IDrawingCanvas canvas, ITextMetricsProvider metricsProvider, IRenderersFactory renderersFactory, bool doContent=true, bool doBackground=true, bool doBorders=false)
    {
      return new GraphicsRenderContext(new TargetDevice(), canvas, metricsProvider, renderersFactory, doContent: doContent, doBackground: doBackground, doBorders: doBorders);
    }

    /// <summary>
    /// Reports the rendering mode as preview and every other feature as unsupported. Renderers
    /// query these capabilities through the render context.
    /// </summary>
    private class TargetDevice : ITargetDevice
    {
      public DeviceCapabilities this[Features feature]
      {
        get
        {
          if (feature == Features.RenderingMode)
            return new DeviceCapabilities(true, TargetDeviceKind.Preview);
          return new DeviceCapabilities(false);
        }
      }
    }
  }
}
