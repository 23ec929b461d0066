namespace GrapeCity.ActiveReports.Design.ArDesigner.DesignerSurface
{
	/// <summary>
	/// A control item with the section item it is listed under (written from SnapLineSurface, which pairs them to
	/// keep a cross-section control only under its parent section).
	/// </summary>
	internal readonly struct SectionControlPair<TSection, TControl>
	{
		public readonly TSection section;
		public readonly TControl controlItem;

		public SectionControlPair(TSection section, TControl controlItem)
		{
			this.section = section;
			this.controlItem = controlItem;
		}
	}
}
