namespace GrapeCity.Data.DataEngine.Functions2
{
	/// <summary>
	/// Where in a tablix an aggregate scope sits; None for scopes that are not tablix members or
	/// cells. Written from its callers.
	/// </summary>
	internal enum TablixPosition
	{
		None,
		Outside,
		RowHeader,
		ColumnHeader,
		Body
	}
}
