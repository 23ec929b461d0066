using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
	/// <summary>
	/// Represents a Cartographic layer of a rendered map.
	/// </summary>
	/// <remarks>
	/// For the list of classes and their members you should use on Section Report, see <see cref="ActiveReports.Export.Rdlx.Section.Extensibility"/>.
	/// </remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class MapLayer : IMapLayer
	{
		/// <summary>
		/// Zoom limits, transparency and visibility mode are evaluated once, on first read, in the
		/// layer's own scope.
		/// </summary>
		private readonly Lazy<double> _minZoom;

		private readonly Lazy<double> _maxZoom;

		private readonly Lazy<double> _transparency;

		private readonly Lazy<MapVisibilityMode> _visibilityMode;

		/// <summary>
		/// Initializes a new instance of the <see cref="MapLayer"/> class.
		/// </summary>
		/// <param name="definition">The map layer page report definition.</param>
		/// <param name="layerScope">A scope expression evaluate service.</param>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="definition"/> cannot be null.</para>
		/// <para><paramref name="layerScope"/> cannot be null.</para>
		/// </exception>
		protected MapLayer(PageReportModel.MapLayer definition, IExpressionEvaluatorService layerScope)
		{
			if (definition == null)
				throw new ArgumentNullException(nameof(definition));

			if (layerScope == null)
				throw new ArgumentNullException(nameof(layerScope));

			// The name is read straight away rather than lazily, so layer lookup by name does not
			// evaluate any expression.
			Name = definition.Name;
			// Defaults when unset: minimum zoom 50, maximum zoom 200, transparency 0, and always
			// visible.
			_minZoom = new Lazy<double>(() => layerScope.Evaluate(definition.MinimumZoom, 50.0));
			_maxZoom = new Lazy<double>(() => layerScope.Evaluate(definition.MaximumZoom, 200.0));
			_transparency = new Lazy<double>(() => layerScope.Evaluate(definition.Transparency, 0.0));
			_visibilityMode = new Lazy<MapVisibilityMode>(() => layerScope.Evaluate(definition.VisibilityMode, MapVisibilityMode.Visible));
		}

		/// <summary>
		/// Gets the Lazy-transparency value of the map layer.
		/// </summary>
		protected Lazy<double> Transparency => _transparency;

		public string Name { get; private set; }

		public double MinZoom => _minZoom.Value;

		public double MaxZoom => _maxZoom.Value;

		/// <summary>
		/// The interface reads the cached value, while derived classes get the Lazy itself and can
		/// choose when to evaluate it.
		/// </summary>
		double IMapLayer.Transparency => Transparency.Value;
		public MapVisibilityMode VisibilityMode => _visibilityMode.Value;
	}
}
