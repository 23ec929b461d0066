namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	/*
	 * BorderLineStyle - Specifies the type of border style
	 */
	internal enum FormatDialogBorderLineStyle
	{
		//the following cannot be used in combo boxes
		Undefined = -1,

		//the following are used in combo boxes
		None = 0,

		/// <summary>
		/// Values count up from None = 0, so inserting a member shifts every later value and any
		/// combo box index mapped to it.
		/// </summary>
		Solid,
		Dash,
		Dot,
		DashDot,
		DashDotDot,
		Double,
		ThickSolid,
		ThickDash,
		ThickDot,
		ThickDashDot,
		ThickDashDotDot,
		ThickDouble,
		ExtraThickSolid
	}
}
