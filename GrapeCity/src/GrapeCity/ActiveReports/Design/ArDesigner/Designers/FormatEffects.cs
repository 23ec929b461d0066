namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	/// <summary>
	/// Written for the build (declared nowhere in the tree): the rich edit character effect bits the rich text designer reads.
	/// </summary>
	internal enum FormatEffects
	{
		CFE_BOLD = 0x0001,
		CFE_ITALIC = 0x0002,
		CFE_UNDERLINE = 0x0004
	}
}
