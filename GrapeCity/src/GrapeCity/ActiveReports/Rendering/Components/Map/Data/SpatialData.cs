using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;

namespace GrapeCity.ActiveReports.Rendering.Components.Map.Data
{
	/// <summary>
	/// This type supports the Spatial Expressions and is not intended to be used directly from your code.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class SpatialData
	{
		/// <summary>
		/// Items made this way count as not data bound.
		/// </summary>
		public SpatialData(GeoShape shape, IExpressionEvaluatorService scope) : this(shape, scope, false)
		{
		}

		/// <summary>
		/// Shape, scope and the data-bound flag are fixed at construction; derived items copy them
		/// rather than changing them.
		/// </summary>
		public SpatialData(GeoShape shape, IExpressionEvaluatorService scope, bool isDataBound)
		{
			Shape = shape;
			Scope = scope;
			IsDataBound = isDataBound;
		}

		public GeoShape Shape { get; private set; }

		public IExpressionEvaluatorService Scope { get; private set; }

		public bool IsDataBound { get; private set; }
	}
}
