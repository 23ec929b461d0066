namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's TargetDeviceKind (written from its callers).
	/// </summary>
	[System.Flags]
	public enum TargetDeviceKind
	{
		Mobile = 1,
		Print = 2,
		Gc = 4,
		Screen = 16,
		Viewer = 32,
		PaginatedSvg = 64,
		Other = 128,
		Preview = 256,
		Export = 512,
		Layout = 1024,
		Svg = 2048,
		Paper = 4096,
		Embedded = 8192,
		Html = 16384,
		Document = 32768,
		Unknown = 65536,
		Word = 131072,
		// Every device: an item on a layer for all devices is drawn on each (LayersUtils.IsVisible tests a common bit).
		All = Mobile | Print | Gc | Screen | Viewer | PaginatedSvg | Other | Preview | Export | Layout | Svg | Paper | Embedded | Html | Document | Unknown | Word,
	}
}
