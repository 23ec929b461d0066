/*
 * Exposes a map distance scale's fill color, border color and scale factor to the renderer, on top
 * of the dockable sub-item base. The constructor only sets up deferred work. The two colors are
 * evaluated from the definition's expressions on their first read. The viewport arrives already
 * wrapped in a Lazy and is unwrapped only when ScaleFactor is read. The evaluator and viewport
 * source must therefore still be usable whenever these properties are first read, not only during
 * construction.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using Map = GrapeCity.ActiveReports.PageReportModel.Map;
using MapDistanceScale = GrapeCity.ActiveReports.PageReportModel.MapDistanceScale;
using MapDockPosition = GrapeCity.ActiveReports.PageReportModel.MapDockPosition;
using IMapDistanceScale = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.IMapDistanceScale;
using IMapDockableSubItem = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.IMapDockableSubItem;
using IMapSubItem = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.IMapSubItem;
using IMapViewport = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.IMapViewport;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using MapDockableSubItem = GrapeCity.ActiveReports.Rendering.Components.Map.MapDockableSubItem;
	/// <summary>
	/// A model that encompasses all the properties for rendering
	/// a Map DistanceScale item.
	/// </summary>
	internal class DistanceScaleItem : MapDockableSubItem, IMapDistanceScale
	{
		private readonly Lazy<IMapViewport> _viewport;
		private readonly Lazy<Color> _scaleColor;
		private readonly Lazy<Color> _scaleBorderColor;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="scale">The original definition of the report component</param>
		/// <param name="evaluator">IExpressionEvaluatorService</param>
		/// <param name="styleFactory">IStyleFactory</param>
		/// <param name="actionFactory">IActionFactory</param>
		/// <param name="viewport">IMapViewport</param>
		/// <param name="shadowIntensity">Shadow intensity</param>
		public DistanceScaleItem(MapDistanceScale scale, IExpressionEvaluatorService evaluator, IStyleFactory styleFactory,
			IActionFactory actionFactory, Lazy<IMapViewport> viewport, Lazy<double> shadowIntensity) : base(scale, evaluator, styleFactory, actionFactory, shadowIntensity)
		{
			// The second argument to Evaluate is a color name used as the default: white for the
			// fill, dark gray for the border. The result is turned into a Color by ToColor, and
			// the Lazy caches it so the expression runs at most once.
			_scaleColor = new Lazy<Color>(() => evaluator.Evaluate(scale.ScaleColor, Color.White.Name).ToColor());
			_scaleBorderColor = new Lazy<Color>(() => evaluator.Evaluate(scale.ScaleBorderColor, Color.DarkGray.Name).ToColor());
			_viewport = viewport;
		}

		private IMapViewport Viewport => _viewport.Value;

		public Color ScaleColor => _scaleColor.Value;

		public Color ScaleBorderColor => _scaleBorderColor.Value;

		/// <summary>
		/// Not cached here: each read asks the viewport, and the first read creates that viewport
		/// through the supplied Lazy.
		/// </summary>
		public double ScaleFactor => Viewport.ScaleFactor;
	}
}
