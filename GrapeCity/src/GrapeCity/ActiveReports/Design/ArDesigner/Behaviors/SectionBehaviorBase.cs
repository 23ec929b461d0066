/*
 * Base for behaviors bound to one SectionSurface. It registers the behavior in that surface's
 * BehaviorsList and exposes the surface, its design view, the container surface and the designer
 * host.
 */
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.DesignerSurface;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	abstract internal class SectionBehaviorBase : BehaviorBase
	{
		private readonly SectionSurface _surfaceItem;

		protected SectionBehaviorBase(SectionSurface surface)
			: base(surface.BehaviorsList)
		{
			_surfaceItem = surface;
		}

		public SurfaceItemBase SurfaceItem { get { return _surfaceItem; } }
		/// <summary>
		/// Each property reads through the section on every call, so it reflects the surface's
		/// current view and host rather than a value cached here.
		/// </summary>
		public DesignSurfaceView HostControl { get { return _surfaceItem.DesignSurfaceView; } }
		public IDesignSurface ContainerSurface { get { return HostControl.ContainerSurface; } }
		public IDesignerHost DesignerHost { get { return _surfaceItem.DesignerHost; } }
	}
}
