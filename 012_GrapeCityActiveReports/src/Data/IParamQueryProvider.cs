namespace GrapeCity.ActiveReports.Data
{
	/// <summary>
	/// A data source whose query holds report parameters; the report fills them in before it runs.
	/// </summary>
	internal interface IParamQueryProvider
	{
		string ParamQuery { get; }
	}
}
