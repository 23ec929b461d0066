/*
 * Returns a sequence of map spatial elements each time it is asked.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IMapElementProvider
	{
		IEnumerable<IMapSpatialElement> RequestElements();
	}
}
