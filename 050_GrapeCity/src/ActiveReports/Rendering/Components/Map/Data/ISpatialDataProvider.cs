/*
 * Supplies spatial data as a sequence; EditorBrowsable(Never) hides it from IntelliSense.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Rendering.Components.Map.Data
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface ISpatialDataProvider
	{
		IEnumerable<SpatialData> Data { get; }
	}
}
