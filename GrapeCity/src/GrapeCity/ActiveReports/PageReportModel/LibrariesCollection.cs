namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// A collection of part library references.
	/// </summary>
	public sealed class LibrariesCollection : System.Collections.ObjectModel.Collection<PartsLibraryReference>
	{
	}
}
