using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.Data
{
	/// <summary>
	/// Represents the container for the Spatial Data.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class SpatialData
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SpatialData"/> class.
		/// </summary>
		public SpatialData(GeoShape shape, IExpressionEvaluatorService scope)
			: this(shape, scope, false)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SpatialData"/> class.
		/// </summary>
		public SpatialData(GeoShape shape, IExpressionEvaluatorService scope, bool isDataBound)
		{
			// Values are set only here; the private setters keep an instance unchanged after
			// construction.
			Shape = shape;
			Scope = scope;
			IsDataBound = isDataBound;
		}

		/// <summary>
		/// Specifies shape of an element.
		/// </summary>
		public GeoShape Shape { get; private set; }

		/// <summary>
		/// Gets the scope for the spatial element.
		/// </summary>
		public IExpressionEvaluatorService Scope { get; private set; }

		/// <summary>
		/// Indicates whether data bind or not
		/// </summary>
		public bool IsDataBound { get; private set; }
	}
}
