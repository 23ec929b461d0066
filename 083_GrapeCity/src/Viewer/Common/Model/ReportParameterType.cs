namespace GrapeCity.Viewer.Common.Model
{
	// Written for the build: declared nowhere in the tree; members from its callers.
	public enum ReportParameterType
	{
		String,
		Int,
		Float,
		DateTime,
		Bool,
		Text = String,
		Integer = Int,
		Date = DateTime,
		Boolean = Bool
	}
}
