namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public enum Features
	{
		/// <summary>
		/// Values start at 1, so 0 is no feature, and 13 to 15 are skipped.
		/// </summary>
		FeaturePagination = 1,

		FeatureHeader = 2,

		FeatureFooter = 3,

		FeatureInteractivity = 4,

		FeatureInteractiveSortingToggling = 5,

		FeatureResoluton = 6,

		FeatureInteractiveParameters = 7,

		DataTime = 8,

		Sorting = 9,

		ConditionalVisibility = 10,

		Filtering = 11,

		Grouping = 12,

		ProfessionalEditionRequired = 16,

		TargetDevice = 17,

		CollapsibleRows = 18,

		NativeImages = 19
	}
}
