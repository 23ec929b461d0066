/*
 * Adds the stepped-row-groups flag to the base list of per-group settings.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SteppedGroupSettings : GroupSettingsBase
	{
		internal bool SteppedRowGroups { get; set; }
	}
}
