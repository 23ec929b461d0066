namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	/// <summary>
	/// Written for the build (declared nowhere in the tree): the rich edit character format mask bits the rich text
	/// designer queries.
	/// </summary>
	internal enum CharFormatMasks
	{
		CFM_BOLD = 0x0001,
		CFM_ITALIC = 0x0002,
		CFM_UNDERLINE = 0x0004
	}
}
