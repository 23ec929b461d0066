namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's TargetDevices (written from its callers).
	/// </summary>
	public enum TargetDevices
	{
		// RomUtils.GetTargetDevice casts a layer's value to TargetDeviceKind.
		All = (int)TargetDeviceKind.All,
	}
}
