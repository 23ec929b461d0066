/*
 * How much of a cache to clear: nothing, part of it, or all.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Caches
{
	internal enum CacheClearMode
	{
		None,
		Partially,
		All
	}
}
