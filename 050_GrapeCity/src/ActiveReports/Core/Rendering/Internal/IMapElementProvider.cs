using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Singular shapes collection contract.
	/// </summary>
	internal interface IMapElementProvider
	{
		/// <summary>
		/// Returns an IEnumerable, so enumerating the result twice may repeat the work.
		/// </summary>
		IEnumerable<Extensibility.Rendering.Components.Map.IMapSpatialElement> RequestElements();
	}
}
