using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Renders a map element compound by other spatial elements.
    /// </summary>
    internal sealed class MapElementRenderer2 : IMapRenderable
    {
        /// <summary>
        /// The map element lass
        /// </summary>
        private readonly IEnumerable<IMapSpatialElement> _elements;

        /// <summary>
        /// The map layer order
        /// </summary>
        private static readonly MapLayerLevel[] LevelOrder =
            {MapLayerLevel.Shadow, MapLayerLevel.Border, MapLayerLevel.Element, MapLayerLevel.MarkerAndLabel};

        /// <summary>
        /// Initializes a new instance of the <see cref="MapElementRenderer2" /> class.
        /// </summary>
        /// <param name="elements">The <see cref="IMapSpatialElement" /> that compose the new spatial element.</param>
        public MapElementRenderer2(IEnumerable<IMapSpatialElement> elements)
        {
            // A null sequence is rejected here so that Render never has to check for it; an empty
            // sequence is accepted and draws nothing.
            if (elements == null)
                throw new ArgumentNullException(nameof(elements));

            // The sequence is stored, not copied, so Render sees whatever it yields at the time of
            // each call.
            _elements = elements;
        }

        /// <summary>
        /// Gets the <see cref="IMapSpatialElement" /> that compose the this spatial element.
        /// </summary>
        private IEnumerable<IMapSpatialElement> Elements => _elements;

        #region IMapRenderable Members

        /// <summary>
        /// Renders the element over the plot area.
        /// </summary>
        /// <param name="device">The device that handles the request.</param>
        /// <param name="transform">The map transformation to apply.</param>
        public void Render(IMapRenderDevice device, IPointTransform transform)
        {
            // Elements with no shape, an empty shape or the Hidden flag get no renderer at all, so
            // they are skipped for every level.
            var layers = Elements.Where(a => a.Shape != null && !a.Shape.IsEmpty && !a.Hidden)
                    .Select(CreateSpatialElement).ToLazyItemCollection()
                ;

            // The outer loop runs over levels so that every layer's shadow is drawn before any
            // border, every border before any body, and markers and labels come last on top.
            // Swapping the loops would let one element's body cover a later element's shadow or
            // label.
            foreach (var level in LevelOrder)
                foreach (var layer in layers)
                    layer.Render(device, transform, level);

        }

        /// <summary>
        /// Creates <see cref="IMapLayerRenderer"/> from <see cref="IMapSpatialElement"/>
        /// </summary>
        /// <param name="element">Spatial element</param>
        /// <returns>Created <see cref="IMapLayerRenderer"/></returns>
        private static IMapLayerRenderer CreateSpatialElement(IMapSpatialElement element)
            =>
                element is IMapPolygonElement
                    ? (IMapLayerRenderer) new MapPolygonRenderer(element as IMapPolygonElement)
                    : element is IMapLineElement
                        ? new MapLineRenderer(element as IMapLineElement)
                        : (IMapLayerRenderer) new PointElementRenderer(element as IMapPointElement);

        #endregion
    }
}
