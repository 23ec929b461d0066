namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's ConnectStringType (written from its callers).
	/// </summary>
	public enum ConnectStringType
	{
		Default,
		SharedDataSource,
		NotEncrypted,
		Expression,
		External,
		Embedded,
		Custom,
		Settings,
		Name,
		ExpressionString,
		String,
		Normal,
		Shared,
		Binary,
		Key,
	}
}
