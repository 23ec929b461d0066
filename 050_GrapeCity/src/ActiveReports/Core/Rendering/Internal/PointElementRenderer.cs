/*
 * Draws map point elements in two passes chosen by the layer level. The element pass draws a
 * marker with its shadow at every point of a point or multipoint shape, and the marker-and-label
 * pass draws the marker's label once. Both passes first shift the incoming transform by the
 * element's offsets; other levels draw nothing.
 */
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class PointElementRenderer : IMapLayerRenderer
	{
		private readonly IMapPointElement _element;

		public PointElementRenderer(IMapPointElement element)
		{
			_element = element ?? throw new System.ArgumentNullException(nameof(element));
		}

		public void Render(IMapRenderDevice device, IPointTransform transform, MapLayerLevel level)
		{
			// The element's offsets are applied to the transform before either pass, so markers
			// and labels shift together.
			transform = MapTransforms.PrependOffset(transform, _element.OffsetX, _element.OffsetY);

			switch (level)
			{
				case MapLayerLevel.Element:
					RenderElement(device, transform);
					break;
				case MapLayerLevel.MarkerAndLabel:
					RenderMapMarkerAndLabel(device, transform);
					break;
			}
		}

		private void RenderElement(IMapRenderDevice device, IPointTransform transform)
		{
			var shape = _element.Shape;

			if (shape is GeoPoint)
			{
				RenderGeoPoint(device, transform, shape as GeoPoint);
			}
			else if (shape is GeoMultiPoint)
			{
				RenderGeoMultipoint(device, transform, shape as GeoMultiPoint);
			}
		}

		private void RenderGeoPoint(IMapRenderDevice device, IPointTransform transform, GeoPoint point)
		{
			var position = MapTransforms.Transform(transform, point.Center);

			_element.Marker.Render(device, position, _element.Transparency, _element.ShadowIntensity);
		}

		private void RenderGeoMultipoint(IMapRenderDevice device, IPointTransform transform, GeoMultiPoint multipoint)
		{
			foreach (var point in multipoint.Points)
			{
				RenderGeoPoint(device, transform, point);
			}
		}

		private void RenderMapMarkerAndLabel(IMapRenderDevice device, IPointTransform transform)
		{
			// Returns before any geometry is examined when there is no label to draw.
			if (string.IsNullOrEmpty(_element.Marker.Label))
			{
				return;
			}

			var shape = _element.Shape;

			PointF point;

			if (shape is GeoPoint)
			{
				point = (shape as GeoPoint).Center;
			}
			else if (shape is GeoMultiPoint && (shape as GeoMultiPoint).Points.Any())
			{
				// A multipoint gets a marker at every point but only one label, placed at its
				// first point.
				point = (shape as GeoMultiPoint).Points.First().Center;
			}
			else
			{
				// NaN marks an empty multipoint or any other shape, and the check below then skips
				// drawing.
				point = new PointF(float.NaN, float.NaN);
			}

			if (float.IsNaN(point.X) || float.IsNaN(point.Y))
			{
				return;
			}

			var position = MapTransforms.Transform(transform, point);

			// marker label
			_element.Marker.DrawLabel(device, position, _element.Transparency);
		}
	}
}
