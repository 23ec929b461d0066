/*
 * Renders a section-document page onto a GDI+ Graphics for the screen, in one of two ways chosen
 * by the compatibility mode given at creation. Cross-platform mode walks the page through a GcGdi
 * canvas renderer that collects drawing resources in a dictionary and disposes them after the
 * pass; any other mode uses the page's own GDI drawing with the stored draw options. Create draws
 * page items, CreateAnno draws annotations in GDI mode, and the view also reports the page size
 * and any explicit orientation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Core.Document.Drawing.GcGdi;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model.PageSetup;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal sealed class SectionPageView : GraphicsPageView, IOrientedPageView
    {
        private readonly Page _page;
        private readonly CompatibilityModes _compatibilityMode;
        private readonly LineBreakingAlgorithm _lineBreaking;
        private readonly DrawOptions _options;
        private readonly IDocumentFontsFactory _fontsFactory;

        public static GraphicsPageView Create(Page page, CompatibilityModes compatibilityMode, LineBreakingAlgorithm lineBreaking, IDocumentFontsFactory fontsFactory)
        {
            return new SectionPageView(page, compatibilityMode, lineBreaking, DrawOptions.DrawPageItems, fontsFactory);
        }

        public static GraphicsPageView CreateAnno(Page page)
        {
            // The fonts factory can be null here because GDI mode never reaches the branch that
            // uses it.
            return new SectionPageView(page, CompatibilityModes.GDI, LineBreakingAlgorithm.Unicode, DrawOptions.DrawAnno, null);
        }

        private SectionPageView(Page page, CompatibilityModes compatibilityMode, LineBreakingAlgorithm lineBreaking, DrawOptions options, IDocumentFontsFactory fontsFactory)
            : base(DeviceKind.Screen)
        {
            if (page == null)
                throw new ArgumentNullException("page");
            _page = page;
            _compatibilityMode = compatibilityMode;
            _lineBreaking = lineBreaking;
            _options = options;
            _fontsFactory = fontsFactory;
        }

        public override GrapeCity.Viewer.Common.Size Size
        {
            get { return new GrapeCity.Viewer.Common.Size(_page.Size.Width, _page.Size.Height); }
        }

        public override void Render(Graphics graphics)
        {
            if (_compatibilityMode == CompatibilityModes.CrossPlatform)
            {
                // Filled by the renderer during this call and owned by it.
                var resources = new Dictionary<int, IDisposable>();
                var renderer = new GcGdiCanvasItemRenderer(graphics, _fontsFactory, new GcCanvasItemRenderer.RendererSettings { Resources = resources, LineBreaking = _lineBreaking });
                _page.Render(renderer);
                // Disposed only after the whole page is drawn, once the renderer no longer needs
                // them.
                foreach (var resource in resources.Values)
                    resource.Dispose();
            }
            else
            {
                // Draws at the origin in the page's own size with scale 1 on both axes, so page
                // units map directly onto the Graphics units.
                PageExtensions.Draw(_page, graphics, new RectangleF(PointF.Empty, _page.Size), TextRenderingHint.SystemDefault, 1f, 1f, _options);
            }
        }

        public Orientation? Orientation
        {
            get
            {
                // Default maps to null so callers can tell an unspecified orientation from an
                // explicit Portrait.
                if (_page.Orientation != PageOrientation.Default)
                    return _page.Orientation == PageOrientation.Landscape ? GrapeCity.Viewer.Common.Model.PageSetup.Orientation.Landscape : GrapeCity.Viewer.Common.Model.PageSetup.Orientation.Portrait;
                return null;
            }
        }
    }
}
