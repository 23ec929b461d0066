namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// A collection of <see cref="MappedProperty"/>.
	/// </summary>
	public sealed class MappedPropertiesCollection : System.Collections.ObjectModel.Collection<MappedProperty>
	{
	}
}
