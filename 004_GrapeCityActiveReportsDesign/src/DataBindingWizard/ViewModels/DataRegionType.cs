/*
 * Five data region kinds, with Table at zero as the default.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal enum DataRegionType
	{
		Table,
		Tablix,
		Chart,
		AIBased,
		CacheAIBased
	}
}
