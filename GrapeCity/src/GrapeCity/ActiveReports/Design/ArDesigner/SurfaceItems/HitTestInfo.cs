namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	// Written for the build: declared nowhere in the tree; what the design surface's hit test found under a point (the
	// surface, and the control with its view and the part of it that was hit), as the surface, the section surfaces and
	// the behaviors read it. Empty (no surface) means nothing was hit.
	internal struct HitTestInfo
	{
		public static readonly HitTestInfo Empty = new HitTestInfo();

		public HitTestInfo(IDesignSurfaceItem surface, IControlItem controlItem, IControlItemView controlItemView, HitTestPoints hitPoint)
		{
			Surface = surface;
			ControlItem = controlItem;
			ControlItemView = controlItemView;
			HitPoint = hitPoint;
		}

		public static HitTestInfo ForSurface(IDesignSurfaceItem surface) => new HitTestInfo(surface, null, null, default);

		public IDesignSurfaceItem Surface { get; }

		public IControlItem ControlItem { get; }

		public IControlItemView ControlItemView { get; }

		public HitTestPoints HitPoint { get; }

		public bool IsEmpty => Surface == null;
	}
}
