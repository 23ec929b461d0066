using System;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// How the chart is drawn on its device; BlackWhite maps colors to monochrome.
	/// </summary>
	[Flags]
	public enum DeviceModes
	{
		None = 0,
		Default = None,
		BlackWhite = 1
	}
}
