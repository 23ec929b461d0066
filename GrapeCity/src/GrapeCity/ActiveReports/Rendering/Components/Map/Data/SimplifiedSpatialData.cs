/*
 * Wraps another spatial data provider and passes each item's shape through a ShapeSimplifier built
 * from the given ratio. Nothing is read from the source until Data is first read, and the result
 * is then cached. Items whose processed shape is empty are dropped. The remaining items keep their
 * Scope and IsDataBound, and items that carry map templates also keep those templates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components.Map.Data
{
	/// <summary>
	/// This type supports the Spatial Expressions and is not intended to be used directly from your code.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class SimplifiedSpatialData : ISpatialDataProvider
	{
		/// <summary>
		/// Built once, on the first access of Data; Lazy's default mode lets concurrent first
		/// readers share a single result.
		/// </summary>
		private readonly Lazy<IItemCollection<SpatialData>> _data;

		public SimplifiedSpatialData(ISpatialDataProvider source, double ratio)
		{
			if (source == null)
			{
				throw new ArgumentNullException(nameof(source));
			}

			// Zero is accepted and only negative ratios throw; both checks run at construction
			// even though processing is deferred.
			if (ratio < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(ratio), "It should be greater than or equal to 0.");
			}

			_data = new Lazy<IItemCollection<SpatialData>>(() => Process(source, ratio).ToLazyItemCollection());
		}

		public IEnumerable<SpatialData> Data => _data.Value;

		private static IEnumerable<SpatialData> Process(ISpatialDataProvider source, double ratio)
		{
			var simplifier = new ShapeSimplifier(ratio);
			// One simplifier instance is shared by every item of the source.
			return source.Data.Select(item => new { spatialData = item, newShape = simplifier.Process(item.Shape) })
				.Where(pair => !pair.newShape.IsEmpty)
				.Select(pair => pair.spatialData is IMapSpatialTemplates ? new TemplatedSpatialData(pair.spatialData, pair.newShape) : new SpatialData(pair.newShape, pair.spatialData.Scope, pair.spatialData.IsDataBound));
		}

		/// <summary>
		/// Rebuilding a templated item as a plain SpatialData would lose Template and
		/// MarkerTemplate, so this subclass carries them over.
		/// </summary>
		private class TemplatedSpatialData : SpatialData, IMapSpatialTemplates
		{
			public TemplatedSpatialData(SpatialData source, GeoShape shape) : base(shape, source.Scope, source.IsDataBound)
			{
				var item = source as IMapSpatialTemplates;
				// The constructor takes any SpatialData; when the source has no templates, both
				// properties stay null.
				if (item != null)
				{
					Template = item.Template;
					MarkerTemplate = item.MarkerTemplate;
				}
			}

			public MapSpatialElementTemplate Template { get; private set; }

			public MapSpatialElementTemplate MarkerTemplate { get; private set; }
		}
	}
}
