namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	/// <summary>
	/// Written for the build (declared nowhere in the tree): the rich edit character format scope the rich text designer asks for.
	/// </summary>
	internal enum SelectionResult
	{
		SCF_SELECTION = 0x0001
	}
}
