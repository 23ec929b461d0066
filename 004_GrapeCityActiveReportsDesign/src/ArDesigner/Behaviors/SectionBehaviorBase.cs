/*
 * Gives section behaviors access to their section surface and, through it, to the design view, its
 * container surface and the designer host. The behaviors group passed to the base class is the
 * section's own BehaviorsList.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal abstract class SectionBehaviorBase : BehaviorBase
	{
		private readonly SectionSurface _surfaceItem;

		/// <summary>
		/// surfaceItem must not be null, because it is dereferenced in the base call before the
		/// field is assigned.
		/// </summary>
		protected SectionBehaviorBase(SectionSurface surfaceItem) : base(surfaceItem.BehaviorsList)
		{
			_surfaceItem = surfaceItem;
		}

		public SurfaceItemBase SurfaceItem
		{
			get { return _surfaceItem; }
		}

		public DesignSurfaceView HostControl
		{
			get { return _surfaceItem.DesignSurfaceView; }
		}

		public DesignerSurface.IDesignSurface ContainerSurface
		{
			get { return HostControl.ContainerSurface; }
		}

		public System.ComponentModel.Design.IDesignerHost DesignerHost
		{
			get { return _surfaceItem.DesignerHost; }
		}
	}
}
