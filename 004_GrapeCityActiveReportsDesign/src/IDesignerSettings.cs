/*
 * Declares two settable designer flags: locking controls and showing the data source icon.
 */
namespace GrapeCity.ActiveReports.Design
{
	internal interface IDesignerSettings
	{
		bool LockControls { get; set; }

		bool ShowDataSourceIcon { get; set; }
	}
}
