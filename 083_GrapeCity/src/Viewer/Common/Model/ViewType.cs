namespace GrapeCity.Viewer.Common.Model
{
	// Written for the build: declared nowhere in the tree; members from its callers (other names that callers use stand as aliases).
	public enum ViewType
	{
		SinglePage,
		Continuous,
		MultiPage,
		Simple = SinglePage,
		Paginated = SinglePage,
		ContinuousPage = Continuous,
		ContinuousSinglePage = Continuous,
		Grid = Continuous,
		MultiplePage = MultiPage,
		MultiplePages = MultiPage,
		Print = MultiPage
	}
}
