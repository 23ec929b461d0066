/*
 * Renders one section document page onto a graphics surface, either through a canvas item renderer
 * or through the page's own Draw call, and reports the page's size and orientation. Create keeps
 * the document's compatibility mode, line breaking and fonts factory, while CreateAnno fixes GDI
 * mode with anchored drawing. Every render locks the page object, which is the same lock PageModel
 * takes when it reads canvas items.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Core.Document.Drawing.GcGdi;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.Documents.Drawing;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model.PageSetup;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Represents page view that draws page using canvas item renderer.
	/// </summary>
	internal sealed class CanvasPageView : GraphicsPageView, IOrientedPageView, IGraphicsRenderer, IGcGraphicsRenderer
	{
		public static GraphicsPageView Create(Page page, CompatibilityModes compatibilityMode, LineBreakingAlgorithm lineBreaking, IDocumentFontsFactory fontsFactory)
		{
			return new CanvasPageView(page, compatibilityMode, lineBreaking, DrawOptions.Regular, fontsFactory);
		}

		/// <summary>
		/// With GDI mode, Render(Graphics) always takes the Draw branch, so that path never hands
		/// the null fonts factory to a renderer.
		/// </summary>
		public static GraphicsPageView CreateAnno(Page page)
		{
			return new CanvasPageView(page, CompatibilityModes.GDI, default(LineBreakingAlgorithm), DrawOptions.Anchored, null);
		}

		public override GrapeCity.Viewer.Common.Size Size
		{
			get
			{
				var size = _page.Size;
				return new GrapeCity.Viewer.Common.Size(size.Width, size.Height);
			}
		}

		public override void Render(System.Drawing.Graphics graphics)
		{
			// Cross-platform mode draws through a GDI-backed canvas item renderer, with hinting
			// chosen by the TrueTypeFontHinting setting.
			if (_compatibilityMode == CompatibilityModes.CrossPlatform)
			{
				// Passed to the renderer settings as Resources, and each collected value is
				// disposed after the page has rendered.
				var resources = new System.Collections.Generic.Dictionary<int, IDisposable>();
				var canvasItemRenderer = new GcGdiCanvasItemRenderer(graphics, SettingsExtensions.TrueTypeFontHinting ? FontHinting.GdiFit : FontHinting.Family, _fontsFactory, new GcCanvasItemRenderer.RendererSettings { Resources = resources, LineBreaking = _lineBreaking });
				lock (_page)
					_page.Render(canvasItemRenderer);
				foreach (var resource in resources.Values)
					resource.Dispose();
			}
			else
			{
				// Other modes let the page draw itself at full page size, at scale 1 on both axes,
				// with this view's draw options.
				lock (_page)
					_page.Draw(graphics, new RectangleF(PointF.Empty, _page.Size), System.Drawing.Text.TextRenderingHint.SystemDefault, 1, 1, _options);
			}
		}

		/// <summary>
		/// Always renders through the canvas item renderer, whatever the compatibility mode.
		/// </summary>
		public void Render(GcGraphics graphics, IImageConverterService imageConverter)
		{
			var resources = new System.Collections.Generic.Dictionary<int, IDisposable>();
			var canvasItemRenderer = new GcCanvasItemRenderer(graphics, _fontsFactory, new GcCanvasItemRenderer.RendererSettings { Resources = resources, LineBreaking = _lineBreaking });
			lock (_page)
				_page.Render(canvasItemRenderer);
			foreach (var resource in resources.Values)
				resource.Dispose();
		}

		/// <summary>
		/// Auto maps to null, Landscape to Landscape, and any other value to Portrait.
		/// </summary>
		public Orientation? Orientation
		{
			get
			{
				var or = _page.Orientation;
				return or == PageOrientation.Auto ? (Orientation?)null :
					or == PageOrientation.Landscape ? GrapeCity.Viewer.Common.Model.PageSetup.Orientation.Landscape :
					GrapeCity.Viewer.Common.Model.PageSetup.Orientation.Portrait;
			}
		}

		/// <summary>
		/// Only page is checked for null. fontsFactory may be null, as CreateAnno passes it.
		/// </summary>
		private CanvasPageView(Page page, CompatibilityModes compatibilityMode, LineBreakingAlgorithm lineBreaking, DrawOptions options, IDocumentFontsFactory fontsFactory)
			: base(DeviceKind.Screen)
		{
			if (page == null)
				throw new ArgumentNullException(nameof(page));
			_page = page;
			_compatibilityMode = compatibilityMode;
			_lineBreaking = lineBreaking;
			_options = options;
			_fontsFactory = fontsFactory;
		}

		private readonly Page _page;
		private readonly CompatibilityModes _compatibilityMode;
		private readonly LineBreakingAlgorithm _lineBreaking;
		private readonly DrawOptions _options;
		private readonly IDocumentFontsFactory _fontsFactory;
	}
}
