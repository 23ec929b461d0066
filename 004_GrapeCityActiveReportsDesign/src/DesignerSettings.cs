using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// The design surface options that the designer registers as a service (the Designer control's LockControls and
	/// ShowDataSourceIcon are kept here); the section report designer registers a default one when its host gives none.
	/// </summary>
	internal class DesignerSettings : IDesignerSettings, IDesignSurfaceOptions, ILockableControls
	{
		public bool LockControls { get; set; }

		public bool ShowDataSourceIcon { get; set; } = true;
	}
}
