namespace GrapeCity.ActiveReports.Extensibility.Data.SchemaModel
{
	/// <summary>
	/// Kind of a database object in a <see cref="DataSchema"/>.
	/// </summary>
	public enum TableType
	{
		Table,
		View,
		Function,
	}
}
