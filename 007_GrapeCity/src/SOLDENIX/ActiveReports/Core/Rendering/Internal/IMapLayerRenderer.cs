using GrapeCity.ActiveReports.Rendering.Components.Map;

namespace SOLDENIX.ActiveReports.Core.Rendering.Internal
{
	internal interface IMapLayerRenderer
	{
		void Render(IMapRenderDevice device, IPointTransform transform, MapLayerLevel level);
	}
}
