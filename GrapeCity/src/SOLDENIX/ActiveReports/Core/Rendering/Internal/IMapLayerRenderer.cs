/*
 * Renders a map layer at a given level onto a device through a point transform.
 */
using GrapeCity.ActiveReports.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IMapLayerRenderer
	{
		void Render(IMapRenderDevice device, IPointTransform transform, MapLayerLevel level);
	}
}
