using GrapeCity.ActiveReports.Rendering.Components.Map;

namespace SOLDENIX.ActiveReports.Core.Rendering.Internal
{
	internal interface IMapRenderable
	{
		void Render(IMapRenderDevice device, IPointTransform transform);
	}
}
