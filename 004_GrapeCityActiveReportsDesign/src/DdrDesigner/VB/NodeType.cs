namespace GrapeCity.ActiveReports.Design.DdrDesigner.VB
{
	/// <summary>
	/// The node types the page code editor's VB snippet parser gives its nodes (the unit it resets
	/// and the class it wraps the snippet in), as the code editor engine's numbers.
	/// </summary>
	internal enum NodeType
	{
		Null = 0,
		TypeDeclaration = 8
	}
}
