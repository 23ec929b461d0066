namespace GrapeCity.Data.DataEngine.Functions2
{
	/// <summary>
	/// The kind of one step of an expression path, given by its prefix letter (R, C, G, M, S, T;
	/// see ExpressionPath.Parse). Written from its callers.
	/// </summary>
	internal enum PathItemType
	{
		Unknown,
		Region,
		Column,
		Group,
		Member,
		List,
		GrandTotal,
		Scope,
		Tablix
	}
}
