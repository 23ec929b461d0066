/*
 * Design surface switches for locking controls and showing the data source icon.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface IDesignSurfaceOptions
	{
		bool LockControls { get; set; }

		bool ShowDataSourceIcon { get; set; }
	}
}
