/*
 * Draws map spatial elements in layered passes. Elements that are hidden or have no non-empty
 * shape are dropped, and each remaining element gets a renderer for its kind: polygon, line or
 * point. Every renderer is then called once per layer level, so all shadows are drawn before all
 * borders, then element bodies, then markers and labels.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  internal sealed class MapSpatialElementRenderer : IMapRenderable
  {
    private readonly IEnumerable<IMapSpatialElement> _elements;

    public MapSpatialElementRenderer(IEnumerable<IMapSpatialElement> elements)
    {
      if (elements == null)
      {
        throw new ArgumentNullException(nameof(elements));
      }

      _elements = elements;
    }

    private IEnumerable<IMapSpatialElement> _Elements { get { return _elements; } }

    /// <summary>
    /// The order of this array is the drawing order across all elements, so one element's shadow or
    /// border cannot be painted over a neighbor's body.
    /// </summary>
    private static readonly MapLayerLevel[] LevelOrder = new MapLayerLevel[]
    {
      MapLayerLevel.Shadow,
      MapLayerLevel.Border,
      MapLayerLevel.Element,
      MapLayerLevel.MarkerAndLabel
    };

    public void Render(
      IMapRenderDevice device,
      IPointTransform context)
    {
      var els = _Elements.
        Where(e => ((e.Shape != null && !e.Shape.IsEmpty) && !e.Hidden)).
        Select(ToMapElement).
        ToLazyItemCollection();

      // With four levels, n visible elements lead to 4n Render calls, and each renderer draws only
      // its part for the level it is given.
      foreach (var level in LevelOrder)
      {
        foreach (var el in els)
        {
          el.Render(device, context, level);
        }
      }
    }

    private static IMapLayerRenderer ToMapElement(IMapSpatialElement element)
    {
      if (element is IMapPolygonElement)
      {
        return new PolygonElementRenderer(element as IMapPolygonElement);
      }
      else if (element is IMapLineElement)
      {
        return new MapLineRenderer(element as IMapLineElement);
      }
      else
      {
        // Any element that is neither a polygon nor a line ends up here; if it is not a point
        // element either, the as cast passes null.
        return new PointElementRenderer(element as IMapPointElement);
      }
    }
  }
}
