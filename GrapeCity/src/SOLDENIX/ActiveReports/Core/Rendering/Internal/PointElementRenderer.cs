/*
 * Renders a map point element in two passes chosen by layer level: a marker with its shadow at
 * every geo point, and one text label. The element's offset is prepended to the incoming transform
 * on each call, so geo coordinates are converted with that offset before the marker helpers draw
 * at the resulting location.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using System;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class PointElementRenderer : IMapLayerRenderer
	{
		private readonly IMapPointElement element;

		/// <summary>
		/// Throws ArgumentNullException for a null element, so the other members use it without
		/// checking.
		/// </summary>
		public PointElementRenderer(IMapPointElement element)
		{
			if (element == null)
				throw new ArgumentNullException(nameof(element));
			this.element = element;
		}

		public void Render(IMapRenderDevice device, IPointTransform transform, MapLayerLevel level)
		{
			transform = TransformHelper.PrependOffset(transform, element.OffsetX, element.OffsetY);
			// Levels other than Element and MarkerAndLabel draw nothing.
			switch (level)
			{
				case MapLayerLevel.Element:
					RenderElement(device, transform);
					break;
				case MapLayerLevel.MarkerAndLabel:
					RenderLabel(device, transform);
					break;
			}
		}

		/// <summary>
		/// Shapes other than GeoPoint or GeoMultiPoint draw nothing; a multipoint draws the full
		/// marker at each of its points.
		/// </summary>
		private void RenderElement(IMapRenderDevice device, IPointTransform transform)
		{
			var shape = element.Shape;
			if (shape is GeoPoint point)
				RenderPoint(device, transform, point);
			else if (shape is GeoMultiPoint)
				RenderMultiPoint(device, transform, shape as GeoMultiPoint);
		}

		private void RenderPoint(IMapRenderDevice device, IPointTransform transform, GeoPoint point)
		{
			var location = TransformHelper.Transform(transform, point.Center);
			element.Marker.Render(device, location, element.Transparency, element.ShadowIntensity);
		}

		private void RenderMultiPoint(IMapRenderDevice device, IPointTransform transform, GeoMultiPoint multiPoint)
		{
			foreach (var point in multiPoint.Points)
				RenderPoint(device, transform, point);
		}

		/// <summary>
		/// The label is drawn once per element, at the first point of a multipoint. NaN marks the
		/// cases with no usable point (an empty multipoint or another shape type), and the method
		/// then returns without drawing.
		/// </summary>
		private void RenderLabel(IMapRenderDevice device, IPointTransform transform)
		{
			if (string.IsNullOrEmpty(element.Marker.Label))
				return;
			var shape = element.Shape;
			PointF center;
			if (shape is GeoPoint point)
				center = point.Center;
			else if (shape is GeoMultiPoint && (shape as GeoMultiPoint).Points.Any())
				center = (shape as GeoMultiPoint).Points.First().Center;
			else
				center = new PointF(float.NaN, float.NaN);
			if (float.IsNaN(center.X) || float.IsNaN(center.Y))
				return;
			var location = TransformHelper.Transform(transform, center);
			element.Marker.DrawLabel(device, location, element.Transparency);
		}
	}
}
