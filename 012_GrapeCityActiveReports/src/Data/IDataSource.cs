using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Data
{
	/// <summary>
	/// A section report's data source that the report layout stores (read back through
	/// <see cref="ProviderSerializer"/>) and the report's data layer opens.
	/// </summary>
	internal interface IDataSource : IXmlPersistable
	{
	}
}
