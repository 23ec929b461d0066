using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Single item renderer contract.
	/// </summary>
	internal interface IMapRenderable
	{
		/// <summary>
		/// Draws onto the device, mapping coordinates through the given point transform.
		/// </summary>
		void Render(GrapeCity.ActiveReports.Rendering.Components.Map.IMapRenderDevice device, IPointTransform renderer);
	}
}
