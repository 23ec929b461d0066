using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.Data;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Components.Map.Data
{
	/// <summary>
	/// Represents the container for the Simplified Spatial Data.
	/// </summary>
	/// <remarks>
	/// The container filters the empty shapes.
	/// </remarks>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class SimplifiedSpatialData : ISpatialDataProvider
	{
		/// <summary>
		/// Wraps simplified shapes whose source data carried element templates, so the templates
		/// survive simplification alongside the new shape.
		/// </summary>
		private class TemplatedSpatialData : SpatialData, IMapSpatialTemplates
		{
			public TemplatedSpatialData(SpatialData data, GeoShape shape)
				: base(shape, data.Scope, data.IsDataBound)
			{
				// Templates are copied only when the source implements IMapSpatialTemplates;
				// otherwise both stay null.
				var template = data as IMapSpatialTemplates;
				if (template != null)
				{
					Template = template.Template;
					MarkerTemplate = template.MarkerTemplate;
				}
			}

			public MapSpatialElementTemplate Template { get; private set; }

			public MapSpatialElementTemplate MarkerTemplate { get; private set; }
		}

		/// <summary>
		/// Built on first read of Data, so the source is enumerated and simplified once at most,
		/// and not at construction.
		/// </summary>
		private readonly Lazy<IItemCollection<SpatialData>> _data;

		/// <summary>
		/// Initializes a new instance of the <see cref="SimplifiedSpatialData"/> class.
		/// </summary>
		/// <param name="source">The source spatial data.</param>
		/// <param name="ratio">Simplification ratio.</param>
		/// <exception cref="ArgumentNullException"><paramref name="source"/> argument is <c>NULL</c> (<c>Nothing</c> in Visual Basic).</exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="ratio"/> argument is less then zero.</exception>
		public SimplifiedSpatialData(ISpatialDataProvider source, double ratio)
		{
			if (source == null)
				throw new ArgumentNullException(nameof(source));
			// A ratio of exactly zero is accepted; only negative values are rejected.
			if (ratio < 0)
				throw new ArgumentOutOfRangeException(nameof(ratio), "It should be greater than or equal to 0.");
			_data = new Lazy<IItemCollection<SpatialData>>(() => Process(source, ratio).ToLazyItemCollection());
		}

		/// <inheritdoc />
		public IEnumerable<SpatialData> Data => _data.Value;

		/// <summary>
		/// Shapes that simplify to empty are dropped, so the result can hold fewer items than the
		/// source; scope and data-bound flag carry over unchanged.
		/// </summary>
		private static IEnumerable<SpatialData> Process(ISpatialDataProvider source, double ratio)
		{
			var simplifier = new ShapeSimplifier(ratio);
			// The anonymous pair keeps the original item next to its simplified shape, so scope
			// and templates can still be read after filtering.
			return source.Data
				.Select(spatialData => new { spatialData, newShape = simplifier.Process(spatialData.Shape) })
				.Where(a => !a.newShape.IsEmpty)
				.Select(a => a.spatialData is IMapSpatialTemplates
					? (SpatialData)new TemplatedSpatialData(a.spatialData, a.newShape)
					: new SpatialData(a.newShape, a.spatialData.Scope, a.spatialData.IsDataBound));
		}
	}
}
