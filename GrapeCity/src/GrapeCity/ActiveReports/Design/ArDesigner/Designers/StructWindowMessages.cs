namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	/// <summary>
	/// Written for the build (declared nowhere in the tree): the window messages the in-place editors post to their edit box.
	/// </summary>
	internal enum StructWindowMessages
	{
		WM_KEYDOWN = 0x0100,
		WM_KEYUP = 0x0101
	}
}
