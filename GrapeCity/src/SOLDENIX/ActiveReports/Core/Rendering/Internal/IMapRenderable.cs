/*
 * Draws itself onto a map device through a point transform.
 */
using GrapeCity.ActiveReports.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IMapRenderable
	{
		void Render(IMapRenderDevice device, IPointTransform transform);
	}
}
