/*
 * Pairs a data region type with an enabled flag and an optional hint, in the same shape
 * ReportOption uses for report types.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal struct DataRegionOption2
	{
		public DataRegionType RegionType;

		public bool Enabled;

		public HintLink? Hint;

		public DataRegionOption2(DataRegionType regionType, bool enabled = true, HintLink? hint = null)
		{
			RegionType = regionType;
			Enabled = enabled;
			Hint = hint;
		}
	}
}
