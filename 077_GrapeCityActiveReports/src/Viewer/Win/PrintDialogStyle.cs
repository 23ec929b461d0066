namespace GrapeCity.ActiveReports.Viewer.Win
{
	/// <summary>
	/// Advanced is value 0, the default of an unset field.
	/// </summary>
	internal enum PrintDialogStyle
	{
		Advanced,
		Standard,
		XpStyle
	}
}
