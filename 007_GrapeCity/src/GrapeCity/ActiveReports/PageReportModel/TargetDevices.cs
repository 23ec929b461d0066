namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's TargetDevices (written from its callers).
	/// </summary>
	public enum TargetDevices
	{
		/// <summary>A layer's devices are read as TargetDeviceKind (RomUtils.GetTargetDevice).</summary>
		All = TargetDeviceKind.All,
	}
}
