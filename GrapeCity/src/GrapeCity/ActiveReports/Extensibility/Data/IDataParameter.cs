namespace GrapeCity.ActiveReports.Extensibility.Data
{
	/// <summary>
	/// A query parameter as the designer and the data layer hand it on: a name and a value.
	/// </summary>
	public interface IDataParameter
	{
		string ParameterName { get; set; }

		object Value { get; set; }
	}
}
