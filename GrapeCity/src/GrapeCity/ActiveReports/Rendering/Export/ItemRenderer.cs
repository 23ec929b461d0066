/*
 * Renders one layout area onto a single page produced by an IGenerator. Render initializes the
 * generator with the area's report and asks for page 1 sized to the area. It wraps that page
 * canvas in an InteractiveReportCanvas that collects interactive areas, then hands it to the
 * shared GraphicalRenderer. The area is shifted so its top-left corner lands at the page origin. A
 * private ITargetDevice tells renderers the target kind, the page size and which interactivity
 * flags are on.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Export
{
    /// <summary>
    /// This class used to generate an image file with rendered layout area inside.
    /// </summary>
    public sealed class ItemRenderer
    {
        private readonly IGenerator _generator;
        private readonly ILayoutArea _area;
        /// <summary>
        /// Both interactivity flags stay false when the two-argument constructor is used.
        /// </summary>
        private readonly bool _withInteractivity;
        private readonly bool _withInteractiveParameters;

        /// <summary>
        /// Initializes ItemRenderer instance.
        /// </summary>
        /// <param name="area">The layout area to generate image from.</param>
        /// <param name="generator">The generator - implements image output.</param>
        public ItemRenderer(ILayoutArea area, IGenerator generator)
        {
            // Arguments are stored without null checks, so a null generator or area only fails
            // once Render runs.
            _generator = generator;
            _area = area;
        }

        /// <summary>
        /// Initializes ItemRenderer instance that reports the given interactivity to the renderers.
        /// </summary>
        public ItemRenderer(ILayoutArea area, IGenerator generator, bool withInteractivity, bool withInteractiveParameters)
            : this(area, generator)
        {
            _withInteractivity = withInteractivity;
            _withInteractiveParameters = withInteractiveParameters;
        }

        /// <summary>
        /// Renders an item to whatever the provided generator generates.
        /// </summary>
        /// <param name="target">The desired report rendering target.</param>
        /// <param name="doContent">If true - renders item's content.</param>
        /// <param name="doBackground">If true - renders item's background.</param>
        /// <param name="doBorders">If true - renders item's borders.</param>
        public void Render(TargetDeviceKind target, bool doContent = true, bool doBackground = true, bool doBorders = false)
        {
            // Init runs before NewPage, with the report taken from the area itself.
            _generator.Init(LayoutAreaExtensions2.GetReport(_area));
            var canvas = _generator.NewPage(1, new SizeF(_area.Width, _area.Height));

            // The page canvas is disposed at the end only if it implements IDisposable; using
            // accepts the null that the cast gives otherwise.
            using (canvas as IDisposable)
            {
                // No delayed content queue is given, so delayed text support reports false and no
                // text is queued; the collector gathers the links for this area.
                var drawingCanvas = new InteractiveReportCanvas(canvas, null, new InteractiveAreaCollector(_area));

                // The content, background and borders flags go into the context so callers can
                // render parts separately; borders are off by default.
                var renderContext = new GraphicsRenderContext(
                    new TargetDevice(new SizeF(_area.Width, _area.Height), target, _withInteractivity, _withInteractiveParameters),
                    drawingCanvas, _generator.MetricsProvider, _generator.RenderersFactory, null, null,
                    doContent, doBackground, doBorders);

                // PreRender runs before the transform changes, so the text bounds it records are
                // in the area's own page coordinates.
                drawingCanvas.PreRender(_area);
                // Prepending the translation moves the area to the origin: an area at Left 100,
                // Top 40 draws its top-left corner at (0,0), matching the page size of Width by
                // Height.
                renderContext.Canvas.Transform = MatrixEx.Translate(renderContext.Canvas.Transform,
                    -_area.Left, -_area.Top, MatrixOrderEx.Prepend);
                GraphicalRenderer.Instance.Render(renderContext, _area);
                // Runs after drawing so bookmarks, toggles, sorting and chart links for the area
                // are recorded.
                drawingCanvas.PostRender(_area);
            }
        }

        /// <summary>
        /// Answers feature queries from fixed values captured at construction.
        /// </summary>
        private class TargetDevice : ITargetDevice
        {
            private readonly SizeF _size;
            private readonly TargetDeviceKind _target;
            private readonly bool _withInteractivity;
            private readonly bool _withInteractiveParameters;

            public TargetDevice(SizeF size, TargetDeviceKind target, bool withInteractivity, bool withInteractiveParameters)
            {
                _size = size;
                _target = target;
                _withInteractivity = withInteractivity;
                _withInteractiveParameters = withInteractiveParameters;
            }

            public DeviceCapabilities this[Features feature]
            {
                get
                {
                    // The whole area is one page whose size is truncated to whole units, so 200.7
                    // by 99.9 becomes 200 by 99.
                    if (feature == Features.FeaturePagination)
                        return new DeviceCapabilities(true, new SupportedPageInfo(0, 0, 0, 0, (int)_size.Width, (int)_size.Height));
                    if (feature == Features.TargetDevice)
                        return new DeviceCapabilities(true, _target);
                    if (feature == Features.FeatureInteractivity)
                        return new DeviceCapabilities(_withInteractivity, null);
                    if (feature == Features.FeatureInteractiveParameters)
                        return new DeviceCapabilities(_withInteractiveParameters, null);
                    // Any other feature is reported as unsupported.
                    return new DeviceCapabilities(false, null);
                }
            }
        }
    }
}
