namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public enum Features
	{
		/// <summary>
		/// Values start at 1, so 0 is no feature, and 8 to 15 are skipped.
		/// </summary>
		FeaturePagination = 1,

		FeatureHeader = 2,

		FeatureFooter = 3,

		FeatureInteractivity = 4,

		FeatureInteractiveSortingToggling = 5,

		FeatureResoluton = 6,

		FeatureInteractiveParameters = 7,

		ProfessionalEditionRequired = 16,

		TargetDevice = 17,

		CollapsibleRows = 18,

		NativeImages = 19
	}
}
