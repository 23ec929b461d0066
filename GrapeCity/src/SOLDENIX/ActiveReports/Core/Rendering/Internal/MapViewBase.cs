/*
 * Computes a map view's centre in map coordinates from the elements that a derived view selects,
 * and gives derived views a zoom-based layer visibility test. The selection, the bounds and both
 * centre coordinates are lazy, so SelectElements runs on the first read of either coordinate.
 */
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal abstract partial class MapViewBase<T> : MapViewBase2, IMapView where T : GrapeCity.ActiveReports.PageReportModel.MapView
	{
		private readonly Lazy<double> _centerX;
		private readonly Lazy<double> _centerY;

		public double CenterX => _centerX.Value;

		public double CenterY => _centerY.Value;

		/// <summary>
		/// The units are fixed to coordinates, matching the coordinate-space centre computed from
		/// element bounds.
		/// </summary>
		public MapViewCenterUnits CenterUnits => MapViewCenterUnits.Coordinates;

		/// <summary>
		/// The centre is the middle of the bounds of the elements the view selects; with none
		/// selected it is NaN, which the viewport renderer takes as the middle of its bounds.
		/// </summary>
		protected MapViewBase(T definition, IMap map, IExpressionEvaluatorService evaluator) : base(definition, evaluator)
		{
			// Both coordinates share one bounds value, so SelectElements and GetBounds run once
			// for the pair. For example, bounds with X 10 and Width 20 give CenterX 20.
			var bounds = new Lazy<RectangleF?>(() => GetBounds(SelectElements(definition, map, evaluator)));
			_centerX = new Lazy<double>(() => bounds.Value.HasValue ? bounds.Value.Value.X + bounds.Value.Value.Width / 2.0 : double.NaN);
			_centerY = new Lazy<double>(() => bounds.Value.HasValue ? bounds.Value.Value.Y + bounds.Value.Value.Height / 2.0 : double.NaN);
		}

		protected abstract IEnumerable<IMapSpatialElement> SelectElements(T definition, IMap map, IExpressionEvaluatorService evaluator);

		private static RectangleF? GetBounds(IEnumerable<IMapSpatialElement> elements)
		{
			// Each shape's bounds are shifted by its element's offset before the combined bounds
			// are taken, so a shape at X 5 with OffsetX 3 counts at X 8.
			return RectangleExtensions.GetBounds(elements.Select(x => new RectangleF(x.Shape.Bounds.X + (float)x.OffsetX, x.Shape.Bounds.Y + (float)x.OffsetY, x.Shape.Bounds.Width, x.Shape.Bounds.Height)));
		}

		/// <summary>
		/// Visible layers always pass. ZoomBased layers pass when Zoom lies in the inclusive range
		/// from MinZoom to MaxZoom, so a range of 50 to 200 admits a zoom of 200. Any other mode
		/// fails.
		/// </summary>
		protected bool IsLayerVisible(IMapLayer layer)
		{
			if (layer.VisibilityMode == MapVisibilityMode.Visible ||
			    layer.VisibilityMode == MapVisibilityMode.ZoomBased && (layer.MinZoom <= Zoom && layer.MaxZoom >= Zoom))
			{
				return true;
			}

			return false;
		}
	}
}
