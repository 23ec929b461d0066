namespace GrapeCity.ActiveReports.Design.ArDesigner.Editor
{
	/// <summary>
	/// The index of a method node's attribute that holds where its name starts or ends: the VB
	/// parser keeps them at 1 and 2, the C# parser at 3 and 4 (as the newer script editor reads them).
	/// </summary>
	internal enum AstAttributeName
	{
		NameStartPosition = 1,
		NameEndPosition = 2,
		NameStartPositionCs = 3,
		NameEndPositionCs = 4
	}
}
